/// <summary>
/// Four research categories plus None at 0; Length, at 5, counts them.
/// </summary>
public enum TechResearchCategory
{
    None,
    Normal,
    SpaceCombat,
    BombingUpgrades,
    RaceSpecials,
    Length
}
