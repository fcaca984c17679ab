using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// The game keeps its state in statics, so one game runs per test process: started as the host
/// starts it, from a copy of data/ in a temporary folder, and brought to the main menu once.
/// </summary>
public static class GameSession
{
    public static MainCameraLogic Logic;

    public static void RunFrames( int count )
    {
        for ( int i = 0; i < count; i++ )
            Program.RunFrame( Logic );
    }

    /// <summary>
    /// Runs frames (about 200 a second), or calls Poll instead (one side's own poll, without a frame),
    /// until the condition holds or the seconds have passed.
    /// </summary>
    public static bool RunUntil( Func<bool> condition, double seconds, Action Poll = null )
    {
        DateTime until = DateTime.Now.AddSeconds( seconds );
        while ( !condition() )
        {
            if ( DateTime.Now >= until )
                return false;
            if ( Poll != null )
                Poll();
            else
                RunFrames( 1 );
            Thread.Sleep( 5 );
        }
        return true;
    }

    public static bool IsDrawn( AbstractZenmevelWindow window )
    {
        return Array.IndexOf( Program.DrawnWindows(), window.GetType().Name ) >= 0;
    }

    /// <summary>Clicks the button where it was drawn, asserting first that its window is drawn.</summary>
    public static void Click( ZenmevelButton button )
    {
        Assert.True( button?.LastDrawnInWindow != null && IsDrawn( button.LastDrawnInWindow ), "the button's window is not drawn; drawn: " + string.Join( ", ", Program.DrawnWindows() ) );
        Rect r = button.lastAdjustedScreenBounds;
        Program.Click( Logic, new Vector2( r.x + r.width / 2, r.y + r.height / 2 ) );
    }

    /// <summary>Presses the key and holds it down for the frames given.</summary>
    public static void PressKey( KeyCode Key, int Frames = 1 )
    {
        Input.keysHeld.Add( Key );
        Input.keysDown.Add( Key );
        RunFrames( Frames );
        Input.keysHeld.Remove( Key );
    }

    /// <summary>Clicks the window's visible button that shows the text of the language id.</summary>
    public static void ClickButton( AbstractZenmevelWindow Window, string LanguageId )
    {
        Assert.True( IsDrawn( Window ), Window.GetType().Name + " is not drawn" );
        string text = Language.Current.GetValue( LanguageId );
        List<ZenmevelButton> buttons = Controls( Window ).OfType<ZenmevelButton>().Where( b => b.IsVisible && b.lastAdjustedScreenBounds.width > 0 ).ToList();
        ZenmevelButton button = buttons.Find( b => b.GetText() == text );
        Assert.True( button != null, LanguageId + " is not among " + string.Join( ", ", buttons.ConvertAll( b => b.GetText() ) ) + "; drawn: " + string.Join( ", ", Program.DrawnWindows() ) );
        Click( button );
        RunFrames( 2 );
    }

    public static List<AbstractZenmevelControl> Controls( AbstractZenmevelWindow Window )
    {
        return (List<AbstractZenmevelControl>)typeof( AbstractZenmevelWindow ).GetField( "Controls", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( Window );
    }

    public static T Field<T>( object Owner, string Name )
    {
        return (T)Owner.GetType().GetField( Name, BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( Owner );
    }

    /// <summary>What the game has written to its error file and its missing-text log so far.</summary>
    public static string ErrorFiles()
    {
        string all = "";
        foreach ( string file in new[] { "UnhandledErrors.txt", "LocalizationMissingErrors.txt" } )
        {
            string path = Configuration.GetLocalApplicationDataFolder() + file;
            if ( File.Exists( path ) )
                all += File.ReadAllText( path );
        }
        return all;
    }

    /// <summary>
    /// Starts the game once, answering its first-run profile prompt with the OK button; on later
    /// calls brings it back to the bare main menu: a running game is quit with the game's own
    /// QuitGame action and windows another test left open are closed.
    /// </summary>
    public static void StartToMainMenu()
    {
        if ( Logic != null )
        {
            NewGame.QuitToMainMenu();
            ZenmevelGUIManager.Instance.HideAllWindows( true );
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            SettleOnMainMenu();
            ClearGuards();
            return;
        }
        string folder = Path.Combine( Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString( "N" ) );
        CopyFolder( Path.Combine( RepoRoot(), "data" ), folder );
        Logic = Program.Start( folder );
        for ( int i = 0; i < 600 && !IsDrawn( MainMenu.Instance ); i++ )
        {
            Program.RunFrame( Logic );
            Program.AcceptFirstProfileName( Logic );
        }
        SettleOnMainMenu();
        ClearGuards();
    }

    /// <summary>
    /// Lets the guards the game times by the clock lapse, so that none the last test left stands:
    /// the half second after a popup closed (no screen zones, no simulation), and the 200 ms after a
    /// window opened (Cancel ignored) or a Cancel (the escape menu not shown).
    /// </summary>
    private static void ClearGuards()
    {
        typeof( ZenmevelGUIManager ).GetField( "lastTimeShouldBlockInteractionWithGame", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( ZenmevelGUIManager.Instance, DateTime.Now.AddSeconds( -1 ) );
        Game.Instance.LastTimeWindowOpened = DateTime.Now.AddSeconds( -1 );
        EscapeMenu.Instance.LastTimeAWindowCanceled = DateTime.Now.AddSeconds( -1 );
    }

    /// <summary>
    /// Whether the half second (by the clock) after a popup closed holds, in which the game holds
    /// its simulation: a frame budget does not count the frames run then, as many more of them fit
    /// in half a second on a fast machine than on a slow one.
    /// </summary>
    public static bool PopupGuardHolds()
    {
        bool popupOpen = Popup.Instance.ShouldBeDrawnNextGUIFrame || ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || TriConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame;
        return !popupOpen && ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame();
    }

    /// <summary>
    /// Seeds the game's random generators, which it seeds from the clock, so that the world started
    /// next and its battles begin the same in every run: for a test whose check needs a particular
    /// world. (Ship.anglePickingRandom, the one static generator besides, is seeded anew for each draw.)
    /// </summary>
    public static void SeedRandom( int Seed )
    {
        Configuration.PermanentRandom = new MersenneTwister( Seed );
        Configuration.FrivolousRandom = new MersenneTwister( Seed ^ 0x5bd1e995 );
    }

    /// <summary>
    /// Runs frames until the main menu has stood for half a second with nothing loading: images are
    /// loaded as they are first drawn, and the loading window shows while any is pending.
    /// </summary>
    public static void SettleOnMainMenu()
    {
        for ( int quiet = 0, i = 0; quiet < 30 && i < 1200; i++ )
        {
            RunFrames( 1 );
            quiet = IsDrawn( MainMenu.Instance ) && !IsDrawn( LoadingWindow.Instance ) ? quiet + 1 : 0;
        }
    }

    public static string RepoRoot()
    {
        DirectoryInfo dir = new DirectoryInfo( AppContext.BaseDirectory );
        while ( !File.Exists( Path.Combine( dir.FullName, "Game.sln" ) ) )
            dir = dir.Parent;
        return dir.FullName;
    }

    /// <summary>Copies data/ as a clean clone has it: not what the game wrote at run time (RuntimeData's own files and Save/).</summary>
    private static void CopyFolder( string from, string to )
    {
        foreach ( string file in Directory.GetFiles( from, "*", SearchOption.AllDirectories ) )
        {
            string relative = Path.GetRelativePath( from, file );
            if ( Path.GetDirectoryName( relative ) == "RuntimeData" || relative.StartsWith( "RuntimeData/Save/" ) )
                continue;
            string target = Path.Combine( to, relative );
            Directory.CreateDirectory( Path.GetDirectoryName( target ) );
            File.Copy( file, target );
        }
    }
}
