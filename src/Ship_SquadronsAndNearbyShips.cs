/*
 * Gives a combat ship its helpers for squadrons, nearby ships, modifiers and effects.
 * DeploySquadron is the core path: it takes the next squadron, makes a new flock, picks that
 * flock's behavior and formation, spawns the drones, and for AI sides may reorder the rest of the
 * queue through CheckForAIDeploymentChange. The queue state comes from Squadrons plus each
 * squadron's count and deployed status, and GetSquadronIndexBeingDeployed reads it the same way
 * each time. Several methods reuse shared static scratch lists and the per-ship WorkingInt field,
 * so they clear those containers before and after use. Modifier queries all go through
 * DoForModifiers, which visits design modifiers first and temporary ones after.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class Ship {
	public ZenmevelPoint GetRandomDirectFireOffset()
	{
		// Only the first offset list is ever sampled; a missing list or an empty list gives the
		// zero point, not an exception.
		if ( Design.TypeData.DirectFireOffsets.Count <= 0 ) return ZenmevelPoint.ZeroZeroPoint;
		List<ZenmevelPoint> source = this.Design.TypeData.DirectFireOffsets[ 0 ];
		if ( source.Count <= 0 ) return ZenmevelPoint.ZeroZeroPoint;
		// Uses the combat random stream, so the pick follows the combat's random sequence rather
		// than a cosmetic one.
		return source[ World.Instance.CombatRandom.Next( 0, source.Count ) ];
	}
	public ZenmevelPoint GetRandomShootableOffset()
	{
		// Same rule as the direct-fire version: only list 0 is read, and empty input gives the
		// zero point.
		if ( Design.TypeData.ShootableOffsets.Count <= 0 ) return ZenmevelPoint.ZeroZeroPoint;
		List<ZenmevelPoint> source = this.Design.TypeData.ShootableOffsets[ 0 ];
		if ( source.Count <= 0 ) return ZenmevelPoint.ZeroZeroPoint;
		return source[ World.Instance.CombatRandom.Next( 0, source.Count ) ];
	}

        private void EmitOnMovementParticleEffects()
        {
                // A player setting turns off every movement trail before any hue or timer state is
                // touched, so the accumulator does not grow while trails are off.
                if (Game.Instance.GameSettings.DisableContrails) return;

		if ( this.Design.TypeData.OnMovementNonSimEffectSpawningProfiles != null )
		{
			int count = 0;

			// The hue variables are set first so that useHSV and nextHueShift hold current values
			// when they are passed to each profile below.
			this.SetHueVariables(false);

			float deltaTime = World.Instance.GetGameDeltaTime(true);
			// The accumulator is a field and is passed by ref, so time a profile does not use
			// carries over to the next frame. All profiles share this one accumulator, so what an
			// earlier profile uses up in a frame changes what later ones see.
			this.accumulatedOnMovementSeconds += deltaTime;

			for ( int index = 0; index < this.Design.TypeData.OnMovementNonSimEffectSpawningProfiles.Count; ++index )
			{
				NonSimEffectSpawningProfile profile = Design.TypeData.OnMovementNonSimEffectSpawningProfiles[ index ];

				// Profiles that follow the entity get a relative offset; the others get the ship's
				// world position rounded to whole units, because the effect point is
				// integer-based.
				if ( profile.ShouldStayRelativeToEntity )
					profile.CreateEffect( null, ZenmevelPoint.Create( count, 0 ), 0f, 0f, ref this.accumulatedOnMovementSeconds, true, this.useHSV, this.nextHueShift, deltaTime );
				else
					profile.CreateEffect( null, ZenmevelPoint.Create( Mathf.RoundToInt( this.WorldLocation.x ) + count, Mathf.RoundToInt( this.WorldLocation.y ) ), 0f, 0f, ref this.accumulatedOnMovementSeconds, false, this.useHSV, this.nextHueShift, deltaTime );
			}
		}
	}

        public void SwitchConstellationAssignmentTo( Constellation Other )
        {
                // The current constellation is looked up before the add, so the lookup cannot find
                // the target. Passing null only unassigns; passing the current constellation
                // removes the ID and adds it back.
                Constellation current = GetAssignedConstellation();
                if ( current != null )
                        current.AssignedFlagshipIDs.Remove( PrimaryKeyID );
                if ( Other != null )
                        Other.AssignedFlagshipIDs.Add( PrimaryKeyID );
        }

        public Constellation GetAssignedConstellation()
        {
                // Assignment lives only in each constellation's ID list, so a linear scan is the
                // way to find it; the first constellation holding the ID wins.
                for ( int index = 0; index < Combat.Constellations.Count; ++index )
                {
                        Constellation constellation = Combat.Constellations[ index ];
                        if ( constellation.AssignedFlagshipIDs.Contains( PrimaryKeyID ) )
                                return constellation;
                }
                return null;
        }


        public Ship GetNearestFriendlyCenterpiece()
        {
                // closestDistance starting at 0 has no effect, because the first qualifying ship
                // is taken whenever closestShip is still null.
                int closestDistance = 0;
                Ship closestShip = null;
                Side.DoForShipsIAmFriendlyTowards( delegate (Ship drone)
                {
                        if ( !drone.Design.TypeData.MayBeCenterpiece )
                                return;
                        int distance = GetDistanceTo( drone, false );
                        // Ties keep the ship found first, because an equal distance does not
                        // replace it. Distance here is the fast approximate one.
                        if ( closestShip != null && distance >= closestDistance )
                                return;
                        closestShip = drone;
                        closestDistance = distance;
                } );
                return closestShip;
        }

        public Ship GetNearestNeutralCenterpiece()
        {
                int closestDistance = 0;
                Ship closestShip = null;
                // Same nearest-candidate scan as the friendly version, run over ships this side is
                // neutral towards.
                Side.DoForShipsIAmNeutralTowards( delegate (Ship drone)
                {
                        if ( !drone.Design.TypeData.MayBeCenterpiece )
                                return;
                        int distance = GetDistanceTo( drone, false );
                        if ( closestShip != null && distance >= closestDistance )
                                return;
                        closestShip = drone;
                        closestDistance = distance;
                } );
                return closestShip;
        }

        public Ship GetNearestCenterpieceIAmHostileTowards()
        {
                int closestDistance = 0;
                Ship closestShip = null;
                // Same nearest-candidate scan, over ships this side is hostile towards; that set
                // can differ from ships hostile to this side, which the next method uses.
                Side.DoForShipsIAmHostileTowards( delegate (Ship drone)
                {
                        if ( !drone.Design.TypeData.MayBeCenterpiece )
                                return;
                        int distance = GetDistanceTo( drone, false );
                        if ( closestShip != null && distance >= closestDistance )
                                return;
                        closestShip = drone;
                        closestDistance = distance;
                } );
                return closestShip;
        }
        public Ship GetNearestCenterpieceHostileTowardsMe()
        {
		int closestDistance = 0;
		Ship closestShip = null;
                // Scans the ships whose side is hostile to this one, the reverse of the previous
                // method.
                Side.DoForShipsThatAreHostileToMe( delegate (Ship drone)
                {
                        if ( !drone.Design.TypeData.MayBeCenterpiece )
                                return;
                        int distance = GetDistanceTo( drone, false );
                        if ( closestShip != null && distance >= closestDistance )
                                return;
                        closestShip = drone;
                        closestDistance = distance;
                } );
                return closestShip;
        }
	public void DoForAllCenterpieceHostileTowardsMe( ProcessorDelegate Processor )
	{
                // Filters the hostile-to-me ships down to possible centerpieces and hands each to
                // the caller's delegate, with no distance ordering.
                Side.DoForShipsThatAreHostileToMe( delegate (Ship drone )
                {
                        if (!drone.Design.TypeData.MayBeCenterpiece)
                                return;
                        Processor( drone );
                } );
	}

        public int GetDistanceTo( Ship Other, bool DisallowApproximations = false )
        {
                // The exact path converts both Unity positions to integer points first; the
                // default path keeps the float vectors and uses the fast approximation.
                if ( DisallowApproximations )
                        return Mat.DistanceBetweenPoints( ZenmevelPoint.FromUnityVector2(this.WorldLocation), ZenmevelPoint.FromUnityVector2(Other.WorldLocation) );
                else
                        return Mat.ApproxDistanceBetweenPointsFast( this.WorldLocation, Other.WorldLocation, -1 );
        }

        public bool GetIsSelected()
        {
                // Selection is held by ID on the game instance, not on the ship, so a ship with no
                // entry counts as not selected.
                return Game.Instance.SelectedShipIDs.Contains( PrimaryKeyID );
        }


        public bool GetIsCurrentTargetOfPlayer()
        {
                // A ship counts as targeted only after the previous turn's action display is over,
                // movement has been set, and SelectedTargets mode is on.
                if ( World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0.0f )
                        return false;

                if ( !World.Instance.CurrentCombat.NextTurn_HasSetMovement )
                        return false;

                if ( World.Instance.CurrentCombat.NextTurn_PlayerAttackMode != PlayerAttackMode.SelectedTargets )
                        return false;

                // The list holds ship references, so the match is by identity.
                return World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Contains( this );
        }

        public bool GetHasMouseOver()
        {
                return Game.Instance.ShipBeingHoveredOver == this;
        }



        public void RenderAttackRange( UnityRenderer R )
        {
                // The shared static list is cleared before use, so nothing left from another ship
                // reaches the systems, and cleared after, so it keeps no references between
                // frames.
                tempStatic_RenderAttackRange.Clear();
                for ( int index = 0; index < Systems.Count; ++index )
                        Systems[ index ].RenderAttackRange( R, tempStatic_RenderAttackRange, false );
                tempStatic_RenderAttackRange.Clear();
        }


	public void DebugRenderCollisionRanges( UnityRenderer R )
	{
		Helper_DrawDebugCollisionCircle( R, this.Design.TypeData.CollisionRadiusPositioning, ColorMath.LightBlue );
		Helper_DrawDebugCollisionCircle( R, this.Design.TypeData.CollisionRadiusMouse, ColorMath.LightYellow );
		Helper_DrawDebugCollisionCircle( R, this.Design.TypeData.CollisionRadiusShot, ColorMath.LightRed );
	}
	void Helper_DrawDebugCollisionCircle( UnityRenderer R, int Radius, Color color )
	{
		// The circle image is 150 units across, so the scale is radius over 150 times zoom; for
		// example, radius 75 at zoom 2 gives scale 1.0.
		float scale = Radius / 150f * Game.Instance.Zoom;

		// The world position is converted to screen coordinates so the circle is drawn centred on
		// the ship as currently viewed.
		ZenmevelPoint point = Game.Instance.PointToCursor (this.WorldLocation.ToZenmevelPoint() );

		R.DrawImageScaled( Circle.Circle150.Image, point.X, point.Y, color, ShaderType.Normal,  Circle.RotationDegreesFloatNonSim, 0.0f, scale, DrawFrom.CenterScreen,  DrawLayer.Combat_AttackRangesBySeries );
	}


        public void DeploySquadrons()
        {
                // Passes true so every squadron is scattered around the ship, as at the start of
                // combat, instead of spawning on it with a fade-in.
                for ( int index = 0; index < Squadrons.Count; ++index )
                        DeploySquadron( Squadrons[ index ], true );
        }
        public void DeploySquadron( Squadron Squadron, bool IsBeginningOfCombatDeployment )
        {
                // Hidden and disabled ships do not deploy; the flock, timer reset and armada
                // seeding below are skipped as well.
                if ( IsCompletelyHiddenAndDisabled )
                        return;
                // The index is stored on each spawned drone, and GetInSameSquadronAs and the cloak
                // grant later match drones by it.
                int squadronIndex = Squadrons.IndexOf( Squadron );
                ShipSystemType replacementCard = ShipSystemType.None;

		// If more than one WeaponReplacement modifier applies, the last one visited wins, because
		// each overwrites replacementCard.
		Squadron.DoForModifiers( delegate( ShipModifierTypeData modifier )
		{
			if ( modifier.EffectType != ShipModifierEffectType.WeaponReplacement ) return;
			replacementCard = modifier.ReplacementWeapon;
		} );

                Flock flock = Side.GetNewFlock();
                bool hasSpecialFlockBehavior = false;
		// Sides flagged to guard their own targets always get Buddy flocks and skip every random
		// behavior roll below.
		if (Side.ScenarioFlags[ SideScenarioFlag.FocusesOnDefendingOwnSideGuardTargets ] )
		{
			hasSpecialFlockBehavior = true;
			flock.Behavior = FlockBehaviorType.Buddy;
		}
		if ( !hasSpecialFlockBehavior )
		{
			if ( Side.SideType == CombatSideType.Player )
				flock.Behavior = FlockBehaviorType.Attacker;
			else
			{
				//chance to have any given squadron be attacker or buddy

				//first check: any hostile, non-player side at all?
				bool hasHostileNonPlayerSide = false;
				// The early return stops the delegate from doing more work once a hostile
				// non-player side has been found; the sides are still visited.
				Combat.DoForSides( delegate( CombatSide side )
						{
						if (hasHostileNonPlayerSide)
						return;
						if ( side.SideType == CombatSideType.Player ) return;
						if ( side == Side ) return;
						if ( ! side.GetIsHostileTowards( Side ) ) return;
						//else, yep
						hasHostileNonPlayerSide = true;
						} );
				//default to "need" an attacker
				if ( hasHostileNonPlayerSide && World.Instance.CombatRandom.Next(0,100) < 50 )
					flock.Behavior = FlockBehaviorType.Attacker;
				else
				{
					//don't need attackers. See if there are any unbuddied "buddyable" ships
					Ship needsBuddy = GetNearestUnBuddiedBuddyable();
					// Claiming a buddy raises its BuddyFlockCount, so GetNearestUnBuddiedBuddyable
					// skips it for later squadrons.
					if ( needsBuddy != null )
					{
						flock.Behavior = FlockBehaviorType.Buddy;
						flock.AIRelatedShipID = needsBuddy.PrimaryKeyID;
						needsBuddy.BuddyFlockCount++;
					}
					else
					{
						//don't need buddies.

						//first, random chance
						if ( hasHostileNonPlayerSide && World.Instance.CombatRandom.Next( 0, 100 ) < 90 )
							flock.Behavior = FlockBehaviorType.Attacker;
						else
						{
							//ok, we are starting to lean toward attackers, but want proper balance
							int neededAttackSquadrons = 0;
							// The need adds up the race's desired attack squadrons for each
							// hostile flock led by a flagship. For example, one player flagship
							// flock with 3 desired and one other enemy flagship flock with 2
							// desired gives 5.
							Side.DoForFlocksThatAreHostileToMe( delegate( Flock hostileFlock )
									{
									Ship lead = hostileFlock.GetLeadShip();
									if ( ! lead.Design.TypeData.IsFlagshipType ) return;
									//else, it is a flagship
									if ( hostileFlock.Side.SideType == CombatSideType.Player )
									neededAttackSquadrons += Side.Race.GetData().DesiredAttackSquadronsAgainstPlayer;
									else
									neededAttackSquadrons += Side.Race.GetData().DesiredAttackSquadronsAgainstOtherEnemies;
									} );

							int currentAttackSquadrons = 0;
							// Counts friendly non-player attacker flocks whose lead is not a
							// flagship. With a need of 5, four such flocks make this squadron an
							// Attacker; five make it a PerimeterGuard.
							Side.DoForFlocksThatAreFriendlyToMe( delegate( Flock friendlyFlock )
									{
									Ship lead = friendlyFlock.GetLeadShip();
									if ( lead.Design.TypeData.IsFlagshipType ) return;
									if ( friendlyFlock.Side.SideType == CombatSideType.Player ) return;
									//ship isn't a flagship
									if ( friendlyFlock.Behavior != FlockBehaviorType.Attacker ) return;
									//else, looks like an attacker
									currentAttackSquadrons++;
                                                                        } );

							if ( currentAttackSquadrons < neededAttackSquadrons )
								flock.Behavior = FlockBehaviorType.Attacker;
							else
								flock.Behavior = FlockBehaviorType.PerimeterGuard;
						}
                                        }
                                }
                        }
                }


		// Squadrons that strafe and are not flagships draw from moving formations; all others draw
		// from the calm or diamond formations, each entry with equal weight.
		ZenmevelRandomDrawBag<FlockFormationType> bag = new ZenmevelRandomDrawBag<FlockFormationType>();
		if ( Squadron.Type.GetData().StrafingTime > 0.0f && !Squadron.Type.GetData().IsFlagshipType )
		{
			bag.AddItem( FlockFormationType.Orbiting, 1 );
			bag.AddItem( FlockFormationType.FollowTheLeader, 1 );
			bag.AddItem( FlockFormationType.Ring, 1 );
		}
		else
		{
			bag.AddItem( FlockFormationType.Calm, 1 );
			bag.AddItem( FlockFormationType.Diamond, 1 );
		}
		flock.Formation = bag.PickRandomItemAndReplace( World.Instance.CombatRandom );


		// One drone is made for each ship still counted in the squadron. The pilot type chosen
		// here is overwritten from the squadron on the lines below.
		for ( int index = 0; index < Squadron.CurrentCount; ++index )
                {
                        PilotType pilotType = global::PilotType.None;
			if ( pilotType == global::PilotType.None )
                                pilotType = PilotTypeData.GetRandomPilotTypeForRace( Design.CreatedByRace );
                        Ship ship = CreateNewOnServerOnly( flock, Squadron.Type, pilotType, GetArmadaIfAny() );
                        ship.DeployedByShipID = PrimaryKeyID;
                        // Recording who deployed the ship and when, together with SquadronIndex,
                        // is what lets GetInSameSquadronAs recognise squadron mates.
                        ship.DeployedOnTurn = Combat.CurrentTurn;
                        ship.PilotType = Squadron.PilotType;
                        ship.SquadronIndex = squadronIndex;
			// At the start of combat drones are scattered at a random point around the carrier,
			// with 100 and 200 as the radius arguments. Later deployments spawn on the carrier and
			// fade in: 2.25 seconds from an InvisibleSpot and 0.75 seconds otherwise.
			if ( IsBeginningOfCombatDeployment )
				ship.SetWorldLocation( Mat.GetRandomPointFromCircleCenter( World.Instance.CombatRandom, ZenmevelPoint.FromUnityVector2(this.WorldLocation), 100, 200 ).ToVector2() );
			else
			{
				ship.SetWorldLocation( WorldLocation );
				if ( Design.TypeData.Type == ShipType.InvisibleSpot )
					ship.RemainingFadeInTime = 2.25f;
				else
					ship.RemainingFadeInTime = 0.75f;
			}

			// The replacement weapon takes slot 0; a drone with no systems gets it appended
			// instead.
			if ( replacementCard != ShipSystemType.None )
			{
				if ( ship.Systems.Count > 0 )
					ship.Systems[0] = ShipSystem.Create( ship, replacementCard );
				else
					ship.Systems.Add( ShipSystem.Create( ship, replacementCard ) );
			}
		}

                // AI carriers may reorder their remaining queue after each deployment, so the next
                // squadron can answer what the player has fielded.
                if ( Side.SideType != CombatSideType.Player )
                        CheckForAIDeploymentChange();

                // Resets the combat-wide timer that measures time since the last squadron
                // deployment.
                Combat.TotalFullSecondsElapsedSinceLastSquadronDeployment = 0;

                // Once this carrier has no squadron left to deploy, the side's flag is cleared
                // before seeding, so the real armada is seeded only once.
                if ( Side.DeploysRealArmadaAfterUninvolvedSpawnersAreExhausted && GetSquadronBeingDeployed() == null )
                {
                        Side.DeploysRealArmadaAfterUninvolvedSpawnersAreExhausted = false;
                        Armada realArmada = GetArmadaIfAny();
                        if ( realArmada != null )
				Combat.SeedArmada( WorldLocation.ToZenmevelPoint(), realArmada, Side, Side.Race, PilotTypeData.GetRandomPilotTypeForRace( Side.Race ), false );
                }

        }


        public Ship GetNearestUnBuddiedBuddyable()
        {
                // Uses a shared static list together with each ship's WorkingInt as the sort key,
                // so candidates' WorkingInt values are overwritten here.
                tempStatic_GetNearestUnBuddiedBuddyable.Clear();

                Side.DoForFlocksThatAreFriendlyToMe( delegate( Flock flock )
                {
                        // The caller's own flock is never offered as its own buddy.
                        if ( flock == Flock )
                                return;

                        //team player is a neutral AI side in practice combat,
			//but is there only for the nebula need the AI to detect deaths
                        if ( flock.Side.SideType == CombatSideType.Player )
                                return;

                        Ship flockLead = flock.GetLeadShip();
                        // Only flocks led by a flagship or a civilian goodie can be buddied.
                        if (flockLead.Design.TypeData.IsFlagshipType == false && flockLead.Design.TypeData.IsCivilianGoodie == false)
                                return;
                        if ( flockLead.BuddyFlockCount <= 0 )
                        {
                                tempStatic_GetNearestUnBuddiedBuddyable.Add( flockLead );
                                flockLead.WorkingInt = GetDistanceTo( flockLead, false );
                        }
                        // In a guard-target flock, the other members can be buddied too. They are
                        // ranked by the lead's distance, not their own, so they tie with the lead.
                        if ( flockLead.AIGuardTarget )
                        {
                                flock.DoForShips( delegate( Ship ship )
                                {
                                        if ( ship == flockLead )
                                                return;
                                        //assumes that if there is more than 1 ship in the flock, they are flagships
                                        if ( ship.BuddyFlockCount <= 0 )
                                        {
                                                tempStatic_GetNearestUnBuddiedBuddyable.Add( ship );
                                                ship.WorkingInt = GetDistanceTo( flockLead, false );
                                        }
                                } );
                        }
                } );

                if ( tempStatic_GetNearestUnBuddiedBuddyable.Count <= 0 )
                        return null;
                // Sorts by ascending distance, so index 0 is the nearest candidate; the list is
                // then cleared so it holds no references.
                tempStatic_GetNearestUnBuddiedBuddyable.Sort( delegate ( Ship Left, Ship Right )
                {
                        return Left.WorkingInt.CompareTo( Right.WorkingInt );
                } );
                Ship ret = tempStatic_GetNearestUnBuddiedBuddyable[ 0 ];
                tempStatic_GetNearestUnBuddiedBuddyable.Clear();
                return ret;
        }


        public Armada GetArmadaIfAny()
        {
                // A negative origin node or armada index means the ship did not come from an
                // armada; a missing node or an index past the node's list also gives null.
                if ( OriginNodeID < 0 ) return null;
                if ( OriginArmadaIndex < 0 ) return null;
                MetaMapNode Node = World.Instance.FindMetaMapNodeByID( OriginNodeID );
                if ( Node == null ) return null;
                if ( OriginArmadaIndex >= Node.DefenseArmadas.Count ) return null;
                return Node.DefenseArmadas[ OriginArmadaIndex ];
        }

	public void DoForModifiers( ShipModifierTypeData.ProcessorDelegate Processor )
	{
		// Modifiers from the design, which depend on side and pilot type, are visited first, then
		// each temporary modifier in list order.
		Design.DoForModifiers( this.Side, this.PilotType, Processor );
		for ( int num = 0; num < this.TemporaryModifiers.Count; num++ )
			Processor( this.TemporaryModifiers[ num ].Modifier.GetData() );
	}

	public float GetEffectMagnitude( ShipModifierEffectType Effect )
	{
		float foundValue = 0.0f;
		// Adds up the magnitudes of every matching modifier; for example, two matching modifiers
		// of 0.25 and 0.5 give 0.75, and none gives 0.
		DoForModifiers( delegate( ShipModifierTypeData modifier )
		{
			if ( modifier.EffectType != Effect ) return;
			foundValue += modifier.Magnitude;
		} );
		return foundValue;
	}

	public bool GetHasEffect( ShipModifierEffectType Effect )
	{
		bool foundIt = false;
		// True if at least one matching modifier exists, whatever its magnitude.
		DoForModifiers( delegate( ShipModifierTypeData modifier )
		{
			if ( modifier.EffectType != Effect ) return;
			foundIt = true;
		} );
		return foundIt;
	}



        public int GetSquadronIndexBeingDeployed()
        {
		// The queue is only read while a combat exists; outside combat there is no squadron being
		// deployed.
		if (Combat == null) return -1;
                for (int index = 0; index < Squadrons.Count; index++)
                {
                        Squadron squadron = Squadrons[ index ];
                        // Empty squadrons and squadrons already deployed are skipped, so the
                        // result is the first squadron that still has ships waiting, or -1.
                        if ( squadron.CurrentCount <= 0 )
                                continue;

                        if ( squadron.GetIsAlreadyDeployed( index, this ) )
                                continue;

                        return index;
                }
                return -1;
        }
        public Squadron GetSquadronBeingDeployed()
        {
		if (Combat == null) return null;
                int index = GetSquadronIndexBeingDeployed();
                // Guards against -1 and any index outside the list, so the caller gets null rather
                // than an exception.
                if ( index < 0 || index >= Squadrons.Count ) return null;
                return Squadrons[ index ];
        }


        public void EmitOnDeathParticleEffects()
        {
		if ( Combat == null ) return;

                SetHueVariables( false );

		// Death effects are chosen by the ship's scale, not by its own type data.
		List<NonSimEffectSpawningProfile> profiles = ShipTypeData.OnDeathParticles[ Design.TypeData.Scale ];
		if ( profiles != null )
		{
			for ( int index = 0; index < profiles.Count; ++index )
			{
				NonSimEffectSpawningProfile profile = profiles[ index ];
				// Each profile gets a fresh local accumulator starting at 0, unlike the movement
				// effects, which keep a shared field between frames.
				float accumulatedOnMovementSeconds = 0.0f;
				profile.CreateEffect( this, ZenmevelPoint.FromUnityVector2(WorldLocation), 0f, 0f, ref accumulatedOnMovementSeconds, profile.ShouldStayRelativeToEntity, false, 0.0f, Game.Instance.GameDeltaTime );
			}
		}
	}


        public void CheckForAIDeploymentChange()
        {
                if ( IsCompletelyHiddenAndDisabled )
                        return;

                // If nothing is waiting to deploy, there is nothing to reorder.
                Squadron beingDeployed = GetSquadronBeingDeployed();

                if ( beingDeployed == null )
                        return;

                tempStatic_CheckForAIDeploymentChange.Clear();
                // None carries weight 20, so often no change is made. Each rule below adds weight
                // for a counter type when the player fields a threat and this side has no counter
                // on the field.
                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.None, 20 );

                // The player-side figure counts squadron equivalents; for example, six
                // interceptors whose squadron maximum is 3 count as 2.0, which meets this
                // threshold.
                if ( Combat.PlayerShip.Helper_GetSquadronEquivalentsOfDroneTypesOnField( ShipType.Interceptor, ShipType.PirateInterceptor ) >= 2f &&
                     Helper_GetSquadronEquivalentsOfDroneTypesOnField( ShipType.Claymore, ShipType.PirateLancer ) <= 0f
                     )
                {
                        //Claymore/Lancer are very effective against skirmish groups, but very exposed to pure snipers
                        if ( Helper_GetHasSquadronInQueue( ShipType.Claymore ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.Claymore, 5 );
                        if ( !Helper_GetHasSquadronInQueue( ShipType.PirateLancer ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.Claymore, 5 );

                        if ( Helper_GetHasSquadronInQueue( ShipType.PirateLancer ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.PirateLancer, 5 );
                        if ( !Helper_GetHasSquadronInQueue( ShipType.Claymore ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.PirateLancer, 5 );
                }

                // Any player PirateSniper presence counts here, as long as this side has no
                // interceptor of either kind on the field.
                if ( Combat.PlayerShip.Helper_GetSquadronEquivalentsOfDroneTypesOnField( ShipType.PirateSniper ) > 0f &&
                     Helper_GetSquadronEquivalentsOfDroneTypesOnField( ShipType.Interceptor, ShipType.PirateInterceptor ) <= 0f
                     )
                {
                        //Interceptors are an anti-sniper unit with surprisingly good mobility ability
                        if ( Helper_GetHasSquadronInQueue( ShipType.Interceptor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.Interceptor, 2 );
                        if ( !Helper_GetHasSquadronInQueue( ShipType.PirateInterceptor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.Interceptor, 2 );

                        if ( Helper_GetHasSquadronInQueue( ShipType.PirateInterceptor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.PirateInterceptor, 2 );
                        if ( !Helper_GetHasSquadronInQueue( ShipType.Interceptor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.PirateInterceptor, 2 );
                }

                // Any player PirateLancer presence counts here, as long as this side has no
                // monitor of either kind on the field.
                if ( Combat.PlayerShip.Helper_GetSquadronEquivalentsOfDroneTypesOnField( ShipType.PirateLancer ) > 0f &&
                     Helper_GetSquadronEquivalentsOfDroneTypesOnField( ShipType.Monitor, ShipType.PirateMonitor ) <= 0f
                     )
                {
                        //Monitors counter aggressive skirmishers
                        if ( Helper_GetHasSquadronInQueue( ShipType.Monitor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.Monitor, 2 );
                        if ( !Helper_GetHasSquadronInQueue( ShipType.PirateMonitor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.Monitor, 2 );

                        if ( Helper_GetHasSquadronInQueue( ShipType.PirateMonitor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.PirateMonitor, 2 );
                        if ( !Helper_GetHasSquadronInQueue( ShipType.Monitor ) )
                                tempStatic_CheckForAIDeploymentChange.AddItem( ShipType.PirateMonitor, 2 );
                }

                // The bag keeps its items after the draw, but it is cleared at the start of each
                // call anyway.
                ShipType pickedType = tempStatic_CheckForAIDeploymentChange.PickRandomItemAndReplace( World.Instance.CombatRandom );

                // No change is needed when the draw is None or is already the type about to
                // deploy.
                if ( pickedType == ShipType.None || pickedType == beingDeployed.Type )
                        return;

                // If no undeployed squadron of the picked type is queued, IndexOf returns -1 and
                // the loop below does not run.
                Squadron knownEnemyCounter = Helper_GetFirstSquadronOfTypeInQueue( pickedType );
                // Moves the counter squadron forward one slot at a time. For example, with [A
                // deployed, B, C, D picked], D passes C and then B, giving [A, D, B, C], and stops
                // at A.
                for ( int index = Squadrons.IndexOf( knownEnemyCounter ) - 1; index >= 0; --index )
                {
                        Squadron squadron = Squadrons[ index ];
                        //don't move anything in front of the current squadron
                        if ( squadron.CurrentCount > 0 && squadron.GetIsAlreadyDeployed( index, this ) )
                                return;

                        Squadrons[ index + 1 ] = squadron;
                        Squadrons[ index ] = knownEnemyCounter;
                }
        }

        public float Helper_GetSquadronEquivalentsOfDroneTypesOnField( params ShipType[] Types )
        {
                float foundValue = 0f;
                // Each matching drone adds one over its squadron maximum, so a full squadron
                // counts as 1.0 whatever its size. Designs with a maximum of 0 add nothing, which
                // avoids a division by zero.
                Side.DoForShips( delegate (Ship drone)
                {
                        if ( !Types.Contains( drone.Design.TypeData.Type ) )
                                return;

                        int maxPerSquadron = drone.Design.GetMaximumShipsInSquadron();

                        if ( maxPerSquadron > 0 )
                                foundValue += (1f/maxPerSquadron);
                } );
                return foundValue;
        }
        public Squadron Helper_GetFirstSquadronOfTypeInQueue( params ShipType[] Types )
        {
                for ( int index = 0; index < Squadrons.Count; ++index )
                {
                        Squadron squadron = Squadrons[ index ];
                        // Uses the same rules as GetSquadronIndexBeingDeployed: a type match,
                        // ships remaining, and not already deployed.
                        if ( !Types.Contains( squadron.Type ) )
                                continue;

                        if ( squadron.CurrentCount <= 0 )
                                continue;

                        if ( squadron.GetIsAlreadyDeployed( index, this ) )
                                continue;

                        return squadron;
                }

                return null;
        }
        public bool Helper_GetHasSquadronInQueue( params ShipType[] Types )
        {
                // A true result means a squadron of one of the types is still waiting in the
                // queue; squadrons already fielded do not count.
                return Helper_GetFirstSquadronOfTypeInQueue( Types ) != null;
        }


        public void DoOnPowerUpCaptureLogic()
        {
                // The captured ship's flock switches behavior only when its type data names a
                // behavior.
                if ( Design.TypeData.OnCaptureSwitchesToBehavior != FlockBehaviorType.None )
                        this.Flock.Behavior = Design.TypeData.OnCaptureSwitchesToBehavior;
                if ( Design.TypeData.OnCaptureEMPTurns > 0 )
                {
                        // EMP turns are added to any that remain, so several captures stack.
                        Combat.EMPTurnsRemaining += Design.TypeData.OnCaptureEMPTurns;
                        // The 3-second whiteout is skipped when the player has asked for less
                        // visual stimulation.
                        if ( !Game.Instance.GameSettings.ReduceVisualStimulation )
                		Game.Instance.WhiteoutSeconds = 3f;
                }
                if ( Design.TypeData.OnCaptureAddsXShadowCloakTurns > 0 )
                {
			// The shadow cloak turns go to the player's flagship, not to the captured ship, and
			// are added to any cloak turns it already has.
			Combat.PlayerShip.CurrentAnyTypeCloakTurns += Design.TypeData.OnCaptureAddsXShadowCloakTurns;
			Combat.PlayerShip.CloakingType = CloakingType.Shadow;
                }
                // No ships are granted when the player's flagship belongs to the Obscura group or
                // the scenario is combat practice.
                if ( Combat.PlayerShip.Design.TypeData.ShipGroup != ShipGroup.Obscura
                                && ! ( Combat.Scenario == ScenarioType.CombatPractice )
                                )
                {
                        // One squadron is granted per unit of OnCaptureGrantsShips, and each grant
                        // picks its own random type.
                        for ( int index = 0; index < Design.TypeData.OnCaptureGrantsShips; ++index )
                        {
                                List<ShipType> eligibleTypes = new List<ShipType>();
                                // A fixed grant type is used when set; otherwise the pool is every
                                // random drop with a design and an enabled expansion.
                                if ( Design.TypeData.OnCaptureGrantsShipType != ShipType.None )
                                {
                                        eligibleTypes.Add( Design.TypeData.OnCaptureGrantsShipType );
				}
				else
				{
					for ( int num = 0; num < ShipTypeData.RandomDropsForPlayer.Count; num++ )
					{
						ShipTypeData typeData = ShipTypeData.RandomDropsForPlayer[ num ];
						if ( World.Instance.GetDesignOrNull( typeData.Type, RaceType.None ) == null )
							continue;
						if ( World.Instance.GetIsExpansionEnabled( typeData.RelatedExpansion ) == false )
							continue;
						eligibleTypes.Add( typeData.Type );
					}
				}
                                if ( eligibleTypes.Count > 0 )
                                {
                                        ShipType type = ShipType.Interceptor;
                                        if ( eligibleTypes.Count > 0 )
                                                type = eligibleTypes[ World.Instance.CombatRandom.Next(0, eligibleTypes.Count) ];
                                        Squadron squadron = Squadron.Create( type, global::PilotType.None, Combat.PlayerShip.Design.CreatedByRace );
                                        squadron.Side = Combat.PlayerShip.Side;
                                        squadron.IsTemporarySquadron = true;
                                        // A fixed type grants a single ship; a random drop grants
                                        // a full squadron.
                                        if ( Design.TypeData.OnCaptureGrantsShipType != ShipType.None )
                                                squadron.CurrentCount = 1;
                                        else
                                                squadron.CurrentCount = squadron.GetMaximumShipsInSquadron();
                                        // The count is read before AddSquadron so that it equals
                                        // the new squadron's index, if AddSquadron appends; the
                                        // cloak loop below uses it to find the new drones.
                                        int squadronIndex = Combat.PlayerShip.Squadrons.Count;
                                        Combat.PlayerShip.AddSquadron( squadron );
                                        // Passes false, so the granted drones spawn on the
                                        // flagship and fade in rather than being scattered.
                                        Combat.PlayerShip.DeploySquadron( squadron, false );
					Combat.PlayerShip.Side.DoForShips( delegate ( Ship drone )
					{
						if ( drone.SquadronIndex != squadronIndex )
							return;
						drone.CloakingType = Design.TypeData.GrantedShipCloakingType;
						// Every player-side drone whose SquadronIndex matches gets the granted
						// cloak type and 10 cloak turns.
						drone.CurrentAnyTypeCloakTurns = 10;
					} );
                                }
                        }
                }
        }


        public bool GetInSameSquadronAs( Ship Other )
        {
                // -1 in either field marks a ship that was not deployed from a squadron, so such a
                // ship is never a squadron mate, not even of itself.
                if ( SquadronIndex == -1 )
                        return false;
                if ( Other.SquadronIndex == -1 )
                        return false;

                if ( DeployedByShipID == -1 )
                        return false;
                if ( Other.DeployedByShipID == -1 )
                        return false;

                // Squadron indexes are per carrier, so both the index and the deploying ship must
                // match.
                if ( SquadronIndex != Other.SquadronIndex )
                        return false;
                if ( DeployedByShipID != Other.DeployedByShipID )
                        return false;

                return true;
        }

        public ShipSystem GetNthSpecialAbility( int n )
        {
                int specialsPassed = 0;
                for ( int index = 0; index < Systems.Count; ++index )
                {
                        ShipSystem system = Systems[ index ];
			// Only systems with a flagship ability type count; n is zero-based among them. For
			// example, with [weapon, abilityX, weapon, abilityY], n = 1 gives abilityY.
			if ( system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.None )
				continue;

                        if ( specialsPassed == n )
                                return system;
                        specialsPassed++;
                }
                return null;
        }
        public void ReplaceNthSpecialAbility( int n, ShipSystemType SystemType )
        {
                int specialsPassed = 0;
                for ( int index = 0; index < Systems.Count; ++index )
                {
                        ShipSystem system = Systems[ index ];
			if ( system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.None )
				continue;

                        if ( specialsPassed == n )
                        {
                                // Replacing at the same index keeps the system's slot order; if
                                // there are fewer than n + 1 specials, the new system is appended
                                // after the loop.
                                Systems.RemoveAt( index );
                                Systems.Insert( index, ShipSystem.Create( this, SystemType ) );
                                return;
                        }
                        specialsPassed++;
                }
                Systems.Add( ShipSystem.Create( this, SystemType ) );
        }


        public void PlayOnGotHitSound( bool WasHitByPlayerShip )
        {
                string[] soundsAvailable = null;
                // While a ship still has hull, only the player's flagship plays a hit sound,
                // chosen by whether its shields are up; other ships stay silent until destroyed.
                if ( GetCurrentHullStrength() > 0 )
                {
                        if ( this == World.Instance.CurrentCombat.PlayerShip )
                        {
                                if ( GetCurrentShieldStrength() > 0 )
                                        soundsAvailable = playerFlagshipWasHitWithShields;
                                else
                                        soundsAvailable = playerFlagshipWasHitWithoutShields;
                        }
                        else
                        {
                                return;
                        }
                }
                else
                {
                        if ( this == World.Instance.CurrentCombat.PlayerShip )
                                soundsAvailable = playerFlagshipWasDestroyed;
                        else if ( Design.TypeData.MayBeCenterpiece || Design.TypeData.IsCivilianGoodie || Design.TypeData.IsDefensiveGoodie || Design.TypeData.IsOutpostCategory || Design.TypeData.IsPowerup || Design.TypeData.IsCapturable )
                                soundsAvailable = otherGiantShipWasDestroyed;
                        else
                                soundsAvailable = regularShipWasDestroyed;
                }
                if ( soundsAvailable == null || soundsAvailable.Length == 0 )
                        return;

                // Uses the cosmetic random stream, so the sound choice does not affect the
                // combat's random sequence.
                string fileName = soundsAvailable[ Configuration.FrivolousRandom.Next( 0, soundsAvailable.Length ) ];
                // An empty entry in the sound list means no sound is played for that pick.
                if (fileName == "")
                        return;
                // The volume depends on position and on whether the player's side or flagship is
                // involved as target or attacker.
                Game.Instance.PlaySound( fileName, Combat.GetContextualSoundMultiplier( WorldLocation, Side.SideType == CombatSideType.Player, this == World.Instance.CurrentCombat.PlayerShip || WasHitByPlayerShip ) );
        }


        public bool GetIsInOrderedPosition( FlockOrder Order )
        {
                // Only Move orders have a position to reach; any other order reports false.
                if ( Order.TypeData.Type != FlockOrderType.Move )
                        return false;
                //we shortcut for solo ships
                if ( Flock.Ships.Count == 1 && !Flock.GetShouldStayInMotion() )
                {
                        // A lone ship that is not required to keep moving counts as arrived within
                        // its positioning radius of the order point, with no formation offset.
                        int soloArrivalRadius = Design.TypeData.CollisionRadiusPositioning;
                        if ( !( WorldLocation.GetDistanceTo( Order.RelatedPoint, false ) > soloArrivalRadius ) )
                                return true;
                }

                bool ignoreOrder;
                // When ignoreOrder is set, the offset is used as an absolute point; otherwise it
                // is added to the order point.
                ZenmevelPoint Offset = Flock.GetOffsetFor( this, Order, out ignoreOrder );

                ZenmevelPoint point = Order.RelatedPoint;
                if ( ignoreOrder )
                        point = Offset;
                else
                {
                        point.X += Offset.X;
                        point.Y += Offset.Y;
                }

                // Flock members get 60 units of slack beyond their positioning radius; for
                // example, a radius of 40 accepts any distance up to 100.
                int arrivalRadius = Design.TypeData.CollisionRadiusPositioning + 60;
                if ( WorldLocation.GetDistanceTo( point, false ) > arrivalRadius )
                        return false;

                return true;
        }



        public bool GetHasAnyWeaponThatThisTargetPassesBasicEligibilityFor( Ship Other )
        {
                for ( int index = 0; index < Systems.Count; ++index )
                {
                        ShipSystem system = Systems[ index ];
                        // Only ordinary weapons count: the weapon category, with a shot type, and
                        // not a flagship ability.
                        if ( system.TypeData.Category == ShipSystemCategory.Weapon
                          && system.TypeData.ShotType != ShotType.None
                          && system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.None
                         )
                        {
                                // Returns on the first weapon that passes, so later systems are
                                // not checked.
                                if ( system.GetDoesTargetPassBasicEligibilityTests( Other, null, false, RangeCheckType.ActuallyFindTarget, false ) )
                                        return true;
                        }
                }
                return false;
        }




        public bool GetIsImmuneToCowardlyFlight()
        {
                // Player ships, flagships and ships that cannot move never take cowardly flight.
                if ( Side.SideType == CombatSideType.Player )
                        return true;
                if ( Design.TypeData.IsFlagshipType )
                        return true;
                if ( GetMaxVelocity( false, false ) <= 0 )
                        return true;
                return false;
        }
        public void GoIntoCowardlyFlightMode( Ship TriggeredByShip )
        {
                // This type-data flag is separate from GetIsImmuneToCowardlyFlight, which this
                // method does not call.
                if ( Design.TypeData.IsImmuneToCowardlyFlightModeTriggering )
                        return;

                if ( Flock.Behavior == FlockBehaviorType.CowardlyFlight )
                        return; //already here!
                if ( Flock.Behavior == FlockBehaviorType.StayAwayFromThePlayer )
                        return; //leave them alone, they are doing what they need to for their objective

                // Only this ship moves into a new fleeing flock; the rest of its old flock keeps
                // its behavior.
                Flock newFlock = Side.GetNewFlock();
                newFlock.Behavior = FlockBehaviorType.CowardlyFlight;
                Flock.RemoveShip( this );
                newFlock.AddShip( this );
		// Records the statistic only when the trigger came from a player-side ship.
		if ( TriggeredByShip != null && TriggeredByShip.Side.SideType == CombatSideType.Player )
			StatisticSet.RecordCowardlyFlightTriggeredByPlayer();
        }
}
