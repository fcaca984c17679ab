/// <summary>
/// One overlay kind, AdvancedNodeDetails, with None at 0 and Length at 2.
/// </summary>
public enum OverlayType : int
{
    None = 0,
    AdvancedNodeDetails = 1,
    Length = 2
}
