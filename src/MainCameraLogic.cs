/*
 * Bootstraps and drives the game from the main camera. Unity lifecycle callbacks feed its steps:
 * Start and OnEnable register the log hook and load the logo images, and the one-time setup in
 * StartInternal is reached only through Proxy_StartInternal. Unity log output flows through
 * LogWrittenFromUnity into LogWritten, which filters it, enriches it and writes it to error files.
 * Update, OnGUI, OnPostRender and OnApplicationFocus share static counters on Game to guess
 * whether the window has focus, meaning whether the camera is actually rendering. The file also
 * holds a natural-order string comparer and two small array helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/**
 * This is really where the entire game gets started
 * */
public class MainCameraLogic : MonoBehaviour
{
    /**
     * Called by the Unity engine on the start of execution
     * */
    void Start()
    {
        // Sets the static Instance so other code can reach this component; StartInternal sets it
        // again.
        Instance = this;
        RegisterLogCallback();

        // Keeps the player updating while the window is not focused, so the focus heuristics below
        // still run each frame.
        Application.runInBackground = true;

        // These assignments go through Game.Instance, so the Game singleton must already exist
        // when Unity calls Start.
        Game.gameLogo = Game.Instance.LoadImage( "Logo", 512, CompressionType.None, TextureWrapMode.Clamp, true, true );
        Game.zenmevelLogo = Game.Instance.LoadImage( "ZenmevelLogo", 512, CompressionType.None, TextureWrapMode.Clamp, true, true );
        Game.aiwSequel = Game.Instance.LoadImage( "Sequel/AIWIIButton", 280, CompressionType.None, TextureWrapMode.Clamp, true, true );
        Game.aiwSequeInGameHeader = Game.Instance.LoadImage( "Sequel/InGameHeader", 400, CompressionType.None, TextureWrapMode.Clamp, true, true );
        // Gives asynchronous asset loading more time per frame.
        Application.backgroundLoadingPriority = ThreadPriority.High;
    }
    /// <summary>
    /// Holds every Unity log string seen during this run; it is searched linearly on each message
    /// to drop repeats outside the editor.
    /// </summary>
    private readonly List<string> errorMessagesReceivedFromUnityDuringThisExecution = new List<string>();

    void OnEnable ()
    {
        // Unity calls OnEnable before Start, so Steamworks is initialized before anything in Start
        // runs.
        SteamworksController.Initialize ();
        RegisterLogCallback();
    }

    private void RegisterLogCallback()
    {
        Application.RegisterLogCallback( LogWrittenFromUnity );
    }
    /// <summary>
    /// Public entry so other code can re-register this component's log handler.
    /// </summary>
    public void Proxy_RegisterLogCallback()
    {
        RegisterLogCallback();
    }

    /// <summary>
    /// By wrapping up the actual start logic, we can avoid test runner errors in the editor
    /// </summary>
    public void Proxy_StartInternal()
    {
        // Public entry for the one-time load logic.
        StartInternal();
    }

    /// <summary>
    /// This really does all the load logic
    /// </summary>
    private void StartInternal()
    {
        // HasStarted is static, so the load runs at most once per process, even if several
        // instances call it.
        if ( HasStarted || HasHadError )
            return;

        // Sent at LogType.Log, so LogWrittenFromUnity records the string and LogWritten then
        // returns without writing it to any error file.
        Debug.Log( "graphicsShaderLevel:" + SystemInfo.graphicsShaderLevel + "\n" +
                "graphicsDeviceID:" + SystemInfo.graphicsDeviceID + "\n" +
                "graphicsDeviceName:" + SystemInfo.graphicsDeviceName + "\n" +
                "graphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor + "\n" +
                "graphicsDeviceVendorID:" + SystemInfo.graphicsDeviceVendorID + "\n" +
                "graphicsDeviceVersion:" + SystemInfo.graphicsDeviceVersion + "\n" +
                "graphicsMemorySize:" + SystemInfo.graphicsMemorySize + "\n" +
                "graphicsPixelFillrate:" + SystemInfo.graphicsPixelFillrate + "\n" +
                "operatingSystem:" + SystemInfo.operatingSystem + "\n" +
                "processorCount:" + SystemInfo.processorCount + "\n" +
                "processorType:" + SystemInfo.processorType + "\n" +
                "supportsImageEffects:" + SystemInfo.supportsImageEffects + "\n" +
                "supportsRenderTextures:" + SystemInfo.supportsRenderTextures + "\n" +
                "supportsShadows:" + SystemInfo.supportsShadows + "\n" +
                "supportsVertexPrograms:" + SystemInfo.supportsVertexPrograms + "\n" +
                "systemMemorySize:" + SystemInfo.systemMemorySize );

        Instance = this;

        // Set before the try block, so a failure during setup does not rerun it, and Update and
        // OnGUI still treat the game as started.
        HasStarted = true;

        try
        {
            Game.Instance.DoFirstFixedUpdateInitialization();

            // Shader.Find returns null for a shader name it cannot find, so these fields can end
            // up null without any exception.
            Game.Instance.ssNormal = Shader.Find( "Sprite Shader Main" );
            Game.Instance.ssAdditive = Shader.Find( "Sprite Shader Additive" );
            Game.Instance.ssPartialBlend = Shader.Find( "Sprite Shader Partial Blend" );
            Game.Instance.ssMultiplicative = Shader.Find( "Sprite Shader Multiplicative" );
            Game.Instance.ssInverseAdditive = Shader.Find( "Sprite Shader Inverse Additive" );
            Game.Instance.ssInverseAdditiveWithAlpha = Shader.Find( "Sprite Shader Inverse Additive With Alpha" );
            Game.Instance.ssInverseSubtractive = Shader.Find( "Sprite Shader Inverse Subtractive" );
            Game.Instance.ssExperimental = Shader.Find( "Sprite Shader Experimental" );
            Game.Instance.ssExperimentalCutoff = Shader.Find( "Sprite Shader Experimental Cutoff" );
            Game.Instance.ssHSV = Shader.Find( "Sprite Shader HSV" );
            Game.Instance.ssHSVAdditive = Shader.Find( "Sprite Shader HSV Additive" );

            Game.Instance.musicObj = GameObject.Find("audio");

            // Fills every slot of soundObjs with a clone of the "audio" object, so that array's
            // length sets how many sound sources exist.
            for ( int i = 0; i < Game.Instance.soundObjs.Length; i++ )
            {
                Game.Instance.soundObjs[ i ] = (GameObject)Instantiate( Game.Instance.musicObj );
            }

            // The camera is cleared to solid black before each render.
            Game.Instance.MainCameraCamera = this.gameObject.GetComponent<Camera>();
            Game.Instance.MainCameraCamera.backgroundColor = Color.black;
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;
        }
        catch ( Exception e )
        {
            // Passes the exception as Cause with CameFromUnity false, so it lands in
            // UnhandledErrors.txt and counts as the run's unhandled exception.
            LogWritten( "StartInternal: " + e.ToString(), e.StackTrace, LogType.Error, e );
        }

        // Placed outside the try, so it runs even if the setup above failed, and exceptions it
        // throws are not caught here.
        Game.Instance.LoadFirstCriticalData();
    }

    /**
     * Called by the ZENMEVEL system to intercept log information
     * */
    public void LogWrittenFromUnity( string LogString, string StackTrace, LogType Type )
    {
        // In the editor every message is passed on; on other platforms an identical string is
        // logged only the first time.
        switch ( Configuration.GetApplicationPlatform() )
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
                break;

            default:
                if ( errorMessagesReceivedFromUnityDuringThisExecution.Contains( LogString ) )
                    return; //abort this logging attempt entirely if we've already gotten this same error from Unity in the past
                break;
        }

        // In the editor the same string can be added many times, because the duplicate check is
        // skipped there.
        errorMessagesReceivedFromUnityDuringThisExecution.Add( LogString ); //now put this logstring in the tracking for this time

        // CameFromUnity true routes the entry to ErrorsReportedByEngine.txt.
        LogWritten( LogString, StackTrace, Type, null, true );
    }
    /**
     * Sends info on to the ZENMEVEL system.  A simpler overload that does not note that it came from elsewhere
     * */
    public void LogWritten( string LogString, string StackTrace, LogType Type, Exception Cause )
    {
        LogWritten( LogString, StackTrace, Type, Cause, false );
    }

    /**
     * Sends info on to the ZENMEVEL system.  The origin is specified
     * */
    public void LogWritten( string LogString, string StackTrace, LogType Type, Exception Cause, bool CameFromUnity )
    {
        // Only error, assert and exception types reach the files; Warning and Log messages return
        // here.
        switch ( Type )
        {
            case LogType.Warning:
            case LogType.Log:
                //always skip for logging to disk
                return;
            default:
                // Only the first pthread_getschedparam error of the process is logged, with
                // resource counters appended; later ones return. Game.HasHadPThreadError is
                // static, so this holds across the whole run.
                if ( LogString.Contains( "pthread_getschedparam" ) )
                {
                    if ( !Game.HasHadPThreadError )
                    {
                        // "#,##0" adds group separators, so 1234567 renders as 1,234,567 under a
                        // culture that uses commas.
                        LogString = LogString + " (audioObjects: " + Game.Instance.audioObjects.Count +
                            ", inProgressWWWs: " + Game.Instance.inProgressWWWCount +
                            ", GC.GetTotalMemory: " + GC.GetTotalMemory( false ).ToString( "#,##0" ) +
                            ", LoadedTextureWWWs: " + GameImage.LoadedTextureWWWs.ToString( "#,##0" ) + " [" + GameImage.LoadedTextureWWWErrors.ToString( "#,##0" ) +
                            "], LoadedMusicWWWs: " + GameMusic.LoadedMusicWWWs.ToString( "#,##0" ) + " [" + GameMusic.LoadedMusicWWWErrors.ToString( "#,##0" ) +
                            "], LoadedAmbientWWWs: " + GameAmbientTrack.LoadedAmbientWWWs.ToString( "#,##0" ) + " [" + GameAmbientTrack.LoadedAmbientWWWErrors.ToString( "#,##0" ) +
                            "], LoadedWebServiceWWWs: " + ZenmevelWebServices.LoadedWebServiceWWWs.ToString( "#,##0" ) + " [" + ZenmevelWebServices.LoadedWebServiceWWWErrors.ToString( "#,##0" ) +
                            "], LoadedUpdateWWWs: " + ZenmevelAsyncFile.LoadedUpdateWWWs.ToString( "#,##0" ) + " [" + ZenmevelAsyncFile.LoadedUpdateWWWErrors.ToString( "#,##0" ) + "])";
                        Game.HasHadPThreadError = true;
                        ZenmevelGUIManager.Instance.AddLocalMessage( "Sound disabled by pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed );
                    }
                    else
                        return; //no reason to stack log after log after log; just silently drop it
                }
                break;
        }



        // Each entry is a dash line, then the message line (omitted when LogString is null), then
        // the stack trace, with CRLF line ends.
        String ErrorLog = "-----------\r\n" +
            ( LogString == null ? "" : LogString + "\r\n" ) +
            "Stack Trace: " + ( StackTrace == null ? "" : StackTrace ) + "\r\n";

        ZenmevelDebugging.ZenmevelDebugLog( ErrorLog, Verbosity.Silent );
        if ( CameFromUnity )
        {
            Configuration.WriteToErrorFile( "ErrorsReportedByEngine.txt", "ErrorsReportedByEngine", ErrorLog );
        }
        else
        {
            // Only the first non-engine error of a run notifies players when this process is the
            // host; later errors are only written to the file.
            if ( !Game.Instance.HasLoggedUnhandledException )
            {
                Game.Instance.HasLoggedUnhandledException = true;
                if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
                {
                    //this will notify all players (and host themselves) that the server has crashed
                    ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
                    World.Instance.ServerOnlySendToAllPlayers( NetworkMessageType.C_NotifyOfServerHadFatalError, Buffer );
                }

            }

            Configuration.WriteToErrorFile( "UnhandledErrors.txt", "", ErrorLog );
        }
    }

    /**
     * Displays an error screen and closes.
     * */
    private static void AlertAndClose( string LogString, LogType Type )
    {
        // The first call only sets the static flag; a second call opens the error file and closes
        // the game.
        if ( hasAlerted )
        {
            ExitAndOpen();
        }
        else
            hasAlerted = true;
    }

    private static void ExitAndOpen()
    {
        try
        {
            // Launching the file path opens it with the operating system's default handler; any
            // failure is swallowed so that ForceClose still runs.
            System.Diagnostics.Process.Start( Configuration.GetLocalApplicationDataFolder() + "UnhandledErrors.txt" );
        }
        catch { }
        Game.Instance.ForceClose();
    }

    public MainCameraLogic()
        : base()
    {
    }

    /// <summary>
    /// Static and never reset in this class, so StartInternal's guard lasts for the whole process.
    /// </summary>
    public static bool HasStarted = false;
    public static MainCameraLogic Instance = null;
    private static bool hasAlerted = false;

    /// <summary>
    /// When true, StartInternal and OnGUI do nothing.
    /// </summary>
    public bool HasHadError = false;

    /// <summary>
    /// Public, so Unity serializes these styles and they can be assigned in the Inspector.
    /// </summary>
    public GUIStyle StyleLightNormal;
    public GUIStyle StyleLightNormalNowrap;
    public GUIStyle StyleLightSmall;
    public GUIStyle StyleBlackSemiSmall;
    public GUIStyle StyleBlackSmall;
    public GUIStyle StyleBlackTiny;
    public GUIStyle StyleBlackSemiTiny;
    public GUIStyle StyleChatText;

    /// <summary>
    /// Passed to EnsureSkinIsSet on every OnGUI call.
    /// </summary>
    public GUISkin CurrentSkin;

    /**
     * This is the entire OnGUI logic.  This is the heart of Unity rendering.  Time here should be minimized heavily, as we hold up rendering.
     * */
    void OnGUI()
    {
        // Unity calls OnGUI several times per frame (layout, repaint, input events), so every call
        // while unfocused clears input and draws nothing.
        if ( !Game.ApplicationHasFocus )
        {
            //then let's mark that as having received input so we won't bother drawing the stuff on the screen
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
            return;
        }

        // Unlike the focus case, input is cleared but drawing continues under the overlay.
        if ( SteamworksController.IsOverlayActive )
        {
            //then let's mark that as having received input so we won't bother drawing the stuff on the screen
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
        }

        GUI.depth = 1; //for some reason the OnGUI depth in Unity is set backwards from 3D depth.

        if ( !Game.ApplicationHasFocus )
            return;

        if ( !HasStarted || HasHadError )
            return;

        //initialize the GUI styles and everything if needbe.
        Game.Instance.InitializeGUIIfNotInitialized();

        // Within a frame, the Layout event comes first and the Repaint event comes last, which
        // these flags mark for the GUI code.
        Game.IsFirstOnGUICallOfGUIFrame = Event.current.rawType == EventType.Layout;
        Game.IsLastOnGUICallBeforeActualRepaint = Event.current.rawType == EventType.Repaint;
        if ( Game.IsLastOnGUICallBeforeActualRepaint )
            Game.Instance.SetLastGUIMultiStageProcess();

        // OnApplicationFocus resets the counter to 0, so the mouse checks wait until more than 20
        // OnGUI calls have happened since focus returned.
        if ( Game.OnGUICallsSinceApplicationLastGotFocus > 20 )
        {
            //if the mouse has been stable for a moment... then we can check whether the user actually clicked on something this loop.  If not, we'll get bad data all flying into
            //our mouse tracking, which is not great.
            Game.Instance.CheckMouseInputFromGUIBeforeDrawGUI();
        }

        try
        {
            // The GUI is not drawn until settings and the current language are loaded.
            if ( Game.Instance.GameSettings != null && Language.Current != null )
            {
                ZenmevelGUIManager.Instance.EnsureSkinIsSet( CurrentSkin );
                ZenmevelGUIManager.Instance.DrawGUI();
                DelayedRenderer.RunInputForAll();
            }
        }
        catch ( Exception e )
        {
            LogWritten( "OnGUI: " + e.ToString(), e.StackTrace, LogType.Error, e );
        }
        if ( Game.OnGUICallsSinceApplicationLastGotFocus > 20 )
        {
            Game.Instance.CheckMouseInputFromGUIAfterDrawGUI();
        }

        // Runs outside the try, after the mouse checks.
        if ( ZenmevelRawGUIManager.Instance.DebugDisplayOn )
            ZenmevelRawGUIManager.Instance.DrawAllEnabledScreenZones( Game.Instance.renderer );

        Game.OnGUICallsSinceApplicationLastGotFocus++;
        // The cap stops the counter from overflowing while keeping it above the threshold of 20.
        if ( Game.OnGUICallsSinceApplicationLastGotFocus > 10000 )
            Game.OnGUICallsSinceApplicationLastGotFocus = 10000; //never send this number further
    }

    /**
     * Called during the Update cycle, by the Unity engine
     * */
    void Update()
    {
        // Runs every frame, before the focus checks in ActuallyRender.
        ZenmevelMainCameraImplementations.MainUpdateLogic();

        // Compares the enum values as integers, so any profiling level at or above
        // BasicPerStepStuff times the render step.
        if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.BasicPerStepStuff)
        {
            World.ProfilingStopwatchSet.StartRecordingAgainstSample("ActuallyRender");
        }

        ActuallyRender();
        
        if ((int)World.DoProfilingLevel >= (int)ProfilingLevel.BasicPerStepStuff)
        {
            World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("ActuallyRender");
        }

        Game.ProcessSelfChecking();
    }

    void OnPostRender()
    {
        // Unity calls this only on a script attached to a camera, after it renders. A finished
        // render resets the update counter and marks the application as focused.
        if ( !HasStarted || Game.Instance == null )
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            return;
        }
        if ( !Game.ApplicationHasFocus )
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
        Game.NumberUpdateCallsSinceLastPostRender = 0;
        Game.ApplicationHasFocus = true;

        // Update passes false to the same call; this one runs after the camera has drawn.
        DelayedRenderer.RenderAll( true );
        if ( Game.Instance.TakeScreenshotNextFrame )
            ActuallyDoScreenshot();
    }

    /// <summary>
    /// Called from OnPostRender, so ReadPixels copies the frame that was just rendered.
    /// </summary>
    private void ActuallyDoScreenshot()
    {
        // The flag is cleared first, so one request produces at most one attempt, even if the
        // capture fails.
        Game.Instance.TakeScreenshotNextFrame = false;

        // The threshold is 1024 * 1024 * 550 = 576,716,800 bytes of managed memory.
        if ( GC.GetTotalMemory(false) > (1024 * 1024 * 550) )
            GC.Collect(); //if we're at 550 megs or more, then it might crash (at least on a 32 bit system?)  Let's just clean up all we can to be safe -.-
        Resources.UnloadUnusedAssets();

        string pathToDirectory = Configuration.GetLocalApplicationDataFolder()
                + "Screenshots/";
        if ( !System.IO.Directory.Exists( pathToDirectory ) )
            System.IO.Directory.CreateDirectory( pathToDirectory );

        string pathToFile = pathToDirectory
            + "Screenshot_"
            + Configuration.GetFormattedDateTimeStamp( System.DateTime.Now ) + ".png";

        try
        {
            // RGB24 has no alpha; the two false arguments turn off mipmaps and linear color space.
            Texture2D screenImage = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false, false );
            //Get Image from screen
            screenImage.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
            screenImage.Apply();
            //Convert to png
            byte[] imageBytes = screenImage.EncodeToPNG();
            // Only the encoded bytes are needed after this, so the texture is destroyed before the
            // file write.
            Texture2D.Destroy( screenImage );
            //Save image to file
            System.IO.File.WriteAllBytes( pathToFile, imageBytes );
        }
        catch ( Exception e )
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "CouldNotTakeScreenshot" ), ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( e );
        }
    }

    private void ActuallyRender()
    {
        // While unfocused, only the skip counter moves; OnPostRender or OnApplicationFocus sets
        // the focus flag back.
        if ( !Game.ApplicationHasFocus )
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            return;
        }
        if ( !HasStarted || Game.Instance == null )
            return;

        // OnPostRender resets the counter to 0. Two updates without a render bring it to 2, and
        // the third update then marks the application as unfocused.
        if ( Game.NumberUpdateCallsSinceLastPostRender > 1 )
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            Game.ApplicationHasFocus = false;
            return;
        }
        Game.NumberUpdateCallsSinceLastPostRender++;

        // Buckets shift by one slot whenever the wall-clock second changes. Slot 0 always counts
        // frames in the current, partial second.
        if ( !( Game.lastUpdateSecond == DateTime.Now.Second ) )
        {
            Game.lastUpdateSecond = DateTime.Now.Second;

            for ( int i = Game.FramesPerSecond.Length - 1; i > 0; i-- )
                Game.FramesPerSecond[ i ] = Game.FramesPerSecond[ i - 1 ];
            Game.FramesPerSecond[ 0 ] = 0;
        }

        Game.FramesPerSecond[ 0 ]++;

        float totalFramesPerSecond = 0;
        float totalNumberPopulated = 0;
        int currentFrameNumber = 0;
        // Skips slot 0 and any empty slots. For buckets [12, 60, 58, 0] the average is (60 + 58) /
        // 2 = 59.
        for ( int i = 1; i < Game.FramesPerSecond.Length; i++ )
        {
            currentFrameNumber = Game.FramesPerSecond[ i ];
            if ( currentFrameNumber == 0 ) continue;
            totalFramesPerSecond += currentFrameNumber;
            totalNumberPopulated += 1;
        }
        // While every older slot is zero, the previous average is kept.
        if ( totalNumberPopulated > 0 )
        {
            Game.AverageFramesPerSecond = totalFramesPerSecond / totalNumberPopulated;
        }

        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();
        DelayedRenderer.RenderAll( false );
    }

    void OnApplicationPause()
    {
    }

    void OnApplicationFocus()
    {
        // Whenever Unity invokes this, focus is assumed regained and the OnGUI counter restarts
        // the 20-call wait.
        Game.ApplicationHasFocus = true;
        Game.OnGUICallsSinceApplicationLastGotFocus = 0;
        Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
    }

    void OnApplicationQuit()
    {
        // Lets the game do its shutdown handling before the process ends.
        Game.Instance.PreQuitHandling();
    }
}

/// <summary>
/// Natural Sort 
/// </summary>
public class AlphanumComparator : IComparer<string>
{
    /// <summary>
    /// Alphanumeric here means any run of non-digit characters.
    /// </summary>
    private enum ChunkType { Alphanumeric, Numeric };

    /// <summary>
    /// Returns true when ch belongs to the run started by otherCh, that is, when both are digits or
    /// both are non-digits.
    /// </summary>
    private bool InChunk(char ch, char otherCh)
    {
        ChunkType type = ChunkType.Alphanumeric;

        if (char.IsDigit(otherCh))
        {
            type = ChunkType.Numeric;
        }

        if ((type == ChunkType.Alphanumeric && char.IsDigit(ch))
            || (type == ChunkType.Numeric && !char.IsDigit(ch)))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Splits each string into alternating runs of digits and non-digits and compares them pair by
    /// pair. For "file10" against "file9", the "file" runs are equal, then "10" is longer than "9",
    /// so the result is 1 and "file9" sorts first. A null on either side compares as equal.
    /// </summary>
    public int Compare( string s1, string s2)
    {
        if (s1 == null || s2 == null)
        {
            return 0;
        }

        int thisMarker = 0;
        int thatMarker = 0;

        while ((thisMarker < s1.Length) || (thatMarker < s2.Length))
        {
            // When one string runs out while the other has more runs, the shorter one sorts first,
            // so "abc" comes before "abc1".
            if (thisMarker >= s1.Length)
            {
                return -1;
            }
            else if (thatMarker >= s2.Length)
            {
                return 1;
            }
            char thisCh = s1[thisMarker];
            char thatCh = s2[thatMarker];

            StringBuilder thisChunk = new StringBuilder();
            StringBuilder thatChunk = new StringBuilder();

            // The first character always starts the run; later characters join only while they
            // match its digit-ness.
            while ((thisMarker < s1.Length) && (thisChunk.Length==0 || InChunk(thisCh, thisChunk[0])))
            {
                thisChunk.Append(thisCh);
                thisMarker++;

                if (thisMarker < s1.Length)
                {
                    thisCh = s1[thisMarker];
                }
            }

            while ((thatMarker < s2.Length) && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0])))
            {
                thatChunk.Append(thatCh);
                thatMarker++;

                if (thatMarker < s2.Length)
                {
                    thatCh = s2[thatMarker];
                }
            }

            int result = 0;
            // If both chunks contain numeric characters, sort them numerically
            if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
            {
                // Digit runs are compared by length and then digit by digit, so numbers of any
                // length are handled. Leading zeros are dropped here, so "a01" and "a1" compare equal.
                string thisDigits = thisChunk.ToString().TrimStart('0');
                string thatDigits = thatChunk.ToString().TrimStart('0');
                // A run of zeros trims to an empty string of length 0, so "000" sorts before "1".
                result = Math.Sign(thisDigits.Length != thatDigits.Length ? thisDigits.Length - thatDigits.Length : string.CompareOrdinal(thisDigits, thatDigits));
            }
            else
            {
                // string.CompareTo is culture-sensitive, unlike the ordinal comparison used for
                // digit runs.
                result = thisChunk.ToString().CompareTo(thatChunk.ToString());
            }

            if (result != 0)
            {
                return result;
            }
        }

        // All runs matched, including digit runs that differ only in leading zeros.
        return 0;
    }
}

/// <summary>
/// Provides a rudimentary set of array methods in order to sidesstep Microsoft's .net api
/// </summary>
public static class ZenmevelArrayMethods
{
    /// <summary>
    /// These values follow the IComparer sign convention: negative puts the left item first and
    /// positive puts the right item first.
    /// </summary>
    public const int SORT_PREFER_LEFT = -1;
    public const int SORT_PREFER_NEITHER = 0;
    public const int SORT_PREFER_RIGHT = 1;

    /// <summary>
    /// Sets every element to its type's default: null for references, zero for numbers.
    /// </summary>
    public static void Clear<T>(T[] Array)
    {
        for (int i = 0; i < Array.Length; i++)
            Array[i] = default(T);
    }
    /// <summary>
    /// A null array gives false; matching uses each element's Equals, so types that override it
    /// match by value.
    /// </summary>
    public static bool Contains<T>(T[] Array, T Item)
    {
        if (Array == null)
            return false;
        for (int i = 0; i < Array.Length; i++)
            if (Array[i].Equals(Item))
                return true;
        return false;
    }
}
