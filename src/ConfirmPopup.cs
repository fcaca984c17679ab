/*
 * Implements a single shared modal confirmation popup with wrapped text, Cancel and OK buttons,
 * and an optional third button that confirms and also remembers an opt-out. Callers pass text and
 * delegates to Show, which stores them; HandleConfirmClick or HandleCancelClick runs the matching
 * delegate and then hides the popup. If the given opt-out is already set, Show skips the popup and
 * calls the confirm delegate straight away. SubclassPreShow rewraps the text and rebuilds the
 * keyboard map, and SubclassPreRender lays out the buttons beneath the text on every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfirmPopup : AbstractZenmevelWindow
{
    public static ConfirmPopup Instance = new ConfirmPopup();

    private ZenmevelButtonTextlineSet label;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;
    private ZenmevelButton btnConfirmAndOptOut;

    public const int POPUP_WIDTH = 610;
    public string Content = "";
    /// <summary>
    /// None means no opt-out button; any other value indexes the opt-out status arrays.
    /// </summary>
    private OptOutType OptOutType = OptOutType.None;
    private ZenmevelButtonClickDelegate ConfirmClickedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;
    /// <summary>
    /// Filled in Show with every other window visible at that moment; cleared there and on a new
    /// game.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new List<AbstractZenmevelWindow>();

    private ConfirmPopup()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.AllowsKeyboardNavigation = true;
        this.DrawLayer = global::DrawLayer.GUI_ConfirmPopups;
        this.OverrideBackgroundStyle = Game.defPanelDark;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.Content = "";
        this.windowsVisibleOnLastShow.Clear();
        this.OptOutType = OptOutType.None;
    }

    protected override void SubclassInit()
    {
        // The text itself is added as separate wrapped lines in SubclassPreShow, so each Show can
        // replace it.
        this.label = this.AddButtonTextlineSet(POPUP_WIDTH, 20f, null, null);
        this.label.childBounds.y = 40f;
        this.label.CenterTextHorizontally = false;

        this.BeginRow();
        this.btnCancel = this.AddButton(300, 26, Language.Current.GetValue("Cancel"), new ZenmevelButtonClickDelegate(this.HandleCancelClick));
        this.btnConfirm = this.AddButton(300, 26, Language.Current.GetValue("OK"), new ZenmevelButtonClickDelegate(this.HandleConfirmClick));
        this.EndRow();

        this.btnConfirmAndOptOut = this.AddButton(450, 26, Language.Current.GetValue("OptOutAndOKButton"), new ZenmevelButtonClickDelegate(this.HandleConfirmAndOptOutClick));
        this.SetFromControls();
        this.CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        this.label.childBounds.x = 20f;
        this.label.childBounds.y = 20f;
        this.label.ClearItems();
        this.label.ResetScrollPosition();
        // Lines are wrapped to POPUP_WIDTH, 610 pixels; ClearItems runs first so text from an
        // earlier show does not remain.
        this.label.AddAndWrapTextAsIndependentItems(this.Content, POPUP_WIDTH, BitmapFontType.ZektonWhiteBoldForParagraphs, 14f);
        // The map depends on whether the opt-out button is visible, so it is rebuilt each time the
        // popup is prepared.
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        // Clearing the active textbox stops keystrokes from reaching another window's textbox
        // while the popup is up.
        if (ZenmevelGUIManager.Instance.ActiveTextbox != null)
            ZenmevelGUIManager.Instance.ActiveTextbox = null;

        float maxInnerY = this.label.LastMaxInnerY;
        // Caps the text height at screen height minus 150, e.g. on a 720-high screen, text 900
        // tall is held to 570, leaving room for the buttons.
        if (maxInnerY > Game.Instance.ActualHeight - 150)
            maxInnerY = Game.Instance.ActualHeight - 150;

        this.label.SetHeight(maxInnerY);

        // The buttons sit 10 below the text's bottom edge, with Cancel on the same line as OK.
        this.btnConfirm.childBounds.y = this.label.childBounds.yMax + 10f;
        this.btnCancel.childBounds.y = this.btnConfirm.childBounds.y;

        this.btnCancel.childBounds.x = (POPUP_WIDTH - this.btnCancel.childBounds.width - this.btnConfirm.childBounds.x - 10f) / 2f;
        this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10;

        // The opt-out button is shown and clickable only when an opt-out type was given, and it
        // goes 10 below Cancel.
        this.btnConfirmAndOptOut.IsEnabled = this.btnConfirmAndOptOut.IsVisible = (OptOutType != OptOutType.None);
        if (this.btnConfirmAndOptOut.IsVisible)
        {
            this.btnConfirmAndOptOut.childBounds.y = this.btnCancel.childBounds.yMax + 10f;
            this.btnConfirmAndOptOut.childBounds.x = this.btnCancel.childBounds.x;
        }

        this.btnCancel.childBounds.x = (this.Bounds.width - this.btnCancel.childBounds.width - this.btnConfirm.childBounds.x - 10f) / 2f;
        this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10;

        if (this.btnConfirmAndOptOut.IsVisible)
            this.btnConfirmAndOptOut.childBounds.x = (this.Bounds.width - this.btnConfirmAndOptOut.childBounds.width) / 2f;

        // Refits the window around its controls after they have been moved.
        this.SetFromControls(20, 20, true);

        return base.SubclassPreRender();
    }

    /// <summary>
    /// The shorter overloads pass no opt-out, the default button texts and mouse support kept on.
    /// </summary>
    public void Show(string Header, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate)
    {
        this.Show(Header, Content, OptOutType.None, ConfirmClickedDelegate, CancelClickedDelegate, null, null, false);
    }

    public void Show(string Header, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate, string CustomConfirmButtonContent, string CustomCancelButtonContent)
    {
        this.Show(Header, Content, OptOutType.None, ConfirmClickedDelegate, CancelClickedDelegate, CustomConfirmButtonContent, CustomCancelButtonContent, false);
    }

    public void Show(string Header, string Content, OptOutType OptOutType, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate, string CustomConfirmButtonContent, string CustomCancelButtonContent, bool OmitMouseSupport)
    {
        if (this.ShouldBeDrawnNextGUIFrame == false)
        {
            this.ToolbarText = Header;
            if (this.HasInitialized == false)
            {
                this.PreShow();
            }
            // If the opt-out was already chosen, the confirm delegate runs with false and nothing
            // is shown; otherwise the opt-out is marked in this session's statuses.
            if (OptOutType != OptOutType.None)
            {
                if (World.Instance.GetOptOut(OptOutType))
                {
                    if (ConfirmClickedDelegate != null)
                        ConfirmClickedDelegate(false);
                    return;
                }
                World.Instance.ThisSessionOptOutStatuses[(int)OptOutType] = true;
            }
            this.windowsVisibleOnLastShow.Clear();
            foreach (AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows)
            {
                // The popup skips itself, so the snapshot holds only the windows beneath it.
                if (window.ShouldBeDrawnNextGUIFrame && window != this) this.windowsVisibleOnLastShow.Add(window);
            }
            this.Content = Content;
            this.ConfirmClickedDelegate = ConfirmClickedDelegate;
            this.CancelClickedDelegate = CancelClickedDelegate;
            // Null keeps the localized default text; both button texts are reset on every show, so
            // a custom label does not carry over to the next popup.
            if (CustomConfirmButtonContent == null)
                this.btnConfirm.SetText(Language.Current.GetValue("OK"));
            else
                this.btnConfirm.SetText(CustomConfirmButtonContent);
            if (CustomCancelButtonContent == null)
                this.btnCancel.SetText(Language.Current.GetValue("Cancel"));
            else
                this.btnCancel.SetText(CustomCancelButtonContent);
            this.btnConfirm.OmitMouseSupport = OmitMouseSupport;
            this.btnCancel.OmitMouseSupport = OmitMouseSupport;
            this.btnConfirmAndOptOut.OmitMouseSupport = OmitMouseSupport;
            this.ShouldBeDrawnNextGUIFrame = true;
            this.OptOutType = OptOutType;
            // Prepares the label and keyboard map again using the Content just assigned; on the
            // first call PreShow ran before Content was set.
            if (this.HasInitialized)
            {
                this.SubclassPreShow();
            }
        }
    }

    public void HandleConfirmAndOptOutClick(bool WasRightClick)
    {
        if (this.OptOutType == OptOutType.None)
        {
            this.HandleConfirmClick(WasRightClick);
        }
        else
        {
            // Saves the settings to disk only when the persistent flag actually changes, then
            // confirms as usual.
            if (Game.Instance.GameSettings.OptOutStatuses[(int)this.OptOutType] != true)
            {
                Game.Instance.GameSettings.OptOutStatuses[(int)this.OptOutType] = true;
                Game.Instance.GameSettings.SaveToDisk();
            }
            this.HandleConfirmClick(WasRightClick);
        }
    }

    public void HandleConfirmClick(bool WasRightClick)
    {
        // Ignored once the popup is hidden, so the delegate cannot run twice from a late click or
        // key press.
        if (!ShouldBeDrawnNextGUIFrame)
        {
            return;
        }
        if (ConfirmClickedDelegate != null)
            ConfirmClickedDelegate(WasRightClick);
        ShouldBeDrawnNextGUIFrame = false;
    }

    public void HandleCancelClick(bool WasRightClick)
    {
        if (!ShouldBeDrawnNextGUIFrame)
        {
            return;
        }
        if (CancelClickedDelegate != null)
            CancelClickedDelegate(WasRightClick);
        ShouldBeDrawnNextGUIFrame = false;
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        // Adds OK, Cancel and, when visible, the opt-out button at successive positions 0, 1 and
        // 2.
        WindowKeyNavigationMap Result = WindowKeyNavigationMap.Create();
        Result.AddControl(this.btnConfirm, 0, 0, 1, 1, false);
        Result.AddControl(this.btnCancel, 0, 1, 1, 1, true);
        if (this.btnConfirmAndOptOut.IsVisible)
            Result.AddControl(this.btnConfirmAndOptOut, 0, 2, 1, 1, true);
        return Result;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Ingame_ConfirmOrAction:
                {
                    // With no focused control the confirm key acts as OK; any focused control
                    // other than OK or the opt-out button counts as Cancel.
                    AbstractZenmevelControl control = this.KeyboardNavigationMap.GetCurrentControl();
                    if (control == null)
                        this.HandleConfirmClick(false);
                    else if (control == this.btnConfirm)
                        this.HandleConfirmClick(false);
                    else if (control == this.btnConfirmAndOptOut)
                        this.HandleConfirmAndOptOutClick(false);
                    else this.HandleCancelClick(false);
                    return true;
                }
            // The Cancel key takes the same path as the Cancel button, including its delegate.
            case KeyBind.Cancel:
                this.HandleCancelClick(false);
                return true;
        }

        return false;
    }
}
