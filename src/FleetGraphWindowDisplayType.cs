/// <summary>
/// Three values a fleet graph window can show; Length, after them, equals 3.
/// </summary>
public enum FleetGraphWindowDisplayType
{
    EffectivePower,
    BasePower,
    ArmadaCount,
    Length
}
