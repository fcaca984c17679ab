/// <summary>
/// A fixed-size array indexed by ProfessionType cast to int, sized by the constructor's Length
/// argument, and exposing that size. It also stores the MetaMapNode passed to the constructor.
/// </summary>
public class ZenmevelEnumIndexedArray_ProfessionType<T>
{
	private readonly MetaMapNode debug_Parent;

	private readonly T[] internalArray = null;

	public int Length
	{
		get
		{
			return this.internalArray.Length;
		}
	}

	public ZenmevelEnumIndexedArray_ProfessionType(ProfessionType Length, MetaMapNode debug_Parent)
	{
		this.internalArray = new T[(int)Length];
		this.debug_Parent = debug_Parent;
	}

	public T this[ProfessionType key]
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
