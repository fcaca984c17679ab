/// <summary>
/// Values follow declaration order: Easy 0, Normal 1, Hardest 2, Harder 3, Nightmare 4, Length 5.
/// </summary>
public enum StrategicDifficultyType
{
    Easy,
    Normal,
    Hardest,
    Harder,
    Nightmare,
    Length
}
