public static class InfluenceRangeTypeExtensionMethods
{
    public static InfluenceRangeTypeData GetData( this InfluenceRangeType Type )
    {
        // Lookup is indexed by the enum's integer value, so its entries must follow enum order.
        return InfluenceRangeTypeData.Lookup[(int)Type];
    }
}
