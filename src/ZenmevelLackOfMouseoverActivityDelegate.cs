/// <summary>
/// Called on an input pass in which the mouse is over no item.
/// </summary>
public delegate void ZenmevelLackOfMouseoverActivityDelegate();
