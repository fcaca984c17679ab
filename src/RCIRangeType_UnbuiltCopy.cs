/// <summary>
/// Bad9 to Bad1 take 1 to 9 in descending name order, and Good1 to Good10 take 10 to 19. Numeric
/// order therefore runs from Bad9 up to Good10.
/// </summary>
public enum RCIRangeType
{
    None = 0,
    Bad9 = 1,
    Bad8 = 2,
    Bad7 = 3,
    Bad6 = 4,
    Bad5 = 5,
    Bad4 = 6,
    Bad3 = 7,
    Bad2 = 8,
    Bad1 = 9,
    Good1 = 10,
    Good2 = 11,
    Good3 = 12,
    Good4 = 13,
    Good5 = 14,
    Good6 = 15,
    Good7 = 16,
    Good8 = 17,
    Good9 = 18,
    Good10 = 19,
    Length = 20
}
