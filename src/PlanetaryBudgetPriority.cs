/// <summary>
/// Four priorities at 1 to 4, with None at 0 and Length at 5.
/// </summary>
public enum PlanetaryBudgetPriority : int
{
    None = 0,
    VeryVeryLow = 1,
    PrettyLow = 2,
    Normal = 3,
    High = 4,
    Length = 5
}
