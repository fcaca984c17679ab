/// <summary>
/// Saved as an int; the bullet XML names the same actions in lower case.
/// </summary>
public enum BulletActionType
{
    Wait,
    Die,
    Change,
    Spawn,
    Loop
}
