/// <summary>
/// A screen rectangle that takes the mouse outside the GUI windows: while enabled, the raw GUI
/// manager hands it the mouse whenever the cursor is inside ScreenRectangle.
/// </summary>
public class ZenmevelRawGUIActiveScreenZone
{
    public string Name = "";
    /// <summary>
    /// True for zones made anew every frame.
    /// </summary>
    public bool IsThisFrameOnly = false;
    public ZenmevelRectangle ScreenRectangle;
    /// <summary>
    /// Null makes the zone only block the mouse.
    /// </summary>
    public RawGUIMouseEventHandler HandleMouseEventDelegate = null;
    public bool IsEnabled = false;

    private ZenmevelRawGUIActiveScreenZone()
    {
    }

    public static ZenmevelRawGUIActiveScreenZone Create( string Name, bool IsThisFrameOnly )
    {
        ZenmevelRawGUIActiveScreenZone zone = new ZenmevelRawGUIActiveScreenZone();
        zone.Name = Name;
        zone.IsThisFrameOnly = IsThisFrameOnly;
        return zone;
    }

    public void Enable()
    {
        if ( this.IsEnabled )
            return;
        this.IsEnabled = true;
        ZenmevelRawGUIManager.Instance.EnabledZones.Add( this );
    }

    public void Disable()
    {
        if ( !this.IsEnabled )
            return;
        this.IsEnabled = false;
        ZenmevelRawGUIManager.Instance.EnabledZones.Remove( this );
    }
}
