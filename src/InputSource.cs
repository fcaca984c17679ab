/// <summary>
/// Input device kinds stored as a short: None, Mouse, Keyboard, Gamepad (0 to 3).
/// </summary>
public enum InputSource : short
{
	None,
	Mouse,
	Keyboard,
	Gamepad
}
