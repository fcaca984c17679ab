/// <summary>
/// The names match the NodeImageType image families, but the numbering is different.
/// </summary>
public enum PlanetType
{
    None = 0,
    Terrestrial = 1,
    OverIndustrialized = 2,
    TransitionDesert = 3,
    IceDwarf = 4,
    DenseTurbulent = 5,
    HeliosalDesert = 6,
    IronSilicate = 7,
    Molten = 8,
    HypertonicGasGiant = 9,
    GaussGasGiant = 10,
    EquatorialRing = 11,
    RingWorld = 12,
    Length = 13
}
