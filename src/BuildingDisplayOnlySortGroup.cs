/// <summary>
/// Only used for display: the language key BuildingSortGroup_ plus the name prefixes a building
/// name. None means not set.
/// </summary>
public enum BuildingDisplayOnlySortGroup
{
    None,
    MajorStructures,
    RCI,
    Population,
    Safety,
    Ultimate,
    ShipConstruction,
    Defense,
    Unique,
    Science,
    Resources,
    Terraforming,
    AcutianIndustry,
    Attitude
}
