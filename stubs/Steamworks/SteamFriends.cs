// Stand-in for Steamworks.NET's SteamFriends. Steam is never running here, so the call is refused with
// the exception Steamworks.NET throws when used before a successful SteamAPI.Init.
namespace Steamworks {
    public static class SteamFriends {
        public static string GetPersonaName() {
            SteamAPI.TestIfAvailableClient();
            return "";
        }
    }
}
