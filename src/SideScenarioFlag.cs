/// <summary>
/// Eight side flags, starting with None at 0; Length, at 8, counts everything before it.
/// </summary>
public enum SideScenarioFlag
{
    None,
    UsesPirateShips,
    UsesPirateAndNormalShips,
    FocusesOnDefendingOwnSideGuardTargets,
    HasNoArmada,
    OnlyDoesAIForFirstLivingFlock,
    SuppressesAllNormalAI,
    UsesObscuraShips,
    Length
}
