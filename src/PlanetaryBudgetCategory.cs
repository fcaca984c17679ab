/// <summary>
/// Five budget categories at 1 to 5, with None at 0 and Length at 6.
/// </summary>
public enum PlanetaryBudgetCategory : int
{
    None = 0,
    ArmadaImprovement = 1,
    ArmadaConstruction = 2,
    PersonnelTransportConstruction = 3,
    UsableLandAreaExpansion = 4,
    BuildingConstruction = 5,
    Length = 6
}
