/// <summary>
/// The fixed HUD elements other elements are placed against.
/// </summary>
public static class UIWin
{
    /// <summary>
    /// The advanced node details button at the right end of the bottom row of map toggles.
    /// </summary>
    public static readonly GUIElement AdvancedNodeDetailsButtonElement = CreateAdvancedNodeDetailsButtonElement();

    private static GUIElement CreateAdvancedNodeDetailsButtonElement()
    {
        GUIElement element = GUIElement.Create( Game.Instance, "AdvancedNodeDetailsButton", null, null );
        element.Width = 34;
        element.Height = 34;
        element.AutoSizeToHSide = ZenmevelScreenSide.Right;
        element.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        // Leaves room for the four 34-wide toggles placed to its side, 2 apart.
        element.UnscaledX = 180;
        element.UnscaledBufferX = 2;
        element.UnscaledY = 79;
        element.UnscaledBufferY = 2;
        element.AnchorToCorner = true;
        return element;
    }
}
