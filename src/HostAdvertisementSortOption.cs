/*
 * Keys for sorting hosted-game advertisements, with None first; Length equals 8.
 */
using UnityEngine;

public enum HostAdvertisementSortOption
{
    None,
    ServerName,
    NumberOfConnectedPlayers,
    NumberOfPlayerAccounts,
    WorldLevel,
    TurnNumber,
    GameVersion,
    ActionDifficulty,
    Length
}
