/// <summary>
/// A click handler held by the GUI manager with its arguments, run once at the end of DrawGUI.
/// </summary>
public abstract class ZenmevelQueuedClickDelegate
{
    public abstract void Execute();
}
