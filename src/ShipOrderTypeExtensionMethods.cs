

/// <summary>
/// Maps a FlockOrderType to its cached descriptor in FlockOrderTypeData.Lookup, and wraps a generic
/// array indexed by that enum, sized from the passed Length.
/// </summary>
public static class ShipOrderTypeExtensionMethods
{
	public static FlockOrderTypeData GetData( this FlockOrderType Type )
	{
		return FlockOrderTypeData.Lookup[ (int)Type ];
	}
}

public class ZenmevelEnumIndexedArray_ShipOrderType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_ShipOrderType( FlockOrderType Length )
	{
		internalArray = new T[(int)Length];
	}

	public T this[ FlockOrderType key ]
	{
		get { return internalArray[(int)key]; }
		set { internalArray[(int)key] = value; }
	}
}
