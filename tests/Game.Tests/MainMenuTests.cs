using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The windows the main menu opens, opened and closed as the player does, and the rules beneath
/// them: settings and bindings saved and read back, profile names checked, multiplayer refused in
/// trial mode.
/// </summary>
public class MainMenuTests
{
    [Theory]
    [InlineData( "Settings" )]
    [InlineData( "InputBindings" )]
    [InlineData( "LoadGame" )]
    [InlineData( "Profiles" )]
    [InlineData( "Achievements" )]
    [InlineData( "Credits" )]
    [InlineData( "Tips" )]
    [InlineData( "QuickStart" )]
    [InlineData( "AdvancedStart" )]
    public void WindowOpensAndClosesFromTheMainMenu( string Window )
    {
        GameSession.StartToMainMenu();
        // Taken before the window opens, so the last assert fails on any error file written while
        // it was open.
        string errorsBefore = GameSession.ErrorFiles();
        switch ( Window )
        {
            case "Settings":
                ClickMainMenuSettings();
                Assert.True( GameSession.IsDrawn( SettingsMenu.Instance ) );
                // Each tab is clicked so each one's controls are drawn at least once.
                foreach ( string tab in new[] { "GraphicsSettings", "AudioSettings", "ExtrasSettings", "GameSettings" } )
                    GameSession.ClickButton( SettingsMenu.Instance, tab );
                GameSession.ClickButton( SettingsMenu.Instance, "Cancel" );
                break;
            case "InputBindings":
                ClickMainMenuSettings();
                GameSession.ClickButton( SettingsMenu.Instance, "ViewControls" );
                Assert.True( GameSession.IsDrawn( InputBindingsMenu.Instance ) );
                foreach ( string tab in new[] { "InGameSolarMap", "InGameCombat", "UtilityAnytime", "InGameBasics" } )
                    GameSession.ClickButton( InputBindingsMenu.Instance, "InputBindingsWindowTab_Name_" + tab );
                GameSession.ClickButton( InputBindingsMenu.Instance, "EditInputBinding" );
                Assert.True( GameSession.IsDrawn( EditInputBindingWindow.Instance ) );
                GameSession.ClickButton( EditInputBindingWindow.Instance, "Cancel" );
                GameSession.ClickButton( InputBindingsMenu.Instance, "Back" );
                GameSession.ClickButton( SettingsMenu.Instance, "Cancel" );
                break;
            case "LoadGame":
                // The play panel's buttons sit below the screen without their art, so the
                // button's own action is taken.
                LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                // The window shows on the next GUI frame, so a few frames pass before its buttons
                // can be clicked.
                GameSession.RunFrames( 3 );
                GameSession.ClickButton( LoadGameMenu.Instance, "SortByDate" );
                GameSession.ClickButton( LoadGameMenu.Instance, "Cancel" );
                break;
            case "Profiles":
                ProfileStatisticsWindow.Instance.Show();
                GameSession.RunFrames( 3 );
                GameSession.ClickButton( ProfileStatisticsWindow.Instance, "ViewAllProfiles" );
                Assert.True( GameSession.IsDrawn( LoadProfileWindow.Instance ) );
                GameSession.ClickButton( LoadProfileWindow.Instance, "Cancel" );
                GameSession.ClickButton( ProfileStatisticsWindow.Instance, "Close" );
                break;
            case "Achievements":
                // The zone must match the button's corner exactly, so these numbers follow the
                // menu's layout.
                ClickMainMenuZone( 196, -198 );
                GameSession.ClickButton( AchievementsWindow.Instance, "OK" );
                break;
            case "Credits":
                ClickMainMenuZone( 260, -198 );
                GameSession.ClickButton( CreditsWindow.Instance, "Close" );
                break;
            case "Tips":
                // The news ticker along the bottom opens the tips before a game starts.
                ClickMainMenuZone( -1, -24 );
                Assert.True( GameSession.IsDrawn( TipsWindow.Instance ) );
                // What its close button (drawn without art here) calls.
                TipsWindow.Instance.Close();
                GameSession.RunFrames( 2 );
                break;
            case "QuickStart":
                MainMenu.Instance.DoStartNewWorldPopup( false );
                GameSession.RunFrames( 3 );
                GameSession.ClickButton( NewGameQuickStart.Instance, "Cancel" );
                break;
            case "AdvancedStart":
                MainMenu.Instance.DoStartNewWorldPopup( true );
                GameSession.RunFrames( 3 );
                GameSession.ClickButton( NewGameAdvancedStart.Instance, "Cancel" );
                break;
        }
        // Once what the window drew has loaded.
        GameSession.SettleOnMainMenu();
        // The message log comes and goes with its messages.
        Assert.Equal( new[] { "MainMenu" }, Array.FindAll( Program.DrawnWindows(), w => w != "MessagesWindow" ) );
        Assert.Equal( errorsBefore, GameSession.ErrorFiles() );
    }

    [Fact]
    public void MessageLogKeepsAnOldMessageWhileTheCreditsCoverTheMenu()
    {
        GameSession.StartToMainMenu();
        // The player's scale is restored in the finally block, so later tests do not run on
        // Normal.
        MessageLogScale scale = ZenmevelGUIManager.Instance.CurrentMessageLogScale;
        try
        {
            // The log keeps every message on the Normal scale; this one's ten seconds have passed.
            ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Normal;
            ZenmevelGUIManager.Instance.AddLocalMessage( "An old message", ColorMath.White );
            TextLine line = ZenmevelGUIManager.Instance.LocalMessages[0];
            GameSession.RunFrames( 2 );
            // Set after the line was added, so its time is already over when the credits open.
            line.DisplayUntil = DateTime.Now.AddSeconds( -1 );
            ClickMainMenuZone( 260, -198 );
            Assert.True( GameSession.IsDrawn( CreditsWindow.Instance ) );
            Assert.True( GameSession.IsDrawn( MessagesWindow.Instance ) );
            Assert.Contains( line, GameSession.Controls( MessagesWindow.Instance ).OfType<ZenmevelButtonTextlineSet>().Single().GetItems() );
            GameSession.ClickButton( CreditsWindow.Instance, "Close" );
        }
        finally
        {
            ZenmevelGUIManager.Instance.CurrentMessageLogScale = scale;
        }
    }

    [Theory]
    [InlineData( "MainMen_btnMultiPlayerServerDirectConnect" )]
    [InlineData( "MainMen_btnMultiPlayerServerOnLAN" )]
    [InlineData( "MultiplayerMenuFindInternet" )]
    public void MultiplayerMenuRefusesInTrialMode( string ButtonKey )
    {
        GameSession.StartToMainMenu();
        MultiplayerWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        GameSession.RunFrames( 3 );
        GameSession.ClickButton( MultiplayerWindow.Instance, ButtonKey );
        // Checked so that the refusal below can be put down to trial mode.
        Assert.True( Game.Instance.IsTrialModeEffective );
        Assert.Equal( Language.Current.GetValue( "NoMultiplayerInTrialMode_Explanation" ), PopupContent() );
        // Whichever button was clicked, none of the three connection windows may open.
        Assert.False( GameSession.IsDrawn( DirectConnectWindow.Instance ) );
        Assert.False( GameSession.IsDrawn( FindLANGameWindow.Instance ) );
        Assert.False( GameSession.IsDrawn( FindInternetGames.Instance ) );
        Popup.Instance.Close( false );
        GameSession.ClickButton( MultiplayerWindow.Instance, "Cancel" );
        // Once what the window drew has loaded.
        GameSession.SettleOnMainMenu();
        Assert.True( GameSession.IsDrawn( MainMenu.Instance ) );
    }

    [Fact]
    public void AdvancedStartRefusesMultiplayerInTrialMode()
    {
        GameSession.StartToMainMenu();
        MainMenu.Instance.DoStartNewWorldPopup( true );
        GameSession.RunFrames( 3 );
        ZenmevelToggle multiplayer = GameSession.Field<ZenmevelToggle>( NewGameAdvancedStart.Instance, "multiplayerToggle" );
        Click( multiplayer );
        // The click is undone, so the toggle stays off.
        Assert.False( multiplayer.GetIsOn() );
        Assert.Equal( Language.Current.GetValue( "NoMultiplayerInTrialMode_Explanation" ), PopupContent() );
        Popup.Instance.Close( false );
        GameSession.ClickButton( NewGameAdvancedStart.Instance, "Cancel" );
    }

    [Fact]
    public void SettingsSavedInTheSettingsMenuAreReadBackFromDisk()
    {
        GameSession.StartToMainMenu();
        GameSettings settings = Game.Instance.GameSettings;
        // Zero differs from both defaults, so SetDefaultLevels is seen to change them to 70 and
        // 50.
        settings.MusicVolume = 0;
        settings.SoundVolume = 0;
        // Read before the click, so the flipped value can be checked after the reload.
        bool showPlanetNames = settings.ShowPlanetNames;
        ClickMainMenuSettings();
        Click( GameSession.Field<ZenmevelToggle>( SettingsMenu.Instance, "chkShowPlanetNames" ) );
        GameSession.ClickButton( SettingsMenu.Instance, "AudioSettings" );
        GameSession.ClickButton( SettingsMenu.Instance, "SetDefaultLevels" );
        GameSession.ClickButton( SettingsMenu.Instance, "Save" );
        Assert.False( GameSession.IsDrawn( SettingsMenu.Instance ) );

        // Read from the file rather than from the object in memory, to prove Save wrote it.
        GameSettings read = GameSettings.LoadFromDisk();
        Assert.Equal( !showPlanetNames, read.ShowPlanetNames );
        Assert.Equal( 70, read.MusicVolume );
        Assert.Equal( 50, read.SoundVolume );
    }

    [Fact]
    public void CancelInTheSettingsMenuDropsTheVolumePreview()
    {
        GameSession.StartToMainMenu();
        Game.Instance.GameSettings.MusicVolume = 0;
        ClickMainMenuSettings();
        GameSession.ClickButton( SettingsMenu.Instance, "AudioSettings" );
        GameSession.ClickButton( SettingsMenu.Instance, "SetDefaultLevels" );
        // The default levels take effect at once as a preview, before any save.
        Assert.Equal( 70, Game.Instance.GameSettings.MusicVolume );
        GameSession.ClickButton( SettingsMenu.Instance, "Cancel" );
        Assert.Equal( 0, Game.Instance.GameSettings.MusicVolume );
    }

    [Theory]
    [InlineData( "100", "720", "InvalidWindowWidth" )]
    [InlineData( "1280", "100", "InvalidWindowHeight" )]
    public void SettingsMenuRefusesAWindowSizeOutOfRange( string Width, string Height, string MessageKey )
    {
        GameSession.StartToMainMenu();
        ClickMainMenuSettings();
        GameSession.ClickButton( SettingsMenu.Instance, "GraphicsSettings" );
        GameSession.Field<ZenmevelTextbox>( SettingsMenu.Instance, "gameWindowWidthTextbox" ).SetText( Width );
        GameSession.Field<ZenmevelTextbox>( SettingsMenu.Instance, "gameWindowHeightTextbox" ).SetText( Height );
        GameSession.ClickButton( SettingsMenu.Instance, "Save" );
        Assert.Equal( Language.Current.GetValue( MessageKey ), PopupContent() );
        Assert.True( GameSession.IsDrawn( SettingsMenu.Instance ) );
        // Neither refused size may reach the settings, whichever of the two was out of range.
        Assert.NotEqual( 100, Game.Instance.GameSettings.WindowWidth );
        Assert.NotEqual( 100, Game.Instance.GameSettings.WindowHeight );
        Popup.Instance.Close( false );
        GameSession.ClickButton( SettingsMenu.Instance, "Cancel" );
    }

    [Fact]
    public void InputBindingEditedIsSavedAndReloaded()
    {
        GameSession.StartToMainMenu();
        ClickMainMenuSettings();
        GameSession.ClickButton( SettingsMenu.Instance, "ViewControls" );
        GameSession.ClickButton( InputBindingsMenu.Instance, "EditInputBinding" );
        InputBindings.InputKeyBinding binding = EditInputBindingWindow.Instance.bindingToEdit;
        // Not F9 beforehand, so the equality below proves the edit made the change.
        Assert.NotEqual( KeyCode.F9, binding.KeyboardKey1 );
        // The list makes way for the editor, and shows again after it.
        Assert.False( GameSession.IsDrawn( InputBindingsMenu.Instance ) );

        // The key button starts the mapping; the next key pressed becomes the binding's key.
        Click( GameSession.Field<ZenmevelButton>( EditInputBindingWindow.Instance, "primaryKeyboardChangeButton" ) );
        // F9 counts as the next key pressed for the frames that follow.
        Input.keysDown.Add( KeyCode.F9 );
        GameSession.RunFrames( 2 );
        Assert.Equal( KeyCode.F9, binding.KeyboardKey1 );
        GameSession.ClickButton( EditInputBindingWindow.Instance, "Save" );

        // Read back from the file, so the save is proved and not only the change in memory.
        Assert.Equal( KeyCode.F9, GameSettings.LoadFromDisk().Bindings.Bindings[binding.Bind].KeyboardKey1 );
        // The editor was opened for the first visible row, which must now show the new key.
        InputBindingLineItemControlSet row = GameSession.Field<List<InputBindingLineItemControlSet>>( InputBindingsMenu.Instance, "visibleInputBindingControlSets" )[0];
        Assert.Same( binding, row.Binding );
        Assert.Contains( InputBindings.GetKeyCodeText( KeyCode.F9 ), row.CurrentBindDescriptionLabel.GetText() );
        GameSession.ClickButton( InputBindingsMenu.Instance, "Back" );
        GameSession.ClickButton( SettingsMenu.Instance, "Cancel" );
    }

    [Theory]
    [InlineData( "", "InvalidProfile_Blank" )]
    [InlineData( null, "InvalidProfile_Duplicate" )]
    [InlineData( "ABCDEFGHIJKLMNOPQRSTU", "ProfileTooLong" )]
    public void NewProfileNameIsRefused( string Name, string MessageKey )
    {
        GameSession.StartToMainMenu();
        string current = Game.Instance.CurrentLocalPlayerProfile.ProfileName;
        // null stands for the current profile's name, so the duplicate case needs no fixed name.
        Name = Name ?? current;
        // Counted before and after, to prove a refused name writes no profile file.
        int profiles = Directory.GetFiles( Configuration.CurrentDirectory + "Save/", "*.profile" ).Length;
        ProfileStatisticsWindow.Instance.Show();
        GameSession.RunFrames( 3 );
        GameSession.ClickButton( ProfileStatisticsWindow.Instance, "ViewAllProfiles" );
        GameSession.ClickButton( LoadProfileWindow.Instance, "AddNew" );
        GameSession.Field<ZenmevelTextbox>( TextboxInputPopupDark.Instance, "txtInput" ).SetText( Name );
        GameSession.Click( GameSession.Field<ZenmevelButton>( TextboxInputPopupDark.Instance, "btnConfirm" ) );

        string expected = Language.Current.GetValue( MessageKey );
        if ( MessageKey == "ProfileTooLong" )
            expected = string.Format( expected, 21, 20 );
        Assert.Equal( expected, PopupContent() );
        // The input popup stays open, so the name can be corrected.
        Assert.True( GameSession.IsDrawn( TextboxInputPopupDark.Instance ) );
        Assert.Equal( current, Game.Instance.CurrentLocalPlayerProfile.ProfileName );
        Assert.Equal( profiles, Directory.GetFiles( Configuration.CurrentDirectory + "Save/", "*.profile" ).Length );

        Popup.Instance.Close( false );
        GameSession.Click( GameSession.Field<ZenmevelButton>( TextboxInputPopupDark.Instance, "btnCancel" ) );
        GameSession.ClickButton( LoadProfileWindow.Instance, "Cancel" );
        GameSession.ClickButton( ProfileStatisticsWindow.Instance, "Close" );
    }

    private static void ClickMainMenuSettings()
    {
        ClickMainMenuZone( 132, -198 );
    }

    /// <summary>Clicks the main menu's button whose area starts at X and Height + YFromBottom.</summary>
    public static void ClickMainMenuZone( int X, int YFromBottom )
    {
        // Zones are measured from the top; with ActualHeight 720 and YFromBottom -198, y is 522.
        int y = Game.Instance.ActualHeight + YFromBottom;
        // The menu draws its buttons once the start's loading has settled.
        ZenmevelRawGUIActiveScreenZone zone = null;
        // Up to 600 frames, after which the assert below fails rather than the loop running on.
        for ( int i = 0; i < 600 && zone == null; i++ )
        {
            GameSession.RunFrames( 1 );
            // Only an exact match on the zone's top-left corner counts.
            zone = Game.Instance.MouseZones_ThisFrameOnly.Find( z => z.ScreenRectangle.X == X && z.ScreenRectangle.Y == y );
        }
        Assert.NotNull( zone );
        // The pointer rests on the button a moment before the click, as a player's does.
        Vector2 point = new Vector2( X + zone.ScreenRectangle.Width / 2, y + zone.ScreenRectangle.Height / 2 );
        // Mouse Y counts from the bottom of the screen: with Screen.height 720, a point at y 540
        // becomes 180.
        Input.mousePosition = new Vector3( point.x, Screen.height - point.y, 0 );
        GameSession.RunFrames( 5 );
        Program.Click( GameSession.Logic, point );
        GameSession.RunFrames( 2 );
    }

    private static void Click( AbstractZenmevelControl Control )
    {
        // These are the bounds from the control's last draw, so the control must have been drawn
        // before it is clicked.
        Rect r = (Rect)Control.GetType().GetField( "lastAdjustedScreenBounds", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ).GetValue( Control );
        Program.Click( GameSession.Logic, new Vector2( r.x + r.width / 2, r.y + r.height / 2 ) );
        GameSession.RunFrames( 2 );
    }

    private static string PopupContent()
    {
        // Asserted first, so a missing popup fails here rather than as a text mismatch.
        Assert.True( GameSession.IsDrawn( Popup.Instance ) );
        return GameSession.Field<string>( Popup.Instance, "content" );
    }
}
