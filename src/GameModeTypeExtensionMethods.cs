public static class GameModeTypeExtensionMethods
{
    /// <summary>
    /// Indexes the lookup by the enum's integer value; that table must already hold an entry there.
    /// </summary>
    public static GameModeTypeData GetData( this GameModeType Type )
    {
        return GameModeTypeData.Lookup[(int)Type];
    }
}
