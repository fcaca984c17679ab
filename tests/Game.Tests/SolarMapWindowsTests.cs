using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The windows of the solar map, opened as the player opens them in a quick-start game: the HUD's
/// buttons (found by hovering them, as their highlight shows), the bleat ticker, a right click on
/// a planet, the escape menu; where the HUD offers no button, what the button's delegate calls.
/// Each window is drawn, its tabs and buttons that start no contract or combat are clicked, and it
/// is closed, with nothing logged as an error and no text missing.
/// </summary>
public class SolarMapWindowsTests : IClassFixture<SolarMapWindowsTests.BackToMainMenu>
{
    /// <summary>The tests go on in one game; other test classes expect the main menu after them.</summary>
    public class BackToMainMenu : IDisposable
    {
        public void Dispose()
        {
            if ( GameSession.Logic == null || Game.Instance.RunStatus == RunStatus.GameStart )
                return;
            NewGame.QuitToMainMenu();
            GameSession.RunFrames( 10 );
        }
    }

    [Theory]
    [InlineData( "RaceRelations" )]
    [InlineData( "RaceAttitudeBarGraph" )]
    [InlineData( "RacialPowerGrid" )]
    [InlineData( "Politics" )]
    [InlineData( "ArmadaManagement" )]
    [InlineData( "Inventory" )]
    [InlineData( "AliensAndBleats" )]
    [InlineData( "Logbook" )]
    [InlineData( "AdviserAndPlayerNotes" )]
    [InlineData( "NotificationsAndHistory" )]
    [InlineData( "NodeSummaryAndAdvancedDetails" )]
    [InlineData( "Graphs" )]
    [InlineData( "CurrentTechRace" )]
    [InlineData( "EscapeMenuAndSettings" )]
    [InlineData( "MessageLog" )]
    [InlineData( "DeveloperBindings" )]
    [InlineData( "ZoomKey" )]
    public void WindowOpensRendersAndCloses( string Window )
    {
        MetaMapNode home = ReachTheSolarMap();
        string errorsBefore = GameSession.ErrorFiles();
        switch ( Window )
        {
            case "RaceRelations":
                ClickHudButton( Game.imgButtonRaceRelations );
                Assert.True( GameSession.IsDrawn( RaceRelationsWindow.Instance ) );
                PressCancel();
                break;
            case "RaceAttitudeBarGraph":
            {
                ClickHudButton( Game.imgButtonRaceRelations );
                // What clicking a race's crest does (the crests have no art here to click on).
                RaceRelationsWindow.Instance.Close();
                RaceAttitudeBarGraphWindow.Instance.Show( RaceType.Andor );
                GameSession.RunFrames( 2 );
                RaceAttitudeBarGraphWindow graph = RaceAttitudeBarGraphWindow.Instance;
                for ( int i = 0; i < graph.RightSelect.GetItems().Count; i++ )
                    ClickAt( ItemBounds( graph.RightSelect, i ) );
                for ( int i = 0; i < graph.LeftSelect.GetItems().Count; i++ )
                    ClickAt( ItemBounds( graph.LeftSelect, i ) );
                // Cancel goes back to the race relations.
                PressCancel();
                Assert.True( GameSession.IsDrawn( RaceRelationsWindow.Instance ) );
                PressCancel();
                break;
            }
            case "RacialPowerGrid":
                ClickHudButton( Game.imgButtonRacialPowerGrid );
                HoverGrid( RacialPowerGridWindow.Instance );
                PressCancel();
                break;
            case "Politics":
            {
                // Docked at a spacefaring race's homeworld, the docked panel offers its politics;
                // months pass until a race has gone to space.
                Predicate<MetaMapNode> spacefaringAlien = n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld &&
                    n.Owner.Type != World.Instance.PlayerRace && !n.Owner.State.IsNotSpacefaring && !n.Owner.State.IsObscuraInvadedRace;
                for ( int month = 0; month < 12 && !World.Instance.AllMetaMapNodes.Exists( spacefaringAlien ); month++ )
                    NewGame.RunMonths( 1 );
                Pause();
                List<MetaMapNode> aliens = World.Instance.AllMetaMapNodes.FindAll( spacefaringAlien );
                if ( aliens.Count == 0 )
                {
                    // Still none: a race not yet in space has no politics to offer.
                    MetaMapNode alien = World.Instance.AllMetaMapNodes.Find( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type != World.Instance.PlayerRace );
                    MoveHomeFleetTo( alien );
                    Assert.False( FindHudButton( PoliticsButtonImage( alien.Owner.Type ) ) );
                }
                foreach ( MetaMapNode alien in aliens )
                {
                    MoveHomeFleetTo( alien );
                    ClickHudButton( PoliticsButtonImage( alien.Owner.Type ) );
                    DismissPopups();
                    Assert.True( GameSession.IsDrawn( PoliticsWindow.Instance ) );
                    // Its lists explain themselves on the pointer (their clicks lead to deals).
                    foreach ( AbstractZenmevelControl list in GameSession.Controls( PoliticsWindow.Instance ).FindAll( c => c is ZenmevelButtonTextlineSet || c is ZenmevelFlowButtons ) )
                        HoverItems( list );
                    PressCancel();
                }
                MoveHomeFleetTo( home );
                break;
            }
            case "ArmadaManagement":
                // The HUD offers it in the betrayal mode only: what its button calls.
                ArmadaManagementWindow.Instance.Show();
                DismissPopups();
                // Creating and improving armadas: refused outside that mode, with the reason.
                foreach ( ZenmevelButton button in Buttons( ArmadaManagementWindow.Instance ) )
                {
                    GameSession.Click( button );
                    Assert.True( GameSession.IsDrawn( Popup.Instance ) );
                    DismissPopups();
                }
                PressCancel();
                break;
            case "Inventory":
                ClickHudButton( Game.imgTab2 );
                ClickHudButton( Game.imgButtonInventory );
                HoverGrid( InventoryWindow.Instance );
                PressCancel();
                ClickHudButton( Game.imgTab1 );
                break;
            case "AliensAndBleats":
            {
                // The ticker along the bottom opens every bleat.
                WaitForTheMapToTakeTheMouse();
                ClickAt( new Rect( 0, Game.Instance.ActualHeight - 24, Game.Instance.ActualWidth, 24 ) );
                Assert.True( GameSession.IsDrawn( AlienBleatsWindow.Instance ) );
                PressCancel();
                // The aliens, as closing an alien's bleats returns to them.
                AliensWindow.Instance.Show();
                GameSession.RunFrames( 2 );
                foreach ( ZenmevelButton tab in Buttons( AliensWindow.Instance ) )
                    if ( tab.GetText() != Language.Current.GetValue( "OK" ) )
                        GameSession.Click( tab );
                ZenmevelGrid aliens = Control<ZenmevelGrid>( AliensWindow.Instance );
                ClickAt( aliens.Rows[1].Cells[0].LastAdjustedRect );
                Assert.True( GameSession.IsDrawn( AlienBleatsWindow.Instance ) );
                PressCancel();
                Assert.True( GameSession.IsDrawn( AliensWindow.Instance ) );
                GameSession.ClickButton( AliensWindow.Instance, "OK" );
                break;
            }
            case "Logbook":
            {
                ClickHudButton( Game.imgButtonLogbook );
                DismissPopups();
                ZenmevelCustomDrawButtons<ILogBookLineItem> entries = Control<ZenmevelCustomDrawButtons<ILogBookLineItem>>( LogbookWindow.Instance );
                for ( int i = 0; i < entries.GetItems().Count; i++ )
                {
                    ClickAt( ItemBounds( entries, i ) );
                    DismissPopups();
                }
                PressCancel();
                break;
            }
            case "AdviserAndPlayerNotes":
            {
                ClickHudButton( Game.imgButtonAdviser );
                DismissPopups();
                ZenmevelCustomDrawButtons<AdviserNote> notes = Control<ZenmevelCustomDrawButtons<AdviserNote>>( AdviserWindow.Instance );
                for ( int i = 0; i < notes.GetItems().Count; i++ )
                {
                    ClickAt( ItemBounds( notes, i ) );
                    Assert.True( GameSession.IsDrawn( Popup.Instance ) );
                    DismissPopups();
                }
                GameSession.ClickButton( AdviserWindow.Instance, "PlayerNotes" );
                Assert.True( GameSession.IsDrawn( PlayerNotesWindow.Instance ) );
                GameSession.ClickButton( PlayerNotesWindow.Instance, "Cancel" );
                PressCancel();
                break;
            }
            case "NotificationsAndHistory":
            {
                GameMechanicType.NotificationsSidebar.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                DismissPopups();
                Assert.True( GameSession.IsDrawn( NotificationSidebar.Instance ) );
                ClickHudButton( Game.imgOlderNotificationsButton );
                ZenmevelCustomDrawButtons<Notification> rows = Control<ZenmevelCustomDrawButtons<Notification>>( NotificationHistoryWindow.Instance );
                // Its icon, its race and its text: a filter each, and the text in full.
                Rect first = ItemBounds( rows, 0 );
                foreach ( int x in new[] { 20, 80, 400 } )
                    ClickAt( new Rect( first.x + x, first.y + 10, 0, 0 ) );
                DismissPopups();
                // Cancel steps back through the filters, then closes.
                for ( int i = 0; i < 3 && GameSession.IsDrawn( NotificationHistoryWindow.Instance ); i++ )
                    PressCancel();
                // A notification on the sidebar tells itself on the pointer and is cleared by a click.
                HoverItems( NotificationSidebar.Instance.buttons );
                int sidebar = World.Instance.SidebarNotifications.Count;
                ClickAt( ItemBounds( NotificationSidebar.Instance.buttons, 0 ) );
                Assert.Equal( sidebar - 1, World.Instance.SidebarNotifications.Count );
                DismissPopups();
                break;
            }
            case "NodeSummaryAndAdvancedDetails":
            {
                bool hasPlanet = home.PlanetTypeData != null && home.PlanetTypeData.Type != PlanetType.None;
                ClickHudButton( hasPlanet ? Game.imgButtonPlanetDetails : Game.imgButtonOutpostDetails );
                Assert.Same( home, NodeSummaryWindow.Instance.RelatedNode );
                // Its notifications and its owner's; closing them comes back here.
                foreach ( ZenmevelButton button in Buttons( NodeSummaryWindow.Instance ) )
                {
                    GameSession.Click( button );
                    Assert.True( GameSession.IsDrawn( NotificationHistoryWindow.Instance ) );
                    PressCancel();
                    Assert.True( GameSession.IsDrawn( NodeSummaryWindow.Instance ) );
                }
                PressCancel();
                // A right click on a planet of the top row, the map dragged to bring it above the
                // HUD, shows it, with its details beside.
                MetaMapNode planet = World.Instance.AllMetaMapNodes.Where( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld ).OrderBy( n => n.Bounds.CalculateCenterPoint().Y ).First();
                ZenmevelPoint center = planet.Bounds.CalculateCenterPoint();
                Game.Instance.CenterViewportOn( center.X, center.Y + 270 );
                WaitForTheMapToTakeTheMouse();
                ZenmevelPoint onScreen = Game.Instance.PointToCursor( center );
                ClickAt( new Rect( onScreen.X, onScreen.Y, 0, 0 ), 1 );
                Assert.Same( planet, NodeSummaryWindow.Instance.RelatedNode );
                Assert.True( GameSession.IsDrawn( AdvancedNodeDetailsSidebar.Instance ) );
                ZenmevelGrid details = Control<ZenmevelGrid>( AdvancedNodeDetailsSidebar.Instance );
                // Each section header shows or hides its section: every section is shown once.
                for ( int pass = 0; pass < 2; pass++ )
                {
                    for ( int i = 0; i < details.Rows.Count; i++ )
                        if ( details.Rows[i].Cells[0]?.ClickDelegate != null )
                            ClickAt( details.Rows[i].Cells[0].LastAdjustedRect );
                    HoverGrid( AdvancedNodeDetailsSidebar.Instance );
                }
                PressCancel();
                Assert.False( GameSession.IsDrawn( AdvancedNodeDetailsSidebar.Instance ) );
                // The detailed intel tab's toggle keeps the details of the docked planet open.
                GameMechanicType.DetailedPlanetStats.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                DismissPopups();
                ClickHudButton( Game.imgTab2 );
                ClickHudButton( Game.imgButtonEnablePlanetSidebar );
                Assert.True( GameSession.IsDrawn( AdvancedNodeDetailsSidebar.Instance ) );
                ClickHudButton( Game.imgButtonDisablePlanetSidebar );
                Assert.False( GameSession.IsDrawn( AdvancedNodeDetailsSidebar.Instance ) );
                ClickHudButton( Game.imgTab1 );
                break;
            }
            case "Graphs":
            {
                GameMechanicType.Graphs.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                GameMechanicType.RCIData.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                DismissPopups();
                ClickHudButton( Game.imgTab2 );
                ClickHudButton( Game.imgButtonArmadaGraphs );
                ChooseEach( FleetGraphWindow.Instance.ScaleSelect );
                PressCancel();
                ClickHudButton( Game.imgButtonPopulationGraphs );
                ChooseEach( Control<ZenmevelSingleSelectDropdown<PopulationGraphWindowDisplayType>>( PopulationGraphWindow.Instance ) );
                PressCancel();
                ClickHudButton( Game.imgButtonPlanetHealthGraphs );
                ChooseEach( PlanetaryHealthGraphWindow.Instance.PlanetSelect );
                PressCancel();
                ClickHudButton( Game.imgTab1 );
                break;
            }
            case "CurrentTechRace":
            {
                // The HUD offers it in the tech race mode only: what its button calls.
                CurrentTechRaceWindow_EXP2.Instance.Show();
                GameSession.RunFrames( 2 );
                // A row for the player and for each race still alive, fewest techs to go first.
                List<string> rows = GameSession.Field<List<TextLine>>( GameSession.Field<ZenmevelFlowButtons>( CurrentTechRaceWindow_EXP2.Instance, "list" ), "items" ).ConvertAll( row => row.DrawnText );
                Assert.Equal( 1 + World.Instance.Races.Count( race => race.GetIsStillAlive( true ) ), rows.Count );
                List<int> toGo = rows.ConvertAll( row => int.Parse( System.Text.RegularExpressions.Regex.Match( row, @"(\d+) to go" ).Groups[1].Value ) );
                Assert.Equal( toGo.OrderBy( count => count ), toGo );
                RaceState player = RaceType.None.GetData().State;
                Assert.Contains( "[#ffffff]You[#ffffff]: " + player.GetTechnologyKnownCount_ForTechRace_EXP2() + " of " + player.GetTechnologyNeededCount_ForTechRace_EXP2() + " techs known", rows.Select( row => row.Split( ',' )[0] ) );
                GameSession.ClickButton( CurrentTechRaceWindow_EXP2.Instance, "Close" );
                break;
            }
            case "EscapeMenuAndSettings":
                // The menu offers the notification history once notifications are in play.
                GameMechanicType.NotificationsSidebar.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                DismissPopups();
                OpenTheEscapeMenu();
                GameSession.ClickButton( EscapeMenu.Instance, "MainMen_btnSetting" );
                foreach ( string tab in new[] { "GraphicsSettings", "AudioSettings", "ExtrasSettings", "GameSettings" } )
                    GameSession.ClickButton( SettingsMenu.Instance, tab );
                GameSession.ClickButton( SettingsMenu.Instance, "Cancel" );
                GameSession.ClickButton( EscapeMenu.Instance, "MainMen_btnAchievements" );
                Assert.True( GameSession.IsDrawn( AchievementsWindow.Instance ) );
                // Cancel goes back to the menu.
                PressCancel();
                GameSession.ClickButton( EscapeMenu.Instance, "EscapeMen_btnExit" );
                GameSession.ClickButton( EscapeMenu.Instance, "EscapeMen_btnBackToEscapeMenu" );
                GameSession.ClickButton( EscapeMenu.Instance, "EscapeMen_btnBackToGame" );
                Assert.False( GameSession.IsDrawn( EscapeMenu.Instance ) );
                OpenTheEscapeMenu();
                GameSession.ClickButton( EscapeMenu.Instance, "MainMen_btnShowYourLogbook" );
                Assert.True( GameSession.IsDrawn( LogbookWindow.Instance ) );
                PressCancel();
                OpenTheEscapeMenu();
                GameSession.ClickButton( EscapeMenu.Instance, "MainMen_btnNotificationHistory" );
                Assert.True( GameSession.IsDrawn( NotificationHistoryWindow.Instance ) );
                // One Cancel for the history, one for the menu.
                PressCancel();
                PressCancel();
                break;
            case "MessageLog":
            {
                // Its default key steps the log through its four scales, from Disappears to Full
                // first, each announced in the log with the key's name.
                Assert.Equal( MessageLogScale.Disappears, ZenmevelGUIManager.Instance.CurrentMessageLogScale );
                string binding = Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.MarkAllLocalMessagesAsNew );
                Assert.Equal( InputBindings.GetKeyCodeText( KeyCode.F8 ), binding );
                foreach ( MessageLogScale scale in new[] { MessageLogScale.Full, MessageLogScale.Off, MessageLogScale.Normal, MessageLogScale.Disappears } )
                {
                    GameSession.PressKey( KeyCode.F8 );
                    GameSession.RunFrames( 1 );
                    Assert.Equal( scale, ZenmevelGUIManager.Instance.CurrentMessageLogScale );
                    string announced = string.Format( Language.Current.GetValue( scale + "MessageLog" ), binding );
                    // The newest line comes first, after the time it was added (wrapped to the log's width).
                    Assert.EndsWith( announced, ZenmevelGUIManager.Instance.LocalMessages[0].DrawnText.Replace( '\n', ' ' ) );
                    HoverItems( Control<ZenmevelButtonTextlineSet>( MessagesWindow.Instance ) );
                }
                break;
            }
            case "ZoomKey":
            {
                // The map zooms out while the key is held and stops once it is let go; the other
                // key zooms back in, as far as the map allows.
                float zoom = Game.Instance.zoom;
                GameSession.PressKey( KeyCode.Minus, 10 );
                GameSession.RunFrames( 1 );
                Assert.True( Game.Instance.zoom < zoom );
                float zoomedOut = Game.Instance.zoom;
                GameSession.RunFrames( 10 );
                Assert.Equal( zoomedOut, Game.Instance.zoom );
                GameSession.PressKey( KeyCode.Equals, 30 );
                GameSession.RunFrames( 1 );
                Assert.Equal( zoom, Game.Instance.zoom );
                break;
            }
            case "DeveloperBindings":
                // The hue shifting and the debug menu are for developer mode only.
                NewGame.Press( KeyBind.ToggleHueShiftingMode );
                NewGame.Press( KeyBind.OpenDebugMenu );
                GameSession.RunFrames( 2 );
                Assert.False( Game.Instance.InHueShiftingMode );
                Assert.False( GameSession.IsDrawn( HueShiftingWindow.Instance ) );
                Assert.False( GameSession.IsDrawn( DeveloperHijinksWindow.Instance ) );
                break;
        }
        Assert.Equal( "", string.Join( ", ", OpenWindows() ) );
        Assert.Equal( errorsBefore, GameSession.ErrorFiles() );
    }

    /// <summary>
    /// The running quick-start game (started the first time), on the solar map with no window or
    /// popup open and the HUD taking the mouse. Returns where the home fleet is docked.
    /// </summary>
    private static MetaMapNode ReachTheSolarMap()
    {
        if ( GameSession.Logic == null || Game.Instance.RunStatus == RunStatus.GameStart )
        {
            NewGame.StartQuickGameToTheSolarMap();
            // The months the game runs through after the first battle, during which the map
            // takes no clicks.
            for ( int i = 0; i < 3000 && World.Instance.RemainingMonthsToSuperFastForwardAfterContract > 0; i++ )
                NewGame.RunMonths( 1 );
            Assert.Equal( 0f, World.Instance.RemainingMonthsToSuperFastForwardAfterContract );
            Pause();
        }
        DismissPopups();
        // A window, the detailed tab or the full message log a failed test left open is closed.
        if ( OpenWindows().Length > 0 || Game.Instance.CurrentSolarMapInfoPanel_IfNotWideEnough != SolarMapInfoPanel.BasicInfo ||
            ZenmevelGUIManager.Instance.CurrentMessageLogScale == MessageLogScale.Full )
        {
            ZenmevelGUIManager.Instance.HideAllWindows( true );
            Game.Instance.CurrentSolarMapInfoPanel_IfNotWideEnough = SolarMapInfoPanel.BasicInfo;
            ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Disappears;
            GameSession.RunFrames( 2 );
        }
        return World.Instance.GetHomeFleetDockedNode( false, false );
    }

    /// <summary>Paused, as the pause button does, so that nothing comes up while the windows are tried.</summary>
    private static void Pause()
    {
        if ( World.Instance.SimulationSpeedSetByPlayer != 0f )
            Game.Instance.DoPauseButtonLogic();
        DismissPopups();
    }

    /// <summary>Dismisses popups, story pages and first-time explanations until none is left.</summary>
    private static void DismissPopups()
    {
        for ( int i = 0; i < 100; i++ )
        {
            GameSession.RunFrames( 1 );
            NewGame.DismissWindows();
            if ( World.Instance.QueuedNarrativePages.Count == 0 && !NarrativeWindow.Instance.ShouldBeDrawnNextGUIFrame && !Popup.Instance.ShouldBeDrawnNextGUIFrame )
                break;
        }
        GameSession.RunFrames( 1 );
    }

    /// <summary>
    /// Dismisses the popups and waits out the moment after one (half a second) in which the map
    /// and the HUD take no mouse.
    /// </summary>
    private static void WaitForTheMapToTakeTheMouse()
    {
        DismissPopups();
        for ( int i = 0; i < 100 && ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame(); i++ )
        {
            Thread.Sleep( 10 );
            GameSession.RunFrames( 1 );
        }
        GameSession.RunFrames( 1 );
    }

    /// <summary>Clicks the HUD button drawn with the image; the pointer passing over buttons opens nothing.</summary>
    private static void ClickHudButton( IGameImage Image )
    {
        string[] open = OpenWindows();
        Assert.True( FindHudButton( Image ), "no HUD button shows " + Image + "; drawn: " + string.Join( ", ", Program.DrawnWindows() ) );
        Assert.Equal( open, OpenWindows() );
        Program.Click( GameSession.Logic, new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y ) );
        GameSession.RunFrames( 2 );
    }

    /// <summary>
    /// Rests the pointer on each zone of the map in turn (its middle, then low in it, as a window
    /// may cover its top) until one highlights the image: true with the pointer left there.
    /// </summary>
    private static bool FindHudButton( IGameImage Image )
    {
        WaitForTheMapToTakeTheMouse();
        List<ZenmevelRectangle> zones = Game.Instance.MouseZones_ThisFrameOnly.ConvertAll( z => z.ScreenRectangle );
        foreach ( ZenmevelRectangle zone in zones )
            foreach ( float height in new[] { 0.5f, 0.9f } )
            {
                if ( zone.Width <= 0 || zone.Height <= 0 )
                    continue;
                Vector2 point = new Vector2( zone.X + zone.Width / 2, zone.Y + zone.Height * height );
                Input.mousePosition = new Vector3( point.x, Screen.height - point.y, 0 );
                GameSession.RunFrames( 1 );
                if ( Game.Instance.ButtonImageToDrawTwice == Image )
                    return true;
            }
        return false;
    }

    /// <summary>The HUD's menu button, which does not open the menu within 200 ms of a Cancel.</summary>
    private static void OpenTheEscapeMenu()
    {
        Thread.Sleep( 250 );
        ClickHudButton( Game.imgMenuMetamap );
        Assert.True( GameSession.IsDrawn( EscapeMenu.Instance ) );
    }

    /// <summary>The Cancel binding pressed a moment after the window opened (sooner is ignored).</summary>
    private static void PressCancel()
    {
        Game.Instance.LastTimeWindowOpened = DateTime.Now.AddSeconds( -1 );
        NewGame.Press( KeyBind.Cancel );
        GameSession.RunFrames( 2 );
    }

    /// <summary>A click (Button 1: right) at the center of the rectangle.</summary>
    private static void ClickAt( Rect Area, int Button = 0 )
    {
        Vector2 point = new Vector2( Area.x + Area.width / 2, Area.y + Area.height / 2 );
        Input.mousePosition = new Vector3( point.x, Screen.height - point.y, 0 );
        Program.RunFrame( GameSession.Logic, new Event { type = EventType.MouseDown, button = Button, mousePosition = point } );
        Program.RunFrame( GameSession.Logic, new Event { type = EventType.MouseUp, button = Button, mousePosition = point } );
        GameSession.RunFrames( 2 );
    }

    /// <summary>Rests the pointer on each cell of the window's grid, showing its tooltip.</summary>
    private static void HoverGrid( AbstractZenmevelWindow Window )
    {
        // Some grids are filled anew each frame: where their cells were drawn is taken first.
        List<Rect> cells = Control<ZenmevelGrid>( Window ).Rows.SelectMany( row => row.Cells )
            .Where( cell => cell != null && cell.MouseoverDelegate != null ).Select( cell => cell.LastAdjustedRect ).ToList();
        foreach ( Rect r in cells )
        {
            Input.mousePosition = new Vector3( r.x + r.width / 2, Screen.height - r.y - r.height / 2, 0 );
            GameSession.RunFrames( 1 );
        }
    }

    /// <summary>Rests the pointer on each item the list drew, showing its tooltip.</summary>
    private static void HoverItems( object List )
    {
        List<Rect> items = (List<Rect>)List.GetType().GetField( "lastAdjustedScreenBoundsPerItem", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( List );
        foreach ( Rect r in items.ToArray() )
        {
            Input.mousePosition = new Vector3( r.x + r.width / 2, Screen.height - r.y - r.height / 2, 0 );
            GameSession.RunFrames( 1 );
        }
    }

    /// <summary>Picks each item of the dropdown in turn, as its popup list does.</summary>
    private static void ChooseEach<T>( ZenmevelSingleSelectDropdown<T> Dropdown )
    {
        foreach ( T item in Dropdown.GetItems() )
        {
            Dropdown.SetSelectedItem( item );
            Dropdown.FireSelectionChangedEvent();
            GameSession.RunFrames( 2 );
        }
    }

    private static IGameImage PoliticsButtonImage( RaceType Race )
    {
        switch ( Race )
        {
            case RaceType.Acutian: return Game.imgButtonAcutianCEOs;
            case RaceType.Andor: return Game.imgButtonAndorParliament;
            case RaceType.Boarine: return Game.imgButtonBoarineRegent;
            case RaceType.Burlust: return Game.imgButtonBurlustWarlords;
            case RaceType.Evuck: return Game.imgButtonEvuckElders;
            case RaceType.Peltian: return Game.imgButtonPeltianCollective;
            case RaceType.Skylaxian: return Game.imgButtonSkylaxianSenate;
            default: return Game.imgButtonThoraxianQueen;
        }
    }

    /// <summary>The home fleet sent to the node, as clicking the node does, until it docks there.</summary>
    private static void MoveHomeFleetTo( MetaMapNode Node )
    {
        Game.Instance.Inner_DoSetHomeFleetDestinationTo( Node );
        for ( int i = 0; i < 600 && World.Instance.GetHomeFleetDockedNode( false, false ) != Node; i++ )
            GameSession.RunFrames( 1 );
        Assert.Same( Node, World.Instance.GetHomeFleetDockedNode( false, false ) );
        DismissPopups();
    }

    private static List<ZenmevelButton> Buttons( AbstractZenmevelWindow Window )
    {
        return GameSession.Controls( Window ).OfType<ZenmevelButton>().Where( b => b.IsVisible && b.lastAdjustedScreenBounds.width > 0 ).ToList();
    }

    private static T Control<T>( AbstractZenmevelWindow Window )
    {
        return GameSession.Controls( Window ).OfType<T>().First();
    }

    /// <summary>Where the list control drew its item at the index in the last frame.</summary>
    private static Rect ItemBounds( object List, int Index )
    {
        return ( (List<Rect>)List.GetType().GetField( "lastAdjustedScreenBoundsPerItem", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( List ) )[Index];
    }

    /// <summary>The windows drawn besides those that stand on the solar map all the time.</summary>
    private static string[] OpenWindows()
    {
        return Array.FindAll( Program.DrawnWindows(), w => w != "MessagesWindow" && w != "NotificationSidebar" );
    }
}
