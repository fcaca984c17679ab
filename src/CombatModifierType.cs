/// <summary>
/// None is 0 and Length sizes CombatModifierTypeData.Lookup.
/// </summary>
public enum CombatModifierType
{
    None,
    PolarityCorruption,
    SabotageFiringPorts,
    ProtectiveSheath,
    AttractiveDistraction,
    ElectrifyShields,
    SelfRepair,
    Length
}
