/// <summary>
/// A fixed-size array indexed by QuestType cast to int; keys at or past the constructor's Length
/// throw.
/// </summary>
public class ZenmevelEnumIndexedArray_QuestType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_QuestType(QuestType Length)
	{
		this.internalArray = new T[(int)Length];
	}

	public T this[QuestType key]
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
