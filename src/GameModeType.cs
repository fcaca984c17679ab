/// <summary>
/// Game modes: None, Standard, and three expansion modes (2 to 4); Length equals 5.
/// </summary>
public enum GameModeType
{
    None,
    Standard,
    Betrayal_EXP1,
    Invasion_EXP1,
	TechRace_EXP2,
    Length,
}
