/// <summary>
/// Six stockpile item types plus None at 0; Length, at 7, counts them.
/// </summary>
public enum StockpileItemType
{
    None,
    UncolonizedMoons,
    AntiFederationDemonstrators,
    AntiFederationInsurgents,
    PersonnelTransports,
    InfectedPopulation,
    Smugglers,
    Length
}
