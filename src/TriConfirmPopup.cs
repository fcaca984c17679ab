/*
 * Shows a blocking confirmation with three choices: confirm, a caller-labelled special action, and
 * cancel, each mapped to its own callback. Show stores the header, wrapped text, button labels and
 * callbacks, then lays the content out again. Every frame, SubclassPreRender centres the window,
 * clears any active textbox, caps the text area's height and lines the three buttons up beneath
 * it. Each click handler hides the popup before calling back. A guard on the visible flag lets
 * only the first response in a showing count. Keyboard confirm and cancel go to the same handlers
 * through a two-button navigation map.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime;

using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class TriConfirmPopup : AbstractZenmevelWindow
{
  public static TriConfirmPopup Instance = new TriConfirmPopup();

  ZenmevelButtonTextlineSet label;
  ZenmevelButton btnConfirm;
  ZenmevelButton btnSpecialAction;
  ZenmevelButton btnCancel;
  public const int POPUP_WIDTH = 850;
  public string Content = "";

  private ZenmevelButtonClickDelegate ConfirmClickedDelegate = null;
  private ZenmevelButtonClickDelegate SpecialActionClickedDelegate = null;
  private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

  /// <summary>
  /// Filled in Show with every other window visible at that moment, and emptied when a new game
  /// starts.
  /// </summary>
  private List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new List<AbstractZenmevelWindow>();

  TriConfirmPopup() : base()
  {
    this.IsPopupAndShouldPreventOtherInput = true;
    this.IsPaletteStyleWindow = true;
    this.IsInterruptWindow = true;
    this.ShouldDrawUnderlyingBox = true;
    this.AllowsKeyboardNavigation = true;

    this.DrawLayer = DrawLayer.GUI_ConfirmPopups;
	this.OverrideBackgroundStyle = Game.defPanelDark;
  }
  protected override void SubclassReinitializeForNewGame()
  {
    this.Content = "";

    this.windowsVisibleOnLastShow.Clear();
  }
  protected override void SubclassInit()
  {
    // A scrollable set of text lines holds the message, so long text scrolls instead of stretching
    // the window.
    this.label = this.AddButtonTextlineSet(850, 20, null, null);
    this.label.childBounds.y = 40f;
    this.label.CenterTextHorizontally = false;
    this.BeginRow();
    this.btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), HandleCancelClick);
    // This label is a placeholder; Show always replaces it with the caller's text.
    this.btnSpecialAction = AddButton(200, 26, Language.Current.GetValue("Cancel"), HandleSpecialActionClick);
    this.btnConfirm = AddButton(200, 26, Language.Current.GetValue("OK"), HandleConfirmClick);
    this.EndRow();
    this.SetFromControls();
    this.CenterWindow();
  }
  protected override void SubclassPreShow()
  {
    label.childBounds.x = 20f;
    label.childBounds.y = 20f;
    // Old lines and scroll position are dropped before the new Content is wrapped to 850 pixels as
    // separate lines.
    label.ClearItems();
    label.ResetScrollPosition();
    label.AddAndWrapTextAsIndependentItems(this.Content, 850f, BitmapFontType.ZektonWhiteBoldForParagraphs, 14f);

    // The navigation map is rebuilt on each show so it refers to the current buttons.
    this.KeyboardNavigationMap = GetKeyboardNavigationMap();
  }
  protected override bool SubclassPreRender()
  {
    CenterWindow();

    // Dropping the active textbox keeps typed keys from reaching windows behind this blocking
    // popup.
    if ( ZenmevelGUIManager.Instance.ActiveTextbox != null )
      ZenmevelGUIManager.Instance.ActiveTextbox = null;

    // The text area grows with its content but stops 150 pixels short of the screen height; on a
    // 1080-high screen it tops out at 930.
    float totalHeight = label.LastMaxInnerY;
    if ( totalHeight > Game.Instance.ActualHeight - 150 )
      totalHeight = Game.Instance.ActualHeight - 150;

    label.SetHeight(totalHeight);

    btnConfirm.childBounds.y = label.childBounds.yMax + 10f;
    btnSpecialAction.childBounds.y = label.childBounds.yMax + 10f;
    btnCancel.childBounds.y = btnConfirm.childBounds.y;

    btnCancel.childBounds.x = ((850f - btnCancel.childBounds.width) - btnSpecialAction.childBounds.width - btnConfirm.childBounds.width - 20f) / 2.0f;
    btnSpecialAction.childBounds.x = btnCancel.childBounds.xMax + 10f;
    btnConfirm.childBounds.x = btnSpecialAction.childBounds.xMax + 10f;

    // These three lines set the final positions, centring the row in the window's width. With
    // 200-wide buttons and a 1000-wide window, Cancel sits at (1000-600-20)/2=190, the special
    // action at 400 and Confirm at 610.
    btnCancel.childBounds.x = ((Bounds.width - btnCancel.childBounds.width) - btnSpecialAction.childBounds.width - btnConfirm.childBounds.width - 20f) / 2.0f;
    btnSpecialAction.childBounds.x = btnCancel.childBounds.xMax + 10f;
    btnConfirm.childBounds.x = btnSpecialAction.childBounds.xMax + 10f;

    SetFromControls(20, 20, true);

    return base.SubclassPreRender();
  }

  public void Show(string Header, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate, ZenmevelButtonClickDelegate SpecialActionClickedDelegate, string SpecialActionButtonContent)
  {
    this.Show(Header, Content, ConfirmClickedDelegate, CancelClickedDelegate, SpecialActionClickedDelegate, null, null, SpecialActionButtonContent);
  }

  /// <summary>
  /// A null custom label falls back to the localized OK or Cancel text; the special-action label is
  /// always taken from the caller.
  /// </summary>
  public void Show(string Header, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate, ZenmevelButtonClickDelegate SpecialActionClickedDelegate, string CustomConfirmButtonContent, string CustomCancelButtonContent, string SpecialActionButtonContent)
  {
    // While the popup is showing, a new request is ignored, so the pending question and its
    // callbacks are not replaced.
    if ( this.ShouldBeDrawnNextGUIFrame ) return;

    this.ToolbarText = Header;

    // The buttons used below are created in SubclassInit, so the window is initialized first.
    if ( !this.HasInitialized )
      this.PreShow();

    this.windowsVisibleOnLastShow.Clear();
    foreach ( AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows )
      if ( window.ShouldBeDrawnNextGUIFrame && window != this )
        this.windowsVisibleOnLastShow.Add(window);

    this.Content = Content;
    this.ConfirmClickedDelegate = ConfirmClickedDelegate;
    this.SpecialActionClickedDelegate = SpecialActionClickedDelegate;
    this.CancelClickedDelegate = CancelClickedDelegate;

    if (CustomConfirmButtonContent == null)
      this.btnConfirm.SetText(Language.Current.GetValue("OK"));
    else
      this.btnConfirm.SetText(CustomConfirmButtonContent);

    if ( CustomCancelButtonContent == null)
      this.btnCancel.SetText(Language.Current.GetValue("Cancel"));
    else
      this.btnCancel.SetText(CustomCancelButtonContent);

    this.btnSpecialAction.SetText(SpecialActionButtonContent);

    this.ShouldBeDrawnNextGUIFrame = true;

    // Layout runs again because Content changed after PreShow; without this, the label would keep
    // the previous message.
    if ( this.HasInitialized )
      this.SubclassPreShow();
  }

  public void HandleConfirmClick(bool WasRightClick)
  {
    // Once hidden, any later click or key press in the same frame is ignored, so only one callback
    // fires for each showing.
    if ( !this.ShouldBeDrawnNextGUIFrame )
      return;

    // The popup hides before the callback runs, so the callback may show it again.
    this.ShouldBeDrawnNextGUIFrame = false;

    if ( this.ConfirmClickedDelegate != null )
      this.ConfirmClickedDelegate(WasRightClick);
  }

  public void HandleSpecialActionClick(bool WasRightClick)
  {
    if ( !this.ShouldBeDrawnNextGUIFrame )
      return;

    // Like confirm, the popup is hidden before the callback so the callback can show it again.
    this.ShouldBeDrawnNextGUIFrame = false;

    if (this.SpecialActionClickedDelegate != null)
      this.SpecialActionClickedDelegate(WasRightClick);
  }

  public void HandleCancelClick(bool WasRightClick)
  {
    if ( !this.ShouldBeDrawnNextGUIFrame )
      return;

    // Hiding first lets the cancel callback open the popup again with a new question.
    this.ShouldBeDrawnNextGUIFrame = false;

    if (this.CancelClickedDelegate != null)
      this.CancelClickedDelegate(WasRightClick);
  }

  /// <summary>
  /// Only Confirm and Cancel are added, so the special action can be reached by mouse only.
  /// </summary>
  private WindowKeyNavigationMap GetKeyboardNavigationMap()
  {
    WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();

    map.AddControl(this.btnConfirm, 0, 0, 1, 1, false);
    map.AddControl(this.btnCancel, 0, 1, 1, 1, true);

    return map;
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    switch (Bind)
    {
      default:
        // Binds not handled here return false and are left to other handlers.
        return false;

      // With no control selected, confirm is chosen; with any selected control other than
      // btnConfirm, cancel is chosen.
      case KeyBind.Ingame_ConfirmOrAction:
        AbstractZenmevelControl curControl = this.KeyboardNavigationMap.GetCurrentControl();
        if (curControl == null)
          this.HandleConfirmClick(false);
        else
        {
          if (curControl == this.btnConfirm)
            this.HandleConfirmClick(false);
          else
            this.HandleCancelClick(false);
        }
        return true;

      case KeyBind.Cancel:
        this.HandleCancelClick(false);
        return true;
    }
  }

}
