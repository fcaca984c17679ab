public static class MetaMapTypeExtensionMethods
{
    public static MetaMapTypeData GetData( this MetaMapType Type )
    {
        // The enum's int value is the index, so Lookup must be ordered by enum value.
        return MetaMapTypeData.Lookup[(int)Type];
    }
}
