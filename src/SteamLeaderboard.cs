/// <summary>
/// A single leaderboard, TopScores, at 0; TOTAL_LEADERBOARDS, at 1, counts the boards before it.
/// </summary>
public enum SteamLeaderboard
{
    TopScores,
    TOTAL_LEADERBOARDS
}
