/*
 * Models one projectile or beam in a combat encounter. Create or DeserializeFrom builds it,
 * DoShotStepLogic advances it each simulation step and returns true when the caller should drop
 * it, RenderShot draws it, and DoOnRemovalLogic detaches it from spatial partitions. A step moves
 * the shot along one of three paths: a sine wave along a fixed line, an attached Bullet's own
 * logic, or turn-limited homing with an intercept lead. It then tests the shot against ships,
 * other shots and debris in the partitions it occupies, applying damage through DoHitLogic or
 * DoAOEDetonation. Looks and collision radius come from the shot's own TypeData, while range,
 * lifetime, area of effect and special rules come from Origin.TypeData of the firing system.
 * Location changes go through SetWorldLocation so that partition membership tracks the position,
 * and SerializeTo and DeserializeFrom share one field order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Shot
{
    /// <summary>
    /// Per-type data for this shot, fetched once in the constructor. It supplies images, animators,
    /// CollisionRadius, beam width and turn rate. Range, lifetime and hit rules are read from
    /// Origin.TypeData instead.
    /// </summary>
    public ShotTypeData TypeData;
    /// <summary>
    /// SetWorldLocation also refreshes PartitionsIAmCurrentlyWithin. A direct write leaves that
    /// list describing the old spot, so the collision loops in DoShotStepLogic would search the
    /// wrong partitions.
    /// </summary>
    public Vector2 neverWriteDirectly_worldLocation; //always use SetWorldLocation() and WorldLocation instead

    /// <summary>
    /// The firing system. DoShotStepLogic, CheckForCollision and DoHitLogic read Origin.TypeData
    /// and Origin.ParentShip without checking for null, so a shot that is being stepped needs both
    /// set.
    /// </summary>
    public ShipSystem Origin;
    /// <summary>
    /// While RemainingDelayUntilEntersSim is positive, the shot is pinned to the parent ship's
    /// location plus this offset, so it rides along with the ship before launch.
    /// </summary>
    public ZenmevelPoint OriginOffsetFromCenter;

    /// <summary>
    /// Can be cleared during a step, when the target is destroyed, no longer hostile, or cloaked
    /// against a system that cannot fire at cloaked targets. It can then be replaced through
    /// Origin.FindTarget.
    /// </summary>
    public Ship Target;
    /// <summary>
    /// Added to the target's position to form the aim point used for homing, for the snap-to-target
    /// shortcut and in GetAngleTo. Collision tests still use the ship's own location.
    /// </summary>
    public ZenmevelPoint TargetOffsetFromCenter;

    /// <summary>
    /// Damage handed to Target.TakeDamage in DoHitLogic, unless the system does shield-ram logic
    /// instead.
    /// </summary>
    public int AttackPower;
    /// <summary>
    /// Seconds before the shot is released. While positive, RenderShot draws nothing and each step
    /// uses up part of the delay before any other movement.
    /// </summary>
    public float RemainingDelayUntilEntersSim;

    /// <summary>
    /// These four fields are written and read by serialization here. Of them, only
    /// HasDisplayedResult is changed in this class, set after a direct hit or an area detonation.
    /// </summary>
    public int ToHitChance;
    public bool HasRolledToHit;
    public bool HasMissed;
    public bool HasDisplayedResult;
    /// <summary>
    /// Velocity in world units per second. Intercepting shots read it as the target velocity when
    /// they compute a lead course.
    /// </summary>
    public Vector2 CurrentVector;
    /// <summary>
    /// Set by another shot's interception or by a ShotsDestroyOtherShots pass. This shot's next
    /// step then drops debris and asks to be removed.
    /// </summary>
    public bool HasBeenIntercepted;

    /// <summary>
    /// Seconds since launch. It is checked against Origin.TypeData.TimeToLive, against the 0.5
    /// second life of insta-fire shots and against the burst delay, and it sets the phase and
    /// distance of the sine path.
    /// </summary>
    public float TimeAlive;
    /// <summary>
    /// A negative value means no heading has been chosen yet, so homing takes the direct angle on
    /// its first move. Serialization stores it as a float.
    /// </summary>
    public double CurrentAngleRadians = -1; //uses the radians system
    /// <summary>
    /// Radians added to the heading once TimeAlive reaches Origin.TypeData.TimeUntilBurstPattern,
    /// then reset to 0. Zero means no burst is pending.
    /// </summary>
    public float LatentBurstAngle;
    /// <summary>
    /// Amplitude of the sideways swing on the sine path, in world units.
    /// </summary>
    public float SineMagnitude;
    /// <summary>
    /// Start and end of the straight line the sine path follows. Position is computed from
    /// Sine_OriginPoint plus distance along this line.
    /// </summary>
    public ZenmevelPoint Sine_OriginPoint;
    public ZenmevelPoint Sine_TargetPoint;

    /// <summary>
    /// Reduced by distance moved on the sine and homing paths. It ends the shot only while
    /// Origin.TypeData.RangeToLiveMultiplier is not negative.
    /// </summary>
    public float RangeToLive; //how long until this shot gets deleted upon reaching its farpoint limit?
    /// <summary>
    /// Ships already struck by a pass-through shot, so they are not struck again. A target in this
    /// list also skips the snap-to-target shortcut.
    /// </summary>
    public readonly List<int> ShipIDsAlreadyHit = new List<int>();
    /// <summary>
    /// Set only for systems with ShotSticksForSeconds &gt; 0. While positive, the shot is moved
    /// onto its target each step, and CheckForCollision tests only that target.
    /// </summary>
    public float SecondsStuckToTarget;

    /// <summary>
    /// Debris collisions are skipped while this is above zero. Each movement path subtracts the
    /// distance it moved.
    /// </summary>
    public float RangeToNotCollideWithDebris;
    /// <summary>
    /// Passed to Origin.GetBeamEndpoints to place an insta-fire beam.
    /// </summary>
    public float BeamAngleDegrees;

    /// <summary>
    /// When set, and the system has no sine magnitude, this object's DoShotStep runs each step. The
    /// shot then moves SpecialBulletLogicSpeed units per second along CurrentAngleRadians.
    /// </summary>
    public Bullet SpecialBulletLogic;
    public float SpecialBulletLogicSpeed;

    /// <summary>
    /// A per-shot copy that starts on a random frame, so shots fired together do not animate in
    /// lockstep. When present, its image replaces the single side image.
    /// </summary>
    public OtherAnimator Animator;

    /// <summary>
    /// Accumulates step time, and a new trail point is pushed each time it passes 0.33 seconds.
    /// </summary>
    public float TimeSinceLastPointLogged = 0;
	/// <summary>
	/// Index 0 holds the newest point. A point at exactly (0,0) counts as an empty slot and is
	/// skipped by RenderShot, which is the case for a new shot.
	/// </summary>
	public Vector2[] LastPoints = new Vector2[3];
    //When was the last time I got a point stored in LastPoints? We show a 3-point after-image on ourselves
    #region properties ignoring serialization
    #region non-sim display specific
    public double DisplayAngleRadians = -1; //this is only for the rendering code to use, never ask for it from anywhere else
    public bool WasFiredThisTurnNonSim = true;
    #endregion
    #region partitioning
    /// <summary>
    /// Filled by PartitionedSpace.UpdatePartitioningFor whenever SetWorldLocation moves the shot.
    /// Ship and debris collision loops look only inside these partitions, and DoOnRemovalLogic
    /// empties the list.
    /// </summary>
    public List<PartitionedSpace.Partition> PartitionsIAmCurrentlyWithin = new List<PartitionedSpace.Partition>();
    #endregion
    #endregion

    /// <summary>
    /// Looked up fresh on every access, and it may be null. DeserializeFrom checks for null before
    /// resolving ship IDs.
    /// </summary>
    private static CombatEncounter Combat { get { return World.Instance.CurrentCombat; } }
    /// <summary>
    /// Static, so all shots share one cycle of 0, 1, 2. Consecutive floating texts get staggered
    /// heights no matter which shot showed them.
    /// </summary>
    private static int NextResultFloatsTypeIndex = 0;

    /// <summary>
    /// A snapshot of the position, retaken every 0.01 seconds of step time. The display angle of
    /// non-homing shots is the direction from this point to the current one.
    /// </summary>
    private Vector2 oldWorldLocation = new Vector2();
    private float timeSinceSetOldWorldLocation = 0.0f;

    /// <summary>
    /// Loads type data and preloads images only. The animator is picked afterwards by Create or
    /// DeserializeFrom, depending on side.
    /// </summary>
    private Shot(ShotType Type)
    {
        TypeData = Type.GetData();
        PreloadAllImages();
    }

    /// <summary>
    /// A null side is treated like a hostile one. Example: Create(type, null) takes
    /// AnimatorToCopy_Enemy, and if that is null the shot has no animator and RenderShot falls back
    /// to the single images.
    /// </summary>
    public static Shot Create(ShotType Type, CombatSide Side)
    {
        Shot Shot = new Shot(Type);

        if (Side == null || Side.GetIsHostileTowardsPlayer())
        {
            if (Shot.TypeData.AnimatorToCopy_Enemy != null)
                Shot.Animator = Shot.TypeData.AnimatorToCopy_Enemy.CreateCopyStartingOnRandomFrame();
        }
        else
        {
            if (Shot.TypeData.AnimatorToCopy_Friend != null)
                Shot.Animator = Shot.TypeData.AnimatorToCopy_Friend.CreateCopyStartingOnRandomFrame();
        }
        return Shot;
    }

    /// <summary>
    /// DeserializeFrom reads these values back in exactly this order and with matching types.
    /// Adding, removing or reordering an item here needs the same change there, with a version
    /// check so older saves still load.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        // The type goes first so the reader can construct the shot before reading anything else.
        Buffer.AddItem((int)TypeData.Type)
            .AddItem(WorldLocation.x)
            .AddItem(WorldLocation.y)
            .AddItem(AttackPower)
            .AddItem(RemainingDelayUntilEntersSim)

            .AddItem(ToHitChance)
            .AddItem(HasRolledToHit)
            .AddItem(HasMissed)
            .AddItem(HasDisplayedResult)

            .AddItem(TargetOffsetFromCenter.X)
            .AddItem(TargetOffsetFromCenter.Y)
            .AddItem(OriginOffsetFromCenter.X)
            .AddItem(OriginOffsetFromCenter.Y)
            .AddItem((float)CurrentAngleRadians)
            .AddItem(CurrentVector.x)
            .AddItem(CurrentVector.y)
            .AddItem(HasBeenIntercepted)

            .AddItem(TimeAlive)
            .AddItem(LatentBurstAngle)
            .AddItem(SineMagnitude)
            .AddItem(Sine_OriginPoint.X)
            .AddItem(Sine_OriginPoint.Y)
            .AddItem(Sine_TargetPoint.X)
            .AddItem(Sine_TargetPoint.Y)

            .AddItem(RangeToLive)

            .AddItem(SecondsStuckToTarget)
            .AddItem(RangeToNotCollideWithDebris)
            .AddItem(BeamAngleDegrees)

            .AddItem(TimeSinceLastPointLogged)
            .AddItem(LastPoints[0].x)
            .AddItem(LastPoints[0].y)
            .AddItem(LastPoints[1].x)
            .AddItem(LastPoints[1].y)
            .AddItem(LastPoints[2].x)
            .AddItem(LastPoints[2].y)
            ;

        // Ships are stored as a presence flag plus PrimaryKeyID, not as references. On load the ID
        // is resolved through Combat.GetShipByID.
        Buffer.AddItem(Target != null);
        if (Target != null)
            Buffer.AddItem(Target.PrimaryKeyID);
        // Origin is stored as its parent ship's ID plus its position in that ship's Systems list,
        // because a system is found on load by index within its ship.
        Buffer.AddItem(Origin != null && Origin.ParentShip != null);
        if (Origin != null && Origin.ParentShip != null)
        {
            Buffer.AddItem(Origin.ParentShip.PrimaryKeyID);
            // IndexOf gives -1 when Origin is not in the list, and DeserializeFrom ignores a
            // negative index, leaving Origin null.
            Buffer.AddItem(Origin.ParentShip.Systems.IndexOf(Origin));
        }

        // Count prefix, so the reader knows how many IDs follow.
        Buffer.AddItem(ShipIDsAlreadyHit.Count);
        for (int Index = 0; Index < ShipIDsAlreadyHit.Count; Index++)
            Buffer.AddItem(ShipIDsAlreadyHit[Index]);

        // Presence flag, then the bullet's own serialized data, then the speed.
        // Bullet.DeserializeFrom must consume exactly what Bullet.SerializeTo wrote, or every
        // later read shifts.
        Buffer.AddItem(SpecialBulletLogic != null);
        if (SpecialBulletLogic != null)
        {
            SpecialBulletLogic.SerializeTo(Buffer, IsForSendingOverNetwork);
            Buffer.AddItem(SpecialBulletLogicSpeed);
        }
    }

    /// <summary>
    /// Reads what SerializeTo wrote. Fields added in later world versions are read only when
    /// DeserializingWorldVersion is at least the matching version.
    /// </summary>
    public static Shot DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        // The type integer is present in every version and is always consumed. Saves older than
        // ShotsHaveTypes then get BulletSingle in place of it.
        ShotType Type = (ShotType)InputBuffer.ReadInt32();
        if (DeserializingWorldVersion < WorldSerializationVersion.ShotsHaveTypes)
            Type = ShotType.BulletSingle;
        Shot shot = new Shot(Type);

        // C# evaluates arguments left to right, so the x value is read before y, matching the
        // write order.
        shot.SetWorldLocation(InputBuffer.ReadFloat(), InputBuffer.ReadFloat());
        shot.AttackPower = InputBuffer.ReadInt32();
        shot.RemainingDelayUntilEntersSim = InputBuffer.ReadFloat();

        shot.ToHitChance = InputBuffer.ReadInt32();
        shot.HasRolledToHit = InputBuffer.ReadBool();
        shot.HasMissed = InputBuffer.ReadBool();
        shot.HasDisplayedResult = InputBuffer.ReadBool();

        shot.TargetOffsetFromCenter.X = InputBuffer.ReadInt32();
        shot.TargetOffsetFromCenter.Y = InputBuffer.ReadInt32();
        shot.OriginOffsetFromCenter.X = InputBuffer.ReadInt32();
        shot.OriginOffsetFromCenter.Y = InputBuffer.ReadInt32();
        // Saved as a float, so the -1 "no heading" value survives the round trip.
        shot.CurrentAngleRadians = InputBuffer.ReadFloat();
        // Seeded from the loaded heading so the first frame after loading faces the right way
        // before any step runs.
        shot.DisplayAngleRadians = (float)shot.CurrentAngleRadians;
        shot.CurrentVector.x = InputBuffer.ReadFloat();
        shot.CurrentVector.y = InputBuffer.ReadFloat();
        shot.HasBeenIntercepted = InputBuffer.ReadBool();

        shot.TimeAlive = InputBuffer.ReadFloat();
        shot.LatentBurstAngle = InputBuffer.ReadFloat();
        shot.SineMagnitude = InputBuffer.ReadFloat();
        shot.Sine_OriginPoint.X = InputBuffer.ReadInt32();
        shot.Sine_OriginPoint.Y = InputBuffer.ReadInt32();
        shot.Sine_TargetPoint.X = InputBuffer.ReadInt32();
        shot.Sine_TargetPoint.Y = InputBuffer.ReadInt32();

        shot.RangeToLive = InputBuffer.ReadFloat();

        shot.SecondsStuckToTarget = InputBuffer.ReadFloat();

        shot.RangeToNotCollideWithDebris = InputBuffer.ReadFloat();
        shot.BeamAngleDegrees = InputBuffer.ReadFloat();

        // Saves older than SignificantlyBalancedShots carry no trail. LastPoints stays all (0,0),
        // which RenderShot treats as empty.
        if (DeserializingWorldVersion >= WorldSerializationVersion.SignificantlyBalancedShots)
        {
            shot.TimeSinceLastPointLogged = InputBuffer.ReadFloat();
			shot.LastPoints[0].x = InputBuffer.ReadFloat();
			shot.LastPoints[0].y = InputBuffer.ReadFloat();
			shot.LastPoints[1].x = InputBuffer.ReadFloat();
			shot.LastPoints[1].y = InputBuffer.ReadFloat();
			shot.LastPoints[2].x = InputBuffer.ReadFloat();
			shot.LastPoints[2].y = InputBuffer.ReadFloat();
        }

        // The flag is read even when the ID cannot be resolved, so the read position stays
        // aligned. With no current combat, Target stays null.
        if (InputBuffer.ReadBool())
        {
            int TargetID = InputBuffer.ReadInt32();
            if (TargetID >= 0 && Combat != null)
                shot.Target = Combat.GetShipByID(TargetID);
        }
        // Both the ID and the index are always consumed when the flag is set. Origin is assigned
        // only when both are non-negative and the parent ship is found.
        if (InputBuffer.ReadBool())
        {
            int OriginParentID = InputBuffer.ReadInt32();
            int OriginIndex = InputBuffer.ReadInt32();
            if (OriginParentID >= 0 && OriginIndex >= 0 && Combat != null)
            {
                Ship ParentShip = Combat.GetShipByID(OriginParentID);
                if (ParentShip != null)
                    shot.Origin = ParentShip.GetSystemByIndex(OriginIndex);
            }
        }

        // Each stored ID is added back in its saved order.
        int AlreadyHitCount = InputBuffer.ReadInt32();
        for (int Index = 0; Index < AlreadyHitCount; Index++)
            shot.ShipIDsAlreadyHit.Add(InputBuffer.ReadInt32());

        // Saves older than SpecialBulletLogicSeparate have no bullet block at all, not even the
        // presence flag.
        if (DeserializingWorldVersion >= WorldSerializationVersion.SpecialBulletLogicSeparate)
        {
            if (InputBuffer.ReadBool())
            {
                shot.SpecialBulletLogic = Bullet.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
                shot.SpecialBulletLogicSpeed = InputBuffer.ReadFloat();
            }
        }

        // The side is not serialized, so it is rebuilt from Origin's parent ship. Any missing link
        // (origin, parent or side) picks the enemy animator, matching Create with a null side.
        if (shot.Origin == null || shot.Origin.ParentShip == null || shot.Origin.ParentShip.Side == null || shot.Origin.ParentShip.Side.GetIsHostileTowardsPlayer())
        {
            if (shot.TypeData.AnimatorToCopy_Enemy != null)
                shot.Animator = shot.TypeData.AnimatorToCopy_Enemy.CreateCopyStartingOnRandomFrame();
        }
        else
        {
            if (shot.TypeData.AnimatorToCopy_Friend != null)
                shot.Animator = shot.TypeData.AnimatorToCopy_Friend.CreateCopyStartingOnRandomFrame();
        }

        return shot;
    }

    /// <summary>
    /// Defaults to enemy. A shot counts as friendly only when its parent ship's side is not hostile
    /// towards the player.
    /// </summary>
    public bool GetIsEnemyShot()
    {
        bool EnemyShot = true;
        if (Origin != null && Origin.ParentShip != null && !Origin.ParentShip.Side.GetIsHostileTowardsPlayer())
            EnemyShot = false;
        return EnemyShot;
    }
    
    public void PreloadAllImages()
    {
        this.TypeData.PreloadAllImages();
    }

    /// <summary>
    /// Draws nothing while the shot is still delayed. Otherwise it draws either a beam between the
    /// origin's endpoints (insta-fire types) or a rotated sprite at WorldLocation, with optional
    /// dimming and an enemy trail first.
    /// </summary>
    public void RenderShot( UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow )
    {
        if (RemainingDelayUntilEntersSim > 0)
            return; //do not draw it

        Color Diffuse = ColorMath.White;
        bool EnemyShot = this.GetIsEnemyShot();

        // The animator's current frame takes priority over the side-specific single image. With
        // neither available nothing is drawn.
        IGameImage Image = EnemyShot ? TypeData.SingleImage_Enemy : TypeData.SingleImage_Friend;
        if (this.Animator != null)
            Image = this.Animator.Image;

        if (Image == null)
            return;

        // Shots grow slightly when zoomed out so they stay visible. Example: Zoom 0.5 gives 1 +
        // 0.5 = 1.5, and the test value 1.5 × 0.5 = 0.75 is not above 1, so the sprite is drawn at
        // 1.5.
        float effectiveScale = 1.0f;

        //if we're zoomed out a lot, then offset the scale by our zoom level a bit
        if (Game.Instance.Zoom < 1)
        {
            //At full zoom out, add this much effective scale
            effectiveScale += ((1.0f - Game.Instance.Zoom) * 1.0f);

            //cap it at 1.0f * zoom; once that stops being true, don't bother
            float testPointForCappingEffectiveScale = effectiveScale * Game.Instance.Zoom;
            if ( testPointForCappingEffectiveScale > 1.0f )
            {
                //cause rather than change effective scale, this just erases our scale factor
                R.SkipRenderScaleForActualScale = true;
                effectiveScale = 1.0f;
            }
        }

        // These three conditions hold when the current turn's action display has run out, the next
        // move has not been set and a player ship exists. In that state friendly shots are dimmed
        // and enemy shots show their trail.
        if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0
            && !World.Instance.CurrentCombat.NextTurn_HasSetMovement
            && World.Instance.CurrentCombat.PlayerShip != null)
        {
            if (!EnemyShot)
                Diffuse = ColorMath.DarkerGray;

            // The trail is drawn as faint segments from the current position through each stored
            // point, newest first. Example: with LastPoints = {A, B, (0,0)}, segments run from
            // WorldLocation to A, then from A to B.
            if ( EnemyShot
                && !TypeData.UsesInstaFireAnimation
                && (LastPoints[0].x != 0
                || LastPoints[0].y != 0))
            {
                Vector2 PrevPoint = WorldLocation;
				foreach(Vector2 point in LastPoints) {
					if(point.x == 0 && point.y == 0) {
						continue;
					}
                    // The trail borrows the BulletAngleDisplay type's friend image and beam width,
                    // at quarter-alpha white, on the space-grid layer below the shots.
                    DrawBeam(R, PrevPoint, point, ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, ColorMath.WhiteQuarterA, ShotType.BulletAngleDisplay, effectiveScale, ShotType.BulletAngleDisplay.GetData().AnimatorToCopy_Friend.Image, DrawLayer.Combat_SpaceGridBySeries);
                    PrevPoint = point;
				}
			}
		}

        if (TypeData.UsesInstaFireAnimation)
        {
            // Beams from the player ship are drawn only while the combat is not concluded. Beams
            // from any other origin are drawn regardless.
            if (Origin == null || Origin.ParentShip != World.Instance.CurrentCombat.PlayerShip
                || World.Instance.CurrentCombat.GetCombatConclusion() == ContractConclusionType.NotConcluded
                )
            {
                ZenmevelPoint Start, End;
                this.Origin.GetBeamEndpoints(this.BeamAngleDegrees, out Start, out End);
                // The beam uses this shot's animator image directly, so insta-fire types are
                // expected to provide an animator for this shot's side.
                DrawBeam(R, Start.ToVector2(), End.ToVector2(), ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, Diffuse, this.TypeData.Type, 1.0f, this.Animator.Image, DrawLayer.Combat_ShotsBySeriesSorted);
            }
        }
        else
        {
            // Shots with a negative x position are not drawn.
            if (WorldLocation.x < 0)
                return;

            // The sprite rotation comes from DisplayAngleRadians, shifted by 90 degrees in
            // GetCurrenAngleForDisplay.
            float Angle = GetCurrenAngleForDisplay();
            R.DrawImageScaled(Image, Mathf.RoundToInt(WorldLocation.x), Mathf.RoundToInt(WorldLocation.y),
                              Diffuse, ShaderType.Normal,
                              Angle, 0, effectiveScale,
                              false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_ShotsBySeriesSorted);
        }

        R.SkipRenderScaleForActualScale = false;
    }

    public void UpdateNonFixedAnimations()
    {

    }

    /// <summary>
    /// Passes an HSV value of -1, which selects the normal shader with no hue shift.
    /// </summary>
    public static void DrawBeam(UnityRenderer R, Vector2 OriginPoint, Vector2 TargetPoint, ZenmevelPoint OriginOffsetFromCenter, ZenmevelPoint TargetOffsetFromCenter, Color Diffuse, ShotType ShotType, float effectiveScale, IGameImage ImageToDraw, DrawLayer Layer)
    {
        DrawBeam(R, OriginPoint, TargetPoint, OriginOffsetFromCenter, TargetOffsetFromCenter, Diffuse, ShotType, effectiveScale, ImageToDraw, -1f, Layer);
    }

    /// <summary>
    /// Draws a textured line from the offset origin to the offset target. Its thickness narrows
    /// with a cone factor: ratio is the distance from the unoffset origin to the end, divided by
    /// the distance from the offset start to the end, and 0.1 is added before capping at 1.
    /// Example: offset start 100 units from the end and raw origin 50 units away gives 0.5, so
    /// coneRatio is 0.6.
    /// </summary>
    public static void DrawBeam(UnityRenderer R, Vector2 OriginPoint, Vector2 TargetPoint, ZenmevelPoint OriginOffsetFromCenter, ZenmevelPoint TargetOffsetFromCenter, Color Diffuse, ShotType ShotType, float effectiveScale, IGameImage ImageToDraw, float HSV, DrawLayer Layer)
    {
        ZenmevelPoint Start = ZenmevelPoint.FromUnityVector2(OriginPoint);
        Start.X += OriginOffsetFromCenter.X;
        Start.Y += OriginOffsetFromCenter.Y;

        Vector2 TargetPointVector = TargetPoint;
        TargetPointVector.x += TargetOffsetFromCenter.X;
        TargetPointVector.y += TargetOffsetFromCenter.Y;
        
        ZenmevelPoint End = ZenmevelPoint.FromUnityVector2(TargetPointVector);

        float max = Mat.ApproxDistanceBetweenPointsFast(Start, End, -1);
        float current = Mat.ApproxDistanceBetweenPointsFast(ZenmevelPoint.FromUnityVector2(OriginPoint), End, -1);
        float ratio;
        // Start and end coincide here, and a ratio of 1 avoids dividing by zero, giving a
        // full-width beam.
        if (max == 0)
            ratio = 1.0f;
        else
            ratio = current / max;
        float coneRatio = .1f + ratio;
        if (coneRatio > 1.0f)
            coneRatio = 1.0f;

        if (Start.Y == End.Y)
            Start.Y--;

        ShotTypeData shotRealData = ShotType.GetData();

        // Line thickness is sprite height × cone factor × per-type BeamWidthMultiplier × the
        // caller's scale. Example: height 16, cone 1, multiplier 0.5, scale 1 gives 8.
        float NumberOfSprites = ImageToDraw.SpriteHeight * coneRatio * shotRealData.BeamWidthMultiplier * effectiveScale;
        // Renderer settings persist between calls, so the hue shift is set on every draw. A
        // positive HSV value switches to the HSV shader.
        R.NextHueShift = HSV;
        ShaderType ST = (HSV > 0) ? ShaderType.HSV : ShaderType.Normal;

        // Set only around these line draws and cleared at the end, because the renderer is shared
        // with other drawing.
        R.DoNotCareAboutFullThickness = true;

        R.DrawLineAngled(Start.X, Start.Y, End.X, End.Y, ZenmevelLineType.Normal,
             NumberOfSprites, Diffuse, ST, ImageToDraw,
             0, 0, UVUseType.ExtendedStretched, DrawIn.GameUnits, true, true,
            AnchorLocation.Length,
            Layer);

		//do the scale extra logic here
		if(ShotType.GetData().ScaleExtraDeltaSpeed > 0f
			&& ShotType.GetData().ScaleExtra > 0f) {
			// A second, pulsing copy of the line is drawn on top when both extra-scale settings
			// are positive. Its scale swings by sin(Time.time × ScaleExtraDeltaSpeed) ×
			// ScaleExtra. Example: effectiveScale 1 and ScaleExtra 0.5 give a scale between 0.5
			// and 1.5.
			NumberOfSprites = ImageToDraw.SpriteHeight * coneRatio * shotRealData.BeamWidthMultiplier * (effectiveScale
				+ Mathf.Sin((float)(Time.time * ShotType.GetData().ScaleExtraDeltaSpeed))
				* ShotType.GetData().ScaleExtra);

			R.DrawLineAngled(Start.X, Start.Y,
			   End.X, End.Y,
			   ZenmevelLineType.Normal,
			 NumberOfSprites,
			 Diffuse,
				 ST
			 , ImageToDraw,
			 0, 0,
				 UVUseType.ExtendedStretched, DrawIn.GameUnits, true, true,
			 AnchorLocation.Length,
			 Layer);
		}
		

        R.DoNotCareAboutFullThickness = false;
    }

    /// <summary>
    /// Returns degrees, shifted by 90 and wrapped once into 0 to 360. Example: a raw angle of 300
    /// becomes 390 and then 30, while -100 becomes -10 and then 350. Values outside -450 to 630
    /// would need more than one wrap.
    /// </summary>
    public float GetAngleTo(Vector2 Point)
    {
        //first, add our target's offset; this only affects the angle to target, nothing else
        Vector2 TargetPointCopy = Point;
        TargetPointCopy.x += TargetOffsetFromCenter.X;
        TargetPointCopy.y += TargetOffsetFromCenter.Y;
        float Angle = 90 + (float)Mat.AngleBetweenPointsDegreesDouble(WorldLocation.x, WorldLocation.y, TargetPointCopy.x, TargetPointCopy.y);
        if (Angle > 360)
            Angle -= 360;
        if (Angle < 0)
            Angle += 360;
        return Angle;
    }

    public float GetCurrenAngleForDisplay()
    {
        // Same 90-degree shift and single wrap as GetAngleTo, applied to DisplayAngleRadians
        // converted to degrees, for sprite rotation and debris.
        float Angle = 90 + (float)Mat.RadiansToDegrees( (float)DisplayAngleRadians );
        if (Angle > 360)
            Angle -= 360;
        if (Angle < 0)
            Angle += 360;
        return Angle;
    }

    /// <summary>
    /// Both branches return an integer distance. The fast approximation is used unless the caller
    /// forbids it, and every call in this class asks for the approximation.
    /// </summary>
    public int GetDistanceTo(Vector2 OtherPointAsVector, bool ForbidApproximations)
    {
        ZenmevelPoint OurPoint = ZenmevelPoint.FromUnityVector2(this.WorldLocation);

        ZenmevelPoint OtherPoint = ZenmevelPoint.FromUnityVector2(OtherPointAsVector);

        if (!ForbidApproximations)
            return Mat.ApproxDistanceBetweenPointsFast(OurPoint, OtherPoint, -1);
        else
            return Mat.DistanceBetweenPoints(OurPoint, OtherPoint);
    }

    /// <summary>
    /// Does nothing when damage numbers are turned off. Otherwise consecutive calls, from any shot,
    /// get height offsets of -10, 10, 2, then -10 again, so stacked numbers do not overlap.
    /// </summary>
    public void ShowResultText(Vector2 Point, string text, Color textColor)
    {
        if (!Game.Instance.GameSettings.ShowDamageNumbers)
            return;

        float heightDelta = -10;
        switch (NextResultFloatsTypeIndex)
        {
            case 0: heightDelta = -10; break;
            case 1: heightDelta = 10; break;
            case 2: heightDelta = 2; break;
        }

        NextResultFloatsTypeIndex++;
        if (NextResultFloatsTypeIndex > 2)
            NextResultFloatsTypeIndex = 0;

        Game.Instance.AddNonSimFloatingText(text,
                                     ZenmevelPoint.FromUnityVector2(Point),
                                     BitmapFontType.ZektonWhiteBold, 14,
                                     heightDelta, 4f, textColor, DrawLayer.NonSimFloatingText, DrawIn.GameUnits);
    }

    /// <summary>
    /// Leaves a debris image where the shot ended. It uses the animator's current frame, or else
    /// the side-specific single image, rotated to match the displayed angle.
    /// </summary>
    public void DoEndOfLifeShotDebrisDrop()
    {
        Game Game = Game.Instance;

        ZenmevelPoint Point = ZenmevelPoint.FromUnityVector2(this.WorldLocation);
        
        IGameImage Image;
        if (this.Animator != null)
            Image = this.Animator.Image;
        else
        {
            bool EnemyShot = this.GetIsEnemyShot();
            IGameImage SingleImage = EnemyShot ? TypeData.SingleImage_Enemy : TypeData.SingleImage_Friend;
            Image = SingleImage;
        }
        
        // The debris image can be null when the type has no image for this side.
        Game.DoStandardDebrisDrop(Point, Image, false, true, false, this.GetCurrenAngleForDisplay());
    }

    //Returns true if the entity is marked for removal
    public bool DoShotStepLogic(float EffectiveDeltaTime)
    {
        // Runs one simulation step in a fixed order: target cleanup, interception check,
        // sticky-shot handling, trail and timers, launch delay, expiry, movement, then collisions
        // with ships, shots and debris. The result is true when the caller should remove the shot.
        // Profiling samples are opened and closed in pairs, so each early return first closes the
        // sample it opened.
        if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:Prefix");

        if (!this.TypeData.UsesInstaFireAnimation)
        {
            //if this shot has a target but that target is dead, or from the same team as us...remove the target
            if( this.Target != null )
            {
                // A destroyed target is dropped, and so is one whose side is no longer hostile to
                // the shooter. Homing shots then look for a new target in the movement section.
                if (this.Target.GetHasBeenDestroyed())
                    this.Target = null; //try to find a new one if we can
                else if (!this.Origin.ParentShip.Side.GetIsHostileTowards(this.Target.Side)) //turned friendly target?
                    this.Target = null; //try to find a new one if we can
            }
        }

        // This flag is set by another shot during its own step. The intercepted shot ends here,
        // before moving.
        if ( this.HasBeenIntercepted)
        {
            if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Prefix");

            DoEndOfLifeShotDebrisDrop();
            return true; //remove us
        }

        // Sticky shots: if the target is gone, the shot detonates its area of effect (if it has
        // one) and ends. Otherwise it follows a target it is stuck to and checks collision against
        // that target alone. The normal movement below still runs when no collision is found.
        if (Origin.TypeData.ShotSticksForSeconds > 0)
        {
            if (Target == null || Combat.GetShipByID(Target.PrimaryKeyID) == null)
            {
                //no target, so just detonate
                DoAOEDetonation();
                if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Prefix");
                return true;
            }

            if (SecondsStuckToTarget > 0)
                SetWorldLocation(Target.WorldLocation);

            if (CheckForCollision(Target, EffectiveDeltaTime))
            {
                if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Prefix");
                return true;
            }
        }

        if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff)
        {
            World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Prefix");
            World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:Stage1");
        }

        // The display-angle snapshot is retaken once the countdown reaches zero. Example: with
        // 0.004 seconds per step, it refreshes every third or fourth step.
        if (timeSinceSetOldWorldLocation <= 0)
        {
            oldWorldLocation = WorldLocation;
            timeSinceSetOldWorldLocation = 0.01f; //recalculate display angle every 10ms
        }
        else
            timeSinceSetOldWorldLocation -= EffectiveDeltaTime;

        // The animator advances on game delta time rather than EffectiveDeltaTime.
        if (Animator != null)
            Animator.UpdateNonSim(World.Instance.GetGameDeltaTime(false));

        // Keeps the remainder instead of resetting to zero, so spacing stays close to 0.33
        // seconds. Example: 0.2 second steps give 0.2, then 0.4, which pushes a point and leaves
        // 0.07.
        TimeSinceLastPointLogged += EffectiveDeltaTime;
        if (TimeSinceLastPointLogged >= 0.33f)
        {
            //back up every point by one spot in the array
            TimeSinceLastPointLogged -= 0.33f;
			LastPoints[2] = LastPoints[1];
			LastPoints[1] = LastPoints[0];
			LastPoints[0] = WorldLocation;
        }

        TimeAlive += EffectiveDeltaTime;

        float RemainingTimeForMovement = EffectiveDeltaTime;

        //if you have a delay until the shot enters the world
        //then first it moves according to the movement of the parent ship.  once the delay is
        //complete, it moves on to properly doing the shot
        if (RemainingDelayUntilEntersSim > 0)
        {
            // Each step consumes up to one step's worth of delay. Example: a delay of 0.05 with
            // 0.02 second steps lasts three steps (0.03, 0.01, 0), and the shot sits at the parent
            // ship's location plus its offset throughout.
            SetWorldLocation(Origin.ParentShip.WorldLocation.x + OriginOffsetFromCenter.X,
                             Origin.ParentShip.WorldLocation.y + OriginOffsetFromCenter.Y);

            float TimeToDoASim = RemainingDelayUntilEntersSim;
            if (TimeToDoASim > RemainingTimeForMovement)
                TimeToDoASim = RemainingTimeForMovement;
            RemainingDelayUntilEntersSim -= TimeToDoASim;
            RemainingTimeForMovement -= TimeToDoASim;
        }

        // Expiry: RangeToLive ends the shot only when RangeToLiveMultiplier is not negative, while
        // TimeToLive applies to every shot. Expiring shots drop debris and detonate, and
        // DoAOEDetonation returns at once for systems without an area of effect.
        if (( Origin.TypeData.RangeToLiveMultiplier >= 0 && RangeToLive <= 0 )
            || TimeAlive >= Origin.TypeData.TimeToLive)
        {
            //we've lived too long!  mark us for deletion
            DoEndOfLifeShotDebrisDrop();
            //detonate any shot that should

            DoAOEDetonation();

            if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Stage1");
            return true; //remove us
        }
        if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Stage1");
        // Insta-fire beams do not move or collide in the step. They are removed once TimeAlive
        // passes half a second, and RenderShot draws them until then.
        if (TypeData.UsesInstaFireAnimation)
        {
            if (TimeAlive > .5f)
            {
                return true; //mark for deletion; our animation is done
            }
        }
        else
        {
            // The sine path is recomputed from scratch each step from TimeAlive: Sine_OriginPoint,
            // plus TimeAlive × shot speed along the line, plus sin(2 × TimeAlive) × SineMagnitude
            // at a right angle to it. Example: speed 100 and TimeAlive 1 put the shot 100 units
            // along the line and about 0.91 × SineMagnitude to the side.
            if (Origin.TypeData.ShotSineMagnitude != null)
            {
                if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:Sine");

                double Angle = Mat.AngleBetweenPointsDegreesDouble(Sine_OriginPoint, Sine_TargetPoint);

                double DistanceAlongLine = TimeAlive * Origin.GetShotSpeed();
                double NormalXDelta = System.Math.Cos(Mat.DegreesToRadiansD(Angle)) * DistanceAlongLine;
                double NormalYDelta = System.Math.Sin(Mat.DegreesToRadiansD(Angle)) * DistanceAlongLine;

                double PerpendicularAngle = Mat.SafeAngleAddDegrees(Angle, 90);
                double PerpendicularXDelta = System.Math.Cos(Mat.DegreesToRadiansD(PerpendicularAngle)) * System.Math.Sin(TimeAlive * 2) * SineMagnitude;
                double PerpendicularYDelta = System.Math.Sin(Mat.DegreesToRadiansD(PerpendicularAngle)) * System.Math.Sin(TimeAlive * 2) * SineMagnitude;

                SetWorldLocation((float)(Sine_OriginPoint.X + NormalXDelta + PerpendicularXDelta),
                    (float)(Sine_OriginPoint.Y + NormalYDelta + PerpendicularYDelta));

                // The heading and velocity follow the straight line, not the sideways swing.
                // Non-homing sprites get their facing from actual movement further below.
                CurrentAngleRadians = Mat.DegreesToRadiansD(Angle);
                CurrentVector.x = (float)(System.Math.Cos(CurrentAngleRadians) * Origin.GetShotSpeed());
                CurrentVector.y = (float)(System.Math.Sin(CurrentAngleRadians) * Origin.GetShotSpeed());

                // Sine shots subtract this step's movement along the origin→target line.
                RangeToLive -= (float)(EffectiveDeltaTime * Origin.GetShotSpeed());
                RangeToNotCollideWithDebris -= (float)(EffectiveDeltaTime * Origin.GetShotSpeed());

                if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Sine");
            }
            else if( SpecialBulletLogic != null )
            {
                // The move below uses CurrentAngleRadians and SpecialBulletLogicSpeed as they
                // stand after DoShotStep returns. The shot moves by speed × step time in that
                // direction.
                if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:SpecialBulletLogic");
                bool mustExpire;
                SpecialBulletLogic.DoShotStep(this, EffectiveDeltaTime, out mustExpire);
                double AngleTheta = CurrentAngleRadians;
                double DistanceThisStep = EffectiveDeltaTime * SpecialBulletLogicSpeed;
                double NormalXDelta = System.Math.Cos(AngleTheta) * DistanceThisStep;
                double NormalYDelta = System.Math.Sin(AngleTheta) * DistanceThisStep;

                SetWorldLocation((float)(WorldLocation.x + NormalXDelta),
                    (float)(WorldLocation.y + NormalYDelta));

                CurrentVector.x = (float)(System.Math.Cos(AngleTheta) * SpecialBulletLogicSpeed);
                CurrentVector.y = (float)(System.Math.Sin(AngleTheta) * SpecialBulletLogicSpeed);
                
                // Only the debris grace range is reduced on this path. The shot ends through
                // mustExpire or the TimeToLive check.
                RangeToNotCollideWithDebris -= (float)DistanceThisStep;
                if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:SpecialBulletLogic");

                if (mustExpire)
                {
                    DoEndOfLifeShotDebrisDrop();
                    return true;
                }
            }
            else
            {
                // The burst turn is applied once, when the burst time is reached, and zeroing
                // LatentBurstAngle prevents it from being added again.
                if (LatentBurstAngle != 0 && TimeAlive >= Origin.TypeData.TimeUntilBurstPattern)
                {
                    CurrentAngleRadians = Mat.SafeAngleAddRadians(CurrentAngleRadians, LatentBurstAngle);
                    LatentBurstAngle = 0;
                }

                // Cloaked targets are dropped unless the system can fire at cloaked targets. The
                // check below may then reacquire a target.
                if (this.Target != null && this.Target.CloakingType == CloakingType.Cloaking && !Origin.TypeData.CanFireAtCloakedTargets)
                    this.Target = null;
                // Systems that can home, other than interceptors, look for a new target when they
                // have none. If none is found, the shot drops debris and ends.
                if (!this.Origin.GetCannotHomeOnTarget() && !this.Origin.TypeData.InterceptsOtherShots)
                {
                    if (Target == null)
                    {
                        if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:Lost Target, reaquisition check");
                        Target = this.Origin.FindTarget(null, RangeCheckType.ActuallyFindTarget, false);
                        if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Lost Target, reaquisition check");
                        if (Target == null)
                        {
                            //just remove us
                            DoEndOfLifeShotDebrisDrop();
                            return true;
                        }
                    }
                }

                Vector2 ourTargetWorldLocation, ourTargetsCurrentVector, ourLeadTargetWorldLocation;
                double ShotSpeed;
                bool IsClearNonSimCourse;
                // Interceptors chase the nearest shot from a hostile side, using approximate
                // distances. Since an equal distance does not replace the current pick, the
                // earlier shot in Combat.Shots wins a tie. With no hostile shot in the list, the
                // interceptor ends.
                if (this.Origin.TypeData.InterceptsOtherShots)
                {
                    if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:InterceptsOtherShots seeking");
                    Shot ShotToIntercept = null;
                    int ShotToInterceptRange = 0;
                    //look for the closest hostile shot to intercept
                    for (int Index = 0; Index < Combat.Shots.Count; Index++)
                    {
                        Shot OtherShot = Combat.Shots[Index];
                        if (!OtherShot.Origin.ParentShip.Side.GetIsHostileTowards(Origin.ParentShip.Side))
                            continue; // do not try to intertcept anything from our own side, dummy
                        int Dist = OtherShot.GetDistanceTo(WorldLocation, false);
                        if (ShotToIntercept != null && ShotToInterceptRange <= Dist)
                            continue;
                        ShotToIntercept = OtherShot;
                        ShotToInterceptRange = Dist;
                    }

                    
                    if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:InterceptsOtherShots seeking");
                    if (ShotToIntercept != null)
                    {
                        ourTargetWorldLocation = ShotToIntercept.WorldLocation;
                        ourTargetsCurrentVector = ShotToIntercept.CurrentVector;
                    }
                    else
                    {
                        DoEndOfLifeShotDebrisDrop();
                        return true;
                    }
                }
                else
                {
                    // for some reason it's possible to get here and for the target to be null, should have short circuited earlier
                    if (Target != null)
                    {
                        // The aim point and velocity come from the target ship. Without a target,
                        // homing falls back to the world origin with zero velocity.
                        ourTargetWorldLocation = Target.WorldLocation;
                        ourTargetsCurrentVector = Target.CurrentVector;
                    }
                    else
                    {
                        ourTargetWorldLocation = ZenmevelPoint.ZeroZeroPoint.ToVector2();
                        ourTargetsCurrentVector = ZenmevelPoint.ZeroZeroPoint.ToVector2();
                    }
                }

                // The target's aim offset is applied after choosing the target, so interceptors
                // use it too.
                ourLeadTargetWorldLocation = ourTargetWorldLocation;
                ourLeadTargetWorldLocation.x += this.TargetOffsetFromCenter.X;
                ourLeadTargetWorldLocation.y += this.TargetOffsetFromCenter.Y;
                ShotSpeed = Origin.GetShotSpeed();

                IsClearNonSimCourse = true;
				// If a target not yet hit is within one step's travel, measured to its center, the
				// shot jumps to the aim point instead of moving. The ship collision loop below
				// then finds the contact. Example: speed 300 and a 0.02 second step allow 6 units,
				// so a target 5 units away triggers the jump.
				if (Target != null && !ShipIDsAlreadyHit.Contains(Target.PrimaryKeyID))
				{
					if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:Check For Collision with target");
					int Distance = GetDistanceTo(Target.WorldLocation, false);
					double MovementForThisTime = ShotSpeed * EffectiveDeltaTime;
					double DistanceAsDouble = Distance;
					if (MovementForThisTime >= DistanceAsDouble)
					{
						SetWorldLocation(ourLeadTargetWorldLocation);
						IsClearNonSimCourse = false;
					}
					if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Check For Collision with target");
				}
				if (IsClearNonSimCourse)
                {
                    if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:If No Collision, try to make progress towards it");
                    double ourNextAngleRadians, NormalXDelta, NormalYDelta;
                    double MovementForThisTime = ShotSpeed * EffectiveDeltaTime;

                    // Shots that cannot home keep their current heading once they have one. On the
                    // first move (heading still negative) they aim once, like homing shots.
                    if (Origin.GetCannotHomeOnTarget() && CurrentAngleRadians >= 0)
                        //if we can't home, and we're pointed in a direction, just keep going
                        ourNextAngleRadians = CurrentAngleRadians;
                    else
                    {
                        bool NoCourseWasPossible;
                    
                        // The returned vector is a velocity. Adding it to the current location
                        // gives a point one second of travel ahead on the intercept course, which
                        // becomes the steering goal. When no course exists, the goal stays the raw
                        // aim point.
                        Vector2 InterceptCourse = CalculateInterceptCourse(ourLeadTargetWorldLocation, ourTargetsCurrentVector, WorldLocation, (float)ShotSpeed, out NoCourseWasPossible);
                        if (!NoCourseWasPossible)
                        {
                            ourLeadTargetWorldLocation = WorldLocation;
                            ourLeadTargetWorldLocation.x += InterceptCourse.x;
                            ourLeadTargetWorldLocation.y += InterceptCourse.y;
                        }
                        Vector2 ourLocation = WorldLocation;

                        double MsecTimeFrame = 1; // 1 is default

                        double WorldDist = Mat.ApproxDistanceBetweenPointsFast(ZenmevelPoint.FromUnityVector2(WorldLocation), ZenmevelPoint.FromUnityVector2(ourLeadTargetWorldLocation), -1);
                        double WorldAngle = Mat.AngleBetweenPointsRadiansDouble(WorldLocation.x, WorldLocation.y, ourLeadTargetWorldLocation.x, ourLeadTargetWorldLocation.y);
                        // With no heading yet, the shot turns straight onto the goal with no
                        // turn-rate limit and no slowdown.
                        if (CurrentAngleRadians < 0)
                        {
                            // If we don't have a past angle, use the direct route 
                            ourNextAngleRadians = Mat.SetAngleAndEnsureWithinRange(WorldAngle, Math.PI * 2);
                        }
                        else
                        {
                            double fullspin = Math.PI * 2;

                            // Measures the angle to the goal both ways round the circle and turns
                            // the shorter way. Example: heading 0.2 and goal 6.0 radians give 5.8
                            // one way and 0.2 + (2π − 6.0) ≈ 0.48 the other, so the heading
                            // decreases.
                            double directDifferenceClockwise;
                            if (CurrentAngleRadians <= WorldAngle)
                                directDifferenceClockwise = WorldAngle - CurrentAngleRadians;
                            else
                                directDifferenceClockwise = fullspin - CurrentAngleRadians + WorldAngle;
                            double directDifferenceCounterClockwise
                                = CurrentAngleRadians >= WorldAngle
                                ? CurrentAngleRadians - WorldAngle
                                : CurrentAngleRadians + (fullspin - WorldAngle);
                            bool goClockwise = directDifferenceClockwise <= directDifferenceCounterClockwise;
                            double rawDirectDifference = goClockwise ? directDifferenceClockwise : directDifferenceCounterClockwise;

                            // The turn per step is limited to the type's maximum angular velocity
                            // × step time. Example: 3 rad/s over 0.02 seconds allows 0.06 radians.
                            double Turnspeed = TypeData.MaxAngularVelocityRadiansPerSecond * EffectiveDeltaTime * MsecTimeFrame;
                            double difference = rawDirectDifference;
                            if (difference >= 0)
                            {
                                if (difference > Turnspeed)
                                    difference = Turnspeed;
                            }
                            else if (difference < 0)
                            {
                                if (-difference > Turnspeed)
                                    difference = -Turnspeed;
                            }
                            if (!goClockwise)
                                difference = -difference;

                            // The result is wrapped back into the 0 to 2π range.
                            ourNextAngleRadians = Mat.SetAngleAndEnsureWithinRange(CurrentAngleRadians + difference, fullspin);

                            // Speed falls while the shot points away from its goal: full speed at
                            // 0, dropping linearly to 25% at π/2 or more. Example: a gap of π/4
                            // gives 1 − 0.75 × 0.5 = 0.625 of normal travel.
                            double dirdif = Math.Abs(rawDirectDifference);
                            const double minSlowdown = 0.25;

                            double slowdown;
                            if (dirdif >= 1.5707963267948966) slowdown = minSlowdown;
                            else if (dirdif <= 0.0) slowdown = 1.0;
                            else slowdown = (float)(1.0 - (1 - minSlowdown) * (dirdif / 1.5707963267948966));
                            MovementForThisTime *= slowdown;
                        }
                    }
                    NormalXDelta = Math.Cos(ourNextAngleRadians) * MovementForThisTime;
                    NormalYDelta = Math.Sin(ourNextAngleRadians) * MovementForThisTime;
                    CurrentAngleRadians = ourNextAngleRadians;
                    SetWorldLocation(WorldLocation.x + (float)NormalXDelta,
                        WorldLocation.y + (float)NormalYDelta);
                    // Velocity is distance moved divided by step time, so the slowdown is
                    // reflected in what interceptors read.
                    CurrentVector.x = (float)NormalXDelta / EffectiveDeltaTime;
                    CurrentVector.y = (float)NormalYDelta / EffectiveDeltaTime;
                    EmitOnMovementParticleEffects();

                    // Both ranges are reduced by the distance actually moved after slowdown, not
                    // by full speed.
                    RangeToLive -= (float)MovementForThisTime;
                    RangeToNotCollideWithDebris -= (float)MovementForThisTime;

                    if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:If No Collision, try to make progress towards it");
                }
            }

            DisplayAngleRadians = CurrentAngleRadians;
            // Homing shots face their heading. Other shots face the direction they actually
            // travelled since the last snapshot, which also covers the sine path's sideways swing.
            if (!TypeData.IsHoming && oldWorldLocation != WorldLocation)
            {
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample( "ShotStep:DisplayAngleRadians" );
                DisplayAngleRadians = Mat.AngleBetweenPointsRadiansDouble(oldWorldLocation, WorldLocation);
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "ShotStep:DisplayAngleRadians" );
            }

            // Interceptors test every shot in Combat.Shots, not just those in their partitions.
            // The first hostile shot within the summed collision radii is flagged as intercepted,
            // and this shot ends. Only one shot is intercepted per step.
            if (Origin.TypeData.InterceptsOtherShots)
            {
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample( "ShotStep:InterceptsOtherShots collision" );
                for (int Index = 0; Index < Combat.Shots.Count; Index++)
                {
                    Shot OtherShot = Combat.Shots[Index];
                    if (!OtherShot.Origin.ParentShip.Side.GetIsHostileTowards(Origin.ParentShip.Side))
                        continue; // do not try to intertcept anything from our own side, dummy
                    int Dist = OtherShot.GetDistanceTo(WorldLocation, false);
                    int PairedRadius = OtherShot.TypeData.CollisionRadius + TypeData.CollisionRadius;
                    if (Dist <= PairedRadius)
                    {
                        OtherShot.HasBeenIntercepted = true;
                        if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:InterceptsOtherShots collision");
                        DoEndOfLifeShotDebrisDrop();
                        return true;
                    }
                }
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:InterceptsOtherShots collision");
            }
            else
            {
                // Tests ships in the shot's partitions. CheckForCollision applies the damage
                // itself, and this loop only decides whether the shot stops.
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:Check For Collision with any eligible");
                bool HitAnyEligibleObject = false;
                
                bool ShotTargetsAlliedDrones = this.Origin.TypeData.TargetsAlliedDrones;
                for (int Index = 0; Index < PartitionsIAmCurrentlyWithin.Count; Index++)
                {
                    PartitionedSpace.Partition PartitionToCheck = PartitionsIAmCurrentlyWithin[Index];
                    for (int Index2 = 0; Index2 < PartitionToCheck.Ships.Count; Index2++)
                    {
                        Ship EnemyShip = PartitionToCheck.Ships[Index2];
                        // Normally only hostile ships are hit. Systems that target allied drones
                        // flip this and hit only friendly sides. While PolarityCorruption is in
                        // effect for this shot, the side filter is skipped.
                        if (!Combat.GetIsCurrentlyInEffectForShot(this, CombatModifierEffectType.PolarityCorruption) && ( ShotTargetsAlliedDrones
                            ? !Origin.ParentShip.Side.GetIsFriendlyTowards(EnemyShip.Side)
                            : !Origin.ParentShip.Side.GetIsHostileTowards(EnemyShip.Side)) )
                            continue; //we're not supposed to hit it

                        // The same ship can sit in several partitions, and the parent ship can
                        // share a partition with its own shot, which is why it is skipped here.
                        if (EnemyShip == Origin.ParentShip)
                            continue; //do not hit our parent if it's in aspecial partition of some kind

                        if (ShipIDsAlreadyHit.Contains(EnemyShip.PrimaryKeyID))
                            continue;

                        if (!CheckForCollision(EnemyShip, EffectiveDeltaTime))
                            continue;

                        // Pass-through shots, or ships whose design never stops shots, record the
                        // ship and keep flying. Any other hit stops the scan of all partitions.
                        if (Origin.TypeData.ShotIsNotStoppedByHitting || EnemyShip.Design.TypeData.NeverStopsShots) //xenos asteroids and other similar things do not block shots
                        {
                            //add to it to make sure it doesn't get hit twice, then move on to other ships
                            ShipIDsAlreadyHit.Add(EnemyShip.PrimaryKeyID);
                        }
                        else
                        {
                            HitAnyEligibleObject = true;
                            break;
                        }
                    }
                    if (HitAnyEligibleObject)
                        break;
                }
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Check For Collision with any eligible");
                // A stopping hit ends the shot without a debris drop.
                if (HitAnyEligibleObject)
                    return true; //mark for deletion
            }

            // Marks every other shot within the summed radii as intercepted, whatever its side.
            // This shot only ends if one of those was itself an interceptor.
            if (Origin.TypeData.ShotsDestroyOtherShots)
            {
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:ShotsDestroyOtherShots");
                for (int Index = 0; Index < Combat.Shots.Count; Index++)
                {
                    Shot OtherShot = Combat.Shots[Index];
                    if (OtherShot == this)
                        continue; //do not intercept ourselves
                    int PairedRadius = TypeData.CollisionRadius + OtherShot.TypeData.CollisionRadius;
                    if (GetDistanceTo(OtherShot.WorldLocation, false) > PairedRadius )
                        continue; //too far away
                    OtherShot.HasBeenIntercepted = true;
                    if (OtherShot.Origin.TypeData.InterceptsOtherShots)
                    {
                        //just intercepted an intercepting shot, so we should expire too
                        if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:ShotsDestroyOtherShots");
                        DoEndOfLifeShotDebrisDrop();
                        return true;
                    }
                }
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:ShotsDestroyOtherShots");
            }

            // Debris is checked only after the grace range is used up, and only for shots that are
            // stopped by debris or that destroy it.
            if ((!Origin.TypeData.IsNotStoppedByDebris || Origin.TypeData.DestroysDebrisOnContact) //this shot type is normal
                && RangeToNotCollideWithDebris <= 0) //AND it's not currently in a slower shot window
            {
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("ShotStep:Collision with debris");
                //loop through all debris to the same extent that we looped through ships
                for (int Index = 0; Index < PartitionsIAmCurrentlyWithin.Count; Index++)
                {
                    PartitionedSpace.Partition Partition = PartitionsIAmCurrentlyWithin[Index];
                    // Walked from the end, so the loop stays valid if removing a debris takes it
                    // out of this partition's list.
                    for (int Index2 = Partition.Debris.Count - 1; Index2 >= 0; Index2--)
                    {
                        Debris debris = Partition.Debris[Index2];
                        if (!CheckForCollision(debris))
                            continue;

                        // Shots that pass through debris destroy it only if
                        // DestroysDebrisOnContact is set, and then keep flying.
                        if (Origin.TypeData.IsNotStoppedByDebris)
                        {
                            if (Origin.TypeData.DestroysDebrisOnContact)
                            {
                                Game.Instance.DoStandardDebrisDrop(ZenmevelPoint.FromUnityVector2(debris.WorldLocation),
                                        debris.TypeData.Image, false, true, false, (float)Mat.RadiansToDegrees((float)debris.CurrentAngleRadians));
                                debris.DoOnRemovalLogic();
                                if (Combat.DebrisObjects.Contains(debris))
                                    Combat.DebrisObjects.Remove(debris);
                            }
                        }
                        else
                        {
                            // A blocking debris stops the shot. Without an area of effect, it
                            // instead damages enemy ships whose shot radius overlaps the debris.
                            // Same-side ships are spared unless PolarityCorruption is in effect,
                            // and the parent ship is always spared.
                            EmitOnHitDebrisParticleEffects();

                            if (Origin.TypeData.ShotAreaOfEffect > 0)
                            {
                                //the area detonation already ran inside CheckForCollision
                            }
                            else
                            {
                                //Hit all ships in the vicinity of the debris
                                Combat.DoForShips(delegate(Ship ship)
                                {
                                    if (ship == this.Origin.ParentShip)
                                        return;
                                    if (ship.Side == this.Origin.ParentShip.Side && !Combat.GetIsCurrentlyInEffectForShot(this, CombatModifierEffectType.PolarityCorruption))
                                        return;

                                    int CollisionRadiusForDiskToDisk = ship.Design.TypeData.CollisionRadiusShot + debris.TypeData.Radius;
                                    // Overlap is tested by comparing Mat.VeryBasicWrongRange
                                    // between the ship and the debris against the sum of their
                                    // radii.
                                    if (Mat.VeryBasicWrongRange(ship.WorldLocation, debris.WorldLocation) > CollisionRadiusForDiskToDisk)
                                        return;

                                    DoHitLogic(ship, Combat.GetIsCurrentlyInEffectForShot(this, CombatModifierEffectType.PolarityCorruption));
                                });
                            }

                            if (Origin.TypeData.DestroysDebrisOnContact)
                            {
                                Game.Instance.DoStandardDebrisDrop(ZenmevelPoint.FromUnityVector2(debris.WorldLocation),
                                        debris.TypeData.Image, false, true, false, (float)Mat.RadiansToDegrees((float)debris.CurrentAngleRadians));
                                debris.DoOnRemovalLogic();
                                if (Combat.DebrisObjects.Contains(debris))
                                    Combat.DebrisObjects.Remove(debris);
                            }

                            if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Collision with debris");
                            DoEndOfLifeShotDebrisDrop();
                            return true;
                        }
                    }
                }
                if((int)World.DoProfilingLevel >= (int)ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ShotStep:Collision with debris");
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true on contact and applies the effect itself: an area detonation when the system
    /// has one, otherwise DoHitLogic on that ship. Insta-fire shots report contact without doing
    /// either. Sticky shots report no contact until their stick time is reached.
    /// </summary>
    private bool CheckForCollision(Ship enemyShip, float EffectiveDeltaTime)
    {
        if (enemyShip == Origin.ParentShip)
            return false;
        if (enemyShip.IsCompletelyHiddenAndDisabled)
            return false;

        if (!Origin.GetCanHit(enemyShip, Combat.GetIsCurrentlyInEffectForShot(this, CombatModifierEffectType.PolarityCorruption) ))
            return false;

        // Once stuck, a sticky shot ignores every ship except its target.
        if (Origin.TypeData.ShotSticksForSeconds > 0 && SecondsStuckToTarget > 0 && enemyShip != Target)
            return false; //only test against the target if we're a sticky target, and we're already stuck

        Vector2 enemyShipPoint = enemyShip.WorldLocation;
        
        //use super-low-resolution pythogorean calculations for our initial check; this lets us simply return if the check isn't obviously close
        float CollisionRadiusForDiskToDisk = this.TypeData.CollisionRadius + enemyShip.Design.TypeData.CollisionRadiusShot;
        // Quick overlap test of collision disks: this shot's radius plus the ship's shot-collision
        // radius.
        if (Mat.VeryBasicWrongRange(WorldLocation, enemyShipPoint) > CollisionRadiusForDiskToDisk)
            return false;                      

        // Sticky trace, with ShotSticksForSeconds 2: against a shielded target,
        // SecondsStuckToTarget is set to 2, which is not below 2, so contact happens at once.
        // Against an unshielded target, it grows by the step time and contact waits until it
        // reaches 2.
        if( Origin.TypeData.ShotSticksForSeconds > 0 )
        {
            //we're close enough to the target that if we just got to this point, we should start sticking to it now
            Target = enemyShip;

            //but ONLY if the target still has shields left at all
            if (Target.GetCurrentShieldStrength() > 0)
                SecondsStuckToTarget = Origin.TypeData.ShotSticksForSeconds;
            else
                SecondsStuckToTarget += EffectiveDeltaTime; //otherwise just advance the timer to show how long the shot has been wandering around the area ...used for explosions

            if (SecondsStuckToTarget < Origin.TypeData.ShotSticksForSeconds)
                return false; //still uncollided
        }

        //but we don't need this shot to actually do damage or anything on insta-kills
        if (!TypeData.UsesInstaFireAnimation)
        {
            if (Origin.TypeData.ShotAreaOfEffect > 0)
            {
                DoAOEDetonation();
            }
            else
            {
                DoHitLogic(enemyShip, Combat.GetIsCurrentlyInEffectForShot(this, CombatModifierEffectType.PolarityCorruption));
                HasDisplayedResult = true;
            }
        }
        return true; //we collided
    }

    /// <summary>
    /// Does nothing for systems without an area of effect. Otherwise it damages every qualifying
    /// ship whose shot radius lies within the shot radius plus the area radius and inside the
    /// origin's firing arc. Each call hits again, so a shot that detonates twice damages twice.
    /// </summary>
    public void DoAOEDetonation()
    {
        if (this.Origin.TypeData.ShotAreaOfEffect <= 0)
            return;
        
        Combat.DoForShips(delegate(Ship ship)
        {
            // Unless area hits friendly targets, non-hostile ships are skipped. Under
            // PolarityCorruption, friendly ships other than the parent are hit.
            if (!Origin.TypeData.AOEHitsFriendlyTargets
                && !this.Origin.ParentShip.Side.GetIsHostileTowards(ship.Side))
            {
                if ((this.Origin.ParentShip == ship
                    || !Combat.GetIsCurrentlyInEffectForShot(this, CombatModifierEffectType.PolarityCorruption)))
                    return; //do not hit friendly targets
            }

            if (ship.IsCompletelyHiddenAndDisabled)
                return;

            int AreaOfEffectForDiskToDisk = this.TypeData.CollisionRadius + ship.Design.TypeData.CollisionRadiusShot + Origin.TypeData.ShotAreaOfEffect ;
            if (GetDistanceTo(ship.WorldLocation, false) > AreaOfEffectForDiskToDisk)
                return; //too far

            if (!Origin.GetIsPointInFiringArc(ship.WorldLocation.ToZenmevelPoint()))
                return; //point not in firing arc
            
            DoHitLogic(ship, Combat.GetIsCurrentlyInEffectForShot(this, CombatModifierEffectType.PolarityCorruption));
        });

        // The parent ship's lost hull is raised by its current hull plus one, taking it past its
        // remaining strength.
        if (Origin.TypeData.DestroysParentShipOnUse)
            Origin.ParentShip.HullStrengthLost += Origin.ParentShip.GetCurrentHullStrength() + 1;

        // A null target means the sound's player-involvement flags depend only on the shooter.
        PlayOnHitSound(null);

        EmitOnAOEParticles();

        HasDisplayedResult = true;
    }

    public void EmitOnAOEParticles()
    {
        //do nothing yet
    }

    /// <summary>
    /// Reports a hit on debris that exists, has finished fading in and is not an escape pod. As a
    /// side effect, area-of-effect systems detonate on contact, which is why the debris handler in
    /// DoShotStepLogic skips its own splash for them.
    /// </summary>
    private bool CheckForCollision(Debris Debris)
    {
        if ( Debris == null || Debris.RemainingFadeInTime > 0)
            return false; //it doesnt exist dummy or its fading in so don't do stuff to it
        //do not bother to hit escape pods that are annoying
        if (Debris.TypeData.IsEscapePod)
        {
            return false;
        }

        int DebrisAndShotRadii = this.TypeData.CollisionRadius + Debris.TypeData.Radius;
        if (Mat.VeryBasicWrongRange(WorldLocation, Debris.WorldLocation) > DebrisAndShotRadii)
            return false;

        if( this.Origin.TypeData.ShotAreaOfEffect > 0 )
        {
            DoAOEDetonation();
        }

        return true;
    }
    
    private void EmitOnMovementParticleEffects()
    {
    }

    /// <summary>
    /// Player-side ships use the player sounds. Other sides use the enemy sounds, or the player
    /// sounds when the type has no enemy list. An empty list or an empty sample name plays nothing.
    /// </summary>
    public void PlayJustFiredSound()
    {
        if (this.Origin == null || Origin.ParentShip == null)
            return;

        string[] SelectedSampleArray;
        if (TypeData.EnemyShotGenerationSounds == null || Origin.ParentShip.Side.SideType == CombatSideType.Player)
            SelectedSampleArray = TypeData.PlayerShotGenerationSounds;
        else
            SelectedSampleArray = TypeData.EnemyShotGenerationSounds;
        if (SelectedSampleArray == null || SelectedSampleArray.Length == 0)
            return;
        string SampleToPlay = SelectedSampleArray[(Configuration.PermanentRandom.Next(0, SelectedSampleArray.Length))];
        if (SampleToPlay == "")
            return;

        // Volume depends on where the parent ship is and whether the player's side or ship fired.
        Game.Instance.PlaySound(SampleToPlay, Combat.GetContextualSoundMultiplier(Origin.ParentShip.WorldLocation, Origin.ParentShip.Side.SideType == CombatSideType.Player,
                                                                                         Origin.ParentShip == World.Instance.CurrentCombat.PlayerShip));
    }

    /// <summary>
    /// Same sample choice as PlayJustFiredSound, but positioned at the shot. It counts as
    /// player-involved if either the shooter or the ship hit is on the player side or is the player
    /// ship.
    /// </summary>
    public void PlayOnHitSound(Ship TargetHit)
    {
        if (this.Origin == null || Origin.ParentShip == null)
            return;

        string[] SelectedSampleArray;
        if (TypeData.EnemyShotHitSounds == null || Origin.ParentShip.Side.SideType == CombatSideType.Player)
            SelectedSampleArray = TypeData.PlayerShotHitSounds;
        else
            SelectedSampleArray = TypeData.EnemyShotHitSounds;
        if (SelectedSampleArray == null || SelectedSampleArray.Length == 0)
            return;
        string SampleToPlay = SelectedSampleArray[(Configuration.PermanentRandom.Next(0, SelectedSampleArray.Length))];
        if (SampleToPlay == "")
            return;

        Game.Instance.PlaySound(SampleToPlay,
                                Combat.GetContextualSoundMultiplier(WorldLocation,
                                                                    Origin.ParentShip.Side.SideType == CombatSideType.Player || (TargetHit != null && TargetHit.Side.SideType == CombatSideType.Player),
                                                                    Origin.ParentShip == World.Instance.CurrentCombat.PlayerShip || TargetHit == World.Instance.CurrentCombat.PlayerShip));
    }

    /// <summary>
    /// Returns the velocity to travel at, with magnitude aInterceptorSpeed, to meet a target moving
    /// at constant velocity. It solves for u = 1/time in (d·d)u² + 2(d·v)u + (v·v − s²) = 0, where
    /// d runs from interceptor to target. The answer is u·d + v. Example: a still target at (100,0)
    /// and speed 50 give u = 0.5 and the vector (50,0), arriving in 2 seconds.
    /// </summary>
    public static Vector2 CalculateInterceptCourse(Vector2 aTargetPos, Vector2 aTargetSpeed,
                                                    Vector2 aInterceptorPos, float aInterceptorSpeed, out bool NoCoursePossible)
    {
        NoCoursePossible = false;
        Vector2 targetToInterceptorVector = aTargetPos - aInterceptorPos;
        float interceptorSpeedSquared = aInterceptorSpeed * aInterceptorSpeed;

        float targetSpeedSquared = aTargetSpeed.sqrMagnitude;
        float dotProductTargetsWithMissile = Vector2.Dot(targetToInterceptorVector, aTargetSpeed);
        float distanceSquaredBetweenTargetAndMissile = targetToInterceptorVector.sqrMagnitude;

        float underRadical = dotProductTargetsWithMissile * dotProductTargetsWithMissile -
                                distanceSquaredBetweenTargetAndMissile * (targetSpeedSquared - interceptorSpeedSquared);


        // A discriminant below 0.1, rather than below zero, counts as having no real solution, so
        // near-tangent cases are also rejected.
        if (underRadical < 0.1f)
        {
            NoCoursePossible = true;
            return Vector2.zero;  //this will never occur if interceptorSpeed is faster than target speed
        }
        else
        {
            float sqrtOfUnderRadical = Mathf.Sqrt(underRadical);
            float scalarQuantity1 = (-dotProductTargetsWithMissile - sqrtOfUnderRadical) / distanceSquaredBetweenTargetAndMissile;
            float scalarQuantity2 = (-dotProductTargetsWithMissile + sqrtOfUnderRadical) / distanceSquaredBetweenTargetAndMissile;

            // Only positive u (a future meeting) is used. When both roots are positive, the larger
            // u, meaning the earlier meeting, is chosen.
            if (scalarQuantity1 < .0001f)
            {
                if (scalarQuantity2 < .0001f)
                {
                    NoCoursePossible = true;
                    return Vector2.zero;
                }
                else
                    return scalarQuantity2 * targetToInterceptorVector + aTargetSpeed;
            }
            else if (scalarQuantity2 < .0001f)
                return scalarQuantity1 * targetToInterceptorVector + aTargetSpeed;
            else if (scalarQuantity1 < scalarQuantity2)
                return scalarQuantity2 * targetToInterceptorVector + aTargetSpeed;
            else
                return scalarQuantity1 * targetToInterceptorVector + aTargetSpeed;
        }
    }

    /// <summary>
    /// Spawns each configured hull-hit effect at the shot's location, passing the ship so an effect
    /// can stay relative to it when its profile asks for that.
    /// </summary>
    public void EmitOnHitHullParticleEffects(Ship ShipThatWasHit)
    {
        if (TypeData.OnHitHullParticles != null)
        {
			NonSimEffectSpawningProfile effect;
            for (int i = 0; i < TypeData.OnHitHullParticles.Count; i++)
            {
                effect = TypeData.OnHitHullParticles[i];
                float ignored = 0;
                effect.CreateEffect(ShipThatWasHit, ZenmevelPoint.FromUnityVector2(this.WorldLocation), 0, 0, ref ignored, effect.ShouldStayRelativeToEntity, false, 0, Game.Instance.GameDeltaTime);
            }
        }
    }

    /// <summary>
    /// Shield-hit effects get no entity, so they stay at the impact point even if the profile asks
    /// to follow one.
    /// </summary>
    public void EmitOnHitShieldParticleEffects(Ship ShipThatWasHit)
    {
        if (TypeData.OnHitShieldParticles != null)
        {
            NonSimEffectSpawningProfile effect;
            for (int i = 0; i < TypeData.OnHitShieldParticles.Count; i++)
            {
                effect = TypeData.OnHitShieldParticles[i];
                float ignored = 0;
                effect.CreateEffect(null,
                                    ZenmevelPoint.FromUnityVector2(this.WorldLocation), 0, 0, ref ignored, effect.ShouldStayRelativeToEntity, false, 0, Game.Instance.GameDeltaTime);
            }
        }
    }

    public void EmitOnHitDebrisParticleEffects()
    {
        if (TypeData.OnHitDebrisParticles != null)
        {
			NonSimEffectSpawningProfile effect;
            for (int i = 0; i < TypeData.OnHitDebrisParticles.Count; i++)
            {
                effect = TypeData.OnHitDebrisParticles[i];
                float ignored = 0;
                effect.CreateEffect(null,
                                    ZenmevelPoint.FromUnityVector2(this.WorldLocation), 0, 0, ref ignored, false, false, 0, Game.Instance.GameDeltaTime);
            }
        }
    }

    /// <summary>
    /// Applies one hit to a ship. In order, it rechecks GetCanHit, counts consumed laser hits,
    /// updates the target flock's aggression flags, runs panic checks, deals damage, applies on-hit
    /// modifiers and plays sounds. Modifiers and sounds still run when damage is skipped.
    /// </summary>
    public void DoHitLogic(Ship Target, bool OverrideAllegianceConstraints)
    {
        //if they are at exactly 0 health then the ship is dead--do not damage it further
        //also OnlyTargetsPlayerShip requires ongoing tests.  The flag is changed so that it only :need: to be the player ship once, but now it can
        //toggle.  So if we're hitting this ship, by definition it's something that's targettable as far as ENTITY level stuff was concerned...but if
        //it is one of the constant player ships, it needs to continue to be the player ship continually.  So that's an extra check
        if (!Origin.GetCanHit(Target, OverrideAllegianceConstraints))
            return; //get out--this isn't a valid target!  

        bool IsFromPlayerShip = Origin.ParentShip == World.Instance.CurrentCombat.PlayerShip;

        // Each laser hit on a ship with ConsumesLasers increments its counter by one, before and
        // regardless of the damage step.
        if (GetEffectiveDamageType() == DamageType.Laser
            && Target.GetHasEffect(ShipModifierEffectType.ConsumesLasers))
            Target.NumberOfConsumedLaserHits++;

        // Only hits from the player side mark the target flock as fired upon. Spy probes are
        // marked only outside DeliverSpacefaringTech scenarios, or when hit by a player-directed
        // weapon.
        if (Origin.ParentShip.Side.SideType == CombatSideType.Player)
        {
            bool displayfloat = false;
            if (!Target.Design.TypeData.IsSpyProbe)
                displayfloat = true;
            else
            {
                if (World.Instance.CurrentCombat != null
                    && World.Instance.CurrentCombat.Scenario != ScenarioType.DeliverSpacefaringTech)
                    displayfloat = true;
                else if( Origin.TypeData.Category == ShipSystemCategory.PlayerDirectedWeapon )
                    displayfloat = true;
            }
            if (displayfloat)
            {
                // A hostile flagship that is hit switches its flock to Attacker and hunts the
                // player. Orders are cleared only when the behavior actually changes.
                if (Target.Design.TypeData.IsFlagshipType
                    && Target.Side.GetIsHostileTowardsPlayer())
                {
                    Target.Flock.IsHuntingPlayer = true;
                    Target.Flock.IsPermanentlyAggressive = true;
                    if (Target.Flock.Behavior != FlockBehaviorType.Attacker)
                    {
                        Target.Flock.Behavior = FlockBehaviorType.Attacker;
                        //especially for deliver planetology missions, we need to override missions when this happens
                        Target.Flock.ClearOrders();
                    }
                }
                Target.Flock.HasBeenFiredUpon = true;
            }
        }

        // A spy probe that hits the player's flagship marks its own flock as having fired.
        if (Origin.ParentShip.Design.TypeData.IsSpyProbe
            && Target.Side.SideType == CombatSideType.Player
            && Target.Design.TypeData.CanOnlyBePlayerShip
            && Target.Design.TypeData.IsFlagshipType)
            Origin.ParentShip.Flock.HasBeenFiredUpon = true;

        // Friendly ships within 400 units of the target run a panic check against the shooter. The
        // target's own flock side decides who counts as friendly.
        if ( Origin.ParentShip.Design.TypeData.HitsTriggerPanicChecksOnTargetAndNearbyAllies)
        {
            Ship targetPassIntoClosure = Target;
            Target.Flock.Side.DoForShipsThatAreFriendlyToMe( delegate (Ship ship)
            {
                if (ship.WorldLocation.GetDistanceTo(targetPassIntoClosure.WorldLocation, false) > 400)
                    return;
                ship.PanicCheck_NearbyIonCannonOrGolemHitOnAlliedShip(Origin.ParentShip);
            } );
        }

        if (Origin.ParentShip.CloakingType == CloakingType.Shadow)
        {
            Target.PanicCheck_DamagedByShadowShip(Origin.ParentShip);
        }
        
        // No damage is dealt by shots that target allied drones, or while ProtectiveSheath is in
        // effect for the combat.
        if (!Origin.TypeData.TargetsAlliedDrones && !Combat.GetIsCurrentlyInEffect(CombatModifierEffectType.ProtectiveSheath))
        {
            // Shield ram: the target takes its full current shield as shield damage and its
            // shields are knocked down to zero. The shooter takes a tenth of that as hull damage.
            // Example: 250 shield costs the shooter 25 hull, and integer division turns 9 shield
            // into 0.
            if (Origin.TypeData.DoesShieldRamLogic)
            {
                int CurrentShield = Target.GetCurrentShieldStrength();
                if (CurrentShield > 0)
                {
                    int ActualDamageToShield;
                    Target.TakeShieldDamage(CurrentShield, this.Origin, out ActualDamageToShield);
                    Target.ShieldStrengthLost = Target.GetMaxShieldStrength(); //knock shields down
                    this.Origin.ParentShip.TakeDamage(CurrentShield / 10, null, true); //take 10% of shield strength as hull damage
                }
            }
            else
            {
                Target.TakeDamage(this.AttackPower, this.Origin, this, false, true);
            }
        }
        this.Origin.ApplyOnHitModifiersTo(Target);

        Target.PlayOnGotHitSound(IsFromPlayerShip);
        PlayOnHitSound(Target);
    }

    //copied from ShipSystem, clumsy because shots dont know what equipment they belong to but still...
    public DamageType GetEffectiveDamageType()
    {
        // A bullet's damage type overrides the system's unless the bullet's type is None.
        if(SpecialBulletLogic != null && SpecialBulletLogic.OverrideDamageType != DamageType.None)
            return SpecialBulletLogic.OverrideDamageType;
        else
            return Origin.TypeData.DamageType;
    }

    public void DebugRenderCollisionRanges(UnityRenderer R)
    {
        Helper_DrawDebugCollisionCircle(R, this.TypeData.CollisionRadius, ColorMath.LightRed);
    }

    private void Helper_DrawDebugCollisionCircle(UnityRenderer R, int Radius, Color color)
    {
        // The circle's scale factor is Radius / 150, multiplied by the zoom. Example: radius 30 at
        // zoom 0.5 draws at 0.1.
        float DesiredDiameter = ((float)Radius ) / 150.0f;

        float Multiplier = DesiredDiameter;

        Multiplier *= Game.Instance.Zoom;

        ZenmevelPoint CursorPoint = Game.Instance.PointToCursor(this.WorldLocation.ToZenmevelPoint());

        R.DrawImageScaled(Circle.Circle150.Image,
                          CursorPoint.X, CursorPoint.Y,
                          color, ShaderType.Normal,
                          Circle.RotationDegreesFloatNonSim, 0,
                          Multiplier,
                          DrawFrom.CenterScreen, DrawLayer.Combat_AttackRangesBySeries);
    }

    /// <summary>
    /// Removes the shot from every partition it occupies, then runs nuke side effects. The caller
    /// is expected to run this when DoShotStepLogic returns true.
    /// </summary>
    public void DoOnRemovalLogic()
    {
        for (int Index = 0; Index < PartitionsIAmCurrentlyWithin.Count; Index++)
        {
            PartitionsIAmCurrentlyWithin[Index].Shots.Remove(this);
            // Removing at the decremented index keeps the loop at zero, so it takes the first
            // entry each pass until the list is empty.
            PartitionsIAmCurrentlyWithin.RemoveAt(Index--);
        }

        // For nuke systems, every ship within 1000 units runs a panic check against the parent
        // ship, measured from where the shot ended.
        if (Origin.TypeData.Type == ShipSystemType.Nuke)
        {
            Combat.DoForShips(delegate(Ship ship)
            {
                if (WorldLocation.GetDistanceTo(ship.WorldLocation, false) > 1000)
                    return;
                ship.PanicCheck_NeabyNukeDetonation(Origin.ParentShip);
            });
        }
    }
    
    /// <summary>
    /// Read-only view of the position, so all writes go through SetWorldLocation.
    /// </summary>
    public Vector2 WorldLocation
    {
        get { return neverWriteDirectly_worldLocation; }
    }
    public void SetWorldLocation(float x, float y)
    {
        // An unchanged position returns early, so partitioning is updated only when the shot
        // actually moves.
        if (x == neverWriteDirectly_worldLocation.x && y == neverWriteDirectly_worldLocation.y)
            return;

        neverWriteDirectly_worldLocation.x = x;
        neverWriteDirectly_worldLocation.y = y;

        // Membership is computed from the new point and this type's collision radius. The shot can
        // sit in several partitions, and the collision loops search every one of them.
        Combat.PartitionedSpace.UpdatePartitioningFor(PartitionsIAmCurrentlyWithin, WorldLocation.ToZenmevelPoint(), TypeData.CollisionRadius, null, this, null);
    }
    /// <summary>
    /// Convenience overload that splits the vector into x and y.
    /// </summary>
    public void SetWorldLocation(Vector2 point)
    {
        SetWorldLocation(point.x, point.y);
    }
}
