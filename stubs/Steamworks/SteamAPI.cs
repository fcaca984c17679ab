// Stand-in for Steamworks.NET's SteamAPI (the Steam client API). Steam is never running here:
// Init answers false, and every call that needs a running Steam client is refused.
using System;

namespace Steamworks {
    public static class SteamAPI {
        /// <summary>
        /// Answers false: there is no Steam client to attach to.
        /// </summary>
        public static bool Init() {
            return false;
        }

        /// <summary>
        /// Nothing is dispatched: without a Steam client no callback is ever posted.
        /// </summary>
        public static void RunCallbacks() {
        }

        /// <summary>
        /// Nothing to release: Init never attached to a Steam client.
        /// </summary>
        public static void Shutdown() {
        }

        /// <summary>
        /// Throws as Steamworks.NET does when the API is used without a successful Init; here Init
        /// never succeeds.
        /// </summary>
        internal static void TestIfAvailableClient() {
            throw new InvalidOperationException( "Steamworks is not initialized." );
        }
    }
}
