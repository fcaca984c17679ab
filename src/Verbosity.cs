/// <summary>
/// How loudly ZenmevelDebugging reports a message: Silent only logs it, Displayed also shows it
/// in the in-game message list, ShowAsError logs it as an error and shows it in red.
/// </summary>
public enum Verbosity
{
    Silent,
    Displayed,
    ShowAsError
}
