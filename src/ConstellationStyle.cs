/// <summary>
/// None is 0 and Length sizes ConstellationStyleData.Lookup. Random picks start at SingleRing, so
/// Empty is never drawn.
/// </summary>
public enum ConstellationStyle
{
    None,
    Empty,
    SingleRing,
    DoubleHalfRing,
    Triangle,
    BidirectionalRing,
    Line,
    Length
}
