/*
 * Models one piece of drifting combat debris. Create rolls its velocity, spin and angle from the
 * combat random source, adds it to the combat's debris list and may seed a small cluster of
 * followers. Each step, DoDebrisStepLogic advances its angle and position, stretches vertical
 * motion inside gravity wells, counts down escape-pod absorption and reports when the piece should
 * go. Every position change goes through SetWorldLocation, which keeps
 * PartitionsIAmCurrentlyWithin in step with the combat's partitioned space; DoOnRemovalLogic
 * empties those partitions again. SerializeTo and DeserializeFrom share one field order, and
 * RenderDebris draws the sprite, the escape-pod beams and the turn countdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Debris
{
    public DebrisTypeData TypeData;
    /// <summary>
    /// NEVER write to this directly, as it has a *setter* to make sure the partitioning is updated
    /// </summary>
    public Vector2 neverWriteDirectly_worldLocation = ZenmevelPoint.ZeroZeroPoint.ToVector2();
    public Vector2 WorldLocation { get { return neverWriteDirectly_worldLocation; } }
    /// <summary>
    /// Returns early when both coordinates already match, so no partition update runs. Otherwise it
    /// hands the new point and the type's radius to the partitioned space, together with this
    /// debris's own partition list so that the list can be brought up to date.
    /// </summary>
    public void SetWorldLocation( float x, float y )
    {
        if ( x == this.neverWriteDirectly_worldLocation.x && y == this.neverWriteDirectly_worldLocation.y )
            return;

        this.neverWriteDirectly_worldLocation.x = x;
        this.neverWriteDirectly_worldLocation.y = y;
        Combat.PartitionedSpace.UpdatePartitioningFor( this.PartitionsIAmCurrentlyWithin, this.WorldLocation.ToZenmevelPoint(), this.TypeData.Radius, null, null, this );
    }
    public void SetWorldLocation( Vector2 point )
    {
        this.SetWorldLocation( point.x, point.y );
    }
    /// <summary>
    /// Starts at -1 and keeps that value for debris made with a Ship, because only natural spawns
    /// roll an angle.
    /// </summary>
    public double CurrentAngleRadians = -1;
    public Vector2 CurrentVector;
    public float RotationSpeedRadians;
    public bool NotSpawnedNaturally;
    /// <summary>
    /// Counted down on every step and can go below zero. RenderDebris fades the sprite only while
    /// this is above zero, and escape pods cannot be absorbed until it reaches zero.
    /// </summary>
    public float RemainingFadeInTime;
    /// <summary>
    /// Defaults to -1. RenderDebris shows the countdown text for escape pods only when this is
    /// above zero.
    /// </summary>
    public int TurnsRemainingBeforeDisappear = -1;
    /// <summary>
    /// Seconds spent within 450 units of the player ship, capped at 0.33. Leaving that range resets
    /// it to zero.
    /// </summary>
    public float EscapePodAbsorptionTime = 0f;
    public List<PartitionedSpace.Partition> PartitionsIAmCurrentlyWithin = new List<PartitionedSpace.Partition>();

    /// <summary>
    /// Countdown that gates the distance-from-center check in DoDebrisStepLogic; the check runs on
    /// any step where this is at or below zero.
    /// </summary>
    private float TimeUntilNextDistanceFromCenterCheck = 0f;

    public delegate void ProcessorDelegate( Debris Item );

    /// <summary>
    /// Read fresh from World.Instance on every access, so it always follows whichever combat is
    /// current.
    /// </summary>
    private static CombatEncounter Combat { get { return World.Instance.CurrentCombat; } }

    /// <summary>
    /// Only type data and image preloading happen here. The location stays at the zero point until
    /// a caller sets it, which Create and DeserializeFrom both do.
    /// </summary>
    private Debris( DebrisType Type )
    {
        this.TypeData = Type.GetData();
        this.PreloadAllImages();
    }

    /// <summary>
    /// Applies three speed rules. A non-null Ship gives 40 times 0.9–1.1 (36 to 44) in a random
    /// whole-degree direction, with no spin or angle. Space junk gets 200 times the severity's
    /// speed multipliers, aimed along the line to the combat center. Other debris gets 100 times
    /// the type's own multipliers, in any direction.
    /// </summary>
    public static Debris Create( DebrisType Type, ZenmevelPoint Location, Ship Ship, bool SeedCluster )
    {
        Debris Result = new Debris( Type );
        Result.SetWorldLocation( Location.ToVector2() );

        if ( Ship != null )
        {
            Result.NotSpawnedNaturally = true;
            float size = 40.0f *
                         World.Instance.CombatRandom.NextFloat( 0.9f, 1.1f ); //some more variety
            if ( size > 0 )
            { //@security: RAND
                float Rad = (float)Mat.DegreesToRadiansD( World.Instance.CombatRandom.Next( 0, 360 ) );
                Result.CurrentVector.x = (float)Math.Cos( Rad ) * size;
                Result.CurrentVector.y = (float)Math.Sin( Rad ) * size;
            }
        }
        else
        {
            if ( Result.TypeData.IsSpaceJunk )
            {
                // Matches the 0.75 that RenderDebris uses to turn the remaining fade time into
                // alpha.
                Result.RemainingFadeInTime = 0.75f;
                // With no current combat, space junk keeps a zero velocity and only its spin and
                // angle are rolled.
                if ( Combat != null )
                {
                    // Indexes the severity table, so SpaceJunkSeverityData.Initialize must already
                    // have filled Lookup. At severity 8 the speed lands between 200×1.3=260 and
                    // 200×1.8=360.
                    var data = SpaceJunkSeverityData.Lookup[Combat.SpaceJunkSeverity];
                    float size = 200.0f * World.Instance.CombatRandom.NextFloat( data.MinSpeedMultiplier, data.MaxSpeedMultiplier );
                    if ( size > 0 )
                    { //@security: RAND
                        float Rad = (float)Mat.AngleBetweenPointsRadiansDouble( Location, Configuration.CombatCenter );
                        // The jitter is at most 0.08726647 radians, about 5 degrees, to either
                        // side.
                        Rad = (float)Mat.SafeAngleAddRadians( Rad, 0.08726647f * World.Instance.CombatRandom.NextFloat( -1.0f, 1.0f ) ); //pick a random angle, but restrict it so it only goes like 10 degrees off of straight down the center
                        Result.CurrentVector.x = (float)Math.Cos( Rad ) * size;
                        Result.CurrentVector.y = (float)Math.Sin( Rad ) * size;
                    }
                }
                // Spin is a signed fraction of the type's maximum, so the piece can turn either
                // way.
                Result.RotationSpeedRadians = Result.TypeData.RotationSpeedRadiansMax *
                                              World.Instance.CombatRandom.NextFloat( -1f, 1f ); //@security: RAND
                Result.CurrentAngleRadians = World.Instance.CombatRandom.NextFloat( 0, Mat.RadOf360 ); //@security: RAND
            }
            else
            {
                float size = 100.0f * World.Instance.CombatRandom.NextFloat( Result.TypeData.SpeedMinMultiplier, Result.TypeData.SpeedMaxMultiplier );
                if ( size > 0 )
                { //@security: RAND
                    float Rad = World.Instance.CombatRandom.NextFloat( 0, Mat.RadOf360 );
                    Result.CurrentVector.x = (float)Math.Cos( Rad ) * size;
                    Result.CurrentVector.y = (float)Math.Sin( Rad ) * size;
                }
                Result.RotationSpeedRadians = Result.TypeData.RotationSpeedRadiansMax *
                                              World.Instance.CombatRandom.NextFloat( -1f, 1f ); //@security: RAND
                Result.CurrentAngleRadians = World.Instance.CombatRandom.NextFloat( 0, Mat.RadOf360 ); //@security: RAND
            }
        }
        // The leader is added to the list before any cluster members are created.
        Combat.DebrisObjects.Add( Result );

        if ( SeedCluster == true )
        {
            // The follower count is rolled once. Each follower is placed around the leader and
            // then nudged away from collisions by the combat helper.
            int count = World.Instance.CombatRandom.Next( 1, 5 );
            for ( int i = 0; i < count; i++ )
            {
                ZenmevelPoint pos = Mat.GetRandomPointFromCircleCenter( World.Instance.CombatRandom, ZenmevelPoint.FromUnityVector2( Result.WorldLocation ), 100, 300 );

                pos = Combat.Helper_OffsetDebrisSeedingPointToAvoidCollision( Type.GetData(), pos, out bool didSucceed );
                // One failed placement stops the whole cluster, so fewer followers than rolled may
                // appear.
                if ( didSucceed == false )
                    break;

                // Followers pass false for SeedCluster, so they never seed clusters of their own.
                // Each then copies the leader's velocity so the group drifts together, while
                // keeping its own rolled spin and angle.
                Debris spawnedAdjacentDebris = Create( Type, pos, Ship, false );
                spawnedAdjacentDebris.CurrentVector = Result.CurrentVector;
            }
        }

        return Result;
    }

    /// <summary>
    /// Writes ten values in a fixed order that DeserializeFrom reads back. The angle is narrowed
    /// from double to float. EscapePodAbsorptionTime, the partition list and the distance-check
    /// countdown are not written.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( (int)this.TypeData.Type )
            .AddItem( this.WorldLocation.x )
            .AddItem( this.WorldLocation.y )
            .AddItem( (float)this.CurrentAngleRadians )
            .AddItem( this.CurrentVector.x )
            .AddItem( this.CurrentVector.y )
            .AddItem( this.RotationSpeedRadians )
            .AddItem( this.NotSpawnedNaturally )
            .AddItem( this.RemainingFadeInTime )
            .AddItem( this.TurnsRemainingBeforeDisappear );
    }
    public static Debris DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork,
                                          WorldSerializationVersion DeserializingWorldVersion )
    {
        // Reads the fields in the order SerializeTo writes them. Unlike Create, it neither adds
        // the result to the combat's debris list nor seeds a cluster.
        DebrisType Type = (DebrisType)InputBuffer.ReadInt32();
        Debris Result = new Debris( Type );
        // C# evaluates arguments left to right, so x is read before y, matching the write order.
        Result.SetWorldLocation( InputBuffer.ReadFloat(), InputBuffer.ReadFloat() );
        Result.CurrentAngleRadians = InputBuffer.ReadFloat();
        Result.CurrentVector.x = InputBuffer.ReadFloat();
        Result.CurrentVector.y = InputBuffer.ReadFloat();
        Result.RotationSpeedRadians = InputBuffer.ReadFloat();
        Result.NotSpawnedNaturally = InputBuffer.ReadBool();
        Result.RemainingFadeInTime = InputBuffer.ReadFloat();
        // Older world versions did not store this value, so for them it stays at -1.
        if ( DeserializingWorldVersion >= WorldSerializationVersion.JackOfAllTrades_Phase6 )
            Result.TurnsRemainingBeforeDisappear = InputBuffer.ReadInt32();
        return Result;
    }

    public void PreloadAllImages()
    {
        this.TypeData.PreloadAllImages();
    }

    public void RenderDebris( UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow )
    {
        Color useColor = ColorMath.White;
        if ( this.RemainingFadeInTime > 0 )
        {
            // Alpha ramps from 0 at 0.75 seconds remaining up to 255 at zero; with 0.5 seconds
            // left it is 255×0.25/0.75 = 85.
            int alpha = Mathf.RoundToInt( 255f * ( 0.75f - this.RemainingFadeInTime ) / 0.75f );
            useColor = ColorMath.FromARGB( alpha, useColor );
        }

        GameImage image = this.TypeData.Image;
        // A missing image or a negative x ends the draw early, which also skips the beams and the
        // countdown text.
        if ( image == null )
            return;
        if ( this.WorldLocation.x < 0 )
            return;
        float DegreeRotation = Mat.RadiansToDegrees( (float)this.CurrentAngleRadians );
        float Scale = 1.0f;
        // Zooming out below 1 enlarges the sprite, so zoom 0.5 gives scale 1.5; a zoom at or above
        // 1 leaves the scale at 1.0.
        if ( Game.Instance.Zoom < 1.0f )
            Scale += ( 1.0f - Game.Instance.Zoom ) * 1.0f;

        //HACK: gross
        if ( this.TypeData.IsEscapePod && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 )
            R.DrawImageScaled( image, Mathf.RoundToInt( this.WorldLocation.x ), Mathf.RoundToInt( this.WorldLocation.y ), ColorMath.FromAlphaAndColor(ColorMath.LightGreen, 0.5f), ShaderType.Experimental, DegreeRotation, 0.0f, Scale* (1.2f+Mathf.Sin(Time.time*8)*0.2f),
                false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_DebrisBySeries );

        // The escape-pod highlight drawn just before this line pulses between 1.0 and 1.4 times
        // Scale as sin(time×8) swings between -1 and 1.
        R.DrawImageScaled( image, Mathf.RoundToInt( this.WorldLocation.x ), Mathf.RoundToInt( this.WorldLocation.y ), useColor, ShaderType.Normal, DegreeRotation, 0.0f, Scale,
            false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_DebrisBySeries );

        // Beams appear only while absorption is under way, a player ship exists and the combat has
        // not concluded.
        if (this.TypeData.IsEscapePod && this.EscapePodAbsorptionTime > 0 && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null && World.Instance.CurrentCombat.GetCombatConclusion() == ContractConclusionType.NotConcluded )
        { //just draw some beams for fun
            // Grows with absorption time: 0.1 at the start, 0.6 at 0.165 seconds and 1.1 at the
            // 0.33 cap.
            float beamPercentage = 0.1f + ( ( this.EscapePodAbsorptionTime / 0.33f ) * 1f );
            ShotTypeData StandardData = ShotType.CaptureBeam.GetData();
            // Advances the shared capture-beam animator from the shot type data by the frame
            // delta, once for each escape pod drawn.
            StandardData.AnimatorToCopy_Friend.UpdateNonSim( Game.Instance.GameDeltaTime );
            IGameImage basisImage_friend = StandardData.AnimatorToCopy_Friend.Image;
            {
                // Nine beams run from the player ship to this debris. They differ only in the
                // offset argument: zero, ±32 on each axis, and the four ±16 diagonals.
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                this.WorldLocation,
                ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint,
                Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );

                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(-32,0), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(32,0), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(0,-32), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(0,32), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(-16,16), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(16,-16), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(-16,-16), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
                Shot.DrawBeam( R, World.Instance.CurrentCombat.PlayerShip.WorldLocation,
                    this.WorldLocation,
                    ZenmevelPoint.Create(16,16), ZenmevelPoint.ZeroZeroPoint,
                    Color.white, ShotType.CaptureBeam.GetData().Type, beamPercentage,
                    basisImage_friend, DrawLayer.Combat_ShotsBySeriesSorted );
            }
        }

        // The countdown appears only between turns, when no action display time is left and the
        // next turn's movement is not yet set.
        if ( this.TypeData.IsEscapePod && this.TurnsRemainingBeforeDisappear > 0 && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 && !World.Instance.CurrentCombat.NextTurn_HasSetMovement )
        {
            // Converts the world position to screen coordinates because the text is drawn in
            // screen units.
            ZenmevelPoint SpriteLocation = Game.Instance.PointToCursor( ZenmevelPoint.FromUnityVector2( this.WorldLocation ) );
            R.DrawSpriteTextAutosized( this.TurnsRemainingBeforeDisappear.ToString(), SpriteLocation.X, SpriteLocation.Y, 
                10000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlowGreen, 14f, 
                DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false, null, SpriteText.Alignment_Type.Center,
                DrawLayer.Combat_ShipTitles );
        }
    }

    public void UpdateNonFixedAnimations()
    {
    }

    /// <summary>
    /// Advances one step scaled by EffectiveDeltaTime. Returns true when an escape pod finishes
    /// absorbing, when a piece flagged RemovedIfOutsidePlayArea reaches the despawn radius, or when
    /// any other piece goes to a negative x or y.
    /// </summary>
    public bool DoDebrisStepLogic( float EffectiveDeltaTime )
    {
        this.RemainingFadeInTime -= EffectiveDeltaTime;
        this.CurrentAngleRadians = Mat.SafeAngleAddRadians( this.CurrentAngleRadians, this.RotationSpeedRadians * EffectiveDeltaTime );
        // A working copy of the position, since Vector2 is a struct. The x coordinate moves at
        // once, y waits for the gravity adjustment, and the result is committed through
        // SetWorldLocation.
        Vector2 worldLocation = this.WorldLocation;
        worldLocation.x += this.CurrentVector.x * EffectiveDeltaTime;
        if ( this.TypeData.IsEscapePod && this.RemainingFadeInTime <= 0 )
        {
            // The distance test uses the position from before this step's x move.
            if ( World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null
                && Mat.ApproxDistanceBetweenPointsFast( this.WorldLocation, World.Instance.CurrentCombat.PlayerShip.WorldLocation, 450 ) < 450 )
            {
                this.EscapePodAbsorptionTime += EffectiveDeltaTime;
                if ( this.EscapePodAbsorptionTime >= 0.33f )
                {
                    this.EscapePodAbsorptionTime = 0.33f;
                    // Crediting the rescue returns true immediately, before the new position is
                    // committed.
                    World.Instance.CurrentCombat.PlayerRescuedPilotsByRace[this.TypeData.RelatedRace] += this.TypeData.CountOfRelatedRace;
                    Game.Instance.AddNonSimFloatingText( string.Format( Language.Current.GetValue( "RescuedPilots_Popup" ),
                        this.TypeData.CountOfRelatedRace,
                        this.TypeData.CountOfRelatedRace <= 1 ? this.TypeData.RelatedRace.GetData().GetName_ForCombatContext() : this.TypeData.RelatedRace.GetData().GetNamePlural_ForCombatContext() ),
                        ZenmevelPoint.FromUnityVector2( this.WorldLocation ), BitmapFontType.UnispaceGlow, 14f, -1, 2f, ColorMath.White,
                        DrawLayer.Combat_OrderLinesBySeries, DrawIn.GameUnits );
                    return true;
                }
            }
            else
                this.EscapePodAbsorptionTime = 0f;
        }

        float TemporaryEffectiveDeltaTime = EffectiveDeltaTime;
        // Gravity wells stretch only vertical travel, by lengthening the time step applied to y.
        if ( Combat.Location.GetData().GravWellIntensity > 0 )
        {
            // The second argument tells the gravity lookup whether the debris is moving toward
            // negative y.
            float GravAmount = Combat.GetGravityModifierFor( true, this.CurrentVector.y < 0 );
            if ( this.CurrentVector.x == 0 )
            {
                // Purely vertical motion gets the full gravity amount.
                TemporaryEffectiveDeltaTime = TemporaryEffectiveDeltaTime * ( 1 + GravAmount );
            }
            else
            {
                // Weighs how vertical the motion is. For velocity (30, 60) it is 1 - 0.5×0.5 =
                // 0.75, for (60, 30) it is 0.5×0.5 = 0.25, and equal magnitudes give 0.5. With
                // GravAmount 0.4 and a fraction of 0.75, y moves with 1.3 times the delta.
                float fraction;
                if ( Math.Abs( this.CurrentVector.y ) > Math.Abs( this.CurrentVector.x ) )
                    fraction = 1 - 0.5f * ( Math.Abs( this.CurrentVector.x ) / Math.Abs( this.CurrentVector.y ) );
                else if ( Math.Abs( this.CurrentVector.y ) < Math.Abs( this.CurrentVector.x ) )
                    fraction = 0.5f * ( Math.Abs( this.CurrentVector.y ) / Math.Abs( this.CurrentVector.x ) );
                else
                    fraction = 0.5f;
                TemporaryEffectiveDeltaTime = TemporaryEffectiveDeltaTime * ( 1 + GravAmount * fraction );
            }
        }

        worldLocation.y += this.CurrentVector.y * TemporaryEffectiveDeltaTime;

        this.SetWorldLocation( worldLocation );
        this.EmitOnMovementParticleEffects();
        if (this.TypeData.RemovedIfOutsidePlayArea)
        {
            // The countdown is reduced by the game's delta time rather than EffectiveDeltaTime;
            // the distance check runs only once it is at or below zero.
            if ( this.TimeUntilNextDistanceFromCenterCheck > 0 )
                this.TimeUntilNextDistanceFromCenterCheck -= Game.Instance.GameDeltaTime;
            else
            {
                // The same radius serves both as the approximation's limit and as the removal
                // threshold.
                if ( Mat.ApproxDistanceBetweenPointsFast( this.WorldLocation, Configuration.CombatCenter.ToVector2(), Combat.GetEffective_CombatDebrisDespawnSpawnEndRadius() ) >=
                    Combat.GetEffective_CombatDebrisDespawnSpawnEndRadius() )
                    return true;
            }
        }
        else if ( this.WorldLocation.x < 0 || this.WorldLocation.y < 0 )
            return true;
        return false;
    }

    private void EmitOnMovementParticleEffects()
    {
        //noop here
    }

    public void DoOnRemovalLogic()
    {
        // Each pass first takes this debris out of that partition's debris list. Removing at i and
        // then decrementing keeps i at 0, so every pass drops the first entry until the list is
        // empty.
        for ( int i = 0; i < this.PartitionsIAmCurrentlyWithin.Count; i++ )
        {
            this.PartitionsIAmCurrentlyWithin[i].Debris.Remove( this );
            this.PartitionsIAmCurrentlyWithin.RemoveAt( i-- );
        }
    }
}
