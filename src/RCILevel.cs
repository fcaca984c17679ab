/// <summary>
/// Where an RCI measure of a planet stands against its neutral point, as MetaMapNode.GetRCILevel
/// reports it.
/// </summary>
public enum RCILevel
{
    Negative,
    Neutral,
    Positive
}
