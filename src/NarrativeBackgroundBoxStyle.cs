/// <summary>
/// Background box styles for narrative pages: None (0), Normal (1) and Dark (2).
/// </summary>
public enum NarrativeBackgroundBoxStyle
{
	None,
	Normal,
	Dark,
}
