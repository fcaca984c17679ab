/// <summary>
/// None is 0 and Length sizes ConductTypeData.Lookup; the data loop starts at ObserverMode. Saved
/// as an int.
/// </summary>
public enum ConductType
{
    None,
    ObserverMode,
    AllGameMechanicsOnFromStart,
    SkipIntroStory,
    Permadeath,
    ExtraDangerousAlliances,
    DisableRCITrends,
    DisableRCICompletely,
    IndependentBetrayalMinions,
    Length
}
