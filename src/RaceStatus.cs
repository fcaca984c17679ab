/// <summary>
/// Six race states, numbered from 0; Normal comes first and so is the default value.
/// </summary>
public enum RaceStatus
{
    Normal,
    Crowded,
    InternalWar,
    Warlike,
    Truce,
    UneasyTruce,
}
