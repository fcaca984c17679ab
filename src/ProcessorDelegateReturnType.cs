/// <summary>
/// Three outcomes; Continue is 0, so a default-initialized value means Continue.
/// </summary>
public enum ProcessorDelegateReturnType
{
    Continue = 0,
    Break = 1,
    RemoveAndBreak = 2
}
