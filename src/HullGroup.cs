/// <summary>
/// Hull size groups: None (0), Normal (1) and Large (2), with no Length entry.
/// </summary>
public enum HullGroup
{
    None,
    Normal,
    Large,
}
