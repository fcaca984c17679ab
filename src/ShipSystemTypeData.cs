/*
 * Builds one record of combat and ability settings for each ShipSystemType, and turns those
 * settings into attack power, range, shot speed, fire rate and DPS for a given ship, design and
 * side. Initialize fills the static Lookup array once by running the constructor for every enum
 * value from None up to Length. The constructor first sets per-type values through nested switches
 * on Type. It then runs a shared post-pass that derives defaults, rewrites categories, loads
 * localized text and icons, and finally halves fire rate and doubles attack. The Get methods read
 * these fields together with ship, design, race, tech and world state, and GetDPS chains attack
 * power, fire rate, salvo size and ApplyShipSpecificMultipliersToAttackPower.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Important note:  this is an enormous hard-coded blob that sets up a lot data for our ingame
/// ship systems.
/// </summary>
public class ShipSystemTypeData
{

    /// <summary>
    /// Holds the enum value this record was built for, which is also its index in Lookup. Several
    /// string lookups are built from its name: bullet patterns, localization keys and the ability
    /// icon path. Renaming an enum member therefore changes which assets and patterns resolve.
    /// </summary>
    public readonly ShipSystemType Type;
    /// <summary>
    /// Stays empty for None and Length, because the post-pass that reads the localized name is
    /// skipped for them. For every other type it is read from the language table using EnumString,
    /// which the spy probe cases replace with a shared key.
    /// </summary>
    public readonly string Name = "";
    /// <summary>
    /// Starts as Weapon in the constructor and can be rewritten twice more: by the per-type switch,
    /// and then by the post-pass. The post-pass forces Weapon for any system that has a ShotType
    /// and is not player-directed, and otherwise forces DroneBay for a system that deploys drones.
    /// </summary>
    public readonly ShipSystemCategory Category;
    public readonly Expansion AssociatedExpansion;
    /// <summary>
    /// Loaded in the post-pass only when FlagshipAbilityType is not None, from a path built from
    /// the type name; for other systems it is left unassigned.
    /// </summary>
    public readonly GameImage SpecialAbilityIcon;
    /// <summary>
    /// Read from the language table only for flagship abilities and player-directed weapons, using
    /// the full Type name rather than EnumString; otherwise it stays empty.
    /// </summary>
    public readonly string SpecialAbilityDescription = "";
    public readonly string Abbreviation = "";
    /// <summary>
    /// None by default. In the post-pass a non-None ShotType relabels the system as a Weapon unless
    /// it is player-directed, and its data decides the homing and instant-fire rules.
    /// </summary>
    public readonly ShotType ShotType = ShotType.None;
    /// <summary>
    /// Defaults to -1, and cases set counts such as 5 for the gigacannon. GetDPS compares this
    /// against 1, so a one-charge system's DPS leaves out the fire-rate factor. The missile shield
    /// multiplies the 200 of its base case by 10 to get 2000.
    /// </summary>
    public readonly int BaseMaxAmmunition = -1;
    /// <summary>
    /// Shots fired per salvo, and the factor GetDPS multiplies by. The post-pass logs a warning
    /// when attack is above 0 but this is 0 or less. Cases that add angle tables set it to the same
    /// length.
    /// </summary>
    public readonly int NumberOfShotsPerSalvo;
    /// <summary>
    /// When not None, the post-pass resets ShotSpeedMultiplier to 1 and, if there is no ShotType,
    /// relabels the system as a DroneBay.
    /// </summary>
    public readonly ShipType CanDeployDroneOfType = ShipType.None;
    public readonly int MaxDroneCapacity;
    /// <summary>
    /// Only the stunner case sets this, to 10 turns.
    /// </summary>
    public readonly int DisablesAllTargetSystemsForTurns = 0;
    /// <summary>
    /// Formation and behaviour for deployed drones. Cases that deploy drones either keep these
    /// defaults or set both together.
    /// </summary>
    public readonly FlockFormationType DeployDrone_Formation = FlockFormationType.FollowTheLeader;
    public readonly FlockBehaviorType DeployDrone_Behavior = FlockBehaviorType.Attacker;
    /// <summary>
    /// With a known target, GetDPS counts one shot instead of the whole salvo when this is set.
    /// </summary>
    public readonly bool FiresAtMostOneShotPerTarget;
    /// <summary>
    /// Makes ApplyShipSpecificMultipliersToAttackPower raise damage to at least the target's
    /// current shield strength.
    /// </summary>
    public readonly bool KillsShieldsIfHitsThem;
    public readonly bool IgnoresShields;    
    /// <summary>
    /// Applied only while the target's shield strength is above 0. The value 1 is skipped outright.
    /// </summary>
    public readonly float DamageMultiplierVsShields = 1f;
    /// <summary>
    /// Applied only once the target's shield strength is 0 or less, so at most one of the two
    /// surface multipliers touches a given call.
    /// </summary>
    public readonly float DamageMultiplierVsHull = 1f;

    /// <summary>
    /// Null until a Set call. The post-pass gives drone bays a fallback and logs a displayed
    /// warning for any other system still null. A call with a single empty name leaves a one-entry
    /// array, which does not trigger the warning.
    /// </summary>
    public string[] PlayerSystemUseSounds = null;
    /// <summary>
    /// No case in this constructor calls SetEnemySystemUseSounds, so this stays null unless it is
    /// set after construction.
    /// </summary>
    public string[] EnemySystemUseSounds = null;
    /// <summary>
    /// Raw per-type value. The post-pass zeroes it for categories other than Weapon and
    /// PlayerDirectedWeapon and then doubles it. GetAttackPower starts from 1800 times the result.
    /// </summary>
    public float AttackMultiplier = 1.0f;
    /// <summary>
    /// Raw per-type value that the post-pass halves. GetWeaponFireRate returns 2 times the result,
    /// so a case value of 1 ends as a rate of 1.0.
    /// </summary>
    public float FireRateMultiplier = 1.0f;
    /// <summary>
    /// One magnitude per shot, matched by index to the salvo. The cases in this constructor change
    /// this array and NumberOfShotsPerSalvo together, for example {-800, 800} with two shots, or
    /// null with one shot.
    /// </summary>
    public readonly float[] ShotSineMagnitude = null;
    /// <summary>
    /// The range used for bullet lifespan, display and hit checks. It is also the fallback the
    /// post-pass copies into the two ranges below when they are left at None.
    /// </summary>
    public readonly WeaponRange RangeLiteral;
    /// <summary>
    /// Returned by GetRelevantWeaponRange for deciding when to fire and for finding targets. The
    /// laser pod sets 1000 while its literal range stays 1400.
    /// </summary>
    public readonly WeaponRange RangeDoNotFireUntil = WeaponRange.None;
    /// <summary>
    /// Returned by GetRelevantWeaponRange for chase logic, so a ship can close in further than its
    /// literal range before firing.
    /// </summary>
    public readonly WeaponRange RangeChasesUntilWithin = WeaponRange.None;
    /// <summary>
    /// Angle per shot index. Cases list a centre shot followed by mirrored pairs, such as {0, 30,
    /// -30} for three shots.
    /// </summary>
    public readonly int[] ForcedAngleOffsetDegreesByShotIndex = null;
    /// <summary>
    /// A value of 0 or less makes the post-pass force ShotSpeedMultiplier to 1. A value above 1 on
    /// a player ability or player-directed weapon is logged as a warning.
    /// </summary>
    public readonly float RangeToLiveMultiplier = 1f;
    /// <summary>
    /// Defaults to 15. The pattern-driven crawler, boss and barrier cases raise it to 1000 or 1500
    /// together with a large RangeToLiveMultiplier.
    /// </summary>
    public readonly float TimeToLive = 15f;
    public readonly bool DestroysDebrisOnContact = false;
    /// <summary>
    /// Zero by default. Explosive variants set 0.01, disruptors and bombs set 1, and the nuke sets
    /// 2.
    /// </summary>
    public readonly float DamageThroughShieldsMultiplier = 0f;
    public readonly bool HitsAllIntersectingTargets = false;
    /// <summary>
    /// Pairs with BurstAngles in the burst cases. The mega variant divides it by 5, turning 0.8
    /// into 0.16.
    /// </summary>
    public readonly float TimeUntilBurstPattern = 0f;
    /// <summary>
    /// Angles used after the burst delay. The large bursts list 17 angles with 17 shots, and the
    /// mega variant generates its table in a loop.
    /// </summary>
    public readonly int[] BurstAngles = null;
    public readonly bool IsNotStoppedByDebris = false;
    /// <summary>
    /// Modifiers built with a turn duration and added by cases. Each instance owns its own list, so
    /// adding to one type never affects another.
    /// </summary>
    public readonly List<TemporaryShipModifierEntry> OnHitTemporaryModifiers = new List<TemporaryShipModifierEntry>();
    /// <summary>
    /// Combat-wide modifiers applied on use rather than on hit; only ability cases add to this
    /// list.
    /// </summary>
    public readonly List<TemporaryCombatModifierEntry> OnUseTemporaryCombatModifiers = new List<TemporaryCombatModifierEntry>();
    public readonly bool InterceptsOtherShots = false;
    public readonly DamageType DamageType = DamageType.None;
    public readonly bool FiresFromAnyRange = false;
    public readonly bool FiresSalvoSequentially = false;
    /// <summary>
    /// Defaults to a very large year and no case lowers it.
    /// </summary>
    public readonly int FlagshipAbilityMaxYearForUnlock = 10000000;
    /// <summary>
    /// Zero unless an ability sets its unlock year, for example 9 for the nuke or 18 for the
    /// gravity missile.
    /// </summary>
    public readonly int FlagshipAbilityMinYearForUnlock = 0;
    /// <summary>
    /// Area-of-effect size set by bombs, zappers and AOE turrets, for example 100 for the
    /// stickybomb and 1200 for the stunner.
    /// </summary>
    public readonly int ShotAreaOfEffect = 0;
    public readonly float ShotSticksForSeconds = 0f;    
    /// <summary>
    /// Writable and 0 by default. In the post-pass, values above 1 are adjusted, some systems are
    /// reset to 1, and a warning is logged if attack is above 0 while this is still 0 or less.
    /// GetShotSpeed starts from 150 times this value.
    /// </summary>
    public float ShotSpeedMultiplier = 0f;
    public readonly bool ShotsDestroyOtherShots = false;
    public readonly bool DoesNotDrawRangeCircle = false;
    public readonly bool TargetsHighestHealthTarget = false;
    public readonly bool TargetsCenterpiecesFirst = false;
    public readonly bool TargetsUnshieldedFlagshipsFirst = false;
    public readonly bool TargetsShieldedFlagshipsFirst = false;
    public readonly bool IsLockOnWeapon = false;
    public readonly bool AOEHitsFriendlyTargets = false;
    public readonly bool DestroysParentShipOnUse = false;
    public readonly bool TargetsAlliedDrones = false;
    public readonly bool TargetsMustHaveLessThanFullHealth = false;
    /// <summary>
    /// Derived in the post-pass from the cone width when no case set it. For a cone 90 degrees wide
    /// it becomes 360 - 45 = 315.
    /// </summary>
    public readonly int LimitedAngleConeStartDegrees = 0;
    /// <summary>
    /// Left at the enum default unless a turret or beam case sets it. The post-pass reads its
    /// AngularWidthDegrees to derive the start angle.
    /// </summary>
    public readonly FiringCone Cone;
    public readonly List<ShipType> AppliesToShipTypes = new List<ShipType>();
    /// <summary>
    /// Scales the system applies to. The stunner adds Small and Medium, and the slowing field adds
    /// Small, Medium and Large.
    /// </summary>
    public readonly List<ShipScale> AppliesToShipScales = new List<ShipScale>();
    /// <summary>
    /// ApplyShipSpecificMultipliersToAttackPower returns 0 for targets whose scale compares below
    /// this value. The Small default allows every scale from Small up.
    /// </summary>
    public ShipScale CanOnlyTargetShipsOfScaleAndUp = ShipScale.Small;
    /// <summary>
    /// Targets whose scale compares above this value get 0 damage. The Boss default lets everything
    /// through, and the anti-swarm lasers lower it to Small.
    /// </summary>
    public ShipScale CanOnlyTargetShipsOfScaleAndDown = ShipScale.Boss;
    /// <summary>
    /// Like the limit above, but ships that can only be the player's are exempt. The deck weapons
    /// set Medium.
    /// </summary>
    public ShipScale CanOnlyHitScaleAndDownExceptPlayer = ShipScale.Boss;
    /// <summary>
    /// None for ordinary weapons. Any other value turns on intercept courses, the description and
    /// icon lookups, and the difficulty damage factor in ApplyShipSpecificMultipliersToAttackPower.
    /// </summary>
    public readonly PlayerFlagshipAbilityType FlagshipAbilityType;
    /// <summary>
    /// Pattern tier stored in the General array. Boss and enemy cases fill the Below70Health and
    /// Below40Health arrays with their mid and low patterns.
    /// </summary>
    public readonly BulletPattern[] SpecialBulletPatterns_General = null;
    public readonly BulletPattern[] SpecialBulletPatterns_Below70Health = null;
    public readonly BulletPattern[] SpecialBulletPatterns_Below40Health = null;
    /// <summary>
    /// The attack spy probes set this to false. The wander probes instead set
    /// CanOnlyFireWhenInWandererMode.
    /// </summary>
    public readonly bool CanFireInWandererMode = true;
    public readonly bool CanOnlyFireWhenInWandererMode = false;
    /// <summary>
    /// Charge turns for abilities: 10 for most operations, 5 for OperationZero and several
    /// abilities, 0 for direct-fire offensive ones.
    /// </summary>
    public readonly int OverrideWeaponChargeTurns = 0;
    public readonly bool RequiresGravityWell = false;
    public readonly bool IsDisabledDuringDuels = false;
    /// <summary>
    /// Marks the system as usable by champions. Their damage and reload scaling comes from the two
    /// multipliers below.
    /// </summary>
    public readonly bool IsValidChampionAbility = false;
    /// <summary>
    /// Applied by GetAttackPower to every call that is not for the player ship. The default of 1
    /// leaves attack unchanged.
    /// </summary>
    public readonly float ChampionDamageMultiplier = 1f;
    /// <summary>
    /// Applied by GetWeaponFireRate to live ships other than the combat's player ship. For example,
    /// 0.125 for eject garbage.
    /// </summary>
    public readonly float ChampionReloadMultiplier = 1f;
    public readonly float DamageMultiplierVsPlayer = 1f;
    public readonly bool AppliesOnlyToOwnSide = false;
    public readonly bool AppliesOnlyToOwnAndAlliedSides = false;
    public readonly bool AppliesOnlyToSidesUserIsHostileTowards = false;
    public readonly bool AppliesOnlyToSelf = false;
    public readonly bool DoesNotApplyToSelf = false;
    public readonly bool OnlyTargetsNearestFlagship = false;
    public readonly bool ShotIsNotStoppedByHitting = false;
    public readonly bool DoesEnvironmentalDamage = false;
    public readonly bool DoesNotApplyToCenterpieces = false;
    public readonly bool OnlyAppliesToCenterpieces = false;
    public readonly ShipSystemType AddsWeaponType = ShipSystemType.None;
    public readonly bool IsDumbfire = false;
    public readonly bool OnlyFiresOnDeath = false;
    public readonly InfluenceFactorType OnKill_InfluenceTypeIfCausedByPlayer;
    public readonly int OnKill_InfluenceAmountIfCausedByPlayer = 0;
    public readonly bool RestoresAllShieldsToAffectedTargets = false;
    public readonly bool CanShotsCalculateInterceptCourses = false;
    /// <summary>
    /// When set, GetAttackRange returns the raw range, floored, before any ship, difficulty,
    /// power-level or tech multiplier.
    /// </summary>
    public readonly bool RangeIsStrict = false;
    public readonly bool DoesReclamationDamage = false;
    public readonly bool DoesShieldRamLogic = false;
    public readonly bool CanFireAtCloakedTargets = false;

    /// <summary>
    /// Sets every per-type value in one switch on Type, then runs a shared post-pass unless the
    /// type is None or Length. The post-pass depends on the values the switch left behind, so a new
    /// case only needs the fields that differ from the defaults. Ranges, category, shot speed and
    /// text are derived from those. Multipliers written in the cases are raw: the last two lines of
    /// the post-pass halve FireRateMultiplier and double AttackMultiplier for every valid type.
    /// </summary>
    public ShipSystemTypeData(ShipSystemType Type)
    {
        this.Type = Type;
        // Default category. Non-weapon cases overwrite it, and the post-pass can overwrite it
        // again based on ShotType and drone type.
        this.Category = ShipSystemCategory.Weapon;
        // Key fragment for the localized name. It matches the enum name except for spy probes,
        // which swap in a shared key so that every race's probe uses one name string.
        string EnumString = Type.ToString();
        // Gates the whole post-pass, not just logging. When it is false, range fallbacks, Name,
        // icon loading and the final attack and fire-rate scaling are all skipped.
        bool LogInvalids = true;
        switch (this.Type)
        {
            default:
                // Every enum value between None and Length needs a case here. Initialize
                // constructs all of them, and this exception would stop it partway.
                throw new Exception("ShipSystemTypeData.ctor: no switch case defined for Type '" + Type.ToString() + "'!");

            case ShipSystemType.None:
            case ShipSystemType.Length:
                //NOTE: doesn't log invalids for these, as they are by definition invalid
                LogInvalids = false;
                break;


            //-------------------------
            //---PLAYER-DIRECTED----
            //-------------------------
            case ShipSystemType.PlayerDirected_Spreadshot:
                // Spreadshot's half attack becomes 1.0 after the post-pass doubles it, so
                // GetAttackPower starts from 1800 per pellet before modifiers. Its fire rate of 1
                // halves to 0.5, so GetWeaponFireRate returns 2 × 0.5 = 1.
                this.Category = ShipSystemCategory.PlayerDirectedWeapon;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                this.ShotType = ShotType.BulletDouble;
                this.DamageType = global::DamageType.Flak;

                this.AttackMultiplier = 0.5f;
                this.FireRateMultiplier = 1f;
                // Because this is a player-directed weapon with a speed above 1, the post-pass
                // doubles 22 to 44 and then passes it through Mat.AdjustSeverityAround1Float.
                this.ShotSpeedMultiplier = 22f;
                this.RangeLiteral = WeaponRange._800;
                this.NumberOfShotsPerSalvo = 19;
                this.CanShotsCalculateInterceptCourses = true;

                // A centre shot followed by mirrored pairs: index 0 flies at the aim angle and
                // each later pair widens the fan equally on both sides.
                this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 
                    0, 
                    -2, 2, 
                    -4, 4, 
                    -6, 6,
                    -10, 10,
                    -12, 12, 
                    -16, 16,
                    -20, 20,
                    -24, 24,
                    -30, 30,
                    -32, 32,
                    -34, 34,
                    -38, 38,
                    -40, 40
                };
                this.SetPlayerSystemUseSounds("ExplosivePop1", "ExplosivePop2");                
                switch (this.Type)
                {
                    
                    case ShipSystemType.PlayerDirected_Spreadshot:
                        break;
                    
                }
                break;

            // The player minigun and its secondary-ship variant share this base. The inner switch
            // then overrides range, attack, category and sounds per type, so the values above are
            // only defaults for both.
            case ShipSystemType.PlayerDirected_Minigun:
            case ShipSystemType.Operation_Minigun_SecondaryShips:
                this.Category = ShipSystemCategory.PlayerDirectedWeapon;
                this.ShotType = ShotType.BulletDouble;
                this.DamageType = global::DamageType.Ballistic;

                this.AttackMultiplier = 1f;
                this.FireRateMultiplier = 12f;
                this.RangeLiteral = WeaponRange._1200;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 20f;
                this.CanShotsCalculateInterceptCourses = true;
                switch (this.Type)
                {
                    
                    case ShipSystemType.PlayerDirected_Minigun:                        
                        // Minigun attack of 1.5 doubles to 3.0, giving 5400 base attack per shot.
                        // Fire rate 12 halves to 6, so GetWeaponFireRate returns 12.
                        this.RangeLiteral = WeaponRange._1400;
                        this.AttackMultiplier = 1.5f;
                        this.FlagshipAbilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                        this.SetPlayerSystemUseSounds("BulletDull1", "BulletDull2", "BulletDull3", "BulletDull4");
                        break;
                            
                    case ShipSystemType.Operation_Minigun_SecondaryShips:
                        //even though we're not doing this as a DroneBay, targets DOES include this
                        //because this system has an extra secondaryshipweapon bay, even though we're
                        //just using the actions for a player directed weapon
                        this.Category = ShipSystemCategory.Weapon;
                        // 1/12 becomes 1/6 after doubling, so each secondary-ship shot starts at
                        // 1800 / 6 = 300 attack. The secondary gravity lance below uses the same
                        // value.
                        this.AttackMultiplier = 1f/12f;
                        // A single empty name keeps PlayerSystemUseSounds non-null. The post-pass
                        // therefore neither assigns a fallback nor logs the sounds as missing.
                        this.SetPlayerSystemUseSounds("");
                        break;
                    
                }
                break;

            // Leaves Category at the constructor default of Weapon and sets no flagship ability.
            // It therefore sets its own intercept-course flag below instead of getting it from the
            // player-ability rule.
            case ShipSystemType.Operation_Singleshot_SecondaryShips:
                this.ShotType = ShotType.BulletSingle;
                this.DamageType = global::DamageType.Ballistic;

                this.AttackMultiplier = 2f/3f;
                this.FireRateMultiplier = 1f;
                this.RangeLiteral = WeaponRange._1200;
                this.NumberOfShotsPerSalvo = 1;
                this.SetPlayerSystemUseSounds("");
                this.ShotSpeedMultiplier = 15f;
                //even though we're not doing this as a DroneBay, targets DOES include this
                //because this system has an extra secondaryshipweapon bay, even though we're
                //just using the actions for a player directed weapon
                this.CanShotsCalculateInterceptCourses = true;
                break;

            // Player-directed, so besides the flags set here the post-pass also sets
            // DestroysDebrisOnContact and computes intercept courses.
            case ShipSystemType.PlayerDirected_ArmorPiercing:
                this.Category = ShipSystemCategory.PlayerDirectedWeapon;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                this.ShotType = ShotType.Piercing;
                this.DamageType = global::DamageType.Piercing;

                this.AttackMultiplier = 1f;
                this.FireRateMultiplier = 2.5f;
                this.ShotSpeedMultiplier = 18f;
                this.RangeLiteral = WeaponRange._1400;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotsDestroyOtherShots = true;
                this.IsNotStoppedByDebris = true;
                this.ShotIsNotStoppedByHitting = true;
                this.CanShotsCalculateInterceptCourses = true;
                this.SetPlayerSystemUseSounds("ExplosivePop1", "ExplosivePop2");
                break;

            case ShipSystemType.PlayerDirected_EnergyBlaster:
                this.Category = ShipSystemCategory.PlayerDirectedWeapon;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                // 7/6 doubles to 7/3, so base attack is 1800 × 7/3 = 4200. Against a target whose
                // shield strength is above 0, ApplyShipSpecificMultipliersToAttackPower then
                // multiplies that by the 4 set below.
                this.AttackMultiplier = 1f * 7f/6f;
                this.FireRateMultiplier = 5f;
                this.RangeLiteral = WeaponRange._1400;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 17f;
                this.DestroysDebrisOnContact = true;
                this.CanShotsCalculateInterceptCourses = true;
                this.TargetsShieldedFlagshipsFirst = true;

                this.DamageMultiplierVsShields = 4f;
                this.SetPlayerSystemUseSounds("ExplosivePop1", "ExplosivePop2");
                break;

            // Both variants share shot type, damage type and hit rules. The generic gravity lances
            // further down use a separate case, with a final ×3 attack and ÷3 fire-rate step that
            // does not apply here.
            case ShipSystemType.PlayerDirected_GravityLance:
            case ShipSystemType.Operation_GravityLance_SecondaryShips:
                this.Category = ShipSystemCategory.PlayerDirectedWeapon;
                this.ShotType = ShotType.GravityLanceWeak;
                this.DamageType = global::DamageType.Gravity;

                this.AttackMultiplier = 2.5f;
                this.FireRateMultiplier = 1.16f;
                this.RangeLiteral = WeaponRange._800;
                this.NumberOfShotsPerSalvo = 1;
                this.IsNotStoppedByDebris = true;
                this.HitsAllIntersectingTargets = true;
                this.CanShotsCalculateInterceptCourses = true;
                this.TargetsUnshieldedFlagshipsFirst = true;

                switch (this.Type)
                {                     
                    case ShipSystemType.PlayerDirected_GravityLance:
                        // 10/3 doubles to 20/3, giving 1800 × 20/3 = 12000 base attack. The 0.25
                        // shield multiplier below cuts that to a quarter while the target's
                        // shields are up.
                        this.AttackMultiplier = 10f / 3f;
                        this.FlagshipAbilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                        this.SetPlayerSystemUseSounds("Electric1", "Electric2", "Electric3", "Electric4");
                        this.DamageMultiplierVsShields = 0.25f;
                        break;

                    case ShipSystemType.Operation_GravityLance_SecondaryShips:
                        //even though we're not doing this as a DroneBay, targets DOES include this
                        //because this system has an extra secondaryshipweapon bay, even though we're
                        //just using the actions for a player directed weapon
                        this.Category = ShipSystemCategory.Weapon;
                        this.AttackMultiplier = 1f/12f;
                        this.ShotSpeedMultiplier = 2f;
                        this.SetPlayerSystemUseSounds("");
                        this.DamageMultiplierVsShields = 0.5f;
                        break;
                    
                }
                break;

            // The two-shot version fires a pair with opposite sine magnitudes. The CenterOf
            // variant below drops to one shot and clears the magnitudes.
            case ShipSystemType.Operation_SineShot_SecondaryShips:
            case ShipSystemType.Operation_CenterOfSineShot_SecondaryShips:
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.None;
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                this.AttackMultiplier = 2f/3f;
                this.FireRateMultiplier = 0.7f;
                this.RangeLiteral = WeaponRange._6000;
                this.NumberOfShotsPerSalvo = 2;
                this.ShotSineMagnitude = new float[] { -800, 800 };
                this.SetPlayerSystemUseSounds("");
                this.ShotSpeedMultiplier = 9f;
                this.CanShotsCalculateInterceptCourses = true;
                switch (this.Type)
                {                    
                    case ShipSystemType.Operation_CenterOfSineShot_SecondaryShips:
                        this.NumberOfShotsPerSalvo = 1;
                        this.ShotSineMagnitude = null;
                        break;                    
                }
                break;

            case ShipSystemType.Operation_Sniper_SecondaryShips:
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.None;
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                // 1.1/3 ≈ 0.367 doubles to about 0.733, so base attack is about 1320 per shot.
                this.AttackMultiplier = 1.1f/3f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._2000;
                this.ShotSpeedMultiplier = 14f;
                this.NumberOfShotsPerSalvo = 1;
                this.SetPlayerSystemUseSounds("");
                break;

            //-------------------------
            //---TANKY BULLET----
            //-------------------------
            case ShipSystemType.SingleBulletWeak:
            // The bullet types in this group start from the shared values below, and the inner
            // switch adjusts them. A *= keeps the shared base while an = discards it, so the
            // shared block must stay before the switch.
            case ShipSystemType.TripleBulletWeak:
            case ShipSystemType.TetraBulletWeak:
            case ShipSystemType.ExplosiveBulletWeak:
            case ShipSystemType.TripleBulletStrong:
            case ShipSystemType.TetraBulletStrong:
            case ShipSystemType.SingleBulletInterceptor:
            case ShipSystemType.ExplosiveBulletInterceptor:
            case ShipSystemType.TripleBulletInterceptor:
            case ShipSystemType.SingleBulletWeak_Pirate:
            case ShipSystemType.TetraBulletMiddling:
            case ShipSystemType.RavenGun:
                this.SetPlayerSystemUseSounds("SoftShot1", "SoftShot2", "SoftShot3");
                this.ShotType = ShotType.BulletSingle;
                this.DamageType = global::DamageType.Ballistic;

                this.AttackMultiplier = 0.6f;
                this.FireRateMultiplier = 0.5f;
                this.ShotSpeedMultiplier = 4.5f;
                this.RangeLiteral = WeaponRange._1000;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 4f;

                switch (this.Type)
                {
                    case ShipSystemType.SingleBulletWeak_Pirate:
                        // Pirate fire rate is 0.5 × 1.5 = 0.75, which the post-pass halves to
                        // 0.375, so GetWeaponFireRate returns 0.75.
                        this.FireRateMultiplier *= 1.5f;
                        this.CanShotsCalculateInterceptCourses = true;
                        break;
                       
                    case ShipSystemType.ExplosiveBulletWeak:
                        this.AttackMultiplier *= 0.9f;
                        // The explosive bullet and missile variants repeat the same three changes:
                        // attack × 0.9, 0.01 shield bleed-through, and debris destruction.
                        this.DamageThroughShieldsMultiplier = 0.01f;
                        this.DestroysDebrisOnContact = true;
                        this.CanShotsCalculateInterceptCourses = true;
                        break;

                    case ShipSystemType.SingleBulletInterceptor:
                    case ShipSystemType.ExplosiveBulletInterceptor:
                    case ShipSystemType.TripleBulletInterceptor:
                        // Interceptor variants replace the base rather than scaling it. Attack
                        // becomes 0.27 and fire rate 0.4 before their own inner switch applies
                        // further factors.
                        this.AttackMultiplier = 0.27f;
                        this.FireRateMultiplier = 0.4f;
                        switch (this.Type)
                        {
                            case ShipSystemType.ExplosiveBulletInterceptor:
                                this.AttackMultiplier *= 0.9f;
                                this.DamageThroughShieldsMultiplier = 0.01f;
                                this.DestroysDebrisOnContact = true;
                                break;
                            case ShipSystemType.TripleBulletInterceptor:
                                this.FireRateMultiplier *= 0.9f;
                                this.NumberOfShotsPerSalvo = 3;
                                this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 30, -30 };
                                // Triple interceptor: 0.27 × 0.2 = 0.054, doubled to 0.108, gives
                                // round(1800 × 0.108) = 194 attack per bullet. GetDPS then
                                // multiplies by the three shots.
                                this.AttackMultiplier *= 0.2f;
                                break;
                            
                        }
                        break;

                    // Triple weak: attack 0.6 × 0.2 = 0.12 doubles to 0.24, which is 432 per
                    // bullet. Fire rate 0.5 × 0.9 = 0.45 halves to 0.225.
                    case ShipSystemType.TripleBulletWeak:
                        this.FireRateMultiplier *= 0.9f;
                        this.NumberOfShotsPerSalvo = 3;
                        this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 30, -30 };
                        this.AttackMultiplier *= 0.2f;
                        break;

                    case ShipSystemType.TripleBulletStrong:
                        this.FireRateMultiplier *= 0.9f;
                        this.NumberOfShotsPerSalvo = 3;
                        this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 30, -30 };
                        this.AttackMultiplier *= 0.9f;
                        break;

                    case ShipSystemType.TetraBulletWeak:
                        this.FireRateMultiplier *= 0.8f;
                        this.NumberOfShotsPerSalvo = 5;
                        // Five shots at 0, ±25 and ±50 degrees. In each five-shot variant the
                        // offset array has one entry per shot.
                        this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 25, -25, 50, -50 };
                        this.AttackMultiplier *= 0.2f;

                        this.ShotSpeedMultiplier = 7f;
                        break;

                    case ShipSystemType.TetraBulletMiddling:
                        this.FireRateMultiplier *= 2f;
                        this.NumberOfShotsPerSalvo = 5;
                        this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 25, -25, 50, -50 };
                        this.AttackMultiplier *= 0.3f;

                        this.ShotSpeedMultiplier = 7f;
                        break;

                    case ShipSystemType.TetraBulletStrong:
                        this.FireRateMultiplier *= 0.8f;
                        this.NumberOfShotsPerSalvo = 5;
                        this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 25, -25, 50, -50 };
                        this.AttackMultiplier *= 0.9f;
                        this.ShotSpeedMultiplier = 9f;
                        break;

                    // RavenGun replaces the shared shot and damage types and chases until within
                    // the shorter range set below. Its scale limit makes
                    // ApplyShipSpecificMultipliersToAttackPower return 0 for targets that compare
                    // below Unique.
                    case ShipSystemType.RavenGun:
                        this.ShotType = ShotType.Concussive;
                        this.DamageType = global::DamageType.Concussive;

                        // Fire rate 0.5 × 4.6 = 2.3 halves to 1.15, so GetWeaponFireRate returns
                        // 2.3. Seven shots go out at ±8, ±16 and ±80 degrees plus the centre.
                        this.FireRateMultiplier *= 4.6f;
                        this.NumberOfShotsPerSalvo = 7;
                        this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 8, -8, 16, -16, -80, 80 };
                        this.AttackMultiplier *= 0.9f;
                        this.ShotSpeedMultiplier = 9f;
                        this.RangeLiteral = WeaponRange._800;
                        this.RangeChasesUntilWithin = WeaponRange._400;
                        this.CanOnlyTargetShipsOfScaleAndUp = ShipScale.Unique;
                        break;
                    
                }
                break;

            //-------------------------
            //---MISSILE----
            //-------------------------
            case ShipSystemType.HomingMissileWeak:
            // The homing missiles share a slow base. The plain weak missile has no inner case, so
            // it keeps these values exactly.
            case ShipSystemType.HomingMissileVeryStrong:
            case ShipSystemType.HomingMissileModerate:
            case ShipSystemType.HomingMissileWeakExplosive:
            case ShipSystemType.HomingMissileModerateExplosive:
            case ShipSystemType.HomingMissileVeryStrongAndFast:
                this.SetPlayerSystemUseSounds("LowShot1", "LowShot2");
                this.ShotType = ShotType.MissileSmall;
                this.DamageType = global::DamageType.Tracking;

                // Base 4 doubles to 8, so the weak missile starts at 1800 × 8 = 14400. The
                // moderate explosive one is 4 × 2 × 0.9 = 7.2, doubled to 14.4, giving 25920.
                this.AttackMultiplier = 4f;
                this.FireRateMultiplier = 0.2f;
                this.RangeLiteral = WeaponRange._1400;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 5f;
                // 1.3 is above 1, so the post-pass adjusts it with Mat.AdjustSeverityAround1Float.
                // It is not doubled first because these missiles are not player-directed.
                this.ShotSpeedMultiplier = 1.3f;

                switch (this.Type)
                {
                    case ShipSystemType.HomingMissileWeakExplosive:
                        this.AttackMultiplier *= 0.9f;
                        this.DamageThroughShieldsMultiplier = 0.01f;
                        this.DestroysDebrisOnContact = true;
                        break;

                    case ShipSystemType.HomingMissileModerate:
                    case ShipSystemType.HomingMissileModerateExplosive:                    
                        this.AttackMultiplier *= 2f;
                        this.ShotSpeedMultiplier = 0.5f;
                        switch (this.Type)
                        {                            
                            case ShipSystemType.HomingMissileModerateExplosive:
                                this.AttackMultiplier *= 0.9f;
                                this.DamageThroughShieldsMultiplier = 0.01f;
                                this.DestroysDebrisOnContact = true;
                                break;                            
                        }
                        break;

                    case ShipSystemType.HomingMissileVeryStrong:
                        this.AttackMultiplier *= 2f;
                        this.ShotSpeedMultiplier = 1f;
                        break;

                    case ShipSystemType.HomingMissileVeryStrongAndFast:
                        this.AttackMultiplier *= 2f;
                        this.ShotSpeedMultiplier = 4f;
                        break;
                    
                }
                break;

            case ShipSystemType.HomingMissileWeakMulti:
            case ShipSystemType.HomingMissileStrongMulti:
                this.ShotType = ShotType.MissileSmall;
                this.DamageType = global::DamageType.Tracking;

                this.FireRateMultiplier = 0.5f;
                this.NumberOfShotsPerSalvo = 4;
                // Limits each target to one missile, so GetDPS against a specific ship counts one
                // shot instead of four.
                this.FiresAtMostOneShotPerTarget = true;
                this.RangeToLiveMultiplier = 5f;
                this.SetPlayerSystemUseSounds("LowShot1", "LowShot2");
                switch (this.Type)
                {
                    case ShipSystemType.HomingMissileWeakMulti:
                        this.AttackMultiplier = 0.4f;
                        this.RangeLiteral = WeaponRange._1800;
                        this.ShotSpeedMultiplier = 1f;
                        break;

                    case ShipSystemType.HomingMissileStrongMulti:
                        this.AttackMultiplier = 5f;
                        this.RangeLiteral = WeaponRange._4000;
                        this.ShotSpeedMultiplier = 2.2f;
                        break;
                    
                }
                break;

            //-------------------------
            //---GRAV LANCE----
            //-------------------------
            case ShipSystemType.GravityLanceWeak:
            case ShipSystemType.GravityLanceStrong:
            case ShipSystemType.MegaLance_Beam:
            case ShipSystemType.SmugglerGravityLance:
                this.ShotType = ShotType.GravityLanceStrong;
                this.DamageType = global::DamageType.Gravity; 

                this.AttackMultiplier = 1f;
                this.FireRateMultiplier = 1f * 2f/5f;
                this.RangeLiteral = WeaponRange._800;
                this.NumberOfShotsPerSalvo = 1;
                this.IsNotStoppedByDebris = true;
                this.HitsAllIntersectingTargets = true;
                this.RangeToLiveMultiplier = 4f;
                this.SetPlayerSystemUseSounds("Electric1", "Electric2", "Electric3", "Electric4");

                switch (this.Type)
                {
                    case ShipSystemType.GravityLanceWeak:
                        this.ShotType = ShotType.GravityLanceWeak;
                        this.AttackMultiplier = 1f * 0.8f;
                        break;

                    case ShipSystemType.MegaLance_Beam:
                        this.ShotType = ShotType.GravityLanceStrong;
                        // MegaLance sets 4, which the shared ×3 step turns into 12 and the
                        // post-pass into 24, or 43200 base. KillsShieldsIfHitsThem then raises its
                        // damage to at least the target's shield strength.
                        this.AttackMultiplier = 4f;
                        this.KillsShieldsIfHitsThem = true;
                        this.TargetsCenterpiecesFirst = true;
                        this.Cone = FiringCone._110;
                        break;

                    case ShipSystemType.SmugglerGravityLance:
                        this.ShotType = ShotType.GravityLanceStrong;
                        // Smuggler lance doubles the shared base to 2 and sets fire rate 1.5.
                        // After the ×3/÷3 step and the post-pass this is attack 12 (21600) and
                        // fire rate 0.25, so GetWeaponFireRate returns 0.5.
                        this.AttackMultiplier *= 2f;
                        this.FireRateMultiplier = 1.5f;
                        this.RangeLiteral = WeaponRange._1400;
                        break;
                        
                }
                // Runs after the inner switch, so it scales whatever each type ended with. Weak
                // lance: 0.8 × 3 = 2.4, doubled to 4.8, gives 8640; fire rate 0.4 ÷ 3 ≈ 0.133
                // halves to about 0.067, giving a rate near 0.133.
                this.AttackMultiplier *= 3f;
                this.FireRateMultiplier /= 3f;
                break;

            //-------------------------
            //---DRONE BAYS---
            //-------------------------
            case ShipSystemType.InterceptorBay:
                // InterceptorBay sets no ShotType and no category, so the post-pass sees Weapon
                // and keeps the attack. It then resets ShotSpeedMultiplier to 1 because a drone
                // type is set, and only then relabels the category as DroneBay.
                this.CanDeployDroneOfType = ShipType.Interceptor;
                this.SetPlayerSystemUseSounds("ScaryEnemy");

                this.DamageType = global::DamageType.Deployment;

                this.MaxDroneCapacity = 30;
                // 1/20 = 0.05 halves to 0.025, so GetWeaponFireRate returns 0.05. The ranged bays
                // below start from the same value.
                this.FireRateMultiplier = 1f/20f;
                this.NumberOfShotsPerSalvo = 3;
                this.RangeToLiveMultiplier = 4f;
                break;

            case ShipSystemType.CutterBay_Ranged:
            case ShipSystemType.MonitorBay_Ranged:
            case ShipSystemType.PredatorBay_Ranged:
            case ShipSystemType.ClaymoreBay_Ranged:
                // The ranged bays share Deployment damage and a 2000 range. Each inner case picks
                // the drone type and capacity, and most also scale the fire rate down and set
                // their salvo size.
                this.DamageType = global::DamageType.Deployment;
                this.SetPlayerSystemUseSounds("ScaryEnemy");

                this.FireRateMultiplier = 1f/20f;
                this.RangeToLiveMultiplier = 4f;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeLiteral = WeaponRange._2000;
                switch (this.Type)
                {
                    
                    case ShipSystemType.CutterBay_Ranged:
                        this.CanDeployDroneOfType = ShipType.Cutter;
                        this.MaxDroneCapacity = 10;
                        this.NumberOfShotsPerSalvo = 3;
                        break;
                    
                    case ShipSystemType.MonitorBay_Ranged:
                        this.CanDeployDroneOfType = ShipType.Monitor;
                        this.MaxDroneCapacity = 8;
                        this.FireRateMultiplier *= 0.7f;
                        this.NumberOfShotsPerSalvo = 2;
                        break;

                    case ShipSystemType.PredatorBay_Ranged:
                        this.CanDeployDroneOfType = ShipType.Predator;
                        this.MaxDroneCapacity = 7;
                        // Predator: 0.05 × 0.5 = 0.025, halved by the post-pass to 0.0125, so
                        // GetWeaponFireRate returns 0.025.
                        this.FireRateMultiplier *= 0.5f;
                        break;
                    
                    case ShipSystemType.ClaymoreBay_Ranged:
                        this.CanDeployDroneOfType = ShipType.Claymore;
                        this.MaxDroneCapacity = 5;
                        this.FireRateMultiplier *= 0.3f;
                        break;
                }
                break;
                
            //-------------------------
            //---LASER RING---
            //-------------------------
            case ShipSystemType.LaserRing:
                // Eight shots in 45-degree steps cover the full circle: 0, ±45, ±90, ±135 and 180,
                // one entry per shot. Attack 0.9 doubles to 1.8, giving 3240.
                this.ShotType = ShotType.DoubleLaser;
                this.DamageType = global::DamageType.Laser;

                this.AttackMultiplier = 9f/10f;
                this.FireRateMultiplier = 0.7f;
                this.ShotSpeedMultiplier = 10f;
                this.RangeLiteral = WeaponRange._1000;
                this.NumberOfShotsPerSalvo = 8;
                this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 45, -45, 90, -90, 135, -135, 180 };
                this.RangeToLiveMultiplier = 4f;
                this.SetPlayerSystemUseSounds("ThunderPlate1", "ThunderPlate2", "ThunderPlate3");
                break;
                                
            //-------------------------
            //---INTERCEPTOR MISSILE----
            //-------------------------
            case ShipSystemType.InterceptorMissile:
            case ShipSystemType.MissileShield_InterceptorMissiles:
                // These shots intercept other shots. The missile-shield variant multiplies the 200
                // ammunition by 10 to get 2000, fires 30 per salvo at a fifth of the fire rate,
                // and uses the cone set below.
                this.ShotType = ShotType.InterceptorMissile;
                this.DamageType = global::DamageType.Tracking;

                this.AttackMultiplier = 1f;
                this.FireRateMultiplier = 1f;
                this.ShotSpeedMultiplier = 14f;
                this.RangeLiteral = WeaponRange._1000;
                this.NumberOfShotsPerSalvo = 1;
                this.BaseMaxAmmunition = 200;
                this.InterceptsOtherShots = true;
                this.RangeToLiveMultiplier = 4f;
                this.SetPlayerSystemUseSounds("Rocket");
                switch (this.Type)
                {
                    case ShipSystemType.MissileShield_InterceptorMissiles:
                        this.FireRateMultiplier *= 0.2f;
                        this.NumberOfShotsPerSalvo = 30;
                        this.BaseMaxAmmunition *= 10;
                        this.Cone = FiringCone._170;
                        break;
                }
                break; 

            //-------------------------
            //---SNIPER BULLET---
            //-------------------------
            case ShipSystemType.SniperBullet:
            // The Large scale floor makes ApplyShipSpecificMultipliersToAttackPower return 0 for
            // any target that compares below Large. That also zeroes those targets in GetDPS.
            case ShipSystemType.TripleSniperBullet:
            case ShipSystemType.VelociterSniperTurret:
            case ShipSystemType.SpyProbeSniperTurret:
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                this.AttackMultiplier = 1.1f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._2000;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 4f;
                this.ShotSpeedMultiplier = 14f; //shot velocity 14
                this.CanShotsCalculateInterceptCourses = true;
                this.CanOnlyTargetShipsOfScaleAndUp = ShipScale.Large;
                this.SetPlayerSystemUseSounds("Gunshot", "Gunshot2");
                switch (this.Type)
                {
                    case ShipSystemType.TripleSniperBullet:
                        this.AttackMultiplier *= 0.9f;
                        this.FireRateMultiplier *= 0.9f;
                        this.NumberOfShotsPerSalvo = 3;
                        this.ForcedAngleOffsetDegreesByShotIndex = new int[] { 0, 10, -10 };
                        break;

                    // The two turret variants replace attack, fire rate, speed and range outright
                    // instead of scaling the sniper base, and their shots destroy other shots.
                    case ShipSystemType.VelociterSniperTurret:
                        this.ShotType = ShotType.Concussive;
                        this.DamageType = global::DamageType.Concussive;
                        this.ShotsDestroyOtherShots = true;
                        this.ShotSpeedMultiplier = 8f;
                        this.AttackMultiplier = 2f;
                        this.FireRateMultiplier = 2f;
                        this.RangeLiteral = WeaponRange._4000;
                        break;

                    case ShipSystemType.SpyProbeSniperTurret:
                        this.ShotType = ShotType.Concussive;
                        this.DamageType = global::DamageType.Concussive;
                        this.ShotsDestroyOtherShots = true;
                        this.AttackMultiplier = 3f;
                        this.FireRateMultiplier = 1f;
                        this.ShotSpeedMultiplier = 8f;
                        this.RangeLiteral = WeaponRange._4000;
                        break;                    
                }
                break;

            //-------------------------
            //---SNIPER CANNON---
            //-------------------------
            case ShipSystemType.SniperCannon:
                // Several fields are assigned twice in this case and the later assignment is the
                // one that stands. Shot speed reaches the post-pass as 14, and attack 2 ends as 4,
                // which is 7200 base.
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;
                        
                this.RangeLiteral = WeaponRange._4000;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 4f;
                this.ShotSpeedMultiplier = 2f;
                this.FireRateMultiplier = 0.5f;
                        
                this.NumberOfShotsPerSalvo = 1;
                this.AttackMultiplier = 2f;
                this.ShotSpeedMultiplier = 14f; //shot velocity 14
                this.CanShotsCalculateInterceptCourses = true;
                this.CanOnlyTargetShipsOfScaleAndUp = ShipScale.Large;
                this.Cone = FiringCone._90;
                this.SetPlayerSystemUseSounds("ExplosivePop1", "ExplosivePop2");

                break;

            //-------------------------
            //---BURST SHOT---
            //-------------------------
            case ShipSystemType.BurstShot:
            // The burst types pair a delay with a BurstAngles table. The shared set lists nine
            // angles for a ten-shot salvo, and the large and scattershot variants list 17 angles
            // for 17 shots.
            case ShipSystemType.BurstShotLarge:
            case ShipSystemType.Scattershot_Burst:
            case ShipSystemType.MegaClaymore_BurstShot:
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                // 0.6/1.2 = 0.5 doubles to 1.0, giving 1800 per shot. Fire rate 1/5 = 0.2 halves
                // to 0.1, so GetWeaponFireRate returns 0.2.
                this.AttackMultiplier = 0.6f/1.2f;
                this.FireRateMultiplier = 1f/5f;
                this.RangeLiteral = WeaponRange._1400;
                this.NumberOfShotsPerSalvo = 10;
                this.TimeUntilBurstPattern = 0.8f;
                this.BurstAngles = new int[] { 0, 30, 60, -30, -60, 90, 120, -90, -120 };
                this.RangeToLiveMultiplier = 8f;
                this.ShotSpeedMultiplier = 5f;
                this.SetPlayerSystemUseSounds("ThunderPlate1", "ThunderPlate2", "ThunderPlate3");
                switch (this.Type)
                {                    
                    case ShipSystemType.BurstShotLarge:
                        this.NumberOfShotsPerSalvo = 17;
                        this.BurstAngles = new int[] { 0, 15, 30, 45, 60, 75, -15, -30, -45, -60, -75, 90, 105, 120, -90, -105, -120 };
                        break;

                    case ShipSystemType.Scattershot_Burst:
                        this.ShotType = ShotType.BulletSingle;
                        this.DamageType = global::DamageType.Flak;
                        this.RangeLiteral = WeaponRange._1400;
                        this.NumberOfShotsPerSalvo = 17;
                        this.TimeUntilBurstPattern = 0.02f;
                        this.RangeToLiveMultiplier = 4f;
                        this.BurstAngles = new int[] { 0, 15, 30, 45, 60, 75, -15, -30, -45, -60, -75, 90, 105, 120, -90, -105, -120 };
                        break;

                    case ShipSystemType.MegaClaymore_BurstShot:
                        // Fire rate 0.2 × 4 = 0.8, speed 5 × 5 = 25 and delay 0.8 ÷ 5 = 0.16 all
                        // scale the shared burst values, so this case relies on running after
                        // them.
                        this.FireRateMultiplier *= 4f;
                        this.ShotSpeedMultiplier *= 5f;
                        this.TimeUntilBurstPattern /= 5f;
                        List<int> CircleAngles = new List<int>();
                        // Angle runs 0, 2, …, 148, which is 75 values. Zero is added once and
                        // every other angle is added with both signs, giving 1 + 74 × 2 = 149
                        // angles.
                        for (int Angle = 0; Angle < 150; Angle += 2)
                        {
                            CircleAngles.Add(Angle);
                            if (Angle != 0)
                                CircleAngles.Add(-Angle);
                        }
                        this.BurstAngles = CircleAngles.ToArray();
                        // The salvo size follows the generated table, so changing the loop step or
                        // limit changes the shot count as well.
                        this.NumberOfShotsPerSalvo = this.BurstAngles.Length;
                        break;                    
                }
                break;

            //-------------------------
            //---FAST ENERGY BOLT----
            //-------------------------
            case ShipSystemType.FastEnergyBolt:
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                this.AttackMultiplier = 0.4f;
                this.FireRateMultiplier = 0.5f;
                this.ShotSpeedMultiplier = 9f;
                this.RangeLiteral = WeaponRange._1200;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 10f;
                // A hull multiplier of 0 makes ApplyShipSpecificMultipliersToAttackPower return 0
                // once the target's shield strength is 0 or less, so this bolt only damages
                // targets with shields up.
                this.DamageMultiplierVsHull = 0f;
                this.CanShotsCalculateInterceptCourses = true;
                this.SetPlayerSystemUseSounds("ZapEcho");
                break; 

            //-------------------------
            //---SINE TURRET WEAPON----
            //-------------------------
            case ShipSystemType.SineShot:
            case ShipSystemType.CenterOfSineShot:
            case ShipSystemType.SineTurretWeapon:
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                this.AttackMultiplier = 1f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._1600;
                this.NumberOfShotsPerSalvo = 2;
                this.ShotSineMagnitude = new float[] { -800, 800 };
                this.RangeToLiveMultiplier = 60f;
                this.ShotSpeedMultiplier = 4f;
                this.CanShotsCalculateInterceptCourses = true;
                this.SetPlayerSystemUseSounds("TinySnapShot", "TinySnapShot2");
                switch (this.Type)
                {
                    
                    case ShipSystemType.CenterOfSineShot:
                        this.NumberOfShotsPerSalvo = 1;
                        this.ShotSineMagnitude = null;
                        break;

                    case ShipSystemType.SineTurretWeapon:
                        this.ShotType = ShotType.Concussive;
                        this.DamageType = global::DamageType.Concussive;
                        this.NumberOfShotsPerSalvo = 4;
                        this.FireRateMultiplier = 0.25f;
                        this.ShotSpeedMultiplier = 7f;

                        // Attack is replaced with 3, which the post-pass doubles to 6, or 10800
                        // base.
                        this.AttackMultiplier = 3f;

                        // Four magnitudes for the four shots: one pair at ±1000 and one at ±1400.
                        this.ShotSineMagnitude = new float[] { -1000, 1000, -1400f, 1400f };
                        break;                    
                }
                break;

            //-------------------------
            //---DISRUPTOR SHOT----
            //-------------------------
            case ShipSystemType.DisruptorShot:
            case ShipSystemType.PlayerDirected_DisruptorShot:
                // Both disruptor variants set shield bleed-through to 1. The player-directed one
                // then replaces fire rate, attack and speed, and the post-pass doubles its 14
                // speed to 28 before adjusting it.
                this.ShotType = ShotType.Disruptor;
                this.DamageType = global::DamageType.Laser;

                this.AttackMultiplier = 2f;
                this.FireRateMultiplier = 0.25f;
                this.NumberOfShotsPerSalvo = 1;
                this.DamageThroughShieldsMultiplier = 1f;
                this.ShotSpeedMultiplier = 3.5f;
                this.CanShotsCalculateInterceptCourses = true;
                this.SetPlayerSystemUseSounds("Sparks1", "Sparks2", "SparksHit");
                switch (this.Type)
                {
                    case ShipSystemType.DisruptorShot:
                        this.RangeToLiveMultiplier = 4f;
                        this.RangeLiteral = WeaponRange._1000;
                        break;
                    
                    case ShipSystemType.PlayerDirected_DisruptorShot:                        
                        this.FlagshipAbilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                        this.RangeLiteral = WeaponRange._1000;
                        this.Category = ShipSystemCategory.PlayerDirectedWeapon;
        
                        this.FireRateMultiplier = 7f;
                        // 10/12 doubles to 10/6, which is 3000 base attack. Fire rate 7 halves to
                        // 3.5, so GetWeaponFireRate returns 7.
                        this.AttackMultiplier = 10f/12f;
                        this.ShotSpeedMultiplier = 14f;
                        break;
                }
                break;
                
            //-------------------------
            //---MULTIGUN----
            //-------------------------
            case ShipSystemType.Multigun:
            case ShipSystemType.ExplosiveMultigun:
            case ShipSystemType.TripleMultigun:
            case ShipSystemType.SkylaxianMultigun:
            case ShipSystemType.BountyHunterGun:
            case ShipSystemType.WallTurretWeapon:
            case ShipSystemType.ModelTWallWeapon:
            case ShipSystemType.WarlordGun:
                // The multiguns fire their salvo sequentially. Two variants multiply the
                // three-shot base by 3 to get 9 shots, while the bounty hunter and warlord guns
                // drop to one shot.
                this.ShotType = ShotType.DoubleLaser;
                this.DamageType = global::DamageType.Laser;

                this.AttackMultiplier = 0.6f;
                this.FireRateMultiplier = 0.5f;
                this.ShotSpeedMultiplier = 3.5f;
                this.RangeLiteral = WeaponRange._1000;
                this.FiresSalvoSequentially = true;
                this.NumberOfShotsPerSalvo = 3;
                this.RangeToLiveMultiplier = 4f;
                this.SetPlayerSystemUseSounds("BulletDull1", "BulletDull2", "BulletDull3", "BulletDull3");
                switch (this.Type)
                {
                    case ShipSystemType.ExplosiveMultigun:
                        this.DamageThroughShieldsMultiplier = 0.01f;
                        this.DestroysDebrisOnContact = true;
                        break;
                    case ShipSystemType.TripleMultigun:
                        this.FireRateMultiplier *= 0.9f;
                        this.NumberOfShotsPerSalvo *= 3;
                        break;

                    case ShipSystemType.SkylaxianMultigun:
                        this.AttackMultiplier *= 1.4f;
                        this.FireRateMultiplier *= 2f;
                        this.NumberOfShotsPerSalvo *= 3;
                        this.RangeLiteral = WeaponRange._1400;
                        break;

                    case ShipSystemType.BountyHunterGun:
                        this.ShotType = ShotType.BountyHunterShot;
                        this.AttackMultiplier *= 4f;
                        this.FireRateMultiplier *= 2.5f;
                        this.NumberOfShotsPerSalvo = 1;
                        this.RangeLiteral = WeaponRange._2000;
                        break;

                    case ShipSystemType.WarlordGun:
                        this.ShotType = ShotType.BountyHunterShot;
                        this.AttackMultiplier *= 4f;
                        this.FireRateMultiplier *= 2.5f;
                        this.NumberOfShotsPerSalvo = 1;
                        this.ShotSpeedMultiplier = 5.5f;
                        this.RangeLiteral = WeaponRange._2000;
                        break;

                    case ShipSystemType.WallTurretWeapon:
                    case ShipSystemType.ModelTWallWeapon:                        
                        // The wall weapons switch to flak bullets with 18 shots and dumbfire. A
                        // nested switch then raises the model-T variant's speed from 5 to 7.
                        this.ShotType = ShotType.BulletDouble;
                        this.DamageType = global::DamageType.Flak;
                        this.FireRateMultiplier = 0.25f;
                        this.NumberOfShotsPerSalvo = 18;
                        this.ShotSpeedMultiplier = 5f;
                        this.IsDumbfire = true;
                        this.RangeLiteral = WeaponRange._1400;
                        switch(this.Type)
                        {
                            case ShipSystemType.ModelTWallWeapon:
                                this.ShotSpeedMultiplier = 7f;
                                break;
                        }
                        break;                   
                }
                break;

            //-------------------------
            //---STRANGE LOOP ENERGY WEAPON----
            //-------------------------
            case ShipSystemType.StrangeLoopEnergy:
                this.ShotType = ShotType.Pointer;
                this.DamageType = global::DamageType.Energy;

                this.AttackMultiplier = 2f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._1600;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 4f;
                this.CanShotsCalculateInterceptCourses = true;
                this.SpecialBulletPatterns_General = new BulletPattern[] { BulletPattern.StrangeLoop };
                this.RangeToLiveMultiplier = 60f;
                // Raises TimeToLive from 15 to 1000 together with a 60 range-to-live multiplier.
                // The crawler, boss and enemy-only cases below repeat the same pairing.
                this.TimeToLive = 1000f;
                this.SetPlayerSystemUseSounds("TinySnapShot", "TinySnapShot2");
                break;


            //-------------------------
            //---WANDERING PROBE----
            //-------------------------
            case ShipSystemType.CrawlerX1:
            case ShipSystemType.CrawlerX2:
                // The two crawlers share dumbfire shots, and the inner switch gives each its own
                // fire rate and bullet pattern.
                this.ShotType = ShotType.Crawler;
                this.DamageType = global::DamageType.Concussive;

                this.AttackMultiplier = 1f;
                this.RangeLiteral = WeaponRange._1600;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 4f;
                this.RangeToLiveMultiplier = 60f;
                this.TimeToLive = 1000f;
                this.IsDumbfire = true;
                this.SetPlayerSystemUseSounds("TinySnapShot", "TinySnapShot2");
                switch (this.Type)
                {
                    case ShipSystemType.CrawlerX1:
                        this.FireRateMultiplier = 2f;
                        this.SpecialBulletPatterns_General = new BulletPattern[] { BulletPattern.SideX1 };
                        break;

                    case ShipSystemType.CrawlerX2:
                        this.FireRateMultiplier = 3f;
                        this.SpecialBulletPatterns_General = new BulletPattern[] { BulletPattern.SideX2 };
                        break;                    
                }
                break;

            //-------------------------
            //---OBSCURA BOSSES----
            //-------------------------
            case ShipSystemType.ObscuraAngle:
            case ShipSystemType.ObscuraDisc:
            case ShipSystemType.ObscuraDuo:
            case ShipSystemType.ObscuraMite:
            case ShipSystemType.ObscuraMothership:
            case ShipSystemType.ObscuraRazor:
            case ShipSystemType.ObscuraStingRay:
            case ShipSystemType.ObscuraWing:
                // The boss types share these values. Only ObscuraDisc overrides them in the switch
                // below.
                this.ShotType = ShotType.ObscuraPiercing;
                this.DamageType = global::DamageType.Subspace;

                this.AttackMultiplier = 1f;
                this.RangeLiteral = WeaponRange._1600;
                this.RangeChasesUntilWithin = WeaponRange._1200;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 4f;
                this.RangeToLiveMultiplier = 60f;
                this.TimeToLive = 1000f;
                this.FireRateMultiplier = 2f;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");

                string BossName = this.Type.ToString();
                // Pattern names are the enum name plus _HighHealth, _MidHealth or _LowHealth.
                // Enum.Parse throws ArgumentException when BulletPattern has no such member, which
                // would abort Initialize, so every boss type here needs all three patterns.
                BulletPattern HighHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), BossName + "_HighHealth");
                BulletPattern MidHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), BossName + "_MidHealth");
                BulletPattern LowHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), BossName + "_LowHealth");
                // Each tier array holds exactly one pattern here, built from the three names
                // parsed above.
                this.SpecialBulletPatterns_General = new BulletPattern[] { HighHealth };
                this.SpecialBulletPatterns_Below70Health = new BulletPattern[] { MidHealth };
                this.SpecialBulletPatterns_Below40Health = new BulletPattern[] { LowHealth };

                switch (this.Type)
                {
                    case ShipSystemType.ObscuraDisc:
                        // Disc attack 3.5 doubles to 7, or 12600 base. Fire rate 4.5 halves to
                        // 2.25, so GetWeaponFireRate returns 4.5.
                        this.AttackMultiplier = 3.5f;
                        this.FireRateMultiplier = 3f * 1.5f;
                        this.RangeLiteral = WeaponRange._3000;
                        this.RangeChasesUntilWithin = WeaponRange._2000;
                        break;
                }
                break;

            //-------------------------
            //---BURLUST WARLORD----
            //-------------------------
            case ShipSystemType.BurlustWarlord:
                // This boss has four pattern sets, so each tier array gets four entries instead of
                // one.
                this.ShotType = ShotType.Crawler;
                this.DamageType = global::DamageType.Concussive;

                this.AttackMultiplier = 5.5f;
                this.RangeLiteral = WeaponRange._3000;                
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 4f;
                this.RangeToLiveMultiplier = 60f;
                this.TimeToLive = 1000f;
                this.FireRateMultiplier = 1.5f;
                this.DestroysDebrisOnContact = true;
                this.SetPlayerSystemUseSounds("Artillery");

                this.SpecialBulletPatterns_General = new BulletPattern[4];
                this.SpecialBulletPatterns_Below70Health = new BulletPattern[4];
                this.SpecialBulletPatterns_Below40Health = new BulletPattern[4];
                // For i = 1 to 4 the loop appends _I, _II, _III or _IV and then each health
                // suffix. The third pass, for example, looks up BurlustWarlord_III_MidHealth and
                // stores it at index 2 of Below70Health.
                for (int i = 1; i <= 4; i++)
                {
                    // Rebuilt from the type name on every pass so that the previous numeral suffix
                    // does not accumulate.
                    string EnumTypeString = this.Type.ToString();
                    switch (i)
                    {
                        case 1:
                            EnumTypeString += "_I";
                            break;
                        case 2:
                            EnumTypeString += "_II";
                            break;
                        case 3:
                            EnumTypeString += "_III";
                            break;
                        case 4:
                            EnumTypeString += "_IV";
                            break;
                    }
                    BulletPattern BPHighHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), EnumTypeString + "_HighHealth");
                    BulletPattern BPMidHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), EnumTypeString + "_MidHealth");
                    BulletPattern BPLowHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), EnumTypeString + "_LowHealth");
                    this.SpecialBulletPatterns_General[i - 1] = BPHighHealth;
                    this.SpecialBulletPatterns_Below70Health[i - 1] = BPMidHealth;
                    this.SpecialBulletPatterns_Below40Health[i - 1] = BPLowHealth;
                }
                break;


            //-------------------------
            //---SPYPROBES----
            //-------------------------
            case ShipSystemType.SpyProbe_Acutian_Wander:
            case ShipSystemType.SpyProbe_Acutian_Attack:
            case ShipSystemType.SpyProbe_Andor_Wander:
            case ShipSystemType.SpyProbe_Andor_Attack:
            case ShipSystemType.SpyProbe_Boarine_Wander:
            case ShipSystemType.SpyProbe_Boarine_Attack:
            case ShipSystemType.SpyProbe_Burlust_Wander:
            case ShipSystemType.SpyProbe_Burlust_Attack:
            case ShipSystemType.SpyProbe_Evuck_Wander:
            case ShipSystemType.SpyProbe_Evuck_Attack:
            case ShipSystemType.SpyProbe_Peltian_Wander:
            case ShipSystemType.SpyProbe_Peltian_Attack:
            case ShipSystemType.SpyProbe_Skylaxian_Wander:
            case ShipSystemType.SpyProbe_Skylaxian_Attack:
            case ShipSystemType.SpyProbe_Thoraxian_Wander:
            case ShipSystemType.SpyProbe_Thoraxian_Attack:
                // The spy probes share Microwave damage and can fire at cloaked targets. Their
                // single bullet pattern is the BulletPattern member whose name equals the
                // ShipSystemType name.
                this.ShotType = ShotType.ObscuraPiercing;
                this.DamageType = global::DamageType.Microwave;

                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 4f;
                this.RangeToLiveMultiplier = 60f;
                this.TimeToLive = 1000f;
                this.FireRateMultiplier = 3f;
                this.CanFireAtCloakedTargets = true;
                this.SetPlayerSystemUseSounds("Artillery");

                this.SpecialBulletPatterns_General = new BulletPattern[1];
                // Enum.Parse throws if BulletPattern has no member named exactly like this probe
                // type.
                this.SpecialBulletPatterns_General[0] = (BulletPattern)Enum.Parse(typeof(BulletPattern), this.Type.ToString());

                switch (this.Type)
                {
                    case ShipSystemType.SpyProbe_Acutian_Wander:
                    case ShipSystemType.SpyProbe_Andor_Wander:
                    case ShipSystemType.SpyProbe_Boarine_Wander:
                    case ShipSystemType.SpyProbe_Burlust_Wander:
                    case ShipSystemType.SpyProbe_Evuck_Wander:
                    case ShipSystemType.SpyProbe_Peltian_Wander:
                    case ShipSystemType.SpyProbe_Skylaxian_Wander:
                    case ShipSystemType.SpyProbe_Thoraxian_Wander:
                        // Wander probes fire only in wanderer mode. Attack probes cannot fire in
                        // it and chase until within 800. Both kinds set RangeLiteral to 4000.
                        this.RangeLiteral = WeaponRange._4000;
                        this.AttackMultiplier = 1.2f;
                        this.CanOnlyFireWhenInWandererMode = true;
                        // All eight wander probes share this key, so their Name comes from one
                        // localized string.
                        EnumString = "SpyProbe_Wander";
                        this.FireRateMultiplier = 3f;
                        break;

                    case ShipSystemType.SpyProbe_Acutian_Attack:
                    case ShipSystemType.SpyProbe_Andor_Attack:
                    case ShipSystemType.SpyProbe_Boarine_Attack:
                    case ShipSystemType.SpyProbe_Burlust_Attack:
                    case ShipSystemType.SpyProbe_Evuck_Attack:
                    case ShipSystemType.SpyProbe_Peltian_Attack:
                    case ShipSystemType.SpyProbe_Skylaxian_Attack:
                    case ShipSystemType.SpyProbe_Thoraxian_Attack:
                        this.RangeLiteral = WeaponRange._4000;
                        this.RangeChasesUntilWithin = WeaponRange._800;
                        this.AttackMultiplier = 2.5f;
                        this.FireRateMultiplier = 4f;
                        this.CanFireInWandererMode = false;
                        this.DestroysDebrisOnContact = true;
                        // All attack probes likewise share one name key.
                        EnumString = "SpyProbe_Attack";
                        break;
                }
                break;
                
            


            //-------------------------
            //---ENEMY ONLY WEAPONS----
            //-------------------------
            case ShipSystemType.Aegis:
            case ShipSystemType.VDeck:
            case ShipSystemType.Parasite:
            case ShipSystemType.PirateBullhead:
            case ShipSystemType.PirateFractal:
            case ShipSystemType.RamSpike:
            case ShipSystemType.Sacrifice:
            case ShipSystemType.VVDeck:
            case ShipSystemType.Hurler:
            case ShipSystemType.RamSpikeWeak:
                this.ShotType = ShotType.Crawler;
                this.DamageType = global::DamageType.Concussive;

                this.AttackMultiplier = 1f;
                this.RangeLiteral = WeaponRange._1600;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 4f;
                this.RangeToLiveMultiplier = 60f;
                this.TimeToLive = 1000f;
                this.FireRateMultiplier = 2f;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");

                // The pattern prefix is the type name, except for the two ram spikes, which share
                // the Ram patterns and differ only in the attack scaling below.
                string MyName = this.Type.ToString();
                switch (this.Type)
                {
                    case ShipSystemType.RamSpike:
                    case ShipSystemType.RamSpikeWeak:
                        MyName = "Ram";
                        break;
                }
                // Same three-tier Enum.Parse convention as the bosses: a missing _HighHealth,
                // _MidHealth or _LowHealth member throws.
                BulletPattern MyHighHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), MyName + "_HighHealth");
                BulletPattern MyMidHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), MyName + "_MidHealth");
                BulletPattern MyLowHealth = (BulletPattern)Enum.Parse(typeof(BulletPattern), MyName + "_LowHealth");
                this.SpecialBulletPatterns_General = new BulletPattern[] { MyHighHealth };
                this.SpecialBulletPatterns_Below70Health = new BulletPattern[] { MyMidHealth };
                this.SpecialBulletPatterns_Below40Health = new BulletPattern[] { MyLowHealth };
                switch (this.Type)
                {

                    case ShipSystemType.Parasite:
                        this.DoesReclamationDamage = true;
                        this.FireRateMultiplier = 13f;
                        this.RangeLiteral = WeaponRange._1200;
                        this.RangeChasesUntilWithin = WeaponRange._200;

                        //so we don't actually drain resources
                        this.ShotType = ShotType.Energy;
                        // Attack 1 × 0.3 = 0.3 doubles to 0.6, or 1080 base. Fire rate 13 halves
                        // to 6.5, so GetWeaponFireRate returns 13.
                        this.AttackMultiplier *= 0.3f;
                        break;

                    case ShipSystemType.VDeck:
                        this.CanFireAtCloakedTargets = true;
                        // Attack 0.27 doubles to 0.54, or 972 base. The Medium hit limit returns 0
                        // for larger targets unless they can only be the player's ship.
                        this.AttackMultiplier = 0.27f;
                        this.FireRateMultiplier = 1f;
                        this.RangeLiteral = WeaponRange._3000;
                        this.RangeChasesUntilWithin = WeaponRange._1600;
                        this.CanOnlyHitScaleAndDownExceptPlayer = ShipScale.Medium;
                        break;

                    case ShipSystemType.VVDeck:
                        this.CanFireAtCloakedTargets = true;
                        // 0.03 × 4 = 0.12 doubles to 0.24, or 432 base.
                        this.AttackMultiplier = 0.03f * 4f;
                        this.FireRateMultiplier = 1f;
                        this.RangeLiteral = WeaponRange._3000;
                        this.RangeChasesUntilWithin = WeaponRange._1600;
                        this.CanOnlyHitScaleAndDownExceptPlayer = ShipScale.Medium;
                        break;

                   case ShipSystemType.PirateBullhead:
                        this.AttackMultiplier = 1.5f;
                        this.FireRateMultiplier = 4f;
                        this.RangeChasesUntilWithin = WeaponRange._800;
                        break;

                    case ShipSystemType.RamSpike:
                        this.RangeChasesUntilWithin = WeaponRange._200;
                        this.RangeLiteral = WeaponRange._1200;
                        break;
                                            
                    case ShipSystemType.RamSpikeWeak:
                        this.RangeChasesUntilWithin = WeaponRange._200;
                        this.RangeLiteral = WeaponRange._1200;
                        this.AttackMultiplier *= 0.2f;
                        break;

                    case ShipSystemType.Hurler:
                        this.RangeLiteral = WeaponRange._3000;
                        this.RangeChasesUntilWithin = WeaponRange._1600;
                        // 1 ÷ 10 × 0.3 = 0.03 doubles to 0.06, giving 108 base attack.
                        this.AttackMultiplier /= 10f;
                        this.AttackMultiplier *= 0.3f;
                        break;

                    case ShipSystemType.PirateFractal:
                        this.AttackMultiplier = 0.6f;
                        break;

                    case ShipSystemType.Aegis:
                        this.AttackMultiplier = 1.35f;
                        break;

                    case ShipSystemType.Sacrifice:
                        this.AttackMultiplier *= 0.3f;
                        break;

                    case ShipSystemType.RavenGun:
                        break;
                }
                break;

            //-------------------------
            //---RAMLANCE----
            //-------------------------
            case ShipSystemType.RamLance:
                // Shield ram logic with a hull multiplier of 0: damage becomes 0 once the target's
                // shields are down. RangeToLiveMultiplier is set to 4 and then to 60, and the
                // later value is kept.
                this.DoesShieldRamLogic = true;
                this.DamageMultiplierVsHull = 0f;
                this.ShotType = ShotType.GravityLanceStrong;
                this.DamageType = global::DamageType.Gravity;

                this.AttackMultiplier = 0.3f;
                this.FireRateMultiplier = 1f * 2f / 5f;
                this.RangeLiteral = WeaponRange._200;
                this.NumberOfShotsPerSalvo = 1;
                this.IsNotStoppedByDebris = true;
                this.HitsAllIntersectingTargets = true;
                this.RangeToLiveMultiplier = 4f;
                this.ShotSpeedMultiplier = 4f;
                this.RangeToLiveMultiplier = 60f;
                this.TimeToLive = 1000f;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                break;


            //-------------------------
            //---STICKYBOMB----
            //-------------------------
            case ShipSystemType.Stickybomb:
                this.SetPlayerSystemUseSounds("Artillery");
                this.ShotType = ShotType.ConcussiveHoming;
                this.DamageType = global::DamageType.Concussive;

                this.AttackMultiplier = 1f*0.4f;
                this.FireRateMultiplier = 1f*0.3f;
                this.ShotSpeedMultiplier = 9f;
                this.RangeLiteral = WeaponRange._1000;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 5f;
                this.DestroysDebrisOnContact = true;
                // An area of effect of 100 with friendly hits explicitly off. The shot sticks for
                // 5 seconds.
                this.ShotAreaOfEffect = 100;
                this.AOEHitsFriendlyTargets = false;
                this.ShotSticksForSeconds = 5f;
                break;

            //-------------------------
            //---MASS DRIVER----
            //-------------------------
            case ShipSystemType.MassDriver:
            case ShipSystemType.PlayerDirected_MassDriver:
                this.ShotType = ShotType.Concussive;
                this.DamageType = global::DamageType.Concussive;

                this.AttackMultiplier = 2f;
                this.FireRateMultiplier = 2f;
                this.NumberOfShotsPerSalvo = 1;
                // Shots destroy other shots. The 0.1 shield multiplier below turns the mass
                // driver's 7200 base (2 doubled to 4) into 720 while the target's shields are up.
                this.ShotsDestroyOtherShots = true;
                this.CanShotsCalculateInterceptCourses = true;

                this.DamageMultiplierVsShields = 0.1f;

                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                switch (this.Type)
                {
                    case ShipSystemType.MassDriver:
                        this.RangeLiteral = WeaponRange._1200;
                        this.RangeToLiveMultiplier = 4f;
                        this.ShotSpeedMultiplier = 6f;
                        break;
                    
                    case ShipSystemType.PlayerDirected_MassDriver:
                        this.FlagshipAbilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                        this.Category = ShipSystemCategory.PlayerDirectedWeapon;
                        this.RangeLiteral = WeaponRange._1200;
                        this.FireRateMultiplier = 3.5f;
                        this.ShotSpeedMultiplier = 18f;
                        // 7/3 doubles to 14/3, or 8400 base. Fire rate 3.5 halves to 1.75, so
                        // GetWeaponFireRate returns 3.5.
                        this.AttackMultiplier = 7f/3f;
                        break;
                }
                break;
                                                    

            //-------------------------
            //---ION CANNON NON-----
            //-------------------------
            case ShipSystemType.IonCannon:
                this.ShotType = ShotType.Ion;
                this.DamageType = global::DamageType.Ion;

                this.AttackMultiplier = 15f;
                // (4 × 3) / 16 = 0.75 halves to 0.375, so GetWeaponFireRate returns 0.75. Attack
                // 15 doubles to 30, or 54000 base.
                this.FireRateMultiplier = 4f * 3/16f;
                this.RangeLiteral = WeaponRange._6000;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 4f;
                this.ShotSpeedMultiplier = 5f;
                // The second assignment replaces 5 with 14. Because 14 is above 1, the post-pass
                // adjusts it.
                this.ShotSpeedMultiplier = 14f; //shot velocity 14
                this.CanShotsCalculateInterceptCourses = true;
                this.TargetsHighestHealthTarget = true;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                break;

            //-------------------------
            //---BUG ZAPPER NON-----
            //-------------------------
            case ShipSystemType.BugZapper:
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                this.AttackMultiplier = 1f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._800;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotAreaOfEffect = 400;
                // A range-to-live multiplier of 0 makes the post-pass reset ShotSpeedMultiplier to
                // 1, so this weapon never triggers the no-shot-speed warning.
                this.RangeToLiveMultiplier = 0f;
                this.SetPlayerSystemUseSounds("ZapScary");
                break;

            //-------------------------
            //---SINEPIGSTICKER FOR PIRATES----
            //-------------------------
            case ShipSystemType.Pigsticker:
                this.ShotType = ShotType.GravityLanceStrong;
                this.DamageType = global::DamageType.Gravity;

                // 0.2 / 10 = 0.02 doubles to 0.04, only 72 base attack. Each hit adds a one-turn
                // Immobilize modifier.
                this.AttackMultiplier = 0.2f / 10f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._800;
                this.NumberOfShotsPerSalvo = 1;
                this.IsNotStoppedByDebris = true;
                this.HitsAllIntersectingTargets = true;
                this.RangeToLiveMultiplier = 4f;
                this.IsLockOnWeapon = true;
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.Immobilize, 1));
                this.SetPlayerSystemUseSounds("Electric1", "Electric2", "Electric3", "Electric4");
                break;

            //-------------------------
            //---REMOTE SHIELD ENEMY USE-----
            //-------------------------
            case ShipSystemType.RemoteShield:
                this.ShotType = ShotType.Healing;
                // Healing shots aimed at allied drones below full health, each adding two turns of
                // Invincible. 0.4 / 4 = 0.1 doubles to 0.2, or 360.
                this.DamageType = global::DamageType.Healing;
                this.TargetsAlliedDrones = true;
                this.CanShotsCalculateInterceptCourses = true;
                this.TargetsMustHaveLessThanFullHealth = true;

                this.AttackMultiplier = 0.4f / 4f;
                this.FireRateMultiplier = 1f;
                this.RangeLiteral = WeaponRange._800;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 4f;
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.Invincible, 2));
                this.ShotSpeedMultiplier = 10f;
                this.SetPlayerSystemUseSounds("");
                break;

            //-------------------------
            //---MULTI-DRONE BAY OPERATIONS---
            //-------------------------
            case ShipSystemType.OperationKamichi:
            case ShipSystemType.OperationRaptor:
            case ShipSystemType.OperationWolf:
            case ShipSystemType.OperationSharpshooter:
            case ShipSystemType.OperationZero:

            case ShipSystemType.OperationShield:
            case ShipSystemType.OperationV:
            case ShipSystemType.OperationLeech:
            case ShipSystemType.OperationHorn:
            case ShipSystemType.OperationAltar:
            case ShipSystemType.OperationGlue:
            case ShipSystemType.OperationClay:
            case ShipSystemType.OperationSwarm:
                // Every operation becomes a DroneBay with the Operations ability type. In the
                // post-pass this zeroes AttackMultiplier, resets shot speed to 1 because a drone
                // type is set, and marks the system disabled during duels.
                this.Category = ShipSystemCategory.DroneBay;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Operations;
                switch (this.Type)
                {
                    case ShipSystemType.OperationKamichi:
                        this.MaxDroneCapacity = 1;
                        // Each operation deploys with MaxDroneCapacity 1. Charge turns are 10 for
                        // most of them and 5 for OperationZero.
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 30;
                        this.CanDeployDroneOfType = ShipType.KamichiInterceptor;
                        this.DeployDrone_Formation = FlockFormationType.Orbiting;
                        this.DeployDrone_Behavior = FlockBehaviorType.Buddy;
                        break;

                    case ShipSystemType.OperationRaptor:
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 15;
                        this.CanDeployDroneOfType = ShipType.RaptorLancer;
                        this.DeployDrone_Formation = FlockFormationType.FollowTheLeader;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationWolf:
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 9;
                        this.CanDeployDroneOfType = ShipType.WolfPredator;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationSharpshooter:
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 6;
                        this.CanDeployDroneOfType = ShipType.Sharpshooter;
                        this.DeployDrone_Formation = FlockFormationType.Calm;
                        this.DeployDrone_Behavior = FlockBehaviorType.Buddy;
                        break;

                    case ShipSystemType.OperationZero:
                        this.OverrideWeaponChargeTurns = 5;
                        this.MaxDroneCapacity = 1;
                        this.NumberOfShotsPerSalvo = 20;
                        this.CanDeployDroneOfType = ShipType.ZeroInterceptor;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationShield:
                        // The operations from here on tag the expansion they belong to; the
                        // earlier ones leave AssociatedExpansion at its default.
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 4;
                        this.CanDeployDroneOfType = ShipType.ProtectorAegis;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationV:
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 5;
                        this.CanDeployDroneOfType = ShipType.VVDeck;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationLeech:
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 4;
                        this.CanDeployDroneOfType = ShipType.Leech;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationHorn:
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 2;
                        this.CanDeployDroneOfType = ShipType.ForceRam;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationAltar:
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 2;
                        this.CanDeployDroneOfType = ShipType.UltraSacrifice;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationGlue:
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 1;
                        this.CanDeployDroneOfType = ShipType.MegaStickybomber;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationClay:
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 2;
                        this.CanDeployDroneOfType = ShipType.MegaClaymore;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;

                    case ShipSystemType.OperationSwarm:
                        this.AssociatedExpansion = Expansion.BetrayedHope;
                        this.MaxDroneCapacity = 1;
                        this.OverrideWeaponChargeTurns = 10;
                        this.NumberOfShotsPerSalvo = 30;
                        this.CanDeployDroneOfType = ShipType.SwarmPirateInterceptor;
                        this.DeployDrone_Formation = FlockFormationType.Diamond;
                        this.DeployDrone_Behavior = FlockBehaviorType.Attacker;
                        break;
                }
                break;

            //-------------------------
            //---Betrayed Hope DIRECT USE----
            //-------------------------
            case ShipSystemType.DivertPowerToTheShields:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                // BaseMaxAmmunition 1 makes GetDPS leave out the fire-rate factor. As a
                // DirectUseSystem its attack is zeroed in the post-pass.
                this.BaseMaxAmmunition = 1;
                this.OverrideWeaponChargeTurns = 10;
                this.SetPlayerSystemUseSounds("ComputerSound2");
                break;

            case ShipSystemType.CloakingDevice:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 8;
                this.OverrideWeaponChargeTurns = 10;
                this.SetPlayerSystemUseSounds("Ominous");
                // One of several direct-use systems marked valid for champions. No champion
                // multipliers are set, so both stay at 1.
                this.IsValidChampionAbility = true;
                break;

            case ShipSystemType.CloakingField:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 4;
                this.OverrideWeaponChargeTurns = 20;
                this.RangeLiteral = WeaponRange._1000;
                // RangeIsStrict makes GetAttackRange return the raw 1000 range, floored, with no
                // further scaling.
                this.RangeIsStrict = true;
                this.SetPlayerSystemUseSounds("Ominous");
                break;

            case ShipSystemType.DeployOrbitalBomber:
                this.Category = ShipSystemCategory.DroneBay;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Operations;
                this.OverrideWeaponChargeTurns = 10;
                this.MaxDroneCapacity = 3;
                // GetReasonInvalidForCombatScenario rejects this bay where the combat location's
                // gravity well intensity is 0 or less. No sound is set here, so the DroneBay
                // fallback in the post-pass supplies one.
                this.RequiresGravityWell = true;
                this.CanDeployDroneOfType = ShipType.OrbitalBomber;
                this.DeployDrone_Formation = FlockFormationType.Calm;
                break;

            case ShipSystemType.MercenaryHotline:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Operations;
                this.BaseMaxAmmunition = 1;
                this.OverrideWeaponChargeTurns = 50;
                // GetReasonInvalidForCombatScenario reports IsDisabledDuringDuels when the combat
                // scenario is a duel.
                this.IsDisabledDuringDuels = true;
                this.SetPlayerSystemUseSounds("ScaryEnemy");
                break;

            case ShipSystemType.Gigacannon:
                this.Category = ShipSystemCategory.Weapon;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.BaseMaxAmmunition = 5;
                this.OverrideWeaponChargeTurns = 0;
                this.ShotType = ShotType.Piercing;
                this.DamageType = global::DamageType.Giga;
                // 50/3 doubles to 100/3, giving 60000 base attack. The shot is not stopped by
                // debris or hits, and the weapon only targets the nearest flagship.
                this.AttackMultiplier = 50f/3f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._2000;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 15f;
                this.OnlyTargetsNearestFlagship = true;
                this.IsNotStoppedByDebris = true;
                this.DestroysDebrisOnContact = true;
                this.ShotIsNotStoppedByHitting = true;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                break;

            case ShipSystemType.ChampionGigacannon:
                // No flagship ability type is set, so none of the ability-only post-pass steps
                // apply. Fire rate is assigned twice and the later 0.5 stands. The 2.5 champion
                // multiplier makes non-player attack 60000 × 2.5 = 150000, spread over three shots
                // at -10, 0 and 10 degrees.
                this.Category = ShipSystemCategory.Weapon;                
                this.BaseMaxAmmunition = 5;
                this.FireRateMultiplier = 1f;
                this.ShotType = ShotType.Piercing;
                this.DamageType = global::DamageType.Giga;
                this.AttackMultiplier = 50f/3f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._2000;
                this.ShotSpeedMultiplier = 15f;
                this.OnlyTargetsNearestFlagship = true;
                this.IsNotStoppedByDebris = true;
                this.DestroysDebrisOnContact = true;
                this.ShotIsNotStoppedByHitting = true;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                this.IsValidChampionAbility = true;

                this.ChampionDamageMultiplier = 2.5f;
                this.ForcedAngleOffsetDegreesByShotIndex = new int[] { -10, 0, 10 };
                this.NumberOfShotsPerSalvo = 3;
                break;

            case ShipSystemType.AntiSwarmLasers:
            case ShipSystemType.LaserPod_AntiSwarmLasers:
                this.Category = ShipSystemCategory.Weapon;                
                this.ShotType = ShotType.Laser;
                this.DamageType = global::DamageType.Laser;

                this.AttackMultiplier = 8f;
                this.FiresAtMostOneShotPerTarget = true;
                this.IsNotStoppedByDebris = true;
                this.HitsAllIntersectingTargets = true;
                // The Small ceiling makes ApplyShipSpecificMultipliersToAttackPower return 0 for
                // any target that compares above Small.
                this.CanOnlyTargetShipsOfScaleAndDown = ShipScale.Small;
                this.SetPlayerSystemUseSounds("ZapScary");

                switch (this.Type)
                {
                    case ShipSystemType.AntiSwarmLasers:
                        this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                        this.OverrideWeaponChargeTurns = 0;
                        this.RangeLiteral = WeaponRange._1400;
                        this.BaseMaxAmmunition = 2;
                        this.FireRateMultiplier = 0.9f;
                        this.NumberOfShotsPerSalvo = 300;
                        // 8 × 8 = 64 doubles to 128, or 230400 per shot across 300 shots. The
                        // laser pod keeps 8, which doubles to 16 (28800), and holds fire until
                        // within 1000 while its literal range stays 1400.
                        this.AttackMultiplier *= 8f;
                        break;

                    case ShipSystemType.LaserPod_AntiSwarmLasers:
                        this.RangeLiteral = WeaponRange._1400;
                        this.BaseMaxAmmunition = 10;
                        this.FireRateMultiplier = 1f/20f;
                        this.NumberOfShotsPerSalvo = 300;
                        this.RangeDoNotFireUntil = WeaponRange._1000;
                        break;
                }
                break;

            case ShipSystemType.GravityMissile:
                this.Category = ShipSystemCategory.Weapon;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.BaseMaxAmmunition = 3;
                this.OverrideWeaponChargeTurns = 0;
                this.ShotType = ShotType.MissileSmall;
                this.DamageType = global::DamageType.Tracking;

                // 100/3 doubles to 200/3, giving 120000 base. On non-player ships the 0.35
                // champion factor makes it 42000, and GetWeaponFireRate cuts the rate by 0.33333.
                this.AttackMultiplier = 100f/3f;
                this.FireRateMultiplier = 0.5f;
                this.ShotSpeedMultiplier = 15f;
                this.ShotAreaOfEffect = 800;
                this.RangeLiteral = WeaponRange._4000;
                this.NumberOfShotsPerSalvo = 1;
                this.FlagshipAbilityMinYearForUnlock = 18;
                this.OnlyTargetsNearestFlagship = true;                
                this.DamageThroughShieldsMultiplier = 1f;
                this.SetPlayerSystemUseSounds("DistantExplosion");
                this.IsValidChampionAbility = true;

                this.ChampionDamageMultiplier = 0.35f;
                this.ChampionReloadMultiplier = 0.33333f;
                break;

            case ShipSystemType.Nuke:
                this.Category = ShipSystemCategory.Weapon;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.BaseMaxAmmunition = 1;
                this.OverrideWeaponChargeTurns = 0;
                this.ShotType = ShotType.MissileSmall;
                this.DamageType = global::DamageType.Tracking;

                // 200 doubles to 400, or 720000 base. It uses an 800 area of effect, environmental
                // damage and a shield bleed-through of 2.
                this.AttackMultiplier = 200f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._4000;
                this.ShotAreaOfEffect = 800;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 15f;
                this.OnlyTargetsNearestFlagship = true;
                this.FlagshipAbilityMinYearForUnlock = 9;
                this.DoesEnvironmentalDamage = true;
                this.DamageThroughShieldsMultiplier = 2f;
                this.SetPlayerSystemUseSounds("DistantExplosion");
                break;

            case ShipSystemType.Stunner:
                this.Category = ShipSystemCategory.Weapon;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.OverrideWeaponChargeTurns = 0;
                this.BaseMaxAmmunition = 5;
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                // 1/12 doubles to 1/6, or 300 base. The 1200 area of effect also hits friendly
                // ships and applies to Small and Medium scales. Each hit disables steering and all
                // target systems for 10 turns.
                this.AttackMultiplier = 1f/12f;
                this.FireRateMultiplier = 0.5f;
                this.RangeLiteral = WeaponRange._1200;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotAreaOfEffect = 1200;
                this.RangeToLiveMultiplier = 0f;
                this.AOEHitsFriendlyTargets = true;
                this.AppliesToShipScales.Add(ShipScale.Small);
                this.AppliesToShipScales.Add(ShipScale.Medium);                
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.DisableSteering, 10));
                this.DisablesAllTargetSystemsForTurns = 10;
                this.FiresFromAnyRange = true;
                this.SetPlayerSystemUseSounds("Electric1", "Electric2", "Electric3", "Electric4");
                break;

            case ShipSystemType.EjectGarbage:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 5;
                this.OverrideWeaponChargeTurns = 0;
                this.SetPlayerSystemUseSounds("LowShot1", "LowShot2");
                this.IsValidChampionAbility = true;
                // Champion reload factor 0.125: on non-player ships GetWeaponFireRate returns an
                // eighth of the normal rate.
                this.ChampionReloadMultiplier = 0.125f;
                break;

            case ShipSystemType.DeploymentJammer:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 4;
                this.OverrideWeaponChargeTurns = 20;
                // The jammer applies a 15-turn deployment-speed penalty on hit and has no range or
                // shot of its own.
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.DeploymentSpeedPenalty75, 15));
                this.SetPlayerSystemUseSounds("ComputerSound2");
                break;

            case ShipSystemType.TransferPower:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 3;
                this.OverrideWeaponChargeTurns = 10;
                // Applies only to the user's own side and only to centrepiece ships, adding a
                // 15-turn attack boost.
                this.AppliesOnlyToOwnSide = true;                
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.AttackBoost300, 15));
                this.OnlyAppliesToCenterpieces = true;
                this.SetPlayerSystemUseSounds("ComputerSound2");
                break;

            case ShipSystemType.EmergencyShieldRepairs:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 5;
                this.OverrideWeaponChargeTurns = 10;
                this.SetPlayerSystemUseSounds("ComputerSound2");
                this.IsValidChampionAbility = true;
                break;

            case ShipSystemType.Afterburner:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 3;
                this.OverrideWeaponChargeTurns = 10;
                this.AppliesOnlyToOwnSide = true;
                this.OnlyAppliesToCenterpieces = true;
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.SpeedBoost300, 5));
                this.SetPlayerSystemUseSounds("WarpOut1", "WarpOut2", "WarpOut3");
                break;

            case ShipSystemType.TransferShielding:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.BaseMaxAmmunition = 3;
                this.OverrideWeaponChargeTurns = 5;
                // Restores all shields on own and allied ships other than the user itself.
                this.DoesNotApplyToSelf = true;
                this.AppliesOnlyToOwnAndAlliedSides = true;
                this.RestoresAllShieldsToAffectedTargets = true;
                this.SetPlayerSystemUseSounds("ComputerSound2");
                break;

            case ShipSystemType.ShortwaveVirus:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.BaseMaxAmmunition = 4;
                this.RangeLiteral = WeaponRange._1000;
                // Strict 1000 range: GetAttackRange returns it unscaled.
                this.RangeIsStrict = true;
                this.OverrideWeaponChargeTurns = 0;
                this.SetPlayerSystemUseSounds("ComputerSound2");
                break;

            case ShipSystemType.SignalJammer:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.BaseMaxAmmunition = 5;
                this.OverrideWeaponChargeTurns = 20;
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.WeaponsCannotTrack, 15));
                this.SetPlayerSystemUseSounds("ComputerSound2");
                break;

            case ShipSystemType.DisableGravitySystems:
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.BaseMaxAmmunition = 2;
                this.OverrideWeaponChargeTurns = 20;
                this.SetPlayerSystemUseSounds("ComputerSound2");
                break;

            case ShipSystemType.OrbitalBomb:
                this.Category = ShipSystemCategory.Weapon;
                this.ShotType = ShotType.OrbitalBomb;
                this.DamageType = global::DamageType.Ballistic;

                // Fire rate 1/20 halves to 0.025, so GetWeaponFireRate returns 0.05. Attack 20
                // doubles to 40, or 72000, with an 800 area of effect and shield bleed-through 1.
                this.FireRateMultiplier = 1f/20f;
                this.RangeLiteral = WeaponRange._6000;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 400f;
                this.ShotSpeedMultiplier = 1.5f;

                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                this.AttackMultiplier = 20f;
                this.ShotAreaOfEffect = 800;
                this.DamageThroughShieldsMultiplier = 1f;
                           
                break;

            case ShipSystemType.SelfDestructBomb_ZeroInterceptor:
                this.Category = ShipSystemCategory.Weapon;
                this.ShotType = ShotType.OrbitalBomb;
                this.DamageType = global::DamageType.Concussive;

                this.AttackMultiplier = 12;
                this.FireRateMultiplier = 10f;
                this.BaseMaxAmmunition = 1;
                // Both the literal range and the fire threshold are 100, and firing destroys the
                // parent ship. Range-to-live 0 forces speed 1, and attack 12 doubles to 24, or
                // 43200.
                this.RangeLiteral = WeaponRange._100;
                this.RangeDoNotFireUntil = WeaponRange._100;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotAreaOfEffect = 400;
                this.DestroysParentShipOnUse = true;
                this.RangeToLiveMultiplier = 0f;
                this.DamageThroughShieldsMultiplier = 0.3f;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                break;

            case ShipSystemType.GravityLanceTurretWeapon:
                this.ShotType = ShotType.GravityLanceStrong;
                this.DamageType = global::DamageType.Gravity;

                // Gravity lance turret limited to the 170 cone. The post-pass derives
                // LimitedAngleConeStartDegrees from that cone's width.
                this.RangeLiteral = WeaponRange._900;
                this.ShotSpeedMultiplier = 3f;
                this.FireRateMultiplier = 1.3f;
                this.NumberOfShotsPerSalvo = 1;
                this.AttackMultiplier = 1f;
                this.Cone = FiringCone._170;
                this.IsNotStoppedByDebris = true;
                this.HitsAllIntersectingTargets = true;
                this.RangeToLiveMultiplier = 4f;
                this.SetPlayerSystemUseSounds("Electric1", "Electric2", "Electric3", "Electric4");
                break;

            case ShipSystemType.TaserTurretWeapon:
                // A lock-on capture beam in a 90 cone whose hits immobilize for one turn. Attack
                // 0.8 doubles to 1.6, or 2880.
                this.ShotType = ShotType.CaptureBeam;
                this.DamageType = global::DamageType.Gravity;

                this.Cone = FiringCone._90;
                this.RangeLiteral = WeaponRange._900;
                this.ShotSpeedMultiplier = 2f;
                this.FireRateMultiplier = 3f;
                this.NumberOfShotsPerSalvo = 1;
                this.AttackMultiplier = 0.8f;
                this.IsNotStoppedByDebris = true;
                this.HitsAllIntersectingTargets = true;
                this.RangeToLiveMultiplier = 4f;
                this.IsLockOnWeapon = true;
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.Immobilize, 1));
                this.SetPlayerSystemUseSounds("Electric1", "Electric2", "Electric3", "Electric4");
                break;

            case ShipSystemType.AOETurretWeapon:
                this.ShotType = ShotType.Energy;
                this.DamageType = global::DamageType.Energy;

                // An area-of-effect shot with range-to-live 0, so the post-pass forces its speed
                // to 1.
                this.Cone = FiringCone._170;
                this.RangeLiteral = WeaponRange._1400;
                this.ShotSpeedMultiplier = 1f;
                this.FireRateMultiplier = 1f;
                this.NumberOfShotsPerSalvo = 1;
                this.AttackMultiplier = 1f;
                this.ShotAreaOfEffect = 800;
                this.RangeToLiveMultiplier = 0f;
                this.SetPlayerSystemUseSounds("ZapScary");
                break;

            case ShipSystemType.MLRSTurretWeapon:
                this.ShotType = ShotType.MissileSmall;
                this.DamageType = global::DamageType.Tracking;

                // Fifteen missiles per salvo inside a 150 cone. Attack 1.1 doubles to 2.2, or 3960
                // each.
                this.Cone = FiringCone._150;
                this.RangeLiteral = WeaponRange._1800;
                this.ShotSpeedMultiplier = 1f;
                this.FireRateMultiplier = 0.2f;
                this.NumberOfShotsPerSalvo = 15;
                this.AttackMultiplier = 1.1f;
                this.RangeToLiveMultiplier = 5f;
                this.SetPlayerSystemUseSounds("LowShot1", "LowShot2");
                break;

            case ShipSystemType.OnDeathExplosion:
                this.Category = ShipSystemCategory.Weapon;
                this.ShotType = ShotType.OrbitalBomb;
                this.DamageType = global::DamageType.Energy;
                              
                // 30 doubles to 60, or 108000, fired only on death, and its area of effect also
                // hits friendly ships.
                this.AttackMultiplier = 30f; 
                this.FireRateMultiplier = 10f;
                this.RangeLiteral = WeaponRange._1000;
                this.NumberOfShotsPerSalvo = 1;                
                this.ShotAreaOfEffect = 800;
                this.AOEHitsFriendlyTargets = true;
                this.RangeToLiveMultiplier = 0f;
                this.OnlyFiresOnDeath = true;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");
                break;

            //-------------------------
            //---Betrayed Hope ABILITIES----
            //-------------------------
            case ShipSystemType.ReversePolarity:
            case ShipSystemType.ShieldTakedown:
            case ShipSystemType.ReprogramTurrets:
            case ShipSystemType.BurstRadiation:
            case ShipSystemType.MultipleLaunchRocketSystem:
            case ShipSystemType.CorruptFlagship:
            case ShipSystemType.PolarityCorruption:            
            case ShipSystemType.ConflagrateLargeShip:
            case ShipSystemType.SabotageFiringPorts:
            case ShipSystemType.Demi:
            case ShipSystemType.ConsumeLasers:
            case ShipSystemType.TripleRange:

            case ShipSystemType.SiphonShields:
            case ShipSystemType.EnergyResistance:
            case ShipSystemType.SuppressResistance:
            case ShipSystemType.Teleportation:
            case ShipSystemType.ReinforceWeaponry:
            case ShipSystemType.SlowingField:
            case ShipSystemType.RegenerateAllyShields:
            case ShipSystemType.ProtectiveSheath:
            case ShipSystemType.AttractiveDistraction:
            case ShipSystemType.ElectrifyShields:
            case ShipSystemType.SelfRepair:
            case ShipSystemType.ShadowOps:
                // Every ability in this block is tagged with the expansion. The block then splits
                // into an offensive set and a specialty set, each starting at 5 ammunition and 5
                // charge turns before per-ability overrides.
                this.AssociatedExpansion = Expansion.BetrayedHope;
                
                switch (this.Type)
                {
                    case ShipSystemType.ReversePolarity:
                    case ShipSystemType.ShieldTakedown:
                    case ShipSystemType.ReprogramTurrets:
                    case ShipSystemType.BurstRadiation:
                    case ShipSystemType.MultipleLaunchRocketSystem:
                    case ShipSystemType.CorruptFlagship:
                    case ShipSystemType.PolarityCorruption:
                    case ShipSystemType.ConflagrateLargeShip:
                    case ShipSystemType.SabotageFiringPorts:
                    case ShipSystemType.Demi:
                    case ShipSystemType.ConsumeLasers:
                    case ShipSystemType.TripleRange:

                        // Offensive abilities are DirectUseSystems, so the post-pass zeroes their
                        // attack unless a case relabels them. The rocket system below relabels
                        // itself as a Weapon.
                        this.Category = ShipSystemCategory.DirectUseSystem;
                        this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                        this.BaseMaxAmmunition = 5;
                        this.OverrideWeaponChargeTurns = 5;
                        this.SetPlayerSystemUseSounds("Explosion", "Explosion2");

                        switch (this.Type)
                        {
                            case ShipSystemType.ReversePolarity:
                                this.FlagshipAbilityMinYearForUnlock = 18;
                                this.RangeLiteral = WeaponRange._2000;
                                // The strict 2000 range is returned by GetAttackRange before any
                                // ship, difficulty or tech scaling. The same pairing recurs
                                // through this block.
                                this.RangeIsStrict = true;
                                break;

                            case ShipSystemType.ShieldTakedown:
                                this.FlagshipAbilityMinYearForUnlock = 18;
                                this.AppliesOnlyToSidesUserIsHostileTowards = true;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                break;

                            case ShipSystemType.ReprogramTurrets:
                                this.FlagshipAbilityMinYearForUnlock = 3;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                break;

                            case ShipSystemType.BurstRadiation:
                                this.FlagshipAbilityMinYearForUnlock = 1;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                // Adds a 10-turn damage-over-time modifier on hit.
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.BurstRadiationDOT, 10));
                                break;

                            case ShipSystemType.MultipleLaunchRocketSystem:
                                this.FlagshipAbilityMinYearForUnlock = 1;                                
                                this.RangeLiteral = WeaponRange._2000;

                                // Replaces the DirectUseSystem category set above, so attack
                                // survives the post-pass: 20 × 8 = 160 doubles to 320, or 576000
                                // per missile. Champions take 0.1 of that (57600) and a quarter of
                                // the fire rate, over 100 missiles, one per target.
                                this.Category = ShipSystemCategory.Weapon;
                                this.ShotType = ShotType.MissileSmall;
                                this.DamageType = global::DamageType.Tracking;

                                this.AttackMultiplier = 20f;
                                this.FiresAtMostOneShotPerTarget = true;
                                this.IsNotStoppedByDebris = true;                                
                                this.CanOnlyTargetShipsOfScaleAndUp = ShipScale.Large;
                                this.SetPlayerSystemUseSounds("ZapScary");
                                this.OverrideWeaponChargeTurns = 0;
                                this.BaseMaxAmmunition = 2;
                                this.FireRateMultiplier = 0.9f;
                                this.ShotSpeedMultiplier = 10f;
                                this.NumberOfShotsPerSalvo = 100;
                                this.AttackMultiplier *= 8f;
                                this.IsValidChampionAbility = true;

                                this.ChampionDamageMultiplier = 0.1f;
                                this.ChampionReloadMultiplier = 0.25f;
                                break;
                                
                            case ShipSystemType.CorruptFlagship:
                                this.FlagshipAbilityMinYearForUnlock = 27;
                                this.IsDisabledDuringDuels = true;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                break;

                            case ShipSystemType.PolarityCorruption:
                                // A combat-wide modifier applied on use for 10 turns. There is no
                                // range or target.
                                this.OnUseTemporaryCombatModifiers.Add(TemporaryCombatModifierEntry.CreateWithTurnDuration(CombatModifierType.PolarityCorruption, 10));
                                break;

                            case ShipSystemType.ConflagrateLargeShip:
                                this.FlagshipAbilityMinYearForUnlock = 27;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                break;

                            case ShipSystemType.SabotageFiringPorts:                                
                                this.FlagshipAbilityMinYearForUnlock = 27;
                                this.OnUseTemporaryCombatModifiers.Add(TemporaryCombatModifierEntry.CreateWithTurnDuration(CombatModifierType.SabotageFiringPorts, 5));
                                break;

                            case ShipSystemType.Demi:
                                this.FlagshipAbilityMinYearForUnlock = 9;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                break;

                            case ShipSystemType.ConsumeLasers:
                                // Applies only to the user, adding a 5-turn modifier on hit.
                                this.AppliesOnlyToSelf = true;                                
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.ConsumesLasers, 5));
                                this.IsValidChampionAbility = true;
                                break;

                            case ShipSystemType.TripleRange:
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                this.AppliesOnlyToOwnAndAlliedSides = true;
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.RangeBonus200, 5));
                                break;
                        }
                        break;

                    case ShipSystemType.SiphonShields:
                    case ShipSystemType.EnergyResistance:
                    case ShipSystemType.SuppressResistance:
                    case ShipSystemType.Teleportation:
                    case ShipSystemType.ReinforceWeaponry:
                    case ShipSystemType.SlowingField:
                    case ShipSystemType.RegenerateAllyShields:
                    case ShipSystemType.ProtectiveSheath:
                    case ShipSystemType.AttractiveDistraction:
                    case ShipSystemType.ElectrifyShields:
                    case ShipSystemType.SelfRepair:
                    case ShipSystemType.ShadowOps:
                        // Specialty abilities share the DirectUseSystem category, the Specialty
                        // ability type, and the 5-ammunition, 5-turn base.
                        this.Category = ShipSystemCategory.DirectUseSystem;
                        this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                        this.BaseMaxAmmunition = 5;
                        this.OverrideWeaponChargeTurns = 5;
                        this.SetPlayerSystemUseSounds("ComputerSound2");

                        switch (this.Type)
                        {
                            case ShipSystemType.SiphonShields:
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                break;                                

                            case ShipSystemType.EnergyResistance:
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                this.AppliesOnlyToOwnAndAlliedSides = true;                                
                                // Own and allied ships within the strict 2000 range become immune
                                // to energy for 5 turns.
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.ImmunityToEnergy, 5));
                                this.IsValidChampionAbility = true;
                                break;

                            case ShipSystemType.SuppressResistance:
                                this.FlagshipAbilityMinYearForUnlock = 27;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.ResistanceSuppressed, 10));
                                break;

                            case ShipSystemType.Teleportation:
                                this.FlagshipAbilityMinYearForUnlock = 9;
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.TeleportingManiac, 10));
                                this.AppliesOnlyToSelf = true;
                                break;

                            case ShipSystemType.ReinforceWeaponry:
                                this.FlagshipAbilityMinYearForUnlock = 18;
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.AttackBonus100, 10));
                                this.AppliesOnlyToSelf = true;
                                break;

                            case ShipSystemType.SlowingField:
                                this.RangeLiteral = WeaponRange._4000;
                                this.RangeIsStrict = true;
                                this.AppliesToShipScales.Add(ShipScale.Small);
                                this.AppliesToShipScales.Add(ShipScale.Medium);
                                this.AppliesToShipScales.Add(ShipScale.Large);
                                // The duration passed is -1; the scale list limits the effect to
                                // Small, Medium and Large ships.
                                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.SpeedPenalty80, -1));
                                break;

                            case ShipSystemType.RegenerateAllyShields:
                                this.FlagshipAbilityMinYearForUnlock = 3;
                                this.RangeLiteral = WeaponRange._2000;
                                this.RangeIsStrict = true;
                                this.AppliesOnlyToOwnAndAlliedSides = true;
                                this.DoesNotApplyToSelf = true;
                                // Affects own and allied ships other than the user, within a
                                // strict 2000 range.
                                this.IsValidChampionAbility = true;
                                break;

                            case ShipSystemType.ProtectiveSheath:
                                // The last four specialty abilities act through combat-wide
                                // modifiers on use rather than hit modifiers.
                                this.OnUseTemporaryCombatModifiers.Add(TemporaryCombatModifierEntry.CreateWithTurnDuration(CombatModifierType.ProtectiveSheath, 10));
                                break;
                                
                            case ShipSystemType.AttractiveDistraction:
                                this.FlagshipAbilityMinYearForUnlock = 18;
                                this.OnUseTemporaryCombatModifiers.Add(TemporaryCombatModifierEntry.CreateWithTurnDuration(CombatModifierType.AttractiveDistraction, 10));
                                break;
                                
                            case ShipSystemType.ElectrifyShields:
                                this.FlagshipAbilityMinYearForUnlock = 27;
                                this.OnUseTemporaryCombatModifiers.Add(TemporaryCombatModifierEntry.CreateWithTurnDuration(CombatModifierType.ElectrifyShields, 5));
                                break;
                                
                            case ShipSystemType.SelfRepair:
                                this.FlagshipAbilityMinYearForUnlock = 36;
                                this.OnUseTemporaryCombatModifiers.Add(TemporaryCombatModifierEntry.CreateWithTurnDuration(CombatModifierType.SelfRepair, 5));
                                this.IsValidChampionAbility = true;
                                break;
                                
                            case ShipSystemType.ShadowOps:
                                this.FlagshipAbilityMinYearForUnlock = 18;
                                this.AppliesOnlyToOwnSide = true;
                                break;
                        }
                        break;
                }
                break;


            //-------------------------
            //---Lost Techs ABILITIES----
            //-------------------------
            case ShipSystemType.Starburst:
                this.AssociatedExpansion = Expansion.LostTechnologies;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.Category = ShipSystemCategory.Weapon;
                this.ShotType = ShotType.BulletDouble;
                this.DamageType = global::DamageType.Ballistic;

                // Speed 25 is above 1, so the post-pass adjusts it. Attack 8 is multiplied by 8
                // further down.
                this.ShotSpeedMultiplier = 25f;
                this.TimeUntilBurstPattern = 0.15f;
                
                this.AttackMultiplier = 8f;
                this.SetPlayerSystemUseSounds("BulletDull1", "BulletDull2", "BulletDull3");
                this.OverrideWeaponChargeTurns = 6;
                this.RangeLiteral = WeaponRange._1400;
                this.BaseMaxAmmunition = 3;

                this.AttackMultiplier *= 8f;
                // Builds 0, then ±1, ±3, …, ±179 (90 odd values, each with both signs), then 180:
                // 1 + 180 + 1 = 182 offsets.
                List<int> MyOffsets = new List<int>();
                MyOffsets.Add(0);                
                for (int i = 1; i < 180; i += 2)
                {
                    MyOffsets.Add(i);
                    MyOffsets.Add(i*-1);
                }
                MyOffsets.Add(180);
                this.ForcedAngleOffsetDegreesByShotIndex = MyOffsets.ToArray();
                // The salvo size is taken from the offset list, so the two always match. Attack 8
                // × 8 = 64 doubles to 128, or 230400 per shot, and champions take 0.15 of it.
                this.NumberOfShotsPerSalvo = MyOffsets.Count;

                this.IsLockOnWeapon = false;
                this.IsDumbfire = true;

                this.FlagshipAbilityMinYearForUnlock = 6;
                this.IsValidChampionAbility = true;
                this.ChampionDamageMultiplier = 0.15f;
                break;

            case ShipSystemType.Translocator:
                this.AssociatedExpansion = Expansion.LostTechnologies;
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.BaseMaxAmmunition = 3;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                // A self-only ability with a 1600 range and 3 charges, valid for champions.
                this.OverrideWeaponChargeTurns = 3;
                this.RangeLiteral = WeaponRange._1600;
                this.AppliesOnlyToSelf = true;
                this.SetPlayerSystemUseSounds("ComputerSound");

                this.FlagshipAbilityMinYearForUnlock = 6;
                this.IsValidChampionAbility = true;
                break;

            case ShipSystemType.GeneratorOvercharge:
                this.AssociatedExpansion = Expansion.LostTechnologies;
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                // The two self-only abilities here differ in charge turns and ammunition: 5/5 and
                // 1/1.
                this.OverrideWeaponChargeTurns = 5;
                this.BaseMaxAmmunition = 5;
                this.AppliesOnlyToSelf = true;
                this.SetPlayerSystemUseSounds("MetallicWhoosh");
                break;

            case ShipSystemType.ShuffleTheCards:
                this.AssociatedExpansion = Expansion.LostTechnologies;
                this.Category = ShipSystemCategory.DirectUseSystem;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Specialty;
                this.OverrideWeaponChargeTurns = 1;
                this.BaseMaxAmmunition = 1;
                this.AppliesOnlyToSelf = true;
                this.SetPlayerSystemUseSounds("MetallicWhoosh");
                break;

            case ShipSystemType.HydralBarrier:
                this.ShotType = ShotType.CurveBar;
                this.DamageType = global::DamageType.Subspace;
                // 2/5 = 0.4 doubles to 0.8, or 1440. Fire rate 9 halves to 4.5, so
                // GetWeaponFireRate returns 9. The single pattern is parsed by name.
                this.AttackMultiplier = 1f * 2f/5f;
                this.FireRateMultiplier = 9f;
                this.RangeLiteral = WeaponRange._3000;
                this.RangeChasesUntilWithin = WeaponRange._2000;
                this.NumberOfShotsPerSalvo = 1;
                this.ShotSpeedMultiplier = 4f;
                this.RangeToLiveMultiplier = 60f;
                this.TimeToLive = 1500f;
                this.SetPlayerSystemUseSounds("Explosion", "Explosion2");

                this.SpecialBulletPatterns_General = new BulletPattern[] { (BulletPattern) Enum.Parse(typeof(BulletPattern),
                    "HydralBarrier") };
                break;

            case ShipSystemType.ArtilleryTurret:
                this.RangeToLiveMultiplier = 4f;
                this.SetPlayerSystemUseSounds("BulletDull1", "BulletDull2", "BulletDull3", "BulletDull3");
                this.IsDumbfire = true;
                this.RangeLiteral = WeaponRange._2400;
                this.Cone = FiringCone._90;
                this.ShotIsNotStoppedByHitting = true;
                this.ShotType = ShotType.BulletDouble;
                this.DamageType = global::DamageType.Flak;

                this.AttackMultiplier = 0.15f;
                // Attack 0.15 doubles to 0.3, or 540 base. Against a ship that can only be the
                // player's it is multiplied by 10, and by 0.75 while the target's shields are up.
                this.DamageMultiplierVsPlayer = 10f;
                this.DamageMultiplierVsShields = 0.75f;
                this.FireRateMultiplier = 1.75f;
                this.NumberOfShotsPerSalvo = 1;
                this.RangeToLiveMultiplier = 4f;
                this.ShotSpeedMultiplier = 14f; //shot velocity 14
                this.CanOnlyTargetShipsOfScaleAndUp = ShipScale.Large;
                this.SpecialBulletPatterns_General = new BulletPattern[] { (BulletPattern)Enum.Parse(typeof(BulletPattern),
                    "ArtilleryTurret") };
                break;

            case ShipSystemType.BeamFan:
                this.AssociatedExpansion = Expansion.LostTechnologies;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.Category = ShipSystemCategory.Weapon;
                this.ShotType = ShotType.GravityLanceStrong;
                this.DamageType = global::DamageType.Energy;

                this.FireRateMultiplier = 1f;
                this.ShotSpeedMultiplier = 25f;
                this.TimeUntilBurstPattern = 0f;

                this.AttackMultiplier = 8f;
                this.SetPlayerSystemUseSounds("LaserBouncy2", "LaserBouncy3", "LaserBouncy4");
                this.OverrideWeaponChargeTurns = 3;
                this.RangeLiteral = WeaponRange._800;
                this.BaseMaxAmmunition = 5;

                // 8 × 8 = 64 doubles to 128. The five beams each hit one target and pass through
                // everything they intersect.
                this.AttackMultiplier *= 8f;                
                this.NumberOfShotsPerSalvo = 5;

                this.IsLockOnWeapon = false;
                this.IsDumbfire = true;
                this.HitsAllIntersectingTargets = true;
                this.FiresAtMostOneShotPerTarget = true;
                this.TargetsShieldedFlagshipsFirst = true;

                this.FlagshipAbilityMinYearForUnlock = 8;
                this.IsValidChampionAbility = true;
                break;

            case ShipSystemType.OperationEntrench:
                this.AssociatedExpansion = Expansion.LostTechnologies;
                this.Category = ShipSystemCategory.DroneBay;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Operations;
                this.MaxDroneCapacity = 1;
                this.OverrideWeaponChargeTurns = 10;
                this.NumberOfShotsPerSalvo = 3;
                this.FiresSalvoSequentially = true;
                // A ring of emplacements guarding a 600 perimeter, deployed three at a time. Hits
                // add two modifiers lasting 999 turns.
                this.CanDeployDroneOfType = ShipType.HydralDefenseEmplacement;
                this.DeployDrone_Formation = FlockFormationType.Ring;
                this.DeployDrone_Behavior = FlockBehaviorType.PerimeterGuard;
                this.RangeLiteral = WeaponRange._600;
                this.RangeChasesUntilWithin = WeaponRange._600;

                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.AttackPenalty50, 999));
                this.OnHitTemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.LaserVulnerability, 999));

                this.FlagshipAbilityMinYearForUnlock = 16;
                break;

            case ShipSystemType.ClearAPath:
                this.AssociatedExpansion = Expansion.LostTechnologies;
                this.FlagshipAbilityType = PlayerFlagshipAbilityType.Offensive;
                this.Category = ShipSystemCategory.Weapon;
                this.ShotType = ShotType.Crawler;
                this.DamageType = global::DamageType.Concussive;

                this.AttackMultiplier = 1f;
                this.RangeLiteral = WeaponRange._1600;
                this.NumberOfShotsPerSalvo = 2;
                this.ShotSpeedMultiplier = 4f;
                this.TimeToLive = 1000f;
                this.SetPlayerSystemUseSounds("BulletDull1", "BulletDull2", "BulletDull3");

                this.OverrideWeaponChargeTurns = 1;
                this.BaseMaxAmmunition = 1;
                // Both surface multipliers are 1/100, and exactly one of them applies per call, so
                // attack 1 doubled to 3600 becomes 36 before the other multipliers.
                this.DamageMultiplierVsHull = 1f/100f;
                this.DamageMultiplierVsShields = 1f/100f;
                this.DestroysDebrisOnContact = true;
                this.ShotIsNotStoppedByHitting = true;
                this.OnlyTargetsNearestFlagship = true;
                this.FiresFromAnyRange = true;                
                this.SpecialBulletPatterns_General = new BulletPattern[] { (BulletPattern)Enum.Parse(typeof(BulletPattern),
                    "VWave") };

                break;
        }
        // The post-pass runs only for real types, and some steps rely on earlier ones. Shot speed
        // is adjusted before the reset-to-1 rule, attack is zeroed before categories are
        // reassigned, and the final scaling comes last.
        if (LogInvalids)
        {
            //Validation and Prep
            if (this.ShotSpeedMultiplier > 1f)
            {
                //Double ShotSpeed
                if (this.Category == ShipSystemCategory.PlayerDirectedWeapon)
                    this.ShotSpeedMultiplier *= 2f;

                // Only speeds above 1 reach here. Player-directed speeds are doubled first (18
                // becomes 36), and each such speed then goes through
                // Mat.AdjustSeverityAround1Float with 2f.
                this.ShotSpeedMultiplier = Mat.AdjustSeverityAround1Float(this.ShotSpeedMultiplier, 2f);
            }
            // Homing shot types always compute intercept courses, whatever the case set.
            if (this.ShotType.GetData().IsHoming)
                this.CanShotsCalculateInterceptCourses = true;
            // Player abilities and player-directed weapons also always compute intercept courses.
            if (this.FlagshipAbilityType != PlayerFlagshipAbilityType.None || this.Category == ShipSystemCategory.PlayerDirectedWeapon)
                this.CanShotsCalculateInterceptCourses = true;
            if (this.PlayerSystemUseSounds == null)
            {
                // Only drone bays get a fallback sound. Any other category left without sounds is
                // logged below.
                switch (this.Category)
                {
                    case ShipSystemCategory.DroneBay:
                        this.SetPlayerSystemUseSounds("ScaryEnemy");
                        break;
                }

            }
            if (this.PlayerSystemUseSounds == null)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Missing sounds for ShipSystem " + this.Type, Verbosity.Displayed);
            // A cone with non-zero width becomes a start angle half its width before 360: a width
            // of 90 gives 315. A start angle already set by a case is kept.
            if (this.Cone.GetData().AngularWidthDegrees > 0 && this.LimitedAngleConeStartDegrees == 0)
                this.LimitedAngleConeStartDegrees = 360 - (this.Cone.GetData().AngularWidthDegrees / 2);
            

            // Non-weapon categories lose all attack here. Because this runs before the
            // ShotType-based relabelling below, a system that enters as DroneBay or
            // DirectUseSystem keeps attack 0 even if it is later relabelled.
            if (this.Category != ShipSystemCategory.Weapon && this.Category != ShipSystemCategory.PlayerDirectedWeapon)
                this.AttackMultiplier = 0;
            // Ranges of 6000 or more skip drawing the range circle.
            if (this.RangeLiteral.GetData().Range >= 6000)
                this.DoesNotDrawRangeCircle = true;
            // The unset fire and chase ranges fall back to RangeLiteral. GetRelevantWeaponRange
            // then returns the literal range for every check unless a case set a different value.
            if (this.RangeDoNotFireUntil == WeaponRange.None)
                this.RangeDoNotFireUntil = this.RangeLiteral;
            if (this.RangeChasesUntilWithin == WeaponRange.None)
                this.RangeChasesUntilWithin = this.RangeLiteral;
            // Only logs; the value is kept as set.
            if ((this.Category == ShipSystemCategory.PlayerDirectedWeapon || this.FlagshipAbilityType != PlayerFlagshipAbilityType.None) &&
                this.RangeToLiveMultiplier > 1f)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: system " + this.Type + " has RangeToLiveMultiplier > 1 but is a player ability!",
                    Verbosity.Displayed);

            // Instant-fire shots, drone deployers and shots with no travel range get speed 1. That
            // replaces the adjusted value from above and keeps the zero-speed warning from firing
            // for them.
            if (this.ShotType.GetData().UsesInstaFireAnimation || this.CanDeployDroneOfType != ShipType.None ||
                this.RangeToLiveMultiplier <= 0)
                this.ShotSpeedMultiplier = 1f;

            // Both checks below only log, and they use the attack value after the non-weapon
            // zeroing.
            if (this.AttackMultiplier > 0f && this.ShotSpeedMultiplier <= 0f)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: system " + this.Type + " has attack power > 0 but no ShotSpeedMultiplier!",
                    Verbosity.Displayed);

            if (this.AttackMultiplier > 0f && this.NumberOfShotsPerSalvo <= 0)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: system " + this.Type + " has attack power > 0 but no NumberOfShotsPerSalvo!",
                    Verbosity.Displayed);

            // Any system with a ShotType that is not player-directed becomes a Weapon; otherwise a
            // system with a drone type becomes a DroneBay. This can overwrite the category a case
            // chose.
            if (this.ShotType != ShotType.None && this.Category != ShipSystemCategory.PlayerDirectedWeapon)
            {
                this.Category = ShipSystemCategory.Weapon;
            }
            else if (this.CanDeployDroneOfType != ShipType.None)
            {
                this.Category = ShipSystemCategory.DroneBay;
            }

            // Player-directed weapons always destroy debris, so setting the flag in those cases
            // adds nothing.
            if (this.Category == ShipSystemCategory.PlayerDirectedWeapon)
                this.DestroysDebrisOnContact = true;
            

            // Uses EnumString, so the spy probes read their shared key instead of their own type
            // name.
            this.Name = Language.Current.GetValue("ShipSystem_" + EnumString + "_Name");
            // Descriptions use the full Type name even where EnumString was replaced.
            if (this.FlagshipAbilityType != PlayerFlagshipAbilityType.None || this.Category == ShipSystemCategory.PlayerDirectedWeapon)
                this.SpecialAbilityDescription = Language.Current.GetValue("ShipSystem_" + Type + "_SpecialAbilityDesc");

            // The icon is loaded at size 48 from a path built from the type name, only for
            // flagship abilities.
            if (this.FlagshipAbilityType != PlayerFlagshipAbilityType.None)
                this.SpecialAbilityIcon = Game.Instance.LoadImage(
                        "Ships/SpecialAbilities/" + Type, 48,
                        CompressionType.OptionalCompressed,
                        TextureWrapMode.Clamp, Expansion.None,
                        true, true);

            // Any flagship ability that ends up as a DroneBay is blocked in duels, in addition to
            // the systems that set the flag themselves.
            if (this.FlagshipAbilityType != PlayerFlagshipAbilityType.None &&
                this.Category == ShipSystemCategory.DroneBay)
                this.IsDisabledDuringDuels = true;

            // Final scaling for every real type: fire rate is halved and attack doubled, after the
            // zeroing above, so a zeroed attack stays 0. The per-type numbers in the switch are
            // therefore half the final attack multiplier and twice the final fire-rate multiplier.
            this.FireRateMultiplier *= 0.5f;
            this.AttackMultiplier *= 2f;
        }
    }

    /// <summary>
    /// Indexed by (int)ShipSystemType, with one slot for each value below Length. Entries are null
    /// until Initialize runs, and the None slot holds a record whose post-pass was skipped.
    /// </summary>
    public static ShipSystemTypeData[] Lookup = new ShipSystemTypeData[(int)ShipSystemType.Length];
    private static bool HasInitialized = false;

    /// <summary>
    /// Sets the flag before the loop so that repeated calls return at once, then constructs every
    /// type from None up to Length in enum order. A type with no switch case, or a missing bullet
    /// pattern, throws partway through.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;
        for (ShipSystemType i = ShipSystemType.None; i < ShipSystemType.Length; i++)
            Lookup[(int)i] = new ShipSystemTypeData(i);
    }
    public void PreloadAllImages()
    {
        

    }
    /// <summary>
    /// Stores the params array as given. A call with no arguments stores an empty, non-null array,
    /// which still passes the missing-sound check.
    /// </summary>
    public void SetPlayerSystemUseSounds(params string[] SoundFilenames)
    {
        this.PlayerSystemUseSounds = SoundFilenames;
    }
    /// <summary>
    /// Same storage rule as the player setter, for the enemy sound list.
    /// </summary>
    public void SetEnemySystemUseSounds(params string[] SoundFilenames)
    {
        this.EnemySystemUseSounds = SoundFilenames;
    }

    /// <summary>
    /// Starts from 1800 × AttackMultiplier and multiplies in the design, ship or design effects,
    /// race penalties and multipliers, the player power level, a long-combat ramp, power boost,
    /// gravity tech and, for non-player ships, the champion factor. It rounds once at the end. With
    /// ShipOrNull null it estimates from the design alone, as GetDPS does.
    /// </summary>
    public int GetAttackPower(CombatSide Side, Ship ShipOrNull, ShipDesign Design,
        PilotType Pilot, bool IsForPlayerShip, bool IsForPrediction)
    {
        float Return = 1800f;
        Return *= this.AttackMultiplier;

        // A design multiplier of 0 is treated as unset and skipped, rather than zeroing the
        // result.
        if (Design != null && Design.AttackMultiplier != 0)
            Return *= Design.AttackMultiplier;

        if (ShipOrNull != null)
        {
            // The effect magnitude is added to 1: a magnitude of 0.5 gives ×1.5.
            Return *= 1f + ShipOrNull.GetEffectMagnitude(ShipModifierEffectType.Attack);
            // Cowardly flight quarters the result, so 1800 becomes 450.
            if (ShipOrNull.Flock.Behavior == FlockBehaviorType.CowardlyFlight)
                Return /= 4f;

            if (ShipOrNull.Side.SideType != CombatSideType.Player)
            {
                // Each active 10% penalty on the ship's race compounds: two give 0.9 × 0.9 = 0.81,
                // three give 0.729. Player-side ships skip this.
                int barricadeCount = ShipOrNull.Side.Race.GetData().State.GetCountOfActiveModifiersOfType(MetagameModifierType.ShipAttackPower_Penalty_10);
                for (int i = 0; i < barricadeCount; i++)
                    Return *= 0.9f;
            }
            // Each consumed laser hit adds 1%, so 25 hits give ×1.25.
            if (ShipOrNull.NumberOfConsumedLaserHits > 0)
                Return *= 1f + ((float)ShipOrNull.NumberOfConsumedLaserHits / 100.0f);
        }
        else
        {
            if (Design != null)
            {
                // Without a live ship, the attack effect comes from the design for the given side
                // and pilot.
                Return *= 1f + Design.GetEffectMagnitude(Side, Pilot, ShipModifierEffectType.Attack);

                // The penalty then comes from the race that created the design, and only when that
                // race is not None.
                if (Design.CreatedByRace != RaceType.None)
                {
                    int barricadeCount = Design.CreatedByRace.GetData().State.GetCountOfActiveModifiersOfType(MetagameModifierType.ShipAttackPower_Penalty_10);
                    for (int i = 0; i < barricadeCount; i++)
                        Return *= 0.9f;
                }
            }
        }

        // The race's scale and group multiplier applies in both paths whenever a design is given.
        if (Design != null)
            Return *= Design.CreatedByRace.GetData().State.GetShipAttackPowerMultiplier(
                    Design.TypeData.Scale, Design.TypeData.ShipGroup
                );

        if (IsForPlayerShip)
        {
            // Only player-directed weapons on the player ship use the home fleet's weapon power
            // level: the next level for predictions and the last level otherwise.
            if (this.Category == ShipSystemCategory.PlayerDirectedWeapon)
            {
                Return *= World.Instance.HomeFleet.GetAttackPowerMultiplierFromPowerLevel(IsForPrediction ? World.Instance.HomeFleet.NextPowerLevel_Weapons : World.Instance.HomeFleet.LastPowerLevel_Weapons);
            }
        }
        // After turn 500000, attack grows by 1% per extra turn. At turn 500200 ExtraMult is 200 ×
        // 0.01 = 2, so the result triples.
        if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.CurrentTurn > 500000)
        {
            float ExtraMult = (float)(World.Instance.CurrentCombat.CurrentTurn - 500000);
            ExtraMult *= 0.01f;
            Return *= 1f + ExtraMult;
        }
        if (ShipOrNull != null && ShipOrNull.GetHasEffect(ShipModifierEffectType.PowerBoost))
        {
            // Power boost adds 25% per unit of magnitude, so magnitude 2 gives ×1.5.
            Return *= 1f + (0.25f * ShipOrNull.GetEffectMagnitude(ShipModifierEffectType.PowerBoost));
        }
        TechType techType = TechType.GravityManipulation;
        // Gravity weapons get the tech bonus when the firing side's race has researched the tech,
        // or when the side is null or the player's and the player has it. The tech's special
        // ability must also exist and be enabled.
        if (this.DamageType == DamageType.Gravity && (
            (Side != null && Side.Race.GetData().State.ResearchedTechs[techType]) ||
            ((Side == null || Side.SideType == CombatSideType.Player) && World.Instance.PlayerTechs[techType])))
        {
            TechSpecial special = techType.GetData().specialAbility;
            if (special != null && special.isEnabled())
            {
                Return *= 1f + special.value;
            }
        }
        //champions
        if(!IsForPlayerShip)
        {
            // Every call that is not for the player ship applies ChampionDamageMultiplier, which
            // stays 1 unless a case changed it.
            Return *= this.ChampionDamageMultiplier;
        }
        // Rounded to the nearest integer only here, so intermediate fractions are kept.
        return Mathf.RoundToInt(Return);
    }

    /// <summary>
    /// Maps each range question to one of three ranges. Firing and target finding use
    /// RangeDoNotFireUntil, chasing uses RangeChasesUntilWithin, and lifespan, display and hit
    /// checks use RangeLiteral. An unknown check writes DebugText and falls back to the literal
    /// range.
    /// </summary>
    public WeaponRange GetRelevantWeaponRange(RangeCheckType RangeCheck)
    {
        switch (RangeCheck)
        {
            case RangeCheckType.ChoosingWhenToFire:
            case RangeCheckType.ActuallyFindTarget:
                return this.RangeDoNotFireUntil;

            case RangeCheckType.ChaseLogic:
                return this.RangeChasesUntilWithin;

            case RangeCheckType.BulletLifespan:
            case RangeCheckType.Display:
            case RangeCheckType.CanILiterallyHitThis:
                return this.RangeLiteral;

            default:
                Game.Instance.DebugText = "No switch value for " + RangeCheck +
                    " in GetRelevantWeaponRange";
                return this.RangeLiteral;
        }
    }

    public int GetAttackRange(CombatSide Side, Ship ParentShipOrNull, ShipDesign Design,
        PilotType Pilot, RangeCheckType RangeCheck, bool IsForPrediction)
    {
        // Starts from the raw range for the chosen check. For example, a raw 1000 on a player-only
        // hull with a range effect of 0.5 becomes 1000 × 2 × 1.5 = 3000 before power level and
        // tech.
        float Return = (float)this.GetRelevantWeaponRange(RangeCheck).GetData().Range;

        // Strict ranges stop here with the raw value floored, so none of the ship, difficulty,
        // power-level or tech multipliers below apply.
        if (this.RangeIsStrict)
            return Mathf.FloorToInt(Return);

        // Ships whose design can only be the player's get double range.
        if (ParentShipOrNull != null && ParentShipOrNull.Design.TypeData.CanOnlyBePlayerShip)
            Return *= 2f;

        if (ParentShipOrNull != null)
        {
            Return *= 1f + ParentShipOrNull.GetEffectMagnitude(ShipModifierEffectType.Range);
        }
        else
        {
            // With no ship, the range effect is read from the design, so the caller must pass a
            // Design whenever ParentShipOrNull is null.
            Return *= 1f + Design.GetEffectMagnitude(Side, Pilot, ShipModifierEffectType.Range);
        }

        // The difficulty range factor applies to live non-player ships, except for instant-fire
        // shots.
        if (ParentShipOrNull != null && !ParentShipOrNull.Design.TypeData.CanOnlyBePlayerShip &&
            !this.ShotType.GetData().UsesInstaFireAnimation)
            Return *= World.Instance.DifficultyCombat.AnythingButPlayerFlagshipRangeMultiplier;

        // Only player-directed weapons on the combat's player ship use the home fleet's power
        // level, with the same next/last choice as attack power.
        if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip == ParentShipOrNull
            && this.Category == ShipSystemCategory.PlayerDirectedWeapon)
        {
            Return *= World.Instance.HomeFleet.GetAttackRangeMultiplierFromPowerLevel(IsForPrediction ? World.Instance.HomeFleet.NextPowerLevel_Weapons : World.Instance.HomeFleet.LastPowerLevel_Weapons);
        }
        if (ParentShipOrNull != null && ParentShipOrNull.GetHasEffect(ShipModifierEffectType.PowerBoost))
        {
            // Power boost adds 10% range per unit of magnitude, against 25% for attack.
            Return *= 1f + (0.1f * ParentShipOrNull.GetEffectMagnitude(ShipModifierEffectType.PowerBoost));
        }
        TechType techType = TechType.GravitonGun;
        // Gravity and laser damage each have their own range tech. Both use the same
        // side-or-player research rule and require an enabled special ability.
        if (this.DamageType == DamageType.Gravity && (
            (Side != null && Side.Race.GetData().State.ResearchedTechs[techType]) ||
            ((Side == null || Side.SideType == CombatSideType.Player) && World.Instance.PlayerTechs[techType])))
        {
            TechSpecial special = techType.GetData().specialAbility;
            if (special != null && special.isEnabled())
            {
                Return *= 1f + special.value;
            }
        }
        techType = TechType.BeamRifles;
        if (this.DamageType == DamageType.Laser && (
            (Side != null && Side.Race.GetData().State.ResearchedTechs[techType]) ||
            ((Side == null || Side.SideType == CombatSideType.Player) && World.Instance.PlayerTechs[techType])))
        {
            TechSpecial special = techType.GetData().specialAbility;
            if (special != null && special.isEnabled())
            {
                Return *= 1f + special.value;
            }
        }

        return Mathf.RoundToInt(Return);
    }

    /// <summary>
    /// Returns 150 × ShotSpeedMultiplier, so the value of 1 forced in the post-pass gives 150,
    /// before effects and tech.
    /// </summary>
    public int GetShotSpeed(CombatSide Side, Ship ShipOrNull, ShipDesign Design, PilotType Pilot)
    {
        float Return = 150f;
        Return *= this.ShotSpeedMultiplier;

        // The difficulty shot-speed factor applies only during a combat, and only to ships other
        // than its player ship.
        if (ShipOrNull != null && World.Instance.CurrentCombat != null &&
            World.Instance.CurrentCombat.PlayerShip != ShipOrNull)
            Return *= World.Instance.DifficultyCombat.AnythingButPlayerFlagshipShotSpeedMultiplier;

        if (ShipOrNull != null)
        {
            Return *= 1f + ShipOrNull.GetEffectMagnitude(ShipModifierEffectType.ShotSpeed);
        }
        else
        {
            // With no ship, the shot-speed effect comes from the design, so Design must be given
            // in that case.
            Return *= 1f + Design.GetEffectMagnitude(Side, Pilot, ShipModifierEffectType.ShotSpeed);
        }
        TechType techType = TechType.MatterTransmission;
        // Ballistic, flak and piercing damage get the shot-speed tech bonus under the same
        // research rule as the other techs.
        if ((this.DamageType == DamageType.Ballistic || this.DamageType == DamageType.Flak ||
             this.DamageType == DamageType.Piercing) && (
            (Side != null && Side.Race.GetData().State.ResearchedTechs[techType]) ||
            ((Side == null || Side.SideType == CombatSideType.Player) && World.Instance.PlayerTechs[techType])))
        {
            TechSpecial special = techType.GetData().specialAbility;
            if (special != null && special.isEnabled())
            {
                Return *= 1f + special.value;
            }
        }

        return Mathf.RoundToInt(Return);
    }

    /// <summary>
    /// Returns 2 × FireRateMultiplier; the design and pilot are not read. Gravity missile: 0.5
    /// halved to 0.25 gives 0.5, and a live non-player ship multiplies that by 0.33333, giving
    /// about 0.167.
    /// </summary>
    public float GetWeaponFireRate(Ship ShipOrNull, ShipDesign Design, PilotType Pilot)
    {
        float Return = 2f;
        Return *= this.FireRateMultiplier;

        // With a live ship this reads CurrentCombat.PlayerShip, so a ship should be passed only
        // while a combat exists.
        if (ShipOrNull != null && ShipOrNull != World.Instance.CurrentCombat.PlayerShip)
        {
            Return *= this.ChampionReloadMultiplier;
        }

        return Return;
    }

    /// <summary>
    /// Estimates output from a design without a live ship: attack power × fire rate × shots, then
    /// target-specific filters. For example, 1800 attack, rate 1 and three shots give 5400 before
    /// target multipliers.
    /// </summary>
    public float GetDPS(ShipDesign Design, CombatSide Side, PilotType Pilot, Ship AgainstShip, bool IsForPlayerShip, bool IsForPrediction)
    {
        float Return = (float)this.GetAttackPower(Side, null, Design, Pilot, IsForPlayerShip, IsForPrediction);
        // Single-ammunition systems leave out the fire-rate factor, so the nuke reports its whole
        // strike rather than a rate.
        if (this.BaseMaxAmmunition != 1)
            Return *= this.GetWeaponFireRate(null, Design, Pilot);

        // With a known target and the one-shot-per-target rule, only one shot of the salvo counts.
        if (AgainstShip == null || !this.FiresAtMostOneShotPerTarget)
            Return *= this.NumberOfShotsPerSalvo;

        Return = this.ApplyShipSpecificMultipliersToAttackPower(Side, AgainstShip, Return);

        return Return;
    }

    /// <summary>
    /// Returns the input unchanged when there is no target. Otherwise it applies targeting bans and
    /// scale limits (returning 0), then player, shield and hull multipliers, the shield floor,
    /// speed deflection, damage-type resistance, the spy probe bonus and, for player abilities, the
    /// difficulty factor.
    /// </summary>
    public float ApplyShipSpecificMultipliersToAttackPower(CombatSide FiringSide, Ship AgainstShip, float AttackPowerPreviouslyCalculated)
    {
        if (AgainstShip == null)
            return AttackPowerPreviouslyCalculated;

        if (FiringSide != null)
        {
            //this may not always be used with a real firing side, in which case we'll skip the check
            //for that
            if (AgainstShip.PlayerNotAllowedToShoot && FiringSide.SideType == CombatSideType.Player)
                return 0;
        }
        // The scale limits compare enum order. A Small ceiling returns 0 for anything larger, a
        // Large floor returns 0 for anything smaller, and the ExceptPlayer ceiling exempts
        // player-only ships.
        if (AgainstShip.Design.TypeData.Scale > this.CanOnlyTargetShipsOfScaleAndDown)
            return 0;
        if (AgainstShip.Design.TypeData.Scale < this.CanOnlyTargetShipsOfScaleAndUp)
            return 0;
        if (AgainstShip.Design.TypeData.Scale > this.CanOnlyHitScaleAndDownExceptPlayer &&
            !AgainstShip.Design.TypeData.CanOnlyBePlayerShip)
            return 0;

        float Return = AttackPowerPreviouslyCalculated;
        if (AgainstShip.Design.TypeData.CanOnlyBePlayerShip)
            Return *= this.DamageMultiplierVsPlayer;

        // Shield strength is read once here and reused by the shield multiplier, the shield floor
        // and the hull check. The two surface multipliers never both apply: one needs shields
        // above 0, the other 0 or below.
        float ShieldCheck = AgainstShip.GetCurrentShieldStrength();
        if (ShieldCheck > 0f && this.DamageMultiplierVsShields != 1f)
            Return *= this.DamageMultiplierVsShields;

        if (this.KillsShieldsIfHitsThem)
        {
            // Raises damage to at least the current shield strength, so 500 against 2000 shields
            // becomes 2000.
            if (Return < ShieldCheck)
                Return = ShieldCheck;
        }

        if (ShieldCheck <= 0f && this.DamageMultiplierVsHull != 1f)
            Return *= this.DamageMultiplierVsHull;

        // Fast targets deflect damage in proportion to speed. For example, at half top speed with
        // a factor of 0.5, damage is ×0.75. The result is rounded to a whole number here.
        if (AgainstShip.Design.TypeData.DeflectionAtSpeedFactor > 0f &&
            AgainstShip.LastEffectiveSpeed > 0)
        {
            int TopSpeed = AgainstShip.GetMaxVelocity(false, false);
            // Guards the division below; a top speed of 0 skips deflection.
            if (TopSpeed > 0)
            {
                float RawPercentSpeed = AgainstShip.LastEffectiveSpeed / (float)TopSpeed;
                float FinalPercentSpeed = RawPercentSpeed * AgainstShip.Design.TypeData.DeflectionAtSpeedFactor;
                // When the speed ratio times the factor exceeds 1, Max clamps the multiplier at 0
                // instead of letting it go negative.
                Return = Mathf.RoundToInt((float)Return * Mathf.Max(0f, 1f - FinalPercentSpeed));
            }
        }

        if (this.DamageType != DamageType.None)
        {
            // The resistance lookup reads shield strength again, after the earlier multipliers
            // have been applied.
            float MyMult = AgainstShip.Design.GetIncomingHullDamageMultiplier(FiringSide,
                AgainstShip.PilotType, this.DamageType, AgainstShip.GetCurrentShieldStrength());
            Return *= MyMult;
        }
        if (FiringSide != null && AgainstShip.Side.Race != RaceType.None && FiringSide.Race != RaceType.None)
        {
            int relevantSpyProbeCount = 0;
            // Counts the firing race's spy probes over every planet of the target's race and adds
            // 5% per probe, so four probes give ×1.2.
            AgainstShip.Side.Race.GetData().State.DoForPlanets(delegate(MetaMapNode planet)
            {
                relevantSpyProbeCount += planet.SpyProbesByRace[FiringSide.Race];
            });
            Return *= 1f + (relevantSpyProbeCount * 0.05f);
        }

        if (this.FlagshipAbilityType != PlayerFlagshipAbilityType.None)
        {
            // Player flagship abilities take the difficulty's direct-damage factor, except against
            // ships flagged as never auto-targeted.
            if (!AgainstShip.Design.TypeData.NobodyEverAutoTargets)
                Return *= World.Instance.DifficultyCombat.PlayerDirectDamageMultiplier;
        }

        return Return;
    }

    /// <summary>
    /// Checks two blocking rules in order, gravity well first and duels second. Each can come from
    /// the current combat or from an earlier Result made by another process. When neither matches
    /// it returns Unknown.
    /// </summary>
    public AbilityUseResultType GetReasonInvalidForCombatScenario(CombatEncounter Combat, AbilityUseResult Result)
    {
        if (this.RequiresGravityWell && Combat.Location.GetData().GravWellIntensity <= 0)
            return AbilityUseResultType.DroneTypeRequiresGravityWell;

        // A Result made elsewhere with the same reason is passed through, so a reason another
        // process found is kept even when the current combat would not produce it.
        if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.DroneTypeRequiresGravityWell)
            return AbilityUseResultType.DroneTypeRequiresGravityWell;

        if (this.IsDisabledDuringDuels && Combat.Scenario.GetData().IsDuelScenario)
            return AbilityUseResultType.IsDisabledDuringDuels;

        if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.IsDisabledDuringDuels)
            return AbilityUseResultType.IsDisabledDuringDuels;

        return AbilityUseResultType.Unknown;
    }

    
}
