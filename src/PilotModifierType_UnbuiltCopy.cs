/// <summary>
/// Fifteen modifiers at 1 to 15, with None at 0 and Length at 16. The names from 9 on repeat name
/// prefixes already used at 1 to 8; for example, PeltianExplosive begins the names at 6, 10, 12 and
/// 15.
/// </summary>
public enum PilotModifierType
{
    None = 0,
    AcutianSpeed = 1,
    AndorDefensive = 2,
    BoarineTanklike = 3,
    BurlustPulverizer = 4,
    EvuckTripleBulletWeak = 5,
    PeltianExplosiveBulletWeak = 6,
    SkylaxianRange = 7,
    ThoraxianTerror = 8,
    AcutianFlagshipSpeed = 9,
    PeltianExplosiveFlagship = 10,
    EvuckTripleSniperBullet = 11,
    PeltianExplosiveBulletInterceptor = 12,
    EvuckTripleBulletInterceptor = 13,
    EvuckTripleMultigun = 14,
    PeltianExplosiveMultigun = 15,
    Length = 16
}
