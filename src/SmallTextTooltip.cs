/*
 * Shows a single-line text tooltip as a shared instance that stays visible only while something
 * keeps asking for it. Each call to ShowDataFor with text rebuilds the window as one autosized
 * label, sizes the window and places it. SubclassPreRender then re-sizes and re-places it every
 * frame, and SubclassPostRender clears the visibility flag after each draw. Placement follows a
 * button or label given in the public align fields and is pushed back inside the screen edges.
 * With neither set, the window goes to the bottom-left.
 */
using System;
using System.Runtime;

using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class SmallTextTooltip : AbstractZenmevelWindow
{
  /// <summary>
  /// A single shared tooltip; every caller writes into this one object.
  /// </summary>
  public static SmallTextTooltip Instance = new SmallTextTooltip();

  public const float STARTING_FADE_IN_AMOUNT = 1f;

  public const int MAIN_WIDTH = 650;
  public const int EXTENDED_WIDTH = 700;

  static readonly ZenmevelCharacterDoubleBuffer entityMissionEffectsBuffer = new ZenmevelCharacterDoubleBuffer();

  ZenmevelLabel parentTextLabel = null;

  public const float WAIT_TIME = 0f;
  
  public string ParentString = "";
  public ZenmevelLabel LabelToAlignTo = null;
  public ZenmevelButton ButtonToAlignTo = null;
  
  public AnchorLocation ButtonAnchorType = AnchorLocation.Center;
  
  //-------
  SmallTextTooltip() : base()
  {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;
    this.DrawLayer = DrawLayer.GUI_TooltipSpecial;

    this.CanBeAutoClosed = false;

    // Mouse input is switched off below so the tooltip never takes clicks or hover from the
    // controls it describes.
    this.OverrideBackgroundStyle = Game.defPanelTextDarker;
    this.ToolbarTextCharacterSize = 14f;
    this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
    this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
 
    this.CanReceiveMouseInput = false;

    this.FadeInSpeed = 3f;
    this.OverrideBackgroundStyle = Game.defPanelTextDarker;
  }
  protected override void SubclassReinitializeForNewGame()
  {
    this.ParentString = "";
    this.ButtonToAlignTo = null;
    this.LabelToAlignTo = null;

    // Each new game starts the tooltip fully faded in.
    this.FadeInAmount = SmallTextTooltip.STARTING_FADE_IN_AMOUNT;
  }
  protected override void SubclassInit()
  {
  }
  
  
  /// <summary>
  /// Clears both align targets, so DoWindowPlacement falls to the bottom-left branch unless a
  /// caller sets one again before the next render.
  /// </summary>
  public void ShowDataFor(string ParentString)
  {
    this.LabelToAlignTo = null;
    this.ButtonToAlignTo = null;
    
    this.ShowDataFor(ParentString, AnchorLocation.DownRight);
  }
  private void ShowDataFor(string ParentString, AnchorLocation ButtonAnchorType)
  {
    // When the HUD is hidden, the GUI-toggle bind is active, or the mouse is outside the game
    // window, this returns without touching the visible flag.
    if ( !Game.Instance.ShowGameHUD || Game.Instance.ActiveKeyBinds[(int)KeyBind.ToggleGUI] != 0 ) return;
    if (!ZenmevelMouseInput.Instance.InsideGameWindow) return;

    this.ShouldBeDrawnNextGUIFrame = true;

    // An empty string hides the tooltip for the next frame instead of drawing an empty box.
    if (ParentString == "")
    {
      this.ShouldBeDrawnNextGUIFrame = false;
    }
    else
    {
      this.ParentString = ParentString;
      this.ButtonAnchorType = ButtonAnchorType;

      // The content is rebuilt from scratch, so the old label is dropped before the new text is
      // added.
      this.ClearAndResetWindowContent();
      this.parentTextLabel = AddAutosizedOneLineLabel(26, this.ParentString, BitmapFontType.ZektonWhiteBold, 15f);
      // Sizing must come before placement, because the edge clamps below read the window's width
      // and height.
      this.SetFromControls();
      this.DoWindowPlacement();
    }
  }
  /// <summary>
  /// Puts the window 12 pixels (6f + 6) past the anchor's edge; a button at x=100 with yMax=300 and
  /// anchor Down gives (100, 312). Anchor values without a case leave the position as it was.
  /// </summary>
  public void DoWindowPlacement()
  {
    if (this.ButtonToAlignTo != null)
    {
      switch (ButtonAnchorType)
      {
        case AnchorLocation.Down:
          this.SetX(Mathf.RoundToInt(this.ButtonToAlignTo.lastAdjustedScreenBounds.x));
          this.SetY(Mathf.RoundToInt(this.ButtonToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6));
          break;
        case AnchorLocation.Right:
          this.SetX(Mathf.RoundToInt(this.ButtonToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6));
          this.SetY(Mathf.RoundToInt(this.ButtonToAlignTo.lastAdjustedScreenBounds.y));
          break;
        case AnchorLocation.DownRight:
          this.SetX(Mathf.RoundToInt(this.ButtonToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6));
          this.SetY(Mathf.RoundToInt(this.ButtonToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6));
          break;
      }
      // Pulls the window back inside the right and bottom edges with a 6-pixel margin; on a
      // 1920-wide screen a 250-wide window gets x = 1920 - 250 - 6 = 1664.
      if (this.windowBoxBounds.xMax > Game.Instance.ActualWidth) this.SetX(Game.Instance.ActualWidth - (Mathf.RoundToInt(this.windowBoxBounds.width)) - 6);
      if (this.windowBoxBounds.yMax > Game.Instance.ActualHeight) this.SetY(Game.Instance.ActualHeight - (Mathf.RoundToInt(this.windowBoxBounds.height)) - 6);
    }
    else if (this.LabelToAlignTo != null)
    {
      switch (ButtonAnchorType)
      {
        case AnchorLocation.Down:
          this.SetX(Mathf.RoundToInt(this.LabelToAlignTo.lastAdjustedScreenBounds.x));
          this.SetY(Mathf.RoundToInt(this.LabelToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6));
          break;
        case AnchorLocation.Right:
          this.SetX(Mathf.RoundToInt(this.LabelToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6));
          this.SetY(Mathf.RoundToInt(this.LabelToAlignTo.lastAdjustedScreenBounds.y));
          break;
        case AnchorLocation.DownRight:
          this.SetX(Mathf.RoundToInt(this.LabelToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6));
          this.SetY(Mathf.RoundToInt(this.LabelToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6));
          break;
      }
      if (this.windowBoxBounds.xMax > Game.Instance.ActualWidth) this.SetX(Game.Instance.ActualWidth-(Mathf.RoundToInt(this.windowBoxBounds.width))-6);
      if (this.windowBoxBounds.yMax > Game.Instance.ActualHeight) this.SetY(Game.Instance.ActualHeight-(Mathf.RoundToInt(this.windowBoxBounds.height))-6);
    }
    else
    {
      this.CenterBottomLeftWindow(10, 10);
    }
  }
  /// <summary>
  /// Runs every frame, so the size and position follow the anchor when it moves or resizes.
  /// </summary>
  protected override bool SubclassPreRender()
  {
    this.SetFromControls();
    this.DoWindowPlacement();

    return true;
  }
  public override void SubclassUpdateNonSim(bool ShouldBeDrawnNextGUIFrame)
  {
  }
  /// <summary>
  /// The flag is cleared after every draw, so the tooltip disappears unless ShowDataFor is called
  /// again before the next frame.
  /// </summary>
  protected override void SubclassPostRender()
  {
    this.ShouldBeDrawnNextGUIFrame = false;
  }
}
