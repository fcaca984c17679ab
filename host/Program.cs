// The short example that does Unity's part (Unity itself is not here: stubs/UnityEngine stands in).
// It makes the camera GameObject with MainCameraLogic, calls OnEnable and Start, then each frame
// Update, OnGUI (a Layout and a Repaint event) and OnPostRender, and OnApplicationQuit at the end.
// Usage: dotnet run --project host -- [frames] [data folder]
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static int Main( string[] args )
    {
        int frames = args.Length > 0 ? int.Parse( args[0] ) : 300;
        string data = Path.GetFullPath( args.Length > 1 ? args[1] : FindDataFolder() );
        MainCameraLogic logic = Start( data );
        int frame = 0;
        while ( frame < frames && !Application.QuitRequested )
        {
            RunFrame( logic );
            AcceptFirstProfileName( logic );
            frame++;
        }
        Console.WriteLine( "Frames run: " + frame );
        Console.WriteLine( "Windows drawn in the last frame: " + string.Join( ", ", DrawnWindows() ) );
        Call( logic, "OnApplicationQuit" );
        return 0;
    }

    /// <summary>
    /// The game resolves its data folder as RuntimeData/ under the working directory, so the
    /// working directory is the folder that holds RuntimeData/.
    /// </summary>
    public static MainCameraLogic Start( string dataFolder )
    {
        Directory.SetCurrentDirectory( dataFolder );
        Application.dataPath = dataFolder;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Screen.width = 1280;
        Screen.height = 720;
        Screen.currentResolution = new Resolution { width = 1280, height = 720 };
        Screen.resolutions = new[] { Screen.currentResolution };
        new GameObject( "audio" ).AddComponent<AudioSource>();
        GameObject camera = new GameObject( "Main Camera" );
        camera.AddComponent<Camera>();
        MainCameraLogic logic = camera.AddComponent<MainCameraLogic>();
        logic.CurrentSkin = new GUISkin();
        Call( logic, "OnEnable" );
        Call( logic, "Start" );
        return logic;
    }

    /// <summary>
    /// The update check and the web services go to this machine, to the port where the README
    /// starts the server stand-in (stubs/ServerStandIn).
    /// </summary>
    public static string UpdateCheckURLBase = "http://127.0.0.1:53231/";
    public static string WebServiceTarget = "http://127.0.0.1:53231/MainTarget.aspx";

    /// <summary>
    /// One frame: Update, then OnGUI with a Layout event, each given input event (each after its
    /// own Layout), and a Repaint event, then OnPostRender.
    /// </summary>
    public static void RunFrame( MainCameraLogic logic, params Event[] inputEvents )
    {
        if ( Game.Instance != null && Game.Instance.GameSettings != null )
        {
            Game.Instance.GameSettings.UpdateCheckURLBase = UpdateCheckURLBase;
            Game.Instance.GameSettings.WebServiceTarget = WebServiceTarget;
        }
        Time.deltaTime = 1f / 60f;
        Time.time += Time.deltaTime;
        Call( logic, "Update" );
        MonoBehaviour.StepCoroutines();
        Vector2 mouse = new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y );
        foreach ( Event input in inputEvents )
        {
            SendGUIEvent( logic, new Event { type = EventType.Layout, mousePosition = mouse } );
            SendGUIEvent( logic, input );
        }
        SendGUIEvent( logic, new Event { type = EventType.Layout, mousePosition = mouse } );
        SendGUIEvent( logic, new Event { type = EventType.Repaint, mousePosition = mouse } );
        Call( logic, "OnPostRender" );
        Input.keysDown.Clear();
    }

    /// <summary>A left click at a point from the top left of the screen: a frame with MouseDown, then one with MouseUp.</summary>
    public static void Click( MainCameraLogic logic, Vector2 point )
    {
        Input.mousePosition = new Vector3( point.x, Screen.height - point.y, 0 );
        RunFrame( logic, new Event { type = EventType.MouseDown, button = 0, mousePosition = point } );
        RunFrame( logic, new Event { type = EventType.MouseUp, button = 0, mousePosition = point } );
    }

    /// <summary>
    /// On a first run the game asks for a profile name before its main menu: this clicks the
    /// popup's OK button once it has been drawn, keeping the name the game suggests.
    /// </summary>
    public static void AcceptFirstProfileName( MainCameraLogic logic )
    {
        if ( Game.Instance.CurrentLocalPlayerProfile != null || !TextboxInputPopupDark.Instance.ShouldBeDrawnNextGUIFrame )
            return;
        Rect ok = ( (ZenmevelButton)typeof( TextboxInputPopupDark ).GetField( "btnConfirm", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( TextboxInputPopupDark.Instance ) ).lastAdjustedScreenBounds;
        if ( ok.width > 0 )
            Click( logic, new Vector2( ok.x + ok.width / 2, ok.y + ok.height / 2 ) );
    }

    private static void SendGUIEvent( MainCameraLogic logic, Event e )
    {
        Event.current = e;
        Call( logic, "OnGUI" );
    }

    public static string[] DrawnWindows()
    {
        return ZenmevelGUIManager.Instance.AllWindows.FindAll( w => w.ShouldBeDrawnNextGUIFrame ).ConvertAll( w => w.GetType().Name ).ToArray();
    }

    private static void Call( MainCameraLogic logic, string method )
    {
        typeof( MainCameraLogic ).GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ).Invoke( logic, null );
    }

    private static string FindDataFolder()
    {
        for ( DirectoryInfo dir = new DirectoryInfo( AppContext.BaseDirectory ); dir != null; dir = dir.Parent )
            if ( Directory.Exists( Path.Combine( dir.FullName, "data", "RuntimeData" ) ) )
                return Path.Combine( dir.FullName, "data" );
        return "data";
    }
}
