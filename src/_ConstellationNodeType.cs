/// <summary>
/// AUTO-GENERATED CLASS FOR ENUM ConstellationNodeType - DO NOT HAND EDIT!
/// </summary>
public static class ConstellationNodeTypeExtensionMethods
{
  /// <summary>
  /// Indexes Lookup by the enum's integer value, so Initialize must have run first or the result is
  /// null.
  /// </summary>
  public static ConstellationNodeTypeData GetData( this ConstellationNodeType Type )
  {
    return ConstellationNodeTypeData.Lookup[(int)Type];
  }
}
public class ZenmevelEnumIndexedArray_ConstellationNodeType<T>
{
  private readonly T[] internalArray = null;
  /// <summary>
  /// One slot per enum value below the value passed as Length.
  /// </summary>
  public ZenmevelEnumIndexedArray_ConstellationNodeType( ConstellationNodeType Length )
  {
    internalArray = new T[(int)Length];
  }
  public T this[ConstellationNodeType key]
  {
    get { return internalArray[(int)key]; }
    set { internalArray[(int)key] = value; }
  }
}

public class ConstellationNodeTypeData
{
  public readonly ConstellationNodeType Type;
  public static readonly ConstellationNodeTypeData[] Lookup = new ConstellationNodeTypeData[(int)ConstellationNodeType.Length];
  public ConstellationNodeTypeData( ConstellationNodeType Type )
  {
    this.Type = Type;
  }
  private static bool HasInitialized = false;
  /// <summary>
  /// Guarded by HasInitialized, so repeated calls do nothing; the loop builds one data object per
  /// value from None up to but excluding Length.
  /// </summary>
  public static void Initialize()
  {
    if ( HasInitialized )
      return;
    HasInitialized = true;

    for ( ConstellationNodeType i = ConstellationNodeType.None; i < ConstellationNodeType.Length; i++ )
    {
      ConstellationNodeTypeData loopObject = new ConstellationNodeTypeData( i ); Lookup[(int)i] = loopObject;
    }
  }
}
