/*
 * Shows a single-instance window listing the player's achievements in a grid, with completion
 * date, an optional Steam column when Steamworks is running, icon, name and description.
 * SubclassInit builds the fixed layout once: a header label per tab, the grid with its header row,
 * a summary label and an OK button, registering tab controls in tabSpecificControls. Show opens
 * the window on a tab by hiding every tab control. ShowElementsForTab then makes that tab's
 * controls visible and rebuilds the grid rows from the all-time statistics and the Steam
 * completion record. The Cancel key closes the window and, outside the game start state, reopens
 * the escape menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so every caller goes through this field.
    /// </summary>
    public static AchievementsWindow Instance = new AchievementsWindow();

    /// <summary>
    /// Per-row snapshot built by PopulateAchievementsGrid before any rows are added; the icon is
    /// chosen once at construction from Complete, OnImage when complete and OffImage otherwise.
    /// </summary>
    public class AchievementStatus
    {
        public Achievement Achievement = null;
        public GameImage Icon = null;
        public bool Complete = false;
        public bool SteamComplete = false;
        /// <summary>
        /// For incomplete entries this holds the time of population, which the grid never prints
        /// because the date cell is left empty unless Complete.
        /// </summary>
        public System.DateTime CompletionDate;

        public AchievementStatus(bool Complete, System.DateTime CompletionDate, bool SteamComplete, Achievement Achievement)
        {
            this.Achievement = Achievement;
            this.Complete = Complete;
            this.CompletionDate = CompletionDate;
            this.SteamComplete = SteamComplete;
            if (this.Complete)
            {
                this.Icon = Achievement.OnImage;
            }
            else
            {
                this.Icon = Achievement.OffImage;
            }
        }
    }

    private const int MAXIMUM_HIGH_SCORES_TO_SHOW = 20;

    private const int GRID_HEIGHT = 600;

    private const AchievementsWindowTab DEFAULT_TAB = AchievementsWindowTab.Achievements;
    private AchievementsWindowTab currentTab = AchievementsWindowTab.Achievements;

    /// <summary>
    /// Length is a count sentinel, not a tab; SubclassInit loops from the first tab up to it, so
    /// with one real tab it adds one header label.
    /// </summary>
    public enum AchievementsWindowTab
    {
        Achievements,

        Length
    }

    /// <summary>
    /// Indexed by casting a tab to int, so its size must match the number of real tabs before
    /// Length.
    /// </summary>
    private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[1];

    /// <summary>
    /// Maps each tab to the controls added while it was the target of StartAddingControlsToTab;
    /// Show and SwitchToTab toggle visibility through this map.
    /// </summary>
    private Dictionary<AchievementsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<AchievementsWindowTab, List<AbstractZenmevelControl>>();
    private AchievementsWindowTab tabCurrentlyAddingControlsTo = AchievementsWindowTab.Achievements;

    private ZenmevelGrid achievementsGrid = null;
    private ZenmevelLabel achievementsSummaryLabel = null;
    private ZenmevelButton closeButton = null;

    private AchievementsWindow()
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Acts only when the tab changes, unless IsForPreShow forces a refresh; the old tab button's
    /// color is reset before currentTab moves, then the new one is highlighted, so the order of
    /// these lines matters.
    /// </summary>
    private void SwitchToTab(AchievementsWindowTab NewTab, bool IsForPreShow)
    {
        if (this.currentTab != NewTab || IsForPreShow)
        {
            this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
            this.currentTab = NewTab;
            this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;
            HideAllTabSpecificElements();
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            ShowElementsForTab(this.currentTab);
        }
    }

    /// <summary>
    /// Must run before any control is added for a tab, because AddControlToCurrentTab reads the
    /// dictionary by indexer and would throw KeyNotFoundException for a missing key; it also starts
    /// a new alternate content section in the unioned area opened by BeginUnionedArea.
    /// </summary>
    private void StartAddingControlsToTab(AchievementsWindowTab Tab)
    {
        this.tabCurrentlyAddingControlsTo = Tab;
        if (!this.tabSpecificControls.ContainsKey(this.tabCurrentlyAddingControlsTo))
        {
            this.tabSpecificControls.Add(this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
        }
        base.StartNewAlternateContentForUnionedArea();
    }

    private void AddControlToCurrentTab(AbstractZenmevelControl Control)
    {
        this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
    }

    private void HideAllTabSpecificElements()
    {
        foreach (KeyValuePair<AchievementsWindowTab, List<AbstractZenmevelControl>> kvp in this.tabSpecificControls)
        {
            foreach (AbstractZenmevelControl control in kvp.Value)
            {
                control.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Throws if the tab never had controls registered, since the dictionary is read by indexer;
    /// for the Achievements tab it also rebuilds the grid, so each show reflects current
    /// statistics.
    /// </summary>
    private void ShowElementsForTab(AchievementsWindowTab Tab)
    {
        List<AbstractZenmevelControl> controls = this.tabSpecificControls[Tab];
        foreach (AbstractZenmevelControl control in controls)
        {
            control.IsVisible = true;
        }
        switch (Tab)
        {
            case AchievementsWindowTab.Achievements:
                PopulateAchievementsGrid();
                break;
        }
    }

    protected override void SubclassInit()
    {
        // init header
        ZenmevelLabel navHeaderLabel = null;
        this.BeginRow();
        for (AchievementsWindowTab tab = AchievementsWindowTab.Achievements; tab < AchievementsWindowTab.Length; tab++)
        {
            // The text comes from a localized key built from the enum name, e.g.
            // "AchievementsWindowTab_Achievements"; only the last label is kept, and it is
            // centered after SetFromControls.
            navHeaderLabel = AddLabel(120, 26, Language.Current.GetValue("AchievementsWindowTab_" + tab.ToString()), BitmapFontType.ZektonWhiteBold, 13f);
        }
        this.EndRow();

        this.EndLayoutHorizontalSectionAndStartAnother();

        this.BeginUnionedArea();

        this.StartAddingControlsToTab(AchievementsWindowTab.Achievements);

        const int MinWidth = 90;
        const int MinNameWidth = 68;
        const int MinDescWidth = 190;

        const int MaxDescWidth = 320;
        // Total grid width is the sum of the column widths plus 2 per gap: without Steam
        // 90+2+68+2+190+2+320 = 674, and with Steam another 90+2 gives 766.
        int achievementsGridWidth = MinWidth + 2 + (SteamworksController.IsRunning ? MinWidth + 2 : 0) + MinNameWidth + 2 + MinDescWidth + 2 + MaxDescWidth;

        ZenmevelGridColumnDefinition col;
        ZenmevelGridRow row;
        ZenmevelGridCell cell;

        int innerAchievementsGridWidth = achievementsGridWidth;

        // The grid is registered with the Achievements tab so it is hidden and shown together with
        // that tab.
        this.AddControlToCurrentTab(this.achievementsGrid = this.AddZenmevelGrid(achievementsGridWidth, GRID_HEIGHT));
        // The first row is the header row; PopulateAchievementsGrid clears rows from index 1
        // onward, leaving it in place.
        row = this.achievementsGrid.AddRow();
        row.MinimumHeight = MAXIMUM_HIGH_SCORES_TO_SHOW;
        row.MaximumHeight = 60;

        // Each header cell is followed by AddColumn with equal minimum and maximum width, which
        // fixes that column's width; the order of cells here matches the order data cells are
        // added per row.
        cell = row.AddCell(Language.Current.GetValue("Achievements_Complete"), true);
        cell.ForegoundColor = ColorMath.LightYellow;
        cell.BackgroundColor = Color.black;
        col = this.achievementsGrid.AddColumn();
        col.MinimumWidth = MinWidth;
        col.MaximumWidth = MinWidth;

        // The Steam column exists only when Steamworks is running at init, and
        // PopulateAchievementsGrid checks the same flag, so the cell count per row lines up with
        // the columns.
        if (SteamworksController.IsRunning)
        {
            cell = row.AddCell(Language.Current.GetValue("Achievements_Steam"), true);
            cell.ForegoundColor = ColorMath.LightYellow;
            cell.BackgroundColor = Color.black;
            col = this.achievementsGrid.AddColumn();
            col.MinimumWidth = MinWidth;
            col.MaximumWidth = MinWidth;
        }

        // The header cell for the icon column is blank.
        cell = row.AddCell("", true);
        col = this.achievementsGrid.AddColumn();
        col.MinimumWidth = MinNameWidth;
        col.MaximumWidth = MinNameWidth;

        cell = row.AddCell(Language.Current.GetValue("Achievements_Name"), true);
        cell.ForegoundColor = ColorMath.LightYellow;
        cell.BackgroundColor = Color.black;
        col = this.achievementsGrid.AddColumn();
        col.MinimumWidth = MinDescWidth;
        col.MaximumWidth = MinDescWidth;

        cell = row.AddCell(Language.Current.GetValue("Achievements_Description"), true);
        cell.ForegoundColor = ColorMath.LightYellow;
        cell.BackgroundColor = Color.black;
        col = this.achievementsGrid.AddColumn();
        col.MinimumWidth = MaxDescWidth;
        col.MaximumWidth = MaxDescWidth;

        // The summary label spans the grid width; its text is set each time the grid is populated.
        this.AddControlToCurrentTab(this.achievementsSummaryLabel = this.AddLabel(innerAchievementsGridWidth, MAXIMUM_HIGH_SCORES_TO_SHOW, "", BitmapFontType.ZektonWhiteBold, 13f));

        // The OK button is not tab-specific, so it stays visible on every tab; clicking it only
        // hides the window.
        this.closeButton = this.AddButton(200, 26, Language.Current.GetValue("OK"), delegate (bool a) { ShouldBeDrawnNextGUIFrame = false; });

        //finalize
        this.SetFromControls();
        // Centers the header label across the window after SetFromControls has sized it, e.g. a
        // window 800 wide and a label 120 wide give x = 340.
        navHeaderLabel.childBounds.x = this.Bounds.width / 2f - navHeaderLabel.childBounds.width / 2f;
        navHeaderLabel.CenterHorizontally = true;
    }

    protected override void SubclassPreShow()
    {
        // Pins the close button to the bottom-right corner of the window bounds.
        this.closeButton.childBounds.y = this.Bounds.height - this.closeButton.childBounds.height;
        this.closeButton.childBounds.x = this.Bounds.width - this.closeButton.childBounds.width;
        this.CenterWindow();
    }

    protected override bool SubclassPreRender()
    {
        // Recentering on every frame keeps the window centered on screen.
        this.CenterWindow();
        return true;
    }

    /// <summary>
    /// Does nothing if the window is already visible; on first use PreShow initializes the window,
    /// then all tab controls are hidden and the chosen tab's controls are shown and repopulated.
    /// </summary>
    public void Show(AchievementsWindowTab Tab)
    {
        if (this.ShouldBeDrawnNextGUIFrame == false)
        {
            if (this.HasInitialized == false)
            {
                this.PreShow();
            }
            this.ShouldBeDrawnNextGUIFrame = true;
            this.currentTab = Tab;
            HideAllTabSpecificElements();
            ShowElementsForTab(this.currentTab);
        }
    }

    private void PopulateAchievementsGrid()
    {
        // Clears from row index 1 so the header row from SubclassInit stays before the data rows
        // are appended again.
        this.achievementsGrid.ClearRowCellContents(1, true);

        bool Complete;
        bool SteamComplete;

        int topAchievementsPopulated = 0;
        int allTimeAchievementsCompleted = 0;

        int goldAchievementsPopulated = 0;
        int goldAchievementsCompleted = 0;
        int silverAchievementsPopulated = 0;
        int silverAchievementsCompleted = 0;
        int bronzeAchievementsPopulated = 0;
        int bronzeAchievementsCompleted = 0;

        List<AchievementStatus> achievementStatuses = new List<AchievementStatus>();

        AchievementType achievementType;
        Achievement achievement;

        // Walks achievement types in display order; types with no Achievement entry, or marked not
        // to be displayed, are skipped and not counted.
        for (int i = 0; i < Achievement.AchievementTypesInDisplayOrder.Count; i++)
        {
            achievementType = Achievement.AchievementTypesInDisplayOrder[i];
            if (!Achievement.Achievements.ContainsKey(achievementType))
            {
                continue;
            }
            achievement = Achievement.Achievements[achievementType];
            if (!achievement.IsToBeDisplayed)
            {
                continue;
            }

            Complete = false;
            SteamComplete = false;

            // Completion comes from the all-time statistics, whose value for the type is the
            // completion date used below; Steam completion is tracked separately and does not
            // affect Complete or the counts.
            if (Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey(achievement.Type))
            {
                Complete = true;
                allTimeAchievementsCompleted++;
            }

            if (Game.Instance.GameSettings.CompletedAchievementsSteam.ContainsKey(achievement.Type))
            {
                SteamComplete = true;
            }

            achievementStatuses.Add(new AchievementStatus(Complete, Complete ? Game.Instance.GameSettings.AllTimeStatistics.Achievements[achievement.Type] : System.DateTime.Now, SteamComplete, achievement));

            topAchievementsPopulated++;
            // Any level other than Gold or Silver is counted as bronze.
            switch (achievement.Level)
            {
                case AchievementLevel.Gold:
                    goldAchievementsPopulated++;
                    if (Complete) goldAchievementsCompleted++;
                    break;
                case AchievementLevel.Silver:
                    silverAchievementsPopulated++;
                    if (Complete) silverAchievementsCompleted++;
                    break;
                default:
                    bronzeAchievementsPopulated++;
                    if (Complete) bronzeAchievementsCompleted++;
                    break;
            }
        }

        // For example, 12 completed of 40 displayed gives "12/40 " followed by the localized total
        // text.
        this.achievementsSummaryLabel.SetText(allTimeAchievementsCompleted + "/" + topAchievementsPopulated + " " + Language.Current.GetValue("Achievements_Header_Total"));

        ZenmevelGridRow row;
        ZenmevelGridCell cell;
        foreach (AchievementStatus achievementStatus in achievementStatuses)
        {
            row = this.achievementsGrid.AddRow();
            row.MinimumHeight = MAXIMUM_HIGH_SCORES_TO_SHOW;
            row.MaximumHeight = 200;

            // Cells are added in the same order as the header columns: date, optional Steam flag,
            // icon, name, description; completed rows get light green text.
            cell = row.AddCell(achievementStatus.Complete ? achievementStatus.CompletionDate.ToShortDateString() : "", BitmapFontType.ZektonWhiteBoldForParagraphsTight, 10f);
            if (achievementStatus.Complete) cell.ForegoundColor = ColorMath.LightGreen;

            if (SteamworksController.IsRunning)
            {
                cell = row.AddCell(achievementStatus.SteamComplete ? Language.Current.GetValue("Yes") : "", BitmapFontType.ZektonWhiteBoldForParagraphsTight, 10f);
            }

            cell = row.AddCell(achievementStatus.Icon);
            cell = row.AddCell(achievementStatus.Achievement.Name, BitmapFontType.ZektonWhiteBoldForParagraphsTight, 11f);
            if (achievementStatus.Complete) cell.ForegoundColor = ColorMath.LightGreen;
            cell = row.AddCell(achievementStatus.Achievement.Description, BitmapFontType.ZektonWhiteBoldForParagraphsTight, 11f);
            if (achievementStatus.Complete) cell.ForegoundColor = ColorMath.LightGreen;
        }
    }

    public void Close()
    {
        ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Cancel closes the window and, unless the game is still at its start state, opens the escape
    /// menu; returning true marks the key as handled, and every other key falls through with false.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        if (Bind == KeyBind.Cancel)
        {
            Close();
            if (Game.Instance.RunStatus != RunStatus.GameStart)
                EscapeMenu.Instance.Show();
            return true;
        }

        return false;
    }
}
