/*
 * Builds a value-type bundle of primary text, secondary text, bottom-image and style settings for
 * a GUI element. GetNextFree returns a new instance filled with fixed defaults, and the string
 * overload starts from those defaults and replaces only Text.
 */
using UnityEngine;

/// <summary>
/// MUST BE A STRUCT
/// </summary>
public struct ZenmevelGUIContent
{
  public string Text;
  public Color TextColor;
  public BitmapFontType TextFont;
  public float TextSize;
  public ZenmevelPoint TextOffset;
  public string SecondaryText;
  public Color SecondaryTextColor;
  public float SecondaryTextSize;
  public BitmapFontType SecondaryTextFont;
  public ZenmevelPoint SecondaryTextOffset;
  public IGameImage BottomImage;
  public Color BottomImageDiffuseColor;
  public ZenmevelPoint BottomImageOffset;
  public float BottomImageScale;
  public Sprite9PartMeshDefinition Style;

  public static ZenmevelGUIContent GetNextFree()
  {
    // Every field must be assigned before the return, or C# rejects the use of a partly assigned
    // local struct. A new field left unassigned here will not compile.
    ZenmevelGUIContent ContentToUse;
    ContentToUse.Text = "";
    ContentToUse.TextColor = ColorMath.White;
    ContentToUse.TextFont = BitmapFontType.ZektonWhiteBold;
    ContentToUse.TextSize = 14f;
    ContentToUse.TextOffset = ZenmevelPoint.ZeroZeroPoint;
    // Unlike Text, which defaults to an empty string, SecondaryText defaults to null.
    ContentToUse.SecondaryText = null;
    ContentToUse.SecondaryTextColor = ColorMath.AlmostWhite;
    ContentToUse.SecondaryTextFont = BitmapFontType.ZektonWhiteSmall;
    ContentToUse.SecondaryTextSize = 12f;
    ContentToUse.SecondaryTextOffset = ZenmevelPoint.ZeroZeroPoint;
    ContentToUse.BottomImage = null;
    ContentToUse.BottomImageDiffuseColor = ColorMath.White;
    ContentToUse.BottomImageOffset = ZenmevelPoint.ZeroZeroPoint;
    ContentToUse.BottomImageScale = 1;
    ContentToUse.Style = null;
    return ContentToUse;
  }

  public static ZenmevelGUIContent GetNextFree( string Text )
  {
    // A null Text argument is stored as given.
    ZenmevelGUIContent ContentToUse = GetNextFree();
    ContentToUse.Text = Text;

    return ContentToUse;
  }
}
