/*
 * Shows the current local profile's statistics as a two-column grid of labels and values, with a
 * close button and a button that opens the profile list. SubclassInit builds the grid once from
 * the profile's labels, leaving the value cells empty. SubclassPreShow refills the value column
 * and the title each time the window is shown. Tab handling hides every tab-specific control and
 * then reveals those of the current tab; the enum defines one tab.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProfileStatisticsWindow : AbstractZenmevelWindow {
    private enum StatisticsWindowTab {
        PlayerSquadStats,
        /// <summary>
        /// Length is not a tab; ShowElementsForTab has no case for it.
        /// </summary>
        Length
    }

    public static ProfileStatisticsWindow Instance = new ProfileStatisticsWindow();
    private const int GRID_HEIGHT = 395;
    
    /// <summary>
    /// Row labels, filled once in SubclassInit; their count sets the number of data rows and the
    /// loop bound in SubclassPreShow.
    /// </summary>
    private readonly List<string> factionStatsLabels = new List<string>();

    private ZenmevelGrid PlayerSquadStatsGrid = null;
    private readonly List<string> PlayerSquadStatsValues = new List<string>();

    private ZenmevelButton closeButton = null;

    private ZenmevelButton openProfilesButton = null;

    private StatisticsWindowTab currentTab = StatisticsWindowTab.PlayerSquadStats;

    private List<AbstractZenmevelControl> tabSpecificControls = new List<AbstractZenmevelControl>();

    private ProfileStatisticsWindow() {
        this.IsPopupAndShouldPreventOtherInput = true;
    }
    
    protected override void SubclassReinitializeForNewGame() { }

    private void SwitchToTab(StatisticsWindowTab NewTab) {
        // Choosing the current tab does nothing; otherwise every tab control hides, any open
        // dropdown or textbox closes, and then the new tab's controls show.
        if (currentTab != NewTab) {
            currentTab = NewTab;
            HideAllTabSpecificElements();
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            ShowElementsForTab(currentTab);
        }
    }
    
    protected override void SubclassInit() {
        this.SetSize(770, 530);
        Game.Instance.CurrentLocalPlayerProfile.PopulateLabels(factionStatsLabels, true, true);
        
        PlayerSquadStatsGrid = AddZenmevelGrid(740, GRID_HEIGHT);
        tabSpecificControls.Add(PlayerSquadStatsGrid);
        PlayerSquadStatsGrid.DisableDrawingOfDividers = true;
        
        {
            //Header
            ZenmevelGridRow row = PlayerSquadStatsGrid.AddRow();
            // Row 0 is this header, so data rows start at index 1.
            row.MinimumHeight = 20;
            row.MaximumHeight = 60;

            ZenmevelGridCell cell = row.AddCell(Language.Current.GetValue("Statistics_Stat"), true);
            cell.ForegoundColor = ColorMath.LightYellow;
            cell.BackgroundColor = Color.black;
            
            // The first column holds stat names, 20 to 450 wide; the second, 140 to 240 wide,
            // holds values.
            ZenmevelGridColumnDefinition Column = PlayerSquadStatsGrid.AddColumn();
            Column.MinimumWidth = 20;
            Column.MaximumWidth = 450;
            Column.Alignment = TextAlign.Right;

            cell = row.AddCell(Language.Current.GetValue("Statistics_Value"), true);
            cell.ForegoundColor = ColorMath.LightYellow;
            cell.BackgroundColor = Color.black;
            
            Column = PlayerSquadStatsGrid.AddColumn();
            Column.MinimumWidth = 140;
            Column.MaximumWidth = 240;
            Column.Alignment = TextAlign.Right;
            
            for (int i = 0; i < factionStatsLabels.Count; i++) {
                row = PlayerSquadStatsGrid.AddRow();
                row.MinimumHeight = 20;
                row.MaximumHeight = 200;

                // Each data row gets its label in column 0 and an empty cell in every other
                // column; the values are filled in on show.
                for (int j = 0; j < PlayerSquadStatsGrid.ColumnDefinitions.Count; j++)
                    if (j == 0)
                        row.AddCell(factionStatsLabels[i], false);
                    else
                        row.AddCell("", false);
            }
        }
        
        closeButton = AddButton(200, 26, Language.Current.GetValue("Close"), delegate {
                ShouldBeDrawnNextGUIFrame = false;
            });

        openProfilesButton = AddButton(200, 26, Language.Current.GetValue("ViewAllProfiles"), delegate {
            // Opens the profile list without hiding this window.
            LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        });

        this.CenterWindow();
    }

    protected override void SubclassPreShow() {
        ToolbarText = string.Format(Language.Current.GetValue("ProfileStatisticsHeader"), Game.Instance.CurrentLocalPlayerProfile.ProfileName);

        PlayerSquadStatsValues.Clear();
        Game.Instance.CurrentLocalPlayerProfile.PopulateValues(PlayerSquadStatsValues, true, false, true, false);
        
        int RowNumber;
        for (RowNumber = 0; RowNumber < factionStatsLabels.Count; RowNumber++) {
            // Offset by one to skip the header row; PopulateValues must yield at least as many
            // values as there are labels.
            PlayerSquadStatsGrid.Rows[RowNumber + 1].Cells[1].Text = PlayerSquadStatsValues[RowNumber];
        }

        // Total width of both buttons plus a 4 gap, used to centre them as a pair, e.g. two
        // 200-wide buttons give 404, so in a 770-wide window the first starts at (770 - 404) / 2 =
        // 183 and the second at 387.
        float middleOfButtons = closeButton.childBounds.width + 4 + openProfilesButton.childBounds.width;
        // Places the buttons at the bottom of the window, raised by the toolbar height.
        closeButton.childBounds.y = this.Bounds.height - closeButton.childBounds.height - ToolbarHeight;
        closeButton.childBounds.x = (this.Bounds.width - middleOfButtons) / 2;

        openProfilesButton.childBounds.y = closeButton.childBounds.y;
        openProfilesButton.childBounds.x = closeButton.childBounds.xMax + 4;

        this.CenterWindow();
    }

    public void Show() {
        // A call while already visible does nothing; otherwise the window initializes on first use
        // and then shows only the current tab's controls.
        if (ShouldBeDrawnNextGUIFrame)
            return;
        if (!HasInitialized)
            PreShow();
        ShouldBeDrawnNextGUIFrame = true;

        HideAllTabSpecificElements();
        ShowElementsForTab(currentTab);
    }

    private void HideAllTabSpecificElements() {
        foreach (AbstractZenmevelControl control in tabSpecificControls)
            control.IsVisible = false;
    }

    private void ShowElementsForTab(StatisticsWindowTab Tab) {
        const int gridStartsAt = 0;
        switch (Tab) {
            case StatisticsWindowTab.PlayerSquadStats:
                PlayerSquadStatsGrid.IsVisible = true;
                // The grid sits 2 in from the left at the top of the content area.
                PlayerSquadStatsGrid.childBounds.x = 2;
                PlayerSquadStatsGrid.childBounds.y = gridStartsAt;
                break;
        }
    }
}
