/// <summary>
/// Ship modifier effects, numbered from None at 0; Length is 18, the count of members before it, so
/// new effects go just before Length.
/// </summary>
public enum ShipModifierEffectType
{
    None,
    DeploymentSpeed,
    Hull,
    Attack,
    Speed,
    Range,
    WeaponReplacement,
    ObstacleEvasion,
    ShotSpeed,
    IncomingDamage,
    DisableSteering,
    MustTravelAtMaxSpeed,
    WeaponsCannotTrack,
    BurstRadiationDOT,
    ConsumesLasers,
    ResistanceSuppressed,
    TeleportingManiac,
    PowerBoost,
    Length
}
