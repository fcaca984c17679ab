/*
 * Works like the light text-input popup: a shared prompt with a message, a text box and Cancel/OK
 * buttons that passes the typed text to a callback. Show fills the content and callbacks and
 * ignores requests while visible. SubclassPreShow wraps the message and stacks label, box and
 * buttons, and the OK callback's result decides whether the window closes. Unlike the light
 * version, every frame re-centres the window and makes its text box the active one again, so
 * typing keeps going into it.
 */
using System;
using System.Runtime;

using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class TextboxInputPopupDark : AbstractZenmevelWindow
{
  public static TextboxInputPopupDark Instance = new TextboxInputPopupDark();

  ZenmevelLabel label;
  ZenmevelTextbox txtInput;
  ZenmevelButton btnConfirm;
  ZenmevelButton btnCancel;
  public string Content = "";

  /// <summary>
  /// Returns true to accept the text and close; false leaves the popup open with the text kept.
  /// </summary>
  private ZenmevelProcessStringInputDelegate InputSubmittedDelegate = null;
  private ZenmevelButtonClickDelegate CancelClickedDelegate = null;
  

  TextboxInputPopupDark() : base()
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
    this.btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), TextboxInputPopupDark_Cancel);
    this.btnConfirm = AddButton(200, 26, Language.Current.GetValue("OK"), TextboxInputPopupDark_OK);
    this.EndRow();
    this.SetFromControls();
    this.CenterWindow();
  }
  public void TextboxInputPopupDark_Cancel(bool WasRightClick)
  {
    // The popup is hidden first, so the cancel callback is free to show another window.
    this.ShouldBeDrawnNextGUIFrame = false;
    if ( this.CancelClickedDelegate != null )
      this.CancelClickedDelegate(WasRightClick);
  }
  public void TextboxInputPopupDark_OK(bool WasRightClick)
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
    // Wraps Content to 450 pixels; the wrapped string is what the label shows, and the returned
    // size becomes the label's size.
    ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref content, 450f, BitmapFontType.ZektonWhiteBold, 15f);
    this.label.childBounds.width = (float) size.Width;
    this.label.childBounds.height = (float) size.Height;
    this.label.SetText(content, BitmapFontType.ZektonWhiteBold, 15f);
    this.txtInput.childBounds.y = this.label.childBounds.yMax + 10f;
    this.txtInput.childBounds.x = this.label.childBounds.x;
    this.btnCancel.childBounds.y = this.txtInput.childBounds.yMax + 10f;
    this.btnConfirm.childBounds.y = this.txtInput.childBounds.yMax + 10f;
    // Sizing here gives the width used to centre the box and buttons. A 500-wide window puts the
    // box at x=100, Cancel at 45 and OK at 255.
    this.SetFromControls();
    this.txtInput.childBounds.x = (this.Bounds.width - this.txtInput.childBounds.width) / 2f;
    this.btnCancel.childBounds.x = (((this.Bounds.width - this.btnConfirm.childBounds.width) - this.btnCancel.childBounds.width) - 10f) / 2f;
    this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10f;
  }
  protected override bool SubclassPreRender()
  {
    this.CenterWindow();
    // Reclaims text focus every frame, so another textbox cannot keep keyboard input while this
    // popup is up.
    this.txtInput.SetAsActiveTextbox();
    return base.SubclassPreRender();
  }

  public void Show(string Content, string StartingText, ZenmevelProcessStringInputDelegate InputSubmittedDelegate, ZenmevelButtonClickDelegate CancelDelegate)
  {
    // Ignored while already visible, so an open prompt keeps its original callbacks and text.
    if ( this.ShouldBeDrawnNextGUIFrame ) return;

    // The controls used below are created in SubclassInit, so initialization must come first.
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
    
    this.txtInput.SetFocus();
  }
}
