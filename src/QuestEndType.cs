/// <summary>
/// Four end kinds; Failed is 0, so a default value reads as Failed.
/// </summary>
public enum QuestEndType
{
    Failed = 0,
    Expired = 1,
    OptionNotChosen = 2,
    Rejected = 3
}
