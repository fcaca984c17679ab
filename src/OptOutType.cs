/// <summary>
/// Four opt-out kinds at 1 to 4, with None at 0 and Length at 5.
/// </summary>
public enum OptOutType : int
{
    None = 0,
    StartNewWorldHotTips = 1,
    GasGiantIgnitionStart = 2,
    StartCombatTips = 3,
    SolarMapTips = 4,
    Length = 5
}
