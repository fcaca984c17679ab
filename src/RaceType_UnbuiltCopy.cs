using UnityEngine;
#pragma warning disable 1591

/// <summary>
/// The different races in the game
/// </summary>
public enum RaceType : int
{
    None,

    Unity,
    Solari,
    Archaic,
    Tricephalian,
    Yanjita,
    Zeth,
    Jyrocat,
    Belithian,
    Godmind,

    Max
}

/// <summary>
/// Accessor extension method wrapper for RaceTypeData
/// </summary>
public static class RaceTypeExtensionMethods
{
    /// <summary>
    /// Reads RaceTypeData.Lookup by the enum's int value. A value at or past the table's size
    /// throws.
    /// </summary>
    public static RaceTypeData GetData( this RaceType Type )
    {
        return RaceTypeData.Lookup[(int)Type];
    }
}

/// <summary>
/// Type-safe array wrapper for RaceType
/// </summary>
public class ZenmevelEnumIndexedArray_RaceType<T>
{
    private readonly T[] internalArray = null;

    /// <summary>
    /// Pass RaceType.Max to get one slot for every race, including None. A smaller value makes the
    /// indexer throw for later races.
    /// </summary>
    public ZenmevelEnumIndexedArray_RaceType( RaceType Length )
    {
        internalArray = new T[(int)Length];
    }

    /// <summary>
    /// Type-safe accessor for the array elements
    /// </summary>
    public T this[RaceType key]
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
