/// <summary>
/// Eight font choices with no None or Length entry, starting at BlackSemiSmall = 0.
/// </summary>
public enum FontType
{
    BlackSemiSmall,
    ChatText,
    LightNormal,
    LightSmall,
    BlackSmall,
    BlackTiny,
    LightNormalNowrap,
    BlackSemiTiny,
}
