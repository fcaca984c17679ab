/// <summary>
/// Groups of narrative pages: intro and game-over story, one politics group for each of eight
/// races, action and feature pages, and start and finish pages for two events. The last ten are one
/// group per game mechanic, in the same order as the ten base GameMechanicType entries
/// (Mechanic_TechnologyTree is 20, Mechanic_PlanetaryRawResources is 29); Length equals 30.
/// </summary>
public enum NarrativePageGroup
{
    None,

    IntroStory,
    GameOverLoss,
    GameOverWin,

    Politics_Acutian,
    Politics_Andor,
    Politics_Boarine,
    Politics_Burlust,
    Politics_Evuck,
    Politics_Peltian,
    Politics_Skylaxian,
    Politics_Thoraxian,

    FriendlyActions,
    HostileActions,
    BlackMarket,
    FlagshipCustomization,

    EvuckGasGiantIgnitionStart,
    BuildAcutianPlanetCrackerStart,
    EvuckGasGiantIgnitionFinish,
    BuildAcutianPlanetCrackerFinish,

    Mechanic_TechnologyTree,
    Mechanic_CombatSpecialAbilitiesAndFlagshipCustomization,
    Mechanic_FlagshipPowerManagement,
    Mechanic_BlackMarket,
    Mechanic_NotificationsSidebar,
    Mechanic_Graphs,
    Mechanic_RCIData,
    Mechanic_AlliancesIncludingFederation,
    Mechanic_DetailedPlanetStats,
    Mechanic_PlanetaryRawResources,

    Length,
}
