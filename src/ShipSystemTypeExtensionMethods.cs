
/// <summary>
/// Maps a ShipSystemType to its entry in ShipSystemTypeData.Lookup, and wraps a generic array
/// indexed by that enum; keys at or past the given length throw.
/// </summary>
public static class ShipSystemTypeExtensionMethods
{
	public static ShipSystemTypeData GetData( this ShipSystemType Type )
	{
		return ShipSystemTypeData.Lookup[ (int)Type ];
	}
}

public class ZenmevelEnumIndexedArray_ShipSystemType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_ShipSystemType( ShipSystemType Length )
	{
		internalArray = new T[(int)Length];
	}

	public T this[ ShipSystemType key ]
	{
		get { return internalArray[(int)key]; }
		set { internalArray[(int)key] = value; }
	}
}
