/// <summary>
/// Which axes an extended draw repeats the texture along; an axis not listed is stretched. None is
/// 0.
/// </summary>
public enum TileType
{
    None,
    X,
    Y,
    XY
}
