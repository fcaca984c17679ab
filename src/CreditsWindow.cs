using System;

/// <summary>
/// Opened by the credits button of the main menu. The language file holds no credits text, so the
/// window is a plain one with a close button; the game draws the studio logo beside it while it
/// shows.
/// </summary>
public class CreditsWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance. The constructor is private.
    /// </summary>
    public static CreditsWindow Instance = new CreditsWindow();

    private CreditsWindow() : base()
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.AddButton(200, 26, Language.Current.GetValue("Close"), delegate (bool WasRightClick)
        {
            this.Close();
        });
        this.SetFromControls();
    }

    public void Show()
    {
        if (!this.HasInitialized)
            this.Init();
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// The main menu shows itself again once no other window is open.
    /// </summary>
    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        if (Bind != KeyBind.Cancel)
            return false;
        this.Close();
        return true;
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }
}
