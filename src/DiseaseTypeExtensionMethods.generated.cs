/*
 * Looks up DiseaseTypeData by the enum's integer value and provides a fixed-size array indexed
 * directly by DiseaseType.
 */
using System;
public static class DiseaseTypeExtensionMethods {
    public static DiseaseTypeData GetData(this DiseaseType Type) {//GenerationIgnore
      return DiseaseTypeData.Lookup[(int)Type];
    }
}
public class ZenmevelEnumIndexedArray_DiseaseType<T> { //GenerationIgnore
    private readonly T[] internalArray = null;
    
    public ZenmevelEnumIndexedArray_DiseaseType(DiseaseType Length)
    {
        // Capacity is the passed value's integer; any key not below it throws
        // IndexOutOfRangeException.
        internalArray = new T[(int)Length];
    }

    public T this[DiseaseType key] {
        get {
            return internalArray[(int)key];
        }
        set {
            internalArray[(int)key] = value;
        }
    }
}
