using Xunit;

/// <summary>
/// Diseases in a quick-start game: what an outbreak does to its planet, and the vaccine that an
/// outbreak's vaccine event gives its race.
/// </summary>
public class DiseaseTests : IClassFixture<PoliticsTests.BackToMainMenu>
{
    /// <summary>
    /// Each disease, broken out on a planet and caught by a tenth of its people (as far as the
    /// infection's weight goes), lowers at least one of the planet's births, its deaths turned
    /// negative, the population it holds, or its race's manufacturing or ground combat, and raises
    /// none.
    /// </summary>
    [Fact]
    public void EachOutbreakWorsensARateOfItsPlanet()
    {
        MetaMapNode planet = ARacesHomeworld();
        float[] healthy = Rates( planet );
        for ( DiseaseType disease = DiseaseType.MaggotPox; disease < DiseaseType.Length; disease++ )
        {
            disease.GetData().DoDiseaseStartLogic( planet );
            planet.Stockpile[StockpileItemType.InfectedPopulation] = planet.GetTotalPopulation( false ) / 10;
            float[] sick = Rates( planet );
            disease.GetData().DoDiseaseEndLogic( planet );
            disease.GetData().DoDiseaseMonthLogic( planet, 0 );

            string shown = disease + ": " + string.Join( ", ", healthy ) + " healthy, " + string.Join( ", ", sick ) + " sick";
            Assert.True( healthy.Zip( sick ).All( pair => pair.Second <= pair.First ), shown );
            Assert.True( healthy.Zip( sick ).Any( pair => pair.Second < pair.First ), shown );
        }
    }

    /// <summary>
    /// An outbreak's vaccine event gives the planet's race the disease's vaccine, which the race
    /// announces: the outbreak then spreads no further and none of its planets can catch the
    /// disease again, while the others stay possible.
    /// </summary>
    [Fact]
    public void AVaccineFoundInAnOutbreakProtectsItsRace()
    {
        MetaMapNode planet = ARacesHomeworld();
        RaceState race = planet.Owner.State;
        // Events strike spacefaring races, and only theirs are heard in the news.
        if ( !race.IsSpacefaring )
            race.DoGainedSpacefaringLogic( false, false, true );
        DiseaseType disease = DiseaseType.BlackBubbles;
        disease.GetData().DoDiseaseStartLogic( planet );
        try
        {
            // Started as the month's events start.
            NodeEventType found = NodeEventType.PlanetGainsVaccineForDisease;
            planet.CurrentEvent = NodeEvent.Create( found, 10 );
            found.GetData().DoEventStartLogic( planet );

            Assert.True( race.ResearchedTechs[disease.GetData().PreventedBy] );
            Assert.Contains( World.Instance.AllBleatsEver.OfType<RacialBleat>(), bleat => bleat.TypeData.Type == BleatType.VaccineIsDiscovered && bleat.RelatedDiseaseType == disease );
            float infected = planet.Stockpile[StockpileItemType.InfectedPopulation];
            planet.IncreaseInfectedCount( 10 );
            Assert.Equal( infected, planet.Stockpile[StockpileItemType.InfectedPopulation] );

            disease.GetData().DoDiseaseEndLogic( planet );
            disease.GetData().DoDiseaseMonthLogic( planet, 0 );
            List<DiseaseType> catchable = planet.GetEligibleDiseases( false );
            Assert.DoesNotContain( disease, catchable );
            Assert.Equal( (int)DiseaseType.Length - 2, catchable.Count );
        }
        finally
        {
            planet.CurrentEvent = null;
            planet.CurrentDisease = DiseaseType.None;
            planet.Stockpile[StockpileItemType.InfectedPopulation] = 0;
        }
    }

    /// <summary>
    /// An outbreak left alone for months, as the month step runs it, infects more than the one it
    /// started with. Once its race holds the vaccine, the outbreak ends and the planet can catch a
    /// disease again.
    /// </summary>
    [Fact]
    public void AnOutbreakSpreadsUntilItsRaceIsSafe()
    {
        MetaMapNode planet = ARacesHomeworld();
        RaceState race = planet.Owner.State;
        DiseaseType disease = planet.GetEligibleDiseases( false ).First();
        disease.GetData().DoDiseaseStartLogic( planet );
        try
        {
            for ( int month = 0; month < 6; month++ )
                disease.GetData().DoDiseaseMonthLogic( planet, month );
            Assert.True( planet.Stockpile[StockpileItemType.InfectedPopulation] > 1, planet.Stockpile[StockpileItemType.InfectedPopulation] + " infected" );

            race.UnlockTech( disease.GetData().PreventedBy );
            for ( int month = 6; month < 30 && planet.CurrentDisease != DiseaseType.None; month++ )
                disease.GetData().DoDiseaseMonthLogic( planet, month );
            Assert.Equal( DiseaseType.None, planet.CurrentDisease );
            Assert.NotEmpty( planet.GetEligibleDiseases( false ) );
        }
        finally
        {
            race.ResearchedTechs[disease.GetData().PreventedBy] = false;
            planet.CurrentDisease = DiseaseType.None;
            planet.DiseaseIsInRemission = false;
            planet.Stockpile[StockpileItemType.InfectedPopulation] = 0;
        }
    }

    /// <summary>
    /// What a disease can worsen, each so that more is better: the planet's lowest and highest
    /// births, its lowest and highest deaths turned negative, the population it holds, and its
    /// race's manufacturing and ground combat multipliers.
    /// </summary>
    private static float[] Rates( MetaMapNode Planet )
    {
        RaceType race = Planet.Owner.Type;
        return new float[]
        {
            Planet.CalculateMinimumBirthRate( race, false, false ),
            Planet.CalculateMaximumBirthRate( race, false, false ),
            -Planet.CalculateMinimumDeathRate( race, false ),
            -Planet.CalculateMaximumDeathRate( race, false ),
            Planet.GetEquilibriumPopulation(),
            World.Instance.GetManufacturingMultiplier( Planet.Owner.State.ResearchedTechs, race, false ),
            Planet.Owner.State.CalculateGroundCombatMultiplier( false ),
        };
    }

    /// <summary>
    /// In a quick-start game on the solar map, the homeworld of a race (not the player's) that
    /// diseases can strike and whose people are born and die.
    /// </summary>
    private static MetaMapNode ARacesHomeworld()
    {
        NewGame.InARunningGame();
        return World.Instance.AllPlanets.First( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type != World.Instance.PlayerRace &&
            !n.Owner.IsImmuneToDiseases && n.CurrentDisease == DiseaseType.None &&
            n.CalculateMaximumBirthRate( n.Owner.Type, false, false ) >= 10 && n.CalculateMaximumDeathRate( n.Owner.Type, false ) >= 1 );
    }
}
