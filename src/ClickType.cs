/// <summary>
/// The logical mouse button of a click, after any left/right swap is applied.
/// </summary>
public enum ClickType
{
    None,
    Left,
    Right,
    Middle,
    Unrecognized
}
