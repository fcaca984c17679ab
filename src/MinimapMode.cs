/// <summary>
/// Minimap coloring modes: Normal (0) or ColorByTeams (1).
/// </summary>
public enum MinimapMode
{
    Normal,
    ColorByTeams,
}
