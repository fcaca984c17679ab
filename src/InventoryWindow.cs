/*
 * Shows a single, centered, non-draggable window that lists what the player holds in a
 * three-column grid of category, item, and count or notes. SubclassInit builds the fixed-width
 * columns and the header row once. Show runs PreShow on first use, makes the window visible and
 * calls PopulateData, which clears everything below the header and rebuilds the rows from
 * World.Instance in a fixed order: credit, captives, bribe items, evidence, raw resources,
 * contracted staff, player-owned outposts, then sorted techs. Each row gets a mouseover delegate
 * that builds its tooltip only when hovered. The window closes on Cancel, on its close button, or
 * on a click outside the central 1024x720 area.
 */
using System;
using System.Collections.Generic;

public class InventoryWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The only instance, created when the type is first used; the private constructor prevents any
    /// other.
    /// </summary>
    public static InventoryWindow Instance = new InventoryWindow();

    /// <summary>
    /// Stays null until SubclassInit runs, which is why HandleMouseWheel checks HasInitialized
    /// before touching it.
    /// </summary>
    ZenmevelGrid Grid = null;

    /// <summary>
    /// Sets only appearance and behaviour flags; the grid is built later in SubclassInit.
    /// </summary>
    private InventoryWindow()
    {
        AllowsDragging = false;
        this.DrawLayer = global::DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        ShouldDrawUnderlyingBox = false;
    }

    /// <summary>
    /// Nothing to reset here, because every Show rebuilds the rows from World.Instance.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        
    }

    protected override void SubclassInit()
    {
        ZenmevelGridColumnDefinition column;
        ZenmevelGridRow statsRow;
        ZenmevelGridCell statsCell;
        int nameCellWidth = 350;
        int typeCellWidth = 150;
        int notesCellWidth = 350;
        // Column widths plus a 2-pixel gap between each pair: 350 + 2 + 150 + 2 + 350 = 854, so
        // the grid is 854 wide and 620 tall.
        int rowCellWidth = nameCellWidth + 2 + typeCellWidth + 2 + notesCellWidth;
        Grid = this.AddZenmevelGrid(rowCellWidth, 620);
        // The header row is added first and so is row 0; PopulateData clears from row 1 onward,
        // which keeps this row.
        statsRow = Grid.AddRow();
        statsRow.MinimumHeight = 32;
        statsRow.MaximumHeight = 32;
        // Each header cell is paired with a column whose minimum and maximum width are equal,
        // which fixes that width; data rows must add their cells in the same name, type, notes
        // order.
        statsCell = statsRow.AddCell(Language.Current.GetValue("InventoryGrid_Name"), true);
        column = Grid.AddColumn();
        column.MinimumWidth = nameCellWidth;
        column.MaximumWidth = nameCellWidth;
        statsCell = statsRow.AddCell(Language.Current.GetValue("InventoryGrid_Type"), true);
        column = Grid.AddColumn();
        column.MinimumWidth = typeCellWidth;
        column.MaximumWidth = typeCellWidth;
        statsCell = statsRow.AddCell(Language.Current.GetValue("InventoryGrid_Notes"), true);
        column = Grid.AddColumn();
        column.MinimumWidth = notesCellWidth;
        column.MaximumWidth = notesCellWidth;

        SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        CenterWindow();
    }

    protected override bool SubclassPreRender()
    {
        // Picks a random background once, when none is set yet; Next excludes its upper bound, so
        // the index falls in 0..Length-1. The step is skipped while the array is null.
        if (this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        CenterWindow();
        return true;
    }

    public void Show()
    {
        // Calling Show on an already visible window does nothing, so its rows are not rebuilt
        // twice.
        if (!ShouldBeDrawnNextGUIFrame)
        {
            // Initializes on first use so that Grid exists before PopulateData writes to it.
            if (!HasInitialized)
                PreShow();
            this.ShouldBeDrawnNextGUIFrame = true;
            // Rows are rebuilt on every opening, so they reflect the world state at the moment the
            // window is shown.
            PopulateData();
        }
    }

    /// <summary>
    /// Rebuilds every data row. Every row has three cells except the tech rows, and each row's
    /// tooltip delegate reads its values when hovered.
    /// </summary>
    void PopulateData()
    {
        // Starts at index 1 so the header row built in SubclassInit survives.
        Grid.ClearRowCellContents(1, true);

        ZenmevelGridRow thisRow;
        ZenmevelGridCell thisCell;
        
        //money

        {
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Credit"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            // An empty type cell keeps the credit amount in the third column.
            thisCell = thisRow.AddCell(null);
            thisCell = thisRow.AddCell(World.Instance.Credit.ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisRow.SetMouseoverDelegateForAllExistingCells(
                delegate () {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("ContractScreenExplanation_Credit"), TooltipLinePriorityType.Normal);
                }
                );
        }

        //captives
        for (RaceType type = RaceType.None; type < RaceType.Length; type++)
        {
            // Races holding zero or fewer captives get no row.
            if (World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[type] <= 0)
                continue;
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Captives"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            // The race's colour markup is prepended, so the race name is drawn in that race's
            // colour.
            thisCell = thisRow.AddCell(type.GetData().ColorHex + type.GetData().Name, BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            // "#,##0" adds group separators, for example 12345 becomes "12,345".
            thisCell = thisRow.AddCell(World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[type].ToString("#,##0"), BitmapFontType.UnispaceWhite, 12);
            // Anonymous delegates capture the variable itself, not its value. Copying it into a
            // per-iteration local means each row's tooltip sees its own race rather than the loop
            // variable's final value.
            RaceType itemForDelegate = type;//for future iteration of the below loop
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        RaceType race = itemForDelegate;
                        string text = "";
                        // Three races have their own tooltip text and every other race uses the
                        // standard one; each is formatted with the race name as its argument.
                        switch (race)
                        {
                            default:
                                text = string.Format(Language.Current.GetValue("InventoryGrid_Captives_Tooltip_Standard"), race.GetData().Name);
                                break;
                            case RaceType.Peltian:
                                text = string.Format(Language.Current.GetValue("InventoryGrid_Captives_Tooltip_Peltian"), race.GetData().Name);
                                break;
                            case RaceType.Burlust:
                                text = string.Format(Language.Current.GetValue("InventoryGrid_Captives_Tooltip_Burlust"), race.GetData().Name);
                                break;
                            case RaceType.Thoraxian:
                                text = string.Format(Language.Current.GetValue("InventoryGrid_Captives_Tooltip_Thoraxian"), race.GetData().Name);
                                break;
                        }
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(text, TooltipLinePriorityType.Normal);
                    }
                    );
        }

        //bribe items
        for (int i = 0; i < BribeTypeData.SortedByName.Count; i++)
        {
            // Walks the bribe types in SortedByName order, so rows follow that list, while the
            // counts are looked up by each entry's Type.
            if (World.Instance.PlayerBribeItems[BribeTypeData.SortedByName[i].Type] <= 0)
                continue;
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_BribeItem"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(BribeTypeData.SortedByName[i].Name, BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(World.Instance.PlayerBribeItems[BribeTypeData.SortedByName[i].Type].ToString(), BitmapFontType.UnispaceWhite, 12);
            BribeType itemForDelegate = BribeTypeData.SortedByName[i].Type;//for future iteration of the below loop
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        // Tooltip is the item's name, then its generalized description on the next
                        // line.
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(itemForDelegate.GetData().Name + "\n" + itemForDelegate.GetData().GeneralizedDescription, TooltipLinePriorityType.Normal);
                    }
                    );
        }

        //evidence items
        for (EvidenceType type = EvidenceType.EvidenceOfBetrayal; type < EvidenceType.Length; type++)
        {
            // Covers every evidence type from EvidenceOfBetrayal up to, but not including, Length;
            // types with a zero count are skipped.
            if (World.Instance.PlayerEvidenceItems[type] <= 0)
                continue;
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_EvidenceItem"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(type.GetData().Name, BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(World.Instance.PlayerEvidenceItems[type].ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            EvidenceType itemForDelegate = type;//for future iteration of the below loop
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(itemForDelegate.GetData().Description, TooltipLinePriorityType.Normal);
                    }
                    );
        }

        //planet resource items
        for (PlanetRawResourceType type = PlanetRawResourceType.Cesium; type < PlanetRawResourceType.Length; type++)
        {
            // Covers every raw resource from Cesium up to Length and skips any the player carries
            // none of.
            if (World.Instance.PlayerResourceCargo[type] <= 0)
                continue;
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_ResourceItem"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(type.GetData().Name, BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(World.Instance.PlayerResourceCargo[type].ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            PlanetRawResourceType itemForDelegate = type;//for future iteration of the below loop
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        // Tooltip layout: a shared explanatory line, a blank line, the resource
                        // name, then its description.
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("InventoryTooltip_PlayerResourceCargo") + "\n\n" + itemForDelegate.GetData().Name + "\n" + itemForDelegate.GetData().Description, TooltipLinePriorityType.Normal);
                    }
                    );
        }

        // Henchies and subordinates
        if (World.Instance.PlayerContractedSecurity > 0)
        {
            // Staff rows share the Goons category label and differ only in the type cell.
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Goons"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Security"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(World.Instance.PlayerContractedSecurity.ToString(), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        // The tooltip reuses the description of the matching black-market hiring
                        // contract.
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(ContractType.HireSecurity_AtBlackMarket.GetData().Description, TooltipLinePriorityType.Normal);
                    }
                    );
        }

        if (World.Instance.PlayerContractedScientists > 0)
        {
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Goons"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Scientists"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            // "0.##" drops trailing zeros and keeps at most two decimals: 3 gives "3", 2.5 gives
            // "2.5", 1.256 gives "1.26".
            thisCell = thisRow.AddCell(World.Instance.PlayerContractedScientists.ToString("0.##"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(ContractType.HireScientists_AtBlackMarket.GetData().Description, TooltipLinePriorityType.Normal);
                    }
                    );
        }

        if (World.Instance.PlayerContractedConstructionWorkers > 0)
        {
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Goons"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_ConstructionWorkers"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(World.Instance.PlayerContractedConstructionWorkers.ToString("0.##"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(ContractType.HireConstructionWorkers_AtBlackMarket.GetData().Description, TooltipLinePriorityType.Normal);
                    }
                    );
        }

        //outposts, which can also be player strongholds
        World.Instance.DoForNodesMeeting(null, delegate (MetaMapNode node) {
            // Runs once per node. Only nodes for which GetIsPlayerOwned(true) holds get a row, and
            // each row's tooltip captures that call's own node.
            if (!node.GetIsPlayerOwned(true))
                return;
            thisRow = Grid.AddRow();
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Outpost"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            thisCell = thisRow.AddCell(MetaMapNodeTypeData.GetName(node, true, true), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            // Outposts have no count, so the notes cell is left empty.
            thisCell = thisRow.AddCell(null);
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(node.TypeData.Description, TooltipLinePriorityType.Normal);
                    }
                    );
        });

        //tech
        List<TechType> techList = new List<TechType>();
        // Collects every tech from SolettaArray up to Length that the player owns.
        for (TechType type = TechType.SolettaArray; type < TechType.Length; type++)
        {
            if (World.Instance.PlayerTechs[type])
                techList.Add(type);
        }
        //have the list sort every time
        techList.Sort(delegate (TechType Left, TechType Right)
        {
            // Orders by SortGroup first, then by Name within a group, so techs of one group sit
            // together in alphabetical order.
            int sortbyfbasegroup = Left.GetData().SortGroup.CompareTo(Right.GetData().SortGroup);
            if (sortbyfbasegroup != 0)
                return sortbyfbasegroup;
            return Left.GetData().Name.CompareTo(Right.GetData().Name);
        });
        for (int i = 0; i < techList.Count; i++)
        {
            thisRow = Grid.AddRow();
            // The localized sort-group prefix is joined directly onto the tech name.
            thisCell = thisRow.AddCell(Language.Current.GetValue("TechSortGroup_" + techList[i].GetData().SortGroup) + techList[i].GetData().Name, BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            TechType techForDelegate = techList[i];
            thisRow.SetMouseoverDelegateForAllExistingCells(
                    delegate ()
                    {
                        // Builds a comma-separated list of the races still able to get this tech,
                        // fresh on each hover.
                        try
                        {
                            // The shared temporary buffer must be released on every path, so the
                            // release sits in finally and also runs if building the text throws.
                            ZenmevelCharacterBuffer tempBuffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();

                            World.Instance.DoForRacesMeeting(null, delegate (RaceState race) {
                                // A race is listed only if it is alive, has not researched the
                                // tech, and may ever research it.
                                if (!race.GetIsStillAlive(true))
                                    return;
                                if (race.ResearchedTechs[techForDelegate])
                                    return;
                                if (!techForDelegate.GetData().GetMayEverBeResearchedBy(race, true))
                                    return;
                                // Adds a gray ", " before every name except the first, so two
                                // races A and B give A's colour and name, the separator, then B's
                                // colour and name.
                                if (tempBuffer.GetLength() > 0)
                                    tempBuffer.Add("[#999999], ");
                                tempBuffer.Add(race.TypeData.ColorHex).Add(race.TypeData.Name);
                            });

                            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("TechSortGroup_" + techForDelegate.GetData().SortGroup)+ techForDelegate.GetData().Name + "\n" + techForDelegate.GetData().Description + "\n\n" + string.Format(Language.Current.GetValue("InventoryTech_RacesWithoutThis"),tempBuffer.ToString()), TooltipLinePriorityType.Normal);
                        }
                        finally
                        {
                            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
                        }
                    }
                );
            // The type cell is added after the tooltip delegate is set, so the cell order stays
            // name, type, notes.
            thisCell = thisRow.AddCell(Language.Current.GetValue("InventoryGrid_Tech"), BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
            // The notes cell lists only bonuses above zero, joined by ",  ". A tech with only
            // space combat 0.5 and science 2 shows two formatted parts with a single separator
            // between them.
            string notesCell = "";
            if (techList[i].GetData().SpaceCombatAddition > 0f)
            {
                // "0.###" keeps up to three decimals and drops trailing zeros, for example 0.25
                // gives "0.25" and 1.0 gives "1".
                notesCell += string.Format(Language.Current.GetValue("InventoryTech_BonusForYourSpaceCombatAddition"), techList[i].GetData().SpaceCombatAddition.ToString("0.###"));
            }
            if (techList[i].GetData().ScientificResearchAddition > 0f)
            {
                if (notesCell != "") notesCell += ",  ";
                notesCell += string.Format(Language.Current.GetValue("InventoryTech_BonusForYourScience"), techList[i].GetData().ScientificResearchAddition.ToString("0.###"));
            }
            if (techList[i].GetData().ScienceOutpostBenefitAddition > 0f)
            {
                if (notesCell != "") notesCell += ",  ";
                notesCell += string.Format(Language.Current.GetValue("InventoryTech_BonusForYourSciencePerOutpost"), techList[i].GetData().ScienceOutpostBenefitAddition.ToString("0.###"));
            }
            if (techList[i].GetData().ManufacturingSpeedAddition > 0f)
            {
                if (notesCell != "") notesCell += ",  ";
                notesCell += string.Format(Language.Current.GetValue("InventoryTech_BonusForYourManufacturingSpeed"), techList[i].GetData().ManufacturingSpeedAddition.ToString("0.###"));
            }
            if (techList[i].GetData().MinimumCreditForPlayer > 0)
            {
                if (notesCell != "") notesCell += ",  ";
                notesCell += string.Format(Language.Current.GetValue("InventoryTech_MinimumCreditForPlayer"), techList[i].GetData().MinimumCreditForPlayer);
            }
            thisCell = thisRow.AddCell(notesCell, BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
        }
    }


    public void Close()
    {
        // Only hides the window; the rows stay until the next Show rebuilds them.
        this.ShouldBeDrawnNextGUIFrame = false;
    }
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Cancel closes the window and reports the key as handled; any other key returns false so
        // it is not consumed here.
        if (Bind == KeyBind.Cancel)
        {
            Close();
            return true;
        }
        return false;
    }


    public void HandleNotificationOfChangesFromAbilityProcessing()
    {
        // Rebuilds the whole grid from current world data while the window is open.
        PopulateData();
    }

    public void HandleMouseWheel(float Delta)
    {
        // Grid is null before initialization, so wheel input is ignored until then.
        if (!HasInitialized)
            return;
        
        Grid.HandleMouseWheel(Delta);
    }

    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // X 512 is the horizontal centre of the 1024x720 reference layout, so the title sits
        // centered near the top.
        ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Header_InventoryWindow"), point.X, point.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);
        point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        // The first delegate handles clicks on the close button; the second handles clicks
        // elsewhere on screen.
        Game.Instance.EnableStandardCloseButton(R, point.X, point.Y, delegate (ZenmevelMouseInput input)
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                Close();
                return true;
            }
            return true;
        },
        delegate (ZenmevelMouseInput input) {
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // Distances are measured from the screen centre against half of 1024x720. On a
                // 1920-wide screen, a click at X 300 is 660 from the centre, which is more than
                // 512, so the window closes.
                int halfWidth = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (halfWidth > 512)
                {
                    Close();
                    return true;
                }
                int halfHeight = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (halfHeight > 360)
                {
                    Close();
                    return true;
                }
            }
            return true;
        });
    }
}
