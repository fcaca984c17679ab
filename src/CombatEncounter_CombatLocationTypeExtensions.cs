/// <summary>
/// Note: any changes made in this file will be overwritten when the data is recompiled, so don't make any!
/// </summary>
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedParameter.Global
using System;
using UnityEngine;

/// <summary>
/// Generated lookup that maps each enum value to its data row by integer index. A value outside the
/// Lookup table throws.
/// </summary>
public static class CombatLocationTypeExtensionMethods //decl
{
#region Type-Safe GetData()
    public static CombatLocationTypeData GetData(this CombatLocationType Type)
    {
return CombatLocationTypeData.Lookup[(int)Type];
    }
#endregion
}

/// <summary>
/// A simple wrapper around a basic array that can only be addressed by the CombatLocationType Enum type.  The code generator
/// makes these for each DataTable that has a ForeignKey, which lets you only reference the entry of other tables using the relevant type.
/// For example, Unit.RelatedCombatLocation is almost certainly going to be an enum that is in here somewhere.
/// </summary>
/// <typeparam name="T">can be any type</typeparam>
public class ZenmevelEnumIndexedArray_CombatLocationType<T>
{
    private readonly T[] internalArray = null;

    /// <summary>
    /// Length is the element count, so valid keys run from 0 to Length - 1. Indexing with the count
    /// itself throws.
    /// </summary>
    public ZenmevelEnumIndexedArray_CombatLocationType(CombatLocationType Length)
    {
        this.internalArray = new T[(int)Length];
    }

    public T this[CombatLocationType key]
    {
        get
        {
            return this.internalArray[(int)key];
        }
        set
        {
            this.internalArray[(int)key] = value;
        }
    }
}
