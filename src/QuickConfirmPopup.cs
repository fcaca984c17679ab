/*
 * Shows a single modal confirm popup with word-wrapped text and confirm and cancel callbacks, kept
 * as one shared static instance. Show stores the text and callbacks and marks the window to be
 * drawn; SubclassPreShow wraps the text and sizes the label; each click handler runs its callback
 * once and hides the window. The text and callbacks stay in fields between calls, and only Content
 * is reset for a new game.
 */
using UnityEngine;

public class QuickConfirmPopup : AbstractZenmevelWindow
{

    /// <summary>
    /// The constructor is private, so this shared instance is the only one.
    /// </summary>
    public static QuickConfirmPopup Instance = new QuickConfirmPopup();

    /// <summary>
    /// Created once in SubclassInit; SubclassPreShow resizes it and sets its text on every show.
    /// </summary>
    private ZenmevelLabel label;

    public string Content = "";

    private ZenmevelButtonClickDelegate ConfirmClickedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

    private QuickConfirmPopup()
    {
        IsPopupAndShouldPreventOtherInput = true;
        IsPaletteStyleWindow = true;
        IsInterruptWindow = true;
        ShouldDrawUnderlyingBox = true;

        this.DrawLayer = DrawLayer.GUI_ConfirmPopups;

        OverrideBackgroundStyle = Game.defPanelTextDarker;
    }

    /// <summary>
    /// Be sure to override this in any window that keeps a static instance around, and
    /// reinitialize all the dirty data.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        Content = "";
        
    }


    protected override void SubclassInit()
    {
        label = AddLabel(20, 20, Content);

        this.SetFromControls();
        CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        // The copy is passed by ref because measuring rewrites it with line breaks, and Content
        // must keep the unwrapped text.
        string modifiableString = Content;
        ZenmevelSize labelSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref modifiableString, 
            450, BitmapFontType.ZektonWhiteBold, 13 //500 - 50.
            );

        label.childBounds.x = 20;
        label.childBounds.y = 20;
        label.childBounds.width = labelSize.Width;
        label.childBounds.height = labelSize.Height;
        label.SetText(modifiableString, BitmapFontType.ZektonWhiteBold, 13);

        SetFromControls(20, 20, true);
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();
        return base.SubclassPreRender();
    }

    public void Show(string Content, 
        ZenmevelButtonClickDelegate ConfirmClickedDelegate,
        ZenmevelButtonClickDelegate CancelClickedDelegate)
    {
        // While the popup is already showing, a second request is dropped, so the first text and
        // callbacks stay in place.
        if (ShouldBeDrawnNextGUIFrame)
            return;

        if (!HasInitialized)
            PreShow();

        this.Content = Content;
        this.ConfirmClickedDelegate = ConfirmClickedDelegate;
        this.CancelClickedDelegate = CancelClickedDelegate;

        this.ShouldBeDrawnNextGUIFrame = true;

        // When already initialized, SubclassPreShow runs after the new fields are set, so the
        // label is wrapped from the new Content.
        if (HasInitialized)
            SubclassPreShow();
    }

    public void HandleConfirmClick()
    {
        // This guard runs the callback at most once per show, even if a click arrives after the
        // popup has closed.
        if (!ShouldBeDrawnNextGUIFrame)
            return;

        if (ConfirmClickedDelegate != null)
            ConfirmClickedDelegate(false);

        ShouldBeDrawnNextGUIFrame = false;
    }

    public void HandleCancelClick()
    {
        if (!ShouldBeDrawnNextGUIFrame)
            return;

        if (CancelClickedDelegate != null)
            CancelClickedDelegate(false);

        ShouldBeDrawnNextGUIFrame = false;
    }
}
