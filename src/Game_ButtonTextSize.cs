/// <summary>
/// This is the main game class; any method relating to the game as a whole probably goes in here
/// </summary>
public partial class Game {
    /// <summary>
    /// Text size of the icon buttons along the bottom right of the solar map; the GUI controls'
    /// usual character size.
    /// </summary>
    public const float btnTextSize = 14f;
}
