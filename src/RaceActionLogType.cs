/// <summary>
/// OnBeginAndEnd is 3, which numerically equals OnBegin | OnEnd, though no Flags attribute is
/// present.
/// </summary>
public enum RaceActionLogType
{
    Unknown = 0,
    OnBegin = 1,
    OnEnd = 2,
    OnBeginAndEnd = 3,
    PassiveLoggedOnly = 4
}
