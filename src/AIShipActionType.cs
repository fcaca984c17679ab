/// <summary>
/// The static templates loop from DoNothing to Length; slots before DoNothing stay null.
/// </summary>
public enum AIShipActionType
{
    None,
    DoNothing,
    UseSystem,
    Length
}
