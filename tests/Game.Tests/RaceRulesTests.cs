using CombatSideType = CombatSide.CombatSideType;
using Xunit;

/// <summary>
/// The rules that the races' own values drive, in a quick-start game: their deaths, the squadrons
/// their flagships send at the player, how well they live on each planet type, and the lists of
/// races, which hold the races and not the player.
/// </summary>
public class RaceRulesTests : IClassFixture<PoliticsTests.BackToMainMenu>
{
    [Fact]
    public void ADeathRateThinsAPopulationEachMonth()
    {
        NewGame.InARunningGame();
        MetaMapNode planet = World.Instance.AllPlanets.First( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type != World.Instance.PlayerRace );
        RaceType guests = World.Instance.Races.First( r => r.TypeData != planet.Owner && r.CurrentState != RaceStatus.InternalWar ).TypeData.Type;
        // Public order at 0 kills nobody, and guests as many as their hosts have no children (they
        // do below a tenth of the population): only their death rate changes their number.
        planet.SetRCIValue( RCIBarType.PublicOrder, 0, false );
        int count = planet.GetTotalPopulation( true );
        planet.AddMinorityPopulation( guests, MinorityPopulationType.Expatriate, count );
        Assert.True( planet.CalculateMinimumDeathRate( guests, false ) > 0 );

        NewGame.RunMonths( 1 );
        Assert.True( planet.MinorityPopulation[guests][MinorityPopulationType.Expatriate] < count );
    }

    /// <summary>
    /// A race in an internal war has no births, and its people die at the rate that the breakdown
    /// shows as deaths from the war.
    /// </summary>
    [Fact]
    public void AnInternalWarKillsARacesPeople()
    {
        NewGame.InARunningGame();
        MetaMapNode planet = World.Instance.AllPlanets.First( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type != World.Instance.PlayerRace &&
            n.CalculateMaximumBirthRate( n.Owner.Type, false, false ) >= 10 );
        RaceState race = planet.Owner.State;
        RaceStatus state = race.CurrentState;
        try
        {
            race.CurrentState = RaceStatus.InternalWar;
            Assert.Equal( 0, planet.CalculateMaximumBirthRate( race.Type, false, false ) );
            Assert.True( planet.CalculateMaximumDeathRate( race.Type, false ) > 0, planet.CalculateMaximumDeathRate( race.Type, false ) + " deaths" );
        }
        finally
        {
            race.CurrentState = state;
        }
    }

    /// <summary>
    /// Killing more people than a planet holds, with its last person spared, leaves that one alive.
    /// </summary>
    [Fact]
    public void KillingMoreThanAPlanetHoldsSparesItsLastPersonWhenAsked()
    {
        NewGame.InARunningGame();
        MetaMapNode planet = World.Instance.AllPlanets.First( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type != World.Instance.PlayerRace );
        int[] people = Enumerable.Range( 0, (int)ProfessionType.Length ).Select( p => planet.Population[(ProfessionType)p] ).ToArray();
        try
        {
            for ( ProfessionType p = ProfessionType.None; p < ProfessionType.Length; p++ )
                planet.Population[p] = 0;
            planet.Population[ProfessionType.Civilians] = 10;
            Assert.Equal( 9, planet.KillPopulation( 1000, false, false, false, false ) );
            Assert.Equal( 1, planet.GetTotalPopulation( false ) );
        }
        finally
        {
            for ( ProfessionType p = ProfessionType.None; p < ProfessionType.Length; p++ )
                planet.Population[p] = people[(int)p];
        }
    }

    [Fact]
    public void AFlagshipSendsItsFirstSquadronsAtThePlayerAndKeepsTheRestOnGuard()
    {
        NewGame.InARunningGame();
        CombatEncounter combat = CombatTests.StartPractice( ( ShipType.PirateFlagshipRaven, 1 ) );
        CombatSide enemies = combat.Sides.Find( side => side.SideType != CombatSideType.Player );
        Ship flagship = enemies.Flocks[0].GetLeadShip();
        // Squadrons launched mid-fight, as an arriving armada's flagships launch theirs.
        List<FlockBehaviorType> behaviors = new List<FlockBehaviorType>();
        for ( int i = 0; i < 4; i++ )
        {
            Squadron squadron = Squadron.Create( ShipType.Interceptor, PilotType.None, enemies.Race );
            squadron.CurrentCount = squadron.GetMaximumShipsInSquadron();
            flagship.AddSquadron( squadron );
            squadron.Side = enemies;
            flagship.DeploySquadron( squadron, false );
            behaviors.Add( enemies.Flocks[enemies.Flocks.Count - 1].Behavior );
        }
        Assert.Equal( new[] { FlockBehaviorType.Attacker, FlockBehaviorType.Attacker, FlockBehaviorType.Attacker, FlockBehaviorType.PerimeterGuard }, behaviors );
        NewGame.QuitToMainMenu();
    }

    [Fact]
    public void RacesStartWithTechsAndABlastShieldTheyKnowStrengthensTheirShipsShields()
    {
        NewGame.InARunningGame();
        Assert.All( World.Instance.Races, race => Assert.True( race.GetNumberOfResearchedTechs() >= 2, race.TypeData.Name ) );
        CombatEncounter combat = CombatTests.StartPractice( ( ShipType.PirateFlagshipRaven, 1 ) );
        CombatSide enemies = combat.Sides.Find( side => side.SideType != CombatSideType.Player );
        Ship flagship = enemies.Flocks[0].GetLeadShip();
        enemies.Race.GetData().State.UnlockTech( TechType.RegionalBlastShield );
        int shields = flagship.Design.GetMaxShieldStrength( enemies, flagship.PilotType );
        Assert.Equal( shields + UnityEngine.Mathf.RoundToInt( shields * 0.2f ), flagship.GetMaxShieldStrength() );
        NewGame.QuitToMainMenu();
    }

    [Fact]
    public void CompatibilityDiffersByPlanetTypeAndTheSolarShieldMakesAHotWorldMoreLivable()
    {
        NewGame.InARunningGame();
        // Planet types fall at random on the map: a homeworld is given the types compared.
        MetaMapNode boarines = PoliticsTests.Homeworld( RaceType.Boarine );
        PlanetTypeData boarineType = boarines.PlanetTypeData;
        NodeBuildingTypeData shield = NodeBuildingType.SolarShield.GetData();
        try
        {
            boarines.PlanetTypeData = PlanetType.Terrestrial.GetData();
            float living = boarines.Owner.State.GetCompatibilityFor( boarines );
            boarines.PlanetTypeData = PlanetType.Molten.GetData();
            float molten = boarines.Owner.State.GetCompatibilityFor( boarines );
            Assert.True( molten < living, molten + " on a molten world, " + living + " on a terrestrial one" );
            Assert.True( shield.GetIsValidFor( boarines, false, true, false ) );
            // Built, the shield makes the world more livable; sabotaged, it costs its full influence.
            boarines.Buildings[NodeBuildingType.SolarShield] = 1;
            Assert.Equal( molten + 0.2f, boarines.Owner.State.GetCompatibilityFor( boarines ), 3 );
            Assert.Equal( shield.InfluenceLostWhenSabotaged, shield.GetInfluenceLostWhenSabotaged( boarines ) );
        }
        finally
        {
            boarines.PlanetTypeData = boarineType;
            boarines.Buildings[NodeBuildingType.SolarShield] = 0;
        }
    }

    [Fact]
    public void TheGraphsAndThePoliticsWindowListTheRacesAndNotThePlayer()
    {
        NewGame.InARunningGame();
        List<string> races = World.Instance.Races.Select( r => r.TypeData.Name ).ToList();
        Assert.DoesNotContain( RaceType.None.GetData().Name, races );
        FleetGraphWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.Equal( races, FleetGraphWindow.Instance.Graph.Series.Select( s => s.Name ) );
        FleetGraphWindow.Instance.Close();
        PopulationGraphWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.Equal( races, PopulationGraphWindow.Instance.Graph.Series.Select( s => s.Name ) );
        PopulationGraphWindow.Instance.Close();

        // Docked at the Skylaxians, their attitudes towards each other race.
        PoliticsTests.SpacefaringAndDockedAt( RaceType.Skylaxian );
        PoliticsWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        List<TextLine> attitudes = GameSession.Field<ZenmevelButtonTextlineSet>( PoliticsWindow.Instance, "AttitudesTextlines" ).GetItems();
        Assert.Equal( World.Instance.Races.Where( r => r.TypeData.Type != RaceType.Skylaxian ), attitudes.Skip( 1 ).Select( line => line.Tag ) );
        PoliticsWindow.Instance.Close();
    }

    /// <summary>
    /// Once the Acutians know their favourable trade deal, a month of their trade route brings their
    /// planet a quarter more of its partner's resource (250 for 200), the partner the plain 200.
    /// </summary>
    [Fact]
    public void TheAcutiansTradeDealBringsTheirSideOfARouteAQuarterMore()
    {
        NewGame.InARunningGame();
        MetaMapNode acutian = PoliticsTests.Homeworld( RaceType.Acutian );
        MetaMapNode partner = World.Instance.AllPlanets.First( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner != acutian.Owner &&
            !n.Owner.State.GetIsAttacking( acutian.Owner.State ) && !acutian.Owner.State.GetIsAttacking( n.Owner.State ) );
        acutian.ResourceGenerationPerMonth[PlanetRawResourceType.Cesium] = 1000;
        partner.ResourceGenerationPerMonth[PlanetRawResourceType.Uranium] = 1000;
        acutian.Owner.State.ResearchedTechs[TechType.Exp2_Acutian_FavorableTradeDeal] = true;
        int acutianUranium = acutian.GetStoredResourceAmount( PlanetRawResourceType.Uranium );
        int partnerCesium = partner.GetStoredResourceAmount( PlanetRawResourceType.Cesium );

        Assert.False( TradeRoute.Create( acutian, PlanetRawResourceType.Cesium, partner, PlanetRawResourceType.Uranium ).DoTradeRouteMonthLogic( 0 ) );
        Assert.Equal( acutianUranium + 250, acutian.GetStoredResourceAmount( PlanetRawResourceType.Uranium ) );
        Assert.Equal( partnerCesium + 200, partner.GetStoredResourceAmount( PlanetRawResourceType.Cesium ) );
    }

    /// <summary>
    /// A race alone in an alliance that forces mutual war is not sent to war by its own alliance; a
    /// month after another such alliance forms, it is.
    /// </summary>
    [Fact]
    public void AMutualWarAllianceGoesToWarOnlyWhenAnotherSuchAllianceExists()
    {
        NewGame.InARunningGame();
        Assert.DoesNotContain( World.Instance.Races, r => r.CurrentAlliance.GetData().ForceMutualWar );
        RaceState[] races = World.Instance.Races.Where( r => r.CurrentState == RaceStatus.Normal && r.CurrentAlliance == AllianceType.None &&
            r.GetNumberOfOwnedPlanets( true ) > 0 && r.GetSystemWideTotalPopulation( true ) < r.GetSystemWideEquilibriumPopulation() ).Take( 2 ).ToArray();
        if ( !races[0].IsSpacefaring )
            races[0].DoGainedSpacefaringLogic( false, false, true );
        try
        {
            races[0].CurrentAlliance = AllianceType.SocietyOfGentlepersons;
            races[0].DoRaceMonthLogic( (int)World.Instance.SolarMonths );
            Assert.NotEqual( RaceStatus.Warlike, races[0].CurrentState );
            races[1].CurrentAlliance = AllianceType.PerfectUtopia;
            races[0].DoRaceMonthLogic( (int)World.Instance.SolarMonths );
            Assert.Equal( RaceStatus.Warlike, races[0].CurrentState );
        }
        finally
        {
            foreach ( RaceState race in races )
            {
                race.CurrentAlliance = AllianceType.None;
                race.CurrentState = RaceStatus.Normal;
            }
        }
    }

    /// <summary>
    /// While a race's science is boosted out of fear of the Hydral, it researches faster.
    /// </summary>
    [Fact]
    public void ARaceBoostedOutOfFearOfTheHydralResearchesFaster()
    {
        NewGame.InARunningGame();
        RaceState race = World.Instance.Races.First( r => !r.IsBetrayalControlledRace );
        float plain = World.Instance.GetScienceMultiplier( race.ResearchedTechs, race.TypeData.Type );
        try
        {
            race.HasBoostedScienceRateForXMonthsOutOfFearOfHydral = 3;
            Assert.True( World.Instance.GetScienceMultiplier( race.ResearchedTechs, race.TypeData.Type ) > plain );
        }
        finally
        {
            race.HasBoostedScienceRateForXMonthsOutOfFearOfHydral = 0;
        }
    }
}
