/// <summary>
/// Node images, where None is 0 and four single images take 1 to 4. Values 5 to 40 hold twelve
/// styles with three numbered variants each, placed back to back. Variant n of a style whose first
/// value is f is f + n − 1, so Molten1 is 26 and Molten3 is 28. Length is 41, one past the last
/// value, so it can size an array indexed by value.
/// </summary>
public enum NodeImageType
{
    None = 0,
    BlackMarket = 1,
    ManufacturingOutpost = 2,
    MilitaryOutpost = 3,
    ScienceOutpost = 4,
    DenseTurbulent1 = 5,
    DenseTurbulent2 = 6,
    DenseTurbulent3 = 7,
    EquatorialRing1 = 8,
    EquatorialRing2 = 9,
    EquatorialRing3 = 10,
    GaussGasGiant1 = 11,
    GaussGasGiant2 = 12,
    GaussGasGiant3 = 13,
    HeliosalDesert1 = 14,
    HeliosalDesert2 = 15,
    HeliosalDesert3 = 16,
    HypertonicGasGiant1 = 17,
    HypertonicGasGiant2 = 18,
    HypertonicGasGiant3 = 19,
    IceDwarf1 = 20,
    IceDwarf2 = 21,
    IceDwarf3 = 22,
    IronSilicate1 = 23,
    IronSilicate2 = 24,
    IronSilicate3 = 25,
    Molten1 = 26,
    Molten2 = 27,
    Molten3 = 28,
    OverIndustrialized1 = 29,
    OverIndustrialized2 = 30,
    OverIndustrialized3 = 31,
    Terrestrial1 = 32,
    Terrestrial2 = 33,
    Terrestrial3 = 34,
    TransitionDesert1 = 35,
    TransitionDesert2 = 36,
    TransitionDesert3 = 37,
    RingWorld1 = 38,
    RingWorld2 = 39,
    RingWorld3 = 40,
    Length = 41
}
