/// <summary>
/// Six directions at 0 to 5; Down is 0 and therefore the default.
/// </summary>
public enum PrecipitationDirection : int
{
    Down = 0,
    DiagonalLeft = 1,
    DiagonalRight = 2,
    Right = 3,
    Left = 4,
    Up = 5,
    Length = 6
}
