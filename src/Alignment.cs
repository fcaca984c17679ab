/// <summary>
/// Where a theme's backdrop sits on the screen, by compass point. theme.dat stores it as its
/// number, so the order must not change. Center is 0, the default.
/// </summary>
public enum Alignment
{
    Center,
    N,
    NE,
    E,
    SE,
    S,
    SW,
    W
}
