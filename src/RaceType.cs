/// <summary>
/// None is 0 and Length is 9, so the eight races take values 1 through 8. Length equals the member
/// count, so it can size arrays indexed by race.
/// </summary>
public enum RaceType
{
    None,
    Acutian,
    Andor,
    Boarine,
    Burlust,
    Evuck,
    Peltian,
    Skylaxian,
    Thoraxian,
    /// <summary>
    /// Length must stay last. Any race added before it raises Length, and everything sized by it
    /// grows with it.
    /// </summary>
    Length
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
    /// Pass RaceType.Length to get one slot for every race, including None. A smaller value makes the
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
