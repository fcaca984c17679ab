public static class EvidenceTypeExtensionMethods
{
    /// <summary>
    /// Indexes the lookup by the enum's integer value; that table must already hold an entry there.
    /// </summary>
    public static EvidenceTypeData GetData( this EvidenceType Type )
    {
        return EvidenceTypeData.Lookup[(int)Type];
    }
}
