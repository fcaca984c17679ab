/*
 * Builds one read-only description record per ShipType and keeps them in the static Lookup array,
 * indexed by the enum's integer value. Initialize runs once. It first maps each ship scale to a
 * death-explosion particle list, then constructs every type from None upward in enum order, and
 * sorts types whose expansion is enabled into the random-drop, defensive-goodie and
 * civilian-goodie lists. The constructor sets fields through one large switch on the type. A
 * shared pass then derives flags, behavior eligibility, selection ring size, shootable points,
 * images found on disk and localized text. ReloadText later refreshes the text of every built
 * entry, and the remaining instance methods answer buy, sell, ability-summary and strafing-time
 * queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ShipTypeData
{
    #region static fields
    /// <summary>
    /// Indexed by (int)ShipType. Initialize stores an entry for every value from None up to but not
    /// including Length, including types whose expansion is disabled. Entries are null only before
    /// Initialize has run, or after a constructor threw part way through the loop.
    /// </summary>
    public static readonly ShipTypeData[] Lookup = new ShipTypeData[(int)ShipType.Length];
    /// <summary>
    /// Set at the start of Initialize before any other work. A second call returns at once and
    /// cannot fill the filter lists twice. A failed first run is not retried either.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Filled by Initialize, in ShipType enum order, with each type that sets
    /// CanPlayerGetTheseThroughRandomDrops and whose RelatedExpansion the current World reports as
    /// enabled. Variant types that share a base case, such as KamichiInterceptor or MegaClaymore,
    /// inherit the flag and are listed too.
    /// </summary>
    public static readonly List<ShipTypeData> RandomDropsForPlayer = new List<ShipTypeData>();
    /// <summary>
    /// Filled by the same expansion-filtered pass as the drop list, keyed on IsDefensiveGoodie. In
    /// the cases shown only the five orbital wonder types set that flag; the Hydral emplacements
    /// clear it explicitly.
    /// </summary>
    public static readonly List<ShipTypeData> DefensiveGoodieTypes = new List<ShipTypeData>();
    /// <summary>
    /// Filled by the same expansion-filtered pass, keyed on IsCivilianGoodie, which only the
    /// satellite, dock, shipyard and similar orbital facility cases set.
    /// </summary>
    public static readonly List<ShipTypeData> CivilianGoodieTypes = new List<ShipTypeData>();
    /// <summary>
    /// One death-effect profile list per ShipScale, filled by Initialize before any type is built.
    /// Small, Medium and Large each get their own explosion pattern, while Giant, Unique and Boss
    /// all reuse the giant pattern's list.
    /// </summary>
    public static readonly ZenmevelEnumIndexedArray_ShipScale<List<NonSimEffectSpawningProfile>> OnDeathParticles = new ZenmevelEnumIndexedArray_ShipScale<List<NonSimEffectSpawningProfile>>(ShipScale.Length);
    #endregion

    #region instance fields & properties
    /// <summary>
    /// Stays null unless a case calls
    /// AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern and the fighter-exhaust
    /// pattern is loaded. In the cases shown only interceptors, cutters and lancers, pirate or not,
    /// ask for it.
    /// </summary>
    public List<NonSimEffectSpawningProfile> OnMovementNonSimEffectSpawningProfiles;
    /// <summary>
    /// Name and the three description strings stay writable because SetText rewrites them from the
    /// current language each time ReloadText runs. Types with NeverRenders keep these empty
    /// defaults. The None entry gets only Name from its early-return branch.
    /// </summary>
    public string Name = "";
    public string DescriptionShort = "";
    public string DescriptionLong = "";
    public string SpecialNote = "";
    /// <summary>
    /// A value other than None moves the on-disk existence checks under an Expansions folder named
    /// by the enum's integer value, not its name. It is passed to every image loader, and it also
    /// makes Initialize leave the type out of the filter lists when that expansion is disabled.
    /// </summary>
    public Expansion RelatedExpansion = Expansion.None;
    /// <summary>
    /// Suffix for every localized key this type reads (name, description, note and prefix). It
    /// starts as the enum name, but several variants point it at a base type so they reuse that
    /// type's strings.
    /// </summary>
    private string typeNameForLoca;
    /// <summary>
    /// Set first in the constructor; the main switch and every nested switch branch on it.
    /// </summary>
    public readonly ShipType Type;
    /// <summary>
    /// For meteors this is the debris image chosen in the meteor case. For every other rendered
    /// type it is loaded after the switch, from the Outposts folder for outposts and civilian
    /// goodies, or from Topdown otherwise.
    /// </summary>
    public readonly GameImage UnlitImage;
    /// <summary>
    /// Loaded only for racial flagships that can only be the player's ship, which here means the
    /// _PlayerVersion types that keep a RequiresRaceType. Every other type leaves it null.
    /// </summary>
    public readonly GameImage LightspeedImage;
    /// <summary>
    /// Loaded under the same condition as LightspeedImage, from the same base name with a _Shadow
    /// suffix.
    /// </summary>
    public readonly GameImage ShadowImage;
    /// <summary>
    /// Loaded for every rendered, non-meteor type that is neither an outpost nor a civilian goodie,
    /// except the Obscura ship group. The path is the image name with Mode appended directly, for
    /// example Ships/Topdown/InterceptorMode.
    /// </summary>
    public readonly GameImage ModeImage;
    /// <summary>
    /// Loaded only when a matching _SpinningUnderlay.png exists on disk for the type's image name.
    /// </summary>
    public readonly GameImage SpinningUnderlayImage;
    /// <summary>
    /// Default false. Probes, freighters, the troop ship, the orbital bomber, most flagships and
    /// the wandering sentinel set it true.
    /// </summary>
    public readonly bool TreatLitAnimatorAsTransparentOverlay = false;
    /// <summary>
    /// Built only when the type's _Dict.png sprite sheet exists. It takes its layout from the
    /// textureRows, loops, fps, cap and scap locals as the switch left them, so changing those
    /// locals in a case changes this animator.
    /// </summary>
    public readonly OtherAnimator LitAnimatorToCopy;
    /// <summary>
    /// Optional; built only when a _DamageMask sheet exists. The animator always has five rows with
    /// no looping, and is sized by the undercap and unscap locals, which only the spy probe and
    /// three of the orbital wonder cases shrink.
    /// </summary>
    public readonly OtherAnimator DamageMask;
    /// <summary>
    /// Loaded only for centerpiece-capable types that load from the Topdown folder and whose
    /// MaxShieldStrengthMultiplier is above zero. Velociter flagships zero their shields and so get
    /// none.
    /// </summary>
    public readonly GameImage ShieldImage;
    /// <summary>
    /// Only powerups get one. Those that die when claimed reuse UnlitImage; the rest load a
    /// separate picture named with Inactive appended.
    /// </summary>
    public readonly GameImage InactiveImage;
    public readonly int BacksideOffsetForExhaust = 16;
    /// <summary>
    /// A localized label rather than a flag: the empty default means the type is not a main enemy.
    /// Cases may set it, but after the switch any rendered, damageable flagship or outpost has it
    /// replaced by the generic flagship or outpost label.
    /// </summary>
    public string IsConsideredMainEnemyShipForKillAllPurposes = "";
    // Use this instead of doing a myShipType == ShipType.Hydral___ kind of thing
    public readonly bool IsSkippedForFlockProximityChecks;
    /// <summary>
    /// Together with IsOutpostCategory, the only input to MayBeCenterpiece. It also selects the
    /// flagship kill-all label, and with a race and CanOnlyBePlayerShip it loads lightspeed and
    /// shadow images.
    /// </summary>
    public readonly bool IsFlagshipType;
    /// <summary>
    /// Set to 250 after the switch for every type that reaches that code; only the None and Length
    /// entries, which return early, keep 0.
    /// </summary>
    public readonly int ShieldRadius;
    /// <summary>
    /// Cases set values from 1 to 40; types that never set it keep 0.
    /// </summary>
    public readonly int MinYearCanAppear;
    /// <summary>
    /// Set directly by the probes, freighters, troop ship and orbital bomber, and forced true after
    /// the switch for every type that is ImmuneToAllDamage.
    /// </summary>
    public readonly bool IsExcludedFromStrongAgainstCalculations;
    /// <summary>
    /// Shot and mouse radii come from each case. Positioning is never set by a case; after the
    /// switch it is raised to the mouse radius, so it ends equal to CollisionRadiusMouse, or 0
    /// where that stays 0, as for InvisibleSpot.
    /// </summary>
    public readonly int CollisionRadiusShot, CollisionRadiusPositioning, CollisionRadiusMouse;
    /// <summary>
    /// Picks the death explosion list in OnDeathParticles. Giant, Unique or Boss also gives the
    /// largest selection ring. Types that never set it, such as meteors and InvisibleSpot, keep the
    /// enum's default value.
    /// </summary>
    public readonly ShipScale Scale;
    /// <summary>
    /// Derived after the switch as IsFlagshipType or IsOutpostCategory. It makes the Stationary
    /// behavior eligible and, for Topdown-loaded types, triggers the name prefix and shield image.
    /// </summary>
    public readonly bool MayBeCenterpiece;
    public readonly bool IsNonDeployable;
    /// <summary>
    /// Makes the type load its art from the Outposts folder, sets NeverStopsShots after the switch,
    /// and puts it in CivilianGoodieTypes.
    /// </summary>
    public readonly bool IsCivilianGoodie;
    public readonly bool IsDefensiveGoodie;
    public readonly bool IsMinorFlagshipLikeThing;
    /// <summary>
    /// With IsFlagshipType and a RequiresRaceType, this registers the type as its race's
    /// ShipForFlagshipDisplay and loads lightspeed and shadow images.
    /// </summary>
    public readonly bool CanOnlyBePlayerShip;
    /// <summary>
    /// The shield multipliers default to 0. Only flagship-style cases set them, and a
    /// MaxShieldStrengthMultiplier above 0 is what triggers loading a shield image.
    /// </summary>
    public readonly float MinShieldStrengthMultiplier;
    public readonly float MaxShieldStrengthMultiplier;
    /// <summary>
    /// Default RaceType.None. The racial flagship cases set it, and the Burlust warlord variant
    /// sets it back to None, which keeps it out of the flagship-display registration.
    /// </summary>
    public readonly RaceType RequiresRaceType;
    public readonly bool UsesRaceBasedShipPrefix;
    /// <summary>
    /// Values below 1, including the default 0, also turn off LetsOffEscapePods after the switch.
    /// This is how meteors and the powerup-free turrets that never set it end up without pods.
    /// </summary>
    public readonly int SpaceJunkBuildupOnDeath;
    /// <summary>
    /// Drives membership in RandomDropsForPlayer, subject to the expansion check in Initialize.
    /// </summary>
    public readonly bool CanPlayerGetTheseThroughRandomDrops;
    public readonly bool CanPlayerNeverHaveThis;
    public readonly bool InstantlyDeploysSquadrons;
    public readonly bool CanNeverBeChosenForRandomSpawns;
    public readonly bool ShouldAlwaysFleePlayer;
    public readonly bool DoesNonPlayerStyleMoveToLightspeedAfterCombat;
    public readonly int DeployTanks;
    public readonly float DeploySpeedMultiplier;
    public readonly SpaceJunkSize SpaceJunkSizeOnDeath;
    public readonly bool DoNotAutotargetIfWanderer;
    public readonly int InfluenceToLoseIfDamagedOrDetectsYou;
    public readonly InfluenceFactorType InfluenceTypeToLoseIfDamagedOrDetectsYou;
    
    public readonly float DeflectionAtSpeedFactor;
    public readonly bool ImmuneToAllDamage;
    public readonly bool DrawsBelowShips;
    public readonly bool NeverHueShifts;

    /// <summary>
    /// The outer index is an image index and each inner list holds that image's points.
    /// AddFiringPoint grows this on demand, and after the switch every point here is also copied
    /// into ShootableOffsets at the same index.
    /// </summary>
    public readonly List<List<ZenmevelPoint>> DirectFireOffsets = new List<List<ZenmevelPoint>>();
    /// <summary>
    /// Grown by AddDroneBayPoint in the same way. Its points are copied into ShootableOffsets after
    /// the firing points.
    /// </summary>
    public readonly List<List<ZenmevelPoint>> DroneBayOffsets = new List<List<ZenmevelPoint>>();
    /// <summary>
    /// Built after the switch as, per image index, the firing points followed by the drone bay
    /// points. An index that only has drone bay points still gets a list, because AddShootablePoint
    /// pads with empty lists.
    /// </summary>
    public readonly List<List<ZenmevelPoint>> ShootableOffsets = new List<List<ZenmevelPoint>>();

    public readonly bool DeliversSelfToDropzone;
    public readonly float StrafingTime;
    public readonly bool IsOutpostCategory;
    public readonly int EnemyPlayersMustStartAtLeastThisFarFromHere;
    public readonly int AllPlayersMustStartAtLeastThisFarFromHere;
    public readonly int AllOtherShipsMustStartAtLeastThisFarFromHere;

    /// <summary>
    /// After the switch a powerup is forced to never hue shift, to be capturable and to release no
    /// escape pods, whatever its case set. It also gets an InactiveImage and the PowerupInfo text
    /// appended to its description.
    /// </summary>
    public readonly bool IsPowerup;
    /// <summary>
    /// For powerups, decides whether InactiveImage reuses UnlitImage (true) or loads a separate
    /// Inactive picture (false).
    /// </summary>
    public readonly bool DiesWhenClaimed;
    public readonly ShipModifierType GrantsThisModifierWhileHeld;
    public readonly int OnCaptureEMPTurns;
    public readonly int OnCaptureGrantsShips;
    public readonly ShipType OnCaptureGrantsShipType;
    public readonly CloakingType GrantedShipCloakingType;
    public readonly FlockBehaviorType OnCaptureSwitchesToBehavior;
    public readonly ShipGroup ShipGroup = ShipGroup.Normal;
    /// <summary>
    /// Add order is kept and duplicates are allowed: several cases add the same system two to five
    /// times. Some variants Clear the list before adding their own, so order within a case matters.
    /// </summary>
    public readonly List<ShipSystemType> InherentSystems = new List<ShipSystemType>();
    public readonly bool IsSpyProbe = false;
    public readonly bool CanFireInWandererMode = true;
    public readonly float SpeedMultiplierWhenNotInWandererMode = 1f;
    /// <summary>
    /// Skips image loading, SetText and the kill-all label. Only InvisibleSpot sets it, so its Name
    /// and descriptions stay empty.
    /// </summary>
    public readonly bool NeverRenders;
    /// <summary>
    /// Any value above 0 marks a seeded turret and turns off escape pods after the switch.
    /// </summary>
    public readonly int TurretWithSeedingFrequency;
    public readonly bool CannotRotate;
    public readonly bool IsMeteor;
    public readonly bool RamsOtherShips;
    public readonly bool IsCapturable;

    public readonly bool HasStandardWarInfluences;
    public readonly bool HasStandardFedBetrayalInfluences;

    /// <summary>
    /// These on-death and seeding fields are filled only by the civilian-goodie cases and the AFA
    /// barracks. Every other type keeps the zero defaults, meaning no influence, RCI, modifier,
    /// population or stockpile effect.
    /// </summary>
    public readonly InfluenceFactorType OnDeath_InfluenceType;
    public readonly int OnDeath_InfluenceMagnitude;
    public readonly RCIBarType OnDeath_RCIType;
    public readonly int OnDeath_RCIMagnitude;
    public readonly bool NobodyEverAutoTargets;
    public readonly MetagameModifierType OnDeath_NodeModifierType;
    public readonly int OnDeath_NodeModifierDuration;
    /// <summary>
    /// Set to 1 or 5 by a few civilian goodies; 0 elsewhere.
    /// </summary>
    public readonly int AllowedSeedingAmount;
    public readonly ProfessionType OnDeath_KillsPopulationType;
    public readonly int OnDeath_KillsPopulationQuantity;
    public readonly ProfessionType AllowedSeedingPopulationRequirement_Type;
    public readonly int AllowedSeedingPopulationRequirement_Quantity;
    public readonly MetagameModifierType OnDeath_RaceModifierType;
    public readonly int OnDeath_RaceModifierDuration;
    public readonly StockpileItemType OnDeath_RemovesStockpileType;
    public readonly int OnDeath_RemovesStockpileAmount;
    public readonly StockpileItemType AllowedSeedingStockpileRequirement_Type;
    public readonly int AllowedSeedingStockpileRequirement_Quantity;

    public readonly int OnCaptureAddsXShadowCloakTurns;

    public readonly bool DrawsXOnMinimap;
    /// <summary>
    /// Default 100000. Only FlagshipModelX lowers it, to 20.
    /// </summary>
    public readonly int MaxYearCanAppear = 100000;
    public readonly bool CanBeSpawnedViaUsualMeans = true;
    /// <summary>
    /// Only Normal gives the half-size selection ring. Any other hull group starts at 1 before the
    /// scale check can raise it to 1.5.
    /// </summary>
    public readonly HullGroup HullGroup = HullGroup.Normal;
    public readonly float MaxAngularVelocityRadiansPerSecond = 1.25663706f * 1f; //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
    /// <summary>
    /// Set true after the switch for every civilian goodie; no case sets it directly.
    /// </summary>
    public readonly bool NeverStopsShots;
    /// <summary>
    /// Recomputed after the switch: 0.5 for Normal hulls, 1 otherwise, and 1.5 for Giant, Unique or
    /// Boss scale regardless of hull. For example, PirateFlagshipRaven (Large hull, Giant) gets
    /// 1.5, Claymore (Large hull, Large) gets 1, and Interceptor (Normal, Small) gets 0.5.
    /// </summary>
    public readonly float SelectionRingScale = 1f;

    public readonly bool RotatesToFaceFiringDirection = false;
    /// <summary>
    /// Set only by the Hydral emplacements (3.1) and a few rotating orbital structures (5); 0
    /// elsewhere.
    /// </summary>
    public readonly float RotationSpeed = 0;

    /// <summary>
    /// Filled only for centerpiece-capable types that load from the Topdown folder. Outposts also
    /// count as centerpieces but load from Outposts, so they keep this empty default.
    /// </summary>
    public readonly string ShipNamePrefixAcronym = "";
    /// <summary>
    /// The Min and Max multipliers form a per-type range. Variant branches often multiply the base
    /// case's values instead of replacing them, so a base-case change also moves every scaled
    /// variant.
    /// </summary>
    public readonly float MinSpeedMultiplier = 1;
    public readonly float MaxSpeedMultiplier = 1;
    public readonly float MinHullStrengthMultiplier = 1;
    public readonly float MaxHullStrengthMultiplier = 1;

    public readonly float SpeedBoostByDistanceFactor = 0;
    public readonly int SpeedBoostByDistanceFactorFloor = 0;
    public readonly float SpeedBoostByDistanceFactorMax = 10;

    public readonly bool HitsTriggerPanicChecksOnTargetAndNearbyAllies;

    public readonly bool IsCoward;
    public readonly bool IsImmuneToCowardlyFlightModeTriggering;

    /// <summary>
    /// Writable, and set only through SetShipsPerSquadron. Cases that never call it, such as
    /// PirateBullhead, the Hydral emplacements and the artillery turret, keep 1.
    /// </summary>
    public int BaseShipsPerSquadron = 1;

    /// <summary>
    /// Default true. Cases can clear it, and the rules after the switch clear it for powerups,
    /// seeded turrets and types that leave no space junk.
    /// </summary>
    public readonly bool LetsOffEscapePods = true;

    /// <summary>
    /// Filled per case for the pilot types that case supports. Pilot types a case never maps keep
    /// whatever the array holds by default.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PilotType<PilotModifierType> PilotModifierByPilotType = new ZenmevelEnumIndexedArray_PilotType<PilotModifierType>(PilotType.Length);
    /// <summary>
    /// Duplicates are allowed; turrets and emplacements add ArmoredHull twice. SetText lets each
    /// entry extend DescriptionLong, in list order.
    /// </summary>
    public readonly List<ShipModifierType> InherentModifiers = new List<ShipModifierType>();

    public readonly int MaxBuddySeekingRange;
    public readonly bool OnlyBuddyPlayerShip;

    public readonly int AttractsEnemyMissilesWithinRange;
    public readonly bool CanSeeCloakedTargets;

    /// <summary>
    /// StartingBehavior and LockedToBehavior default to None. Probes, powerups, non-powerup Hydral
    /// tech and the Obscura ships set them.
    /// </summary>
    public readonly FlockBehaviorType StartingBehavior = FlockBehaviorType.None;
    public readonly FlockBehaviorType LockedToBehavior = FlockBehaviorType.None;
    public readonly int AllowedDistanceFromFlagWhenWandering = 2000;
    public readonly float AddedDifficultyForAutoResolve = 0f;
    /// <summary>
    /// Filled after the switch. Every behavior from Attacker up to Length is eligible except
    /// Stationary, which needs MayBeCenterpiece. The None entry returns early and keeps all false.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_AIFlockType<bool> BehaviorEligibility = new ZenmevelEnumIndexedArray_AIFlockType<bool>(FlockBehaviorType.Length);
    public readonly bool CanNeverBeSeededForObscura;
    
    /// <summary>
    /// Unknown by default. Flagships and the pirate base name the ship group they can anchor.
    /// </summary>
    public readonly ShipGroup IsCenterpieceForShipGroup = ShipGroup.Unknown;
    public readonly bool IsInvalidForCombatPractice = false;
    public readonly bool IsCivilianShip;
    public readonly bool NeverSeedsRandomly;

    /// <summary>
    /// Seeding restrictions, filled only by the civilian-goodie cases and by the one forbidden
    /// scenario on EmergencyResponseHangar. An empty list is the default for everything else.
    /// </summary>
    public readonly List<CombatLocationType> AllowedSeedingLocations = new List<CombatLocationType>();

    public readonly List<RaceType> AllowedSeedingRaces = new List<RaceType>();
    public readonly List<ScenarioType> AllowedSeedingScenarios = new List<ScenarioType>();
    public readonly List<ScenarioType> ForbiddenSeedingScenarios = new List<ScenarioType>();
    public readonly bool UsesAttackTargetOffset = true;
    public readonly bool canStartWithPlayerInRange = false;

    /// <summary>
    /// Writable multipliers that this class leaves at 1. In the code shown only the strafing
    /// multiplier is read, by GetEffectiveStrafingTime.
    /// </summary>
    public float FromBalanceMod_HullMultiplier = 1f;
    public float FromBalanceMod_ShieldMultiplier = 1f;
    public float FromBalanceMod_SpeedMultiplier = 1f;
    public float FromBalanceMod_MaxAngularVelocityMultiplier = 1f;
    public float FromBalanceMod_StrafingTimeMultiplier = 1f;

    /// <summary>
    /// Defaults for the three starting abilities. Only some player-version flagships override them.
    /// </summary>
    public readonly ShipSystemType StartingAbility1 = ShipSystemType.PlayerDirected_Minigun;
    public readonly ShipSystemType StartingAbility2 = ShipSystemType.PlayerDirected_EnergyBlaster;
    public readonly ShipSystemType StartingAbility3 = ShipSystemType.PlayerDirected_GravityLance;

    // This does nothing whatsoever if the flagship ability system is disabled.
    public readonly PlayerFlagshipAbilityType AbilityType4 = PlayerFlagshipAbilityType.Offensive;
    /// <summary>
    /// Slots four to nine default to two Offensive, two Operations and two Specialty.
    /// GetAbilitiesString counts them by kind.
    /// </summary>
    public readonly PlayerFlagshipAbilityType AbilityType5 = PlayerFlagshipAbilityType.Offensive;
    public readonly PlayerFlagshipAbilityType AbilityType6 = PlayerFlagshipAbilityType.Operations;
    public readonly PlayerFlagshipAbilityType AbilityType7 = PlayerFlagshipAbilityType.Operations;
    public readonly PlayerFlagshipAbilityType AbilityType8 = PlayerFlagshipAbilityType.Specialty;
    public readonly PlayerFlagshipAbilityType AbilityType9 = PlayerFlagshipAbilityType.Specialty;
    #endregion

    #region constructor
    /// <summary>
    /// Sets Type, fills fields through the switch, then applies shared derivations, image loading
    /// and text. Any ShipType without a case throws. Language.Current, Configuration, Game.Instance
    /// and the debris and race data must be usable before this runs.
    /// </summary>
    public ShipTypeData(ShipType Type)
    {
        this.Type = Type;

        // These locals describe the lit animator and damage-mask sprite sheets. Cases overwrite
        // them, and image loading after the switch reads whatever values remain, so a case that
        // sets none of them, such as the turrets, gets 4 rows, cap 128 and d256.
        int cap = 128;
        SpriteDict scap = SpriteDict.d256;
        int textureRows = 4;
        bool loops = false;
        float fps = 20f;
        // Base name for every image path. Variants point it at a base type so they share art while
        // keeping their own text.
        string typeNameForImage = this.Type.ToString();
        typeNameForLoca = this.Type.ToString();
        // undercap and unscap size the damage-mask sheet only; the probe and three orbital wonders
        // drop them to 128 and d512.
        int undercap = 256;
        SpriteDict unscap = SpriteDict.d1024;

        // Cleared only by the None and Length case, which then returns. Every constructor that
        // reaches the code after the switch therefore sees it true.
        bool shouldShrinkToFit = true;
        switch (this.Type)
        {
            #region None
            // Returns before the shared processing: no images, no behavior eligibility,
            // ShieldRadius 0 and only Name set. ReloadText later reads the same Ship_Name_None key
            // through typeNameForLoca. Length is listed here although Initialize's loop stops
            // before it.
            case ShipType.None:
            case ShipType.Length:
                shouldShrinkToFit = false;
                Name = Language.Current.GetValue("Ship_Name_None");
                return;
            #endregion
            #region Interceptor
            // Four types share this base: hull 1.0 to 1.2, speed 14.5 to 16.5 and 12 ships per
            // squadron. The nested switch then adjusts three of them; Interceptor itself keeps
            // everything set here.
            case ShipType.Interceptor:
            case ShipType.HypersonicPod:
            case ShipType.KamichiInterceptor:
            case ShipType.ZeroInterceptor:
                {
                    // The Kamichi and Zero variants Clear this list below. HypersonicPod keeps
                    // this system and adds a second one.
                    InherentSystems.Add(ShipSystemType.SingleBulletInterceptor);
                    StrafingTime = 1.0f; //1 second before movement considered "strafing" instead of turning to be properly aligned
                    DeflectionAtSpeedFactor = 0.5f;
                    CollisionRadiusMouse = 16;
                    CollisionRadiusShot = 18;
                    Scale = ShipScale.Small;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 1f;
                    MaxHullStrengthMultiplier = 1.2f;
                    MinSpeedMultiplier = 14.5f; //l8: i increased interceptor speed from 51 to 58 per user request
                                                //l9: post-ftl-addition reduced because the default speed in v.8 was 8 not 12, so I cravenly had to do this to make things balanded
                                                //l10: i increased interceptor speed from 51 to 58 per user request
                                                //l14: dramatic increase in speed to make up for not having lightspeed anymoe
                                                //16; reduction for new accel system
                    MaxSpeedMultiplier = 16.5f; //l15: I jacked this up to make the light speed stuff work
                                                //l16: acceled to 60 per user request
                                                //l17: boosted to 135 to match missiles; so missiles are still more deadly
                                                //l21: back to 60 per call
                                                //19; balance adjust for numbers
                                                //20: adding inherent modifiers, which unbalance it slightly
                    SetShipsPerSquadron(12);

                    // Each supported pilot type maps to a modifier. Interceptors get their own
                    // bullet variants for the Evuck and Peltian pilots; pilot types not listed
                    // keep the array default.
                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.EvuckSplitters] = PilotModifierType.EvuckTripleBulletInterceptor;
                    PilotModifierByPilotType[PilotType.PeltianExplosive] = PilotModifierType.PeltianExplosiveBulletInterceptor;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    //16 interceptors with 200 firepower each, over 16 seconds - 3200 a second - can kill a 3200 hp thing
                    InherentModifiers.Add(ShipModifierType.MissileJamming);
                    // Four modifiers stack on every ship in this group, and SetText later lets
                    // each one extend DescriptionLong.
                    InherentModifiers.Add(ShipModifierType.DodgesPiercing);
                    InherentModifiers.Add(ShipModifierType.BlastSheath);
                    InherentModifiers.Add(ShipModifierType.FlakVulnerability);

                    // Puts all four types, variants included, into RandomDropsForPlayer when their
                    // expansion is enabled.
                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 1;

                    // Nine rows, cap 128 and d512 feed the lit animator built after the switch
                    // from the Topdown folder.
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;

                    // This only assigns if the fighter-exhaust pattern is loaded; otherwise
                    // OnMovementNonSimEffectSpawningProfiles stays null.
                    AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FighterExhaust);

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 1.25663706f * 1f;

                    switch (this.Type)
                    {
                        // Doubling the base range gives hull 2.0 to 2.4, and dividing StrafingTime
                        // by 3 gives about 0.333 seconds. Pointing the image name at Interceptor
                        // shares its sprites while text still comes from KamichiInterceptor keys.
                        case ShipType.KamichiInterceptor:
                            typeNameForImage = ShipType.Interceptor.ToString();
                            MinHullStrengthMultiplier *= 2.0f;
                            MaxHullStrengthMultiplier *= 2.0f;
                            StrafingTime /= 3f;
                            CanBeSpawnedViaUsualMeans = false;
                            // Clear drops the base SingleBulletInterceptor, so Kamichi carries
                            // only its secondary-ship operation system.
                            InherentSystems.Clear();
                            InherentSystems.Add(ShipSystemType.Operation_Singleshot_SecondaryShips);
                            CanNeverBeChosenForRandomSpawns = true;
                            IsInvalidForCombatPractice = true;
                            break;
                        // Shares the Interceptor art and stats unchanged, but swaps its weapon for
                        // a self-destruct bomb plus the secondary-ship operation. It is also kept
                        // out of random spawns, usual spawning and combat practice.
                        case ShipType.ZeroInterceptor:
                            typeNameForImage = ShipType.Interceptor.ToString();
                            InherentSystems.Clear();
                            InherentSystems.Add(ShipSystemType.SelfDestructBomb_ZeroInterceptor);
                            InherentSystems.Add(ShipSystemType.Operation_Singleshot_SecondaryShips);
                            CanNeverBeChosenForRandomSpawns = true;
                            CanBeSpawnedViaUsualMeans = false;
                            IsInvalidForCombatPractice = true;
                            break;
                        // Overrides rather than scales: StrafingTime 4, speed 85.5 to 100.5, hull
                        // 0.06 to 0.08 and 6 per squadron. Its image name stays HypersonicPod, so
                        // it loads its own art.
                        case ShipType.HypersonicPod:
                            StrafingTime = 4.0f;
                            MinSpeedMultiplier = 85.5f;
                            MaxSpeedMultiplier = 100.5f;
                            MinHullStrengthMultiplier = 0.06f;
                            MaxHullStrengthMultiplier = 0.08f;
                            SetShipsPerSquadron(6);
                            // This is added after SingleBulletInterceptor, which is not cleared
                            // here, so the pod carries both systems.
                            InherentSystems.Add(ShipSystemType.FastEnergyBolt);
                            break;
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region Cutter
            // Cutter: hull 1.4 to 1.5, speed 6 to 7 and five per squadron, with refractive and
            // blast-sheath modifiers and fighter exhaust.
            case ShipType.Cutter:
                {
                    InherentSystems.Add(ShipSystemType.Multigun);
                    StrafingTime = 2.0f; //1 second before movement considered "strafing" instead of turning to be properly aligned
                    DeflectionAtSpeedFactor = 0.5f;
                    CollisionRadiusMouse = 30;
                    CollisionRadiusShot = 25;
                    Scale = ShipScale.Small;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 1.4f;
                    MaxHullStrengthMultiplier = 1.5f; //e2 20, changed from 1.6: 20
                    MinSpeedMultiplier = 6.0f;  //l8: fixed an issue; was accude at 48, now at 42
                                                //l11: raised a bit per user request
                                                //l14: significant increase to tip away from the lightspeed stuff
                                                //19; balance adjust for numbers
                                                //acceltest doubled
                    MaxSpeedMultiplier = 7.0f; //l17: boosted to take advantage of the sniper buff
                    SetShipsPerSquadron(5);

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    // Evuck and Peltian pilots get multigun-specific modifiers here, matching the
                    // PirateCutter mapping.
                    PilotModifierByPilotType[PilotType.EvuckSplitters] = PilotModifierType.EvuckTripleMultigun;
                    PilotModifierByPilotType[PilotType.PeltianExplosive] = PilotModifierType.PeltianExplosiveMultigun;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    InherentModifiers.Add(ShipModifierType.LaserRefractive);
                    InherentModifiers.Add(ShipModifierType.BlastSheath);

                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 1;

                    typeNameForImage = ShipType.Cutter.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;

                    AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FighterExhaust);
                    // A slower turn than interceptors, about half their 1.2566 radians per second.
                    MaxAngularVelocityRadiansPerSecond = 0.65449846f;

                    typeNameForImage = ShipType.Cutter.ToString();
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                }
                break;
            #endregion
            #region Monitor
            // Monitor: a medium disruptor ship, three per squadron, that leaves one small piece of
            // space junk. The Evuck and Peltian pilots are not mapped here, so they keep the array
            // default.
            case ShipType.Monitor:
                {
                    InherentSystems.Add(ShipSystemType.DisruptorShot);
                    StrafingTime = 3.0f;
                    CollisionRadiusMouse = 40;
                    CollisionRadiusShot = 26;
                    Scale = ShipScale.Medium;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 1f;
                    MaxHullStrengthMultiplier = 1.2f;
                    MinSpeedMultiplier = 4.5f;   //l8: fixed an issue; was accude at 32, now at 28.2
                                                  //l11: raised a bit per user request
                                                  //l14: significant increase to tip away from the lightspeed stuff
                    MaxSpeedMultiplier = 5f;    //l17: nerfed because of their broken disruptors
                                                //l18: increased per user request
                    SetShipsPerSquadron(3);
                    // A buildup of at least 1 keeps LetsOffEscapePods at its default true after
                    // the switch.
                    SpaceJunkBuildupOnDeath = 1;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                    InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                    InherentModifiers.Add(ShipModifierType.LaserRefractive);
                    InherentModifiers.Add(ShipModifierType.FlakVulnerability);

                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 2;

                    typeNameForImage = ShipType.Monitor.ToString();
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                    MaxAngularVelocityRadiansPerSecond = 0.61599857f;
                }
                break;
            #endregion
            #region Predator
            // Predator and WolfPredator share the Predator art and this base: hull 1.4 to 1.5,
            // speed 3 to 4 and three per squadron. The nested switch then gives each its own
            // weapons.
            case ShipType.Predator:
            case ShipType.WolfPredator:
                {
                    typeNameForImage = ShipType.Predator.ToString();
                    StrafingTime = 3.0f;
                    CollisionRadiusMouse = 42;
                    CollisionRadiusShot = 35;
                    Scale = ShipScale.Medium;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 1.4f;
                    MaxHullStrengthMultiplier = 1.5f; //e2 25, changed from 1.6: 20
                    MinSpeedMultiplier = 3.0f;   //l8: fixed an issue; was accude at 28, now at 22.4
                                                  //l11: raised a bit per user request
                                                  //l14: significant increase to tip away from the lightspeed stuff
                                                  //19; balance adjust for numbers
                                                  //accel test doubled
                    MaxSpeedMultiplier = 4.0f; //l17: boosted to make the turrets on them a bit easier to kill
                                               //l18: 5, but far fewer of them, because they disruptor shot and killed far too many things
                    SetShipsPerSquadron(3);
                    SpaceJunkBuildupOnDeath = 2;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Medium;

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;

                    InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                    InherentModifiers.Add(ShipModifierType.FlakVulnerability);

                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 3;
                    typeNameForImage = ShipType.Predator.ToString();
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                    MaxAngularVelocityRadiansPerSecond = 0.61599857f;

                    switch (this.Type)
                    {
                        case ShipType.Predator:
                            {
                                // The plain Predator fires the sine shot pair directly; Wolf gets
                                // the secondary-ship operation versions instead.
                                InherentSystems.Add(ShipSystemType.SineShot);
                                InherentSystems.Add(ShipSystemType.CenterOfSineShot);
                                break;
                            }
                        case ShipType.WolfPredator:
                            {
                                InherentSystems.Add(ShipSystemType.Operation_SineShot_SecondaryShips);
                                InherentSystems.Add(ShipSystemType.Operation_CenterOfSineShot_SecondaryShips);
                                // Scales the shared base: hull 1.4 to 1.5 becomes 2.8 to 3.0, and
                                // speed 3 to 4 becomes 6 to 8.
                                MinHullStrengthMultiplier *= 2.0f;
                                MaxHullStrengthMultiplier *= 2.0f;
                                MinSpeedMultiplier *= 2f;
                                MaxSpeedMultiplier *= 2f;
                                CanNeverBeChosenForRandomSpawns = true;
                                IsInvalidForCombatPractice = true;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region Big ones
            // Seventeen types share these base values, then split in two nested switches. The
            // first marks the seven upgraded variants as unavailable for practice and random
            // spawns; the second gives each family its art, systems and scaled stats.
            case ShipType.Claymore:
            case ShipType.Aegis:
            case ShipType.VDeck:
            case ShipType.Parasite:
            case ShipType.PirateBullhead:
            case ShipType.PirateFractal:
            case ShipType.Ram:
            case ShipType.Sacrifice:
            case ShipType.StickyBomber:
            case ShipType.ProtectorAegis:
            case ShipType.VVDeck:
            case ShipType.Leech:
            case ShipType.ForceRam:
            case ShipType.UltraSacrifice:
            case ShipType.MegaStickybomber:
            case ShipType.MegaClaymore:
            case ShipType.Hurler:
                {
                    StrafingTime = 3.0f;
                    CollisionRadiusMouse = 54;
                    CollisionRadiusShot = 30;
                    // Large scale with a Large hull group gives a selection ring of 1 and the
                    // large death explosion.
                    Scale = ShipScale.Large;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 0.9f;
                    MaxHullStrengthMultiplier = 1.2f;
                    MinSpeedMultiplier = 9.6f; //l11: ROUND 3 RAISE, FINALLY!
                                               //l14: significant increase to tip away from the lightspeed stuff
                                               //19; balance adjust for numbers
                                               //accel test doubled
                    MaxSpeedMultiplier = 11.6f;
                    SpaceJunkBuildupOnDeath = 1;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 3;

                    switch (this.Type)
                    {
                        // Applies to the seven upgraded variants only; their base types stay
                        // eligible for practice and random spawns.
                        case ShipType.ProtectorAegis:
                        case ShipType.VVDeck:
                        case ShipType.Leech:
                        case ShipType.ForceRam:
                        case ShipType.UltraSacrifice:
                        case ShipType.MegaStickybomber:
                        case ShipType.MegaClaymore:
                            IsInvalidForCombatPractice = true;
                            CanNeverBeChosenForRandomSpawns = true;
                            break;
                    }

                    // The whole family uses cap 256 and d1024 sheets and a shared turn rate, which
                    // Parasite and Ram then scale.
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    MaxAngularVelocityRadiansPerSecond = 0.5150152f;
                    switch (this.Type)
                    {
                        case ShipType.Claymore:
                        case ShipType.MegaClaymore:
                            {
                                // Claymore and MegaClaymore share art and pilot mappings; only
                                // MegaClaymore scales its hull.
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.Claymore.ToString();
                                PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                                PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                                PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                                PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                                PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                                PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                                
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                                // From the shared base hull of 0.9 to 1.2, doubling gives
                                // MegaClaymore 1.8 to 2.4, and it gets a stronger burst shot.
                                if (this.Type == ShipType.MegaClaymore)
                                {
                                    InherentSystems.Add(ShipSystemType.MegaClaymore_BurstShot);
                                    MinHullStrengthMultiplier *= 2.0f;
                                    MaxHullStrengthMultiplier *= 2.0f;
                                }
                                else
                                    InherentSystems.Add(ShipSystemType.BurstShot);
                                break;
                            }
                        // Aegis hull is the shared 0.9 to 1.2 multiplied by 19.5, giving 17.55 to
                        // 23.4.
                        case ShipType.Aegis:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.Aegis.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.Aegis);
                                MinYearCanAppear = 1;
                                AddedDifficultyForAutoResolve = 5f;

                                //were supposed to get a hull increase here to compensate for no sheilds at some point, but it really broke them; this is the only way I could get it right
                                MinHullStrengthMultiplier *= 19.5f;
                                MaxHullStrengthMultiplier *= 19.5f;
                                break;
                            }
                        // Shares the Aegis art and system but only triples the base hull, giving
                        // 2.7 to 3.6.
                        case ShipType.ProtectorAegis:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.Aegis.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.Aegis);
                                MinYearCanAppear = 1;
                                AddedDifficultyForAutoResolve = 5f;
                                MinHullStrengthMultiplier *= 3f;
                                MaxHullStrengthMultiplier *= 3f;
                                break;
                            }
                        // Both types start from 0.9 to 1.2 times 1.6, which is 1.44 to 1.92. VDeck
                        // then multiplies by 4, to 5.76 to 7.68; VVDeck multiplies by 1.6 again,
                        // to about 2.304 to 3.072.
                        case ShipType.VDeck:
                        case ShipType.VVDeck:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.VDeck.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.VDeck);
                                MinYearCanAppear = 30;
                                CanSeeCloakedTargets = true;
                                AddedDifficultyForAutoResolve = 25f;
                                MinHullStrengthMultiplier *= 1.6f;
                                MaxHullStrengthMultiplier *= 1.6f;

                                switch (this.Type)
                                {
                                    case ShipType.VDeck:
                                        {
                                            MinHullStrengthMultiplier *= 4f;
                                            MaxHullStrengthMultiplier *= 4f;
                                            // Both inner branches add another VDeck system on top
                                            // of the one added just above, so each type carries
                                            // two entries.
                                            InherentSystems.Add(ShipSystemType.VDeck); break;
                                        }
                                    case ShipType.VVDeck:
                                        {
                                            MinHullStrengthMultiplier *= 1.6f;
                                            MaxHullStrengthMultiplier *= 1.6f;
                                            InherentSystems.Add(ShipSystemType.VDeck); break;
                                        }
                                    default:
                                        break;
                                }
                                break;
                            }
                        // Parasite and Leech share art. Speed 9.6 to 11.6 times 2.5 gives 24 to
                        // 29, the turn rate of about 0.515 times 4 gives about 2.06, and hull
                        // times 1.6 gives 1.44 to 1.92.
                        case ShipType.Parasite:
                        case ShipType.Leech:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.Parasite.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.Parasite);
                                MinYearCanAppear = 20;
                                AddedDifficultyForAutoResolve = 15f;
                                MinSpeedMultiplier *= 2.5f;
                                MaxSpeedMultiplier *= 2.5f;
                                MaxAngularVelocityRadiansPerSecond *= 4f;
                                MinHullStrengthMultiplier *= 1.6f;
                                MaxHullStrengthMultiplier *= 1.6f;
                                break;
                            }
                        // Ram and ForceRam share art and the lance. Hull times 8 gives 7.2 to 9.6,
                        // and speed times 2.3 gives 22.08 to 26.68. The inner switch then adds a
                        // full spike for Ram and a weaker one for ForceRam.
                        case ShipType.Ram:
                        case ShipType.ForceRam:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.Ram.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.RamLance);
                                MinYearCanAppear = 40;
                                AddedDifficultyForAutoResolve = 50f;
                                MinHullStrengthMultiplier *= 8f;
                                MaxHullStrengthMultiplier *= 8f;
                                MinSpeedMultiplier *= 2.3f;
                                MaxSpeedMultiplier *= 2.3f;
                                MaxAngularVelocityRadiansPerSecond *= 4f;
                                switch (this.Type)
                                {
                                    case ShipType.Ram: InherentSystems.Add(ShipSystemType.RamSpike); break;
                                    case ShipType.ForceRam: InherentSystems.Add(ShipSystemType.RamSpikeWeak); break;
                                    default:
                                        break;
                                }
                                break;
                            }
                        // Sacrifice and UltraSacrifice share art. Hull becomes 1.44 to 1.92, they
                        // draw enemy missiles within 800, and they resist missiles through an
                        // extra modifier.
                        case ShipType.Sacrifice:
                        case ShipType.UltraSacrifice:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.Sacrifice.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.Sacrifice);
                                MinYearCanAppear = 20;
                                AddedDifficultyForAutoResolve = 13f;
                                AttractsEnemyMissilesWithinRange = 800;
                                MinHullStrengthMultiplier *= 1.6f;
                                MaxHullStrengthMultiplier *= 1.6f;
                                InherentModifiers.Add(ShipModifierType.MissileResistance90);
                                break;
                            }
                        // StickyBomber and MegaStickybomber share art and system; hull becomes
                        // 1.44 to 1.92.
                        case ShipType.StickyBomber:
                        case ShipType.MegaStickybomber:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.StickyBomber.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.Stickybomb);
                                MinYearCanAppear = 40;
                                AddedDifficultyForAutoResolve = 52f;
                                MinHullStrengthMultiplier *= 1.6f;
                                MaxHullStrengthMultiplier *= 1.6f;
                                break;
                            }
                        // No SetShipsPerSquadron here, so the squadron size stays at the default
                        // 1. Speed becomes 15.36 to 18.56 and hull 4.5 to 6. IsFlagshipType makes
                        // it centerpiece-capable, which brings Stationary eligibility, a name
                        // prefix and the flagship kill-all label.
                        case ShipType.PirateBullhead:
                            {
                                RelatedExpansion = Expansion.BetrayedHope;
                                ShipGroup = ShipGroup.Pirate;
                                InherentSystems.Add(ShipSystemType.PirateBullhead);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                                MinYearCanAppear = 30;
                                AddedDifficultyForAutoResolve = 150f;
                                MinSpeedMultiplier *= 1.6f;
                                MaxSpeedMultiplier *= 1.6f;
                                MinHullStrengthMultiplier *= 5f;
                                MaxHullStrengthMultiplier *= 5f;
                                IsFlagshipType = true;
                                break;
                            }
                        // PirateFractal keeps its own image name. Hull doubles to 1.8 to 2.4, and
                        // it joins the Pirate group.
                        case ShipType.PirateFractal:
                            {
                                SetShipsPerSquadron(2);
                                RelatedExpansion = Expansion.BetrayedHope;
                                ShipGroup = ShipGroup.Pirate;
                                InherentSystems.Add(ShipSystemType.PirateFractal);
                                MinYearCanAppear = 10;
                                AddedDifficultyForAutoResolve = 11f;
                                MinHullStrengthMultiplier *= 2f;
                                MaxHullStrengthMultiplier *= 2f;
                                break;
                            }
                        // Hurler triples its hull to 2.7 to 3.6 and adds three defensive modifiers
                        // on top of its own system.
                        case ShipType.Hurler:
                            {
                                SetShipsPerSquadron(2);
                                typeNameForImage = ShipType.Hurler.ToString();
                                RelatedExpansion = Expansion.BetrayedHope;
                                InherentSystems.Add(ShipSystemType.Hurler);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.BlastSheath);
                                MinYearCanAppear = 1;
                                AddedDifficultyForAutoResolve = 5f;
                                MinHullStrengthMultiplier *= 3f;
                                MaxHullStrengthMultiplier *= 3f;
                                break;
                            }
                        case ShipType.SwarmPirateInterceptor:
                            break;
                        default:
                            break;
                    }
                    break;
                }
            #endregion
            #region Pirates, general
            // SwarmPirateInterceptor shares everything here with PirateInterceptor, including art,
            // with no variant changes: hull 2.5 to 2.75, speed 20 to 22.5 and six per squadron.
            case ShipType.PirateInterceptor:
            case ShipType.SwarmPirateInterceptor:
                {
                    typeNameForImage = ShipType.PirateInterceptor.ToString(); //use the files under pirateinterceptor always
                    ShipGroup = ShipGroup.Pirate;
                    InherentSystems.Add(ShipSystemType.SingleBulletWeak_Pirate);
                    StrafingTime = 1.0f; //1 second before movement considered "strafing" instead of turning to be properly aligned
                    DeflectionAtSpeedFactor = 0.5f;
                    CollisionRadiusMouse = 18;
                    CollisionRadiusShot = 18;
                    Scale = ShipScale.Small;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 2.5f;
                    MaxHullStrengthMultiplier = 2.75f; //e2 75, changed from 1.8: 50
                    MinSpeedMultiplier = 20f;    //l8: fixed an issue; was accude at 58, now at 46.4
                                                  //l11: raised a bit per user request
                                                  //l14: boosted to counter the slow turn (from ftl stuff) and hull increase
                                                  //19; balance adjust for numbers
                                                  //accel test doubled
                    MaxSpeedMultiplier = 22.5f; //l15: raised in response to user concerns
                                            //l16: boosted back to normal levels after balance pass
                                            //l17: boosted back to closer to normal levels after balance pass
                                            //l21: back to 150% interceptor speed
                                            //l25: raise after removaloof light speed
                    SetShipsPerSquadron(6); //was 5

                    // Unlike the regular interceptors, the Evuck and Peltian pilots are not mapped
                    // for pirate interceptors.
                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    //16 PirateInterceptors with 36 firepower each, over 16 seconds - 1200 a second

                    InherentModifiers.Add(ShipModifierType.MissileJamming);
                    InherentModifiers.Add(ShipModifierType.DodgesPiercing);
                    InherentModifiers.Add(ShipModifierType.BlastSheath);
                    InherentModifiers.Add(ShipModifierType.FlakVulnerability);

                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 1;

                    typeNameForImage = ShipType.PirateInterceptor.ToString(); //use the files under pirateinterceptor always
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                    AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FighterExhaust);

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 1.25663706f * 1f;
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                }
                break;
            #endregion
            #region PirateCutter
            // PirateCutter mirrors the Cutter's systems and pilot mappings but with a pirate
            // group, hull 2.45 to 2.55 and speed 8.7 to 10.5.
            case ShipType.PirateCutter:
                {
                    ShipGroup = ShipGroup.Pirate;
                    InherentSystems.Add(ShipSystemType.Multigun);
                    StrafingTime = 2.0f; //1 second before movement considered "strafing" instead of turning to be properly aligned
                    DeflectionAtSpeedFactor = 0.5f;
                    CollisionRadiusMouse = 32;
                    CollisionRadiusShot = 31;
                    Scale = ShipScale.Small;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 2.45f;  //e2 2.5, changed from 2.1: 2.5
                    MaxHullStrengthMultiplier = 2.55f;
                    MinSpeedMultiplier = 8.7f;    //l8: fixed an issue; was accude at 70.2, now at 65.7
                                                  //l11: raised a bit per user request
                                                  //l14: boosted to counter the slow turn (from ftl stuff) and hull increase
                                                  //19; balance adjust for numbers
                                                  //accel test doubled
                    MaxSpeedMultiplier = 10.5f; //l17: boosted per user request
                                                //l18: 70 to catch the player
                                                //l25: raised after removaloof light speed

                    SetShipsPerSquadron(5);

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.EvuckSplitters] = PilotModifierType.EvuckTripleMultigun;
                    PilotModifierByPilotType[PilotType.PeltianExplosive] = PilotModifierType.PeltianExplosiveMultigun;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    InherentModifiers.Add(ShipModifierType.LaserRefractive);
                    InherentModifiers.Add(ShipModifierType.BlastSheath);

                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 1;
                    AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FighterExhaust);
                    MaxAngularVelocityRadiansPerSecond = 0.65449846f;

                    typeNameForImage = ShipType.PirateCutter.ToString();
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                    break;
                }
            #endregion
            #region PirateLancer
            // Both share the PirateLancer art, medium scale, five per squadron and cap 256 sheets.
            // Only the PirateLancer branch below puts the type into the Pirate group; RaptorLancer
            // keeps the Normal group.
            case ShipType.PirateLancer:
            case ShipType.RaptorLancer:
                {
                    typeNameForImage = ShipType.PirateLancer.ToString();
                    DeflectionAtSpeedFactor = 0.5f;
                    StrafingTime = 2.0f; //1 second before movement considered "strafing" instead of turning to be properly aligned
                    CollisionRadiusMouse = 42;
                    CollisionRadiusShot = 42;
                    Scale = ShipScale.Medium;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 1.05f;
                    MaxHullStrengthMultiplier = 1.35f;
                    MinSpeedMultiplier = 7.5f;  //l8: fixed an issue; was accude at 43.4, now at 37.8
                                                  //l11: raised a bit per user request
                                                  //l14: boosted to counter the slow turn (from ftl stuff) and hull increase
                                                  //19; balance adjust for numbers
                                                  //accel test doubled
                    MaxSpeedMultiplier = 8.5f; //l16: boosted back to normal levels after balance pass
                    SpaceJunkBuildupOnDeath = 3;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                    SetShipsPerSquadron(5);

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    
                    InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                    // The Thoraxian and Skylaxian pilot mappings sit after the modifier add but
                    // belong to the same pilot table as the four above.
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    InherentModifiers.Add(ShipModifierType.BlastSheath);

                    CanPlayerGetTheseThroughRandomDrops = true;
                    DeployTanks = 2;

                    AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FighterExhaust);

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.61599857f;
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;

                    switch (this.Type)
                    {
                        case ShipType.PirateLancer:
                            {
                                ShipGroup = ShipGroup.Pirate;
                                InherentSystems.Add(ShipSystemType.GravityLanceWeak);
                                break;
                            }
                        case ShipType.RaptorLancer:
                            {
                                // RaptorLancer fires through the secondary-ship operation version
                                // of the lance and is kept out of random spawns and practice.
                                InherentSystems.Add(ShipSystemType.Operation_GravityLance_SecondaryShips);
                                CanNeverBeChosenForRandomSpawns = true;
                                IsInvalidForCombatPractice = true;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region PirateSniper
            // PirateSniper and Sharpshooter share art and this base: hull 0.8 to 0.98, speed 6.5
            // to 7.5 and two per squadron.
            case ShipType.PirateSniper:
            case ShipType.Sharpshooter:
                {
                    typeNameForImage = ShipType.PirateSniper.ToString();
                    StrafingTime = 2.0f; //1 second before movement considered "strafing" instead of turning to be properly aligned
                    CollisionRadiusMouse = 41;
                    CollisionRadiusShot = 25;
                    Scale = ShipScale.Medium;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 0.8f;// raised for nerf 0.5f;
                    MaxHullStrengthMultiplier = 0.98f;// raised for nerf 0.7f; //e2 17, changed from 0.8: 15
                    MinSpeedMultiplier = 6.5f;    //l8: fixed an issue; was actual at 56, now at 50.4
                                                  //l11: raised a bit per user request
                                                  //l14: boosted to counter the slow turn (from ftl stuff) and hull increase
                                                  //19; balance adjust for numbers
                                                  //accel test doubled
                    MaxSpeedMultiplier = 7.5f; //l16: boosted back to normal levels after balance pass
                    SpaceJunkBuildupOnDeath = 3;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                    SetShipsPerSquadron(2);

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    // Evuck pilots get a sniper-specific triple shot; Peltian pilots are not
                    // mapped.
                    PilotModifierByPilotType[PilotType.EvuckSplitters] = PilotModifierType.EvuckTripleSniperBullet;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                    InherentModifiers.Add(ShipModifierType.LaserRefractive);
                    InherentModifiers.Add(ShipModifierType.BlastSheath);
                    InherentModifiers.Add(ShipModifierType.DodgesPiercing);
                    InherentModifiers.Add(ShipModifierType.FlakVulnerability);

                    CanPlayerGetTheseThroughRandomDrops = true;

                    SpaceJunkBuildupOnDeath = 3;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                    DeployTanks = 2;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.61599857f;

                    typeNameForImage = ShipType.PirateSniper.ToString();
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                    switch (this.Type)
                    {
                        case ShipType.PirateSniper:
                            {
                                ShipGroup = ShipGroup.Pirate;
                                InherentSystems.Add(ShipSystemType.SniperBullet);
                                break;
                            }
                        case ShipType.Sharpshooter:
                            {
                                // Sharpshooter doubles the base hull to 1.6 to 1.96, uses the
                                // secondary-ship sniper operation and stays in the Normal group.
                                InherentSystems.Add(ShipSystemType.Operation_Sniper_SecondaryShips);
                                MinHullStrengthMultiplier *= 2.0f;
                                MaxHullStrengthMultiplier *= 2.0f;
                                CanNeverBeChosenForRandomSpawns = true;
                                IsInvalidForCombatPractice = true;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region PirateMonitor
            // PirateMonitor repeats the Monitor's systems, modifiers and pilot mappings with a
            // tougher pirate hull of 3.05 to 3.55.
            case ShipType.PirateMonitor:
                {
                    ShipGroup = ShipGroup.Pirate;
                    InherentSystems.Add(ShipSystemType.DisruptorShot);
                    StrafingTime = 3.0f;
                    CollisionRadiusMouse = 43;
                    CollisionRadiusShot = 32;
                    Scale = ShipScale.Medium;
                    HullGroup = HullGroup.Normal;
                    MinHullStrengthMultiplier = 3.05f;
                    MaxHullStrengthMultiplier = 3.55f; //e2 55, changed from 2.7: 2.4
                    MinSpeedMultiplier = 5.7f;   //l8: fixed an issue; was accude at 44.8, now at 40.32
                                                  //l11: raised a bit per user request
                                                  //l14: boosted to counter the slow turn (from ftl stuff) and hull increase
                                                  //19; balance adjust for numbers
                                                  //accel test doubled
                    MaxSpeedMultiplier = 6.3f; //l16: boosted back to normal levels after balance pass
                    SetShipsPerSquadron(3);
                    SpaceJunkBuildupOnDeath = 1;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                    InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                    InherentModifiers.Add(ShipModifierType.LaserRefractive);
                    InherentModifiers.Add(ShipModifierType.FlakVulnerability);

                    CanPlayerGetTheseThroughRandomDrops = true;

                    DeployTanks = 2;
                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.61599857f;
                    typeNameForImage = ShipType.PirateMonitor.ToString();
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                }
                break;
            #endregion
            #region SpyProbe
            // Eight race-specific probes share one set of art and text; only their inherent
            // systems differ.
            case ShipType.SpyProbe_Acutian:
            case ShipType.SpyProbe_Andor:
            case ShipType.SpyProbe_Boarine:
            case ShipType.SpyProbe_Burlust:
            case ShipType.SpyProbe_Evuck:
            case ShipType.SpyProbe_Peltian:
            case ShipType.SpyProbe_Skylaxian:
            case ShipType.SpyProbe_Thoraxian:
                {
                    typeNameForImage = "SpyProbe"; //whee, shared animations
                    typeNameForLoca = "SpyProbe"; //use same text for each, but two different races
                    CanPlayerNeverHaveThis = true;
                    IsSpyProbe = true;
                    IsNonDeployable = true;
                    IsExcludedFromStrongAgainstCalculations = true;

                    DrawsXOnMinimap = true;
                    IsMinorFlagshipLikeThing = true;
                    TreatLitAnimatorAsTransparentOverlay = true;
                    // Enum.Parse builds the system name from the ship type name, so SpyProbe_Andor
                    // becomes SpyProbe_Andor_Wander and SpyProbe_Andor_Attack. If either name is
                    // missing from ShipSystemType, Enum.Parse throws ArgumentException and
                    // Initialize stops.
                    InherentSystems.Add((ShipSystemType)Enum.Parse(typeof(ShipSystemType), this.Type.ToString() + "_Wander"));
                    InherentSystems.Add((ShipSystemType)Enum.Parse(typeof(ShipSystemType), this.Type.ToString() + "_Attack"));
                    DeploySpeedMultiplier = 10f;
                    CollisionRadiusMouse = 32;
                    CollisionRadiusShot = 25;
                    // Giant scale gives a 1.5 selection ring and the giant death explosion.
                    Scale = ShipScale.Giant;
                    MinHullStrengthMultiplier = 2f;
                    MaxHullStrengthMultiplier = 3f;
                    MinSpeedMultiplier = 5f;
                    MaxSpeedMultiplier = 5.1f;
                    SetShipsPerSquadron(1);
                    // This label survives the later override because a probe is neither a flagship
                    // nor an outpost.
                    IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_SpyProbe");
                    EnemyPlayersMustStartAtLeastThisFarFromHere = 2000;
                    AllOtherShipsMustStartAtLeastThisFarFromHere = 2000;
                    IsImmuneToCowardlyFlightModeTriggering = true;
                    // A multiplier of 10 on speed outside wanderer mode, on top of the 5 to 5.1
                    // range above.
                    SpeedMultiplierWhenNotInWandererMode = 10;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Medium;
                    StartingBehavior = FlockBehaviorType.Wanderer;
                    DoNotAutotargetIfWanderer = true;
                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.6981317f;

                    // Probes also shrink the damage-mask sheet, to undercap 128 and unscap d512
                    // instead of 256 and d1024.
                    textureRows = 9;
                    cap = 128;
                    scap = SpriteDict.d512;
                    unscap = SpriteDict.d512;
                    undercap = 128;
                    break;
                }
            #endregion
            #region No Name Freighters
            // Three freighters share Freighter art and this base: non-deployable, a hull of 4.4 to
            // 7.5, speed 1 to 1.1, and instant squadron deployment.
            case ShipType.Freighter:
            case ShipType.InvincibleFreighter:
            case ShipType.SmugglerFreighter:
                {
                    typeNameForImage = ShipType.Freighter.ToString();
                    CanPlayerNeverHaveThis = true;
                    IsNonDeployable = true;
                    IsExcludedFromStrongAgainstCalculations = true;
                    DrawsXOnMinimap = true;
                    IsMinorFlagshipLikeThing = true;
                    TreatLitAnimatorAsTransparentOverlay = true;
                    IsInvalidForCombatPractice = true;
                    InherentSystems.Add(ShipSystemType.TetraBulletStrong);
                    EnemyPlayersMustStartAtLeastThisFarFromHere = 1000; //l18: I failed to set this before
                    AllOtherShipsMustStartAtLeastThisFarFromHere = 300;
                    IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_Freighter");
                    InstantlyDeploysSquadrons = true;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    MinHullStrengthMultiplier = 4.4f; //e2 4.3, changed from 3.3: 2.9
                    MaxHullStrengthMultiplier = 7.5f;
                    MinSpeedMultiplier = 1;
                    MaxSpeedMultiplier = 1.1f;
                    SetShipsPerSquadron(1);
                    SpaceJunkBuildupOnDeath = 3;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;

                    // Acutian pilots get the flagship-speed modifier here rather than the ordinary
                    // one.
                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianFlagshipSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.6981317f;

                    typeNameForImage = ShipType.Freighter.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        // SmugglerFreighter multiplies speed 1 to 1.1 by 6 and 7.1, giving 6 to
                        // 7.81. It always flees the player and leaves combat at lightspeed.
                        case ShipType.SmugglerFreighter:
                            InherentSystems.Add(ShipSystemType.SmugglerGravityLance);
                            MinSpeedMultiplier *= 6f;
                            MaxSpeedMultiplier *= 7.1f;
                            ShouldAlwaysFleePlayer = true;
                            DoesNonPlayerStyleMoveToLightspeedAfterCombat = true;
                            IsImmuneToCowardlyFlightModeTriggering = true;
                            break;
                        case ShipType.Freighter:
                            IsCoward = true;
                            IsCivilianShip = true;
                            break;
                        // Pointing the text key at Freighter makes InvincibleFreighter read the
                        // Freighter name and descriptions; its image name was already set to
                        // Freighter above.
                        case ShipType.InvincibleFreighter:
                            typeNameForLoca = ShipType.Freighter.ToString();
                            IsCoward = true;
                            IsCivilianShip = true;
                            break;
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region TroopShip
            // TroopShip keeps its own art, flies itself to the drop zone, and seeks a buddy only
            // among player ships within 800.
            case ShipType.TroopShip:
                {
                    CanPlayerNeverHaveThis = true;
                    IsNonDeployable = true;
                    IsExcludedFromStrongAgainstCalculations = true;
                    InherentSystems.Add(ShipSystemType.TetraBulletStrong);
                    InstantlyDeploysSquadrons = true;
                    UsesRaceBasedShipPrefix = true;
                    DrawsXOnMinimap = true;
                    IsMinorFlagshipLikeThing = true;
                    TreatLitAnimatorAsTransparentOverlay = true;
                    IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_TroopShip");
                    IsImmuneToCowardlyFlightModeTriggering = true;
                    EnemyPlayersMustStartAtLeastThisFarFromHere = 1000;
                    AllOtherShipsMustStartAtLeastThisFarFromHere = 300;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    MinHullStrengthMultiplier = 8.2f;
                    MaxHullStrengthMultiplier = 10.3f;
                    MinSpeedMultiplier = 10;
                    MaxSpeedMultiplier = 11;
                    SetShipsPerSquadron(1);
                    SpaceJunkBuildupOnDeath = 4;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianFlagshipSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;

                    DeliversSelfToDropzone = true;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.6981317f;
                    MaxBuddySeekingRange = 800;
                    OnlyBuddyPlayerShip = true;
                    typeNameForImage = ShipType.TroopShip.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                }
                break;
            #endregion
            #region OrbitalBomber
            // OrbitalBomber: a fragile giant (hull 0.5 to 0.6) that carries an orbital bomb plus a
            // strong gun, and is weak to energy.
            case ShipType.OrbitalBomber:
                {
                    CanPlayerNeverHaveThis = true;
                    DrawsXOnMinimap = true;
                    IsNonDeployable = true;
                    IsMinorFlagshipLikeThing = true;
                    TreatLitAnimatorAsTransparentOverlay = true;
                    IsExcludedFromStrongAgainstCalculations = true;
                    InherentSystems.Add(ShipSystemType.TetraBulletStrong);
                    InherentSystems.Add(ShipSystemType.OrbitalBomb);
                    InstantlyDeploysSquadrons = true;
                    CollisionRadiusMouse = 85;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    MinHullStrengthMultiplier = 0.5f; //e2 0.485f, changed from 0.37: 0.285
                    MaxHullStrengthMultiplier = 0.6f;
                    MinSpeedMultiplier = 1;
                    MaxSpeedMultiplier = 1.1f;
                    SetShipsPerSquadron(1);
                    IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_OrbitalBomber");
                    IsImmuneToCowardlyFlightModeTriggering = true;
                    EnemyPlayersMustStartAtLeastThisFarFromHere = 1000;
                    AllOtherShipsMustStartAtLeastThisFarFromHere = 300;
                    SpaceJunkBuildupOnDeath = 2;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianFlagshipSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;
                    
                    InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.6981317f;

                    typeNameForImage = ShipType.OrbitalBomber.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                }
                break;
            #endregion
            #region FlagshipModelX
            // Generic flagships with no RequiresRaceType. IsFlagshipType makes them
            // centerpiece-capable, so they get Stationary eligibility, a name prefix, a shield
            // image unless shields are zeroed, and the flagship kill-all label.
            case ShipType.FlagshipModelX:
            case ShipType.FlagshipVelociter:
            case ShipType.FlagshipModelT:
            case ShipType.FlagshipVelociterB:
            case ShipType.FlagshipModelX2:
                {
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    UsesRaceBasedShipPrefix = true;
                    CollisionRadiusMouse = 66;
                    CollisionRadiusShot = 60;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 1f;
                    MaxHullStrengthMultiplier = 1.2f;
                    MinShieldStrengthMultiplier = 1f; //e2 1.4, changed from 1.2: 1.2
                    MaxShieldStrengthMultiplier = 1.2f;
                    // Base speed 4 to 4.4; the Velociter variants double it below.
                    MinSpeedMultiplier = 4f; //  Was 2.8f in Offical Vanilla.   4 since Boosting intro to 1.2
                    MaxSpeedMultiplier = 4.4f; //  3.5 in Offical Vanilla   //  4.4 since Boosting intro to 1.2
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 4;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianFlagshipSpeed;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;
                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;
                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;
                    PilotModifierByPilotType[PilotType.PeltianExplosive] = PilotModifierType.PeltianExplosiveFlagship;
                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;
                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;

                    DeploySpeedMultiplier = 1;

                    InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.FlagshipModelX:
                            {
                                InherentSystems.Add(ShipSystemType.CrawlerX1);
                                InherentSystems.Add(ShipSystemType.Multigun);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                // ModelX is the only type that lowers MaxYearCanAppear below its
                                // default.
                                MaxYearCanAppear = 20;
                                break;
                            }
                        case ShipType.FlagshipModelX2:
                            {
                                // ModelX2 and ModelT reuse the ModelX art but keep their own text
                                // and prefix keys.
                                typeNameForImage = ShipType.FlagshipModelX.ToString();
                                InherentSystems.Add(ShipSystemType.CrawlerX2);
                                InherentSystems.Add(ShipSystemType.Multigun);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                MinYearCanAppear = 18;
                                break;
                            }
                        case ShipType.FlagshipModelT:
                            {
                                typeNameForImage = ShipType.FlagshipModelX.ToString();
                                InherentSystems.Add(ShipSystemType.StrangeLoopEnergy);
                                InherentSystems.Add(ShipSystemType.ModelTWallWeapon);
                                MinYearCanAppear = 2;
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                break;
                            }
                        case ShipType.FlagshipVelociter:
                        case ShipType.FlagshipVelociterB:
                            {
                                // Zeroed shields mean no shield image is loaded. Hull becomes 0.7
                                // to 0.84, deploy speed 2, speed 8 to 8.8, and strafing starts
                                // after 0.4 seconds.
                                MinShieldStrengthMultiplier = 0f;
                                MaxShieldStrengthMultiplier = 0f;
                                MinHullStrengthMultiplier *= 0.7f;
                                MaxHullStrengthMultiplier *= 0.7f;
                                DeploySpeedMultiplier *= 2f;
                                MinSpeedMultiplier *= 2f;
                                MaxSpeedMultiplier *= 2f;
                                StrafingTime = 0.4f;
                                InherentModifiers.Add(ShipModifierType.FlakVulnerability);
                                switch (this.Type)
                                {
                                    case ShipType.FlagshipVelociter:
                                        {
                                            InherentSystems.Add(ShipSystemType.TetraBulletMiddling);
                                            break;
                                        }
                                    case ShipType.FlagshipVelociterB:
                                        {
                                            // VelociterB shares Velociter art but swaps the gun
                                            // for a sniper turret.
                                            typeNameForImage = ShipType.FlagshipVelociter.ToString();
                                            InherentSystems.Add(ShipSystemType.VelociterSniperTurret);
                                            MinYearCanAppear = 1;
                                            break;
                                        }
                                    default:
                                        break;
                                }
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region PirateFlagshipRaven
            // PirateFlagshipRaven: a very fast pirate flagship (speed 98 to 104) with the quickest
            // turn rate among the flagships and light shields.
            case ShipType.PirateFlagshipRaven:
                {
                    ShipGroup = ShipGroup.Pirate;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    IsCenterpieceForShipGroup = ShipGroup.Pirate;
                    InherentSystems.Add(ShipSystemType.RavenGun);
                    CollisionRadiusMouse = 42;
                    CollisionRadiusShot = 25;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 2.05f;
                    MaxHullStrengthMultiplier = 2.5f;
                    MinShieldStrengthMultiplier = 0.55f; //e2 0.7, changed from 0.6: 0.55
                    MaxShieldStrengthMultiplier = 0.65f;
                    StrafingTime = 0.55f;
                    MinSpeedMultiplier = 98f;
                    MaxSpeedMultiplier = 104f;
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 4;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    InherentModifiers.Add(ShipModifierType.MissileJamming);
                    CanPlayerNeverHaveThis = true;

                    DeploySpeedMultiplier = 1;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 2.0943952f;

                    typeNameForImage = ShipType.PirateFlagshipRaven.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                }
                break;
            #endregion
            #region ThoraxianExterminator
            // Both Thoraxian types share this base; the plain one then quadruples speed 2.8 to 3.5
            // to 11.2 to 14, while the player version replaces all its stat ranges.
            case ShipType.ThoraxianExterminator:
            case ShipType.ThoraxianExterminator_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Thoraxian;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 90;
                    CollisionRadiusShot = 70;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 3.1f;
                    MaxHullStrengthMultiplier = 3.7f;
                    MinShieldStrengthMultiplier = 0.4f; //e2 0.5, changed from 0.55f: 0.4
                    MaxShieldStrengthMultiplier = 0.5f; //e2 0.7, changed from 0.65: 0.5
                    MinSpeedMultiplier = 2.8f; //n7: fixed a math error on this line that should've been 2.8, not 3.5 like 171
                    MaxSpeedMultiplier = 3.5f;  //l11: boosted a bit per user request
                                                //e2 changed speed from 3.0f, changed from 2.2f: 2.2
                                                //G4: didn't set this on the non-player version
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    DeploySpeedMultiplier = 1;

                    PilotModifierByPilotType[PilotType.ThoraxianTerrors] = PilotModifierType.ThoraxianTerror;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    typeNameForImage = ShipType.ThoraxianExterminator.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.ThoraxianExterminator:
                            {
                                MinYearCanAppear = 9;
                                InherentSystems.Add(ShipSystemType.GravityLanceStrong);
                                InherentSystems.Add(ShipSystemType.HomingMissileWeak);
                                InherentSystems.Add(ShipSystemType.Multigun);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.LaserRefractive);
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        // The player version keeps RequiresRaceType, IsFlagshipType and
                        // CanOnlyBePlayerShip. After the switch it is therefore registered as the
                        // Thoraxian display ship and loads lightspeed and shadow images. Unique
                        // scale still gives a 1.5 ring.
                        case ShipType.ThoraxianExterminator_PlayerVersion:
                            {
                                typeNameForImage = ShipType.ThoraxianExterminator.ToString();
                                StartingAbility1 = ShipSystemType.PlayerDirected_Spreadshot;
                                StartingAbility2 = ShipSystemType.PlayerDirected_EnergyBlaster;
                                StartingAbility3 = ShipSystemType.PlayerDirected_GravityLance;
                                // Slots four to nine here count four Offensive, one Operations and
                                // one Specialty in GetAbilitiesString.
                                AbilityType4 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType5 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType6 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType7 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType8 = PlayerFlagshipAbilityType.Operations;
                                AbilityType9 = PlayerFlagshipAbilityType.Specialty;
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                InherentSystems.Add(ShipSystemType.GravityLanceStrong);
                                //e2 changed from 0.5f, changed from 0.55f: 0.5f, changed from 0.35f: 0.5f
                                MinShieldStrengthMultiplier = 0.2f; //the multiplier on the shields was at the ass end of most of these things
                                MaxShieldStrengthMultiplier = 0.3f;
                                MinSpeedMultiplier = 10f;
                                MaxSpeedMultiplier = 10f;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region AcutianExecutor
            // Both Acutian types share this base; the plain one quadruples speed 2.2 to 2.8 into
            // 8.8 to 11.2.
            case ShipType.AcutianExecutor:
            case ShipType.AcutianExecutor_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Acutian;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 75;
                    CollisionRadiusShot = 50;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 1.4f;
                    MaxHullStrengthMultiplier = 1.5f; //e2 3.2, changed from 3: 3, changed from 3.9: 3.9, changed from 3.6: 3
                    MinShieldStrengthMultiplier = 2.2f;
                    MaxShieldStrengthMultiplier = 2.3f;
                    MinSpeedMultiplier = 2.2f;  //l11: boosted a bit per user request
                                                //e2 changed speed from 3, changed from 2: 1.4f
                    MaxSpeedMultiplier = 2.8f;//e2 2.3f, changed from 1.9: 1.8f  //l11: boosted a bit per user request
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    DeploySpeedMultiplier = 2;

                    PilotModifierByPilotType[PilotType.AcutianSpeed] = PilotModifierType.AcutianFlagshipSpeed;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    typeNameForImage = ShipType.AcutianExecutor.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.AcutianExecutor:
                            {
                                MinYearCanAppear = 9;
                                InherentSystems.Add(ShipSystemType.HomingMissileModerate);
                                InherentSystems.Add(ShipSystemType.TetraBulletStrong);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.LaserRefractive);
                                InherentModifiers.Add(ShipModifierType.BlastSheath);
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        // The player version sets no starting abilities or slot types, so it keeps
                        // the class defaults: Minigun, EnergyBlaster and GravityLance, and two
                        // slots of each kind.
                        case ShipType.AcutianExecutor_PlayerVersion:
                            {
                                typeNameForImage = ShipType.AcutianExecutor.ToString();
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                MinSpeedMultiplier = 10;
                                MaxSpeedMultiplier = 10;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region PeltianSolarFortress
            // Peltian base: heavy shields of 4 to 4.2 over a light hull. The plain type quadruples
            // speed 1.2 to 1.3 into 4.8 to 5.2.
            case ShipType.PeltianSolarFortress:
            case ShipType.PeltianSolarFortress_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Peltian;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 0.8f;
                    MaxHullStrengthMultiplier = 1.1f; //e2 1.2, changed from 0.9: 0.9, changed from 0.6: .6
                    MinShieldStrengthMultiplier = 4f; //e2 2.7, changed from 3: 3, changed from 2.5: 2.5
                    MaxShieldStrengthMultiplier = 4.2f; //e2 3, changed from 3.2: 3.2, changed from 2.8: 2.7
                    MinSpeedMultiplier = 1.2f; //e2 1  //l11: boosted a bit per user request, though additional wonkyness was found
                                               //e2 changed speed from 1.2f, changed from 0.9f: 0.5f
                    MaxSpeedMultiplier = 1.3f;    //l11: boosted a bit per user request
                                                  //e2 changed speed from 1.5f, changed from 1.16f: 0.8f
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    DeploySpeedMultiplier = 1.1f;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    typeNameForImage = ShipType.PeltianSolarFortress.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.PeltianSolarFortress:
                            {
                                MinYearCanAppear = 9;
                                InherentSystems.Add(ShipSystemType.HomingMissileModerateExplosive);
                                InherentSystems.Add(ShipSystemType.SineShot);
                                InherentSystems.Add(ShipSystemType.CenterOfSineShot);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.BlastSheath);
                                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        case ShipType.PeltianSolarFortress_PlayerVersion:
                            {
                                typeNameForImage = ShipType.PeltianSolarFortress.ToString();
                                StartingAbility1 = ShipSystemType.PlayerDirected_Minigun;
                                StartingAbility2 = ShipSystemType.PlayerDirected_Spreadshot;
                                StartingAbility3 = ShipSystemType.PlayerDirected_MassDriver;
                                // Slots four to nine here count one Offensive, one Operations and
                                // four Specialty.
                                AbilityType4 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType5 = PlayerFlagshipAbilityType.Operations;
                                AbilityType6 = PlayerFlagshipAbilityType.Specialty;
                                AbilityType7 = PlayerFlagshipAbilityType.Specialty;
                                AbilityType8 = PlayerFlagshipAbilityType.Specialty;
                                AbilityType9 = PlayerFlagshipAbilityType.Specialty;
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                MinSpeedMultiplier = 10;
                                MaxSpeedMultiplier = 10;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region SkylaxianBattleCarrier
            // Skylaxian base; the plain type quadruples speed 3.3 to 3.8 into 13.2 to 15.2.
            case ShipType.SkylaxianBattleCarrier:
            case ShipType.SkylaxianBattleCarrier_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Skylaxian;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 1.4f; //e2 1.7f, changed from 1.3f: 1.3f
                    MaxHullStrengthMultiplier = 1.5f;
                    MinShieldStrengthMultiplier = 1.2f; //e2 1.45f, changed from 1.1f: 1.1f
                    MaxShieldStrengthMultiplier = 1.3f;
                    MinSpeedMultiplier = 3.3f; //l11: boosted a bit per user request
                                               //e2 changed speed from 4.1f, changed from 3: 3.2f
                    MaxSpeedMultiplier = 3.8f; //e2 changed speed from 4.8f, changed from 3.5f: 3.6f  //l11: boosted a bit per user request
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    DeploySpeedMultiplier = 2;

                    PilotModifierByPilotType[PilotType.SkylaxianSnipers] = PilotModifierType.SkylaxianRange;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    typeNameForImage = ShipType.SkylaxianBattleCarrier.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.SkylaxianBattleCarrier:
                            {
                                MinYearCanAppear = 9;
                                InherentSystems.Add(ShipSystemType.HomingMissileWeak);
                                InherentSystems.Add(ShipSystemType.SkylaxianMultigun);
                                InherentModifiers.Add(ShipModifierType.MissileJamming);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.BlastSheath);
                                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        case ShipType.SkylaxianBattleCarrier_PlayerVersion:
                            {
                                typeNameForImage = ShipType.SkylaxianBattleCarrier.ToString();
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                InherentModifiers.Add(ShipModifierType.MissileJamming);
                                // Slots four to nine here count one Offensive, four Operations and
                                // one Specialty; the starting abilities keep the class defaults.
                                AbilityType4 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType5 = PlayerFlagshipAbilityType.Operations;
                                AbilityType6 = PlayerFlagshipAbilityType.Operations;
                                AbilityType7 = PlayerFlagshipAbilityType.Operations;
                                AbilityType8 = PlayerFlagshipAbilityType.Operations;
                                AbilityType9 = PlayerFlagshipAbilityType.Specialty;
                                MinSpeedMultiplier = 10;
                                MaxSpeedMultiplier = 10;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region BurlustLongship
            // Three Burlust types share this base. No image name is set here, so the warlord loads
            // art under its own name while the player version points back to BurlustLongship.
            case ShipType.BurlustLongship:
            case ShipType.BurlustLongshipWarlord:
            case ShipType.BurlustLongship_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Burlust;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 1.6f;
                    MaxHullStrengthMultiplier = 1.9f; //e2 3.4, changed from 2.8: 2.8, changed from 2: 2
                    MinShieldStrengthMultiplier = 2.2f; //e2 2.7, changed from 2.9f: 2.6f, changed from 2.25f: 2.25f
                    MaxShieldStrengthMultiplier = 2.3f;
                    MinSpeedMultiplier = 2;
                    MaxSpeedMultiplier = 2.3f; //l11: boosted a bit per user request
                    //e2 changed speed from 1.8f, changed from 2: 2
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    DeploySpeedMultiplier = 1.3f;

                    PilotModifierByPilotType[PilotType.BurlustPulverizer] = PilotModifierType.BurlustPulverizer;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.BurlustLongship:
                            {
                                MinYearCanAppear = 9;
                                InherentSystems.Add(ShipSystemType.HomingMissileVeryStrong);
                                InherentSystems.Add(ShipSystemType.DisruptorShot);
                                // BurstShot is added twice, so the plain longship carries two
                                // entries.
                                InherentSystems.Add(ShipSystemType.BurstShot);
                                InherentSystems.Add(ShipSystemType.BurstShot);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.BlastSheath);
                                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        case ShipType.BurlustLongship_PlayerVersion:
                            {
                                typeNameForImage = ShipType.BurlustLongship.ToString();
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                // The player version gets two very strong homing missile entries.
                                InherentSystems.Add(ShipSystemType.HomingMissileVeryStrong); //was Mod before this
                                InherentSystems.Add(ShipSystemType.HomingMissileVeryStrong);
                                StartingAbility1 = ShipSystemType.PlayerDirected_Spreadshot;
                                StartingAbility2 = ShipSystemType.PlayerDirected_MassDriver;
                                StartingAbility3 = ShipSystemType.PlayerDirected_EnergyBlaster;
                                AbilityType4 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType5 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType6 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType7 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType8 = PlayerFlagshipAbilityType.Operations;
                                AbilityType9 = PlayerFlagshipAbilityType.Specialty;
                                MinSpeedMultiplier = 10;
                                MaxSpeedMultiplier = 10;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        case ShipType.BurlustLongshipWarlord:
                            {
                                // The warlord drops the race requirement, so it is never
                                // registered as a race's display ship. Its two Clear calls empty
                                // the lists before its own system and modifiers are added.
                                RequiresRaceType = RaceType.None;
                                NeverSeedsRandomly = true;
                                IsImmuneToCowardlyFlightModeTriggering = true;
                                Scale = ShipScale.Boss;
                                InherentSystems.Clear();
                                InherentModifiers.Clear();
                                InherentSystems.Add(ShipSystemType.BurlustWarlord);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.BlastSheath);
                                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                                // Hull 1.6 to 1.9 times 50 gives 80 to 95, and shields times 0.1
                                // give 0.22 to 0.23. Speed times 0.32 and then 4 gives 2.56 to
                                // 2.944.
                                MinHullStrengthMultiplier *= 50f; //orbital bomb fixes to make sure the player has a chance to get out regardless
                                MaxHullStrengthMultiplier *= 50f;
                                MinShieldStrengthMultiplier *= 0.1f;
                                MaxShieldStrengthMultiplier *= 0.1f;
                                MinSpeedMultiplier *= 0.32f;
                                MaxSpeedMultiplier *= 0.32f;
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region BoarineTusker
            // Both Boarine types share this base: hull 1.4 to 1.5, shields 1.5 to 1.6 and speed
            // 2.1 to 2.6.
            case ShipType.BoarineTusker:
            case ShipType.BoarineTusker_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Boarine;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 1.4f; //e2 3.1f, changed from 2.9f: 2.9f
                    MaxHullStrengthMultiplier = 1.5f;
                    MinShieldStrengthMultiplier = 1.5f; //e2 1.8f, changed from 1.8: 1.8f, changed from 1.5: 1.5f
                    MaxShieldStrengthMultiplier = 1.6f;
                    MinSpeedMultiplier = 2.1f; //eto2 1.1f, changed from 1.6: 1.6
                                               // l11: boosted a bit per user request
                                               //e2 changed speed from 1.8f, changed from 1.8f: 1.4f, speed test 20
                    MaxSpeedMultiplier = 2.6f; //l11: boosted a bit per user request
                                               //e2 changed speed from 2.3, changed from 1.8f: 1.6f, speed test 20
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    DeploySpeedMultiplier = 1.2f;

                    PilotModifierByPilotType[PilotType.BoarineTanklike] = PilotModifierType.BoarineTanklike;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    typeNameForImage = ShipType.BoarineTusker.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    // Added before the nested switch, so both the plain and player Tusker carry
                    // this health boost.
                    InherentModifiers.Add(ShipModifierType.HealthBoost100);
                    switch (this.Type)
                    {
                        case ShipType.BoarineTusker:
                            {
                                MinYearCanAppear = 9;
                                InherentModifiers.Add(ShipModifierType.SpeedPenalty50);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.LaserRefractive);
                                InherentSystems.Add(ShipSystemType.HomingMissileModerate);
                                InherentSystems.Add(ShipSystemType.DisruptorShot);
                                InherentSystems.Add(ShipSystemType.Pigsticker);
                                // Quadrupling the base speed gives 8.4 to 10.4, while the
                                // SpeedPenalty50 modifier added above applies separately.
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        case ShipType.BoarineTusker_PlayerVersion:
                            {
                                typeNameForImage = ShipType.BoarineTusker.ToString();
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                StartingAbility1 = ShipSystemType.PlayerDirected_Minigun;
                                StartingAbility2 = ShipSystemType.PlayerDirected_Spreadshot;
                                StartingAbility3 = ShipSystemType.PlayerDirected_ArmorPiercing;
                                MinSpeedMultiplier = 10;
                                MaxSpeedMultiplier = 10;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region EvuckHerald
            // Both Evuck types share this base; the plain one quadruples speed 2.3 to 2.5 into 9.2
            // to 10.
            case ShipType.EvuckHerald:
            case ShipType.EvuckHerald_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Evuck;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 1.8f;
                    MaxHullStrengthMultiplier = 2.1f; //e2 3.2f, changed from 2.6: 2.6f, changed from 2.2: 2.2f
                    MinShieldStrengthMultiplier = 1.4f; //e2 1.6f, changed from 1.8: 1.8f, changed from 1.5: 1.5f
                    MaxShieldStrengthMultiplier = 1.6f;
                    MinSpeedMultiplier = 2.3f; //l11: boosted a bit per user request
                                               //e2 changed speed from: 1.8f, changed from 2.5f: 1.6f
                    MaxSpeedMultiplier = 2.5f; //e2 changed speed from: 2.3f, changed from 3.3f: 2.0f  //l11: boosted a bit per user request
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    DeploySpeedMultiplier = 1.2f;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    typeNameForImage = ShipType.EvuckHerald.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.EvuckHerald:
                            {
                                MinYearCanAppear = 9;
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.LaserRefractive);
                                InherentSystems.Add(ShipSystemType.LaserRing);
                                InherentSystems.Add(ShipSystemType.HomingMissileWeak);
                                InherentSystems.Add(ShipSystemType.BugZapper);
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        case ShipType.EvuckHerald_PlayerVersion:
                            {
                                typeNameForImage = ShipType.EvuckHerald.ToString();
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                StartingAbility1 = ShipSystemType.PlayerDirected_Spreadshot;
                                StartingAbility2 = ShipSystemType.PlayerDirected_MassDriver;
                                StartingAbility3 = ShipSystemType.PlayerDirected_EnergyBlaster;
                                InherentSystems.Add(ShipSystemType.LaserRing);
                                // Slots four to nine here count two Offensive, one Operations and
                                // three Specialty.
                                AbilityType4 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType5 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType6 = PlayerFlagshipAbilityType.Operations;
                                AbilityType7 = PlayerFlagshipAbilityType.Specialty;
                                AbilityType8 = PlayerFlagshipAbilityType.Specialty;
                                AbilityType9 = PlayerFlagshipAbilityType.Specialty;
                                MinSpeedMultiplier = 10;
                                MaxSpeedMultiplier = 10;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region AndorSuppressor
            // Both Andor types share this base: the heaviest racial hull, at 2.5 to 2.8, with low
            // shields and speed. The plain type quadruples speed 1.2 to 1.3 into 4.8 to 5.2.
            case ShipType.AndorSuppressor:
            case ShipType.AndorSuppressor_PlayerVersion:
                {
                    RequiresRaceType = RaceType.Andor;
                    IsCenterpieceForShipGroup = ShipGroup.Normal;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 56;
                    CollisionRadiusShot = 40;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 2.5f; //e2 3.4f, changed from 3.1: 3.1f
                    MaxHullStrengthMultiplier = 2.8f;//e2 3.6f, changed from 3.4: 3.4f
                    MinShieldStrengthMultiplier = 0.7f; //e2 0.8f, changed from 0.9: 0.9f, changed from 0.5: 0.5f
                    MaxShieldStrengthMultiplier = 0.9f; //e2 0.95f, changed from 1.1: 1.1f, changed from 0.8: 0.8f
                    MinSpeedMultiplier = 1.2f; //l11: boosted a bit per user request
                                               //e2 changed speed from 1.8f, changed from 2.5f: 1.6f
                    MaxSpeedMultiplier = 1.3f;  //l11: boosted a bit per user request
                                                //e2 changed speed from 1.8f, changed from 2.5f: 1.6f
                    SetShipsPerSquadron(1);
                    TreatLitAnimatorAsTransparentOverlay = true;
                    SpaceJunkBuildupOnDeath = 5;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    DeploySpeedMultiplier = 1.1f;
                    PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    typeNameForImage = ShipType.AndorSuppressor.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.AndorSuppressor:
                            {
                                MinYearCanAppear = 9;
                                // Three separate interceptor missile entries stack on the plain
                                // Suppressor; the player version gets two.
                                InherentSystems.Add(ShipSystemType.InterceptorMissile);
                                InherentSystems.Add(ShipSystemType.InterceptorMissile);
                                InherentSystems.Add(ShipSystemType.InterceptorMissile);
                                InherentSystems.Add(ShipSystemType.HomingMissileWeak);
                                InherentSystems.Add(ShipSystemType.RemoteShield);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.LaserRefractive);
                                MinSpeedMultiplier *= 4f;
                                MaxSpeedMultiplier *= 4f;
                                break;
                            }
                        case ShipType.AndorSuppressor_PlayerVersion:
                            {
                                typeNameForImage = ShipType.AndorSuppressor.ToString();
                                CanOnlyBePlayerShip = true;
                                Scale = ShipScale.Unique;
                                InherentSystems.Add(ShipSystemType.InterceptorMissile);
                                InherentSystems.Add(ShipSystemType.InterceptorMissile);
                                StartingAbility1 = ShipSystemType.PlayerDirected_Minigun;
                                StartingAbility2 = ShipSystemType.PlayerDirected_ArmorPiercing;
                                StartingAbility3 = ShipSystemType.PlayerDirected_GravityLance;
                                AbilityType4 = PlayerFlagshipAbilityType.Offensive;
                                AbilityType5 = PlayerFlagshipAbilityType.Operations;
                                AbilityType6 = PlayerFlagshipAbilityType.Operations;
                                AbilityType7 = PlayerFlagshipAbilityType.Specialty;
                                AbilityType8 = PlayerFlagshipAbilityType.Specialty;
                                AbilityType9 = PlayerFlagshipAbilityType.Specialty;
                                MinSpeedMultiplier = 10;
                                MaxSpeedMultiplier = 10;
                                MinHullStrengthMultiplier = 1.5f;
                                MaxHullStrengthMultiplier = 1.5f;
                                MinShieldStrengthMultiplier = 1.3f;
                                MaxShieldStrengthMultiplier = 1.3f;
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region Obscura
            // Eight Obscura ships share this base. All count as flagships and are never spawned by
            // the usual means, never hue shift, and load art under their own names without a Mode
            // image. They read the shared Ship_Prefix_Obscura prefix.
            case ShipType.ObscuraDisc:
            case ShipType.ObscuraDuo:
            case ShipType.ObscuraWing:
            case ShipType.ObscuraAngle:
            case ShipType.ObscuraMite:
            case ShipType.ObscuraMothership:
            case ShipType.ObscuraRazor:
            case ShipType.ObscuraStingRay:
                {
                    RelatedExpansion = Expansion.BetrayedHope;
                    IsCenterpieceForShipGroup = ShipGroup.Obscura;
                    ShipGroup = ShipGroup.Obscura;
                    EnemyPlayersMustStartAtLeastThisFarFromHere = 2000;
                    AllOtherShipsMustStartAtLeastThisFarFromHere = 600;
                    NeverHueShifts = true;
                    IsFlagshipType = true;
                    IsNonDeployable = true;
                    CollisionRadiusMouse = 66;
                    CollisionRadiusShot = 60;
                    Scale = ShipScale.Giant;
                    HullGroup = HullGroup.Large;
                    MinHullStrengthMultiplier = 1f;
                    MaxHullStrengthMultiplier = 1.2f;
                    MinSpeedMultiplier = 20f;
                    MaxSpeedMultiplier = 20.4f;
                    CanBeSpawnedViaUsualMeans = false;
                    SetShipsPerSquadron(1);
                    SpaceJunkBuildupOnDeath = 4;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    DeploySpeedMultiplier = 1;
                    MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                    InherentModifiers.Add(ShipModifierType.MissileJamming);

                    // Halves the default wandering leash of 2000.
                    AllowedDistanceFromFlagWhenWandering = 1000;

                    typeNameForImage = this.Type.ToString();
                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    switch (this.Type)
                    {
                        case ShipType.ObscuraDisc:
                            InherentSystems.Add(ShipSystemType.ObscuraDisc);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                            AddedDifficultyForAutoResolve = 123f;
                            MinHullStrengthMultiplier *= 2f;
                            MaxHullStrengthMultiplier *= 2f;
                            // Disc: speed 20 to 20.4 times 0.495 gives 9.9 to 10.098, and hull
                            // doubles to 2 to 2.4.
                            MinSpeedMultiplier *= 0.495f;
                            MaxSpeedMultiplier *= 0.495f;
                            LockedToBehavior = FlockBehaviorType.Wanderer;
                            StartingBehavior = FlockBehaviorType.Wanderer;
                            break;
                        case ShipType.ObscuraDuo:
                            InherentSystems.Add(ShipSystemType.ObscuraDuo);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                            AddedDifficultyForAutoResolve = 121f;
                            // Duo: hull 1 to 1.2 times 3.3 gives 3.3 to 3.96.
                            MinHullStrengthMultiplier *= 3.3f;
                            MaxHullStrengthMultiplier *= 3.3f;
                            LockedToBehavior = FlockBehaviorType.Wanderer;
                            StartingBehavior = FlockBehaviorType.Wanderer;
                            break;
                        case ShipType.ObscuraWing:
                            InherentSystems.Add(ShipSystemType.ObscuraWing);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                            InherentModifiers.Add(ShipModifierType.DodgesPiercing);
                            AddedDifficultyForAutoResolve = 127f;
                            // Wing: hull times 3.85 gives 3.85 to 4.62.
                            MinHullStrengthMultiplier *= 3.85f;
                            MaxHullStrengthMultiplier *= 3.85f;
                            LockedToBehavior = FlockBehaviorType.Wanderer;
                            StartingBehavior = FlockBehaviorType.Wanderer;
                            break;
                        case ShipType.ObscuraAngle:
                            InherentSystems.Add(ShipSystemType.ObscuraAngle);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.BlastSheath);
                            InherentModifiers.Add(ShipModifierType.DodgesPiercing);
                            AddedDifficultyForAutoResolve = 125f;
                            MinHullStrengthMultiplier *= 2f;
                            MaxHullStrengthMultiplier *= 2f;
                            LockedToBehavior = FlockBehaviorType.Wanderer;
                            StartingBehavior = FlockBehaviorType.Wanderer;
                            break;
                        case ShipType.ObscuraMite:
                            // Mite and Mothership move to Boss scale, which keeps the 1.5 ring and
                            // the giant death explosion. They lock to the Attacker behavior
                            // instead of Wanderer.
                            Scale = ShipScale.Boss;
                            InherentSystems.Add(ShipSystemType.ObscuraMite);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                            InherentModifiers.Add(ShipModifierType.BlastSheath);
                            InherentModifiers.Add(ShipModifierType.DodgesPiercing);
                            MinYearCanAppear = 40;
                            AddedDifficultyForAutoResolve = 478f;
                            // Mite: hull times 10 gives 10 to 12, and speed times 1.4 gives 28 to
                            // 28.56.
                            MinHullStrengthMultiplier *= 10f;
                            MaxHullStrengthMultiplier *= 10f;
                            MinSpeedMultiplier *= 1.4f;
                            MaxSpeedMultiplier *= 1.4f;
                            LockedToBehavior = FlockBehaviorType.Attacker;
                            StartingBehavior = FlockBehaviorType.Attacker;
                            break;
                        case ShipType.ObscuraMothership:
                            Scale = ShipScale.Boss;
                            InherentSystems.Add(ShipSystemType.ObscuraMothership);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                            InherentModifiers.Add(ShipModifierType.DodgesPiercing);
                            MinYearCanAppear = 40;
                            AddedDifficultyForAutoResolve = 466f;
                            MinHullStrengthMultiplier *= 10f;
                            MaxHullStrengthMultiplier *= 10f;
                            // Mothership halves speed to 10 to 10.2 while its hull reaches 10 to
                            // 12.
                            MinSpeedMultiplier *= 0.5f;
                            MaxSpeedMultiplier *= 0.5f;
                            LockedToBehavior = FlockBehaviorType.Attacker;
                            StartingBehavior = FlockBehaviorType.Attacker;
                            break;
                        case ShipType.ObscuraRazor:
                            InherentSystems.Add(ShipSystemType.ObscuraRazor);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                            InherentModifiers.Add(ShipModifierType.BlastSheath);
                            MinYearCanAppear = 30;
                            StrafingTime = 1.5f;

                            AddedDifficultyForAutoResolve = 257f;
                            // Razor: hull 3 to 3.6, speed 40 to 40.8, and strafing starts after
                            // 1.5 seconds.
                            MinHullStrengthMultiplier *= 3f;
                            MaxHullStrengthMultiplier *= 3f;
                            MinSpeedMultiplier *= 2f;
                            MaxSpeedMultiplier *= 2f;
                            LockedToBehavior = FlockBehaviorType.Wanderer;
                            StartingBehavior = FlockBehaviorType.Wanderer;
                            break;
                        // StingRay keeps the base hull and speed; only its system, modifiers, year
                        // and lock differ.
                        case ShipType.ObscuraStingRay:
                            InherentSystems.Add(ShipSystemType.ObscuraStingRay);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.BlastSheath);
                            MinYearCanAppear = 20;
                            AddedDifficultyForAutoResolve = 173f;
                            LockedToBehavior = FlockBehaviorType.Wanderer;
                            StartingBehavior = FlockBehaviorType.Wanderer;
                            break;
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region Hydral tech
            #region HydralDefenseEmplacement
            // Both emplacement types are immobile, medium-scale Hydral defenses. They leave the
            // sprite locals at the constructor defaults and do not call SetShipsPerSquadron.
            case ShipType.HydralDefenseEmplacement:
            case ShipType.HydralDefenseEmplacement_PlayerVersion:
                {
                    RelatedExpansion = Expansion.LostTechnologies;
                    ShipGroup = ShipGroup.Unknown;
                    InherentSystems.Add(ShipSystemType.HydralBarrier);
                    IsNonDeployable = true;
                    RotationSpeed = 3.1f; //l8: doubled, even though the hydral barrier similarly got doubled accuracy, as requested by user
                    IsSkippedForFlockProximityChecks = true;
                    SpaceJunkBuildupOnDeath = 3;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                    CollisionRadiusShot = 96;
                    CollisionRadiusMouse = 128;
                    Scale = ShipScale.Medium;
                    MinSpeedMultiplier = 0;
                    MaxSpeedMultiplier = 0;
                    canStartWithPlayerInRange = true;

                    // An explicit false keeps both emplacement types out of DefensiveGoodieTypes.
                    IsDefensiveGoodie = false;

                    switch (this.Type)
                    {
                        case ShipType.HydralDefenseEmplacement:
                            {
                                // The non-player emplacement gets hull 8 to 10.2, two ArmoredHull
                                // entries and a 300 percent attack boost; the player version gets
                                // a light hull of 1.2 to 1.5.
                                MinHullStrengthMultiplier = 8;
                                MaxHullStrengthMultiplier = 10.2f;
                                AddedDifficultyForAutoResolve = 300f;
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                                InherentModifiers.Add(ShipModifierType.AttackBoost300);
                                InherentModifiers.Add(ShipModifierType.GravityVulnerability);
                                break;
                            }
                        case ShipType.HydralDefenseEmplacement_PlayerVersion:
                            {
                                MinHullStrengthMultiplier = 1.2f;
                                MaxHullStrengthMultiplier = 1.5f;
                                AddedDifficultyForAutoResolve = 75f;
                                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                                InherentModifiers.Add(ShipModifierType.GravityVulnerability);
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            #endregion
            #region ArtilleryTurret
            // A seeded Hydral artillery turret. TurretWithSeedingFrequency above 0 turns off
            // escape pods after the switch.
            case ShipType.ArtilleryTurret:
                {
                    RelatedExpansion = Expansion.LostTechnologies;
                    ShipGroup = ShipGroup.Normal;
                    InherentSystems.Add(ShipSystemType.ArtilleryTurret);
                    IsNonDeployable = true;
                    IsSkippedForFlockProximityChecks = true;
                    canStartWithPlayerInRange = true;
                    TurretWithSeedingFrequency = 2; //was 3
                    SpaceJunkBuildupOnDeath = 3;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Medium;
                    InherentModifiers.Add(ShipModifierType.ArmoredHull);
                    InherentModifiers.Add(ShipModifierType.ArmoredHull);
                    InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                    CollisionRadiusShot = 96;
                    CollisionRadiusMouse = 128;
                    Scale = ShipScale.Medium;
                    MinHullStrengthMultiplier = 9;
                    MaxHullStrengthMultiplier = 13.2f;
                    MinSpeedMultiplier = 0f;
                    MaxSpeedMultiplier = 0f;
                    AddedDifficultyForAutoResolve = 200f;
                    EnemyPlayersMustStartAtLeastThisFarFromHere = 2000;
                }
                break;
            #endregion
            #region OutPosts
            #region Can be the players
            // A damage-immune copy of the military outpost that borrows its art and text.
            // ImmuneToAllDamage excludes it from strong-against calculations and from the kill-all
            // label after the switch.
            case ShipType.InvincibleMilitaryOutpost:
                typeNameForImage = ShipType.MilitaryOutpost.ToString();
                typeNameForLoca = ShipType.MilitaryOutpost.ToString();
                IsOutpostCategory = true;
                EnemyPlayersMustStartAtLeastThisFarFromHere = 1000;
                IsNonDeployable = true;
                CollisionRadiusMouse = 128;
                CollisionRadiusShot = 96;
                Scale = ShipScale.Unique;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                SetShipsPerSquadron(1);
                InherentSystems.Add(ShipSystemType.InterceptorBay);
                NeverHueShifts = true;
                MinHullStrengthMultiplier = 2.5f;
                MaxHullStrengthMultiplier = 3.0f;
                DeploySpeedMultiplier = 3;  //  increased from 2 for newly implemented attack rally instruction.
                ImmuneToAllDamage = true;

                //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                MaxAngularVelocityRadiansPerSecond = 0.6981317f;
                break;
            #endregion
            #region Cannot be the players
            #region FlagshipBountyHunterColossus
            // A flagship-class bounty hunter with three gun entries and heavy hull and shields. It
            // loads Topdown art, a Ship_Prefix_FlagshipBountyHunterColossus prefix and a shield
            // image because its shields are above zero.
            case ShipType.FlagshipBountyHunterColossus:
                IsCenterpieceForShipGroup = ShipGroup.Normal;
                IsFlagshipType = true;
                IsNonDeployable = true;
                InherentSystems.Add(ShipSystemType.BountyHunterGun);
                InherentSystems.Add(ShipSystemType.BountyHunterGun);
                InherentSystems.Add(ShipSystemType.BountyHunterGun);
                CollisionRadiusMouse = 128;
                CollisionRadiusShot = 96;
                Scale = ShipScale.Giant;
                HullGroup = HullGroup.Large;
                MinHullStrengthMultiplier = 7.5f;
                MaxHullStrengthMultiplier = 8.8f;
                MinShieldStrengthMultiplier = 7f;
                MaxShieldStrengthMultiplier = 7f;
                MinSpeedMultiplier = 3.4f;
                MaxSpeedMultiplier = 3.7f;
                CanNeverBeChosenForRandomSpawns = true;
                IsImmuneToCowardlyFlightModeTriggering = true;
                TreatLitAnimatorAsTransparentOverlay = true;
                AddedDifficultyForAutoResolve = 300;

                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);

                SpaceJunkBuildupOnDeath = 5;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                DeploySpeedMultiplier = 1.1f;

                PilotModifierByPilotType[PilotType.AndorDefensive] = PilotModifierType.AndorDefensive;

                //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                MaxAngularVelocityRadiansPerSecond = 0.44247785f;

                typeNameForImage = this.Type.ToString();
                textureRows = 9;
                cap = 256;
                scap = SpriteDict.d1024;
                break;
            #endregion
            #region ManufacturingOutpost
            // • cannot be  the player's
            // • hulk : 10 large
            // • default deploy rate is 3
            case ShipType.ManufacturingOutpost:
            case ShipType.ScienceOutpost:
            case ShipType.MilitaryOutpost:
            case ShipType.PirateBase:
            case ShipType.HydralTechnologyLab:
            case ShipType.OrbitalScienceLab:
            case ShipType.DetentionFacility:
                // Seven outpost types share this base and load art from the Outposts folder. They
                // never release escape pods and leave ten large pieces of junk. The nested switch
                // sets hull and deploy speed for the damageable ones and makes the four labs
                // immune and capturable.
                IsOutpostCategory = true;
                IsNonDeployable = true;
                EnemyPlayersMustStartAtLeastThisFarFromHere = 2000;
                CollisionRadiusMouse = 128;
                CollisionRadiusShot = 96;
                Scale = ShipScale.Giant;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                SetShipsPerSquadron(1);
                NeverHueShifts = true;
                LetsOffEscapePods = false;

                //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                MaxAngularVelocityRadiansPerSecond = 0.6981317f;

                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                switch (this.Type)
                {
                    case ShipType.MilitaryOutpost:
                        {
                            // MilitaryOutpost is damageable and an outpost, so after the switch it
                            // gets the generic outpost kill-all label.
                            MinHullStrengthMultiplier = 6.5f; //e2 6, changed from 5: 5
                            MaxHullStrengthMultiplier = 7f; //e2 7.5f, gahanged from 6.3: 5.7
                            DeploySpeedMultiplier = 3f;
                            AddedDifficultyForAutoResolve = 100;
                            InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentSystems.Add(ShipSystemType.InterceptorBay);
                            break;
                        }
                    case ShipType.PirateBase:
                        {
                            // PirateBase anchors the Pirate group as centerpiece.
                            IsCenterpieceForShipGroup = ShipGroup.Pirate;
                            MinHullStrengthMultiplier = 4.8f; //e2 5.5f, changed from 4.8f: 4.8
                            MaxHullStrengthMultiplier = 4.2f; //e2 4.7f, changed from 4.6f: 4.55
                            DeploySpeedMultiplier = 2.5f;
                            AddedDifficultyForAutoResolve = 200;
                            InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentSystems.Add(ShipSystemType.InterceptorBay);
                            break;
                        }
                    case ShipType.ManufacturingOutpost:
                    case ShipType.ScienceOutpost:
                    case ShipType.HydralTechnologyLab:
                    case ShipType.OrbitalScienceLab:
                        // These four are immune and capturable. Players must start 5000 away,
                        // which overrides the 2000 set above. Immunity also excludes them from
                        // strong-against calculations and from the kill-all label.
                        ImmuneToAllDamage = true;
                        DeploySpeedMultiplier = 1.5f;
                        IsCapturable = true;
                        EnemyPlayersMustStartAtLeastThisFarFromHere = 5000;
                        break;
                    case ShipType.DetentionFacility:
                        {
                            // DetentionFacility: a fixed hull of 10, four defensive modifiers and
                            // five interceptor bay entries.
                            MinHullStrengthMultiplier = 10;
                            MaxHullStrengthMultiplier = 10;
                            DeploySpeedMultiplier = 4f;
                            InherentModifiers.Add(ShipModifierType.ArmoredHull);
                            InherentModifiers.Add(ShipModifierType.EnergyAbsorbers);
                            InherentModifiers.Add(ShipModifierType.BlastSheath);
                            InherentModifiers.Add(ShipModifierType.MissileJamming);
                            InherentSystems.Add(ShipSystemType.InterceptorBay);
                            InherentSystems.Add(ShipSystemType.InterceptorBay);
                            InherentSystems.Add(ShipSystemType.InterceptorBay);
                            InherentSystems.Add(ShipSystemType.InterceptorBay);
                            InherentSystems.Add(ShipSystemType.InterceptorBay);
                            break;
                        }
                }

                break;
            #endregion
            #region DropZone
            // DropZone keeps all players at least 7000 away and other ships 1000 away. Immune to
            // damage, it is excluded from strong-against calculations.
            case ShipType.DropZone:
                IsOutpostCategory = true;
                AllPlayersMustStartAtLeastThisFarFromHere = 7000;
                AllOtherShipsMustStartAtLeastThisFarFromHere = 1000;
                IsNonDeployable = true;
                CollisionRadiusMouse = 128;
                CollisionRadiusShot = 96;
                Scale = ShipScale.Unique;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                SetShipsPerSquadron(1);
                ImmuneToAllDamage = true;
                NeverHueShifts = true;

                //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                MaxAngularVelocityRadiansPerSecond = 0.6981317f;
                break;
            #endregion
            #region InvisibleSpot
            // NeverRenders means no images, no SetText call and no kill-all label, so the name
            // stays empty. No collision radius is set, so all three radii stay 0.
            case ShipType.InvisibleSpot:
                IsNonDeployable = true;
                NeverRenders = true;
                IsOutpostCategory = true;
                ImmuneToAllDamage = true;
                NeverHueShifts = true;
                DeploySpeedMultiplier = 1; //it doesn't rotate, so the rotation speed thing doesn't matter
                break;
            #endregion
            #endregion
            #region Powerups
            // IonCannon is the only powerup shown with a nonzero speed range (0.4 to 0.7); it
            // turns to face its firing direction. The shared rules after the switch make it
            // capturable, podless and non-hue-shifting.
            case ShipType.IonCannon:
                IsPowerup = true;
                StartingBehavior = FlockBehaviorType.Stationary;
                InherentSystems.Add(ShipSystemType.IonCannon);
                IsNonDeployable = true;
                RotatesToFaceFiringDirection = true;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Unique;
                MinHullStrengthMultiplier = 2f;
                MaxHullStrengthMultiplier = 2.4f;
                MinSpeedMultiplier = 0.4f;
                MaxSpeedMultiplier = 0.7f;
                HitsTriggerPanicChecksOnTargetAndNearbyAllies = true;
                break;
            // Grants an ally attack buff while held. Because it does not die when claimed, it
            // loads a separate SpecialWeaponsFacilityInactive image.
            case ShipType.SpecialWeaponsFacility:
                IsPowerup = true;
                StartingBehavior = FlockBehaviorType.Stationary;
                InherentSystems.Add(ShipSystemType.TripleBulletStrong);
                GrantsThisModifierWhileHeld = ShipModifierType.BuffAllyAttack150;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Unique;
                MinHullStrengthMultiplier = 2.5f;
                MaxHullStrengthMultiplier = 3f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                IsNonDeployable = true;
                break;
            // The same layout as the weapons facility, but the held buff is ally speed.
            case ShipType.PowerStation:
                IsPowerup = true;
                StartingBehavior = FlockBehaviorType.Stationary;
                InherentSystems.Add(ShipSystemType.TripleBulletStrong);
                GrantsThisModifierWhileHeld = ShipModifierType.BuffAllySpeed150;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Unique;
                MinHullStrengthMultiplier = 2.5f;
                MaxHullStrengthMultiplier = 3f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                IsNonDeployable = true;
                break;
            // Golem is a stationary powerup that turns Attacker once captured. Golem_NonPowerup
            // borrows its art and text, attacks from the start, and keeps the Hydral-tech kill-all
            // label because it is neither a flagship nor an outpost. Both carry the same five
            // systems.
            case ShipType.Golem:
            case ShipType.Golem_NonPowerup:
                {
                    if (this.Type == ShipType.Golem)
                    {
                        IsPowerup = true;
                        StartingBehavior = FlockBehaviorType.Stationary;
                        OnCaptureSwitchesToBehavior = FlockBehaviorType.Attacker;
                        MinHullStrengthMultiplier = 9.8f; //e2 11.9f, changed from 10.8: 9.8 //l18: 9.8f, down from 12.8f at base value
                        MaxHullStrengthMultiplier = 11.1f; //e2 13.1f, changed from 11.8: 9.8
                    }
                    else
                    {
                        EnemyPlayersMustStartAtLeastThisFarFromHere = 3000;
                        StartingBehavior = FlockBehaviorType.Attacker;
                        typeNameForImage = ShipType.Golem.ToString();
                        typeNameForLoca = ShipType.Golem.ToString();
                        IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_HydralTech");
                        MinHullStrengthMultiplier = 5.8f; //e2 6.6f, changed from 7: 6.8f //l18: 5.8 for nerf, down from 7 at base value
                        MaxHullStrengthMultiplier = 6.1f; //e2 6.8f, changed from 7.2: 7.2
                        AddedDifficultyForAutoResolve = 300;
                    }
                    SpaceJunkBuildupOnDeath = 10;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    InherentSystems.Add(ShipSystemType.HomingMissileVeryStrong);
                    InherentSystems.Add(ShipSystemType.DisruptorShot);
                    InherentSystems.Add(ShipSystemType.GravityLanceStrong);
                    InherentSystems.Add(ShipSystemType.MassDriver);
                    InherentSystems.Add(ShipSystemType.TetraBulletStrong);
                    CollisionRadiusShot = 128;
                    CollisionRadiusMouse = 128;
                    Scale = ShipScale.Unique;
                    IsNonDeployable = true;
                    HitsTriggerPanicChecksOnTargetAndNearbyAllies = true;
                    // Speed 12 to 13.2 and the moderate turn rate apply to both Golem types.
                    MinSpeedMultiplier = 12f; //n8: the user insisted
                                              //n8: upping this overall becaues the deck is stacked against it
                    MaxSpeedMultiplier = 13.2f;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.61599857f;

                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;

                    break;
                }
            // Grants 30 turns of EMP on capture and dies when claimed, so its InactiveImage is
            // simply its UnlitImage.
            case ShipType.EMPFacility:
                IsPowerup = true;
                StartingBehavior = FlockBehaviorType.Stationary;
                InherentSystems.Add(ShipSystemType.TripleBulletStrong);
                OnCaptureEMPTurns = 30; //e2 15, changed from 10: only 10
                DiesWhenClaimed = true;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                CollisionRadiusShot = 128;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Unique;
                MinHullStrengthMultiplier = 2.5f;
                MaxHullStrengthMultiplier = 3f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                IsNonDeployable = true;
                break;
            // Grants one cloaked ship on capture; it survives being claimed, so it loads its own
            // Inactive image.
            case ShipType.StealthShipyard:
                IsPowerup = true;
                StartingBehavior = FlockBehaviorType.Stationary;
                InherentSystems.Add(ShipSystemType.TripleBulletStrong);
                OnCaptureGrantsShips = 1;
                GrantedShipCloakingType = CloakingType.Cloaking;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Unique;
                MinHullStrengthMultiplier = 2.5f;
                MaxHullStrengthMultiplier = 3f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                IsNonDeployable = true;
                break;
            // Grants three OrbitalBomber ships on capture, then dies when claimed.
            case ShipType.HydralShipStorageHangar:
                IsPowerup = true;
                StartingBehavior = FlockBehaviorType.Stationary;
                InherentSystems.Add(ShipSystemType.TripleBulletStrong);
                OnCaptureGrantsShips = 3;
                OnCaptureGrantsShipType = ShipType.OrbitalBomber;
                DiesWhenClaimed = true;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                CollisionRadiusShot = 128;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Unique;
                MinHullStrengthMultiplier = 2.5f;
                MaxHullStrengthMultiplier = 3f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                IsNonDeployable = true;
                break;
            // Adds 15 shadow-cloak turns on capture, cannot appear before year 20, and dies when
            // claimed.
            case ShipType.ShadowResearchFacility:
                IsPowerup = true;
                StartingBehavior = FlockBehaviorType.Stationary;
                InherentSystems.Add(ShipSystemType.TripleBulletStrong);
                OnCaptureAddsXShadowCloakTurns = 15;
                MinYearCanAppear = 20;
                DiesWhenClaimed = true;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Unique;
                MinHullStrengthMultiplier = 2.5f;
                MaxHullStrengthMultiplier = 3f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                IsNonDeployable = true;
                break;
            #endregion
            case ShipType.WanderingHydralSentinel:
            case ShipType.WanderingHydralSentinel_NonPowerup:
                { //n4: deleted the seeding preventions for T1 and 2.  T3 and T4 are now kept out because burnination would be ridiculous, and T5 run only has 2
                    // The powerup sentinel never seeds randomly. The non-powerup copy borrows its
                    // art and text, must start 3000 from enemy players, and keeps the Hydral-tech
                    // kill-all label.
                    if (this.Type == ShipType.WanderingHydralSentinel)
                    {
                        IsPowerup = true;
                        NeverSeedsRandomly = true;
                        StartingBehavior = FlockBehaviorType.Attacker;
                    }
                    else
                    {
                        EnemyPlayersMustStartAtLeastThisFarFromHere = 3000;
                        StartingBehavior = FlockBehaviorType.Attacker;
                        typeNameForImage = ShipType.WanderingHydralSentinel.ToString();
                        typeNameForLoca = ShipType.WanderingHydralSentinel.ToString();
                        AddedDifficultyForAutoResolve = 300;
                        IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_HydralTech");
                    }
                    SpaceJunkBuildupOnDeath = 10;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    InherentSystems.Add(ShipSystemType.HomingMissileVeryStrong);
                    InherentSystems.Add(ShipSystemType.TetraBulletStrong);
                    CollisionRadiusShot = 128;
                    CollisionRadiusMouse = 128;
                    Scale = ShipScale.Unique;
                    MinHullStrengthMultiplier = 3.7f; //e2 4.3, changed from 4: 3.6f //l18: 3.7f, down from 4 at base value
                    MaxHullStrengthMultiplier = 4f; //e2 4.4f, changed from 4.3f: 3.8f
                    IsNonDeployable = true;
                    // Speed 16 to 17.6 for both sentinel types.
                    MinSpeedMultiplier = 16f; //n8: the user insisted
                    MaxSpeedMultiplier = 17.6f;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.61599857f;

                    textureRows = 9;
                    cap = 256;
                    scap = SpriteDict.d1024;
                    TreatLitAnimatorAsTransparentOverlay = true;
                    break;
                }
            case ShipType.MissileOutpost:
            case ShipType.MissileOutpost_NonPowerup:
                {
                    // Only MissileOutpost is a powerup. The non-powerup copy borrows its art and
                    // text, must start 3000 from enemy players, and keeps the Hydral-tech kill-all
                    // label. Both start Stationary and turn to face their firing direction.
                    if (this.Type == ShipType.MissileOutpost)
                        IsPowerup = true;
                    else
                    {
                        EnemyPlayersMustStartAtLeastThisFarFromHere = 3000;
                        typeNameForImage = ShipType.MissileOutpost.ToString();
                        typeNameForLoca = ShipType.MissileOutpost.ToString();
                        AddedDifficultyForAutoResolve = 200;
                        IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_HydralTech");
                    }
                    SpaceJunkBuildupOnDeath = 10;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                    StartingBehavior = FlockBehaviorType.Stationary;
                    InherentSystems.Add(ShipSystemType.HomingMissileStrongMulti);
                    RotatesToFaceFiringDirection = true;
                    CollisionRadiusShot = 96;
                    CollisionRadiusMouse = 128;
                    Scale = ShipScale.Unique;
                    MinHullStrengthMultiplier = 2.8f; //e2 3.3f, changed from 3.2:  2.8 //l18: 2.8f, down at base value of 3.2f
                    MaxHullStrengthMultiplier = 3.3f; //e2 3.8f, changed from 3.8: 3.3 //l18: 3.3f, down from 3.8f at base value
                    MinSpeedMultiplier = 0f;
                    MaxSpeedMultiplier = 0f;
                    IsNonDeployable = true;

                    break;
                }
            #endregion
            #endregion
            #region Turrets
            // The turrets below leave the sprite locals untouched, so any lit animator they load
            // uses the constructor defaults of 4 rows, cap 128 and d256. Each has a
            // TurretWithSeedingFrequency above 0, which turns off escape pods after the switch.
            case ShipType.SniperTurret:
                InherentSystems.Add(ShipSystemType.SniperCannon);
                IsNonDeployable = true;
                TurretWithSeedingFrequency = 1; //was 3
                CannotRotate = true;
                IsSkippedForFlockProximityChecks = true;
                canStartWithPlayerInRange = true;

                SpaceJunkBuildupOnDeath = 3;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Medium;
                MinHullStrengthMultiplier = 2;
                MaxHullStrengthMultiplier = 2.4f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                break;
            // A gravity lance turret with the same stats as the sniper turret, seeded at frequency
            // 10.
            case ShipType.GravityLanceTurret:
                InherentSystems.Add(ShipSystemType.GravityLanceTurretWeapon);
                IsNonDeployable = true;
                TurretWithSeedingFrequency = 10; //was 3
                CannotRotate = true;
                IsSkippedForFlockProximityChecks = true;

                SpaceJunkBuildupOnDeath = 3;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Medium;
                MinHullStrengthMultiplier = 2;
                MaxHullStrengthMultiplier = 2.4f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                break;
            case ShipType.TaserTurret:
                InherentSystems.Add(ShipSystemType.TaserTurretWeapon);
                IsNonDeployable = true;
                TurretWithSeedingFrequency = 10; //was 3
                CannotRotate = true;
                IsSkippedForFlockProximityChecks = true;
                // Taser turrets cannot appear before year 8.
                MinYearCanAppear = 8; //n8: 6 was too early; these guys are the worst

                SpaceJunkBuildupOnDeath = 3;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Medium;
                MinHullStrengthMultiplier = 2;
                MaxHullStrengthMultiplier = 2.4f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                break;
            case ShipType.AOETurret:
                InherentSystems.Add(ShipSystemType.AOETurretWeapon);
                IsNonDeployable = true;
                TurretWithSeedingFrequency = 8; //was 3
                CannotRotate = true;
                IsSkippedForFlockProximityChecks = true;

                SpaceJunkBuildupOnDeath = 3;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Medium;
                MinHullStrengthMultiplier = 2;
                MaxHullStrengthMultiplier = 2.4f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                break;
            case ShipType.MLRSTurret:
                InherentSystems.Add(ShipSystemType.MLRSTurretWeapon);
                IsNonDeployable = true;
                TurretWithSeedingFrequency = 10; //was 3
                CannotRotate = true;
                IsSkippedForFlockProximityChecks = true;

                SpaceJunkBuildupOnDeath = 3;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Medium;
                MinHullStrengthMultiplier = 2;
                MaxHullStrengthMultiplier = 2.4f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                break;
            // WallTurret and SineTurret carry tougher hulls of 3 to 4.4 than the other turrets.
            case ShipType.WallTurret:
                InherentSystems.Add(ShipSystemType.WallTurretWeapon);
                IsNonDeployable = true;
                TurretWithSeedingFrequency = 10; //was 3
                CannotRotate = true;
                IsSkippedForFlockProximityChecks = true;

                SpaceJunkBuildupOnDeath = 3;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Medium;
                MinHullStrengthMultiplier = 3;
                MaxHullStrengthMultiplier = 4.4f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                break;
            case ShipType.SineTurret:
                InherentSystems.Add(ShipSystemType.SineTurretWeapon);
                IsNonDeployable = true;
                TurretWithSeedingFrequency = 10; //was 3
                CannotRotate = true;
                IsSkippedForFlockProximityChecks = true;
                MinYearCanAppear = 5; //was 6

                SpaceJunkBuildupOnDeath = 3;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Small;
                InherentModifiers.Add(ShipModifierType.ArmoredHull);
                InherentModifiers.Add(ShipModifierType.GravityRepulsor);
                InherentModifiers.Add(ShipModifierType.EnergyVulnerableField);
                CollisionRadiusShot = 96;
                CollisionRadiusMouse = 128;
                Scale = ShipScale.Medium;
                MinHullStrengthMultiplier = 3;
                MaxHullStrengthMultiplier = 4.4f;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                break;
            #endregion
            #region Orbital wonder things
            // Five orbital wonders share this base and are the only types flagged as defensive
            // goodies. They are not outposts or civilian goodies, so their art loads from the
            // Topdown folder and they get a Mode image.
            case ShipType.EmergencyResponseHangar:
            case ShipType.LaserPod:
            case ShipType.Scattershot:
            case ShipType.MissileShield:
            case ShipType.MegaLance:
                //t1t2 seeding, t4 (t3) and therefore t5 never have civilians, so they never appear
                //these damn things are infact seeded as civilian goodies, so no need to hide them
                IsNonDeployable = true;
                IsSkippedForFlockProximityChecks = true;
                CollisionRadiusMouse = 128;
                CollisionRadiusShot = 96;
                Scale = ShipScale.Giant;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                MinHullStrengthMultiplier = 5.5f; //was 2.65f, was 3.06f; 30 March, removing Hydral, changed from 3.9f: 4.7f
                MaxHullStrengthMultiplier = 7; //ditto; changed from 4.4f for fortspanken: 6
                SetShipsPerSquadron(1);

                MaxAngularVelocityRadiansPerSecond = 0.6981317f;

                IsDefensiveGoodie = true;
                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;
                AddedDifficultyForAutoResolve = 20; //to make them up to 20 for the wontonly confusing reasons elsewhere in this file.

                switch (this.Type)
                {
                    case ShipType.EmergencyResponseHangar:
                        InherentSystems.Add(ShipSystemType.CutterBay_Ranged);
                        InherentSystems.Add(ShipSystemType.MonitorBay_Ranged);
                        InherentSystems.Add(ShipSystemType.PredatorBay_Ranged);
                        InherentSystems.Add(ShipSystemType.ClaymoreBay_Ranged);
                        InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);
                        //N4: this is explicitly because there's almost no speed to lead a shot based on, and that deadlock is causing it to hang
                        ForbiddenSeedingScenarios.Add(ScenarioType.Quest_DeliverTechnicalDocuments);
                        CanNeverBeSeededForObscura = true;
                        break;
                    case ShipType.LaserPod:
                        InherentSystems.Add(ShipSystemType.LaserPod_AntiSwarmLasers);
                        // LaserPod, Scattershot and MegaLance shrink their damage-mask sheets to
                        // 128 and d512. MissileShield and MegaLance cannot rotate, while the first
                        // two turn at 5.
                        RotationSpeed = 5f; //l8: shockingly, gave them a significant turn speed increase
                        unscap = SpriteDict.d512;
                        undercap = 128;
                        InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.Scattershot:
                        RotationSpeed = 5f; //l8: shockingly, gave them a significant turn speed increase
                        InherentSystems.Add(ShipSystemType.Scattershot_Burst);
                        unscap = SpriteDict.d512;
                        undercap = 128;
                        InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.MissileShield:
                        CannotRotate = true;
                        InherentSystems.Add(ShipSystemType.MissileShield_InterceptorMissiles);
                        InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.MegaLance:
                        CannotRotate = true;
                        InherentSystems.Add(ShipSystemType.MegaLance_Beam);
                        unscap = SpriteDict.d512;
                        undercap = 128;
                        InherentModifiers.Add(ShipModifierType.ConcussiveVulnerabllity);
                        LetsOffEscapePods = false;
                        break;
                    default:
                        break;
                }
                break;
            #endregion
            #region Civilian goodies
            // Sixteen civilian goodies share this base. They load art from the Outposts folder,
            // are never auto-targeted, and after the switch get NeverStopsShots and a place in
            // CivilianGoodieTypes. Unique scale gives them a 1.5 ring even with a Normal hull.
            case ShipType.CommunicationsSatellite:
            case ShipType.GPSSatellite:
            case ShipType.WeatherSatellite:
            case ShipType.CommercialCustomsDock:
            case ShipType.CommercialOrbitalShipyard:
            case ShipType.MilitaryOrbitalShipyard:
            case ShipType.MilitaryOrbitalBarracks:
            case ShipType.MilitaryNullGeeTrainingFacility:
            case ShipType.ChemicalStorage:
            case ShipType.PersonnelPodStorageHangar:
            case ShipType.RadialScanner:
            case ShipType.FlightSchool:
            case ShipType.CommercialCommunicationsRelay:
            case ShipType.ZeroGravHospital:
            case ShipType.SurveyPlatform:
            case ShipType.SecurityStation:
                IsNonDeployable = true;
                IsSkippedForFlockProximityChecks = true;
                CollisionRadiusMouse = 128;
                CollisionRadiusShot = 96;
                Scale = ShipScale.Unique;
                MinSpeedMultiplier = 0f;
                MaxSpeedMultiplier = 0f;
                MinHullStrengthMultiplier = 5.5f; //was 2.65f, was 3.06f; 30 March, removing Hydral, changed from 3.9f: 4.7f
                MaxHullStrengthMultiplier = 7; //ditto; changed from 4.4f for fortspanken: 6
                SetShipsPerSquadron(1);
                NeverHueShifts = true;

                //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                MaxAngularVelocityRadiansPerSecond = 0.6981317f;

                IsCivilianGoodie = true;
                NobodyEverAutoTargets = true;

                SpaceJunkBuildupOnDeath = 10;
                SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                switch (this.Type)
                {
                    case ShipType.CommunicationsSatellite:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        // The three satellites only seed at planetary locations. On death they
                        // raise the satellite influence factor, by 15, 5 or 15, and either drop an
                        // RCI bar by 30 or apply a node modifier for 20.
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurSatellites;
                        OnDeath_InfluenceMagnitude = 15;
                        OnDeath_RCIType = RCIBarType.PublicOrder;
                        OnDeath_RCIMagnitude = -30;
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.GPSSatellite:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurSatellites;
                        OnDeath_InfluenceMagnitude = 5;
                        OnDeath_NodeModifierType = MetagameModifierType.BudgetEffectiveness_Penalty_10;
                        OnDeath_NodeModifierDuration = 20;
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.WeatherSatellite:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurSatellites;
                        OnDeath_InfluenceMagnitude = 15;
                        OnDeath_RCIType = RCIBarType.Environmental;
                        OnDeath_RCIMagnitude = -30;
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.CommercialCustomsDock:
                        HasStandardFedBetrayalInfluences = true;
                        // The customs dock seeds once, near a non-military outpost, and shuts down
                        // all node functions for 60 on death.
                        AllowedSeedingLocations.Add(CombatLocationType.NearNonMilitaryOutpost);
                        AllowedSeedingAmount = 1;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalCivilianFacilities;
                        OnDeath_InfluenceMagnitude = 15;
                        OnDeath_NodeModifierType = MetagameModifierType.ShutDownAllFunctions;
                        OnDeath_NodeModifierDuration = 60;
                        break;
                    case ShipType.CommercialOrbitalShipyard:
                        HasStandardFedBetrayalInfluences = true;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalCivilianFacilities;
                        OnDeath_InfluenceMagnitude = 15;
                        OnDeath_RCIType = RCIBarType.Economic;
                        OnDeath_RCIMagnitude = -30;
                        break;
                    case ShipType.MilitaryOrbitalShipyard:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        AllowedSeedingLocations.Add(CombatLocationType.NearMilitaryOutpost);
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                        OnDeath_InfluenceMagnitude = 5;
                        OnDeath_NodeModifierType = MetagameModifierType.ShipProductionSpeed_Penalty_50;
                        OnDeath_NodeModifierDuration = 20;
                        break;
                    case ShipType.MilitaryOrbitalBarracks:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                        OnDeath_InfluenceMagnitude = 5;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        AllowedSeedingAmount = 5;
                        // The barracks seeds up to five times where at least 50 ground soldiers
                        // exist, and kills 10 of them on death.
                        AllowedSeedingPopulationRequirement_Type = ProfessionType.GroundSoldiers;
                        AllowedSeedingPopulationRequirement_Quantity = 50;
                        OnDeath_KillsPopulationType = ProfessionType.GroundSoldiers;
                        OnDeath_KillsPopulationQuantity = 10;
                        break;
                    case ShipType.MilitaryNullGeeTrainingFacility:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                        OnDeath_InfluenceMagnitude = 5;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        AllowedSeedingLocations.Add(CombatLocationType.NearMilitaryOutpost);
                        // Both the training facility and the flight school only seed for these
                        // five races; the flight school also gives the race an attack penalty on
                        // death.
                        AllowedSeedingRaces.Add(RaceType.Boarine);
                        AllowedSeedingRaces.Add(RaceType.Burlust);
                        AllowedSeedingRaces.Add(RaceType.Evuck);
                        AllowedSeedingRaces.Add(RaceType.Peltian);
                        AllowedSeedingRaces.Add(RaceType.Skylaxian);
                        break;
                    case ShipType.ChemicalStorage:
                        // ChemicalStorage has no influences, just a death explosion system.
                        InherentSystems.Add(ShipSystemType.OnDeathExplosion);
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.PersonnelPodStorageHangar:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                        OnDeath_InfluenceMagnitude = 5;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        AllowedSeedingAmount = 5;
                        // The hangar seeds up to five times where at least 50 personnel transports
                        // are stockpiled, and removes 10 on death.
                        AllowedSeedingStockpileRequirement_Type = StockpileItemType.PersonnelTransports;
                        AllowedSeedingStockpileRequirement_Quantity = 50;
                        OnDeath_RemovesStockpileType = StockpileItemType.PersonnelTransports;
                        OnDeath_RemovesStockpileAmount = 10;
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.RadialScanner:
                        RotationSpeed = 5f; //l8: shockingly, gave them a significant turn speed increase
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                        OnDeath_InfluenceMagnitude = 5;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        // The radial scanner can seed at planetary and outpost locations, once.
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.OutpostLocations);
                        AllowedSeedingAmount = 1;
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.FlightSchool:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                        OnDeath_InfluenceMagnitude = 5;
                        AllowedSeedingLocations.AddRange(CombatLocationTypeData.PlanetaryLocations);
                        AllowedSeedingLocations.Add(CombatLocationType.NearMilitaryOutpost);
                        AllowedSeedingRaces.Add(RaceType.Boarine);
                        AllowedSeedingRaces.Add(RaceType.Burlust);
                        AllowedSeedingRaces.Add(RaceType.Evuck);
                        AllowedSeedingRaces.Add(RaceType.Peltian);
                        AllowedSeedingRaces.Add(RaceType.Skylaxian);
                        OnDeath_RaceModifierType = MetagameModifierType.ShipAttackPower_Penalty_10;
                        OnDeath_RaceModifierDuration = 20;
                        break;
                    case ShipType.CommercialCommunicationsRelay:
                        HasStandardFedBetrayalInfluences = true;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalCivilianFacilities;
                        OnDeath_InfluenceMagnitude = 5;
                        OnDeath_RaceModifierType = MetagameModifierType.SquadronDeploymentSpeed_Penalty_10;
                        OnDeath_RaceModifierDuration = 20;
                        LetsOffEscapePods = false;
                        break;
                    case ShipType.ZeroGravHospital:
                        HasStandardWarInfluences = true;
                        HasStandardFedBetrayalInfluences = true;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalCivilianFacilities;
                        OnDeath_InfluenceMagnitude = 10;
                        break;
                    case ShipType.SurveyPlatform:
                        LetsOffEscapePods = false;
                        // SurveyPlatform only seeds in the FirstEncounter scenario. Immune and
                        // capturable, it is excluded from strong-against calculations and from the
                        // kill-all label.
                        MinHullStrengthMultiplier = 5f;
                        MaxHullStrengthMultiplier = 5f;
                        AllowedSeedingScenarios.Add(ScenarioType.FirstEncounter);
                        IsCapturable = true;
                        ImmuneToAllDamage = true;
                        EnemyPlayersMustStartAtLeastThisFarFromHere = 3000;
                        break;
                    case ShipType.SecurityStation:
                        LetsOffEscapePods = false;
                        // The security station has a nearly nil hull of 0.01 and a tiny influence
                        // penalty.
                        MinHullStrengthMultiplier = 0.01f;
                        MaxHullStrengthMultiplier = 0.01f;
                        OnDeath_InfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                        OnDeath_InfluenceMagnitude = 1;
                        AddedDifficultyForAutoResolve = 10;
                        break;
                    default:
                        break;
                }
                break;
            #endregion
            #region Centerpieces
            #region AFAOrbitalBarracks
            // Uses the MilitaryOrbitalBarracks art under its own text keys. As a damageable
            // outpost it gets the generic outpost kill-all label, and it removes 10 insurgents
            // from the stockpile on death.
            case ShipType.AFAOrbitalBarracks:
                {
                    typeNameForImage = ShipType.MilitaryOrbitalBarracks.ToString();
                    IsOutpostCategory = true;
                    IsNonDeployable = true;
                    IsSkippedForFlockProximityChecks = true;
                    CollisionRadiusMouse = 128;
                    CollisionRadiusShot = 96;
                    Scale = ShipScale.Unique;
                    MinSpeedMultiplier = 0f;
                    MaxSpeedMultiplier = 0f;
                    MinHullStrengthMultiplier = 5.5f;
                    MaxHullStrengthMultiplier = 7;
                    SetShipsPerSquadron(1);
                    NeverHueShifts = true;

                    //pi*2 is one full rotation in one second, so pi*4 is a rotation doubled in two full rotations per second
                    MaxAngularVelocityRadiansPerSecond = 0.6981317f;

                    SpaceJunkBuildupOnDeath = 10;
                    SpaceJunkSizeOnDeath = SpaceJunkSize.Large;

                    OnDeath_RemovesStockpileType = StockpileItemType.AntiFederationInsurgents;
                    OnDeath_RemovesStockpileAmount = 10;
                }
                break;
            #endregion
            #region Meteors
            // Nine meteors take their art from debris data instead of loading ship images. Scale
            // is not set, so they keep the enum default. No space junk is set, so escape pods are
            // turned off after the switch.
            case ShipType.MeteorSmall1:
            case ShipType.MeteorSmall2:
            case ShipType.MeteorMedium1:
            case ShipType.MeteorMedium2:
            case ShipType.MeteorMedium3:
            case ShipType.MeteorMedium4:
            case ShipType.MeteorLarge1:
            case ShipType.MeteorHuge1:
            case ShipType.MeteorHuge2:
                {
                    IsMeteor = true;
                    IsNonDeployable = true;
                    RamsOtherShips = true;
                    IsInvalidForCombatPractice = true;
                    CollisionRadiusMouse = 16;
                    CollisionRadiusShot = 12;
                    MinSpeedMultiplier = 3.5f;
                    MaxSpeedMultiplier = 4.5f;
                    SetShipsPerSquadron(1);
                    DeployTanks = 1;
                    MaxAngularVelocityRadiansPerSecond = 1.25663706f * 1f; //fastest possible turn speed

                    switch (this.Type)
                    {
                        case ShipType.MeteorSmall1:
                            // GetData on the debris type must already hold an image here, because
                            // the meteor branch skips image loading after the switch.
                            UnlitImage = DebrisType.AsteroidSmall1.GetData().Image;
                            MinHullStrengthMultiplier = 1.1f;
                            break;
                        case ShipType.MeteorSmall2:
                            UnlitImage = DebrisType.AsteroidSmall2.GetData().Image;
                            MinHullStrengthMultiplier = 1.1f;
                            break;
                        case ShipType.MeteorMedium1:
                            UnlitImage = DebrisType.AsteroidMedium1.GetData().Image;
                            MinHullStrengthMultiplier = 1.3f;
                            break;
                        case ShipType.MeteorMedium2:
                            UnlitImage = DebrisType.AsteroidMedium2.GetData().Image;
                            MinHullStrengthMultiplier = 1.3f;
                            break;
                        case ShipType.MeteorMedium3:
                            UnlitImage = DebrisType.AsteroidMedium3.GetData().Image;
                            MinHullStrengthMultiplier = 1.3f;
                            break;
                        case ShipType.MeteorMedium4:
                            UnlitImage = DebrisType.AsteroidMedium4.GetData().Image;
                            MinHullStrengthMultiplier = 1.3f;
                            break;
                        case ShipType.MeteorLarge1:
                            UnlitImage = DebrisType.AsteroidLarge1.GetData().Image;
                            MinHullStrengthMultiplier = 1.5f;
                            break;
                        case ShipType.MeteorHuge1:
                            UnlitImage = DebrisType.AsteroidHuge1.GetData().Image;
                            MinHullStrengthMultiplier = 1.7f;
                            break;
                        case ShipType.MeteorHuge2:
                            UnlitImage = DebrisType.AsteroidHuge2.GetData().Image;
                            MinHullStrengthMultiplier = 1.7f; //e2 2.1f, changed from 1.6: 1.6
                            break;
                        default:
                            break;
                    }

                    // The final range is the chosen base times 3, plus 0.1: a small meteor's 1.1
                    // becomes 3.3 to 3.4, and a huge meteor's 1.7 becomes 5.1 to 5.2.
                    MinHullStrengthMultiplier *= 3f;
                    MaxHullStrengthMultiplier = MinHullStrengthMultiplier + 0.1f;
                }
                break;
            #endregion
            #endregion
            default:
                // Every ShipType value needs a case. A new enum member without one makes
                // Initialize throw here, naming the type, before Lookup is complete.
                throw new Exception("ShipTypeData.ctor: no switch case defined for Type '" + this.Type.ToString() + "'!");
        }


        #region after-switch processing
        // This must come before the behavior eligibility and the image loading below, which use
        // MayBeCenterpiece.
        if (IsFlagshipType || IsOutpostCategory)
            MayBeCenterpiece = true;

        // Behaviors below Attacker in the enum are never set here and stay false. Skipping
        // ineligible ones leaves them at false too.
        for (FlockBehaviorType type = FlockBehaviorType.Attacker; type < FlockBehaviorType.Length; type++)
        {
            bool becomesEligible;
            switch (type)
            {
                case FlockBehaviorType.Stationary: becomesEligible = MayBeCenterpiece; break;
                default: becomesEligible = true; break;
            }
            if (!becomesEligible)
                continue;

            BehaviorEligibility[type] = becomesEligible;
        }

        // Only the None case clears shouldShrinkToFit, and it has already returned, so in practice
        // this hinges on ImmuneToAllDamage.
        if (!shouldShrinkToFit || ImmuneToAllDamage)
            IsExcludedFromStrongAgainstCalculations = true; //these ones don't need calculations, as they're really not a big deal to destroy

        // These powerup rules run after the switch, so they override whatever a powerup case set
        // for these three fields.
        if (IsPowerup)
        {
            NeverHueShifts = true; //because they don't get to move
            IsCapturable = true;
            LetsOffEscapePods = false; //would be weird
        }

        #region things that only apply if shrink to fit, to try to reduce the parse time
        if (shouldShrinkToFit)
        {
            // Civilian goodies are the only types that get NeverStopsShots set.
            if (IsCivilianGoodie)
                NeverStopsShots = true; //dealing with only one box vs. ten boxes, so nobody can casually escort the deliveries

            if (TurretWithSeedingFrequency > 0)
                LetsOffEscapePods = false; //don't let turrets let off escape pods

            if (SpaceJunkBuildupOnDeath < 1)
                LetsOffEscapePods = false; //if they don't leave stationary sjunk, don't let them off escape pods

            // Positioning is never set by a case, so it starts at 0 and ends equal to the mouse
            // radius; for example, an interceptor gets 16.
            if (CollisionRadiusPositioning < CollisionRadiusMouse)
                CollisionRadiusPositioning = CollisionRadiusMouse;

            // Writes into the race's shared data, so only one qualifying type per race should
            // exist. A later type in enum order with the same race would replace an earlier one.
            if (RequiresRaceType != RaceType.None && IsFlagshipType && CanOnlyBePlayerShip)
                RequiresRaceType.GetData().ShipForFlagshipDisplay = Type; //put this here, so that it doesn't fire off all the time, and so that it can be immutable

            ShieldRadius = 250;

            // The scale test runs second and wins: a Normal-hull Unique civilian goodie first gets
            // 0.5, then 1.5.
            SelectionRingScale = this.HullGroup == HullGroup.Normal ? 0.5f : 1f;
            if (Scale == ShipScale.Giant || Scale == ShipScale.Unique || Scale == ShipScale.Boss) SelectionRingScale = 1.5f;

            // Copies per image index, firing points first, then drone bay points. Lists that are
            // already empty add nothing.
            for (int i = 0; i < DirectFireOffsets.Count; i++)
            {
                for (int j = 0; j < DirectFireOffsets[i].Count; j++)
                    AddShootablePoint(i, DirectFireOffsets[i][j].X, DirectFireOffsets[i][j].Y);
            }
            for (int i = 0; i < DroneBayOffsets.Count; i++)
            {
                for (int j = 0; j < DroneBayOffsets[i].Count; j++)
                    AddShootablePoint(i, DroneBayOffsets[i][j].X, DroneBayOffsets[i][j].Y);
            }

            if (!NeverRenders)
            {
                // The paths below are joined by plain concatenation, so CurrentDirectory has to
                // end with a folder separator for the expansion and Images paths to resolve.
                string specifiedDir = Configuration.CurrentDirectory;

                string relatedExpansionActualDir = specifiedDir;
                if (RelatedExpansion != Expansion.None)
                {
                    // For example, with an expansion whose enum value is n, the existence checks
                    // look under CurrentDirectory plus Expansions/n/.
                    relatedExpansionActualDir = specifiedDir + "Expansions/" + (int)RelatedExpansion + "/";
                }


                // Meteors already hold their debris image and skip every loader below, including
                // the sprite-sheet checks.
                if (!IsMeteor)
                {
                    if (IsOutpostCategory || IsCivilianGoodie)
                    {
                        // Outposts and civilian goodies load only an unlit image and an optional
                        // damage mask. They get no lit animator, Mode image, prefix, shield or
                        // inactive image, even when MayBeCenterpiece is true.
                        UnlitImage = Game.Instance.LoadImage("Ships/Outposts/" + typeNameForImage, 256, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, RelatedExpansion);
                        // The existence probe builds the full on-disk path itself, adding the
                        // Images folder and the file suffix. The loader gets only the short
                        // relative name plus RelatedExpansion, so both must agree on the folder
                        // layout.
                        if ((File.Exists(relatedExpansionActualDir + "Images/Ships/Outposts/" + typeNameForImage + "_DamageMask_Dict.png")))
                            DamageMask = OtherAnimator.Create("Ships/Outposts/" + typeNameForImage + "_DamageMask", 5, false, 0, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, undercap, unscap, RelatedExpansion, false);
                    }
                    else
                    {
                        
                        // The unlit image is always requested for non-outpost rendered types, with
                        // no existence check; only the sheets and the underlay are optional.
                        UnlitImage = Game.Instance.LoadImage("Ships/Topdown/" + typeNameForImage, 128, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, RelatedExpansion);
                        if ((File.Exists(relatedExpansionActualDir + "Images/Ships/Topdown/" + typeNameForImage + "_Dict.png")))
                            LitAnimatorToCopy = OtherAnimator.Create("Ships/Topdown/" + typeNameForImage, textureRows, loops, fps, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, cap, scap, RelatedExpansion, false);
                        if ((File.Exists(relatedExpansionActualDir + "Images/Ships/Topdown/" + typeNameForImage + "_DamageMask_Dict.png")))
                            DamageMask = OtherAnimator.Create("Ships/Topdown/" + typeNameForImage + "_DamageMask", 5, false, 0, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, undercap, unscap, RelatedExpansion, false);
                        // The Obscura group is the only group that skips the Mode image.
                        if(this.ShipGroup != ShipGroup.Obscura)
                            ModeImage = Game.Instance.LoadImage("Ships/Topdown/" + typeNameForImage + "Mode", 256, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, RelatedExpansion);
                        if ((File.Exists(relatedExpansionActualDir + "Images/Ships/Topdown/" + typeNameForImage + "_SpinningUnderlay.png")))
                            SpinningUnderlayImage = Game.Instance.LoadImage("Ships/Topdown/" + typeNameForImage + "_SpinningUnderlay", 256, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, RelatedExpansion);
                        // Only flagships reach this branch here, because outposts took the other
                        // branch. Obscura types share a single prefix key, and everyone else reads
                        // Ship_Prefix_ plus typeNameForLoca.
                        if (MayBeCenterpiece)
                        {
                            if (this.ShipGroup == ShipGroup.Obscura) ShipNamePrefixAcronym = Language.Current.GetValue("Ship_Prefix_Obscura");
                            else ShipNamePrefixAcronym = Language.Current.GetValue("Ship_Prefix_" + typeNameForLoca);
                            if (MaxShieldStrengthMultiplier > 0)
                                ShieldImage = Game.Instance.LoadImage("Ships/Topdown/" + typeNameForImage + "_Shield", 256, CompressionType.None, TextureWrapMode.Clamp, RelatedExpansion);
                        }
                        // Loads lightspeed and shadow images only for player-only racial
                        // flagships, the same set registered as the race's display ship above.
                        if (IsFlagshipType && RequiresRaceType != RaceType.None && CanOnlyBePlayerShip)
                        {
                            LightspeedImage = Game.Instance.LoadImage("Ships/Topdown/" + typeNameForImage + "_Lightspeed", 128, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, RelatedExpansion);
                            ShadowImage = Game.Instance.LoadImage("Ships/Topdown/" + typeNameForImage + "_Shadow", 128, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, RelatedExpansion);
                        }
                        // Powerups that die when claimed reuse the unlit image as their inactive
                        // look. The others need an extra image named with Inactive appended to the
                        // type name.
                        if (IsPowerup)
                        {
                            if (DiesWhenClaimed)
                                InactiveImage = UnlitImage;
                            else
                                InactiveImage = Game.Instance.LoadImage("Ships/Topdown/" + typeNameForImage + "Inactive", 48, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, RelatedExpansion);
                        }
                    }
                }
            }
            // Text is set after images and before the kill-all override, so the None case, which
            // returned earlier, never reaches it.
            SetText();

            // Immune and never-rendered types keep whatever label their case set. Otherwise
            // flagships take the flagship label and outposts the outpost label, replacing case-set
            // labels such as PirateBullhead's.
            if (!NeverRenders && !this.ImmuneToAllDamage)
            {
                if (IsFlagshipType)
                    IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_Flagship");
                else if (IsOutpostCategory)
                    IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_Outpost");
                else if (this.MayBeCenterpiece)
                    IsConsideredMainEnemyShipForKillAllPurposes = Language.Current.GetValue("MainEnemyShip_Centerpiece");
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region operations
    /// <summary>
    /// Reads four localized strings keyed by typeNameForLoca. Because DescriptionLong is rebuilt
    /// from DescriptionShort on every call, repeated calls through ReloadText do not pile up
    /// modifier text.
    /// </summary>
    private void SetText()
    {
        if (!NeverRenders)
        {
            Name = Language.Current.GetValue("Ship_Name_" + typeNameForLoca);
            DescriptionShort = Language.Current.GetValue("Ship_Description_" + typeNameForLoca);
            // The special note is optional, unlike the name and short description, which use
            // GetValue.
            SpecialNote = Language.Current.GetValueIfExists("Ship_SpecialNote_" + typeNameForLoca);
            // Powerups get the PowerupInfo text appended to the short description, and so to the
            // long one as well.
            if (IsPowerup)
                DescriptionShort += Language.Current.GetValue("PowerupInfo");
            
            // Each inherent modifier then gets a chance to extend the long description, in list
            // order; duplicated modifiers get one chance per entry.
            DescriptionLong = DescriptionShort;
            foreach (ShipModifierType mod in InherentModifiers)
                mod.GetData().OptionallyAddToShipDescription(ref DescriptionLong);
        }
    }

    /// <summary>
    /// Refreshes text for every built entry after a language change. Null slots are skipped, so
    /// calling it before Initialize finishes is harmless.
    /// </summary>
    public static void ReloadText()
    {
        for (int i = 0; i < Lookup.Length; i++)
        {
            ShipTypeData data = Lookup[i];
            if (data != null)
                data.SetText();
        }
    }

    /// <summary>
    /// Assigns rather than appends, so a second call would replace the first. A missing pattern
    /// entry leaves the field as it was, null in the cases shown.
    /// </summary>
    private void AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern )
    {
        // The cast relies on ParticlePatternData.Lookup being indexed by the ParticlePattern
        // integer value.
        ParticlePatternData data = ParticlePatternData.Lookup[(int)Pattern];
        if ( data == null )
            return; //not running a pack that has particles

        OnMovementNonSimEffectSpawningProfiles = data.PerFrameNonSimEffectSpawningProfiles;
    }

    /// <summary>
    /// Grows the outer list with empty lists until ImageIndex exists. On an empty list, index 2
    /// adds three lists and the point goes into the third.
    /// </summary>
    private void AddFiringPoint(int ImageIndex, int OffsetX, int OffsetY)
    {
        while (DirectFireOffsets.Count <= ImageIndex)
            DirectFireOffsets.Add(new List<ZenmevelPoint>());

        DirectFireOffsets[ImageIndex].Add(ZenmevelPoint.Create(OffsetX, OffsetY));
    }
    /// <summary>
    /// Same growth rule as AddFiringPoint, for drone bay points.
    /// </summary>
    private void AddDroneBayPoint(int ImageIndex, int OffsetX, int OffsetY)
    {
        while (DroneBayOffsets.Count <= ImageIndex)
            DroneBayOffsets.Add(new List<ZenmevelPoint>());

        DroneBayOffsets[ImageIndex].Add(ZenmevelPoint.Create(OffsetX, OffsetY));
    }

    /// <summary>
    /// Called only from the post-switch copy; padding keeps ShootableOffsets indexed like the lists
    /// it copies from.
    /// </summary>
    private void AddShootablePoint(int ImageIndex, int OffsetX, int OffsetY)
    {
        while (ShootableOffsets.Count <= ImageIndex)
            ShootableOffsets.Add(new List<ZenmevelPoint>());

        ShootableOffsets[ImageIndex].Add(ZenmevelPoint.Create(OffsetX, OffsetY));
    }

    /// <summary>
    /// Must run after ParticlePatternData has loaded the explosion patterns, because those entries
    /// are read without a null check and a missing one throws.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        // Each scale gets a reference to its pattern's death-effect list. Giant, Unique and Boss
        // share one list, so they share one explosion.
        OnDeathParticles[ShipScale.Small] = ParticlePatternData.Lookup[(int)ParticlePattern.ExplosionShipSmall].OnDeathNonSimEffectSpawningProfiles;
        OnDeathParticles[ShipScale.Medium] = ParticlePatternData.Lookup[(int)ParticlePattern.ExplosionShipMedium].OnDeathNonSimEffectSpawningProfiles;
        OnDeathParticles[ShipScale.Large] = ParticlePatternData.Lookup[(int)ParticlePattern.ExplosionShipLarge].OnDeathNonSimEffectSpawningProfiles;
        OnDeathParticles[ShipScale.Giant] = ParticlePatternData.Lookup[(int)ParticlePattern.ExplosionShipGiant].OnDeathNonSimEffectSpawningProfiles;
        OnDeathParticles[ShipScale.Unique] = ParticlePatternData.Lookup[(int)ParticlePattern.ExplosionShipGiant].OnDeathNonSimEffectSpawningProfiles;
        OnDeathParticles[ShipScale.Boss] = ParticlePatternData.Lookup[(int)ParticlePattern.ExplosionShipGiant].OnDeathNonSimEffectSpawningProfiles;

        // Constructs every type in enum order, including None. Constructors can read earlier
        // entries, but not later ones, which are still null.
        for (ShipType type = ShipType.None; type < ShipType.Length; type++)
        {
            ShipTypeData data = new ShipTypeData(type);
            Lookup[(int)type] = data;
            // The type stays in Lookup even when its expansion is disabled; only the three filter
            // lists skip it.
            if (!World.Instance.GetIsExpansionEnabled(data.RelatedExpansion))
                continue;

            if ( data.IsDefensiveGoodie )
                DefensiveGoodieTypes.Add( data );
            if ( data.IsCivilianGoodie )
                CivilianGoodieTypes.Add( data );
            if ( data.CanPlayerGetTheseThroughRandomDrops )
                RandomDropsForPlayer.Add( data );
        }
    }

    /// <summary>
    /// Can be called to preload a single ship's images outside of normal mechanisms to run in a background thread, for example
    /// </summary>
    public void PreloadAllImages()
    {
        // Each image is checked for null first, since many types never load some of them;
        // DamageMask and LitAnimatorToCopy preload their whole sheets.
        if (UnlitImage != null)
            UnlitImage.CheckIfNeedsToLoad();
        if (InactiveImage != null)
            InactiveImage.CheckIfNeedsToLoad();
        if (ModeImage != null)
            ModeImage.CheckIfNeedsToLoad();
        if (SpinningUnderlayImage != null)
            SpinningUnderlayImage.CheckIfNeedsToLoad();
        if (LitAnimatorToCopy != null)
            LitAnimatorToCopy.PreloadAllImages();
        if (DamageMask != null)
            DamageMask.PreloadAllImages();
        if (ShadowImage != null)
            ShadowImage.CheckIfNeedsToLoad();
        if (LightspeedImage != null)
            LightspeedImage.CheckIfNeedsToLoad();

    }

    #endregion

    #region Simple internal helper methods
    /// <summary>
    /// The single setter for BaseShipsPerSquadron used by every case that sets squadron size.
    /// </summary>
    private void SetShipsPerSquadron(int ValueForAll)
    {
        BaseShipsPerSquadron = ValueForAll;
    }
    /// <summary>
    /// Returns a blocking reason, or Unknown when nothing blocks the sale. Checks run in order:
    /// docked home fleet, a repeated earlier docking failure, presence in the home fleet, then a
    /// repeated earlier fleet failure.
    /// </summary>
    public AbilityUseResultType GetCanBeSold(AbilityUseResult Result)
    {
        // A null docked node means the home fleet is not docked anywhere, which blocks the sale
        // before any fleet check.
        if (World.Instance.GetHomeFleetDockedNode(false, true) == null)
            return AbilityUseResultType.HomeFleetNotDocked;
        // An earlier result passed in from another process that already failed on docking is
        // repeated rather than re-evaluated.
        if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.HomeFleetNotDocked)
            return AbilityUseResultType.HomeFleetNotDocked; //to prevent trying to purchase several in a row with a high ftl ship requirement

        // The ship must be among World.Instance.OtherPlayerShips to be sold.
        if (!World.Instance.OtherPlayerShips.Contains(Type))
            return AbilityUseResultType.ShipIsNotInHomeFleet;
        if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ShipIsNotInHomeFleet)
            return AbilityUseResultType.ShipIsNotInHomeFleet; //to prevent trying to purchase several in a row

        // Unknown stands for no blocking reason here.
        return AbilityUseResultType.Unknown;
    }
    /// <summary>
    /// Counts slots four to nine by kind and prefixes the three starting ability names. With the
    /// class defaults this gives MiniGun, EnergyBlaster and GravityLance names and then 2x, 2x and
    /// 2x. The Thoraxian player version gives 4x, 1x and 1x.
    /// </summary>
    public string GetAbilitiesString()
    {
        int offensiveCount = 0, operationCount = 0, specialtyCount = 0;

        // Each switch adds one to exactly one counter; a slot holding any other ability type is
        // not counted.
        switch (AbilityType4)
        {
            case PlayerFlagshipAbilityType.Offensive: offensiveCount++; break;
            case PlayerFlagshipAbilityType.Operations: operationCount++; break;
            case PlayerFlagshipAbilityType.Specialty: specialtyCount++; break;
        }
        switch (AbilityType5)
        {
            case PlayerFlagshipAbilityType.Offensive: offensiveCount++; break;
            case PlayerFlagshipAbilityType.Operations: operationCount++; break;
            case PlayerFlagshipAbilityType.Specialty: specialtyCount++; break;
        }
        switch (AbilityType6)
        {
            case PlayerFlagshipAbilityType.Offensive: offensiveCount++; break;
            case PlayerFlagshipAbilityType.Operations: operationCount++; break;
            case PlayerFlagshipAbilityType.Specialty: specialtyCount++; break;
        }
        switch (AbilityType7)
        {
            case PlayerFlagshipAbilityType.Offensive: offensiveCount++; break;
            case PlayerFlagshipAbilityType.Operations: operationCount++; break;
            case PlayerFlagshipAbilityType.Specialty: specialtyCount++; break;
        }
        switch (AbilityType8)
        {
            case PlayerFlagshipAbilityType.Offensive: offensiveCount++; break;
            case PlayerFlagshipAbilityType.Operations: operationCount++; break;
            case PlayerFlagshipAbilityType.Specialty: specialtyCount++; break;
        }
        switch (AbilityType9)
        {
            case PlayerFlagshipAbilityType.Offensive: offensiveCount++; break;
            case PlayerFlagshipAbilityType.Operations: operationCount++; break;
            case PlayerFlagshipAbilityType.Specialty: specialtyCount++; break;
        }
        // The bracketed color tags start each of the two lines the string adds; the offensive
        // count is labelled with the direct-fire weapon text key.
        return "\n[#ffee9c]" + StartingAbility1.GetData().Name + ", " + StartingAbility2.GetData().Name + ", " + StartingAbility3.GetData().Name
            + "\n[#999999]" + offensiveCount + "x " + Language.Current.GetValue( "Name_FlagshipAbility_DirectFireWeapon" )
            + ", " + operationCount + "x " + Language.Current.GetValue("Name_FlagshipAbility_Operations")
            + ", " + specialtyCount + "x " + Language.Current.GetValue("Name_FlagshipAbility_Specialty");
    }
    /// <summary>
    /// Every type returns a price of 0.
    /// </summary>
    public int GetSalePrice()
    {
        return 0;
    }
    /// <summary>
    /// Returns HomeFleetNotDocked when the fleet is not docked now, or when a foreign earlier
    /// result already said so; otherwise Unknown, meaning nothing blocks the purchase.
    /// </summary>
    public AbilityUseResultType GetCanBeBought(AbilityUseResult Result)
    {
        if (World.Instance.GetHomeFleetDockedNode(false, true) == null)
            return AbilityUseResultType.HomeFleetNotDocked;
        if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.HomeFleetNotDocked)
            return AbilityUseResultType.HomeFleetNotDocked; //to prevent trying to purchase several in a row with a high ftl ship requirement

        int salePrice = GetSalePrice();
        return AbilityUseResultType.Unknown;
    }
    /// <summary>
    /// The base strafing time times the balance multiplier. For example, an interceptor gives 1 × 1
    /// = 1 second, KamichiInterceptor gives about 0.333, and a multiplier of 1.5 would turn 2
    /// seconds into 3.
    /// </summary>
    public float GetEffectiveStrafingTime()
    {
        return StrafingTime * FromBalanceMod_StrafingTimeMultiplier;
    }
    #endregion
}
