/// <summary>
/// None plus four ability categories at 1 to 4, with no Length member.
/// </summary>
public enum PlayerFlagshipAbilityType
{
    None = 0,
    DirectFireWeapon = 1,
    Offensive = 2,
    Operations = 3,
    Specialty = 4
}
