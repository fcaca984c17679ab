/// <summary>
/// Flock formation choices with None first; Length counts all six entries before it.
/// </summary>
public enum FlockFormationType
{
    None,
    Orbiting,
    FollowTheLeader,
    Calm,
    Diamond,
    Ring,
    Length
}
