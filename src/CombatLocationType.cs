/// <summary>
/// None is 0 and Length sizes CombatLocationTypeData.Lookup. The Orbit_ values follow the
/// PlanetType order.
/// </summary>
public enum CombatLocationType
{
    None,
    EmptySpace,
    AsteroidBelt,
    IceBelt,
    NearMilitaryOutpost,
    NearNonMilitaryOutpost,
    Orbit_Terrestrial,
    Orbit_OverIndustrialized,
    Orbit_TransitionDesert,
    Orbit_IceDwarf,
    Orbit_DenseTurbulent,
    Orbit_HeliosalDesert,
    Orbit_IronSilicate,
    Orbit_Molten,
    Orbit_HypertonicGasGiant,
    Orbit_GaussGasGiant,
    Orbit_EquatorialRing,
    Length
}
