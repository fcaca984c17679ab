/// <summary>
/// None plus three result kinds at 1 to 3, with no Length member.
/// </summary>
public enum RCIImpactResult
{
    None = 0,
    Multiplicative = 1,
    Additive = 2,
    Boolean = 3
}
