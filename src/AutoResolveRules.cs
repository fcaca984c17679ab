/// <summary>
/// Unknown is 0.
/// </summary>
public enum AutoResolveRules
{
    /// <summary>
    /// Unknown is 0, so an enum field never assigned reads Unknown.
    /// </summary>
    Unknown,
    KillEnemiesAndWithdrawIfGoingToDie,
    KillEnemiesToAndPastDeath,
    DestroySpecificTargets,
    Docking,
    LoiterACertainAmountOfTime
}
