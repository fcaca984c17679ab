/// <summary>
/// Twelve views at 0 to 11 with no None member, so Population is the default. The three AFA_ views
/// sit together at 5 to 7, and Length is 12.
/// </summary>
public enum PopulationGraphWindowDisplayType : int
{
    Population = 0,
    GroundPower = 1,
    Buildings = 2,
    Outposts = 3,
    Planets = 4,
    AFA_All = 5,
    AFA_Demonstrators = 6,
    AFA_Insurgents = 7,
    PersonnelTransports = 8,
    Wars = 9,
    Smugglers = 10,
    EnemySpyProbesAtMyPlanets = 11,
    Length = 12
}
