/// <summary>
/// Draws the contents of a custom-drawn label inside DrawRect.
/// </summary>
public delegate void ZenmevelCustomDrawLabelDelegate( UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle DrawRect, float Alpha );
