/// <summary>
/// Three junk sizes plus None at 0; Length is 4, their count.
/// </summary>
public enum SpaceJunkSize
{
    None,
    Small,
    Medium,
    Large,
    Length
}
