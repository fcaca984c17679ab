/// <summary>
/// Kinds of multi-stage process: None (0) and GameInit (1).
/// </summary>
public enum MultiStageProcessType
{
    None,
    GameInit,
}
