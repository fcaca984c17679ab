/// <summary>
/// Visible input contexts from UtilityAnytime = 0 through CurrentlyHidden; Length equals 5.
/// </summary>
public enum InputVisibleContext
{
	UtilityAnytime = 0,
	InGameBasics,
	InGameCombat,
	InGameSolarMap,
	CurrentlyHidden,
	Length
}
