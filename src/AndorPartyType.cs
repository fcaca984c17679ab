/// <summary>
/// None is 0 and Length is one past the last party; the party loops start at Roboticists. Saved as
/// an int.
/// </summary>
public enum AndorPartyType
{
    None,
    Roboticists,
    Samaritans,
    TradeUnion,
    Technologists,
    Pluralists,
    Federationists,
    Pacifiers,
    Environmentalists,
    Economists,
    Criminologists,
    Pharmacists,
    Peacebrokers,
    Abstainers,
    Length
}
