/// <summary>
/// Shows a modal status popup while connecting, with a message label and a Cancel button; SetStatus
/// makes it visible and queues text that the next pre-render copies into the label, and Close hides
/// it and, while the game is still at its start state, can shut down the network client and bring
/// back the main menu.
/// </summary>
public class ConnectionStatusWindow : AbstractZenmevelWindow
{
    public static ConnectionStatusWindow Instance = new ConnectionStatusWindow();

    private ZenmevelLabel statusLabel = null;
    private string statusText = "";

    private ConnectionStatusWindow()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingDarkness = true;
        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    public void SetStatus(string StatusText)
    {
        // No status is shown while the loading window is visible.
        if (LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame) return;
        if (!this.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = true;
        this.statusText = StatusText;
    }

    protected override void SubclassInit()
    {
        this.statusLabel = this.AddLabel(400, 120, Language.Current.GetValue("Connecting"), BitmapFontType.ZektonWhiteBold, 14f);
        this.statusLabel.InnerColor = ColorMath.White;
        // Cancel passes true, so canceling during game start also shuts down the client.
        this.AddButton(400, 52, Language.Current.GetValue("Cancel"), (bool a) => Close(true));
        this.SetFromControls();
    }

    protected override bool SubclassPreRender()
    {
        // Pending text is applied once and then emptied, so an empty string means nothing new has
        // arrived and the label keeps its last text.
        if (this.statusLabel != null && this.statusText != "")
        {
            this.statusLabel.SetText(this.statusText);
            this.statusText = "";
        }
        this.CenterWindow();
        return true;
    }

    public void Close(bool ShutDownClientWrapperIfStillInGameStart)
    {
        ShouldBeDrawnNextGUIFrame = false;

        if (ShutDownClientWrapperIfStillInGameStart && Game.Instance.RunStatus == RunStatus.GameStart)
        {
            NetworkClientWrapper.Instance.ShutDown(false);
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
    }
}
