/// <summary>
/// Three action slots; Civic is 0 and therefore the default value.
/// </summary>
public enum RaceActionSlot
{
    Civic = 0,
    Military = 1,
    Special = 2
}
