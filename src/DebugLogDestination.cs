/// <summary>
/// Int enum of two log destinations, numbered 0 and 1, with no None member.
/// </summary>
public enum DebugLogDestination : int {
    ZenmevelDebugLog = 0,
    ChunkGenTimes = 1,
}
