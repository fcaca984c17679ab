/// <summary>
/// Four research kinds; RaceAlone is 0 and the default, and PlayerAlone is 3.
/// </summary>
public enum TechResearchKind
{
    RaceAlone,
    RaceAndPlayer,
    PlayerLearningFromRace,
    PlayerAlone
}
