using Steamworks;

/// <summary>
/// Uploads scores to the game's Steam leaderboards. The board handles are the fixed ids in
/// SteamworksController.Leaderboards, one for each SteamLeaderboard value.
/// </summary>
internal class SteamLeaderboards
{
    private SteamLeaderboard_t[] boards = null;

    public void Init()
    {
        this.boards = SteamworksController.Leaderboards;
    }

    /// <summary>
    /// Steam keeps the better of the stored and the new score; no score details are sent.
    /// </summary>
    public void UploadScoreDirect( SteamLeaderboard Leaderboard, int Score )
    {
        SteamUserStats.UploadLeaderboardScore( this.boards[(int)Leaderboard], ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, Score, null, 0 );
    }
}
