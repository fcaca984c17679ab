/// <summary>
/// Int enum of two unit spaces: screen units at 0, game units at 1.
/// </summary>
public enum DrawIn : int {
    ScreenUnits = 0,
    GameUnits = 1,
}
