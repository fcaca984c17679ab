using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the enabled raw screen zones and mouse-up listeners and hands them the mouse. Zones and
/// listeners add and remove themselves through Enable and Disable.
/// </summary>
public class ZenmevelRawGUIManager
{
    public static readonly ZenmevelRawGUIManager Instance = new ZenmevelRawGUIManager();

    /// <summary>
    /// Draws the outline and name of every enabled zone.
    /// </summary>
    public bool DebugDisplayOn = false;

    public readonly List<ZenmevelRawGUIActiveScreenZone> EnabledZones = new List<ZenmevelRawGUIActiveScreenZone>();
    public readonly List<ZenmevelRawGUINextMouseUpListener> EnabledMouseUpListeners = new List<ZenmevelRawGUINextMouseUpListener>();

    private ZenmevelRawGUIManager()
    {
    }

    public void ReinitializeForNewGame()
    {
        for ( int i = 0; i < this.EnabledZones.Count; i++ )
            this.EnabledZones[i].IsEnabled = false;
        this.EnabledZones.Clear();
        for ( int i = 0; i < this.EnabledMouseUpListeners.Count; i++ )
            this.EnabledMouseUpListeners[i].IsEnabled = false;
        this.EnabledMouseUpListeners.Clear();
    }

    /// <summary>
    /// Offers the mouse to the zones under it, earliest enabled first (a zone added after the
    /// buttons only blocks what lies beneath them); true when one used it. A zone without a
    /// handler only blocks, and counts as having used it. Zones under a GUI window get nothing.
    /// </summary>
    public bool LetZonesProcessMouseInput( ZenmevelMouseInput MouseInput )
    {
        if ( !MouseInput.InsideGameWindow || MouseInput.WindowIAmInside != null )
            return false;
        ZenmevelRawGUIActiveScreenZone zone;
        for ( int i = 0; i < this.EnabledZones.Count; i++ )
        {
            zone = this.EnabledZones[i];
            if ( !zone.ScreenRectangle.ContainsPoint( MouseInput.ScreenPoint ) )
                continue;
            if ( zone.HandleMouseEventDelegate == null )
                return true;
            if ( zone.HandleMouseEventDelegate( MouseInput ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Gives a mouse-up to the enabled listeners in the order they were enabled; true when one
    /// used it.
    /// </summary>
    public bool LetNextMouseUpListenersProcessMouseUp( ZenmevelMouseInput MouseInput )
    {
        ZenmevelRawGUINextMouseUpListener listener;
        for ( int i = 0; i < this.EnabledMouseUpListeners.Count; i++ )
        {
            listener = this.EnabledMouseUpListeners[i];
            if ( listener.Delegate != null && listener.Delegate( MouseInput ) )
                return true;
        }
        return false;
    }

    public void DrawAllEnabledScreenZones( UnityRenderer R )
    {
        ZenmevelRawGUIActiveScreenZone zone;
        for ( int i = 0; i < this.EnabledZones.Count; i++ )
        {
            zone = this.EnabledZones[i];
            R.DrawRect( zone.ScreenRectangle, ZenmevelLineType.Normal, 1f, ColorMath.Yellow, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipWindows );
            R.DrawSpriteText( zone.Name, zone.ScreenRectangle.X + 2, zone.ScreenRectangle.Y + 2, 10f, ColorMath.Yellow, BitmapFontType.ZektonWhiteSmall, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipWindows );
        }
    }
}
