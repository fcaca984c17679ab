/// <summary>
/// The values below None are retired ones that loading maps to Manufacturing and
/// SpaceMilitaryPower; a save without a stored preference draws one at random from below None.
/// GetValidPriorities starts at SpaceMilitaryPower.
/// </summary>
public enum TechnologyPriorityType
{
    Manufacturing_Old,
    SpaceMilitaryUpgradedShips_Old,
    None,
    SpaceMilitaryPower,
    PopulationGrowth,
    Manufacturing,
    GroundMilitaryAndOrbitalBombardment,
    Length
}
