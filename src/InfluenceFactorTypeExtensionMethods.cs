public static class InfluenceFactorTypeExtensionMethods
{
    /// <summary>
    /// Returns null until InfluenceFactorTypeData.Initialize runs. Length itself is outside
    /// Lookup's range.
    /// </summary>
    public static InfluenceFactorTypeData GetData( this InfluenceFactorType Type )
    {
        return InfluenceFactorTypeData.Lookup[(int)Type];
    }
}
