/// <summary>
/// Called on each input pass while the mouse is over the control.
/// </summary>
public delegate void ZenmevelControlMouseoverDelegate();
