/// <summary>
/// Scenario types, numbered from 0 in declaration order, with None as the default value. Length
/// equals 48, the count of every member before it, None included, so new types belong just before
/// it. Values are positional, so inserting or reordering members shifts the number of every later
/// member, and any integer kept from an earlier order would then map to a different type. The
/// Quest_ members are not contiguous: CleaningUpAFA, AttackPlanetaryDefensiveArmadasOnYourOwn and
/// CombatPractice sit between them.
/// </summary>
public enum ScenarioType
{
    None,
    ExposedConflict,
    FreighterConvoy,
    DestroyPirateBase,
    SmuggleInResistanceFighters,
    ConflictInterventionEmptySpace,
    ConflictInterventionHighOrbit,
    ConflictInterventionMiddleOrbit,
    ConflictInterventionLowOrbit,
    ExploringLowOrbitAlliedOrNeutralSpace,
    ExploringLowOrbitEnemy,
    ConflictInterventionNearCivilianOutpost,
    ConflictInterventionNearMilitaryOutpost,
    PirateDefenseHighOrbit,
    PirateDefenseMiddleOrbit,
    PirateDefenseLowOrbit,
    PirateDefenseNearCivilianOutpost,
    HoldOffOverwhelmingAttack,
    AttackedByAFA,
    AttackedByAssassins,
    DuelingBurlustWarlord,
    ApproachingPirateBase,
    RaidPirateConvoy,
    RaidHydralTechnologyLab,
    CaptureCivilianOutpost,
    DestroyMilitaryOutpost,
    AttackPlanetaryDefensiveArmadas,
    AttackCivilianOutpostDefensiveArmadas,
    AttackMilitaryOutpostDefensiveArmadas,
    CaptureTechnology,
    AssistOrbitalBombardment,
    DeliverSpacefaringTech,
    FirstEncounter,
    AttackLocalSpyProbes,
    AttackLocalSmugglers,
    Quest_BringSomethingToRaceWhileBlockedByAnotherRace,
    Quest_FreighterDistressCall,
    Quest_ScientistDefection,
    Quest_AttackDetentionFacility,
    Quest_DestroyFlagshipsForBounty_EnemyAll,
    Quest_DeliverTechnicalDocuments,
    CleaningUpAFA,
    AttackPlanetaryDefensiveArmadasOnYourOwn,
    Quest_PunchAHoleForRacInDefensesOfAnotherRace,
    Quest_DestroyFlagshipsForBounty_AlliedFirst,
    Quest_ObscuraTrolling,
    CombatPractice,
    SearchHydralHomeworldForTech,
    Length
}
