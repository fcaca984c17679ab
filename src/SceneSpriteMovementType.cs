/// <summary>
/// Four movement types; STRAIGHT_LINE is 0 and the default, with no Length member.
/// </summary>
public enum SceneSpriteMovementType
{
    STRAIGHT_LINE,
    TRIGONOMETRIC_WAVE_X,
    TRIGONOMETRIC_WAVE_Y,
    TRIGONOMETRIC_WAVE_BOTH
}
