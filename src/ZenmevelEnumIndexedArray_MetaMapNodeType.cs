/*
 * Wraps a plain array so it can be indexed directly by MetaMapNodeType values, casting each key to
 * its integer value on every get and set.
 */
using System;
using System.CodeDom;
using UnityEngine;
using Object = UnityEngine.Object;


public class ZenmevelEnumIndexedArray_MetaMapNodeType<T>
{

    #region Fields

    private readonly T[] internalArray;

    #endregion Fields

    #region Constructors and Finalizers

    /// <summary>
    /// Passing the enum's Length member gives one slot per node type.
    /// </summary>
    public ZenmevelEnumIndexedArray_MetaMapNodeType(MetaMapNodeType Length)
    {
        this.internalArray = new T[(int)Length];
    }

    #endregion Constructors and Finalizers

    #region Properties

    public T this[MetaMapNodeType key]
    {
        get { return this.internalArray[(int)key]; }

        set { this.internalArray[(int)key] = value; }
    }

    #endregion Properties
}
