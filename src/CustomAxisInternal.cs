/// <summary>
/// Int enum of undirected axes, from horizontal and vertical through the eighth axis to
/// scrollwheel; Length at 10 counts the members before it.
/// </summary>
public enum CustomAxisInternal : int {
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    a3rd = 3,
    a4th = 4,
    a5th = 5,
    a6th = 6,
    a7th = 7,
    a8th = 8,
    Scrollwheel = 9,
    Length = 10,
}
