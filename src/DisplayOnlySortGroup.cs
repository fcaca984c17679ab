/// <summary>
/// Int enum of sort groups, None at 0 through Betrayal at 23, numbered consecutively; unlike the
/// enums here that end in Length, it has no member holding its count, so that count cannot be read
/// from one.
/// </summary>
public enum DisplayOnlySortGroup : int {
    None = 0,
    SpaceMilitaryPower = 1,
    ScienceBoost = 2,
    Manufacturing = 3,
    Buildings = 4,
    GroundMilitary = 5,
    OrbitalBombardment = 6,
    MajorPlanetaryStructures = 7,
    PlanetaryImprovement = 8,
    PopulationGrowth = 9,
    Safety = 10,
    Vaccines = 11,
    HydralRelic = 12,
    AcutianEcon = 13,
    AndorEfficiency = 14,
    BoarineIsolation = 15,
    BurlustHonorCode = 16,
    EvuckScience = 17,
    PeltianCommune = 18,
    SkylaxianMorals = 19,
    ThoraxianEvolution = 20,
    Penultimate = 21,
    Ultimate = 22,
    Betrayal = 23,
}
