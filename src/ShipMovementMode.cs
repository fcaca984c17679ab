/// <summary>
/// Five movement modes; Normal is 0 and the default, with no Length member.
/// </summary>
public enum ShipMovementMode
{
    Normal,
    FireAtWill,
    WildHunter,
    PureCoward,
    InsanelyAggressive
}
