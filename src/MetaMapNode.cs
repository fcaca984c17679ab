/*
 * Holds the full state of one map node: its type, placement, owner, population, buildings,
 * resources, contracts, armadas, timers and combat bookkeeping. It also writes that state into a
 * serialization buffer. The private constructor is reached through the two static factories here,
 * which assign a primary key, location and owner, compute bounds and register the node with
 * World.Instance. Of the two, the server-side factory draws a fresh key and the other reuses a
 * given one. Stored resources go through accessors that switch to the world's shared player cargo
 * when the owning race is betrayal-controlled. Naming helpers build a display name from localized
 * templates and give unnamed outposts a generated name that the world reports as unused.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public partial class MetaMapNode {
    private const int SPACING_FOR_RCI_TEXT = 40;
    /// <summary>
    /// Set once in the constructor and written by SerializeTo. Other nodes point at this node
    /// through this value: for example, Destination is serialized as the target's PrimaryKeyID.
    /// </summary>
    public readonly int PrimaryKeyID;
    public MetaMapNodeTypeData TypeData;
    public Vector2 Location;
    public RaceTypeData Owner;
    public NodeImageType OverrideImageType;
    /// <summary>
    /// Serialized as the target node's PrimaryKeyID, with -1 written when null, so the link travels
    /// as an ID rather than as an object.
    /// </summary>
    public MetaMapNode Destination;
    public bool CanTroopsLandHere = false;

    public string IndividualName = "";
    public int OverrideImageWidth = -1;
    public Vector2 DestinationOffset;

    /// <summary>
    /// Raw ownership flag, and the value SerializeTo persists. GetIsPlayerOwned can still report
    /// ownership when this is false.
    /// </summary>
    public bool BaseIsPlayerOwned;
    /// <summary>
    /// Returns true early only when secondary factors are allowed and the owning race is
    /// betrayal-controlled; otherwise the answer is BaseIsPlayerOwned. Example: BaseIsPlayerOwned
    /// false with a betrayal-controlled owner gives true when called with true and false when
    /// called with false.
    /// </summary>
    public bool GetIsPlayerOwned( bool CanIncludeSecondaryFactors ) {
        if ( CanIncludeSecondaryFactors ) {
            if ( Owner.State.IsBetrayalControlledRace ) return true;
        }
        return BaseIsPlayerOwned;
    }

    /// <summary>
    /// A string that starts as "-1", separate from the integer PrimaryKeyID; SerializeTo writes
    /// both.
    /// </summary>
    public string NodeID = "-1";
    public int UsableLandArea;
    public int UnusableLandArea;
    public PlanetTypeData PlanetTypeData = PlanetType.None.GetData();
    public readonly List<Contract> Contracts = new List<Contract>();
    public readonly List<Armada> DefenseArmadas = new List<Armada>();
    /// <summary>
    /// One float per StockpileItemType, the None slot included. SerializeTo writes all of them
    /// after the enum length.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_StockpileItemType<float> Stockpile = new ZenmevelEnumIndexedArray_StockpileItemType<float>( StockpileItemType.Length );
    /// <summary>
    /// Starts at -1. It is a double in memory, but SerializeTo casts it to float, so precision
    /// beyond a float is lost on a save or network round trip.
    /// </summary>
    public double CurrentAngleRadians = -1;

    /// <summary>
    /// Readonly with no initializer; the constructor assigns it.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_ProfessionType<int> Population;


    /// <summary>
    /// Outer array indexed by race, inner arrays by minority population type. This initializer only
    /// allocates the outer array; the constructor creates an inner array for every race.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MinorityPopulationType<int>> MinorityPopulation = new ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MinorityPopulationType<int>>( RaceType.Length );
    public readonly ZenmevelEnumIndexedArray_RCIBarType<float> doNotDirectlyReference_RCIValues = new ZenmevelEnumIndexedArray_RCIBarType<float>( RCIBarType.Length );
    public readonly List<DiseaseType> HasHadDiseases = new List<DiseaseType>();

    public bool _hasPlayerInformant;

    public readonly ZenmevelEnumIndexedArray_NodeBuildingType<int> Buildings = new ZenmevelEnumIndexedArray_NodeBuildingType<int>( NodeBuildingType.Length );
    public readonly ZenmevelEnumIndexedArray_PlanetRawResourceType<int> ResourceGenerationPerMonth = new ZenmevelEnumIndexedArray_PlanetRawResourceType<int>( PlanetRawResourceType.Length );
    /// <summary>
    /// Per-node stock that is used only when the owner is not betrayal-controlled. Access it
    /// through Get, Set and AddToStoredResourceAmount so the redirection to the player's cargo
    /// applies. SerializeTo writes this array, not the player's cargo.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PlanetRawResourceType<int> ResourceStoresInternal = new ZenmevelEnumIndexedArray_PlanetRawResourceType<int>( PlanetRawResourceType.Length );

    /// <summary>
    /// Reads World.Instance.PlayerResourceCargo when the owning race is betrayal-controlled, so
    /// every such node reports the same shared pool; otherwise it reads this node's own stores.
    /// </summary>
    public int GetStoredResourceAmount( PlanetRawResourceType ResourceType ) {
        if ( Owner.State.IsBetrayalControlledRace )
            return World.Instance.PlayerResourceCargo[ResourceType];
        else
            return ResourceStoresInternal[ResourceType];
    }
    /// <summary>
    /// Writes to the same store that GetStoredResourceAmount reads, then clamps the stored value to
    /// at least zero, so a NewValue of -5 leaves 0. Unlike AddToStoredResourceAmount, it does not
    /// skip obscura-invaded owners.
    /// </summary>
    public void SetStoredResourceAmount( PlanetRawResourceType ResourceType, int NewValue ) {
        if ( Owner.State.IsBetrayalControlledRace ) {
            World.Instance.PlayerResourceCargo[ResourceType] = NewValue;
            if ( World.Instance.PlayerResourceCargo[ResourceType] < 0 ) World.Instance.PlayerResourceCargo[ResourceType] = 0;
        }
        else {
            ResourceStoresInternal[ResourceType] = NewValue;
            if ( ResourceStoresInternal[ResourceType] < 0 ) ResourceStoresInternal[ResourceType] = 0;
        }
    }
    /// <summary>
    /// Adds a signed amount to whichever store applies and clamps at zero: 3 stored plus -8 gives
    /// -5, which becomes 0. With a betrayal-controlled owner the change lands in the shared player
    /// cargo, so every node that reads that cargo sees it.
    /// </summary>
    public void AddToStoredResourceAmount( PlanetRawResourceType ResourceType, int AmountToAdd ) {
        // Obscura-invaded owners gain and lose nothing here. This check runs before the betrayal
        // check, so it decides the outcome when both flags are set.
        if( Owner.State.IsObscuraInvadedRace ) return;
        if ( Owner.State.IsBetrayalControlledRace ) {
            World.Instance.PlayerResourceCargo[ResourceType] += AmountToAdd;
            if ( World.Instance.PlayerResourceCargo[ResourceType] < 0 ) World.Instance.PlayerResourceCargo[ResourceType] = 0;
        }
        else {
            ResourceStoresInternal[ResourceType] += AmountToAdd;
            if ( ResourceStoresInternal[ResourceType] < 0 ) ResourceStoresInternal[ResourceType] = 0;
        }
    }

    public readonly ZenmevelEnumIndexedArray_PlanetRawResourceType<int> ColonizedMoonsForResources = new ZenmevelEnumIndexedArray_PlanetRawResourceType<int>( PlanetRawResourceType.Length );
    /// <summary>
    /// Planet IDs kept as plain ints and serialized as a count followed by each ID.
    /// </summary>
    public readonly List<int> TariffedPlanetIDs = new List<int>();

    public MetaMapNodeType OutpostTypeToConstruct;
    public bool WasUnderOverwhelmingAttackOnLastCheck;

    public readonly ZenmevelEnumIndexedArray_ContractType<float> HiveQueenDealCostMultipliers = new ZenmevelEnumIndexedArray_ContractType<float>( ContractType.Length );
    /// <summary>
    /// Priorities are enum values, cast to int when SerializeTo writes them.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PlanetaryBudgetCategory<PlanetaryBudgetPriority> BudgetPriorities = new ZenmevelEnumIndexedArray_PlanetaryBudgetCategory<PlanetaryBudgetPriority>( PlanetaryBudgetCategory.Length );
    public readonly ZenmevelEnumIndexedArray_PlanetaryBudgetCategory<float> BudgetPercentages = new ZenmevelEnumIndexedArray_PlanetaryBudgetCategory<float>( PlanetaryBudgetCategory.Length );
    /// <summary>
    /// Only each alien's PrimaryKeyID is serialized, not the alien's own data; BurlustWarlords is
    /// handled the same way.
    /// </summary>
    public readonly List<Alien> AcutianCEOs = new List<Alien>();

    public readonly List<Alien> BurlustWarlords = new List<Alien>();

    public RCIBarType TrendingRCIValue;
    public bool TrendingPositive;
    public int TrendRemainingMonths;
    /// <summary>
    /// The constructor gives each bar type its own list. SerializeTo writes each bar as a point
    /// count followed by every point's own serialization.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RCIBarType<List<HistoricalDataPoint>> HistoricalRCIData = new ZenmevelEnumIndexedArray_RCIBarType<List<HistoricalDataPoint>>( RCIBarType.Length );


    public NodeEvent CurrentEvent;
    /// <summary>
    /// Refers to another node by its integer ID, starting at -1, and is serialized as that integer.
    /// </summary>
    public int ScheduledAutoResolveCombatWithNodeID = -1;

    public DiseaseType CurrentDisease;

    /// <summary>
    /// Kept as doubles per race but written as floats by SerializeTo.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<double> AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage =
        new ZenmevelEnumIndexedArray_RaceType<double>( RaceType.Length );



    public readonly List<MetagameModifier> Modifiers = new List<MetagameModifier>();


    /// <summary>
    /// A contract ID held as an int that starts at -1; it is serialized as-is.
    /// </summary>
    public int ShouldBeRemovedWhenContractIDNoLongerPresent = -1;
    public readonly ZenmevelEnumIndexedArray_RaceType<int> SpyProbesByRace = new ZenmevelEnumIndexedArray_RaceType<int>( RaceType.Length );
    /// <summary>
    /// Written as a presence flag, followed by the contract's own data only when it is non-null.
    /// </summary>
    public Contract OutsourcedContract;
    public int OutsourcedContractRemainingTime;

    public bool IsDerelict;
    public int HasDoubledShipConstructionRateForXMonths;
    public int HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral;
    public int HasHaltedShipConstructionRateForXMonths;
    public int MonthsSinceDiseaseBegan;
    public bool DiseaseIsInRemission;
    public bool HasPlayerAttackBeacon;
    public ThoraxianHiveQueenMood HiveQueenMood;
    public int HiveQueenLocalAssassinations;
    public int HiveQueenMonthsUntilNextMoodSwing;
    public int MonthsUntilNextHiveQueen;
    public int BirthRateDoubledForXMonths;

    public NodeBuildingType NormalConstructionProjectType;
    public float NormalConstructionProjectMonthsRemaining;
    public float NormalConstructionProjectTotalMonthsRequired;
    public NodeBuildingType ExtraConstructionProjectType;
    public float ExtraConstructionProjectMonthsRemaining;
    public float ExtraConstructionProjectTotalMonthsRequired;
    public float ArmadaImprovementMonthsRemaining;
    public float ArmadaImprovementMonthsTotalMonthsRequired;
    public float ArmadaConstructionMonthsRemaining;
    public float ArmadaConstructionMonthsTotalMonthsRequired;
    public float ProgressTowardsNextUnitOfUsableLand;

    public Alien HiveQueen;
    public Alien Spokespeltian;
    public double PeltianVotingProxies;
    public int MonthsUntilNextRogueAsteroidOrThoraxianHunter;
    public float LastDX;
    public float LastDY;
    public Alien BoarineRegent;

    public NodeBuildingType NormalAcutianIndustrialBuildingUnderConstruction;
    public float NormalAcutianIndustrialBuildingMonthsRemaining;
    public float NormalAcutianIndustrialBuildingTotalMonthsRequired;
    public NodeBuildingType ExtraAcutianIndustrialBuildingUnderConstruction;
    public float ExtraAcutianIndustrialBuildingMonthsRemaining;
    public float ExtraAcutianIndustrialBuildingTotalMonthsRequired;
    public int InfluenceChangeFromAcutianBuildingsDestroyed;
    public int MonthsUntilNextAcutianIndustryQuorum;
    public int AllShipProductionShutDownForXMonths;
    public int ShipConstructionSpeedQuarteredForXMonths;
    public float RemainingCiviliansLeftToKillBeforePOW;
    public float SolarDateOfLastGroundAttack;
    public NodeImageType SpecialImageType;
    public int SpaceJunkBuildup;
    public RaceType OriginalOwner;

    /// <summary>
    /// One float per building type, written with its length prefix right after the spy probe
    /// counts.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_NodeBuildingType<float> PartialConstructionDispatchProgress =
        new ZenmevelEnumIndexedArray_NodeBuildingType<float>( NodeBuildingType.Length );

    /// <summary>
    /// Created by NPCCombatRecord.Create() and serialized inline without a presence flag, unlike
    /// CurrentEvent and OutsourcedContract.
    /// </summary>
    public NPCCombatRecord MostRecentDay_NPCCombatRecord = NPCCombatRecord.Create();

    /// <summary>
    /// Each entry pairs a building type with a float. SerializeTo writes the type as an int, then
    /// the float.
    /// </summary>
    public readonly List<Pair<NodeBuildingType, float>> RecentBuildingDestructions = new List<Pair<NodeBuildingType, float>>();

    public int ScheduledAutoResovleDoNextStepAfterGameSecond;
    public bool ScheduledAutoResolveCombatBlockingMovement;
    public int ScheduledAutoResovleStartedOnGameSecond;
    public float PlayerOutpostsOnly_AutoresolveProgressTowardsTakingPowerDamage;
    public double AutoresolveProgressTowardsTakingPopulationDamage;
    public float SecondsUntilNextSkirmisherSpawn;
    public float EmergencyReserveSquadrons;
    public int GameSecondOfLastDefensiveBuildingFire;

    #region NonSimNodeDecorations
    /// <summary>
    /// This list and the attack, debug and rationale fields that follow are not written by
    /// SerializeTo, so their values are not carried through a save or network send.
    /// </summary>
    public readonly List<NonSimNodeDecoration> SatelliteDecorations = new List<NonSimNodeDecoration>();
    #endregion

    #region TemporaryAttackValues
    #region CurrentlyUnderAttackValues
        public float CurrentlyUnderAttackBy_ArmadaPower;
        public int CurrentlyUnderAttackBy_GroundPower;
        public readonly List<Armada> CurrentlyUnderAttackBy_Armadas = new List<Armada>();
        
        public MetaMapNode lastResult_DockedNode;
        public MetaMapNode lastResult_AutoresolveTargetNode;
    #endregion
    #region DebugText
        public string DebugText = "";
    #endregion

    #endregion

    private float localGroundDefenseAddition = 0;
    private bool useHSV = false;
    private float nextHueShift = -1;
    
    /// <summary>
    /// Not serialized, unlike the other per-race arrays such as SpyProbesByRace.
    /// </summary>
    public ZenmevelEnumIndexedArray_RaceType<int> CurrentlyUnderGroundInvasiontBy_ArmadaCount =
        new ZenmevelEnumIndexedArray_RaceType<int>( RaceType.Length );
    public float RemainingShakeTime;
    private const float MAX_GROUND_POWER = 999;

    public bool CurrentlyMarkedAsDefendingAnAlly;
    public float CurrentlyDefendedByAllies_ArmadaBasePower;
    public float CurrentlyDefendedByAllies_ArmadaEffectivePower;
    public readonly List<Armada> CurrentlyDefendedByAllies_Armadas = new List<Armada>();

    #region LocalMultipliersRationale
    /// <summary>
    /// Plain strings of rationale text; none of the strings in these regions is serialized.
    /// </summary>
    public string LocalGroundCombatMultiplierParts = "";
    public string EffectiveAttackerGroundPowerForRaceParts = "";

    #endregion

    #region Rates
        public string BirthDeathRateParts = "";
        public string IsDefenseShipProductionCompletelyBlockedReason = "";
    #endregion
    #region ConstructionRates
        public string BuildingConstructionMultiplierParts = "";
        public string DefenseConstructionMultiplierParts = "";
    #endregion

    public GameImage OverrideImage;
    /// <summary>
    /// These four dates are the last values in the scalar block of SerializeTo.
    /// </summary>
    public float LastDateSuccessfullyAttackedByPlayer;
    public float LastDateSuccessfullyDefendedByPlayer;
    public float LastDateSabotaged;
    public float LastDateOfAttackDuringDispatchNotification;

    /// <summary>
    /// Bounds and the Working and mapgen fields below are absent from SerializeTo.
    /// </summary>
    public ZenmevelRectangle Bounds;
    public int WorkingInt;
    public int WorkingDistance;
    public int WorkingDistance2;
    public int DuringMapgen_DistanceToHQ;
    public bool WorkingHasBeenChecked;

    /// <summary>
    /// Field initializers have already allocated the other enum-indexed arrays before this body
    /// runs. Population is built here because it passes this, which a field initializer cannot
    /// reference. Both loops run from None up to Length, so the None index also gets a list and an
    /// inner array.
    /// </summary>
    private MetaMapNode( int PrimaryKeyID, MetaMapNodeType Type ) {
        this.PrimaryKeyID = PrimaryKeyID;
        TypeData = Type.GetData();
        Population = new ZenmevelEnumIndexedArray_ProfessionType<int>( ProfessionType.Length, this );//pass this through for debug stuff
        for ( RCIBarType barType = RCIBarType.None; barType < RCIBarType.Length; barType++ ) HistoricalRCIData[barType] = new List <HistoricalDataPoint>();
        for ( RaceType minorityRaceType = RaceType.None; minorityRaceType < RaceType.Length; minorityRaceType++ ) {
            MinorityPopulation[minorityRaceType] = new ZenmevelEnumIndexedArray_MinorityPopulationType<int>( MinorityPopulationType.Length );
        }
        PreloadAllImages();
    }
    /// <summary>
    /// Throws when the process mode is MultiplayerClient, so new keys are drawn from World only in
    /// other modes. The node itself is then built by CreateNewWithExistingID.
    /// </summary>
    public static MetaMapNode CreateNewOnServerOnly( MetaMapNodeType Type, Vector2 Location, RaceTypeData Owner ) {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) throw new Exception( "CreateNewOnServerOnly called on client!" );
        return CreateNewWithExistingID( World.Instance.GetNextMetaMapNodePrimaryKeyID(), Type, Location, Owner );
    }

    /// <summary>
    /// Sets Location and Owner first, then calls SetMetaMapBounds and registers the node with
    /// World.Instance. The node is therefore already in the world when the caller receives it.
    /// Nothing here checks that PrimaryKeyID is unused.
    /// </summary>
    public static MetaMapNode CreateNewWithExistingID( int PrimaryKeyID, MetaMapNodeType Type, Vector2 Location, RaceTypeData Owner ) {
        MetaMapNode Node = new MetaMapNode( PrimaryKeyID, Type );
        Node.Location = Location;
        Node.Owner = Owner;
        Node.SetMetaMapBounds();
        World.Instance.AddNode( Node );
        return Node;
    }

    /// <summary>
    /// Written among the scalar fields, right after the informant flag.
    /// </summary>
    public bool HasBeenDestroyedByMetaMapAOE;
    /// <summary>
    /// Appends values by position, with no field names, so the sequence here is the format:
    /// inserting, removing or reordering any write shifts everything after it. References become
    /// primary keys, with -1 for null. Optional objects get a bool flag before their data, and each
    /// enum-indexed array is preceded by its enum length. IsForSendingOverNetwork is passed
    /// unchanged to every nested SerializeTo.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
        // Enums are cast to int. Doubles such as CurrentAngleRadians, PeltianVotingProxies and
        // AutoresolveProgressTowardsTakingPopulationDamage are narrowed to float. The
        // TotalMonthsRequired values are written near the end of the chain, not beside their
        // MonthsRemaining partners.
        Buffer
            .AddItem( (int)TypeData.Type )
            .AddItem( PrimaryKeyID )
            .AddItem( IndividualName )
            .AddItem( Location.x )
            .AddItem( Location.y )
            .AddItem( (int)Owner.Type )
            .AddItem( (int)OverrideImageType )
            .AddItem( OverrideImageWidth )
            .AddItem( NodeID )
            .AddItem( Destination == null ? -1 : Destination.PrimaryKeyID )
            .AddItem( DestinationOffset.x )
            .AddItem( DestinationOffset.y )
            .AddItem( (int)this.PlanetTypeData.Type )
            .AddItem( BaseIsPlayerOwned )
            .AddItem( UsableLandArea )
            .AddItem( UnusableLandArea )
            .AddItem( HasPlayerInformant )
            .AddItem( HasBeenDestroyedByMetaMapAOE )
            .AddItem( (int)OutpostTypeToConstruct )
            .AddItem( WasUnderOverwhelmingAttackOnLastCheck )
            .AddItem( (float)CurrentAngleRadians )
            .AddItem( (int)TrendingRCIValue )
            .AddItem( TrendingPositive )
            .AddItem( TrendRemainingMonths )
            .AddItem( (int)CurrentDisease )
            .AddItem( OutsourcedContractRemainingTime )
            .AddItem( IsDerelict )
            .AddItem( HasDoubledShipConstructionRateForXMonths )
            .AddItem( HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral )
            .AddItem( HasHaltedShipConstructionRateForXMonths )
            .AddItem( MonthsSinceDiseaseBegan )
            .AddItem( DiseaseIsInRemission )
            .AddItem( HasPlayerAttackBeacon )
            .AddItem( (int)HiveQueenMood )
            .AddItem( HiveQueenLocalAssassinations )
            .AddItem( HiveQueenMonthsUntilNextMoodSwing )
            .AddItem( MonthsUntilNextHiveQueen )
            .AddItem( BirthRateDoubledForXMonths )
            .AddItem( (int)NormalConstructionProjectType )
            .AddItem( NormalConstructionProjectMonthsRemaining )
            .AddItem( (int)ExtraConstructionProjectType )
            .AddItem( ExtraConstructionProjectMonthsRemaining )
            .AddItem( ArmadaImprovementMonthsRemaining )
            .AddItem( ArmadaConstructionMonthsRemaining )
            .AddItem( ProgressTowardsNextUnitOfUsableLand )
            .AddItem( HiveQueen == null ? -1 : HiveQueen.PrimaryKeyID )
            .AddItem( Spokespeltian == null ? -1 : Spokespeltian.PrimaryKeyID )
            .AddItem( (float)PeltianVotingProxies )
            .AddItem( MonthsUntilNextRogueAsteroidOrThoraxianHunter )
            .AddItem( LastDX )
            .AddItem( LastDY )
            .AddItem( BoarineRegent == null ? -1 : BoarineRegent.PrimaryKeyID )
            .AddItem( (int)NormalAcutianIndustrialBuildingUnderConstruction )
            .AddItem( NormalAcutianIndustrialBuildingMonthsRemaining )
            .AddItem( (int)ExtraAcutianIndustrialBuildingUnderConstruction )
            .AddItem( ExtraAcutianIndustrialBuildingMonthsRemaining )
            .AddItem( InfluenceChangeFromAcutianBuildingsDestroyed )
            .AddItem( MonthsUntilNextAcutianIndustryQuorum )
            .AddItem( AllShipProductionShutDownForXMonths )
            .AddItem( ShipConstructionSpeedQuarteredForXMonths )
            .AddItem( RemainingCiviliansLeftToKillBeforePOW )
            .AddItem( SolarDateOfLastGroundAttack )
            .AddItem( (int)SpecialImageType )
            .AddItem( SpaceJunkBuildup )
            .AddItem( (int)OriginalOwner )
            .AddItem( ScheduledAutoResolveCombatWithNodeID )
            .AddItem( ScheduledAutoResovleDoNextStepAfterGameSecond )
            .AddItem( ScheduledAutoResolveCombatBlockingMovement )
            .AddItem( SecondsUntilNextSkirmisherSpawn )
            .AddItem( ShouldBeRemovedWhenContractIDNoLongerPresent )
            .AddItem( EmergencyReserveSquadrons )
            .AddItem( ScheduledAutoResovleStartedOnGameSecond )
            .AddItem( PlayerOutpostsOnly_AutoresolveProgressTowardsTakingPowerDamage )
            .AddItem( (float)AutoresolveProgressTowardsTakingPopulationDamage )
            .AddItem( GameSecondOfLastDefensiveBuildingFire )
            .AddItem( NormalConstructionProjectTotalMonthsRequired )
            .AddItem( ExtraConstructionProjectTotalMonthsRequired )
            .AddItem( NormalAcutianIndustrialBuildingTotalMonthsRequired )
            .AddItem( ExtraAcutianIndustrialBuildingTotalMonthsRequired )
            .AddItem( ArmadaConstructionMonthsTotalMonthsRequired )
            .AddItem( ArmadaImprovementMonthsTotalMonthsRequired )
            .AddItem( LastDateSuccessfullyAttackedByPlayer )
            .AddItem( LastDateSuccessfullyDefendedByPlayer )
            .AddItem( LastDateSabotaged )
            .AddItem( LastDateOfAttackDuringDispatchNotification )
            ;

        // Object lists are written as a count, then each element's own serialization.
        Buffer.AddItem( Contracts.Count );
        for ( int i = 0; i < Contracts.Count; i++ ) Contracts[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( DefenseArmadas.Count );
        for ( int i = 0; i < DefenseArmadas.Count; i++ ) DefenseArmadas[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        // The length is written even though the enum fixes it, so the number of following values
        // is explicit. For example, a Length of 5 writes 5 and then five ints, the None slot
        // included.
        Buffer.AddItem( (int)ProfessionType.Length );
        for ( ProfessionType pt = ProfessionType.None; pt < ProfessionType.Length; pt++ ) Buffer.AddItem( Population[pt] );

        Buffer.AddItem( (int)StockpileItemType.Length );
        for ( StockpileItemType thisEnum = StockpileItemType.None; thisEnum < StockpileItemType.Length; thisEnum++ ) Buffer.AddItem( Stockpile[thisEnum] );

        Buffer.AddItem( (int)RaceType.Length );
        // Each race writes a presence flag first, with the inner length and values following when
        // it is true. The constructor fills every slot, so the flag starts out true for all races.
        for ( RaceType raceType = RaceType.None; raceType < RaceType.Length; raceType++ ) {
            Buffer.AddItem( MinorityPopulation[raceType] != null );
            if ( MinorityPopulation[raceType] != null ) {
                Buffer.AddItem( (int)MinorityPopulationType.Length );
                for ( MinorityPopulationType mpt = MinorityPopulationType.None; mpt < MinorityPopulationType.Length; mpt++ ) Buffer.AddItem( MinorityPopulation[raceType][mpt] );
            }
        }

        Buffer.AddItem( (int)RCIBarType.Length );
        for ( RCIBarType raceType = RCIBarType.None; raceType < RCIBarType.Length; raceType++ ) Buffer.AddItem( doNotDirectlyReference_RCIValues[raceType] );

        // CurrentEvent is optional: only false is written when it is null; otherwise true is
        // followed by the event's own data.
        Buffer.AddItem( CurrentEvent != null );
        if ( CurrentEvent != null ) CurrentEvent.SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( HasHadDiseases.Count );
        // Disease types are written as ints, preceded by the list count.
        for ( int i = 0; i < HasHadDiseases.Count; i++ ) Buffer.AddItem( (int)HasHadDiseases[i] );

        Buffer.AddItem( OutsourcedContract != null );
        if ( OutsourcedContract != null ) OutsourcedContract.SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( (int)NodeBuildingType.Length );
        for ( NodeBuildingType building = NodeBuildingType.None; building < NodeBuildingType.Length; building++ ) Buffer.AddItem( Buildings[building] );

        // The three resource arrays each repeat their own length prefix, in this order: stores,
        // generation per month, colonized moons.
        Buffer.AddItem( (int)PlanetRawResourceType.Length );
        for ( PlanetRawResourceType thisResource = PlanetRawResourceType.None; thisResource < PlanetRawResourceType.Length; thisResource++ ) Buffer.AddItem( ResourceStoresInternal[thisResource] );

        Buffer.AddItem( (int)PlanetRawResourceType.Length );
        for ( PlanetRawResourceType thisResource = PlanetRawResourceType.None; thisResource < PlanetRawResourceType.Length; thisResource++ ) Buffer.AddItem( ResourceGenerationPerMonth[thisResource] );

        Buffer.AddItem( (int)PlanetRawResourceType.Length );
        for ( PlanetRawResourceType thisResource = PlanetRawResourceType.None; thisResource < PlanetRawResourceType.Length; thisResource++ ) Buffer.AddItem( ColonizedMoonsForResources[thisResource] );

        Buffer.AddItem( (int)TariffedPlanetIDs.Count );
        for ( int thisResource = 0; thisResource < TariffedPlanetIDs.Count; thisResource++ ) Buffer.AddItem( TariffedPlanetIDs[thisResource] );

        Buffer.AddItem( (int)ContractType.Length );
        for ( ContractType contractType = ContractType.None; contractType < ContractType.Length; contractType++ ) Buffer.AddItem( HiveQueenDealCostMultipliers[contractType] );

        Buffer.AddItem( (int)PlanetaryBudgetCategory.Length );
        for ( PlanetaryBudgetCategory cat = PlanetaryBudgetCategory.None; cat < PlanetaryBudgetCategory.Length; cat++ ) Buffer.AddItem( (int)BudgetPriorities[cat] );

        Buffer.AddItem( (int)PlanetaryBudgetCategory.Length );
        for ( PlanetaryBudgetCategory cat = PlanetaryBudgetCategory.None; cat < PlanetaryBudgetCategory.Length; cat++ ) Buffer.AddItem( BudgetPercentages[cat] );

        Buffer.AddItem( AcutianCEOs.Count );
        // Only the IDs are written; the alien objects themselves are not.
        for ( int i = 0; i < AcutianCEOs.Count; i++ ) Buffer.AddItem( AcutianCEOs[i].PrimaryKeyID );

        Buffer.AddItem( BurlustWarlords.Count );
        for ( int i = 0; i < BurlustWarlords.Count; i++ ) Buffer.AddItem( BurlustWarlords[i].PrimaryKeyID );

        Buffer.AddItem( (int)RCIBarType.Length );
        // Nested layout: the bar type length, then for each bar a point count and its points.
        for ( RCIBarType barType = RCIBarType.None; barType < RCIBarType.Length; barType++ ) {
            Buffer.AddItem( HistoricalRCIData[barType].Count );
            for ( int i = 0; i < HistoricalRCIData[barType].Count; i++ ) HistoricalRCIData[barType][i].SerializeTo( Buffer, IsForSendingOverNetwork );
        }


        Buffer.AddItem( Modifiers.Count );
        for ( int i = 0; i < Modifiers.Count; i++ ) Modifiers[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( (int)RaceType.Length );
        for ( RaceType raceType = RaceType.None; raceType < RaceType.Length; raceType++ ) Buffer.AddItem( SpyProbesByRace[raceType] );

        Buffer.AddItem( (int)NodeBuildingType.Length );
        for ( NodeBuildingType building = NodeBuildingType.None; building < NodeBuildingType.Length; building++ ) Buffer.AddItem( PartialConstructionDispatchProgress[building] );
        // Follows the building progress array directly, with no flag or count.
        MostRecentDay_NPCCombatRecord.SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( (int)RaceType.Length );
        // Per-race doubles are narrowed to float, preceded by the race count.
        for ( RaceType raceType = RaceType.None; raceType < RaceType.Length; raceType++ )
            Buffer.AddItem(
                (float)AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage[raceType] );

        // Each entry becomes two values: the building type as an int, then its float.
        Buffer.AddItem( RecentBuildingDestructions.Count );
        for( int i = 0; i < RecentBuildingDestructions.Count; i++ ) {
            Buffer.AddItem( (int)RecentBuildingDestructions[i].LeftItem );
            Buffer.AddItem( RecentBuildingDestructions[i].RightItem );
        }
    }

    private int LastOrdersChangeRound = -1;
    public string NotMayBeReinforcedReason = "";

    public GameImage SpecialImage;

    private float[] NextMetaMapRemainingForActualShotAnimations = new float[30];

    private float accumulatedOnMovementSeconds = 0;

    /// <summary>
    /// Both timestamps start one second before the node is constructed and use local wall-clock
    /// time, not game seconds.
    /// </summary>
    private DateTime TimeSinceLastBombed = System.DateTime.Now.AddSeconds( -1 );
    private DateTime TimeSinceLastGroundAttacked = System.DateTime.Now.AddSeconds( -1 );

    /// <summary>
    /// Major dockable nodes use the homeworld template while the current owner is the original
    /// owner, and the conquest template after the node has changed hands; both fill in
    /// IndividualName and the owner's name. Destroyed planets use a Hydral-specific template that
    /// takes only the owner's name, or a general template that takes both. Every other type defers
    /// to MetaMapNodeTypeData.GetName.
    /// </summary>
    public string GetEffectiveName() {
        if ( TypeData.IsMajorDockableNode ) {
            if ( OriginalOwner == Owner.Type )
                return string.Format( Language.Current.GetValue( "PlanetTooltip_Homeworld" ), IndividualName, Owner.Name );
            else
                return string.Format( Language.Current.GetValue( "PlanetTooltip_Conquest" ), IndividualName, Owner.Name );
        } else if ( TypeData.IsDestroyedPlanet ) {
            if ( TypeData.Type == MetaMapNodeType.DestroyedHydralPlanet )
                return string.Format( Language.Current.GetValue( "PlanetTooltip_DestroyedHydral" ), Owner.Name );
            else
                return string.Format( Language.Current.GetValue( "PlanetTooltip_Destroyed" ), IndividualName, Owner.Name );
        }
        else
            return MetaMapNodeTypeData.GetName( this, true, false );
    }

    /// <summary>
    /// Names the outpost first. Only for betrayal-controlled owners does it then ask each defense
    /// armada to name itself; other owners' armadas are left untouched here.
    /// </summary>
    public void AssignNameIfHasNone() {
        AssignNameIfHasNone_Outpost();
        if ( Owner.State.IsBetrayalControlledRace ) {
            for ( int i = 0; i < DefenseArmadas.Count; i++ )
                DefenseArmadas[i].AssignNameIfHasNone();
        }
    }

    /// <summary>
    /// Non-outposts, and nodes that already have a non-empty name, return unchanged.
    /// </summary>
    private void AssignNameIfHasNone_Outpost() {
        if ( !TypeData.IsOutpost ) return;
        if ( IndividualName != null && IndividualName.Length > 0 ) return;
        string tempString = "";
        bool Exists;
        // Draws the type prefix plus a generated name until World reports the name is not in use.
        // A result equal to "???" ends the loop without that lookup, so it is assigned even if
        // another node already holds it.
        do {
            tempString = TypeData.OutpostPrefix + Configuration.GetNewOutpostName();
            Exists = tempString != "???" && World.Instance.GetHasPlanetOrOutpostNameAlready( tempString );
        } while ( Exists );
        IndividualName = tempString;
    }
}
