/*
 * Provides a single popup with a textbox for typing an in-game chat line, plus Cancel and Send
 * buttons. Show initializes it on first use, hides any visible interrupt windows, clears the
 * textbox and gives it focus. Send passes the typed text to Game.ComposeAndSendIngameChat and
 * hides the popup, while Cancel only hides it.
 */
using UnityEngine;

public class ChatPopup : AbstractZenmevelWindow
{
    public static ChatPopup Instance = new ChatPopup();
    private ZenmevelLabel label;
    public ZenmevelTextbox txtInput;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;
    public string Content = "";

    private ChatPopup()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.DrawLayer = global::DrawLayer.GUI_ChatPopup;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.Content = "";
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue("WindowHeader_Chat");
        // This label shows Content, and SubclassPreShow sets its text and font from Content when
        // the window is prepared.
        this.label = this.AddLabel(70, 20, this.Content);
        this.CanBeAutoClosed = false;
        this.Content = "";
        this.txtInput = this.AddTextbox(700, 26, "");
        // Makes the textbox take typing focus whenever the popup is visible, so the player can
        // type at once.
        this.txtInput.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;
        this.BeginRow();
        this.AddLabel(300, 20, this.Content);
        this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), new ZenmevelButtonClickDelegate(this.ChatPopup_Cancel));
        this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("Send"), new ZenmevelButtonClickDelegate(this.ChatPopup_Send));
        this.EndRow();
        this.SetFromControls();
        this.CenterWindow();
    }

    public void ChatPopup_Cancel(bool WasRightClick)
    {
        ShouldBeDrawnNextGUIFrame = false;
    }

    public void ChatPopup_Send(bool WasRightClick)
    {
        Game.Instance.ComposeAndSendIngameChat(this.txtInput.GetText());
        ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassPreShow()
    {
        this.label.SetText(this.Content, BitmapFontType.ZektonWhiteSmall, 14f);
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        // Recenters every frame, then returns whatever the base pre-render returns.
        return base.SubclassPreRender();
    }

    public void Show()
    {
        if (this.ShouldBeDrawnNextGUIFrame == false)
        {
            if (this.HasInitialized == false)
            {
                this.PreShow();
            }
            ZenmevelGUIManager.Instance.HideAnyVisibleInterruptWindows();
            this.ShouldBeDrawnNextGUIFrame = true;
            // The textbox is cleared when the popup opens rather than on send, so any earlier
            // unsent text is discarded on each reopen.
            this.txtInput.SetText("");
            this.txtInput.SetFocus();
            this.SetFocus();
        }
    }
}
