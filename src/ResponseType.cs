/// <summary>
/// Three response types; Normal is 0 and the default, Short is 1 and VeryShort is 2.
/// </summary>
public enum ResponseType
{
    Normal,
    Short,
    VeryShort,
}
