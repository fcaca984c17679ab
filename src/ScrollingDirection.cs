/// <summary>
/// Four directions plus None at 0; Length is 5, the count of all before it.
/// </summary>
public enum ScrollingDirection
{
    None,
    Up,
    Down,
    Left,
    Right,
    Length
}
