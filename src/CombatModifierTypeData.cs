/*
 * Maps each combat modifier kind to its data record, which holds the effect type it applies.
 * GetData reads the shared Lookup array by the enum's integer value, and Initialize fills that
 * array once. A generic array wrapper indexed directly by CombatModifierType is also defined here.
 * GetData returns null for any type until Initialize has run.
 */
using System;

public static class CombatModifierTypeExtensionMethods
{
  public static CombatModifierTypeData GetData( this CombatModifierType Type )
  {
    // There is no bounds or null check. None, and any type below PolarityCorruption, gives null
    // because Initialize starts at PolarityCorruption; Length or larger throws.
    return CombatModifierTypeData.Lookup[(int)Type];
  }
}
public class ZenmevelEnumIndexedArray_CombatModifierType<T>
{
  private readonly T[] internalArray = null;
  public ZenmevelEnumIndexedArray_CombatModifierType( CombatModifierType Length )
  {
    // The array size comes from the value passed in, so any key at or beyond it throws on get or
    // set.
    internalArray = new T[(int)Length];
  }

  public T this[CombatModifierType key]
  {
    get
    {
      return internalArray[(int)key];
    }
    set
    {
      internalArray[(int)key] = value;
    }
  }
}
public class CombatModifierTypeData
{
  public delegate void ProcessorDelegate( CombatModifierTypeData Item );
  public readonly CombatModifierType Type;

  private static bool HasInitialized = false;

  public static CombatModifierTypeData[] Lookup = new CombatModifierTypeData[(int)CombatModifierType.Length];
  
  public readonly CombatModifierEffectType EffectType;
  public readonly float Magnitude;
  public CombatModifierTypeData( CombatModifierType Type )
  {
    this.Type = Type;

    switch ( this.Type )
    {
      case CombatModifierType.None:
      case CombatModifierType.Length:
        // The sentinels keep the default EffectType.
        break;

      case CombatModifierType.PolarityCorruption:
        EffectType = CombatModifierEffectType.PolarityCorruption;
        break;

      case CombatModifierType.SabotageFiringPorts:
        EffectType = CombatModifierEffectType.SabotageFiringPorts;
        break;

      case CombatModifierType.ProtectiveSheath:
        EffectType = CombatModifierEffectType.ProtectiveSheath;
        break;

      case CombatModifierType.AttractiveDistraction:
        EffectType = CombatModifierEffectType.AttractiveDistraction;
        break;

      case CombatModifierType.ElectrifyShields:
        EffectType = CombatModifierEffectType.ElectrifyShields;
        break;

      case CombatModifierType.SelfRepair:
        EffectType = CombatModifierEffectType.SelfRepair;
        break;

      default:
        throw new Exception("CombatModifierTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!");
    }
  }

  public static void Initialize()
  {
    if ( HasInitialized )
      return;
    HasInitialized = true;

    // Starting here leaves None's slot null in Lookup.
    for ( CombatModifierType Type = CombatModifierType.PolarityCorruption ;
        Type < CombatModifierType.Length ;
        Type++ )
      Lookup[(int)Type] = new CombatModifierTypeData( Type );
  }
}
