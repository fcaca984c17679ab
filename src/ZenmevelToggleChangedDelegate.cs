/// <summary>
/// Called with the new value of a toggle; returning false refuses the change.
/// </summary>
public delegate bool ZenmevelToggleChangedDelegate( bool NewValue );
