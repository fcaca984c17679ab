/*
 * Advances one ship through a single simulation step. The step covers fade-in, shield boost
 * cooldown, constant spin, squadron deployment, cosmetic animation, system steps, ramming, meteor
 * despawn and missile attraction. It then picks a destination and moves the ship, and finally
 * steps the flagship ability. DoShipStepLogic chooses the destination and writes
 * Flock.CombatDestination and Flock.CombatTargetID on every moving step. It passes that
 * destination to Helper_GetMovementPoint, which returns a displacement, angle and velocity that
 * DoShipStepLogic then applies. Helper_GetMovementPoint gets its rates from
 * GetTimeAccelerationFromZeroToMax and GetTimeDecelerationFromMaxToZero. Player shields regain
 * strength in DoShieldChargeLogic, which adds fractional recharge from GetShieldRechargeRate until
 * whole points can be restored.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

public partial class Ship
{
    #region Basic Navigation

    #region Generic Ship Steps

    /// <summary>
    /// Runs one step using EffectiveDeltaTime simulation seconds. Rotation, deployment, movement,
    /// shield charge and the flagship ability use the full delta. Ship systems only get the part
    /// left over after fade-in. Cosmetic pulses and spins use the game's non-sim delta instead.
    /// Movement is skipped entirely for turrets and for ships whose max velocity is not positive.
    /// </summary>
    public void DoShipStepLogic( float EffectiveDeltaTime )
    {
        // Cleared first so that any path that does not move the ship reports zero displacement
        // this step. Only the movement branch below writes non-zero values.
        this.LastActualDX = 0;
        this.LastActualDY = 0;
        // A hidden, disabled ship keeps its fade-in timer at 1, so when it stops being hidden it
        // has a full second of delta to fade in before its systems run.
        if ( this.IsCompletelyHiddenAndDisabled )
            this.RemainingFadeInTime = 1;
        else
        {
            // Systems only receive time not spent fading in. For example, with 0.3 of fade-in left
            // and a 0.5 delta, fade-in consumes 0.3 and systems get 0.2; on the next step fade-in
            // is 0 and systems get the whole delta.
            float EffectiveDeltaTimeForSystems = EffectiveDeltaTime;
            if ( this.RemainingFadeInTime > 0 )
            {
                // Fade-in consumes at most this step's delta, so the timer never goes negative and
                // the systems' share never goes below zero.
                float EffectiveDeltaTimeForFadeIn = this.RemainingFadeInTime;
                if ( EffectiveDeltaTimeForFadeIn > EffectiveDeltaTime )
                    EffectiveDeltaTimeForFadeIn = EffectiveDeltaTime;
                this.RemainingFadeInTime -= EffectiveDeltaTimeForFadeIn;
                EffectiveDeltaTimeForSystems -= EffectiveDeltaTimeForFadeIn;
            }
            // Only warping ships stop here. A ship still fading in for other reasons carries on
            // with rotation, movement and everything else below.
            if ( this.RemainingFadeInTime > 0 && this.GetIsWarpingInSim() )
                return;//it is still fading in - leave it hidden if it just spawned, or warping in.  Otherwise, have it fade in from its last position

            //shields - and the player can boost
            if ( this.Design.TypeData.MaxShieldStrengthMultiplier > 0 )
            {
                // The boost cooldown only counts down for designs with shields, and it is clamped
                // at zero. GetCanDoShieldBoost and DoShieldChargeLogic both block while it is
                // still positive.
                if ( this.RemainingShieldBoostCooldown > 0 )
                {
                    this.RemainingShieldBoostCooldown -= EffectiveDeltaTimeForSystems;
                    if ( this.RemainingShieldBoostCooldown <= 0 )
                        this.RemainingShieldBoostCooldown = 0;
                }
            }

            // Constant spin uses the full delta, so it keeps turning during fade-in. Once the
            // angle reaches 2π it is wrapped by subtracting 2π.
            if ( this.Design.TypeData.RotationSpeed != 0 )
            {//very slow turning, like for asteroids

                this.CurrentAngleRadians += this.Design.TypeData.RotationSpeed * EffectiveDeltaTime;
                if ( this.CurrentAngleRadians >= Mat.TwoPID )
                    this.CurrentAngleRadians -= Mat.TwoPID;
            }

            // Deployment needs a positive deploy speed, a non-wanderer flock and no EMP turns
            // remaining in the combat.
            if ( this.Design.TypeData.DeploySpeedMultiplier > 0 && this.Flock.Behavior != FlockBehaviorType.Wanderer && Combat.EMPTurnsRemaining <= 0 )
            {
                //Also, wanderers shouldn't deploy anything

                if ( Combat.IsPlayerWithdrawing && this == Combat.PlayerShip )
                    this.TimeSpentChargingDeployment = 0;//Nothing can deploy if the player is withdrawing
                else
                {
                    // Deployment charge builds up in TimeSpentChargingDeployment until it reaches
                    // 16 × the squadron's DeployTanks. At most one ship is deployed per step,
                    // however much charge has built up.
                    Squadron Squadron = this.GetSquadronBeingDeployed();
                    if ( Squadron != null )
                    {
                        // A squadron with zero tanks never deploys through this path, and its
                        // charge is left untouched.
                        float TotalTanksToFill = 16f * Squadron.Type.GetData().DeployTanks;
                        if ( TotalTanksToFill > 0f )
                        {
                            //setting this to 1 would mean that it would take 1 second from 0 to full tank at speed 1, with the alpha carrier baseline
                            float SecondsForTankCheck = EffectiveDeltaTime * this.Design.TypeData.DeploySpeedMultiplier * Squadron.GetDeploymentSpeedMulitplier();
                            //need to increment this based on BOTH how many ships are in the member blocks, and how fast the deploy channel is
                            SecondsForTankCheck *= World.Instance.DifficultyCombat.EveryoneDeploymentSpeedMultiplier;
                            if ( Side.IsOpportunisticSide )
                                SecondsForTankCheck *= 0.3f;//opportunists have to act at 30% speed
                            // Worked example: delta 0.5, design multiplier 2, squadron multiplier
                            // 1 and difficulty 1 give 1.0. An opportunistic side scales that to
                            // 0.3. With a spawning multiplier of 1, 0.3 is added per step, so 32
                            // tanks take about 107 steps.
                            this.TimeSpentChargingDeployment += SecondsForTankCheck
                                * ( Side.CalculateSpawningMultiplierFromActiveFlocks() );//boost that up by however much the spawning is boosted
                            if ( this.TimeSpentChargingDeployment >= TotalTanksToFill )
                            {//time to add 1 more ship
                                this.DeploySquadron( Squadron, false );
                                // The overshoot carries forward. For example, 33.5 charged against
                                // 32 leaves 1.5 toward the next ship instead of resetting to zero.
                                this.TimeSpentChargingDeployment -= TotalTanksToFill;//preserve any extra that happened to be in there
                                if ( this.TimeSpentChargingDeployment < 0 )
                                    this.TimeSpentChargingDeployment = 0;
                            }
                        }
                    }
                }
            }

            // Cosmetic effects below use the world's game delta instead of EffectiveDeltaTime, so
            // they are not split by fade-in.
            float NonSimTime = World.Instance.GetGameDeltaTime( false );

            //do the lit overlay
            if ( this.LitAnimator != null )
                this.LitAnimator.UpdateNonSim( NonSimTime );

            //do the weapon firing fade
            if ( Game.Instance.GameSettings.ReduceVisualStimulation)
                this.FiringConeOpacity = 1;//stop pulsing that cone
            else
            {
                // The firing cone pulses between 0.25 and 1 at one opacity unit per second,
                // reversing at each bound. A full rise from 0.25 to 1 takes 0.75 seconds.
                if ( this.FiringConeOpacityIsCountingUp )
                {
                    this.FiringConeOpacity += NonSimTime;
                    if ( this.FiringConeOpacity >= 1 )
                    {
                        this.FiringConeOpacity = 1;
                        this.FiringConeOpacityIsCountingUp = false;
                    }
                }
                else
                {
                    this.FiringConeOpacity -= NonSimTime;
                    if ( this.FiringConeOpacity <= 0.25f )
                    {
                        this.FiringConeOpacity = 0.25f;
                        this.FiringConeOpacityIsCountingUp = true;
                    }
                }
            }

            // The underlay spins at 180 degrees per second. The IsShipTryingToMoveNonSim flag read
            // here was written by Helper_GetMovementPoint, which runs later in this method, so it
            // reflects the previous step's movement.
            if ( this.Design.TypeData.SpinningUnderlayImage != null && this.IsShipTryingToMoveNonSim )
            {
                this.SpinningUnderlayRotationDegrees += NonSimTime * 180;
                if ( this.SpinningUnderlayRotationDegrees >= 360 )
                    this.SpinningUnderlayRotationDegrees -= 360;
            }

            // Called for every ship, but it returns at once unless this is the combat's player
            // ship.
            this.DoShieldChargeLogic( EffectiveDeltaTime );

            // An uncaptured powerup gets zero systems time, so the loop below runs none of its
            // systems.
            if ( this.Design.TypeData.IsPowerup && !this.IsCaptured )
                EffectiveDeltaTimeForSystems = 0;//so they don't fire, etc

            if ( EffectiveDeltaTimeForSystems > 0 )
            {
                // Every system is stepped in list order with the time left after fade-in.
                for ( int i = 0; i < this.Systems.Count; i++ )
                    this.Systems[ i ].DoSystemStep( EffectiveDeltaTimeForSystems );
            }

            // Ramming hits every other live, overlapping, damageable, non-shadow ship for the
            // lesser of the two current hulls, and the rammer takes the same amount. For example,
            // a rammer with 50 hull hitting a ship with 120 deals 50 to each. Hulls are read fresh
            // for each ship hit.
            if ( this.Design.TypeData.RamsOtherShips && !this.GetHasBeenDestroyed() )
            {
                Combat.DoForShips( delegate ( Ship ship )
                {
                    if ( ship == this )
                        return;//skip ourselves
                    if ( ship.GetHasBeenDestroyed() )
                        return;//skip ones that are already destroyed
                    // Two ships overlap when their centre distance is at most the sum of both
                    // CollisionRadiusShot values.
                    if ( ship.GetDistanceTo( this, false )
                        > this.Design.TypeData.CollisionRadiusShot + ship.Design.TypeData.CollisionRadiusShot )
                        return;
                    if ( ship.Design.TypeData.ImmuneToAllDamage || ship.IsCompletelyHiddenAndDisabled )
                        return;
                    if ( ship.CloakingType == CloakingType.Shadow )
                        return;

                    int Damage = Math.Min( this.GetCurrentHullStrength(), ship.GetCurrentHullStrength() );
                    ship.TakeDamage( Damage, null, true );
                    this.TakeDamage( Damage, null, true );
                } );
            }

            // Cleared on every step here, before the meteor check.
            this.IsInContactWithDebris = false;
            if ( this.Design.TypeData.IsMeteor )
            {//meteors despawn once too far out, and if they run into a player ship, they do massive damage
                // The despawn radius is given both as the third argument and as the threshold. A
                // meteor at or beyond that distance from the combat centre is destroyed with
                // overwhelming damage.
                if ( Mat.ApproxDistanceBetweenPointsFast( this.WorldLocation, Configuration.CombatCenter.ToVector2(),
                        Combat.GetEffective_CombatDebrisDespawnSpawnEndRadius() ) >= Combat.GetEffective_CombatDebrisDespawnSpawnEndRadius() )
                    this.TakeDamage( 999999999, null, true );
            }

            if ( this.Design.TypeData.AttractsEnemyMissilesWithinRange > 0 )
            {//if this ship is configured to divert shots towards it, then look through all of them
                // Homing shots from hostile sides are pulled onto this ship when they are within
                // AttractsEnemyMissilesWithinRange. Shots already aimed at this ship are left
                // alone. So are shots whose current target also attracts missiles and is close
                // enough to keep them. Example: with range 300, a hostile homing shot 250 away
                // that targets a normal ship is retargeted here.
                for ( int i = 0; i < Combat.Shots.Count; i++ )
                {
                    Shot shot = Combat.Shots[ i ];
                    if ( !shot.TypeData.IsHoming )
                        continue;//skip any non-homing shots
                    // Hostility is judged by the shot's origin ship's side toward this side, so
                    // shots from non-hostile sides are never redirected.
                    if ( !shot.Origin.ParentShip.Side.GetIsHostileTowards( this.Side ) )
                        continue;//skip any in our flock
                    if ( shot.Target == this )
                        continue;//skip our own gestures
                    if ( shot.Target != null && shot.Target.Design.TypeData.AttractsEnemyMissilesWithinRange > 0 &&
                         shot.Target.Design.TypeData.AttractsEnemyMissilesWithinRange
                         >= shot.Target.WorldLocation.GetDistanceTo( shot.WorldLocation, false ) )
                        continue;//skip it if its current target also does that already, and the shot is within that range
                    if ( this.WorldLocation.GetDistanceTo( shot.WorldLocation, false )
                        > this.Design.TypeData.AttractsEnemyMissilesWithinRange )
                        continue;//skip any shots that are too far for us to worry about
                    shot.Target = this;//switch to attack this ship!  Woo hoo!
                }
            }

            // Only ships that are not turret seeders and have a positive max velocity choose a
            // destination and move.
            if ( this.Design.TypeData.TurretWithSeedingFrequency <= 0 && this.GetMaxVelocity( false, false ) > 0 )
            {
                //===============================
                //=== Determining destination ===
                //===============================
                bool DoLog_ShipMovement = Configuration.GetShouldLog( LoggingType.DoShipStep_MovementLogic ) && this == Game.Instance.ShipBeingHoveredOver;

                // Logging only runs for the ship under the mouse when that log type is on. The
                // buffer is cleared here and flushed after movement.
                if ( DoLog_ShipMovement )
                {
                    loggingBuffer.Clear();
                    loggingBuffer.Add( "DoShipStepLogic, movement logic:" ).Add( this.PrimaryKeyID ).Add( ":" ).Add( this.Design.TypeData.Type.ToString() ).Add( ":" ).Add( this.Side.Race.ToString() ).Add( Environment.NewLine )
                             .Add( "current location:" ).Add( this.WorldLocation.ToString() );
                }

                // These two flags feed Helper_GetMovementPoint. HasBeenDeterminedNoMoving asks it
                // to stop. HasTargetShip raises its slowest turning fraction from 0.1 to 0.25.
                bool HasBeenDeterminedNoMoving = false;
                bool HasTargetShip = false;
                Vector2 Destination;
                // Hunters ignore flock orders and chase the player ship's current position. They
                // clear the flock's combat destination and target so that stale order data is not
                // used.
                if ( this.Flock.IsHuntingPlayer )
                {
                    if ( DoLog_ShipMovement )
                    {
                        loggingBuffer.Add( Environment.NewLine ).Add( "IsHuntingPlayer branch" );
                    }
                    // Hunters only give up on a player whose CloakingType is exactly Cloaking.
                    // Other cloak kinds stay visible to them. Non-hunters drop any non-None cloak.
                    if ( Combat.PlayerShip == null || this.GetIsSteeringDisabled() || ( Combat.PlayerShip.CloakingType == CloakingType.Cloaking && !this.Design.TypeData.CanSeeCloakedTargets ) )
                    {
                        if ( DoLog_ShipMovement )
                        {
                            loggingBuffer.Add( Environment.NewLine ).Add( "No player, or cloaked player, or we can't steer, so coast" );
                        }
                        // Coasting aims at a point 1000 units ahead along the current heading, so
                        // the ship keeps moving straight. The heading is converted from radians to
                        // degrees for that call.
                        Destination = this.WorldLocation.GetPointAtAngleAndDistance( Mat.RadiansToDegrees( (float)this.CurrentAngleRadians ), 1000 ).ToVector2();
                        HasTargetShip = false;
                    }
                    else
                    {
                        Destination = Combat.PlayerShip.WorldLocation;
                        HasTargetShip = true;
                    }
                    this.Flock.CombatDestination = ZenmevelPoint.ZeroZeroPoint;
                    this.Flock.CombatTargetID = -1;
                }
                else
                {
                    // The current order is acted on if the flock must stay in motion or this ship
                    // is not yet in its ordered position. A Move order sets the destination. An
                    // Attack order sets the target ID. Any other order type leaves the previous
                    // flock values unchanged.
                    FlockOrder currentOrder = this.Flock.GetCurrentValidOrder();
                    if ( DoLog_ShipMovement )
                    {
                        loggingBuffer.Add( Environment.NewLine ).Add( "Normal (non-hunter) branch, current order:" );
                        if ( currentOrder == null )
                            loggingBuffer.Add( "null" );
                        else
                            loggingBuffer.Add( currentOrder.TypeData.Type.ToString() ).Add( ":" ).Add( currentOrder.RelatedPoint.ToString() ).Add( ":" ).Add( currentOrder.RelatedShipID );
                    }
                    if ( currentOrder != null
                         && ( this.Flock.GetShouldStayInMotion() || !this.GetIsInOrderedPosition( currentOrder ) ) )
                    {
                        switch ( currentOrder.TypeData.Type )
                        {
                            case FlockOrderType.Move:
                                this.Flock.CombatDestination = currentOrder.RelatedPoint;
                                this.Flock.CombatTargetID = -1;
                                if ( DoLog_ShipMovement )
                                {
                                    loggingBuffer.Add( Environment.NewLine ).Add( "Accepting move order to " ).Add( this.Flock.CombatDestination.ToString() );
                                }
                                break;
                            case FlockOrderType.Attack:
                                this.Flock.CombatDestination = ZenmevelPoint.ZeroZeroPoint;
                                this.Flock.CombatTargetID = currentOrder.RelatedShipID;
                                if ( DoLog_ShipMovement )
                                {
                                    loggingBuffer.Add( Environment.NewLine ).Add( "Accepting attack order against " ).Add( this.Flock.CombatTargetID );
                                }
                                break;
                        }
                    }
                    else if ( currentOrder == null || !this.GetMustTravelAtMaxSpeed() )
                    {
                        if ( DoLog_ShipMovement )
                        {
                            loggingBuffer.Add( Environment.NewLine ).Add( "No order or not accepting it, blanking destination" );
                        }
                        // This runs when there is no order, or when the order is already satisfied
                        // and the ship is not forced to max speed. The destination is cleared and
                        // the ship is flagged to stop. The target ID is only cleared when there is
                        // no order, so a satisfied attack order can still aim at its target below.
                        this.Flock.CombatDestination = ZenmevelPoint.ZeroZeroPoint;
                        if ( currentOrder == null )
                            this.Flock.CombatTargetID = -1;
                        HasBeenDeterminedNoMoving = true;//no move order, so to a complete stop
                        // Non-player ships halt at once by zeroing velocity, vector, speed and
                        // displacement. Player-capable ships keep their inertia.
                        if ( !this.Design.TypeData.CanOnlyBePlayerShip )
                        {//players don't do this, as they have continues travel
                            this.CurrentVelocity = 0;
                            this.CurrentVector.x = 0;
                            this.CurrentVector.y = 0;
                            this.LastEffectiveSpeed = 0;
                            this.LastActualDX = 0;
                            this.LastActualDY = 0;
                        }
                    }

                    // The target is looked up from the flock's target ID. It is dropped if it has
                    // any cloak that this design cannot see. A surviving target replaces the
                    // destination with its current position.
                    Ship target = null;
                    if ( this.Flock.CombatTargetID >= 0 )
                        target = Combat.GetShipByID( this.Flock.CombatTargetID );
                    if ( target != null && target.CloakingType != CloakingType.None && !this.Design.TypeData.CanSeeCloakedTargets )
                        target = null;//blank out if the determined target is invisible
                    if ( target != null )
                    {
                        this.Flock.CombatDestination = ZenmevelPoint.FromUnityVector2( target.WorldLocation );
                        if ( DoLog_ShipMovement )
                        {
                            loggingBuffer.Add( Environment.NewLine ).Add( "Setting destination to target location:" ).Add( this.Flock.CombatDestination.ToString() );
                        }

                        // Stand-off spacing applies only to ships that have systems, can steer and
                        // are not forced to max speed. Strafing designs use it only when they are
                        // the flock lead.
                        if ( this.Systems.Count > 0 && !this.GetIsSteeringDisabled() && !this.GetMustTravelAtMaxSpeed() &&
                              ( this.Design.TypeData.StrafingTime <= 0 || this == this.Flock.GetLeadShip() ) )
                        {
                            // With no weapon systems this returns the 1000000 default, so the
                            // threshold below becomes 900000.
                            int smallestWeaponRange = this.GetSmallestWeaponAttackRange();
                            // The threshold is 90% of the shortest weapon range, so the ship
                            // closes to a little inside its reach. Example: range 500 gives 450.
                            // Beyond 450 the ship heads for a point 500 from the target. At 450 or
                            // closer it stops or begins strafing.
                            int minimumOfPoint9 = UnityEngine.Mathf.RoundToInt( smallestWeaponRange * 0.9f );//this is to make sure there's some distance there, but nothing too huge.
                            if ( Mat.ApproxDistanceBetweenPointsFast( this.WorldLocation, this.Flock.CombatDestination.ToVector2(), minimumOfPoint9 ) > minimumOfPoint9 )
                            {
                                // Reseeding from both IDs on every step means a given ship and
                                // target pair always gets the same angle. The approach point
                                // therefore stays fixed instead of jittering from step to step.
                                anglePickingRandom.ReinitializeWithSeed( this.PrimaryKeyID + target.PrimaryKeyID );
                                int anglePicked = anglePickingRandom.Next( 0, 360 );
                                this.Flock.CombatDestination = Mat.GetPointFromCircleCenterD( this.Flock.CombatDestination, smallestWeaponRange, anglePicked );
                                if ( DoLog_ShipMovement )
                                {
                                    loggingBuffer.Add( Environment.NewLine ).Add( "Offsetting destination by random, result:" ).Add( this.Flock.CombatDestination.ToString() );
                                }
                            }
                            else
                            {
                                // A zero destination is treated by Helper_GetMovementPoint as zero
                                // distance for its hard-brake check.
                                this.Flock.CombatDestination = ZenmevelPoint.ZeroZeroPoint;//blank destination
                                HasBeenDeterminedNoMoving = true;
                                // Strafing designs start a fresh strafe run when already in range.
                                // The strafe block below then overrides the blanked destination.
                                if ( this.Design.TypeData.StrafingTime > 0 )
                                    this.RemainingStrafingTime = this.Design.TypeData.GetEffectiveStrafingTime();
                                else
                                {
                                    this.CurrentVector.x = 0;
                                    this.CurrentVector.y = 0;
                                    this.LastEffectiveSpeed = 0;
                                }
                                if ( DoLog_ShipMovement )
                                {
                                    loggingBuffer.Add( Environment.NewLine ).Add( "Clearing and blanking destination because already in range" );
                                }
                            }
                        }
                    }
                    // The flock destination becomes this ship's destination. The flock offset then
                    // either replaces it, when absolute, or is added to it, when relative.
                    Destination = this.Flock.CombatDestination.ToVector2();
                    if ( DoLog_ShipMovement )
                    {
                        loggingBuffer.Add( Environment.NewLine ).Add( "Actual destination before checking flock offset:" ).Add( Destination.ToString() );
                    }

                    bool IsAbsolute = false;
                    ZenmevelPoint FlockOffset = this.Flock.GetOffsetFor( this, currentOrder, out IsAbsolute );
                    if ( IsAbsolute )
                    {
                        Destination = FlockOffset.ToVector2();
                        if ( DoLog_ShipMovement )
                        {
                            loggingBuffer.Add( Environment.NewLine ).Add( "Taking absolute (non-relative) flock offset:" ).Add( Destination.ToString() );
                        }
                    }
                    else
                    {
                        Destination.x += FlockOffset.X;
                        Destination.y += FlockOffset.Y;
                        if ( DoLog_ShipMovement )
                        {
                            loggingBuffer.Add( Environment.NewLine ).Add( "After applying relative (non-absolute) flock offset:" ).Add( Destination.ToString() );
                        }
                    }
                    // Set only when a target survived the lookup and the cloak check.
                    HasTargetShip = target != null;
                }

                // While strafing, the ship aims 100 units ahead along its current heading. The
                // timer counts down by the full delta, and any stop decision is cancelled.
                if ( this.RemainingStrafingTime > 0 )
                {
                    //strafing overrules any other destination we may have
                    HasBeenDeterminedNoMoving = false;
                    this.RemainingStrafingTime -= EffectiveDeltaTime;
                    Destination = Mat.GetPointFromCircleCenterD( ZenmevelPoint.FromUnityVector2( this.WorldLocation ), 100, this.CurrentAngleRadians ).ToVector2(); ;
                    if ( DoLog_ShipMovement )
                    {
                        loggingBuffer.Add( Environment.NewLine ).Add( "Strafing overrides destination:" ).Add( Destination.ToString() );
                    }
                }
                // Every non-player ship on a side without SuppressesAllNormalAI gets its
                // AttackTargetOffset added. This includes strafers and coasting hunters.
                if ( this != World.Instance.CurrentCombat.PlayerShip && !this.Side.ScenarioFlags[ SideScenarioFlag.SuppressesAllNormalAI ] )
                {
                    //Like with TPS, add some randomness
                    Destination.x += this.AttackTargetOffset.X;
                    Destination.y += this.AttackTargetOffset.Y;
                    if ( DoLog_ShipMovement )
                    {
                        loggingBuffer.Add( Environment.NewLine ).Add( "after applying AttackTargetOffset:" ).Add( Destination.ToString() );
                    }
                }

                // A player ship with TeleportingManiac that is not stopping jumps straight to the
                // destination and drops all motion. A recorded origin of (0,0) counts as
                // unrecorded, so it is overwritten with the current location.
                if ( this.Design.TypeData.CanOnlyBePlayerShip && this.GetHasEffect( ShipModifierEffectType.TeleportingManiac ) && !HasBeenDeterminedNoMoving )
                {
                    if ( this.OriginalLocationThisTurn.x == 0 && this.OriginalLocationThisTurn.y == 0 )
                        this.OriginalLocationThisTurn = this.WorldLocation;
                    this.CurrentVelocity = 0;
                    Vector2 oldLoc = this.WorldLocation;
                    this.SetWorldLocation( Destination );

                    this.CurrentVector.x = 0;
                    this.CurrentVector.y = 0;
                    this.LastEffectiveSpeed = 0;
                    this.LastActualDX = 0;
                    this.LastActualDY = 0;
                }
                else if ( !HasBeenDeterminedNoMoving || this.Design.TypeData.CanOnlyBePlayerShip ) //PLAYER ships always do normal logic, and never 'stop'
                {
                    // Normal movement asks Helper_GetMovementPoint for this step's displacement,
                    // then applies it and stores the velocity and angle. The per-second vector and
                    // speed come from dividing by the delta. For example, dx 10 and dy 0 over 0.5
                    // seconds give a vector of (20, 0). Player-capable ships always come through
                    // here, even when flagged to stop.
                    float oldVelocity = this.CurrentVelocity;
                    int maxVelocity = this.GetMaxVelocity( false, false );
                    double timeForAcceleration = this.GetTimeAccelerationFromZeroToMax( oldVelocity / maxVelocity );
                    if ( this.OriginalLocationThisTurn.x == 0 && this.OriginalLocationThisTurn.y == 0 )
                        this.OriginalLocationThisTurn = this.WorldLocation;

                    // The number of further points is the flock's movement-order count minus one.
                    // A value of zero lets the helper hard-brake near the destination, and values
                    // above one soften its stopping.
                    this.Helper_GetMovementPoint( EffectiveDeltaTime, HasTargetShip, Destination, this.WorldLocation, this.OriginalLocationThisTurn, this.CurrentAngleRadians, oldVelocity,
                                      maxVelocity,
                                      HasBeenDeterminedNoMoving, this.Flock.GetCountOfMovementOrders() - 1, false, ref this.CurrentTurningVelocityMultiplier,
                                          out double actualMovementDistance,
                                          out double actualDX,
                                          out double actualDY,
                                          out double actualAngle,
                                          out double actualVelocity );

                    this.CurrentVelocity = (float)actualVelocity;
                    this.CurrentAngleRadians = actualAngle;
                    Vector2 oldLoc = this.WorldLocation;
                    this.SetWorldLocation( this.WorldLocation.x + (float)actualDX, this.WorldLocation.y + (float)actualDY );
                    this.CurrentVector.x = (float)actualDX / EffectiveDeltaTime;
                    this.CurrentVector.y = (float)actualDY / EffectiveDeltaTime;
                    this.LastEffectiveSpeed = (float)actualMovementDistance / EffectiveDeltaTime;
                    this.LastActualDX = (float)actualDX;
                    this.LastActualDY = (float)actualDY;

                    // Movement particles are only emitted by ships that can steer.
                    if ( !this.GetIsSteeringDisabled() )
                        this.EmitOnMovementParticleEffects();
                }
                if ( DoLog_ShipMovement )
                {
                    loggingBuffer.Add( Environment.NewLine ).Add( "post-movement-location:" ).Add( this.WorldLocation.ToString() );
                    ZenmevelDebugging.ZenmevelDebugLog( loggingBuffer.ToString(), Verbosity.Silent );
                    loggingBuffer.Clear();
                }
            }

            // The flagship ability is authorised and stepped with the full delta. This happens on
            // every step that is not returned early, including while the ship is fading in without
            // warping. Direct-use logic then runs when the check reports Unknown, the value that
            // GetCanDoShieldBoost returns when nothing blocks.
            if ( this.flagshipAbility != null )
            {
                this.flagshipAbility.IsAuthorizedToFire = true;
                this.flagshipAbility.DoSystemStep( EffectiveDeltaTime );
                AbilityUseResult resultForNonSim = AbilityUseResult.CreateNew();
                if ( this.flagshipAbility.TypeData.Category == ShipSystemCategory.DirectUseSystem
                     && this.flagshipAbility.GetCanDoDirectUseLogic( resultForNonSim ) == AbilityUseResultType.Unknown )
                {
                    this.flagshipAbility.DoDirectUseLogic();
                }
                // Spent ammunition resets whenever the ability is not charging a shot.
                if ( this.flagshipAbility.SecondsSpentChargingThisShot <= 0 )
                    this.flagshipAbility.SpentAmmunition = 0;
            }
        }
    }

    /// <summary>
    /// Returns the seconds needed to brake from max speed to zero. Helper_GetMovementPoint divides
    /// max velocity by this to get deceleration per second. The player flagship always gets 2
    /// seconds, whether or not it brakes hard. Other ships use their scale, so a Small ship stops
    /// in 0.25 seconds and a Giant in 1.3.
    /// </summary>
    public double GetTimeDecelerationFromMaxToZero( bool IsBrakingHard )
    {
        if ( this.Design.TypeData.IsFlagshipType && this.Design.TypeData.CanOnlyBePlayerShip )
        {//players have special logic for braking.
            //Setting these to 2 in all cases removes considerable strain on the grid
            return IsBrakingHard ? 2 : 2;//they're always fast
        }
        else
        {
            switch ( this.Design.TypeData.Scale )
            {
                case ShipScale.Small:
                    return 0.25;
                case ShipScale.Medium:
                    return 0.5;
                case ShipScale.Large:
                    return 0.75;
                case ShipScale.Giant:
                case ShipScale.Unique:
                case ShipScale.Boss:
                default:
                    return 1.3f;//bigger ships are slower in all cases
            }
        }
    }

    /// <summary>
    /// Returns the seconds needed to accelerate from zero to max speed. The player flagship takes
    /// 1.5 seconds below half speed and 4 seconds from half speed up. Other ships use their scale,
    /// as with braking. Example: max 400 on a Medium ship gives 400 / 0.5 = 800 units per second of
    /// acceleration.
    /// </summary>
    public double GetTimeAccelerationFromZeroToMax( float CurrentSpeedPercent )
    {
        if ( this.Design.TypeData.IsFlagshipType && this.Design.TypeData.CanOnlyBePlayerShip )
        {//players have special logic that can make them accelerate faster.  OR, being slower so that we can avoid massive map sizes
         //for focus, let's be slower for now.
            if ( CurrentSpeedPercent < 0.5f ) 
                return 1.5;
            else
                return 4;
        }
        else
        {
            switch ( this.Design.TypeData.Scale )
            {
                case ShipScale.Small:
                    return 0.25;
                case ShipScale.Medium:
                    return 0.5;
                case ShipScale.Large:
                    return 0.75;
                case ShipScale.Giant:
                case ShipScale.Unique:
                case ShipScale.Boss:
                default:
                    return 1.3f;//bigger ships are slower in all cases
            }
        }
    }

    /// <summary>
    /// Computes one step of movement without moving the ship. It picks a target velocity, floors it
    /// at 20 and turns that into a distance. It then turns the heading by at most the turn rate and
    /// shrinks the distance while turning sharply. Its side effects are turningVelocityMultiplier,
    /// passed by ref, and IsShipTryingToMoveNonSim, which is only set when IsForPrediction is
    /// false.
    /// </summary>
    public void Helper_GetMovementPoint( float EffectiveDeltaTime, bool hasTargetShip, Vector2 destination, Vector2 FromLocation, Vector2 OriginalLocation, double currentAngleRadians, float currentVelocity, double effectiveMaxVelocity, bool IsTryingToStop,
        int CountOfFurtherPointsAfterThisOne,
        bool IsForPrediction, ref double turningVelocityMultiplier, out double distanceToMove, out double actualDX, out double actualDY, out double actualAngle, out double actualVelocity )
    {
        //================================================
        //       DETERMINE WHICH SPEED TO USE
        //================================================
        //given the idea of the ship speeding up in real time, we kind of need to just figure out what the maximum it could go this turn would be,
        //and then go from there
        double TargetVelocity;
        // The acceleration time depends on the current speed fraction, so the player flagship
        // accelerates more slowly once above half speed.
        double TimeForAcceleration = GetTimeAccelerationFromZeroToMax( currentVelocity / (float)effectiveMaxVelocity );
        double AccelerationPerSecond = effectiveMaxVelocity / TimeForAcceleration;
        // A destination of exactly (0,0) counts as no destination here, giving zero distance. The
        // later distanceLeft still measures to the origin.
        double distanceFromDestination = destination.x == 0 && destination.y == 0 ? 0 : FromLocation.GetDistanceTo( destination, false );
        bool DoHardBrake = false;
        // Hard braking is only requested for the last point within 200 units. Its value is only
        // passed on to GetTimeDecelerationFromMaxToZero.
        if ( distanceFromDestination < 200 && CountOfFurtherPointsAfterThisOne == 0 )
        {
            DoHardBrake = true;
        }

        double TimeForDeceleration = this.GetTimeDecelerationFromMaxToZero( DoHardBrake );
        double DecelerationPerSecond = this.GetMaxVelocity( false, true ) / TimeForDeceleration;

        //scaling velocity by distance from destination
        double stoppingFraction = currentVelocity / DecelerationPerSecond;
        // The stopping fraction starts as seconds to stop at full deceleration and shrinks by
        // distance band. Beyond 1400 it is fixed at 0.2. Example: velocity 300 and deceleration
        // 600 per second give 0.5; at 650 units away this becomes 0.5 × 0.8 = 0.4.
        if ( distanceFromDestination > 1400 )
            stoppingFraction = 0.2f;
        else if ( distanceFromDestination > 1200 )
            stoppingFraction *= 0.3f;
        else if ( distanceFromDestination > 1000 )
            stoppingFraction *= 0.4f;
        else if ( distanceFromDestination > 800 )
            stoppingFraction *= 0.5f;
        else if ( distanceFromDestination > 700 )
            stoppingFraction *= 0.6f;
        else if ( distanceFromDestination > 600 )
            stoppingFraction *= 0.8f;
        else if ( distanceFromDestination > 500 )
            stoppingFraction *= 0.90f;
        else if ( distanceFromDestination > 400 )
            stoppingFraction *= 0.95f;

        // More queued points mean less braking. With 2 further points the fraction is divided by
        // 2.6, so the ship carries speed through intermediate waypoints.
        if ( CountOfFurtherPointsAfterThisOne > 1 )
            stoppingFraction /= 1.3f * CountOfFurtherPointsAfterThisOne;//one more stopping since there are going to be other points
        if ( !IsForPrediction )
            this.IsShipTryingToMoveNonSim = true;
        double distanceLeft = FromLocation.GetDistanceTo( destination, false );
        // The braking distance estimate is velocity × fraction / 2. Example: velocity 300 and
        // fraction 0.5 give 75, so the ship starts stopping once fewer than 75 units remain.
        double distanceFraction = currentVelocity * stoppingFraction / 2;

        // The ship stops when asked to or when inside the braking distance, unless steering is
        // disabled or max speed is forced.
        if ( ( IsTryingToStop || distanceLeft < distanceFraction ) && !this.GetIsSteeringDisabled() && !this.GetMustTravelAtMaxSpeed() )
        {//stop!
            if ( !IsForPrediction )
                this.IsShipTryingToMoveNonSim = false;
            // The player sheds DecelerationPerSecond × delta and, if only near a waypoint, keeps
            // at least a tenth of max. Other ships scale speed by 0.1 + 0.9 × (distanceLeft /
            // braking distance). Example: 30 left of 75 at speed 300 gives 300 × 0.46 = 138.
            if ( this == Combat.PlayerShip )
            {//the player just continues on with their inertia
                TargetVelocity = currentVelocity - DecelerationPerSecond * EffectiveDeltaTime;
                if ( !IsTryingToStop )
                {
                    if ( TargetVelocity < effectiveMaxVelocity / 10 )
                        TargetVelocity = effectiveMaxVelocity / 10;
                }
            }
            else
                TargetVelocity = currentVelocity * ( 0.1 + ( 0.9 * ( distanceLeft / distanceFraction ) ) );//proportionately slow down as it gets closer
        }
        else
        {
            // The distance boost requires no strafing, a positive boost factor and a turning
            // multiplier of at least 0.5. Example: 3000 units with factor 1000 gives a boost of 3.
            // That is capped by SpeedBoostByDistanceFactorMax and multiplied by the turning
            // multiplier, then applied only if the uncapped value exceeded 1.
            if ( this.RemainingStrafingTime <= 0 && this.Design.TypeData.SpeedBoostByDistanceFactor > 0
                 && turningVelocityMultiplier >= 0.5f )
            {
                //boost speed if the ship has that ability
                float units = Mat.VeryBasicWrongRange( FromLocation, destination );
                if ( units >= this.Design.TypeData.SpeedBoostByDistanceFactorFloor )
                {
                    //Adding in a speed boost based on how far away the ship actually is, so that things can catch up more quickly than
                    //they should based on movement speed alone, going longer distances.  Calculating this before we alter the effective max velocity,
                    //as we want to determine how to 'change the baseline speed'.
                    float increaseToSpeed = units / this.Design.TypeData.SpeedBoostByDistanceFactor;
                    if ( increaseToSpeed > 1 )
                    {
                        if ( increaseToSpeed > this.Design.TypeData.SpeedBoostByDistanceFactorMax )
                            increaseToSpeed = this.Design.TypeData.SpeedBoostByDistanceFactorMax;
                        effectiveMaxVelocity *= increaseToSpeed * turningVelocityMultiplier;
                    }
                }
            }

            double preTargetVelocity = currentVelocity;

            // Ships that cannot steer do not accelerate, except meteors.
            if ( !this.GetIsSteeringDisabled() || this.Design.TypeData.IsMeteor )
            {
                //if we can't steer, we'll just have to run off in a random direction
                preTargetVelocity += AccelerationPerSecond * EffectiveDeltaTime;
            }

            // The accelerated speed is capped at the effective max. A ship already above the max
            // drops straight to it.
            TargetVelocity = effectiveMaxVelocity;
            if ( TargetVelocity >= preTargetVelocity )
                TargetVelocity = preTargetVelocity;
        }

        // The floor applies after either branch, so this helper never returns a velocity below 20,
        // even while stopping.
        if ( TargetVelocity < 20 )
            TargetVelocity = 20;//we have to have enough velocity generated to get to the other side of the map, without allowing that to be infinite

        // Fixed at 1 here, so it leaves the turn rate unchanged.
        double hullTurningMultiplier = 1;

        //Determine the distance based on the velocity
        distanceToMove = TargetVelocity * EffectiveDeltaTime;

        // When stopping, the heading is kept. Otherwise the ship turns toward the destination.
        double newAngle = IsTryingToStop ? currentAngleRadians : Mat.AngleBetweenPointsRadiansDoubleAdjusted( FromLocation.x, FromLocation.y, destination.x, destination.y );

        // A negative angle means the ship has no heading yet. It snaps straight to the wanted
        // heading and its turning slowdown resets to 1.
        if ( currentAngleRadians < 0 )
        {//sitting still
            actualAngle = Mat.SetAngleAndEnsureWithinRange( newAngle, Mat.TwoPID );
            turningVelocityMultiplier = 1;
        }
        else if ( this.GetIsSteeringDisabled() )
        {//locked in place
            // With steering disabled the heading is kept as it is, and the turning slowdown is
            // left unchanged.
            actualAngle = Mat.SetAngleAndEnsureWithinRange( currentAngleRadians, Mat.TwoPID );
        }
        else//otherwise we have to do some finagling to make sure this doesn't start twirling wildly while it travels
        {//we're doing the twirling finagling here
            // The turn is measured both ways around the circle and the shorter way is taken.
            // Example: current 0.2 and wanted 6.0 give up = 5.8 and down = 0.2 + (2π − 6.0) ≈
            // 0.48, so the ship turns down.
            double full = Mat.TwoPID;
            double upChange;
            if ( currentAngleRadians <= newAngle )
                upChange = newAngle - currentAngleRadians;
            else
                upChange = full - currentAngleRadians + newAngle;
            double downChange;
            if ( currentAngleRadians >= newAngle )
                downChange = currentAngleRadians - newAngle;
            else
                downChange = currentAngleRadians + ( full - newAngle );

            bool GoingUp = upChange <= downChange;
            double diff = GoingUp ? upChange : downChange;

            // The turn rate comes from the design's angular velocity times its balance multiplier.
            // The player ship instead gets it from the engine power level, Next for predictions
            // and Last otherwise, and its current speed fraction. The rate is then scaled by the
            // delta, any PowerBoost magnitude and the NonLinearMathematics ability value.
            double maxAngleChange = this.Design.TypeData.MaxAngularVelocityRadiansPerSecond * this.Design.TypeData.FromBalanceMod_MaxAngularVelocityMultiplier;
            if ( World.Instance.CurrentCombat != null && this == World.Instance.CurrentCombat.PlayerShip )
                maxAngleChange = World.Instance.HomeFleet.GetExactTurningRadiusPowerLevel( IsForPrediction ? World.Instance.HomeFleet.NextPowerLevel_Engines : World.Instance.HomeFleet.LastPowerLevel_Engines, currentVelocity / (float)effectiveMaxVelocity );
            maxAngleChange *= EffectiveDeltaTime;//this insulates us against wild fluctuations depending on the framerate
            maxAngleChange *= hullTurningMultiplier;//hulls allow a boost to ships if they are higher speed

            if ( this.GetHasEffect( ShipModifierEffectType.PowerBoost ) )
            {
                maxAngleChange *= this.GetEffectMagnitude( ShipModifierEffectType.PowerBoost );
            }

            TechType ResearchType = TechType.NonLinearMathematics;
            TechSpecial Ability = ResearchType.GetData().specialAbility;
            if ( Ability != null && Ability.isEnabled() && ( ( this.Side.Race.GetData().State.ResearchedTechs[ ResearchType ] )
                                                              || ( this.Side.SideType == CombatSideType.Player && World.Instance.PlayerTechs[ ResearchType ] ) ) )
            {
                maxAngleChange *= 1 + Ability.value;
            }

            // diff is never negative here, so only the first clamp applies. The direction sign is
            // added afterward. Example: diff 0.48 with a max turn of 0.3 gives a change of −0.3
            // when going down.
            double change = diff;
            if ( change >= 0 )
            {
                if ( change > maxAngleChange )
                    change = maxAngleChange;
            }
            else
            {
                if ( -change > maxAngleChange )
                    change = -maxAngleChange;
            }

            if ( !GoingUp )
                change = -change;

            actualAngle = Mat.SetAngleAndEnsureWithinRange( currentAngleRadians + change, full );

            // The slowdown target is 1 when aligned. It falls linearly to 0.25 (with a target
            // ship) or 0.1 (without) at a 90-degree or larger gap. Example: a π/4 gap while
            // hunting gives 1 − 0.75 × 0.5 = 0.625. The gap used is the one before this step's
            // turn.
            if ( !this.GetMustTravelAtMaxSpeed() )
            {//if the ship HAS to travel at max speed, skip this turning slowdown thing
             //see how far off we are - if the turn is all square, that's 90 degrees.  
             //calculate the fractional thing based on that
                double diffGoing = Math.Abs( diff );
                double turningMultiplier;

                double fractionIfHunting = hasTargetShip ? 0.25 : 0.1;
                if ( diffGoing >= ( Math.PI / 2 ) )
                    turningMultiplier = fractionIfHunting;//at most we go at a fraction of speed when turning, so we won't outrun our turning speed
                else if ( diffGoing <= 0 )
                {
                    turningMultiplier = 1;
                    turningVelocityMultiplier = 1;
                }
                else
                    turningMultiplier = (float)( 1 - ( ( 1 - fractionIfHunting ) * ( diffGoing / ( Math.PI / 2 ) ) ) );

                // The slowdown deepens gradually, by at most 0.1 per second, but recovers
                // instantly. Example: stored 1, target 0.625 and delta 0.5 give 0.95.
                if ( turningVelocityMultiplier > turningMultiplier )
                {//since the velocity snaps, assume that the turning velocity does so too
                    turningVelocityMultiplier = turningVelocityMultiplier - 0.1f * EffectiveDeltaTime;
                    if ( turningVelocityMultiplier < turningMultiplier )
                        turningVelocityMultiplier = turningMultiplier;
                }
                else
                {
                    turningVelocityMultiplier = turningMultiplier;
                }
                if ( turningVelocityMultiplier > 1 )
                    turningVelocityMultiplier = 1;
                // Only the distance is scaled. The returned velocity stays TargetVelocity, so the
                // stored speed does not carry the turning slowdown into the next step.
                distanceToMove = distanceToMove * turningVelocityMultiplier;
            }
        }
        // The displacement follows the new, turn-limited angle, not the direct line to the
        // destination.
        actualDX = Math.Cos( actualAngle ) * distanceToMove;
        actualDY = Math.Sin( actualAngle ) * distanceToMove;
        actualVelocity = TargetVelocity;
    }


    #endregion
    #endregion

    #region Weapons

    /// <summary>
    /// Returns the shortest chase-logic range among weapon and player-directed weapon systems. With
    /// none it returns 1000000, which the stand-off logic uses as its range.
    /// </summary>
    public int GetSmallestWeaponAttackRange()
    {
        int RangeReturnThus = 1000000;//this shouldn't get even to map size
        for ( int i = 0; i < this.Systems.Count; i++ )
        {
            ShipSystem sys = this.Systems[ i ];
            switch ( sys.TypeData.Category )
            {
                case ShipSystemCategory.Weapon:
                case ShipSystemCategory.PlayerDirectedWeapon:
                    int bestRange = sys.GetAttackRange( RangeCheckType.ChaseLogic, false );
                    if ( bestRange < RangeReturnThus )
                        RangeReturnThus = bestRange;
                    break;
                default:
                    break;
            }
        }
        return RangeReturnThus;
    }

    /// <summary>
    /// Returns the longest display range among weapon systems, or 0 when the ship has none.
    /// </summary>
    public int GetLargestWeaponAttackRange()
    {
        int RangeReturnThus = 0;
        for ( int i = 0; i < this.Systems.Count; i++ )
        {
            ShipSystem sys = this.Systems[ i ];
            switch ( sys.TypeData.Category )
            {
                case ShipSystemCategory.Weapon:
                case ShipSystemCategory.PlayerDirectedWeapon:
                    int bestRange = sys.GetAttackRange( RangeCheckType.Display, false );
                    if ( bestRange > RangeReturnThus )
                        RangeReturnThus = bestRange;
                    break;
                default:
                    break;
            }
        }
        return RangeReturnThus;
    }

    public void DoNonWeaponCooldownLogic( float EffectiveDeltaTime )
    {
    }
    #endregion

    #region Abilities
    /// <summary>
    /// A ship that is still fading in cannot be targeted. Once the timer reaches zero it always
    /// can.
    /// </summary>
    public bool GetMayBeTargeted()
    {
        if ( this.RemainingFadeInTime > 0 )
            return false;
        return true;
    }

    /// <summary>
    /// Only the first list in DroneBayOffsets is used. CombatRandom is only consumed when that list
    /// has entries. The zero point is returned when either the outer or the inner list is empty.
    /// </summary>
    public ZenmevelPoint GetRandomDroneBayOffset()
    {
        if ( this.Design.TypeData.DroneBayOffsets.Count <= 0 )
            return ZenmevelPoint.ZeroZeroPoint;
        List<ZenmevelPoint> possibleOffsets = this.Design.TypeData.DroneBayOffsets[ 0 ];
        if ( possibleOffsets.Count <= 0 )
            return ZenmevelPoint.ZeroZeroPoint;
        return possibleOffsets[ World.Instance.CombatRandom.Next( 0, possibleOffsets.Count ) ];
    }
    #endregion
    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool GetIsImmuneToDebris()
    {
        return false;
    }

    /// <summary>
    /// A meteor that already has a heading always counts as unable to steer, so it keeps going
    /// straight. Any other ship is unable to steer only while one of its modifiers has
    /// DisableSteering. Once one is found, the remaining callbacks return immediately.
    /// </summary>
    public bool GetIsSteeringDisabled()
    {
        if ( this.Design.TypeData.IsMeteor )
            if ( this.CurrentAngleRadians >= 0 )
                return true;//already have an angle, force this asteroid to go straight

        bool foundIt = false;
        this.DoForModifiers( delegate ( ShipModifierTypeData modifier )
         {
             if ( foundIt )
                 return;
             if ( modifier.EffectType != ShipModifierEffectType.DisableSteering )
                 return;
             foundIt = true;
         } );

        return foundIt;
    }
    /// <summary>
    /// Non-centerpiece ships in Buddy or CowardlyFlight flocks always travel at max speed. Every
    /// other ship does only while it has a MustTravelAtMaxSpeed modifier.
    /// </summary>
    public bool GetMustTravelAtMaxSpeed()
    {
        if ( !this.Design.TypeData.MayBeCenterpiece )
        {//if something may not be a centerpiece, it always follows any center piece around
            switch ( this.Flock.Behavior )
            {
                case FlockBehaviorType.Buddy:
                case FlockBehaviorType.CowardlyFlight:
                    //buddies ALWAYS follow
                    //also, cowards will always flee at max speed
                    return true;
            }
        }

        bool foundIt = false;
        this.DoForModifiers( delegate ( ShipModifierTypeData modifier )
         {
             if ( foundIt )
                 return;
             if ( modifier.EffectType != ShipModifierEffectType.MustTravelAtMaxSpeed )
                 return;
             foundIt = true;
         } );

        return foundIt;
    }

    #region Shields and Cloaking
    /// <summary>
    /// Any damage this turn stops regeneration entirely. The base rate is 5% of max shields per
    /// second. The player ship scales it by its shield power level and skips the other bonuses.
    /// Example for other ships: max 200 gives 10; a PowerBoost of 2 makes it 15; a NuclearFusion
    /// ability value of 0.2 makes it 18.
    /// </summary>
    public float GetShieldRechargeRate( bool IsForPrediction )
    {
        if ( this.HasBeenDamagedThisTurn )
            return 0;
        float RateReturnThus = this.GetMaxShieldStrength() * 0.05f;//takes 20 seconds for everyone to regen

        if ( World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip == this )
        {
            return RateReturnThus * World.Instance.HomeFleet.GetShieldRechargeMultiplierFromPowerLevel( IsForPrediction ? World.Instance.HomeFleet.NextPowerLevel_Shields : World.Instance.HomeFleet.LastPowerLevel_Shields );
        }
        else
        {
            if ( this.GetHasEffect( ShipModifierEffectType.PowerBoost ) )
            {
                RateReturnThus *= 1 + 0.25f * this.GetEffectMagnitude( ShipModifierEffectType.PowerBoost );
            }
            TechType ResearchType = TechType.NuclearFusion;
            TechSpecial Ability = ResearchType.GetData().specialAbility;
            if ( Ability != null && Ability.isEnabled() && ( ( this.Side.Race.GetData().State.ResearchedTechs[ ResearchType ] )
                                                              || ( this.Side.SideType == CombatSideType.Player && World.Instance.PlayerTechs[ ResearchType ] ) ) )
            {
                RateReturnThus *= 1 + Ability.value;
            }
            return RateReturnThus;
        }
    }

    /// <summary>
    /// Checks no regeneration, then cooldown, then full shields, in that order. Each check also
    /// honours the same reason stored in a Result produced by another process. Unknown means
    /// nothing blocks the boost.
    /// </summary>
    public AbilityUseResultType GetCanDoShieldBoost( AbilityUseResult Result )
    {
        if ( this.GetShieldRechargeRate( false ) <= 0 )
            return AbilityUseResultType.ShipHasNoShieldRegen;
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ShipHasNoShieldRegen )
            return AbilityUseResultType.ShipHasNoShieldRegen;


        if ( this.RemainingShieldBoostCooldown > 0 )
            return AbilityUseResultType.ShipIsStillOnShieldBoostCooldown;
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ShipIsStillOnShieldBoostCooldown )
            return AbilityUseResultType.ShipIsStillOnShieldBoostCooldown;


        if ( !( ( this.GetCurrentShieldStrength() < this.GetMaxShieldStrength() ) ) )
            return AbilityUseResultType.ShipIsAlreadyAtMaxShields;
        if ( Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ShipIsAlreadyAtMaxShields )
            return AbilityUseResultType.ShipIsAlreadyAtMaxShields;

        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Restores shields for the combat's player ship only, and not while the boost cooldown runs.
    /// Fractional recharge builds up across steps. Example: rate 10 with delta 0.05 adds 0.5 per
    /// step, so one point comes back every second step.
    /// </summary>
    public void DoShieldChargeLogic( float EffectiveDeltaTime )
    {
        if ( World.Instance.CurrentCombat == null || World.Instance.CurrentCombat.PlayerShip != this )
            return;//only the player has a normal shield recharge time

        if ( this.RemainingShieldBoostCooldown > 0 )
            return;//do nothing until the shield boost cooldown is done as well

        float TimeToUse = EffectiveDeltaTime;
        if ( TimeToUse <= 0 )
            return;


        this.PartialShieldRechargeCounter += this.GetShieldRechargeRate( false ) * TimeToUse;
        if ( this.PartialShieldRechargeCounter < 1 )
            return;
        int ShieldStrengthRecovered = Mathf.FloorToInt( this.PartialShieldRechargeCounter );
        // Whole points reduce ShieldStrengthLost, which is clamped at zero. The leftover fraction
        // stays in the counter for later steps.
        this.ShieldStrengthLost -= ShieldStrengthRecovered;
        if ( this.ShieldStrengthLost < 0 )
            this.ShieldStrengthLost = 0;
        this.PartialShieldRechargeCounter -= ShieldStrengthRecovered;

        string[] choices;
        // Player sides, or any side when no enemy sounds are configured, use the player boost
        // sounds.
        if ( Configuration.EnemyBoostShieldsSounds == null || this.Side.SideType == CombatSideType.Player )
            //default to player sounds if enemy sounds are blank, or we want to just use player sounds
            choices = Configuration.PlayerBoostShieldsSounds;
        else
            choices = Configuration.EnemyBoostShieldsSounds;
        if ( choices != null )
        {
            // A random entry is chosen. An empty entry plays nothing. The volume depends on the
            // ship's position and on its being the player side and the player ship.
            string sound = choices[ Configuration.PermanentRandom.Next( 0, choices.Length ) ];
            if ( sound != "" )
                Game.Instance.PlaySound( sound, Combat.GetContextualSoundMultiplier( this.WorldLocation, this.Side.SideType == CombatSideType.Player, this == World.Instance.CurrentCombat.PlayerShip ) );
        }
    }

    #endregion

    #region Systems
    /// <summary>
    /// Returns the first system whose type matches, or null when none does.
    /// </summary>
    private ShipSystem GetSystemOfType( ShipSystemType shipSystemType )
    {
        for ( int i = 0; i < this.Systems.Count; i++ )
        {
            ShipSystem sys = this.Systems[ i ];
            if ( sys.TypeData.Type != shipSystemType )
                continue;
            return sys;
        }
        return null;
    }
    #endregion
}
