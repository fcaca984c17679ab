/// <summary>
/// Holds one T per RaceActionType in an array sized from the constructor's enum value cast to int;
/// the indexer reads and writes the slot at the key's integer value.
/// </summary>
public class ZenmevelEnumIndexedArray_RaceActionType<T>
{
    readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_RaceActionType(RaceActionType Length)
    {
        internalArray = new T[ (int)Length];
    }

    public T this[RaceActionType key]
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
