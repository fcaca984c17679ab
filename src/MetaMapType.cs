/// <summary>
/// Meta map kinds: None (0) and Default (1); Length equals 2.
/// </summary>
public enum MetaMapType
{
    None,
    Default,
    Length
}
