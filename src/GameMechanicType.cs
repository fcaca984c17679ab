/*
 * Lists game mechanics after None in four blocks of ten, one for the base game and one each for
 * Invasion, Betrayal and TechRace, all in the same order.
 */
using UnityEngine;

public enum GameMechanicType
{
    None,

    //Base
    TechnologyTree,
    /// <summary>
    /// Base entries hold 1 to 10, so this one is 2.
    /// </summary>
    CombatSpecialAbilitiesAndFlagshipCustomization,
    FlagshipPowerManagement,
    BlackMarket,
    NotificationsSidebar,
    Graphs,
    RCIData,
    AlliancesIncludingFederation,
    DetailedPlanetStats,
    PlanetaryRawResources,

    //Invasion Expansion
    TechnologyTree_Invasion,
    /// <summary>
    /// Each mode block sits ten above the block before it, so this Invasion entry is 12.
    /// </summary>
    CombatSpecialAbilitiesAndFlagshipCustomization_Invasion,
    FlagshipPowerManagement_Invasion,
    BlackMarket_Invasion,
    NotificationsSidebar_Invasion,
    Graphs_Invasion,
    RCIData_Invasion,
    AlliancesIncludingFederation_Invasion,
    DetailedPlanetStats_Invasion,
    PlanetaryRawResources_Invasion,

    //Betrayal Expansion
    TechnologyTree_Betrayal,
    /// <summary>
    /// Betrayal entries hold 21 to 30, so this one is 22.
    /// </summary>
    CombatSpecialAbilitiesAndFlagshipCustomization_Betrayal,
    FlagshipPowerManagement_Betrayal,
    BlackMarket_Betrayal,
    NotificationsSidebar_Betrayal,
    Graphs_Betrayal,
    RCIData_Betrayal,
    AlliancesIncludingFederation_Betrayal,
    DetailedPlanetStats_Betrayal,
    PlanetaryRawResources_Betrayal,

    //TechRace Expansion
    TechnologyTree_TechRace,
    /// <summary>
    /// TechRace entries hold 31 to 40, so this one is 32.
    /// </summary>
    CombatSpecialAbilitiesAndFlagshipCustomization_TechRace,
    FlagshipPowerManagement_TechRace,
    BlackMarket_TechRace,
    NotificationsSidebar_TechRace,
    Graphs_TechRace,
    RCIData_TechRace,
    AlliancesIncludingFederation_TechRace,
    DetailedPlanetStats_TechRace,
    PlanetaryRawResources_TechRace,

    /// <summary>
    /// Length equals 41, the count of all members before it.
    /// </summary>
    Length,
}
