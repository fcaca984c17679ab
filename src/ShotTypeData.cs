using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-value data for ShotType: how the shot looks, sounds and moves, and whether it is a beam
/// that hits the moment it is fired.
/// </summary>
public class ShotTypeData
{
    public readonly ShotType Type;
    /// <summary>
    /// Each shot copies one of these, by the side it was fired for, starting on a random frame.
    /// </summary>
    public readonly OtherAnimator AnimatorToCopy_Friend;
    public readonly OtherAnimator AnimatorToCopy_Enemy;
    /// <summary>
    /// Drawn when a shot has no animator.
    /// </summary>
    public readonly IGameImage SingleImage_Friend;
    public readonly IGameImage SingleImage_Enemy;
    /// <summary>
    /// Two shots meet within the sum of their radii. The shots that intercept or destroy other
    /// shots have about half the distance they and the shots they meet close in one step at 60
    /// frames a second (interceptor missiles fly 35 a step, the shot-destroying shots up to 45, the
    /// fastest shots they meet 62), so the two cannot pass each other between two steps.
    /// </summary>
    public readonly int CollisionRadius = 0;
    public readonly bool IsHoming = false;
    /// <summary>
    /// How fast a homing shot can turn toward its target.
    /// </summary>
    public readonly float MaxAngularVelocityRadiansPerSecond = 0f;
    /// <summary>
    /// Beams hit at fire time and are drawn as a line from their origin system.
    /// </summary>
    public readonly bool UsesInstaFireAnimation = false;
    public readonly float BeamWidthMultiplier = 1f;
    /// <summary>
    /// A beam pulses by ScaleExtra at ScaleExtraDeltaSpeed only when both are above zero.
    /// </summary>
    public readonly float ScaleExtra = 0f;
    public readonly float ScaleExtraDeltaSpeed = 0f;
    /// <summary>
    /// Null enemy sound arrays fall back to the player ones; null player arrays play nothing.
    /// </summary>
    public readonly string[] PlayerShotGenerationSounds = null;
    public readonly string[] EnemyShotGenerationSounds = null;
    public readonly string[] PlayerShotHitSounds = null;
    public readonly string[] EnemyShotHitSounds = null;
    public readonly List<NonSimEffectSpawningProfile> OnHitHullParticles = null;
    public readonly List<NonSimEffectSpawningProfile> OnHitShieldParticles = null;
    public readonly List<NonSimEffectSpawningProfile> OnHitDebrisParticles = null;

    public static ShotTypeData[] Lookup = new ShotTypeData[(int)ShotType.Length];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( ShotType i = ShotType.None; i < ShotType.Length; i++ )
            { Lookup[(int)i] = new ShotTypeData(i); }
    }

    public ShotTypeData( ShotType Type )
    {
        this.Type = Type;

        bool proceed = true;
        switch ( this.Type )
        {
            case ShotType.None:
            case ShotType.Length:
                proceed = false;
                break;
            case ShotType.BulletSingle: break;
            case ShotType.MissileSmall: IsHoming = true; MaxAngularVelocityRadiansPerSecond = 3f; break;
            case ShotType.GravityLanceWeak: UsesInstaFireAnimation = true; break;
            case ShotType.GravityLanceStrong: UsesInstaFireAnimation = true; break;
            case ShotType.DoubleLaser: UsesInstaFireAnimation = true; break;
            case ShotType.InterceptorMissile: IsHoming = true; MaxAngularVelocityRadiansPerSecond = 3f; CollisionRadius = 48; break;
            case ShotType.Disruptor: break;
            case ShotType.Energy: break;
            case ShotType.Concussive: CollisionRadius = 40; break;
            case ShotType.ConcussiveHoming: IsHoming = true; MaxAngularVelocityRadiansPerSecond = 3f; break;
            case ShotType.Laser: UsesInstaFireAnimation = true; break;
            case ShotType.Healing: break;
            case ShotType.OrbitalBomb: break;
            case ShotType.Ion: break;
            case ShotType.Piercing: CollisionRadius = 40; break;
            case ShotType.CaptureBeam: UsesInstaFireAnimation = true; break;
            case ShotType.BulletDouble: break;
            case ShotType.BountyHunterShot: break;
            case ShotType.TargetAngleDisplay: break;
            case ShotType.BulletAngleDisplay: break;
            case ShotType.SolarMapLance: UsesInstaFireAnimation = true; break;
            case ShotType.SolarMapIonCannon: break;
            case ShotType.Crawler: break;
            case ShotType.CurveBar: break;
            case ShotType.EnergyActive: break;
            case ShotType.HoleShot: break;
            case ShotType.Pointer: break;
            case ShotType.ObscuraBullet: break;
            case ShotType.ObscuraConcussive: break;
            case ShotType.ObscuraEnergy: break;
            case ShotType.ObscuraGravityWave: break;
            case ShotType.ObscuraPiercing: break;
            case ShotType.ObscuraBulletYellow: break;
            case ShotType.ObscuraConcussiveYellow: break;
            case ShotType.ObscuraEnergyYellow: break;
            case ShotType.ObscuraGravityWaveYellow: break;
            case ShotType.ObscuraPiercingYellow: break;
            case ShotType.ObscuraBulletRed: break;
            case ShotType.ObscuraConcussiveRed: break;
            case ShotType.ObscuraEnergyRed: break;
            case ShotType.ObscuraGravityWaveRed: break;
            case ShotType.ObscuraPiercingRed: break;
            case ShotType.ObscuraBulletPurple: break;
            case ShotType.ObscuraConcussivePurple: break;
            case ShotType.ObscuraEnergyPurple: break;
            case ShotType.ObscuraGravityWavePurple: break;
            case ShotType.ObscuraPiercingPurple: break;
            case ShotType.ObscuraBulletTeal: break;
            case ShotType.ObscuraConcussiveTeal: break;
            case ShotType.ObscuraEnergyTeal: break;
            case ShotType.ObscuraGravityWaveTeal: break;
            case ShotType.ObscuraPiercingTeal: break;
            case ShotType.RaceSingle_Acutian: break;
            case ShotType.RaceSingle_Andor: break;
            case ShotType.RaceSingle_Boarine: break;
            case ShotType.RaceSingle_Burlust: break;
            case ShotType.RaceSingle_Evuck: break;
            case ShotType.RaceSingle_Peltian: break;
            case ShotType.RaceSingle_Skylaxian: break;
            case ShotType.RaceSingle_Thoraxian: break;
            case ShotType.RaceDouble_Acutian: break;
            case ShotType.RaceDouble_Andor: break;
            case ShotType.RaceDouble_Boarine: break;
            case ShotType.RaceDouble_Burlust: break;
            case ShotType.RaceDouble_Evuck: break;
            case ShotType.RaceDouble_Peltian: break;
            case ShotType.RaceDouble_Skylaxian: break;
            case ShotType.RaceDouble_Thoraxian: break;
            case ShotType.CurveBarGreen: break;
            default:
                throw new Exception( "ShotTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }

        if ( proceed )
        {
            // The enum name is part of the image path, so renaming a value needs a matching asset
            // rename. Friend and enemy shots use the same image.
            string imageName = "Ships/Shots/" + this.Type;
            SingleImage_Friend = Game.Instance.LoadImage( imageName, 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
            SingleImage_Enemy = SingleImage_Friend;
            AnimatorToCopy_Friend = OtherAnimator.Create( imageName, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, 32, SpriteDict.d128 );
            AnimatorToCopy_Enemy = AnimatorToCopy_Friend;
        }
    }

    /// <summary>
    /// Deliberately empty; the images are already requested in the constructor.
    /// </summary>
    public void PreloadAllImages()
    {
    }
}
