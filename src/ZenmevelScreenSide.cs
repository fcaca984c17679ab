/// <summary>
/// The screen edge an element is positioned from.
/// </summary>
public enum ZenmevelScreenSide
{
    Right,
    Bottom
}
