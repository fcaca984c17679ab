
/// <summary>
/// Menu that opens direct connect, LAN search or the internet game list, or goes back to the main
/// menu. It hides itself before showing the next window.
/// </summary>
public class MultiplayerWindow : AbstractZenmevelWindow {
#region Fields
    /// <summary>
    /// The constructor is private, so this is the only instance.
    /// </summary>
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
        // Each button hides this menu and flags its target window for the next frame, so only one
        // of the two draws at a time.
        AddButton(MainButtonWidth, MainButtonHeight, Language.Current.GetValue("MainMen_btnMultiPlayerServerDirectConnect"), BitmapFontType.ZektonWhiteBold,
            (bool WasRightClick) => {
                // This inline check matches RefusedInTrialMode: in trial mode the popup shows and
                // this menu stays open.
                if (Game.Instance.IsTrialModeEffective) {
                    Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
                    return;
                }
                ShouldBeDrawnNextGUIFrame = false;
                DirectConnectWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            });
        AddButton(MainButtonWidth, MainButtonHeight, Language.Current.GetValue("MainMen_btnMultiPlayerServerOnLAN"), BitmapFontType.ZektonWhiteBold,
            (bool WasRightClick) => {
                if (Game.Instance.IsTrialModeEffective) {
                    Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
                    return;
                }
                ShouldBeDrawnNextGUIFrame = false;
                FindLANGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            });
        AddButton(MainButtonWidth, MainButtonHeight, Language.Current.GetValue("MultiplayerMenuFindInternet"), BitmapFontType.ZektonWhiteBold,
            (bool WasRightClick) => {
                if (RefusedInTrialMode())
                    return;
                ShouldBeDrawnNextGUIFrame = false;
                FindInternetGames.Instance.ShouldBeDrawnNextGUIFrame = true;
            });

        // Cancel has no trial check and always returns to the main menu.
        AddButton(MainButtonWidth, MainButtonHeight, Language.Current.GetValue("Cancel"), BitmapFontType.ZektonWhiteBold,
            (bool WasRightClick) => {
                ShouldBeDrawnNextGUIFrame = false;
                MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            });


        SetFromControls();
    }
    /// <summary>
    /// Trial mode blocks every multiplayer path with a popup; true when it has.
    /// </summary>
    public static bool RefusedInTrialMode() {
        // Outside trial mode nothing is shown, and false lets the caller proceed; being static, it
        // needs no window instance.
        if (!Game.Instance.IsTrialModeEffective)
            return false;
        Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
        return true;
    }
    protected override bool SubclassPreRender() {
        // Recentres on every frame, so the menu follows changes in screen size.
        CenterWindow();
        return true;
    }
#endregion
}
