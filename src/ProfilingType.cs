/// <summary>
/// Compared as int against World.DoProfilingLevel, so BasicLevel lines up with
/// ProfilingLevel.BasicPerStepStuff.
/// </summary>
public enum ProfilingType : int
{
    BasicLevel = 1
}
