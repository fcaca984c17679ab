/// <summary>
/// Int enum of evidence kinds with None at 0; Length at 6 counts the preceding members.
/// </summary>
public enum EvidenceType : int {
    None = 0,
    EvidenceOfBetrayal = 1,
    WidespreadConspiracy = 2,
    MurderCoverup = 3,
    MateBetrayal = 4,
    MinorGossip = 5,
    Length = 6,
}
