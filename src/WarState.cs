/// <summary>
/// How a race stands towards another, as RaceState.GetRelationIndex reports it.
/// </summary>
public enum WarState
{
    Peaceful,
    Hostile
}
