/*
 * Gives NodeImageType a GetData shortcut into the static settings table, and provides a fixed-size
 * array indexed directly by NodeImageType values.
 */
using System;
public static class NodeImageTypeExtensionMethods{
/// <summary>
/// Returns null for every type if NodeImageTypeData.Initialize has not yet run.
/// </summary>
public static NodeImageTypeData GetData(this NodeImageType Type) {
return NodeImageTypeData.Lookup[(int)Type];
}
}
public class ZenmevelEnumIndexedArray_NodeImageType<T> {
  private readonly T[] internalArray = null;
  /// <summary>
  /// Length, cast to int, sets the array size; keys cast to int then index it, so a key at or
  /// beyond Length throws IndexOutOfRangeException.
  /// </summary>
  public ZenmevelEnumIndexedArray_NodeImageType( NodeImageType Length ) {
          internalArray = new T[(int)Length];
  }
  public T this[ NodeImageType key ] {
        get {
            return internalArray[ (int)key ];
        }
        set {
            internalArray[ (int)key ] = value;
        }
  }
}
