/*
 * Shows LAN servers as a selectable list of IP addresses and connects to the selected one using
 * the port from game settings. StartDiscovery clears the list and asks NetworkClientWrapper to
 * start server discovery. The public methods ShowFoundServer, DiscoveryProgress and StopDiscovery
 * update the list and status label as results and progress come in. Selection is held to a single
 * address, and a double-click or the Connect button hands it to HandleActualRequestToConnect.
 */
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class FindLANGameWindow : AbstractZenmevelWindow
{
    public static FindLANGameWindow Instance = new FindLANGameWindow();

    private ZenmevelLabel statusLabel = null;
    private ZenmevelButtonToggleSet<IPAddress> FoundHostsButtonSet = null;

    //constructor (shouldnt have any init stuff in this)
    private FindLANGameWindow()
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    // Controls normal initialization for FindLANGameWindow (layout)
    protected override void SubclassInit()
    {
        AddLabel(512, 256, "").Image = Game.gameLogo;
        AddLabel(20, 20, "");
        statusLabel = AddLabel(400, 20, "");

        FoundHostsButtonSet = AddButtonToggleSet<IPAddress>(400, 182, ZenmevelSize.Create(400, 26), null,
            delegate (IPAddress Item, bool IsDoubleClick, bool IsRightClick) {
                // The click handler holds the selection to one item: if more than one is selected,
                // only the clicked address stays selected. A double-click selects the item if
                // nothing is selected and then connects.
                if (FoundHostsButtonSet.SelectedItemCount > 1)
                {
                    FoundHostsButtonSet.ClearSelection();
                    FoundHostsButtonSet.AddSelectedItem(Item);
                }

                if (IsDoubleClick)
                {
                    if (FoundHostsButtonSet.SelectedItemCount == 0)
                    {
                        FoundHostsButtonSet.AddSelectedItem(Item);
                    }
                    HandleActualRequestToConnect();
                }
            },
            delegate (IPAddress Item) {
                // Each button shows its address in text form, using content obtained from
                // GetNextFree.
                ZenmevelGUIContent retval = ZenmevelGUIContent.GetNextFree();
                retval.Text = Item.ToString();
                return retval;
        });
        // The list starts empty; servers are added only through ShowFoundServer.
        ClearServers();

        AddLabel(20, 20, "");
        BeginRow();
        AddButton(98, 26, Language.Current.GetValue("Back"), delegate (bool a)
         {
             StopDiscovery();
             ShouldBeDrawnNextGUIFrame = false;
             MultiplayerWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
         }
        );
        AddButton(98, 26, Language.Current.GetValue("TryAgain"), delegate (bool a)
        {
            StopDiscovery();
            StartDiscovery();
        });
        AddButton(98, 26, Language.Current.GetValue("Connect"), delegate (bool a)
        {
            HandleActualRequestToConnect();
        });
        EndRow();

        SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        StartDiscovery();
    }

    protected override bool SubclassPreRender()
    {
        // The window is re-centered on every frame before it is drawn.
        CenterWindow();
        return true;
    }

    public void StartDiscovery()
    {
        ClearServers();
        statusLabel.SetText(Language.Current.GetValue("FindingLANServers"));
        NetworkClientWrapper.Instance.StartServerDiscovery();
        UpdateMessageColor();
    }

    /// <summary>
    /// Sets the result text, red when no hosts were found and black otherwise, and clears the
    /// wrapper's IsDiscovering flag.
    /// </summary>
    public void StopDiscovery()
    {
        if (FoundHostsButtonSet.GetItems().Count == 0)
        {
            statusLabel.SetText(Language.Current.GetValue("NoServersFound"));
            statusLabel.InnerColor = ColorMath.Red;
        }
        else
        {
            statusLabel.SetText(Language.Current.GetValue("SearchComplete"));
            statusLabel.InnerColor = ColorMath.Black;
        }

        NetworkClientWrapper.Instance.IsDiscovering = false;
    }

    /// <summary>
    /// Switches the status color between black and dark green; StartDiscovery calls it once after
    /// setting the "finding" text.
    /// </summary>
    public void UpdateMessageColor()
    {
        if (statusLabel.InnerColor == ColorMath.Black)
            statusLabel.InnerColor = ColorMath.DarkGreen;
        else
            statusLabel.InnerColor = ColorMath.Black;
    }

    /// <summary>
    /// Appends the elapsed seconds in parentheses to the "finding" text.
    /// </summary>
    public void DiscoveryProgress(int ElapsedSeconds)
    {
        statusLabel.SetText(Language.Current.GetValue("FindingLANServers") + " (" + ElapsedSeconds + ")");
    }

    public void ClearServers()
    {
        FoundHostsButtonSet.ClearItems();
    }

    /// <summary>
    /// Ignores a server whose text matches an address already listed. Otherwise it plays a sound,
    /// parses the text into an IPAddress and adds it. The first server found is selected
    /// automatically. System.Net.IPAddress.Parse throws on text that is not a valid address.
    /// </summary>
    public void ShowFoundServer(string Server, string ServerMessage)
    {
        foreach (IPAddress item in FoundHostsButtonSet.GetItems())
        {
            if (Server == item.ToString())
                return; //already in the list
        }

        Game.Instance.PlaySound("WinMission", SoundType.Interface);

        IPAddress ipAddress = System.Net.IPAddress.Parse(Server);
        FoundHostsButtonSet.AddItem(ipAddress);
        if (FoundHostsButtonSet.GetItems().Count == 1)
        {
            FoundHostsButtonSet.ClearSelection();
            FoundHostsButtonSet.AddSelectedItem(ipAddress);
        }
    }

    private void HandleActualRequestToConnect()
    {
        // With nothing selected, a modeless popup is shown and no connection is attempted.
        if (FoundHostsButtonSet.SelectedItemCount == 0)
        {
            Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoServerSelected"),
                Language.Current.GetValue("MustSelectServer"));
            return;
        }

        List<IPAddress> list = new List<IPAddress>();
        // The selection is copied into a list so the first selected address can be read by index.
        list.AddRange(FoundHostsButtonSet.GetSelectedItems());
        IPAddress ipAddress = list[0];

        if (ipAddress == null)
            return;

        // Discovery is stopped and this window hidden before the status window is shown and the
        // client connects.
        StopDiscovery();
        this.ShouldBeDrawnNextGUIFrame = false;
        ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        NetworkClientWrapper.Instance.ConnectClient(ipAddress.ToString(), Game.Instance.GameSettings.NetworkPort);
    }
}
