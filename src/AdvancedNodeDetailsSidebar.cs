/*
 * A singleton sidebar that, while the advanced node details overlay is active, shows one map node
 * as a two-column grid of labels and values with hover tooltips. Each frame, PerformPreGUILogic
 * decides whether it is visible and resets it when hidden. Before each render, SubclassPreRender
 * rebuilds every row through PopulateData and then sizes and places the window with
 * PositionForFrame. The node comes from the node summary window when that window is drawn,
 * otherwise from the home fleet's docked node. Sections collapse and expand through bool fields,
 * which the click delegates on their sub-header rows flip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class AdvancedNodeDetailsSidebar : AbstractZenmevelWindow
{
    /// <summary>
    /// Created eagerly through the private constructor, so this is the only instance other windows
    /// reach.
    /// </summary>
    public static AdvancedNodeDetailsSidebar Instance = new AdvancedNodeDetailsSidebar();
    /// <summary>
    /// Built once in SubclassInit. Its rows are rebuilt from scratch on every pre-render, so no row
    /// or cell outlives a frame.
    /// </summary>
    private ZenmevelGrid Grid;

    //Sections
    private bool show_Section_LocationData = false;
    /// <summary>
    /// These flags, together with the one above, all start false, so every section starts
    /// collapsed. A sub-header click flips one of them, and the next PopulateData pass adds or
    /// omits that section's rows.
    /// </summary>
    private bool show_Section_OwnerData = false;
    private bool show_Section_RCIData = false;
    private bool show_Section_PopulationData = false;
    private bool show_Section_BudgetData = false;
    /// <summary>
    /// The construction and construction-quality flags are shared by both node branches in
    /// PopulateData, so expanding either section on one kind of node leaves it expanded on the
    /// other.
    /// </summary>
    private bool show_Section_ConstructionData = false;
    private bool show_Section_ConstructionQuality = false;
    private bool show_Section_BuildingData = false;
    private bool show_Section_ResourcesData = false;
    private bool show_Section_SpaceDefensesData = false;
    private bool show_Section_CompatibilityOtherData = false;

    /// <summary>
    /// Private so that Instance is the only way to reach the sidebar. The window is fixed in place
    /// and is not auto-closed, and its placement is recomputed by PositionForFrame instead.
    /// </summary>
    private AdvancedNodeDetailsSidebar()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowerWorldMapPopups;
        this.CanBeAutoClosed = false;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ShouldDrawUnderlyingBox = true;
    }

    /// <summary>
    /// No state is reset here; the section flags keep their values.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        // The total width is the sum of the two fixed column widths plus 2 pixels after each
        // column: 290 + 2 + 150 + 2 = 444.
        int totalGridWidth = 290 + 2 + 150 + 2;
        this.Grid = this.AddZenmevelGrid(totalGridWidth, 400);
        // With FreezeFirstRow on, the first row stays in place. DoFakeRendersForInputSizing is set
        // so that sizing for input uses a fake render.
        this.Grid.FreezeFirstRow = true;
        this.Grid.DoFakeRendersForInputSizing = true;
        // The first row gets the same fixed 32-pixel height that Helper_AddHeaderRow later gives
        // the node's name row.
        ZenmevelGridRow row = this.Grid.AddRow();
        row.MinimumHeight = 32;
        row.MaximumHeight = 32;

        // The label column: left-aligned and fixed at exactly 290 pixels, because its minimum and
        // maximum widths are equal.
        ZenmevelGridColumnDefinition column = this.Grid.AddColumn();
        column.Alignment = TextAlign.Left;
        column.MinimumWidth = 290;
        column.MaximumWidth = 290;
        column.AddedWidthForTextWrapping = 10000;

        // The value column: centered and fixed at 150 pixels.
        column = this.Grid.AddColumn();
        column.Alignment = TextAlign.Center;
        column.MinimumWidth = 150;
        column.MaximumWidth = 150;
        column.AddedWidthForTextWrapping = 10000;
        this.Grid.BackgroundStyle = null;
        // The window is positioned once at init; SubclassPreRender repeats this every frame, once
        // the row count is known.
        this.PositionForFrame();
    }

    /// <summary>
    /// Runs every GUI frame and sets ShouldBeDrawnNextGUIFrame in two stages: a window-state check,
    /// then a check on the node itself.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        // The first matching branch wins, so order matters. Game start, a HUD-suppressing window,
        // no local player, the escape menu and non-simulation combat always hide the sidebar. An
        // open node summary window then forces it visible before the HUD, trial, blocking-window,
        // narrative and overlay checks are reached. Without that window, the sidebar shows only
        // when all those later checks pass and the current overlay is AdvancedNodeDetails.
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.LocalPlayerAccount == null)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.GetIsInNonSimulationCombat())
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (NodeSummaryWindow.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = true;
        else if (!Game.Instance.ShowGameHUD)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.HasTrialExpiredForThisGame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.GetBlockingWindowShowing() != null)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.QueuedNarrativePages.Count > 0)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.CurrentOverlay != OverlayType.AdvancedNodeDetails)
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = true;

        // The second stage applies the same node checks that PopulateData makes. A sidebar cleared
        // by the first stage is never shown again here.
        if (this.ShouldBeDrawnNextGUIFrame)
        {
            MetaMapNode relatedNode = this.GetRelatedNode();
            // There may be no node: the home fleet may not be docked, or the summary window may
            // have none.
            if (relatedNode == null)
                this.ShouldBeDrawnNextGUIFrame = false;
            else if (relatedNode.TypeData.IsMarketDockable)
                this.ShouldBeDrawnNextGUIFrame = false;
        }

        // Runs the base reset on every frame the sidebar is hidden, not just once when it closes.
        if (!this.ShouldBeDrawnNextGUIFrame)
            this.ReinitializeForNewGame();
    }

    /// <summary>
    /// The node selected in the summary window takes priority. Otherwise the home fleet's docked
    /// node is used, and that can be null, so every caller checks for null.
    /// </summary>
    public MetaMapNode GetRelatedNode()
    {
        if (NodeSummaryWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return NodeSummaryWindow.Instance.RelatedNode;
        return World.Instance.GetHomeFleetDockedNode(false, false);
    }

    /// <summary>
    /// The rows must be rebuilt before positioning, because PositionForFrame chooses the grid
    /// height from the row count.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        this.PopulateData();
        this.PositionForFrame();
        // Returns false when the grid has no rows; otherwise the base pre-render decides.
        if (this.Grid.Rows.Count == 0)
            return false;
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Sets the grid height, fits the window to its controls, pins it top-right, then moves it left
    /// past the notification sidebar if that sidebar is showing.
    /// </summary>
    private void PositionForFrame()
    {
        // The height has three cases: 0 when there are no rows; the screen height minus 30 when
        // the summary window is open; otherwise the screen height minus 215 (120 + 85 + 10). At an
        // ActualHeight of 1080, the last two give 1050 and 865.
        if (this.Grid.Rows.Count == 0)
            this.Grid.SetHeight(0);
        else if (NodeSummaryWindow.Instance.ShouldBeDrawnNextGUIFrame)
            this.Grid.SetHeight(Game.Instance.ActualHeight - 30);
        else
            this.Grid.SetHeight(Game.Instance.ActualHeight - (120 + 85 + 10));
        // Must follow SetHeight so that the window bounds reflect the new grid size before
        // CenterTopRightWindow anchors it.
        this.SetFromControls();
        this.CenterTopRightWindow(0, 0);

        if (NotificationSidebar.Instance.ShouldBeDrawnNextGUIFrame)
        {
            // Shifts left by the notification sidebar's width plus a 30-pixel gap. For example, a
            // Bounds.x of 1476 and a sidebar width of 300 give 1146.
            this.SetX(Mathf.RoundToInt(this.Bounds.x - NotificationSidebar.Instance.Bounds.width - 30f));
        }
    }

    /// <summary>
    /// Rebuilds all rows for the current node. The order is: a name header, optional event and
    /// disease rows, then collapsible sections chosen by node kind and enabled game mechanics, with
    /// space defenses last.
    /// </summary>
    private void PopulateData()
    {
        // Clears the previous frame's rows before any Helper_Add call appends new ones.
        this.Grid.ClearRowCellContents(0, true);

        // Both mechanic toggles are read once per rebuild and passed down, so every section in a
        // frame sees the same values.
        bool displayDetailedDataAndCalcs = GameMechanicType.DetailedPlanetStats.GetData().GetIsEnabled();
        bool rawResourcesMechanicEnabled = GameMechanicType.PlanetaryRawResources.GetData().GetIsEnabled();
        MetaMapNode node = this.GetRelatedNode();
        // These guards repeat the ones in PerformPreGUILogic, because the rebuild also runs from
        // SubclassPreRender.
        if (node == null)
            return;

        if (node.TypeData.IsMarketDockable)
            return;

        // Major dockable nodes are titled with their own name; other nodes use the generic name
        // from their type data.
        if (node.TypeData.IsMajorDockableNode)
            this.Helper_AddHeaderRow(node.IndividualName, "", null);
        else
            this.Helper_AddHeaderRow(MetaMapNodeTypeData.GetName(node, true, true), "", null);

        // In this row the event's name fills the label column and the localized "Event" text fills
        // the value column, the reverse of the disease row below.
        if (node.CurrentEvent != null)
            this.Helper_AddRow(node.CurrentEvent.Type.GetData().Name, Language.Current.GetValue("NodeSummary_Event"), node.CurrentEvent.Type.GetData().Description, false);

        // The infected-population stockpile row is only considered while a disease is present, and
        // it still needs its own show check to pass.
        if (node.CurrentDisease != DiseaseType.None)
        {
            this.Helper_AddRow(Language.Current.GetValue("NodeSummary_Disease"), node.CurrentDisease.GetData().Name, node.CurrentDisease.GetData().Description, false);
            this.Helper_DoStockpileItemTypeRow(node, StockpileItemType.InfectedPopulation);
        }

        //Section - Location Details
        this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_LocationDetails"), "", this.show_Section_LocationData, delegate(bool input) { this.show_Section_LocationData = !this.show_Section_LocationData; });
        // Each section follows one pattern. The sub-header row is always added; its delegate
        // ignores its argument and flips the section's flag; the section's rows are appended only
        // while the flag is true.
        if (this.show_Section_LocationData)
            Section_LocationData(node, displayDetailedDataAndCalcs);

        //Section - Owner Details
        this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_OwnerDetails"), "", this.show_Section_OwnerData, delegate(bool input) { this.show_Section_OwnerData = !this.show_Section_OwnerData; });
        if (this.show_Section_OwnerData)
            Section_OwnerData(node, displayDetailedDataAndCalcs);

        // Major dockable nodes can get RCI, population, income, budget, construction, quality,
        // building, resource and compatibility sections, each gated as shown. Other nodes get only
        // construction and construction quality.
        if (node.TypeData.IsMajorDockableNode)
        {
            //sub Section - RCI Details
            if (GameMechanicType.RCIData.GetData().GetIsEnabled())
            {
                this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_RCIDetails"), "", this.show_Section_RCIData, delegate(bool input) { this.show_Section_RCIData = !this.show_Section_RCIData; });
                if (this.show_Section_RCIData)
                    Section_RCIData(node, displayDetailedDataAndCalcs);
            }

            //sub Section - Population Details
            this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_PopulationDetails"), "", this.show_Section_PopulationData, delegate(bool input) { this.show_Section_PopulationData = !this.show_Section_PopulationData; });
            if (this.show_Section_PopulationData)
                Section_PopulationData(node, displayDetailedDataAndCalcs);

            // The player-income row is added only when the income is positive; zero or negative
            // income adds no row.
            int income = node.GetCreditIncomeForPlayer();
            if (income > 0)
                this.Helper_AddRow(Language.Current.GetValue("NodeSummary_IncomeForPlayer"), income.ToString(), Language.Current.GetValue("NodeSummary_IncomeForPlayerTooltip"), false);

            // Budget, construction, quality and building sections need the detailed-stats mechanic
            // on major nodes, though the construction sections appear unconditionally on other
            // nodes.
            if (displayDetailedDataAndCalcs)
            {
                //sub Section - Budget Details
                this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_BudgetDetails"), "", this.show_Section_BudgetData, delegate(bool input) { this.show_Section_BudgetData = !this.show_Section_BudgetData; });
                if (this.show_Section_BudgetData)
                    Section_BudgetData(node, displayDetailedDataAndCalcs);

                //sub Section - Construction Details
                this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_ConstructionDetails"), "", this.show_Section_ConstructionData, delegate(bool input) { this.show_Section_ConstructionData = !this.show_Section_ConstructionData; });
                if (this.show_Section_ConstructionData)
                    Section_ConstructionData(node, displayDetailedDataAndCalcs);

                //sub Section - Construction Quality
                this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_ConstructionQuality"), "", this.show_Section_ConstructionQuality, delegate(bool input) { this.show_Section_ConstructionQuality = !this.show_Section_ConstructionQuality; });
                if (this.show_Section_ConstructionQuality)
                    Section_ConstructionQuality(node, displayDetailedDataAndCalcs);

                //sub Section - Building Data
                this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_BuildingDetails"), "", this.show_Section_BuildingData, delegate(bool input) { this.show_Section_BuildingData = !this.show_Section_BuildingData; });
                // The raw-resources flag is passed so that buildings needing that mechanic are
                // hidden when it is off.
                if (this.show_Section_BuildingData)
                    Section_BuildingData(node, displayDetailedDataAndCalcs, rawResourcesMechanicEnabled);
            }

            // The resources section exists only when the raw-resources mechanic is on, whatever
            // the detailed-stats setting.
            if (rawResourcesMechanicEnabled)
            {
                //sub Section - Resources Details
                this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_ResourcesDetails"), "", this.show_Section_ResourcesData, delegate(bool input) { this.show_Section_ResourcesData = !this.show_Section_ResourcesData; });
                if (this.show_Section_ResourcesData)
                    Section_ResourcesData(node, displayDetailedDataAndCalcs);
            }

            if (displayDetailedDataAndCalcs)
            {
                //sub Section - Compatibility/Other Details
                this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_CompatibilityOtherDetails"), "", this.show_Section_CompatibilityOtherData, delegate(bool input) { this.show_Section_CompatibilityOtherData = !this.show_Section_CompatibilityOtherData; });
                if (this.show_Section_CompatibilityOtherData)
                    Section_CompatibilityOtherData(node);
            }
        }
        else
        {
            //sub Section - Construction Details
            this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_ConstructionDetails"), "", this.show_Section_ConstructionData, delegate(bool input) { this.show_Section_ConstructionData = !this.show_Section_ConstructionData; });
            // For nodes that are not major dockable nodes, these sections show regardless of the
            // detailed-stats toggle.
            if (this.show_Section_ConstructionData)
                Section_ConstructionData(node, displayDetailedDataAndCalcs);

            //sub Section - Construction Quality
            this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_ConstructionQuality"), "", this.show_Section_ConstructionQuality, delegate(bool input) { this.show_Section_ConstructionQuality = !this.show_Section_ConstructionQuality; });
            if (this.show_Section_ConstructionQuality)
                Section_ConstructionQuality(node, displayDetailedDataAndCalcs);
        }


        //Section - Space Defenses
        this.Helper_AddSubHeaderRow(Language.Current.GetValue("AdvancedSection_SpaceDefensesDetails"), "", this.show_Section_SpaceDefensesData, delegate(bool input) { this.show_Section_SpaceDefensesData = !this.show_Section_SpaceDefensesData; });
        // Space defenses come last and are added for every node kind.
        if (this.show_Section_SpaceDefensesData)
            Section_SpaceDefensesData(node, displayDetailedDataAndCalcs);

    }

    /// <summary>
    /// Shows the location type, owner compatibility for non-player major nodes, land and junk
    /// figures when detailed stats are on, then moon rows.
    /// </summary>
    private void Section_LocationData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        // Uses the planet's own type when it has one other than None; otherwise it falls back to
        // the node type's non-race-specific name and description.
        if (node.PlanetTypeData != null && node.PlanetTypeData.Type != PlanetType.None)
            this.Helper_AddRow(node.PlanetTypeData.Name, Language.Current.GetValue("NodeSummary_LocationType"), node.PlanetTypeData.Description, false);
        else
            this.Helper_AddRow(node.TypeData.NonRaceSpecificName, Language.Current.GetValue("NodeSummary_LocationType"), node.TypeData.Description, false);

        // Compatibility is the owner's value for this node, formatted with two decimals, so 0.8
        // shows as "0.80".
        if (node.TypeData.IsMajorDockableNode && !node.GetIsPlayerOwned(false))
        {
            this.Helper_AddRow(Language.Current.GetValue("NodeSummary_OwnerCompatibility"), node.Owner.State.GetCompatibilityFor(node).ToString("0.00"), Language.Current.GetValue("NodeSummary_PlanetCompatibility"), false);
        }

        if (areDetailedStatsEnabled && node.TypeData.IsMajorDockableNode)
        {
            // Goes through the int overload of Helper_AddRow, so 1234 shows as "1,234m km^2" and
            // values at or below zero are grayed.
            this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_LandArea"), node.UsableLandArea, "m km^2", Language.Current.GetValue("AdvancedDetailsTooltip_LandArea"));

            string extraTooltipText = "";
            // The tooltip suffix shows the expansion budget share as a percentage with up to two
            // decimals, so a fraction of 0.125 shows as "12.5".
            extraTooltipText = "\n\n" + string.Format(Language.Current.GetValue("AdvancedDetails_UnusableLandArea_TooltipSuffix"), (node.BudgetPercentages[PlanetaryBudgetCategory.UsableLandAreaExpansion] * 100).ToString("0.##"));
            this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_UnusableLandArea"), node.UnusableLandArea, "m km^2", Language.Current.GetValue("AdvancedDetailsTooltip_UnusableLandArea") + extraTooltipText);

            this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_SpaceJunkBuildup"), node.SpaceJunkBuildup, "", Language.Current.GetValue("PlanetInventoryTooltip_SpaceJunkBuildup"));
        }

        // Adds the uncolonized-moons stockpile row, then one row per raw resource type that has
        // colonized moons.
        if (node.TypeData.IsMajorDockableNode)
        {
            this.Helper_DoStockpileItemTypeRow(node, StockpileItemType.UncolonizedMoons);
            // Walks every raw resource type from Cesium up to the Length sentinel. Types with no
            // colonized moons are skipped, and the empty tooltip means these rows get no
            // mouseover.
            for (PlanetRawResourceType curType = PlanetRawResourceType.Cesium; curType < PlanetRawResourceType.Length; curType++)
            {
                int colonizedAmount = node.ColonizedMoonsForResources[curType];
                if (colonizedAmount > 0)
                    this.Helper_AddRow(string.Format(Language.Current.GetValue("ColonizedMoonType"), curType.GetData().Name), colonizedAmount, "", "");
            }
        }
    }

    /// <summary>
    /// Lists ownership rows. Player-owned nodes show control and any outsourcing contract; other
    /// nodes show the owner race, influence, alliance, informant status and diplomat status.
    /// </summary>
    private void Section_OwnerData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        // GetIsPlayerOwned(true) is used throughout this method, while Section_LocationData and
        // the first defenses row use GetIsPlayerOwned(false).
        if (node.GetIsPlayerOwned(true))
        {
            this.Helper_AddRow(Language.Current.GetValue("NodeSummary_OwnerSmall"), Language.Current.GetValue("NodeSummaryWindow_ControlledByYou"), "", false);
            if (node.OutsourcedContract != null)
                this.Helper_AddRow(string.Format(Language.Current.GetValue("OutsourcedFor"), node.OutsourcedContract.TypeData.Name), string.Format(Language.Current.GetValue("NodeSummaryWindow_Outsourced"), node.OutsourcedContractRemainingTime), "", false);
        }
        else
        {
            // Both cells start with the owner's color markup. The tooltip switches back to white
            // before the owner description.
            this.Helper_AddRow(Language.Current.GetValue("NodeSummary_OwnerSmall"), node.Owner.ColorHex + node.Owner.NamePlural, node.Owner.ColorHex + node.Owner.NamePlural + "[#ffffff]\n" + node.Owner.Description, false);
            // Builds the influence tooltip: an attitudes prefix followed by one line for each race
            // in World.Races except the owner, giving the owner's attitude toward that race.
            string buffer = Language.Current.GetValue("AttitudesPrefix") + "[#ffffff]";
            for (int i = 0; i < World.Instance.Races.Count; i++)
            {
                RaceState state = World.Instance.Races[i];
                // The owner is matched by reference to its own RaceState and skipped, so it never
                // lists an attitude toward itself.
                if (state == node.Owner.State)
                    continue;
                String attitude = node.Owner.State.GetAttitudeString(state.TypeData.Type);
                buffer = buffer + "\n" + string.Format(Language.Current.GetValue("AttitudesLine"), state.TypeData.Name, attitude);
            }

            if (!node.GetIsPlayerOwned(true))
                this.Helper_AddRow(Language.Current.GetValue("NodeSummary_InfluenceWithOwner"), node.Owner.State.GetInfluenceString(), buffer, false);
            // An alliance row appears only when the owner is in an alliance other than None.
            if (node.Owner.State.CurrentAlliance != AllianceType.None)
            {
                this.Helper_AddRow(Language.Current.GetValue("NodeSummary_OwnerAlliance"), node.Owner.State.CurrentAlliance.GetData().Name, node.Owner.State.CurrentAlliance.GetData().Description, false);
            }

            if (node.TypeData.IsMajorDockableNode)
            {
                if (!node.GetIsPlayerOwned(true))
                {
                    // A major node that is not player-owned always gets exactly one of the two
                    // informant rows, worded by whether the player has an informant there.
                    if (node.HasPlayerInformant)
                        this.Helper_AddRow(Language.Current.GetValue("NodeSummary_HasInformant"), "", Language.Current.GetValue("NodeSummary_InformantTooltip"), false);
                    else
                        this.Helper_AddRow(Language.Current.GetValue("NodeSummary_HasNoInformant"), "", Language.Current.GetValue("NodeSummary_NoInformantTooltip"), false);
                }
            }
        }

        // Runs after both branches, but only for nodes that are not player-owned. The diplomat
        // status belongs to the owner race, not to the node.
        if (!node.GetIsPlayerOwned(true))
        {
            if (node.Owner.State.HasPlayerDiplomat)
                this.Helper_AddRow(Language.Current.GetValue("NodeSummary_HasDiplomat"), "", Language.Current.GetValue("NodeSummary_DiplomatTooltip"), false);
            else
                this.Helper_AddRow(Language.Current.GetValue("NodeSummary_HasNoDiplomat"), "", Language.Current.GetValue("NodeSummary_NoDiplomatTooltip"), false);
        }
    }

    /// <summary>
    /// Adds one row per RCI bar type from Economic up to the Length sentinel. Each row shows the
    /// bar's literal impact and its named range, and the tooltip breaks down that impact.
    /// </summary>
    private void Section_RCIData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        for (RCIBarType curBarType = RCIBarType.Economic; curBarType < RCIBarType.Length; curBarType++)
        {
            // The DisplayOnly_LiteralValue mode supplies the number that is both shown and used to
            // look up the range name.
            float amount = node.GetRCIImpact(curBarType, RCIImpact.DisplayOnly_LiteralValue);
            // The range name is found from the amount, so it always matches the number displayed
            // next to it.
            string name = RCIRangeTypeData.GetRangeFor(amount).GetData().Name;
            ZenmevelCharacterBuffer extraDataBuffer = new ZenmevelCharacterBuffer();
            // The tooltip opens with the bar name in a highlight color, then the value to at most
            // two decimals and the range in parentheses, for example "2.5 (name)".
            extraDataBuffer.Add("[#ffee9c]").Add(curBarType.GetData().Name).Add("[#ffffff] ").Add(amount.ToString("0.##")).Add(" (").Add(name).Add(")");
            // Only the one bar equal to the node's trending value gets a trend line, rising or
            // falling according to TrendingPositive.
            if (node.TrendingRCIValue == curBarType)
            {
                extraDataBuffer.Add("\n");
                if (node.TrendingPositive)
                    extraDataBuffer.Add(Language.Current.GetValue("OverlayDataRCITrendingUp"));
                else
                    extraDataBuffer.Add(Language.Current.GetValue("OverlayDataRCITrendingDown"));
            }
            extraDataBuffer.Add("[#ffffff]\n");
            extraDataBuffer.Add(curBarType.GetData().Description);
            // The node appends its itemized impacts for this bar after the description, so they
            // end the tooltip.
            node.WriteSpecificRCIImpactsToBuffer(curBarType, extraDataBuffer);

            string fieldDisplay = "";

            // The trending bar's label is prefixed with the trend text and a colon, so it stands
            // out from the other bars.
            if (node.TrendingRCIValue == curBarType)
            {
                fieldDisplay += node.TrendingPositive ? Language.Current.GetValue("OverlayDataRCITrendingUp") : Language.Current.GetValue("OverlayDataRCITrendingDown");
                fieldDisplay += ":[#ffffff]   ";
            }

            fieldDisplay += curBarType.GetData().Name;

            // 3.456 shows as "3.46 (name)". The row is never grayed, even for zero or negative
            // values.
            string valueDisplay = amount.ToString("0.##") + " (" + name + ")";

            this.Helper_AddRow(fieldDisplay, valueDisplay, extraDataBuffer.ToString(), false);
        }
    }

    /// <summary>
    /// Shows population totals and the civilian/soldier split, the combat multiplier, birth and
    /// death rates when detailed stats are on, minorities, some stockpiles, and spy probes by race.
    /// </summary>
    private void Section_PopulationData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        // Goes through the int overload, so a zero population shows as "0m" grayed.
        Helper_AddRow(Language.Current.GetValue("AdvancedDetails_TotalPopulation"), node.GetTotalPopulation(true), "m", Language.Current.GetValue("PlanetInventoryTooltip_Population"));

        if (areDetailedStatsEnabled)
        {
            Helper_AddRow(Language.Current.GetValue("AdvancedDetails_EquilibriumPopulation"), node.GetEquilibriumPopulation(), "m", Language.Current.GetValue("AdvancedDetailsTooltip_EquilibriumPopulation"));
        }

        // The owner's desired soldier share picks the rows. At 0 or below only civilians show.
        // Between 0 and 1, civilians, soldiers and ground power show. At 1 or above only soldiers
        // and ground power show.
        if (node.Owner.DesiredGroundSoldierPercentage <= 0)
            Helper_AddRow(ProfessionType.Civilians.GetData().Name, node.Population[ProfessionType.Civilians], "m", Language.Current.GetValue("PlanetInventoryTooltip_Civilians"));
        else if (node.Owner.DesiredGroundSoldierPercentage < 1)
        {
            Helper_AddRow(ProfessionType.Civilians.GetData().Name, node.Population[ProfessionType.Civilians], "m", Language.Current.GetValue("PlanetInventoryTooltip_Civilians"));
            Helper_AddRow(ProfessionType.GroundSoldiers.GetData().Name, node.Population[ProfessionType.GroundSoldiers], "m", Language.Current.GetValue("PlanetInventoryTooltip_Soldiers"));
            Helper_AddRow(Language.Current.GetValue("PlanetInventory_GroundPower"), Configuration.GetNumberFormattedBillionsTrillions(node.GetEffectiveLocalGroundPower(true, false), true), Language.Current.GetValue("PlanetInventoryTooltip_GroundPower"), false);
        }
        else
        {
            // A betrayal-controlled owner gets a different soldiers label over the same soldier
            // count.
            if (node.Owner.State.IsBetrayalControlledRace)
                Helper_AddRow(Language.Current.GetValue("HydralStandinRace_PopulationSoldiers"), node.Population[ProfessionType.GroundSoldiers], "m", Language.Current.GetValue("PlanetInventoryTooltip_Soldiers"));
            else
                Helper_AddRow(ProfessionType.GroundSoldiers.GetData().Name, node.Population[ProfessionType.GroundSoldiers], "m", Language.Current.GetValue("PlanetInventoryTooltip_Soldiers"));
            Helper_AddRow(Language.Current.GetValue("PlanetInventory_GroundPower"), Configuration.GetNumberFormattedBillionsTrillions(node.GetEffectiveLocalGroundPower(true, false), true), Language.Current.GetValue("PlanetInventoryTooltip_GroundPower"), false);
        }

        // "#.##" drops a leading zero, so 0.75 shows as ".75" and 1.5 shows as "1.5".
        float amount = node.GetLocalGroundCombatMultiplier(true, true);
        // The parts text is read right after the multiplier call and appended to the tooltip on
        // its own line.
        string groundCombatTooltip = node.LocalGroundCombatMultiplierParts;
        Helper_AddRow(Language.Current.GetValue("PlanetInventory_LocalGroundCombatMultiplier"), amount.ToString("#.##"), Language.Current.GetValue("PlanetInventory_LocalGroundCombatMultiplier_Tooltip") + "\n" + groundCombatTooltip, false);

        Helper_DoStockpileItemTypeRow(node, StockpileItemType.PersonnelTransports);

        if (areDetailedStatsEnabled)
        {
            // Children are shown as one total of all nine cohorts under the first cohort's name.
            // Robotic owners get no children row.
            if (!node.Owner.IsRobotic)
                Helper_AddRow(ProfessionType.Children1.GetData().Name, node.Population[ProfessionType.Children1] + node.Population[ProfessionType.Children2] + node.Population[ProfessionType.Children3] + node.Population[ProfessionType.Children4] + node.Population[ProfessionType.Children5] + node.Population[ProfessionType.Children6] + node.Population[ProfessionType.Children7] + node.Population[ProfessionType.Children8] + node.Population[ProfessionType.Children9], "m", Language.Current.GetValue("PlanetInventoryTooltip_Children"));

            // BirthDeathRateParts is read straight after each Calculate call, so each tooltip
            // holds whatever that call left in it. Reordering these lines would pair tooltips with
            // the wrong values.
            int birthRateMin = node.CalculateMinimumBirthRate(node.Owner.Type, true, true);
            string birthRateMinTooltip = node.BirthDeathRateParts;
            int birthRateMax = node.CalculateMaximumBirthRate(node.Owner.Type, true, true);
            string birthRateMaxTooltip = node.BirthDeathRateParts;
            // Robotic owners see the same two birth-rate numbers under manufacturing-rate labels
            // and tooltips.
            if (node.Owner.IsRobotic)
            {
                Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ManufacturingRate_Min"), birthRateMin, "m", Language.Current.GetValue("AdvancedDetailsTooltip_ManufacturingRate_Min") + "\n" + birthRateMinTooltip);
                Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ManufacturingRate_Max"), birthRateMax, "m", Language.Current.GetValue("AdvancedDetailsTooltip_ManufacturingRate_Max") + "\n" + birthRateMaxTooltip);
            }
            else
            {
                Helper_AddRow(Language.Current.GetValue("AdvancedDetails_BirthRate_Min"), birthRateMin, "m", Language.Current.GetValue("AdvancedDetailsTooltip_BirthRate_Min") + "\n" + birthRateMinTooltip);
                Helper_AddRow(Language.Current.GetValue("AdvancedDetails_BirthRate_Max"), birthRateMax, "m", Language.Current.GetValue("AdvancedDetailsTooltip_BirthRate_Max") + "\n" + birthRateMaxTooltip);
            }

            // Death rates follow the same read-after-call pattern and use the same labels for
            // robotic and organic owners.
            int deathRateMin = node.CalculateMinimumDeathRate(node.Owner.Type, true);
            string deathRateMinTooltip = node.BirthDeathRateParts;
            int deathRateMax = node.CalculateMaximumDeathRate(node.Owner.Type, true);
            string deathRateMaxTooltip = node.BirthDeathRateParts;
            Helper_AddRow(Language.Current.GetValue("AdvancedDetails_DeathRate_Min"), deathRateMin, "m", Language.Current.GetValue("AdvancedDetailsTooltip_DeathRate_Min") + "\n" + deathRateMinTooltip);
            Helper_AddRow(Language.Current.GetValue("AdvancedDetails_DeathRate_Max"), deathRateMax, "m", Language.Current.GetValue("AdvancedDetailsTooltip_DeathRate_Max") + "\n" + deathRateMaxTooltip);
        }

        // Walks every race from Acutian up to the Length sentinel and adds one row for each
        // nonzero minority group it hosts here.
        for (RaceType curRace = RaceType.Acutian; curRace < RaceType.Length; curRace++)
        {
            ZenmevelEnumIndexedArray_MinorityPopulationType<int> arrayToSearch = node.MinorityPopulation[curRace];
            // A race with no minority array for this node is skipped.
            if (arrayToSearch == null)
                continue;
            for (MinorityPopulationType curType = MinorityPopulationType.Expatriate; curType < MinorityPopulationType.Length; curType++)
            {
                int minorityAmount = arrayToSearch[curType];
                // Zero amounts are skipped, so only groups that exist get rows. The label and
                // tooltip keys are built from the minority type's enum name.
                if (minorityAmount == 0)
                    continue;
                Helper_AddRow(string.Format(Language.Current.GetValue("AdvancedDetails_MinorityPopulation"), curRace.GetData().Name, Language.Current.GetValue("MinorityPopulationType_" + curType.ToString())), minorityAmount, "m", Language.Current.GetValue("AdvancedDetailsTooltip_MinorityType_" + curType.ToString()));
            }
        }

        // Each stockpile row appears only if its item type's show check passes for this node.
        Helper_DoStockpileItemTypeRow(node, StockpileItemType.Smugglers);
        Helper_DoStockpileItemTypeRow(node, StockpileItemType.AntiFederationDemonstrators);
        Helper_DoStockpileItemTypeRow(node, StockpileItemType.AntiFederationInsurgents);

        // Adds one row for each race with at least one spy probe here. The string overload is
        // used, so these rows are never grayed.
        for (RaceType curRace = RaceType.Acutian; curRace < RaceType.Length; curRace++)
        {
            int probesAmount = node.SpyProbesByRace[curRace];
            if (probesAmount <= 0)
                continue;
            this.Helper_AddRow(string.Format(Language.Current.GetValue("PlanetaryInventoryField_SpyProbes"), curRace.GetData().Name), probesAmount.ToString(), Language.Current.GetValue("PlanetInventoryTooltip_SpyProbes"), false);
        }
    }

    /// <summary>
    /// Adds one row per budget category from ArmadaImprovement up to the Length sentinel.
    /// </summary>
    private void Section_BudgetData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        for (PlanetaryBudgetCategory curType = PlanetaryBudgetCategory.ArmadaImprovement; curType < PlanetaryBudgetCategory.Length; curType++)
        {
            // Shows the effective share as a percentage with up to two decimals, so 0.3333 shows
            // as "33.33%". The name and tooltip keys are built from the category's enum name.
            Helper_AddRow(Language.Current.GetValue("PlanetaryBudgetCategory_Name_" + curType.ToString()), (node.GetEffectiveBudgetPercentage(curType) * 100).ToString("0.##") + "%", Language.Current.GetValue("BudgetLineItem") + Language.Current.GetValue("PlanetaryBudgetCategory_Name_" + curType.ToString()) + "\n" + Language.Current.GetValue("PlanetaryBudgetCategory_Tooltip_" + curType.ToString()), false);
        }

    }

    /// <summary>
    /// Delegates to Helper_DoConstructionRows, which applies its own major-node and progress
    /// checks.
    /// </summary>
    private void Section_ConstructionData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        Helper_DoConstructionRows(node);
    }

    /// <summary>
    /// Shows the armada and building construction multipliers. Their number formats come from
    /// Configuration according to each value's magnitude.
    /// </summary>
    private void Section_ConstructionQuality(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        // The multiplier's parts text is appended directly to the tooltip text, with no separator
        // added here.
        float ArmadaMultiplier = node.GetDefenseShipConstructionMultiplier(true);
        this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ArmadaConstructionMultiplier"), ArmadaMultiplier.ToString(Configuration.GetStringFormatForMagnitude(ArmadaMultiplier, 2)), Language.Current.GetValue("AdvancedDetails_ArmadaConstructionMultiplier_Tooltip") + node.DefenseConstructionMultiplierParts, false);

        float BuildingMultiplier = node.GetBuildingConstructionMultiplier(true);
        this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_BuildingConstructionMultiplier"), BuildingMultiplier.ToString(Configuration.GetStringFormatForMagnitude(BuildingMultiplier, 2)), Language.Current.GetValue("AdvancedDetails_BuildingConstructionMultiplier_Tooltip") + node.BuildingConstructionMultiplierParts, false);
    }

    /// <summary>
    /// Adds one row per building type the node has, in the alphabetical order of ListByAlpha.
    /// </summary>
    private void Section_BuildingData(MetaMapNode node, bool areDetailedStatsEnabled, bool areRawResourcesEnabled)
    {
        for (int i = 0; i < NodeBuildingTypeData.ListByAlpha.Count; i++)
        {
            NodeBuildingTypeData curBuilding = NodeBuildingTypeData.ListByAlpha[i];
            // Building types with a count of zero or less are skipped.
            if (node.Buildings[curBuilding.Type] <= 0)
                continue;
            // Buildings marked as needing raw resources are hidden while that mechanic is off.
            if (curBuilding.RequiresRawResourcesMechanicFORDISPLAY && !areRawResourcesEnabled)
                continue;
            // The label is the localized sort-group text followed directly by the building name.
            Helper_AddRow(Language.Current.GetValue("BuildingSortGroup_" + curBuilding.SortGroup) + curBuilding.Name, node.Buildings[curBuilding.Type].ToString(), Language.Current.GetValue("BuildingSortGroup_" + curBuilding.SortGroup) + curBuilding.Name + "\n" + curBuilding.Description, false);
        }
    }

    /// <summary>
    /// For each raw resource, shows monthly generation, stores, and outgoing and incoming
    /// trade-route totals. It then adds one summary row for each other planet this node trades
    /// with.
    /// </summary>
    private void Section_ResourcesData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        for (PlanetRawResourceType curResource = PlanetRawResourceType.Cesium; curResource < PlanetRawResourceType.Length; curResource = curResource + 1)
        {
            // Generation gets a leading "+" and thousands separators, so 12345 shows as "+12,345".
            // Stores use the same format without the sign.
            this.Helper_AddRow(string.Format(Language.Current.GetValue("PlanetaryInventoryField_ResourceGenerationPermonth"), curResource.GetData().Name), "+" + node.GetMonthlyDirectResourceIncome(curResource).ToString("#,##0"), Language.Current.GetValue("PlanetInventoryTooltip_ResourceGenerationPermonth") + "\n\n" + curResource.GetData().Name + "\n" + curResource.GetData().Description, false);
            this.Helper_AddRow(string.Format(Language.Current.GetValue("PlanetaryInventoryField_ResourceStores"), curResource.GetData().Name), node.GetStoredResourceAmount(curResource).ToString("#,##0"), Language.Current.GetValue("PlanetInventoryTooltip_ResourceStores") + "\n\n" + curResource.GetData().Name + "\n" + curResource.GetData().Description, false);

            //Trade Routes
            int count = node.GetOutgoingTradeRouteCount(curResource);
            if (count > 0)
            {
                // Income is fetched only when the outgoing route count is positive; with no
                // routes, no row is added.
                int amount = node.GetOutgoingTradeRouteIncome(curResource);
                ZenmevelCharacterBuffer tooltipBuffer = new ZenmevelCharacterBuffer();
                List<RefPair<MetaMapNode, string>> tradeRouteStrings = new List<RefPair<MetaMapNode, string>>();
                // Visits every trade route, because the callback always returns Continue. It keeps
                // only the routes whose outgoing resource is the current one, and pairs each
                // detail line with its partner node.
                node.DoForTradeRoutes((TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) =>
                {
                    if (Outgoing == curResource)
                    {
                        // tooltipBuffer is scratch space here: it is cleared, filled with one
                        // route's detail, and copied to a string. It is cleared again before the
                        // final tooltip is built.
                        tooltipBuffer.Clear();
                        tooltipBuffer.Add(string.Format(Language.Current.GetValue("PlanetaryInventoryTooltip_OutgoingTradeRouteDetail"), Other.IndividualName, Incoming.GetData().Name, Route.GetIncomingAmount(), Outgoing.GetData().Name, Route.GetOutgoingAmount()));
                        tradeRouteStrings.Add(RefPair<MetaMapNode, string>.Create(Other, tooltipBuffer.ToString()));
                    }
                    return ProcessorDelegateReturnType.Continue;
                });
                // The detail lines are sorted by the partner node's IndividualName, so the tooltip
                // order does not depend on route enumeration order.
                tradeRouteStrings.Sort(delegate(RefPair<MetaMapNode, string> Left, RefPair<MetaMapNode, string> Right)
                {
                    return Left.LeftItem.IndividualName.CompareTo(Right.LeftItem.IndividualName);
                }
                );
                // The final tooltip is the heading, the resource name and description, a blank
                // line, and then one sorted line per route.
                tooltipBuffer.Clear();
                tooltipBuffer.Add(Language.Current.GetValue("PlanetInventoryTooltip_OutgoingTradeRoutes"));
                tooltipBuffer.Add("\n\n");
                tooltipBuffer.Add(curResource.GetData().Name);
                tooltipBuffer.Add("\n");
                tooltipBuffer.Add(curResource.GetData().Description);
                tooltipBuffer.Add("\n");
                for (int i = 0; i < tradeRouteStrings.Count; i++)
                    tooltipBuffer.Add("\n").Add(tradeRouteStrings[i].RightItem);
                this.Helper_AddRow(string.Format(Language.Current.GetValue("PlanetaryInventoryField_OutgoingTradeRoutes"), curResource.GetData().Name), string.Format(Language.Current.GetValue("PlanetaryInventoryField_OutgoingTradeRoutes_Data"), amount.ToString("#,##0"), count),tooltipBuffer.ToString(), false);
            }
            // Mirrors the outgoing block, but keeps the routes whose incoming resource is the
            // current one and uses the incoming heading and data keys.
            count = node.GetIncomingTradeRouteCount(curResource);
            if (count > 0)
            {
                int amount = node.GetIncomingTradeRouteIncome(curResource);
                ZenmevelCharacterBuffer tooltipBuffer = new ZenmevelCharacterBuffer();
                List<RefPair<MetaMapNode, string>> tradeRouteStrings = new List<RefPair<MetaMapNode, string>>();
                // Visits every route again and filters on the incoming resource, so a route can
                // appear in both the outgoing and incoming rows of different resources.
                node.DoForTradeRoutes((TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) =>
                {
                    if (Incoming == curResource)
                    {
                        tooltipBuffer.Clear();
                        tooltipBuffer.Add(string.Format(Language.Current.GetValue("PlanetaryInventoryTooltip_IncomingTradeRouteDetail"), Other.IndividualName, Incoming.GetData().Name, Route.GetIncomingAmount(), Outgoing.GetData().Name, Route.GetOutgoingAmount()));
                        tradeRouteStrings.Add(RefPair<MetaMapNode, string>.Create(Other, tooltipBuffer.ToString()));
                    }
                    return ProcessorDelegateReturnType.Continue;
                });
                tradeRouteStrings.Sort(delegate(RefPair<MetaMapNode, string> Left, RefPair<MetaMapNode, string> Right)
                {
                    return Left.LeftItem.IndividualName.CompareTo(Right.LeftItem.IndividualName);
                }
                );
                tooltipBuffer.Clear();
                tooltipBuffer.Add(Language.Current.GetValue("PlanetInventoryTooltip_IncomingTradeRoutes"));
                tooltipBuffer.Add("\n\n");
                tooltipBuffer.Add(curResource.GetData().Name);
                tooltipBuffer.Add("\n");
                tooltipBuffer.Add(curResource.GetData().Description);
                tooltipBuffer.Add("\n");
                for (int i = 0; i < tradeRouteStrings.Count; i++)
                    tooltipBuffer.Add("\n").Add(tradeRouteStrings[i].RightItem);
                this.Helper_AddRow(string.Format(Language.Current.GetValue("PlanetaryInventoryField_IncomingTradeRoutes"), curResource.GetData().Name), string.Format(Language.Current.GetValue("PlanetaryInventoryField_IncomingTradeRoutes_Data"), amount.ToString("#,##0"), count), tooltipBuffer.ToString(), false);
            }
        }
        // After the per-resource loop, checks every planet. Each other planet with at least one
        // route to this node gets a row counting those routes.
        World.Instance.DoForPlanets((MetaMapNode planet) =>
        {
            // The node itself is skipped, so it never gets a row about trading with itself.
            if (planet == node)
                return;
            ZenmevelCharacterBuffer tooltipBuffer = new ZenmevelCharacterBuffer();
            List<RefPair<PlanetRawResourceType, string>> tradeRouteStrings = new List<RefPair<PlanetRawResourceType, string>>();
            // Collects every route whose partner is this planet, keyed by its outgoing resource.
            // The detail lines use the outgoing-detail format.
            node.DoForTradeRoutes((TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) =>
            {
                if (Other == planet)
                {
                    tooltipBuffer.Clear();
                    tooltipBuffer.Add(string.Format(Language.Current.GetValue("PlanetaryInventoryTooltip_OutgoingTradeRouteDetail"), Other.IndividualName, Incoming.GetData().Name, Route.GetIncomingAmount(), Outgoing.GetData().Name, Route.GetOutgoingAmount()));
                    tradeRouteStrings.Add(RefPair<PlanetRawResourceType, string>.Create(Outgoing, tooltipBuffer.ToString()));
                }
                return ProcessorDelegateReturnType.Continue;
            });
            // Planets with no routes to this node add no row.
            if (tradeRouteStrings.Count > 0)
            {
                // Sorts by the outgoing resource's enum name as text, not by its localized name.
                tradeRouteStrings.Sort(delegate(RefPair<PlanetRawResourceType, string> Left, RefPair<PlanetRawResourceType, string> Right)
                {
                    return Left.LeftItem.ToString().CompareTo(Right.LeftItem.ToString());
                }
                );
                tooltipBuffer.Clear();
                tooltipBuffer.Add(string.Format(Language.Current.GetValue("PlanetInventoryTooltip_TradeRoutesToPlanet"), node.IndividualName, planet.IndividualName));
                tooltipBuffer.Add("\n");
                for (int i = 0; i < tradeRouteStrings.Count; i++)
                    tooltipBuffer.Add("\n").Add(tradeRouteStrings[i].RightItem);
                // The value cell shows the number of routes with this planet, not their amounts.
                this.Helper_AddRow(string.Format(Language.Current.GetValue("PlanetaryInventoryField_TradeRoutesWithPlanet"), planet.IndividualName), string.Format(Language.Current.GetValue("PlanetaryInventoryField_TradeRoutesWithPlanet_Data"), tradeRouteStrings.Count),tooltipBuffer.ToString(), false);
            }
        });
    }

    /// <summary>
    /// Shows emergency reserve squadrons for nodes not player-owned, the player's contracted
    /// security on player nodes outside Betrayal mode, and one row per defense armada.
    /// </summary>
    private void Section_SpaceDefensesData(MetaMapNode node, bool areDetailedStatsEnabled)
    {
        // The squadron count is floored for display, and the row is grayed below 1, so 0.8 shows
        // as 0 in gray.
        if (!node.GetIsPlayerOwned(false))
            Helper_AddRow(Language.Current.GetValue("AdvancedDetails_EmergencyReserveSquadrons"), string.Format(Language.Current.GetValue("AdvancedDetails_EmergencyReserveSquadronsValue"), Mathf.FloorToInt(node.EmergencyReserveSquadrons)), Language.Current.GetValue("AdvancedDetailsTooltip_EmergencyReserveSquadrons"), node.EmergencyReserveSquadrons < 1);

        // Contracted security belongs to the world, not the node, so every qualifying player-owned
        // node shows the same two numbers.
        if (node.GetIsPlayerOwned(true) && World.Instance.GameMode != GameModeType.Betrayal_EXP1)
        {
            Helper_AddRow(Language.Current.GetValue("AdvancedDetails_PlayerSecurityGoons"), World.Instance.PlayerContractedSecurity, "" , Language.Current.GetValue("MapData_GoonDefense"));
            // Power is the contracted count times the world multiplier, rounded. For example, 40 ×
            // 1.25 = 50. A zero result is grayed by the int overload.
            Helper_AddRow(Language.Current.GetValue("AdvancedDetails_PlayerSecurityGoonPower"), Mathf.RoundToInt(World.Instance.PlayerContractedSecurity * World.Instance.GetPlayerSecurityGoonPowerMultiplier()), "" , Language.Current.GetValue("MapData_GoonPowerDefense"));
        }

        // The label carries each armada's base and effective power with thousands separators. The
        // value column is a constant label.
        for (int i = 0; i < node.DefenseArmadas.Count; i++)
        {
            Armada curArmada = node.DefenseArmadas[i];
            Helper_AddRow(string.Format(Language.Current.GetValue("AdvancedDetails_ArmadaValue"), curArmada.BasePowerLevel.ToString("#,##0"), curArmada.GetEffectivePowerLevel().ToString("#,##0")), Language.Current.GetValue("AdvancedDetails_Armada"), Language.Current.GetValue("AdvancedDetailsTooltip_Armada"), false);
        }
    }

    /// <summary>
    /// Lists this node's compatibility for every living race except the None race, each name in
    /// that race's color and each value to two decimals.
    /// </summary>
    private void Section_CompatibilityOtherData(MetaMapNode node)
    {
        for (int i = 0; i < World.Instance.Races.Count; i++)
        {
            RaceState race = World.Instance.Races[i];
            // Dead races are skipped, so the rows shrink as races are eliminated.
            if (!race.GetIsStillAlive(false))
                continue;
            if (race.TypeData.Type == RaceType.None)
                continue;
            this.Helper_AddRow(string.Format(Language.Current.GetValue("NodeSummary_OtherCompatibility"), (race.TypeData.ColorHex + race.TypeData.Name)), race.GetCompatibilityFor(node).ToString("0.00"), Language.Current.GetValue("NodeSummary_PlanetCompatibilityOther"), false);
        }

    }

    /// <summary>
    /// Adds a stockpile row for one item type, or nothing if that type's show check fails for this
    /// node.
    /// </summary>
    private void Helper_DoStockpileItemTypeRow(MetaMapNode node, StockpileItemType resource)
    {
        if (!resource.GetData().CalculateShouldShowFor(node))
            return;
        string extraTooltipText = "";
        // Only personnel transports get a budget-share suffix, shown as a percentage with up to
        // two decimals.
        if (resource == StockpileItemType.PersonnelTransports)
            extraTooltipText = "\n\n" + string.Format(Language.Current.GetValue("AdvancedDetails_PersonnelTransports_TooltipSuffix"), (node.BudgetPercentages[PlanetaryBudgetCategory.PersonnelTransportConstruction] * 100).ToString("0.##"));
        // The amount is floored to an int, so 0.9 shows as 0 and is grayed. The tooltip key is
        // built from the item type's name.
        this.Helper_AddRow(string.Format(Language.Current.GetValue("AdvancedDetails_StockpileOfResource"), resource.GetData().Name), Mathf.FloorToInt(node.Stockpile[resource]), "", Language.Current.GetValue("AdvancedDetailsTooltip_StockpileType_" + resource) + extraTooltipText);
    }

    /// <summary>
    /// Major nodes get up to four building-progress rows (normal, extra, and the two industrial
    /// slots). Any node can then get armada construction and armada improvement rows.
    /// </summary>
    private void Helper_DoConstructionRows(MetaMapNode node)
    {
        // Each of the four slots is skipped inside the helper when it has no building or no months
        // remaining.
        if (node.TypeData.IsMajorDockableNode)
        {
            //normal construction
            this.Helper_DoBuildingUnderConstructionRow(node, node.NormalConstructionProjectType, node.NormalConstructionProjectMonthsRemaining, node.NormalConstructionProjectTotalMonthsRequired);

            //extra/free construction
            this.Helper_DoBuildingUnderConstructionRow(node, node.ExtraConstructionProjectType, node.ExtraConstructionProjectMonthsRemaining, node.ExtraConstructionProjectTotalMonthsRequired);

            //normal acutian industrialization
            this.Helper_DoBuildingUnderConstructionRow(node, node.NormalAcutianIndustrialBuildingUnderConstruction, node.NormalAcutianIndustrialBuildingMonthsRemaining, node.NormalAcutianIndustrialBuildingTotalMonthsRequired);

            //extra/free acutian industrialization
            this.Helper_DoBuildingUnderConstructionRow(node, node.ExtraAcutianIndustrialBuildingUnderConstruction, node.ExtraAcutianIndustrialBuildingMonthsRemaining, node.ExtraAcutianIndustrialBuildingTotalMonthsRequired);
        }

        // Progress uses the same formula as in Helper_DoBuildingUnderConstructionRow, which stays
        // at 100 when the total is not positive.
        if (node.ArmadaConstructionMonthsRemaining > 0)
        {
            float MonthPercent = 100;
            if (node.ArmadaConstructionMonthsTotalMonthsRequired > 0)
                MonthPercent *= (node.ArmadaConstructionMonthsTotalMonthsRequired - node.ArmadaConstructionMonthsRemaining) / node.ArmadaConstructionMonthsTotalMonthsRequired;
            string extraTooltipText = "";
            if (node.TypeData.IsMajorDockableNode)
                extraTooltipText = "\n\n" + string.Format(Language.Current.GetValue("AdvancedDetails_ConstructingArmada_TooltipSuffix"), (node.BudgetPercentages[PlanetaryBudgetCategory.ArmadaConstruction] * 100).ToString("0.##"));

            // Checks run in this order: owner at its armada cap, then production fully blocked,
            // then node not reinforceable. Only if all of these pass is progress shown. Each
            // blocked case puts its reason in the tooltip.
            if (node.Owner.State.GetMayBuildMoreArmadas())
            {
                if (node.GetIsDefenseShipProductionCompletelyBlocked(true))
                    this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ConstructingArmada"), Language.Current.GetValue("AdvancedDetails_ConstructingArmada_Blocked"), node.IsDefenseShipProductionCompletelyBlockedReason + extraTooltipText, false);
                else if (!node.GetMayBeReinforced(true))
                    this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ConstructingArmada"), Language.Current.GetValue("AdvancedDetails_ConstructingArmada_Blocked"), node.NotMayBeReinforcedReason + extraTooltipText, false);
                else
                    this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ConstructingArmada"), string.Format(Language.Current.GetValue("AdvancedDetails_ConstructingArmada_Value"), Mathf.FloorToInt(MonthPercent).ToString("0")), Language.Current.GetValue("AdvancedDetails_ConstructingArmada_Tooltip") + "\n" + MonthPercent.ToString("0.####") + "\n" + extraTooltipText, false);
            }
            else
                this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ConstructingArmada"), Language.Current.GetValue("AdvancedDetails_ConstructingArmada_AtCap"), Language.Current.GetValue("AdvancedDetails_ConstructingArmada_AtCap_Tooltip") + extraTooltipText, false);
        }

        // Improvement progress is computed like construction, but it is shown without any cap or
        // blocked checks.
        if (node.ArmadaImprovementMonthsRemaining > 0)
        {
            float MonthPercent = 100;
            if (node.ArmadaImprovementMonthsTotalMonthsRequired > 0)
                MonthPercent *= (node.ArmadaImprovementMonthsTotalMonthsRequired - node.ArmadaImprovementMonthsRemaining) / node.ArmadaImprovementMonthsTotalMonthsRequired;
            string extraTooltipText = "";
            if (node.TypeData.IsMajorDockableNode)
                extraTooltipText = "\n\n" + string.Format(Language.Current.GetValue("AdvancedDetails_ImprovingArmada_TooltipSuffix"), (node.BudgetPercentages[PlanetaryBudgetCategory.ArmadaImprovement] * 100).ToString("0.##"));

            this.Helper_AddRow(Language.Current.GetValue("AdvancedDetails_ImprovingArmada"), string.Format(Language.Current.GetValue("AdvancedDetails_ImprovingArmada_Value"), Mathf.FloorToInt(MonthPercent).ToString("0")), Language.Current.GetValue("AdvancedDetails_ImprovingArmada_Tooltip")+ "\n" + MonthPercent.ToString("0.####") + "\n" + extraTooltipText, false);
        }
    }

    /// <summary>
    /// Adds one progress row for a building under construction. The label is prefixed with its sort
    /// group, the display shows a floored percentage, and the tooltip shows an exact percentage.
    /// </summary>
    private void Helper_DoBuildingUnderConstructionRow(MetaMapNode node, NodeBuildingType BuildingType, float MonthsRemaining, float TotalMonthsRequired)
    {
        // Slots with no building type are skipped.
        if (BuildingType == NodeBuildingType.None)
            return;
        // Slots with no months remaining are skipped, so finished projects show nothing.
        if (MonthsRemaining <= 0)
            return;
        float MonthPercent = 100;
        // Progress is 100 × (total − remaining) / total. A total of 12 with 3 remaining gives 75.
        // A total of 3 with 1 remaining gives 66.67, which displays as "66" and appears in the
        // tooltip as "66.6667". A total of 0 leaves it at 100.
        if (TotalMonthsRequired > 0)
            MonthPercent *= (TotalMonthsRequired - MonthsRemaining) / TotalMonthsRequired;
        string extraTooltipText = "";
        if (node.TypeData.IsMajorDockableNode)
            extraTooltipText = "\n\n" + string.Format(Language.Current.GetValue("AdvancedDetails_ConstructingBuilding_TooltipSuffix"), (node.BudgetPercentages[PlanetaryBudgetCategory.BuildingConstruction] * 100).ToString("0.##"));

        NodeBuildingTypeData data = BuildingType.GetData();
        // The tooltip is the group and name, the exact percentage, a blank line, the description,
        // and the optional budget suffix.
        this.Helper_AddRow(Language.Current.GetValue("BuildingSortGroup_" + data.SortGroup) + data.Name, string.Format(Language.Current.GetValue("AdvancedDetails_ConstructingBuilding"), Mathf.FloorToInt(MonthPercent).ToString("0")), Language.Current.GetValue("BuildingSortGroup_" + data.SortGroup) + data.Name + "\n" + MonthPercent.ToString("0.####") + "\n\n" + data.Description + extraTooltipText, false);
    }

    /// <summary>
    /// Int overload: 1500 with suffix "m" shows as "1,500m". Zero or negative values, such as 0 or
    /// -3, are grayed.
    /// </summary>
    private void Helper_AddRow(string fieldCellContents, int valueCellContents, string valueCellSuffix, string TooltipText)
    {
        this.Helper_AddRow(fieldCellContents, valueCellContents.ToString("#,##0") + valueCellSuffix, TooltipText, valueCellContents <= 0);
    }

    /// <summary>
    /// Appends one 22-pixel row with a label cell and a value cell that share one tooltip. Both
    /// cells are grayed when GrayOut is set.
    /// </summary>
    private void Helper_AddRow(string fieldCellContents, string valueCellContents, string TooltipText, bool GrayOut)
    {
        ZenmevelGridRow row = this.Grid.AddRow();
        row.MinimumHeight = 22;
        row.MaximumHeight = 22;
        // Striping depends on the grid's total row count after adding this row, header and
        // sub-header rows included, so the dark band falls on even counts.
        if (this.Grid.Rows.Count % 2 == 0)
        {
            row.BackgroundStyle = Game.defPanelWhiteness;
            row.BackgroundColor = ColorMath.FromARGB(220, 20, 20, 20);
        }
        ZenmevelGridCell cell = row.AddCell(fieldCellContents, BitmapFontType.ZektonWhiteBold, 12);
        ZenmevelGridCell cellForTooltip = cell;
        ZenmevelControlMouseoverDelegate mouseover = null;
        // A null or empty tooltip leaves the mouseover null, so hovering these cells shows
        // nothing.
        if (TooltipText != null && TooltipText.Length > 0)
            mouseover = delegate()
            {
                // Both cells use this one delegate, so the tooltip is always anchored 15 pixels
                // left of and 20 pixels above the label cell, even when the value cell is hovered.
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(TooltipText, TooltipLinePriorityType.Normal, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.x) - 15, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.y) - 20, TooltipAnchoringType.TopRightAlign);
            };
        if (GrayOut)
            cell.ForegoundColor = ColorMath.Gray;
        cell.MouseoverDelegate = mouseover;
        cell = row.AddCell(valueCellContents, BitmapFontType.ZektonWhiteBold, 12);
        cell.MouseoverDelegate = mouseover;
        if (GrayOut)
            cell.ForegoundColor = ColorMath.Gray;
    }

    /// <summary>
    /// Adds a 32-pixel title row. The label is centered across the whole row, and an empty second
    /// cell gets the same haze background.
    /// </summary>
    private void Helper_AddHeaderRow(string fieldCellContents, string TooltipText, ZenmevelButtonClickDelegate ClickDelegate)
    {
        ZenmevelGridRow row = this.Grid.AddRow();
        row.MinimumHeight = 32;
        row.MaximumHeight = 32;

        ZenmevelGridCell cell = row.AddCell(fieldCellContents, BitmapFontType.ZektonWhiteBold, 14);
        cell.BackgroundColor = ColorMath.HazeGray;
        // CenterOnEntireRow lets the name span both columns instead of being cut off by the
        // 290-pixel label column.
        cell.CenterOnEntireRow = true;
        cell.TextOffsetY = 3;
        ZenmevelGridCell cellForTooltip = cell;
        ZenmevelControlMouseoverDelegate mouseover = null;
        if (TooltipText != null && TooltipText.Length > 0)
            mouseover = delegate()
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(TooltipText, TooltipLinePriorityType.Normal, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.x) - 15, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.y) - 20, TooltipAnchoringType.TopRightAlign);
            };
        cell.MouseoverDelegate = mouseover;
        cell.ClickDelegate = ClickDelegate;
        cell.ShouldDrawAsButton = false;

        // This cell first receives the label cell's mouseover, but it is replaced below by one
        // anchored to this cell.
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 14);
        cell.MouseoverDelegate = mouseover;
        cell.BackgroundColor = ColorMath.HazeGray;
        cellForTooltip = cell;
        mouseover = null;
        if (TooltipText != null && TooltipText.Length > 0)
            mouseover = delegate()
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(TooltipText, TooltipLinePriorityType.Normal, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.x) - 15, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.y) - 20, TooltipAnchoringType.TopRightAlign);
            };
        cell.MouseoverDelegate = mouseover;
        cell.ClickDelegate = ClickDelegate;
        cell.ShouldDrawAsButton = false;
    }

    /// <summary>
    /// Adds a 28-pixel clickable section row. Its tint and prefix text depend on whether the
    /// section is expanded. The second cell shows localized Show or Hide text.
    /// </summary>
    private void Helper_AddSubHeaderRow(string fieldCellContents, string TooltipText, bool AreSubsectionContentsShowing, ZenmevelButtonClickDelegate ClickDelegate)
    {
        ZenmevelGridRow row = this.Grid.AddRow();
        row.MinimumHeight = 28;
        row.MaximumHeight = 28;

        row.BackgroundStyle = Game.defPanelWhiteness;
        // Expanded and collapsed sections get different background tints.
        if (AreSubsectionContentsShowing)
            row.BackgroundColor = ColorMath.FromARGB(180, 19, 20, 2);
        else
            row.BackgroundColor = ColorMath.FromARGB(180, 2, 20, 2);

        // The localized color prefix is chosen by expanded state and placed before the section
        // title.
        if (AreSubsectionContentsShowing)
            fieldCellContents = Language.Current.GetValue("AdvancedSection_Hide_Color") + fieldCellContents;
        else
            fieldCellContents = Language.Current.GetValue("AdvancedSection_Show_Color") + fieldCellContents;

        ZenmevelGridCell cell = row.AddCell(fieldCellContents, BitmapFontType.ZektonWhiteBold, 14);
        ZenmevelGridCell cellForTooltip = cell;
        ZenmevelControlMouseoverDelegate mouseover = null;
        if (TooltipText != null && TooltipText.Length > 0)
            mouseover = delegate()
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(TooltipText, TooltipLinePriorityType.Normal, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.x) - 15, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.y) - 20, TooltipAnchoringType.TopRightAlign);
            };
        cell.MouseoverDelegate = mouseover;
        // The label cell and the Show/Hide cell both get the toggle delegate, so clicking either
        // one flips the section.
        cell.ClickDelegate = ClickDelegate;
        cell.ShouldDrawAsButton = false;
        cell.TextOffsetY = 3;

        // The Show/Hide text uses a smaller font with a larger vertical offset than the title
        // cell.
        cell = row.AddCell(Language.Current.GetValue(AreSubsectionContentsShowing ? "AdvancedSection_Hide" : "AdvancedSection_Show"), BitmapFontType.ZektonWhiteBold, 11);
        cell.MouseoverDelegate = mouseover;
        cell.TextOffsetY = 5;
        cellForTooltip = cell;
        mouseover = null;
        if (TooltipText != null && TooltipText.Length > 0)
            mouseover = delegate()
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(TooltipText, TooltipLinePriorityType.Normal, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.x) - 15, Mathf.RoundToInt(cellForTooltip.LastAdjustedRect.y) - 20, TooltipAnchoringType.TopRightAlign);
            };
        // Replaces the mouseover copied from the label cell, so this cell's tooltip is anchored to
        // itself.
        cell.MouseoverDelegate = mouseover;
        cell.ClickDelegate = ClickDelegate;
        cell.ShouldDrawAsButton = false;
    }
}
