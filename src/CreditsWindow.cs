using System;

/// <summary>
/// Opened by the credits button of the main menu. The language file holds no credits text, so the
/// window is a plain one with a close button; the game draws the studio logo beside it while it
/// shows. Once it is closed, the main menu shows itself again (no other window being open).
/// </summary>
public class CreditsWindow : AbstractCenteredWindow
{
    /// <summary>
    /// Single shared instance. The constructor is private.
    /// </summary>
    public static CreditsWindow Instance = new CreditsWindow();

    private CreditsWindow()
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
}
