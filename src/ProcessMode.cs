/// <summary>
/// Two modes; SinglePlayerOrMultiplayerHost is 0 and therefore the default value.
/// </summary>
public enum ProcessMode
{
    SinglePlayerOrMultiplayerHost = 0,
    MultiplayerClient = 1
}
