/*
 * Runs a single shared window where the player reviews their armadas, picks one, changes its
 * mission destination, queues paid improvements for it and creates new armadas. SubclassInit
 * builds the layout once. Show calls PopulateData to fill the armada grid and the destination
 * dropdown, and SubclassPreRender refreshes button colours, labels and cost texts every frame.
 * Buttons and the dropdown change nothing directly: they queue ability uses through
 * Game.Instance.QueueAbilityUse, and ReceiveNotificationThatRequestHasBeenProcessed later shows an
 * error popup or repopulates. SelectedArmada is the shared state read by the row drawer, tooltips,
 * dropdown handlers and improvement actions; Close hides the window and reinitializes it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ArmadaManagementWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so every caller goes through this one instance.
    /// </summary>
    public static ArmadaManagementWindow Instance = new ArmadaManagementWindow();
    private static readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// Filled by PopulateData; each row is drawn by the custom draw callback in SubclassInit, and
    /// clicking a row changes SelectedArmada.
    /// </summary>
    public ZenmevelCustomDrawButtons<Armada> ArmadaGrid;
    public ZenmevelButton CreateArmadaByResourcesButton;
    public ZenmevelButton CreateArmadaByCreditButton;
    public ZenmevelLabel ImproveByResourcesLabel;
    public ZenmevelLabel ImproveByCreditLabel;
    public ZenmevelButton ImproveByResourcesButton_x1;
    public ZenmevelButton ImproveByCreditButton_x1;
    public ZenmevelButton ImproveByResourcesButton_x3;
    public ZenmevelButton ImproveByCreditButton_x3;
    public ZenmevelButton ImproveByResourcesButton_x5;
    public ZenmevelButton ImproveByCreditButton_x5;
    public ZenmevelButton ImproveByResourcesButton_x10;
    public ZenmevelButton ImproveByCreditButton_x10;
    public ZenmevelLabel CurrentCreditLabel;
    public ZenmevelLabel CurrentResource1Label;
    public ZenmevelLabel CurrentResource2and3Label;
    public ZenmevelLabel ChangeMissionLabel;
    /// <summary>
    /// Replaced in SubclassInit by the control AddSingleSelect returns. Its items are destination
    /// nodes plus one null entry that means no mission.
    /// </summary>
    public ZenmevelSingleSelectDropdown<MetaMapNode> DestinationDropdown = new ZenmevelSingleSelectDropdown<MetaMapNode>();
    public ZenmevelLabel ControlsForSelectedArmadaLabel;
    /// <summary>
    /// Selection shared by row drawing, keyboard navigation, the dropdown handlers, tooltips and
    /// improvement actions; it may be null when no armada is listed.
    /// </summary>
    public Armada SelectedArmada;
    public const int COL_WIDTH_FULL = 450;
    public const int COL_WIDTH_SPACER_INNER = 5;
    public const int COL_WIDTH_QUARTER = 102;

    private ArmadaManagementWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldDrawUnderlyingBox = false;
        this.OverrideBackgroundStyle = Game.defPanel;
    }

    /// <summary>
    /// Controls are null-checked because this can run before SubclassInit has created them.
    /// Clearing the selection keeps an armada from a previous game from being targeted by queued
    /// abilities.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        if (this.ArmadaGrid != null)
            this.ArmadaGrid.ClearItems();
        if (this.DestinationDropdown != null)
        {
            this.DestinationDropdown.ClearSelectedItem();
            this.DestinationDropdown.SetItems(null);
        }
        this.SelectedArmada = null;
    }

    protected override void SubclassInit()
    {
        this.AddLabel(450, 40, Language.Current.GetValue("ArmadaManagement_ListOfArmadas"), BitmapFontType.EarthADGradient, 16f);
        // The first callback handles clicks and the second draws one armada row. Columns are laid
        // out left to right by advancing point.X.
        this.ArmadaGrid = this.AddCustomDrawButtons<Armada>(900, 400, 900, 26, null, (Armada armada, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick) =>
        {
            this.SelectedArmada = armada;
            // Keeps the dropdown showing the newly clicked armada's destination instead of the
            // previous armada's.
            this.UpdateDestinationDropdownFromSelectionChange();
        }, null, (Armada armada, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float Alpha) =>
        {
            Color color = ColorMath.FromAlphaAndColor(ColorMath.White, Alpha);
            BitmapFontType bitmapFontType = BitmapFontType.ZektonWhiteBold;
            float fontSize = 14f;
            ZenmevelPoint point;
            point.X = ScreenDrawRect.X + 16;
            point.Y = ScreenDrawRect.Y;
            // This tag is prepended or passed into the localized formats so every column of the
            // selected row is tinted yellow and other rows white.
            string colorTag = "[#ffffff]";
            if (this.SelectedArmada == armada)
                colorTag = "[#fbff8b]";
            string columnText;
            // The marker is drawn only on the selected row, but its measured width still advances
            // X on every row, so columns line up whether or not a row is selected.
            columnText = colorTag + "****";
            if (this.SelectedArmada == armada)
                R.DrawSpriteText(columnText, point.X, point.Y, fontSize, color, bitmapFontType, DrawIn.ScreenUnits, DrawLayer);
            point.X += 20 + R.MeasureSpriteText(columnText, bitmapFontType, fontSize).Width;
            columnText = string.Format(Language.Current.GetValue("ArmadaManagement_Name"), armada.PlayerOnly_Name, colorTag);
            R.DrawSpriteText(columnText, point.X, point.Y, fontSize, color, bitmapFontType, DrawIn.ScreenUnits, DrawLayer);
            // Math.Max gives the column a minimum width. For example, a name measuring 80 wide
            // still advances 110, so short names don't pull the next column left.
            point.X += Math.Max(110, R.MeasureSpriteText(columnText, bitmapFontType, fontSize).Width);
            columnText = string.Format(Language.Current.GetValue("ArmadaManagement_BasePower"), armada.BasePowerLevel.ToString("#,##0"), colorTag);
            R.DrawSpriteText(columnText, point.X, point.Y, fontSize, color, bitmapFontType, DrawIn.ScreenUnits, DrawLayer);
            point.X += Math.Max(90, 20 + R.MeasureSpriteText(columnText, bitmapFontType, fontSize).Width);
            columnText = string.Format(Language.Current.GetValue("ArmadaManagement_EffectivePower"), armada.GetCurrentStrengthForAutoresolve().ToString("#,##0"), colorTag);
            R.DrawSpriteText(columnText, point.X, point.Y, fontSize, color, bitmapFontType, DrawIn.ScreenUnits, DrawLayer);
            point.X += Math.Max(140, 20 + R.MeasureSpriteText(columnText, bitmapFontType, fontSize).Width);
            MetaMapNode metaMapNode1;
            // For an armada on a fleet node, the current location is the node the fleet is docked
            // at, which may be null. Otherwise it is the parent node itself.
            if (armada.ParentNode.TypeData.IsFleetNode)
                metaMapNode1 = armada.ParentNode.GetNodeIsDockedAt(false, false);
            else
                metaMapNode1 = armada.ParentNode;
            MetaMapNode metaMapNode2 = armada.ParentNode.Destination;
            string destinationName;
            // Status priority is construction first, then queued upgrades, then mission. For
            // example, 0.25 remaining prints (1 - 0.25) * 100 = 75 as the percentage complete,
            // with no destination.
            if (armada.PlayerOnly_PortionConstructionRemaining > 0.0)
            {
                columnText = string.Format(Language.Current.GetValue("BetrayalArmadaMission_UnderConstruction"), ((1.0 - armada.PlayerOnly_PortionConstructionRemaining) * 100.0).ToString("#,##0.##"));
                destinationName = "";
            }
            else if (armada.PlayerOnly_QueuedUpgrades > 0)
            {
                // The literal "{0}" is passed as an argument so the formatted text still holds a
                // {0} placeholder. The string.Format after the branches fills it with
                // destinationName.
                columnText = string.Format(Language.Current.GetValue("BetrayalArmadaMission_Upgrading"), armada.PlayerOnly_QueuedUpgrades.ToString("#,##0"), "{0}");
                // While upgrading, the shown place is the destination if one is set, otherwise the
                // current location, otherwise nothing.
                if (metaMapNode2 == null)
                {
                    if (metaMapNode1 == null)
                        destinationName = "";
                    else
                        destinationName = MetaMapNodeTypeData.GetName(metaMapNode1, true, colorTag);
                }
                else
                    destinationName = MetaMapNodeTypeData.GetName(metaMapNode2, true, colorTag);
            }
            else
            {
                // With no destination, the mission describes the current location. If there is no
                // location either, the status reads as no mission.
                if (metaMapNode2 == null)
                {
                    if (metaMapNode1 == null)
                    {
                        columnText = Language.Current.GetValue("BetrayalArmadaMission_None");
                        destinationName = "";
                    }
                    else
                    {
                        // Defend or attack depends on whether the armada's parent node must be
                        // friendly towards the target node.
                        if (armada.ParentNode.GetMustBeFriendlyTowards(metaMapNode1))
                            columnText = Language.Current.GetValue("BetrayalArmadaMission_DefendDestination");
                        else
                            columnText = Language.Current.GetValue("BetrayalArmadaMission_AttackDestination");
                        destinationName = MetaMapNodeTypeData.GetName(metaMapNode1, true, colorTag);
                    }
                }
                else
                {
                    destinationName = MetaMapNodeTypeData.GetName(metaMapNode2, true, colorTag);
                    if (armada.ParentNode.GetMustBeFriendlyTowards(metaMapNode2))
                        columnText = Language.Current.GetValue("BetrayalArmadaMission_DefendDestination");
                    else
                        columnText = Language.Current.GetValue("BetrayalArmadaMission_AttackDestination");
                }
            }
            // Fills the placeholder left in the status text. In the construction and no-mission
            // cases the name is empty.
            columnText = string.Format(columnText, destinationName);
            columnText = string.Format(Language.Current.GetValue("ArmadaManagement_Mission"), columnText, colorTag);
            R.DrawSpriteText(columnText, point.X, point.Y, fontSize, color, bitmapFontType, DrawIn.ScreenUnits, DrawLayer);
            point.X += Math.Max(380, R.MeasureSpriteText(columnText, bitmapFontType, fontSize).Width);
            // Only the selected row gets the trailing marker, which brackets the row together with
            // the leading one.
            if (this.SelectedArmada != armada)
                return;
            columnText = colorTag + "****";
            point.X += 20;
            R.DrawSpriteText(columnText, point.X, point.Y, fontSize, color, bitmapFontType, DrawIn.ScreenUnits, DrawLayer);
            point.X += 20 + R.MeasureSpriteText(columnText, bitmapFontType, fontSize).Width;
        });
        // Empty labels act as spacers throughout the layout.
        this.AddLabel(20, 10, "");
        this.BeginRow();
        this.BeginVerticalGroupWithinRow();
        this.AddLabel(450, 40, Language.Current.GetValue("ArmadaManagement_GeneralControls"), BitmapFontType.EarthADGradient, 16f);
        // The costs of 1500 of each resource appear only in the label text. Whether creation is
        // allowed is decided by the world when the queued ability is processed.
        this.CreateArmadaByResourcesButton = this.AddButton(450, 26, string.Format(Language.Current.GetValue("ArmadaManagement_CreateWithResources"), 1500.ToString("#,##0"), PlanetRawResourceTypeExtensionMethods.GetData(PlanetRawResourceType.Terbium).Name, 1500.ToString("#,##0"), PlanetRawResourceTypeExtensionMethods.GetData(PlanetRawResourceType.Uranium).Name), a =>
        {
            QueuedAbilityUse Ability = QueuedAbilityUse.Create(AbilityType.Betrayal_CreateArmadaViaResources);
            Game.Instance.QueueAbilityUse(Ability);
        });
        // The tooltip shows the failure reason while creation is not possible, and otherwise a
        // prediction of the new armada.
        this.CreateArmadaByResourcesButton.SetMouseoverDelegate(() =>
        {
            AbilityUseResultType result = World.Instance.GetCanPlayerCreateNewArmada(AbilityType.Betrayal_CreateArmadaViaResources);
            if (result != AbilityUseResultType.Success)
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(ArmadaManagementWindow.GetErrorString(AbilityType.Betrayal_CreateArmadaViaResources, result), TooltipLinePriorityType.Normal);
            else
                this.DoArmadaCreationTooltip();
        });
        // The label shows a credit cost of 10000, while the world checks the actual ability.
        this.CreateArmadaByCreditButton = this.AddButton(450, 26, string.Format(Language.Current.GetValue("ArmadaManagement_CreateWithCredit"), 10000.ToString("#,##0")), a =>
        {
            QueuedAbilityUse Ability = QueuedAbilityUse.Create(AbilityType.Betrayal_CreateArmadaViaCredit);
            Game.Instance.QueueAbilityUse(Ability);
        });
        this.CreateArmadaByCreditButton.SetMouseoverDelegate(() =>
        {
            AbilityUseResultType result = World.Instance.GetCanPlayerCreateNewArmada(AbilityType.Betrayal_CreateArmadaViaCredit);
            if (result != AbilityUseResultType.Success)
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(ArmadaManagementWindow.GetErrorString(AbilityType.Betrayal_CreateArmadaViaCredit, result), TooltipLinePriorityType.Normal);
            else
                this.DoArmadaCreationTooltip();
        });
        this.AddLabel(20, 10, "");
        this.AddLabel(450, 30, Language.Current.GetValue("ArmadaManagement_Resources"), BitmapFontType.EarthADGradient, 16f);
        // These three labels start empty, and PopulateData fills in the current credit and
        // resource amounts.
        this.CurrentCreditLabel = this.AddLabel(450, 20, "");
        this.CurrentResource1Label = this.AddLabel(450, 20, "");
        this.CurrentResource2and3Label = this.AddLabel(450, 20, "");
        this.EndVerticalGroupWithinRow();
        this.AddLabel(20, 20, "");
        this.BeginVerticalGroupWithinRow();
        // Created 102 wide so the row layout treats it as one narrow column, then widened to 450
        // after EndRow.
        this.ControlsForSelectedArmadaLabel = this.AddLabel(102, 40, "", BitmapFontType.EarthADGradient, 16f);
        this.ChangeMissionLabel = this.AddLabel(102, 26, "");
        // Selecting an entry queues a mission change. The armada is encoded as its parent node's
        // PrimaryKeyID plus its index in that node's DefenseArmadas. For example, the third armada
        // at node 42 becomes origin (42, 2). The target is the chosen node's key, or -1 for the
        // null no-mission entry.
        this.DestinationDropdown = this.AddSingleSelect<MetaMapNode>(102, 26, null, NewSelection =>
        {
            if (this.SelectedArmada == null)
                return;
            QueuedAbilityUse Ability = QueuedAbilityUse.Create(AbilityType.Betrayal_SetArmadaMission);
            Ability.OriginPoint.X = this.SelectedArmada.ParentNode.PrimaryKeyID;
            Ability.OriginPoint.Y = this.SelectedArmada.ParentNode.DefenseArmadas.IndexOf(this.SelectedArmada);
            Ability.TargetPoint.X = NewSelection == null ? -1 : NewSelection.PrimaryKeyID;
            Game.Instance.QueueAbilityUse(Ability);
        }, Item =>
        {
            if (this.SelectedArmada == null)
                return "";
            if (Item == null)
                return Language.Current.GetValue("BetrayalArmadaMission_None");
            string name = MetaMapNodeTypeData.GetName(Item, true, true);
            string drawMe;
            if (this.SelectedArmada.ParentNode.GetMustBeFriendlyTowards(Item))
                drawMe = Language.Current.GetValue("BetrayalArmadaMission_DefendDestination");
            else
                drawMe = Language.Current.GetValue("BetrayalArmadaMission_AttackDestination");
            return string.Format(drawMe, name);
        });
        // The first column holds the section labels and the x1 improvement buttons. The next three
        // columns add the x3, x5 and x10 buttons.
        this.AddLabel(20, 10, "");
        this.ImproveByResourcesLabel = this.AddLabel(102, 26, "");
        this.ImproveByResourcesButton_x1 = this.AddButton(102, 26, "", a => this.ImproveByResourcesButton_DoImprovement(1));
        this.ImproveByResourcesButton_x1.SetMouseoverDelegate(() => this.ImproveByResourcesButton_Tooltip(1));
        this.ImproveByCreditLabel = this.AddLabel(102, 26, "");
        this.ImproveByCreditButton_x1 = this.AddButton(102, 26, "", a => this.ImproveByCreditButton_DoImprovement(1));
        this.ImproveByCreditButton_x1.SetMouseoverDelegate(() => this.ImproveByCreditButton_Tooltip(1));
        this.EndVerticalGroupWithinRow();
        this.AddLabel(5, 5, "");
        this.BeginVerticalGroupWithinRow();
        // The blank labels in this column fill the height that the first column uses for its
        // labels, so the x3 buttons line up vertically with the x1 buttons.
        this.AddLabel(102, 108, "");
        this.AddLabel(102, 26, "");
        this.ImproveByResourcesButton_x3 = this.AddButton(102, 26, "", a => this.ImproveByResourcesButton_DoImprovement(3));
        this.ImproveByResourcesButton_x3.SetMouseoverDelegate(() => this.ImproveByResourcesButton_Tooltip(3));
        this.AddLabel(102, 26, "");
        this.ImproveByCreditButton_x3 = this.AddButton(102, 26, "", a => this.ImproveByCreditButton_DoImprovement(3));
        this.ImproveByCreditButton_x3.SetMouseoverDelegate(() => this.ImproveByCreditButton_Tooltip(3));
        this.EndVerticalGroupWithinRow();
        this.AddLabel(5, 5, "");
        this.BeginVerticalGroupWithinRow();
        this.AddLabel(102, 108, "");
        this.AddLabel(102, 26, "");
        this.ImproveByResourcesButton_x5 = this.AddButton(102, 26, "", a => this.ImproveByResourcesButton_DoImprovement(5));
        this.ImproveByResourcesButton_x5.SetMouseoverDelegate(() => this.ImproveByResourcesButton_Tooltip(5));
        this.AddLabel(102, 26, "");
        this.ImproveByCreditButton_x5 = this.AddButton(102, 26, "", a => this.ImproveByCreditButton_DoImprovement(5));
        this.ImproveByCreditButton_x5.SetMouseoverDelegate(() => this.ImproveByCreditButton_Tooltip(5));
        this.EndVerticalGroupWithinRow();
        this.AddLabel(5, 5, "");
        this.BeginVerticalGroupWithinRow();
        this.AddLabel(102, 108, "");
        this.AddLabel(102, 26, "");
        this.ImproveByResourcesButton_x10 = this.AddButton(102, 26, "", a => this.ImproveByResourcesButton_DoImprovement(10));
        this.ImproveByResourcesButton_x10.SetMouseoverDelegate(() => this.ImproveByResourcesButton_Tooltip(10));
        this.AddLabel(102, 26, "");
        this.ImproveByCreditButton_x10 = this.AddButton(102, 26, "", a => this.ImproveByCreditButton_DoImprovement(10));
        this.ImproveByCreditButton_x10.SetMouseoverDelegate(() => this.ImproveByCreditButton_Tooltip(10));
        this.EndVerticalGroupWithinRow();
        this.EndRow();
        // Widened only after EndRow, so the row layout was built from the 102 widths while the
        // texts can still use the full 450.
        this.ControlsForSelectedArmadaLabel.SetWidth(450f);
        this.ImproveByCreditLabel.SetWidth(450f);
        this.ImproveByResourcesLabel.SetWidth(450f);
        this.ChangeMissionLabel.SetWidth(450f);
        this.DestinationDropdown.SetWidth(450f);
        // Positions the window once the layout is complete.
        this.SetFromControls();
        this.CenterWindow();
    }

    /// <summary>
    /// Ignores clicks with no selection or a quantity below 1. The armada is encoded as node key
    /// plus DefenseArmadas index, as for mission changes, but in TargetPoint, and the quantity goes
    /// in IntMagnitude.
    /// </summary>
    private void ImproveByResourcesButton_DoImprovement(int Quantity)
    {
        if (this.SelectedArmada == null || Quantity < 1)
            return;
        QueuedAbilityUse Ability = QueuedAbilityUse.Create(AbilityType.Betrayal_ImproveArmadaViaResources);
        Ability.TargetPoint.X = this.SelectedArmada.ParentNode.PrimaryKeyID;
        Ability.TargetPoint.Y = this.SelectedArmada.ParentNode.DefenseArmadas.IndexOf(this.SelectedArmada);
        Ability.IntMagnitude = Quantity;
        Game.Instance.QueueAbilityUse(Ability);
    }

    /// <summary>
    /// Quantity is passed by ref, so the check may change it. The prediction uses the value as it
    /// stands after the check. SelectedArmada is passed even when null.
    /// </summary>
    private void ImproveByResourcesButton_Tooltip(int Quantity)
    {
        if (Quantity < 1)
            return;
        AbilityUseResultType result = World.Instance.GetCanPlayerImproveArmadaBy(ref Quantity, AbilityType.Betrayal_ImproveArmadaViaResources, this.SelectedArmada, null);
        if (result != AbilityUseResultType.Success)
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(ArmadaManagementWindow.GetErrorString(AbilityType.Betrayal_ImproveArmadaViaResources, result), TooltipLinePriorityType.Normal);
        else
            this.DoArmadaImprovementTooltip(Quantity);
    }

    /// <summary>
    /// Builds button text such as "+5 (750)" at 150 resources per level. The text is prefixed with
    /// the light-red colour code when the improvement is not currently possible. The amount shown
    /// is the quantity after the by-ref check.
    /// </summary>
    private string ImproveByResourcesButton_GetQuantityText(int Quantity)
    {
        AbilityUseResultType availableForImprovement = World.Instance.GetCanPlayerImproveArmadaBy(ref Quantity, AbilityType.Betrayal_ImproveArmadaViaResources, this.SelectedArmada, null);
        string str = "+" + Quantity + " (" + (150 * Quantity).ToString("#,##0") + ")";
        if (availableForImprovement != AbilityUseResultType.Success)
            return ColorMath.LightRedString + str;
        return str;
    }

    /// <summary>
    /// Same encoding as the resource version, but queues the credit-paid improvement ability.
    /// </summary>
    private void ImproveByCreditButton_DoImprovement(int Quantity)
    {
        if (this.SelectedArmada == null || Quantity < 1)
            return;
        QueuedAbilityUse Ability = QueuedAbilityUse.Create(AbilityType.Betrayal_ImproveArmadaViaCredit);
        Ability.TargetPoint.X = this.SelectedArmada.ParentNode.PrimaryKeyID;
        Ability.TargetPoint.Y = this.SelectedArmada.ParentNode.DefenseArmadas.IndexOf(this.SelectedArmada);
        Ability.IntMagnitude = Quantity;
        Game.Instance.QueueAbilityUse(Ability);
    }

    /// <summary>
    /// Mirrors the resource tooltip, but checks the credit ability.
    /// </summary>
    private void ImproveByCreditButton_Tooltip(int Quantity)
    {
        if (Quantity < 1)
            return;
        AbilityUseResultType result = World.Instance.GetCanPlayerImproveArmadaBy(ref Quantity, AbilityType.Betrayal_ImproveArmadaViaCredit, this.SelectedArmada, null);
        if (result != AbilityUseResultType.Success)
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(ArmadaManagementWindow.GetErrorString(AbilityType.Betrayal_ImproveArmadaViaCredit, result), TooltipLinePriorityType.Normal);
        else
            this.DoArmadaImprovementTooltip(Quantity);
    }

    /// <summary>
    /// Priced at 300 credit per level, so x10 shows "+10 (3,000)", red-prefixed when the
    /// improvement is not possible.
    /// </summary>
    private string ImproveByCreditButton_GetQuantityText(int Quantity)
    {
        AbilityUseResultType availableForImprovement = World.Instance.GetCanPlayerImproveArmadaBy(ref Quantity, AbilityType.Betrayal_ImproveArmadaViaCredit, this.SelectedArmada, null);
        string str = "+" + Quantity + " (" + (300 * Quantity).ToString("#,##0") + ")";
        if (availableForImprovement != AbilityUseResultType.Success)
            return ColorMath.LightRedString + str;
        return str;
    }

    /// <summary>
    /// Both creation buttons use this tooltip, and it always checks the credit ability to get the
    /// node. Nothing is shown when that node is null. Otherwise it shows the base power of a new
    /// armada and the autoresolve strength that power would have at that node.
    /// </summary>
    private void DoArmadaCreationTooltip()
    {
        MetaMapNode metaMapNode;
        World.Instance.GetCanPlayerCreateNewArmada(AbilityType.Betrayal_CreateArmadaViaCredit, out metaMapNode, null);
        if (metaMapNode == null)
            return;
        int startingArmadaPower = RaceTypeExtensionMethods.GetData(World.Instance.PlayerRace).State.GetBasePowerOfNewRaceArmada();
        string str = string.Format(Language.Current.GetValue("ArmadaCreationPrediction"), startingArmadaPower.ToString("#,##0"), metaMapNode.GetAutoresolveStrengthForBasePowerStationedHere(null, startingArmadaPower, ShipGroup.Normal).ToString("#,##0"), MetaMapNodeTypeData.GetName(metaMapNode, true, true));
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(str, TooltipLinePriorityType.Normal);
    }

    private void DoArmadaImprovementTooltip(int Quantity)
    {
        if (this.SelectedArmada == null)
            return;
        // The before value includes queued upgrades, so the prediction stacks on top of them. For
        // example, base 20 with 3 queued and quantity 5 predicts 23 to 28.
        int armadaPowerBefore = this.SelectedArmada.BasePowerLevel + this.SelectedArmada.PlayerOnly_QueuedUpgrades;
        float strengthBefore = this.SelectedArmada.ParentNode.GetAutoresolveStrengthForBasePowerStationedHere(null, armadaPowerBefore, this.SelectedArmada.IsConsideredShipGroup);
        int ImprovementSize = Quantity;
        string str = string.Format(Language.Current.GetValue("ArmadaImprovementPrediction"), ImprovementSize.ToString("#,##0"), armadaPowerBefore.ToString("#,##0"), (armadaPowerBefore + ImprovementSize).ToString("#,##0"), strengthBefore.ToString("#,##0"), this.SelectedArmada.ParentNode.GetAutoresolveStrengthForBasePowerStationedHere(null, armadaPowerBefore + ImprovementSize, this.SelectedArmada.IsConsideredShipGroup).ToString("#,##0"), this.SelectedArmada.PlayerOnly_Name);
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(str, TooltipLinePriorityType.Normal);
    }

    private void PopulateData()
    {
        // Rebuilds the grid from scratch, so armadas that are gone or moved disappear.
        this.ArmadaGrid.ClearItems();

        // Build list of player's armadas
        List<Armada> armadaList = new List<Armada>();
        // Armadas without a parent node are skipped. So are armadas on fleet nodes other than
        // AttackFleet.
        RaceTypeExtensionMethods.GetData(World.Instance.PlayerRace).State.DoForArmadas((Armada armada) =>
        {
            if (armada.ParentNode == null)
                return;
            if (armada.ParentNode.TypeData.IsFleetNode && !(armada.ParentNode.TypeData.Type == MetaMapNodeType.AttackFleet))
                return;
            armadaList.Add(armada);
        });
        // Armadas whose parent is not docked anywhere come first. For a null left node and a
        // non-null right node, false.CompareTo(true) is -1. The rest are ordered by the docked
        // node's key. List.Sort is not stable, so ties may reorder between refreshes.
        armadaList.Sort(((Left, Right) =>
        {
            MetaMapNode leftNode = Left.ParentNode.GetNodeIsDockedAt(false, false);
            MetaMapNode rightNode = Right.ParentNode.GetNodeIsDockedAt(false, false);
            int comparison = (rightNode == null).CompareTo(leftNode == null);
            if (comparison != 0)
                return comparison;
            if (rightNode == null && leftNode == null)
                return 0;
            return leftNode.PrimaryKeyID.CompareTo(rightNode.PrimaryKeyID);
        }));

        for (int index = 0; index < armadaList.Count; ++index)
        {
            Armada armada = armadaList[index];

            this.ArmadaGrid.AddItem(armada);
        }

        // An existing selection is kept if it is still listed, otherwise the first armada is
        // selected. With an empty list, the previous value is left as it is.
        if (this.SelectedArmada == null || !armadaList.Contains(this.SelectedArmada))
            if (armadaList.Count > 0)
                this.SelectedArmada = armadaList[0];

        // The null entry is added first so it sits at index 0 as the no-mission choice.
        this.DestinationDropdown.ClearSelectedItem();
        this.DestinationDropdown.SetItems(null);
        this.DestinationDropdown.AddItem(null);

        List<MetaMapNode> nodeList = new List<MetaMapNode>();
        // Candidate destinations are planets and outposts that are not market-dockable and whose
        // owner is spacefaring.
        World.Instance.DoForPlanetsAndOutposts(node =>
        {
            if (node.TypeData.IsMarketDockable)
                return;
            if (!node.Owner.State.IsSpacefaring)
                return;
            nodeList.Add(node);
        });
        // Player-owned nodes come first, then major dockable nodes, then ascending key. Comparing
        // Right to Left puts true before false.
        nodeList.Sort(((Left, Right) =>
        {
            int comparison = (Right.Owner.Type == World.Instance.PlayerRace).CompareTo(Left.Owner.Type == World.Instance.PlayerRace);
            if (comparison != 0)
                return comparison;
            comparison = Right.TypeData.IsMajorDockableNode.CompareTo(Left.TypeData.IsMajorDockableNode);
            if (comparison != 0)
                return comparison;
            return Left.PrimaryKeyID.CompareTo(Right.PrimaryKeyID);
        }));

        for (int index = 0; index < nodeList.Count; ++index)
            this.DestinationDropdown.AddItem(nodeList[index]);
        // Points the dropdown at the selected armada's destination after its items were rebuilt.
        this.UpdateDestinationDropdownFromSelectionChange();
        this.CurrentCreditLabel.SetText(string.Format(Language.Current.GetValue("ArmadaManagement_CurrentCredit"), World.Instance.Credit.ToString("#,##0")));

        int x = 0;
        int y = 0;
        int z = 0;

        // Read directly from the player's resource cargo for the three resource labels below.
        x = World.Instance.PlayerResourceCargo[PlanetRawResourceType.Xenotime];
        y = World.Instance.PlayerResourceCargo[PlanetRawResourceType.Terbium];
        z = World.Instance.PlayerResourceCargo[PlanetRawResourceType.Uranium];

        this.CurrentResource1Label.SetText(string.Format(Language.Current.GetValue("ArmadaManagement_CurrentResource1"), PlanetRawResourceTypeExtensionMethods.GetData(PlanetRawResourceType.Xenotime).Name, x.ToString("#,##0")));
        this.CurrentResource2and3Label.SetText(string.Format(Language.Current.GetValue("ArmadaManagement_CurrentResource2and3"), PlanetRawResourceTypeExtensionMethods.GetData(PlanetRawResourceType.Terbium).Name, y.ToString("#,##0"), PlanetRawResourceTypeExtensionMethods.GetData(PlanetRawResourceType.Uranium).Name, z.ToString("#,##0")));
    }

    /// <summary>
    /// When the destination is null or no armada is selected, the fallback picks the first item,
    /// which PopulateData makes the null no-mission entry.
    /// </summary>
    private void UpdateDestinationDropdownFromSelectionChange()
    {
        if (this.SelectedArmada != null)
            this.DestinationDropdown.SetSelectedItem(this.SelectedArmada.ParentNode.Destination);
        this.DestinationDropdown.SetSelectionToFirstItemIfCurrentlyNull();
    }

    /// <summary>
    /// Besides hiding the window, this reinitializes it, which also clears the selection.
    /// </summary>
    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ReinitializeForNewGame();
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Cancel closes the window. The viewport up and down keys move the selection through the
        // grid and wrap at both ends. For example, with 4 armadas, up from index 0 selects index
        // 3. These keys return true even when nothing changes, so they are consumed.
        switch (Bind)
        {
            case KeyBind.Cancel:
                this.Close();
                return true;
            case KeyBind.Ingame_MoveViewportDown:
            case KeyBind.Ingame_MoveViewportUp:
                if (this.ArmadaGrid == null)
                    return true;
                List<Armada> items = this.ArmadaGrid.GetItems();
                if (items == null || !(items.Count > 0) || this.SelectedArmada == null)
                    return true;
                int index = items.IndexOf(this.SelectedArmada);
                if (index < 0)
                    return true;
                if (Bind == KeyBind.Ingame_MoveViewportUp)
                {
                    if (index == 0)
                        this.SelectedArmada = items[items.Count - 1];
                    else
                        this.SelectedArmada = items[index - 1];
                }
                else if (index == items.Count - 1)
                    this.SelectedArmada = items[0];
                else
                    this.SelectedArmada = items[index + 1];
                this.UpdateDestinationDropdownFromSelectionChange();
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Refreshes the control layout before the window is shown.
    /// </summary>
    protected override void SubclassPreShow()
    {
        this.SetFromControls();
    }

    protected override bool SubclassPreRender()
    {
        // A light starfield background index is picked once, while it is still negative, and kept
        // after that.
        if (this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);
        this.CenterWindow();
        // Each creation button turns light red while the world reports that its ability cannot
        // succeed, and turns back to white once it can.
        if (World.Instance.GetCanPlayerCreateNewArmada(AbilityType.Betrayal_CreateArmadaViaCredit) != AbilityUseResultType.Success)
            this.CreateArmadaByCreditButton.DiffuseColor = ColorMath.LightRed;
        else
            this.CreateArmadaByCreditButton.DiffuseColor = ColorMath.White;
        if (World.Instance.GetCanPlayerCreateNewArmada(AbilityType.Betrayal_CreateArmadaViaResources) != AbilityUseResultType.Success)
            this.CreateArmadaByResourcesButton.DiffuseColor = ColorMath.LightRed;
        else
            this.CreateArmadaByResourcesButton.DiffuseColor = ColorMath.White;
        // Labels and all eight improvement texts are rebuilt every frame for the selection, so
        // each frame runs eight improvement checks.
        if (this.SelectedArmada != null)
        {
            this.ImproveByResourcesLabel.SetText(string.Format(Language.Current.GetValue("ArmadaManagement_UpgradeWithResources"), 150.ToString("#,##0"), PlanetRawResourceTypeExtensionMethods.GetData(PlanetRawResourceType.Xenotime).Name, this.SelectedArmada.PlayerOnly_Name));
            this.ImproveByCreditLabel.SetText(string.Format(Language.Current.GetValue("ArmadaManagement_UpgradeWithCredit"), 300.ToString("#,##0"), this.SelectedArmada.PlayerOnly_Name));
            this.ChangeMissionLabel.SetText(string.Format(Language.Current.GetValue("ArmadaManagement_ChangeMission"), this.SelectedArmada.PlayerOnly_Name));
            this.ControlsForSelectedArmadaLabel.SetText(string.Format(Language.Current.GetValue("ArmadaManagement_ControlsForSelectedArmada"), this.SelectedArmada.PlayerOnly_Name));
            this.ImproveByResourcesButton_x1.SetText(this.ImproveByResourcesButton_GetQuantityText(1));
            this.ImproveByResourcesButton_x3.SetText(this.ImproveByResourcesButton_GetQuantityText(3));
            this.ImproveByResourcesButton_x5.SetText(this.ImproveByResourcesButton_GetQuantityText(5));
            this.ImproveByResourcesButton_x10.SetText(this.ImproveByResourcesButton_GetQuantityText(10));
            this.ImproveByCreditButton_x1.SetText(this.ImproveByCreditButton_GetQuantityText(1));
            this.ImproveByCreditButton_x3.SetText(this.ImproveByCreditButton_GetQuantityText(3));
            this.ImproveByCreditButton_x5.SetText(this.ImproveByCreditButton_GetQuantityText(5));
            this.ImproveByCreditButton_x10.SetText(this.ImproveByCreditButton_GetQuantityText(10));
        }
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Does nothing while already visible. PreShow runs on first use, so the controls exist before
    /// PopulateData touches them.
    /// </summary>
    public void Show()
    {
        if (this.ShouldBeDrawnNextGUIFrame)
            return;
        if (!this.HasInitialized)
            this.PreShow();
        this.ShouldBeDrawnNextGUIFrame = true;
        this.PopulateData();
        // The first-time explanation is requested on every show, but its name indicates it only
        // appears once.
        ExplanationTypeExtensionMethods.GetData(ExplanationType.FirstTimeInArmadaManagementWindow).ShowIfNoHasAlreadyBeenShown();
        this.SetFocus();
    }

    /// <summary>
    /// Guarded because ArmadaGrid stays null until initialization.
    /// </summary>
    public void HandleMouseWheel(float Delta)
    {
        if (!this.HasInitialized)
            return;
        this.ArmadaGrid.HandleMouseWheel(Delta);
    }

    /// <summary>
    /// Draws the header and the close button at positions given in a 1024x720 layout.
    /// </summary>
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        ZenmevelPoint centerPoint = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("ArmadaManagementWindow_Header"), centerPoint.X, centerPoint.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);
        ZenmevelPoint offsetBasedOn1024X720Display = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        Game.Instance.EnableStandardCloseButton(R, offsetBasedOn1024X720Display.X, offsetBasedOn1024X720Display.Y, input =>
        {
            // Requests the close button image to be drawn twice while the pointer is over it. A
            // left press on it closes the window.
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                this.Close();
                return true;
            }
            return true;
        }, input =>
        {
            // A left press more than 512 horizontally or 360 vertically from the screen centre,
            // outside a centred 1024x720 area, closes the window. For example, on a 1920-wide
            // screen a press at X 300 is 660 from the centre and closes it. The delegate returns
            // true either way.
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                int horizontalDistance = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (horizontalDistance > 512)
                {
                    this.Close();
                    return true;
                }
                int verticalDistance = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (verticalDistance > 360)
                {
                    this.Close();
                    return true;
                }
            }
            return true;
        });
    }

    /// <summary>
    /// Ignored while the window is hidden. A failure shows a popup, and a success repopulates so
    /// the grid, dropdown and totals reflect the change.
    /// </summary>
    public void ReceiveNotificationThatRequestHasBeenProcessed(AbilityType Ability, AbilityUseResultType Result)
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;
        if (Result != AbilityUseResultType.Success)
        {
            string drawMe = ArmadaManagementWindow.GetErrorString(Ability, Result);
            Popup.Instance.Show(Language.Current.GetValue("ArmadaManagementErrorHeader"), drawMe, false, OptOutType.None);
        }
        else
            this.PopulateData();
    }

    /// <summary>
    /// The key is built from the enum names. If the language has no such key, a generic message
    /// names the ability and result.
    /// </summary>
    private static string GetErrorString(AbilityType Ability, AbilityUseResultType Result)
    {
        string messageKey = "ArmadaManagementErrorMessage_" + Ability + "_" + Result;
        // Messages may use these positional values: {0} 10000, {1} 300, {2} 150, {3} the Xenotime
        // enum name, {4} 100, {5} the player race's armada cap.
        return !Language.Current.Contains(messageKey) ? string.Format(Language.Current.GetValue("ArmadaManagementError_Unexpected"), Ability.ToString(), Result.ToString()) : string.Format(Language.Current.GetValue(messageKey), 10000.ToString("#,##0"), 300.ToString("#,##0"), 150.ToString("#,##0"), PlanetRawResourceType.Xenotime.ToString(), 100.ToString("#,##0"), RaceTypeExtensionMethods.GetData(World.Instance.PlayerRace).State.GetBetrayalControlledRaceArmadaCap().ToString("#,##0"));
    }
}
