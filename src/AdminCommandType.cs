/// <summary>
/// The chat command text is matched against these names, so they keep the command spelling. Count
/// is one past the last command.
/// </summary>
public enum AdminCommandType
{
    None,
    kick_player,
    reset_all_achievements,
    Count
}
