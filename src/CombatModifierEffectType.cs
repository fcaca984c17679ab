/// <summary>
/// The effect each CombatModifierType has while it is active in a combat.
/// </summary>
public enum CombatModifierEffectType
{
    PolarityCorruption,
    SabotageFiringPorts,
    ProtectiveSheath,
    AttractiveDistraction,
    ElectrifyShields,
    SelfRepair
}
