public static class ShotTypeExtensionMethods
{
    /// <summary>
    /// The enum's integer value is used directly as the index into Lookup, so every value must have
    /// a slot there.
    /// </summary>
    public static ShotTypeData GetData( this ShotType Type )
    {
        return ShotTypeData.Lookup[(int)Type];
    }
}
