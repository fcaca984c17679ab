/// <summary>
/// Fixed-size array keyed by ShipModifierType; the constructor takes its length as an enum value,
/// so each key must convert to an integer below it.
/// </summary>
public class ZenmevelEnumIndexedArray_ShipModifierType<T>
{
    readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_ShipModifierType( ShipModifierType Length )
    {
        this.internalArray = new T[(int)Length];
    }
    public T this[ShipModifierType key]
    {
        get { return this.internalArray[(int)key]; }
        set { this.internalArray[(int)key] = value; }
    }
}
