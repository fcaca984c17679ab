/// <summary>
/// Int enum of five council dispositions plus None at 0; Length at 6 counts the preceding members.
/// </summary>
public enum EvuckCouncilMemberDisposition : int {
    None = 0,
    Warmonger = 1,
    Defensive = 2,
    BusinessMinded = 3,
    Peaceable = 4,
    Isolationist = 5,
    Length = 6,
}
