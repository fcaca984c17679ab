/// <summary>
/// Defense is 0, so a new regent starts on Defense. The priority loops start at Defense; MAX is one
/// past the last priority. CreditsPerArmada sits after the priorities a regent can hold, so loops
/// that stop before it list only those.
/// </summary>
public enum BoarineRegentPriority
{
    Defense,
    Population,
    Economy,
    Infighting,
    SolarUnity,
    CreditsPerArmada,
    MAX
}
