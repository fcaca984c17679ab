/*
 * Shows a modal message with an OK button and, when an opt-out type is given, a second button that
 * saves the opt-out before closing. Show first closes any popup already up, then stores the
 * caption, text and an optional OK callback and lays the text out. SubclassPreRender sizes the
 * text area and centres the buttons each frame. Closing can chain to one queued follow-up message
 * held in the NextToShowOnClose_ fields, and the Cancel key acts like clicking whichever button
 * has keyboard focus.
 */
using UnityEngine;

public class Popup : AbstractZenmevelWindow {
#region Fields
    public const int POPUP_WIDTH = 600;
    public static Popup Instance = new Popup();
    private string content = "";
    private ZenmevelButtonTextlineSet label;
    private ZenmevelButton btnOK;
    private ZenmevelButton btnOKAndOptOut;
    public bool ShouldApplyDoNotWorryConditions = false;
    private OptOutType OptOutType = OptOutType.None;
    private ZenmevelButtonClickDelegate OkClickedDelegate = null;
    /// <summary>
    /// Set by an OK callback to keep the popup open; HandleOKClick resets it to false before each
    /// callback.
    /// </summary>
    public bool SuppressAutoCloseFromClick;
    /// <summary>
    /// Follow-up popup shown by Close(true) when this header is not empty; all three fields are
    /// cleared once it has shown.
    /// </summary>
    public string NextToShowOnClose_Header = "";
    public string NextToShowOnClose_Body = "";
    public OptOutType NextToShowOnClose_OptOutType = OptOutType.None;
#endregion
#region Ctors
    private Popup() {
        IsPopupAndShouldPreventOtherInput = true;
        IsPaletteStyleWindow = true;
        IsInterruptWindow = true;
        ShouldDrawUnderlyingBox = true;
        AllowsKeyboardNavigation = true;
        this.DrawLayer = DrawLayer.GUI_MainPopupOnly;
        OverrideBackgroundStyle = Game.defPanelDark;
    }
#endregion
#region Subclass
    protected override void SubclassReinitializeForNewGame() {
        ToolbarText = "";
        content = "";
        ShouldBeDrawnNextGUIFrame = false;
        ShouldApplyDoNotWorryConditions = false;
        OptOutType = OptOutType.None;
    }
    protected override void SubclassInit() {
        label = AddButtonTextlineSet(POPUP_WIDTH, 20, null, null);
        label.childBounds.y = 40;
        label.CenterTextHorizontally = false;
        btnOK = AddButton(200, 30, Language.Current.GetValue("OK"), new ZenmevelButtonClickDelegate(HandleOKClick));
        btnOKAndOptOut = AddButton(100, 30, Language.Current.GetValue("OptOutAndOKButton"), new ZenmevelButtonClickDelegate(HandleOKAndOptOutClick));
        // The width is fitted to the localized label text plus 40.
        btnOKAndOptOut.SetWidth(ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(Language.Current.GetValue("OptOutAndOKButton"), btnOKAndOptOut.FontType, btnOKAndOptOut.CharacterSize).Width + 40);
        SetFromControls();
        CenterWindow();
        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }
    protected override void SubclassPreShow() {
        label.childBounds.x = 20;
        label.childBounds.y = 20;
        label.ClearItems();
        label.ResetScrollPosition();
        label.AddAndWrapTextAsIndependentItems(content, 600, BitmapFontType.ZektonWhiteBoldForParagraphs, 14f);

        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }
    protected override bool SubclassPreRender() {
        CenterWindow();

        if (ZenmevelGUIManager.Instance.ActiveTextbox != null)//no textboxes allowed here
            ZenmevelGUIManager.Instance.ActiveTextbox = null;

        // The text area height is capped at the screen height minus 100, e.g. 980 on a 1080-high
        // screen.
        float height = label.LastMaxInnerY;
        if (height > Game.Instance.ActualHeight-100)
            height = Game.Instance.ActualHeight-100;
        label.SetHeight(height);

        btnOK.childBounds.y = label.childBounds.yMax + 10;
        btnOK.childBounds.x = label.childBounds.x;
        btnOKAndOptOut.IsEnabled = btnOKAndOptOut.IsVisible = this.OptOutType != OptOutType.None;
        if (btnOKAndOptOut.IsVisible) {
            // Both buttons are centred as a pair with a 10 gap, e.g. in a 640-wide window with 200
            // and 150 wide buttons, OK starts at (640 - 200 - 150 - 10) / 2 = 140.
            btnOK.childBounds.x = (Bounds.width - btnOK.childBounds.width - btnOKAndOptOut.childBounds.width - 10) / 2;
            btnOKAndOptOut.childBounds.y = btnOK.childBounds.y;
            btnOKAndOptOut.childBounds.x = btnOK.childBounds.xMax + 10;
        } else
            btnOK.childBounds.x = (Bounds.width - btnOK.childBounds.width) / 2;
        SetFromControls(20, 20, true);//set from controls with a padding of 20 so we can calculate the entire height of the popup correctly
        return base.SubclassPreRender();
    }

    /// <summary>
    /// only call this from the main thread!
    /// </summary>
    public bool Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType) {
        return Show(Caption, Content, ApplyDoNotWorryConditions, OptOutType, null, null, false);
    }
    public bool Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType, ZenmevelButtonClickDelegate OkClickedDelegate) {
        return Show(Caption, Content, ApplyDoNotWorryConditions, OptOutType, OkClickedDelegate, null, false);
    }
    public bool Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType, ZenmevelButtonClickDelegate OkClickedDelegate, string OkButtonText, bool OmitMouseSupport) {
        // Once the player has opted out of this type, Show returns false and shows nothing;
        // otherwise it records that this type was shown this session.
        if (OptOutType != OptOutType.None) {
            if (World.Instance.GetOptOut(OptOutType))
                //if we've already seen this, then just bail out; would be weird to try to repopup them when they have opted out of it!
                return false;

            World.Instance.ThisSessionOptOutStatuses[(int)OptOutType] = true;
        }
        //Pop things back to whatever is under us
        Close(false);//close without doing NextToShowOnClose_*
        if (!HasInitialized)
            PreShow();
        ToolbarText = Caption;
        content = Content;
        this.OkClickedDelegate = OkClickedDelegate;
        ShouldBeDrawnNextGUIFrame = true;
        ShouldApplyDoNotWorryConditions = ApplyDoNotWorryConditions;
        this.OptOutType = OptOutType;
        btnOK.OmitMouseSupport = OmitMouseSupport;
        btnOKAndOptOut.OmitMouseSupport = OmitMouseSupport;
        // A null text restores the default OK, so a custom label from an earlier call does not
        // carry over.
        if (OkButtonText == null)
            btnOK.SetText(Language.Current.GetValue("OK"));
        else
            btnOK.SetText(OkButtonText);
        // Called directly so the new content is wrapped and the keyboard map rebuilt at once.
        SubclassPreShow();

        return true;
    }
    public void Close(bool AllowNext) {
        // Close hides the popup only through ReinitializeForNewGame; no other line here clears
        // ShouldBeDrawnNextGUIFrame.
        ReinitializeForNewGame();

        if (Game.Instance.currentAmbientTrack != null) {
            Game.Instance.currentAmbientTrack.Destroy();
            Game.Instance.currentAmbientTrack = null;
        }


        if (AllowNext && NextToShowOnClose_Header != "") {
            // Show calls Close(false) itself, so the follow-up cannot chain again; the fields are
            // cleared after it has been shown.
            Show(NextToShowOnClose_Header, NextToShowOnClose_Body, false, NextToShowOnClose_OptOutType);
            NextToShowOnClose_Header = "";
            NextToShowOnClose_Body = "";
            NextToShowOnClose_OptOutType = OptOutType.None;
        }
    }
    public void HandleOKClick(bool WasRightClick) {
        SuppressAutoCloseFromClick = false;
        // The callback runs before the close, so it can queue a follow-up or set
        // SuppressAutoCloseFromClick to keep this popup up.
        if (OkClickedDelegate != null)
            OkClickedDelegate(WasRightClick);
        if (!SuppressAutoCloseFromClick)
            Instance.Close(true);
    }
    public void HandleOKAndOptOutClick(bool WasRightClick) {
        if (OptOutType == OptOutType.None) {
            HandleOKClick(WasRightClick);
        } else {
            // Writes to disk only when the flag actually changes.
            if (!Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType]) {
                Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType] = true;
                Game.Instance.GameSettings.SaveToDisk();
            }

            HandleOKClick(WasRightClick);
        }
    }
    private WindowKeyNavigationMap GetKeyboardNavigationMap() {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        //PositionX should always be zero, lest you have two buttons in the same area
        //PositionY should be unique and start at zero and increment, assuming a continuous stream of rows. If it is not a continuous stream, you'll unfortunately have weird necessary gaps here.
        map.AddControl(btnOK, 0, 0, 1, 1, true);
        if (btnOKAndOptOut.IsVisible)
            map.AddControl(btnOKAndOptOut, 1, 0, 1, 1);

        return map;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind) {
        switch (Bind) {
            case KeyBind.Cancel:
                //close the lowest window when the person hits cancel
                AbstractZenmevelControl control = KeyboardNavigationMap.GetCurrentControl();
                // With no control focused, Cancel acts as a plain OK.
                if (control == null) {
                    HandleOKClick(false);
                } else {
                    if (control == btnOKAndOptOut)
                        HandleOKAndOptOutClick(false);
                    else
                        HandleOKClick(false);
                }
                return true;
        }
        return false;
    }
#endregion
}
