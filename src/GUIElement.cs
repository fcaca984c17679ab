using UnityEngine;

/// <summary>
/// A HUD element of the game screen: an image button placed in unscaled units relative to a side
/// of its owner (the game screen), with a raw mouse handler that runs while the mouse is over it.
/// </summary>
public class GUIElement
{
    public string Name = "";
    public IGameImage Image = null;
    public RawGUIMouseEventHandler MouseHandler = null;

    /// <summary>
    /// The owner the element is positioned in.
    /// </summary>
    public Game AutoSizeTo = null;
    public ZenmevelScreenSide AutoSizeToHSide = ZenmevelScreenSide.Right;
    public ZenmevelScreenSide AutoSizeToVSide = ZenmevelScreenSide.Bottom;
    /// <summary>
    /// True to measure UnscaledX and UnscaledY from the corner the two sides meet at.
    /// </summary>
    public bool AnchorToCorner = false;
    public int UnscaledX = 0;
    public int UnscaledY = 0;
    public int UnscaledBufferX = 0;
    public int UnscaledBufferY = 0;
    public int Width = 0;
    public int Height = 0;

    public Color FillColor = ColorMath.White;
    public Color TextColor = ColorMath.White;
    public float TextSize = 14f;

    /// <summary>
    /// The element's horizontal position, in the same unscaled units as UnscaledX.
    /// </summary>
    public float X
    {
        get { return this.UnscaledX; }
    }

    private GUIElement()
    {
    }

    public static GUIElement Create( Game Owner, string Name, IGameImage Image, RawGUIMouseEventHandler MouseHandler )
    {
        GUIElement element = new GUIElement();
        element.AutoSizeTo = Owner;
        element.Name = Name;
        element.Image = Image;
        element.MouseHandler = MouseHandler;
        if ( Image != null )
        {
            element.Width = Image.SpriteWidth;
            element.Height = Image.SpriteHeight;
        }
        return element;
    }
}
