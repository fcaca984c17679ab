/*
 * Runs one combat system mounted on a ship (a weapon, a drone bay or a directly used special
 * ability) through charging, targeting, firing and activation. DoSystemStep advances the charge
 * each simulation step. Once the system is charged and allowed to fire, it calls
 * ActuallyFireSalvo, which picks targets through FindTarget and
 * GetDoesTargetPassBasicEligibilityTests (built on GetCanHit) and then spawns shots, bullet
 * patterns, instant beam hits or drones. DoSystemPerTurnLogic counts down disable turns once per
 * turn, and DoDirectUseLogic applies the type-specific effect of activated abilities; the
 * GetCan... methods report the first reason a use is refused. The paths share a per-step range
 * cache, a lock-on target id, a search throttle timer and three static scratch lists reused by
 * every instance, so targeting calls must not overlap.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class ShipSystem
{
    /// <summary>
    /// Scratch list for the random-pick step at the end of FindTarget. It is static, so every
    /// ShipSystem shares it. It is filled and cleared within a single FindTarget call, which
    /// therefore must not run inside another FindTarget call.
    /// </summary>
    private static readonly List<Ship> tempStatic_Helper_GetTarget = new List<Ship>();
    /// <summary>
    /// Result buffer that GetEnemyShipsIntersectingInstaFireShot clears and returns on every call.
    /// A caller must finish reading the returned list before the next call, because the same list
    /// object is refilled. FindTarget and ActuallyFireSalvo both clear it after use.
    /// </summary>
    private static readonly List<Ship> tempStatic_GetEnemyShipsIntersectingInstaFireShot = new List<Ship>();
    /// <summary>
    /// Ship IDs to skip for the rest of the current salvo. ActuallyFireSalvo clears it at salvo
    /// start and adds each target when FiresAtMostOneShotPerTarget is set. It then passes the list
    /// into FindTarget, so later shots of that salvo look for different ships.
    /// </summary>
    private static readonly List<int> tempStatic_excludedTargetIDs = new List<int>();

    /// <summary>
    /// Immutable per-type stats for this system, loaded in the constructor from the ShipSystemType.
    /// Almost every rule below reads its flags, so changing the type means creating a new
    /// ShipSystem.
    /// </summary>
    public ShipSystemTypeData TypeData;
    /// <summary>
    /// Counts salvos that fired or deployed something, not individual shots. ActuallyFireSalvo
    /// increments it once at the end of a successful non-prediction salvo. It is serialized last
    /// and only read back for worlds at or above HighNumbersInConflicts.
    /// </summary>
    public int NumberOfTimesFired;
    /// <summary>
    /// Reads World.Instance.CurrentCombat on every access. Members that use this property
    /// dereference the result directly, so they expect a combat to be running when called.
    /// </summary>
    private static CombatEncounter Combat
    {
        get
        {
            return World.Instance.CurrentCombat;
        }
    }
    /// <summary>
    /// Limited ammunition used so far, checked against TypeData.BaseMaxAmmunition in
    /// GetCurrentAmmunition. DoSystemStep and DoDirectUseLogic only increase it for types whose
    /// BaseMaxAmmunition is above zero, so unlimited systems keep it at 0.
    /// </summary>
    public int SpentAmmunition = 0;
    /// <summary>
    /// This represents the time spent since this weapon was previously fired.
    /// </summary>
    public float SecondsSpentChargingThisShot = 1200f;
    /// <summary>
    /// Incremented once per DoDeployDrone call, even when that call spawns several drone ships, and
    /// compared with TypeData.MaxDroneCapacity in GetCurrentDronesRemaining.
    /// </summary>
    public int SpentDrones = 0;
    /// <summary>
    /// Gate for flagship weapons in DoSystemStep. One authorization allows one firing attempt;
    /// DoSystemStep clears the flag before calling ActuallyFireSalvo, so the attempt uses it up
    /// even if no target is found.
    /// </summary>
    public bool IsAuthorizedToFire = false;
    /// <summary>
    /// When set to something higher than zero, the current system will not fire.  Set to two to have it not fire until 2 turns have elapsed.
    /// </summary>
    public int IsTemporarilyDisabledForTurns = 0;
    /// <summary>
    /// When set to > 0, will prevent this system from finding its target, for a few simulations.  
    /// It'll just count down, as a way to do coarse grain optimization to reduce unnecessary looping
    /// </summary>
    public float SecondsRemainingUntilAnotherFindTargetCheckAllowed = 0;
    /// <summary>
    /// The target the last lock-on shot was fired at
    /// </summary>
    public int LastTargetID = -1;
    /// <summary>
    /// Non-serialized reference to the ship this is on
    /// </summary>
    public Ship ParentShip = null;

    /// <summary>
    /// Per-step cache for GetAttackRange; -1 means not yet computed. DoSystemStep resets it every
    /// step, before any range lookup made during that step.
    /// </summary>
    private int _thisFrameRangeComputation = -1;
    /// <summary>
    /// Set to 1 on abilities swapped in by ShuffleTheCards. Nothing in this class reads it or
    /// counts it down.
    /// </summary>
    public float NonSimReplacementFadeInTime = 0;

    #region Constructors and Serializers
    /// <summary>
    /// Private so that instances come only from Create or DeserializeFrom. TypeData is resolved
    /// here and its images are preloaded as soon as the system exists.
    /// </summary>
    private ShipSystem(Ship ParentShip, ShipSystemType Type)
    {
        this.ParentShip = ParentShip;
        TypeData = Type.GetData();
        PreloadAllImages();
    }
    /// <summary>
    /// Plain factory over the private constructor. DoDirectUseLogic also uses it to add a new
    /// weapon to other ships when AddsWeaponType is set.
    /// </summary>
    public static ShipSystem Create(Ship ParentShip, ShipSystemType Type)
    {
        return new ShipSystem(ParentShip, Type);
    }

    /// <summary>
    /// Writes nine values in a fixed order that DeserializeFrom reads back in the same order and
    /// types. A new field must be appended in both places, and its read must be guarded by a
    /// WorldSerializationVersion check so older saves still load.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        Buffer
            .AddItem((Int32)this.TypeData.Type)
            .AddItem(this.SpentAmmunition)
            .AddItem(this.SecondsSpentChargingThisShot)
            .AddItem(this.SpentDrones)
            .AddItem(this.IsAuthorizedToFire)
            .AddItem(this.IsTemporarilyDisabledForTurns)
            .AddItem(this.SecondsRemainingUntilAnotherFindTargetCheckAllowed)
            .AddItem(this.LastTargetID)
            .AddItem(this.NumberOfTimesFired);
    }
    public static ShipSystem DeserializeFrom(Ship ParentShip, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        // The type is read first because the constructor needs it to load TypeData before the
        // remaining fields are assigned.
        ShipSystemType Type = (ShipSystemType)InputBuffer.ReadInt32();
        ShipSystem ToReturn = new ShipSystem(ParentShip, Type);
        ToReturn.SpentAmmunition = InputBuffer.ReadInt32();
        ToReturn.SecondsSpentChargingThisShot = InputBuffer.ReadFloat();
        ToReturn.SpentDrones = InputBuffer.ReadInt32();
        ToReturn.IsAuthorizedToFire = InputBuffer.ReadBool();
        // Older saves stored the disable state as a float. It is divided by 2.5 and floored into
        // whole turns: 6.0 becomes 2, and anything below 2.5 becomes 0, which means enabled.
        if (DeserializingWorldVersion < WorldSerializationVersion.AlteredMiscWeaponData)
            ToReturn.IsTemporarilyDisabledForTurns = Mathf.FloorToInt(InputBuffer.ReadFloat() / 2.5f);
        else
            ToReturn.IsTemporarilyDisabledForTurns = InputBuffer.ReadInt32();
        ToReturn.SecondsRemainingUntilAnotherFindTargetCheckAllowed = InputBuffer.ReadFloat();
        ToReturn.LastTargetID = InputBuffer.ReadInt32();
        // Saves older than HighNumbersInConflicts have no fire count, so NumberOfTimesFired stays
        // at its default of 0.
        if (DeserializingWorldVersion >= WorldSerializationVersion.HighNumbersInConflicts)
            ToReturn.NumberOfTimesFired = InputBuffer.ReadInt32();
        return ToReturn;
    }
    #endregion

    #region Main Getters
    /// <summary>
    /// Delegates to the type data with the ship's side, design and pilot. It also passes whether
    /// this ship is the current combat's player ship, so it needs a running combat even outside a
    /// fight step.
    /// </summary>
    public int GetAttackPower(bool IsForPrediction)
    {
        return TypeData.GetAttackPower(ParentShip.Side, ParentShip, ParentShip.Design, ParentShip.PilotType, ParentShip == World.Instance.CurrentCombat.PlayerShip, IsForPrediction);
    }
    /// <summary>
    /// NOTE: This does not work for flagship direct fire weapons, which don't have ammunition because they don't require it from a tactical supply store...
    /// </summary>
    /// <returns></returns>
    public int GetMaxAmmunition()
    {
        return TypeData.BaseMaxAmmunition;
    }
    /// <summary>
    /// Returns -1 while the system is disabled, otherwise the remaining ammunition clamped at zero;
    /// for example, max 3 with 5 spent gives 0. Callers that test for &lt;= 0 therefore treat a
    /// disabled system the same as an empty one.
    /// </summary>
    public int GetCurrentAmmunition()
    {
        if (this.GetIsDisabled() == true)
            return -1; //not available!
        int ToReturn = this.GetMaxAmmunition() - this.SpentAmmunition;
        if (ToReturn < 0)
            ToReturn = 0;
        return ToReturn;
    }
    /// <summary>
    /// Same rules as GetCurrentAmmunition, but counted against TypeData.MaxDroneCapacity: -1 when
    /// disabled, never below 0 otherwise.
    /// </summary>
    public int GetCurrentDronesRemaining()
    {
        if (this.GetIsDisabled() == true)
            return -1; //not available!
        int ToReturn = TypeData.MaxDroneCapacity - SpentDrones;
        if (ToReturn < 0)
            ToReturn = 0;
        return ToReturn;
    }
    /// <summary>
    /// Returns -1 for direct-fire flagship weapons and for systems that still have ammunition or
    /// drones left. A disabled system reports -1 ammo, which is not above zero, so it is treated as
    /// waiting for replacement. With no combat running, the full wait is returned; otherwise the
    /// combat's progress for AbilityIndex is subtracted, e.g. 30 - 12 = 18.
    /// </summary>
    public int GetCurrentTurnsUntilSpecialAbilityReplacement(int AbilityIndex)
    {
        if (TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon)
            return -1;
        int CurrentAmmo = TypeData.Category == ShipSystemCategory.DroneBay ? this.GetCurrentDronesRemaining() : this.GetCurrentAmmunition();
        if (CurrentAmmo > 0)
            return -1; //not ready!
        int MaxTurnsUntilReplacement = this.GetMaxTurnsUntilSpecialAbilityReplacement();
        if (World.Instance.CurrentCombat == null)
            return MaxTurnsUntilReplacement;
        return MaxTurnsUntilReplacement - World.Instance.CurrentCombat.TurnProgressTowardReplacingAbility[AbilityIndex];
    }
    /// <summary>
    /// Operations abilities get 10000 turns, so in practice they never come back within a fight.
    /// Every other ability type returns 30.
    /// </summary>
    public int GetMaxTurnsUntilSpecialAbilityReplacement()
    {
        switch (TypeData.FlagshipAbilityType)
        {
            case PlayerFlagshipAbilityType.Operations: return 10000; //never replenishes
            //all special abilities replenish after 30 turns now.
            default: return 30;
        }
    }
    public float GetWeaponFireRate()
    {
        return TypeData.GetWeaponFireRate(ParentShip, ParentShip.Design, ParentShip.PilotType);
    }
    /// <summary>
    /// Returns 1 / weapon fire rate, which is the time in seconds this spends charging between shots.
    /// </summary>
    /// <returns></returns>
    public float GetWeaponChargeTime()
    {
        // A per-type turn override takes precedence and is multiplied by 2.5: 4 override turns
        // give 10. Otherwise the charge time is the inverse of the fire rate, so 0.5 shots per
        // second gives 2 seconds. A non-positive rate gives 1000, which the initial charge of 1200
        // already exceeds.
        if (TypeData.OverrideWeaponChargeTurns > 0)
            return TypeData.OverrideWeaponChargeTurns * 2.5f;

        float fr = GetWeaponFireRate();
        if (fr <= 0)
            return 1000;
        return 1f / fr;
    }

    public void PreloadAllImages()
    {
        TypeData.PreloadAllImages();
    }
    #endregion
    public void UpdateNonFixedAnimations()
    {
        
    }
    /// <summary>
    /// Any nonzero turn count counts as disabled; GetCurrentAmmunition, GetCurrentDronesRemaining,
    /// the GetCan... checks and DoSystemStep all rely on this.
    /// </summary>
    public bool GetIsDisabled()
    {
        return IsTemporarilyDisabledForTurns != 0;
    }
    #region DeployDrone
    /// <summary>
    /// Returns the first reason a drone deployment is refused, or Unknown when it is allowed. Each
    /// live check is followed by a mirror check. If a Result produced by another process already
    /// carries that same reason, the reason is returned at the same priority, so the reported
    /// reason matches the earlier one. The checks run in this order: disabled, out of drones,
    /// cooldown, EMP, gravity well, then duel.
    /// </summary>
    public AbilityUseResultType GetCanDoDeployDrone(AbilityUseResult Result)
    {
        if (GetIsDisabled() == true)
            return AbilityUseResultType.SystemIsDisabled;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsDisabled)
            return AbilityUseResultType.SystemIsDisabled;
        else if (this.GetCurrentDronesRemaining() <= 0)
            return AbilityUseResultType.SystemHasNoRemainingDrones;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemHasNoRemainingDrones)
            return AbilityUseResultType.SystemHasNoRemainingDrones;
        else if (this.GetWeaponChargeTime() > 0 && this.SecondsSpentChargingThisShot < this.GetWeaponChargeTime())
            return AbilityUseResultType.SystemIsStillOnCooldown;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsStillOnCooldown)
            return AbilityUseResultType.SystemIsStillOnCooldown;
        else if (Combat.EMPTurnsRemaining > 0)
            return AbilityUseResultType.CombatAreaIsEMPd;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.CombatAreaIsEMPd)
            return AbilityUseResultType.CombatAreaIsEMPd;
        else if (TypeData.RequiresGravityWell && Combat.Location.GetData().GravWellIntensity <= 0)
            return AbilityUseResultType.DroneTypeRequiresGravityWell;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.DroneTypeRequiresGravityWell)
            return AbilityUseResultType.DroneTypeRequiresGravityWell;
        else if (this.TypeData.IsDisabledDuringDuels && Combat.Scenario.GetData().IsDuelScenario)
            return AbilityUseResultType.IsDisabledDuringDuels;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.IsDisabledDuringDuels)
            return AbilityUseResultType.IsDisabledDuringDuels;
        else
            return AbilityUseResultType.Unknown;
    }
    /// <summary>
    /// This simulates firing a drone at point blank.  So, it just spawns it at point blank.
    /// </summary>
    public void DoDeployDrone()
    {
        // The salvo size doubles as the number of drone ships spawned per deployment. Values below
        // 1 are raised to 1, so a call always spawns at least one ship.
        int NumberToIterateOver = TypeData.NumberOfShotsPerSalvo;
        if (NumberToIterateOver < 1)
            NumberToIterateOver = 1; //no zero-shots, you see
        // Every ship of one deployment joins the same new flock on the parent's side, so they
        // share behavior and formation. A Buddy flock is also linked to the parent ship's ID.
        Flock NewFlock = ParentShip.Side.GetNewFlock();
        NewFlock.Behavior = TypeData.DeployDrone_Behavior;
        if (NewFlock.Behavior == FlockBehaviorType.Buddy)
            NewFlock.AIRelatedShipID = this.ParentShip.PrimaryKeyID;
        NewFlock.Formation = TypeData.DeployDrone_Formation;
        for (int i = 0; i < NumberToIterateOver; i++)
        {
            Ship NewShip = Ship.CreateNewOnServerOnly(NewFlock, TypeData.CanDeployDroneOfType, ParentShip.PilotType, null);
            // Immobile drones in a multi-drone deployment are spread evenly around the parent, at
            // twice the range of RangeChasesUntilWithin. Four drones, for example, go at 0, 90,
            // 180 and 270 degrees. A single drone, or any drone that can move, spawns on the
            // parent's position.
            if (NewShip.GetMaxVelocity(true, true) <= 0 && NumberToIterateOver > 1)
            {
                NewShip.SetWorldLocation(ParentShip.WorldLocation.GetPointAtAngleAndDistance((360.0 / NumberToIterateOver) * i, 2 * TypeData.RangeChasesUntilWithin.GetData().Range).ToVector2());
            }
            else
            {
                NewShip.SetWorldLocation(ParentShip.WorldLocation);
            }
                
            // Recording the deploy turn matters because DoSystemStep blocks Weapon-category
            // systems on a ship until a turn after DeployedOnTurn.
            NewShip.DeployedOnTurn = Combat.CurrentTurn;
            // While RemainingFadeInTime is positive, GetCanHit and
            // GetDoesTargetPassBasicEligibilityTests reject the new drone, so it cannot be
            // targeted during its 0.75 second fade-in.
            NewShip.RemainingFadeInTime = 0.75f;
            NewShip.FadingInFromOffset = ParentShip.GetRandomDroneBayOffset();

            // The drone bay's OnHitTemporaryModifiers are copied onto each new drone as well.
            if (TypeData.OnHitTemporaryModifiers.Count > 0)
            {
                NewShip.TemporaryModifiers.AddRange(TypeData.OnHitTemporaryModifiers);
            }

            // Because this runs inside the loop, the use sound plays once per spawned drone.
            PlayOnUseSound();
        }
        // Player statistics and SpentDrones rise by one per deployment, no matter how many ships
        // were spawned.
        if (ParentShip == Combat.PlayerShip) Combat.Stats_SpecialAbilityUsesByType[TypeData.Type]++;
        SpentDrones++;
    }
    #endregion

    /// <summary>
    /// Use this one if you want a shallow check that just confirms the basics are checked...
    /// </summary>
    /// <param name="CheckType"></param>
    /// <returns></returns>
    public Ship FindTarget(List<int> ExcludedTargetIDs, RangeCheckType CheckType, bool IsForPrediction)
    {
        // Target search priority: an attack order's ship, then a still-valid lock-on target, then
        // (if not throttled) the first strategy block whose flag is set and which finds a ship,
        // and finally a random pick among all eligible ships. The first non-null result wins. It
        // returns null without a parent ship, when wanderer rules forbid firing, or when nothing
        // qualifies.
        if (this.ParentShip == null)
            return null;

        // These wanderer-mode gates match those at the top of ActuallyFireSalvo. A wanderer can
        // only fire if both its design and this system allow it, and a non-wanderer cannot use
        // systems restricted to wanderer mode.
        if ((this.ParentShip.Flock.Behavior == FlockBehaviorType.Wanderer))
        {
            if (!this.ParentShip.Design.TypeData.CanFireInWandererMode)
                return null;
            if (!this.TypeData.CanFireInWandererMode)
                return null;
        }
        else
        {
            if (this.TypeData.CanOnlyFireWhenInWandererMode)
                return null;
        }

        // A valid attack order wins over every other rule. Its target is tested as a direct order
        // with ranges checked. If it differs from a held lock, the lock is dropped. An ineligible
        // or missing order target falls through to the normal rules.
        FlockOrder CurrentOrder = this.ParentShip.Flock.GetCurrentValidOrder();
        if (CurrentOrder != null)
        {
            switch (CurrentOrder.TypeData.Type)
            {
                case FlockOrderType.Attack:
                    Ship target = Combat.GetShipByID(CurrentOrder.RelatedShipID);
                    if (this.GetDoesTargetPassBasicEligibilityTests(target, ExcludedTargetIDs, /*is direct order?*/true, CheckType, /*careabout range since it's a direct order*/true))
                    {
                        if (this.LastTargetID != -1 && this.LastTargetID != target.PrimaryKeyID)
                            this.LastTargetID = -1;
                        return target;
                    }
                    else
                    {
                        //not valid, fall through to the other targeting rules
                        break;
                    }
            }
        }

        //keep the last target while it stays valid, unless we only target the nearest flagship
        if (this.LastTargetID != -1 && this.TypeData.OnlyTargetsNearestFlagship == false)
        {
            // A lock-on target is kept while it passes the checks as a direct order, so the
            // DoNotAutotargetIfWanderer rule cannot drop it. This check runs before the throttle,
            // so a lock is returned even while searches are throttled. Weapons restricted to the
            // nearest flagship skip lock reuse.
            Ship target2 = Combat.GetShipByID(this.LastTargetID);
            if (target2 == null || this.GetDoesTargetPassBasicEligibilityTests(target2, ExcludedTargetIDs, true /*treated as a direct order*/, CheckType, /*careabout range since it's a direct order*/true) == false)
                this.LastTargetID = -1;
            else
                return target2;
        }

        //coarse optimization
        if (IsForPrediction == false)
        {
            // Only real searches are throttled; prediction searches always continue. Returning
            // null here leaves the timer untouched, and DoSystemStep counts it down.
            if (this.SecondsRemainingUntilAnotherFindTargetCheckAllowed > 0)
                return null;
        }

        #region Only Target Nearest Flagship
        // Each strategy block below runs only when its type flag is set. It scans hostile ships,
        // or friendly ones when TargetsAlliedDrones is set, and returns its best pick if there is
        // one. Otherwise it falls through to the next block and finally to the random pick, so
        // with several flags set, the earliest block that finds a ship wins.
        if (TypeData.OnlyTargetsNearestFlagship == true)
        {
            Ship BestTarget = null;

            Ship.ProcessorDelegate act = (drone) =>
            {
                if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                    return;

                // Keeps the nearest eligible ship by approximate distance. The strict greater-than
                // test keeps the earlier candidate on ties.
                if (BestTarget == null || Mat.ApproxDistanceBetweenPointsFast(ParentShip.WorldLocation, BestTarget.WorldLocation) > Mat.ApproxDistanceBetweenPointsFast(ParentShip.WorldLocation, drone.WorldLocation))
                    BestTarget = drone;
            };

            if (TypeData.TargetsAlliedDrones)
                ParentShip.Side.DoForShipsIAmFriendlyTowards(act);
            else
                ParentShip.Side.DoForShipsIAmHostileTowards(act);
            if (BestTarget != null)
                return BestTarget;
        }
        #endregion
        #region Highest health target (for mobile repair)
        if (TypeData.TargetsHighestHealthTarget == true)
        {
            Ship BestTarget = null;

            Ship.ProcessorDelegate act = (drone) =>
            {
                if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                    return;

                // Keeps the eligible ship with the most current hull strength; ties keep the first
                // ship met in iteration order.
                if (BestTarget == null || drone.GetCurrentHullStrength() > BestTarget.GetCurrentHullStrength())
                    BestTarget = drone;
            };

            if (TypeData.TargetsAlliedDrones)
                ParentShip.Side.DoForShipsIAmFriendlyTowards(act);
            else
                ParentShip.Side.DoForShipsIAmHostileTowards(act);
            if (BestTarget != null)
                return BestTarget;
        }
        #endregion
        #region Highest health unshielded flagship target
        if (TypeData.TargetsUnshieldedFlagshipsFirst == true)
        {
            Ship BestTarget = null;

            Ship.ProcessorDelegate act = (drone) =>
            {
                // Only flagships with no shields left qualify here; among them, the one with the
                // highest current hull is kept.
                if (drone.Design.TypeData.IsFlagshipType == false || drone.GetCurrentShieldStrength() > 0)
                    return;

                if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                    return;
                //it is a flagship with no shields

                if (BestTarget == null)
                {
                    BestTarget = drone;
                }
                else
                {
                    if (drone.GetCurrentHullStrength() > BestTarget.GetCurrentHullStrength())
                        BestTarget = drone;
                }
            };

            if (TypeData.TargetsAlliedDrones)
                ParentShip.Side.DoForShipsIAmFriendlyTowards(act);
            else
                ParentShip.Side.DoForShipsIAmHostileTowards(act);
            if (BestTarget != null)
                return BestTarget;
        }
        #endregion
        #region Lowest shield flagship target
        if (TypeData.TargetsShieldedFlagshipsFirst == true)
        {
            Ship BestTarget = null;

            Ship.ProcessorDelegate act = (drone) =>
            {
                // Only flagships that still have shields qualify; the one with the weakest current
                // shields is kept, so the weapon finishes off the nearest-to-broken shield first.
                if (drone.Design.TypeData.IsFlagshipType == false || drone.GetCurrentShieldStrength() <= 0)
                    return;

                if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                    return;
                //it is a flagship with shields

                if (BestTarget == null)
                {
                    BestTarget = drone;
                }
                else
                {
                    if (drone.GetCurrentShieldStrength() < BestTarget.GetCurrentShieldStrength())
                        BestTarget = drone;
                }
            };

            if (TypeData.TargetsAlliedDrones)
                ParentShip.Side.DoForShipsIAmFriendlyTowards(act);
            else
                ParentShip.Side.DoForShipsIAmHostileTowards(act);
            if (BestTarget != null)
                return BestTarget;
        }
        #endregion
        #region Highest Health Centerpiece
        if (TypeData.TargetsCenterpiecesFirst == true)
        {
            Ship BestTarget = null;

            Ship.ProcessorDelegate act = (drone) =>
            {
                // Only designs that may be centerpieces qualify; the one with the highest current
                // hull wins.
                if (drone.Design.TypeData.MayBeCenterpiece == false)
                    return;

                if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                    return;

                if (BestTarget == null)
                {
                    BestTarget = drone;
                }
                else
                {
                    if (drone.GetCurrentHullStrength() > BestTarget.GetCurrentHullStrength())
                        BestTarget = drone;
                }
            };

            if (TypeData.TargetsAlliedDrones)
                ParentShip.Side.DoForShipsIAmFriendlyTowards(act);
            else
                ParentShip.Side.DoForShipsIAmHostileTowards(act);
            if (BestTarget != null)
                return BestTarget;
        }
        #endregion
        #region Shield Ram/Shield Munition
        //weapons that do extra damage against shields go for a shielded target first
        if ((this.TypeData.DamageThroughShieldsMultiplier > 0 || this.TypeData.DamageMultiplierVsShields > 1f) ||
            this.TypeData.KillsShieldsIfHitsThem)
        {
            // Weapons that pass damage through shields, multiply damage against shields above 1,
            // or kill shields on hit take the first eligible shielded ship in iteration order.
            // After a pick, the delegate returns immediately for the remaining ships.
            Ship BestTarget = null;

            Ship.ProcessorDelegate act = (drone) =>
            {
                if (BestTarget != null)
                    return; //don't bother

                if (drone.GetCurrentShieldStrength() <= 0)
                    return; //fails our eligibility test

                if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                    return;

                BestTarget = drone;
            };

            if (TypeData.TargetsAlliedDrones)
                ParentShip.Side.DoForShipsIAmFriendlyTowards(act);
            else
                ParentShip.Side.DoForShipsIAmHostileTowards(act);
            if (BestTarget != null)
                return BestTarget;
        }
        #endregion
        #region InstaFire shot with multiple possible targets
        // Beam weapons that hit every ship on the line pick the target whose aim line also crosses
        // the most other ships. This block only runs for CanILiterallyHitThis checks. Starting
        // from -1 means the first eligible ship is taken even with zero extra hits, and ties keep
        // the earlier ship.
        if (TypeData.HitsAllIntersectingTargets == true && CheckType == RangeCheckType.CanILiterallyHitThis)
        {
            int highestTargetCount = -1;
            Ship highestTargetCountTarget = null;

            Ship.ProcessorDelegate act = (drone) =>
            {
                if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                    return;

                // The count comes from the shared intersection buffer; only its Count is read
                // here, before the next candidate refills it.
                int highestTargetCountNow = GetEnemyShipsIntersectingInstaFireShot(ParentShip.WorldLocation.GetAngleToDegrees(drone.WorldLocation), drone).Count;
                if (highestTargetCountNow > highestTargetCount)
                {
                    highestTargetCount = highestTargetCountNow;
                    highestTargetCountTarget = drone;
                }
            };

            if (TypeData.TargetsAlliedDrones)
                ParentShip.Side.DoForShipsIAmFriendlyTowards(act);
            else
                ParentShip.Side.DoForShipsIAmHostileTowards(act);
            // Clears the shared buffer so no ship references from this scoring pass stay in the
            // static list.
            tempStatic_GetEnemyShipsIntersectingInstaFireShot.Clear();
            if (highestTargetCountTarget != null)
                return highestTargetCountTarget;
        }
        #endregion
        //Otherwise pick a random eligible target
        if (tempStatic_Helper_GetTarget.Count > 0)
            tempStatic_Helper_GetTarget.Clear();

        // The fallback is the only path that also requires GetMayBeTargeted. It collects every
        // eligible ship into the shared scratch list and then picks one.
        Ship.ProcessorDelegate acu = (drone) =>
        {
            if (drone.GetMayBeTargeted() == false)
                return;
            if (GetDoesTargetPassBasicEligibilityTests(drone, ExcludedTargetIDs, false, CheckType, true) == false)
                return;

            tempStatic_Helper_GetTarget.Add(drone);
        };

        if (TypeData.TargetsAlliedDrones)
            ParentShip.Side.DoForShipsIAmFriendlyTowards(acu);
        else
            ParentShip.Side.DoForShipsIAmHostileTowards(acu);

        // When nothing is eligible, real searches are throttled for 0.5 seconds of step time.
        // DoSystemStep zeroes the timer each step for the player's ship, so the player is not
        // delayed.
        if (tempStatic_Helper_GetTarget.Count <= 0)
        {
            if (IsForPrediction == false)
                this.SecondsRemainingUntilAnotherFindTargetCheckAllowed = 0.5f;
            return null;
        }

        // Next(0, Count) yields an index from 0 to Count - 1; with three candidates, one of
        // indices 0, 1 or 2 is used. The list is cleared afterwards so the next call starts empty.
        Ship ToReturn = tempStatic_Helper_GetTarget[World.Instance.CombatRandom.Next(0, tempStatic_Helper_GetTarget.Count)];
        tempStatic_Helper_GetTarget.Clear();
        return ToReturn;
    }

    /// <summary>
    /// The beam starts at the ship's position and ends at the bullet-lifespan attack range along
    /// the given angle; it uses the per-step range cache through GetAttackRange.
    /// </summary>
    public void GetBeamEndpoints(float BeamAngleDegrees, out ZenmevelPoint originPoint_World, out ZenmevelPoint targetPoint_World)
    {
        originPoint_World = this.ParentShip.WorldLocation.ToZenmevelPoint();
        Vector2 resultPoint = originPoint_World.GetPointAtAngleAndDistance(BeamAngleDegrees, this.GetAttackRange(RangeCheckType.BulletLifespan, false)).ToVector2();
        targetPoint_World = ZenmevelPoint.FromUnityVector2(resultPoint);
    }

    /// <summary>
    /// Returns the shared static buffer, so its contents last only until the next call. Normally
    /// only ships hostile to the firer are collected. Under PolarityCorruption every ship except
    /// the firer counts. The primary target is left out in both cases because callers hit it
    /// separately.
    /// </summary>
    public List<Ship> GetEnemyShipsIntersectingInstaFireShot(float BeamAngleDegrees, Ship PrimaryTarget)
    {
        List<Ship> result = tempStatic_GetEnemyShipsIntersectingInstaFireShot;
        result.Clear();
        if (Combat.GetIsCurrentlyInEffect(CombatModifierEffectType.PolarityCorruption) == false)
        {
            ParentShip.Side.DoForShipsIAmHostileTowards((drone) =>
            {
                if (drone == PrimaryTarget)
                    return;
                if (Helper_GetDoesLineIntersectWithShip(BeamAngleDegrees, drone) == false)
                    return;
                result.Add(drone);
            });
        }
        else
        {
            Combat.DoForShips((drone) =>
            {
                if (drone == PrimaryTarget)
                    return;
                if (drone == ParentShip)
                    return;
                if (Helper_GetDoesLineIntersectWithShip(BeamAngleDegrees, drone) == false)
                    return;
                result.Add(drone);
            });
        }
        return result;
    }
    /// <summary>
    /// Each ship is approximated by an axis-aligned square of side 2 × CollisionRadiusShot centered
    /// on it, with the corner rounded to whole units. Radius 20 at (100.4, 50), for example, gives
    /// X 80, Y 30, Width 40, Height 40. The beam endpoints are recomputed on every call.
    /// </summary>
    public bool Helper_GetDoesLineIntersectWithShip(float BeamAngleDegrees, Ship Ship)
    {
        ZenmevelPoint point1;
        ZenmevelPoint point2;
        this.GetBeamEndpoints(BeamAngleDegrees, out point1, out point2);
        ZenmevelRectangle tempRect = ZenmevelRectangle.AllZerosInstance;
        tempRect.X = Mathf.RoundToInt(Ship.WorldLocation.x - Ship.Design.TypeData.CollisionRadiusShot);
        tempRect.Y = Mathf.RoundToInt(Ship.WorldLocation.y - Ship.Design.TypeData.CollisionRadiusShot);
        tempRect.Width = Ship.Design.TypeData.CollisionRadiusShot * 2;
        tempRect.Height = Ship.Design.TypeData.CollisionRadiusShot * 2;
        return Mat.LineIntersectsRectangle(tempRect.X, tempRect.Y, tempRect.Width, tempRect.Height, point1, point2);
    }

    #region GetDoesTargetPassBasicEligibilityTests
    /// <summary>
    /// Rejection checks run in order, and the first failure returns false. IsDirectOrder only
    /// affects the wanderer rule. CareAboutRangesAndSoForth only switches the range and firing-arc
    /// checks. ExcludedTargetIDs may be null, which excludes nothing.
    /// </summary>
    public bool GetDoesTargetPassBasicEligibilityTests(Ship target, List<int> ExcludedTargetIDs, bool IsDirectOrder, RangeCheckType CheckType, bool CareAboutRangesAndSoForth)
    {
        if (target == null)
            return false;

        #region Fading In
        if (target.RemainingFadeInTime > 0)
            return false;
        #endregion
        #region Immunity to All Damage
        if (target.Design.TypeData.ImmuneToAllDamage || target.IsCompletelyHiddenAndDisabled)
            return false;//can't touch me
        #endregion
        #region Only Target Nearest Flagship
        // A nearest-flagship weapon can never accept a non-flagship, whichever path asked.
        if (TypeData.OnlyTargetsNearestFlagship == true && target.Design.TypeData.IsFlagshipType == false)
            return false;
        #endregion
        #region Only Powerups when captured
        // Powerups become targets only after they are captured.
        if (target.Design.TypeData.IsPowerup && !target.IsCaptured)
            return false;
        #endregion
        #region Shield Ram
        // Shield-ram weapons need the target's shields above half of max, using integer division.
        // With max 100, a current shield of 50 is rejected and 51 is accepted; a target with no
        // shields is always rejected.
        if (TypeData.DoesShieldRamLogic == true)
        {
            int currentShieldStrength = target.GetCurrentShieldStrength();
            if (currentShieldStrength <= 0)
                return false;
            if (currentShieldStrength <= target.GetMaxShieldStrength() / 2)
                return false;
        }
        #endregion

        //at this point our logic for the default search is down.  Time to start with the specifics...

        if (GetCanHit(target, /*Overrides allegiance in most contexts*/false) == false)
            return false;

        // NobodyEverAutoTargets ships can still be hit under a CanILiterallyHitThis check, but
        // every other check type refuses them, so they are never picked automatically by those
        // searches.
        switch (CheckType)
        {
            case RangeCheckType.CanILiterallyHitThis:
                break;
            default:
                if (target.Design.TypeData.NobodyEverAutoTargets == true)
                    return false; //this drone doesn't qualify as something that can be targeted
                break;
        }
        #region Range
        if (TypeData.FiresFromAnyRange == false && CareAboutRangesAndSoForth == true)
        {
            // The range comes from GetAttackRange, which returns the per-step cached value once
            // computed, whatever CheckType is passed later in the same step.
            int shotRange = this.GetAttackRange(CheckType, false);
            if (Mat.ApproxDistanceBetweenPointsFast(ParentShip.WorldLocation, target.WorldLocation, shotRange) > shotRange )
                return false;
        }
        #endregion
        #region Is Wanderer
        if (IsDirectOrder == false && target.Design.TypeData.DoNotAutotargetIfWanderer == true && target.Flock.Behavior == FlockBehaviorType.Wanderer)
        {
            return false;
        }
        #endregion
        #region Target is immune to the type of damage we deliver
        // A target whose hull multiplier for this damage type is zero or less is immune and
        // skipped; systems with DamageType.None skip this test.
        if (TypeData.DamageType != DamageType.None && target.GetIncomingHullDamageMultiplier(TypeData.DamageType) <= 0)
            return false;
        #endregion
        #region Target already has been targeted by a 'once per salvo' effect that has overlapped a seek.  Don't seek further
        if (ExcludedTargetIDs != null && ExcludedTargetIDs.Contains(target.PrimaryKeyID))
            return false;
        #endregion

        #region Is Cloaked
        // Cloaked targets need a weapon able to fire at cloaked ships. Shadow-cloaked targets need
        // the firing ship to be shadow-cloaked too.
        switch (target.CloakingType)
        {
            case CloakingType.Cloaking:
                if (TypeData.CanFireAtCloakedTargets == false)
                    return false;
                break;
            case CloakingType.Shadow:
                if (this.ParentShip.CloakingType != CloakingType.Shadow)
                    return false;
                break;
        }
        #endregion

        #region WeaponDealsNoDamage
        // DPS is evaluated against this specific target, so a weapon that would deal nothing to it
        // is not worth firing at that ship.
        if (TypeData.GetDPS(this.ParentShip.Design, this.ParentShip.Side, this.ParentShip.PilotType, target, false, false) <= 0)
            return false; //if it deals no damage, it's not a valid target: we won't bother
        #endregion

        #region Firing Arc
        // The arc check is last. GetIsPointInFiringArc accepts every point for systems whose cone
        // width is zero or less.
        if (GetIsPointInFiringArc(target.WorldLocation.ToZenmevelPoint()) == false && CareAboutRangesAndSoForth == true)
            return false;
        #endregion

        return true;
    }
    #endregion

    /// <summary>
    /// Avoids having invalid data cause the whole shebang to crash out...
    /// </summary>
    /// <returns></returns>
    public void PlayOnUseSound()
    {
        // Without a parent ship there is no position or side to play from. The player's side uses
        // the player sound set, as does any system with no enemy set. The pick uses
        // FrivolousRandom instead of CombatRandom. Volume comes from the combat's contextual
        // multiplier for the ship's position and ownership.
        if(ParentShip == null)
            return;
        string[] usingGroup;
        if (TypeData.EnemySystemUseSounds == null || ParentShip.Side.SideType == CombatSideType.Player)
            usingGroup = TypeData.PlayerSystemUseSounds;
        else
            usingGroup = TypeData.EnemySystemUseSounds;
        if (usingGroup == null || usingGroup.Length == 0)
            return; //no assignment yet!
        
        string SoundToPlay = usingGroup[Configuration.FrivolousRandom.Next(0, usingGroup.Length)];
        if ( SoundToPlay == "" )
            return; //no sound there!
        Game.Instance.PlaySound(SoundToPlay, Combat.GetContextualSoundMultiplier(this.ParentShip.WorldLocation, this.ParentShip.Side.SideType == CombatSideType.Player, this.ParentShip == World.Instance.CurrentCombat.PlayerShip));
    }

    /// <summary>
    /// Draws the range circle or cone of this system around its ship.
    /// </summary>
    public void RenderAttackRange(UnityRenderer R, List<int> RangesAlreadyDrawnForShip, bool AllowDrawingOfAnyPlayerAbility)
    {
        // Systems flagged to hide their circle, and systems with no literal range, draw nothing.
        if (TypeData.DoesNotDrawRangeCircle)
            return;

        if (TypeData.RangeLiteral == WeaponRange.None)
            return;

        // On player-only designs, only the direct-fire weapon that is next in line gets its range
        // drawn, unless the caller allows every player ability.
        if (ParentShip.Design.TypeData.CanOnlyBePlayerShip && !AllowDrawingOfAnyPlayerAbility)
        {
            if (TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.DirectFireWeapon ||
                World.Instance.HomeFleet.NextDirectFireWeaponIndex != ParentShip.GetIndexOfDirectFireWeapon(this))
                return;
        }

        // Weapons whose shots do not live by range but have an area of effect show the area size
        // instead. Everything else shows the display range, asked for as a prediction once the
        // turn's action display time has run out.
        int RangeNow;

        //the point here is to represent bullets missing way in the area.
        if (TypeData.RangeToLiveMultiplier <= 0 && TypeData.ShotAreaOfEffect > 0)
            RangeNow = TypeData.ShotAreaOfEffect;
        else
            RangeNow = GetAttackRange(RangeCheckType.Display, World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 );

        // A zero or negative range has nothing to draw.
        if (RangeNow <= 0)
        {
            return;
        }

        // Ranges above 10000000 are not drawn at all.
        if (RangeNow > 10000000)
            return;

        ZenmevelPoint myShipLocation = ZenmevelPoint.FromUnityVector2(ParentShip.WorldLocation);
        ZenmevelPoint drawLocation = Game.Instance.PointToCursor(myShipLocation);
        int ActualRange = RangeNow;

        // RangesAlreadyDrawnForShip collects every exact range already drawn for this ship, so two
        // systems with the same range draw one circle. A null list turns that deduplication off.
        if (RangesAlreadyDrawnForShip == null || RangesAlreadyDrawnForShip.Contains(ActualRange) == false)
        {
            if (RangesAlreadyDrawnForShip != null)
                RangesAlreadyDrawnForShip.Add(ActualRange);

            float rangeMultiplier = 1;

            bool isCone = TypeData.Cone != FiringCone.Unlimited;
            GameImage imageToDraw = null;

            // The radius index is only used for cones; a cone whose width has no matching prebuilt
            // image draws nothing.
            int data = Circle.GetRadiusIndex(TypeData.Cone.GetData().AngularWidthDegrees);
            //just skip if we don't have a valid one
            if (isCone && data < 0)
                return;

            // Picks the nearest prebuilt sprite size and scales it: 0–349 uses 300, 350–449 uses
            // 400, 450–589 uses 500, and larger uses 800. A range of 420, for example, uses the
            // 400 sprite at 1.05, then multiplied by the camera zoom.
            if (ActualRange <= 349)
            {
                if (isCone) imageToDraw = Circle.Cones300[data].Image;
                else imageToDraw = Circle.Circle300.Image;

                rangeMultiplier = ((float)ActualRange / 300f);
            }
            else if (ActualRange <= 449)
            {
                if (isCone) imageToDraw = Circle.Cones400[data].Image;
                else imageToDraw = Circle.Circle400.Image;

                rangeMultiplier = ((float)ActualRange / 400f);
            }
            else if (ActualRange <= 589)
            {
                if (isCone) imageToDraw = Circle.Cones500[data].Image;
                else imageToDraw = Circle.Circle500.Image;

                rangeMultiplier = ((float)ActualRange / 500f);
            }
            else
            {
                if (isCone) imageToDraw = Circle.Cones800[data].Image;
                else imageToDraw = Circle.Circle800.Image;

                rangeMultiplier = ((float)ActualRange / 800f);
            }

            rangeMultiplier *= Game.Instance.Zoom;

            float angle = 0;
            // Cones are rotated an extra 90 degrees on top of the ship's facing so the sprite
            // lines up with it; circles just use the facing.
            if (isCone)
                angle = (float)Mat.SafeAngleAddDegrees(90.0, Mat.RadiansToDegrees((float)ParentShip.CurrentAngleRadians));
            else
                angle = Mat.RadiansToDegrees((float)ParentShip.CurrentAngleRadians);

            // if the player is not the owner of this weapon, we draw with modified hue
            bool isEnemyWeapon = false;
            // Sides that are not hostile toward the player get a 0.55 hue shift, which is set on
            // the renderer just before this draw call.
            if (!ParentShip.Side.GetIsHostileTowardsPlayer())
            {
                isEnemyWeapon = true;
                R.NextHueShift = 0.55f;
            }

            R.DrawImageScaled(imageToDraw, drawLocation.X, drawLocation.Y, ColorMath.White, isEnemyWeapon ? ShaderType.Normal : ShaderType.Normal, angle, 0f, rangeMultiplier, DrawFrom.CenterScreen, DrawLayer.Combat_AttackRangesBySeries);
        }
    }
    /// <summary>
    /// Non-player ships compute the range once per step; later calls in that step return the cached
    /// value whatever CheckType or IsForPrediction they pass. The player's ship recomputes on every
    /// call. DoSystemStep resets the cache at the start of each step.
    /// </summary>
    public int GetAttackRange(RangeCheckType CheckType, bool IsForPrediction)
    {
        if (this._thisFrameRangeComputation == -1 || this.ParentShip == World.Instance.CurrentCombat.PlayerShip)
            this._thisFrameRangeComputation = TypeData.GetAttackRange(this.ParentShip.Side, this.ParentShip, this.ParentShip.Design, this.ParentShip.PilotType, CheckType, IsForPrediction);
        return this._thisFrameRangeComputation;
    }
    public int GetShotSpeed()
    {
        return TypeData.GetShotSpeed(this.ParentShip.Side, this.ParentShip, this.ParentShip.Design, this.ParentShip.PilotType);
    }
    /// <summary>
    /// Called once per turn. It counts down disable turns until the system works again: 2 becomes
    /// 1, then 0, which means enabled.
    /// </summary>
    public void DoSystemPerTurnLogic()
    {
        if(this.IsTemporarilyDisabledForTurns > 0)
        {
            this.IsTemporarilyDisabledForTurns--;
            if (this.IsTemporarilyDisabledForTurns < 0)
                this.IsTemporarilyDisabledForTurns = 0;
        }
    }
    #region DoSystemStep
    /// <summary>
    /// Per-step driver. It counts down the search throttle, resets the range cache, and charges the
    /// system. If the system is charged and its category and gates allow, it fires a salvo, then
    /// spends ammunition and restarts charging on success. Systems that only fire on death never
    /// act here.
    /// </summary>
    public void DoSystemStep(float EffectiveDeltaTime)
    {
        if (TypeData.OnlyFiresOnDeath)
            return;

        float overallDelta = EffectiveDeltaTime;

        #region Handle speed up of searching after target assignment, or after acquisition of nothing to target
        if (this.SecondsRemainingUntilAnotherFindTargetCheckAllowed > 0)
        {
            // The player's ship never waits on the search throttle; the timer is zeroed before the
            // countdown.
            if (this.ParentShip == World.Instance.CurrentCombat.PlayerShip)
                this.SecondsRemainingUntilAnotherFindTargetCheckAllowed = 0; //player shouldn't have to wait

            this.SecondsRemainingUntilAnotherFindTargetCheckAllowed -= EffectiveDeltaTime;
            if (this.SecondsRemainingUntilAnotherFindTargetCheckAllowed < 0)
                this.SecondsRemainingUntilAnotherFindTargetCheckAllowed = 0;
        }
        #endregion
        // Resetting here means the first range lookup in this step recomputes it from the ship's
        // current state.
        this._thisFrameRangeComputation = -1;
        // A disabled system neither charges nor fires. Its charge time is kept as is and continues
        // once it is enabled again.
        if(this.GetIsDisabled())
        {
            return; //no charigng or firing for me!
        }
        // Charge accumulates with the step delta and is clamped at the charge time once reached.
        // With a 2 second charge and 0.5 second steps, for example, the system becomes ready on
        // the fourth step.
        this.SecondsSpentChargingThisShot += EffectiveDeltaTime;
        if (this.SecondsSpentChargingThisShot < this.GetWeaponChargeTime())
            return;
        this.SecondsSpentChargingThisShot = this.GetWeaponChargeTime();


        // Flagship drone bays stay charged here but are never fired from this step.
        if (TypeData.Category == ShipSystemCategory.DroneBay && TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.None)
            return;

        // Flagship weapons fire only when authorized. The authorization is used up here, before
        // targeting, so a salvo that finds nothing still uses it but keeps its charge.
        if (TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.None && TypeData.Category == ShipSystemCategory.Weapon)
        {
            // is authorized to fire AND is charged
            if (!IsAuthorizedToFire)
                return;

            //this shot will be fired now, reset the button status
            IsAuthorizedToFire = false;
        }

        bool doesFire = false;

        // The category decides whether this step fires at all: weapons need a real shot type,
        // drone bays always try, and player-directed weapons depend on ownership and attack mode.
        switch (TypeData.Category)
        {
            case ShipSystemCategory.Weapon:
                doesFire = TypeData.ShotType != ShotType.None;

                // A weapon on a ship deployed this turn (or later) waits until a later turn before
                // firing.
                if (ParentShip.DeployedOnTurn >= Combat.CurrentTurn)
                    return;

                break;
            case ShipSystemCategory.DroneBay:
                doesFire = true;
                break;
            // Player-directed weapons on other ships always try to fire. On the player's ship,
            // only the weapon at LastDirectFireWeaponIndex fires, and only in a mode that allows
            // it; TargetPoint also needs a point other than the zero point.
            case ShipSystemCategory.PlayerDirectedWeapon:
                if (World.Instance.CurrentCombat.PlayerShip != ParentShip)
                {
                    doesFire = true;
                }
                else
                {
                    if (World.Instance.HomeFleet.LastDirectFireWeaponIndex == ParentShip.GetIndexOfDirectFireWeapon(this))//only the player can fire direct fire weapons
                    {
                        switch (World.Instance.CurrentCombat.PlayerCurrentAttackMode)
                        {
                            case PlayerAttackMode.HoldFire: break;
                            case PlayerAttackMode.SelectedTargets:
                            case PlayerAttackMode.Autofire:
                                doesFire = true;
                                break;
                            case PlayerAttackMode.TargetPoint:
                                if (World.Instance.CurrentCombat.PlayerCurrentlyDirectFiringAt != ZenmevelPoint.ZeroZeroPoint)
                                    doesFire = true;
                                break;
                        }
                    }
                }
                break;
        }

        #region Last Target's being stupid
        // With a lock held, FindTarget is run again; if it no longer returns the locked ship, the
        // lock is cleared before the salvo runs.
        if (doesFire == true)
        {
            if (LastTargetID != -1)
            {
                Ship target = FindTarget(null, RangeCheckType.ActuallyFindTarget, false);
                if (target != null && target.PrimaryKeyID == LastTargetID)
                    overallDelta *= 10f; //special bonus!
                else
                    LastTargetID = -1;
            }
        }
        #endregion

        #region ActuallyFired
        // On a successful salvo, limited-ammo systems spend one round and the charge restarts from
        // zero. A failed salvo keeps the full charge, so the next step tries again at once.
        if (doesFire == true)
        {
            if (ActuallyFireSalvo(false, null) == true)
            {
                if (TypeData.BaseMaxAmmunition > 0)
                {
                    if (ParentShip == Combat.PlayerShip) Combat.Stats_SpecialAbilityUsesByType[TypeData.Type]++;
                    this.SpentAmmunition++;
                }
                this.SecondsSpentChargingThisShot = 0;
            }
        }
        #endregion
    }
    #region ActuallyFireSalvo
    /// <summary>
    /// Fires one salvo, or with DoPredictionOnly runs the same targeting without spawning anything
    /// and collects the chosen ships into TargetShipListForPrediction. Prediction searches ignore
    /// the search throttle. Returns true when at least one shot or drone deployment happened or
    /// would happen.
    /// </summary>
    public bool ActuallyFireSalvo(bool DoPredictionOnly, List<Ship> TargetShipListForPrediction)
    {
        if (this.ParentShip != null)
        {
            if ((this.ParentShip.Flock.Behavior == FlockBehaviorType.Wanderer))
            {
                if (!this.ParentShip.Design.TypeData.CanFireInWandererMode)
                    return false;
                if (!this.TypeData.CanFireInWandererMode)
                    return false;
            }
            else
            {
                if (this.TypeData.CanOnlyFireWhenInWandererMode)
                    return false;
            }
        }

        bool FiredSomething = false;
        bool InfiniteAmmo = TypeData.BaseMaxAmmunition <= 0;
        // Unlike DoDeployDrone, no minimum is applied here, so a salvo size of zero or less runs
        // no iterations and returns false.
        int numberToIterateOver = TypeData.NumberOfShotsPerSalvo;

        // The exclusion list is cleared once per salvo, so FiresAtMostOneShotPerTarget only
        // spreads shots within one salvo.
        tempStatic_excludedTargetIDs.Clear();
        
        FiredSomething = false;
        //once a primary target is found, later shots of a salvo with forced angle offsets reuse it
        Ship primaryTarget = null;
        int salvoNumber = 0;
        for (int i = 0; i < numberToIterateOver; i++)
        {
            //can deploy drone even if currently not targeting anything, because of self-acquisition
            if (this.GetCanDoDeployDrone(null) == AbilityUseResultType.Unknown)
            {
                // Each iteration may also deploy drones when GetCanDoDeployDrone allows it.
                // DoDeployDrone spends drone capacity, so later iterations stop deploying once
                // drones run out.
                if(!DoPredictionOnly)
                    DoDeployDrone();
                FiredSomething = true;
            }

            // Only TargetPoint mode sets this; the shot is then aimed at a raw angle instead of
            // given a ship target.
            bool canShipOverride = false; // only TargetPoint fires at a raw angle instead of at a ship
            // The shot part of an iteration runs only for systems with positive attack power;
            // systems without it can still deploy drones.
            if (GetAttackPower(false) > 0) //would do no damage
            {
                // A limited-ammo weapon stops the salvo when empty. Ammunition is not spent per
                // shot here; DoSystemStep spends one round per successful salvo.
                if (!InfiniteAmmo && this.GetCurrentAmmunition() <= 0)
                {
                    break;
                }

                Ship target = null;
                Vector2 overriddenTargetLocation = ZenmevelPoint.ZeroZeroPoint.ToVector2();
                bool gotValidOverridetarget = false;

                // For patterns with forced per-shot angle offsets, every shot after the first
                // reuses the first shot's target, so the spread stays centered on one ship.
                if (primaryTarget != null && TypeData.ForcedAngleOffsetDegreesByShotIndex != null)
                {
                    gotValidOverridetarget = true;
                    target = primaryTarget;
                    overriddenTargetLocation = target.WorldLocation;
                }
                else
                {
                    // The player's own directed weapon picks its aim from the current attack mode
                    // instead of from FindTarget alone; HoldFire finds nothing, which ends the
                    // salvo.
                    if (this.TypeData.Category == ShipSystemCategory.PlayerDirectedWeapon && World.Instance.CurrentCombat.PlayerShip == this.ParentShip)
                    {
                        switch (World.Instance.CurrentCombat.PlayerCurrentAttackMode)
                        {
                            case PlayerAttackMode.HoldFire: break;
                            case PlayerAttackMode.Autofire:
                                {
                                    target = this.FindTarget(tempStatic_excludedTargetIDs, RangeCheckType.ActuallyFindTarget, DoPredictionOnly);
                                    if (target != null)
                                    {
                                        overriddenTargetLocation = target.WorldLocation;
                                        gotValidOverridetarget = true;
                                    }
                                }
                                break;
                            case PlayerAttackMode.SelectedTargets:
                                //go through the currently selected targets and try them
                                if (World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index >= World.Instance.CurrentCombat.PlayerCurrentlyFiringAtShips.Count)
                                    World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index = 0;
                                // Round-robin over the player's selected ships, starting at the
                                // stored index and stopping after one full lap. With three ships
                                // and the index at 1, for example, it tries 1, then 2, then 0. The
                                // first live, eligible ship is used, and the index moves past it
                                // so the next shot starts at the following ship.
                                int firstIndexTried = World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index;
                                do
                                {
                                    if (World.Instance.CurrentCombat.PlayerCurrentlyFiringAtShips.Count <= 0)
                                        break;
                                    if (World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index >= World.Instance.CurrentCombat.PlayerCurrentlyFiringAtShips.Count)
                                        World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index = 0;
                                    target = World.Instance.CurrentCombat.PlayerCurrentlyFiringAtShips[World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index];
                                    if (target != null && target.GetCurrentHullStrength() > 0 &&
                                        GetDoesTargetPassBasicEligibilityTests(target, null, true /* direct order: from player in this case*/, RangeCheckType.CanILiterallyHitThis, true /* check for ranges and such too*/))
                                    {
                                        World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index++;
                                        break;
                                    }
                                    else
                                        target = null;

                                    World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index++;
                                    if (World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index >= World.Instance.CurrentCombat.PlayerCurrentlyFiringAtShips.Count)
                                        World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index = 0;
                                } while (firstIndexTried != World.Instance.CurrentCombat.PlayerCurrentFiringAtShip_Index);


                                // When no selected ship qualifies, an automatic search under the
                                // CanILiterallyHitThis rules fills in.
                                if (target == null)
                                {
                                    target = FindTarget(tempStatic_excludedTargetIDs, RangeCheckType.CanILiterallyHitThis, DoPredictionOnly);
                                }
                                if (target != null)
                                {
                                    overriddenTargetLocation = target.WorldLocation;
                                    gotValidOverridetarget = true;
                                }
                                break;
                            // TargetPoint fires at the chosen map point, not at a ship, so target
                            // stays null and the shot is aimed by angle.
                            case PlayerAttackMode.TargetPoint:
                                if (World.Instance.CurrentCombat.PlayerCurrentlyDirectFiringAt != ZenmevelPoint.ZeroZeroPoint)
                                {
                                    overriddenTargetLocation = World.Instance.CurrentCombat.PlayerCurrentlyDirectFiringAt.ToVector2();
                                    gotValidOverridetarget = true;
                                    canShipOverride = true;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Non-player systems end the salvo as soon as FindTarget finds nothing;
                        // earlier shots of the salvo still count.
                        target = this.FindTarget(tempStatic_excludedTargetIDs, RangeCheckType.ActuallyFindTarget, DoPredictionOnly);
                        if (target == null)
                        {
                            break;
                        }
                        else
                        {
                            overriddenTargetLocation = target.WorldLocation;
                            gotValidOverridetarget = true;
                        }
                    }
                }

                // With no ship and no point to aim at, the salvo ends here.
                if (gotValidOverridetarget == false)
                {
                    break; //outta here
                }

                // Recorded even when null in TargetPoint mode; only shots with forced angle
                // offsets reuse it.
                primaryTarget = target;
                bool interceptIsInEffect = false;
                // Under AttractiveDistraction, non-homing shots from sides hostile to the player
                // are redirected at the player's ship, and the shot is then aimed by angle toward
                // it.
                if (Combat.GetIsCurrentlyInEffect(CombatModifierEffectType.AttractiveDistraction) && ParentShip.Side.GetIsHostileTowardsPlayer() && TypeData.ShotType.GetData().IsHoming == false)
                {
                    if (target != null)
                        target = Combat.PlayerShip;
                    overriddenTargetLocation = Combat.PlayerShip.WorldLocation;
                    interceptIsInEffect = true;
                }

                // Predictions skip everything with side effects: shots, sounds, environmental
                // penalties and fired-upon flags.
                if (DoPredictionOnly == false)
                {
                    #region Special Bullet Patterns
                    // A bullet pattern chosen for this salvo replaces the single shot and is
                    // spawned aimed at the target location.
                    BulletPattern specialBulletPattern = this.GetBulletPatternToUseForNextSalvo();
                    if (specialBulletPattern != BulletPattern.None)
                    {
                        float computedAngleOffset = this.ParentShip.WorldLocation.GetAngleToDegrees(overriddenTargetLocation);
                        BulletPatternData.Lookup[(int)specialBulletPattern].DoSpawn(this, this.ParentShip.WorldLocation, computedAngleOffset, /*unscaled bullet patterns from weapons, currently*/ true);
                    }
                    else
                    #endregion
                    {
                        Shot NewShot = Shot.Create(TypeData.ShotType, this.ParentShip.Side);
                        NewShot.SetWorldLocation(this.ParentShip.WorldLocation);
                        NewShot.Origin = this;
                        // Angle-aimed shots get a heading and no target; every other shot gets the
                        // target ship itself.
                        if (canShipOverride || interceptIsInEffect)
                            NewShot.CurrentAngleRadians = Mat.DegreesToRadiansD(this.ParentShip.WorldLocation.GetAngleToDegrees(overriddenTargetLocation));
                        else
                            NewShot.Target = target;

                        NewShot.AttackPower = GetAttackPower(false);
                        NewShot.ToHitChance = 100; //we now just always hit, since there's no actual falloff or tracking in this game, so no point giving a percentage there
                        // Sequential salvos delay each shot by its index times a random 0.2–0.3
                        // seconds; the third shot (index 2), for example, waits 0.4–0.6 seconds.
                        if (TypeData.FiresSalvoSequentially == true)
                            NewShot.RemainingDelayUntilEntersSim = ((float)salvoNumber) * World.Instance.CombatRandom.NextFloat(0.2f, 0.3f);
                        // Shot lifetime distance is the bullet-lifespan range scaled by the type's
                        // multiplier; a multiplier of zero gives a distance of zero.
                        NewShot.RangeToLive = this.GetAttackRange(RangeCheckType.BulletLifespan, false) * TypeData.RangeToLiveMultiplier;
                        NewShot.RangeToNotCollideWithDebris = 100;
                        // Dumbfire shots leave along the ship's current facing, overriding any
                        // heading set above.
                        if (TypeData.IsDumbfire)
                            NewShot.CurrentAngleRadians = ParentShip.CurrentAngleRadians;
                        Combat.Shots.Add(NewShot);
                        NewShot.PlayJustFiredSound();
                        // Weapons that do environmental damage, fired inside a gravity well, lower
                        // the contract node's Environmental value by 20 and shift the owner's
                        // influence by 4 for every shot.
                        if (TypeData.DoesEnvironmentalDamage == true)
                        {
                            if (Combat.Location.GetData().GravWellIntensity > 0)
                            {
                                Combat.RelatedContract.ParentNode.ShiftRCIValue(RCIBarType.Environmental, -20, false);
                                Combat.RelatedContract.ParentNode.Owner.State.ShiftInfluence(InfluenceFactorType.UsageOfNuclearWeaponsInOrbit, 4);
                            }
                        }
                        // Firing at a ship marks its flock as fired upon, notifies it when the
                        // firer is cloaked, records a lock for lock-on weapons, and flags when a
                        // centerpiece-capable enemy shoots the player's ship.
                        if (target != null)
                        {
                            //this flag is only used to determine panic
                            if(!target.Design.TypeData.IsSpyProbe)
                                target.Flock.HasBeenFiredUpon = true; //this is how we indicate to the AI it has been fired on
                            else
                            {
                                // Spy probes are normally marked too. In the
                                // DeliverSpacefaringTech scenario, only player-directed weapons
                                // mark them.
                                if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.Scenario != ScenarioType.DeliverSpacefaringTech)
                                    target.Flock.HasBeenFiredUpon = true;
                                else if (TypeData.Category == ShipSystemCategory.PlayerDirectedWeapon)
                                    target.Flock.HasBeenFiredUpon = true;
                            }
                            if (ParentShip.CloakingType == CloakingType.Cloaking)
                                target.PanicCheck_FiredOnByDecloakingShip(ParentShip);
                            if (TypeData.IsLockOnWeapon == true)
                            {
                                LastTargetID = target.PrimaryKeyID;
                            }
                            if (ParentShip.Design.TypeData.MayBeCenterpiece &&
                                target == Combat.PlayerShip)
                                Combat.EnemyShipHasDirectlyFiredOnPlayerShip = true;
                        }
                        // Forced offsets are added to the angle toward the target minus 90
                        // degrees. An offset of 90 adds nothing, so the shot heads straight along
                        // GetAngleTo; an offset of 60 turns it 30 degrees the other way.
                        if (TypeData.ForcedAngleOffsetDegreesByShotIndex != null && TypeData.ForcedAngleOffsetDegreesByShotIndex.Length > salvoNumber)
                        {
                            float angleOffset = TypeData.ForcedAngleOffsetDegreesByShotIndex[salvoNumber];
                            NewShot.CurrentAngleRadians = Mat.DegreesToRadiansD(Mat.SafeAngleAddDegrees((double)NewShot.GetAngleTo(overriddenTargetLocation), (double)(angleOffset - 90f)));
                        }
                        // The burst angle for this shot index is normalized through
                        // SafeAngleAddDegrees from zero and stored in radians.
                        if (TypeData.BurstAngles != null && TypeData.BurstAngles.Length > salvoNumber)
                            NewShot.LatentBurstAngle = (float)Mat.DegreesToRadiansD(Mat.SafeAngleAddDegrees(0f, TypeData.BurstAngles[salvoNumber]));

                        // Sine shots start turned -90 degrees from the target and keep their own
                        // origin and target points, so the wave is computed along the straight
                        // line between them.
                        if (TypeData.ShotSineMagnitude != null && TypeData.ShotSineMagnitude.Length > salvoNumber)
                        {
                            NewShot.SineMagnitude = TypeData.ShotSineMagnitude[salvoNumber];
                            NewShot.CurrentAngleRadians = Mat.DegreesToRadiansD(Mat.SafeAngleAddDegrees(NewShot.GetAngleTo(overriddenTargetLocation), -90)); //this line ensures the sine wave starts outwards
                            NewShot.Sine_OriginPoint = ZenmevelPoint.FromUnityVector2(NewShot.WorldLocation);
                            NewShot.Sine_TargetPoint = ZenmevelPoint.FromUnityVector2(overriddenTargetLocation);
                        }

                        //roll to hit here; if it missed, set a flag so that it doesn't show the hit animation later
                        if (World.Instance.CombatRandom.Next(0, 100) > NewShot.ToHitChance)
                            NewShot.HasMissed = true;
                        NewShot.HasRolledToHit = true;

                        // Instant-fire shots resolve their hits immediately: the primary target
                        // first, then every other ship on the beam line for
                        // HitsAllIntersectingTargets. The shared intersection buffer is cleared
                        // afterwards, and the shot is marked as having shown its result.
                        if (NewShot.TypeData.UsesInstaFireAnimation == true)
                        {
                            NewShot.BeamAngleDegrees = this.ParentShip.WorldLocation.GetAngleToDegrees(overriddenTargetLocation);
                            if (target != null) Helper_DoInstaFireHit(NewShot, target);
                            if (TypeData.HitsAllIntersectingTargets == true)
                            {
                                List<Ship> shipsThatIntersect = this.GetEnemyShipsIntersectingInstaFireShot(NewShot.BeamAngleDegrees, target);
                                for (int j = 0; j < shipsThatIntersect.Count; j++)
                                    Helper_DoInstaFireHit(NewShot, shipsThatIntersect[j]);
                                shipsThatIntersect.Clear();
                            }
                            NewShot.HasDisplayedResult = true;
                        }

                        // Under SabotageFiringPorts, every fired shot costs the firer 5 percent of
                        // its attack power, rounded up; an attack power of 30, for example, gives
                        // 1.5, rounded up to 2.
                        if (Combat.GetIsCurrentlyInEffect(CombatModifierEffectType.SabotageFiringPorts))
                        {
                            int damage = Mathf.CeilToInt(NewShot.AttackPower * 0.05f);
                            ParentShip.TakeDamage(damage, this, false);
                        }
                    }
                }

                // Records the target so later shots of this salvo skip it when the weapon allows
                // only one shot per target.
                if (TypeData.FiresAtMostOneShotPerTarget == true && target != null)
                    tempStatic_excludedTargetIDs.Add(target.PrimaryKeyID);

                FiredSomething = true;

                // Prediction adds each target to the caller's list at most once; real fire instead
                // turns ships with RotatesToFaceFiringDirection toward the aim point.
                if (DoPredictionOnly == true)
                {
                    if (target != null && TargetShipListForPrediction != null && !TargetShipListForPrediction.Contains(target) )
                        TargetShipListForPrediction.Add(target);
                }
                else if (FiredSomething == true && !DoPredictionOnly && ParentShip != null && ParentShip.Design.TypeData.RotatesToFaceFiringDirection == true)
                {
                    ParentShip.CurrentAngleRadians = Mat.AngleBetweenPointsRadiansDouble(ZenmevelPoint.FromUnityVector2(ParentShip.WorldLocation), ZenmevelPoint.FromUnityVector2(overriddenTargetLocation));
                }
            }
            // Counts iterations, including ones that only deployed drones, and indexes the
            // per-shot arrays for offsets, bursts, sine magnitudes and sequential delays.
            salvoNumber++;
        }

        // The fire count and use sound are applied once per salvo, not once per shot.
        if (FiredSomething == true && DoPredictionOnly == false)
        {
            NumberOfTimesFired++;
            PlayOnUseSound();
        }
        return FiredSomething;
    }
    #endregion


    #region Bullet Patterns
    /// <summary>
    /// Picks a special pattern in three tiers. At 40 percent hull or less the below-40 list is
    /// tried first; at 70 percent or less the below-70 list comes next; the general list is the
    /// last fallback. A random pick from a tier that has no bullets is discarded, so the next tier
    /// is tried. None means a normal shot.
    /// </summary>
    private BulletPattern GetBulletPatternToUseForNextSalvo()
    {
        // We need to have potentially decent chances to include special patterns, and to be coarse-grain with which ones to get
        // Namely, we want to randomly pick a list, and then if that list is invalid, fall back to the other lists that may be valid
        BulletPattern toReturn = BulletPattern.None;

        //first, any patterns that only work when this ship is low
        if (TypeData.SpecialBulletPatterns_Below40Health != null || TypeData.SpecialBulletPatterns_Below70Health != null)
        {
            // Hull ratio in float; at 35 percent, for example, both low-health tiers are eligible,
            // so a discarded below-40 pick can still be replaced from the below-70 list.
            float percentHealth = (float)ParentShip.GetCurrentHullStrength() / (float)ParentShip.GetMaxHullStrength();
            if (percentHealth <= 0.4f && TypeData.SpecialBulletPatterns_Below40Health != null)
            {
                toReturn = TypeData.SpecialBulletPatterns_Below40Health[World.Instance.CombatRandom.Next(0, TypeData.SpecialBulletPatterns_Below40Health.Length)];
                if (BulletPatternData.Lookup[(int)toReturn].Bullets.Count == 0)
                    toReturn = BulletPattern.None; //have to make sure!
            }
            if (toReturn == BulletPattern.None && percentHealth <= 0.7f && TypeData.SpecialBulletPatterns_Below70Health != null)
            {
                toReturn = TypeData.SpecialBulletPatterns_Below70Health[World.Instance.CombatRandom.Next(0, TypeData.SpecialBulletPatterns_Below70Health.Length)];
                if (BulletPatternData.Lookup[(int)toReturn].Bullets.Count == 0)
                    toReturn = BulletPattern.None; //have to make sure!
            }
        }

        if (toReturn == BulletPattern.None && TypeData.SpecialBulletPatterns_General != null)
        {
            toReturn = TypeData.SpecialBulletPatterns_General[World.Instance.CombatRandom.Next(0, TypeData.SpecialBulletPatterns_General.Length)];
            if (BulletPatternData.Lookup[(int)toReturn].Bullets.Count == 0)
                toReturn = BulletPattern.None; //have to make sure!
        }

        return toReturn;
    }
    #endregion

    #endregion
    #region Private Helpers

    /// <summary>
    /// Applies an instant-fire hit to one ship, telling the hit logic whether PolarityCorruption
    /// applies to this shot.
    /// </summary>
    static void Helper_DoInstaFireHit(Shot newShot, Ship Target)
    {
        newShot.DoHitLogic(Target, Combat.GetIsCurrentlyInEffectForShot(newShot, CombatModifierEffectType.PolarityCorruption));
    }

    #region GetIsPointInFiringArc
    /// <summary>
    /// Checks to see if the point is within this ships firing cone (if it has one).
    /// </summary>
    /// <param name="Point"></param>
    /// <returns></returns>
    public bool GetIsPointInFiringArc(ZenmevelPoint Point)
    {
        // A cone width of zero or less means no firing arc, so any point is accepted.
        if (TypeData.Cone.GetData().AngularWidthDegrees <= 0)
            return true;

        // The arc starts at the ship's facing plus LimitedAngleConeStartDegrees and spans the cone
        // width. With a facing of 90, a start of -45 and a width of 90, for example, points
        // between 45 and 135 degrees pass.
        float minAngle = Mat.SafeAngleAddDegrees(Mat.RadiansToDegrees((float)ParentShip.CurrentAngleRadians), TypeData.LimitedAngleConeStartDegrees);
        float maxAngle = Mat.SafeAngleAddDegrees(minAngle, TypeData.Cone.GetData().AngularWidthDegrees);
        float pointAngle = this.ParentShip.WorldLocation.GetAngleToDegrees(Point);
        bool isWithinCone = Mat.GetIsAngleBetweenOtherAnglesDegrees(pointAngle, minAngle, maxAngle);

        return isWithinCone;
    }
    #endregion

    #region ApplyOnHitModifiersTo
    /// <summary>
    /// Merges this system's on-hit modifiers into the target. A modifier it already has is extended
    /// to the longer duration, never shortened, and a missing one is added as a new entry. Disable
    /// effects likewise raise every system on the target to at least the given number of turns.
    /// </summary>
    public void ApplyOnHitModifiersTo(Ship Target)
    {
        for(int i = 0; i < this.TypeData.OnHitTemporaryModifiers.Count; i++)
        {
            TemporaryShipModifierEntry entry = this.TypeData.OnHitTemporaryModifiers[i];
            bool wasAlreadyOn = false;
            for(int j = 0; j < Target.TemporaryModifiers.Count; j++)
            {
                TemporaryShipModifierEntry existing = Target.TemporaryModifiers[j];
                if (existing.Modifier != entry.Modifier)
                    continue;
                wasAlreadyOn = true;
                //If so, make sure it is for enough turns for whatever was specified by the weapon
                if (existing.RemainingTurns < entry.RemainingTurns)
                    existing.RemainingTurns = entry.RemainingTurns; //bump it up to be the bigger amount
                break;
            }
            if (wasAlreadyOn == false)
                Target.TemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(entry.Modifier, entry.RemainingTurns));
        }
        // Every system on the target is raised to at least DisablesAllTargetSystemsForTurns;
        // systems already disabled for longer are left alone.
        if (TypeData.DisablesAllTargetSystemsForTurns > 0)
        {
            for (int i = 0; i < Target.Systems.Count; i++)
            {
                ShipSystem system = Target.Systems[i];
                if (system.IsTemporarilyDisabledForTurns < TypeData.DisablesAllTargetSystemsForTurns)
                    system.IsTemporarilyDisabledForTurns = TypeData.DisablesAllTargetSystemsForTurns;
            }
        }
    }
    #endregion

    /// <summary>
    /// Basic hit test shared by targeting and abilities. Untouchable, hidden, fading-in and
    /// shadow-cloaked ships are refused first. Then health and scale limits apply. Then, unless
    /// OverrideAllegianceConstraints is set, allegiance: hostile ships for normal weapons, friendly
    /// non-flagship, non-outpost ships for allied-targeting systems.
    /// </summary>
    public bool GetCanHit(Ship ship, bool OverrideAllegianceConstraints)
    {
        if (ship.Design.TypeData.ImmuneToAllDamage || ship.IsCompletelyHiddenAndDisabled || ship.RemainingFadeInTime > 0)
            return false;
        if (ship.CloakingType == CloakingType.Shadow)
            return false;

        // Systems that need damaged targets skip ships that have lost no hull.
        if(TypeData.TargetsMustHaveLessThanFullHealth == true && ship.HullStrengthLost <= 0)
            return false;

        // An empty AppliesToShipScales list means every scale is allowed.
        if(TypeData.AppliesToShipScales.Count > 0 && !TypeData.AppliesToShipScales.Contains(ship.Design.TypeData.Scale))
            return false;
        // Ships above the scale cap are refused unless they are player-only designs, which are
        // never refused by this cap.
        if(ship.Design.TypeData.Scale > TypeData.CanOnlyHitScaleAndDownExceptPlayer && ship.Design.TypeData.CanOnlyBePlayerShip == false)
            return false;


        if (OverrideAllegianceConstraints == false)
        {
            if (TypeData.TargetsAlliedDrones)
            {
                //ship must be friendly
                if (ship.Design.TypeData.IsFlagshipType || ship.Design.TypeData.IsOutpostCategory)
                    return false;

                if (!ParentShip.Side.GetIsFriendlyTowards(ship.Side))
                    return false;
            }
            else
            {
                //ship must be hostile
                if (!ParentShip.Side.GetIsHostileTowards(ship.Side))
                    return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns true when shots cannot home on targets. That is the case when the type cannot
    /// calculate intercept courses, the shot type is not homing, the weapon is dumbfire, or the
    /// parent ship carries a WeaponsCannotTrack modifier.
    /// </summary>
    public bool GetCannotHomeOnTarget()
    {
        if (TypeData.CanShotsCalculateInterceptCourses == false)
            return true;

        if (TypeData.ShotType.GetData().IsHoming == false)
            return true;

        if (TypeData.IsDumbfire == true)
            return true;

        // The modifier scan cannot stop early, so once a match is found the delegate returns at
        // once for the remaining modifiers.
        bool foundIt = false;
        ParentShip.DoForModifiers((modifier) =>
        {
            if (foundIt)
                return;
            if (modifier.EffectType != ShipModifierEffectType.WeaponsCannotTrack)
                return;
            foundIt = true;
        });
        return foundIt;
    }
    #region DoDirectUseLogic()
    /// <summary>
    /// Same mirror-check pattern as GetCanDoDeployDrone, for directly used abilities. The common
    /// checks run in order: disabled, out of ammunition (limited types only), cooldown, duel.
    /// Type-specific rules follow, and Unknown means the use is allowed.
    /// </summary>
    public AbilityUseResultType GetCanDoDirectUseLogic(AbilityUseResult Result)
    {
        if (GetIsDisabled() == true)
            return AbilityUseResultType.SystemIsDisabled;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsDisabled)
            return AbilityUseResultType.SystemIsDisabled;
        else if (TypeData.BaseMaxAmmunition > 0 && this.GetCurrentAmmunition() <= 0)
            return AbilityUseResultType.SystemIsOutOfAmmunition;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsOutOfAmmunition)
            return AbilityUseResultType.SystemIsOutOfAmmunition;
        else if (this.GetWeaponChargeTime() > 0 && this.SecondsSpentChargingThisShot < this.GetWeaponChargeTime())
            return AbilityUseResultType.SystemIsStillOnCooldown;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsStillOnCooldown)
            return AbilityUseResultType.SystemIsStillOnCooldown;
        else if (this.TypeData.IsDisabledDuringDuels && Combat.Scenario.GetData().IsDuelScenario)
            return AbilityUseResultType.IsDisabledDuringDuels;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.IsDisabledDuringDuels)
            return AbilityUseResultType.IsDisabledDuringDuels;
        // Mercenary Hotline needs at least one mercenary-eligible race in the world.
        switch (TypeData.Type)
        {
            case ShipSystemType.MercenaryHotline:
                if (!World.Instance.GetAreThereAnyMercenaryEligibleRaces())
                    return AbilityUseResultType.AbilityRequiresMercenaryEligibleRace;
                else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.AbilityRequiresMercenaryEligibleRace)
                    return AbilityUseResultType.AbilityRequiresMercenaryEligibleRace;
                break;
            case ShipSystemType.TransferPower:
            case ShipSystemType.TransferShielding:
                // Power and shield transfers need full shields and at least a quarter of max hull,
                // using integer division; with max hull 400, for example, a current hull of 99 is
                // refused and 100 is accepted.
                if (ParentShip.ShieldStrengthLost > 0)
                    return AbilityUseResultType.AbilityRequiresFullShields;
                else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.AbilityRequiresFullShields)
                    return AbilityUseResultType.AbilityRequiresFullShields;
                else if (ParentShip.GetCurrentHullStrength() < ParentShip.GetMaxHullStrength() / 4)
                    return AbilityUseResultType.AbilityRequiresMoreHullStrength;
                else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.AbilityRequiresMoreHullStrength)
                    return AbilityUseResultType.AbilityRequiresMoreHullStrength;                    
                break;
        }
        return AbilityUseResultType.Unknown;
    }
    /// <summary>
    /// Applies the ability's effects in three stages: combat-wide temporary modifiers, per-ship
    /// effects over every ship that passes the filters, and type-specific effects. The use is only
    /// counted, charged and sounded if some stage changed something; otherwise a fallback interface
    /// sound plays.
    /// </summary>
    public void DoDirectUseLogic()
    {
        bool hasDoneAnything = false;
        
        //do our temp modifiers, too...
        for (int i = 0; i < this.TypeData.OnUseTemporaryCombatModifiers.Count; i++)
        {
            // A combat modifier already active is extended to the longer duration, never
            // shortened. Only an extension or a new entry counts as doing something.
            TemporaryCombatModifierEntry entry = this.TypeData.OnUseTemporaryCombatModifiers[i];
            bool wasAlreadyOn = false;
            for (int j = 0; j < Combat.TemporaryModifiers.Count; j++)
            {
                TemporaryCombatModifierEntry existing = Combat.TemporaryModifiers[j];
                if (existing.Modifier != entry.Modifier)
                    continue;
                wasAlreadyOn = true;
                //If so, make sure it is for enough turns for whatever was specified by the weapon
                if (existing.RemainingTurns < entry.RemainingTurns)
                {
                    existing.RemainingTurns = entry.RemainingTurns; //bump it up to be the bigger amount
                    hasDoneAnything = true;
                }
                break;
            }
            if (wasAlreadyOn == false)
            {
                Combat.TemporaryModifiers.Add(TemporaryCombatModifierEntry.CreateWithTurnDuration(entry.Modifier, entry.RemainingTurns));
                hasDoneAnything = true;
            }
        }

        //Now iterate over all ships to find the ones this affects
        bool needsShipIterations = false;
        // Four ability types always need the per-ship pass. Others need it only when they add
        // modifiers, add a weapon, restore shields or disable systems.
        switch (TypeData.Type)
        {
            case ShipSystemType.ShieldTakedown:
            case ShipSystemType.Demi:
            case ShipSystemType.RegenerateAllyShields:
            case ShipSystemType.ShadowOps:
            needsShipIterations = true;
                break;
            default:
                needsShipIterations = (TypeData.OnHitTemporaryModifiers.Count > 0 || TypeData.AddsWeaponType != ShipSystemType.None || TypeData.RestoresAllShieldsToAffectedTargets) ||
                    TypeData.DisablesAllTargetSystemsForTurns > 0;
                break;
        }
        if (needsShipIterations == true)
        {
            Combat.DoForShips((ship) =>
            {
                // Ship filters: range (when the ability has one), side and allegiance limits, ship
                // type and scale lists, self inclusion or exclusion, and centerpiece rules. Every
                // active filter must pass.
                if (TypeData.RangeLiteral != WeaponRange.None && ParentShip.GetDistanceTo(ship, false) > TypeData.RangeLiteral.GetData().Range)
                    return;
                if (TypeData.AppliesOnlyToOwnSide == true && ParentShip.Side != ship.Side)
                    return;
                if (TypeData.AppliesOnlyToOwnAndAlliedSides == true && ParentShip.Side.GetIsFriendlyTowards(ship.Side) == false)
                    return;
                if (TypeData.AppliesOnlyToSidesUserIsHostileTowards == true && ParentShip.Side.GetIsHostileTowards(ship.Side) == false)
                    return;
                if (TypeData.AppliesToShipTypes.Count > 0 && !TypeData.AppliesToShipTypes.Contains(ship.Design.TypeData.Type))
                    return;
                if (TypeData.AppliesToShipScales.Count > 0 && !TypeData.AppliesToShipScales.Contains(ship.Design.TypeData.Scale))
                    return;
                if (TypeData.DoesNotApplyToSelf == true && ParentShip == ship)
                    return;
                if (TypeData.AppliesOnlyToSelf == true && ParentShip != ship)
                    return;
                if (TypeData.DoesNotApplyToCenterpieces == true && ship.Design.TypeData.MayBeCenterpiece == true)
                    return;
                if (TypeData.OnlyAppliesToCenterpieces == true && ship.Design.TypeData.MayBeCenterpiece == false)
                    return;

                //Note: we don't have to check for higher=better because the modifiers themselves override with the highest value
                ApplyOnHitModifiersTo(ship);
                // Each affected ship gets a brand-new system of AddsWeaponType on every use, so
                // repeated uses add more copies.
                if (TypeData.AddsWeaponType != ShipSystemType.None)
                    ship.Systems.Add(Create(ship, TypeData.AddsWeaponType));

                if (TypeData.RestoresAllShieldsToAffectedTargets)
                    ship.ShieldStrengthLost = 0;

                switch (TypeData.Type)
                {
                    // ShieldTakedown strips remaining shields; a ship already at zero returns
                    // early and is not counted, although on-hit modifiers were already applied to
                    // it above.
                    case ShipSystemType.ShieldTakedown:
                        if (ship.ShieldStrengthLost >= ship.GetMaxShieldStrength())
                            return;

                        ship.ShieldStrengthLost = ship.GetMaxShieldStrength();
                        break;
                    // Demi deals half of current hull plus shields, rounded up: 75 hull and 30
                    // shields, for example, give 105 / 2 = 52.5, so 53 damage.
                    case ShipSystemType.Demi:
                        int demiDamage = Mathf.CeilToInt((ship.GetCurrentHullStrength() + ship.GetCurrentShieldStrength()) / 2f);
                        ship.TakeDamage(demiDamage, this, true);
                        break;
                    // RegenerateAllyShields refills shields and counts only ships that had lost
                    // some.
                    case ShipSystemType.RegenerateAllyShields:

                        if (ship.ShieldStrengthLost <= 0)
                            return;
                        ship.ShieldStrengthLost = 0;
                        break;
                    // ShadowOps gives each affected ship five turns of shadow cloak.
                    case ShipSystemType.ShadowOps:
                        ship.CurrentAnyTypeCloakTurns = 5;
                        ship.CloakingType = CloakingType.Shadow;
                        break;
                }

                hasDoneAnything = true;
            });
        }
        
        //more specialized effects
        switch (TypeData.Type)
        {
            // These effects act on the using ship, or start from it, and none of them depend on
            // the per-ship filters above.
            case ShipSystemType.DivertPowerToTheShields:
                ParentShip.ShieldStrengthLost = 0;
                hasDoneAnything = true;
                break;
            case ShipSystemType.OperationKamichi:
                ParentShip.TimeSpentChargingDeployment += 80f;
                hasDoneAnything = true;
                break;
            // The cloaking device only acts when the ship is uncloaked, for five turns; an
            // already-cloaked ship changes nothing here.
            case ShipSystemType.CloakingDevice:
                if (ParentShip.CloakingType == CloakingType.None)
                {
                    ParentShip.CloakingType = CloakingType.Cloaking;
                    ParentShip.CurrentAnyTypeCloakTurns = 5;
                    hasDoneAnything = true;
                }
                break;
            // The cloaking field cloaks the user for three turns if it is uncloaked. It then
            // cloaks every ship within range on the user's side and on friendly sides that are not
            // hostile back, skipping uncaptured powerups.
            case ShipSystemType.CloakingField:
                if (ParentShip.CloakingType == CloakingType.None)
                {
                    ParentShip.CloakingType = CloakingType.Cloaking;
                    ParentShip.CurrentAnyTypeCloakTurns = 3;
                    hasDoneAnything = true;
                }
                int myRange = TypeData.RangeLiteral.GetData().Range;
                Ship.ProcessorDelegate onEachShip = (drone) =>
                {
                    if (drone.Design.TypeData.IsPowerup && !drone.IsCaptured)
                        return;
                    if (Mat.ApproxDistanceBetweenPointsFast(drone.WorldLocation, ParentShip.WorldLocation, myRange) > myRange)
                        return;
                    drone.CloakingType = CloakingType.Cloaking;
                    drone.CurrentAnyTypeCloakTurns = 3;
                    hasDoneAnything = true;
                };
                foreach (CombatSide side in World.Instance.CurrentCombat.Sides)
                {
                    if (ParentShip.Side == side)
                        //this is OK, always applies to your own
                        side.DoForShips(onEachShip);
                    else if (ParentShip.Side.GetIsFriendlyTowards(side) && !side.GetIsHostileTowards(ParentShip.Side))
                        //friendly sides that are not hostile back are covered too
                        side.DoForShips(onEachShip);
                }
                break;
            // Mercenary Hotline adds a new pirate side of a random eligible race that is mutually
            // hostile with every existing side. Main-government sides lose influence for this: 4
            // when friendly to the player, 2 otherwise.
            case ShipSystemType.MercenaryHotline:
                hasDoneAnything = true;
                RaceType Race = World.Instance.GetRandomMercenaryEligibleRace(World.Instance.CombatRandom);
                CombatSide mercSide;
                Combat.Sides.Add(mercSide = CombatSide.Create(CombatSideType.Pirates, Race));
                Combat.DoForSides((side) =>
                {
                    if (side == mercSide)
                        return; //not hostile to itself
                    side.MakeHostileTo(mercSide, SideAllegianceChangeReason.MercHotlineSpawn);
                    mercSide.MakeHostileTo(side, SideAllegianceChangeReason.MercHotlineSpawn);
                    //now add some influence for your crimes, if the opponent is a government
                    if(side.SideType == CombatSideType.MainGovernment)
                    {
                        if(side.GetIsFriendlyTowardsPlayer())
                            side.Race.GetData().State.ShiftInfluence(InfluenceFactorType.MercenaryScum, 4f);
                        else
                            side.Race.GetData().State.ShiftInfluence(InfluenceFactorType.MercenaryScum, 2f);
                    }
                });

                // Fourteen flocks are queued (3 interceptors, 6 lancers, 3 snipers and 2
                // monitors); each flock spawns its type's BaseShipsPerSquadron ships.
                List<ShipType> ShipsToAdd = new List<ShipType>();
                for (int i = 0; i < 3; i++)
                    ShipsToAdd.Add(ShipType.PirateInterceptor);
                for (int i = 0; i < 6; i++)
                    ShipsToAdd.Add(ShipType.PirateLancer);
                for (int i = 0; i < 3; i++)
                    ShipsToAdd.Add(ShipType.PirateSniper);
                for (int i = 0; i < 2; i++)
                    ShipsToAdd.Add(ShipType.PirateMonitor);
                ZenmevelPoint locationToUse = ZenmevelPoint.ZeroZeroPoint;
                // The spawn point lies about the average non-player ship location at the overall
                // radius plus 1000. It must have positive coordinates and lie outside the current
                // viewport.
                Combat.GetAverageLocationAndOverallRadiusOfNonPlayerShips(out int overallRadius, out Vector2 averageLocation);
                overallRadius += 1000;
                int numberAttemptsLeft = 50;
                // The search loops until a point qualifies; every 50 failed tries widens the
                // radius by another 1000.
                while (true)
                {
                    locationToUse = averageLocation.GetRandomPointWithinDistance(World.Instance.CombatRandom, overallRadius, overallRadius);
                    if (locationToUse.X > 0 && locationToUse.Y > 0 && !Game.Instance.ViewportRectangle.ContainsPoint(locationToUse))
                        break;
                    numberAttemptsLeft--;
                    if (numberAttemptsLeft <= 0)
                    {
                        numberAttemptsLeft = 50;
                        overallRadius += 1000;
                    }
                }
                // Each flock's ships scatter 90 to 110 units around the chosen spawn point.
                for (int i = 0; i < ShipsToAdd.Count; i++)
                {
                    ShipType Type = ShipsToAdd[i];
                    Flock Flock = mercSide.GetNewFlock();

                    for (int w = 0; w < Type.GetData().BaseShipsPerSquadron; w++)
                    {
                        Ship target = Ship.CreateNewOnServerOnly(Flock, Type, PilotType.None, null);
                        target.SetWorldLocation(locationToUse.GetRandomPointWithinDistance(World.Instance.CombatRandom, 90, 110).ToVector2());
                    }
                }
                break;
            // Ejects 30 random large space-junk pieces at random offsets of up to 80 units on each
            // axis from the ship.
            case ShipSystemType.EjectGarbage:
                for (int i = 0; i < 30; i++)
                {
                    DebrisTypeData DebrisType = DebrisTypeData.SpaceJunksBySize[SpaceJunkSize.Large][World.Instance.CombatRandom.Next(0, DebrisTypeData.SpaceJunksBySize[SpaceJunkSize.Large].Count)];
                    Debris NewDebris = Debris.Create(DebrisType.Type,ParentShip.WorldLocation.ToZenmevelPoint().Offset(World.Instance.CombatRandom.Next(-80, 80), World.Instance.CombatRandom.Next(-80, 80)), ParentShip, false);
                }
                hasDoneAnything = true;
                break;
            // Transfer Power and Transfer Shielding both empty the user's shields and cost a fifth
            // of max hull; with 500 max hull, for example, that is 100 damage.
            case ShipSystemType.TransferPower:
                ParentShip.ShieldStrengthLost = ParentShip.GetMaxShieldStrength();
                ParentShip.TakeDamage(ParentShip.GetMaxHullStrength() / 5, null, true);
                hasDoneAnything = true;
                break;
            // Emergency repairs cost a twentieth of max hull (25 of 500) and fully restore
            // shields.
            case ShipSystemType.EmergencyShieldRepairs:
                ParentShip.TakeDamage(ParentShip.GetMaxHullStrength() / 20, null, true);
                ParentShip.ShieldStrengthLost = 0;
                hasDoneAnything = true;
                break;
            case ShipSystemType.TransferShielding:
                ParentShip.ShieldStrengthLost = ParentShip.GetMaxShieldStrength();
                ParentShip.TakeDamage(ParentShip.GetMaxHullStrength() / 5, null, true);
                hasDoneAnything = true;
                break;
            case ShipSystemType.ShortwaveVirus:
            case ShipSystemType.ReprogramTurrets:
            case ShipSystemType.CorruptFlagship:
                // Conversion targets depend on the type. Corrupt Flagship takes hostile flagships.
                // Reprogram Turrets takes non-centerpiece turret seeders on any side. Shortwave
                // Virus takes hostile small or medium non-centerpiece ships. All of them must be
                // within the ability's range.
                List<Ship> shipsToConvert = new List<Ship>();
                Combat.DoForShips((drone) =>
                {
                    switch (TypeData.Type)
                    {
                        case ShipSystemType.CorruptFlagship:
                            if (!this.ParentShip.Side.GetIsHostileTowards(drone.Side))
                                return; //not a valid choice
                            if(!drone.Design.TypeData.IsFlagshipType)
                                return;
                            break;
                        case ShipSystemType.ReprogramTurrets:
                            if (drone.Design.TypeData.MayBeCenterpiece)
                                return; //not a valid choice
                            if (drone.Design.TypeData.TurretWithSeedingFrequency <= 0)
                                return;
                            break;
                        case ShipSystemType.ShortwaveVirus:
                            if (!this.ParentShip.Side.GetIsHostileTowards(drone.Side))
                                return; //not a valid choice
                            if (drone.Design.TypeData.MayBeCenterpiece)
                                return; //not a valid choice
                            switch (drone.Design.TypeData.Scale)
                            {
                                case ShipScale.Small:
                                case ShipScale.Medium:
                                    break;
                                default:
                                    return; //not a valid choice
                            }
                            break;
                    }
                    if (ParentShip.GetDistanceTo(drone, false) > TypeData.RangeLiteral.GetData().Range)
                        return; //not a valid choice
                    shipsToConvert.Add(drone);
                });
                // Corrupt Flagship converts only one ship: the candidates are sorted by current
                // hull plus shields, ascending, and only the weakest is kept.
                if (TypeData.Type == ShipSystemType.CorruptFlagship)
                {
                    if (shipsToConvert.Count > 1)
                    {
                        shipsToConvert.Sort((Left, Right) => (Left.GetCurrentHullStrength() + Left.GetCurrentShieldStrength()).CompareTo(Right.GetCurrentHullStrength() + Right.GetCurrentShieldStrength()));

                        shipsToConvert.RemoveRange(1, shipsToConvert.Count - 1);
                    }
                }
                // Each conversion returns a flock that is passed into the next conversion,
                // starting from null, so later conversions can reuse it.
                Flock sideToUse = null; //a new flock is created on the first conversion
                for (int i = 0; i < shipsToConvert.Count; i++)
                {
                    Ship drone = shipsToConvert[i];
                    sideToUse = drone.ConvertToSide(sideToUse, this.ParentShip.Side, TypeData.Type, /*converting to this owner ID*/this.ParentShip.PrimaryKeyID);
                    hasDoneAnything = true;
                }
                break;
            // Every gravity-damage system on every ship, on any side, is disabled for at least 15
            // turns; only systems that were actually raised count as doing something.
            case ShipSystemType.DisableGravitySystems:
                Combat.DoForShips((ship) =>
                {
                    //handle effects on gravity weapons
                    for (int i = 0; i < ship.Systems.Count; i++)
                    {
                        ShipSystem weapon = ship.Systems[i];
                        if (weapon.TypeData.DamageType != DamageType.Gravity)
                            continue;
                        if (weapon.IsTemporarilyDisabledForTurns < 15)
                        {
                            weapon.IsTemporarilyDisabledForTurns = 15;
                            hasDoneAnything = true;
                        }
                    }
                });
                break;
            // Each hostile shot within range hits the ship that fired it. It then drops its
            // debris, runs its removal logic and is removed from the combat.
            case ShipSystemType.ReversePolarity:
                for (int i = 0; i < Combat.Shots.Count; i++)
                {
                    Shot shot = Combat.Shots[i];
                    if (!this.ParentShip.Side.GetIsHostileTowards(shot.Origin.ParentShip.Side))
                        continue; //not hostile

                    if (shot.GetDistanceTo(this.ParentShip.WorldLocation, false) < TypeData.RangeLiteral.GetData().Range)
                    {
                        //Reverse everything!
                        shot.DoHitLogic(shot.Origin.ParentShip, true);
                        shot.DoEndOfLifeShotDebrisDrop();
                        shot.DoOnRemovalLogic();
                        // Stepping the index back after RemoveAt keeps the loop from skipping the
                        // shot that moved into this slot.
                        Combat.Shots.RemoveAt(i--);
                        hasDoneAnything = true;
                    }
                }
                break;
            // Conflagrate picks the hostile ship in range with the highest current hull plus
            // shields. Candidates must be medium or larger, able to move and not civilian; the
            // strict comparison keeps the earlier ship on ties.
            case ShipSystemType.ConflagrateLargeShip:
                Ship bestShipToConflagrate = null;
                ParentShip.Side.DoForShipsIAmHostileTowards((ship) =>
                {
                    if ((int)ship.Design.TypeData.Scale < (int)ShipScale.Medium)
                        return;
                    if (ship.Design.TypeData.MaxSpeedMultiplier <= 0)
                        return;
                    if (ship.Design.TypeData.IsCivilianShip == true)
                        return;
                    if (ship.GetDistanceTo(this.ParentShip, false) >= TypeData.RangeLiteral.GetData().Range)
                        return; //not in my range

                    if (bestShipToConflagrate != null && bestShipToConflagrate.GetCurrentHullStrength() + bestShipToConflagrate.GetCurrentShieldStrength() >= ship.GetCurrentHullStrength() + ship.GetCurrentShieldStrength())
                        return; //not a better choice

                    bestShipToConflagrate = ship;
                });
                if (bestShipToConflagrate == null)
                    break; //nothing to blow up

                hasDoneAnything = true;
                // Splash damage is based on the victim's max hull plus max shields, read before it
                // is destroyed.
                int health = bestShipToConflagrate.GetMaxHullStrength() + bestShipToConflagrate.GetMaxShieldStrength();
                
                //kills the ship regardless of current shield/armor strength
                bestShipToConflagrate.TakeDamage(999999999, this, null, true, false);

                //deal a percent of max health damage to all other ships within its explosion radius.
                ParentShip.Side.DoForShipsIAmHostileTowards((ship) =>
                {
                    // Every hostile ship within the ability's range of the destroyed ship takes a
                    // fifth of that total; 800 hull plus 200 shields, for example, gives 200 each.
                    if (ship.GetDistanceTo(bestShipToConflagrate, false) >= TypeData.RangeLiteral.GetData().Range)
                        return; //not in the vicinity of the ship that blew up

                    ship.TakeDamage(health / 5, this, null, true, true);
                });
                break;
            case ShipSystemType.SiphonShields:
                //Take the total shield strength lost, and go and heal your shields with it, to try to put them back to where they were...
                int amountNeededToHeal = ParentShip.ShieldStrengthLost;
                // Siphon drains shields from hostile ships in range until the user's own lost
                // shields are repaid. With 50 lost, for example, an enemy holding 30 shields gives
                // all 30, and the next enemy holding 40 gives the remaining 20.
                ParentShip.Side.DoForShipsIAmHostileTowards((ship) =>
                {
                    if (amountNeededToHeal <= 0)
                        return; //all done!

                    int currentShieldStrength = ship.GetCurrentShieldStrength();
                    if (currentShieldStrength <= 0)
                        return; //no shields
                    if (ship.GetDistanceTo(ParentShip, false) >= TypeData.RangeLiteral.GetData().Range)
                        return; //not near enough

                    int healAmount = currentShieldStrength;
                    if (healAmount > amountNeededToHeal)
                        healAmount = amountNeededToHeal;
                    if (healAmount <= 0)
                        return; //nothing to do
                    ship.TakeDamage(healAmount, this, null, true, true);
                    ParentShip.ShieldStrengthLost -= healAmount;
                    amountNeededToHeal -= healAmount;
                    hasDoneAnything = true;
                });
                break;
            // Costs half of the user's max hull plus shields, rounded up, but always leaves at
            // least 1 point. A max of 400 gives 200 damage; with only 150 current, the damage
            // becomes 149.
            case ShipSystemType.ReinforceWeaponry:
                int Max = ParentShip.GetMaxShieldStrength() + ParentShip.GetMaxHullStrength();
                int DamageToTake = Mathf.CeilToInt((float)Max / 2f);
                int Current = ParentShip.GetCurrentShieldStrength() + ParentShip.GetCurrentHullStrength();
                if ( DamageToTake >= Current )
                    DamageToTake = Current - 1; //not kill it outright
                ParentShip.TakeDamage(DamageToTake, null, null, true, true);
                hasDoneAnything = true;
                break;
            // Translocator teleports the user to a random point at up to the ability's range,
            // using PermanentRandom instead of CombatRandom.
            case ShipSystemType.Translocator:
                hasDoneAnything = true;
                ZenmevelPoint source = default(ZenmevelPoint);
                source.X = Mathf.RoundToInt(ParentShip.WorldLocation.x);
                source.Y = Mathf.RoundToInt(ParentShip.WorldLocation.y);
                ParentShip.SetWorldLocation(source.GetRandomPointWithinDistance(Configuration.PermanentRandom, TypeData.RangeLiteral.GetData().Range, TypeData.RangeLiteral.GetData().Range).ToVector2());
                break;
            // Adds a three-turn EnergyBoost as a new entry, without the merge that
            // ApplyOnHitModifiersTo does.
            case ShipSystemType.GeneratorOvercharge:
                hasDoneAnything = true;
                ParentShip.TemporaryModifiers.Add(TemporaryShipModifierEntry.CreateWithTurnDuration(ShipModifierType.EnergyBoost, 3));
                break;
            // Each special ability slot is replaced with a random valid ability of the same
            // flagship ability type, recorded as held this combat, and given a one-second fade-in.
            // The index runs up to the count of systems; slots with no ability return null and are
            // skipped.
            case ShipSystemType.ShuffleTheCards:
                hasDoneAnything = true;
                for(int i = 0; i < ParentShip.Systems.Count; i++)
                {
                    ShipSystem current = ParentShip.GetNthSpecialAbility(i);
                    if(current != null)
                    {
                        ShipSystemType otherSpecialAbilityToUse = Combat.GetRandomValidReplacementShipSpecialAbilityType(current.TypeData.FlagshipAbilityType);
                        if (otherSpecialAbilityToUse != ShipSystemType.None)
                        {
                            ParentShip.ReplaceNthSpecialAbility(i, otherSpecialAbilityToUse);
                            Combat.PlayerSpecialAbilitiesAlreadyHeldThisCombat.Add(otherSpecialAbilityToUse);
                            //Now give it a nice fade in
                            current = ParentShip.GetNthSpecialAbility(i);
                            if (current != null)
                                current.NonSimReplacementFadeInTime = 1f;
                        }
                    }
                }
                break;
        }
        // Only a use that changed something counts toward player stats, spends one round of
        // limited ammunition (if any remains), restarts charging and plays the use sound.
        if (hasDoneAnything == true)
        {
            if (ParentShip == Combat.PlayerShip) Combat.Stats_SpecialAbilityUsesByType[TypeData.Type]++;
            if (TypeData.BaseMaxAmmunition > 0 && this.GetCurrentAmmunition() > 0)
                this.SpentAmmunition++;
            this.SecondsSpentChargingThisShot = 0;
            PlayOnUseSound();
        }
        else
            Game.Instance.PlaySound("Buzz", SoundType.Interface);
    }
    #endregion

    #region Validity in context checks
    /// <summary>
    /// Valid when the type data reports no scenario reason against it for the current combat.
    /// </summary>
    public bool GetIsValidForThisScenario()
    {
        AbilityUseResultType rule = TypeData.GetReasonInvalidForCombatScenario(Combat, null);
        return rule == AbilityUseResultType.Unknown;
    }
    /// <summary>
    /// Returns the first reason the system cannot fire now, or Unknown. The checks are disabled,
    /// out of ammunition, and cooldown (unless IgnoreChargeTimes), each with its mirror check
    /// against the given Result. Weapons must also do damage and have a target; the scenario rules
    /// come last.
    /// </summary>
    public AbilityUseResultType GetCanBeFired(AbilityUseResult Result, bool IgnoreChargeTimes)
    {
        if (GetIsDisabled() == true)
            return AbilityUseResultType.SystemIsDisabled;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsDisabled)
            return AbilityUseResultType.SystemIsDisabled;
        else if (TypeData.BaseMaxAmmunition > 0 && this.GetCurrentAmmunition() <= 0)
            return AbilityUseResultType.SystemIsOutOfAmmunition;
        else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsOutOfAmmunition)
            return AbilityUseResultType.SystemIsOutOfAmmunition;
        else
        {
            if (IgnoreChargeTimes == false)
            {
                if (this.GetWeaponChargeTime() > 0 && this.SecondsSpentChargingThisShot < this.GetWeaponChargeTime())
                    return AbilityUseResultType.SystemIsStillOnCooldown;
                else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemIsStillOnCooldown)
                    return AbilityUseResultType.SystemIsStillOnCooldown;
            }
            // For weapons, the target check runs a real FindTarget search. That search can clear
            // LastTargetID and start the 0.5 second search throttle, just like a firing attempt
            // would.
            switch (this.TypeData.Category)
            {
                case ShipSystemCategory.Weapon:
                    //Actual weapons don't always qualify.. they can have 0 dps
                    if (GetAttackPower(false) <= 0)
                        return AbilityUseResultType.SystemWouldDoNoDamageAtThisRange;
                    else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemWouldDoNoDamageAtThisRange)
                        return AbilityUseResultType.SystemWouldDoNoDamageAtThisRange;

                    //there must be an actual eligible target
                    if (FindTarget(null, RangeCheckType.ActuallyFindTarget, false) == null)
                        return AbilityUseResultType.SystemHasNoEligibleTargets;
                    else if (Result != null && Result.IsBeingGeneratedByThisProcess == false && Result.ResultType == AbilityUseResultType.SystemHasNoEligibleTargets)
                        return AbilityUseResultType.SystemHasNoEligibleTargets;

            break;
            }
            // Scenario rules are checked last, with the given Result passed along to the type
            // data.
            AbilityUseResultType rule = TypeData.GetReasonInvalidForCombatScenario(Combat, Result);
            if (rule != AbilityUseResultType.Unknown)
                return rule;
        }
        return AbilityUseResultType.Unknown;
    }
    #endregion
    #endregion
}
