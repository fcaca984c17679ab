/*
 * Holds the state of one whole campaign in a single shared object: random seeds, game clocks, race
 * and alien politics, fleet history, quests, notifications, meta-map nodes and player settings.
 * The static Instance is built the first time the class is used, so every field initializer runs
 * before the private constructor body, which then fills the fleet-history slots. Two computed
 * properties read the fractional part of SolarMonths to give timing within the current month.
 * IsSimulationPaused combines the player's chosen speed, the post-contract fast-forward counter
 * and whether combat is active. HandleLocalWorldStart runs the local start-up steps in order:
 * zoom, record the game id on the local profile, start a server for a multiplayer host, then
 * center the view.
 */
using System;
using System.Collections.Generic;

public partial class World
{
    /// <summary>
    /// The constructor is private, so this is the only World; field initializers that draw from
    /// Configuration.PermanentRandom run once, when this instance is created.
    /// </summary>
    public static readonly World Instance = new World();
    private World()
    {
        // Steps through the enum values from EffectivePower up to, but not including, the Length
        // sentinel, which is also the size given to both history arrays.
        for ( FleetGraphWindowDisplayType fgwdt = FleetGraphWindowDisplayType.EffectivePower; fgwdt < FleetGraphWindowDisplayType.Length; fgwdt++ )
        {
            // Gives each graph type an empty list for both the player and pirate sides, so code
            // that records a data point can append to it directly.
            this.HistoricalPlayerShipsData[fgwdt] = new List<HistoricalDataPoint>();
            this.HistoricalPirateShipsData[fgwdt] = new List<HistoricalDataPoint>();
        }
    }

    /// <summary> This is the most important player setting, user faction, changing this changes things QUITE A LOT </summary>
    public RaceType PlayerRace;

    public StrategicDifficultyTypeData DifficultyStrategic;
    public CombatDifficultyTypeData DifficultyCombat;

    public int GravityModifier = 800;

    public int MapRandomSeed;

    public long SolarMapRelativeSeconds;
    public float SolarMapRelativeSecondPartial;

    public long CampaignRealSecondsPlayed;
    public float CampaignRealSecondPartial;

    /// <summary>
    /// The combat-related seed to be used the next time combat starts.
    /// </summary>
    public int NextCombatSeed = Configuration.PermanentRandom.Next();

    /// <summary>
    /// A single persistent random over the course of the game,
    /// used during combat.
    /// N.B. this now uses Mersenne Twister for more repeatability
    /// out of the random number generator
    /// </summary>
    public readonly MersenneTwister CombatRandom = new MersenneTwister( Configuration.PermanentRandom.Next() );

    public readonly List<ZenmevelPoint> PotentialPirateSpawnPoints = new List<ZenmevelPoint>();

    #region Multiplayer
    // We store these so that we can use them to override the client's contact flags
    public readonly List<RaceType> RacesPlayerHasMadeOfficialContactWith = new List<RaceType>();
    #endregion Multiplayer
    #region Races
    public readonly List<RaceState> Races = new List<RaceState>();
    /// <summary>
    /// The player's own state (RaceType.None), kept apart from the races in Races.
    /// </summary>
    public RaceState PlayerState;

    public float SecondsUntilNextBlackMarketSpawn = -1;
    public readonly List<PirateBaseData> PirateBases = new List<PirateBaseData>();
    public readonly List<int> EventSlotCooldowns = new List<int>();
    public readonly List<TradeRoute> TradeRoutes = new List<TradeRoute>();

    public readonly List<PlanetRawResourceType> ResourcesPresentAtAll = new List<PlanetRawResourceType>();
    /// <summary>
    /// Each enum-indexed array is sized by its enum's Length sentinel, which gives one slot per
    /// enum value.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PlanetRawResourceType<int> PlayerResourceCargo =
        new ZenmevelEnumIndexedArray_PlanetRawResourceType<int>( PlanetRawResourceType.Length );


    public readonly ZenmevelEnumIndexedArray_TechType<bool> PlayerTechs =
        new ZenmevelEnumIndexedArray_TechType<bool>( TechType.Length );
    #endregion Races

    #region Aliens
    public readonly List<Alien> AllAliensEver = new List<Alien>();

    public readonly List<IBleat> AllBleatsEver = new List<IBleat>();
    public readonly List<IBleat> BleatScrollQueue = new List<IBleat>();
    public readonly List<IBleat> BleatNewsTicker = new List<IBleat>();
    public Alien SkylaxianSpeakerForTheSenate;

    public readonly List<Alien> EvuckCouncilMembers = new List<Alien>();
    public int NumberOfEvuckCouncilDeaths;
    public int NumberOfEvuckCouncilAssassinations;
    public readonly ZenmevelEnumIndexedArray_BribeType<int> PlayerBribeItems = new ZenmevelEnumIndexedArray_BribeType<int>( BribeType.Length );

    public readonly List<Alien> AndorPartySpeakers = new List<Alien>();
    public readonly ZenmevelEnumIndexedArray_AndorPartyType<int> AndorParliament = new ZenmevelEnumIndexedArray_AndorPartyType<int>( AndorPartyType.Length );
    public AndorPartyType _AndorRulingParty;

    public int NumberOfAssassinatedBoarineRegents;
    
    public readonly ZenmevelEnumIndexedArray_EvidenceType<int> PlayerEvidenceItems = new ZenmevelEnumIndexedArray_EvidenceType<int>( EvidenceType.Length );
    
    public int DeadBurlustWarlordsFactor;
    public int NumberOfPrimeWarlordsKilledByPlayerInDuels;
    #endregion Aliens

    /// <summary>
    /// These two arrays start without lists; the constructor adds one list per display type to each
    /// array, and that must happen before any history is recorded.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<List<HistoricalDataPoint>> HistoricalPirateShipsData =
        new ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<List<HistoricalDataPoint>>( FleetGraphWindowDisplayType.Length );
    public readonly ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<List<HistoricalDataPoint>> HistoricalPlayerShipsData =
        new ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<List<HistoricalDataPoint>>( FleetGraphWindowDisplayType.Length );

    public float PirateShipPowerGrowth = 0;
    public float ObscuraPowerGrowth = 0;

    public readonly List<ShipType> OtherPlayerShips = new List<ShipType>();

    public float CombatSpeedRequestedByPlayer = 1f;
    public float SimulationSpeedSetByPlayer = 1f;

    public float _Credit;

    public CampaignConclusionType ConclusionType = CampaignConclusionType.None;

    public OverlayType CurrentOverlay;
    public bool HasPlayerOpenedBlackMarketMercScreen;
    public float PlayerContractedScientists;
    public float PlayerContractedConstructionWorkers;
    public int PlayerContractedSecurity;

    public int PlayerBossesDirectlyKilled;

    public MetaMapType MetaMapType = MetaMapType.Default;
    public SolarMapBackgroundType SolarMapBackground = SolarMapBackgroundType.Standard;
    public GameModeType GameMode = GameModeType.Standard;

    public string UniqueGameIdentifier = "";

    public double SolarMonths;
    public float RemainingMonthsToSuperFastForwardAfterContract;

    //This variable is 'per world' now as opposed to 'per sector'
    public int RemainingMonthsUntilNextAFAAttack;

    public int MonthsUntilNextHydralTechSignal;
    public int MonthsUntilNextHomeworldSignal;

    public int RemainingHydralTechSignals;
    public int RemainingHomeworldSignals;

    //another 'per world' signal
    public int RemainingMonthsUntilNextAssassinAttack;
    public int RemainingMonthsUntilNextAssassinsFromHostileInfluenceAttack;

    public int RemainingMonthsUntilNextThoraxianHunterAttack;

    public int MonthsUntilNextPirateConvoySignal;
    public int RemainingPirateConvoySignals;

    public Contract PlayerMustFight_Contract;

    public readonly List<ShipSystemType> PlayerUnlockedSpecialAbilities =
        new List<ShipSystemType>();

    public int GlobalLastPlayerPrimaryKeyID = -1;
    public int GlobalLastMetaMapNodePrimaryKeyID = -1;
    public int GlobalLastShipPrimaryKeyID = -1;
    public int GlobalLastContractPrimaryKeyID = -1;
    public int GlobalLastLoanPrimaryKeyID = -1;
    public int GlobalLastAlienPrimaryKeyID = -1;

    public float BleatNewsTickerXOffsetOfLeftmostItem = 0f;

    /// <summary> Experimental: Will armadas respond to hovering? </summary>
    public bool AllowHoveringOverArmadas = true;
    /// <summary> Experimental: Will right-clicking on armadas do anything? </summary>
    public bool AllowClickToAttackArmadas = false;

    public readonly ZenmevelEnumIndexedArray_ContractDivision<bool> HasPlayerOpenedContractsScreen =
        new ZenmevelEnumIndexedArray_ContractDivision<bool>( ContractDivision.Length );

    #region Civs
    public bool HasFederationFormed;
    public bool HasSolarAxisPactFormed;
    public bool HasSolarAxisPactDissolved;
    public bool HasTOSFormed;
    public bool HasTOSDissolved;
    public bool HasSOGPFormed;
    public bool HasSOGPDissolved;
    public bool HasUtopiaFormed;
    public bool HasUtopiaDissolved;
    public bool HasUISFormed;
    public bool HasUISDissovled;
    public bool HasThoraxianProtectorateFormed;
    public bool HasThoraxianProtectorateDissolved;

    public bool HaveObscuraCapturedPlanet;
    public float ObscuraMultiplier;
    public int ObscuraMaxPlanetsHeld;
    public int HydralMaxPlanetsHeld;
    public bool PirateEmpireExists;
    public int FirstPirateBaseFoundedInMonth;

    public int HiveQueenGlobalAssassinations;
    #endregion Civs
    #region Techs
    public readonly ZenmevelEnumIndexedArray_TechType<float> PartialTechDispatchProgress =
        new ZenmevelEnumIndexedArray_TechType<float>( TechType.Length );
    #endregion Techs

    #region Statistics
    public StatisticSet InGameStatistics = new StatisticSet( StatisticsSetType.PerWorld );
    public string PlayerNotes = "";
    #endregion Statistics

    public bool IsIronman;
    public string AutosaveIronmanName = "IronmanSave";
    public const string AutosavePreContractName = "AutosaveJustBeforeStartingContract";
    public const string AutosavePreCombatName = "AutosaveAtStartOfCombat";

    public readonly List<LogBookPage> LogBookPages = new List<LogBookPage>();

    public CombatEncounter CurrentCombat;
    public bool IsMultiplayer;

    /// <summary>
    /// All three arrays are sized by GameMechanicType.Length, so the same integer value of the enum
    /// indexes the win count, contract count and enabled flag for one mechanic.
    /// </summary>
    public readonly int[] Mechanics_CombatWins = new int[(int)GameMechanicType.Length];
    public readonly int[] Mechanics_ContractsDone = new int[(int)GameMechanicType.Length];
    public readonly bool[] Mechanics_Enabled = new bool[(int)GameMechanicType.Length];

    public readonly List<ConductType> EnabledConducts = new List<ConductType>();
    public readonly List<Expansion> EnabledExpansions = new List<Expansion>();
    public readonly List<ExplanationType> AlreadyExplained = new List<ExplanationType>();
    /// <summary>
    /// One entry per ExplanationType value, indexed by the integer value of the enum, alongside the
    /// AlreadyExplained list.
    /// </summary>
    public readonly float[] ExplanationTypes_SolarMonthExplained = new float[(int)ExplanationType.Length];
    public readonly float[] Quests_TimeRemainingUntilCanBeTakenAgain_AtAll = new float[(int)QuestType.Length];
    /// <summary>
    /// Only the outer array, one slot per QuestType, is allocated here; each inner per-race array
    /// is null until it is assigned, so it must be created before it is indexed.
    /// </summary>
    public readonly float[][] Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace = new float[(int)QuestType.Length][];
    public readonly List<Quest> CurrentQuests = new List<Quest>();
    public readonly List<NarrativePage> QueuedNarrativePages = new List<NarrativePage>();
    public readonly List<NarrativePageGroupEntry> NarrativePageLog = new List<NarrativePageGroupEntry>();
    public DateTime StartedPlayingAt = DateTime.MinValue;
    /// <summary>
    /// Unlike the arrays around it, this one is not readonly, so the whole array can be replaced
    /// rather than only changed in place.
    /// </summary>
    public bool[] ThisSessionOptOutStatuses = new bool[(int)OptOutType.Length];
    public readonly List<String> AllPossibleShipBaseNames = new List<String>();

    #region Player profiles
    public readonly List<PlayerAccount> AllPlayerAccounts = new List<PlayerAccount>();
    #endregion Player profiles

    #region Home Fleet
    /// <summary>
    /// The player's Home Fleet collection.
    /// This is what the player owns, who they are, how they win the game, and generally accounts
    /// for pretty much everything about the player.
    /// </summary>
    public PlayerShipMetaGameData HomeFleet;

    public readonly ZenmevelEnumIndexedArray_ShipType<ShipDesign> PlayerDesigns_DoNotDirectlyReference =
        new ZenmevelEnumIndexedArray_ShipType<ShipDesign>( ShipType.Length );
    #endregion Home Fleet

    #region Combat Practice
    public readonly List<int> LastCombatPracticeQuantities = new List<int>();
    public readonly List<ShipType> LastCombatPracticeShipTypes = new List<ShipType>();
    #endregion Combat Practice

    #region Notifications
    public readonly List<Notification> SidebarNotifications = new List<Notification>();

    public readonly List<Notification> AllNotifications = new List<Notification>();

    public bool NotificationQueueChangedSinceLastDraw = true;
    #endregion Notifications

    #region Metamap Overlay
    public readonly List<MetaMapNode> AllMetaMapNodes = new List<MetaMapNode>();
    public bool PauseAfterAnimationOfPlayerMovement = false;

    public readonly List<MetaMapNode> AllPlanets = new List<MetaMapNode>();

    /// <summary>
    /// Treats the fractional part of SolarMonths as progress through the current month, with each
    /// month lasting 20 seconds. For example, SolarMonths = 3.25 gives a floor of 3, progress 0.25
    /// and remaining 0.75, so 15 seconds are returned. For a whole number such as 4.0 it returns
    /// the full 20.
    /// </summary>
    public double SecondsUntilNextMonth
    {
        get
        {
            double str = ( 1.0 ) - ( this.SolarMonths - Math.Floor( World.Instance.SolarMonths ) );
            return 20 * str;
        }
    }
    /// <summary>
    /// The counterpart of SecondsUntilNextMonth: for SolarMonths = 3.25 it returns 0.25 * 20 = 5
    /// seconds, and the two properties always add up to 20.
    /// </summary>
    public double SecondsProgressTowardNextMonth
    {
        get
        {
            double str = ( this.SolarMonths - Math.Floor( World.Instance.SolarMonths ) );
            return 20 * str;
        }
    }

    #region Animation
    public ZenmevelPoint AnimatingMetamapMovement_Origin = ZenmevelPoint.Zero;
    public ZenmevelPoint AnimatingMetamapMovement_Target = ZenmevelPoint.Zero;
    public float AnimatingMetamapMovement_DistanceRemaining = 0;
    #endregion Animation
    #endregion Metamap Overlay

    #region Check on planet orders
    public int OrdersChangeRound = 0;
    public int OrdersChangedThisRound = 0;
    #endregion Check on planet orders

    public bool IsCurrentlyInNonPrimarySimStep = false;
    public bool DoHandlingOfPrimarySimPerTurnStuff = false;

    public const int MAX_SLOTS_ON_SERVER = 8;

    #region Logic
    /// <summary>
    /// Checked in this order: any positive player speed means the game is running. With a speed of
    /// 0 it still runs while super-fast-forward months remain after a contract, but only when no
    /// combat is active. For example, speed 0, 2 months remaining and CurrentCombat set gives
    /// paused, and the same case with no combat gives running.
    /// </summary>
    public bool IsSimulationPaused
    {
        get
        {
            if ( this.SimulationSpeedSetByPlayer > 0 ) return false;
            else if (this.RemainingMonthsToSuperFastForwardAfterContract > 0 &&
                this.CurrentCombat == null) return false;
            else return true;
        }
    }

    public bool HasTrialExpiredForThisGame
    {
        get
        {
            if ( !Game.Instance.IsTrialModeEffective ) return false;

            return false;
        }
    }
    private readonly List<RaceState> tempStatic_GetRacesMeeting = new List<RaceState>();
    public int LastGameSecondNewDayLogicWasRun;

    public string ScienceMultiplierParts = "";
    public string ManufacturingMultiplierParts = "";
    /// <summary>
    /// Applies the local start-up steps in a fixed order: the zoom is set first and the view is
    /// centered on the flagship last, so the centering happens at the new zoom level.
    /// </summary>
    public void HandleLocalWorldStart()
    {
        Game.Instance.SetZoomWithSpeed( 1f, true, true, 0 );

        // The Contains check keeps the profile's list free of duplicates, and the profile is
        // written to disk only when a new identifier is added, so starting the same game again
        // does not save the profile.
        if ( !Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersPlayed.Contains( this.UniqueGameIdentifier ) )
        {
            Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersPlayed.Add( this.UniqueGameIdentifier );
            Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
        }

        // Only a process running as single player or multiplayer host, and only in a multiplayer
        // world, starts a server. Checking IsServerRunning first avoids starting a second server
        // if this method runs again while one is already up.
        if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
        {
            if ( this.IsMultiplayer )
            {
                if ( !NetworkServerWrapper.Instance.IsServerRunning)
                    NetworkServerWrapper.Instance.StartServer();
            }
        }

        // Runs after the zoom and server steps and does not depend on their results, so the view
        // ends centered on the player's flagship whether or not a server was started.
        Game.Instance.CenterOnPlayerFlagship();
    }
    #endregion Logic
}
