/// <summary>
/// Nine weather types, starting with None at 0; Length is 9, their count.
/// </summary>
public enum SceneWeatherType
{
    None,
    RainDark,
    HeatGlow,
    RainLight,
    Snow,
    Water,
    SnowLight,
    Sparkle,
    AIWar,
    Length
}
