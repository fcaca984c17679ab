/// <summary>
/// Array sized by a InfluenceFactorType bound and indexed by integer value; out-of-range keys throw.
/// </summary>
public class ZenmevelEnumIndexedArray_InfluenceFactorType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_InfluenceFactorType(InfluenceFactorType Length)
	{
		this.internalArray = new T[(int)Length];
	}

	public T this[InfluenceFactorType key]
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
