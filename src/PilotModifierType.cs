/*
 * Defines the pilot modifiers a player can pick and maps each one to a fixed list of
 * ShipModifierType entries plus a localized display name. PilotModifierTypeData.Initialize builds
 * one data object per modifier into the static Lookup array, indexed by the enum's integer value.
 * GetData reads that array, so Initialize has to run before any GetData call. The generic wrapper
 * is a fixed-size array addressed by PilotModifierType instead of by int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//this contains all pilot modifier types
public enum PilotModifierType
{
    None, //always have "none" first, and don't make player get the option to choose it.  it's sorta baked in that this is the first option
    AcutianSpeed,
    AndorDefensive,
    BoarineTanklike,
    BurlustPulverizer,
    EvuckTripleBulletWeak,
    EvuckTripleBulletInterceptor,
    EvuckTripleMultigun,
    PeltianExplosiveBulletWeak,
    PeltianExplosiveBulletInterceptor,
    PeltianExplosiveMultigun,
    SkylaxianRange,
    ThoraxianTerror,
    AcutianFlagshipSpeed,
    PeltianExplosiveFlagship,
    EvuckTripleSniperBullet,

    /// <summary>
    /// Length is the count sentinel. None is 0 and EvuckTripleSniperBullet is 15, so Length is 16,
    /// which sizes Lookup and any wrapper array built from it.
    /// </summary>
    Length
}

public static class PilotModifierTypeExtensionMethods
{
    /// <summary>
    /// Reads the slot that Initialize filled. Before Initialize every slot is null, and the None
    /// slot stays null even afterwards, so GetData on None returns null.
    /// </summary>
    public static PilotModifierTypeData GetData(this PilotModifierType Type)
    {
        return PilotModifierTypeData.Lookup[(int)Type];
    }
}

//for ease of readability/confidence in code, this class is distinct
public class ZenmevelEnumIndexedArray_PilotModifierType<T>
{
    private readonly T[] internalArray = null;

    /// <summary>
    /// The parameter only supplies the size, normally PilotModifierType.Length, which gives one
    /// slot per enum value before Length.
    /// </summary>
    public ZenmevelEnumIndexedArray_PilotModifierType( PilotModifierType Length)
    {
        internalArray = new T[(int)Length];
    }
    /// <summary>
    /// The key is cast to its integer position; a value outside 0 to size-1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public T this[PilotModifierType key]
    {
        get
        {
            return internalArray[(int) key];
        }
        set
        {
            internalArray[(int) key] = value;
        }
    }
}

//contains all the data for PilotModifierType objects
public class PilotModifierTypeData
{
    public readonly PilotModifierType Type;
    public readonly string Name = "";
    public readonly List<ShipModifierType> Modifiers = new List<ShipModifierType>();

    //you shouldn't need to change anything here, but add your stuffs below in the constructor. easy peasy! :)
    public PilotModifierTypeData( PilotModifierType Type )
    {
        this.Type = Type;
        // None and Length get an empty modifier list. Each listed modifier adds its own fixed set,
        // and any value with no case, such as an out-of-range integer cast to the enum, reaches
        // the throwing default.
        switch ( this.Type )
        {
            case PilotModifierType.None: // fall through
            case PilotModifierType.Length: break;
            case PilotModifierType.AcutianSpeed:
                Modifiers.Add(ShipModifierType.DeploymentSpeed175);
            break;
            case PilotModifierType.AndorDefensive:
                Modifiers.Add(ShipModifierType.HealthBoost25);
                Modifiers.Add(ShipModifierType.AttackPenalty50);
            break;
            case PilotModifierType.BoarineTanklike:
                Modifiers.Add(ShipModifierType.HealthBoost100);
                Modifiers.Add(ShipModifierType.SpeedPenalty50);
            break;
            case PilotModifierType.BurlustPulverizer:
                Modifiers.Add(ShipModifierType.AttackBonus100);
                Modifiers.Add(ShipModifierType.SpeedBoost25);
            break;
            case PilotModifierType.EvuckTripleBulletWeak:
                Modifiers.Add(ShipModifierType.TripleBulletWeak);
            break;
            case PilotModifierType.EvuckTripleBulletInterceptor:
                Modifiers.Add(ShipModifierType.TripleBulletInterceptor);
            break;
            case PilotModifierType.EvuckTripleMultigun:
                Modifiers.Add(ShipModifierType.TripleMultigun);
            break;
            case PilotModifierType.PeltianExplosiveBulletWeak:
                Modifiers.Add(ShipModifierType.ExplosiveBulletWeak);
                Modifiers.Add(ShipModifierType.HealthPenalty25);
            break;
            case PilotModifierType.PeltianExplosiveBulletInterceptor:
                Modifiers.Add(ShipModifierType.ExplosiveBulletInterceptor);
                Modifiers.Add(ShipModifierType.HealthPenalty25);
            break;
            case PilotModifierType.PeltianExplosiveMultigun:
                Modifiers.Add(ShipModifierType.ExplosiveMultigun);
                Modifiers.Add(ShipModifierType.HealthPenalty25);
            break;
            case PilotModifierType.SkylaxianRange:
                Modifiers.Add(ShipModifierType.RangeBonus50);
            break;
            case PilotModifierType.ThoraxianTerror:
                Modifiers.Add(ShipModifierType.AttackBonus50);
                Modifiers.Add(ShipModifierType.ShotSpeedBonus75);
            break;
            case PilotModifierType.AcutianFlagshipSpeed:
                Modifiers.Add(ShipModifierType.SpeedBoost100);
            break;
            case PilotModifierType.PeltianExplosiveFlagship:
                Modifiers.Add(ShipModifierType.ExplosiveHomingMissileWeak);
                Modifiers.Add(ShipModifierType.HealthPenalty25);
            break;
            case PilotModifierType.EvuckTripleSniperBullet:
                Modifiers.Add(ShipModifierType.TripleSniperBullet);
            break;
            default: throw new Exception( "PilotModifierTypeData.ctor: no switch case defined for '" + this.Type + "'!" );
        }
        // The key is built from the enum member's name, for example
        // "PilotModifierType_Name_AcutianSpeed" for AcutianSpeed.
        Name = Language.Current.GetValue("PilotModifierType_Name_" + Type);
    }

    public static PilotModifierTypeData[] Lookup = new PilotModifierTypeData[(int)PilotModifierType.Length];
    private static bool HasInitialized = false;

    public static void Initialize()
    {
        // Makes repeated calls no-ops, so existing data objects are never rebuilt or replaced.
        if ( HasInitialized ) return;
        HasInitialized = true;

        // The loop starts at AcutianSpeed, so Lookup[0] (None) is never filled. It stops before
        // Length, which fills slots 1 to 15 of the 16.
        for ( PilotModifierType type = PilotModifierType.AcutianSpeed; type < PilotModifierType.Length; type++ )
            Lookup[(int)type] = new PilotModifierTypeData( type );
    }

    //you shouldn't need to update this one
    public void PreloadAllImages()
    {
    }
}
