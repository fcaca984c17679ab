/*
 * Holds one configuration record per ScenarioType and decides, from that record, how a running
 * combat of that type ends. The constructor's switch sets each type's side allegiance and flag
 * rules, victory and defeat conditions, seeding ranges and auto-resolve settings, and otherwise
 * leaves the field defaults in place. Initialize builds every record once and stores it in Lookup
 * by the enum's integer value. It then sorts the records for non-zero values into SortedScenarios
 * and SortedScenarioTypes, by OrderGroup and then by their localized, color-tagged Name. During a
 * battle, GetCombatConclusion and the AutoResolve_ methods read World.Instance.CurrentCombat and
 * the stored conditions to give a conclusion, loiter turns and delivery counts.
 */
using System.Collections.Generic;

public class ScenarioTypeData {
    /// <summary>
    /// Indexed by the integer value of a ScenarioType and sized by the Length sentinel, so each
    /// value below Length has a slot. Slots stay null until Initialize fills them, which is why
    /// ReloadText has to skip null entries.
    /// </summary>
    public static readonly ScenarioTypeData[] Lookup = new ScenarioTypeData[(int)ScenarioType.Length];
    /// <summary>
    /// Set at the very start of Initialize, before any record is built. A second call therefore
    /// returns at once, and a constructor that throws partway leaves the flag set with the
    /// remaining Lookup slots unfilled.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Filled and sorted once by Initialize. ReloadText later changes Name values but does not
    /// re-sort this list, so after a language switch the order still follows the names that were
    /// loaded first.
    /// </summary>
    public static readonly List<ScenarioTypeData> SortedScenarios = new List<ScenarioTypeData>();
    /// <summary>
    /// Parallel to SortedScenarios: entry i is SortedScenarios[i].Type, copied after the sort so
    /// both lists keep the same order.
    /// </summary>
    public static readonly List<ScenarioType> SortedScenarioTypes = new List<ScenarioType>();

    public readonly ScenarioType Type;
    /// <summary>
    /// Loaded from the language table by SetText, which wraps it in a color tag chosen by
    /// OrderGroup. It stays empty for the None and Length records because their constructor path
    /// skips SetText, and ReloadText depends on that emptiness to leave them alone.
    /// </summary>
    public string Name = "";
    public string Description = "";
    /// <summary>
    /// Only the Burlust duel case overrides this default.
    /// </summary>
    public readonly MusicType Music = MusicType.GeneralCombatMusic;

    /// <summary>
    /// Primary sort key in Initialize and the selector of the Name color in SetText. Cases that
    /// never assign it, such as the conflict intervention and pirate defense cases, keep
    /// BlahCombat.
    /// </summary>
    public readonly ScenarioGroupForOrder OrderGroup = ScenarioGroupForOrder.BlahCombat;

    /// <summary>
    /// Rules made of a source group, a target group and a result, appended in case order by
    /// AddAllegianceRule with no check for duplicates or overlapping groups.
    /// </summary>
    public readonly List<AllegianceRule> AllegianceRules = new List<AllegianceRule>();
    /// <summary>
    /// Per-group flags added by AddSideFlagRule; every call in the constructor passes true as the
    /// result.
    /// </summary>
    public readonly List<SideFlagRule> SideFlagRules = new List<SideFlagRule>();

    /// <summary>
    /// These switches all start false, and the constructor only ever sets them to true.
    /// </summary>
    public readonly bool EnemiesOfFirstSideUseUninvolvedSpawnersInsteadOfFlagships = false;
    public readonly bool IsDeliveryStyleSmugglingRun = false;
    public readonly bool IsSpyProbeAlertRun = false;
    public readonly bool SecondSideHasTheConstellations = false;
    /// <summary>
    /// When true, the constructor also sets IsWonWhenAllEnemyDronesGone after the switch; only the
    /// pirate defense cases for low orbit and near a civilian outpost set it.
    /// </summary>
    public readonly bool IsProtecctionMission = false;
    /// <summary>
    /// No case assigns this directly; it is derived after the switch from IsProtecctionMission.
    /// </summary>
    public readonly bool IsWonWhenAllEnemyDronesGone = false;
    /// <summary>
    /// Changes GetCombatConclusion_Inner from needing every standard victory condition to needing
    /// just one. Only FirstEncounter sets it.
    /// </summary>
    public readonly bool IsWonWhenAnyVictoryConditionMet = false;
    public readonly bool DisablesSpecialAbilities = false;

    /// <summary>
    /// Non-zero only for the civilian and military outpost defensive armada attacks, which set both
    /// this and OpportunisticAlliedSides to 2.
    /// </summary>
    public readonly int OpportunisticEnemySides = 0;
    public readonly int OpportunisticAlliedSides = 0;
    public readonly bool PreventsSidesAfterTheFirst = false;
    /// <summary>
    /// Zero by default. HoldOffOverwhelmingAttack asks for 4 and the allied
    /// AttackPlanetaryDefensiveArmadas variant for 3, against MaxInvolvedNodes of 5 and 4 for those
    /// two types.
    /// </summary>
    public readonly int TryForXInvolvedNodesAttackingMainNode = 0;
    public readonly bool VictoryDestroysAllParentNodeArmadas = false;
    /// <summary>
    /// Set only by the Burlust duel, together with IsInescapeableBattle, DisablesSpecialAbilities
    /// and a longer withdraw block.
    /// </summary>
    public readonly bool IsDuelScenario = false;

    public readonly bool CanOnlySeedCivilianGoodiesRelatedToThisScenarioType = false;

    /// <summary>
    /// Default 30; the Burlust duel raises it to 60 and FirstEncounter to 10000.
    /// </summary>
    public readonly int PreventsWithdrawForXTurns = 30;
    /// <summary>
    /// Stays zero unless a case sets it; only AttackLocalSmugglers does, with 40.
    /// </summary>
    public readonly int MaxTurnsInBattleBeforeFail = 0;
    /// <summary>
    /// Set by the two Attacked-by cases and the Burlust duel.
    /// </summary>
    public readonly bool IsInescapeableBattle = false;
    public readonly bool PostCombatCostIncreasesBySurvivingEnemyFlagshipHealth = false;

    /// <summary>
    /// Each Min/Max pair holds five slots written together by SetArrayValues, with slot i of Min
    /// paired with slot i of Max. A case that never sets a pair leaves all ten entries at zero, and
    /// a case that sets only Max leaves Min at zero, as SmuggleInResistanceFighters does for
    /// civilian goodies.
    /// </summary>
    public readonly int[] ConstellationMin = new int[5];
    public readonly int[] ConstellationMax = new int[5];
    public readonly int[] HydralTechMin = new int[5];
    public readonly int[] HydralTechMax = new int[5];
    public readonly int[] DefensiveGoodiesMin = new int[5];
    public readonly int[] DefensiveGoodiesMax = new int[5];
    public readonly int[] CivilianGoodiesMin = new int[5];
    public readonly int[] CivilianGoodiesMax = new int[5];

    /// <summary>
    /// Used together with AlternateEnemyShipTypes. Only the Burlust duel, the Hydral lab raid and
    /// the Hydral homeworld search set these ranges.
    /// </summary>
    public readonly int[] AlternateShipsToSeedMin = new int[5];
    public readonly int[] AlternateShipsToSeedMax = new int[5];
    /// <summary>
    /// Filled through AddItem in the same three cases: the two Hydral cases add the same three ship
    /// types with a second argument of 1 each, and the duel adds one type.
    /// </summary>
    public readonly ZenmevelRandomDrawBag<ShipType> AlternateEnemyShipTypes = new ZenmevelRandomDrawBag<ShipType>();

    /// <summary>
    /// Cases add single entries, the shared CombatLocationTypeData.PlanetaryLocations set, or an
    /// inline array. Several cases, such as ExposedConflict and the Attacked-by cases, add none and
    /// leave the list empty.
    /// </summary>
    public readonly List<CombatLocationType> AllowedLocationTypes = new List<CombatLocationType>();

    /// <summary>
    /// Evaluated in list order by GetCombatConclusion_Inner, which needs every entry fulfilled
    /// unless IsWonWhenAnyVictoryConditionMet is set. GetIsDestroyAllEnemiesScenario also scans
    /// this list.
    /// </summary>
    public readonly List<ScenarioCondition> StandardVictoryConditions = new List<ScenarioCondition>();
    /// <summary>
    /// Checked after the victory list. A Lost result needs every entry fulfilled, so a case with
    /// two defeat conditions loses through this list only when both hold.
    /// </summary>
    public readonly List<ScenarioCondition> StandardDefeatConditions = new List<ScenarioCondition>();

    /// <summary>
    /// Only the allied AttackPlanetaryDefensiveArmadas variant lowers this to 4.
    /// </summary>
    public readonly int MaxInvolvedNodes = 5;
    /// <summary>
    /// Cleared by most pirate-side and Hydral cases and by FirstEncounter.
    /// </summary>
    public readonly bool AllowsRacialSpecialFlagships = true;
    public readonly bool AllowedToRescuePilotsDuringAutoResolve = true;
    /// <summary>
    /// Cleared by the smuggling, delivery, spy probe, smuggler and most quest cases;
    /// Quest_FreighterDistressCall sets it to true again, the same as the default.
    /// </summary>
    public readonly bool IsAllowedToSpawnNearAlliesOrEnemies = true;

    /// <summary>
    /// Four distances chosen by whether constellations are present and by the relation to the
    /// player or the constellation side. Quest_FreighterDistressCall is the only case that changes
    /// one, raising the enemy-to-player value from 1000 to 5000.
    /// </summary>
    public readonly int StoogingFlagshipDistanceWhenNoConstellations_FriendToPlayer = 3000;
    public readonly int StoogingFlagshipDistanceWhenNoConstellations_EnemyToPlayer = 1000;
    public readonly int StoogingFlagshipDistanceWhenConstellations_FriendToConstellationSide = 1000;
    public readonly int StoogingFlagshipDistanceWhenConstellations_EnemyToConstellationSide = 4000;
    /// <summary>
    /// Left at Unknown by cases that do not assign it, including Quest_ObscuraTrolling and
    /// CombatPractice; unlike AutoResolveRules, the constructor logs nothing for it.
    /// </summary>
    public readonly CombatSideType FirstAISideType = CombatSideType.Unknown;
    /// <summary>
    /// Every case in the switch assigns this, and the constructor logs a message if it is still
    /// Unknown afterwards. LoiterACertainAmountOfTime is the value that lets
    /// AutoResolve_GetNumberOfTurnsHasToLoiter return a non-zero count.
    /// </summary>
    public readonly AutoResolveRules AutoResolveRules = AutoResolveRules.Unknown;
    /// <summary>
    /// Only the two delivery cases change it, to 2 and 1.5.
    /// </summary>
    public readonly float SpyProbeSeedingCountMultiplier = 1f;

    /// <summary>
    /// ShowAllSidesWithObscuraFlair is set by Quest_ObscuraTrolling.
    /// ShowAllSidesWithPirateHydralFlair is set by the Hydral lab raid and the homeworld search.
    /// </summary>
    public readonly bool ShowAllSidesWithObscuraFlair = false;
    public readonly bool ShowAllSidesWithPirateHydralFlair = false;

    /// <summary>
    /// Default 100000. Many objective cases cap it at 999, and FirstEncounter caps it at 100.
    /// </summary>
    public readonly int MaxTurnsCanTake = 100000;

    /// <summary>
    /// Starts from the field defaults and lets the case for Type override them; readonly fields can
    /// only be assigned here or in their initializers, so every per-type setting lives in this
    /// switch. Cases with the same setup share one body through stacked labels and then branch
    /// again with an inner switch on Type. After the switch, derived flags, checks, text loading
    /// and the auto-resolve helpers run for every record except None and Length.
    /// </summary>
    public ScenarioTypeData( ScenarioType Type ) {
        this.Type = Type;
        {bool good = true;
        switch( this.Type ) {
            case ScenarioType.None:
            case ScenarioType.Length:
                good = false;
                break;

            //Exposed Conflict
            case ScenarioType.ExposedConflict:
                // Only a victory condition, OrderGroup and auto-resolve rules are set here.
                // Locations, allegiance rules and seeding ranges all stay at their defaults, which
                // leaves the location list empty and every range at zero.
                this.OrderGroup = ScenarioGroupForOrder.VeryBasic;
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Conflict Intervention Empty Space
            case ScenarioType.ConflictInterventionEmptySpace:
                this.OrderGroup = ScenarioGroupForOrder.BlahCombat;
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Freighter Convoy
            case ScenarioType.FreighterConvoy:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                // Victory needs the absence of Freighter ships and withdrawing counts as a defeat.
                // The first AI side is flagged to focus on defending its own guard targets.
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.Freighter );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.FocusesOnDefendingOwnSideGuardTargets, true );
                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.DestroySpecificTargets;
                this.MaxTurnsCanTake = 999;
                break;

            //Destroy Pirate Base (Equivalent of Destroy Outpost)
            case ScenarioType.DestroyPirateBase:
                this.OrderGroup = ScenarioGroupForOrder.Outposts;
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.PirateBase );
                this.AllowedLocationTypes.Add( CombatLocationType.IceBelt );
                this.AllowedLocationTypes.Add( CombatLocationType.AsteroidBelt );
                // Three rules build a three-way fight: the first AI side and its allies are
                // hostile to the player, and later AI sides are hostile to the first side and
                // allied with the player.
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.AI_SIDES_BEYOND_THE_FIRST, AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.AI_SIDES_BEYOND_THE_FIRST, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.FocusesOnDefendingOwnSideGuardTargets, true );

                // Worked slot values: slot 0 allows 1 to 2 constellations and slot 4 allows 5 to
                // 8. The HydralTech pair gives 0 to 1 in slot 0 and 0 to 0 in slot 4.
                this.SetArrayValues( this.ConstellationMin,         1, 2, 3, 4, 5 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );

                this.SetArrayValues( this.HydralTechMin,            0, 1, 1, 1, 0 );
                this.SetArrayValues( this.HydralTechMax,            1, 2, 2, 2, 0 );

                // The Hydral lab raid and the homeworld search set this too.
                this.VictoryDestroysAllParentNodeArmadas = true;

                this.AllowsRacialSpecialFlagships = false;

                this.FirstAISideType = CombatSideType.Pirates;
                this.AutoResolveRules = AutoResolveRules.DestroySpecificTargets;
                this.MaxTurnsCanTake = 999;
                break;

            //Smuggle In Resistance Fighters
            case ScenarioType.SmuggleInResistanceFighters:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                // AddRange copies the shared list's current entries into this record's own list,
                // so later changes to this list do not alter PlanetaryLocations.
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                // Marks a delivery run, so AutoResolve_GetNumberOfDeliveriesToLog counts TroopShip
                // ships for this type. With the loiter rule set below,
                // AutoResolve_GetNumberOfTurnsHasToLoiter also adds 8 turns per TroopShip, and
                // GetCombatConclusion_Inner has a special branch for this type.
                this.IsDeliveryStyleSmugglingRun = true;
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 3, 3, 4, 5 );
                // Only the maximum is set, so each slot allows 0 to 1 civilian goodies.
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 1, 1, 1, 1 );
                
                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.LoiterACertainAmountOfTime;
                this.MaxTurnsCanTake = 999;
                break;

            //Conflict Intervention High Orbit
            case ScenarioType.ConflictInterventionHighOrbit:
                // The three orbit intervention cases share the victory condition, the locations
                // and the constellation ranges, and differ only in their goodie ranges.
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Conflict Intervention Middle Orbit
            case ScenarioType.ConflictInterventionMiddleOrbit:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 4 );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Conflict Intervention Low Orbit
            case ScenarioType.ConflictInterventionLowOrbit:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.CivilianGoodiesMin,       3, 3, 4, 4, 5 );
                this.SetArrayValues( this.CivilianGoodiesMax,       3, 5, 6, 7, 9 );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Exploring Low Orbit Allied Or Neutral Space
            case ScenarioType.ExploringLowOrbitAlliedOrNeutralSpace:
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                // No victory or defeat condition is added here. GetCombatConclusion_Inner
                // therefore ends it only through an auto-resolve result or a withdrawal, and the
                // withdrawal gives OverButInconclusive after the partial retry also finds nothing.
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleResult.ALLIED );
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.NEUTRAL );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.CivilianGoodiesMin,       3, 3, 4, 4, 5 );
                this.SetArrayValues( this.CivilianGoodiesMax,       3, 5, 6, 7, 9 );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Exploring Low Orbit Enemy
            case ScenarioType.ExploringLowOrbitEnemy:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                // Same seeding as the allied exploration case, but the AI sides are hostile to the
                // player and a victory condition is present.
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleResult.ALLIED );
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.CivilianGoodiesMin,       3, 3, 4, 4, 5 );
                this.SetArrayValues( this.CivilianGoodiesMax,       3, 5, 6, 7, 9 );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Conflict Intervention Near Civilian Outpost
            case ScenarioType.ConflictInterventionNearCivilianOutpost:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.Add( CombatLocationType.NearNonMilitaryOutpost );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.HydralTechMin,            0, 1, 1, 1, 0 );
                this.SetArrayValues( this.HydralTechMax,            1, 2, 2, 2, 0 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 2 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 3 );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Conflict Intervention Near Military Outpost
            case ScenarioType.ConflictInterventionNearMilitaryOutpost:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.Add( CombatLocationType.NearMilitaryOutpost );

                this.SetArrayValues( this.ConstellationMin,         4, 4, 6, 6, 8 );
                this.SetArrayValues( this.ConstellationMax,         4, 8, 10, 12, 14 );
                this.SetArrayValues( this.HydralTechMin,            1, 2, 2, 2, 1 );
                this.SetArrayValues( this.HydralTechMax,            2, 3, 3, 3, 1 );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Pirate Defense High Orbit
            case ScenarioType.PirateDefenseHighOrbit:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                // The first AI side is flagged as having no armada, the sides opposing it use
                // pirate ships, and no sides beyond the first are added.
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.AddSideFlagRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, SideScenarioFlag.UsesPirateShips, true );
                this.PreventsSidesAfterTheFirst = true;

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );

                this.AllowsRacialSpecialFlagships = false;

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Pirate Defense Middle Orbit
            case ScenarioType.PirateDefenseMiddleOrbit:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddSideFlagRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, SideScenarioFlag.UsesPirateShips, true );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 4 );

                this.AllowsRacialSpecialFlagships = false;

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Pirate Defense Low Orbit
            case ScenarioType.PirateDefenseLowOrbit:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddSideFlagRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, SideScenarioFlag.UsesPirateShips, true );
                // Opposing sides use uninvolved spawners instead of flagships. As a protection
                // mission, the record also becomes won when all enemy drones are gone, which is
                // set after the switch.
                this.EnemiesOfFirstSideUseUninvolvedSpawnersInsteadOfFlagships = true;
                this.IsProtecctionMission = true;

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.CivilianGoodiesMin,       3, 3, 4, 4, 5 );
                this.SetArrayValues( this.CivilianGoodiesMax,       3, 5, 6, 7, 9 );

                this.AllowsRacialSpecialFlagships = false;

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Pirate Defense Near Civilian Outpost
            case ScenarioType.PirateDefenseNearCivilianOutpost:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.Add( CombatLocationType.NearNonMilitaryOutpost );
                // Unlike the other pirate defense cases, this one makes all AI sides allied with
                // each other instead of allying the first side and its allies with the player.
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleResult.ALLIED );
                this.AddSideFlagRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, SideScenarioFlag.UsesPirateShips, true );
                this.EnemiesOfFirstSideUseUninvolvedSpawnersInsteadOfFlagships = true;
                this.IsProtecctionMission = true;

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.HydralTechMin,            0, 1, 1, 1, 0 );
                this.SetArrayValues( this.HydralTechMax,            1, 2, 2, 2, 0 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 2 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 3 );

                this.AllowsRacialSpecialFlagships = false;

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Hold Off An Overwhelming Attack
            case ScenarioType.HoldOffOverwhelmingAttack:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                // The player and the first AI side stand against every side that opposes the first
                // side. Four involved nodes are sought to attack the main node.
                this.AddAllegianceRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleResult.HOSTILE );
                this.TryForXInvolvedNodesAttackingMainNode = 4;

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 4 );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //AFA Step 1: Attacked
            case ScenarioType.AttackedByAFA:
                this.OrderGroup = ScenarioGroupForOrder.Attacked;
                // This victory condition also covers a withdrawal, and the battle is inescapable.
                // GetIsDestroyAllEnemiesScenario returns true for this record.
                this.AddVictoryCondition( ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral_OrPlayerWithdrew );
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddSideFlagRule( AllegianceRuleGroup.ALL_AI_SIDES, SideScenarioFlag.UsesPirateAndNormalShips, true );
                // Post-combat cost grows with the health of surviving enemy flagships; only the
                // two Attacked-by cases set this.
                this.PostCombatCostIncreasesBySurvivingEnemyFlagshipHealth = true;
                this.IsInescapeableBattle = true;
                this.PreventsSidesAfterTheFirst = true;
                
                this.FirstAISideType = CombatSideType.AFA;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //AFA Step 2: Liberation
            case ScenarioType.CleaningUpAFA:
                this.OrderGroup = ScenarioGroupForOrder.Attacked;
                // Won when no AFAOrbitalBarracks remains. Unlike the attack step, it is neither
                // inescapable nor flagged for post-combat cost.
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.AFAOrbitalBarracks );
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddSideFlagRule( AllegianceRuleGroup.ALL_AI_SIDES, SideScenarioFlag.UsesPirateAndNormalShips, true );
                this.PreventsSidesAfterTheFirst = true;

                this.FirstAISideType = CombatSideType.AFA;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Assassins Step 1: Attacked
            case ScenarioType.AttackedByAssassins:
                this.OrderGroup = ScenarioGroupForOrder.Attacked;
                this.AddVictoryCondition( ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral_OrPlayerWithdrew );
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddSideFlagRule( AllegianceRuleGroup.ALL_AI_SIDES, SideScenarioFlag.UsesPirateShips, true );
                this.PostCombatCostIncreasesBySurvivingEnemyFlagshipHealth = true;
                this.PreventsSidesAfterTheFirst = true;
                this.IsInescapeableBattle = true;

                this.FirstAISideType = CombatSideType.Assassins;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Burlust Duel
            case ScenarioType.DuelingBurlustWarlord:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddVictoryCondition( ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral );
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                // The one alternate ship type. With min and max both 1, it is seeded exactly once
                // in every slot.
                this.AlternateEnemyShipTypes.AddItem( ShipType.BurlustLongshipWarlord, 1 );
                this.PreventsSidesAfterTheFirst = true;

                this.SetArrayValues( this.AlternateShipsToSeedMin,  1, 1, 1, 1, 1 );
                this.SetArrayValues( this.AlternateShipsToSeedMax,  1, 1, 1, 1, 1 );

                this.PreventsWithdrawForXTurns = 60;
                this.IsDuelScenario = true;
                this.IsInescapeableBattle = true;
                this.DisablesSpecialAbilities = true;
                this.AllowedToRescuePilotsDuringAutoResolve = false;

                this.Music = MusicType.BurlustsBattleTheme;

                this.FirstAISideType = CombatSideType.MainGovernment;
                // The duel auto-resolves with KillEnemiesToAndPastDeath instead of the withdrawing
                // rule most combat cases use.
                this.AutoResolveRules = AutoResolveRules.KillEnemiesToAndPastDeath;
                break;

            //Approaching Pirate Base
            case ScenarioType.ApproachingPirateBase:
                this.OrderGroup = ScenarioGroupForOrder.Outposts;
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.Add( CombatLocationType.IceBelt );
                this.AllowedLocationTypes.Add( CombatLocationType.AsteroidBelt );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.AI_SIDES_BEYOND_THE_FIRST, AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.AI_SIDES_BEYOND_THE_FIRST, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, SideScenarioFlag.UsesPirateShips, true );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );

                this.AllowsRacialSpecialFlagships = false;

                this.FirstAISideType = CombatSideType.Pirates;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Raid Pirate Convoy
            case ScenarioType.RaidPirateConvoy:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.Freighter );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.Add( CombatLocationType.IceBelt );
                this.AllowedLocationTypes.Add( CombatLocationType.AsteroidBelt );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.AI_SIDES_BEYOND_THE_FIRST, AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.AI_SIDES_BEYOND_THE_FIRST, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.FocusesOnDefendingOwnSideGuardTargets, true );
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.UsesPirateShips, true );

                this.AllowsRacialSpecialFlagships = false;

                this.FirstAISideType = CombatSideType.Pirates;
                this.AutoResolveRules = AutoResolveRules.DestroySpecificTargets;
                this.MaxTurnsCanTake = 999;
                break;

            //Raid Hydral Technology Lab
            case ScenarioType.RaidHydralTechnologyLab:
                this.OrderGroup = ScenarioGroupForOrder.Outposts;
                // Victory needs every HydralTechnologyLab captured, counted as parts of a whole.
                // The three alternate enemy types enter the draw bag with equal second arguments.
                this.AddVictoryCondition( ScenarioConditionType.AllShipsOfTypeAreCapturedConsideredPartsOfWhole, ShipType.HydralTechnologyLab );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.Add( CombatLocationType.IceBelt );
                this.AllowedLocationTypes.Add( CombatLocationType.AsteroidBelt );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AlternateEnemyShipTypes.AddItem( ShipType.Golem_NonPowerup, 1 );
                this.AlternateEnemyShipTypes.AddItem( ShipType.WanderingHydralSentinel_NonPowerup, 1 );
                this.AlternateEnemyShipTypes.AddItem( ShipType.MissileOutpost_NonPowerup, 1 );
                this.PreventsSidesAfterTheFirst = true;

                // Seeding grows from 6 to 9 alternate ships in slot 0 up to 14 to 21 in slot 4.
                this.SetArrayValues( this.AlternateShipsToSeedMin,  6,8,10,12,14 );
                this.SetArrayValues( this.AlternateShipsToSeedMax,  9,12,14,17,21 );

                this.VictoryDestroysAllParentNodeArmadas = true;

                this.AllowsRacialSpecialFlagships = false;
                this.AllowedToRescuePilotsDuringAutoResolve = false;

                this.FirstAISideType = CombatSideType.Pirates;
                this.AutoResolveRules = AutoResolveRules.Docking;
                this.MaxTurnsCanTake = 999;
                this.ShowAllSidesWithPirateHydralFlair = true;
                break;

            //Capture Civilian Outpost
            case ScenarioType.CaptureCivilianOutpost:
                this.OrderGroup = ScenarioGroupForOrder.Outposts;
                // Both outpost types pass through params into one condition's RelatedShipTypes, so
                // they form a single condition rather than two.
                this.AddVictoryCondition( ScenarioConditionType.AllShipsOfTypeAreCapturedConsideredPartsOfWhole, ShipType.ManufacturingOutpost, ShipType.ScienceOutpost );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.Add( CombatLocationType.NearNonMilitaryOutpost );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.HydralTechMin,            0, 1, 1, 1, 0 );
                this.SetArrayValues( this.HydralTechMax,            1, 2, 2, 2, 0 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 2 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 3 );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.Docking;
                this.MaxTurnsCanTake = 999;
                break;

            //Destroy Military Outpost
            case ScenarioType.DestroyMilitaryOutpost:
                this.OrderGroup = ScenarioGroupForOrder.Outposts;
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.MilitaryOutpost );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.Add( CombatLocationType.NearMilitaryOutpost );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                this.SetArrayValues( this.ConstellationMin,         4, 4, 6, 6, 8 );
                this.SetArrayValues( this.ConstellationMax,         4, 8, 10, 12, 14 );
                this.SetArrayValues( this.HydralTechMin,            1, 2, 2, 2, 1 );
                this.SetArrayValues( this.HydralTechMax,            2, 3, 3, 3, 1 );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.DestroySpecificTargets;
                this.MaxTurnsCanTake = 999;
                break;

            //Attack Planetary Defensive Armadas (and variants)
            case ScenarioType.AttackPlanetaryDefensiveArmadas:
            // Both planetary armada types share this body through stacked labels. The inner switch
            // then adds only the parts that differ.
            case ScenarioType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 4 );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                switch( this.Type ) {
                    case ScenarioType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                        this.PreventsSidesAfterTheFirst = true;
                        break;
                    case ScenarioType.AttackPlanetaryDefensiveArmadas:
                        // With allies present, sides opposing the first AI side are neutral to
                        // each other when relations are at least zero and hostile otherwise, and
                        // they are neutral to the player.
                        this.AddAllegianceRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, AllegianceRuleResult.NEUTRAL_IF_RELATIONS_AT_LEAST_ZERO_HOSTILE_OTHERWISE );
                        this.AddAllegianceRule( AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.NEUTRAL );
                        this.MaxInvolvedNodes = 4;
                        this.TryForXInvolvedNodesAttackingMainNode = 3;
                        break;
                }
                break;

            //Attack Non-Military Outpost Defensive Armadas
            case ScenarioType.AttackCivilianOutpostDefensiveArmadas:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.Add( CombatLocationType.NearNonMilitaryOutpost );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.OpportunisticEnemySides = 2;
                this.OpportunisticAlliedSides = 2;
                this.PreventsSidesAfterTheFirst = true;

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.HydralTechMin,            0, 1, 1, 1, 0 );
                this.SetArrayValues( this.HydralTechMax,            1, 2, 2, 2, 0 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 2 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 3 );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Attack Military Outpost Defensive Armadas
            case ScenarioType.AttackMilitaryOutpostDefensiveArmadas:
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AllowedLocationTypes.Add( CombatLocationType.NearMilitaryOutpost );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.OpportunisticEnemySides = 2;
                this.OpportunisticAlliedSides = 2;
                this.PreventsSidesAfterTheFirst = true;

                this.SetArrayValues( this.ConstellationMin,         4, 4, 6, 6, 8 );
                this.SetArrayValues( this.ConstellationMax,         4, 8, 10, 12, 14 );
                this.SetArrayValues( this.HydralTechMin,            1, 2, 2, 2, 1 );
                this.SetArrayValues( this.HydralTechMax,            2, 3, 3, 3, 1 );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Capture Scientist/Technology
            case ScenarioType.CaptureTechnology:
            // CaptureTechnology and the scientist defection quest share everything except their
            // defensive goodie ranges, which the inner switch sets. Victory is the capture of the
            // first OrbitalScienceLab.
            case ScenarioType.Quest_ScientistDefection:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddVictoryCondition( ScenarioConditionType.FirstShipOfTypeIsCaptured, ShipType.OrbitalScienceLab );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                this.SetArrayValues( this.ConstellationMin,         4, 4, 6, 6, 8 );
                this.SetArrayValues( this.ConstellationMax,         4, 8, 10, 12, 14 );
                this.SetArrayValues( this.CivilianGoodiesMin,       3, 3, 4, 4, 5 );
                this.SetArrayValues( this.CivilianGoodiesMax,       3, 5, 6, 7, 9 );
                
                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.Docking;
                this.MaxTurnsCanTake = 999;

                switch( this.Type ) {
                    case ScenarioType.CaptureTechnology:
                        this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                        this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                        break;
                    case ScenarioType.Quest_ScientistDefection:
                        // The quest variant seeds 8 to 10 defensive goodies in slot 0, against 0
                        // to 1 for CaptureTechnology.
                        this.SetArrayValues( this.DefensiveGoodiesMin,      8, 9, 10, 11, 12 );
                        this.SetArrayValues( this.DefensiveGoodiesMax,      10, 11, 12, 13, 14 );
                        break;
                }
                break;

            //Attack Detention Facility Quest
            case ScenarioType.Quest_AttackDetentionFacility:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.DetentionFacility );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                // The heaviest constellation seeding in the table: exactly 14 in slot 0 and 18 to
                // 19 in slot 4.
                this.SetArrayValues( this.ConstellationMin,         14, 14, 16, 16, 18 );
                this.SetArrayValues( this.ConstellationMax,         14, 18, 18, 19, 19 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      8, 9, 10, 11, 12 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      10, 11, 12, 13, 14 );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.DestroySpecificTargets;
                this.MaxTurnsCanTake = 999;
                break;

            //Use Orbital Bombardment
            case ScenarioType.AssistOrbitalBombardment:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.OrbitalBomber );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                this.SetArrayValues( this.ConstellationMin,         4, 4, 6, 6, 8 );
                this.SetArrayValues( this.ConstellationMax,         4, 8, 10, 12, 14 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMin,       3, 3, 4, 4, 5 );
                this.SetArrayValues( this.CivilianGoodiesMax,       3, 5, 6, 7, 9 );
                
                this.FirstAISideType = CombatSideType.MainGovernment;
                // With the loiter rule, AutoResolve_GetNumberOfTurnsHasToLoiter counts
                // OrbitalBomber ships for this type at 20 turns each, on top of a 30-turn floor.
                this.AutoResolveRules = AutoResolveRules.LoiterACertainAmountOfTime;
                break;

            //Deliver Space-Faring Tech
            case ScenarioType.DeliverSpacefaringTech:
                this.OrderGroup = ScenarioGroupForOrder.VeryBasic;
                // DeliveriesMade is the only victory condition, and
                // AutoResolve_GetNumberOfDeliveriesToLog returns a fixed 1 for this type.
                this.AddVictoryCondition( ScenarioConditionType.DeliveriesMade );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.PreventsSidesAfterTheFirst = true;

                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );

                this.IsDeliveryStyleSmugglingRun = true;
                this.SecondSideHasTheConstellations = true;
                this.IsSpyProbeAlertRun = true;
                this.DisablesSpecialAbilities = true;
                this.SpyProbeSeedingCountMultiplier = 2; //We want lots of Spy Probes to make it more challenging
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;
                this.AllowedToRescuePilotsDuringAutoResolve = false;

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.LoiterACertainAmountOfTime;
                this.MaxTurnsCanTake = 999;
                break;

            //Deliver Quest Technical Data
            case ScenarioType.Quest_DeliverTechnicalDocuments:
                this.OrderGroup = ScenarioGroupForOrder.VeryBasic;
                this.AddVictoryCondition( ScenarioConditionType.DeliveriesMade );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.PreventsSidesAfterTheFirst = true;

                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );

                this.IsDeliveryStyleSmugglingRun = true;
                this.SecondSideHasTheConstellations = true;

                // This delivery case gives constellation ranges of 8 to 10 in slot 0 and 12 to 14
                // in slot 4; DeliverSpacefaringTech sets none.
                this.SetArrayValues( this.ConstellationMin,         8, 9, 10, 11, 12 );
                this.SetArrayValues( this.ConstellationMax,         10, 11, 12, 13, 14 );
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;
                this.DisablesSpecialAbilities = true;
                this.SpyProbeSeedingCountMultiplier = 1.5f; //A few more than normal, as it's the spy probes in general that are the challenge

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.LoiterACertainAmountOfTime;
                this.MaxTurnsCanTake = 999;
                break;

            //ObscuraTrolling Scenario
            case ScenarioType.Quest_ObscuraTrolling:
                this.OrderGroup = ScenarioGroupForOrder.VeryBasic;
                this.AddVictoryCondition( ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.PreventsSidesAfterTheFirst = true;

                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddSideFlagRule( AllegianceRuleGroup.ALL_AI_SIDES, SideScenarioFlag.UsesObscuraShips, true );

                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                this.ShowAllSidesWithObscuraFlair = true;
                this.AllowedToRescuePilotsDuringAutoResolve = false;
                break;

            //Combat Practice For Tutorial
            case ScenarioType.CombatPractice:
                this.OrderGroup = ScenarioGroupForOrder.VeryBasic;
                this.AddVictoryCondition( ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral_OrPlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.PreventsSidesAfterTheFirst = true;

                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );

                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Attack Local Spy Probes
            case ScenarioType.AttackLocalSpyProbes:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                // All eight spy probe ship types go into one AbsenceOfShipType condition. It is
                // the same list the loiter calculation counts for the two delivery cases.
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.SpyProbe_Acutian, ShipType.SpyProbe_Andor, ShipType.SpyProbe_Boarine, ShipType.SpyProbe_Burlust, ShipType.SpyProbe_Evuck, ShipType.SpyProbe_Peltian, ShipType.SpyProbe_Skylaxian, ShipType.SpyProbe_Thoraxian );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;
                this.DisablesSpecialAbilities = true;

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Attack Local Smugglers
            case ScenarioType.AttackLocalSmugglers:
                this.OrderGroup = ScenarioGroupForOrder.Unusual;
                this.AddVictoryCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.SmugglerFreighter );
                this.MaxTurnsInBattleBeforeFail = 40;
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.PreventsSidesAfterTheFirst = true;

                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;

                this.FirstAISideType = CombatSideType.Pirates;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //First Encounter
            case ScenarioType.FirstEncounter:
                this.OrderGroup = ScenarioGroupForOrder.VeryBasic;
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                // With two victory conditions and IsWonWhenAnyVictoryConditionMet set below,
                // either one is enough. Capturing the first SurveyPlatform wins even while hostile
                // main ships remain.
                this.AddVictoryCondition( ScenarioConditionType.FirstShipOfTypeIsCaptured, ShipType.SurveyPlatform );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );
                this.PreventsSidesAfterTheFirst = true;
                this.PreventsWithdrawForXTurns = 10000;
                // Civilian goodie seeding is limited to goodies tied to this type, and the range
                // is exactly 1 in every slot.
                this.CanOnlySeedCivilianGoodiesRelatedToThisScenarioType = true;

                this.SetArrayValues( this.CivilianGoodiesMin,       1, 1, 1, 1, 1 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 1, 1, 1, 1 );

                this.AllowsRacialSpecialFlagships = false;
                this.IsWonWhenAnyVictoryConditionMet = true;

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesToAndPastDeath;
                this.MaxTurnsCanTake = 100;
                break;

            //Bring Something To One Race While The Race With You Is Being Blocked By Another
            case ScenarioType.Quest_BringSomethingToRaceWhileBlockedByAnotherRace:
                // SetText has no color branch for Quests, so these names get no tag. In the sort
                // they are grouped by the enum value of Quests.
                this.OrderGroup = ScenarioGroupForOrder.Quests;
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 4 );
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;

                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                // Allegiance rules take a source and a target, so the hostility between the first
                // and second AI sides is listed in both directions.
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleResult.HOSTILE );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesToAndPastDeath;
                this.MaxTurnsCanTake = 999;
                break;

            //Punch A Hole For A Race In The Defenses Of Another Race
            case ScenarioType.Quest_PunchAHoleForRacInDefensesOfAnotherRace:
                this.OrderGroup = ScenarioGroupForOrder.Quests;
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.SetArrayValues( this.DefensiveGoodiesMin,      0, 0, 1, 1, 2 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      1, 1, 2, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMin,       0, 0, 1, 2, 3 );
                this.SetArrayValues( this.CivilianGoodiesMax,       1, 2, 3, 3, 4 );
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;

                // The only difference from the otherwise identical blocking quest above is that
                // the second side gets the constellations.
                this.SecondSideHasTheConstellations = true;

                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleResult.HOSTILE );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesToAndPastDeath;
                this.MaxTurnsCanTake = 999;
                break;

            //Destroy Flagships For Bounty - Enemy needs to approach All
            case ScenarioType.Quest_DestroyFlagshipsForBounty_EnemyAll:
                this.OrderGroup = ScenarioGroupForOrder.Quests;
                // The victory condition counts kills of main enemy ships. Defeat needs a
                // withdrawal without at least one such kill.
                this.AddVictoryCondition( ScenarioConditionType.KillAsManyMainEnemyShipsAsPossible );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrewWithoutDestroyingAtLeastOneMainEnemyShip );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;

                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                // AI sides are neutral to each other and hostile to the player.
                this.AddAllegianceRule( AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleGroup.ALL_AI_SIDES, AllegianceRuleResult.NEUTRAL );

                this.FirstAISideType = CombatSideType.Unknown;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Destroy Flagships For Bounty - Enemy needs to approach destroy field around Allied ship
            case ScenarioType.Quest_DestroyFlagshipsForBounty_AlliedFirst:
                this.OrderGroup = ScenarioGroupForOrder.Quests;
                this.AddVictoryCondition( ScenarioConditionType.KillAsManyMainEnemyShipsAsPossible );
                // Without IsWonWhenAnyVictoryConditionMet, both victory conditions must hold at
                // the same time for a Won result.
                this.AddVictoryCondition( ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrewWithoutDestroyingAtLeastOneMainEnemyShip );
                this.AllowedLocationTypes.AddRange( CombatLocationTypeData.PlanetaryLocations );

                this.SetArrayValues( this.ConstellationMin,         2, 2, 3, 3, 4 );
                this.SetArrayValues( this.ConstellationMax,         2, 4, 5, 6, 8 );
                this.IsAllowedToSpawnNearAlliesOrEnemies = false;
                
                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleResult.HOSTILE );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Freighter Distress Call
            case ScenarioType.Quest_FreighterDistressCall:
                this.OrderGroup = ScenarioGroupForOrder.Quests;
                this.AddVictoryCondition( ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                // A second defeat condition. Because GetCombatConclusion_Inner needs every defeat
                // condition fulfilled, losing the freighters alone or withdrawing alone does not
                // give Lost through this list.
                this.AddDefeatCondition( ScenarioConditionType.AbsenceOfShipType, ShipType.Freighter );
                this.AllowedLocationTypes.AddRange( new CombatLocationType[] {
                    CombatLocationType.AsteroidBelt, 
                    CombatLocationType.EmptySpace, 
                    CombatLocationType.IceBelt
                } );
                this.IsAllowedToSpawnNearAlliesOrEnemies = true;
                this.StoogingFlagshipDistanceWhenNoConstellations_EnemyToPlayer = 5000;

                this.AddSideFlagRule( AllegianceRuleGroup.FIRST_AI_SIDE, SideScenarioFlag.HasNoArmada, true );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.ALLIED );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleResult.HOSTILE );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.SECOND_AI_SIDE, AllegianceRuleResult.HOSTILE );

                this.FirstAISideType = CombatSideType.MainGovernment;
                this.AutoResolveRules = AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie;
                break;

            //Search Hydral Home Worlds For Technology
            case ScenarioType.SearchHydralHomeworldForTech:
                this.OrderGroup = ScenarioGroupForOrder.Outposts;
                this.AddVictoryCondition( ScenarioConditionType.AllShipsOfTypeAreCapturedConsideredPartsOfWhole, ShipType.HydralTechnologyLab );
                this.AddDefeatCondition( ScenarioConditionType.PlayerWithdrew );
                // Asteroid belts and empty space, instead of the ice and asteroid belts the Hydral
                // lab raid allows.
                this.AllowedLocationTypes.Add( CombatLocationType.AsteroidBelt );
                this.AllowedLocationTypes.Add( CombatLocationType.EmptySpace );
                this.AddAllegianceRule( AllegianceRuleGroup.FIRST_AI_SIDE, AllegianceRuleGroup.PLAYER_SIDE, AllegianceRuleResult.HOSTILE );
                this.AlternateEnemyShipTypes.AddItem( ShipType.Golem_NonPowerup, 1 );
                this.AlternateEnemyShipTypes.AddItem( ShipType.WanderingHydralSentinel_NonPowerup, 1 );
                this.AlternateEnemyShipTypes.AddItem( ShipType.MissileOutpost_NonPowerup, 1 );
                this.PreventsSidesAfterTheFirst = true;

                // Fewer alternate ships than the lab raid (2 to 3 in slot 0, 5 to 7 in slot 4),
                // with defensive goodie ranges added instead.
                this.SetArrayValues( this.AlternateShipsToSeedMin,  2, 2, 3, 4, 5 );
                this.SetArrayValues( this.AlternateShipsToSeedMax,  3, 4, 5, 6, 7 );

                this.SetArrayValues( this.DefensiveGoodiesMin,      2, 3, 3, 4, 5 );
                this.SetArrayValues( this.DefensiveGoodiesMax,      4, 5, 6, 8, 9 );
                
                this.VictoryDestroysAllParentNodeArmadas = true;
                this.AllowsRacialSpecialFlagships = false;
                this.AllowedToRescuePilotsDuringAutoResolve = false;

                this.FirstAISideType = CombatSideType.Pirates;
                this.AutoResolveRules = AutoResolveRules.Docking;
                this.ShowAllSidesWithPirateHydralFlair = true;
                this.MaxTurnsCanTake = 999;
                break;

            default:
                // Unhandled types only log here. good stays true, so the record still gets text
                // and the post-switch steps with every field at its default; the AutoResolveRules
                // check below then logs as well.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "ScenarioTypeData.ctor: no switch case defined for Type '" + this.Type.ToString() + "'!", Verbosity.Displayed );
                break;

        }
        if( good ) {
            // Derived flag: a protection mission counts as won once all enemy drones are gone.
            if( IsProtecctionMission ) IsWonWhenAllEnemyDronesGone = true;
            // Catches a case that forgets to choose auto-resolve rules.
            if( this.AutoResolveRules == AutoResolveRules.Unknown ) ZenmevelDebugging.ZenmevelDebugLogSingleLine( "ScenarioTypeData.ctor: no AutoResolveRules defined for Type '" + this.Type.ToString() + "'!", Verbosity.Displayed );
            // true forces the language lookup, because Name is still empty at this point and
            // SetText(false) would skip it.
            this.SetText( true );
            // Both helpers read World.Instance.CurrentCombat for loiter and delivery types, so
            // World.Instance has to exist when Initialize runs. A type with either setting that
            // lacks a case in these helpers logs a message during Initialize.
            this.AutoResolve_GetNumberOfTurnsHasToLoiter();
            this.AutoResolve_GetNumberOfDeliveriesToLog();
        }}
    }

    /// <summary>
    /// Returns how many deliveries a delivery-style run involves: 0 for any other type, a fixed 1
    /// for the two delivery cases, and for SmuggleInResistanceFighters the count of TroopShip ships
    /// in the current combat, or 0 when no combat is active.
    /// </summary>
    public int AutoResolve_GetNumberOfDeliveriesToLog() {
        if( !this.IsDeliveryStyleSmugglingRun ) return 0;

        // Read before the switch, so World.Instance is accessed for every delivery-style type,
        // including the two that return a constant.
        CombatEncounter combat = World.Instance.CurrentCombat;
        switch( this.Type ) {
            case ScenarioType.DeliverSpacefaringTech:
            case ScenarioType.Quest_DeliverTechnicalDocuments:
                return 1;
            
            case ScenarioType.SmuggleInResistanceFighters:
                // Example: a combat with 5 TroopShip ships returns 5. With no combat the case
                // breaks out and the method returns 0.
                if( combat != null ) return combat.GetCountOfShipsOfTypes( ShipType.TroopShip );
                break;

            default:
                // Reached by any delivery-style type missing from this switch; the method still
                // returns 0.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "ScenarioTypeData.GetNumberOfDeliveriesToLog: no switch case defined for Type '" + this.Type.ToString() + "'!", Verbosity.Displayed );
                break;
        }
        return 0;
    }

    /// <summary>
    /// Returns the number of turns an auto-resolved loiter mission must last: 10 fixed turns plus
    /// capped amounts for objective ships, turrets and defensive goodies counted in the current
    /// combat. Types without the loiter rule, and any call with no combat active, give 0.
    /// </summary>
    public int AutoResolve_GetNumberOfTurnsHasToLoiter() {
        if( this.AutoResolveRules != AutoResolveRules.LoiterACertainAmountOfTime ) return 0;

        // Each term is capped on its own: ship terms at 150 turns, the turret term at 30 and the
        // goodie term at 15.
        const int FIXED_MINIMUM_TURNS = 10;
        const int TROOPSHIP_TURNS_TO_ADD_MULTIPLIER = 8;
        // Turrets are divided by this value rather than multiplied, giving one turn per ten
        // turrets rounded down by integer division.
        const int PER_TURRET_TURNS_TO_ADD_MULTIPLIER = 10;
        const int PER_DEF_GOODIE_TURNS_TO_ADD_MULTIPLIER = 2;
        const int MAX_FOR_ONE = 150;
        const int MAX_TURRETS_FOR_ONE = 30;
        const int MAX_ADDED_DEF_GOODIES = 15;

        CombatEncounter combat = World.Instance.CurrentCombat;
        switch( this.Type ) {
            case ScenarioType.SmuggleInResistanceFighters:
                if( combat == null ) break;
                // Variables declared in one switch section are in scope for the whole switch,
                // which is why later cases assign dynamicTimeFromTurrets and
                // dynamicTimeFromDefenseGoodies without declaring them. Removing or moving this
                // case's declarations breaks those cases.
                int dynamicTimeFromTroopShips = combat.GetCountOfShipsOfTypes( ShipType.TroopShip ) * TROOPSHIP_TURNS_TO_ADD_MULTIPLIER; 
                if( dynamicTimeFromTroopShips > MAX_FOR_ONE ) dynamicTimeFromTroopShips = MAX_FOR_ONE;
                int dynamicTimeFromTurrets = combat.GetCountOfTurrets() / PER_TURRET_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromTurrets > MAX_TURRETS_FOR_ONE ) dynamicTimeFromTurrets = MAX_TURRETS_FOR_ONE;
                int dynamicTimeFromDefenseGoodies = combat.GetCountOfDefensiveGoodies() * PER_DEF_GOODIE_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromDefenseGoodies > MAX_ADDED_DEF_GOODIES ) dynamicTimeFromDefenseGoodies = MAX_ADDED_DEF_GOODIES;
                // Example: 5 troop ships, 45 turrets and 3 defensive goodies give 10 + 40 + 4 + 6
                // = 60 turns. With 19 or more troop ships the troop term reaches the cap (19 * 8 =
                // 152, cut to 150).
                return FIXED_MINIMUM_TURNS + dynamicTimeFromTroopShips + dynamicTimeFromTurrets + dynamicTimeFromDefenseGoodies;

            case ScenarioType.Quest_DeliverTechnicalDocuments:
                if( combat == null ) break;
                // Each spy probe adds 8 + 6 = 14 turns, so 11 probes (154) already reach the 150
                // cap. The variable declared here is reused by the next case.
                int dynamicTimeFromSpyProbes = combat.GetCountOfShipsOfTypes( ShipType.SpyProbe_Acutian, ShipType.SpyProbe_Andor, ShipType.SpyProbe_Boarine, ShipType.SpyProbe_Burlust, ShipType.SpyProbe_Evuck, ShipType.SpyProbe_Peltian, ShipType.SpyProbe_Skylaxian, ShipType.SpyProbe_Thoraxian ) * (TROOPSHIP_TURNS_TO_ADD_MULTIPLIER + 6); 
                if( dynamicTimeFromSpyProbes > MAX_FOR_ONE ) dynamicTimeFromSpyProbes = MAX_FOR_ONE;
                dynamicTimeFromTurrets = combat.GetCountOfTurrets() / PER_TURRET_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromTurrets > MAX_TURRETS_FOR_ONE ) dynamicTimeFromTurrets = MAX_TURRETS_FOR_ONE;
                dynamicTimeFromDefenseGoodies = combat.GetCountOfDefensiveGoodies() * PER_DEF_GOODIE_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromDefenseGoodies > MAX_ADDED_DEF_GOODIES ) dynamicTimeFromDefenseGoodies = MAX_ADDED_DEF_GOODIES;
                // Example: 4 probes, 30 turrets and no goodies give 10 + 56 + 3 + 0 = 69 turns.
                return FIXED_MINIMUM_TURNS + dynamicTimeFromSpyProbes + dynamicTimeFromTurrets + dynamicTimeFromDefenseGoodies;

            case ScenarioType.DeliverSpacefaringTech:
                if( combat == null ) break;
                // Here each probe adds 8 + 2 = 10 turns, so the cap is reached at exactly 15
                // probes.
                dynamicTimeFromSpyProbes = combat.GetCountOfShipsOfTypes( ShipType.SpyProbe_Acutian, ShipType.SpyProbe_Andor, ShipType.SpyProbe_Boarine, ShipType.SpyProbe_Burlust, ShipType.SpyProbe_Evuck, ShipType.SpyProbe_Peltian, ShipType.SpyProbe_Skylaxian, ShipType.SpyProbe_Thoraxian ) * (TROOPSHIP_TURNS_TO_ADD_MULTIPLIER + 2); 
                if( dynamicTimeFromSpyProbes > MAX_FOR_ONE ) dynamicTimeFromSpyProbes = MAX_FOR_ONE;
                dynamicTimeFromTurrets = combat.GetCountOfTurrets() / PER_TURRET_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromTurrets > MAX_TURRETS_FOR_ONE ) dynamicTimeFromTurrets = MAX_TURRETS_FOR_ONE;
                dynamicTimeFromDefenseGoodies = combat.GetCountOfDefensiveGoodies() * PER_DEF_GOODIE_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromDefenseGoodies > MAX_ADDED_DEF_GOODIES ) dynamicTimeFromDefenseGoodies = MAX_ADDED_DEF_GOODIES;
                return FIXED_MINIMUM_TURNS + dynamicTimeFromSpyProbes + dynamicTimeFromTurrets + dynamicTimeFromDefenseGoodies;

            case ScenarioType.AssistOrbitalBombardment:
                if( combat == null ) break;
                const int BOMBER_TURNS_TO_ADD_MULTIPLIER = 20;
                int dynamicTimeFromBombers = combat.GetCountOfShipsOfTypes( ShipType.OrbitalBomber ) * BOMBER_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromBombers > MAX_FOR_ONE ) dynamicTimeFromBombers = MAX_FOR_ONE;
                dynamicTimeFromTurrets = combat.GetCountOfTurrets() / PER_TURRET_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromTurrets > MAX_TURRETS_FOR_ONE ) dynamicTimeFromTurrets = MAX_TURRETS_FOR_ONE;
                dynamicTimeFromDefenseGoodies = combat.GetCountOfDefensiveGoodies() * PER_DEF_GOODIE_TURNS_TO_ADD_MULTIPLIER;
                if( dynamicTimeFromDefenseGoodies > MAX_ADDED_DEF_GOODIES ) dynamicTimeFromDefenseGoodies = MAX_ADDED_DEF_GOODIES;
                const int MISSION_DURATION_MODIFIER = 20;
                // Adds 20 more fixed turns, for a floor of 30. Example: 3 bombers, 12 turrets and
                // no goodies give 10 + 20 + 60 + 1 + 0 = 91 turns; 8 bombers already reach the cap
                // (160, cut to 150).
                return FIXED_MINIMUM_TURNS + MISSION_DURATION_MODIFIER + dynamicTimeFromBombers + dynamicTimeFromTurrets + dynamicTimeFromDefenseGoodies;

            default:
                // Reached by a loiter-rule type missing from this switch; the method returns 0.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "ScenarioTypeData.GetNumberOfTurnsHasToLast: no switch case defined for Type '" + this.Type.ToString() + "'!", Verbosity.Displayed );
                break;
        }
        return 0;
    }

    /// <summary>
    /// Loads Name and Description from Language.Current with keys built from the enum member name,
    /// such as Scenario_Name_FirstEncounter. It then wraps Name in the color tag for its
    /// OrderGroup, followed by a closing ffffff tag.
    /// </summary>
    private void SetText( bool OverrideSet ) {
        // With OverrideSet false, records whose Name is empty or null are left alone. This is how
        // ReloadText skips the None and Length records, which never had text loaded.
        if( OverrideSet || ( this.Name != "" && this.Name != null ) ) {
            Name = Language.Current.GetValue( "Scenario_Name_" + Type );
            Description = Language.Current.GetValue( "Scenario_Desc_" + Type );
            // Quests, and any group without a branch, keep the plain name. Because the tag depends
            // only on the group, names in one group share a prefix and sort by their localized
            // text.
            switch( this.OrderGroup ) {
                case ScenarioGroupForOrder.VeryBasic:
                    this.Name = "[#acebff]" + this.Name + "[#ffffff]";
                    break;
                case ScenarioGroupForOrder.Unusual:
                    this.Name = "[#f8ffac]" + this.Name + "[#ffffff]";
                    break;
                case ScenarioGroupForOrder.Attacked:
                    this.Name = "[#ffacb4]" + this.Name + "[#ffffff]";
                    break;
                case ScenarioGroupForOrder.Outposts:
                    this.Name = "[#ffdbac]" + this.Name + "[#ffffff]";
                    break;
                case ScenarioGroupForOrder.BlahCombat:
                    this.Name = "[#e3e3e3]" + this.Name + "[#ffffff]";
                    break;
            }
        }
    }

    /// <summary>
    /// Re-fetches the text for every record built so far, for use after a language change. Before
    /// Initialize every slot is null and nothing happens; the sorted lists are not re-sorted.
    /// </summary>
    public static void ReloadText() {
        foreach( ScenarioTypeData data in Lookup ) {
            if( data == null ) continue;
            data.SetText( false );
        }
    }

    /// <summary>
    /// Writes exactly five values into slots 0 to 4. An array shorter than five throws
    /// IndexOutOfRangeException, and a longer one keeps its extra slots unchanged.
    /// </summary>
    public void SetArrayValues( int[] Array, int Val1, int Val2, int Val3, int Val4, int Val5 ) {
        Array[0] = Val1;
        Array[1] = Val2;
        Array[2] = Val3;
        Array[3] = Val4;
        Array[4] = Val5;
    }

    /// <summary>
    /// Builds every record once. It has to run before Lookup, the sorted lists or ReloadText hold
    /// anything.
    /// </summary>
    public static void Initialize() {
        if ( HasInitialized ) return;
        HasInitialized = true;
        // Loops from None up to but not including Length, so the Length sentinel gets no record
        // while None gets a placeholder record.
        for( ScenarioType Type = ScenarioType.None; Type < ScenarioType.Length; Type++ ) {
            ScenarioTypeData data = new ScenarioTypeData( Type );
            Lookup[(int)Type] = data;
            // Type > 0 keeps the enum value 0 out of the sorted lists, while Lookup still holds
            // its record.
            if ( data != null && Type > 0 )
                SortedScenarios.Add( data );
        }
        // Orders by the enum value of OrderGroup first, then by Name with the culture-sensitive
        // string CompareTo. Two Outposts records, for example, compare by their tagged names,
        // where the identical prefixes leave the localized text to decide. List.Sort is not
        // stable, so records with the same group and name can come out in either order.
        SortedScenarios.Sort( (Left,Right) => {
            int a = Left.OrderGroup.CompareTo( Right.OrderGroup );
            if ( a == 0 )
                return Left.Name.CompareTo( Right.Name );
            else return a;
        } );
        // Copies the sorted order into the parallel type list.
        for ( int i = 0; i < SortedScenarios.Count; i++ )
            SortedScenarioTypes.Add( SortedScenarios[i].Type );
    }

    /// <summary>
    /// Appends in call order, so AllegianceRules keeps the order the constructor used.
    /// </summary>
    public void AddAllegianceRule( AllegianceRuleGroup Source, AllegianceRuleGroup Target, AllegianceRuleResult Result ) {
        AllegianceRule rule = new AllegianceRule( Source, Target, Result );
        this.AllegianceRules.Add( rule );
    }

    /// <summary>
    /// Wraps the arguments in a SideFlagRule and appends it.
    /// </summary>
    public void AddSideFlagRule( AllegianceRuleGroup Target, SideScenarioFlag Flag, bool Result ) {
        SideFlagRule rule = new SideFlagRule( Target, Flag, Result );
        this.SideFlagRules.Add( rule );
    }

    /// <summary>
    /// Builds the condition through ScenarioCondition.Create and attaches the ship types. With
    /// params, a call that passes no ship types gets an empty array rather than null; the null
    /// check covers a caller that passes null explicitly. Several types given in one call share one
    /// condition, as in CaptureCivilianOutpost.
    /// </summary>
    public void AddVictoryCondition( ScenarioConditionType Condition, params ShipType[] RelatedShipTypes ) {
        ScenarioCondition scenario = ScenarioCondition.Create( Condition );
        scenario.RelatedShipTypes = RelatedShipTypes;
        if ( scenario.RelatedShipTypes == null )
            scenario.RelatedShipTypes = new ShipType[0];
        StandardVictoryConditions.Add( scenario );
    }

    /// <summary>
    /// Built the same way as AddVictoryCondition, but appended to StandardDefeatConditions.
    /// </summary>
    public void AddDefeatCondition( ScenarioConditionType Condition, params ShipType[] RelatedShipTypes ) {
        ScenarioCondition scenario = ScenarioCondition.Create( Condition );
        scenario.RelatedShipTypes = RelatedShipTypes;
        if ( scenario.RelatedShipTypes == null )
            scenario.RelatedShipTypes = new ShipType[0];
        StandardDefeatConditions.Add( scenario );
    }

    /// <summary>
    /// Static scratch lists shared by all records, holding pairs of a condition type and a ship
    /// type. GetCombatConclusion_Inner reads LeftItem as the condition and RightItem as the ship
    /// type.
    /// </summary>
    public static List<RefPair<ScenarioConditionType,ShipType>> workingNonStandardVictoryConditions = new List<RefPair<ScenarioConditionType,ShipType>>();
    public static List<RefPair<ScenarioConditionType,ShipType>> workingNonStandardLossConditions = new List<RefPair<ScenarioConditionType,ShipType>>();

    /// <summary>
    /// Empties both shared scratch lists; GetCombatConclusion_Inner reads them right after this
    /// call.
    /// </summary>
    public static void FillNonStandardConditions( ScenarioType Type ) {
        workingNonStandardVictoryConditions.Clear();
        workingNonStandardLossConditions.Clear();
    }

    /// <summary>
    /// Entry point: evaluates with strict fulfillment first. The inner method retries with partial
    /// fulfillment on its own when the player has withdrawn.
    /// </summary>
    public ContractConclusionType GetCombatConclusion() {
        return this.GetCombatConclusion_Inner( false );
    }
    /// <summary>
    /// Checks in order: an existing auto-resolve result, the non-standard lists, the
    /// SmuggleInResistanceFighters special case, standard victory, standard defeat, and finally
    /// withdrawal. The first check that decides returns, so a met victory beats a met defeat. The
    /// recursion is at most one level deep because the retry passes true.
    /// </summary>
    private ContractConclusionType GetCombatConclusion_Inner( bool PartialFulfillmentIsOkay ) {
        // An auto-resolved combat already carries its result, so no condition is evaluated. The
        // check runs again on the partial retry.
        if ( World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.AutoResolveResult != ContractConclusionType.NotConcluded )
            return World.Instance.CurrentCombat.AutoResolveResult;

        FillNonStandardConditions( Type );
        // Non-standard victory needs every pair fulfilled. An empty list skips straight to the
        // loss pairs.
        if ( workingNonStandardVictoryConditions.Count > 0 ) {
            bool good = true;
            for ( int i = 0; i < workingNonStandardVictoryConditions.Count; i++ ) {
                if ( !ScenarioCondition.GetIsFulfilled( workingNonStandardVictoryConditions[i].LeftItem, PartialFulfillmentIsOkay, true, workingNonStandardVictoryConditions[i].RightItem ) ) {
                    good = false; break;
                }
            }
            if ( good )
                return ContractConclusionType.Won;
        }
        // A single fulfilled loss pair is enough to give Lost.
        for ( int i = 0; i < workingNonStandardLossConditions.Count; i++ ) {
            if ( ScenarioCondition.GetIsFulfilled( workingNonStandardLossConditions[i].LeftItem, PartialFulfillmentIsOkay, false, workingNonStandardLossConditions[i].RightItem ) )
                return ContractConclusionType.Lost;
        }

        switch( Type ) {
            case ScenarioType.SmuggleInResistanceFighters: {
                // Once no TroopShip remains, the run ends: Won if the deliveries condition holds
                // (partially, on the retry) and Lost otherwise. The troop ship check passes false
                // for partial fulfillment on both passes. While troop ships remain, control falls
                // through to the standard checks.
                if ( ScenarioCondition.GetIsFulfilled( ScenarioConditionType.AbsenceOfShipType, false, false, ShipType.TroopShip ) ) {
                    if ( ScenarioCondition.GetIsFulfilled( ScenarioConditionType.DeliveriesMade, PartialFulfillmentIsOkay, true ) )
                        return ContractConclusionType.Won;
                    else
                        return ContractConclusionType.Lost;
                }
                break;
            }
        }


        // Every condition is evaluated, with no break on an unfulfilled one. A fulfilled condition
        // returns Won at once only when IsWonWhenAnyVictoryConditionMet is set. For example,
        // FirstEncounter with the main-ship condition unmet and a SurveyPlatform captured returns
        // Won on its second entry.
        if( this.StandardVictoryConditions.Count > 0 ) {
            bool foundOnesNotFulfilled = false;
            for( int i = 0; i < this.StandardVictoryConditions.Count; i++ ) {
                if( !this.StandardVictoryConditions[i].GetIsFulfilled( PartialFulfillmentIsOkay, true ) ) {
                    foundOnesNotFulfilled = true;
                } else {
                    if( this.IsWonWhenAnyVictoryConditionMet )
                        return ContractConclusionType.Won;
                }
            }
            // No unfulfilled entry means every victory condition holds.
            if( !foundOnesNotFulfilled )
                return ContractConclusionType.Won;

        }

        // Gives Lost only when every defeat condition holds, and the loop stops at the first
        // unfulfilled one. An empty list skips this step.
        if ( this.StandardDefeatConditions.Count > 0 ) {
            bool foundOnesNotFulfilled = false;
            for( int i = 0; i < this.StandardDefeatConditions.Count; i++ ) {
                if( !this.StandardDefeatConditions[i].GetIsFulfilled( PartialFulfillmentIsOkay, false ) ) {
                    foundOnesNotFulfilled = true;
                    break;
                }
            }
            if( !foundOnesNotFulfilled )
                return ContractConclusionType.Lost;
        }

        // A withdrawal that the checks above did not settle triggers one re-evaluation with
        // partial fulfillment allowed. If that pass still decides nothing, the result is
        // OverButInconclusive.
        if ( ScenarioCondition.GetIsFulfilled( ScenarioConditionType.PlayerWithdrew, PartialFulfillmentIsOkay, false ) ) {
            if ( !PartialFulfillmentIsOkay )
                return this.GetCombatConclusion_Inner( true );
            else
                return ContractConclusionType.OverButInconclusive;
        } else {
            // Nothing decided and no withdrawal, so the combat is still running.
            return ContractConclusionType.NotConcluded;
        }
    }

    /// <summary>
    /// True when any standard victory condition's Type is one of the two
    /// AbsolutelyOnlyShipsRemaining kinds; OnlyMainShipsRemainingAreAlliedOrNeutral does not count.
    /// In the constructor those kinds are added by the AFA and assassin attacks, the Burlust duel,
    /// Quest_ObscuraTrolling, CombatPractice and Quest_FreighterDistressCall.
    /// </summary>
    public bool GetIsDestroyAllEnemiesScenario() {
        for( int i = 0; i < this.StandardVictoryConditions.Count; i++ ) {
            ScenarioCondition Condition = this.StandardVictoryConditions[i];
            switch( Condition.Type ) {
                case ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral:
                case ScenarioConditionType.AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral_OrPlayerWithdrew:
                    return true;
            }
        }
        return false;
    }
}
