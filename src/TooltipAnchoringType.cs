/// <summary>
/// None follows the mouse cursor; the others place the tooltip relative to the anchor point.
/// </summary>
public enum TooltipAnchoringType
{
    None,
    Up,
    TopLeftAlign,
    TopRightAlign,
    BottomLeftAlign,
    RightEdgeOfTheScreenCenteredVertically
}
