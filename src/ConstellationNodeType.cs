/// <summary>
/// None is 0 and Length sizes ConstellationNodeTypeData.Lookup.
/// </summary>
public enum ConstellationNodeType
{
    None,
    Turret,
    Asteroid,
    ShipOfASpecificSort,
    Powerup,
    Length
}
