/// <summary>
/// Six int values, each pairing an anchor position with screen or game units; the numbering is not
/// grouped by unit space.
/// </summary>
public enum DrawFrom : int {
    UpperLeftScreen = 0,
    CenterScreen = 1,
    UpperLeftGameUnits = 2,
    CenterGameUnits = 3,
    BottomCenterGameUnits = 4,
    BottomCenterScreen = 5,
}
