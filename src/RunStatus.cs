/// <summary>
/// Three run states; GameStart is 0, so an unset RunStatus reads as GameStart.
/// </summary>
public enum RunStatus
{
    GameStart,
    Running,
    Paused,
}
