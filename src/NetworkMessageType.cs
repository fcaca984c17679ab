/// <summary>
/// Byte-backed list of message kinds, so each value fits in one byte. Every member has an explicit
/// number, so reordering lines changes nothing, but editing a number changes which member a given
/// byte maps to. Numbers run from 0 to 66, but 39 has no member; casting byte 39 gives an unnamed
/// value, and Enum.IsDefined returns false for it. Names carry a C_ or S_ prefix, and several come
/// in pairs, such as C_Heartbeat at 65 and S_Heartbeat at 66. None is 0, so
/// default(NetworkMessageType) is None.
/// </summary>
public enum NetworkMessageType : byte
{
    None = 0,
    C_LobbyPlayerNameCheck = 1,
    S_LobbyPlayerConnecting = 2,
    C_LobbyPlayerNumberAssigned = 3,
    C_LobbyGameIsFull = 4,
    S_LobbyPlayerInit = 5,
    C_LobbyPlayerUpdate = 6,
    S_LobbyPlayerUpdate = 7,
    C_LobbyMapUpdate = 8,
    S_LobbyChatMessage = 9,
    C_LobbyChatMessage = 10,
    C_LobbyVersionCheck = 11,
    S_LobbyQueryAllPlanetControl = 12,
    C_BeginGameFromLobby = 13,
    C_LobbyPlanetControlChange = 14,
    S_PlanetControlChangeRequest = 15,
    C_ForceDisconnect = 16,
    C_ReconnectPlayer = 17,
    S_RequestFullSync = 18,
    C_ClearEntireGame = 19,
    C_SyncPlanet = 20,
    C_SyncForegroundObjects = 21,
    C_SyncPlayer = 22,
    C_SyncComplete = 23,
    S_RememberPlayerConnection = 24,
    C_TurnTimer = 25,
    S_TurnStarting = 26,
    C_LobbyReadinessUpdate = 27,
    S_LobbyReadinessUpdate = 28,
    S_ReportPause = 29,
    C_ReportPause = 30,
    S_ChatMessage = 31,
    C_ChatMessage = 32,
    C_LobbyGameOptionsUpdate = 33,
    C_FullSync = 34,
    S_RequestSpeedChange = 35,
    C_Unused = 36,
    C_PingResponse = 37,
    C_PreSync = 38,
    C_GameBeingGeneratedByHost = 40,
    S_LoadProgress = 41,
    C_LoadProgress = 42,
    C_SyncLegacyJournalEntry = 43,
    C_SyncOptions = 44,
    S_LobbyQueryAllData = 45,
    C_SyncJournalEntry = 46,
    C_SyncGalaxyWideStateVariables = 47,
    Unused = 48,
    Unused1 = 49,
    C_SendWorldData = 50,
    S_RequestAbilityUse = 51,
    C_NotifyOfAbilityUse = 52,
    C_NotifyOfNewPlayerAccount = 53,
    C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse = 54,
    C_NotifyOfRefusedLoginDueToVersionMismatch = 55,
    C_NotifyOfRefusedLoginDueToLackOfRoom = 56,
    C_NotifyOfAdminKick = 57,
    C_NotifyOfRefusedLoginDueToBan = 58,
    C_NotifyOfRefusedLoginDueToTrialPlayer = 59,
    C_NotifyOfServerHadFatalError = 60,
    C_ReceiveRequestForCustomerID = 61,
    S_ReceiveCustomerID = 62,
    C_NotifyOfRefusedLoginDueToSameProfileNameAsHost = 63,
    C_NotifyOfAdminKickDueToSomeoneElseConnectingWithSameName = 64,
    C_Heartbeat = 65,
    S_Heartbeat = 66
}
