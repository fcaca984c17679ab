/*
 * Lists the influence factors from None through Length. The #region blocks nest into two outer
 * bands and several themed groups, but regions only fold source text and assign no values, so
 * members are numbered one after another from None = 0 down the file. Several factors come in
 * suffixed variants, sometimes split across groups, and a few later entries sit after all regions,
 * just before Length.
 */
using UnityEngine;

public enum InfluenceFactorType
{
    None,

    #region P+10~P+5
    #region LOVE ACHIEVEMENTS (best)
    /// <summary>
    /// HatredFromFirstRace is 1; this first group holds only 1 and 2.
    /// </summary>
    HatredFromFirstRace,
    HydralOppression,
    #endregion

    #region Helping people achieve goals: My Enemies, My goals, or just assigned jobs
    AttacksAgainstOurShips,
    CapturedOurOutposts,
    CameToOurDefense,
    ActsOfTerrorism,
    GiftOfSpacefaringTech,
    DisseminationOfSpacefaringTech,
    StoleOurTechnology,
    StoleOurRawResources,
    BenevolentDiplomacy,
    Gifts,
    OutsourcingHelp,
    Cheat_Positive,
    EnemyOfMyEnemy,
    /// <summary>
    /// HostileAlliance_SolarAxisPact is 16, apart from the other HostileAlliance_ entries at 95 to
    /// 97.
    /// </summary>
    HostileAlliance_SolarAxisPact,
    TheGreatPeacebroker,
    MyFavoriteWarmonger,
    TradeBroker,
    AskingForFavors,
    GoodAdvisor,
    PoliticalMeddler,
    AbettingTheEnemy,
    FoundingPartner,
    HarmingMyFriends,
    FriendInNeed,
    ExcellentBribes,
    BackhandedDiplomacy,
    HatesWimps,
    FearsBullies,
    TerrorizedOurEnemies,
    ExcellentFighter,
    AidedAResistanceAgainstUs,
    UsageOfNuclearWeaponsInOrbit,
    BombedUsFromOrbit,
    #endregion

    #region Cowardice
    FailedToLiveUpToYourEndOfAContract,
    DisgruntledAtLackOfAttention,
    HelpedAttackOurEnemies,
    IntimidatedByExtremeViolence,
    YouRanFromTheAFA,
    YouRanFromOurAssassins,
    ActsOfCowardice,
    #endregion

    #region Betrayal ish
    BetrayedUsDuringCombat,
    BrokeNeutralityDuringCombat,
    DestroyingOurSatellites,
    AidedUsInWar,
    OpposedUsInWar,
    /// <summary>
    /// BetrayalFromWithinFederation_AttackingUs is 48; its sibling entries sit at 98 and 103.
    /// </summary>
    BetrayalFromWithinFederation_AttackingUs,
    DestroyingOurOrbitalMilitaryFacilities,
    DestroyingOurOrbitalCivilianFacilities,
    DispersalOfPoisonsIntoOurAtmosphere,
    CollateralDamageAgainstOurShips,
    HelpingUsCleanUpAntiFederationScum,
    AttackedOurAntiFederationPopulace,
    MistrustDespiteExtremeBrutality,
    LoathingFromExtremeBrutality,
    MercenaryScum,
    GotInOurWay,
    HelpedWithInternalMatters,
    #endregion

    #region MURDER
    KillingOurQueens,
    KillingOurCouncilMembers,
    KillingOurRegents,
    KillingOurWarlords,
    AttackingOurSenate,
    AttackingOurParliament,
    ScaryMurderer,
    ImpressiveMurderer,
    DuellingOurWarlords,
    HelpingUsCleanUpPirateScum,
    /// <summary>
    /// SlaveTrader_LikesIt is 70, the last entry of this group; SlaveTrader_Negative (71) and
    /// SlaveTrader_FearsIt (73) follow in the next group.
    /// </summary>
    SlaveTrader_LikesIt,
    #endregion

    #region Decent People
    SlaveTrader_Negative,
    ReturnedOurPilots,
    SlaveTrader_FearsIt,
    FirstMissionGaveTech,
    ProtectingOurCivilians,
    AnsweredOurCallForHelp,
    RefusedOurCallForHelp,
    RCIDispatchesForTheEnemy,
    HelpedUsImproveOurWorld,
    /// <summary>
    /// The three HorribleBeing variants take 80, 81 and 82.
    /// </summary>
    HorribleBeing_Negative,
    HorribleBeing_PositiveLikesIt,
    HorribleBeing_PositiveScaredOf,
    Thief,
    HelpedUsDespiteOurBeingInAHostileAlliance,
    FederationBeforeSpacefaring,
    WarinessFromFearEmpire,
    #endregion
    #endregion

    #region P+5~P-5
    #region Federation
    AtWarWithFederation,
    FeelingsOfDiscontentTowardsFederation_ToFormTrifecta,
    DislikeOfOtherMembersOfUnionOfIndependentStates,
    DislikeOfOtherMembersOfTrifectaOfSuperiority,
    DislikeOfOtherMembersOfSolarAxisPact,
    MistrustSpreadFromEvucks,
    FearSpreadFromThoraxians,
    CalmSpreadFromPeltians,
    HostileAlliance_ThoraxianProtectorate,
    HostileAlliance_UnionOfIndependentStates,
    HostileAlliance_TrifectaOfSuperiority,
    BetrayalFromWithinFederation_GrumbleAboutHydral,
    AngerAtTransferRCI_Economic,
    AngerAtTransferRCI_Medical,
    AngerAtTransferRCI_Environmental,
    AngerAtTransferRCI_PublicOrder,
    BetrayalFromWithinFederation_HostileActsAgainstUs,
    #endregion

    #region Space Conquest GovObl
    EnabledAttacksAgainstUs,
    Disillusionment,
    War,
    ShipKillOutsideWar,
    Warmonger,
    PlanetEnvy,
    Weakling,
    DeclarationOfWar,
    ResentfulOfIntrusionIntoLocalSpace,
    DestroyedOurSpaceInstallations,
    AngryAtPOWDeaths,
    DisgustedAtWarCrimes,
    ImpressedByWarCrimes,
    InvadedOurPlanet,
    #endregion

    #region Conquering
    HateSpreadFromBurlusts,
    DiscontentFromHavingOnePlanet,
    JealousyOfHavingMultiplePlanets,
    AngerAtHavingMultiplePlanets,
    /// <summary>
    /// ShockAtMurderOfFirstRace_Negative is 122; its _Positive counterpart is 131.
    /// </summary>
    ShockAtMurderOfFirstRace_Negative,
    #endregion

    #region Hydral Empire
    ObscuraHatred,
    RCIDispatchesForUs,
    RCIDispatchesAgainstUs,
    RCIDispatchesAgainstMyFriends,
    HydralCapturedAPlanet_Negative,
    FearOfHydralEmpire_Negative,

    /// <summary>
    /// The blank line only separates text, so HydralCapturedAPlanet_Positive is 129, right after
    /// FearOfHydralEmpire_Negative at 128.
    /// </summary>
    HydralCapturedAPlanet_Positive,
    ImpressedWithHydralEmpire_Positive,
    AmusementAtMurderOfFirstRace_Positive,
    HydralCapturedAPlanetFromUs,
    #endregion
    #endregion

    //Added after 0.56
    DislikeOfOtherMembersOfSocietyOfGentlepersons,
    /// <summary>
    /// Entries after the regions take 133 to 136, so this one is 134; appending here leaves every
    /// earlier number unchanged.
    /// </summary>
    WarinessFromTechnocracy,
    TechRaceAheadOfMe,
    BetrayalOfOurUnwrittenRules,


    /// <summary>
    /// Length equals 137, the number of members before it.
    /// </summary>
    Length
}
