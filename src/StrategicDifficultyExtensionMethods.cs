/// <summary>
/// Maps StrategicDifficultyType values to data rows and array slots by their integer value.
/// </summary>
public static class StrategicDifficultyExtensionMethods
{
  public static StrategicDifficultyTypeData GetData(this StrategicDifficultyType Type)
  {
    return StrategicDifficultyTypeData.Lookup[(int)Type];
  }
}
public class ZenmevelEnumIndexedArray_StrategicDifficultyType<T>
{
  private readonly T[] internalArray;
  public ZenmevelEnumIndexedArray_StrategicDifficultyType(StrategicDifficultyType Length)
  { internalArray = new T[(int)Length]; }
  /// <summary>
  /// Indexes the backing array by the enum's integer value, so the constructor's Length sentinel
  /// sets its size.
  /// </summary>
  public T this[StrategicDifficultyType key]
  {
    set { internalArray[(int)key] = value; }
    get { return internalArray[(int)key]; }
  }
}
