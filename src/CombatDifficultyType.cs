/// <summary>
/// YouAreSoOP is 0 and the data loop runs from it to Length. Saved in the settings as an int.
/// </summary>
public enum CombatDifficultyType
{
    YouAreSoOP,
    Easy,
    LowerNormal,
    UpperNormal,
    Hard,
    Misery,
    Length
}
