/// <summary>
/// Int enum of two expansions plus None at 0; Length at 3 counts the preceding members.
/// </summary>
public enum Expansion : int {
    None = 0,
    BetrayedHope = 1,
    LostTechnologies = 2,
    Length = 3,
}
