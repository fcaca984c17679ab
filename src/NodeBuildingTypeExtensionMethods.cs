public static class NodeBuildingTypeExtensionMethods
{
    /// <summary>
    /// The enum's integer value is used directly as the index into Lookup, so every value must have
    /// a slot there.
    /// </summary>
    public static NodeBuildingTypeData GetData( this NodeBuildingType Type )
    {
        return NodeBuildingTypeData.Lookup[(int)Type];
    }
}
