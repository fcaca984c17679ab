/// <summary>
/// One pilot per race. Length is 9, so it covers values 0 to 8.
/// </summary>
public enum PilotType
{
    None = 0,
    // Acutians
    AcutianSpeed = 1,
    // Andor
    AndorDefensive = 2,
    // Boarine
    BoarineTanklike = 3,
    // Burlust
    BurlustPulverizer = 4,
    // Evuck
    EvuckSplitters = 5,
    // Peltian
    PeltianExplosive = 6,
    // Thoraxian
    ThoraxianTerrors = 7,
    // Skylaxian
    SkylaxianSnipers = 8,
    Length = 9
}
