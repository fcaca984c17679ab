/// <summary>
/// Navy priority modes after None, at values 1 to 9; Length equals 10.
/// </summary>
public enum NavyPriorityType
{
    None,
    PreAgitated,
    DefendPlanets,
    DefendEverything,
    Picket,
    Raid,
    Suppress,
    FullAttack,
    HalfAttack,
    DefendAlliedPlanets,
    Length
}
