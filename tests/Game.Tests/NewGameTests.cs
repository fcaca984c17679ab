using Xunit;

/// <summary>
/// A new game from the main menu, and the solar map it leads to: the quick start (with its first
/// battle) and the advanced start, months passing, and the rules the map's months rest on.
/// </summary>
public class NewGameTests : IDisposable
{
    /// <summary>Each test leaves the game back at the main menu, as it found it.</summary>
    public void Dispose()
    {
        NewGame.QuitToMainMenu();
    }

    [Fact]
    public void QuickStartFromTheMainMenuGeneratesAWorldWhoseMonthsPass()
    {
        GameSession.StartToMainMenu();
        long unhandledErrors = NewGame.UnhandledErrorsLength();
        Game.Instance.GameSettings.LastCombatDifficulty_MainGame = CombatDifficultyType.LowerNormal;
        MainMenu.Instance.DoStartNewWorldPopup( false );
        GameSession.RunFrames( 1 );
        Assert.True( GameSession.IsDrawn( NewGameQuickStart.Instance ) );
        NewGameQuickStart.Instance.StartGame();

        Assert.Equal( RunStatus.Running, Game.Instance.RunStatus );
        Assert.Equal( RaceType.Acutian, World.Instance.PlayerRace );
        Assert.Equal( CombatDifficultyType.LowerNormal, World.Instance.DifficultyCombat.Difficulty );
        List<MetaMapNode> homeworlds = World.Instance.AllMetaMapNodes.FindAll( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld );
        Assert.Equal( 8, homeworlds.Select( n => n.Owner.Type ).Distinct().Count() );
        Assert.All( homeworlds, n => Assert.True( n.Owner.State.GetIsStillAlive( false ) ) );
        MetaMapNode playerHomeworld = homeworlds.Single( n => n.Owner.Type == World.Instance.PlayerRace );
        Assert.Equal( playerHomeworld.Location, World.Instance.GetHomeFleet().Location );
        // The quick start opens with the first battle at the home fleet's planet.
        Assert.Equal( ScenarioType.FirstEncounter, World.Instance.CurrentCombat.Scenario );

        NewGame.PlayFirstBattle();
        Assert.Null( World.Instance.CurrentCombat );
        Assert.True( homeworlds.Sum( n => n.Contracts.Count ) > 0 );
        // Fights the game opens itself are kept off the planets' contract lists.
        ContractTypeData firstBattle = ContractType.FirstBattle.GetData();
        Assert.All( homeworlds, n => Assert.True( firstBattle.CheckForBlockingReasons( n, firstBattle.BaseRequiresInfluence, true ) ) );

        int month = (int)World.Instance.SolarMonths;
        int[] populations = World.Instance.Races.ConvertAll( r => r.GetSystemWideTotalPopulation( true ) ).ToArray();
        float[] bars = NewGame.AllRCIValues();
        NewGame.RunMonths( 2 );
        Assert.True( World.Instance.SolarMonths >= month + 2 );
        Assert.Equal( RunStatus.Running, Game.Instance.RunStatus );
        Assert.NotEqual( populations, World.Instance.Races.ConvertAll( r => r.GetSystemWideTotalPopulation( true ) ).ToArray() );
        Assert.NotEqual( bars, NewGame.AllRCIValues() );
        Assert.Equal( unhandledErrors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void AdvancedStartChoicesReachTheWorldAndItsFastForwardedMonths()
    {
        GameSession.StartToMainMenu();
        GameSettings settings = Game.Instance.GameSettings;
        settings.LastPlayerRace = RaceType.Peltian;
        settings.LastStrategicDifficulty = StrategicDifficultyType.Harder;
        // Misery is offered by the advanced start only.
        settings.LastCombatDifficulty_MainGame = CombatDifficultyType.Misery;
        settings.LastStartingYearsIntoGame = 2;
        settings.LastConducts.Clear();
        settings.LastConducts.Add( ConductType.ObserverMode );
        settings.LastConducts.Add( ConductType.DisableRCICompletely );
        MainMenu.Instance.DoStartNewWorldPopup( true );
        GameSession.RunFrames( 1 );
        Assert.True( GameSession.IsDrawn( NewGameAdvancedStart.Instance ) );
        NewGameAdvancedStart.Instance.StartGame();

        Assert.Equal( RaceType.Peltian, World.Instance.PlayerRace );
        Assert.Equal( StrategicDifficultyType.Harder, World.Instance.DifficultyStrategic.Difficulty );
        Assert.Equal( CombatDifficultyType.Misery, World.Instance.DifficultyCombat.Difficulty );
        Assert.Equal( 2f, Configuration.GetYearsForSolarMonths( World.Instance.SolarMonths ) );
        Assert.Equal( new[] { ConductType.ObserverMode, ConductType.DisableRCICompletely }, World.Instance.EnabledConducts );
        // Observers skip the first battle and start on the solar map, at the Peltian homeworld.
        Assert.Null( World.Instance.CurrentCombat );
        MetaMapNode homeworld = World.Instance.AllMetaMapNodes.Single( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type == RaceType.Peltian );
        Assert.Equal( homeworld.Location, World.Instance.GetHomeFleet().Location );

        // The month logic runs once for every month crossed, several in one frame when fast
        // forwarding: each race records one history point a month.
        int month = (int)World.Instance.SolarMonths;
        int[] history = World.Instance.Races.ConvertAll( r => r.HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Population].Count ).ToArray();
        int frames = NewGame.RunMonths( 6 );
        int monthsCrossed = (int)World.Instance.SolarMonths - month;
        Assert.True( frames < 6 * 100, "fast forward ran " + frames + " frames for 6 months" );
        Assert.Equal( history.Select( h => h + monthsCrossed ), World.Instance.Races.ConvertAll( r => r.HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Population].Count ) );
        // With RCI disabled no bar of any planet ever moves from 0, not even at generation.
        Assert.All( World.Instance.AllPlanets, n =>
        {
            for ( RCIBarType bar = RCIBarType.Economic; bar < RCIBarType.Length; bar++ )
                Assert.Equal( 0f, n.doNotDirectlyReference_RCIValues[bar] );
        } );
    }

    [Fact]
    public void ShiftAttitudeKeepsEachFactorWithinItsRangeAndSignsItByTheFactor()
    {
        NewGame.StartObserverGame();
        RaceState race = NewGame.RaceFreeToShiftAttitudes( null );
        RaceType other = NewGame.RaceFreeToShiftAttitudes( race ).Type;
        float start = race.GetAttitude( other );

        // A negative factor lowers the attitude; the sign of the amount given does not matter.
        Assert.Equal( 40f, race.ShiftAttitude( other, AttitudeFactorType.War, -40f ), 2 );
        Assert.Equal( start - 40f, race.GetAttitude( other ), 2 );
        Assert.Equal( 25f, race.ShiftAttitude( other, AttitudeFactorType.CommercePartner, 25f ), 2 );
        Assert.Equal( start - 15f, race.GetAttitude( other ), 2 );
        // A factor stops at 10000, and the shift returns only what was applied.
        float commerce = race.AttitudeFactors[other][AttitudeFactorType.CommercePartner];
        Assert.Equal( 10000f - commerce, race.ShiftAttitude( other, AttitudeFactorType.CommercePartner, 20000f ), 2 );
        Assert.Equal( 10000f, race.AttitudeFactors[other][AttitudeFactorType.CommercePartner], 2 );
        // A prediction changes nothing, and no race shifts its attitude towards itself.
        float attitude = race.GetAttitude( other );
        Assert.Equal( 30f, race.ShiftAttitude( other, AttitudeFactorType.War, 30f, true ), 2 );
        Assert.Equal( attitude, race.GetAttitude( other ), 2 );
        Assert.Equal( 0f, race.ShiftAttitude( race.Type, AttitudeFactorType.War, 30f ), 2 );
    }

    [Fact]
    public void AttitudeAtOrBelowMinusOneThousandBlocksOnlyPositiveFactors()
    {
        NewGame.StartObserverGame();
        RaceState race = NewGame.RaceFreeToShiftAttitudes( null );
        RaceType other = NewGame.RaceFreeToShiftAttitudes( race ).Type;

        race.ShiftAttitude( other, AttitudeFactorType.DeclarationOfWar, 1100f + Math.Max( 0f, race.GetAttitude( other ) ) );
        Assert.True( race.GetIsAttitudeSoLowCannotBeIncreased( other ) );
        float attitude = race.GetAttitude( other );
        Assert.Equal( 0f, race.ShiftAttitude( other, AttitudeFactorType.GratefulForTechnology, 500f ), 2 );
        Assert.Equal( attitude, race.GetAttitude( other ), 2 );
        Assert.Equal( 100f, race.ShiftAttitude( other, AttitudeFactorType.Warmonger, 100f ), 2 );
        Assert.Equal( attitude - 100f, race.GetAttitude( other ), 2 );
    }
}

/// <summary>
/// Starting a new game and letting its months pass, the way a player does it, for any test that
/// needs a running world.
/// </summary>
public static class NewGame
{
    /// <summary>
    /// The advanced start with the observer conduct: no first battle, the solar map at once, and a
    /// working fast forward (contracts are not offered to observers).
    /// </summary>
    public static void StartObserverGame()
    {
        GameSession.StartToMainMenu();
        GameSettings settings = Game.Instance.GameSettings;
        settings.LastStartingYearsIntoGame = 0;
        settings.LastConducts.Clear();
        settings.LastConducts.Add( ConductType.ObserverMode );
        MainMenu.Instance.DoStartNewWorldPopup( true );
        NewGameAdvancedStart.Instance.StartGame();
    }

    /// <summary>A quick-start game on the solar map, started unless one runs with no fight going on.</summary>
    public static void InARunningGame()
    {
        if ( GameSession.Logic == null || Game.Instance.RunStatus == RunStatus.GameStart || World.Instance.CurrentCombat != null )
            StartQuickGameToTheSolarMap();
    }

    /// <summary>
    /// The quick start from the main menu, through its first battle, to the running solar map.
    /// </summary>
    public static void StartQuickGameToTheSolarMap()
    {
        GameSession.StartToMainMenu();
        // One world and first battle in every run: the tests on its solar map look for what it holds.
        GameSession.SeedRandom( 1 );
        MainMenu.Instance.DoStartNewWorldPopup( false );
        NewGameQuickStart.Instance.StartGame();
        PlayFirstBattle();
    }

    /// <summary>
    /// Plays the running battle as a player in a hurry: reads past story pages and popups, speeds
    /// the combat up, fires at will every turn, and leaves once it is decided. Stops at once, with
    /// what that frame showed left open, when Until is given and holds after a frame. Frames the
    /// popup guard holds are not counted.
    /// </summary>
    public static void PlayFirstBattle( Func<bool> Until = null )
    {
        for ( int i = 0; i < 5000 && World.Instance.CurrentCombat != null; i += GameSession.PopupGuardHolds() ? 0 : 1 )
        {
            GameSession.RunFrames( 1 );
            if ( Until != null && Until() )
                return;
            DismissWindows();
            CombatEncounter combat = World.Instance.CurrentCombat;
            if ( combat == null || NarrativeWindow.Instance.ShouldBeDrawnNextGUIFrame || Game.Instance.GetHasQueuedAbilityUses() )
                continue;
            if ( World.Instance.CombatSpeedRequestedByPlayer < Configuration.COMBAT_SPEED_INCREMENTS.Max() )
                Press( KeyBind.IncreaseSpeed_Combat_UKB2 );
            if ( combat.GetCombatConclusion() != ContractConclusionType.NotConcluded )
                Press( KeyBind.Cancel );
            else if ( combat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 )
                Press( KeyBind.PlayerAttackMode_Autofire_Combat_UKB1 );
        }
        DismissWindows();
    }

    /// <summary>
    /// Runs frames until Months more whole months have begun, dismissing popups (they hold the
    /// simulation) and unpausing; an observer's world is fast forwarded. Returns the frames run,
    /// not counting those the popup guard holds.
    /// </summary>
    public static int RunMonths( int Months )
    {
        int target = (int)World.Instance.SolarMonths + Months;
        int frames = 0;
        while ( frames < Months * 1500 && World.Instance.SolarMonths < target )
        {
            DismissWindows();
            if ( World.Instance.SimulationSpeedSetByPlayer == 0 && !Game.Instance.GetHasQueuedAbilityUses() )
                Game.Instance.DoPauseButtonLogic();
            if ( World.Instance.ObserverMode && World.Instance.SimulationSpeedSetByPlayer != 80f && !Game.Instance.GetHasQueuedAbilityUses() )
                Game.Instance.DoSuperFastForwardButtonLogic_SolarMap( true );
            frames += GameSession.PopupGuardHolds() ? 0 : 1;
            GameSession.RunFrames( 1 );
        }
        return frames;
    }

    /// <summary>
    /// Quits the running game to the main menu, as the escape menu's quit does.
    /// </summary>
    public static void QuitToMainMenu()
    {
        if ( Game.Instance.RunStatus == RunStatus.GameStart )
            return;
        Game.Instance.CancelAllQueuedAbilityUses();
        Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.QuitGame ) );
        for ( int i = 0; i < 600 && !GameSession.IsDrawn( MainMenu.Instance ); i++ )
            GameSession.RunFrames( 1 );
    }

    public static void DismissWindows()
    {
        if ( NarrativeWindow.Instance.ShouldBeDrawnNextGUIFrame )
            NarrativeWindow.Instance.DoOKButtonClickBehavior();
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            Popup.Instance.HandleOKClick( false );
        if ( PostContractResultsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            PostContractResultsWindow.Instance.Close();
    }

    /// <summary>A key binding pressed, as the keyboard (or the matching HUD button) does it.</summary>
    public static void Press( KeyBind Bind )
    {
        Game.Instance.OnKeyDownFirst( Bind, InputSource.Keyboard );
    }

    /// <summary>
    /// A living race, other than the player's and Except, with no planet event freezing its
    /// attitudes.
    /// </summary>
    public static RaceState RaceFreeToShiftAttitudes( RaceState Except )
    {
        return World.Instance.Races.First( r => r != Except && r.Type != World.Instance.PlayerRace &&
            r.GetIsStillAlive( true ) && !r.IsObscuraInvadedRace &&
            !World.Instance.AllPlanets.Any( n => n.Owner.State == r && n.CurrentEvent != null && n.CurrentEvent.Type.GetData().PreventAttitudeChanges ) );
    }

    /// <summary>Every RCI bar of every planet, planet by planet.</summary>
    public static float[] AllRCIValues()
    {
        return World.Instance.AllPlanets.SelectMany( n => Enumerable.Range( (int)RCIBarType.Economic, RCIBarType.Length - RCIBarType.Economic ).Select( b => n.doNotDirectlyReference_RCIValues[(RCIBarType)b] ) ).ToArray();
    }

    /// <summary>The length of the data copy's UnhandledErrors.txt (0 while there is none).</summary>
    public static long UnhandledErrorsLength()
    {
        string path = Path.Combine( Configuration.GetLocalApplicationDataFolder(), "UnhandledErrors.txt" );
        return File.Exists( path ) ? new FileInfo( path ).Length : 0;
    }
}
