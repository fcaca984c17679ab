/// <summary>
/// Array sized by a GameModeType bound and indexed by integer value; out-of-range keys throw.
/// </summary>
public class ZenmevelEnumIndexedArray_GameModeType<T>
{
	private readonly T[] internalArray = null;

	public ZenmevelEnumIndexedArray_GameModeType(GameModeType Length)
	{
		this.internalArray = new T[(int)Length];
	}

	public T this[GameModeType key]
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
