/// <summary>
/// While enabled, gets the next mouse-up that no raw zone used.
/// </summary>
public class ZenmevelRawGUINextMouseUpListener
{
    public RawGUIMouseEventHandler Delegate = null;
    public bool IsEnabled = false;

    public void Enable()
    {
        if ( this.IsEnabled )
            return;
        this.IsEnabled = true;
        ZenmevelRawGUIManager.Instance.EnabledMouseUpListeners.Add( this );
    }

    public void Disable()
    {
        if ( !this.IsEnabled )
            return;
        this.IsEnabled = false;
        ZenmevelRawGUIManager.Instance.EnabledMouseUpListeners.Remove( this );
    }
}
