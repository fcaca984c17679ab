/*
 * Groups ships of one combat side into a flock that moves in formation, holds a queue of orders
 * and runs AI that picks those orders each time ReevaluateAIOrders is called. Ships[0] is the
 * lead: formation slots, destinations and most behavior checks start from it. SerializeTo and
 * DeserializeFrom write and read the same fields in the same order, with ships stored only as ids
 * that are resolved against the current combat. Buddy and attacker tallies on flocks and ships are
 * rebuilt each frame by ClearPerFrameFlockCounts and then ProcessIntoPerFrameFlockCounts. Target
 * and buddy choices read those tallies to spread flocks out, and they bump the tallies at once so
 * later flocks in the same pass see the choice. A static scratch list is shared by every flock for
 * candidate gathering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

  public class Flock {
    /// <summary>
    /// Looked up through the World singleton on every access, so a flock never keeps its own combat
    /// reference and always sees whichever combat is current.
    /// </summary>
    private static CombatEncounter Combat { get { return World.Instance.CurrentCombat; } }

    /// <summary>
    /// Static, so one buffer is shared by every flock; QueueOrder clears it before and after each
    /// use so no text carries over between log entries.
    /// </summary>
    private static readonly ZenmevelCharacterBuffer LoggingBuffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Order matters: index 0 is the lead ship that GetLeadShip returns, formation slots are
    /// assigned by index, and serialization writes ids in this order.
    /// </summary>
    public readonly List<Ship> Ships = new List<Ship>();
    /// <summary>
    /// Owning side; AddShip registers ships with it, and the AI reads its flocks, race, hostility
    /// and scenario flags.
    /// </summary>
    public CombatSide Side;

    public FlockFormationType Formation;
    /// <summary>
    /// -1 means no target. In the None behavior a non-negative id whose ship still exists in combat
    /// keeps the flock from being given an idle move.
    /// </summary>
    public int CombatTargetID = -1;

    /// <summary>
    /// Stored behavior only; CalculateFlockBehavior can override it with the lead's locked
    /// behavior, the flee flag or side restraint, so AI decisions read the effective value from
    /// there.
    /// </summary>
    public FlockBehaviorType Behavior;
    /// <summary>
    /// Only the first valid order is acted on; GetCurrentValidOrder drops invalid orders from the
    /// front as it searches.
    /// </summary>
    public readonly List<FlockOrder> QueuedOrders = new List<FlockOrder>();
    public ZenmevelPoint CombatDestination;
    /// <summary>
    /// The zero point means unset. When set and the effective behavior is Buddy,
    /// GetFlockDestination returns it ahead of the buddy ship, and proximity checks treat it as an
    /// occupied spot.
    /// </summary>
    public ZenmevelPoint AIRelatedPoint;
    /// <summary>
    /// Id of the ship being buddied, -1 for none; ReevaluateAIOrders resets it when that ship is
    /// gone or has become part of this flock.
    /// </summary>
    public int AIRelatedShipID = -1;
    /// <summary>
    /// Read by ReevaluateAIOrders to turn Wanderer flocks, and flocks of races that react to fire,
    /// into Attackers.
    /// </summary>
    public bool HasBeenFiredUpon;
    /// <summary>
    /// Stamped from the combat's current turn by Create; DeserializeFrom restores it from the
    /// stream instead.
    /// </summary>
    public int CreatedDuringTurn;
    public bool IsPermanentlyAggressive;
    /// <summary>
    /// When true ReevaluateAIOrders returns before any standard AI, and FillPotentialTargets only
    /// considers flocks on the player side.
    /// </summary>
    public bool IsHuntingPlayer;

    /// <summary>
    /// Per-frame tallies of how many flocks buddy or attack this flock; reset by
    /// ClearPerFrameFlockCounts and rebuilt by ProcessIntoPerFrameFlockCounts from other flocks'
    /// choices.
    /// </summary>
    public int BuddyFlockCount;
    public int AttackerFlockCount;

    /// <summary>
    /// Cleared at the start of every ReevaluateAIOrders; short markers are appended only while
    /// debug output is on, so it holds the trail of the latest evaluation.
    /// </summary>
    public readonly ZenmevelCharacterBuffer debugAILog = new ZenmevelCharacterBuffer();



    /// <summary>
    /// Private so flocks come from Create, which stamps the turn, or from DeserializeFrom, which
    /// reads the turn from the stream.
    /// </summary>
    private Flock(CombatSide Side) {
      this.Side = Side;
    }
    /// <summary>
    /// Needs a current combat, since it reads CurrentTurn from it.
    /// </summary>
    public static Flock Create(CombatSide Side) {
      Flock result = new Flock(Side);
      result.CreatedDuringTurn = Combat.CurrentTurn;
      return result;
    }
    /// <summary>
    /// Writes twelve header fields, then the ship count and each ship's PrimaryKeyID, then the
    /// order count and each order. DeserializeFrom reads in exactly this order, so any added field
    /// must go in the same spot in both. Example: two ships and one order give the header, 2, two
    /// ids, 1 and the order's own data. IsForSendingOverNetwork is only passed on to the orders.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork) {
      Buffer.AddItem((int)Formation)
            .AddItem(CombatDestination.X)
            .AddItem(CombatDestination.Y)
            .AddItem(CombatTargetID)
            .AddItem((int)Behavior)
            .AddItem(AIRelatedPoint.X)
            .AddItem(AIRelatedPoint.Y)
            .AddItem(AIRelatedShipID)
            .AddItem(HasBeenFiredUpon)
            .AddItem(CreatedDuringTurn)
            .AddItem(IsPermanentlyAggressive)
            .AddItem(IsHuntingPlayer);

      // Only ids are written; the ship objects are found again by id on load, so ships must
      // already exist in the combat before a flock is read back.
      Buffer.AddItem(Ships.Count);
      for(int i = 0; i < Ships.Count; i++) Buffer.AddItem(Ships[i].PrimaryKeyID);

      Buffer.AddItem(QueuedOrders.Count);
      for(int i = 0; i < QueuedOrders.Count; i++) QueuedOrders[i].SerializeTo(Buffer, IsForSendingOverNetwork);
    }
    /// <summary>
    /// Mirrors SerializeTo field by field. Streams from older world versions hold extra fields that
    /// are read and thrown away, so every later read stays aligned with the bytes written.
    /// </summary>
    public static Flock DeserializeFrom(CombatSide Side, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion) {
      Flock result = new Flock(Side);
      result.Formation = (FlockFormationType)InputBuffer.ReadInt32();
      result.CombatDestination.X = InputBuffer.ReadInt32();
      result.CombatDestination.Y = InputBuffer.ReadInt32();
      result.CombatTargetID = InputBuffer.ReadInt32();
      result.Behavior = (FlockBehaviorType)InputBuffer.ReadInt32();
      result.AIRelatedPoint.X = InputBuffer.ReadInt32();
      result.AIRelatedPoint.Y = InputBuffer.ReadInt32();
      result.AIRelatedShipID = InputBuffer.ReadInt32();
      // Worlds older than v11 hold one extra int here; it must still be consumed or every
      // following field shifts.
      if(DeserializingWorldVersion < WorldSerializationVersion.v11_RemovedHomeConstellation)
        InputBuffer.ReadInt32();
      result.HasBeenFiredUpon = InputBuffer.ReadBool();
      result.CreatedDuringTurn = InputBuffer.ReadInt32();
      result.IsPermanentlyAggressive = InputBuffer.ReadBool();
      result.IsHuntingPlayer = InputBuffer.ReadBool();
      // Worlds from v58 up to but not including v60 hold two extra ints and a float at this spot,
      // read and discarded for alignment.
      if(DeserializingWorldVersion >= WorldSerializationVersion.v58_remove_client_ai && DeserializingWorldVersion <  WorldSerializationVersion.v60_remove_server_ai) { //v58
        InputBuffer.ReadInt32();
        InputBuffer.ReadInt32();
        InputBuffer.ReadFloat();
      }
      int shipCount = InputBuffer.ReadInt32();
      for(int i = 0; i < shipCount; i++) {
        // Ids with no matching ship are dropped, so a flock can load with fewer ships than were
        // written, including none; its lead is then whichever listed ship was found first.
        Ship hopefullyShip = World.Instance.CurrentCombat.GetShipByID(InputBuffer.ReadInt32());
        if(hopefullyShip == null) {
          //this can happen when flocks respawn after assault
        } else {
          result.Ships.Add(hopefullyShip);
          // Sets the ship's back-reference so the ship points to the flock it was loaded into, as
          // AddShip does.
          hopefullyShip.Flock = result;
        }
      }

      // The same variable is reused for the order count.
      shipCount = InputBuffer.ReadInt32();
      for(int i = 0; i < shipCount; i++) 
        result.QueuedOrders.Add(FlockOrder.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));

      return result;
    }



    /// <summary>
    /// Registers the ship with the side on every call but adds it to Ships only once, so repeated
    /// calls do not duplicate it; the first ship added to an empty flock becomes the lead.
    /// </summary>
    public void AddShip(Ship ship) {
      Side.AddShip(ship);
      if(!Ships.Contains(ship)) Ships.Add(ship);
      ship.Flock = this;
    }
    /// <summary>
    /// Only takes the ship out of this list; ship.Flock and the side are left as they were.
    /// Removing the lead moves the ship at index 1 into the lead role.
    /// </summary>
    public void RemoveShip(Ship ship) {
      if(Ships.Contains(ship)) Ships.Remove(ship);
    }
    /// <summary>
    /// Null for an empty flock; most callers treat null as a dead flock and stop.
    /// </summary>
    public Ship GetLeadShip() {
      if(Ships.Count <= 0) return null;
      return Ships[0];
    }

    /// <summary>
    /// Matches by PrimaryKeyID rather than by reference; -1 when the ship is not in this flock.
    /// </summary>
    private int GetIndexFor(Ship ship) {
      for(int i = 0; i < Ships.Count; i++)
        if(Ships[i].PrimaryKeyID == ship.PrimaryKeyID) return i;
      return -1;
    }

    /// <summary>
    /// Diamond slot offsets shared by all ships of the flock, built lazily in GetOffsetFor and kept
    /// until the ship count no longer fits them.
    /// </summary>
    private readonly List<ZenmevelPoint> savedOffsets = new List<ZenmevelPoint>();
    /// <summary>
    /// Returns either a relative offset (flag false, almost always the zero point, meaning no
    /// adjustment) or an absolute world point (flag true) for the given ship. Every path sets the
    /// flag. A ship not in this flock gets zero and false. Spacing scales with the asking ship's
    /// positioning radius, except Ring, which uses the lead's radius.
    /// </summary>
    public ZenmevelPoint GetOffsetFor(Ship ship, FlockOrder Order, out bool ResultIsAbsoluteRatherThanOffset) {
      int index = GetIndexFor(ship);
      if(index < 0) { ResultIsAbsoluteRatherThanOffset = false; return ZenmevelPoint.ZeroZeroPoint; }

      int shipCollisionRadiusPositioning = ship.Design.TypeData.CollisionRadiusPositioning;

      Ship lead = GetLeadShip();
      // Worked out for every formation but only the Ring case reads it.
      ZenmevelPoint dest = GetFlockDestination(Order, ship);

      switch(Formation) {
        case FlockFormationType.Orbiting:
        case FlockFormationType.Calm:
          // The lead holds its own position, so it gets no offset.
          if(index == 0) { ResultIsAbsoluteRatherThanOffset = false; return ZenmevelPoint.ZeroZeroPoint; }
          // A negative lead angle yields no offset for the followers.
          if(lead.CurrentAngleRadians < 0) { ResultIsAbsoluteRatherThanOffset = false; return ZenmevelPoint.ZeroZeroPoint; }
          // Followers fill rings of four: indices 1-4 are ring 1, 5-8 ring 2. Example: index 6
          // gives ring (5/4)+1 = 2 and slot 5%4 = 1, the 135 degree slot; with radius 30 the
          // distance is 2*30*4 = 240, raised to the 400 floor.
          int ringNumOuter = ((index - 1) / 4) + 1;
          int ringIndex = (index - 1) % 4;
          //each orbit should be a set proportion from the last, and from the first
          int maxDistance = (ringNumOuter * shipCollisionRadiusPositioning * 4);
          if(maxDistance < 400) maxDistance = 400;
          float angleToDegs = Mat.RadiansToDegrees((float)lead.CurrentAngleRadians);
          // The four slots sit at 45, 135, 225 and 315 degrees added to the lead's heading, so the
          // pattern turns with the lead.
          switch(ringIndex) {
            case 0: angleToDegs = Mat.SafeAngleAddDegrees(angleToDegs, 45); break;
            case 1: angleToDegs = Mat.SafeAngleAddDegrees(angleToDegs, 135); break;
            case 2: angleToDegs = Mat.SafeAngleAddDegrees(angleToDegs, 225); break;
            case 3: angleToDegs = Mat.SafeAngleAddDegrees(angleToDegs, 315); break;
          }
          ResultIsAbsoluteRatherThanOffset = true;
          // Measured from the lead's world location, so the result is an absolute point.
          return lead.WorldLocation.GetPointAtAngleAndDistance(angleToDegs, maxDistance);
          
        case FlockFormationType.Diamond:
          // A rebuild yields Ships.Count offsets for an even count and Ships.Count+1 for an odd
          // one, so this window accepts exactly what was built and only rebuilds after ships are
          // added or lost. Example: 5 ships give 4 rows and 1+2+2+1 = 6 offsets, which passes.
          if(savedOffsets.Count < Ships.Count || savedOffsets.Count > Ships.Count+1) { 
            //in nearly every case where the number of ships does not match up with the number of saved offsets, we want to recalc
            //this happens when ships die or are added
            //we allow some slop here in case they arent there yet
            savedOffsets.Clear();

            #region Diamond Offset List Calc
            // Rows in the diamond: 0, 1, 2, then 2 plus half the remainder rounded up. Example: 5
            // ships give 2 + ceil(1.5) = 4 rows, 7 ships give 2 + ceil(2.5) = 5.
            int shipsPerRow = 0;
            if(Ships.Count == 0) shipsPerRow = 0;
            else if(Ships.Count == 1) shipsPerRow = 1;
            else if(Ships.Count == 2) shipsPerRow = 2;
            else shipsPerRow = 2 + Mathf.CeilToInt((Ships.Count - 2) / 2f);

            // With an even row count above 2 there is no single middle row, so the upper and lower
            // halves are each nudged half a spacing away from the center.
            bool doExtraShift = false;
            //cool, we (should) have that diamond pattern I said I wanted!  Now let's just generate actual offsets from it!
            if(shipsPerRow > 2 && (shipsPerRow % 2) == 0) doExtraShift = true;
            // Middle row index; a whole number only when the row count is odd, so the y == minFlat
            // branch runs only then.
            float minFlat = (shipsPerRow-1)/2f; //if 5, then this is 2 (zero indexed, so 0, 1, 2 and in the middle)
            // Neighbors are spaced eight positioning radii apart.
            int distancePerShip = shipCollisionRadiusPositioning * 8;
            int maxX = Mathf.RoundToInt(minFlat * distancePerShip);
            int totalHeight = maxX;
            // Rows are emitted top to bottom: one offset for the first and last row, two (left,
            // then right) for every other row, so list index i is the slot of Ships[i]. Offsets
            // use world axes with y growing away from the lead and are not rotated by its heading.
            // Example: 4 rows, radius 30, spacing 240, maxX 360: (0,0), (-240,120), (240,120),
            // (-240,600), (240,600), (0,720).
            for(int y = 0; y < shipsPerRow; y++) {
              if(y == 0) {
                //first one is always the lead, so no extra offset
                savedOffsets.Add( ZenmevelPoint.ZeroZeroPoint );
              } else if(y == shipsPerRow-1) {
                //similarly, last one is always the rear, this time with y moved up to max height
                savedOffsets.Add( ZenmevelPoint.Create(0, totalHeight * 2) );
              } else if(y == minFlat) {
                //this is one of the two wide parts, which have the max X but half the height cap
                savedOffsets.Add( ZenmevelPoint.Create(-maxX, maxX) );
                savedOffsets.Add( ZenmevelPoint.Create(maxX, maxX) );
              } else if(y < minFlat) {
                //y increments downwards from the top, and the height only half as high as for the width
                int absoluteX = Mathf.RoundToInt((float)(y * distancePerShip));
                int finalX = absoluteX;
                if(doExtraShift) finalX -= distancePerShip / 2;
                savedOffsets.Add( ZenmevelPoint.Create(-absoluteX, finalX) );
                savedOffsets.Add( ZenmevelPoint.Create(absoluteX, finalX) );
              } else {
                //y below half, so we start at the middle and work our way down
                int absoluteX = Mathf.RoundToInt((float)((shipsPerRow - 1 - y) * distancePerShip));
                int finalX = totalHeight * 2 - absoluteX;
                if(doExtraShift) finalX += distancePerShip / 2;
                savedOffsets.Add( ZenmevelPoint.Create(-absoluteX, finalX) );
                savedOffsets.Add( ZenmevelPoint.Create(absoluteX, finalX) );
              }
            }
            #endregion
          }

          // Reference match here, unlike the id match in GetIndexFor; a ship missing from the list
          // gets no offset.
          int globalIndex = Ships.IndexOf(ship);
          if(globalIndex < 0) { ResultIsAbsoluteRatherThanOffset = false; return ZenmevelPoint.ZeroZeroPoint; }
          // The lead's saved offset is the zero point, returned as relative so the lead keeps its
          // own course.
          if(globalIndex == 0) { ResultIsAbsoluteRatherThanOffset = false; return savedOffsets[globalIndex]; }

          ResultIsAbsoluteRatherThanOffset = true;
          // Offset added straight to the lead's current location, giving an absolute slot that
          // moves with the lead.
          ZenmevelPoint leadLocation = lead.WorldLocation.ToZenmevelPoint();
          leadLocation.X += savedOffsets[globalIndex].X;
          leadLocation.Y += savedOffsets[globalIndex].Y;
          return leadLocation;

        // Each follower is placed off the ship just ahead of it rather than off the lead, so the
        // flock forms a chain, four positioning radii out at the preceding ship's heading plus a
        // quarter turn.
        case FlockFormationType.FollowTheLeader:
          if(index == 0) { ResultIsAbsoluteRatherThanOffset = false; return ZenmevelPoint.ZeroZeroPoint; }
          Ship preceding = Ships[index-1];
          if(preceding.CurrentAngleRadians < 0) { ResultIsAbsoluteRatherThanOffset = false; return ZenmevelPoint.ZeroZeroPoint; }
          double angleToRadians = Mat.SafeAngleAddRadians(preceding.CurrentAngleRadians, Mathf.PI / 2f);
          int distance = shipCollisionRadiusPositioning * 4;
          ResultIsAbsoluteRatherThanOffset = true;
          return preceding.WorldLocation.GetPointAtAngleAndDistance(Mat.RadiansToDegrees((float)angleToRadians), distance);

        // Ring size grows with ship count and is multiplied by 5 when the asking ship is a guard
        // target. Example: lead radius 25 and 4 ships give 400, and the ring radius used is
        // 400/PI, about 127.
        case FlockFormationType.Ring:
          float desiredCircumference = lead.Design.TypeData.CollisionRadiusPositioning * Ships.Count * 4;
          if(ship.AIGuardTarget) //if we're guarding, want to expand this quite a bit
            desiredCircumference *= 5;
          float shipRadius = desiredCircumference / Mathf.PI;
          float shipMoveSpeed = lead.GetMaxVelocity(false, false);
          // Zero circumference or a lead that cannot move leaves every ship with no offset.
          if(desiredCircumference > 0 && shipMoveSpeed > 0) {
            // Example: circumference 400 at speed 100 takes 4 seconds, so the lead term is 36/4 =
            // 9 degrees; with 4 ships spacing is 90, so index 2 sits 9 + 180 = 189 degrees past
            // the angle from the destination to the lead.
            float secondsToTravelDistance = desiredCircumference / shipMoveSpeed;
            float angleThatCanBeCoveredInThatWindow = 36f / secondsToTravelDistance;
            float arbitraryOffsetBetweenShips = 360f / Ships.Count;
            float angleToOuterDest = dest.GetAngleToDegrees(lead.WorldLocation);
            float angleToUs = (float)Mat.SafeAngleAddDegrees((double)angleToOuterDest, (double)(angleThatCanBeCoveredInThatWindow + arbitraryOffsetBetweenShips * index));
            
            ZenmevelPoint ptrRing = dest.GetPointAtAngleAndDistance(angleToUs, shipRadius);
            ResultIsAbsoluteRatherThanOffset = true;
            return ptrRing;
          }
          ResultIsAbsoluteRatherThanOffset = false;
          return ZenmevelPoint.ZeroZeroPoint;
      }

      ResultIsAbsoluteRatherThanOffset = false;
      return ZenmevelPoint.ZeroZeroPoint;
    }
    /// <summary>
    /// Picks where the flock heads, in priority order: a set AIRelatedPoint when the effective
    /// behavior is Buddy, then the buddy ship's location plus this ship's AttackTargetOffset, then
    /// a Move order's point, then an Attack target's location plus the offset, and finally the
    /// lead's own location. An empty flock gets the zero point.
    /// </summary>
    public ZenmevelPoint GetFlockDestination(FlockOrder CurrentOrder, Ship ActualShip) {
      Ship lead = GetLeadShip();
      if(lead == null) return ZenmevelPoint.ZeroZeroPoint;
      // Uses the effective behavior, so a locked or restrained lead changes which branch applies.
      FlockBehaviorType aiType = CalculateFlockBehavior();
      if(aiType == FlockBehaviorType.Buddy) {
        if(AIRelatedPoint != ZenmevelPoint.ZeroZeroPoint)
          return AIRelatedPoint;
        // A buddy that no longer exists falls through to the order checks.
        if(AIRelatedShipID != -1) { //the else here is for if the thing they're buddying has died
          Ship buddyShip = Combat.GetShipByID(AIRelatedShipID);
          if(buddyShip != null)
            return buddyShip.WorldLocation.ToZenmevelPoint().Offset(ActualShip.AttackTargetOffset); //need to up-convert here to an exact int x and y value for pathfinding
        }
      }
      if(CurrentOrder != null) {
        switch(CurrentOrder.TypeData.Type) {
          case FlockOrderType.Move:
            return CurrentOrder.RelatedPoint;
          case FlockOrderType.Attack:
            if(CurrentOrder.RelatedShipID != -1) {
              Ship actualShip = Combat.GetShipByID(CurrentOrder.RelatedShipID);
              if(actualShip != null)
                return actualShip.WorldLocation.ToZenmevelPoint().Offset(ActualShip.AttackTargetOffset); //need to up-convert here to an exact int x and y value for pathfinding
            }
            // A missing target or an id of -1 falls through to the lead's location.
            break;
        }
      }
      return lead.WorldLocation.ToZenmevelPoint();
    }
    /// <summary>
    /// Runs the flock AI once: early exits for an empty flock, a player hunter, a side that only
    /// runs its first living flock, or suppressed AI; then Behavior is adjusted for being fired
    /// upon or locked, and the effective behavior picks a branch. Most branches replace orders only
    /// when the current valid order is not the kind that branch wants, so calling every frame
    /// leaves running orders alone. Several branches only change Behavior, which takes effect on a
    /// later call.
    /// </summary>
    public void ReevaluateAIOrders() {
      debugAILog.Clear();
      if(Game.Instance.DebugOutputOn)
        debugAILog.Add("AI");


      Ship leadShip = GetLeadShip();
      if(leadShip == null) { if(Game.Instance.DebugOutputOn) debugAILog.Add(":b"); return; } //if dead or something.  Better luck next time!

      // Wanderer-locked leads have the hunting and aggression flags cleared before the hunting
      // check below, so they never take that exit.
      if(leadShip.Design.TypeData.LockedToBehavior != FlockBehaviorType.None) {
        FlockBehaviorType type = leadShip.Design.TypeData.LockedToBehavior;
        switch(type) {
          case FlockBehaviorType.Wanderer:
            IsHuntingPlayer = false;
            IsPermanentlyAggressive = false;
            break;
          default: break;
        }
      }

      // Returns before the side flag below is set, so a hunting flock does not use up the side's
      // one AI run.
      if(IsHuntingPlayer) return; //if this ship is hunting the player, don't give it standard AI!

      //ok, so if there are multiple flocks in this side, and you only want the first one to actually do AI, here's where that is done.
      //this can make e.g. fleets feel like they split up and defect, since the first flock of multiples will be back-and-forthing, and
      //then when it goes away all other flocks know what to do and will follow it :)
      if(Side.HasDoneAIForAtLeastOneLivingFlockThisFrame && Side.ScenarioFlags[SideScenarioFlag.OnlyDoesAIForFirstLivingFlock])
        return;
      // Set only after the check above, so on a side with OnlyDoesAIForFirstLivingFlock the first
      // flock to get here runs and later ones return; the flag is set even when AI is suppressed
      // next.
      Side.HasDoneAIForAtLeastOneLivingFlockThisFrame = true;

      if(Side.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI])
        return;

      //special case for races whacking another race
      if(!Side.ScenarioFlags[SideScenarioFlag.OnlyDoesAIForFirstLivingFlock] &&
          Side.Race.GetData().FlocksGoOnAttackIfFiredUpon && HasBeenFiredUpon && Behavior != FlockBehaviorType.Attacker) {
        // The Behavior != Attacker guard above means the race alert count rises once per switch,
        // not on every call.
        Behavior = FlockBehaviorType.Attacker;
        if(leadShip.Design.CreatedByRace != RaceType.None)
          Combat.RaceAlertedCounts[(int)leadShip.Design.CreatedByRace]++;
      }
      // Applied after the fired-upon switch, so a locked behavior always overrides it.
      if(leadShip.Design.TypeData.LockedToBehavior != FlockBehaviorType.None)
        Behavior = leadShip.Design.TypeData.LockedToBehavior;

      if(World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ReevaluateAIOrders: get current valid order");
      // Also removes invalid orders from the front of the queue.
      FlockOrder existingOrder = GetCurrentValidOrder();
      if(World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ReevaluateAIOrders: get current valid order");

      //do a similar spot check that works off the lead ship, NOT off the flock behavior type
      if(World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ReevaluateAIOrders: get effective ship ai type");
      // Can differ from Behavior, for example a restrained Attacker reads as None.
      FlockBehaviorType type2 = CalculateFlockBehavior();
      if(World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ReevaluateAIOrders: get effective ship ai type");

      if(Game.Instance.DebugOutputOn) debugAILog.Add(":switch=").Add(type2.ToString());
      if(World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ReevaluateAIOrders: ShipAIType." + type2);
      switch(type2) {
        // Centerpiece-capable leads, flocks with a valid order and flocks whose combat target
        // still exists are left alone; all others get an idle move so none sit still.
        case FlockBehaviorType.None:
          if(leadShip.Design.TypeData.MayBeCenterpiece) break;
          //want to ensure that none idle
          if(existingOrder != null) break;
          if(CombatTargetID >= 0 && Combat.GetShipByID(CombatTargetID) != null) break;
          Helper_GiveIdleMovementOrder();
          break;
        #region Attacker
        case FlockBehaviorType.Attacker:
          // An existing Attack order is kept; any other order, or none, triggers a search.
          bool needsNewTarget = existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Attack;
          if(!needsNewTarget) break;

          // Searches first with the swarm limits, then without them, and last falls back to the
          // player ship when the side is hostile to the player.
          FillPotentialTargets(leadShip, false);
          if(tempStatic_PotentialTargets.Count <= 0)
            FillPotentialTargets(leadShip, true);
          if(tempStatic_PotentialTargets.Count <= 0) {
            if(Side.GetIsHostileTowardsPlayer() && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null)
              tempStatic_PotentialTargets.Add(World.Instance.CurrentCombat.PlayerShip);
          }
          if(tempStatic_PotentialTargets.Count <= 0) {
            // With no target a flock that still has a non-attack order keeps it; only an empty
            // queue gets an idle move.
            if(existingOrder == null) Helper_GiveIdleMovementOrder();
          } else {
            // Next(0, Count) yields an index from 0 to Count-1, picking evenly among the
            // least-attacked candidates.
            Ship pickedTarget = tempStatic_PotentialTargets[World.Instance.CombatRandom.Next(0, tempStatic_PotentialTargets.Count)];
            tempStatic_PotentialTargets.Clear();
            ClearOrders();
            FlockOrder order = FlockOrder.Create_Attack(FlockOrderType.Attack, pickedTarget.PrimaryKeyID);
            // Counts are raised right away so flocks evaluated later this frame see the target as
            // more attacked.
            pickedTarget.AttackerFlockCount++;
            pickedTarget.Flock.AttackerFlockCount++;
            QueueOrder(order);
          }
        break;
        #endregion
        case FlockBehaviorType.Wanderer:
          // A fired-upon wanderer that is not locked to Wanderer turns Attacker here and picks a
          // target on a later call.
          if(HasBeenFiredUpon && leadShip.Design.TypeData.LockedToBehavior != FlockBehaviorType.Wanderer) { //wanderers react by going on the attack all by themselves!
            if(leadShip.Design.CreatedByRace != RaceType.None)
              Combat.RaceAlertedCounts[(int)leadShip.Design.CreatedByRace]++;
            Behavior = FlockBehaviorType.Attacker;
          } else {
            // Distance bounds are range/10 and range/2 from the lead. Example: range 3000 gives
            // 300 to 1500, or 600 to 3000 in a delivery scenario.
            int range = leadShip.Design.TypeData.AllowedDistanceFromFlagWhenWandering;
            if(Combat.Scenario.GetData().IsDeliveryStyleSmugglingRun) range *= 2; //widen for delivery scenarios
            if(existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Move) { //first see if we need a new order
              ClearOrders();
              ZenmevelPoint pickedPoint = leadShip.WorldLocation.GetRandomPointWithinDistance( World.Instance.CombatRandom, range/10, range/2 );
              // The random point is moved off other flocks' spots before it becomes the order.
              pickedPoint = Helper_DisplacePointToAvoidClumpingWithOtherFlocks(pickedPoint);
              FlockOrder order = FlockOrder.Create_Move(FlockOrderType.Move, pickedPoint);
              QueueOrder(order);
            }
          }
        break;
        #region Buddy
        case FlockBehaviorType.Buddy:
          // Three steps: drop a buddy that is gone, pick a new buddy if needed, then either attack
          // a threat near the buddy or move to its side.
          if(Game.Instance.DebugOutputOn) debugAILog.Add(":e1:"+AIRelatedShipID);

          //first, if we're buddying we need to double-check that our ally isn't dead
          if(AIRelatedShipID != -1) {
            Ship candidateBuddyShip = Combat.GetShipByID(AIRelatedShipID);
            // A buddy that has joined this flock counts as lost, as does one no longer in combat.
            if(candidateBuddyShip == null || candidateBuddyShip.Flock == this) {
              //dead or dead to us!
              if(Game.Instance.DebugOutputOn) debugAILog.Add(":e2");
              AIRelatedShipID = -1;
            }
          }
          if(AIRelatedShipID == -1) { //if we don't have a buddy, we need to grab one
            if(Game.Instance.DebugOutputOn) debugAILog.Add(":e3");

            // 999 is the starting tier; candidates are gathered only from the lowest
            // BuddyFlockCount seen so far. Example: ship counts 1, 0, 0 end with the two
            // zero-count ships as candidates.
            int leastlyBuddied = 999; //this is the lowest count value that anyone has (of a given criteria)
            tempStatic_PotentialTargets.Clear();

            // Such leads only ever consider the player ship, and only within MaxBuddySeekingRange
            // when that range is positive.
            if(leadShip.Design.TypeData.OnlyBuddyPlayerShip) {
              if(leadShip.Design.TypeData.MaxBuddySeekingRange > 0 &&
                  leadShip.GetDistanceTo(Combat.PlayerShip) > leadShip.Design.TypeData.MaxBuddySeekingRange) {
                //too far away, ignore it!
              } else
                tempStatic_PotentialTargets.Add(Combat.PlayerShip);
            } else {
              for(int flockIndex = 0; flockIndex < Side.Flocks.Count; flockIndex++) {
                Flock potentialFlagshipBuddyFlock = Side.Flocks[flockIndex];
                if(potentialFlagshipBuddyFlock == this) continue;

                Ship potentialFlagship = potentialFlagshipBuddyFlock.GetLeadShip();
                if(potentialFlagship == null) continue;

                if(potentialFlagship.Design.TypeData.NeverRenders || potentialFlagship.IsCompletelyHiddenAndDisabled) continue;
                // Only flocks whose lead is a guard target can be buddied.
                if(!potentialFlagship.AIGuardTarget) continue;
                if(leadShip.Design.TypeData.OnlyBuddyPlayerShip && potentialFlagship != Combat.PlayerShip) continue;
                if(leadShip.Design.TypeData.MaxBuddySeekingRange > 0 &&
                    leadShip.GetDistanceTo(potentialFlagship) > leadShip.Design.TypeData.MaxBuddySeekingRange) {
                  //too far away, ignore it!
                  continue;
                }

                // Every ship of an eligible flock is a candidate, not just its lead.
                for(int shipIndex = 0; shipIndex < potentialFlagshipBuddyFlock.Ships.Count; shipIndex++) {
                  Ship potentialBuddyShip = potentialFlagshipBuddyFlock.Ships[shipIndex];
                  if(potentialBuddyShip.BuddyFlockCount > leastlyBuddied) continue; //not the right tier
                  // Ships already buddied by three or more flocks are skipped.
                  if(potentialBuddyShip.BuddyFlockCount >= 3) continue; //someone else will get it, if not us!
                  // A lower count starts a new tier and throws away candidates from the higher
                  // one.
                  if(potentialBuddyShip.BuddyFlockCount < leastlyBuddied) {
                    leastlyBuddied = potentialBuddyShip.BuddyFlockCount;
                    tempStatic_PotentialTargets.Clear();
                  }
                  //add them
                  tempStatic_PotentialTargets.Add(potentialBuddyShip);
                }
              }
            }

            if(tempStatic_PotentialTargets.Count <= 0) {
              // With no candidate, sides that run only their first flock do nothing; other flocks
              // idle if they have no order and turn a stored Buddy into Attacker.
              if(!Side.ScenarioFlags[SideScenarioFlag.OnlyDoesAIForFirstLivingFlock]) {
                if(existingOrder == null) Helper_GiveIdleMovementOrder();
                if(Behavior == FlockBehaviorType.Buddy) Behavior = FlockBehaviorType.Attacker; //failsafe, attempts to keep flocks from doing nothing
              }
            } else {
              Ship pickedBuddyShip = tempStatic_PotentialTargets[World.Instance.CombatRandom.Next(0, tempStatic_PotentialTargets.Count)];
              tempStatic_PotentialTargets.Clear();
              AIRelatedShipID = pickedBuddyShip.PrimaryKeyID;
              // Both the ship and its flock are bumped at once so flocks evaluated later this
              // frame spread to other ships.
              pickedBuddyShip.Flock.BuddyFlockCount++;
              pickedBuddyShip.BuddyFlockCount++;
              ClearOrders();
              existingOrder = null; //this is done up here a second time so that the extra logic after will work correctly
            }
          }

          //need to do this here because of logic above, where we want to pick a buddy and get moving in one round
          if(AIRelatedShipID != -1) {
            Ship buddyShip = Combat.GetShipByID(AIRelatedShipID);
            if(buddyShip != null) {
              // Runs both right after a new buddy is picked and when an existing buddy's flock has
              // an empty queue.
              if(existingOrder == null) { //this test needs to be done as both this AND the above test, because there are TWO circumstances where we want this to run
                tempStatic_PotentialTargets.Clear();
                // Threats are lead ships of flocks hostile to the buddy's side that pass
                // Helper_GetShouldBuddyGoAfter and that the lead has a weapon eligible against.
                buddyShip.Side.DoForFlocksThatAreHostileToMe(delegate(Flock flock) {
                  Ship flockLead = flock.GetLeadShip();
                  if(!Helper_GetShouldBuddyGoAfter(leadShip, buddyShip, flockLead))
                    return;
                  if(!leadShip.GetHasAnyWeaponThatThisTargetPassesBasicEligibilityFor(flockLead))
                    return;
                  tempStatic_PotentialTargets.Add(flockLead);
                } );
                if(tempStatic_PotentialTargets.Count > 0) {
                  Ship pickedTarget = tempStatic_PotentialTargets[World.Instance.CombatRandom.Next(0, tempStatic_PotentialTargets.Count)];
                  tempStatic_PotentialTargets.Clear();
                  ClearOrders();
                  FlockOrder order = FlockOrder.Create_Attack(FlockOrderType.Attack, pickedTarget.PrimaryKeyID);
                  QueueOrder(order);
                  existingOrder = order;
                }
              }

              if(Game.Instance.DebugOutputOn) debugAILog.Add(":e4");
              // This reads the order including any attack queued above, so a fresh attack on a
              // threat is kept rather than replaced by the escort move.
              if(existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Move) {
                // An Attack order is kept only while its target still exists and still qualifies
                // as a threat to the buddy; otherwise the flock moves to a random point 90 to 110
                // from the buddy.
                bool needsToProtect = false;
                if(existingOrder != null && existingOrder.TypeData.Type == FlockOrderType.Attack) {
                  Ship targetShip = Combat.GetShipByID(existingOrder.RelatedShipID);
                  if(targetShip != null) {
                    needsToProtect = Helper_GetShouldBuddyGoAfter(leadShip, buddyShip, targetShip);
                  }
                }
                if(!needsToProtect) {
                  if(Game.Instance.DebugOutputOn) debugAILog.Add(":e7");

                  ZenmevelPoint buddyPoint = buddyShip.WorldLocation.ToZenmevelPoint();
                  ClearOrders();
                  FlockOrder order = FlockOrder.Create_Move(FlockOrderType.Move, 
                    buddyPoint.GetRandomPointWithinDistance( World.Instance.CombatRandom, 90, 110 ) );
                  QueueOrder(order);
                }
              }
            }
          }
          break;
        #endregion
        #region Constellation Patrol
        case FlockBehaviorType.PatrolConstellations:
          // A running Move order is left to finish; anything else triggers a new choice.
          bool needsNewOrder = existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Move;
          if(!needsNewOrder) break;

          Constellation currentlyAssignedConstellation = leadShip.GetAssignedConstellation();
          Constellation constellationWithLeastFlagships = null;
          // Each constellation's flagship count is lowered by one when it is the current
          // assignment, biasing the flock to stay. Ties replace the pick, so the last
          // constellation with the lowest adjusted count wins. Example: current A at 2, B at 1, C
          // at 1 give adjusted 1, 1, 1, and C is chosen.
          for(int i = 0; i < Combat.Constellations.Count; i++) {
            Constellation constellation = Combat.Constellations[i];
            if(constellationWithLeastFlagships != null && constellationWithLeastFlagships.AssignedFlagshipIDs.Count +
                (constellationWithLeastFlagships == currentlyAssignedConstellation ? -1 : 0) //we subtract one if this is the one we're currently assigned to, so as to encourage us to stay where we are
                < 
                constellation.AssignedFlagshipIDs.Count +
                (constellation == currentlyAssignedConstellation ? -1 : 0)
                )
              continue; //skip, not this one
            constellationWithLeastFlagships = constellation;
          }

          //and if our constellation is much better off than the other one... than we should just go to attacking
          if(currentlyAssignedConstellation == null ||
              (currentlyAssignedConstellation.AssignedFlagshipIDs.Count > constellationWithLeastFlagships.AssignedFlagshipIDs.Count 
                && currentlyAssignedConstellation.AssignedFlagshipIDs.Count > 1))
          { //head elsewhere
            leadShip.SwitchConstellationAssignmentTo(constellationWithLeastFlagships);
            ClearOrders();
            FlockOrder order = FlockOrder.Create_Move(FlockOrderType.Move, constellationWithLeastFlagships.CentralPoint);
            QueueOrder(order);
            if(Game.Instance.DebugOutputOn) debugAILog.Add(":c3");
          } else if(currentlyAssignedConstellation != null && currentlyAssignedConstellation.AssignedFlagshipIDs.Count > 2) { //we have plenty of guys
            // Only flagships still in combat and of this side's race count as friendly.
            int friendlyCount = 0;
            for(int i = 0; i < currentlyAssignedConstellation.AssignedFlagshipIDs.Count; i++) {
              Ship assignedFlagship = Combat.GetShipByID(currentlyAssignedConstellation.AssignedFlagshipIDs[i]);
              if(assignedFlagship == null) continue;
              if(assignedFlagship.Side.Race != Side.Race) continue;
              friendlyCount++;
            }
            // With more than two friendly flagships the flock drops its assignment and becomes a
            // permanent Attacker; orders are cleared and a target is picked on a later call.
            if(friendlyCount > 2)
            { //switch tactics
              leadShip.SwitchConstellationAssignmentTo(null);
              Behavior = FlockBehaviorType.Attacker;
              IsPermanentlyAggressive = true;
              ClearOrders();
            }
          }
          break;
        #endregion
        #region Stooge Around
        case FlockBehaviorType.StoogeAround:
          bool needsNewMove = existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Move;
          if(!needsNewMove) break;

          // A lead not deploying a squadron looks for the nearest friendly flagship flock that is
          // deploying one and buddies it, or turns Attacker when there is none.
          if(leadShip.GetSquadronBeingDeployed() == null) {
            //this is a roaming flagship that has no other things to stooge around.
            //lets instead find a friendly group to stooge ON
            List<Ship> list = tempStatic_PotentialTargets;
            list.Clear();
            Side.DoForFlocksThatAreFriendlyToMe(delegate(Flock flock) {
              if(flock == this) return;
              Ship at = flock.GetLeadShip();
              if(!at.Design.TypeData.IsFlagshipType) return;
              if(at.GetSquadronBeingDeployed() == null) return;
              list.Add(at);
              // WorkingInt is scratch space on the ship, overwritten by other branches, so it is
              // only meaningful until the sort below.
              at.WorkingInt = leadShip.GetDistanceTo(at); //slight hack to avoid creating a new class
            });
            if(list.Count > 0) {
              list.Sort(delegate(Ship Left, Ship Right) {
                return Left.WorkingInt.CompareTo(Right.WorkingInt);
              });
              Behavior = FlockBehaviorType.Buddy;
              AIRelatedShipID = list[0].PrimaryKeyID;
              list.Clear();
            } else {
              Behavior = FlockBehaviorType.Attacker;
            }
            break;
          }

          // Finds the nearest stooging point to the lead; ties keep the earlier index.
          int nearestMarkerIndex = -1;
          int nearestMarkerDistance = -1;
          for(int i = 0; i < Combat.RoamingFlagshipStoogingPoints.Count; i++) {
            int stoogeMarkerDistance = leadShip.WorldLocation.GetDistanceTo(Combat.RoamingFlagshipStoogingPoints[i]);
            if(nearestMarkerIndex != -1 && stoogeMarkerDistance >= nearestMarkerDistance) continue;
            nearestMarkerIndex = i;
            nearestMarkerDistance = stoogeMarkerDistance;
          }
          int nextMarkerIndex;
          // Moves to the point after the nearest, wrapping to the first. Example: 4 points with
          // the nearest at index 3 gives index 0.
          if(nearestMarkerIndex == Combat.RoamingFlagshipStoogingPoints.Count - 1)
            nextMarkerIndex = 0;
          else
            nextMarkerIndex = nearestMarkerIndex + 1;

          ClearOrders();
          FlockOrder nextMoveOrder = FlockOrder.Create_Move(FlockOrderType.Move, Combat.RoamingFlagshipStoogingPoints[nextMarkerIndex]);
          QueueOrder(nextMoveOrder);
        break;
        #endregion
        #region PerimeterGuard
        case FlockBehaviorType.PerimeterGuard:
          //we want to ensure that we're always the closest to the player
          //IF we are, we'll comfortingly hang out with the person closest to us that isn't us or the player
          //if we are not, we'll head to the player, then comfortingly hang out with the person closest to us, that isn't ourselves nor the player
          //yes it needs to be two different groups, otherwise there is edge cases that will cause bad AI behavior (which we've seen - specifically, you can flip-flop between constellations by swapping who is closest to the player)

          bool needsNewOrder4 = existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Move;
          if(!needsNewOrder4) break;

          // An unbuddied buddyable ship near the lead takes priority; the flock becomes Buddy and
          // orders come on a later call.
          Ship unbuddiedBuddyableShip = leadShip.GetNearestUnBuddiedBuddyable();
          if(unbuddiedBuddyableShip != null) {
            Behavior = FlockBehaviorType.Buddy;
            AIRelatedShipID = unbuddiedBuddyableShip.PrimaryKeyID;
            break;
          }

          List<Ship> potentialTargets = tempStatic_PotentialTargets;
          potentialTargets.Clear();
          // Gathers friendly non-player flocks whose lead may be a centerpiece, storing each
          // lead's distance to the player in WorkingInt for sorting.
          Side.DoForFlocksThatAreFriendlyToMe(delegate(Flock flock) {
            if(flock == this) return;
            Ship at = flock.GetLeadShip();
            if(!at.Design.TypeData.MayBeCenterpiece) return;
            if(flock.Side.SideType == CombatSideType.Player) return;
            potentialTargets.Add(at);
            at.WorkingInt = at.GetDistanceTo(Combat.PlayerShip); //slight hack to avoid creating a new class
          });
          // None found turns the flock Attacker, and exactly one is buddied directly.
          if(potentialTargets.Count <= 0) {
            Behavior = FlockBehaviorType.Attacker; //if all else fails go on the attack
            break;
          } else if(potentialTargets.Count == 1) {
            Behavior = FlockBehaviorType.Buddy;
            AIRelatedShipID = potentialTargets[0].PrimaryKeyID;
            potentialTargets.Clear();
            break;
          } else {
            potentialTargets.Sort(delegate(Ship Left, Ship Right) {
              return Left.WorkingInt.CompareTo(Right.WorkingInt);
            });
            // The cutoff is 1.5 times the gap between the two leads nearest the player.
            int distanceBetween = potentialTargets[0].GetDistanceTo(potentialTargets[1]);
            float distanceCutoffThreshold = distanceBetween * 1.5f;

            Ship shipClosestToPlayer = null;
            int shipClosestToPlayerDistance = 0;

            // Distances are measured from the lead nearest the player; the first candidate past
            // the cutoff is removed and the loop stops there. The nearest lead is at distance 0
            // from itself, so it is picked first. Example: A 0, B 400, C 2600 with cutoff 600
            // keeps A, checks B and drops C.
            for(int i = 0; i < potentialTargets.Count; i++) {
              Ship candidate = potentialTargets[i];
              int candidateDistance = candidate.GetDistanceTo(potentialTargets[0]);
              if(candidateDistance > distanceCutoffThreshold) {
                potentialTargets.RemoveAt(i);
                i--;
                break;
              }
              if(shipClosestToPlayer == null || shipClosestToPlayerDistance > candidateDistance) {
                shipClosestToPlayer = candidate;
                shipClosestToPlayerDistance = candidateDistance;
              }
            }

            // Sorting by PrimaryKeyID gives every flock the same order, so each one steps from the
            // same close ship to the same next ship.
            potentialTargets.Sort(delegate(Ship Left, Ship Right) {
              //ok, what we are doing here is putting everyone into a list, then picking from a controlled random seed
              //that is the same for all ships
              return Left.PrimaryKeyID.CompareTo(Right.PrimaryKeyID);
            });
            int indexOfCloseShip = potentialTargets.IndexOf(shipClosestToPlayer);

            int indexToLookFor;
            // Takes the ship after the close one in id order, wrapping to the first. Example: ids
            // B=3, A=7 with A close puts A last, so B is chosen.
            if(indexOfCloseShip >= potentialTargets.Count-1)
              indexToLookFor = 0;
            else
              indexToLookFor = indexOfCloseShip + 1;

            Ship buddyWithPlayerShip = potentialTargets[indexToLookFor];

            ClearOrders();
            FlockOrder moveOrder = FlockOrder.Create_Move(FlockOrderType.Move, buddyWithPlayerShip.WorldLocation.ToZenmevelPoint());
            QueueOrder(moveOrder);
            potentialTargets.Clear();
          }
          break;
        #endregion
        #region StayAwayFromPlayer
        case FlockBehaviorType.StayAwayFromThePlayer:
          bool needsNewMove2 = existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Move;
          if(!needsNewMove2) break;

          // The point lies on the line from the player through the lead, 2000 farther out.
          // Example: a lead 1500 from the player is sent to 3500 from the player in the same
          // direction.
          float angleToDegreesFromPlayer = Combat.PlayerShip.WorldLocation.GetAngleToDegrees(leadShip.WorldLocation);
          int distanceFromPlayer = Combat.PlayerShip.WorldLocation.GetDistanceTo(leadShip.WorldLocation);
          ZenmevelPoint pointTowardsAnyoneButPlayer = Combat.PlayerShip.WorldLocation.GetPointAtAngleAndDistance(angleToDegreesFromPlayer, distanceFromPlayer + 2000);
          FlockOrder flinchAwayOrder = FlockOrder.Create_Move(FlockOrderType.Move, pointTowardsAnyoneButPlayer);
          ClearOrders();
          QueueOrder(flinchAwayOrder);
          break;
        #endregion
        #region CowardlyFlight
        case FlockBehaviorType.CowardlyFlight:
          bool needsNewMove3 = existingOrder == null || existingOrder.TypeData.Type != FlockOrderType.Move;
          if(!needsNewMove3) break;

          // Averages the positions of every hostile ship; with none, the combat center stands in
          // as a single enemy so the division below never uses zero.
          int localEnemyCount = 0;
          Vector2 averageLocationOfAllEnemies = ZenmevelPoint.ZeroZeroPoint.ToVector2();
          Side.DoForShipsThatAreHostileToMe(delegate(Ship enemy) {
            averageLocationOfAllEnemies += enemy.WorldLocation;
            localEnemyCount++;
          });
          if(localEnemyCount <= 0) {
            averageLocationOfAllEnemies = Configuration.CombatCenter.ToVector2();
            localEnemyCount = 1;
          }
          averageLocationOfAllEnemies.x /= localEnemyCount;
          averageLocationOfAllEnemies.y /= localEnemyCount;
          // Flees 8000 from the lead along the direction from the enemy average through the lead.
          // Example: enemies at (0,0) and (1000,0) average to (500,0), so a lead at (500,500) runs
          // along +y.
          float awayAngleFromEnemies = averageLocationOfAllEnemies.GetAngleToDegrees(leadShip.WorldLocation);
          ZenmevelPoint fledPoint = leadShip.WorldLocation.GetPointAtAngleAndDistance(awayAngleFromEnemies, 8000);
          ClearOrders();
          FlockOrder fleeingOrder = FlockOrder.Create_Move(FlockOrderType.Move, fledPoint);
          QueueOrder(fleeingOrder);
          break;
        #endregion
      }
      if(World.DoProfilingLevel >= ProfilingLevel.BasicPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ReevaluateAIOrders: ShipAIType." + type2);
      if(Game.Instance.DebugOutputOn) debugAILog.Add(":end");
    }

    /// <summary>
    /// A threat qualifies only when it is within twice its own largest weapon range and within
    /// twice the protector's largest range of the protected ship. Example: ranges 500 and 300 give
    /// 1000 and 600, so it must be within 600.
    /// </summary>
    private static bool Helper_GetShouldBuddyGoAfter(Ship ShipDoingProtecting, Ship ShipBeingProtected, Ship PotentialThreat) {
      float distanceThreshold = PotentialThreat.GetLargestWeaponAttackRange() * 2;
      float distanceThreshold2 = ShipDoingProtecting.GetLargestWeaponAttackRange() * 2;
      int distanceToBuddy = PotentialThreat.GetDistanceTo(ShipBeingProtected);
      if(distanceToBuddy <= distanceThreshold2 && distanceToBuddy <= distanceThreshold)
        return true;
      return false;
    }
    /// <summary>
    /// Static scratch list shared by every flock and every AI branch. Each user clears it before
    /// filling and must read results before another fill, so one flock's candidates never leak into
    /// another's.
    /// </summary>
    private static readonly List<Ship> tempStatic_PotentialTargets = new List<Ship>();
    private static readonly ZenmevelRandomDrawBag<Ship> tempStatic_PotentialTargetsBag = new ZenmevelRandomDrawBag<Ship>();
    /// <summary>
    /// Fills the scratch list with the least-attacked ships in flocks hostile to this side. A
    /// hostile flock is skipped whole when its lead is not a valid weapon target, and ships after
    /// its lead count only when marked as attack targets. Without IgnoreThreshold a ship is dropped
    /// once attacked by 2 flocks, 4 for attack targets, with 2 more when both leads are flagships.
    /// Example: a lead with count 2 that is not an attack target is skipped, then included on the
    /// IgnoreThreshold pass.
    /// </summary>
    private void FillPotentialTargets(Ship leadShip, bool IgnoreThreshold) {
      tempStatic_PotentialTargets.Clear();
      List<Flock> flocksToLookFor = Side.GetFlocksIAmHostileTowards();
      int bestTargetsAssignedCount = 999;
      for(int flockIndex = 0; flockIndex < flocksToLookFor.Count; flockIndex++) {
        Flock flockToLookFor = flocksToLookFor[flockIndex];
        if(flockToLookFor == this) continue;
        if(IsHuntingPlayer && flockToLookFor.Side.SideType != CombatSideType.Player) continue;

        Ship leadShipToLookFor = flockToLookFor.GetLeadShip();
        if(leadShipToLookFor == null) continue;
        if(!leadShip.GetHasAnyWeaponThatThisTargetPassesBasicEligibilityFor(leadShipToLookFor))
          continue;

        for(int shipIndex = 0; shipIndex < flockToLookFor.Ships.Count; shipIndex++) {
          Ship shipToLookFor = flockToLookFor.Ships[shipIndex];
          if(shipIndex > 0 && !shipToLookFor.AIAttackTarget) continue;
          if(shipToLookFor.AttackerFlockCount > bestTargetsAssignedCount) continue; //not the right tier
          if(!IgnoreThreshold) {
            //restrain some people from swarming
            int attackerThreshold = shipToLookFor.AIAttackTarget ? 4 : 2;
            if(leadShip.Design.TypeData.IsFlagshipType && shipToLookFor.Design.TypeData.IsFlagshipType)
              attackerThreshold += 2;
            if(shipToLookFor.AttackerFlockCount >= attackerThreshold) continue;
          }
          if(shipToLookFor.AttackerFlockCount < bestTargetsAssignedCount) {
            bestTargetsAssignedCount = shipToLookFor.AttackerFlockCount;
            tempStatic_PotentialTargets.Clear();
          }
          //add them
          tempStatic_PotentialTargets.Add(shipToLookFor);
        }
      }
      // The list from the side is cleared after use.
      flocksToLookFor.Clear();
    }
    /// <summary>
    /// Always clears orders first, so a flagship flock ends with an empty queue rather than an idle
    /// move. Others head for the nearest friendly centerpiece, or their own spot when there is
    /// none, jittered by 100 when the formation keeps moving and then moved off other flocks. A
    /// lead that is itself the nearest centerpiece gets no order.
    /// </summary>
    private void Helper_GiveIdleMovementOrder() {
      Ship leadShip = GetLeadShip();
      ClearOrders(); //do not bother queueing these orders up--such a waste of time
      if(leadShip.Design.TypeData.IsFlagshipType) return; //if you are a flagship flock, DON'T idle, good grief that is the most boring tactic this game has
      Ship towardsWhichCenterpiece = leadShip.GetNearestFriendlyCenterpiece();
      if(towardsWhichCenterpiece != leadShip) {
        if(towardsWhichCenterpiece == null) towardsWhichCenterpiece = leadShip;
        ZenmevelPoint circleCenter = towardsWhichCenterpiece.WorldLocation.ToZenmevelPoint();
        if(GetShouldStayInMotion())
          circleCenter = Mat.GetRandomPointFromCircleCenter(World.Instance.CombatRandom, circleCenter, 100, 100);
        circleCenter = Helper_DisplacePointToAvoidClumpingWithOtherFlocks(circleCenter);
        FlockOrder order = FlockOrder.Create_Move(FlockOrderType.Move, circleCenter);
        QueueOrder(order);
      }
    }
    /// <summary>
    /// Adds a flagship exemption on top of the two-argument check.
    /// </summary>
    private bool Helper_GetIsPointTooCloseToOtherFlock(Vector2 Point) {
      Ship leadShip = GetLeadShip();
      if(leadShip == null) return false;
      if(leadShip.Design.TypeData.IsFlagshipType) return false;

      return Helper_GetIsPointTooCloseToOtherFlock(Point, null);
    }
    /// <summary>
    /// True when the point falls within 1200 (flagships) or 900 (others) of a friendly flock of the
    /// same flagship kind, measured to that flock's lead, its buddy point or buddy ship, and its
    /// current order's point or ship. Buddy flocks, exempt types, and hidden or never-rendered
    /// leads do not take part.
    /// </summary>
    private bool Helper_GetIsPointTooCloseToOtherFlock(Vector2 Point, Flock IgnoreThisFlock) {
      Ship leadShip = GetLeadShip();
      if(leadShip == null) return false;
      if(leadShip.Design.TypeData.IsSkippedForFlockProximityChecks) return false;
      if(CalculateFlockBehavior() == FlockBehaviorType.Buddy)
        return false; //allow buddies to cluster

      bool foundSomethingTooClose = false;

      Side.DoForFlocksThatAreFriendlyToMe(delegate(Flock flock) {
        // The delegate cannot stop the loop, so once a hit is found the remaining flocks return at
        // once.
        if(foundSomethingTooClose) return; //bail if it has at any point
        if(flock == this) return;
        if(flock == IgnoreThisFlock) return;

        Ship otherLeadShip = flock.GetLeadShip();
        if(otherLeadShip == null) return;
        if(otherLeadShip.Design.TypeData.NeverRenders || otherLeadShip.IsCompletelyHiddenAndDisabled) return;
        if(otherLeadShip.Design.TypeData.IsSkippedForFlockProximityChecks) return;

        if(otherLeadShip.Design.TypeData.IsFlagshipType != leadShip.Design.TypeData.IsFlagshipType) return;

        if(otherLeadShip.Design.TypeData.IsFlagshipType) {
          if(otherLeadShip.WorldLocation.GetDistanceTo(Point) <= 1200) { //3 squadrons
            foundSomethingTooClose = true;
            return;
          }
        } else {
          if(otherLeadShip.WorldLocation.GetDistanceTo(Point) <= 900) {
            foundSomethingTooClose = true;
            return;
          }
        }

        if(flock.CalculateFlockBehavior() == FlockBehaviorType.Buddy) {
          if(flock.AIRelatedPoint != ZenmevelPoint.ZeroZeroPoint) { //just to be safe
            if(flock.AIRelatedPoint.GetDistanceTo(Point) <= 900) {
              foundSomethingTooClose = true;
              return;
            }
          }
          if(flock.AIRelatedShipID != -1) { //just to be safe
            Ship buddyShip = Combat.GetShipByID(flock.AIRelatedShipID);
            if(buddyShip != null) {
              if(buddyShip.WorldLocation.GetDistanceTo(Point) <= 900) { //larger than the standard 200 squadron size
                foundSomethingTooClose = true;
                return;
              }
            }
          }
        }
        // Also prunes the other flock's queue as a side effect.
        FlockOrder order = flock.GetCurrentValidOrder();
        if(order != null) {
          if(order.RelatedPoint != ZenmevelPoint.ZeroZeroPoint) {
            if(otherLeadShip.Design.TypeData.IsFlagshipType) {
              if(order.RelatedPoint.GetDistanceTo(Point) <= 1200) { //3 squadrons
                foundSomethingTooClose = true;
                return;
              }
            } else {
              if(order.RelatedPoint.GetDistanceTo(Point) <= 900) {
                foundSomethingTooClose = true;
                return;
              }
            }
          }
          if(order.RelatedShipID != -1) {
            Ship relatedShip = Combat.GetShipByID(order.RelatedShipID);
            if(otherLeadShip.Design.TypeData.IsFlagshipType) {
              if(relatedShip != null && relatedShip.WorldLocation.GetDistanceTo(Point) <= 1200) { //larger than the standard 102 squadron size
                foundSomethingTooClose = true;
                return;
              }
            } else {
              if(relatedShip != null && relatedShip.WorldLocation.GetDistanceTo(Point) <= 900) { //larger than the standard 102 squadron size
                foundSomethingTooClose = true;
                return;
              }
            }
          }
        }
      });

      return foundSomethingTooClose;
    }
    /// <summary>
    /// Buddy flocks and empty flocks keep the point unchanged. Otherwise random points around the
    /// original are tried until one passes, with the radius growing by 100 every ten misses:
    /// samples 1-9 at 100, 10-19 at 200, and so on.
    /// </summary>
    private ZenmevelPoint Helper_DisplacePointToAvoidClumpingWithOtherFlocks(ZenmevelPoint Point) {
      Ship leadShip = GetLeadShip();
      if(leadShip == null) return Point;

      if(CalculateFlockBehavior() == FlockBehaviorType.Buddy) return Point;
      
      ZenmevelPoint lastPointChecked = Point;
      int currentCircleRadius = 100;
      int currentCircleCountdown = 10;
      while(Helper_GetIsPointTooCloseToOtherFlock(lastPointChecked.ToVector2())) {
        currentCircleCountdown--;
        if(currentCircleCountdown <= 0) {
          currentCircleCountdown = 10;
          currentCircleRadius += 100;
        }
        lastPointChecked = Point.GetRandomPointWithinDistance(World.Instance.CombatRandom, currentCircleRadius, currentCircleRadius);
      }

      return lastPointChecked;
    }
    /// <summary>
    /// Counts Move orders across the whole queue, including invalid ones not yet pruned.
    /// </summary>
    public int GetCountOfMovementOrders() {
      int result = 0;
      for(int i = 0; i < QueuedOrders.Count; i++) {
        FlockOrder order = QueuedOrders[i];
        if(order.TypeData.Type == FlockOrderType.Move) result++;
      }
      return result;
    }
    /// <summary>
    /// Removes invalid orders from the front until a valid one is found and returns it, or null
    /// when the queue empties; later invalid orders stay until they reach the front.
    /// </summary>
    public FlockOrder GetCurrentValidOrder() {
      for(int i = 0; i < QueuedOrders.Count; i++) {
        FlockOrder order = QueuedOrders[i];
        if(!order.GetIsValid(this)) {
          //remove this one
          QueuedOrders.RemoveAt(i);
          i--;
          continue;
        }
        return order;
      }
      return null;
    }
    /// <summary>
    /// Appends to the end; since only the first valid order is acted on, callers clear the queue
    /// first to make a new order take effect at once.
    /// </summary>
    public void QueueOrder(FlockOrder order) {
      // Logs only in developer mode with debug output and this log type on, and only for the flock
      // of the ship under the cursor.
      bool needsLog = Game.Instance.IsDeveloperMode &&
                      Game.Instance.DebugOutputOn &&
                      Configuration.GetShouldLog(LoggingType.FlockOrdersGiven) &&
                      Game.Instance.ShipBeingHoveredOver != null && this == Game.Instance.ShipBeingHoveredOver.Flock;
      if(needsLog) {
        LoggingBuffer.Clear();
        LoggingBuffer.Add("* Queuing Order")
                     .Add(Environment.NewLine).Add("Type : ").Add(order.TypeData.Type.ToString())
                     .Add(Environment.NewLine).Add("RelatedShipID : ").Add(order.RelatedShipID);
        if(order.RelatedShipID >= 0) {
          Ship ship = Combat.GetShipByID(order.RelatedShipID);
          if(ship == null) LoggingBuffer.Add(":null");
          else LoggingBuffer.Add(":").Add(ship.Design.TypeData.Type.ToString()).Add(":").Add(ship.PrimaryKeyID)
                            .Add(":").Add(ship.Side.Race.ToString());
        }
        LoggingBuffer.Add(Environment.NewLine).Add("RelatedPoint : ").Add(order.RelatedPoint.ToString())
                     .Add(Environment.NewLine).Add("Stack Trace:").Add(Environment.NewLine).Add(Environment.StackTrace);
        ZenmevelDebugging.ZenmevelDebugLog(LoggingBuffer.ToString(), Verbosity.Silent); //used here for the robust logging to file
        LoggingBuffer.Clear();
      }
      QueuedOrders.Add(order);
    }
    public void ClearOrders() { 
      QueuedOrders.Clear();
    }
    /// <summary>
    /// Precedence: an empty flock is None, then the lead's locked behavior, then fleeing the
    /// player, then the stored Behavior, with Attacker read as None while a non-player side still
    /// restrains attackers.
    /// </summary>
    public FlockBehaviorType CalculateFlockBehavior() {
      Ship ship = GetLeadShip();
      if(ship == null) return FlockBehaviorType.None;
      FlockBehaviorType aiType = FlockBehaviorType.None;

      if(ship.Design.TypeData.LockedToBehavior != FlockBehaviorType.None)
        return ship.Design.TypeData.LockedToBehavior;

      if(ship.Design.TypeData.ShouldAlwaysFleePlayer) return FlockBehaviorType.StayAwayFromThePlayer;

      if(ship.Design.TypeData.IsPowerup) {
        aiType = Behavior; //most can not change behavior once locked to powerup
      } else {
        aiType = Behavior;
        if(aiType == FlockBehaviorType.Attacker) {
          if(Side.AIStillRestrainingAttackers && Side.SideType != CombatSideType.Player) //players get to indulge their chaotic ways
            aiType = FlockBehaviorType.None;
        }
      }

      return aiType;
    }
    public delegate void ProcessorDelegate(Flock Item);
    /// <summary>
    /// Walks the live list by index, so the processor should not add or remove ships.
    /// </summary>
    public void DoForShips(Ship.ProcessorDelegate Processor) {
      for(int i = 0; i < Ships.Count; i++)
        Processor(Ships[i]); } 

    /// <summary>
    /// True only for non-flagship flocks in Orbiting, FollowTheLeader or Ring formation.
    /// </summary>
    public bool GetShouldStayInMotion() {
      if(Ships.Count <= 0) return false; //wandering is pointless here
      Ship leadShip = Ships[0];
      if(leadShip == null) return false;

      if(leadShip.Design.TypeData.IsFlagshipType) return false;
      switch(Formation) {
        case FlockFormationType.Orbiting:
        case FlockFormationType.FollowTheLeader:
        case FlockFormationType.Ring:
          return true;
      }
      return false;
    }
    /// <summary>
    /// True only for non-flagship flocks in Ring formation.
    /// </summary>
    public bool GetMoveOrdersAreNeverInvalidatedByProximity() {
      Ship leadShip = GetLeadShip();
      if(leadShip == null) return false;
      if(leadShip.Design.TypeData.IsFlagshipType) return false;
      
      if(Formation == FlockFormationType.Ring) return true;

      return false;
    }
    
    /// <summary>
    /// Tallies are bumped onto other flocks' ships, so every flock must be cleared before any flock
    /// runs ProcessIntoPerFrameFlockCounts, or counts carry over between frames.
    /// </summary>
    public void ClearPerFrameFlockCounts() {
      BuddyFlockCount = 0;
      AttackerFlockCount = 0;
      for(int i = 0; i < Ships.Count; i++) {
        Ship ship = Ships[i];
        ship.BuddyFlockCount = 0;
        ship.AttackerFlockCount = 0;
      }
    }
    /// <summary>
    /// Counts down each ship's attack offset timer, then adds this flock's buddy or attack target
    /// to that ship's and its flock's tallies.
    /// </summary>
    public void ProcessIntoPerFrameFlockCounts(float EffectiveDeltaTime) {
      Ship leadShip = GetLeadShip();
      if(leadShip == null) return;
      if(leadShip.Design.TypeData.UsesAttackTargetOffset) {
        DoForShips(delegate(Ship ship) {
          if(ship.TimeUntilNextAttackTargetOffset > 0) ship.TimeUntilNextAttackTargetOffset -= EffectiveDeltaTime;
          else {
            // Offsets are rerolled every ten seconds of effective time.
            ship.TimeUntilNextAttackTargetOffset = 10; //adjust slightly every ten seconds
            // Places the offset inside the lead's shortest weapon range. Example: range 800 gives
            // 600; range 250 gives 50, raised to 100.
            int distance = leadShip.GetSmallestWeaponAttackRange() - 200; //slightly inside
            if(distance < 100) distance = 100; //avoid this happening for really, really bad weapons
            // Uses PermanentRandom, not CombatRandom, with a whole-degree angle from 0 to 359.
            ship.AttackTargetOffset = Mat.GetPointFromCircleCenterD( ZenmevelPoint.ZeroZeroPoint, distance, Configuration.PermanentRandom.Next(0, 360) );
          }
        });
      }

      // Reads the stored Behavior rather than the effective one, so a Buddy flock counts toward
      // its buddy even while restrained.
      if(Behavior == FlockBehaviorType.Buddy) {
        if(AIRelatedShipID != -1) {
          Ship destShip = Combat.GetShipByID(AIRelatedShipID);
          if(destShip != null) {
            destShip.BuddyFlockCount++;
            destShip.Flock.BuddyFlockCount++;
          }
        }
      } else {
        // Also prunes invalid orders from the front of the queue.
        FlockOrder existingOrder = GetCurrentValidOrder();
        if(existingOrder != null && existingOrder.TypeData.Type == FlockOrderType.Attack) {
          Ship relatedShip = Combat.GetShipByID(existingOrder.RelatedShipID);
          if(relatedShip != null) {
            relatedShip.AttackerFlockCount++;
            relatedShip.Flock.AttackerFlockCount++;
          }
        }
      }
    }
  }
