/// <summary>
/// None is 0 and Length sizes the per-division arrays; the world saves one flag per value from None
/// to Length.
/// </summary>
public enum ContractDivision
{
    None,
    AssistLocals,
    HinderLocals,
    BlackMarket,
    AssistLocals_HydralOwned_Betrayal,
    HinderLocals_ObscuraOwned_Invasion,
    Length
}
