/// <summary>
/// Fifteen particle patterns at 1 to 15, with None at 0. Length is 16, so it can size an array
/// indexed by pattern value.
/// </summary>
public enum ParticlePattern : int
{
    None = 0,
    ShotHitShip = 1,
    ShotHitShield = 2,
    ShotHitDebris = 3,
    ExplosionShipSmall = 4,
    ExplosionShipMedium = 5,
    ExplosionShipLarge = 6,
    ExplosionShipGiant = 7,
    FighterExhaust = 8,
    BugZap = 9,
    ChemicalStorageExplosion = 10,
    ArmadaDeath1 = 11,
    ArmadaAttackArmada1 = 12,
    PlanetBombed1 = 13,
    PlanetGroundAssault1 = 14,
    OutpostDestroyed1 = 15,
    Length = 16
}
