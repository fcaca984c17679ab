/// <summary>
/// Four message log display settings, from Off (0) to Full (3).
/// </summary>
public enum MessageLogScale
{
	Off,
	Normal,
	Disappears,
	Full
}
