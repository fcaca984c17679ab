/// <summary>
/// Four attack modes with no None member; SelectedTargets is 0, so it is the default.
/// </summary>
public enum PlayerAttackMode
{
    SelectedTargets = 0,
    TargetPoint = 1,
    Autofire = 2,
    HoldFire = 3
}
