/// <summary>
/// The point a sprite, line or text block is placed or turned about. Names are parsed from data
/// files (keyframe anchors, cutscene phases), so they must stay as written. Length is not a count
/// here: for lines it means the start point of the line itself.
/// </summary>
public enum AnchorLocation
{
    Center,
    Up,
    Down,
    Left,
    Right,
    UpLeft,
    UpRight,
    DownLeft,
    DownRight,
    CenterLeft,
    CenterRight,
    TopLeft,
    Length
}
