/// <summary>
/// AUTO-GENERATED CLASS FOR ENUM DebrisType - DO NOT HAND EDIT!
/// </summary>
public static class DebrisTypeExtensionMethods
{
  public static DebrisTypeData GetData( this DebrisType Type )
  {
    return DebrisTypeData.Lookup[(int)Type];
  }
}
/// <summary>
/// Array indexed by DebrisType; the constructor takes the Length value as the size.
/// </summary>
public class ZenmevelEnumIndexedArray_DebrisType<T>
{
  private readonly T[] internalArray = null;
  public ZenmevelEnumIndexedArray_DebrisType( DebrisType Length )
  {
    internalArray = new T[(int)Length];
  }
  public T this[DebrisType key]
  {
    get { return internalArray[(int)key]; }
    set { internalArray[(int)key] = value; }
  }
}
