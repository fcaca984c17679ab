/*
 * Wraps the Steamworks API in static state. Initialize starts the API. RunningCheck then reads the
 * persona name and sets up the leaderboard helper. PerCycleCheck, called repeatedly, pumps Steam
 * callbacks and syncs achievements between Steam and the game's settings. Most calls return early
 * when IsRunning is false. Achievement and leaderboard writes are also skipped while trial mode is
 * in effect. Steam exceptions are caught and either logged or ignored, so the game keeps running
 * without Steam.
 */
using System;
using Steamworks;

internal class SteamworksController {

    public static bool IsRunning = false;
    public static string PersonaName = "";

    /// <summary>
    /// True only when Steam is running and trial mode is not in effect.
    /// </summary>
    public static bool IsRunningAchievements {
        get {
            if ( IsRunning && !Game.Instance.IsTrialModeEffective ) return true;
            return false;
        }
    }

    public static readonly SteamLeaderboard_t[] Leaderboards = new SteamLeaderboard_t[] { new SteamLeaderboard_t( 227532 )//the number Steamworks gave us for "Bionic Dues Top Scores"
    };
    /// <summary>
    /// Each name matches the leaderboard at the same index in Leaderboards.
    /// </summary>
    public static readonly string[] LeaderboardNames = new string[] { "Bionic Dues Top Scores" };

    /// <summary>
    /// IsRunning takes the result of SteamAPI.Init. If Init throws, IsRunning keeps its previous
    /// value. A missing native DLL returns quietly and skips the final status log line.
    /// </summary>
    public static void Initialize() {
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Steamworks Init", Verbosity.Silent );
        try {
            IsRunning = SteamAPI.Init();
        } catch ( System.Exception e ) {
            if ( e is System.DllNotFoundException ) return; //steam isn't present, no biggie
            ZenmevelDebugging.ZenmevelDebugLog( "" + e, Verbosity.Silent );
        }

        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Steamworks IsRunning: " + IsRunning, Verbosity.Silent );
    }
    private static bool didInit = false;
    /// <summary>
    /// didInit is set before the helper is created. If SteamLeaderboards.Init throws, later calls
    /// will not retry; RunningCheck catches and reports that exception.
    /// </summary>
    public static void InitData() {
        if ( didInit ) return;
        didInit = true;

        leaderboards = new SteamLeaderboards();
        leaderboards.Init();

        TestScoreboard();
    }

    /// <summary>
    /// A nonzero m_bActive counts as active. The private flag stored here is what
    /// GetIsOverlayActive returns.
    /// </summary>
    public static void OnOverlayChanged( GameOverlayActivated_t pCallback ) {
        isOverlayActive = ( pCallback.m_bActive != 0 );
        if ( isOverlayActive )//how weird, there's no similar event for when it is turned off?  oh well
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "overlayChanged!" + pCallback.m_bActive, Verbosity.Displayed );
    }

    private static Steamworks.Callback<GameOverlayActivated_t> overlayCallback;
    private static SteamLeaderboards leaderboards;

    public static void TestScoreboard() {
    }

    /// <summary>
    /// Returns a message for display only in the Steam version; an empty string means there is
    /// nothing to report. It fetches the persona name, runs the one-time InitData, and posts a
    /// local login message on success.
    /// </summary>
    public static string RunningCheck() {
        if ( !IsRunning ) return Game.Instance.IsSteamVersion ? "InitSteam Failed!" : "";

        if ( IsRunning ) PersonaName = GetSteamPersona();

        try {
            InitData();
        } catch ( System.Exception e ) {
            ZenmevelDebugging.ZenmevelDebugLog( e );
            return Game.Instance.IsSteamVersion ? "InitData Failed" : "";
        }

        ZenmevelGUIManager.Instance.AddLocalMessage( "Steam User logged in: " + PersonaName, ColorMath.White );
        return "";
    }

    private static string GetSteamPersona() {
        return SteamFriends.GetPersonaName();
    }

    /// <summary>
    /// IsRunning is cleared before SteamAPI.Shutdown, so every guarded call becomes a no-op even if
    /// shutdown throws.
    /// </summary>
    public static void Shutdown() {
        if ( !IsRunning ) return;

        IsRunning = false;
        try {
            SteamAPI.Shutdown();
        } catch ( System.Exception ) { }
    }

    /// <summary>
    /// The private flag is updated by the overlay callback, and PerCycleCheck copies it into the
    /// public IsOverlayActive.
    /// </summary>
    private static bool isOverlayActive = false;
    private static bool IsGettingStats = false;
    public static bool HasLoadedStats = false;
    public static bool IsOverlayActive = false;

    /// <summary>
    /// Starts a stats request at most once. It does nothing while a request is pending or after
    /// stats have loaded. IsGettingStats is the flag PerCycleCheck watches for completion.
    /// </summary>
    public static void GetCurrentStats() {
        if ( !IsRunning || IsGettingStats || HasLoadedStats ) return;

        IsGettingStats = true;

        try {
        } catch ( System.Exception ) {
            IsGettingStats = false;
        }
    }

    public static bool GetHasValidStats() {
        if ( !IsRunning ) return false;

        try {
            return true;
        } catch ( System.Exception ) {
            return false;
        }
    }

    /// <summary>
    /// Marks the achievement in Steam's local stats only. FinishSetAchievements must follow to
    /// upload it with StoreStats.
    /// </summary>
    public static void SetAchievement( string AchievementName ) {
        if ( !IsRunning || Game.Instance.IsTrialModeEffective ) return;

        try {
            SteamUserStats.SetAchievement( AchievementName );
        } catch ( System.Exception ) {
        }
    }
    public static void FinishSetAchievements() {
        if ( !IsRunning || Game.Instance.IsTrialModeEffective ) return;

        try {
            SteamUserStats.StoreStats();
        } catch ( System.Exception ) {
        }
    }

    /// <summary>
    /// Returns true only when stats have loaded and Steam both answers the query and reports the
    /// achievement unlocked. It returns false for a failed query or an exception.
    /// </summary>
    public static bool GetAchievement( string AchievementName ) {
        if ( !IsRunning || !HasLoadedStats || Game.Instance.IsTrialModeEffective ) return false;

        try {
            bool gotIt = false;
            if ( SteamUserStats.GetAchievement( AchievementName, out gotIt ) )
                return gotIt;
            return false;
        } catch ( System.Exception ) {
            return false;
        }
    }

    public static bool GetIsOverlayActive() {
        if ( !IsRunning ) return false;

        try {
            return isOverlayActive;
        } catch ( System.Exception ) {
            return false;
        }
    }

    /// <summary>
    /// Sends the score through the helper created in InitData. Any exception, including one thrown
    /// before InitData has run, is logged rather than propagated.
    /// </summary>
    public static void LogScoreToLeaderboard( SteamLeaderboard Leaderboard, int Score ) {
        if ( !IsRunning || Game.Instance.IsTrialModeEffective ) return;

        try {
            leaderboards.UploadScoreDirect( Leaderboard, Score );
        } catch ( System.Exception e ) {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "" + e, Verbosity.Displayed );
        }
    }
    public static DateTime LastChecked = DateTime.Now;

    public static void PerCycleCheck() {
        if ( !IsRunning ) return;

        // Returns early until 500 ms have passed since LastChecked.
        if ( ( DateTime.Now - LastChecked ).TotalMilliseconds < 500 ) return;

        if ( Game.Instance == null || Game.Instance.GameSettings == null ) return; //not initialized yet

        try {
            SteamAPI.RunCallbacks();
        } catch {
        }

        IsOverlayActive = GetIsOverlayActive();

        // Achievement syncing runs only while the main menu is about to be drawn and no loading
        // window is showing.
        if (
            !MainMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return;

        // Two-phase cycle: while stats are not yet loaded and no request is pending, one is
        // started; on a later call, once stats are valid, the achievements are synced.
        if ( IsGettingStats ) {
            if ( GetHasValidStats() ) {

                HasLoadedStats = true;
                IsGettingStats = false;

                // The Steam-side cache is rebuilt from scratch, so achievements no longer reported
                // by Steam do not linger.
                Game.Instance.GameSettings.CompletedAchievementsSteam.Clear();

                bool SetUnpersisted = false;

                string stringified = "";
                foreach ( Achievement achievement in Achievement.Achievements.Values ) {
                    stringified = achievement.Type.ToString();
                    if ( !achievement.IsToBeDisplayed || !achievement.IsValid ) {
                        //do nothing, achivement is not enabled
                    } else if ( GetAchievement( stringified ) )
                        Game.Instance.GameSettings.CompletedAchievementsSteam[achievement.Type] = true;
                    else {
                        // An achievement recorded in the game's all-time statistics but missing on
                        // Steam is pushed to Steam.
                        if ( Game.Instance.GameSettings.AllTimeStatistics != null &&
                            Game.Instance.GameSettings.AllTimeStatistics.Achievements != null &&
                            Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey( achievement.Type ) ) {
                            SetAchievement( stringified );
                            SetUnpersisted = true;
                        }
                    }
                }
                // All pushed achievements are stored in one StoreStats call after the loop.
                if ( SetUnpersisted )
                    FinishSetAchievements();
            }
        } else {
            if ( !HasLoadedStats ) GetCurrentStats();
        }

    }
}
