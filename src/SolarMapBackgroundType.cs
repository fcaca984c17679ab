/// <summary>
/// Five background types, starting with None at 0; Length, at 5, counts them.
/// </summary>
public enum SolarMapBackgroundType
{
    None,
    Standard,
    Random,
    BlueOrb_EXP1,
    GreenBurst_EXP1,
    Length
}
