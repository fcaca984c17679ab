/// <summary>
/// Two statistics scopes; PerInstallation is 0 and the default, and PerWorld is 1.
/// </summary>
public enum StatisticsSetType
{
    PerInstallation,
    PerWorld
}
