/// <summary>
/// The conditional results are resolved to ALLIED, NEUTRAL or HOSTILE from the relations between
/// the sides.
/// </summary>
public enum AllegianceRuleResult
{
    ALLIED,
    NEUTRAL,
    HOSTILE,
    ALLIED_IF_RELATIONS_AT_LEAST_25_NEUTRAL_OTHERWISE,
    NEUTRAL_IF_RELATIONS_AT_LEAST_ZERO_HOSTILE_OTHERWISE,
    NEUTRAL_IF_RELATIONS_AT_LEAST_25_HOSTILE_OTHERWISE
}
