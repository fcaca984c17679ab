/// <summary>
/// Three int-backed levels; Background is 0 and therefore the default value.
/// </summary>
public enum NonSimEffectLevel : int
{
    Background = 0,
    PreCentral = 1,
    PreForeground = 2
}
