/*
 * Presents a plain string as a bleat that has no icon and never goes out of date, measured by the
 * GUI manager's renderer in one font at size 17. The wrapped text (at width 740), the unwrapped
 * width and the wrapped height are each computed on first request and then cached, with null or -1
 * meaning not yet computed. GetWrappedHeight measures the wrapped text, so it fills that cache as
 * well.
 */
using UnityEngine;

public class TextOnlyBleat : IBleat {
  /// <summary>
  /// Set Text before the first text or size request, because the cached values are never recomputed
  /// afterwards.
  /// </summary>
  public string Text;
  public float SolarMonth;

  private string savedWrappedText = null;
  private int savedWidth = -1;
  private int savedHeight = -1;

  private TextOnlyBleat() { }

  public static TextOnlyBleat Create( string Text ) {
    TextOnlyBleat a = new TextOnlyBleat();
    a.Text = Text;
    return a;
  }

  public GameImage GetIcon() {
    return null;
  }
  public bool GetIsOutOfDate() {
    return false;
  }
  public string GetUnwrappedText() {
    return this.Text;
  }
  public string GetWrappedText() {
    if ( this.savedWrappedText == null ) {
      savedWrappedText = this.GetUnwrappedText();
      ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer(ref savedWrappedText, BitmapFontType.EarthADNormal, 17f, 740);
    }
    return this.savedWrappedText;
  }

  public int GetUnwrappedWidthForTicker() {
    if ( savedWidth == -1 ) {
      string text = this.GetUnwrappedText();
      ZenmevelSize Size = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(text, BitmapFontType.EarthADNormal, 17f);
      savedWidth = Size.Width;
    }
    return savedWidth;
  }
  public int GetWrappedHeight() {
    if ( savedHeight == -1 ) {
      string text = this.GetWrappedText();
      ZenmevelSize Size = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(text, BitmapFontType.EarthADNormal, 17f);
      savedHeight = Size.Height;
    }
    return savedHeight;
  }
}
