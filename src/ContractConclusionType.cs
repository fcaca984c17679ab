/// <summary>
/// NotConcluded means the contract or combat is still running.
/// </summary>
public enum ContractConclusionType
{
    NotConcluded,
    Won,
    Lost,
    OverButInconclusive
}
