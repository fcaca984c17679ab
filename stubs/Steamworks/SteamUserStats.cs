// Stand-in for Steamworks.NET's SteamUserStats. Steam is never running here, so every call is refused
// with the exception Steamworks.NET throws when used before a successful SteamAPI.Init.
namespace Steamworks {
    public static class SteamUserStats {
        public static bool SetAchievement( string pchName ) {
            SteamAPI.TestIfAvailableClient();
            return false;
        }

        public static bool StoreStats() {
            SteamAPI.TestIfAvailableClient();
            return false;
        }

        public static bool GetAchievement( string pchName, out bool pbAchieved ) {
            SteamAPI.TestIfAvailableClient();
            pbAchieved = false;
            return false;
        }

        /// <summary>
        /// For the game's own SteamLeaderboards class, which uploads to the fixed board ids in
        /// SteamworksController.Leaderboards.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore( SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount ) {
            SteamAPI.TestIfAvailableClient();
            return new SteamAPICall_t( 0 );
        }
    }
}
