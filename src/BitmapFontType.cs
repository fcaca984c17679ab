/// <summary>
/// The sprite fonts text is drawn with (unlike FontType, which picks a Unity GUIStyle). None is 0,
/// the value of an unset field, and draws nothing. Length is the count.
/// </summary>
public enum BitmapFontType
{
    None,
    EarthADGradient,
    EarthADGradientColored,
    EarthADNormal,
    EarthADSmallCaps,
    GameFontWhite20_WithBlackDropShadow,
    GameFontWhite24_WithBlackDropShadow,
    SommetBlackTinyPlain,
    UnispaceColoredSmall,
    UnispaceGlow,
    UnispaceGlowGreen,
    UnispaceGlowOrange,
    UnispaceGlowPurple,
    UnispaceGlowRed,
    UnispaceShadow,
    UnispaceTabHeader,
    UnispaceWhite,
    ZektonWhiteBold,
    ZektonWhiteBoldForParagraphs,
    ZektonWhiteBoldForParagraphsTight,
    ZektonWhiteSmall,
    Length
}
