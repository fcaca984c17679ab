// Stand-in for the Unity engine's input, screen, time, application and system information
// (UnityEngine namespace): not the engine. These are plain state: the host program sets them
// each frame (and tests set them directly); nothing is read from a real window or device.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>Set by the host: mouse position in pixels, origin at the bottom left.</summary>
        public static Vector3 mousePosition;

        /// <summary>Set by the host: current value of each named axis (-1..1).</summary>
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>The axis value the host fed in; an axis nobody moved reads 0.</summary>
        public static float GetAxis( string axisName )
        {
            float value;
            return axes.TryGetValue( axisName, out value ) ? value : 0f;
        }

        /// <summary>Set by the host: the keys (and mouse/joystick buttons) held down this frame.</summary>
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        /// <summary>Set by the host: the keys that went down this frame (the host clears it each frame).</summary>
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>True while the host reports the key as held.</summary>
        public static bool GetKey( KeyCode key )
        {
            return keysHeld.Contains( key );
        }

        /// <summary>True only in the frame the host reports the key as pressed.</summary>
        public static bool GetKeyDown( KeyCode key )
        {
            return keysDown.Contains( key );
        }

        /// <summary>Sets every axis back to 0.</summary>
        public static void ResetInputAxes()
        {
            foreach ( string key in new List<string>( axes.Keys ) )
                axes[key] = 0f;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        /// <summary>Set by the host: size of the game's window (or screen) in pixels.</summary>
        public static int width;
        public static int height;
        public static bool fullScreen;
        /// <summary>Set by the host: the desktop mode (the current mode while full screen).</summary>
        public static Resolution currentResolution;
        /// <summary>Set by the host: the full-screen modes the display offers.</summary>
        public static Resolution[] resolutions = new Resolution[0];

        public static void SetResolution( int width, int height, bool fullscreen )
        {
            SetResolution( width, height, fullscreen, 0 );
        }

        /// <summary>Takes the new size at once (Unity applies it at the end of the frame).</summary>
        public static void SetResolution( int width, int height, bool fullscreen, int preferredRefreshRate )
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
            if ( fullscreen )
            {
                Resolution r = new Resolution();
                r.width = width;
                r.height = height;
                r.refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : currentResolution.refreshRate;
                currentResolution = r;
            }
        }
    }

    public static class Time
    {
        /// <summary>Set by the host each frame: seconds since the start, and since the last frame.</summary>
        public static float time;
        public static float deltaTime;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback( string condition, string stackTrace, LogType type );

        private static LogCallback logCallback;

        public static bool runInBackground;
        public static bool isEditor;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

        /// <summary>Set by the host: the game's data folder.</summary>
        public static string dataPath = AppContext.BaseDirectory;

        /// <summary>Set by the host: the platform the game believes it runs on.</summary>
        public static RuntimePlatform platform =
            RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform( OSPlatform.OSX ) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>Stand-in only: set by Quit; the host ends its frame loop when it sees it.</summary>
        public static bool QuitRequested;

        public static void Quit() { QuitRequested = true; }

        /// <summary>The one handler that receives every Debug log line (a new one replaces the old).</summary>
        public static void RegisterLogCallback( LogCallback handler ) { logCallback = handler; }

        internal static void CallLogCallback( string condition, string stackTrace, LogType type )
        {
            LogCallback handler = logCallback;
            if ( handler != null )
                handler( condition, stackTrace, type );
        }
    }

    public static class Debug
    {
        /// <summary>Writes the message to the console and hands it to the registered log callback.</summary>
        public static void Log( object message )
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine( text );
            Application.CallLogCallback( text, Environment.StackTrace, LogType.Log );
        }

        /// <summary>Writes the message to the error stream and hands it to the registered log callback as an error.</summary>
        public static void LogError( object message )
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine( text );
            Application.CallLogCallback( text, Environment.StackTrace, LogType.Error );
        }
    }

    /// <summary>No profiler is attached, so samples are not recorded.</summary>
    public static class Profiler
    {
        public static void BeginSample( string name ) { }
        public static void EndSample() { }
    }

    /// <summary>
    /// Set by the host or a test. The defaults describe this machine where .NET can tell, and no
    /// graphics device (as Unity reports when it runs without one).
    /// </summary>
    public static class SystemInfo
    {
        public static string operatingSystem = RuntimeInformation.OSDescription;
        public static string processorType = RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount = Environment.ProcessorCount;
        public static int systemMemorySize = (int)( GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / ( 1024 * 1024 ) );
        public static int graphicsMemorySize;
        public static string graphicsDeviceName = "Null Device";
        public static string graphicsDeviceVendor = "";
        public static int graphicsDeviceID;
        public static int graphicsDeviceVendorID;
        public static string graphicsDeviceVersion = "NULL 1.0 [1.0]";
        public static int graphicsShaderLevel;
        public static int graphicsPixelFillrate;
        public static bool supportsShadows;
        public static bool supportsRenderTextures;
        public static bool supportsImageEffects;
        public static bool supportsVertexPrograms;
    }
}
