/// <summary>
/// Same names and values as EvidenceBlackmailType, but a separate C# type, so converting between
/// them needs an explicit cast.
/// </summary>
public enum EvidenceJudgeType : int {
    None = 0,
    AnyWarlord = 1,
    PrimeWarlord = 2,
    NonPrimeWarlord = 3,
    Length = 4,
}
