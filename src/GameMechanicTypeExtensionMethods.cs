using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// GameMechanicTypeExtensionMethods hold common methods for working with a GameMechanicType
/// </summary>
public static class GameMechanicTypeExtensionMethods
{
    /// <summary>
    /// Returns a reference to the data element instance that holds the static information for the given enum value instance
    /// </summary>
    public static GameMechanicTypeData GetData( this GameMechanicType Type )
    {
        // Returns null until Initialize has run, and an index outside 0..Length-1 throws.
        return GameMechanicTypeData.Lookup[(int)Type];
    }
}

/// <summary>
/// Simple class used to store Enum indexed arrays which are much faster then the normal .NET dictionary class
/// </summary>
public class ZenmevelEnumIndexedArray_GameMechanicType<T>
{
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_GameMechanicType( GameMechanicType Length )
    {
        internalArray = new T[(int)Length];
    }

    public T this[GameMechanicType key]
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
