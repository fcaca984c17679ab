/*
 * Lists the alliance kinds, with None as 0 and Length as the count used to size arrays. GetData
 * indexes AllianceTypeData.Lookup by the enum's integer value. The generic array class stores one
 * T per alliance type, indexed the same way.
 */
using System;

/// <summary>
/// These are all the possible alliance types.
/// </summary>
public enum AllianceType : int
{
    None = 0,

    Federation,
    FearEmpire,
    SolarAxisPact,
    ThoraxianProtectorate,
    TrifectaOfSuperiority = 5,
    Technocracy,
    UnionOfIndependentStates,
    SocietyOfGentlepersons,
    TheBetrayed,
    SmugglerEmpire = 10,
    PerfectUtopia,
    
    Length
}

public static class AllianceTypeExtensionMethods
{
    public static AllianceTypeData GetData(this AllianceType Type)
    {
        return AllianceTypeData.Lookup[(int)Type];
    }
}
public class ZenmevelEnumIndexedArray_AllianceType<T>
{
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_AllianceType(AllianceType Length)
    {
        internalArray = new T[(int)Length];
    }
    /// <summary>
    /// Casts the key to int with no check, so Length itself falls outside the array.
    /// </summary>
    public T this[AllianceType key]
    {
        get { return internalArray[(int)key]; }
        set { internalArray[(int)key] = value; }
    }
}
