/// <summary>
/// Nine display kinds at 0 to 8 and no None member, so the default is MessageNPC; Length is 9.
/// </summary>
public enum NonWindowFadeDisplayType
{
    MessageNPC = 0,
    MessageDeadCharacter = 1,
    MessageFoundBag = 2,
    MessageEntrance = 3,
    DebugText = 4,
    EscapeMenuPlayerStats = 5,
    MainMenuDefaultControls = 6,
    DialogueNPC = 7,
    TextInterjection = 8,
    Length = 9
}
