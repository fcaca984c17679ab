/// <summary>
/// Array sized by a EvidenceType bound and indexed by integer value; out-of-range keys throw.
/// </summary>
public class ZenmevelEnumIndexedArray_EvidenceType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_EvidenceType(EvidenceType Length)
	{
		this.internalArray = new T[(int)Length];
	}

	public T this[EvidenceType key]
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
