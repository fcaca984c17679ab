/// <summary>
/// How a deal is carried out once the player starts it, which names the start button
/// ("ContractDealExecutionType_" + value + "_ButtonText"): a dispatch the player stays on, work
/// handed to one of the player's outposts, an immediate result, or a fight.
/// </summary>
public enum ContractDealExecutionType
{
    Dispatch,
    Outsourcing,
    Immediate,
    Combat
}
