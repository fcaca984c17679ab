/// <summary>
/// Two special sprites plus None at 0; Length, at 3, counts them.
/// </summary>
public enum SpecialSpriteType
{
    None,
    GameLogo,
    ZenmevelLogo,
    Length
}
