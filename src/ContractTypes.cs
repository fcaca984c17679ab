/*
 * Gives ContractType its data lookup and provides fixed-size arrays keyed by ContractType or by
 * ContractDivision; each array is sized by the Length member passed in and indexed by the enum's
 * int value.
 */
using UnityEngine;
using System;

public static class ContractTypeExtensionMethods {
    /// <summary>
    /// Reads ContractTypeData.Lookup by the enum's int value, so the key must fall within that
    /// array.
    /// </summary>
    public static ContractTypeData GetData( this ContractType Type ) {return ContractTypeData.Lookup[(int)Type];}
}

public class ZenmevelEnumIndexedArray_ContractType<T> {
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_ContractType( ContractType Length ) {
	internalArray = new T[ (int)Length ];
    }

    public T this[ ContractType key ] {
	get {
	    return internalArray[(int)key];
	}
	set {
	    internalArray[(int)key] = value;
	}
    }
}

public class ZenmevelEnumIndexedArray_ContractDivision<T> {
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_ContractDivision( ContractDivision Length ) {
	internalArray = new T[ (int)Length ];
    }

    public T this[ ContractDivision key ] {
	get {
	    return internalArray[(int)key];
	}
	set {
	    internalArray[(int)key] = value;
	}
    }
}
