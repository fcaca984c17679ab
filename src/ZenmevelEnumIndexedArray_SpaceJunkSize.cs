/// <summary>
/// Fixed-size array indexed by SpaceJunkSize cast to int; the constructor's value sets the length,
/// so any key at or beyond it throws.
/// </summary>
public class ZenmevelEnumIndexedArray_SpaceJunkSize<T>
{
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_SpaceJunkSize( SpaceJunkSize Length )
    {
        this.internalArray = new T[(int)Length];
    }
    public T this[SpaceJunkSize key]
    {
        get { return this.internalArray[(int)key]; }
        set { this.internalArray[(int)key] = value; }
    }
}
