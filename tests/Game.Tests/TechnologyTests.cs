using CombatSideType = CombatSide.CombatSideType;
using UnityEngine;
using Xunit;

/// <summary>
/// What a researched tech gives, in a quick-start game: its combat special and its addition to a
/// race's multipliers on the solar map, and the races researching techs of their own.
/// </summary>
public class TechnologyTests : IClassFixture<PoliticsTests.BackToMainMenu>
{
    [Fact]
    public void QuantumPowerSpeedsUpTheShipsOfARaceThatKnowsIt()
    {
        NewGame.InARunningGame();
        CombatEncounter combat = CombatTests.StartPractice( ( ShipType.PirateFlagshipRaven, 1 ) );
        CombatSide enemies = combat.Sides.Find( side => side.SideType != CombatSideType.Player );
        Ship flagship = enemies.Flocks[0].GetLeadShip();
        RaceState race = enemies.Race.GetData().State;
        race.ResearchedTechs[TechType.QuantumPower] = false;
        int speed = flagship.GetMaxVelocity( false, true );

        race.UnlockTech( TechType.QuantumPower );
        Assert.Equal( Mathf.RoundToInt( speed * 1.2f ), flagship.GetMaxVelocity( false, true ) );
        NewGame.QuitToMainMenu();
    }

    /// <summary>
    /// Industrial automation adds to the manufacturing of the race that knows it; the Andors'
    /// efficiency adds to that of their allies as well.
    /// </summary>
    [Fact]
    public void ManufacturingTechsSpeedUpARacesManufacturingAndTheAndorsThatOfTheirAllies()
    {
        NewGame.InARunningGame();
        RaceState skylaxians = RaceType.Skylaxian.GetData().State, andors = RaceType.Andor.GetData().State;
        float Manufacturing() => World.Instance.GetManufacturingMultiplier( skylaxians.ResearchedTechs, RaceType.Skylaxian, false );
        skylaxians.ResearchedTechs[TechType.IndustrialAutomation] = false;
        float before = Manufacturing();
        skylaxians.UnlockTech( TechType.IndustrialAutomation );
        Assert.Equal( before + 0.2f, Manufacturing(), 3 );

        AllianceType skylaxianAlliance = skylaxians.CurrentAlliance, andorAlliance = andors.CurrentAlliance;
        bool andorsKnew = andors.ResearchedTechs[TechType.Exp2_Andor_AndorianEfficiency];
        try
        {
            skylaxians.CurrentAlliance = andors.CurrentAlliance = AllianceType.SolarAxisPact;
            andors.ResearchedTechs[TechType.Exp2_Andor_AndorianEfficiency] = false;
            before = Manufacturing();
            andors.ResearchedTechs[TechType.Exp2_Andor_AndorianEfficiency] = true;
            Assert.Equal( before + 0.2f, Manufacturing(), 3 );
        }
        finally
        {
            skylaxians.CurrentAlliance = skylaxianAlliance;
            andors.CurrentAlliance = andorAlliance;
            andors.ResearchedTechs[TechType.Exp2_Andor_AndorianEfficiency] = andorsKnew;
        }
    }

    /// <summary>
    /// Outside the Tech Race a race researches the space combat and bombing techs on its own: it
    /// picks one, and learns it once its progress reaches the tech's months (brought near them here,
    /// as years of research would).
    /// </summary>
    [Fact]
    public void ARacePicksASpaceCombatTechAndFinishesItAsMonthsPass()
    {
        NewGame.InARunningGame();
        RaceState race = World.Instance.Races.First( r => r.GetIsStillAlive( true ) );
        NewGame.RunMonths( 1 );
        TechType tech = race.TechnologyCurrentlyBeingResearched[TechResearchCategory.SpaceCombat];
        Assert.NotEqual( TechType.None, tech );
        Assert.False( race.ResearchedTechs[tech] );

        race.ProgressTowardsCurrentTechnology[TechResearchCategory.SpaceCombat] = tech.GetData().MonthsRequiredForDispatchResearch - 0.05f;
        NewGame.RunMonths( 2 );
        Assert.True( race.ResearchedTechs[tech], race.TypeData.Name + " did not finish " + tech );
    }

    /// <summary>
    /// The technology window rebuilds its grid on every show and on every sort-header click, and its
    /// columns are rebuilt with it: one for each cell of the header row (name, player, each race).
    /// </summary>
    [Fact]
    public void TheTechnologyWindowKeepsOneColumnPerHeaderCellWhenShownAndSorted()
    {
        NewGame.InARunningGame();
        NewGame.DismissWindows();
        TechnologyWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        ZenmevelGrid grid = GameSession.Field<ZenmevelGrid>( TechnologyWindow.Instance, "Grid" );
        Assert.Equal( grid.Rows[0].Cells.Count, grid.ColumnDefinitions.Count );

        ZenmevelGridCell header = grid.Rows[0].Cells.Skip( 2 ).First( c => c.ClickDelegate != null && c.LastDidRender );
        Rect r = header.LastAdjustedRect;
        Program.Click( GameSession.Logic, new Vector2( r.x + r.width / 2, r.y + r.height / 2 ) );
        GameSession.RunFrames( 2 );
        Assert.NotEqual( RaceType.Length, GameSession.Field<RaceType>( TechnologyWindow.Instance, "SortByRace" ) );
        Assert.Equal( grid.Rows[0].Cells.Count, grid.ColumnDefinitions.Count );
        TechnologyWindow.Instance.Close();
        GameSession.RunFrames( 2 );
    }
}
