/// <summary>
/// Fetches a RaceActionType's data by indexing RaceActionTypeData.Lookup with the enum's integer
/// value.
/// </summary>
public static class RaceActionTypeExtensionMethods
{
    public static RaceActionTypeData GetData( this RaceActionType Type )
    {
        return RaceActionTypeData.Lookup[(int)Type];
    }
}
