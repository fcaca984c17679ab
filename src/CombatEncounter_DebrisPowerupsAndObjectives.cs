/*
 * Extends the combat encounter with helpers that read its location, scenario, contract, sides and
 * temporary modifiers. Debris and powerups are dropped at random points in a disc around the
 * combat centre, and each point is redrawn up to 50 times until it clears ships, debris and, for
 * debris, the firing arcs of seeding beam turrets. Withdrawal is a one-way flag, gated by a
 * minimum turn from the scenario data. Other methods turn turn counts, surviving enemy flagships
 * and distance into day, month and sound values, and build objective text. Two static debug
 * readers load balance-testing text files and overwrite shared type data in place, so their
 * changes reach every encounter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public partial class CombatEncounter
{
    /// <summary>
    /// Holds only a name and an ID for an enemy flagship, and can be written to and read back from
    /// the serialization buffers.
    /// </summary>
    public class CombatEnemyFlagshipPlaceholder
    {
        public string Name;
        public int ID;
        /// <summary>
        /// The constructor is private, so instances come only from Create or DeserializeFrom.
        /// </summary>
        private CombatEnemyFlagshipPlaceholder() {}
        public static CombatEnemyFlagshipPlaceholder Create(string Name, int ID)
        {
            CombatEnemyFlagshipPlaceholder result = new CombatEnemyFlagshipPlaceholder();
            result.Name = Name;
            result.ID = ID;
            return result;
        }
        /// <summary>
        /// Writes Name and then ID, whatever the flag says; DeserializeFrom must read them back in
        /// that same order.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
        {
            Buffer.AddItem(this.Name);
            Buffer.AddItem(this.ID);
        }
        /// <summary>
        /// Reads the string and then the Int32, matching the write order in SerializeTo; changing
        /// either method alone would misalign every later read from the buffer.
        /// </summary>
        public static CombatEnemyFlagshipPlaceholder DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
        {
            CombatEnemyFlagshipPlaceholder result = new CombatEnemyFlagshipPlaceholder();
            result.Name = InputBuffer.ReadString();
            result.ID = InputBuffer.ReadInt32();
            return result;
        }
    }

    /// <summary>
    /// Static, so one bag is shared by every CombatEncounter instance rather than held per
    /// encounter.
    /// </summary>
    private static readonly ZenmevelRandomDrawBag<FlockBehaviorType> tempStatic_EnemyFlagshipBehavior = new ZenmevelRandomDrawBag<FlockBehaviorType>();
    
    /// <summary>
    /// Returns a signed offset from normal gravity, not a multiplier, taken from the location's
    /// grav-well intensity. For example, intensity 3 gives an upward ship 0.85 - 1 = -0.15 and a
    /// downward shot 1.10 - 1 = 0.10.
    /// </summary>
    public float GetGravityModifierFor(bool IsForShipInsteadOfShot, bool IsForUpwardMovementInsteadOfDownward)
    {
        {
            // Starts at 1 so that an intensity outside 1..10, including 0, falls through the
            // switch and returns exactly 0.
            float result = 1f;
            // At each level, upward movement gets a value below 1 and downward movement one above
            // 1, and ships are affected more strongly than shots. The values grow by smaller steps
            // as intensity rises.
            switch (Location.GetData().GravWellIntensity)
            {
                case 1:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .95f;
                        else result = .97f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.05f;
                        else result = 1.03f;
                    }
                break;
                case 2:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .90f;
                        else result = .94f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.1f;
                        else result = 1.06f;
                    }
                    break;
                case 3:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .85f;
                        else result = .90f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.15f;
                        else result = 1.10f;
                    }
                    break;
                case 4:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .80f;
                        else result = .86f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.2f;
                        else result = 1.14f;
                    }
                    break;
                case 5:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .76f;
                        else result = .82f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.24f;
                        else result = 1.18f;
                    }
                    break;
                case 6:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .72f;
                        else result = .79f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.28f;
                        else result = 1.21f;
                    }
                    break;
                case 7:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .69f;
                        else result = .77f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.31f;
                        else result = 1.23f;
                    }
                    break;
                case 8:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .67f;
                        else result = .75f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.33f;
                        else result = 1.25f;
                    }
                    break;
                case 9:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .65f;
                        else result = .74f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.35f;
                        else result = 1.26f;
                    }
                    break;
                case 10:
                    if (IsForUpwardMovementInsteadOfDownward)
                    {
                        if (IsForShipInsteadOfShot) result=  .62f;
                        else result = .73f;
                    }
                    else
                    {
                        if (IsForShipInsteadOfShot) result = 1.38f;
                        else result = 1.27f;
                    }
                    break;
            }
            // Subtracting 1 turns the table value into the offset callers add on, so no grav well
            // means no change.
            return result - 1f;
        }
    }

    /// <summary>
    /// Picks a random point in the debris spawn disc, moves it clear of collisions if it can, and
    /// creates the debris only when a clear spot was found.
    /// </summary>
    private void Helper_SeedDebris(DebrisTypeData debrisData, bool SeedCluster)
    {
            // An inner radius of 0 lets the point land anywhere in the disc, the centre included.
            ZenmevelPoint debrisPoint = Mat.GetRandomPointFromCircleCenter(World.Instance.CombatRandom, Configuration.CombatCenter, 0, GetEffective_CombatDebrisSpawnRadius());

            bool success;
            debrisPoint = Helper_OffsetDebrisSeedingPointToAvoidCollision(debrisData, debrisPoint, out success);
            // If all retries failed, no debris is created for this call and nothing is reported to
            // the caller.
            if (!success) return;
        Debris newDebris = Debris.Create(debrisData.Type, debrisPoint, null, SeedCluster);
    }

    //Returns a more appropriate seeding point (or the same point, with no change)
    //Succeeded tells us if we got a good location or not.  Basically, if we hit our max repeats without successfully avoiding a collision, we just give up.
    public ZenmevelPoint Helper_OffsetDebrisSeedingPointToAvoidCollision(DebrisTypeData debrisData, ZenmevelPoint debrisPoint, out bool Succeeded)
    {
        // Stays false unless one attempt passes every check, so callers can tell a clear point
        // from a give-up.
        Succeeded = false;
        // At most 50 candidate points are tested before giving up.
        int repeats = 50;
        while (repeats > 0)
        {
            // Captured by the lambdas below and reset on each attempt. DoForShips and DoForDebris
            // offer no way to stop early, so the lambdas check it and return at once.
            bool failed = false;
            this.DoForShips((ship) =>
            {
                if (failed) return; //we've already met the point at which we know to fail, so we should bail out
                // The two radii are summed so the objects cannot overlap; for example, debris
                // radius 20 and ship radius 30 require a gap of at least 50.
                int requiredRadius = debrisData.Radius + ship.Design.TypeData.CollisionRadiusShot;

                // A distance equal to the required radius still counts as a collision, since the
                // test is <=.
                if (Mat.ApproxDistanceBetweenPointsFast(debrisPoint.ToVector2(), ship.WorldLocation, requiredRadius) <= requiredRadius)
                {
                    failed = true;
                }
            });
            // Debris is only checked when the ships already passed, which saves the second loop on
            // a failed attempt.
            if (!failed)
                this.DoForDebris((debris) =>
                {
                    if (failed) return; //we've already met the point at which we know to fail, so we should bail out
                    int requiredRadius = debrisData.Radius + debris.TypeData.Radius;
                    if (Mat.ApproxDistanceBetweenPointsFast(debrisPoint.ToVector2(), debris.WorldLocation, requiredRadius) <= requiredRadius)
                    {
                        failed = true;
                    }
                });
            // Only beams on constellation turrets whose ship type has a seeding frequency above 0
            // can block a point here.
            if (!failed)
            {
                //don't spawn debris where turrets with seeding on are aiming; this fucks up some visuals also
                for (int i = 0; i < this.Constellations.Count; i++)
                {
                    Constellation constellation = this.Constellations[i];
                    for (int j = 0; j < constellation.TurretIDs.Count; j++)
                    {
                        // A turret ID with no matching ship is skipped rather than failing the
                        // attempt.
                        Ship seedingShip = GetShipByID(constellation.TurretIDs[j]);
                        if (seedingShip == null) continue;
                        if (seedingShip.Design.TypeData.TurretWithSeedingFrequency <= 0) continue;
                        for (int x = 0; x < seedingShip.Systems.Count; x++)
                        {
                            ShipSystem system = seedingShip.Systems[x];
                            // A cone with zero or negative angular width marks a non-beam system,
                            // which cannot seed.
                            if (system.TypeData.Cone.GetData().AngularWidthDegrees <= 0) continue; //not a beam
                            //only beams can seed
                            int range = system.GetAttackRange(RangeCheckType.BulletLifespan, false);
                            // Caps the blocking range, so a beam whose bullet lifespan reaches
                            // 1200 only blocks points within 800.
                            if (range > 800) range = 800;
                            if (debrisPoint.GetDistanceTo(seedingShip.WorldLocation, failed) > range) continue; //too far away

                            // A point counts as blocked only when it is both within range and
                            // inside the firing arc.
                            if (!system.GetIsPointInFiringArc(debrisPoint)) continue; //not in the firing arc
                            // This break leaves the system loop; the failed checks below then
                            // leave the turret and constellation loops too.
                            failed = true;
                            break;
                        }
                        if (failed) break;
                    }
                    if (failed) break;
                }
                
            }
            // A point that passed all checks ends the loop with Succeeded set to true.
            if (!failed)
            {
                Succeeded = true;
                break;
            }
            // After the last failed attempt a fresh point is drawn but never tested, so callers
            // must rely on Succeeded rather than on the returned point.
            debrisPoint = Mat.GetRandomPointFromCircleCenter(World.Instance.CombatRandom, Configuration.CombatCenter, 0, GetEffective_CombatDebrisSpawnRadius());
            repeats--;
        }
        return debrisPoint;
    }

    /// <summary>
    /// Shared static bag, like the flagship behaviour bag above.
    /// </summary>
    private static readonly ZenmevelRandomDrawBag<ShipType> tempStatic_PowerupTypes = new ZenmevelRandomDrawBag<ShipType>();
    /// <summary>
    /// Places a powerup as a ship on a new flock of the player's side, at a random point in the
    /// debris spawn disc.
    /// </summary>
    private Ship Helper_SeedPowerup(CombatEncounter result, ShipTypeData powerupData)
    {
        ZenmevelPoint debrisPoint = Mat.GetRandomPointFromCircleCenter(World.Instance.CombatRandom, Configuration.CombatCenter, 0, GetEffective_CombatDebrisSpawnRadius());

        bool success;
        debrisPoint = Helper_OffsetPowerupSeedingPointToAvoidCollision(result, powerupData, debrisPoint, out success);
        //not much of a check here, but it at least shouldn't ever just stack in the middle

        Ship toReturn = Ship.CreateNewOnServerOnly(result.GetPlayerSide().GetNewFlock(), powerupData.Type, PilotType.None, null);
        // The flock behaviour is taken from the powerup type's starting behaviour once the ship
        // and its design exist.
        toReturn.Flock.Behavior = toReturn.Design.TypeData.StartingBehavior;
        // Sets the location last, after the ship and flock are set up, using the point chosen
        // above.
        toReturn.SetWorldLocation(debrisPoint.ToVector2());
        return toReturn;
    }

    //Returns a more appropriate seeding point (or the same point, with no change)
    //Succeeded tells us if we got a good location or not.  Basically, if we hit our max repeats without successfully avoiding a collision, we just give up.
    public ZenmevelPoint Helper_OffsetPowerupSeedingPointToAvoidCollision(CombatEncounter result, ShipTypeData powerupData, ZenmevelPoint powerupPoint, out bool Succeeded)
    {
        // Uses the same retry scheme as the debris version, but checks only ships and debris;
        // turret firing arcs are not checked here.
        Succeeded = false;
        int repeats = 50;
        while (repeats > 0)
        {
            bool failed = false;
            // Iterates the encounter passed in as result, not this, so the checks run against that
            // encounter's ships and debris.
            result.DoForShips((ship) =>
            {
                if (failed) return; //we've already met the point at which we know to fail, so we should bail out
                // The powerup's shot collision radius stands in for its size in both the ship and
                // the debris checks.
                int requiredRadius = powerupData.CollisionRadiusShot + ship.Design.TypeData.CollisionRadiusShot;
                if (Mat.ApproxDistanceBetweenPointsFast(powerupPoint.ToVector2(), ship.WorldLocation, requiredRadius) <= requiredRadius)
                {
                    failed = true;
                }
            });
            if (!failed)
                result.DoForDebris((debris) => {
                    if (failed) return; //we've already met the point at which we know to fail, so we should bail out
                    int requiredRadius = powerupData.CollisionRadiusShot + debris.TypeData.Radius;
                    if (Mat.ApproxDistanceBetweenPointsFast(powerupPoint.ToVector2(), debris.WorldLocation, requiredRadius) <= requiredRadius)
                    {
                        failed = true;
                    }
                });
            if (!failed)
            {
                Succeeded = true;
                break;
            }
            powerupPoint = Mat.GetRandomPointFromCircleCenter(World.Instance.CombatRandom, Configuration.CombatCenter, 0, GetEffective_CombatDebrisSpawnRadius());
            repeats--;
        }
        return powerupPoint;
    }

    /// <summary>
    /// A one-way latch: once withdrawing starts it cannot be cancelled through this property.
    /// </summary>
    public bool IsPlayerWithdrawing
    {
        get
        {
            return _IsPlayerWithdrawing;
        }
        set
        {
            // Setting it again while already withdrawing, or assigning false at any time, does
            // nothing, so the turn counter is not reset twice.
            if (this._IsPlayerWithdrawing) return;
            if (!value) return;
            // The counter is cleared before the flag is raised, so withdrawal always starts
            // counting from zero.
            this.TurnsLeftUntilWithdrawSuccessful = 0;
            this._IsPlayerWithdrawing = true;
        }
    }
    
    /// <summary>
    /// Each member has an explicit number, so reordering the members does not change their numeric
    /// values.
    /// </summary>
    public enum TooltipMode : int
    {
        None = 0,
        Squadron = 1,
        Ship = 2,
        HUDTooltip = 3,
        Shot = 4,
        Debris = 5
    }

    #region Sides

    /// <summary>
    /// Calls the processor once for each side, in list order.
    /// </summary>
    public void DoForSides(CombatSide.ProcessorDelegate Processor)
    {
        for (int i = 0; i < this.Sides.Count; i++)
            Processor(this.Sides[i]);
    }

    /// <summary>
    /// Withdrawal is blocked while the scenario's lock is above the current turn. For example, a
    /// lock of 3 blocks turns 1 and 2 and allows turn 3; a lock of 0 never blocks.
    /// </summary>
    public bool GetMayWithdraw()
    {
        if (this.Scenario.GetData().PreventsWithdrawForXTurns > 0 && this.Scenario.GetData().PreventsWithdrawForXTurns > this.CurrentTurn) return false;

        return true;
    }

    #endregion Sides

    /// <summary>
    /// Static, so this working list is shared by all encounters.
    /// </summary>
    private static System.Collections.Generic.List<ShipSystemType> workingPotentialSpecialAbilities= new List<ShipSystemType>();


    /// <summary>
    /// A shared static result list that each call clears and refills.
    /// </summary>
    private static readonly System.Collections.Generic.List<RaceType> tempStatic_GetRacesEligibleForRadialScannerPirateSpawn = new System.Collections.Generic.List<RaceType>();
    //This is currently only used for radial scanner system
    public List<RaceType> GetRacesEligibleForRadialScannerPirateSpawn()
    {
        tempStatic_GetRacesEligibleForRadialScannerPirateSpawn.Clear();
        World.Instance.DoForRacesMeeting(null, delegate(RaceState race)
        {
            // A race qualifies only if it has a pirate base, has no side in this combat, and does
            // not own the contract's parent node.
            if (!World.Instance.GetHasPirateBaseOfRace(race.TypeData.Type)) return;
            if (this.GetSideForRace(race.TypeData.Type) != null) return;
            if (race.TypeData == this.RelatedContract.ParentNode.Owner) return;
            tempStatic_GetRacesEligibleForRadialScannerPirateSpawn.Add(race.TypeData.Type);
            return;
        });
        // The same list object is returned on every call, so a later call empties and refills what
        // an earlier caller still holds; copy it if it must be kept.
        return tempStatic_GetRacesEligibleForRadialScannerPirateSpawn;
    }
    //if there is no side with this race, then RETURNS NULL
    public CombatSide GetSideForRace(RaceType Race)
    {
        // Returns the first side whose race matches.
        for (int i = 0; i < this.Sides.Count; i++)
            if (this.Sides[i].Race == Race)
                return this.Sides[i];

        return null;
    }

    /// <summary>
    /// Scales sound volume by how far the source is from the player ship. For example, with the
    /// player side involved at a distance of 1000, the result is 0.3 + 0.7 × (1500 / 2500) = 0.72.
    /// </summary>
    public float GetContextualSoundMultiplier(Vector2 PointSource, bool InvolvesPlayerSide, bool InvolvesPlayerShip)
    {
        // Sounds that involve the player ship are always at full volume, whatever the distance.
        if (InvolvesPlayerShip) return 1f;
        
        // The quiet floor is 0.2, or 0.3 when the player side is involved.
        float min = 0.2f;
        if (InvolvesPlayerSide) min = 0.3f;
        int rawDist = PointSource.GetDistanceTo(this.PlayerShip.WorldLocation, false);
        // From 2500 units outward the volume stays at the floor.
        if (rawDist >= 2500) return min;
        const float RangeFromMinToMax = 2500;
        // Rises linearly from the floor at 2500 units to 1 at distance 0.
        return min + ((1.0f - min) * ((RangeFromMinToMax - rawDist) / RangeFromMinToMax));
    }

    #region Objectives

    /// <summary>
    /// Builds a one-line summary of the victory objectives.
    /// </summary>
    public string GetBriefObjectivesString()
    {
        string result = "";
        ScenarioTypeData data = this.Scenario.GetData();
        string theString = "";
        switch (data.Type)
        {
            // The smuggling scenario returns early with its own wording and skips the general
            // condition lists below.
            case ScenarioType.SmuggleInResistanceFighters:
                int total = ScenarioCondition.GetCountOfRelatedShips(ShipType.TroopShip);
                // The same ship count goes into both format strings; only the choice of string
                // depends on whether any delivery has been made yet.
                if (!ScenarioCondition.GetIsFulfilled(ScenarioConditionType.DeliveriesMade, false, true))
                    return string.Format(Language.Current.GetValue("ScenarioConditionType_SmuggleInResistanceFighters_AtLeastOne"), total);
                else
                    return string.Format(Language.Current.GetValue("ScenarioConditionType_SmuggleInResistanceFighters_Remaining"), total);
        }


        //first, check the non-standard ones....

        ScenarioTypeData.FillNonStandardConditions(data.Type);
        // Non-standard conditions are always joined with commas, and conditions that yield an
        // empty string are left out.
        for (int i = 0; i < ScenarioTypeData.workingNonStandardVictoryConditions.Count; i++)
        {
            theString = ScenarioCondition.GetObjectiveString(ScenarioTypeData.workingNonStandardVictoryConditions[i].LeftItem, 
                ScenarioTypeData.workingNonStandardVictoryConditions[i].RightItem);
            if (theString != "")
            {
                if (result != "") result += ", ";
                result += theString;
            }
        }

        //then check the standard ones
        for (int i = 0; i < data.StandardVictoryConditions.Count; i++)
        {
            theString = ScenarioCondition.GetObjectiveString(data.StandardVictoryConditions[i].Type, data.StandardVictoryConditions[i].RelatedShipTypes);
            if (theString != "")
            {
                // Standard conditions are joined with the localized OR text when any one of them
                // wins, and with commas otherwise. Either way no separator is added before the
                // first non-empty entry.
                if (this.Scenario.GetData().IsWonWhenAnyVictoryConditionMet)
                {
                    if (result != "") result += Language.Current.GetValue("ScenarioCondition_OR");
                }
                else
                {
                    if (result != "") result += ", ";
                }
                result += theString;
            }
        }
        // Returns an empty string when no condition produced any text.
        return result;
    }
    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string GetFullObjectivesString()
    {
        return "";
    }

    #endregion

    #region Costs

    #region Turn-based costs

    /// <summary>
    /// Passes the current turn to the static version below.
    /// </summary>
    public float GetDaysSpentInThisCombat()
    {
        return CombatEncounter.GetDaysSpentInCombat(CurrentTurn);
    }
    
    /// <summary>
    /// Same as GetDaysSpentInThisCombat, but given the turn number
    /// </summary>
    public static float GetDaysSpentInCombat(int Turn)
    {
        // Each turn counts as half a day, with a floor of 9. For example, turn 25 gives 12, while
        // turn 5 gives 2, which is raised to 9.
        float result = (Turn - 1) / 2f;
        if (result < 9) result = 9;
        return result;
    }

    #endregion Turn-based costs

    /// <summary>
    /// Only a background that exists is unloaded, so calling this with no background image does
    /// nothing.
    /// </summary>
    public void UnloadTextures()
    {
        if (this.BackgroundImage != null) this.BackgroundImage.UnloadTexture();
    }
    
    /// <summary>
    /// Returns extra months added in after combat processing
    /// </summary>
    public float GetExtraSpentMonthsIfWithdrawl()
    {
        // Starts from the contract's extra months for withdrawing.
        float result = this.RelatedContract.TypeData.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract;
        if (this.Scenario.GetData().PostCombatCostIncreasesBySurvivingEnemyFlagshipHealth)
        {
            // When the scenario asks for it, each surviving hostile flagship adds up to 4 months
            // in proportion to its remaining hull.
            this.GetPlayerSide().DoForShipsThatAreHostileToMe(delegate (Ship ship)
            {
                if (!ship.Design.TypeData.IsFlagshipType) return;
                int max = ship.GetMaxHullStrength();
                // Skipping a zero or negative maximum hull avoids dividing by zero.
                if (max <= 0) return; //how did you even survive this?
                float percent = (float)ship.GetCurrentHullStrength() / (float)max;
                // For example, a flagship at half hull adds 4 × 0.5 = 2 months.
                result += 4 * percent;
            });
        }
        return result;
    }
    #endregion

    #region Module Effects

    /// <summary>
    /// The only reason this function is different from GetIsCurrentlyInEffect, is because it will return FALSE for polarity corruption if the shot
    /// does subspace or microwave damage.  Otherwise it returns the same thing.
    /// </summary>
    public bool GetIsCurrentlyInEffectForShot(Shot S, CombatModifierEffectType Effect)
    {
        // A null shot skips this exception, so the result then matches GetIsCurrentlyInEffect.
        switch (Effect)
        {
            case CombatModifierEffectType.PolarityCorruption:
                if (S != null && S.GetEffectiveDamageType() == DamageType.Subspace) return false;
                if (S != null && S.GetEffectiveDamageType() == DamageType.Microwave) return false;
                break;
        }
        // True as soon as any temporary modifier has this effect type.
        for (int i = 0; i < this.TemporaryModifiers.Count; i++)
        {
            TemporaryCombatModifierEntry entry = this.TemporaryModifiers[i];
            if (entry.Modifier.GetData().EffectType != Effect) continue;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same scan as the shot version, without the damage-type exception.
    /// </summary>
    public bool GetIsCurrentlyInEffect(CombatModifierEffectType Effect)
    {
        for (int i = 0; i < this.TemporaryModifiers.Count; i++)
        {
            TemporaryCombatModifierEntry entry = this.TemporaryModifiers[i];
            if (entry.Modifier.GetData().EffectType != Effect) continue;
            return true;
        }
        return false;
    }
    /// <summary>
    /// When several modifiers share the effect, returns the longest remaining duration; returns 0
    /// when none match.
    /// </summary>
    public int GetDurationOfEffect(CombatModifierEffectType Effect)
    {
        int result = 0;
        for (int i = 0; i < this.TemporaryModifiers.Count; i++)
        {
            TemporaryCombatModifierEntry entry = this.TemporaryModifiers[i];
            if (entry.Modifier.GetData().EffectType != Effect) continue;
            if (result < entry.RemainingTurns) result = entry.RemainingTurns;
        }
        return result;
    }
    #endregion Module Effects

    /// <summary>
    /// Reads one ShipType name per line from a debug file and returns the types that parse and
    /// belong to enabled expansions. Returns null when the file is missing or empty.
    /// </summary>
    public static List<ShipType> GetBalanceTestingShipTypeList()
    {

        string path = Configuration.CurrentDirectory + "Configuration/BalanceTesting_CombatPopulation.txt";
        
        if (!File.Exists(path))
        {
            //spam
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("GetBalanceTestingShipTypeList() : path not found : " + path, Verbosity.Displayed);
            
            return null;
        }

        string[] allLines = File.ReadAllLines(path);

        // An empty file gives null rather than an empty list, the same as a missing file.
        if (allLines == null || allLines.Length == 0)
        {
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("GetBalanceTestingShipTypeList() : file empty", Verbosity.Displayed);
            //empty file
            return null;
        }

        List<ShipType> results = new List<ShipType>();

        for (int i = 0; i < allLines.Length; i++)
        {
            //read each line individually; ignore any that fail to parse
            string line = allLines[i];
            try
            {
                // Enum.Parse throws on unknown names but accepts numeric strings even when they
                // match no member, so the range check drops None, Length and anything outside
                // them.
                ShipType parsed = (ShipType)System.Enum.Parse(typeof(ShipType), line);
                if (parsed <= ShipType.None || parsed >= ShipType.Length) continue;//should never be true, but seems suspicious the parse won't fail for >= length of type
                
                // Types that belong to an expansion this save does not have enabled are logged and
                // skipped.
                Expansion exp = parsed.GetData().RelatedExpansion;
                if (exp != Expansion.None && !World.Instance.GetIsExpansionEnabled(exp))
                {
                    ZenmevelDebugging.ZenmevelDebugLog("GetBalanceTestingShipTypeList() : had to skip " + parsed + " because this save does not have expansion " + exp + " enabled", Verbosity.Displayed);
                    continue;
                }

                results.Add(parsed);
                
                //spam
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("GetBalanceTestingShipTypeList() : added :" + parsed, Verbosity.Displayed);
            }
            catch (System.Exception e)
            {
                // A bad line is logged and skipped; it does not stop the remaining lines from
                // being read.
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("GetBalanceTestingShipTypeList() : line failed : '" + line+"' with exception:"+Environment.NewLine +
                    e.Message + Environment.NewLine + e.StackTrace, Verbosity.Displayed);
            }
        }

        // Non-null but possibly empty when no line survived parsing.
        return results;
    }
    /// <summary>
    /// Reads two debug files whose lines have the form "type,stat,value" and writes each value
    /// straight into the shared type data. The first file targets ship systems and the second
    /// targets ship types.
    /// </summary>
    public static void ParseInBalanceStatChanges()
    {
        string path = Configuration.CurrentDirectory + "Configuration/BalanceTesting_CombatStats.txt";
        
        if (!File.Exists(path))
        {
            //spam
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() : path not found : " + path, Verbosity.Displayed);
            
            // Returning here also skips the ship-stats file below, so that file is only read when
            // this first file exists and has lines.
            return;
        }

        string[] allLines = File.ReadAllLines(path);

        if (allLines == null || allLines.Length == 0)
        {
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() : file empty", Verbosity.Displayed);
            //empty file
            return;
        }

        List<ShipType> results = new List<ShipType>();

        for (int i = 0; i < allLines.Length; i++)
        {
            //read each line individually; ignore any that fail to parse
            string line = allLines[i];
            // The line must split into exactly three comma-separated parts; a fourth comma or a
            // missing one rejects the whole line.
            string[] pieces = line.Split(',');
            if (pieces.Length != 3)
            {
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() : line failed : '" + line + "' because not exactly 3 parts separated by commas");
                continue;
            }
            ShipSystemType shipSystemType = default(ShipSystemType);
            try
            {
                ShipSystemType parsed = (ShipSystemType)System.Enum.Parse(typeof(ShipSystemType), pieces[0]);
                // A continue inside the try moves straight to the next line.
                if (parsed <= ShipSystemType.None || parsed >= ShipSystemType.Length) continue;//should never be true, but seems suspicious the parse won't fail for >= length of type
                shipSystemType = parsed;
            }
            catch (System.Exception e)
            {
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() : line failed on first part : '" + pieces[0] + "' with exception:" + Environment.NewLine +
                    e.Message + Environment.NewLine + e.StackTrace, Verbosity.Displayed);
                continue;
            }
            string statName = pieces[1];

            float newValue;
            // A value that does not parse as a float rejects the line before any stat is touched.
            if (!float.TryParse(pieces[2], out newValue))
            {
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() : line failed on third part : '" + pieces[2] + "' because unable to parse as a float", Verbosity.Displayed);
                continue;
            }

            // These assignments change the shared type data, so every encounter sees the new
            // values. An unknown stat name is logged and skipped without a change.
            switch (statName)
            {
                case "FireRateMultiplier":
                    shipSystemType.GetData().FireRateMultiplier = newValue;
                    break;
                case "ShotSpeedMultiplier":
                    shipSystemType.GetData().ShotSpeedMultiplier = newValue;
                    break;
                case "AttackMultiplier":
                    shipSystemType.GetData().AttackMultiplier = newValue;
                    break;
                default:
                    if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() : line failed on second part : '" + pieces[1] + "' because did not match a supported stat name", Verbosity.Displayed);
                    continue;
            }
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() : system " + shipSystemType + "'s " + statName + " changed to " + newValue, Verbosity.Displayed);
        }



        // The second file is handled the same way, but its first part is a ShipType and its stats
        // are the FromBalanceMod fields.
        string path2 = Configuration.CurrentDirectory + "Configuration/BalanceTesting_CombatShipStats.txt";
        
        if (!File.Exists(path2))
        {
            //spam
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() combat-ship-stats : path not found : " + path2, Verbosity.Displayed);
            
            return;
        }

        string[] allLines2 = File.ReadAllLines(path2);

        if (allLines2 == null || allLines2.Length == 0)
        {
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() combat-ship-stats : file empty", Verbosity.Displayed);
            //empty file
            return;
        }

        List<ShipType> results2 = new List<ShipType>();

        for (int i = 0; i < allLines2.Length; i++)
        {
            //read each line individually; ignore any that fail to parse
            string line = allLines2[i];
            string[] pieces = line.Split(',');
            if (pieces.Length != 3)
            {
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() combat-ship-stats : line failed : '" + line + "' because not exactly 3 parts separated by commas");
                continue;
            }
            // Despite the name, this holds a ShipType.
            ShipType shipSystemType = default(ShipType);
            try
            {
                ShipType parsed = (ShipType)System.Enum.Parse(typeof(ShipType), pieces[0]);
                if (parsed <= ShipType.None || parsed >= ShipType.Length) continue;//should never be true, but seems suspicious the parse won't fail for >= length of type
                shipSystemType = parsed;
            }
            catch (System.Exception e)
            {
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() combat-ship-stats : line failed on first part : '" + pieces[0] + "' with exception:" + Environment.NewLine +
                    e.Message + Environment.NewLine + e.StackTrace, Verbosity.Displayed);
                continue;
            }
            string statName = pieces[1];

            float newValue;
            if (!float.TryParse(pieces[2], out newValue))
            {
                if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() combat-ship-stats : line failed on third part : '" + pieces[2] + "' because unable to parse as a float", Verbosity.Displayed);
                continue;
            }

            switch (statName)
            {
                case "HullMultiplier":
                    shipSystemType.GetData().FromBalanceMod_HullMultiplier = newValue;
                    break;
                case "ShieldMultiplier":
                    shipSystemType.GetData().FromBalanceMod_ShieldMultiplier = newValue;
                    break;
                case "SpeedMultiplier":
                    shipSystemType.GetData().FromBalanceMod_SpeedMultiplier = newValue;
                    break;
                case "MaxAngularVelocityMultiplier":
                    shipSystemType.GetData().FromBalanceMod_MaxAngularVelocityMultiplier = newValue;
                    break;
                case "StrafingTimeMultiplier":
                    shipSystemType.GetData().FromBalanceMod_StrafingTimeMultiplier = newValue;
                    break;
                default:
                    if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() combat-ship-stats : line failed on second part : '" + pieces[1] + "' because did not match a supported stat name", Verbosity.Displayed);
                    continue;
            }
            if (Game.Instance.DebugOutputOn) ZenmevelDebugging.ZenmevelDebugLog("ParseInBalanceStatChanges() combat-ship-stats : system " + shipSystemType + "'s " + statName + " changed to " + newValue, Verbosity.Displayed);
        }
    }

    //returns null if we couldn't find one for some reason
    public MetaMapNode GetOrbitingNode()
    {
        // A dockable parent node, major or not, is returned directly.
        if (RelatedContract.ParentNode.TypeData.IsMajorDockableNode) return RelatedContract.ParentNode;
        else if (RelatedContract.ParentNode.TypeData.IsDockableNode) return RelatedContract.ParentNode;
        else
        {
            //examine some other point
            MetaMapNode bestNodeFound = null;
            // Otherwise it looks for a planet or outpost less than 100 units from the parent node.
            World.Instance.DoForPlanetsAndOutposts(delegate(MetaMapNode node)
                {
                    if (RelatedContract.ParentNode.GetDistanceTo(node, false) >= 100) return;
                    if (node.TypeData.IsMajorDockableNode)
                    {
                        // Each dockable node in range replaces the earlier pick, so the last one
                        // visited wins, and a major node is not preferred over a plain one.
                        bestNodeFound = node;
                        return;
                    }
                    if (node.TypeData.IsDockableNode)
                    {
                        bestNodeFound = node;
                        return;
                    }
                });
            // Null when no dockable node lies within range.
            return bestNodeFound;
        }
    }
}
