/// <summary>
/// Horizontal alignment of text within its cell.
/// </summary>
public enum TextAlign
{
    Left,
    Center,
    Right
}
