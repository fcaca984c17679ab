/// <summary>
/// Array sized by a NodeBuildingType bound and indexed by integer value; out-of-range keys throw.
/// </summary>
public class ZenmevelEnumIndexedArray_NodeBuildingType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_NodeBuildingType(NodeBuildingType Length)
	{
		this.internalArray = new T[(int)Length];
	}

	public T this[NodeBuildingType key]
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
