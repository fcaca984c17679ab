/// <summary>
/// Five levels, from None at 0 to InnerLoopStuff at 4, with no Length member.
/// </summary>
public enum ProfilingLevel : int
{
    None = 0,
    BasicPerStepStuff = 1,
    BasicPerNodeOrPerShipStuff = 2,
    AdvancedPerNodeOrPerShipStuff = 3,
    InnerLoopStuff = 4
}
