/*
 * Provides a shared modal-style prompt with a message, a text box and Cancel/OK buttons, handing
 * the typed text to a callback. Show stores the message, starting text and callbacks, and it
 * ignores requests while the popup is already visible. SubclassPreShow wraps the message and
 * stacks the label, text box and button row beneath each other. The OK callback decides whether
 * the popup closes. Every frame the window is re-centred.
 */
using System;
using System.Runtime;

using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class TextboxInputPopup : AbstractZenmevelWindow
{
  public static TextboxInputPopup Instance = new TextboxInputPopup();

  ZenmevelLabel label;
  ZenmevelTextbox txtInput;
  ZenmevelButton btnConfirm;
  ZenmevelButton btnCancel;
  /// <summary>
  /// Message shown above the text box; it is word-wrapped in SubclassPreShow.
  /// </summary>
  public string Content = "";

  /// <summary>
  /// Returns true when the text is accepted, which closes the popup; false keeps it open for
  /// another try.
  /// </summary>
  private ZenmevelProcessStringInputDelegate InputSubmittedDelegate = null;
  private ZenmevelButtonClickDelegate CancelClickedDelegate = null;
  

  TextboxInputPopup() : base()
  {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;
    this.DrawLayer = DrawLayer.GUI_LesserPopups;
  }
  protected override void SubclassReinitializeForNewGame()
  {
    this.Content = "";
    this.InputSubmittedDelegate = null;
    this.CancelClickedDelegate = null;
  }
  protected override void SubclassInit()
  {
    this.AddLabel(10, 10, this.Content);
    this.label = AddLabel(20, 20, this.Content);
    this.CanBeAutoClosed = false;

    this.AddLabel(10, 10, this.Content);
    this.txtInput = AddTextbox(300, 26, "");
    this.txtInput.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;
    this.BeginRow();
    this.btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), TextboxInputPopup_Cancel);
    this.btnConfirm = AddButton(200, 26, Language.Current.GetValue("OK"), TextboxInputPopup_OK);
    this.EndRow();
    this.SetFromControls();
    this.CenterWindow();
  }
  public void TextboxInputPopup_Cancel(bool WasRightClick)
  {
    // The popup is hidden before the cancel callback runs, so that callback can open another
    // window.
    this.ShouldBeDrawnNextGUIFrame = false;
    if ( this.CancelClickedDelegate != null )
      this.CancelClickedDelegate(WasRightClick);
  }
  public void TextboxInputPopup_OK(bool WasRightClick)
  {
    if ( this.InputSubmittedDelegate != null )
    {
      if ( this.InputSubmittedDelegate(this.txtInput.GetText()) )
        this.ShouldBeDrawnNextGUIFrame = false;
    }
    else
      this.ShouldBeDrawnNextGUIFrame = false;
  }
  protected override void SubclassPreShow()
  {
    string content = this.Content;
    // Wraps the message to 450 pixels in place, so the wrapped text and its measured size both
    // come from this call.
    ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref content, 450f, BitmapFontType.ZektonWhiteBold, 15f);
    this.label.childBounds.width = (float) size.Width;
    this.label.childBounds.height = (float) size.Height;
    this.label.SetText(content, BitmapFontType.ZektonWhiteBold, 15f);
    // The text box goes 10 pixels under the label, and the button row goes 10 pixels under the
    // text box.
    this.txtInput.childBounds.y = this.label.childBounds.yMax + 10f;
    this.txtInput.childBounds.x = this.label.childBounds.x;
    this.btnCancel.childBounds.y = this.txtInput.childBounds.yMax + 10f;
    this.btnConfirm.childBounds.y = this.txtInput.childBounds.yMax + 10f;
    // Sizing the window here gives Bounds.width for the centring below. For example, W=500 puts
    // the 300-wide box at x=100, Cancel at (500-200-200-10)/2=45 and OK at 45+200+10=255.
    this.SetFromControls();
    this.txtInput.childBounds.x = (this.Bounds.width - this.txtInput.childBounds.width) / 2f;
    this.btnCancel.childBounds.x = (((this.Bounds.width - this.btnConfirm.childBounds.width) - this.btnCancel.childBounds.width) - 10f) / 2f;
    this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10f;
  }
  protected override bool SubclassPreRender()
  {
    this.CenterWindow();
    return base.SubclassPreRender();
  }

  public void Show(string Content, string StartingText, ZenmevelProcessStringInputDelegate InputSubmittedDelegate, ZenmevelButtonClickDelegate CancelDelegate)
  {
    // A second request while visible is dropped, not queued, so the first caller's callbacks stay
    // in place.
    if ( this.ShouldBeDrawnNextGUIFrame ) return;

    // txtInput is only assigned in SubclassInit, so the window has to be initialized before
    // SetText is called below.
    if ( !this.HasInitialized )
      this.PreShow();

    this.ShouldBeDrawnNextGUIFrame = true;

    this.Content = Content;
    this.txtInput.SetText(StartingText);
    this.txtInput.SetFocus();
    this.InputSubmittedDelegate = InputSubmittedDelegate;
    this.CancelClickedDelegate = CancelDelegate;
    
    this.txtInput.SetFocus();
    this.SetFocus();
  }
}
