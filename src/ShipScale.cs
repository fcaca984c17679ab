/// <summary>
/// Small is 0 and is the default. Length is 7; new scales belong before it.
/// </summary>
public enum ShipScale
{
    Small,
    Medium,
    Large,
    Giant,
    Unique,
    Boss,
    DiplomacyStructure,
    Length
}
