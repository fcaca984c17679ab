/// <summary>
/// Draws one item of a custom-drawn button set inside DrawRect; Alpha is the item's fade.
/// </summary>
public delegate void ZenmevelCustomDrawItemDelegate<T>( T Item, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle DrawRect, float Alpha );
