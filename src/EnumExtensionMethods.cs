/// <summary>
/// Uses NodeEventType values as integer indexes, both to fetch each value's data from a lookup
/// table and to store one generic item per value.
/// </summary>
public static class NodeEventTypeExtensionMethods
{
    public static NodeEventTypeData GetData(this NodeEventType Type)
    {
        // Lookup must be ordered by the enum's numeric values.
        return NodeEventTypeData.Lookup[(int)Type];
    }
}



public class ZenmevelEnumIndexedArray_NodeEventType<T>
{
    readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_NodeEventType(NodeEventType Length)
    {
        // Only keys below Length are valid; larger ones throw IndexOutOfRangeException.
        internalArray = new T[(int)Length];
    }
    public T this[NodeEventType key]
    {
        get { return internalArray[(int)key]; }
        set { internalArray[(int)key] = value; }
    }
}
