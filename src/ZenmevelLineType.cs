/// <summary>
/// The line art a line is drawn with; each has its own thickness scale in UnityRenderer.
/// </summary>
public enum ZenmevelLineType
{
    Normal,
    Basic,
    Dotted
}
