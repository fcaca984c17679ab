/// <summary>
/// A handler takes one ZenmevelMouseInput and returns a bool to its caller.
/// </summary>
public delegate bool RawGUIMouseEventHandler(ZenmevelMouseInput MouseInput);
