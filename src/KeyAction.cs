/// <summary>
/// Direct-control actions, read from the same 71 key bind slots as KeyBind; each value is the
/// slot of the binding that drives it.
/// </summary>
public enum KeyAction
{
    PanLeft = (int)KeyBind.Ingame_MoveViewportLeft,
    PanRight = (int)KeyBind.Ingame_MoveViewportRight,
    PanDown = (int)KeyBind.Ingame_MoveViewportDown,
    PanUp = (int)KeyBind.Ingame_MoveViewportUp,
    HoldKeyToZoomFaster = (int)KeyBind.ZoomAtDoubleSpeed,
    ToggleFreezePositionsOnScreen = (int)KeyBind.StartStopPerFrameDebugger
}
