/// <summary>
/// The groups of combat sides an allegiance rule applies to.
/// </summary>
public enum AllegianceRuleGroup
{
    PLAYER_SIDE,
    FIRST_AI_SIDE,
    SECOND_AI_SIDE,
    FIRST_AI_SIDE_AND_ALLIES,
    SECOND_AI_SIDE_AND_ALLIES,
    AI_SIDES_BEYOND_THE_FIRST,
    ENEMIES_OF_FIRST_AI_SIDE,
    ALL_AI_SIDES
}
