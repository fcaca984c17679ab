/*
 * Lets the host rename disconnected players and kick connected ones. Init builds one row (a name
 * textbox and a kick button) for each slot up to LastMaxConnectedPlayers. PreShow fills the rows
 * from AllPlayerAccounts by index and hides unused rows. Save checks every name first and then
 * queues a RenamePlayer ability for each changed, disconnected account. Rows and accounts are
 * paired only by list position, and the window is forced hidden while running as a multiplayer
 * client.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Window for renaming and kicking the players of a multiplayer game.
/// </summary>
public class ManagePlayersMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Row i always stands for AllPlayerAccounts[i]; the number of rows is fixed at init.
    /// </summary>
    readonly List<ManagePlayersLineItem> lineItems = new List<ManagePlayersLineItem>();

    #region Constructors
    //Singleton stuff
    public static ManagePlayersMenu Instance = new ManagePlayersMenu();
    /// <summary>
    /// Constructor, sets some static values on the window. (Singleton, don't invoke directly)
    /// </summary>
    ManagePlayersMenu()
    {
        //Set things in this constructor to prevent blinking windows.
        AllowsDragging = false;
        SuppressesGameHUD = true;
    }
    #endregion Constructors
    #region Init
    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        AddLabel(300, 20, Language.Current.GetValue("ManagePlayers"));
        AddLabel(300, 90, Language.Current.GetValue("ManagePlayersInstructions"));

        // The row count is read once at init, so accounts beyond LastMaxConnectedPlayers get no
        // row.
        for (int i = 0; i < Game.Instance.GameSettings.LastMaxConnectedPlayers; i++)
        {
            BeginRow();
            lineItems.Add(new ManagePlayersLineItem(this, i));
            EndRow();
        }

        BeginRow();
        AddLabel(76, 20, "");
        AddButton(100, 40, Language.Current.GetValue("Cancel"), delegate (bool a) { this.ShouldBeDrawnNextGUIFrame = false; });
        // The first pass looks for duplicates among all filled rows, including unchanged names,
        // and for the first connected account whose text differs. A duplicate popup takes
        // precedence over the rename popup, and nothing is queued in either case.
        AddButton(100, 40, Language.Current.GetValue("Save"), delegate (bool a)
        {
            bool dupeNames = false;
            bool badKicks = false;
            string oldName = "";
            string newName = "";
            Dictionary<string, bool> namesEncountered = new Dictionary<string, bool>();
            for (int i = 0; i < lineItems.Count && i < World.Instance.AllPlayerAccounts.Count; i++)
            {
                PlayerAccount playerAccount = World.Instance.AllPlayerAccounts[i];
                ManagePlayersLineItem lineItem = lineItems[i];
                string txt = lineItem.NameTextbox.GetText();
                // The check comes before the insert, so the second occurrence of a name sets the
                // flag. The default string comparer is case-sensitive, so "alpha" and "Alpha" are
                // not duplicates.
                if (namesEncountered.ContainsKey(txt))
                    dupeNames = true;
                namesEncountered[lineItem.NameTextbox.GetText()] = true;

                if (!badKicks)
                {
                    // Only the first connected account whose text differs is reported, and its
                    // textbox is reset to the current username.
                    if (playerAccount.Username != txt && playerAccount.DoNotReferenceOnClient_IsConnected)
                    {
                        badKicks = true;
                        oldName = playerAccount.Username;
                        newName = txt;
                        lineItem.NameTextbox.SetText(playerAccount.Username);
                    }
                }
            }
            if (dupeNames)
            {
                Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_DupeNamesHeader"), Language.Current.GetValue("ManagePlayers_DupeNamesText"));
            }
            else if (badKicks)
            {
                Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_TriedToRenameConnectedPlayerHeader"),
                                                string.Format(Language.Current.GetValue("ManagePlayers_TriedToRenameConnectedPlayerText"),
                                                              oldName, newName));
            }
            else
            {
                // Connected accounts are skipped, and one RenamePlayer is queued for each changed
                // name. The window closes only on this path, so after either popup it stays open
                // for correction.
                for (int i = 0; i < lineItems.Count && i < World.Instance.AllPlayerAccounts.Count; i++)
                {
                    PlayerAccount playerAccount = World.Instance.AllPlayerAccounts[i];
                    ManagePlayersLineItem lineItem = lineItems[i];
                    if (playerAccount.DoNotReferenceOnClient_IsConnected)
                        continue;
                    string txt = lineItem.NameTextbox.GetText();
                    if ( txt != playerAccount.Username)
                    {
                        //finally, handle the actual set
                        QueuedAbilityUse ability = QueuedAbilityUse.Create(AbilityType.RenamePlayer);
                        ability.TargetPlayerAccountID = playerAccount.PlayerPrimaryKeyID;
                        ability.StringValueToActOn = txt;
                        Game.Instance.QueueAbilityUse(ability);
                    }
                }
                this.ShouldBeDrawnNextGUIFrame = false;
            }
        });
        EndRow();
        SetFromControls();
    }
    #endregion Init
    #region Update

    public override void PerformPreGUILogic()
    {
        // Runs every frame, so a multiplayer client can never keep this window up.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            ShouldBeDrawnNextGUIFrame = false;
    }
    /// <summary>
    /// Stuff that the window needs to do before show. Do not set bounds here, after child windows
    /// are resized window won't know its bounds for a little while.
    /// </summary>
    protected override void SubclassPreShow()
    {
        // Visibility and enabled state are set together from whether an account exists at that
        // index. Filled rows then allow name editing only for disconnected accounts, and show Kick
        // only for connected accounts other than the local one.
        for (int i = 0; i < lineItems.Count; i++)
        {
            ManagePlayersLineItem lineItem = lineItems[i];
            bool filled = i < World.Instance.AllPlayerAccounts.Count;
            lineItem.NameTextbox.IsVisible = lineItem.NameTextbox.IsEnabled = filled;
            lineItem.KickButton.IsVisible = lineItem.KickButton.IsEnabled = filled;
            if (filled)
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                lineItem.NameTextbox.SetText(account.Username);
                lineItem.NameTextbox.IsEnabled = !account.DoNotReferenceOnClient_IsConnected;
                lineItem.KickButton.IsVisible = lineItem.KickButton.IsEnabled = account.DoNotReferenceOnClient_IsConnected && account.PlayerPrimaryKeyID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
            }
        }
    }
    /// <summary>
    /// Prerender is where you should do any positioning and calcuations you need.
    /// </summary>
    /// <returns>False if we shouldn't actually show, true if we really should.</returns>
    protected override bool SubclassPreRender()
    {
        //set the size and position to be center screen (default).
        CenterWindow();

        return base.SubclassPreRender();
    }
    #endregion PreRender
}
/// <summary>
/// One row's controls, bound to a fixed account index; the kick handler captures that index and
/// looks the account up again at click time.
/// </summary>
public class ManagePlayersLineItem
{
    public readonly ZenmevelTextbox NameTextbox = null;
    public readonly ZenmevelButton KickButton = null;
    public ManagePlayersLineItem(AbstractZenmevelWindow ParentWindow, int Index)
    {
        this.NameTextbox = ParentWindow.AddTextbox(150, 27, "");
        this.KickButton = ParentWindow.AddButton(150, 26, Language.Current.GetValue("Kick"), delegate(bool a) 
        {
            // The index and the connection are checked again at click because the account list can
            // change after PreShow.
            if (Index >= 0 && Index < World.Instance.AllPlayerAccounts.Count)
            {
                PlayerAccount player = World.Instance.AllPlayerAccounts[Index];
                if (player.DoNotReferenceOnClient_IsConnected)
                {
                    // The window hides while the confirmation is up. Confirming kicks the player
                    // and keeps the window hidden; cancelling brings it back.
                    ParentWindow.ShouldBeDrawnNextGUIFrame = false;
                    ConfirmPopup.Instance.Show(Language.Current.GetValue("ConfirmKickHeader"),
                                                string.Format(Language.Current.GetValue("ConfirmKickContent"), player.Username),
                                                delegate(bool b) { player.KickPlayer(false); ParentWindow.ShouldBeDrawnNextGUIFrame = false; },
                                                delegate (bool c) { ParentWindow.ShouldBeDrawnNextGUIFrame = true; });
                }
            }
        });
        this.KickButton.childBounds.y += 1;
    }
}
