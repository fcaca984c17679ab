/// <summary>
/// Compared by value: a planet puts building construction at high budget priority when any valid
/// building is Bonus or higher.
/// </summary>
public enum BuildingPriority
{
    None,
    Normal,
    Bonus,
    High
}
