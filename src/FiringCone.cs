/// <summary>
/// Firing cone choices: Unlimited (0) or one of four named widths; Length equals 5.
/// </summary>
public enum FiringCone
{
    Unlimited,
    _90,
    _110,
    _150,
    _170,
    Length
}
