/// <summary>
/// Kinds of federation check: creation, or a join led by another race or by the player.
/// </summary>
public enum FederationCheckKind
{
    Creation,
    JoinByOtherRaceConvincing,
    JoinByPlayerConvincing_Base,
    JoinByPlayerConvincing_Desperation,
    JoinByPlayerInviting_Smug,
}
