/// <summary>
/// Int-backed enum of two control modes: keyboard action at 0, gamepad action at 1.
/// </summary>
public enum ControlMode : int {
    KeyboardAction = 0,
    GamepadAction = 1,
}
