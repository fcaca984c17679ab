/// <summary>
/// Helper_DecongestBleatQueue prunes every priority from Low up to, but not including, VeryHigh.
/// </summary>
public enum BleatPriority
{
    Low,
    VeryHigh
}
