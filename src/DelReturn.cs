/// <summary>
/// What a per-item delegate tells the loop that called it.
/// </summary>
public enum DelReturn
{
    Continue
}
