/// <summary>
/// Axis directions as ints: None at 0, four arrow directions, paired positive and negative halves
/// of axes three to eight, and two scroll directions; Length at 19 equals the count of members
/// before it.
/// </summary>
public enum CustomAxis : int {
    None = 0,
    Left = 1,
    Right = 2,
    Up = 3,
    Down = 4,
    Positive3rd = 5,
    Negative3rd = 6,
    Positive4th = 7,
    Negative4th = 8,
    Positive5th = 9,
    Negative5th = 10,
    Positive6th = 11,
    Negative6th = 12,
    Positive7th = 13,
    Negative7th = 14,
    Positive8th = 15,
    Negative8th = 16,
    ScrollwheelUp = 17,
    ScrollwheelDown = 18,
    Length = 19,
}
