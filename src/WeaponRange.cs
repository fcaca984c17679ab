/// <summary>
/// WeaponRangeData reads the range from the name: _N is a range of N. The ranges run in increasing
/// order.
/// </summary>
public enum WeaponRange
{
    None,
    _100,
    _200,
    _400,
    _600,
    _800,
    _900,
    _1000,
    _1200,
    _1400,
    _1600,
    _1800,
    _2000,
    _2400,
    _3000,
    _4000,
    _6000,
    Length
}
