/*
 * Advances a running combat encounter by one frame of simulation. It returns at once if the combat
 * has concluded or the simulation is paused. Otherwise it refreshes flagship visibility and
 * textures, then does everything else only while the turn-action timer is above zero. Within that
 * window, the frame first runs once-per-turn bookkeeping when the timer runs out, then steps
 * ships, spawners, shots and debris, and spawns space junk and ice chunks. It then handles
 * scenario drop zones and player docking, capture and theft, and processes removals. Finally it
 * rebalances AI flock behaviors before any flock re-evaluates its orders, so those orders see this
 * frame's assignments.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public partial class CombatEncounter
{
    /// <summary>
    /// EffectiveDeltaTime is subtracted from every countdown below and added to every docking
    /// timer, so a frame with a larger value moves all of them by the same amount. A value of zero
    /// still runs every per-frame pass, but no timer can cross its threshold.
    /// </summary>
    public void DoCombatStep( float EffectiveDeltaTime )
    {
        // A concluded or paused combat returns before any state changes, including the flagship
        // visibility pass and texture unloading below.
        if ( GetCombatConclusion() != ContractConclusionType.NotConcluded || World.Instance.IsSimulationPaused )
            return;

        // Runs on every unpaused frame before the turn-timer gate, once for each value of the
        // second flag, so visibility is updated even while the simulation itself is held.
        CalculateShowingAndHidingOfExcessFlagships( false, false );
        CalculateShowingAndHidingOfExcessFlagships( false, true );
        World.Instance.UnloadExcessTextures();

        // The rest of the step is gated on this timer. Once it reaches zero and is clamped there
        // further down, later frames skip ship, shot, debris and AI logic entirely until the timer
        // is set above zero again.
        if ( TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0 )
        {
            // Cleared at the start of each frame so the flag only ever reflects work done during
            // the current frame.
            DoForSides( delegate( CombatSide side )
            {
                side.HasDoneAIForAtLeastOneLivingFlockThisFrame = false;
            } );
            // Clearing runs over every flock before any flock processes, so no flock's processing
            // sees counts left over from the previous frame.
            DoForFlocks( delegate( Flock flock )
            {
                flock.ClearPerFrameFlockCounts();
            } );
            DoForFlocks( delegate( Flock flock )
            {
                flock.ProcessIntoPerFrameFlockCounts( EffectiveDeltaTime );
            } );

            // Each profiling sample is started and stopped under the same level test. Any code
            // added between a start and its stop is timed under that sample's name.
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("ModifiersForThisFrame");
            // The modifier list is rebuilt from scratch every frame. Each ship whose type grants a
            // modifier while held adds it, unless the ship is a powerup that has not yet been
            // captured. For example, two captured powerups granting the same modifier leave one
            // entry, because the Contains check keeps the list free of duplicates.
            DoForSides(delegate(CombatSide side)
            {
                side.ModifiersForThisFrame.Clear();
                side.DoForShips(delegate (Ship ship)
                {
                    if (ship.Design.TypeData.GrantsThisModifierWhileHeld == ShipModifierType.None)
                        return;
                    if (ship.Design.TypeData.IsPowerup && !ship.IsCaptured)
                        return;
                    if (side.ModifiersForThisFrame.Contains(ship.Design.TypeData.GrantsThisModifierWhileHeld))
                        return;
                    side.ModifiersForThisFrame.Add(ship.Design.TypeData.GrantsThisModifierWhileHeld);
                });
            });
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ModifiersForThisFrame");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoShipSecondLogic");
            //do new-turn logic
            TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn -= EffectiveDeltaTime;
            if ( TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 )
            {
                TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn = 0;

                // Counts down only while positive, so the withdraw counter stops at zero and never
                // goes negative.
                if ( TurnsLeftUntilWithdrawSuccessful > 0 )
                    TurnsLeftUntilWithdrawSuccessful--;

                // Resets the player's planned movement and attack for the coming turn. The attack
                // angle uses -1f, the same value assigned to the current attack angle a few lines
                // below.
                NextTurn_HasSetMovement = false;
                NextTurn_HasSetAttack = false;
                NextTurn_TargetMovementLocations.Clear();
                NextTurn_CurrentScaleOfMovementRing = 0;
                NextTurn_CurrentAlphaOfMovementRing = 0;
                NextTurn_TargetAttackPoint = ZenmevelPoint.ZeroZeroPoint;
                NextTurn_PlayerAttackAngleDegrees = -1f;
                // Drops queued targets that are null or have no hull left. The i-- keeps the index
                // on the element that shifted into the removed slot: with [deadA, B], A is
                // removed, i goes to -1, and the loop increment returns to 0 to check B.
                for ( int i = 0; i < NextTurn_PlayerFiringAtShips.Count; i++ )
                {
                    Ship firingAt = NextTurn_PlayerFiringAtShips[i];
                    if ( firingAt == null || firingAt.GetCurrentHullStrength() <= 0 )
                    {
                        NextTurn_PlayerFiringAtShips.RemoveAt( i );
                        i--;
                    }
                }
                // Current-turn firing state is cleared to HoldFire with no targets, so nothing
                // from the turn that just ended carries over.
                PlayerCurrentlyDirectFiringAt = ZenmevelPoint.ZeroZeroPoint;
                PlayerCurrentAttackAngleDegrees = -1f;
                PlayerCurrentAttackMode = PlayerAttackMode.HoldFire;
                PlayerCurrentlyFiringAtShips.Clear();

                // Ability slots 3 through 8, six in all, are recorded as held this combat. The
                // Contains check adds each ability type at most once. This pass finishes before
                // any slot is replaced in the next loop.
                for ( int i = 3; i < 9; i++ )
                {
                    ShipSystem definition = PlayerShip.GetNthSpecialAbility(i);
                    if ( definition != null )
                    {
                        if ( !PlayerSpecialAbilitiesAlreadyHeldThisCombat.Contains( definition.TypeData.Type ) )
                            PlayerSpecialAbilitiesAlreadyHeldThisCombat.Add( definition.TypeData.Type );
                    }
                }

                for ( int i = 3; i < 9; i++ )
                {
                    ShipSystem definition = PlayerShip.GetNthSpecialAbility(i);
                    if ( definition != null )
                    {
                        // A slot becomes a replacement candidate when its system is not valid for
                        // the scenario, or when its remaining count is zero or less. Drone bays
                        // are measured by drones remaining, every other category by ammunition.
                        bool shouldReplace = false;
                        if (!definition.GetIsValidForThisScenario())
                            shouldReplace = true;
                        if ( !shouldReplace )
                        {
                            int count = 0;
                            if ( definition.TypeData.Category == ShipSystemCategory.DroneBay )
                                count = definition.GetCurrentDronesRemaining();
                            else
                                count = definition.GetCurrentAmmunition();
                            if ( count <= 0 )
                                shouldReplace = true;
                        }

                        if ( shouldReplace )
                        {
                            // A maximum of 1000 or more turns means the slot is never replaced.
                            // Below that, progress climbs one per turn. For example, with a
                            // maximum of 3, progress goes 0, 1, 2, 3 on successive qualifying
                            // turns, and the fourth qualifying turn resets it to 0 and replaces
                            // the ability.
                            int turnsBeforeReplacement = definition.GetMaxTurnsUntilSpecialAbilityReplacement();
                            if (turnsBeforeReplacement < 1000)
                            {
                                if (TurnProgressTowardReplacingAbility[i] < turnsBeforeReplacement )
                                    TurnProgressTowardReplacingAbility[i]++;
                                else
                                {
                                    TurnProgressTowardReplacingAbility[i] = 0;
                                    // Progress is already reset at this point, so when no valid
                                    // replacement type comes back, the slot simply starts counting
                                    // again from zero.
                                    ShipSystemType replace = GetRandomValidReplacementShipSpecialAbilityType( definition.TypeData.FlagshipAbilityType );
                                    if (replace != ShipSystemType.None)
                                    {
                                        PlayerShip.ReplaceNthSpecialAbility(i, replace);
                                        PlayerSpecialAbilitiesAlreadyHeldThisCombat.Add(replace);
                                        // The slot is fetched again because it now holds the new
                                        // system, and only that new system gets the fade-in time.
                                        definition = PlayerShip.GetNthSpecialAbility(i);
                                        if (definition != null)
                                            definition.NonSimReplacementFadeInTime = 1f;
                                    }
                                }
                            }
                        }
                    }
                }

                // Incremented by one in this once-per-turn block rather than by the frame's delta
                // time.
                TotalFullSecondsElapsedSinceLastSquadronDeployment++;    

                if ( EMPTurnsRemaining > 0 )
                    EMPTurnsRemaining--;

                // Each temporary modifier applies its per-turn effect first and is then aged, so
                // an entry with one turn left takes effect once more before it is removed.
                for ( int i = 0; i < TemporaryModifiers.Count; i++ )
                {
                    TemporaryCombatModifierEntry entry = TemporaryModifiers[i];
                    CombatModifierType id =  entry.Modifier;
                    switch ( id.GetData().EffectType )
                    {
                        case CombatModifierEffectType.ElectrifyShields:
                            {
                                // For every ship with positive shields, the integer division takes
                                // a tenth of the shield value. For example, shields of 57 give 5,
                                // and the ship then takes 10 and then 5 through two TakeDamage
                                // calls that differ only in their last flag. Shields of 9 give 0,
                                // so both calls pass zero damage.
                                DoForShips( delegate( Ship ship )
                                {
                                    int tenPercent = ship.GetCurrentShieldStrength();
                                    if ( tenPercent <= 0 )
                                        return;
                                    tenPercent = Mathf.CeilToInt( tenPercent / 10 );
                                    int cause = tenPercent * 2;
                                    ship.TakeDamage( cause, null, null, true, true );
                                    ship.TakeDamage( tenPercent, null, null, true, false );
                                } );
                                break;
                            }
                        case CombatModifierEffectType.SelfRepair:
                            {
                                // Repair is derived from current shield strength, not hull.
                                // Shields of 50 give 50/20 = 2 hull restored, capped at
                                // HullStrengthLost so that value never drops below zero. With 1
                                // hull lost, only 1 is restored.
                                DoForShips( delegate( Ship ship )
                                {
                                    int tenPercent = ship.GetCurrentShieldStrength();
                                    if ( tenPercent <= 0 )
                                        return;
                                    tenPercent = Mathf.CeilToInt( tenPercent / 20 );
                                    if ( tenPercent > ship.HullStrengthLost )
                                        tenPercent = ship.HullStrengthLost;
                                    ship.HullStrengthLost -= tenPercent;
                                } );
                                break;
                            }
                    }
                    // A RemainingTurns value of -1 is never decremented, so such an entry stays
                    // until removed elsewhere. Any other value counts down, and the entry is
                    // removed at zero or below. The i-- keeps the loop index aligned after the
                    // removal.
                    if ( entry.RemainingTurns == -1 )
                    {
                        //infinite
                    }
                    else
                    {
                        entry.RemainingTurns--;
                        if ( entry.RemainingTurns <= 0 )
                            TemporaryModifiers.RemoveAt( i-- );
                    }
                }

                // Runs after every temporary modifier has applied its damage or repair for this
                // turn.
                DoForShips( delegate( Ship ship )
                {
                    ship.DoShipAfterTurnLogic();
                } );


                //we don't do the normal one because we want it to drop at 0 not at negative 1
                for ( int i = 0; i < DebrisObjects.Count; i++ )
                {
                    // Only debris with a positive counter expires here. Debris whose counter
                    // starts at zero or below is never removed by this loop. On expiry it drops at
                    // its location with its angle converted from radians to degrees, runs its
                    // removal logic, and is removed with i-- to keep the index aligned.
                    Debris debris = DebrisObjects[i];
                    if ( debris.TurnsRemainingBeforeDisappear > 0 )
                    {
                        debris.TurnsRemainingBeforeDisappear--;
                        if ( debris.TurnsRemainingBeforeDisappear <= 0 )
                        {
                            Game.Instance.DoStandardDebrisDrop( ZenmevelPoint.FromUnityVector2( debris.WorldLocation ),
                                debris.TypeData.Image, false, true, false, Mat.RadiansToDegrees( (float)debris.CurrentAngleRadians ) );

                            debris.DoOnRemovalLogic();
                            DebrisObjects.RemoveAt( i );
                            i--;
                        }
                    }
                }
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoShipSecondLogic");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoShipStepLogic (ships)");
            // Per-frame ship logic runs on every frame inside the timer window, whether or not a
            // turn boundary was crossed.
            DoForShips( delegate( Ship ship )
            {
                ship.DoShipStepLogic( EffectiveDeltaTime );
            } );
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoShipStepLogic (ships)");
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoShipStepLogic (spawners)");
            // Spawners are stepped through each side's own spawner list, in a separate pass after
            // all ships.
            DoForSides(delegate(CombatSide side)
            {
                side.DoForSpawners(delegate (Ship spawner)
                {
                    spawner.DoShipStepLogic(EffectiveDeltaTime);
                });
            });
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoShipStepLogic (spawners)");
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoShotStepLogic");
            // A shot whose step logic returns true runs its removal logic and is removed in place.
            // RemoveAt(i--) makes the next iteration revisit the same index, which now holds the
            // following shot.
            for ( int i = 0; i < Shots.Count; i++ )
            {
                Shot shot = Shots[i];
                bool killShot = shot.DoShotStepLogic( EffectiveDeltaTime );
                if ( killShot == true )
                {
                    shot.DoOnRemovalLogic();
                    Shots.RemoveAt( i-- );
                }
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoShotStepLogic");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoDebrisStepLogic");
            // Uses the same drop-and-remove sequence as turn-based debris expiry, but triggers
            // when the debris's own step logic returns true.
            for ( int i = 0; i < DebrisObjects.Count; i++ )
                if ( DebrisObjects[i].DoDebrisStepLogic( EffectiveDeltaTime ) == true )
                {
                    Debris existing = DebrisObjects[i];
                    Game.Instance.DoStandardDebrisDrop( ZenmevelPoint.FromUnityVector2( existing.WorldLocation ),
                        existing.TypeData.Image, false, true, false, Mat.RadiansToDegrees( (float)existing.CurrentAngleRadians ) );
                    existing.DoOnRemovalLogic();
                    DebrisObjects.RemoveAt( i-- );
                }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoDebrisStepLogic");

            // The capture-timer check only fires on frames where the remaining time is still at
            // least 1.8, that is, before the countdown drops below its full length.
            if ( AbilityExplosion_CurrentTimeRemaining > 0 )
            {
                if ( AbilityExplosion_CurrentTimeRemaining >= 1.8f )
                    PlayerShip.Helper_CheckForCaptureTimerIncrease(true);

                // The radius grows linearly from 0 to 1200 as the timer runs down from 1.8. For
                // example, 0.9 remaining gives (1 - 0.5) * 1200 = 600. Once the time is used up,
                // the radius is pinned at 1200.
                AbilityExplosion_CurrentTimeRemaining -= EffectiveDeltaTime;
                if ( AbilityExplosion_CurrentTimeRemaining > 0 )
                    AbilityExplosion_Radius = ( 1f - AbilityExplosion_CurrentTimeRemaining / 1.8f ) * 1200f;
                else
                    AbilityExplosion_Radius = 1200f;
                int radiusInt = Mathf.RoundToInt( AbilityExplosion_Radius );
                // Any shot inside the radius around the player ship has its age raised by 100000.
                // Shots fired from a system that has a parent ship and a flagship ability type are
                // skipped, so ability shots are not caught by the blast.
                for ( int i = 0; i < Shots.Count; i++ )
                {
                    Shot shot = Shots[i];
                    if ( shot.Origin != null && shot.Origin.ParentShip != null && shot.Origin.TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.None ) //make heat blast not kill shots of heat blast distress etc
                        continue;
                    if ( Mat.ApproxDistanceBetweenPointsFast( shot.WorldLocation, PlayerShip.WorldLocation, radiusInt ) < radiusInt )
                        shot.TimeAlive += 100000; //make the shot's logic trigger detonation logic at the end of the frame
                }
            }

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("check for space junk spawning");
            // When the countdown crosses zero, one group of space junk is spawned. Its size comes
            // from CombatRandom.Next(5, 8). Every piece is placed near a single random point
            // inside the debris spawn radius, offset by CombatRandom values between -200 and 200
            // on each axis.
            if (SpaceJunkSeverity > 0)
            {
                if (SecondsLeftUntilNextSpaceJunkSpawn > 0)
                {
                    SecondsLeftUntilNextSpaceJunkSpawn -= EffectiveDeltaTime;
                    if (SecondsLeftUntilNextSpaceJunkSpawn <= 0)
                    {
                        ZenmevelPoint spawnAt = Mat.GetRandomPointFromCircleCenter(World.Instance.CombatRandom,
                            Configuration.CombatCenter,
                            GetEffective_CombatDebrisSpawnRadius(),
                            GetEffective_CombatDebrisSpawnRadius());
                        int groupCount = World.Instance.CombatRandom.Next(5, 8);
                        for (int i = 0; i < groupCount; i++)
                        {
                            DebrisTypeData typeData = DebrisTypeData.SpaceJunks[World.Instance.CombatRandom.Next(0, DebrisTypeData.SpaceJunks.Count)];
                            Debris.Create(typeData.Type, spawnAt.Offset(World.Instance.CombatRandom.Next(-200, 200),
                                World.Instance.CombatRandom.Next(-200, 200)), null, true);
                        }
                    }
                }
                // Runs both right after a spawn and when the timer was already zero or below, so a
                // timer that starts at zero schedules its first spawn without spawning anything.
                // Only naturally spawned space junk counts toward the cap. While that count is at
                // or above MaxJunk, the timer stays at zero or below and the count is taken again
                // on every frame.
                if (SecondsLeftUntilNextSpaceJunkSpawn <= 0)
                {
                    int junkCount = 0;
                    DoForDebris(delegate (Debris debris)
                    {
                        if (!debris.TypeData.IsSpaceJunk)
                            return;
                        if (debris.NotSpawnedNaturally)
                            return;
                        junkCount++;
                    });
                    // Spawn timing and the junk cap are looked up by the current severity value,
                    // and the next interval is drawn between that entry's minimum and maximum.
                    SpaceJunkSeverityData jData = SpaceJunkSeverityData.Lookup[SpaceJunkSeverity];
                    if (junkCount < jData.MaxJunk)
                        SecondsLeftUntilNextSpaceJunkSpawn = World.Instance.CombatRandom.NextFloat(jData.MinSpawnInterval,
                            jData.MaxSpawnInterval);
                }
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("check for space junk spawning");


            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("check for ice chunk junk spawning");
            // Every 5 time units the ice chunk count is topped back up to IceChunkLevel. All ice
            // chunks count here, however they were spawned. A timer starting at zero or below is
            // just set to 5 on the first frame, with no spawn.
            if (IceChunkLevel > 0)
            {
                if (SecondsUntilNextIceChunkSpawn > 0)
                {
                    SecondsUntilNextIceChunkSpawn -= EffectiveDeltaTime;
                    if (SecondsUntilNextIceChunkSpawn <= 0)
                    {
                        //see if we need to replenish
                        int chunkCount = 0;
                        DoForDebris(delegate (Debris debris)
                        {
                            if (!debris.TypeData.IsIceChunk)
                                return;
                            chunkCount++;
                        });
                        // Each pass creates one chunk at its own random point inside the debris
                        // spawn radius. For example, with a level of 4 and one chunk present,
                        // three are created.
                        while (chunkCount < IceChunkLevel)
                        {
                            DebrisTypeData typeData = DebrisTypeData.IceChunks[World.Instance.CombatRandom.Next(0, DebrisTypeData.IceChunks.Count)];
                            ZenmevelPoint spawnAt = Mat.GetRandomPointFromCircleCenter(World.Instance.CombatRandom,
                                Configuration.CombatCenter,
                                GetEffective_CombatDebrisSpawnRadius(),
                                GetEffective_CombatDebrisSpawnRadius());

                            Debris.Create(typeData.Type, spawnAt, null, true);

                            chunkCount++;
                        }
                    }
                }
                if (SecondsUntilNextIceChunkSpawn <= 0)
                    SecondsUntilNextIceChunkSpawn = 5;
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("check for ice chunk junk spawning");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("check for troop transport dropoff during smuggle-in-resistance missions");
            // See if any troop transports dropped off at the dropzone
            if (Scenario == ScenarioType.SmuggleInResistanceFighters )
            {
                // Takes the first drop-zone ship found, and later matches are ignored. Without a
                // drop zone, no self-delivering ship is checked this frame.
                Ship dropZone = null;
                DoForShips(delegate (Ship ship)
                {
                    if (dropZone != null)
                        return;
                    if (ship.Design.TypeData.Type != ShipType.DropZone)
                        return;
                    dropZone = ship;
                });

                if (dropZone != null)
                {
                    DoForShips(delegate (Ship drone)
                    {
                        if (!drone.Design.TypeData.DeliversSelfToDropzone)
                            return;

                        // Any self-delivering ship within 100000 of the drop zone whose ship is
                        // its flock's lead has its flock orders cleared and a move to the drop
                        // zone queued again, on every frame.
                        int minDistance = 400;
                        int maxDistance = 100000;

                        int distance = drone.GetDistanceTo(dropZone, false);

                        if (distance <= maxDistance)
                        {
                            if (drone == drone.Flock.GetLeadShip())
                            {
                                drone.Flock.ClearOrders();
                                drone.Flock.QueueOrder(FlockOrder.Create_Move(FlockOrderType.Move, dropZone.WorldLocation.ToZenmevelPoint()));
                            }
                        }

                        // Leaving the 400 radius resets the dwell timer. Inside it, time
                        // accumulates, and after 0.5 the ship counts as a delivery and is flagged
                        // for removal at the end of the frame.
                        if (distance > minDistance)
                        {
                            drone.TimeSpentRedocking = 0f;
                            drone.CurrentRedockingCountdownThreshold = 0f;
                        }
                        else
                        {
                            drone.TimeSpentRedocking += EffectiveDeltaTime;
                            if (drone.TimeSpentRedocking < 0.5f)
                                return;
                            DeliveriesMade++;
                            drone.ToBeRemovedAtEndOfThisFrame = true;
                        }
                    });
                }
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("check for troop transport dropoff during smuggle-in-resistance missions");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("check for the player ship docking with stuff");
            //check for player hitting space stuff
            if ( PlayerShip != null )
            {
                // Set by any of the three boarding checks below. It decides after all three
                // whether cloaking is dropped or the docking timers are reset.
                bool isDocking = false;
                {
                    // Picks the first capturable ship that is not already captured and lies within
                    // the two ships' combined positioning radii plus 400 of the player ship.
                    Ship foundCapturable = null;
                    DoForShips( delegate( Ship ship )
                    {
                        if ( foundCapturable != null )
                            return;
                        if ( ship.Design.TypeData.IsCapturable == false )
                            return;
                        if ( ship.IsCaptured == true )
                            return;
                        int distance = PlayerShip.Design.TypeData.CollisionRadiusPositioning +
                         ship.Design.TypeData.CollisionRadiusPositioning + 400;
                        if ( PlayerShip.GetDistanceTo( ship, false ) > distance )
                            return;
                        foundCapturable = ship;
                    } );
                    if ( foundCapturable != null )
                    {
                        // Docking only progresses while the player ship is uncloaked. A cloaked
                        // player leaves isDocking false, so the timers are zeroed at the end of
                        // this block.
                        if ( PlayerShip.CloakingType == CloakingType.None )
                        {
                            isDocking = true;
                            // Powerups need 0.5 of accumulated docking time and any other
                            // capturable needs 12.5. The threshold is set again on each frame
                            // while docking.
                            PlayerShip.CurrentRedockingCountdownThreshold = 0.5f;
                            if ( !foundCapturable.Design.TypeData.IsPowerup )
                                PlayerShip.CurrentRedockingCountdownThreshold = 12.5f;
                            PlayerShip.CurrentRedockingTargetCenter = foundCapturable.WorldLocation;
                            PlayerShip.CurrentRedockingTarget = foundCapturable;
                            PlayerShip.TimeSpentRedocking += EffectiveDeltaTime;
                            if ( PlayerShip.TimeSpentRedocking >= PlayerShip.CurrentRedockingCountdownThreshold ) //must be in 500ms for power-ups
                            {
                                // Once the threshold is met, the target either takes lethal
                                // damage, if its type dies when claimed, or is marked captured.
                                // Either way the capture logic, the capture sound and any
                                // type-specific reward run in the same frame.
                                foundCapturable.DoOnPowerUpCaptureLogic();
                                if ( foundCapturable.Design.TypeData.DiesWhenClaimed )
                                    foundCapturable.TakeDamage( 999999999, null, true );
                                else
                                    foundCapturable.IsCaptured = true;
                                Game.Instance.PlaySound( "Capture", SoundType.GeneralSound );
                                ShipType t = foundCapturable.Design.TypeData.Type;
                                switch ( t )
                                {
                                    case ShipType.SurveyPlatform:
                                        {
                                            // The survey platform's creating race receives techs
                                            // the player owns that this race has not researched
                                            // and may ever research. The loop runs from
                                            // SolettaArray while the numeric value is below 252
                                            // and stops after 8 gifts.
                                            RaceState side = foundCapturable.Design.CreatedByRace.GetData().State;
                                            int numberGiven = 0;
                                            for ( TechType tType = TechType.SolettaArray; (int)tType < 252; tType++ )
                                            {
                                                if ( !World.Instance.PlayerTechs[tType] )
                                                    continue;

                                                if ( side.ResearchedTechs[tType] )
                                                    continue;

                                                if ( !tType.GetData().GetMayEverBeResearchedBy( side, false ) )
                                                    continue;

                                                   side.UnlockTech(tType);
                                                   numberGiven++;

                                                // Each gift is logged as a passive action on the
                                                // owner of the race's most compatible owned planet.
                                                // Without such a planet the tech is still unlocked,
                                                // but nothing is logged.
                                                MetaMapNode node = side.GetMostCompatibleOwnedPlanet();
                                                if ( node != null )
                                                {
                                                    RaceAction action = RaceAction.Create(side, RaceActionType.TechnologyGiftedFromPlayer);
                                                    action.RelatedTechType = tType;
                                                    node.Owner.State.PassiveLogAction(action);
                                                }

                                                if (numberGiven >= 8 )
                                                {
                                                    break;
                                                }
                                            }
                                            // The influence shift of 120 is applied once per
                                            // capture, even when no tech could be gifted.
                                            side.ShiftInfluence(InfluenceFactorType.FirstMissionGaveTech, 120f);
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
                {
                    // Targets the first hostile ship still open to resource theft within the
                    // combined positioning radii plus 100. This check adds to the same
                    // TimeSpentRedocking counter as the capture check, so if both have a target in
                    // one frame, the counter grows twice.
                    Ship foundRawResourcesTheftTarget = null;
                    GetPlayerSide().DoForShipsIAmHostileTowards( delegate( Ship ship )
                    {
                        if ( foundRawResourcesTheftTarget != null )
                            return;
                        if ( ship.PlayerMayBoardToStealRawResources == false )
                            return;
                        int distance = PlayerShip.Design.TypeData.CollisionRadiusPositioning +
                         ship.Design.TypeData.CollisionRadiusPositioning + 100;
                        if ( PlayerShip.GetDistanceTo( ship, false ) > distance )
                            return;
                        foundRawResourcesTheftTarget = ship;
                    } );
                    if ( foundRawResourcesTheftTarget != null )
                    {
                        if ( PlayerShip.CloakingType == CloakingType.None )
                        {
                            isDocking = true;
                            PlayerShip.TimeSpentRedocking += EffectiveDeltaTime;
                            if ( PlayerShip.TimeSpentRedocking >= 0.5f ) //must be in 500ms for power-ups
                            {
                                // Clearing the flag means each ship can be robbed once. On the
                                // next frame it no longer qualifies as a target.
                                foundRawResourcesTheftTarget.PlayerMayBoardToStealRawResources = false;
                                // If the contract names no resource, a random one present in the
                                // world is picked with PermanentRandom rather than CombatRandom,
                                // and the warning is logged.
                                PlanetRawResourceType toSteal = RelatedContract.RelatedResourceType;
                                if ( toSteal == PlanetRawResourceType.None )
                                {
                                    toSteal = World.Instance.ResourcesPresentAtAll[ Configuration.PermanentRandom.Next( 0, World.Instance.ResourcesPresentAtAll.Count ) ];
                                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Warning: Please report that the resourceToSteal was not properly set and had to be randomly chosen.", Verbosity.Displayed );
                                }
                                // The player gains 800 of the resource, and the home fleet's
                                // docked node, when there is one, loses 800 of it.
                                World.Instance.PlayerResourceCargo[toSteal] += 800;
                                MetaMapNode home = World.Instance.GetHomeFleetDockedNode(true);
                                if (home != null)
                                {
                                    home.AddToStoredResourceAmount(toSteal, -800);
                                }
                                ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("CombatStoleResource"), toSteal.GetData().Name), ColorMath.LightGreen);
                            }
                        }
                    }
                }
                {
                    // Follows the same pattern as resource theft: the first hostile ship flagged
                    // for bribe theft within the combined radii plus 100, a shared 0.5 docking
                    // threshold, and a one-time flag clear before the item is granted.
                    Ship foundBribeItemTheftTarget = null;
                    GetPlayerSide().DoForShipsIAmHostileTowards( delegate( Ship ship )
                    {
                        if ( foundBribeItemTheftTarget != null )
                            return;
                        if ( ship.PlayerMayBoardToStealBribeItem == false )
                            return;
                        int distance = PlayerShip.Design.TypeData.CollisionRadiusPositioning +
                         ship.Design.TypeData.CollisionRadiusPositioning + 100;
                        if ( PlayerShip.GetDistanceTo( ship, false ) > distance )
                            return;
                        foundBribeItemTheftTarget = ship;
                    } );
                    if ( foundBribeItemTheftTarget != null )
                    {
                        if ( PlayerShip.CloakingType == CloakingType.None )
                        {
                            isDocking = true;
                            PlayerShip.TimeSpentRedocking += EffectiveDeltaTime;
                            if ( PlayerShip.TimeSpentRedocking >= 0.5f ) //must be in 500ms for power-ups
                            {
                                foundBribeItemTheftTarget.PlayerMayBoardToStealBribeItem = false;
                                BribeType bribe = World.Instance.GrantBribeItem();
                                ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("CombatStoleBribeItem"), bribe.GetData().Name), ColorMath.LightGreen);
                            }
                        }
                    }
                }
                // Docking in any form resets the cloak turn count, unless the cloak is Shadow.
                if ( isDocking && PlayerShip.CloakingType != CloakingType.Shadow )
                {
                    PlayerShip.CloakingType = CloakingType.None;
                    PlayerShip.CurrentAnyTypeCloakTurns = 0;
                }
                // Without any docking this frame, both timers return to zero, so docking time must
                // build up over consecutive frames.
                if ( !isDocking )
                {
                    PlayerShip.TimeSpentRedocking = 0;
                    PlayerShip.CurrentRedockingCountdownThreshold = 0;
                }
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("check for the player ship docking with stuff");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("check for drop off at dropzone during smuggling mission");
            // In both delivery scenarios, only the first delivery counts. A living player ship
            // within 400 of the drop zone sets DeliveriesMade to 1, starts the withdrawal and
            // shows the central message for 6.
            switch ( Scenario )
            {
                case ScenarioType.DeliverSpacefaringTech:
                case ScenarioType.Quest_DeliverTechnicalDocuments:
                    if ( DeliveriesMade == 0 )
                    {
                        Ship dropZone = null;
                        DoForShips( delegate( Ship ship )
                        {
                            if ( dropZone != null )
                                return;
                            if ( ship.Design.TypeData.Type != ShipType.DropZone )
                                return;
                            dropZone = ship;
                        } );
                        if ( dropZone != null && PlayerShip != null && PlayerShip.GetCurrentHullStrength() > 0 )
                        {
                            int distance = PlayerShip.GetDistanceTo( dropZone, false );
                            if ( distance <= 400 )
                            {
                                DeliveriesMade++;
                                IsPlayerWithdrawing = true;
                                ZenmevelGUIManager.Instance.StartCentralScreenMessage( Language.Current.GetValue("DeliverSpacefaringDropoffCentralMessage"), 6f );
                            }
                        }
                    }
                    break;
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("check for drop off at dropzone during smuggling mission");

            //make cowardly fleets kill themselves off
            DoForFlocks( delegate( Flock flock )
            {
                // Cowardly flocks are removed two turns after creation. For example, a flock
                // created on turn 5 goes on turn 7. Only the lead ship is flagged, and retreats
                // are counted only for sides hostile to the player.
                if ( flock.Behavior != FlockBehaviorType.CowardlyFlight )
                    return;
                if ( CurrentTurn - flock.CreatedDuringTurn < 2 )
                    return;
                Ship ship = flock.GetLeadShip();
                if ( ship == null )
                    return;
                if ( ship.ToBeRemovedAtEndOfThisFrame ) //checking because we are iterating over ships at the flock level rather than the global level, so this way we don't double count
                    return;
                if (flock.Side.GetIsHostileTowardsPlayer())
                    Stats_CowardlyRetreatsByHostileSides++;
                ship.ToBeRemovedAtEndOfThisFrame = true;
                ship.RecordLossAgainstArmadaIfAny();
            } );

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("CheckForRemovedOrDestroyedObjects");
            // Runs after every removal flag set earlier in this frame, including deliveries and
            // cowardly retreats.
            for ( int i = 0; i < Sides.Count; i++ )
                Sides[ i ].CheckForRemovedOrDestroyedObjects();
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("CheckForRemovedOrDestroyedObjects");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("calculate AIRestrainingAttackersThisFrame");
            // Whatever each side held before, every side ends this pass with the flag false.
            DoForSides(delegate(CombatSide side)
            {
                if (!side.AIStillRestrainingAttackers)
                    return;
                side.AIStillRestrainingAttackers = false;
            });
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("calculate AIRestrainingAttackersThisFrame");

            // For each non-player side that is not suppressed, counts friendly non-player
            // centerpiece flocks that are not permanently aggressive, split into attackers and
            // others. With 6 or more in total, the target is half, by integer division: 7 gives 3.
            // Below 6 the target is 0, so any such attackers are pulled back.
            DoForSides( delegate( CombatSide side )
            {
                if ( side.SideType == CombatSideType.Player )
                    return;
                if ( side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                    return;
                int numberOfAlliedFlagshipsOnAttackFound = 0;
                int numberOfAlliedFlagshipsNotOnAttackFound = 0;
                side.DoForFlocksThatAreFriendlyToMe( delegate( Flock flock )
                {
                    if ( flock.Side.SideType == CombatSideType.Player )
                        return;

                    if ( !side.GetIsFriendlyTowards( flock.Side ) )
                        return;


                    Ship ship = flock.GetLeadShip();
                    if ( ship == null || !ship.Design.TypeData.MayBeCenterpiece )
                        return;
                    if ( flock.IsPermanentlyAggressive )
                        return;

                    if ( flock.Behavior == FlockBehaviorType.Attacker )
                        numberOfAlliedFlagshipsOnAttackFound++;
                    else
                        numberOfAlliedFlagshipsNotOnAttackFound++;

                } );

                int targetNumberOfAttackingAlliedFlagships = 0;

                if ( numberOfAlliedFlagshipsNotOnAttackFound + numberOfAlliedFlagshipsOnAttackFound >= 6 )
                    targetNumberOfAttackingAlliedFlagships = ( numberOfAlliedFlagshipsOnAttackFound + numberOfAlliedFlagshipsNotOnAttackFound ) / 2;

                // Moves flocks one at a time toward the target. The captured counters are updated
                // on each switch, so the check at the top stops once they match. For example, 7
                // flocks with 5 attacking and a target of 3 switch two attackers away. Extra
                // filters here can leave the target unmet.
                if ( targetNumberOfAttackingAlliedFlagships != numberOfAlliedFlagshipsOnAttackFound )
                {
                    side.DoForFlocksThatAreFriendlyToMe( delegate( Flock flock )
                    {
                        if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                            return;
                        if ( targetNumberOfAttackingAlliedFlagships == numberOfAlliedFlagshipsOnAttackFound )
                            return;
                        if ( flock.Side.SideType == CombatSideType.Player )
                            return;
                        if ( !side.GetIsFriendlyTowards( flock.Side ) )
                            return;
                        Ship ship = flock.GetLeadShip();
                        if ( ship == null || !ship.Design.TypeData.MayBeCenterpiece )
                            return;
                        if ( flock.IsPermanentlyAggressive )
                            return;
                        if ( ship.Design.TypeData.DoNotAutotargetIfWanderer && flock.Behavior == FlockBehaviorType.Wanderer )
                            return;
                        if ( ship.Design.TypeData.LockedToBehavior != FlockBehaviorType.None )
                            return;

                        if ( flock.Behavior == FlockBehaviorType.Attacker && targetNumberOfAttackingAlliedFlagships < numberOfAlliedFlagshipsOnAttackFound )
                        {
                            // Withdrawn attackers patrol constellations when any exist and their
                            // side is friendly to the constellation side. Otherwise they stooge
                            // around. Orders are cleared either way.
                            if ( Constellations.Count > 0 && flock.Side.GetIsFriendlyTowardsConstellationSide() )
                                flock.Behavior = FlockBehaviorType.PatrolConstellations;
                            else
                                flock.Behavior = FlockBehaviorType.StoogeAround;
                            flock.ClearOrders();
                            numberOfAlliedFlagshipsOnAttackFound--;
                            numberOfAlliedFlagshipsNotOnAttackFound++;
                        }
                        else if ( flock.Behavior != FlockBehaviorType.Attacker && targetNumberOfAttackingAlliedFlagships > numberOfAlliedFlagshipsOnAttackFound )
                        {
                            flock.Behavior = FlockBehaviorType.Attacker;
                            flock.ClearOrders();
                            numberOfAlliedFlagshipsOnAttackFound++;
                            numberOfAlliedFlagshipsNotOnAttackFound--;
                        }
                    } );
                }

            } );

            //All sides need at least one non-acting ship at a minimum
            DoForSides( delegate( CombatSide side )
            {
                if (side.SideType == CombatSideType.Player)
           	        return;
                if (side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI])
           	        return;
                // A side with invisible spawners counts as already having a presence and skips
                // both searches.
                bool foundFriendlyNonPlayerCenterpiece = side.GetHasInvisibleSpawners();


                if ( !foundFriendlyNonPlayerCenterpiece )
                {
                    // Looks for any friendly, non-player, non-suppressed, non-fleeing centerpiece
                    // flock, whatever its current behavior. One match ends the search.
                    side.DoForFlocksThatAreFriendlyToMe( delegate( Flock flock )
                    {
                        if ( foundFriendlyNonPlayerCenterpiece )
                            return;
                        if ( flock.Side.SideType == CombatSideType.Player )
                            return;
                        if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                            return;
                        if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                            return;
                        Ship ship = flock.GetLeadShip();
                        if ( ship == null || !ship.Design.TypeData.MayBeCenterpiece )
                            return;
                        foundFriendlyNonPlayerCenterpiece = true;
                    } );
                }

                if ( !foundFriendlyNonPlayerCenterpiece )
                {
                    // With no such flock, every eligible friendly flock reacts by race: Andor,
                    // Evuck, Peltian and Skylaxian ships go into cowardly flight from the player
                    // ship, and every other race switches to attacking.
                    side.DoForFlocksThatAreFriendlyToMe( delegate( Flock flock )
                    {
                        Ship ship = flock.GetLeadShip();
                        if ( ship == null || ship.Design.TypeData.IsNonDeployable )
                            return;
                        if ( flock.Side.SideType == CombatSideType.Player )
                            return;
                        if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                            return;
                        if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                            return;
                        if ( ship.Design.TypeData.DoNotAutotargetIfWanderer && flock.Behavior == FlockBehaviorType.Wanderer )
                            return;
                        if ( flock.Side.Race.GetData().State.IsBetrayalControlledRace )
                            return;
                        if ( ship.Design.TypeData.LockedToBehavior != FlockBehaviorType.None )
                            return;

                        switch ( flock.Side.Race )
                        {
                            case RaceType.Andor:
                            case RaceType.Evuck:
                            case RaceType.Peltian:
                            case RaceType.Skylaxian:
                                if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                                    return;
                                {
                                    // GoIntoCowardlyFlightMode may take a ship out of the flock's
                                    // list. The i-- then revisits the same index, so the ship that
                                    // shifted into it is not skipped.
                                    for ( int i = 0; i < flock.Ships.Count; i++ )
                                    {
                                        Ship flockShip = flock.Ships[i];
                                        if (flockShip == null)
                                            continue;
                                        flockShip.GoIntoCowardlyFlightMode( PlayerShip );
                                        if ( !flock.Ships.Contains(flockShip) )
                                            i--;
                                    }
                                }
                                break;
                            case RaceType.Boarine:
                            case RaceType.Burlust:
                            default:
                                if ( flock.Behavior == FlockBehaviorType.Attacker )
                                    return;
                                flock.Behavior = FlockBehaviorType.Attacker;
                                flock.ClearOrders();
                                break;
                        }
                    } );
                }
            } );
            
            //Make sure that there's at least several squadrons attacking the player

            DoForSides( delegate( CombatSide side )
            {
                if (side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI])
           	        return;
                // Squadron equivalents are flock size divided by ships per squadron, so 10 ships
                // at 2 per squadron count as 5. Only deployable, non-player, non-fleeing,
                // non-attacking flocks friendly or neutral to this side are summed here.
                float currentNonAttackSquadronEquivalents = 0;

                side.DoForFlocksThatAreFriendlyOrNeutralToMe( delegate( Flock flock )
                {
                    //a ship is a squadron if it has more than one ship per flock
                    //if they have 10 ships they are now considered 5 squadrons

                    Ship ship = flock.GetLeadShip();
                    if ( ship == null || ship.Design.TypeData.IsNonDeployable )
                        return;
                    if ( flock.Side.SideType == CombatSideType.Player )
                        return;
                    if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                        return;
                    if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                        return;
                    if ( flock.Behavior == FlockBehaviorType.Attacker )
                        return;
                    if ( ship.Design.TypeData.BaseShipsPerSquadron <= 0 )
                        return;

                    currentNonAttackSquadronEquivalents += ((float)flock.Ships.Count / (float)ship.Design.TypeData.BaseShipsPerSquadron);
                } );

                float enemySquadronEquivalents = 0;
                int enemyFlagships = 0;
                // Enemy squadron equivalents include any deployable lead type with a positive
                // squadron size. Flagships are counted separately, and only those whose behavior
                // is not locked.
                side.DoForFlocksThatAreHostileToMe( delegate( Flock flock )
                {
                    if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                        return;
                    if ( flock.Side.SideType == CombatSideType.Player )
                        return;
                    if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                        return;
                    Ship ship = flock.GetLeadShip();
                    if ( ship == null )
                        return;
                    //a ship is a squadron if it has more than one ship per flock
                    //if they have 10 ships they are now considered 5 squadrons

                    if ( !ship.Design.TypeData.IsNonDeployable )
                    {
                        if ( ship.Design.TypeData.BaseShipsPerSquadron > 0 )
                            enemySquadronEquivalents += ( (float)flock.Ships.Count / (float)ship.Design.TypeData.BaseShipsPerSquadron );
                    }
                    if ( !ship.Design.TypeData.IsFlagshipType )
                        return;
                    if ( ship.Design.TypeData.LockedToBehavior != FlockBehaviorType.None )
                        return;
                    enemyFlagships++;
                } );

                // Attack is forced when idle squadrons reach 10 plus 2 per enemy flagship and also
                // outnumber enemy squadrons. For example, with 3 enemy flagships, 16 or more idle
                // equivalents are needed. Every eligible idle flock then becomes an attacker at
                // once.
                if ( currentNonAttackSquadronEquivalents >= 10 + ( enemyFlagships * 2 ) )
                {
                    if ( currentNonAttackSquadronEquivalents > enemySquadronEquivalents )
                    {
                        side.DoForFlocksThatAreFriendlyOrNeutralToMe( delegate( Flock flock )
                        {
                            Ship ship = flock.GetLeadShip();
                            if ( ship == null || ship.Design.TypeData.IsNonDeployable )
                                return;
                            if ( flock.Side.SideType == CombatSideType.Player )
                                return;
                            if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                                return;
                            if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                                return;
                            if ( flock.Behavior == FlockBehaviorType.Attacker )
                                return;
                            if ( ship.Design.TypeData.DoNotAutotargetIfWanderer && flock.Behavior == FlockBehaviorType.Wanderer )
                                return;
                            if ( ship.Design.TypeData.LockedToBehavior != FlockBehaviorType.None )
                                return;

                            flock.Behavior = FlockBehaviorType.Attacker;
                            flock.ClearOrders();
                        } );
                    }
                }
            } );

            //Ensure player always has at least 4 crazy people after it, and two flagships that are crazy after it
            {
                // Counts hostile flocks already hunting the player and permanently aggressive
                // whose lead ship can move and whose AIAttackTarget and AIGuardTarget both test
                // false, split into flagships and others.
                int numberOfFlagshipsGoingAfterPlayer = 0;
                int numberOfSquadronsGoingAfterPlayer = 0;

                GetPlayerSide().DoForFlocksThatAreHostileToMe( delegate( Flock flock )
                {
                    if ( !flock.IsHuntingPlayer || !flock.IsPermanentlyAggressive )
                        return;
                    if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                        return;
                    if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                        return;
                    Ship ship = flock.GetLeadShip();
                    if ( ship == null || ship.Design.TypeData.MaxSpeedMultiplier <= 0f || ship.AIAttackTarget || ship.AIGuardTarget )
                        return;

                    if ( ship.Design.TypeData.IsFlagshipType )
                        numberOfFlagshipsGoingAfterPlayer++;
                    else
                        numberOfSquadronsGoingAfterPlayer++;
                } );

                int minimumNumberOfFlagshipsGoingAfterPlayer = 2;
                int minimumNumberOfSquadronsGoingAfterPlayer = 4;

                // While the player withdraws, the minimums become 9999999, so every eligible
                // hostile flock is recruited to hunt the player.
                if ( IsPlayerWithdrawing )
                {
                    minimumNumberOfFlagshipsGoingAfterPlayer = 9999999;
                    minimumNumberOfSquadronsGoingAfterPlayer = 9999999;
                }
                // For capture-type victory conditions, the player ship being within 1000 of the
                // first ship of a related type raises the minimums the same way.
                for ( int whichCondition = 0; whichCondition < Scenario.GetData().StandardVictoryConditions.Count; whichCondition++ )
                {
                    ScenarioCondition condition = Scenario.GetData().StandardVictoryConditions[whichCondition];
                    switch ( condition.Type )
                    {
                        case ScenarioConditionType.FirstShipOfTypeIsCaptured:
                        case ScenarioConditionType.AllShipsOfTypeAreCapturedConsideredPartsOfWhole:
                            Ship target = GetFirstShipMatching(delegate (Ship ship)
                            {
                                if (condition.RelatedShipTypes.Contains(ship.Design.TypeData.Type))
                                    return true;
                                else 
                                return false;
                            });
                            if (target == null)
                                break;
                            if (PlayerShip.GetDistanceTo(target, false) > 1000)
                                break;
                            minimumNumberOfFlagshipsGoingAfterPlayer = 9999999;
                            minimumNumberOfSquadronsGoingAfterPlayer = 9999999;
                            break;
                        default:
                            break;
                    }
                }

                // Recruits eligible hostile flagship flocks not already hunting until the count
                // reaches the minimum. Each one becomes permanently aggressive, hunts the player,
                // attacks and has its orders cleared.
                if ( numberOfFlagshipsGoingAfterPlayer < minimumNumberOfFlagshipsGoingAfterPlayer )
                {
                    GetPlayerSide().DoForFlocksThatAreHostileToMe( delegate( Flock flock )
                    {
                        if ( numberOfFlagshipsGoingAfterPlayer >= minimumNumberOfFlagshipsGoingAfterPlayer )
                            return;
                        if ( flock.IsHuntingPlayer && flock.IsPermanentlyAggressive )
                            return;
                        if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                            return;
                        if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                            return;
                        Ship ship = flock.GetLeadShip();
                        if ( ship == null || ship.Design.TypeData.MaxSpeedMultiplier <= 0f || ship.AIAttackTarget || ship.AIGuardTarget )
                            return;
                        if ( !ship.Design.TypeData.IsFlagshipType )
                            return;
                        if ( ship.Design.TypeData.DoNotAutotargetIfWanderer && flock.Behavior == FlockBehaviorType.Wanderer )
                            return;
                        if ( ship.Design.TypeData.LockedToBehavior != FlockBehaviorType.None )
                            return;
                        flock.IsPermanentlyAggressive = true;
                        flock.IsHuntingPlayer = true;
                        flock.Behavior = FlockBehaviorType.Attacker;
                        flock.ClearOrders();
                        numberOfFlagshipsGoingAfterPlayer++;
                    } );
                }

                // Applies the same recruitment to non-flagship flocks, counted against the
                // squadron minimum of 4.
                if ( numberOfSquadronsGoingAfterPlayer < minimumNumberOfSquadronsGoingAfterPlayer )
                {
                    GetPlayerSide().DoForFlocksThatAreHostileToMe( delegate( Flock flock )
                    {
                        if ( numberOfSquadronsGoingAfterPlayer >= minimumNumberOfSquadronsGoingAfterPlayer )
                            return;
                        if ( flock.IsHuntingPlayer && flock.IsPermanentlyAggressive )
                            return;
                        if ( flock.Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] )
                            return;
                        if ( flock.Behavior == FlockBehaviorType.CowardlyFlight )
                            return;
                        Ship ship = flock.GetLeadShip();
                        if ( ship == null || ship.Design.TypeData.MaxSpeedMultiplier <= 0f || ship.AIAttackTarget || ship.AIGuardTarget )
                            return;

                        if ( ship.Design.TypeData.IsFlagshipType )
                            return;

                        if ( ship.Design.TypeData.DoNotAutotargetIfWanderer && flock.Behavior == FlockBehaviorType.Wanderer )
                            return;
                        if ( ship.Design.TypeData.LockedToBehavior != FlockBehaviorType.None )
                            return;
                        flock.IsPermanentlyAggressive = true;
                        flock.IsHuntingPlayer = true;
                        flock.Behavior = FlockBehaviorType.Attacker;
                        flock.ClearOrders();
                        numberOfSquadronsGoingAfterPlayer++;
                    } );
                }
                if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                    World.ProfilingStopwatchSet.StartRecordingAgainstSample("ship AI (friendly to player)");
                // Re-evaluation runs only after every behavior change above, first for flocks
                // friendly to the player side, then for hostile ones.
                GetPlayerSide().DoForFlocksThatAreFriendlyToMe( delegate( Flock flock )
                {
                    flock.ReevaluateAIOrders();
                });
                if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                    World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ship AI (friendly to player)");

                if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                    World.ProfilingStopwatchSet.StartRecordingAgainstSample("ship AI(enemy to player)");
                GetPlayerSide().DoForFlocksThatAreHostileToMe(delegate (Flock flock)
                {
                    flock.ReevaluateAIOrders();
                });
            }
            
            // Stops the sample started before the hostile re-evaluation inside the block above.
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ship AI(enemy to player)");

            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("update constellation ship ID lists to not include now-gone ships");
            //update constellation ship ID lists
            for ( int i = 0; i < Constellations.Count; i++ )
            {
                // A constellation's central ship is set to -1 once no ship with that ID exists,
                // and turret and flagship IDs of vanished ships are removed. Each removal uses k--
                // so the next ID is not skipped.
                Constellation constellation = Constellations[i];
                if ( constellation.CentralShipID != -1 && GetShipByID( constellation.CentralShipID ) == null )
                    constellation.CentralShipID = -1;
                for ( int k = 0; k < constellation.TurretIDs.Count; k++ )
                {
                    if ( GetShipByID(constellation.TurretIDs[k]) == null )
                        constellation.TurretIDs.RemoveAt( k-- );
                }
                for ( int k = 0; k < constellation.AssignedFlagshipIDs.Count; k++ )
                {
                    if ( GetShipByID(constellation.AssignedFlagshipIDs[k]) == null )
                        constellation.AssignedFlagshipIDs.RemoveAt( k-- );
                }
            }
            if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("update constellation ship ID lists to not include now-gone ships");
        }
    }
}
