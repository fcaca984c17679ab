using System;

/// <summary>
/// Values index arrays by position, so inserting or reordering members shifts every index,
/// including Beam, which is not a ship.
/// </summary>
public enum ShipType
{
    /// <summary>
    /// Unarmed
    /// </summary>
    Colony,
    Freighter,
    Drone,

    /// <summary>
    /// Strike
    /// </summary>
    FighterFrigate,
    BomberFrigate,
    PinnacleFrigate,
    HammerCruiser,
    RailCruiser,
    FleetBattleship,
    
    /// <summary>
    /// Non-ships, but usables on ship prefabs 
    /// </summary>
    Beam,

    /// <summary>
    /// Defense
    /// </summary>
    AssaultFrigate,
    FortressFrigate,
    ComboFrigate,
    TacticsCruiser,
    DefenseBattleship,
    BrickCruiser,
    SwarmerFrigate,

    /// <summary>
    /// Count sentinel for sizing enum-indexed arrays.
    /// </summary>
    Length
}

public static class ShipTypeExtensionMethods
{
    public static ShipTypeData GetData(this ShipType Type)
    {
        // Returns whatever ShipTypeData.Lookup holds at that index, with no range check beyond the
        // array's own.
        return ShipTypeData.Lookup[(int)Type];
    }
}

//for ease of readability/confidence in code, this class is distinct
public class ZenmevelEnumIndexedArray_ShipType<T>
{
    public int Length
    {
        get
        {
            return internalArray.Length;
        }
    }
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_ShipType(ShipType Length)
    {
        internalArray = new T[(int)Length];
    }

    /// <summary>
    /// Raw integer access for loops over the whole array, bounded by Length.
    /// </summary>
    public T GetByIndex( int i )
    {
        return this.internalArray[i];
    }

    public T this[ShipType key]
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
//for ease of readability/confidence in code, this class is distinct
public class ZenmevelEnumIndexedArray_ShipScale<T>
{
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_ShipScale(ShipScale Length)
    {
        internalArray = new T[(int)Length];
    }
    public T this[ShipScale key]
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
