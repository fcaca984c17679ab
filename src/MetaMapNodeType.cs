/// <summary>
/// Kinds of meta map node, with None at 0. They include fleets, outposts, a racial homeworld, a
/// warp gate, a black market, three destroyed-planet variants and a destroyed Hydral planet; Length
/// equals 25.
/// </summary>
public enum MetaMapNodeType
{
    None,
    HomeFleet,
    RacialHomeworld,
    WarpGate,
    MilitaryOutpost,
    ScienceOutpost,
    ManufacturingOutpost,
    AttackFleet,
    PirateFleet,
    AFAFleet,
    PlanetCracker,
    PirateBaseFleet,
    AssassinFleet,
    PotentialOutpostLocation,
    OutpostBuildingFleet,
    BlackMarket,
    DestroyedPlanet1,
    DestroyedPlanet2,
    DestroyedPlanet3,
    TradeFleet,
    RogueAsteroid,
    ThoraxianHunterFleet,
    PirateSalvageFleet,
    SkirmisherFleet,
    DestroyedHydralPlanet,

    Length
}
