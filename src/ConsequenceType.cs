/*
 * Lists the consequence kinds and builds, once per run, a record holding the localized prediction
 * and result format strings for each. Initialize must run before GetData, because it fills
 * ConsequenceTypeData.Lookup, which GetData reads by the enum's int value. Consequence objects
 * take their format strings from these records, and this same int value is what saved consequences
 * store.
 */
using UnityEngine;
using System;

/// <summary>
/// None is 0 and Length is last. Saved as an int; loading rejects values at or above the 183 slots
/// of ConsequenceTypeData.Lookup.
/// </summary>
public enum ConsequenceType
{
    /// <summary>
    /// Member values are positions in this list, and saved consequences store them as ints, so
    /// inserting or reordering members changes how existing saved data loads; None gets no strings.
    /// </summary>
    None,
    DispatchTimerPassed,
    CreditReward,
    CreditSpent,
    PeltianVotingProxies,
    PlanetGainedRawResources,
    PlayerLostRawResources,
    PlayerGainedRawResources,
    PlanetSpaceJunkRemoved,
    PlanetUnusableLandConverted,
    OrbitalBombing_PopulationKilled,
    OrbitalBombing,
    GainCreditWorldMap_Eternal,
    SpendCreditWorldMap_Eternal,
    GainCreditWorldMap,
    SpendCreditWorldMap,
    DispatchInfluenceLost_Eternal,
    DispatchInfluenceGained_Eternal,
    DispatchInfluenceLost,
    DispatchInfluenceGained,
    GainCreditHostileStyle,
    GainCreditFriendlyStyle,
    ConsumesShipType,
    NumberOfMonthsToSuperFastForward,
    CreditCost,
    PeltianVotingProxiesCost,
    MinedResourceRequirements,
    MinedResourcesProduced,
    ExpandUsableLandArea,
    SearchForHydralTechnology,
    PirateBaseDestroyed,
    WarDeclarationDependingOnPlayerResponse,
    SearchHydralHomeworld,
    TechnologyOfTheHydrals,
    GaveOutpost,
    CapturedOutpost,
    DestroyedOutpost,
    BattledAFADemonstrators,
    BuyInformant,
    HireDiplomat,
    FireDiplomat,
    PlaceAttackBeacon,
    RemoveAttackBeacon,
    PiggybackResearch,
    HelpResearch,
    LoneResearch,
    HireBioTerrorists,
    /// <summary>
    /// These three get special handling in the ConsequenceTypeData constructor: _Failure and
    /// _Success load only a result string, and the plain member loads only a prediction string.
    /// </summary>
    PlantFalseEvidenceOfInternationalConspiracy_Failure,
    PlantFalseEvidenceOfInternationalConspiracy_Success,
    PlantFalseEvidenceOfInternationalConspiracy,
    ResistanceToFurtherFalseEvidenceOfInternationalConspiracy,
    DefendPlanetFromSplinterFaction,
    JoinFederation,
    AttackAnotherRace,
    StopAttacking,
    LostShip,
    SenatorialElectionRecall,
    AccelerateWarshipMobilization,
    ShareTechWithOtherRace,
    BuiltBuilding,
    HireSaboteurs,
    InciteResistance,
    PrisonBreak,
    RepairOutpost,
    HireSaboteursAgainstMoonColony,
    BrokerTradeRoute,
    BreakOffTradeRoute,
    ImposeTariffAgainstPlanet,
    EliminateTariffAgainstPlanet,
    InvestInInfrastructure,
    RaidTraderConvoy,
    GiftRawResources,
    SellRawResources,
    BuyBribeItem,
    SellBribeItem,
    HireSecurity,
    HireScientists,
    HireConstructionWorkers,
    GivePrisoner,
    DropOffExpatriates,
    DropOffResistanceFighters,
    SmuggleInResistanceFighters,
    RaidPlanetForTechnology,
    GiftTechnology,
    AttackSkylaxianSenate,
    AttackSkylaxianSenate_Speaker,
    AttackAndorParliament,
    AttackAndorParliament_PartyLeader,
    BuyBlackmailAgainstBurlusts,
    HireBurlustSpies,
    PrioritizeProductionOfWorkers,
    RecallRaidShips,
    RaidPirateConvoyForLootWithHelp,
    PirateConvoyRandomlyStoles,
    GotSpyProbeChances,
    HaltedShipConstruction,
    LaunchPlanetcrackerAtPlanet,
    RhetoricalWinAndorParty,
    ConvinceAndorPartyMembersReassigned,
    BoostTradeFleetsBetweenPlanets,
    ResearchSpecificTechnology,
    StymieAllWarshipProduction,
    SootheWarlust,
    DeployTerraformingKit,
    ChallengePrimeWarlordToDuel,
    ChallengeNonPrimeWarlordToDuel,
    DuelWarlord_Resolution,
    FirstBurlustPrimeWarlordDueled,
    NewOutpostConstructed,
    BecameSpacefaring,
    AddedCreditCostFromMeddling,
    CreditIncreaseFromPriorTechThefts,
    SpentScientists,
    SpentConstructionWorkers,
    LostInfluence,
    WaningFear,
    RevealingIntimidationIsLame,
    RescuedAndOrKilledPilotsOfRace,
    RescuedPilotsJoinedAsSecurity,
    RescuedPilotsJoinedAsScientists,
    RescuedPilotsJoinedAsConstructionWorkers,
    ResourceGiftedFromGratefulFreighter,
    HelpResearchByShowingHydralTech,
    BombPlanetWithEmergencyReserves,
    LandGroundTroopsAsResistanceFighters,
    BonusHydralTechFromKillingAllMainShips,
    ConstructionFromSpecs,
    ScientistDefectsWithTechnology,
    TemporaryCureAdded,
    ChanceToAcquireHydralTechnology,
    QuestNotChosen,
    PopulationDiesInTerroristAttack,
    NothingHappens,
    GainedInfluence,
    PredictionOnly_LostInfluenceFromDisseminationOfSpacefaringTech,
    InfluenceChanges,
    AttitudeChanges,
    BetrayalAmountChange,
    UnableToImproveAttitude,
    UnableToImproveInfluence,
    AutoResolved,
    ArmadaLossesFromCombat,
    CombatStats_TurnsTaken,
    CombatStats_PlayerSpecialAbilityUsed,
    CombatStats_PlayerDamageTaken,
    CombatStats_HostileShipsSpawned,
    CombatStats_NonHostileShipsSpawned,
    CombatStats_KillsByPlayer,
    CombatStats_KillsByNonHostile,
    CombatStats_KillsByHostile,
    CombatStats_CowardlyRetreatsByHostile,
    AttitudeChanges_SecondOnly,
    AttitudeChanges_FirstOnly,
    InfluenceChanges_NoRangeChange,
    GainedAttitude,
    LostAttitude,
    InfluenceForBossKilled,
    LosePopulation,
    PopulationKilled,
    LoseStockpile,
    StockpileDestroyed,
    GainRCIModifier,
    ColonizeMoon,
    AlienDied,
    RCITrendEnd_Positive,
    RCITrendEnd_Negative,
    ImmediatelyChangeRCITrend_Positive,
    ImmediatelyChangeRCITrend_Negative,
    GainLeverage,
    LeverageCost,
    LostAllLeverage,
    AttitudeChangePerMonth,
    PlanetBlewUp,
    PlanetBlewUp_MineUncolonizedMoon,
    RCIBarChange_Positive,
    RCIBarChange_Negative,
    BuildingDestroyed,
    PacifyPirateBase,
    Length
}

public static class ConsequenceTypeExtensionMethods {
    /// <summary>
    /// Returns null for any type until Initialize has run, and throws IndexOutOfRangeException for
    /// an int outside Lookup.
    /// </summary>
    public static ConsequenceTypeData GetData(this ConsequenceType Type) { return ConsequenceTypeData.Lookup[(int)Type]; }
}

/// <summary>
/// This is the same fixed-size, enum-keyed array as the bribe version; pass ConsequenceType.Length
/// to get one slot per member.
/// </summary>
public class ZenmevelEnumIndexedArray_ConsequenceType<T> {
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_ConsequenceType( ConsequenceType Length ) {
	internalArray = new T[ (int)Length ];
    }

    public T this[ ConsequenceType key ] {
	get {
	    return internalArray[(int)key];
	}
	set {
	    internalArray[(int)key] = value;
	}
    }
}

/// <summary>
/// This holds all the information for a type of negotiation consequence.  
/// </summary>
public class ConsequenceTypeData {
    /// <summary>
    /// Format string shown when predicting this consequence.
    /// </summary>
    public readonly string PredictionString = "";
    /// <summary>
    /// Format string shown when this consequence has happened.
    /// </summary>
    public readonly string ResultString = "";
    public readonly ConsequenceType Type;
	
    /// <summary>
    /// This is setup at startup for performance reasons.
    /// </summary>
    public static readonly ConsequenceTypeData[] Lookup = new ConsequenceTypeData[183];
    /// <summary>
    /// The flag is set before the loop in Initialize, so every later call returns immediately.
    /// </summary>
    private static bool HasInitialized = false;

    /// <summary>
    /// Builds one record per slot of Lookup in int order; Language.Current must be loaded first,
    /// because each constructor reads its strings from it.
    /// </summary>
    public static void Initialize() {
	//we do this to ensure we only ever call Initialize once per run
	if ( HasInitialized ) return;
	HasInitialized = true;
	// The bound is the same literal 183 used to allocate Lookup, so every slot receives a record.
	for ( ConsequenceType type = ConsequenceType.None; (int)type < 183; type++ ) {
	    Lookup[(int)type] = new ConsequenceTypeData(type);
	}
    }

    /// <summary>
    /// The switch picks which of the two strings to load for each type; any type not listed in it
    /// loads both.
    /// </summary>
    public ConsequenceTypeData( ConsequenceType Type ) {
	this.Type = Type;
	// Proceed is cleared only for None and Length, which keep both strings empty.
	bool Proceed = true;
	bool NeedsPrediction = true;
	bool NeedsResult = true;
	switch (this.Type) {
	  case ConsequenceType.None:
	  case ConsequenceType.Length: Proceed = false; break;

	  case ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy:
	    NeedsResult = false;
	    break;
	  case ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy_Success:
	  case ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy_Failure:
	    NeedsPrediction = false;
	    break;
	}
	if ( Proceed ) {
	    // Prediction keys are read through GetValueOnce and result keys through GetValue, for
	    // example "Consequence_Prediction_CreditReward" and "Consequence_Result_CreditReward". A
	    // skipped string stays empty, and formatting it yields empty text.
	    if ( NeedsPrediction ) PredictionString = Language.Current.GetValueOnce( "Consequence_Prediction_" + Type.ToString() );
	    if ( NeedsResult ) ResultString = Language.Current.GetValue( "Consequence_Result_" + Type.ToString() );
	}
    }
}
