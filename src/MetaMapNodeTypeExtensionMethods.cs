/*
 * Maps a MetaMapNodeType to its MetaMapNodeTypeData by indexing the shared lookup table with the
 * enum's integer value.
 */
using System;
using UnityEngine;

public static class MetaMapNodeTypeExtensionMethods
{

    #region Public Methods and Operators

    public static MetaMapNodeTypeData GetData(this MetaMapNodeType Type)
    {
        return MetaMapNodeTypeData.Lookup[(int)Type];
    }

    #endregion Public Methods and Operators
}
