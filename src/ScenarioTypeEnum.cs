using System;
using System.Collections.Generic;

public static class ScenarioTypeExtensionMethods
{
    public static ScenarioTypeData GetData( this ScenarioType Type )
    {
        // The enum value is the index into Lookup, so values must match Lookup's order; a value
        // outside Lookup's range throws IndexOutOfRangeException.
        return ScenarioTypeData.Lookup[(int)Type];
    }
}

/// <summary>
/// The enum values are expected to start at 0.
/// Basically, it's a request for the engine to make an array of the given enum type, with ScenarioType.Length as the length of the array.
/// It's just like a normal array but is indexed by the enum.
/// </summary>
/// <typeparam name="T">T can be any class... however it should probably be a class you have created (not a system one like string) that can be reset in place, because it's intended to be used for things like pre-allocated Lists that you need per-type.</typeparam>
public class ZenmevelEnumIndexedArray_ScenarioType<T>
{
    private readonly T[] internalArray = null;
    /// <summary>
    /// The constructor to request an array.  Example:
    /// ZenmevelEnumIndexedArray_ScenarioType<List<Entity>> SomeList = new ZenmevelEnumIndexedArray_ScenarioType<List<Entity>>( ScenarioType.Length );
    /// Creates an Enum indexed array of the specified length, filled in with the defaults for that type.
    /// </summary>
    public ZenmevelEnumIndexedArray_ScenarioType(ScenarioType Length)
    {
        // Elements are default(T), which is null for reference types, so callers must fill each
        // slot before use.
        internalArray = new T[(int)Length];
    }
    public T this[ScenarioType key]
    {
        get
        {
            // The key is cast straight to an index, so Length or any value past it throws
            // IndexOutOfRangeException.
            return internalArray[(int)key];
        }
        set
        {
            internalArray[(int)key] = value;
        }
    }
}
