/*
 * Advances fleet-type map nodes by one step: it either runs a scheduled autoresolve battle against
 * another node, or steers the fleet toward its destination and applies arrival effects when it
 * gets there. DoNodeStepLogic_Fleets handles autoresolve first and returns early while a battle
 * continues. The attacker sets the opponent's ScheduledAutoResolveCombatBlockingMovement flag on
 * each of those steps. Movement code reads and clears that flag, so a fleet-type opponent stays
 * pinned in place. DoArrivalLogic branches on fleet type to schedule combat, capture, reinforce,
 * build outposts or destroy targets. The building helpers at the end supply bombing resistance and
 * random building loss for those outcomes.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
public partial class MetaMapNode {
    /// <summary>
    /// Non-fleet nodes leave at once. The autoresolve block comes next, then order-round gating,
    /// destination upkeep, steering and movement, and finally the bounds update. A return taken on
    /// the way skips the bounds update.
    /// </summary>
    public void DoNodeStepLogic_Fleets( float effectiveDeltaTime, bool IsFirstLoop ) {
        if( !TypeData.IsFleetNode )
            return;
        // -1 is the "no scheduled battle" value. Every other field value means this node is
        // engaged with the node returned by GetNodeIsAutoresolvingAgainst.
        if( ScheduledAutoResolveCombatWithNodeID != -1 ) {
            // Each started profiling sample must be stopped on every path. "Processing
            // Autoresolve" is stopped either just before the early return in the still-engaged
            // branch or at the end of this block.
            if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("Processing Autoresolve");
            if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                World.ProfilingStopwatchSet.StartRecordingAgainstSample("Finding Node");
            // A null opponent leaves StopAutoresolve at true, so a vanished opponent ends the
            // engagement instead of causing null dereferences below.
            MetaMapNode OpponentNode = GetNodeIsAutoresolvingAgainst();
            if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Finding Node");
            // Defaulting to true means the battle only continues when an opponent exists and this
            // node is not required to be friendly toward it.
            bool StopAutoresolve = true;
            if( OpponentNode != null ) {
                if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                    World.ProfilingStopwatchSet.StartRecordingAgainstSample("Checking for must-be-friendly");
                if( !GetMustBeFriendlyTowards( OpponentNode ) )
                    StopAutoresolve = false; //we're clear
                if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                    World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Checking for must-be-friendly");
            }
            if( StopAutoresolve ) {
                // The recheck of ScheduledAutoResolveCombatWithNodeID further down decides whether
                // this step still returns early or falls through to movement.
                DisengageFromScheduledAutoResolve();
            }
            else {
                //this manages the day ticks, but all this logic is only done when it's the desginated day
                if( ScheduledAutoResovleDoNextStepAfterGameSecond < World.Instance.GetGameSecond() ) {
                    // The stamp is updated before any damage is dealt, so a failure later in the
                    // tick cannot make the same second run twice.
                    ScheduledAutoResovleDoNextStepAfterGameSecond = World.Instance.GetGameSecond();
                    //First the defensive building fire if applicable has to happen
                    if( OpponentNode.TypeData.IsMajorDockableNode && OpponentNode.GameSecondOfLastDefensiveBuildingFire < World.Instance.GetGameSecond() ) {
                        //They should only get defensive fire once per tick
                        //Although it doesn't matter for day-by-day combat outright, it does for combat
                        //that resolves nearly instantly and might wind up hitting a unit repeatedly
                        OpponentNode.GameSecondOfLastDefensiveBuildingFire = World.Instance.GetGameSecond();
                        // During turmoil the fire stamp above is still updated, so the skipped
                        // fire is not made up later in the same second.
                        if( OpponentNode.Owner.State.RemainingMonthsOfBurlustTurmoil <= 0 ) { //while in Burlust Turmoil, no defensive buildings can fire
                            if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                World.ProfilingStopwatchSet.StartRecordingAgainstSample("Checking For Planetary Defensive Fire");
                            // Damage adds each damaging building type's daily damage times its
                            // count. For example, two buildings of a type doing 5 and one of a
                            // type doing 3 give 13.
                            float TotalDamage = 0;
                            //First find out if the location has defensive buildings to fire
                            for( NodeBuildingType type = NodeBuildingType.SolarShield; type < NodeBuildingType.Length; type++ ) {
                                // Types that do no local damage are skipped even if present, so
                                // only damaging buildings contribute.
                                if( type.GetData().DamageDoneToLocalEnemyArmadasEveryDay <= 0 )
                                    continue;
                                if( OpponentNode.Buildings[type] <= 0 )
                                    continue;
                                //if we get to here we have a damaging building
                                TotalDamage += type.GetData().DamageDoneToLocalEnemyArmadasEveryDay * OpponentNode.Buildings[type];
                            }
                            // With zero damage no strength is sampled and nothing is recorded.
                            if( TotalDamage > 0 ) {
                                //note that the proper originator of this is that this node does damage to *us*
                                //, the more intelligent approach would be to allow us to store the NonPlayerContract
                                //of Autoresolve, and just check that, but for now this is fine
                                float OriginalStrength = GetTotalStrengthForAutoresolve();
                                //If we take damage from a defensive building it is treated as a special case inside here, deals with the 
                                //decoration as appropriate
                                Autoresolve_TakePartialPowerDamage(TotalDamage, 29, null, null, OpponentNode);
                                float NewStrength = GetTotalStrengthForAutoresolve();
                                // The record is kept on the opponent's daily NPC combat record,
                                // with this fleet as the one that took the damage.
                                OpponentNode.MostRecentDay_NPCCombatRecord.RecordDamageTakenFromDefendingPlanet(this, OpponentNode, OriginalStrength - NewStrength);
                                // This call follows damage application here and after the security
                                // fight as well.
                                World.Instance.CleanUpShipLists(false);
                            }
                            if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Checking For Planetary Defensive Fire");
                        }
                    }
                        
                    // A fleet node with no armadas skips all fighting but stays engaged. It is not
                    // disengaged here.
                    if( this.DefenseArmadas.Count > 0 ) {
                        //Do the standard, we-want-to-fight-here fight
                        bool StillHaveFleetAtEnd = true;
                        // Own and allied defenders both count. With none, no combat happens and
                        // StillHaveFleetAtEnd stays true, so the later stages can run.
                        if( OpponentNode.GetTotalAutoresolveDefendingArmadaCount() > 0 ) { //first check to see if they even have a fleet to fight
                            if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoOneDayOfAutoresolveCombatAgainst");
                            StillHaveFleetAtEnd = DoOneDayOfAutoresolveCombatAgainst(OpponentNode);
                            if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoOneDayOfAutoresolveCombatAgainst");
                        }
                        if( StillHaveFleetAtEnd ) {
                            // Security fights, bombardment and passing through wait until the
                            // elapsed seconds exceed the difficulty threshold. For example, a
                            // start at 100 with threshold 3 first qualifies at 104.
                            if( World.Instance.GetGameSecond() - ScheduledAutoResovleStartedOnGameSecond > World.Instance.DifficultyStrategic.AutoresolveDaysUntilMajorChangesCanStart ) {
                                // Player-owned targets that still have contracted security fight
                                // that security first, ahead of the bombardment and pass-through
                                // branches.
                                if( OpponentNode.GetIsPlayerOwned(true) && World.Instance.PlayerContractedSecurity > 0 ) {
                                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                        World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoOneDayOfAutoresolveCombatAgainstPlayerSecurityGoons");
                                    DoOneDayOfAutoresolveCombatAgainstPlayerSecurityGoons(OpponentNode);
                                    // Once no attacking fleet remains at the outpost, the current
                                    // solar month is recorded as its last successful player
                                    // defence.
                                    if( OpponentNode.GetFirstAttackingFleet() == null )
                                        OpponentNode.LastDateSuccessfullyDefendedByPlayer = (float)World.Instance.SolarMonths;
                                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoOneDayOfAutoresolveCombatAgainstPlayerSecurityGoons");
                                } else if( OpponentNode.TypeData.IsMajorDockableNode && this.TypeData.Type == MetaMapNodeType.AttackFleet ) {
                                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                        World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoOneDayOfGroundAttackAgainst");
                                    // Surrender is checked once before bombardment. If
                                    // DoOneDayOfOrbitalBombardment returns false, it is checked a
                                    // second time afterwards.
                                    bool DidSurrender = OpponentNode.CheckForSurrender(this);
                                    if( !DidSurrender )
                                        if( !DoOneDayOfOrbitalBombardment(OpponentNode) )
                                            OpponentNode.CheckForSurrender(this);
                                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoOneDayOfGroundAttackAgainst");
                                } else {
                                    // In this branch there are no opponent defenders to wait for,
                                    // so this fleet disengages and handles the opponent as a
                                    // normal arrival.
                                    DisengageFromScheduledAutoResolve();
                                    // SetDestination must come first because DoArrivalLogic
                                    // returns immediately when Destination is null.
                                    SetDestination(OpponentNode);
                                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                        World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoArrivalLogic");
                                    // The flag is true only when the opponent has no armadas left.
                                    // An AttackFleet then captures or destroys an outpost instead
                                    // of scheduling a new battle.
                                    DoArrivalLogic(OpponentNode.DefenseArmadas.Count <= 0);
                                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                                        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoArrivalLogic");
                                }
                            }
                        }
                    }
                }
                // Still engaged after the daily logic: pin the opponent, step the decorations,
                // then return so this fleet does not move this step.
                if( ScheduledAutoResolveCombatWithNodeID != -1 ) {
                    //this is outside of the intermittent consequence updates so that it happens every frame
                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                        World.ProfilingStopwatchSet.StartRecordingAgainstSample("DoDecorationStep");
                    // The opponent's movement code clears this flag after reading it. Setting it
                    // on every engaged step keeps a fleet-type opponent pinned for the whole
                    // battle.
                    OpponentNode.ScheduledAutoResolveCombatBlockingMovement = true;
                    if( IsFirstLoop ) {
                        //this happens separately because it has to happen for all nodes, not just fleet nodes
                        for( int i = 0; i < DefenseArmadas.Count; i++ ) {
                            // The decoration step runs for each of this fleet's armadas, and only
                            // on steps where IsFirstLoop is true.
                            DefenseArmadas[i].Decoration.DoDecorationStep( effectiveDeltaTime, 30, 1.57079637f, OpponentNode.TypeData.IsDockableNode );
                        }
                    }
                    if( World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff )
                        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoDecorationStep");
                    if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Processing Autoresolve");
                    return;
                }
            }
            if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Processing Autoresolve");
        }
        // Movement is blocked either by this node's own engagement or by an attacker's flag. The
        // flag is then reset, so an attacker's block lasts only until the attacker stops setting
        // it.
        bool AutoresolveBlocksMovement = ScheduledAutoResolveCombatWithNodeID != -1 || ScheduledAutoResolveCombatBlockingMovement;
        ScheduledAutoResolveCombatBlockingMovement = false;

        bool HaveNewRoundOfOrders = false;
        if( !AutoresolveBlocksMovement ) {
            // A node takes up a new orders round only while OrdersChangedThisRound is below 2.
            // Each taker increments it, so for a given counter value at most two nodes get
            // HaveNewRoundOfOrders. The others keep a stale LastOrdersChangeRound and retry on
            // later steps.
            if( LastOrdersChangeRound != World.Instance.OrdersChangeRound ) {
                if( World.Instance.OrdersChangedThisRound < 2 ) {
                    HaveNewRoundOfOrders = true;
                    World.Instance.OrdersChangedThisRound++;
                    LastOrdersChangeRound = World.Instance.OrdersChangeRound;
				}
			}
		}

        if( !AutoresolveBlocksMovement ) {
            // Only attack fleets led by a picket armada, and only on a fresh orders round, look
            // for a hostile fleet to chase.
            if( TypeData.Type == MetaMapNodeType.AttackFleet && DefenseArmadas.Count > 0 && HaveNewRoundOfOrders ) {
                // The search runs only when the fleet is not already chasing a foreign fleet: no
                // destination, a non-fleet destination, or a fleet of its own owner.
                if( DefenseArmadas[0].GetPriority( this ) == ShipPriorityType.Picket &&
                    ( Destination == null || !Destination.TypeData.IsFleetNode || Destination.Owner == Owner ) ) {
                    if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                        World.ProfilingStopwatchSet.StartRecordingAgainstSample("Picket Checking For New Orders");
                    // A candidate must be a fleet node, not a HomeFleet, and not one this node
                    // must be friendly toward. It must also lie within 50 of this fleet or within
                    // 80 of a dockable node with the same owner. One match is picked at random.
                    MetaMapNode PotentialFleetNode = World.Instance.GetRandomNodeThatMeets( delegate ( MetaMapNode Node ) {
                        if( !Node.TypeData.IsFleetNode )
                            return false;
                        if( GetMustBeFriendlyTowards( Node ) ) //don't go toward anywhere we don't like
                            return false;
                        if( Node.TypeData.Type == MetaMapNodeType.HomeFleet )
                            return false;
                        if( Mat.ApproxDistanceBetweenPointsFast( ZenmevelPoint.FromUnityVector2( Node.Location ), ZenmevelPoint.FromUnityVector2( Location ), 50 ) < 50 )
                            return true;
                        // This scan covers every map node for each candidate tested, so its cost
                        // grows with node count squared.
                        for( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ ) {
                            MetaMapNode testNode = World.Instance.AllMetaMapNodes[i];
                            if( !testNode.TypeData.IsDockableNode )
                                continue;
                            if( testNode.Owner != Owner )
                                continue;
                            if( Mat.ApproxDistanceBetweenPointsFast( ZenmevelPoint.FromUnityVector2( Node.Location ), ZenmevelPoint.FromUnityVector2( testNode.Location ), 80 ) < 80 )
                                return true;
                        }
                        return false;
                    } );
                    // With no match the current destination is kept.
                    if( PotentialFleetNode != null )
                        SetDestination( PotentialFleetNode );
                    if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Picket Checking For New Orders");
                }
            }

            // IsValidDestination remembers that a destination existed at the start of this check,
            // even if it is cleared below. A replacement is then sought right away instead of
            // waiting for a new orders round.
            bool IsValidDestination = false;
            if( Destination != null ) {
                IsValidDestination = true;
                // Standing on the destination's location counts as arrived and clears it. An HQ
                // whose destination is itself is the exception, because that case is offset-driven
                // movement.
                if( Location == Destination.Location && ( !TypeData.IsHQNode || Destination != this ) )
                    SetDestination( null );
                else if( Destination.GetHasBeenDestroyed() )
                    SetDestination( null );
                else if( !World.Instance.AllMetaMapNodes.Contains( Destination ) ) //if the destination is destroyed, get *out* of it!
                    SetDestination( null );
            }
            // A new destination is chosen only on a fresh orders round or right after a
            // destination was lost.
            if( Destination == null && ( HaveNewRoundOfOrders || IsValidDestination ) ) {
                if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                    World.ProfilingStopwatchSet.StartRecordingAgainstSample("Getting New Destination");
                GetNewFleetDestination();
                if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                    World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Getting New Destination");
            }

            // Outside dispatch, the home fleet is forced toward the parent node of the contract
            // the player must fight. This overrides whatever was chosen above.
            if( TypeData.Type == MetaMapNodeType.HomeFleet && !World.Instance.PlayerIsInDispatch ) {
                if( World.Instance.PlayerMustFight_Contract != null &&
                    World.Instance.PlayerMustFight_Contract.ParentNode != null &&
                    Destination != World.Instance.PlayerMustFight_Contract.ParentNode ) {
                    SetDestination( World.Instance.PlayerMustFight_Contract.ParentNode );
                }
            }

            // With no destination the node stops here. The exception is an HQ with a nonzero
            // offset, which targets itself so it can travel by the offset alone.
            if( Destination == null ) {
                bool DoReturn = true;
                if( TypeData.IsHQNode ) {
                    if( DestinationOffset.x != 0 || DestinationOffset.y != 0 ) {
                        DoReturn = false;
                        // The field is set directly instead of through SetDestination.
                        Destination = this;
                    }
                }
                if( DoReturn )
                    return;
            }

            // If this node hosts the contract the player must fight and the contract has no
            // blocking reasons, the node stays put while the home fleet shares its location.
            if( World.Instance.PlayerMustFight_Contract != null && World.Instance.PlayerMustFight_Contract.ParentNode == this ) { //defensive 
                if( !World.Instance.PlayerMustFight_Contract.CheckForBlockingReasons(false) ) {
                    MetaMapNode hq = World.Instance.GetHomeFleet();
                    if( hq != null && hq.Location == this.Location ) 
                        return; //don't move
                }
            }

            // The actual target is the destination's location shifted by DestinationOffset. For a
            // self-targeting HQ, only the offset matters.
            Vector2 Dest = Destination.Location;
            Dest.x += DestinationOffset.x;
            Dest.y += DestinationOffset.y;

            double SpeedToBaseSpeedRatio;
            // The ratio returned alongside the speed scales the turn rate further down.
            double Speed = GetMetaMapMoveSpeed( out SpeedToBaseSpeedRatio );
            // Example: speed 133.33 with a delta of 0.1 covers 13.33 units this step.
            double EffectiveSpeed = Speed * effectiveDeltaTime;
            double DistToDest = Location.GetDistanceTo( Dest, false );
            // When this step covers the remaining distance, the node snaps onto the target and
            // arrives. Self-targeting HQs never snap, because their arrival is handled by the
            // offset countdown.
            if( EffectiveSpeed >= DistToDest && ( !TypeData.IsHQNode || Destination != this ) ) {
                Location = Dest;
                DoArrivalLogic( false );
                // An HQ whose destination is itself keeps that destination.
                if( !TypeData.IsHQNode || Destination != this ) { //special case for home fleet, where you're "diverted" until you auto-resolve destroy a survivie armada
                    SetDestination( null );
                }
            }
            else {
                if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                    World.ProfilingStopwatchSet.StartRecordingAgainstSample("Node Movement");
                //MOVEEEE
                double Angle = Mat.AngleBetweenPointsRadiansDouble( Location.x, Location.y, Dest.x, Dest.y );
                double NewAngle;
                // An exact heading match moves at full speed with no turn.
                if( CurrentAngleRadians == Angle ) {
                    NewAngle = Angle;
                }
                else {
                    // A negative current heading jumps straight to the target angle, with no turn
                    // limit and no slowdown.
                    if( CurrentAngleRadians < 0 ) {
                        NewAngle = Mat.SetAngleAndEnsureWithinRange( Angle, System.Math.PI * 2 );
                    }
                    else {
                        double FullCircleRadians = System.Math.PI * 2;
                        double DistanceToTravelCCW;
                        // Both turn directions are measured with wrap-around. For example, heading
                        // 6.0 and target 0.5 give CCW = 2π − 6.0 + 0.5 ≈ 0.78 and CW = 5.5, so CCW
                        // is chosen.
                        if( CurrentAngleRadians <= Angle )
                            DistanceToTravelCCW = Angle - CurrentAngleRadians;
                        else
                            DistanceToTravelCCW = FullCircleRadians - CurrentAngleRadians + Angle;
                        double DistanceToTravelCW;
                        if( CurrentAngleRadians >= Angle )
                            DistanceToTravelCW = CurrentAngleRadians - Angle;
                        else
                            DistanceToTravelCW = CurrentAngleRadians + ( FullCircleRadians - Angle );

                        // Ties turn counterclockwise.
                        bool IsCCW = DistanceToTravelCCW <= DistanceToTravelCW;
                        double DistanceToTravel = IsCCW ? DistanceToTravelCCW : DistanceToTravelCW;
                        // The turn limit scales with both the step time and the speed ratio. For
                        // example, a delta of 0.1 gives 0.628 radians at ratio 3 but only about
                        // 0.14 at ratio 0.667.
                        double MaxAngleThisFrame = 2.0943952f * effectiveDeltaTime * SpeedToBaseSpeedRatio;
                        double AngleThisFrame = DistanceToTravel;
                        // The remaining turn is capped to the limit for this step in either sign.
                        if( AngleThisFrame >= 0 ) {
                            if( AngleThisFrame > MaxAngleThisFrame )
                                AngleThisFrame = MaxAngleThisFrame;
                        }
                        else {
                            if( -AngleThisFrame > MaxAngleThisFrame )
                                AngleThisFrame = -MaxAngleThisFrame;
                        }

                        // Clockwise turns are applied as a negative angle change.
                        if( !IsCCW )
                            AngleThisFrame = -AngleThisFrame;

                        // The new heading is passed through SetAngleAndEnsureWithinRange with a
                        // full circle as the range.
                        NewAngle =  Mat.SetAngleAndEnsureWithinRange(CurrentAngleRadians + AngleThisFrame, FullCircleRadians);

                        // The slowdown uses the full remaining turn, not the capped turn for this
                        // step. A remaining turn of π/2 or more drops speed to 1%, zero keeps full
                        // speed, and values between scale linearly. For example, π/4 gives 1 −
                        // 0.99 × 0.5 = 0.505.
                        double AbsDistTotravel = System.Math.Abs( DistanceToTravel );
                        double TurnFactorToUse;
                        if( AbsDistTotravel >= System.Math.PI / 2 )
                            TurnFactorToUse = 0.01;
                        else if( AbsDistTotravel <= 0 )
                            TurnFactorToUse = 1;
                        else
                            TurnFactorToUse = (float)( 1f - 0.99 * ( AbsDistTotravel / ( System.Math.PI / 2 ) ) );
                        EffectiveSpeed *= TurnFactorToUse;
                    }
                }


                // The step follows the new heading, so a turning fleet curves toward the target
                // instead of moving straight at it.
                double XChange = System.Math.Cos( NewAngle ) * EffectiveSpeed;
                double YChange = System.Math.Sin( NewAngle ) * EffectiveSpeed;

                CurrentAngleRadians = NewAngle;

                Vector2 OldPosition = Location;
                Location.x += (float)XChange;
                Location.y += (float)YChange;

                // Only the home fleet is clamped, to x in −100..3300 and y in −100..1650. The
                // clamp is applied after the move.
                if( TypeData.Type == MetaMapNodeType.HomeFleet ) {
                    //Start by confining the player's location by the void sea
                    if( Location.x < -100 )
                        Location.x = -100;
                    if( Location.x > 3300 )
                        Location.x = 3300;
                    if( Location.y < -100 )
                        Location.y = -100;
                    if( Location.y > 1650 )
                        Location.y = 1650;
                }


                // The last deltas are stored before clamping, so they can differ from the true
                // movement when the home fleet hits an edge.
                LastDX = (float)XChange;
                LastDY = (float)YChange;
                if( TypeData.IsHQNode )
                    Game.Instance.HomeFleetMovedSinceLastRecalculateViewport = true;
                EmitOnMovementParticleEffects();

                // In offset-driven travel the offset shrinks by the distance moved. Travel ends
                // once both axes are within 10 of zero.
                if( TypeData.IsHQNode && Destination == this ) {
                    DestinationOffset.x -= (float)XChange;
                    DestinationOffset.y -= (float)YChange;
                    if( Math.Abs( DestinationOffset.x ) <= 10 &&
                        Math.Abs( DestinationOffset.y ) <= 10 )
                        SetDestination(null);
                }

                // On every movement step, an assassin fleet finds the nearest planet. If that
                // planet is Andor-owned, each of its armadas loses its full base power and the
                // planet's owner logs the action.
                if ( TypeData.Type == MetaMapNodeType.AssassinFleet ) { //if we're an assassin fleet and the closest planet is andor, they destroy our ships
                    MetaMapNode closestPlanet = null;
                    World.Instance.DoForPlanets(delegate (MetaMapNode planet) {
                        // The comparison keeps the planet with the smallest distance seen so far.
                        if (closestPlanet == null || closestPlanet.GetDistanceTo(this, false) > planet.GetDistanceTo(this, false)) closestPlanet = planet;
                    });
                    if(closestPlanet != null && closestPlanet.Owner.Type == RaceType.Andor) {
                        for(int i = 0; i < DefenseArmadas.Count; i++) DefenseArmadas[i].LosePower(DefenseArmadas[i].BasePowerLevel);
                        RaceAction action = RaceAction.Create(closestPlanet.Owner.State, RaceActionType.Andor_DestroyAssassins);
                        action.RelatedRaceType = Owner.Type;
                        closestPlanet.Owner.State.PassiveLogAction(action);
                    }
                }
                if( World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff )
                    World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Node Movement");
            }
        }

        // Bounds are refreshed after movement, or after a blocked or snapped step. The early
        // returns for non-fleet nodes, autoresolve, no destination and held position skip this.
        SetMetaMapBounds();
	}

    /// <summary>
    /// Allied defenders count alongside the node's own, so an outpost guarded only by allies still
    /// fights.
    /// </summary>
    public int GetTotalAutoresolveDefendingArmadaCount() {
        return this.DefenseArmadas.Count + this.CurrentlyDefendedByAllies_Armadas.Count;
    }

    /// <summary>
    /// Contracted security fights in place of fleet armadas. Each call adds 1/divisor to the
    /// outpost's progress and consumes one security unit per whole unit reached. For example,
    /// divisor 4 costs one unit every fourth day.
    /// </summary>
    private void DoOneDayOfAutoresolveCombatAgainstPlayerSecurityGoons( MetaMapNode Opponent ) {
        float SecurityStrength = World.Instance.GetPlayerSecurityGoonPowerMultiplier();
        float BrutalityFactor = 1f / World.Instance.DifficultyStrategic.AutoresolveRateOfChangeDivisor_Armada;
        Opponent.PlayerOutpostsOnly_AutoresolveProgressTowardsTakingPowerDamage += BrutalityFactor;
        // The while loop lets a divisor below 1 consume several units in one call.
        while( Opponent.PlayerOutpostsOnly_AutoresolveProgressTowardsTakingPowerDamage >= 1 ) {
            Opponent.PlayerOutpostsOnly_AutoresolveProgressTowardsTakingPowerDamage -= 1;
            World.Instance.PlayerContractedSecurity--;
            if( DefenseArmadas.Count > 0 )
                DefenseArmadas[0].DoFiringOnNodeParticles( Opponent );
        }
        // This fleet takes the security multiplier divided by the same divisor as power damage
        // each day.
        float PowerDamage = SecurityStrength / World.Instance.DifficultyStrategic.AutoresolveRateOfChangeDivisor_Armada;
        Autoresolve_TakePartialPowerDamage( PowerDamage, 28, null, null, Opponent );
        World.Instance.CleanUpShipLists(false);
        // When this fleet is wiped out, a failed-attack action is logged with the security left.
        if( DefenseArmadas.Count <= 0 ) {
            RaceAction action = RaceAction.Create( this.Owner.State, RaceActionType.FailedAttackOnPlayerOutpsot );
            action.RelatedInt2 = World.Instance.PlayerContractedSecurity;
            Owner.State.PassiveLogAction( action );
        }
    }

    /// <summary>
    /// Speeds are fixed: HQ nodes get 400 with a turn ratio of 3, and every other node gets 133.33
    /// with a ratio of 0.667.
    /// </summary>
    public double GetMetaMapMoveSpeed( out double speedToBaseSpeedRatio ) { 
        if( this.TypeData.IsHQNode ) {
            speedToBaseSpeedRatio = 3;
            return 400;
        } else {
            speedToBaseSpeedRatio = 0.6666666666666667;
            return 133.33333333333334;
        }
    }

    /// <summary>
    /// Arrival effects are chosen by this fleet's type. The caller passes true for the flag only
    /// after a battle ended with no defenders left at the target.
    /// </summary>
    private void DoArrivalLogic( bool FromPostAutoResolveCombat ) {
        if( this.Destination == null )
            return;
        switch( this.TypeData.Type ) {
            case MetaMapNodeType.HomeFleet: {
                break;
            }
            case MetaMapNodeType.AttackFleet: {
                // Attack fleets ignore targets they must be friendly toward, and armies with no
                // armadas do nothing here.
                if( !GetMustBeFriendlyTowards( Destination ) ) { //don't bother attacking friendlies!
                    if( DefenseArmadas.Count > 0 ) {
                        // After a won battle, an empty minor outpost that is not a market is
                        // captured or destroyed. Every other case schedules a battle.
                        if( FromPostAutoResolveCombat && Destination.DefenseArmadas.Count == 0 ) {
                            if( Destination.TypeData.IsDockableNode && !Destination.TypeData.IsMajorDockableNode && !Destination.TypeData.IsMarketDockable ) {
                                // Destroyed planets are always captured.
                                if( Destination.TypeData.IsDestroyedPlanet ) { //Capture it if it's a POD
                                    Destination.BaseIsPlayerOwned = false;
                                    Destination.SwitchOwnerTo( Owner.Type );
                                } else if( !Owner.State.IsObscuraInvadedRace && Configuration.PermanentRandom.Next( 0, 100 ) < 20 ) {
                                    Destination.BaseIsPlayerOwned = false;
                                    Destination.SwitchOwnerTo( Owner.Type );
                                } else {
                                    //Do add Pirate Base chance if possible
                                    RaceTypeData PreviousOwner = Destination.Owner;
                                    // Pirate bases can only form from a piratical, spacefaring
                                    // previous owner. With 4 or fewer bases the odds are 50%. With
                                    // 5 to 10 bases a failed 10% roll falls through to the 2%
                                    // roll, so 7 bases give 0.10 + 0.90 × 0.02 = 11.8%. Above 10
                                    // bases only the 2% roll applies.
                                    if( !PreviousOwner.IsNotPiratical && PreviousOwner.State.IsSpacefaring ) {
                                        if( World.Instance.PirateBases.Count <= 4 ) {
                                            if( World.Instance.PirateBases.Count <= 6 && Configuration.PermanentRandom.Next( 0, 100 ) < 50 )
                                                World.Instance.AddNewPirateBase(PreviousOwner.Type, RaceActionType.PirateBaseFormed_OutpostEscapees);
                                        } else if( World.Instance.PirateBases.Count <= 10 && Configuration.PermanentRandom.Next( 0, 100 ) < 10 ) {
                                            World.Instance.AddNewPirateBase(PreviousOwner.Type, RaceActionType.PirateBaseFormed_OutpostEscapees);
                                        } else {
                                            if( Configuration.PermanentRandom.Next( 0, 100 ) < 2 )
                                                World.Instance.AddNewPirateBase(PreviousOwner.Type, RaceActionType.PirateBaseFormed_OutpostEscapees);
                                        }
                                    }


                                    //Kill the outpost
                                    Destination.DoOnOutpostDeathParticles();
                                    // The logged action type depends on whether the outpost counts
                                    // as player-owned.
                                    RaceAction action = RaceAction.Create( this.Owner.State, Destination.GetIsPlayerOwned(true) ?
                                        RaceActionType.DestroyedPlayerOutpost :
                                        RaceActionType.DestroyedOutpost );
                                    action.TargetNode = Destination;
                                    Owner.State.PassiveLogAction( action );
                                    // After the outpost is destroyed, the owner's attitude toward
                                    // the attacker is shifted by 20. Both sides then reevaluate
                                    // their armada priorities.
                                    Destination.HasBeenDestroyedByMetaMapAOE = true;
                                    //but ignore attitude dings from outpost destruction, because it will be *mostly* caused by
                                    //the attacker's AoE, and may be only partly caused by the player
                                    Destination.Owner.State.ShiftAttitude( Owner.Type, AttitudeFactorType.DestroyedOurSpaceInstallations, 20, false ); 
                                    Destination.Owner.State.ReevaluateAllArmadaPriorities();
                                    Owner.State.ReevaluateAllArmadaPriorities();
                                }
                            }
                        } else {
                            ScheduleAutoResolveCombatAgainst( Destination );
                        }
                    }
                }

                // A fleet arriving at its own race's reinforceable dockable node may merge into
                // it, depending on the priority of its first armada.
                if( Destination.Owner.Type == Owner.Type && Destination.TypeData.IsDockableNode && DefenseArmadas.Count > 0 && Destination.GetMayBeReinforced(false) ) {
                    {
                        switch( DefenseArmadas[0].GetPriority(this) ) {
                            // DefendPlanet merges only into major nodes, and DefendOutpost merges
                            // only into outposts that are neither major nor markets. The merge
                            // also moves population and stockpile and empties this fleet's armada
                            // list.
                            case ShipPriorityType.DefendPlanet:
                                if( Destination.TypeData.IsMajorDockableNode ) {
                                    Destination.AddDefenseShipRange( DefenseArmadas );
                                    TransferAllPopulationAndStockpileTo( Destination );
                                    DefenseArmadas.Clear();
                                }
                                break;
                            case ShipPriorityType.DefendAlliedPlanet:
                                break;
                            case ShipPriorityType.DefendOutpost:
                                if( Destination.TypeData.IsMajorDockableNode )
                                    break;
                                if( Destination.TypeData.IsMarketDockable )
                                    break;
                                Destination.AddDefenseShipRange( DefenseArmadas );
                                TransferAllPopulationAndStockpileTo( Destination );
                                DefenseArmadas.Clear();
                                break;
                            case ShipPriorityType.PeacefulPatrolling:
                                break;
                            case ShipPriorityType.Picket:
                                break;
                            case ShipPriorityType.Raiding:
                                break;
                            case ShipPriorityType.Suppressing:
                                break;
                        } 
                    }
                }

                // Reaching a potential outpost location while an Andor pacify action is pending
                // removes that action and carries out the pacification.
                if( Destination.TypeData.Type == MetaMapNodeType.PotentialOutpostLocation && Owner.State.GetHasCurrentActionOfType( RaceActionType.Andor_PacifyPirateBase ) ) {
                    Owner.State.RemoveAllActionsOfTypeSilently( RaceActionType.Andor_PacifyPirateBase );
                    Owner.State.DoPacifyPirateBase(false);
                }
                break;
            }
            case MetaMapNodeType.SkirmisherFleet: {
                if( !GetMustBeFriendlyTowards( Destination ) ) { //don't bother attacking friendlies!
                    if( DefenseArmadas.Count > 0 && Destination.DefenseArmadas.Count > 0 )
                        ScheduleAutoResolveCombatAgainst( Destination );
                }
                break;
            }
            case MetaMapNodeType.OutpostBuildingFleet: {
                // A builder at a potential outpost location converts it to the chosen outpost
                // type, hands it to the owner and moves its ships, population and stockpile into
                // it.
                if( Destination.TypeData.Type == MetaMapNodeType.PotentialOutpostLocation ) {
                    //ARRIVE BUILD OUTPOST
                    Destination.SwitchNonFleetTypeTo( OutpostTypeToConstruct );
                    Destination.SwitchOwnerTo( Owner.Type );
                    Destination.AddDefenseShipRange( DefenseArmadas );
                    TransferAllPopulationAndStockpileTo( Destination );
                    DefenseArmadas.Clear();
                    Owner.State.ReevaluateAllArmadaPriorities();
                } else {
                    // Otherwise the builder tries a nearby build site, then merges into a friendly
                    // dockable node it is at, and failing both heads for the owner's most
                    // compatible planet.
                    MetaMapNode nodeToBuildNewOutpost = GetNearbyNodeToBuildNewOutpost();
                    if( nodeToBuildNewOutpost != null )
                        SetDestination( nodeToBuildNewOutpost );
                    else if( Destination.Owner == Owner && Destination.TypeData.IsDockableNode ) { //if we're friendly
                        Destination.AddDefenseShipRange( DefenseArmadas );
                        TransferAllPopulationAndStockpileTo( Destination );
                        DefenseArmadas.Clear();
                    } else
                        SetDestination( Owner.State.GetMostCompatibleOwnedPlanet() );
                }
                break;
            }
            case MetaMapNodeType.PlanetCracker: {
                // Only major dockable nodes set off the cracker. Otherwise it returns, leaving its
                // flag unset.
                if( !Destination.TypeData.IsMajorDockableNode )
                    return;
                NotificationTypeData.Hook_PlanetCrackerBoom( Destination );
                // Nodes within 70 are destroyed and the cracker marks itself destroyed.
                DestroyAllNodesWithin(70);
                HasBeenDestroyedByMetaMapAOE = true;
                break;
            }
            case MetaMapNodeType.RogueAsteroid: {
                // Against a fleet, each armada loses its full base power. The asteroid is spent
                // only if at least one armada was present.
                if ( Destination.TypeData.IsFleetNode ) {
                    for ( int i = 0; i < Destination.DefenseArmadas.Count; i++ ) {
                        Destination.DefenseArmadas[i].LosePower( Destination.DefenseArmadas[i].BasePowerLevel );
                        HasBeenDestroyedByMetaMapAOE = true;
                    }
                } else {
                    // At a non-fleet node, the first defending armada absorbs the impact, if there
                    // is one.
                    if ( Destination.DefenseArmadas.Count > 0 ) {
                        Destination.DefenseArmadas[0].LosePower( Destination.DefenseArmadas[0].BasePowerLevel );
                        HasBeenDestroyedByMetaMapAOE = true;
                    } else {
                        if ( Destination.TypeData.IsMajorDockableNode ) {
                            // With no defenders, a major planet loses half its population and half
                            // its buildings, each divided by its protection multiplier. For
                            // example, 120 population at 1.5 loses 40, and 7 buildings at 1.5 give
                            // 7/2 = 3 by integer division, then 3/1.5 = 2 destroyed.
                            Destination.KillPopulation( Mathf.RoundToInt( Destination.GetTotalPopulation( true ) / 2 / Destination.GetAntiBombingProtectionMultiplier_Population() ), false, true, true, true );
                            for ( int i = 0, add = Mathf.RoundToInt( Destination.GetTotalNumberOfBuildings() / 2 / Destination.GetAntiBombingProtectionMultiplier_Buildings() ); i < add; i++ )
                                Destination.DestroyRandomBuilding();
                            HasBeenDestroyedByMetaMapAOE = true;
                        } else {
                            // Any other undefended node is destroyed together with the asteroid.
                            Destination.HasBeenDestroyedByMetaMapAOE = true;
                            HasBeenDestroyedByMetaMapAOE = true;
                        }
                    }
                }
                break;
            }
            case MetaMapNodeType.PirateFleet: {
                if( Destination.TypeData.Type == MetaMapNodeType.HomeFleet ) {
                    //intentionally hit no logic
                } else {
                    // Pirates ignore nodes of their own race.
                    if( Destination.Owner.Type == Owner.Type )
                        return; //they'll figure their own stuff out
                    if( DefenseArmadas.Count > 0 && !GetMustBeFriendlyTowards( Destination ) ) { //don't bother attacking friendlies!
                        // With the defenders gone after a battle, a major node loses 5 population
                        // per raiding armada. For example, 3 armadas kill 15.
                        if( FromPostAutoResolveCombat && Destination.DefenseArmadas.Count == 0 ) {
                            if( Destination.TypeData.IsMajorDockableNode )
                                Destination.KillPopulation( this.DefenseArmadas.Count * 5, false, true, true, true );
                        } else {
                            ScheduleAutoResolveCombatAgainst( Destination );
                        }
                    }
                }
                break;
            }
            case MetaMapNodeType.AFAFleet: {
                if( Destination.TypeData.Type == MetaMapNodeType.HomeFleet ) {
                    // A must-fight contract is created only if none exists, this fleet has armadas
                    // and the world is not in observer mode. The reward is a roll from Next(460,
                    // 620) multiplied by 5.
                    if( World.Instance.PlayerMustFight_Contract == null && DefenseArmadas.Count > 0 && !World.Instance.ObserverMode ) {
                        World.Instance.PlayerMustFight_Contract = Contract.CreateNewOnServerOnly( this, ContractType.DefendYourselfFromAFAFleet, null );
                        World.Instance.PlayerMustFight_Contract.CreditReward = Configuration.PermanentRandom.Next( 460, 620 ) * 5;

                        Contracts.Add( World.Instance.PlayerMustFight_Contract );
                    }
                }
                break;
            }
            case MetaMapNodeType.AssassinFleet: {
                if( Destination.TypeData.Type == MetaMapNodeType.HomeFleet ) {
                    // This matches the AFA branch but uses the assassin contract type.
                    if( World.Instance.PlayerMustFight_Contract == null && DefenseArmadas.Count > 0 && !World.Instance.ObserverMode ) {
                        World.Instance.PlayerMustFight_Contract = Contract.CreateNewOnServerOnly( this, ContractType.DefendYourselfFromAssassinFleet, null );
                        World.Instance.PlayerMustFight_Contract.CreditReward = Configuration.PermanentRandom.Next( 460, 620 ) * 5;

                        Contracts.Add( World.Instance.PlayerMustFight_Contract );
                    }
                }
                break;
            }
            case MetaMapNodeType.ThoraxianHunterFleet: {
                if( Destination.TypeData.Type == MetaMapNodeType.HomeFleet ) {
                    // The hunter fleet creates the same assassin contract type.
                    if( World.Instance.PlayerMustFight_Contract == null && DefenseArmadas.Count > 0 && !World.Instance.ObserverMode ) {
                        World.Instance.PlayerMustFight_Contract = Contract.CreateNewOnServerOnly( this, ContractType.DefendYourselfFromAssassinFleet, null );
                        World.Instance.PlayerMustFight_Contract.CreditReward = Configuration.PermanentRandom.Next( 460, 620 ) * 5;

                        Contracts.Add( World.Instance.PlayerMustFight_Contract );
                    }
                }
                break;
            }
            case MetaMapNodeType.TradeFleet: {
                //just vanish they are taking the cargo to the bank
                DefenseArmadas.Clear();
                break;
            }
            case MetaMapNodeType.PirateBaseFleet: {
                break;
            }
            case MetaMapNodeType.PotentialOutpostLocation: {
                break;
            }
            case MetaMapNodeType.BlackMarket: {
                break;
            }
            case MetaMapNodeType.DestroyedPlanet1: {
                break;
            }
            case MetaMapNodeType.DestroyedPlanet2: {
                break;
            }
            case MetaMapNodeType.DestroyedPlanet3: {
                break;
            }
            case MetaMapNodeType.PirateSalvageFleet: {
                break;
            }
        }
	}
    /// <summary>
    /// Only derelict nodes refuse reinforcement. The reason text is stored only when WriteString is
    /// true.
    /// </summary>
    public bool GetMayBeReinforced(bool WriteString) {
        if( IsDerelict ) {
            if( WriteString )
                NotMayBeReinforcedReason = Language.Current.GetValue( "ReinforceBlocked_IsDerelict" );
            return false;
        }
        return true;
    }
    /// <summary>
    /// The multiplier starts at 1 and adds each present type's resistance once, whatever that
    /// type's count. For example, types adding 0.5 and 0.25 give 1.75. During turmoil it stays at
    /// 1.
    /// </summary>
    public float GetAntiBombingProtectionMultiplier_Buildings() {
        float Found = 1; //base anti-bombing protection
        if( Owner.State.RemainingMonthsOfBurlustTurmoil <= 0 ) { //during burlust turmoil, no orbital defenses can fire
            for( NodeBuildingType type = NodeBuildingType.SolarShield; type < NodeBuildingType.Length; type++ ) {
                if( type.GetData().LocalBuildingBombingResistance_Addition <= 0 )
                    continue;
                if( Buildings[type] <= 0 )
                    continue;
                //if we get to here we have a resistance-adding building
                Found += type.GetData().LocalBuildingBombingResistance_Addition;
            }
        }
        return Found;
    }
    public float GetAntiBombingProtectionMultiplier_Population() {
        float Found = 1; //base anti-bombing protection
        // The loop runs when the owner is betrayal-controlled or Obscura-invaded. It also runs
        // when the owner is out of turmoil and is either not Thoraxian or has no months left until
        // the next hive queen.
        if( !( !Owner.State.IsBetrayalControlledRace && !Owner.State.IsObscuraInvadedRace ) ||
            ( Owner.State.RemainingMonthsOfBurlustTurmoil <= 0 &&
              ( Owner.Type != RaceType.Thoraxian || MonthsUntilNextHiveQueen <= 0 ) ) ) {
            for( NodeBuildingType type = NodeBuildingType.SolarShield; type < NodeBuildingType.Length; type++ ) {
                if( type.GetData().LocalCitizenBombingResistance_Addition <= 0 )
                    continue;
                if( Buildings[type] <= 0 )
                    continue;
                //if we get to here we have a resistance-adding building
                Found += type.GetData().LocalCitizenBombingResistance_Addition;
            }
        }
        return Found;
    }
    public NodeBuildingType DestroyRandomBuilding() {
        // The scratch list is shared, so it is cleared before use and again after a pick.
        tempStatic_DestroyRandomBuilding.Clear();
        for( NodeBuildingType loop = NodeBuildingType.SolarShield; loop < NodeBuildingType.Length; loop++ ) {
            if( Buildings[loop] <= 0 )
                continue;
            if( !loop.GetData().CanBeSabotaged )
                continue;
            tempStatic_DestroyRandomBuilding.Add( loop );
        }
        // When no present building can be sabotaged, None is returned and nothing changes.
        if( tempStatic_DestroyRandomBuilding.Count <= 0 )
            return NodeBuildingType.None;
        // Each sabotage-capable type is equally likely, whatever its count.
        NodeBuildingType chosen = tempStatic_DestroyRandomBuilding[Configuration.PermanentRandom.Next( 0, tempStatic_DestroyRandomBuilding.Count )];
        Buildings[chosen]--;
        // The loss is recorded with the current solar month before sabotage consequences run and a
        // consequence entry is added.
        RecentBuildingDestructions.Add(Pair<NodeBuildingType, float>.Create( chosen, (float)World.Instance.SolarMonths ));
        chosen.GetData().DoSabotageConsequences( this, false, false, 1 );
        Contract.AddConsequence( ConsequenceType.BuildingDestroyed, false, chosen.GetData().Name );
        tempStatic_DestroyRandomBuilding.Clear();
        return chosen;
    }
    public int GetTotalNumberOfBuildings() {
        // Every building instance is counted, including types that cannot be sabotaged.
        int tally = 0;
        for( NodeBuildingType type = NodeBuildingType.SolarShield; type < NodeBuildingType.Length; type++ )
            tally += Buildings[type];
        return tally;
    }
}
