/// <summary>
/// Looks up an attitude factor kind's descriptor in AttitudeFactorTypeData.Lookup, which is null
/// until Initialize runs, and provides a generic array indexed directly by AttitudeFactorType.
/// </summary>
public static class AttitudeFactorTypeExtensionMethods
{
  public static AttitudeFactorTypeData GetData(this AttitudeFactorType Type)
  {
    return AttitudeFactorTypeData.Lookup[(int)Type];
  }
}
public class ZenmevelEnumIndexedArray_AttitudeFactorType<T>
{
  #region Internal Representation
  private readonly T[] internalArray = null;
  public ZenmevelEnumIndexedArray_AttitudeFactorType(AttitudeFactorType Length)
  {
    internalArray = new T[(int)Length];
  }
  public T this[AttitudeFactorType key]
  {
    get { return internalArray[(int)key]; }
    set { internalArray[(int)key] = value; }
  }
  #endregion
}
