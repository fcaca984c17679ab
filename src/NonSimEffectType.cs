/// <summary>
/// Eleven effect kinds at 1 to 11, with None at 0. Length is 12, the count of all members before
/// it.
/// </summary>
public enum NonSimEffectType : int
{
    None = 0,
    DustCloud = 1,
    ShotHitShip = 2,
    ShotHitShield = 3,
    ExplosionShipSmall = 4,
    ExplosionShipMedium = 5,
    ExplosionShipLarge = 6,
    ExplosionShipGiant = 7,
    Exhaust = 8,
    Bombing = 9,
    ExplosionArmada = 10,
    GroundFighting = 11,
    Length = 12
}
