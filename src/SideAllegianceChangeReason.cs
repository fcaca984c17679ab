/// <summary>
/// Reasons for a change of side allegiance, numbered 0 to 28 in declaration order, with Unspecified
/// as the default. There is no Length member, so the count of reasons is not available as a value.
/// The Influence and OneSideAttitude members each name three bands by their names: below -25, below
/// 25, and 25 or more, with the last one covering the value 25 itself.
/// </summary>
public enum SideAllegianceChangeReason
{
    Unspecified,
    PlayerChoice,
    MercHotlineSpawn,
    RadialScannerPirateSpawn,
    DamageDoneDuringCombat,
    DefaultStanceOfFirstAISideToPlayerSide,
    SameRace,
    GetForcedCombatSideResultBetween,
    SameTeam,
    InfluenceBelowNegative25,
    InfluenceBelow25,
    InfluenceGreaterThanOrEqualTo25,
    AtWar,
    OneSideAttitudeBelowNegative25AndNotInSameAlliance,
    OneSideAttitudeBelow25,
    OneSideAttitudeGreaterThanOrEqualTo25,
    ScheduledAutoResolveCombat,
    OpportunisticAlliedSide,
    OpportunisticEnemySide,
    ScenarioAttackPlanetaryDefensiveArmadas,
    ScenarioAllegianceRules,
    Obscura,
    ScenarioSmuggleInResistanceFighters,
    ScenarioAssistOrbitalBombardment,
    ScenarioDelivery,
    ScenarioAttackLocalSpyProbes,
    ScenarioAttackLocalSmugglers,
    ContractDefendPlanetFromSplinterFaction,
    BetrayalControlledRaceMustAlwaysBeFriendlyWithPlayer
}
