/// <summary>
/// None is 0 and Length is 9, so the eight races take values 1 through 8. Length equals the member
/// count, so it can size arrays indexed by race.
/// </summary>
public enum RaceType
{
    None,
    Acutian,
    Andor,
    Boarine,
    Burlust,
    Evuck,
    Peltian,
    Skylaxian,
    Thoraxian,
    /// <summary>
    /// Length must stay last. Any race added before it raises Length, and everything sized by it
    /// grows with it.
    /// </summary>
    Length
}
