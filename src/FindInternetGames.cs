/*
 * Lists internet game servers from a web service in a sortable, filterable and paged grid, and
 * starts a client connection to the one the user picks. StartDiscovery clears the grid and calls
 * GetInternetServers. That method sends the current page, filter toggles, name filter and sort
 * settings, then parses the reply in a callback. The callback fills ServerEntryList, rebuilds the
 * grid and updates the status label. GetInternetServersWaitingOnResult is set for the whole
 * request, and while it is set the toggles, sort headers, Try Again and paging buttons do nothing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class FindInternetGames : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared window; the private constructor means this is the only instance.
    /// </summary>
    public static FindInternetGames Instance = new FindInternetGames();

    /// <summary>
    /// Page size shared by the Next button check, the status text and the page-to-row arithmetic.
    /// </summary>
    private const int MAX_HOSTS_PER_PAGE = 100;
    /// <summary>
    /// Set in SubclassInit and read whenever cells are created, to pick a narrower grid and smaller
    /// fonts.
    /// </summary>
    private bool TryingToDisplayOnNarrowResolution = false;

    private ZenmevelLabel lblMessage = null;
    private List<ServerEntryForFindInternetGames> ServerEntryList = new List<ServerEntryForFindInternetGames>();
    private ZenmevelGrid hostListGrid = null;
    private DateTime lastColorChangeTime = DateTime.Now;

    //paging variables
    private ZenmevelButton pagingPreviousButton = null;
    private ZenmevelButton pagingNextButton = null;
    private ZenmevelLabel pagingStatusLabel = null;

    //Filtering and Sorting
    private ZenmevelToggle excludeRecordsWithNoRoomToggle = null;
    private ZenmevelToggle excludeRecordsWithDifferentVersionToggle = null;
    private ZenmevelTextbox serverNameFilterTextbox = null;

    //Sorting
    private HostAdvertisementSortOption LastSortOption = HostAdvertisementSortOption.None;
    private bool LastSortUsingDescending = false;

    //Localized strings
    private string gridCellYes = null;
    private string gridCellNo = null;

    //Grid colors
    Color yesColor = ColorMath.LightGreen;
    Color noColor = ColorMath.LightOrange;

    /// <summary>
    /// True from the moment GetInternetServers sends a request until its callback finishes parsing.
    /// </summary>
    private bool GetInternetServersWaitingOnResult = false;
    /// <summary>
    /// Zero-based page most recently requested; drives the Previous/Next targets and the first row
    /// number in the status text.
    /// </summary>
    private int GetInternetServersLastPageToLoad = 0;

    private FindInternetGames()
    {
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    // Controls normal initialization for FindInternetGames (layout)
    protected override void SubclassInit()
    {
        const int GridWidth_Usually = 930 - 20;
        //if I do the auto-shrink-for-narrow-resolutions again, it should involve also doing a resize to the window itself
        TryingToDisplayOnNarrowResolution = Game.Instance.ActualWidth < GridWidth_Usually + 70;

        ToolbarText = Language.Current.GetValue("MultiplayerMenuFindInternet");

        lblMessage = AddLabel(400, 26, "");

        // On a narrow screen the grid is 730 wide instead of 910, although the column widths below
        // stay the same.
        hostListGrid = AddZenmevelGrid(TryingToDisplayOnNarrowResolution ? 730 : GridWidth_Usually, 300);

        ZenmevelGridRow HeaderRow = hostListGrid.AddRow();
        HeaderRow.MinimumHeight = 20;
        HeaderRow.MaximumHeight = 60;
        //This function handles everything relevant to the column
        //Localized strings labels, width, and sorting behavior
        AddHostListGridColumn(HeaderRow, "HostAdvertisement_Connect", HostAdvertisementSortOption.None, 100);
        AddHostListGridColumn(HeaderRow, "HostAdvertisement_ServerName", HostAdvertisementSortOption.ServerName, 200);
        AddHostListGridColumn(HeaderRow, "HostAdvertisement_Players", HostAdvertisementSortOption.NumberOfConnectedPlayers, 80);
        AddHostListGridColumn(HeaderRow, "HostAdvertisement_TotalPlayerAccounts", HostAdvertisementSortOption.NumberOfPlayerAccounts, 80);
        AddHostListGridColumn(HeaderRow, "HostAdvertisement_TurnNumber", HostAdvertisementSortOption.TurnNumber, 80);
        AddHostListGridColumn(HeaderRow, "HostAdvertisement_Version", HostAdvertisementSortOption.GameVersion, 80);

        // Add space row for the Paging Controls
        AddLabel(MAX_HOSTS_PER_PAGE, 20, "");

        //Now add checkboxes for optional filtering
        excludeRecordsWithNoRoomToggle = AddToggle(200, 20, Language.Current.GetValue("excludeRecordsWithNoRoomToggle"),
            new ZenmevelToggleChangedDelegate(delegate (bool a) {
                // While a request is outstanding the delegate returns false and changes nothing;
                // otherwise it restarts the search from page 0 so the filter applies to fresh
                // results.
                if (GetInternetServersWaitingOnResult)
                    return false; //this prevents us from getting confused by two in a row

                // StopDiscovery only rewrites the status label here, and StartDiscovery overwrites
                // that text right away.
                StopDiscovery();
                StartDiscovery( 0 );
                return true;
            })
        );

        // Same guard-and-reload behavior as the room toggle above.
        excludeRecordsWithDifferentVersionToggle = AddToggle(200, 20, Language.Current.GetValue("excludeRecordsWithDifferentVersionToggle"),
            new ZenmevelToggleChangedDelegate(delegate (bool a) {
                if (GetInternetServersWaitingOnResult)
                    return false; //this prevents us from getting confused by two in a row

                StopDiscovery();
                StartDiscovery( 0 );
                return true;
            })
        );

        BeginRow();
        AddLabel(150, 20, Language.Current.GetValue("ServerNameFilter"));
        // The text is read only when the next request is built, so typing alone does not reload
        // the list.
        serverNameFilterTextbox = AddTextbox(200, 26, "");
        serverNameFilterTextbox.MaxTextLength = 20;
        EndRow();

        BeginRow();
            AddButton(80, 26, Language.Current.GetValue("Back"), ProcessClick_Back);
            AddLabel(20, 26, "");
            AddButton(80, 26, Language.Current.GetValue("TryAgain"),
                delegate (bool a) {
                // Reloads the current filter and sort from page 0, ignoring clicks while a request
                // is pending.
                if (!GetInternetServersWaitingOnResult)
                {
                    StopDiscovery();
                    StartDiscovery( 0 );
                }
            });

            AddLabel(30, 20, "");
            pagingPreviousButton = AddButton(50, 26, Language.Current.GetValue("HostGrid_Previous"), delegate (bool a) {
                // Page 0 has no previous page, so the button does nothing there.
                if (!GetInternetServersWaitingOnResult && GetInternetServersLastPageToLoad > 0)
                {
                    StopDiscovery();
                    StartDiscovery( GetInternetServersLastPageToLoad - 1 );
                }
            });
            AddLabel(20, 26, "");
            pagingNextButton = AddButton(50, 26, Language.Current.GetValue("HostGrid_Next"), delegate (bool a) {
                // Moves forward only when the last reply filled a whole page (100 entries) and the
                // page index is below 32767.
                if (!GetInternetServersWaitingOnResult && GetInternetServersLastPageToLoad < 32767 && ServerEntryList.Count >=  MAX_HOSTS_PER_PAGE)
                {
                    StopDiscovery();
                    StartDiscovery( GetInternetServersLastPageToLoad + 1 );
                }
            });

        EndRow();

        pagingStatusLabel = AddLabel(200, 26, "");

        // SetFromControls runs after every control has been added, and the window is then centered
        // on its final size.
        SetFromControls();
        CenterWindow();
    }

    /// <summary>
    /// Adds one header cell and a fixed-width column (minimum and maximum both equal Width, plus 10
    /// padding). A sortable column also gets a click handler that changes the sort and reloads page
    /// 0.
    /// </summary>
    private ZenmevelGridColumnDefinition AddHostListGridColumn(ZenmevelGridRow HeaderRow, string ColumnHeadLabelLocaKey, HostAdvertisementSortOption SortOption, int Width)
    {
        //Add Label to HeaderRow (grid column header)
        var gridHeader = HeaderRow.AddCell(Language.Current.GetValue(ColumnHeadLabelLocaKey),
            BitmapFontType.ZektonWhiteBold, (TryingToDisplayOnNarrowResolution) ? 11 : 14);
        gridHeader.ForegoundColor = ColorMath.LightYellow;
        gridHeader.BackgroundColor = Color.black;

        ZenmevelGridColumnDefinition gridHeaderDef = HeaderRow.Table.AddColumn();
        gridHeaderDef.MinimumWidth = Width;
        gridHeaderDef.MaximumWidth = Width;
        gridHeaderDef.PaddingWidth = 10;

        if (SortOption != HostAdvertisementSortOption.None)
        {
            // A local copy of the parameter is captured by the click delegate below.
            HostAdvertisementSortOption sortOptionForDelegate = SortOption;
            gridHeader.ClickDelegate = delegate (bool a) {
                if (GetInternetServersWaitingOnResult)
                    return; //this prevents us from getting confused by two in a row
                // if last sort is the same, then switch from ascending to not ascending (or vice versa)
                if (LastSortOption == sortOptionForDelegate)
                    LastSortUsingDescending = !LastSortUsingDescending;
                else
                    LastSortUsingDescending = false;

                LastSortOption = sortOptionForDelegate;
                StopDiscovery();
                StartDiscovery(0);
            };
        }

        return gridHeaderDef;
    }

    /// <summary>
    /// Empties every data row and hides the paging controls until a refresh shows them again.
    /// </summary>
    private void ClearHostListGrid()
    {
        hostListGrid.ClearRowCellContents(1, true); //Clear all rows except 0 (labels)

        pagingStatusLabel.IsVisible = false;
        pagingNextButton.IsVisible = false;
        pagingPreviousButton.IsVisible = false;
    }

    // Controls server list data --> grid display assignment for FindInternetGames
    // Refreshes the Server grid
    private void RefreshHostListGridFromData()
    {
        // Builds one grid row per entry in ServerEntryList and then shows or hides the paging
        // controls to match the result.
        ClearHostListGrid();

        //We want to pop-update our filtering labels when needed.
        if (gridCellYes == null || gridCellNo == null)
        {
            //get localized versions of the cell words "YES/NO" (caps)
            gridCellYes = Language.Current.GetValue("HostListGridCellYes");
            gridCellNo = Language.Current.GetValue("HostListGridCellNo");
        }

        for (int i = 0; i < ServerEntryList.Count; i++)
        {
            ServerEntryForFindInternetGames entry = ServerEntryList[i];

            ZenmevelGridRow newRow = hostListGrid.AddRow();
            newRow.MinimumHeight = 20;
            newRow.MaximumHeight = 200;

            //Prepopulate with empty columns
            for (int j = 0; j < hostListGrid.ColumnDefinitions.Count; j++)
                newRow.AddCell("", BitmapFontType.ZektonWhiteBold, (TryingToDisplayOnNarrowResolution) ? 11 : 14);

            int cellNum = 0;

            //Populate individual cells in the new row
            newRow.Cells[cellNum].Text = Language.Current.GetValue("Connect");
            // Each loop pass declares its own entry, so every Connect cell captures its own
            // server. The checks run in order and stop at the first popup, covering a
            // same-public-IP marker, a version mismatch and a full server.
            newRow.Cells[cellNum].ClickDelegate = delegate (bool a) {

                if (entry == null)
                {
                    Popup.Instance.Show(Language.Current.GetValue("NoServerSelected"),
                        Language.Current.GetValue("MustSelectServer"), false, OptOutType.None);
                    return;
                }

                // The parser stores this marker in ServerName when the service reports the same
                // public IP as the requester.
                if (entry.ServerName == "HadSamePublicIP")
                {
                    Popup.Instance.Show(Language.Current.GetValue("CannotConnectToServer"),
                        Language.Current.GetValue("CannotConnectToServer_HadSamePublicIP"), false, OptOutType.None);
                    return;
                }

                if (entry.GameVersion != Game._GameVersion)
                {
                    Popup.Instance.Show(Language.Current.GetValue("CannotConnectToServer"),
                        Language.Current.GetValue("CannotConnectToServer_GameVersionMismatch"), false, OptOutType.None);
                    return;
                }

                if (entry.CurrentConnectedPlayers >= entry.MaxConnectedPlayers)
                {
                    Popup.Instance.Show(Language.Current.GetValue("CannotConnectToServer"),
                        Language.Current.GetValue("CannotConnectToServer_ServerIsFull"), false, OptOutType.None);
                    return;
                }

                // On success the status window is shown and the client connects to ServerName. The
                // entry's port is used unless it is negative, in which case the port from game
                // settings is used.
                StopDiscovery();
                ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                int portToUse = entry.PortNumber;
                if (portToUse < 0)
                    portToUse = Game.Instance.GameSettings.NetworkPort;
                NetworkClientWrapper.Instance.ConnectClient(entry.ServerName, portToUse);
            };
            cellNum++;

            newRow.Cells[cellNum].Text = entry.ServerMessage;
            cellNum++;

            newRow.Cells[cellNum].Text = entry.CurrentConnectedPlayers + "/" + entry.MaxConnectedPlayers;
            cellNum++;

            newRow.Cells[cellNum].Text = entry.TotalPlayerAccounts.ToString();
            cellNum++;

            newRow.Cells[cellNum].Text = entry.TurnNumber.ToString();
            cellNum++;

            // The version number is shown divided by 1000, so 1234 is displayed as 1.234.
            newRow.Cells[cellNum].Text = ((float)entry.GameVersion / 1000f).ToString("0.000");
            cellNum++;
        }

        // show/hide the Paging Controls
        if (ServerEntryList.Count > 0)
        {
            pagingStatusLabel.IsVisible = true;
            // This uses the same full-page rule as the Next button's own check.
            pagingNextButton.IsVisible = (ServerEntryList.Count >= MAX_HOSTS_PER_PAGE); // show if at least a full page of records came back
            pagingPreviousButton.IsVisible = (GetInternetServersLastPageToLoad > 0);

            // set status message
            int startingRow = GetInternetServersLastPageToLoad * MAX_HOSTS_PER_PAGE;
            int endingRow = startingRow + ServerEntryList.Count;

            pagingStatusLabel.SetText(Language.Current.GetValue("HostGridShowing") + " " + startingRow + " " +
                Language.Current.GetValue("HostGridThrough") + " " + endingRow, pagingStatusLabel.FontType, 13f);
        }
        else
        {
            pagingStatusLabel.IsVisible = false;
            pagingNextButton.IsVisible = false;
            pagingPreviousButton.IsVisible = false;
        }
    }

    //Utility function for assigning actual YES/NO text and appropriate color to a cell
    private void AssignYesNoTextAndColorToCell(ZenmevelGridCell Cell, bool TheirValue, bool MyValue)
    {
        Cell.Text = TheirValue ? gridCellYes : gridCellNo;
        Cell.ForegoundColor = (TheirValue == MyValue) ? yesColor : noColor;
    }

    /// <summary>
    /// While a request is pending, the status label switches between two colors at most every 500
    /// ms; otherwise it stays almost-white.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        //Color controlling for messge "Finding Internet Servers"
        //Blinking as long as we wait for a result.
        if (GetInternetServersWaitingOnResult)
        {
            if ((DateTime.Now - lastColorChangeTime).TotalMilliseconds > 500)
            {
                lastColorChangeTime = DateTime.Now;
                if (lblMessage.InnerColor == ColorMath.AlmostWhite)
                    lblMessage.InnerColor = ColorMath.LightYellow;
                else
                    lblMessage.InnerColor = ColorMath.AlmostWhite;
            }
        }
        else
        {
            lblMessage.InnerColor = ColorMath.AlmostWhite;
        }

        return true;
    }

    /// <summary>
    /// Each time the window opens, the sort is reset and page 0 is requested. The Next button and
    /// status label are then placed 10 px from the right edge, with Previous 10 px to the left of
    /// Next.
    /// </summary>
    protected override void SubclassPreShow()
    {
        LastSortOption = HostAdvertisementSortOption.None;
        LastSortUsingDescending = false;
        StartDiscovery(0);

        //Paging controls
        pagingNextButton.childBounds.x = Bounds.width - 10 - pagingNextButton.childBounds.width;
        pagingPreviousButton.childBounds.x = pagingNextButton.childBounds.xMin - 10 - pagingPreviousButton.childBounds.width;
        pagingStatusLabel.childBounds.x = Bounds.width - 10 - pagingStatusLabel.childBounds.width;
    }

    /// <summary>
    /// Hides every window and asks for the multiplayer window to be drawn on the next frame.
    /// </summary>
    private void ProcessClick_Back(bool WasRightClick)
    {
        ZenmevelGUIManager.Instance.HideAllWindows();
        MultiplayerWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Clears the visible grid and the entry list and shows the "finding" message, which
    /// SubclassPreRender then blinks. It then sends the request for the given page.
    /// </summary>
    public void StartDiscovery( int StartingGridPage)
    {
        ClearHostListGrid();
        ServerEntryList.Clear();
        lblMessage.SetText(Language.Current.GetValue("FindingInternetServers"),
            BitmapFontType.ZektonWhiteBold, 13f);

        GetInternetServers( StartingGridPage);

    }

    /// <summary>
    /// Does not cancel anything. It only sets the status text and color from ServerEntryList: red
    /// "no servers" when the list is empty, otherwise "search complete".
    /// </summary>
    public void StopDiscovery()
    {
        if (ServerEntryList.Count == 0)
        {
            lblMessage.SetText(Language.Current.GetValue("NoServersFound"),
                BitmapFontType.ZektonWhiteBold, 13f);
            lblMessage.InnerColor = ColorMath.LightRed;
        }
        else
        {
            lblMessage.SetText(Language.Current.GetValue("SearchComplete"),
                BitmapFontType.ZektonWhiteBold, 13f);
            lblMessage.InnerColor = ColorMath.AlmostWhite;
        }
    }

    // this method is async and slow. It's called by StartDiscovery, but should
    // NEVER be called elsewhere directly.
    private void GetInternetServers( int PageToLoad)
    {
        // The page is recorded before the request, so the paging buttons and status text refer to
        // the page that was asked for.
        GetInternetServersLastPageToLoad = PageToLoad;

        // Cleared at the end of the callback below; until then, reload triggers are ignored.
        GetInternetServersWaitingOnResult = true;

        List<Pair<string, string>> args = new List<Pair<string, string>>();
        args.Add(Pair<string, string>.Create("StartingPage",  PageToLoad.ToString()));
        args.Add(Pair<string, string>.Create("ExcludeRecordsWithNoRoom", Configuration.WriteBool(excludeRecordsWithNoRoomToggle.GetIsOn())));
        args.Add(Pair<string, string>.Create("ExcludeRecordsWithDifferentVersion", Configuration.WriteBool(excludeRecordsWithDifferentVersionToggle.GetIsOn())));
        // The name filter is sent as the server-side text to match, and an empty textbox sends an
        // empty string.
        args.Add(Pair<string, string>.Create("ExcludeServerNamesNotContaining", serverNameFilterTextbox.GetText()));
        args.Add(Pair<string, string>.Create("SortOption", LastSortOption.ToString()));
        args.Add(Pair<string, string>.Create("SortUsingDescending", Configuration.WriteBool(LastSortUsingDescending)));
        //just for testing
        if (Game.Instance.GameSettings.SimulateLatency)
            args.Add(Pair<string, string>.Create("IsDevelopmentTest", Configuration.WriteBool(true)));
        // The reply is expected to hold one server per line, with fields separated by '|'. Lines
        // with 10 or fewer fields are skipped. Fields 0 to 7 hold the address, version, connected
        // players, maximum players, player accounts, turn, message and port.
        ZenmevelWebServices.Instance.InvokeWebService("BionicGetRecentHostAdvertisements", args, delegate(string ResultData) {
            lock (hostListGrid)
            {
                // The grid is emptied here as well, because it may have changed since
                // StartDiscovery cleared it.
                ClearHostListGrid();

                string[] ads = ResultData.Split('\n');

                foreach (string ad in ads)
                {
                    string[] split = ad.Split('|');
                    if (split.Length > 10)
                    {
                        //wrap in try/catch in case we encounter some kind of error while parsing (like a # of connected
                        // players formatting error)
                        try
                        {
                            string serverAddress = "";
                            if (split[0] == "SamePublicIPAsRequestor")
                            {
                                serverAddress = "HadSamePublicIP";
                            }
                            else
                            {
                                // The field is read as a signed 32-bit value and reinterpreted as
                                // unsigned before IPAddress(long) is called. For example, "-1"
                                // becomes 4294967295, which is 255.255.255.255.
                                serverAddress = (new System.Net.IPAddress((long)(uint)Convert.ToInt32(split[0]))).ToString();
                            }

                            GameVersion GameVersion = (GameVersion)Convert.ToInt16(split[1]);
                            short CurrentConnectedPlayers = Convert.ToInt16(split[2]);
                            short MaxConnectedPlayers = Convert.ToInt16(split[3]);
                            int TotalPlayerAccounts = Convert.ToInt32(split[4]);
                            int TurnNumber = Convert.ToInt32(split[5]);
                            string ServerMessage = split[6];
                            int portNumber = Convert.ToInt32(split[7]);

                            // The sound plays once for every ad that parses, not once per reply.
                            Game.Instance.PlaySound("CivilizationLevelUp", SoundType.Interface);

                            ServerEntryList.Add(new ServerEntryForFindInternetGames(
                                serverAddress,
                                ServerMessage,
                                GameVersion,
                                CurrentConnectedPlayers,
                                MaxConnectedPlayers,
                                TotalPlayerAccounts,
                                TurnNumber,
                                portNumber));
                        }
                        catch (Exception innerEx)
                        {
                            // A line that fails to convert is logged and skipped, and the
                            // remaining lines are still parsed.
                            ZenmevelDebugging.ZenmevelDebugLog("Was Unable to parse this line as a server ad due to error; line: " +
                                Environment.NewLine + ad + Environment.NewLine + "error:" + innerEx.Message,
                                    Verbosity.Displayed);
                        }
                    }
                }
            }

            // The flag is cleared first, then the grid is rebuilt from the parsed entries, and
            // last the status label is set from the final entry count.
            GetInternetServersWaitingOnResult = false;
            RefreshHostListGridFromData();
            StopDiscovery();
        });
    }
}

/// <summary>
/// Holds one parsed server ad. The Connect cell reads it to validate and connect, and the grid
/// shows its fields.
/// </summary>
public class ServerEntryForFindInternetGames
{
    public string ServerName;
    public string ServerMessage;
    public GameVersion GameVersion;
    public short CurrentConnectedPlayers;
    public short MaxConnectedPlayers;
    public int TotalPlayerAccounts;
    public int TurnNumber;
    /// <summary>
    /// The constructor does not set this field, so it keeps its default of 0.
    /// </summary>
    public int TotalNumberOfUnlocks;
    public int PortNumber;

    public ServerEntryForFindInternetGames(string ServerName, string ServerMessage, GameVersion GameVersion,
        short CurrentConnectedPlayers, short MaxConnectedPlayers, int TotalPlayerAccounts, int TurnNumber, int PortNumber)
    {
        this.ServerName = ServerName;
        this.ServerMessage = ServerMessage;
        this.GameVersion = GameVersion;
        this.CurrentConnectedPlayers = CurrentConnectedPlayers;
        this.MaxConnectedPlayers = MaxConnectedPlayers;
        this.TotalPlayerAccounts = TotalPlayerAccounts;
        this.TurnNumber = TurnNumber;
        this.PortNumber = PortNumber;
    }

    /// <summary>
    /// Hashing is delegated to the base implementation, so it does not depend on the field values.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        // Joins the server name and the server message with a space.
        return ServerName + " " + ServerMessage;
    }
}
