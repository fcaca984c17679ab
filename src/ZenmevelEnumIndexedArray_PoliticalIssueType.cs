/// <summary>
/// A fixed-size array indexed by PoliticalIssueType cast to int. Its size comes from the
/// constructor's Length argument, and keys at or past that size throw.
/// </summary>
public class ZenmevelEnumIndexedArray_PoliticalIssueType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_PoliticalIssueType(PoliticalIssueType Length)
	{
		this.internalArray = new T[(int)Length];
	}

	public T this[PoliticalIssueType key]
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
