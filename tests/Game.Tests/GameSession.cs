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

    public static bool IsDrawn( AbstractZenmevelWindow window )
    {
        return Array.IndexOf( Program.DrawnWindows(), window.GetType().Name ) >= 0;
    }

    public static void Click( ZenmevelButton button )
    {
        Rect r = button.lastAdjustedScreenBounds;
        Program.Click( Logic, new Vector2( r.x + r.width / 2, r.y + r.height / 2 ) );
    }

    /// <summary>Starts the game (once) and answers its first-run profile prompt with the OK button.</summary>
    public static void StartToMainMenu()
    {
        if ( Logic != null )
            return;
        string folder = Path.Combine( Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString( "N" ) );
        CopyFolder( Path.Combine( RepoRoot(), "data" ), folder );
        Logic = Program.Start( folder );
        for ( int i = 0; i < 600 && !IsDrawn( MainMenu.Instance ); i++ )
        {
            Program.RunFrame( Logic );
            Program.AcceptFirstProfileName( Logic );
        }
        RunFrames( 10 );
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
