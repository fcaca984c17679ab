using System;

/// <summary>
/// Window where the player types the address (IP or host name) of a server to join. The address is
/// remembered in GameSettings.LastManualServerIP; the connection uses the configured NetworkPort,
/// as a LAN host does.
/// </summary>
public class DirectConnectWindow : AbstractZenmevelWindow
{
    public static DirectConnectWindow Instance = new DirectConnectWindow();

    private ZenmevelTextbox serverTextbox = null;

    private DirectConnectWindow()
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("MainMen_btnMultiPlayerServerDirectConnect");
        this.serverTextbox = this.AddTextbox(316, 26, Game.Instance.GameSettings.LastManualServerIP);

        this.AddLabel(20, 20, "");
        this.BeginRow();
        this.AddButton(98, 26, Language.Current.GetValue("Back"), delegate (bool a)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            MultiplayerWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        this.AddLabel(120, 26, "");
        this.AddButton(98, 26, Language.Current.GetValue("Connect"), delegate (bool a)
        {
            this.HandleActualRequestToConnect();
        });
        this.EndRow();

        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Shows the last address typed, which may have come from the settings file.
        this.serverTextbox.SetText(Game.Instance.GameSettings.LastManualServerIP);
        this.serverTextbox.SetFocus();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }

    private void HandleActualRequestToConnect()
    {
        string server = this.serverTextbox.GetText().Trim();
        if (server == "")
        {
            Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoServerSelected"),
                Language.Current.GetValue("MustSelectServer"));
            return;
        }

        // The settings file is written only when the address changed.
        if (Game.Instance.GameSettings.LastManualServerIP != server)
        {
            Game.Instance.GameSettings.LastManualServerIP = server;
            Game.Instance.GameSettings.SaveToDisk();
        }

        this.ShouldBeDrawnNextGUIFrame = false;
        ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        NetworkClientWrapper.Instance.ConnectClient(server, Game.Instance.GameSettings.NetworkPort);
    }
}
