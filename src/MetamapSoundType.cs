/// <summary>
/// Five meta map sound categories starting at ShipsFighting = 0, with no None entry.
/// </summary>
public enum MetamapSoundType
{
    ShipsFighting,
    ShipsExploding,
    MajorExplosionEvents,
    PlanetsBombing,
    PlanetGroundFighting,
}
