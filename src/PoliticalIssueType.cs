/// <summary>
/// Nine issues at 1 to 9, with None at 0. Length is 10, one past the last issue.
/// </summary>
public enum PoliticalIssueType
{
    None = 0,
    ProWar = 1,
    ProTechnologySpread = 2,
    ProTrade = 3,
    ProFederation = 4,
    ProInfrastructure = 5,
    AntiTax = 6,
    AntiCrime = 7,
    ProEnvironment = 8,
    ProHealthcare = 9,
    Length = 10
}
