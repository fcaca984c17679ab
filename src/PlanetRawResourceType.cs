/// <summary>
/// Raw resource kinds, with None at 0 and Length 7 sizing per-resource tables.
/// </summary>
public enum PlanetRawResourceType : int
{
    None = 0,
    Cesium = 1,
    Molybdenum = 2,
    Perovskite = 3,
    Terbium = 4,
    Uranium = 5,
    Xenotime = 6,
    Length = 7
}
