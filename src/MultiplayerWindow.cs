
/// <summary>
/// Menu that opens direct connect, LAN search or the internet game list, or goes back to the main
/// menu. It hides itself before showing the next window.
/// </summary>
public class MultiplayerWindow : AbstractZenmevelWindow {
#region Fields
    public static MultiplayerWindow Instance = new MultiplayerWindow();
#endregion
#region Ctors
    private MultiplayerWindow() {
        AllowsDragging = false;
    }
#endregion
#region Subclass
    protected override void SubclassReinitializeForNewGame() {
    }
    protected override void SubclassInit() {
        ToolbarText = Language.Current.GetValue("MainMen_btnMultiPlayer");
        const int MainButtonWidth = 300;
        const int MainButtonHeight = 60;
        AddJoinButton(MainButtonWidth, MainButtonHeight, "MainMen_btnMultiPlayerServerDirectConnect", DirectConnectWindow.Instance);
        AddJoinButton(MainButtonWidth, MainButtonHeight, "MainMen_btnMultiPlayerServerOnLAN", FindLANGameWindow.Instance);
        AddJoinButton(MainButtonWidth, MainButtonHeight, "MultiplayerMenuFindInternet", FindInternetGames.Instance);

        // Cancel always returns to the main menu, not to whichever window opened this one.
        AddButton(MainButtonWidth, MainButtonHeight, Language.Current.GetValue("Cancel"), BitmapFontType.ZektonWhiteBold,
            (bool WasRightClick) => {
                ShouldBeDrawnNextGUIFrame = false;
                MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            });


        SetFromControls();
    }
    /// <summary>
    /// A button that opens Next in place of this window; trial mode refuses it and this window
    /// stays open.
    /// </summary>
    private void AddJoinButton(int Width, int Height, string LanguageId, AbstractZenmevelWindow Next) {
        AddButton(Width, Height, Language.Current.GetValue(LanguageId), BitmapFontType.ZektonWhiteBold,
            (bool WasRightClick) => {
                if (RefusedInTrialMode())
                    return;
                ShouldBeDrawnNextGUIFrame = false;
                Next.ShouldBeDrawnNextGUIFrame = true;
            });
    }
    /// <summary>
    /// Trial mode blocks every multiplayer path with a popup; true when it has.
    /// </summary>
    public static bool RefusedInTrialMode() {
        if (!Game.Instance.IsTrialModeEffective)
            return false;
        Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
        return true;
    }
    protected override bool SubclassPreRender() {
        CenterWindow();
        return true;
    }
#endregion
}
