using System;
using System.Diagnostics;

/// <summary>
/// Debug output for the whole game. Everything goes to the engine log; Displayed and ShowAsError
/// messages are also added to the in-game message list. Errors logged through the engine reach
/// the error files by way of MainCameraLogic's log callback.
/// </summary>
public static class ZenmevelDebugging
{
    public static void ZenmevelDebugLog( string Message )
    {
        ZenmevelDebugLog( Message, Verbosity.Silent );
    }

    /// <summary>
    /// Exceptions are always logged as errors, with their stack trace.
    /// </summary>
    public static void ZenmevelDebugLog( Exception e )
    {
        ZenmevelDebugLog( e == null ? "null exception" : e.ToString(), Verbosity.ShowAsError );
    }

    public static void ZenmevelDebugLog( string Message, Verbosity Verbosity )
    {
        if ( Message == null )
            Message = "";
        if ( Verbosity == Verbosity.ShowAsError )
            UnityEngine.Debug.LogError( Message );
        else
            UnityEngine.Debug.Log( Message );

        switch ( Verbosity )
        {
            case Verbosity.Displayed:
                ZenmevelGUIManager.Instance.AddLocalMessage( Message, ColorMath.White );
                break;
            case Verbosity.ShowAsError:
                ZenmevelGUIManager.Instance.AddLocalMessage( Message, ColorMath.LightRed );
                break;
        }
    }

    /// <summary>
    /// As ZenmevelDebugLog, with line breaks folded into spaces so the entry stays on one line.
    /// </summary>
    public static void ZenmevelDebugLogSingleLine( string Message, Verbosity Verbosity )
    {
        if ( Message != null )
            Message = Message.Replace( "\r\n", " " ).Replace( '\n', ' ' ).Replace( '\r', ' ' );
        ZenmevelDebugLog( Message, Verbosity );
    }

    /// <summary>
    /// Something that should never happen but does not stop the game: it is noted in
    /// MysteryErrors.txt for the developer and logged quietly.
    /// </summary>
    public static void TellTheDeveloper( string Message )
    {
        Configuration.WriteToErrorFile( "MysteryErrors.txt", "TellTheDeveloper", Message );
        ZenmevelDebugLog( Message, Verbosity.Silent );
    }

    /// <summary>
    /// A broken assumption in the code: noted in MysteryErrors.txt with the stack that led here,
    /// and reported as an error.
    /// </summary>
    public static void ProcessAssertionFailure( string Message )
    {
        Configuration.WriteToErrorFile( "MysteryErrors.txt", "Assertion failure: " + Message, Environment.StackTrace );
        ZenmevelDebugLog( "Assertion failure: " + Message, Verbosity.ShowAsError );
    }

    #region Stopwatch
    /// <summary>
    /// One shared stopwatch for timing a stretch of code: Reset, Start, Stop, then read it.
    /// </summary>
    private static readonly Stopwatch stopwatch = new Stopwatch();

    public static void ResetStopwatch()
    {
        stopwatch.Reset();
    }
    public static void StartStopwatch()
    {
        stopwatch.Start();
    }
    public static void StopStopwatch()
    {
        stopwatch.Stop();
    }
    public static float GetStopwatchMilliseconds()
    {
        return (float)stopwatch.Elapsed.TotalMilliseconds;
    }
    #endregion
}
