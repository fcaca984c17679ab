/// <summary>
/// Int enum of disease kinds with None at 0; Length at 10 counts the preceding members.
/// </summary>
public enum DiseaseType : int {
    None = 0,
    MaggotPox = 1,
    Teethworms = 2,
    BlackBubbles = 3,
    Redrash = 4,
    PlumpingTubers = 5,
    i42 = 6,
    LxA = 7,
    Adai4870 = 8,
    TheFuzz = 9,
    Length = 10,
}
