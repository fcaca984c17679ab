/// <summary>
/// Raw input settings read from the key bind slots. LeftClickButton shares the slot of the
/// binding that swaps the left and right mouse buttons: while that slot is active, the buttons
/// are swapped.
/// </summary>
public enum RawInputValue
{
    LeftClickButton = (int)KeyBind.SwapLeftAndRightMouseButtons
}
