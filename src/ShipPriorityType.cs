/// <summary>
/// Eight ship priorities, starting with None at 0; Length, at 8, counts them all.
/// </summary>
public enum ShipPriorityType
{
    None,
    DefendPlanet,
    DefendOutpost,
    PeacefulPatrolling,
    Picket,
    Raiding,
    Suppressing,
    DefendAlliedPlanet,
    Length
}
