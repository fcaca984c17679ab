/// <summary>
/// Int enum of warlord categories with None at 0; Length at 4 counts the preceding members.
/// </summary>
public enum EvidenceBlackmailType : int {
    None = 0,
    AnyWarlord = 1,
    PrimeWarlord = 2,
    NonPrimeWarlord = 3,
    Length = 4,
}
