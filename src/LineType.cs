/// <summary>
/// Two line styles: Continuous (0) and Discrete (1).
/// </summary>
public enum LineType
{
    Continuous,
    Discrete
}
