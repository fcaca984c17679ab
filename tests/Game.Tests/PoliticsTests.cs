using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The solar map's politics as the player reaches them in a quick-start game: the contracts window
/// at a planet, a dispatch, a deal struck in the politics window, a bribe bought and given, a
/// technology researched with a race, the Federation founded; then the rules these rest on (which
/// contracts a planet offers, what they cost, the influence they shift). A contract is taken the
/// way the window's start button does it: a StartContract use carrying the choices.
/// </summary>
public class PoliticsTests : IClassFixture<PoliticsTests.BackToMainMenu>
{
    /// <summary>Other test classes expect the main menu: the game is quit to it after these tests.</summary>
    public class BackToMainMenu : IDisposable
    {
        public void Dispose()
        {
            if ( GameSession.Logic != null )
                NewGame.QuitToMainMenu();
        }
    }

    [Fact]
    public void ContractsWindowListsThePlanetsContractsAndADispatchTakenThereEarnsUntilCalledOff()
    {
        MetaMapNode home = AtThePlayersHomeworld();
        long errors = NewGame.UnhandledErrorsLength();

        ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Normal, ContractDivision.AssistLocals, true );
        GameSession.RunFrames( 3 );
        List<Contract> listed = ListedContracts();
        // The friendly acts of the planet, none of them hidden by what the planet lacks.
        Assert.NotEmpty( listed );
        Assert.All( listed, c => Assert.Same( home, c.ParentNode ) );
        Assert.All( listed, c => Assert.Equal( ContractDivision.AssistLocals, c.TypeData.Division ) );
        Assert.All( listed, c => Assert.False( c.CheckForBlockingReasons( false ) ) );
        // The dispatches that raise one of the planet's RCI bars (one an event holds back is refused).
        List<Contract> rciDispatches = listed.FindAll( c => c.TypeData.SortAndDisplay == ContractSortAndDisplayCategory.PaidDispatch && c.TypeData.RelatedRCIType != RCIBarType.None );
        Assert.Equal( 4, rciDispatches.Count );
        Contract dispatch = rciDispatches.First( c => c.CheckForInvalidatingReasons( ContractCategory.Normal ).Count == 0 );
        Assert.Equal( ContractDealExecutionType.Dispatch, dispatch.TypeData.DealExecutionType );
        ContractsOrPoliticalDealsWindow.Instance.Close( true );

        float credit = World.Instance.Credit;
        Take( dispatch );
        Assert.True( World.Instance.PlayerIsInDispatch );
        for ( int i = 0; i < 3000 && dispatch.DispatchMonthsElapsed < 0.5f; i++ )
        {
            NewGame.DismissWindows();
            GameSession.RunFrames( 1 );
        }
        // Each day (a twentieth of a month) pays a wage of 5 to 10 credits and raises the economy.
        float days = dispatch.DispatchMonthsElapsed * 20f;
        Assert.True( days >= 10, days + " days" );
        // The credit, near 100000, is kept to 1/128: each wage added to it is rounded by up to 1/256.
        Assert.Equal( dispatch.DispatchCreditGained, World.Instance.Credit - credit, 0.05f );
        Assert.InRange( dispatch.DispatchCreditGained, 5f * days - 0.1f, 10f * days + 0.1f );
        Assert.True( dispatch.DispatchRCIGained > 0 );

        // Called off, the dispatch ends inconclusively and reports what it earned.
        Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.AbandonContract ) );
        for ( int i = 0; i < 30 && !PostContractResultsWindow.Instance.ShouldBeDrawnNextGUIFrame; i++ )
            GameSession.RunFrames( 1 );
        Assert.False( World.Instance.PlayerIsInDispatch );
        Assert.True( PostContractResultsWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.Contains( Contract.LastCompletionLogicCall_Consequences, c => c.TypeData.Type == ConsequenceType.CreditReward );
        Assert.Contains( Contract.LastCompletionLogicCall_Consequences, c => c.TypeData.Type == ConsequenceType.RCIBarChange_Positive );
        NewGame.DismissWindows();
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void DealStruckInThePoliticsWindowIsPaidForAndChangesThePlanetsTrend()
    {
        AtThePlayersHomeworld();
        // The Skylaxians deal once they are spacefaring.
        MetaMapNode skylaxians = SpacefaringAndDockedAt( RaceType.Skylaxian );
        long errors = NewGame.UnhandledErrorsLength();

        PoliticsWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( PoliticsWindow.Instance ) );
        Assert.Contains( ContractCategory.Political_LocalPlanetIssues, skylaxians.Owner.PoliticalDealCategories );
        ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Political_LocalPlanetIssues, ContractDivision.None, false );
        GameSession.RunFrames( 3 );
        Dictionary<ContractType, RCIBarType> trendDeals = new Dictionary<ContractType, RCIBarType>
        {
            { ContractType.Skylaxian_Industrialize, RCIBarType.Economic },
            { ContractType.Skylaxian_PrioritizeTheEnvironment, RCIBarType.Environmental },
            { ContractType.Skylaxian_InvestInMedicine, RCIBarType.Medical },
            { ContractType.Skylaxian_CrackDownOnCrime, RCIBarType.PublicOrder },
        };
        List<Contract> listed = ListedContracts();
        Assert.All( listed, c => Assert.Equal( ContractCategory.Political_LocalPlanetIssues, c.TypeData.Category ) );
        Contract deal = listed.First( c => trendDeals.ContainsKey( c.TypeData.Type ) && c.CheckForInvalidatingReasons( ContractCategory.Political_LocalPlanetIssues ).Count == 0 );
        Assert.Equal( ContractDealExecutionType.Immediate, deal.TypeData.DealExecutionType );

        float credit = World.Instance.Credit;
        int cost = deal.GetCreditCost();
        int meddling = skylaxians.Owner.State.CreditCostFromPriorMeddling;
        Assert.True( cost > 0 );
        Take( deal );
        Assert.Equal( credit - cost, World.Instance.Credit, 1 );
        Assert.Equal( trendDeals[deal.TypeData.Type], skylaxians.TrendingRCIValue );
        Assert.True( skylaxians.TrendingPositive );
        // Each deal leaves the race's later deals dearer.
        Assert.Equal( meddling + deal.TypeData.AddedCreditCostFromMeddling, skylaxians.Owner.State.CreditCostFromPriorMeddling );
        // A deal stays open for more once it is struck, so the window is still up.
        Assert.True( ContractsOrPoliticalDealsWindow.Instance.ShouldBeDrawnNextGUIFrame );
        ContractsOrPoliticalDealsWindow.Instance.Close( true );
        PoliticsWindow.Instance.Close();
        NewGame.DismissWindows();
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void PoliticsWindowOpensAtAThoraxianWorldAwaitingANewQueenAndSaysWhenSheWillRise()
    {
        AtThePlayersHomeworld();
        MetaMapNode thoraxians = SpacefaringAndDockedAt( RaceType.Thoraxian );
        long errors = NewGame.UnhandledErrorsLength();
        // An assassinated queen leaves the hive waiting 80 months for the next one.
        thoraxians.DoHiveQueenDeathLogic( true, false );
        Assert.Null( thoraxians.HiveQueen );
        Assert.True( thoraxians.MonthsUntilNextHiveQueen >= 5 );

        PoliticsWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( PoliticsWindow.Instance ) );
        FieldInfo summary = typeof( PoliticsWindow ).GetField( "summaryLabel", BindingFlags.NonPublic | BindingFlags.Instance );
        Assert.Equal( "A new queen will rise in a while.", ( (ZenmevelLabel)summary.GetValue( PoliticsWindow.Instance ) ).GetText() );
        PoliticsWindow.Instance.Close();
        thoraxians.DoHiveQueenInstallationLogic();
        NewGame.DismissWindows();
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void BribeBoughtAtARacesPlanetIsGivenToItsCEO()
    {
        MetaMapNode home = AtThePlayersHomeworld();
        long errors = NewGame.UnhandledErrorsLength();
        Contract purchase = Offered( home, ContractType.BuyBribeItem_Acutians );
        Assert.Equal( ContractSortAndDisplayCategory.BribePurchasing, purchase.TypeData.SortAndDisplay );

        // Two books at the item's price, paid when bought.
        float credit = World.Instance.Credit;
        int held = World.Instance.PlayerBribeItems[BribeType.BookOfCael];
        Take( purchase, use =>
        {
            use.RelatedBribeType = BribeType.BookOfCael;
            use.RelatedContractQuantity = 2;
        } );
        Assert.Equal( credit - 2 * BribeType.BookOfCael.GetData().BuyPrice, World.Instance.Credit, 1 );
        Assert.Equal( held + 2, World.Instance.PlayerBribeItems[BribeType.BookOfCael] );
        NewGame.DismissWindows();

        // Given to a CEO from the bribes window, as clicking the item does.
        Alien ceo = home.AcutianCEOs[0];
        int points = ceo.BribePoints;
        BribesWindow.Instance.Show( ceo );
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( BribesWindow.Instance ) );
        QueuedAbilityUse bribe = QueuedAbilityUse.Create( AbilityType.Bribe );
        bribe.OriginPoint.X = (int)BribeType.BookOfCael;
        bribe.TargetPoint.X = ceo.PrimaryKeyID;
        Game.Instance.QueueAbilityUse( bribe );
        RunQueuedUses();
        Assert.Equal( held + 1, World.Instance.PlayerBribeItems[BribeType.BookOfCael] );
        Assert.Equal( Math.Min( 1000, points + BribeType.BookOfCael.GetData().Effectiveness[RaceType.Acutian] ), ceo.BribePoints );
        BribesWindow.Instance.Close();
        PoliticsWindow.Instance.Close();
        NewGame.DismissWindows();
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void TechnologyResearchedWithARaceIsAcquiredByBothAndShownInTheTechnologyWindow()
    {
        MetaMapNode home = AtThePlayersHomeworld();
        long errors = NewGame.UnhandledErrorsLength();
        Contract research = Offered( home, ContractType.CooperativeResearchTechnology );
        // The quickest tech the race may research with the player, whose prerequisites the player
        // holds (the player gains it only then).
        TechType tech = TechTypeData.SortedByGameMode[(int)World.Instance.GameMode].Select( t => t.Type )
            .OrderBy( t => t.GetData().GetExpectedTechDispatchDurationWithScientists( home.Owner.Type, home.TypeData.Type ) ).First( t =>
            t.GetData().GetDoesPlayerHavePrerequisites() &&
            research.TypeData.GetIsTechSelectionValidForDisplay( home, RaceType.None, t.GetData() ) &&
            research.TypeData.GetIsTechSelectionValidForExecution( home, t.GetData() ).Count == 0 );
        Assert.False( World.Instance.PlayerTechs[tech] );

        Take( research, use => use.RelatedTech = tech );
        Assert.True( World.Instance.PlayerIsInDispatch );
        for ( int i = 0; i < 24 && World.Instance.PlayerIsInDispatch; i++ )
            NewGame.RunMonths( 1 );
        Assert.False( World.Instance.PlayerIsInDispatch );
        Assert.True( World.Instance.PlayerTechs[tech] );
        Assert.True( home.Owner.State.ResearchedTechs[tech] );
        Assert.Contains( Contract.LastCompletionLogicCall_Consequences, c => c.TypeData.Type == ConsequenceType.HelpResearch );
        NewGame.DismissWindows();

        TechnologyWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( TechnologyWindow.Instance ) );
        TechnologyWindow.Instance.Close();
        GameSession.RunFrames( 2 );
        Assert.False( GameSession.IsDrawn( TechnologyWindow.Instance ) );
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void FederationIsFoundedThroughItsDealOnceBothRacesThinkWellEnoughOfEachOther()
    {
        AtThePlayersHomeworld();
        if ( World.Instance.HasFederationFormed )
            return;
        // The Skylaxians found it with the Boarines, both made spacefaring as delivering them the
        // technology does, and neither in another alliance.
        MetaMapNode skylaxians = SpacefaringAndDockedAt( RaceType.Skylaxian );
        RaceState founder = skylaxians.Owner.State;
        RaceState partner = Homeworld( RaceType.Boarine ).Owner.State;
        if ( !partner.IsSpacefaring )
            partner.DoGainedSpacefaringLogic( false, false, true );
        Assert.Equal( AllianceType.None, founder.CurrentAlliance );
        Assert.Equal( AllianceType.None, partner.CurrentAlliance );
        long errors = NewGame.UnhandledErrorsLength();
        Contract founding = Offered( skylaxians, ContractType.Skylaxian_CreateFederationWithOtherRace );
        Assert.True( founding.TypeData.IsFederationCreateNewDeal );
        Assert.Equal( ContractCategory.Political_Federation, founding.TypeData.Category );

        FederationWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( FederationWindow.Instance ) );
        FederationWindow.Instance.Close();
        // Founding asks an attitude of 100 each way, and of the Skylaxians the influence their
        // Federation deals ask.
        founding.RelatedFirstRace = partner.Type;
        List<AbilityUseResultType> reasons = founding.CheckForInvalidatingReasons( ContractCategory.None );
        Assert.Contains( AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationCreation, reasons );
        // Raised past 100 from wherever the races' likes and dislikes started them.
        founder.ShiftAttitude( partner.Type, AttitudeFactorType.CommercePartner, 150f + Math.Abs( founder.GetAttitude( partner.Type ) ) );
        partner.ShiftAttitude( founder.Type, AttitudeFactorType.CommercePartner, 150f + Math.Abs( partner.GetAttitude( founder.Type ) ) );
        if ( founder.Influence < founding.GetInfluenceRequired( RaceType.None ) )
        {
            Assert.Contains( AbilityUseResultType.CV_InsufficientInfluence_General, founding.CheckForInvalidatingReasons( ContractCategory.None ) );
            founder.ShiftInfluence( InfluenceFactorType.BenevolentDiplomacy, founding.GetInfluenceRequired( RaceType.None ) - founder.Influence + 1f );
        }
        Assert.Empty( founding.CheckForInvalidatingReasons( ContractCategory.None ) );
        founding.RelatedFirstRace = RaceType.None;

        Take( founding, use => use.RelatedFirstRace = partner.Type );
        Assert.True( World.Instance.HasFederationFormed );
        Assert.Equal( AllianceType.Federation, founder.CurrentAlliance );
        Assert.Equal( AllianceType.Federation, partner.CurrentAlliance );
        NewGame.DismissWindows();
        // Now the window shows the members' standing.
        FederationWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( FederationWindow.Instance ) );
        FederationWindow.Instance.Close();
        ContractsOrPoliticalDealsWindow.Instance.Close( true );
        PoliticsWindow.Instance.Close();
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void AnInformantOpensTheCovertActsThatNeedOneAndSabotageCostsTheRacesInfluence()
    {
        AtThePlayersHomeworld();
        // At a homeworld with a building to sabotage, of a race no other test here deals with.
        MetaMapNode home = DockAt( new[] { RaceType.Andor, RaceType.Thoraxian, RaceType.Burlust, RaceType.Peltian, RaceType.Evuck }.Select( Homeworld )
            .First( n => Enumerable.Range( (int)NodeBuildingType.SolarShield, NodeBuildingType.Length - NodeBuildingType.SolarShield )
                .Any( b => n.Buildings[(NodeBuildingType)b] > 0 && ( (NodeBuildingType)b ).GetData().CanBeSabotaged ) ) );
        long errors = NewGame.UnhandledErrorsLength();
        if ( !home.HasPlayerInformant )
        {
            // Without an informant the saboteurs are not even offered.
            Assert.Null( Offered( home, ContractType.HireSaboteurs, false ) );
            Assert.Contains( AbilityUseResultType.CV_RequiresLocalInformant, ContractType.HireSaboteurs.GetData().CheckForInvalidatingReasons( home, RaceType.None, RaceType.None, -1, AndorPartyType.None, -10000, BribeType.None, true ) );
            Contract informant = Offered( home, ContractType.BuyInformant );
            Assert.Equal( ContractDivision.HinderLocals, informant.TypeData.Division );
            float credit = World.Instance.Credit;
            int cost = informant.GetCreditCost();
            Take( informant );
            Assert.Equal( credit - cost, World.Instance.Credit, 1 );
            Assert.True( home.HasPlayerInformant );
            NewGame.DismissWindows();
        }
        // A planet where the player has an informant offers no second one.
        Assert.Null( Offered( home, ContractType.BuyInformant, false ) );

        Contract sabotage = Offered( home, ContractType.HireSaboteurs );
        NodeBuildingType building = NodeBuildingType.SolarShield;
        while ( building < NodeBuildingType.Length && !( home.Buildings[building] > 0 && building.GetData().CanBeSabotaged ) )
            building++;
        Assert.True( building < NodeBuildingType.Length, "no building to sabotage" );
        int standing = home.Buildings[building];
        float influence = home.Owner.State.Influence;
        float terror = home.Owner.State.InfluenceFactors[InfluenceFactorType.ActsOfTerrorism];
        float months = World.Instance.RemainingMonthsToSuperFastForwardAfterContract;
        Take( sabotage, use =>
        {
            use.RelatedBuilding = building;
            use.RelatedContractQuantity = 1;
        } );
        Assert.Equal( standing - 1, home.Buildings[building] );
        // The planet's race takes it as an act of terror, 20 points at the least.
        Assert.True( home.Owner.State.InfluenceFactors[InfluenceFactorType.ActsOfTerrorism] >= terror + 20f );
        Assert.True( home.Owner.State.Influence < influence );
        // The saboteurs' work takes a month a saboteur.
        Assert.True( World.Instance.RemainingMonthsToSuperFastForwardAfterContract >= months + 1 - 0.1f );
        NewGame.DismissWindows();
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void BioTerroristsHiredAtAnOutbreakKillTenOfItsInfected()
    {
        AtThePlayersHomeworld();
        // At a homeworld struck by a disease its race has no vaccine for, with the informant the
        // terrorists need.
        MetaMapNode home = DockAt( new[] { RaceType.Andor, RaceType.Thoraxian, RaceType.Burlust, RaceType.Peltian, RaceType.Evuck }.Select( Homeworld )
            .First( n => n.CurrentDisease == DiseaseType.None && n.GetEligibleDiseases( false ).Count > 0 && n.GetTotalPopulation( false ) > 25 ) );
        long errors = NewGame.UnhandledErrorsLength();
        try
        {
            Assert.NotEqual( DiseaseType.None, home.InfectWithRandomEligibleDisease() );
            home.Stockpile[StockpileItemType.InfectedPopulation] = 25;
            if ( !home.HasPlayerInformant )
                Take( Offered( home, ContractType.BuyInformant ) );
            NewGame.DismissWindows();

            Take( Offered( home, ContractType.HireBioTerrorists ) );
            Assert.Equal( 15f, home.Stockpile[StockpileItemType.InfectedPopulation] );
            Consequence killed = Contract.LastCompletionLogicCall_Consequences.Single( c => c.TypeData.Type == ConsequenceType.HireBioTerrorists );
            Assert.Equal( "10", killed.FormatParameters[1] );
            NewGame.DismissWindows();
            Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
        }
        finally
        {
            home.CurrentDisease = DiseaseType.None;
            home.DiseaseIsInRemission = false;
            home.Stockpile[StockpileItemType.InfectedPopulation] = 0;
        }
    }

    [Fact]
    public void PricesFallWithInfluenceButNotBelowTheirFloorAndAreChargedOnlyWhenAffordable()
    {
        // An Acutian deal is priced by the CEOs whose industry takes it up; with none, at its floor
        // (plus what earlier deals left behind), and it says why.
        MetaMapNode home = AtThePlayersHomeworld();
        World.Instance.RepopulateContracts();
        Contract orphan = home.Contracts.FirstOrDefault( c => c.TypeData.Category == ContractCategory.Political_GeneralAgenda &&
            !c.TypeData.IgnoresAcutianIndustryAndBoarinePriorityRestrictions &&
            home.AcutianCEOs.All( ceo => c.TypeData.AcutianBaseCreditCosts[ceo.AcutianCEOIndustry] <= 0 ) );
        Assert.NotNull( orphan );
        Assert.Equal( orphan.TypeData.CreditMinimum + home.Owner.State.CreditCostFromPriorMeddling, orphan.GetCreditCost() );
        Assert.Contains( AbilityUseResultType.CV_NoSuitableAcutianCEOInPowerOnPlanet, orphan.CheckForInvalidatingReasons( ContractCategory.None ) );

        // A friendly contract costs its base times the race's influence multiplier.
        // (At the planet of a race in no alliance, which could hold its influence back.)
        RaceType unallied = new[] { RaceType.Skylaxian, RaceType.Boarine, RaceType.Evuck, RaceType.Peltian }.First( r => r.GetData().State.CurrentAlliance == AllianceType.None );
        MetaMapNode skylaxians = SpacefaringAndDockedAt( unallied );
        RaceState race = skylaxians.Owner.State;
        ContractTypeData hire = ContractType.HireDiplomat.GetData();
        int Price() => hire.GetCreditCost( skylaxians, RaceType.None, RaceType.None, -1, AndorPartyType.None, TechType.None, null );
        Assert.Equal( Mathf.RoundToInt( hire.CreditCost * race.GetInfluenceMultiplier() ), Price() );
        int before = Price();
        race.ShiftInfluence( InfluenceFactorType.Gifts, 60f );
        Assert.True( Price() < before );
        Assert.True( Price() >= hire.CreditMinimum );

        // Short of credit, a contract stays listed but cannot be started.
        Contract diplomat = Offered( skylaxians, ContractType.HireDiplomat, false );
        if ( diplomat != null )
        {
            World.Instance.Credit = Price() - 1;
            Assert.Contains( AbilityUseResultType.CV_InsufficientCredit, diplomat.CheckForInvalidatingReasons( ContractCategory.None ) );
            Assert.False( diplomat.CheckForBlockingReasons( false ) );
            World.Instance.Credit = Price();
            Assert.Empty( diplomat.CheckForInvalidatingReasons( ContractCategory.None ) );
        }
    }

    /// <summary>
    /// Supporting a ground invasion by others' troops is refused as purely the player's own troops
    /// only while no other race's troops invade the planet.
    /// </summary>
    [Fact]
    public void SupportForAGroundInvasionByOthersIsRefusedOnlyWhenThePlayersTroopsAloneInvade()
    {
        AtThePlayersHomeworld();
        MetaMapNode planet = Homeworld( RaceType.Boarine );
        RaceType invader = RaceType.Skylaxian;
        ContractTypeData support = ContractType.SupportGroundInvasion_NotPlayerTroops.GetData();
        bool PurelyTheirOwn() => support.CheckForInvalidatingReasons( planet, RaceType.None, RaceType.None, -1, AndorPartyType.None, 0, BribeType.None, false )
            .Contains( AbilityUseResultType.CV_GroundInvasionIsPurelyYourOwnTroops );
        try
        {
            planet.AddMinorityPopulation( World.Instance.PlayerRace, MinorityPopulationType.InvadingGroundTroop, 100 );
            Assert.True( PurelyTheirOwn() );
            planet.AddMinorityPopulation( invader, MinorityPopulationType.InvadingGroundTroop, 100 );
            Assert.False( PurelyTheirOwn() );
        }
        finally
        {
            planet.MinorityPopulation[World.Instance.PlayerRace][MinorityPopulationType.InvadingGroundTroop] = 0;
            planet.MinorityPopulation[invader][MinorityPopulationType.InvadingGroundTroop] = 0;
        }
    }

    [Fact]
    public void AngerAtTheRaceDealtWithRaisesTheDealsPriceByAtMostItsCap()
    {
        // Soothing a race's warlust costs more the angrier it is at the race dealt with: up to half
        // again (its cap of 50 percent) for a race at -300, and as at neutral for one at about 0.
        AtThePlayersHomeworld();
        RaceType unallied = new[] { RaceType.Skylaxian, RaceType.Boarine, RaceType.Evuck, RaceType.Peltian }.First( r => r.GetData().State.CurrentAlliance == AllianceType.None );
        MetaMapNode planet = Homeworld( unallied );
        RaceState angry = NewGame.RaceFreeToShiftAttitudes( planet.Owner.State );
        ContractTypeData soothe = ContractType.SootheWarlust.GetData();
        int Price() => soothe.GetCreditCost( planet, angry.Type, RaceType.None, -1, AndorPartyType.None, TechType.None, null );
        float attitude = angry.GetAttitude( unallied );
        angry.ShiftAttitude( unallied, attitude < 0 ? AttitudeFactorType.CommercePartner : AttitudeFactorType.War, Math.Abs( attitude ) );
        Assert.Equal( 0f, angry.GetAttitude( unallied ), 1 );
        int neutral = Price();
        Assert.True( neutral > soothe.CreditMinimum * 2, neutral + " against a floor of " + soothe.CreditMinimum );
        angry.ShiftAttitude( unallied, AttitudeFactorType.War, 300f );
        Assert.InRange( Price(), neutral * 1.5f - 1f, neutral * 1.5f + 1f );
    }

    [Fact]
    public void AnAssassinatedRegentsBoarinesTurnOnTheWeakestRaceAttackingThem()
    {
        AtThePlayersHomeworld();
        MetaMapNode boarines = SpacefaringAndDockedAt( RaceType.Boarine );
        // Two races attack a Boarine planet (set straight into their actions: the rules of war
        // would hold new spacefarers back for months).
        List<RaceState> attackers = new[] { RaceType.Acutian, RaceType.Skylaxian }.Select( r => r.GetData().State ).ToList();
        foreach ( RaceState attacker in attackers )
        {
            RaceAction attack = RaceAction.Create( attacker, RaceActionType.Attack_LowAttitude );
            attack.TargetNode = boarines;
            attacker.CurrentMilitaryActions.Add( attack );
        }
        RaceState weakest = attackers.OrderBy( r => r.GetTotalEffectiveArmadaPower() ).First();
        Assert.NotEqual( attackers[0].GetTotalEffectiveArmadaPower(), weakest.GetTotalEffectiveArmadaPower() );

        // Its outcome, as the contracts window previews it.
        Contract assassination = Contract.CreateNewOnServerOnly( boarines, ContractType.AssassinateBoarineRegent );
        assassination.DoCompletionLogic( ContractConclusionType.Won, false, true, ConsequenceType.None );
        Consequence backlash = Contract.LastCompletionLogicCall_Consequences.Single( c => c.TypeData.Type == ConsequenceType.AttackAnotherRace );
        Assert.Equal( weakest.TypeData.Name, backlash.FormatParameters[1] );
        foreach ( RaceState attacker in attackers )
            attacker.CurrentMilitaryActions.RemoveAll( a => a.TargetNode == boarines );
    }

    [Fact]
    public void SpacefaringTechDeliveredCostsInfluenceWithTheSpacefaringRacesThatSawItAsItsPreviewSays()
    {
        AtThePlayersHomeworld();
        // At the homeworld of a race not yet spacefaring, where the delivery is offered.
        MetaMapNode client = DockAt( World.Instance.Races.Where( r => r.IsNotSpacefaring ).Select( r => Homeworld( r.Type ) )
            .First( n => Offered( n, ContractType.DeliverSpacefaringTech, false ) != null ) );
        long errors = NewGame.UnhandledErrorsLength();
        Contract delivery = Offered( client, ContractType.DeliverSpacefaringTech );
        // The contracts window's preview: a loss of influence with each other spacefaring race.
        delivery.DoCompletionLogic( ContractConclusionType.Won, false, true, ConsequenceType.None );
        List<string> losses = Contract.LastCompletionLogicCall_Consequences
            .Where( c => c.TypeData.Type == ConsequenceType.PredictionOnly_LostInfluenceFromDisseminationOfSpacefaringTech )
            .Select( c => c.GetPredictionString() ).ToList();
        Dictionary<RaceState, float> influence = World.Instance.Races.ToDictionary( r => r, r => r.Influence );

        Take( delivery );
        CombatEncounter combat = World.Instance.CurrentCombat;
        Assert.Equal( ScenarioType.DeliverSpacefaringTech, combat.Scenario );
        // Auto-resolved as the combat HUD's button does it: its preview, then the real thing.
        combat.CalculateAutoResolveResultsNonSim( true, out bool canBeDone );
        Assert.True( canBeDone );
        combat.CalculateAutoResolveResultsNonSim( false, out canBeDone );
        for ( int i = 0; i < 300 && World.Instance.CurrentCombat != null; i += GameSession.PopupGuardHolds() ? 0 : 1 )
        {
            NewGame.DismissWindows();
            GameSession.RunFrames( 1 );
        }
        Assert.Null( World.Instance.CurrentCombat );
        Assert.True( client.Owner.State.IsSpacefaring );
        // The races whose spy probes saw the delivery lose influence, as the preview told.
        List<RaceState> alerted = World.Instance.Races.Where( r => combat.RaceAlertedCounts[(int)r.Type] > 0 ).ToList();
        Assert.NotEmpty( alerted );
        foreach ( RaceState race in alerted )
        {
            Assert.Contains( losses, l => l.StartsWith( "Influence with the " + race.TypeData.ColorHex + race.TypeData.NamePlural + "[#ffffff]: -" ) );
            Assert.True( race.Influence < influence[race], race.TypeData.NamePlural + ": " + influence[race] + " to " + race.Influence );
        }
        NewGame.DismissWindows();
        Assert.Equal( errors, NewGame.UnhandledErrorsLength() );
        // The anger and the unrest it stirs stay in this game: the other tests here start afresh.
        NewGame.QuitToMainMenu();
    }

    #region Helpers
    private static string GameOfThisClass;

    /// <summary>
    /// The tests of this class go on in one quick-start game, which the fixture quits at the end: it
    /// is started here when not running yet. The home fleet is brought back to the player's
    /// homeworld, with credit to spend and no dispatch or fight going on.
    /// </summary>
    private static MetaMapNode AtThePlayersHomeworld()
    {
        if ( GameSession.Logic == null || Game.Instance.RunStatus == RunStatus.GameStart || World.Instance.UniqueGameIdentifier != GameOfThisClass )
        {
            NewGame.StartQuickGameToTheSolarMap();
            GameOfThisClass = World.Instance.UniqueGameIdentifier;
        }
        if ( World.Instance.PlayerIsInDispatch )
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.AbandonContract ) );
        RunQueuedUses();
        Assert.Null( World.Instance.CurrentCombat );
        MetaMapNode home = DockAt( Homeworld( World.Instance.PlayerRace ) );
        World.Instance.Credit = 100000;
        return home;
    }

    /// <summary>
    /// Makes the race spacefaring, as delivering it the technology does, and docks the home fleet at
    /// its homeworld.
    /// </summary>
    internal static MetaMapNode SpacefaringAndDockedAt( RaceType Race )
    {
        MetaMapNode homeworld = Homeworld( Race );
        if ( !homeworld.Owner.State.IsSpacefaring )
            homeworld.Owner.State.DoGainedSpacefaringLogic( false, false, true );
        return DockAt( homeworld );
    }

    private static MetaMapNode DockAt( MetaMapNode Node )
    {
        World.Instance.MoveHomeFleet( Node, false, false, false );
        RunQueuedUses();
        Assert.Same( Node, World.Instance.GetHomeFleetDockedNode( false, false ) );
        return Node;
    }

    internal static MetaMapNode Homeworld( RaceType Race )
    {
        return World.Instance.AllPlanets.Single( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type == Race );
    }

    /// <summary>The contract of that type the planet offers now (refreshed as the window refreshes them).</summary>
    internal static Contract Offered( MetaMapNode Node, ContractType Type, bool MustBeOffered = true )
    {
        World.Instance.RepopulateContracts();
        Contract found = Node.Contracts.FirstOrDefault( c => c.TypeData.Type == Type );
        if ( MustBeOffered )
            Assert.True( found != null, Type + " is not offered at " + Node.IndividualName );
        return found;
    }

    /// <summary>Starts the contract as the window's start button does, with the choices Fill sets.</summary>
    internal static void Take( Contract Taken, Action<QueuedAbilityUse> Fill = null )
    {
        QueuedAbilityUse use = QueuedAbilityUse.Create( AbilityType.StartContract );
        use.IntMagnitude = Taken.PrimaryKeyID;
        use.RelatedTech = Taken.RelatedTechType;
        Fill?.Invoke( use );
        Game.Instance.QueueAbilityUse( use );
        RunQueuedUses();
    }

    /// <summary>Runs frames until the queued uses are processed, reading past story pages and popups.</summary>
    private static void RunQueuedUses()
    {
        for ( int i = 0; i < 60 && ( i < 3 || Game.Instance.GetHasQueuedAbilityUses() ); i++ )
        {
            NewGame.DismissWindows();
            GameSession.RunFrames( 1 );
        }
    }

    /// <summary>The lines of the contracts window.</summary>
    private static List<Contract> ListedContracts()
    {
        FieldInfo field = typeof( ContractsOrPoliticalDealsWindow ).GetField( "ContractButtons", BindingFlags.NonPublic | BindingFlags.Instance );
        ZenmevelCustomDrawButtons<ContractDisplayLineItem> lines = (ZenmevelCustomDrawButtons<ContractDisplayLineItem>)field.GetValue( ContractsOrPoliticalDealsWindow.Instance );
        return lines.GetItems().Select( line => line.C ).ToList();
    }
    #endregion
}
