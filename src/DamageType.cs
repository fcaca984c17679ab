/// <summary>
/// Int enum of damage kinds, None at 0 through Microwave at 14, numbered consecutively; Length at
/// 15 equals the preceding member count.
/// </summary>
public enum DamageType : int {
    None = 0,
    Ballistic = 1,
    Tracking = 2,
    Gravity = 3,
    Deployment = 4,
    Laser = 5,
    Energy = 6,
    Ion = 7,
    Concussive = 8,
    Piercing = 9,
    Healing = 10,
    Flak = 11,
    Subspace = 12,
    Giga = 13,
    Microwave = 14,
    Length = 15,
}
