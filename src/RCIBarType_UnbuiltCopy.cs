/// <summary>
/// Four bars at 1 to 4, with None at 0 and Length at 5.
/// </summary>
public enum RCIBarType
{
    None = 0,
    Economic = 1,
    Medical = 2,
    Environmental = 3,
    PublicOrder = 4,
    Length = 5
}
