using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-value data for DebrisType: the kind of debris, its image and collision radius, how it
/// moves, and the lists the combat code draws random debris from.
/// </summary>
public class DebrisTypeData
{
    /// <summary>
    /// Set once in the constructor; Initialize stores one instance per value in Lookup.
    /// </summary>
    public readonly DebrisType Type;
    public readonly GameImage Image;
    /// <summary>
    /// Collision radius in world units: half the image's size, so the disc fills the sprite.
    /// </summary>
    public readonly int Radius;
    /// <summary>
    /// The constructor sets at most one of these four kinds per type; None and Length leave all
    /// four false.
    /// </summary>
    public readonly bool IsAsteroid = false;
    public readonly bool IsIceChunk = false;
    public readonly bool IsSpaceJunk = false;
    public readonly bool IsEscapePod = false;
    /// <summary>
    /// Escape pods carry pilots of this race; CountOfRelatedRace is how many.
    /// </summary>
    public readonly RaceType RelatedRace = RaceType.None;
    /// <summary>
    /// Set to 1 for every escape pod, group or single; other types keep 0.
    /// </summary>
    public readonly int CountOfRelatedRace = 0;
    /// <summary>
    /// Spin speed is this times a random factor from -1 to 1, so either direction.
    /// </summary>
    public readonly float RotationSpeedRadiansMax = 0.5f;
    /// <summary>
    /// No constructor case changes these, so every type scales its speed by exactly 1.
    /// </summary>
    public readonly float SpeedMinMultiplier = 1f;
    public readonly float SpeedMaxMultiplier = 1f;
    public readonly bool RemovedIfOutsidePlayArea = false;

    /// <summary>
    /// Indexed by (int)DebrisType and filled only by Initialize, which also stores an entry for
    /// None with no image and radius 0.
    /// </summary>
    public static DebrisTypeData[] Lookup = new DebrisTypeData[(int)DebrisType.Length];
    public static readonly List<DebrisTypeData> Asteroids = new List<DebrisTypeData>();
    public static readonly List<DebrisTypeData> IceChunks = new List<DebrisTypeData>();
    public static readonly List<DebrisTypeData> SpaceJunks = new List<DebrisTypeData>();
    /// <summary>
    /// Holds a list for every size before Length, including None; junk types only add to Small,
    /// Medium and Large.
    /// </summary>
    public static readonly ZenmevelEnumIndexedArray_SpaceJunkSize<List<DebrisTypeData>> SpaceJunksBySize = new ZenmevelEnumIndexedArray_SpaceJunkSize<List<DebrisTypeData>>( SpaceJunkSize.Length );
    /// <summary>
    /// Indexed by (int)RaceType; the None slot stays null.
    /// </summary>
    public static readonly DebrisTypeData[] EscapePods = new DebrisTypeData[(int)RaceType.Length];
    /// <summary>
    /// Same indexing as EscapePods, for the single-pilot pods.
    /// </summary>
    public static readonly DebrisTypeData[] EscapePodsSingle = new DebrisTypeData[(int)RaceType.Length];
    private static bool HasInitialized = false;
    /// <summary>
    /// Runs once. The flag is set before the loop, so if a constructor throws partway the tables
    /// stay partly filled and later calls return without retrying. Constructors load images through
    /// Game.Instance, so that must exist first.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        // The per-size lists must exist before the type loop adds junk to them.
        for ( SpaceJunkSize size = SpaceJunkSize.None; size < SpaceJunkSize.Length; size++ )
            SpaceJunksBySize[size] = new List<DebrisTypeData>();
        for ( DebrisType i = DebrisType.None; i < DebrisType.Length; i++ )
        {
            DebrisTypeData data = new DebrisTypeData( i );
            Lookup[(int)i] = data;
            if ( data.IsAsteroid )
                Asteroids.Add( data );
            if ( data.IsIceChunk )
                IceChunks.Add( data );
            if ( data.IsSpaceJunk )
            {
                SpaceJunks.Add( data );
                SpaceJunksBySize[data.JunkSize].Add( data );
            }
            if ( data.IsEscapePod )
            {
                // Each race has one group pod and one single pod; a second type for the same race
                // and kind would overwrite the slot.
                if ( data.IsSingleEscapePod )
                    EscapePodsSingle[(int)data.RelatedRace] = data;
                else
                    EscapePods[(int)data.RelatedRace] = data;
            }
        }
    }

    /// <summary>
    /// Used only by Initialize to route this type into the per-size list or the single-pod table.
    /// </summary>
    private readonly SpaceJunkSize JunkSize = SpaceJunkSize.None;
    private readonly bool IsSingleEscapePod = false;

    public DebrisTypeData( DebrisType Type )
    {
        this.Type = Type;

        // Stays 0 for None and Length, which then get no image and radius 0.
        int imageSize = 0;
        switch ( this.Type )
        {
            case DebrisType.None:
            case DebrisType.Length:
                break;
            case DebrisType.AsteroidSmall1:
            case DebrisType.AsteroidSmall2:
                IsAsteroid = true;
                imageSize = 64;
                break;
            case DebrisType.AsteroidMedium1:
            case DebrisType.AsteroidMedium2:
            case DebrisType.AsteroidMedium3:
            case DebrisType.AsteroidMedium4:
                IsAsteroid = true;
                imageSize = 128;
                break;
            case DebrisType.AsteroidLarge1:
                IsAsteroid = true;
                imageSize = 256;
                break;
            case DebrisType.AsteroidHuge1:
            case DebrisType.AsteroidHuge2:
                IsAsteroid = true;
                imageSize = 512;
                break;
            case DebrisType.IceChunkSmall1:
                IsIceChunk = true;
                imageSize = 64;
                break;
            case DebrisType.IceChunkMedium1:
            case DebrisType.IceChunkMedium2:
            case DebrisType.IceChunkMedium3:
                IsIceChunk = true;
                imageSize = 128;
                break;
            case DebrisType.IceChunkLarge1:
            case DebrisType.IceChunkLarge2:
            case DebrisType.IceChunkLarge3:
            case DebrisType.IceChunkLarge4:
                IsIceChunk = true;
                imageSize = 256;
                break;
            case DebrisType.SpaceJunkSmall1:
            case DebrisType.SpaceJunkSmall2:
            case DebrisType.SpaceJunkSmall3:
            case DebrisType.SpaceJunkSmall4:
            case DebrisType.SpaceJunkSmall5:
            case DebrisType.SpaceJunkSmall6:
            case DebrisType.SpaceJunkSmall7:
            case DebrisType.SpaceJunkSmall8:
            case DebrisType.SpaceJunkSmall9:
                IsSpaceJunk = true;
                JunkSize = SpaceJunkSize.Small;
                imageSize = 64;
                break;
            case DebrisType.SpaceJunkMedium1:
            case DebrisType.SpaceJunkMedium2:
            case DebrisType.SpaceJunkMedium3:
            case DebrisType.SpaceJunkMedium4:
            case DebrisType.SpaceJunkMedium5:
            case DebrisType.SpaceJunkMedium6:
            case DebrisType.SpaceJunkMedium7:
            case DebrisType.SpaceJunkMedium8:
            case DebrisType.SpaceJunkMedium9:
                IsSpaceJunk = true;
                JunkSize = SpaceJunkSize.Medium;
                imageSize = 128;
                break;
            case DebrisType.SpaceJunkLarge1:
            case DebrisType.SpaceJunkLarge2:
            case DebrisType.SpaceJunkLarge3:
            case DebrisType.SpaceJunkLarge4:
            case DebrisType.SpaceJunkLarge5:
            case DebrisType.SpaceJunkLarge6:
            case DebrisType.SpaceJunkLarge7:
            case DebrisType.SpaceJunkLarge8:
            case DebrisType.SpaceJunkLarge9:
                IsSpaceJunk = true;
                JunkSize = SpaceJunkSize.Large;
                imageSize = 256;
                break;
            case DebrisType.EscapePod_Acutian:
                IsEscapePod = true;
                RelatedRace = RaceType.Acutian;
                imageSize = 64;
                break;
            case DebrisType.EscapePod_Andor:
                IsEscapePod = true;
                RelatedRace = RaceType.Andor;
                imageSize = 64;
                break;
            case DebrisType.EscapePod_Boarine:
                IsEscapePod = true;
                RelatedRace = RaceType.Boarine;
                imageSize = 64;
                break;
            case DebrisType.EscapePod_Burlust:
                IsEscapePod = true;
                RelatedRace = RaceType.Burlust;
                imageSize = 64;
                break;
            case DebrisType.EscapePod_Evuck:
                IsEscapePod = true;
                RelatedRace = RaceType.Evuck;
                imageSize = 64;
                break;
            case DebrisType.EscapePod_Peltian:
                IsEscapePod = true;
                RelatedRace = RaceType.Peltian;
                imageSize = 64;
                break;
            case DebrisType.EscapePod_Skylaxian:
                IsEscapePod = true;
                RelatedRace = RaceType.Skylaxian;
                imageSize = 64;
                break;
            case DebrisType.EscapePod_Thoraxian:
                IsEscapePod = true;
                RelatedRace = RaceType.Thoraxian;
                imageSize = 64;
                break;
            case DebrisType.EscapePodSingle_Acutian:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Acutian;
                imageSize = 32;
                break;
            case DebrisType.EscapePodSingle_Andor:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Andor;
                imageSize = 32;
                break;
            case DebrisType.EscapePodSingle_Boarine:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Boarine;
                imageSize = 32;
                break;
            case DebrisType.EscapePodSingle_Burlust:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Burlust;
                imageSize = 32;
                break;
            case DebrisType.EscapePodSingle_Evuck:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Evuck;
                imageSize = 32;
                break;
            case DebrisType.EscapePodSingle_Peltian:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Peltian;
                imageSize = 32;
                break;
            case DebrisType.EscapePodSingle_Skylaxian:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Skylaxian;
                imageSize = 32;
                break;
            case DebrisType.EscapePodSingle_Thoraxian:
                IsEscapePod = true;
                IsSingleEscapePod = true;
                RelatedRace = RaceType.Thoraxian;
                imageSize = 32;
                break;
            // Any new DebrisType value needs a case here, or Initialize throws on reaching it.
            default:
                throw new Exception( "DebrisTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }

        // Junk and ice drift through the battle and are spawned anew at its edge (junk up to its
        // cap, ice back to its level), so they are cleared once past the despawn radius. A
        // location's asteroids are never spawned again and stay; escape pods expire after three
        // turns.
        RemovedIfOutsidePlayArea = IsSpaceJunk || IsIceChunk;

        // The pod count, radius and image are set only for types with an image size.
        if ( imageSize > 0 )
        {
            if ( IsEscapePod )
                CountOfRelatedRace = 1;
            // Example: a medium asteroid with imageSize 128 gets Radius 64; a single pod with 32
            // gets 16.
            Radius = imageSize / 2;
            // The asset path is the enum name, e.g. Ships/Debris/AsteroidSmall1, so renaming a
            // DebrisType value changes which file is loaded.
            Image = Game.Instance.LoadImage( "Ships/Debris/" + this.Type, imageSize, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
        }
    }

    /// <summary>
    /// Deliberately empty; the image is already requested in the constructor.
    /// </summary>
    public void PreloadAllImages()
    {
    }
}
