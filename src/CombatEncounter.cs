/*
 * Holds the state of one combat encounter: the player ship and contract, the combatant sides,
 * shots and debris, turn and timer counters, per-race tallies, battle statistics, the player's
 * current and next-turn attack and movement orders, and tooltip targets. Most fields are public
 * and start at fixed defaults. The private constructor gives the shared combat random generator a
 * fresh seed and resets the player's simulation speed, so each new encounter starts its combat
 * randomness and speed from a known point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CombatEncounter
{
    public String BackgroundImageName = "";
    public Ship PlayerShip;
    public Contract RelatedContract;
    public readonly List<Shot> Shots = new List<Shot>();

    /// <summary>
    /// Turns are counted from 1, not 0.
    /// </summary>
    public int CurrentTurn = 1;
    public float TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn;
    public CombatLocationType Location;
    public int SpaceJunkSeverity;
    public float SecondsLeftUntilNextSpaceJunkSpawn;
    public readonly List<Debris> DebrisObjects = new List<Debris>();
    public bool _IsPlayerWithdrawing;
    public bool WasPlayerSavedByNonPermadeath;
    public int TurnsLeftUntilWithdrawSuccessful;
    public int DeliveriesMade;
    /// <summary>
    /// One counter per RaceType value, indexed by casting the race to int, so the array grows with
    /// the enum's Length entry.
    /// </summary>
    public readonly int[] RaceAlertedCounts = new int[(int)RaceType.Length];
    public bool EnemyShipHasDirectlyFiredOnPlayerShip;
    public int TotalFullSecondsElapsedSinceLastSquadronDeployment;
    public int EMPTurnsRemaining;
    public readonly List<Constellation> Constellations = new List<Constellation>();
    public int IceChunkLevel;
    public float SecondsUntilNextIceChunkSpawn;

    public readonly List<int> OtherInvolvedNodeIDs = new List<int>();

    public int OverallRadiusAtStart;
    public ScenarioType Scenario;
    public readonly List<CombatSide> Sides = new List<CombatSide>();
    public readonly List<ZenmevelPoint> RoamingFlagshipStoogingPoints = new List<ZenmevelPoint>();
    public double CreditGainedInCombat;
    public int NumberOfMainShipKillsAttributedToPlayer;
    public PlayerAttackMode PlayerCurrentAttackMode = PlayerAttackMode.SelectedTargets;
    /// <summary>
    /// Starts at -1 until an attack angle has been set.
    /// </summary>
    public float PlayerCurrentAttackAngleDegrees = -1;
    public List<Ship> PlayerCurrentlyFiringAtShips = new List<Ship>();
    public ZenmevelPoint PlayerCurrentlyDirectFiringAt;
    public int PlayerCurrentFiringAtShip_Index;
    public List<ShipSystemType> PlayerSpecialAbilitiesAlreadyHeldThisCombat = new List<ShipSystemType>();
    public float AbilityExplosion_Radius;
    public float AbilityExplosion_CurrentTimeRemaining = -1;
    public float AbilityExplosion_Alpha = -1;

    public int Stats_PlayerShieldDamageTaken;
    public int Stats_PlayerHullDamageTaken;
    public int Stats_HostileShipsSpawned;
    public int Stats_NonHostileShipsSpawned;
    public int Stats_KillsByPlayerSide;
    public int Stats_KillsByNonHostileSides;
    public int Stats_KillsByHostileSides;
    public int Stats_CowardlyRetreatsByHostileSides;

    public readonly List<String> AllShipNamesChosenThisBattle = new List<String>();
    /// <summary>
    /// Both pilot tallies hold one int per race, sized from RaceType.Length like RaceAlertedCounts
    /// above.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<int> PlayerRescuedPilotsByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);
    public readonly ZenmevelEnumIndexedArray_RaceType<int> PlayerKilledPilotsByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);
    /// <summary>
    /// Fixed at nine slots; an index outside 0..8 throws IndexOutOfRangeException.
    /// </summary>
    public readonly int[] TurnProgressTowardReplacingAbility = new int[9];
    public readonly ZenmevelEnumIndexedArray_RaceType<float> InfluenceLossFromShootingStuffByRace = new ZenmevelEnumIndexedArray_RaceType<float>(RaceType.Length);
    public readonly List<Consequence> MidCombatConsequences = new List<Consequence>();
    public readonly ZenmevelEnumIndexedArray_ShipSystemType<int> Stats_SpecialAbilityUsesByType = new ZenmevelEnumIndexedArray_ShipSystemType<int>(ShipSystemType.Length);
    /// <summary>
    /// Stays NotConcluded until an auto-resolve result is stored here.
    /// </summary>
    public ContractConclusionType AutoResolveResult = ContractConclusionType.NotConcluded;
    #region non-combat variables
    public readonly List<TemporaryCombatModifierEntry> TemporaryModifiers = new List<TemporaryCombatModifierEntry>();
    /// <summary>
    /// Thirty fixed slots, so only squadron button indices 0..29 can be recorded.
    /// </summary>
    public readonly float[] SquadronButtonRecentlyClickedTimes = new float[30];
    #endregion non-combat variables
    private const double AUTORESOLVE_CREDITS_AMOUNT_TO_GAIN_WHEN_PLAYER_KILLS_SHIP = 14.39f;
    private const double AUTORESOLVE_AMOUNT_TO_REMOVE_VIA_ATTACKER = 0.1f;
    private const double AUTORESOLVE_AMOUNT_TO_REMOVE_VIA_DEFENDER = 0.08f;
    #region blowing dust
    private bool hasAlreadySeededBoss;
    private bool hasAlreadySeededObscuraDisc;

    float blowingDust_Alpha;
    float blowingDust_SlowUVX;
    float blowingDust_SlowUVY;

    float blowingDust_FastUVX;
    float blowingDust_FastUVY;
    #endregion blowing dust

    /// <summary>
    /// Starts false, so the first frame of an encounter is never treated as following a finished
    /// combat.
    /// </summary>
    private bool wasCombatOverLastFrame = false;

    #region non sim updates
    public int NonSimWithdrawTurnsAddedLastTurn;
    public int NonSimDockingTurnsAddedLastTurn_FromDMG;
    public int NonSimDockingTurnsAddedLastTurn_FromAbilityUse;
    private ShipSystemType NonSimLastHighlightedSystem;
    private int NonSimLastHighlightedSystemTurn;
    private readonly List<Ship> NonSimLastHighlightedSystemTargets = new List<Ship>();
    public float NonSimWeaponsModeFadeInTime = 0.75f;
    #endregion NonSimUpdates

    #region sim updates
    /// <summary>
    /// Each encounter gets its own PartitionedSpace instance, created along with the encounter.
    /// </summary>
    public PartitionedSpace PartitionedSpace = new PartitionedSpace();

    #region player actions
    public bool NextTurn_HasSetMovement;
    public bool NextTurn_HasSetAttack;
    /// <summary>
    /// Holds several points rather than one, so a single turn can queue more than one movement
    /// target.
    /// </summary>
    public List<ZenmevelPoint> NextTurn_TargetMovementLocations = new List<ZenmevelPoint>();
    public ZenmevelPoint NextTurn_TargetAttackPoint;
    /// <summary>
    /// The queued mode defaults to Autofire, while the current mode above defaults to
    /// SelectedTargets, so the two differ until a turn applies the queued orders.
    /// </summary>
    public PlayerAttackMode NextTurn_PlayerAttackMode = PlayerAttackMode.Autofire;
    public float NextTurn_PlayerAttackAngleDegrees = -1;
    public List<Ship> NextTurn_PlayerFiringAtShips = new List<Ship>();
    public float NextTurn_CurrentScaleOfMovementRing;
    public float NextTurn_CurrentAlphaOfMovementRing;
    public float NextTurn_CurrentScaleOfAttackRing;
    public float NextTurn_CurrentAlphaOfAttackRing;
    #endregion player actions
    /// <summary>
    /// A working list of ship lists, kept as a field so it can be refilled instead of reallocated.
    /// </summary>
    private List<List<Ship>> workingFlagshipSides = new List<List<Ship>>();
    #endregion sim updates
    /// <summary>
    /// Both cached flagship limits start at 0 until they are first calculated.
    /// </summary>
    private int LastCalculatedEffectiveMaxNormalFlagships = 0;
    private int LastCalculatedEffectiveMaxObscuraFlagships = 0;

    /// <summary>
    /// Private, so encounters can only be created from inside this class.
    /// </summary>
    private CombatEncounter()
    {
        // A new seed is drawn from the permanent generator for each encounter, so CombatRandom
        // does not replay the previous encounter's sequence; this requires World.Instance to exist
        // already.
        int seedAdjustmentforPlayerChoiceDuringEncounterGeneration = Configuration.PermanentRandom.Next();

        World.Instance.CombatRandom.ReinitializeWithSeed(seedAdjustmentforPlayerChoiceDuringEncounterGeneration);
        // Speed is reset here, so a speed the player chose in an earlier encounter does not carry
        // over.
        World.Instance.SimulationSpeedSetByPlayer = 1; // Start out at 1
    }

    public IGameImage BackgroundImage;

    public bool DebugLogWrite;
    public bool DebugLogDamageTaken;

    #region simUpdates
    /// <summary>
    /// A working list of system and DPS pairs, kept as a field for reuse across simulation updates.
    /// </summary>
    private List<RefPair<ShipSystemType, float>> workingDPSList = new List<RefPair<ShipSystemType, float>>();
    #endregion simUpdates

    #region tooltipUpdates

    /// <summary>
    /// No tooltip is shown at first: the mode is None and all four tooltip targets are null.
    /// </summary>
    public TooltipMode CurrentTooltipMode = TooltipMode.None;
    public float RealTimeRemainingBeforeHide = 0;
    public Squadron Tooltip_Squadron = null;
    public Ship Tooltip_Ship = null;
    public Shot Tooltip_Shot = null;
    public Debris Tooltip_Debris = null;
    #endregion
}
