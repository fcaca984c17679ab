/*
 * Runs the full-screen window where the player browses the contracts offered at the node the home
 * fleet is docked at, picks one, fills in whatever parameters its type requires through a set of
 * dropdowns, and starts it. Show sets the category and division and calls PopulateData.
 * PopulateData filters and sorts the node's contracts into the list and rebuilds every dropdown.
 * Dropdown changes then cascade through the Do...ChangeLogic and Helper_Repopulate methods before
 * Helper_RefreshSecondaryDescription rewrites the detail text. Validity is judged by copying the
 * dropdown choices onto the selected contract with PopulateContractDropdownRelatedFields(true),
 * asking the contract for invalidating reasons, and clearing them again with false, so those two
 * calls are kept paired. The GO button repeats the checks and queues a StartContract ability use,
 * while SubclassPreRender runs each frame to toggle that button, stack the visible dropdowns and
 * update the currency label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public class ContractsOrPoliticalDealsWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The only instance; the constructor is private, so all access goes through this field.
    /// </summary>
    public static ContractsOrPoliticalDealsWindow Instance = new ContractsOrPoliticalDealsWindow();

    /// <summary>
    /// Contract list; each row wraps a contract plus the color tag PopulateData chose for it.
    /// </summary>
    private ZenmevelCustomDrawButtons<ContractDisplayLineItem> ContractButtons;
    /// <summary>
    /// Wrapped detail text for the selected contract, rebuilt by
    /// Helper_RefreshSecondaryDescription.
    /// </summary>
    private ZenmevelButtonTextlineSet SelectedContractInfoLines;
    private ZenmevelSingleSelectDropdown<TechTypeData> TechDropdown;
    private ZenmevelSingleSelectDropdown<NodeBuildingTypeData> BuildingDropdown;
    private ZenmevelSingleSelectDropdown<PlanetRawResourceTypeData> ResourceDropdown;
    /// <summary>
    /// Holds planet primary-key IDs rather than node objects; an ID that World.FindMetaMapNodeByID
    /// cannot resolve counts as no planet when GO is pressed.
    /// </summary>
    private ZenmevelSingleSelectDropdown<int> PlanetDropdown;
    private ZenmevelSingleSelectDropdown<RaceTypeData> FirstRaceDropdown;
    private ZenmevelSingleSelectDropdown<RaceTypeData> SecondRaceDropdown;
    private ZenmevelSingleSelectDropdown<AcutianIndustryType> AcutianIndustryDropdown;
    private ZenmevelSingleSelectDropdown<AndorPartyType> AndorPartyDropdown;
    private ZenmevelSingleSelectDropdown<DiseaseTypeData> DiseaseDropdown;
    private ZenmevelSingleSelectDropdown<EvidenceTypeData> EvidenceDropdown;
    private ZenmevelSingleSelectDropdown<BribeTypeData> BribeItemDropdown;
    /// <summary>
    /// Quantity choice; the GO button treats 0 as nothing selected.
    /// </summary>
    private ZenmevelSingleSelectDropdown<int> NumberDropdown;
    private ZenmevelSingleSelectDropdown<MetaMapNodeTypeData> NodeTypeDropdown;
    private ZenmevelLabel CurrentCreditLabel;
    private ZenmevelButton StartContractButton;
    /// <summary>
    /// Every parameter dropdown in creation order; SubclassPreRender stacks the visible ones in
    /// this order, so the order of the Add calls in SubclassInit is the on-screen order.
    /// </summary>
    private readonly List<AbstractZenmevelControl> Dropdowns = new List<AbstractZenmevelControl>();
    private ZenmevelLabel SpacerLabel;
    /// <summary>
    /// Category and division filter which contracts are listed, and the category is also passed to
    /// every invalidity check; set by Show and reset to None on reinitialization.
    /// </summary>
    public ContractCategory RelatedCategory;
    public ContractDivision RelatedDivision;
    /// <summary>
    /// The contract whose parameters the dropdowns edit; ResetSelectedContract may swap it when its
    /// ID disappears from the world.
    /// </summary>
    private Contract SelectedContract;
    /// <summary>
    /// Type of the most recent contract started from this window; Refresh reads it to decide
    /// whether to hide the window instead of repopulating.
    /// </summary>
    private ContractType LastStartedContractType = ContractType.None;
    /// <summary>
    /// True when opened as the plain contracts screen; Close only considers reopening the politics
    /// window when this is false.
    /// </summary>
    private bool InNormalContractsMode;
    /// <summary>
    /// Title drawn above the window each frame; PopulateData recomputes it from the industry,
    /// party, category or division.
    /// </summary>
    private string headerText = "";

    /// <summary>
    /// Private so only Instance exists; fixes the presentation: no dragging, the lowest world-map
    /// popup layer, white panel text and no underlying box.
    /// </summary>
    private ContractsOrPoliticalDealsWindow()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        this.ShouldDrawUnderlyingBox = false;
    }
    /// <summary>
    /// Resets selection and filters for a new game; the null checks cover calls made before
    /// SubclassInit has built the controls.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        if (this.ContractButtons != null)
            this.ContractButtons.ClearItems();
        
        this.RelatedCategory = ContractCategory.None;
        this.RelatedDivision = ContractDivision.None;
        this.SelectedContract = null;
        this.InNormalContractsMode = false;
        if (this.NumberDropdown != null)
            this.NumberDropdown.SetItems(null);
    }

    /// <summary>
    /// Builds the layout once. The contract list goes in the first column, then the parameter
    /// dropdowns, a narrow spacer column, and the detail text with the GO button row and currency
    /// label. Every dropdown callback returns early while no contract is selected, because the
    /// helpers they call read SelectedContract.
    /// </summary>
    protected override void SubclassInit()
    {
        // These are deliberately left with extra spacing so that if I remove a window in the future, it has some place to land, and won't be so jarring vertically.
        int contractButtonDistanceX = 475;
        int contractButtonDistanceY = 40;
        // The list box is 475 wide and 40 * 14 = 560 tall with 475x40 rows, so fourteen rows fill
        // it.
        ContractButtons = this.AddCustomDrawButtons(contractButtonDistanceX, contractButtonDistanceY * 14, contractButtonDistanceX, contractButtonDistanceY, null,
        delegate(ContractDisplayLineItem ClickedItem, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick)
        {
            // Rows without a contract ignore clicks; a click makes that contract current and
            // rebuilds the list and every dropdown for it.
            if ( ClickedItem.C == null )
                return;
            
            this.SelectedContract = ClickedItem.C;
            PopulateData();
        }, delegate(ContractDisplayLineItem Item)
        {
            if ( Item.C == null )
                return;
            
            // Hover help for a row comes from the contract itself.
            Item.C.DoContractsWindowMouseover();
        }, delegate(ContractDisplayLineItem Item, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float Alpha)
        {
            if ( Item.C == null )
                return;

            // Each row draws two lines. The first, at 14pt, holds the localized sort-group label,
            // the row's color tag and the primary description; the second, 18 pixels lower at
            // 12pt, holds the credit segment. Both are faded by the row alpha.
            R.DrawSpriteText(Language.Current.GetValue("ContractSortDisplay_" + Item.C.TypeData.SortAndDisplay) + Item.itemPortionColor + Item.C.GetPrimaryDescription(),
                            ScreenDrawRect.X + 20, ScreenDrawRect.Y - 3, 14f, ColorMath.FromAlphaAndColor(ColorMath.White, Alpha), BitmapFontType.ZektonWhiteBold, DrawIn.ScreenUnits, DrawLayer);
            R.DrawSpriteText(Item.C.GetPrimaryDescription_CreditSegment(),
                ScreenDrawRect.X + 20, ScreenDrawRect.Y + 15, 12f, ColorMath.FromAlphaAndColor(ColorMath.White, Alpha), BitmapFontType.ZektonWhiteBold, DrawIn.ScreenUnits, DrawLayer);
        });
        ContractButtons.CenterTextHorizontally = false;
        ContractButtons.TextOffset.X = 20;
        ContractButtons.SecondaryTextOffset.X = 40;
        ContractButtons.SecondaryTextOffset.Y = 16;
        ContractButtons.NonHighlightedItemStyle = Game.defButtonBlack;
        ContractButtons.BackgroundStyle = null;

        // Empty 30x30 label used only as spacing.
        this.AddLabel(30, 30, "");

        #region Dropdowns
        // First race selection; changing it cascades into the second-race, tech and number
        // dropdowns through DoOnFirstRaceDropdownChangeLogic.
        Dropdowns.Add(FirstRaceDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(RaceTypeData a)
        {
            if ( SelectedContract == null )
                return;

            DoOnFirstRaceDropdownChangeLogic();
        }, delegate(RaceTypeData Item)
        {
            if ( SelectedContract == null )
                return "";
            
            string prefix = "";
            // Races that fail the display check get the light-red prefix, so invalid but
            // non-blocking choices stay listed yet look unavailable.
            List<AbilityUseResultType> results = SelectedContract.TypeData.GetIsFirstRaceSelectionValidForDisplay(SelectedContract.ParentNode, Item, SelectedContract.GetInfluenceRequired(SelectedContract.ClientRace));
            if ( results.Count > 0 )
                prefix = ColorMath.LightRedStringForContracts;

            return prefix + Item.Name;
        }));
        // Adds a tooltip explaining why a race cannot be chosen.
        FirstRaceDropdown.SetItemMouseoverDelegate(delegate(RaceTypeData Item)
        {
            if ( SelectedContract == null )
                return;

            // Types that drop invalid races from the list have nothing to explain, so no tooltip
            // is added.
            if ( !SelectedContract.TypeData.ShouldShowFirstRelatedRaceOptionsIfInvalidButNotBlocking )
                return;

            List<AbilityUseResultType> results = SelectedContract.TypeData.GetIsFirstRaceSelectionValidForDisplay(SelectedContract.ParentNode, Item, SelectedContract.GetInfluenceRequired(SelectedContract.ClientRace));
            if ( results.Count > 0 )
            {
                ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
                buffer.Add( Language.Current.GetValue( "WhyFirstRelatedRaceCannotBeChosen_Header" ) );
                // Only the race argument carries the hovered race; the other selection arguments
                // and the category are None.
                SelectedContract.TypeData.WriteInvalidityReasonsToBuffer(SelectedContract.ParentNode, MetaMapNodeType.None, NodeBuildingType.None, TechType.None, Item.Type,
                            buffer, ContractCategory.None, SelectedContract.GetInfluenceRequired(SelectedContract.ClientRace), results, true);
                // Priority is DropdownItem only while this dropdown is the expanded one; otherwise
                // the hover is on the closed control and uses Normal.
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), ( ZenmevelGUIManager.Instance.ExpandedDropdown == FirstRaceDropdown ) ? TooltipLinePriorityType.DropdownItem : TooltipLinePriorityType.Normal );
            }
        });
        // Second race offers only races that pass the check made against the current first race;
        // its label and change handling are plain.
        Dropdowns.Add(SecondRaceDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(RaceTypeData a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(RaceTypeData Item)
        {
            return Item.Name;
        }));
        // Tech choice; a change only refreshes the detail text.
        Dropdowns.Add(TechDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(TechTypeData a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(TechTypeData ItemForDisplay)
        {
            if ( ItemForDisplay == null )
                return "";
            // Returns an empty label when there is no item, selection or type data.
            if ( SelectedContract == null )
                return "";
            if (SelectedContract.TypeData == null)
                return "";
            string prefix = "";
            
            // Each candidate is judged as if chosen: the current dropdown values are copied onto
            // the contract, the tech field is overwritten with this item, reasons are checked, and
            // the fields are cleared again. Node types and buildings use the same pattern.
            PopulateContractDropdownRelatedFields(true);
            SelectedContract.RelatedTechType = ItemForDisplay.Type;
            List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
            if ( results.Count > 0 )
                prefix = ColorMath.LightRedStringForContracts;
            PopulateContractDropdownRelatedFields(false);
            // The label is the sort-group text, then the optional red prefix, then the type data's
            // own text for this tech.
            return Language.Current.GetValue("TechSortGroup_" + ItemForDisplay.SortGroup) + prefix + SelectedContract.TypeData.GetDropdownStringForTechSelection(SelectedContract.ParentNode, ItemForDisplay);
        }));
        TechDropdown.SetItemMouseoverDelegate(delegate(TechTypeData ItemForMouseover)
        {
            if ( ItemForMouseover == null )
                return;

            if ( SelectedContract == null )
                return;

            if ( SelectedContract.TypeData == null )
                return;
            
            // Shared static buffer; cleared first because the detail refresh and the other
            // mouseovers reuse it.
            workingBuffer.Clear();
            workingBuffer.Add( Language.Current.GetValue("TechSortGroup_" + ItemForMouseover.SortGroup) );
            workingBuffer.Add( ItemForMouseover.Name );
            workingBuffer.Add( "\n" );
            workingBuffer.Add( ItemForMouseover.Description );

            // Same as-if-chosen check as the display delegate, but the reasons are written into
            // the tooltip instead of coloring the entry.
            PopulateContractDropdownRelatedFields(true);
            SelectedContract.RelatedTechType = ItemForMouseover.Type;
            List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
            if ( results.Count > 0 )
                SelectedContract.WriteInvalidityReasonsToBuffer(workingBuffer, RelatedCategory, results);
            PopulateContractDropdownRelatedFields(false);
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( workingBuffer.ToString(), ( ZenmevelGUIManager.Instance.ExpandedDropdown == TechDropdown ) ? TooltipLinePriorityType.DropdownItem : TooltipLinePriorityType.Normal );
        });
        // Outpost (node) type choice; a change only refreshes the detail text.
        Dropdowns.Add(NodeTypeDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(MetaMapNodeTypeData a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(MetaMapNodeTypeData Item)
        {
            if ( SelectedContract == null )
                return "";
            
            string prefix = "";
            
            PopulateContractDropdownRelatedFields(true);
            SelectedContract.RelatedNodeType = Item.Type;
            List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
            if ( results.Count > 0 )
                prefix = ColorMath.LightRedStringForContracts;
            PopulateContractDropdownRelatedFields(false);

            return prefix + SelectedContract.TypeData.GetDropdownStringForNodeTypeSelection(SelectedContract.ParentNode, Item);
        }));
        NodeTypeDropdown.SetItemMouseoverDelegate(delegate(MetaMapNodeTypeData Item)
        {
            if ( SelectedContract == null )
                return;
            
            workingBuffer.Clear();
            workingBuffer.Add( MetaMapNodeTypeData.GetName(Item) );
            workingBuffer.Add( "\n" );
            workingBuffer.Add( Item.Description );

            PopulateContractDropdownRelatedFields(true);
            SelectedContract.RelatedNodeType = Item.Type;
            List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
            if ( results.Count > 0 )
                SelectedContract.WriteInvalidityReasonsToBuffer(workingBuffer, RelatedCategory, results);
            PopulateContractDropdownRelatedFields(false);
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( workingBuffer.ToString(), ( ZenmevelGUIManager.Instance.ExpandedDropdown == NodeTypeDropdown ) ? TooltipLinePriorityType.DropdownItem : TooltipLinePriorityType.Normal );
        });
        // Building choice; the number range can depend on the building, so a change repopulates
        // the number dropdown before the description.
        Dropdowns.Add(BuildingDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(NodeBuildingTypeData a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RepopulateNumberDropdown();
            Helper_RefreshSecondaryDescription();
        }, delegate(NodeBuildingTypeData Item)
        {
            if ( SelectedContract == null )
                return "";
            
            string prefix = "";
            
            PopulateContractDropdownRelatedFields(true);
            SelectedContract.RelatedBuildingType = Item.Type;
            List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
            if ( results.Count > 0 )
                prefix = ColorMath.LightRedStringForContracts;
            PopulateContractDropdownRelatedFields(false);
            // Here the red prefix is handed to the type data rather than prepended.
            return SelectedContract.TypeData.GetDropdownStringForBuildingSelection(prefix, SelectedContract.ParentNode, Item);
        }));
        BuildingDropdown.SetItemMouseoverDelegate(delegate(NodeBuildingTypeData Item)
        {
            if ( SelectedContract == null )
                return;
            
            workingBuffer.Clear();
            workingBuffer.Add( Language.Current.GetValue("BuildingSortGroup_" + Item.SortGroup) );
            workingBuffer.Add( Item.Name );
            workingBuffer.Add( "\n\n" );
            workingBuffer.Add( Item.Description );

            PopulateContractDropdownRelatedFields(true);
            SelectedContract.RelatedBuildingType = Item.Type;
            List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
            if ( results.Count > 0 )
                SelectedContract.WriteInvalidityReasonsToBuffer(workingBuffer, RelatedCategory, results);
            PopulateContractDropdownRelatedFields(false);
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( workingBuffer.ToString(), ( ZenmevelGUIManager.Instance.ExpandedDropdown == BuildingDropdown ) ? TooltipLinePriorityType.DropdownItem : TooltipLinePriorityType.Normal );
        });
        // Raw resource choice; a change also repopulates the number dropdown through
        // DoRawResourceDropdownChangeLogic.
        Dropdowns.Add(ResourceDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(PlanetRawResourceTypeData a)
        {
            if ( SelectedContract == null )
                return;

            DoRawResourceDropdownChangeLogic();
        }, delegate(PlanetRawResourceTypeData Item)
        {
            return Item.Name;
        }));
        ResourceDropdown.SetItemMouseoverDelegate(delegate(PlanetRawResourceTypeData Item)
        {
            if ( SelectedContract == null )
                return;
            
            // Resource, party, evidence and bribe hovers always use DropdownItem priority, unlike
            // the race, planet, tech, node type and building hovers.
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.Name + "\n" + Item.Description, TooltipLinePriorityType.DropdownItem );
        });
        // Items are planet IDs; the label looks the node up on each draw and shows nothing if it
        // no longer exists.
        Dropdowns.Add(PlanetDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(int a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(int Item)
        {
            if ( SelectedContract == null )
                return "";
            
            MetaMapNode node = World.Instance.FindMetaMapNodeByID(Item);
            if ( node == null )
                return "";

            string prefix = "";
            List<AbilityUseResultType> results = SelectedContract.TypeData.GetIsPlanetSelectionValidForDisplay(SelectedContract.ParentNode, node);
            if ( results.Count > 0 )
                prefix = ColorMath.LightRedStringForContracts;
            // The label is the planet name with its owner's name in parentheses, red-prefixed when
            // the planet fails the display check.
            return prefix + node.IndividualName + " (" + node.Owner.Name + ")";
        }));
        PlanetDropdown.SetItemMouseoverDelegate(delegate(int Item)
        {
            if ( SelectedContract == null )
                return;
            
            MetaMapNode node = World.Instance.FindMetaMapNodeByID(Item);
            if ( node == null )
                return;
            
            List<AbilityUseResultType> results = SelectedContract.TypeData.GetIsPlanetSelectionValidForDisplay(SelectedContract.ParentNode, node);
            if ( results.Count > 0 )
            {
                ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
                buffer.Add( Language.Current.GetValue( "WhyPlanetCannotBeChosen_Header" ) );
                SelectedContract.TypeData.WriteInvalidityReasonsToBuffer(SelectedContract.ParentNode, MetaMapNodeType.None, NodeBuildingType.None, TechType.None, RaceType.None,
                            buffer, ContractCategory.None, SelectedContract.GetInfluenceRequired(SelectedContract.ClientRace), results, true);
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), ( ZenmevelGUIManager.Instance.ExpandedDropdown == PlanetDropdown ) ? TooltipLinePriorityType.DropdownItem : TooltipLinePriorityType.Normal );
            }
        });
        // Acutian industry choice; labels come from AcutianIndustryType_ keys plus the enum value.
        Dropdowns.Add(AcutianIndustryDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(AcutianIndustryType a)
        {
            if ( SelectedContract == null )
                return;
            Helper_RefreshSecondaryDescription();
        }, delegate(AcutianIndustryType Item)
        {
            if ( SelectedContract == null )
                return "";
            
            return Language.Current.GetValue("AcutianIndustryType_" + Item);
        }));
        // Andor party choice; the hover also reads the matching _Desc key.
        Dropdowns.Add(AndorPartyDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(AndorPartyType a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(AndorPartyType Item)
        {
            if ( SelectedContract == null )
                return "";
            
            return Language.Current.GetValue("AndorPartyType_" + Item);
        }));
        AndorPartyDropdown.SetItemMouseoverDelegate(delegate(AndorPartyType Item)
        {
            if ( SelectedContract == null )
                return;
            
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("AndorPartyType_" + Item) + "\n" + Language.Current.GetValue("AndorPartyType_" + Item + "_Desc" ), TooltipLinePriorityType.DropdownItem );
        });
        // Disease and evidence choices only refresh the detail text when changed.
        Dropdowns.Add(DiseaseDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(DiseaseTypeData a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(DiseaseTypeData Item)
        {
            if ( SelectedContract == null )
                return "";
            
            return Item.Name;
        }));
        Dropdowns.Add(EvidenceDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(EvidenceTypeData a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(EvidenceTypeData Item)
        {
            if ( SelectedContract == null )
                return "";
            
            return Item.Name;
        }));
        EvidenceDropdown.SetItemMouseoverDelegate(delegate(EvidenceTypeData Item)
        {
            if ( SelectedContract == null )
                return;
            
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.Name + "\n" + Item.Description, TooltipLinePriorityType.DropdownItem );
        });
        // Bribe item; a change repopulates the number dropdown.
        Dropdowns.Add(BribeItemDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(BribeTypeData a)
        {
            if ( SelectedContract == null )
                return;

            DoBribeItemDropdownChangeLogic();
        }, delegate(BribeTypeData Item)
        {
            if ( SelectedContract == null )
                return "";

            // Buy contracts prefix the label with the item's effectiveness for the race tied to
            // that contract type and append the buy price in gray. For example, effectiveness 3
            // and price 1500 give "3: " + name + " (1,500)". Sell contracts append the sell price,
            // and any other type shows only the name.
            switch ( SelectedContract.TypeData.Type )
            {
                case ContractType.BuyBribeItem_Acutians:
                case ContractType.BuyBribeItem_Boarines:
                case ContractType.BuyBribeItem_Burlusts:
                case ContractType.BuyBribeItem_Evucks:
                case ContractType.BuyBribeItem_Peltians:
                case ContractType.BuyBribeItem_Thoraxians:
                case ContractType.BuyBribeItem_Skylaxians:
                    int eff = 0;
                    switch ( SelectedContract.TypeData.Type )
                    {
                        case ContractType.BuyBribeItem_Acutians:
                            eff = Item.Effectiveness[RaceType.Acutian];
                            break;
                        case ContractType.BuyBribeItem_Boarines:
                            eff = Item.Effectiveness[RaceType.Boarine];
                            break;
                        case ContractType.BuyBribeItem_Burlusts:
                            eff = Item.Effectiveness[RaceType.Burlust];
                            break;
                        case ContractType.BuyBribeItem_Evucks:
                            eff = Item.Effectiveness[RaceType.Evuck];
                            break;
                        case ContractType.BuyBribeItem_Peltians:
                            eff = Item.Effectiveness[RaceType.Peltian];
                            break;
                        case ContractType.BuyBribeItem_Thoraxians:
                            eff = Item.Effectiveness[RaceType.Thoraxian];
                            break;
                        case ContractType.BuyBribeItem_Skylaxians:
                            eff = Item.Effectiveness[RaceType.Skylaxian];
                            break;
                    }
                    string toReturn = eff + ": ";
                    // Credit is read on every draw, so an item's name turns red as soon as its buy
                    // price exceeds current credit.
                    if ( Item.BuyPrice > World.Instance.Credit )
                        toReturn += "[#ff0000]";
                    toReturn += Item.Name;
                    toReturn += " [#cccccc](" + Item.BuyPrice.ToString("#,##0") + ")";
                    return toReturn;
                case ContractType.SellBribeItem:
                    string withPrice = Item.Name;
                    withPrice += " [#cccccc](" + Item.SellPrice.ToString("#,##0") + ")";
                    return withPrice;
            }
            return Item.Name;
        }));
        BribeItemDropdown.SetItemMouseoverDelegate(delegate(BribeTypeData Item)
        {
            if ( SelectedContract == null )
                return;
            
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.Name + "\n" + Item.GeneralizedDescription, TooltipLinePriorityType.DropdownItem );
        });
        // Quantity; labels are the number followed by the type's NumberSelectionSuffix.
        Dropdowns.Add(NumberDropdown = this.AddSingleSelect(contractButtonDistanceX, 26, null, delegate(int a)
        {
            if ( SelectedContract == null )
                return;

            Helper_RefreshSecondaryDescription();
        }, delegate(int Item)
        {
            if ( SelectedContract == null )
                return "";
            
            string suffix = SelectedContract.TypeData.NumberSelectionSuffix;
            return Item + suffix;
        }));
        #endregion Dropdowns

        // Ends the dropdown column, adds a 20x20 spacer column, then starts the detail column.
        this.EndLayoutColumnAndStartAnother();
        this.AddLabel(20, 20, "");
        this.EndLayoutColumnAndStartAnother();

        this.AddLabel(10, 10, "");
        // Detail text is 380 wide and 12 pixels shorter than the contract list.
        SelectedContractInfoLines = AddButtonTextlineSet(380, Mathf.RoundToInt( ContractButtons.childBounds.height - 12 ), null, null );

        this.BeginRow();
        SpacerLabel = this.AddLabel(260, 26, "");
        // GO checks each required selection in a fixed order and stops at the first problem with a
        // popup. It then reruns the full invalidity check, autosaves, queues a StartContract use,
        // and either refreshes or closes.
        StartContractButton = this.AddButton(130, 26, "GO", delegate (bool a)
        {
            if ( SelectedContract == null )
                return;
            
            // Tech, outpost type and building choices must also pass the type's execution-time
            // check, not merely be selected.
            if ( SelectedContract.TypeData.RequiresTechSelection )
            {
                if ( TechDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoTechSelected"));
                    return;
                }
                else if ( SelectedContract.TypeData.GetIsTechSelectionValidForExecution(SelectedContract.ParentNode, TechDropdown.GetSelectedItem()).Count > 0 )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_TechSelectedNotValid"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresNodeTypeSelection )
            {
                if ( NodeTypeDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoOutpostTypeSelected"));
                    return;
                }
                else if ( SelectedContract.TypeData.GetIsNodeTypeSelectionValidForExecution(SelectedContract.ParentNode, NodeTypeDropdown.GetSelectedItem()).Count > 0 )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_OutpostTypeSelectedNotValid"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresBuildingTypeSelection )
            {
                if ( BuildingDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoBuildingSelected"));
                    return;
                }
                else if ( SelectedContract.TypeData.GetIsBuildingTypeSelectionValidForExecution(SelectedContract.ParentNode, BuildingDropdown.GetSelectedItem()).Count > 0 )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_BuildingSelectedNotValid"));
                    return;
                }
            }
            // Resource, second race, disease, evidence and bribe only need a non-null selection.
            // The planet needs an ID that still resolves, industry and party must not be None, and
            // the number must not be 0.
            if ( SelectedContract.TypeData.RequiresResourceSelection )
            {
                if ( ResourceDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoResourceSelected"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresPlanetSelection )
            {
                if ( World.Instance.FindMetaMapNodeByID(PlanetDropdown.GetSelectedItem()) == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoPlanetSelected"));
                    return;
                }
            }
            // The first race is rechecked with the display check, so a race that is listed but
            // marked red still blocks execution here.
            if ( SelectedContract.TypeData.RequiresFirstRaceSelection )
            {
                if ( FirstRaceDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoRaceSelected"));
                    return;
                }
                List<AbilityUseResultType> results = SelectedContract.TypeData.GetIsFirstRaceSelectionValidForDisplay(SelectedContract.ParentNode, FirstRaceDropdown.GetSelectedItem(), SelectedContract.GetInfluenceRequired(SelectedContract.ClientRace));
                if ( results.Count > 0 )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_RaceSelectedNotValid"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresSecondRaceSelection )
            {
                if ( SecondRaceDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoSecondRaceSelected"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresAcutianIndustrySelection )
            {
                if ( AcutianIndustryDropdown.GetSelectedItem() == AcutianIndustryType.None )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoAcutianIndustrySelected"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresAndorPartySelection )
            {
                if ( AndorPartyDropdown.GetSelectedItem() == AndorPartyType.None )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoAndorPartySelected"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresDiseaseSelection )
            {
                if ( DiseaseDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoDiseaseSelected"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresEvidenceSelection )
            {
                if ( EvidenceDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoEvidenceSelected"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresBribeItemSelection )
            {
                if ( BribeItemDropdown.GetSelectedItem() == null )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoBribeSelected"));
                    return;
                }
            }
            if ( SelectedContract.TypeData.RequiresNumberSelection )
            {
                if ( NumberDropdown.GetSelectedItem() == 0 )
                {
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_NoNumberSelected"));
                    return;
                }
            }
            
            // Final check with all current choices copied onto the contract; the fields are
            // cleared again before any popup, so the contract does not keep the choices.
            this.PopulateContractDropdownRelatedFields(true);
            int validCheckerCount = SelectedContract.CheckForInvalidatingReasons(RelatedCategory).Count;
            this.PopulateContractDropdownRelatedFields(false);
            if ( validCheckerCount > 0 )
            {
                //this should be impossible to trigger, since the button should disappear; err, start disabled if this is the case
                if ( validCheckerCount == 1 )
                    Game.Instance.ShowPopup("", Language.Current.GetValue("ContractExecuteInvalid_OtherReasons_Singular"));
                else
                    Game.Instance.ShowPopup("", String.Format(Language.Current.GetValue("ContractExecuteInvalid_OtherReasons_Plural"),validCheckerCount));
                return;
            }

            // None when no first race is selected.
            RaceType effectiveFirstRace = (FirstRaceDropdown.GetSelectedItem() == null) ? RaceType.None : FirstRaceDropdown.GetSelectedItem().Type;

            // Ironman games skip the autosave; otherwise a save is made before the contract is
            // queued.
            if ( World.Instance.IsIronman == false )
                SaveGameWindow.Instance.DoSave("AutosaveJustBeforeStartingContract", true, false);

            // The queued use carries the contract by PrimaryKeyID plus every dropdown value, with
            // None for empty object dropdowns; the planet ID travels in OriginPoint.Y.
            QueuedAbilityUse use = QueuedAbilityUse.Create(AbilityType.StartContract);
            use.IntMagnitude = SelectedContract.PrimaryKeyID;
            // Contracts that don't ask for a tech send the tech already stored on the contract
            // instead of the hidden dropdown's value.
            if (SelectedContract.TypeData.RequiresTechSelection == false)
                use.RelatedTech = SelectedContract.RelatedTechType;
            else
                use.RelatedTech = (TechDropdown.GetSelectedItem() == null) ? TechType.None : TechDropdown.GetSelectedItem().Type;
            // Dropdowns hidden for this contract were emptied by their repopulation, so the
            // object-typed ones send None.
            use.RelatedNodeType = (NodeTypeDropdown.GetSelectedItem() == null) ? MetaMapNodeType.None : NodeTypeDropdown.GetSelectedItem().Type;
            use.RelatedBuilding = (BuildingDropdown.GetSelectedItem() == null) ? NodeBuildingType.None : BuildingDropdown.GetSelectedItem().Type;
            use.RelatedResource = (ResourceDropdown.GetSelectedItem() == null) ? PlanetRawResourceType.None : ResourceDropdown.GetSelectedItem().Type;
            use.OriginPoint.Y = PlanetDropdown.GetSelectedItem();
            use.RelatedFirstRace = effectiveFirstRace;
            use.RelatedSecondRace = (SecondRaceDropdown.GetSelectedItem() == null) ? RaceType.None : SecondRaceDropdown.GetSelectedItem().Type;
            use.RelatedIndustry = AcutianIndustryDropdown.GetSelectedItem();
            use.RelatedParty = AndorPartyDropdown.GetSelectedItem();
            use.RelatedDisease = (DiseaseDropdown.GetSelectedItem() == null) ? DiseaseType.None : DiseaseDropdown.GetSelectedItem().Type;
            use.RelatedEvidenceType = (EvidenceDropdown.GetSelectedItem() == null) ? EvidenceType.None : EvidenceDropdown.GetSelectedItem().Type;
            use.RelatedBribeType = (BribeItemDropdown.GetSelectedItem() == null) ? BribeType.None : BribeItemDropdown.GetSelectedItem().Type;
            use.RelatedContractQuantity = NumberDropdown.GetSelectedItem();

            Game.Instance.QueueAbilityUse( use );
            // Remembered so Refresh can recognize federation deal contracts.
            LastStartedContractType = SelectedContract.TypeData.Type;
            // Non-combat missions keep the window open and refresh. Otherwise IsNonCombatMission
            // is false here, so Close receives true and the politics window is not reopened.
            if ( SelectedContract.TypeData.IsNonCombatMission )
                this.Refresh();
            else
                Close( !SelectedContract.TypeData.IsNonCombatMission );
        });
        this.EndRow();
        
        this.CurrentCreditLabel = AddLabel(300, 20, "", BitmapFontType.EarthADGradient, 14f );
        
        SetFromControls();
        CenterWindow();
        SetY( Mathf.RoundToInt( windowBoxBounds.y + 5 ) );
    }
    
    // We don't want to have the parentalized windows drawing independently, so here's a hook to turn that off
    public void Close(bool SuppressPoliticalReopenCheck)
    {
        // Politics reopens only if this window was actually showing, was not opened in normal
        // contracts mode, no combat is running, and the caller did not suppress it. The flag is
        // computed before the state is reset below.
        bool shouldReopenPolitics = this.ShouldBeDrawnNextGUIFrame && this.InNormalContractsMode == false && World.Instance.CurrentCombat == null && SuppressPoliticalReopenCheck == false;
        this.ShouldBeDrawnNextGUIFrame = false;
        // Reuses the new-game reset path for this window.
        ReinitializeForNewGame();
        if ( shouldReopenPolitics )
            PoliticsWindow.Instance.Show();
    }
    /// <summary>
    /// Runs before each draw. It returns false without a docked home node; otherwise it updates the
    /// GO button, stacks the visible dropdowns, sets the currency label and re-centers the window.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        MetaMapNode homeNode = World.Instance.GetHomeFleetDockedNode(false, false);
        if ( homeNode == null )
            return false;
        

        bool shouldStartButtonBeVisible;
        if ( SelectedContract == null )
            shouldStartButtonBeVisible = false;
        else
        {
            // The start button is shown and enabled only when a contract is selected and the
            // invalidity check with current choices finds no reasons.
            this.PopulateContractDropdownRelatedFields(true);
            List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
            this.PopulateContractDropdownRelatedFields(false);
            if ( results.Count > 0 )
                shouldStartButtonBeVisible = false;
            else
                shouldStartButtonBeVisible = true;
        }
        StartContractButton.IsVisible = StartContractButton.IsEnabled = shouldStartButtonBeVisible;
        
        int visibleCount = 0;
        // Stacks visible dropdowns from the first dropdown's y with 2 pixels between them; hidden
        // ones are skipped and keep their old position. For example, with the first at y 100 and
        // each 26 high, three visible dropdowns land at 100, 128 and 156.
        float nextY = Dropdowns[0].childBounds.y;
        for ( int i = 0; i < Dropdowns.Count; i++ )
        {
            AbstractZenmevelControl drop = Dropdowns[i];
            if ( drop.IsVisible == false )
                continue;
            
            Dropdowns[i].childBounds.y = nextY;
            nextY += Dropdowns[i].childBounds.height + 2;
            visibleCount++;
        }
        
        // Outside the Normal category, Peltian hosts show voting proxies and Burlust hosts show
        // the leverage of the warlord for this category. Everything else shows credit; every
        // figure is formatted with thousands separators, such as 12,345.
        if ( RelatedCategory != ContractCategory.Normal && homeNode.Owner.Type == RaceType.Peltian )
        {
            this.CurrentCreditLabel.SetText(String.Format(Language.Current.GetValue("CurrentVotingProxies"),
                                                            homeNode.PeltianVotingProxies.ToString("#,##0")));
            this.CurrentCreditLabel.SetMouseoverDelegate(delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("ContractScreenExplanation_VotingProxies"), TooltipLinePriorityType.Normal );
            });
        }
        else if ( RelatedCategory != ContractCategory.Normal && homeNode.Owner.Type == RaceType.Burlust )
        {
            string warlordName = "";
            int warlordLeverage = 0;
            // With no warlord for the category, the label shows 0 leverage and an empty name.
            Alien warlord = homeNode.GetWarlordForCategory(this.RelatedCategory);
            if ( warlord != null )
            {
                warlordName = warlord.Name;
                warlordLeverage = warlord.Leverage;
            }
            this.CurrentCreditLabel.SetText(String.Format(Language.Current.GetValue("CurrentLeverage"),
                                                            warlordLeverage.ToString("#,##0"), warlordName));
            this.CurrentCreditLabel.SetMouseoverDelegate(delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("ContractScreenExplanation_Leverage"), TooltipLinePriorityType.Normal );
            });
        }
        else
        {
            this.CurrentCreditLabel.SetText(String.Format(Language.Current.GetValue("CurrentCredit"),
                                                            World.Instance.Credit.ToString("#,##0")));
            this.CurrentCreditLabel.SetMouseoverDelegate(delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("ContractScreenExplanation_Credit"), TooltipLinePriorityType.Normal );
            });
        }
        // Relayout and re-centering happen each frame because dropdown visibility and the detail
        // height change with the selection.
        SetFromControls( 0, 0, true );
        CenterWindow();
        SetY( Mathf.RoundToInt( windowBoxBounds.y + 15 ) );
        return base.SubclassPreRender();
    }
    /// <summary>
    /// Opens the window for a category and division, running Init lazily on first use.
    /// </summary>
    public void Show(ContractCategory Category, ContractDivision RelatedDivision, bool InNormalContractsMode)
    {
        if (!HasInitialized)
            Init();

        MetaMapNode homeNode = World.Instance.GetHomeFleetDockedNode(false, false);

        // Returns before touching any state, so a Show without a docked home node leaves the
        // previous filters in place.
        if (homeNode == null)
            return;

        RelatedCategory = Category;
        this.RelatedDivision = RelatedDivision;
        this.InNormalContractsMode = InNormalContractsMode;

        // Lists the contracts currently on the node; the RepopulateContracts use is only queued at
        // the end.
        PopulateData();

        this.ShouldBeDrawnNextGUIFrame = true;

        // Hydral seem special in this unfortunate way
        if ( RelatedDivision == ContractDivision.AssistLocals && homeNode.Owner.State.IsBetrayalControlledRace )
            RelatedDivision = ContractDivision.AssistLocals_HydralOwned_Betrayal;
        // Obscura are only special when they're *invaded*
        if ( RelatedDivision == ContractDivision.HinderLocals && homeNode.Owner.State.IsObscuraInvadedRace )
            RelatedDivision = ContractDivision.HinderLocals_ObscuraOwned_Invasion;
        
        // The remapped division is used for the first-visit flag and its notification, while the
        // field keeps the division passed in. Each division triggers the first-time hook once per
        // world.
        if ( RelatedDivision != ContractDivision.None && World.Instance.HasPlayerOpenedContractsScreen[RelatedDivision] == false )
        {
            World.Instance.HasPlayerOpenedContractsScreen[RelatedDivision] = true;
            NotificationTypeData.Hook_FirstTimeContractsScreen(homeNode, RelatedDivision);
        }

        // Asks ability processing to regenerate the node's contracts; the list shown at this point
        // predates that.
        Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create(AbilityType.RepopulateContracts) );
    }
    /// <summary>
    /// Federation create or join deals hide the window without going through Close, so no reset or
    /// politics reopen happens. Any other type repopulates and queues a fresh contract list.
    /// </summary>
    public void Refresh()
    {
        if ( LastStartedContractType.GetData().IsFederationCreateNewDeal || LastStartedContractType.GetData().IsFederationJoinExistingDeal )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            PopulateData();
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create(AbilityType.RepopulateContracts) );
        }
    }

    //This refreshes individual buttons for certain lines
    private void PopulateData()
    {
        // Rebuilds everything shown for the current filters and selection; does nothing without a
        // docked home node.
        MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(false, false);

        if ( dockedNode == null )
            return;
        
        RaceState owningRaceState = dockedNode.Owner.State;
        AcutianIndustryType acutianIndustry = AcutianIndustryType.None;
        // Industry and party views apply only when the docked node's owner is Acutian or Andor;
        // otherwise both stay None and the category/division filter is used.
        if ( dockedNode.Owner.Type == RaceType.Acutian )
            acutianIndustry = World.Instance.GetAcutianIndustryTypeForContractCategory(RelatedCategory);
        
        AndorPartyType andorParty = AndorPartyType.None;
        if ( dockedNode.Owner.Type == RaceType.Andor )
            andorParty = World.Instance.GetAndorPartyForContractCategory(RelatedCategory);
        
        // Header priority is Acutian industry, then Andor party, then a non-Normal category, then
        // the division; each localized format gets the same first parameter from the politics
        // window.
        string firstString = PoliticsWindow.GetFirstStringParamForCategory(dockedNode, RelatedCategory);
        if ( acutianIndustry != AcutianIndustryType.None )
            headerText = String.Format(Language.Current.GetValue("AcutianIndustryType_" + acutianIndustry), firstString);
        else if ( andorParty != AndorPartyType.None )
            headerText = String.Format(Language.Current.GetValue("AndorPartyType_" + andorParty), firstString);
        else if ( RelatedCategory != ContractCategory.Normal )
            headerText = String.Format(Language.Current.GetValue("ContractCategory_" + RelatedCategory), firstString);
        else
            headerText = String.Format(Language.Current.GetValue("ContractDivision_" + RelatedDivision), firstString);

        #region Main Buttons
        ContractButtons.ClearItems();
        // Sorts the node's own list in place by SortAndDisplay, then by type name, so rows keep a
        // consistent order across refreshes.
        dockedNode.Contracts.Sort(delegate(Contract s1, Contract s2)
        {
            int result = s1.TypeData.SortAndDisplay.CompareTo(s2.TypeData.SortAndDisplay);
            if ( result != 0 )
                return result;
            result = s1.TypeData.Name.CompareTo(s2.TypeData.Name);
            return result;
        });
        for ( int i = 0; i < dockedNode.Contracts.Count; i++ )
        {
            Contract c = dockedNode.Contracts[i];
            //only ones that are appropriate for what Acutian/Andor categories we are in...do note that normal won't use this to weed stuff out
            if ( acutianIndustry != AcutianIndustryType.None )
            {
                // In an Acutian industry view, contracts with no base credit cost for that
                // industry are skipped unless the type ignores the restriction.
                if ( c.TypeData.AcutianBaseCreditCosts[acutianIndustry] <= 0 && c.TypeData.IgnoresAcutianIndustryAndBoarinePriorityRestrictions == false )
                    continue;
            }
            else if ( andorParty != AndorPartyType.None )
            {
                if ( c.TypeData.RequiredParties.Contains(andorParty) == false )
                    continue;
            }
            else
            {
                // Ordinary views need an exact category match and, when a division is set, an
                // exact division match.
                if ( c.TypeData.Category != RelatedCategory )
                    continue;

                if ( RelatedDivision != ContractDivision.None &&
                        c.TypeData.Division != RelatedDivision )
                    continue;
            }
            
            // Valid rows use one tag and switch to a highlight tag when selected; invalid rows use
            // a light-red tag, and a stronger red when selected.
            string itemPortionColor = "[#ffffff]";
            List<AbilityUseResultType> results = c.CheckForInvalidatingReasons(RelatedCategory);
            if ( results.Count > 0 )
            {
                itemPortionColor = "[#ff5f5f]";
                if ( this.SelectedContract == c )
                    itemPortionColor = "[#ff0000]";
                
                // Invalid contracts are kept only if none of their reasons is one the type says
                // should hide the contract entirely.
                bool doNotShow = false;
                for ( int j = 0; j < results.Count; j++ )
                {
                    //if you can't do it right now, but you could at a later date (like if you can't fly to it)
                    //then DON'T show it
                    if ( c.TypeData.GetShouldInvalidatingReasonPreventDisplayAtAll(results[j]) )
                    {
                        doNotShow = true;
                        break;
                    }
                }
                if ( doNotShow )
                    continue;
            }
            else
            {
                if ( this.SelectedContract == c )
                    itemPortionColor = "[#fbff8b]";
            }

            ContractButtons.AddItem(new ContractDisplayLineItem(c, itemPortionColor));
        }
        #endregion Main Buttons

        // Dropdowns are rebuilt in dependency order: tech and node type first, then building,
        // resource, planet and first race. The first-race change logic then rebuilds second race,
        // tech and number again, so they reflect the restored first race.
        Helper_RepopulateTechDropdown();
        Helper_RepopulateNodeTypeDropdown();

        // Each dropdown follows one pattern: hide and empty it unless the contract requires that
        // selection. Otherwise it remembers the old pick, refills with items that pass the type's
        // display check, shows the dropdown, restores the old pick, and falls back to the first
        // item when nothing is selected.
        if ( SelectedContract == null || SelectedContract.TypeData.RequiresBuildingTypeSelection == false )
        {
            BuildingDropdown.SetItems( null );
            BuildingDropdown.IsVisible = BuildingDropdown.IsEnabled = false;
        }
        else
        {
            NodeBuildingTypeData previous = BuildingDropdown.GetSelectedItem();
            BuildingDropdown.SetItems( null );
            for ( int i = 0; i < NodeBuildingTypeData.ListByAlpha.Count; i++ )
            {
                if ( NodeBuildingTypeData.ListByAlpha[i] == null )
                    continue;
                if ( SelectedContract.TypeData.GetIsBuildingTypeSelectionValidForDisplay(dockedNode, NodeBuildingTypeData.ListByAlpha[i]) == false )
                    continue;

                BuildingDropdown.AddItem( NodeBuildingTypeData.ListByAlpha[i] );
            }
            BuildingDropdown.IsVisible = BuildingDropdown.IsEnabled = true;

            BuildingDropdown.SetSelectedItem( previous );
            BuildingDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresResourceSelection == false )
        {
            ResourceDropdown.SetItems( null );
            ResourceDropdown.IsVisible = ResourceDropdown.IsEnabled = false;
        }
        else
        {
            PlanetRawResourceTypeData previous = ResourceDropdown.GetSelectedItem();
            ResourceDropdown.SetItems( null );
            // Enumerates resource values from Cesium up to but not including Length.
            for ( PlanetRawResourceType prrt = PlanetRawResourceType.Cesium; prrt < PlanetRawResourceType.Length; prrt++ )
            {
                if ( SelectedContract.TypeData.GetIsResourceSelectionValidForDisplay(dockedNode, prrt.GetData()) == false )
                    continue;

                ResourceDropdown.AddItem( prrt.GetData() );
            }
            ResourceDropdown.IsVisible = ResourceDropdown.IsEnabled = true;

            ResourceDropdown.SetSelectedItem( previous );
            ResourceDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }
        // Called whether or not the resource dropdown is shown, so the number range and
        // description follow the current resource state.
        DoRawResourceDropdownChangeLogic();

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresPlanetSelection == false )
        {
            PlanetDropdown.SetItems( null );
            PlanetDropdown.IsVisible = PlanetDropdown.IsEnabled = false;
        }
        else
        {
            int previous = PlanetDropdown.GetSelectedItem();
            PlanetDropdown.SetItems( null );
            // Planets with reasons are still listed unless one of those reasons is blocking; the
            // display delegate then colors them red.
            World.Instance.DoForPlanets(delegate(MetaMapNode planet)
            {
                List<AbilityUseResultType> results = SelectedContract.TypeData.GetIsPlanetSelectionValidForDisplay(dockedNode, planet);
                if ( results.Count > 0 )
                {
                    if ( SelectedContract.TypeData.CheckForBlockingReasons(results) )
                        return;
                }
                PlanetDropdown.AddItem( planet.PrimaryKeyID );
            });
            PlanetDropdown.IsVisible = PlanetDropdown.IsEnabled = true;

            PlanetDropdown.SetSelectedItem( previous );
            PlanetDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresFirstRaceSelection == false )
        {
            FirstRaceDropdown.SetItems( null );
            FirstRaceDropdown.IsVisible = FirstRaceDropdown.IsEnabled = false;
        }
        else
        {
            RaceTypeData previous = FirstRaceDropdown.GetSelectedItem();
            FirstRaceDropdown.SetItems( null );
            // Invalid races are dropped unless the type keeps invalid options and none of the
            // reasons is blocking.
            for ( RaceType rt = RaceType.Acutian; rt < RaceType.Length; rt++ )
            {
                List<AbilityUseResultType> results = SelectedContract.TypeData.GetIsFirstRaceSelectionValidForDisplay(dockedNode, rt.GetData(), SelectedContract.GetInfluenceRequired(SelectedContract.ClientRace));
                if ( results.Count > 0 )
                {
                    if ( !SelectedContract.TypeData.ShouldShowFirstRelatedRaceOptionsIfInvalidButNotBlocking )
                    {
                        continue;
                    }
                    if ( SelectedContract.TypeData.CheckForBlockingReasons(results) )
                    {
                        continue;
                    }
                }
                FirstRaceDropdown.AddItem( rt.GetData() );
            }
            FirstRaceDropdown.IsVisible = FirstRaceDropdown.IsEnabled = true;

            FirstRaceDropdown.SetSelectedItem( previous );
            FirstRaceDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }
        DoOnFirstRaceDropdownChangeLogic();

        Helper_RepopulateSecondRaceDropdown();

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresAcutianIndustrySelection == false )
        {
            AcutianIndustryDropdown.SetItems( null );
            AcutianIndustryDropdown.IsVisible = AcutianIndustryDropdown.IsEnabled = false;
        }
        else
        {
            AcutianIndustryType previous = AcutianIndustryDropdown.GetSelectedItem();
            AcutianIndustryDropdown.SetItems( null );
            for ( AcutianIndustryType t = AcutianIndustryType.Transportation; t < AcutianIndustryType.Length; t++ )
            {
                if ( SelectedContract.TypeData.GetIsIndustrySelectionValidForDisplay(dockedNode, t) == false )
                    continue;

                AcutianIndustryDropdown.AddItem( t );
            }
            AcutianIndustryDropdown.IsVisible = AcutianIndustryDropdown.IsEnabled = true;

            AcutianIndustryDropdown.SetSelectedItem( previous );
            AcutianIndustryDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresAndorPartySelection == false )
        {
            AndorPartyDropdown.SetItems( null );
            AndorPartyDropdown.IsVisible = AndorPartyDropdown.IsEnabled = false;
        }
        else
        {
            AndorPartyType previous = AndorPartyDropdown.GetSelectedItem();
            AndorPartyDropdown.SetItems( null );
            for ( AndorPartyType party = AndorPartyType.Roboticists; party < AndorPartyType.Length; party++ )
            {
                if ( SelectedContract.TypeData.GetIsPartySelectionValidForDisplay(dockedNode, party) == false )
                    continue;

                AndorPartyDropdown.AddItem( party );
            }
            AndorPartyDropdown.IsVisible = AndorPartyDropdown.IsEnabled = true;

            AndorPartyDropdown.SetSelectedItem( previous );
            AndorPartyDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresDiseaseSelection == false )
        {
            DiseaseDropdown.SetItems( null );
            DiseaseDropdown.IsVisible = DiseaseDropdown.IsEnabled = false;
        }
        else
        {
            DiseaseTypeData previous = DiseaseDropdown.GetSelectedItem();
            DiseaseDropdown.SetItems( null );
            for ( DiseaseType type = DiseaseType.MaggotPox; type < DiseaseType.Length; type++ )
            {
                if ( SelectedContract.TypeData.GetIsDiseaseSelectionValidForDisplay(dockedNode, type.GetData()) == false )
                    continue;

                DiseaseDropdown.AddItem( type.GetData() );
            }
            DiseaseDropdown.IsVisible = DiseaseDropdown.IsEnabled = true;

            DiseaseDropdown.SetSelectedItem( previous );
            DiseaseDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresEvidenceSelection == false )
        {
            EvidenceDropdown.SetItems( null );
            EvidenceDropdown.IsVisible = EvidenceDropdown.IsEnabled = false;
        }
        else
        {
            EvidenceTypeData previous = EvidenceDropdown.GetSelectedItem();
            EvidenceDropdown.SetItems( null );
            for ( EvidenceType type = EvidenceType.EvidenceOfBetrayal; type < EvidenceType.Length; type++ )
            {
                if ( SelectedContract.TypeData.GetIsEvidenceSelectionValidForDisplay(dockedNode, type.GetData()) == false )
                    continue;

                EvidenceDropdown.AddItem( type.GetData() );
            }
            EvidenceDropdown.IsVisible = EvidenceDropdown.IsEnabled = true;

            EvidenceDropdown.SetSelectedItem( previous );
            EvidenceDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }

        if ( SelectedContract == null || SelectedContract.TypeData.RequiresBribeItemSelection == false )
        {
            BribeItemDropdown.SetItems( null );
            BribeItemDropdown.IsVisible = BribeItemDropdown.IsEnabled = false;
        }
        else
        {
            BribeTypeData previous = BribeItemDropdown.GetSelectedItem();
            BribeItemDropdown.SetItems( null );
            // Buy contracts use the bribe list sorted for the race tied to the contract type; all
            // others use the list sorted by name.
            List<BribeTypeData> listToUse = BribeTypeData.SortedByName;
            switch ( SelectedContract.TypeData.Type )
            {
                case ContractType.BuyBribeItem_Acutians:
                    listToUse = BribeTypeData.SortedByRace[(int)RaceType.Acutian];
                    break;
                case ContractType.BuyBribeItem_Boarines:
                    listToUse = BribeTypeData.SortedByRace[(int)RaceType.Boarine];
                    break;
                case ContractType.BuyBribeItem_Burlusts:
                    listToUse = BribeTypeData.SortedByRace[(int)RaceType.Burlust];
                    break;
                case ContractType.BuyBribeItem_Evucks:
                    listToUse = BribeTypeData.SortedByRace[(int)RaceType.Evuck];
                    break;
                case ContractType.BuyBribeItem_Peltians:
                    listToUse = BribeTypeData.SortedByRace[(int)RaceType.Peltian];
                    break;
                case ContractType.BuyBribeItem_Thoraxians:
                    listToUse = BribeTypeData.SortedByRace[(int)RaceType.Thoraxian];
                    break;
                case ContractType.BuyBribeItem_Skylaxians:
                    listToUse = BribeTypeData.SortedByRace[(int)RaceType.Skylaxian];
                    break;
            }
            for ( int i = 0; i < listToUse.Count; i++ )
            {
                if ( SelectedContract.TypeData.GetIsBribeItemSelectionValidForDisplay(dockedNode, listToUse[i]) == false )
                    continue;

                BribeItemDropdown.AddItem( listToUse[i] );
            }
            BribeItemDropdown.IsVisible = BribeItemDropdown.IsEnabled = true;

            BribeItemDropdown.SetSelectedItem( previous );
            BribeItemDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }
        DoBribeItemDropdownChangeLogic();

        // Final rebuild of the number range, after all its inputs are settled.
        Helper_RepopulateNumberDropdown();

        Helper_RefreshSecondaryDescription();
        
        // Button text is localized by the type's DealExecutionType; with no selection it keeps its
        // previous text.
        if (SelectedContract != null)
            StartContractButton.SetText(Language.Current.GetValue("ContractDealExecutionType_" + SelectedContract.TypeData.DealExecutionType.ToString() + "_ButtonText"));
    }
    /// <summary>
    /// Rebuilds the detail text for the selected contract: primary and type descriptions first.
    /// With the dropdown choices copied onto the contract, it sets dispatch months, runs the
    /// completion logic with a Won conclusion, appends the secondary description and any invalidity
    /// reasons, and clears the fields. It then repositions the currency label, spacer and GO button
    /// under the text.
    /// </summary>
    private void Helper_RefreshSecondaryDescription()
    {
        for ( int i = 0; i < ContractButtons.GetItems().Count; i++ )
        {
            ContractDisplayLineItem item = ContractButtons.GetItems()[i];
            if ( item == null )
                continue;
            if ( item.C == null )
                continue;
            if ( item.C == this.SelectedContract )
                PopulateContractDropdownRelatedFields(true);
            if ( item.C == this.SelectedContract )
                PopulateContractDropdownRelatedFields(false);
        }
        #region SecondaryDescription
        if ( SelectedContract == null || SelectedContract.TypeData == null )
        {
            // With nothing selected the detail area is emptied, but the styling and layout below
            // still run.
            SelectedContractInfoLines.ClearItems();
        }
        else
        {
            workingBuffer.Clear();
            try
            {
                // Primary and type descriptions get different color tags; a newline is added only
                // when something precedes the new text.
                string modApplication = SelectedContract.GetPrimaryDescription();
                if ( modApplication != null && modApplication != "" )
                    workingBuffer.Add( "[#76fff7]" ).Add( modApplication );
                modApplication = SelectedContract.TypeData.Description;
                if ( modApplication != null && modApplication != "" )
                {
                    if ( workingBuffer.GetIsEmpty() == false )
                        workingBuffer.Add( "\n" );
                    workingBuffer.Add("[#dddddd]").Add( modApplication );
                }
                workingBuffer.Add("[#ffffff]");
                this.PopulateContractDropdownRelatedFields(true);
                // Dispatch contracts need a duration before the completion logic runs. It is the
                // chosen number when the type asks for one, a computed estimate for research,
                // outpost and building types (0 with nothing chosen), and otherwise 1.
                if ( SelectedContract.TypeData.IsDispatch )
                {
                    bool alreadyDid = false;
                    if ( SelectedContract.TypeData.RequiresNumberSelection )
                    {
                        // With a number selection, that number is the duration unless a case below
                        // overwrites it.
                        SelectedContract.DispatchMonthsElapsed = NumberDropdown.GetSelectedItem();
                        alreadyDid = true;
                    }
                    switch ( SelectedContract.TypeData.Type )
                    {
                        case ContractType.CooperativeResearchTechnology:
                        case ContractType.PersonalResearchTechnology_BlackMarket:
                        case ContractType.LearnTechnologyFromRace:
                        case ContractType.PersonalResearchTechnology_AtMyPlanet:
                            if ( TechDropdown.GetSelectedItem() == null )
                                SelectedContract.DispatchMonthsElapsed = 0;
                            else
                            {
                                // When tech research logging is on, the duration calculation
                                // writes into the shared logging buffer, which is emitted and
                                // cleared afterwards.
                                bool shouldLog = Configuration.GetShouldLog( LoggingType.TechResearchTimes );
                                if (shouldLog)
                                {
                                    Configuration.loggingBuffer.Clear();
                                    Configuration.loggingBuffer.Add("Logging computation for how long ResearchTechnology would take for ").Add(TechDropdown.GetSelectedItem().Type.ToString());
                                }
                                SelectedContract.DispatchMonthsElapsed = (float)TechDropdown.GetSelectedItem().GetExpectedTechDispatchDurationWithScientists(
                                                                SelectedContract.ParentNode.Owner.Type, SelectedContract.ParentNode.TypeData.Type, shouldLog ? Configuration.loggingBuffer : null);
                                if (shouldLog)
                                {
                                    ZenmevelDebugging.ZenmevelDebugLog(Configuration.loggingBuffer.ToString());
                                    Configuration.loggingBuffer.Clear();
                                }
                            }
                            alreadyDid = true;
                            break;
                        // Cooperative outposts pass false and personal ones pass true to the
                        // duration estimate.
                        case ContractType.CooperativeSpaceOutpostDevelopment:
                            if ( NodeTypeDropdown.GetSelectedItem() == null )
                                SelectedContract.DispatchMonthsElapsed = 0;
                            else
                                SelectedContract.DispatchMonthsElapsed = (float)NodeTypeDropdown.GetSelectedItem().GetExpectedBuildingDispatchDurationWithConstructionWorkers(SelectedContract.ParentNode, false);
                            alreadyDid = true;
                            break;
                        case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
                        case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
                            if ( NodeTypeDropdown.GetSelectedItem() == null )
                                SelectedContract.DispatchMonthsElapsed = 0;
                            else
                                SelectedContract.DispatchMonthsElapsed = (float)NodeTypeDropdown.GetSelectedItem().GetExpectedBuildingDispatchDurationWithConstructionWorkers(SelectedContract.ParentNode, true);
                            alreadyDid = true;
                            break;
                        case ContractType.PropertyDevelopment_NotPlayerOwned:
                        case ContractType.PropertyDevelopment_PlayerOwned:
                            if ( BuildingDropdown.GetSelectedItem() == null )
                                SelectedContract.DispatchMonthsElapsed = 0;
                            else
                                SelectedContract.DispatchMonthsElapsed = (float)BuildingDropdown.GetSelectedItem().GetExpectedBuildingDispatchDurationWithConstructionWorkers(SelectedContract.ParentNode);
                            alreadyDid = true;
                            break;
                        // These types set no duration here, so they get 1 below unless they use a
                        // number selection.
                        case ContractType.HarvestSpaceJunk_PlayerOwned:
                            break;
                        case ContractType.ExpandUsableLandArea_PlayerOwned:
                            break;
                    }
                    if ( alreadyDid == false )
                    {
                        // Default of one month for dispatches nothing above has sized.
                        SelectedContract.DispatchMonthsElapsed = 1;
                        alreadyDid = true;
                    }
                }
                // Runs between the populate and clear calls so it sees the current choices; the
                // secondary description is read only after it.
                SelectedContract.DoCompletionLogic(ContractConclusionType.Won, false, true, ConsequenceType.None);
                modApplication = SelectedContract.GetSecondaryDescription();
                if ( modApplication != null && modApplication != "" )
                {
                    if ( workingBuffer.GetIsEmpty() == false )
                        workingBuffer.Add( "\n" );
                    workingBuffer.Add( modApplication );
                }

                // Invalidity reasons go at the end of the text, after the secondary description.
                List<AbilityUseResultType> results = SelectedContract.CheckForInvalidatingReasons(RelatedCategory);
                if ( results.Count > 0 )
                    SelectedContract.WriteInvalidityReasonsToBuffer(workingBuffer, RelatedCategory, results);
                this.PopulateContractDropdownRelatedFields(false);
                if ( workingBuffer.GetIsEmpty() )
                    SelectedContractInfoLines.ClearItems();
                else
                {
                    SelectedContractInfoLines.ClearItems();
                    // Wrapped into separate lines at 380 pixels, the column width.
                    SelectedContractInfoLines.AddAndWrapTextAsIndependentItems(workingBuffer.ToString(), 380, BitmapFontType.ZektonWhiteBoldForParagraphs, 12);
                }
            }
            finally
            {
                // The shared buffer is emptied even if building the text throws.
                workingBuffer.Clear();
            }
        }
        // Styling is reapplied on every refresh: left-aligned text in a black box sized to the
        // text, with 20 and 5 pixels of side padding and 10 vertical.
        SelectedContractInfoLines.CenterTextHorizontally = false;
        SelectedContractInfoLines.CustomBoxStyle = Game.defButtonBlack;
        SelectedContractInfoLines.DrawBoxStyleAroundActualTextSizeOnly = true;
        SelectedContractInfoLines.DrawBoxStyleAroundActualTextSize_BufferXLeft = 20;
        SelectedContractInfoLines.DrawBoxStyleAroundActualTextSize_BufferXRight = 5;
        SelectedContractInfoLines.DrawBoxStyleAroundActualTextSize_BufferY = 10;
        SelectedContractInfoLines.AddedWidthOnTextDraw = 1000;

        // The currency label sits 47 pixels below the detail text but never above y 450: text
        // ending at 300 puts it at 450, while text ending at 500 puts it at 547. The spacer goes
        // 10 pixels below the label, and the GO button shares the spacer's row.
        this.CurrentCreditLabel.childBounds.y = SelectedContractInfoLines.childBounds.yMax + 47;
        if ( CurrentCreditLabel.childBounds.y < 450 )
            CurrentCreditLabel.childBounds.y = 450;
        this.SpacerLabel.childBounds.y = this.CurrentCreditLabel.childBounds.yMax + 10;
        this.StartContractButton.childBounds.y = this.SpacerLabel.childBounds.y;

        #endregion SecondaryDescription
    }
    /// <summary>
    /// When true, copies every dropdown choice onto SelectedContract; when false, resets those
    /// fields to None, with the planet set to -1. Callers pair true then false around each validity
    /// or description check so the contract does not keep a preview choice. Each field is set in
    /// its own try, so one failing dropdown only logs and the rest still update.
    /// </summary>
    private void PopulateContractDropdownRelatedFields(bool PopulateFromDropdowns)
    {
        // Does nothing before SubclassInit has created the dropdowns, or when no contract is
        // selected.
        if ( FirstRaceDropdown == null )
            return;
        if ( SelectedContract == null )
            return;
        
        RaceType firstRaceDropdownToUse = RaceType.None;
        try
        {
            // The first race is read once up front, so a failure there is logged on its own and
            // the race stays None.
            firstRaceDropdownToUse = (FirstRaceDropdown.GetSelectedItem() == null) ? RaceType.None : FirstRaceDropdown.GetSelectedItem().Type;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("FirstRaceDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            // The tech field is written only for types that require a tech, so types carrying a
            // fixed tech keep it through both calls.
            if ( SelectedContract.TypeData.RequiresTechSelection )
            {
                SelectedContract.RelatedTechType = PopulateFromDropdowns ? ((TechDropdown.GetSelectedItem() == null) ? TechType.None : TechDropdown.GetSelectedItem().Type) : TechType.None;
            }
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("TechDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedNodeType = PopulateFromDropdowns ? ((NodeTypeDropdown.GetSelectedItem() == null) ? MetaMapNodeType.None : NodeTypeDropdown.GetSelectedItem().Type) : MetaMapNodeType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("NodeTypeDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedBuildingType = PopulateFromDropdowns ? ((BuildingDropdown.GetSelectedItem() == null) ? NodeBuildingType.None : BuildingDropdown.GetSelectedItem().Type) : NodeBuildingType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("BuildingDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedResourceType = PopulateFromDropdowns ? ((ResourceDropdown.GetSelectedItem() == null) ? PlanetRawResourceType.None : ResourceDropdown.GetSelectedItem().Type) : PlanetRawResourceType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("ResourceDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedNodeID = PopulateFromDropdowns ? PlanetDropdown.GetSelectedItem() : -1;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("PlanetDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedFirstRace = PopulateFromDropdowns ? firstRaceDropdownToUse : RaceType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("effectiveFirstRace: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedSecondRace = PopulateFromDropdowns ? (( SecondRaceDropdown.GetSelectedItem() == null ) ? RaceType.None : SecondRaceDropdown.GetSelectedItem().Type) : RaceType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("SecondRaceDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedAcutianIndustry = PopulateFromDropdowns ? AcutianIndustryDropdown.GetSelectedItem() : AcutianIndustryType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("AcutianIndustryDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedAndorParty = PopulateFromDropdowns ? AndorPartyDropdown.GetSelectedItem() : AndorPartyType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("AndorPartyDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedDisease = PopulateFromDropdowns ? (( DiseaseDropdown.GetSelectedItem() == null ) ? DiseaseType.None : DiseaseDropdown.GetSelectedItem().Type) : DiseaseType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("DiseaseDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedEvidenceType = PopulateFromDropdowns ? (( EvidenceDropdown.GetSelectedItem() == null ) ? EvidenceType.None : EvidenceDropdown.GetSelectedItem().Type) : EvidenceType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("EvidenceDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            SelectedContract.RelatedBribeType = PopulateFromDropdowns ? (( BribeItemDropdown.GetSelectedItem() == null ) ? BribeType.None : BribeItemDropdown.GetSelectedItem().Type) : BribeType.None;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("BribeItemDropdown: " + e, Verbosity.Displayed);
        }

        try
        {
            // On reset the number field takes the first offered value, or 0 when the list is
            // empty, rather than a None value.
            SelectedContract.RelatedNumber1 = PopulateFromDropdowns ? NumberDropdown.GetSelectedItem() : (NumberDropdown.GetItems().Count <= 0) ? 0 : NumberDropdown.GetItems()[0];
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("NumberDropdown: " + e, Verbosity.Displayed);
        }
    }
    
    /// <summary>
    /// The first race feeds the second-race filter, the tech filter and the number range, so all
    /// three are rebuilt before the description.
    /// </summary>
    private void DoOnFirstRaceDropdownChangeLogic()
    {
        Helper_RepopulateSecondRaceDropdown();
        Helper_RepopulateTechDropdown();
        Helper_RepopulateNumberDropdown();
        Helper_RefreshSecondaryDescription();
    }
    /// <summary>
    /// Bribe and resource choices only affect the number range and the description.
    /// </summary>
    private void DoBribeItemDropdownChangeLogic()
    {
        Helper_RepopulateNumberDropdown();
        Helper_RefreshSecondaryDescription();
    }
    private void DoRawResourceDropdownChangeLogic()
    {
        Helper_RepopulateNumberDropdown();
        Helper_RefreshSecondaryDescription();
    }
    /// <summary>
    /// The tech list comes from the list sorted for the current game mode, filtered against the
    /// current first race.
    /// </summary>
    private void Helper_RepopulateTechDropdown()
    {
        if ( SelectedContract == null || SelectedContract.TypeData.RequiresTechSelection == false )
        {
            TechDropdown.SetItems( null );
            TechDropdown.IsVisible = TechDropdown.IsEnabled = false;
        }
        else
        {
            TechTypeData previous = TechDropdown.GetSelectedItem();
            TechDropdown.SetItems( null );
            List<TechTypeData> sortedList = TechTypeData.SortedByGameMode[(int)World.Instance.GameMode];
            for ( int i = 0; i < sortedList.Count; i++ )
            {
                if ( SelectedContract.TypeData.GetIsTechSelectionValidForDisplay(SelectedContract.ParentNode, (FirstRaceDropdown.GetSelectedItem() == null) ? RaceType.None : FirstRaceDropdown.GetSelectedItem().Type, sortedList[i]) == false )
                    continue;

                TechDropdown.AddItem( sortedList[i] );
            }
            TechDropdown.IsVisible = TechDropdown.IsEnabled = true;

            TechDropdown.SetSelectedItem( previous );
            TechDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }
    }
    private void Helper_RepopulateNodeTypeDropdown()
    {
        if ( SelectedContract == null || SelectedContract.TypeData.RequiresNodeTypeSelection == false )
        {
            NodeTypeDropdown.SetItems( null );
            NodeTypeDropdown.IsVisible = NodeTypeDropdown.IsEnabled = false;
        }
        else
        {
            MetaMapNodeTypeData previous = NodeTypeDropdown.GetSelectedItem();
            NodeTypeDropdown.SetItems( null );
            // Offers node types from HomeFleet up to but not including Length that pass the type's
            // display check.
            for ( MetaMapNodeType nodetype = MetaMapNodeType.HomeFleet; nodetype < MetaMapNodeType.Length; nodetype++ )
            {
                if ( SelectedContract.TypeData.GetIsNodeTypeSelectionValidForDisplay(SelectedContract.ParentNode, nodetype.GetData()) == false )
                    continue;

                NodeTypeDropdown.AddItem(nodetype.GetData());
            }
            NodeTypeDropdown.IsVisible = NodeTypeDropdown.IsEnabled = true;

            NodeTypeDropdown.SetSelectedItem( previous );
            NodeTypeDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }
    }
    /// <summary>
    /// The second-race filter is given the current first race.
    /// </summary>
    private void Helper_RepopulateSecondRaceDropdown()
    {
        if ( SelectedContract == null || SelectedContract.TypeData.RequiresSecondRaceSelection == false )
        {
            SecondRaceDropdown.SetItems( null );
            SecondRaceDropdown.IsVisible = SecondRaceDropdown.IsEnabled = false;
        }
        else
        {
            RaceTypeData previous = SecondRaceDropdown.GetSelectedItem();
            SecondRaceDropdown.SetItems( null );
            for ( RaceType rt = RaceType.Acutian; rt < RaceType.Length; rt++ )
            {
                if ( SelectedContract.TypeData.GetIsSecondRaceSelectionValidForDisplay(SelectedContract.ParentNode, rt.GetData(), FirstRaceDropdown.GetSelectedItem()) == false )
                    continue;

                SecondRaceDropdown.AddItem( rt.GetData() );
            }
            SecondRaceDropdown.IsVisible = SecondRaceDropdown.IsEnabled = true;

            SecondRaceDropdown.SetSelectedItem( previous );
            SecondRaceDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }
    }
    /// <summary>
    /// Builds the number range from the type's minimum to its maximum in steps. The minimum is
    /// always offered; larger values must pass the display check given the first race, bribe,
    /// resource and building. For example, minimum 1, maximum 10 and step 3 give candidates 1, 4, 7
    /// and 10.
    /// </summary>
    private void Helper_RepopulateNumberDropdown()
    {
        // Without a docked home node the dropdown is left untouched.
        MetaMapNode checkPointA = World.Instance.GetHomeFleetDockedNode(false, false);
        if ( checkPointA == null )
            return;
        if ( SelectedContract == null || SelectedContract.TypeData.RequiresNumberSelection == false )
        {
            NumberDropdown.SetItems( null );
            NumberDropdown.IsVisible = NumberDropdown.IsEnabled = false;
        }
        else
        {
            int previous = NumberDropdown.GetSelectedItem();
            NumberDropdown.SetItems( null );
            for ( int i = SelectedContract.TypeData.NumberSelectionMinimum; i <= SelectedContract.TypeData.NumberSelectionMaximum; i += SelectedContract.TypeData.NumberSelectionStep )
            {
                if ( i > SelectedContract.TypeData.NumberSelectionMinimum && SelectedContract.TypeData.GetIsNumberSelectionValidForDisplay(
                        checkPointA, i, (FirstRaceDropdown.GetSelectedItem() == null) ? RaceType.None : FirstRaceDropdown.GetSelectedItem().Type,
                                        (BribeItemDropdown.GetSelectedItem() == null) ? BribeType.None : BribeItemDropdown.GetSelectedItem().Type,
                                        (ResourceDropdown.GetSelectedItem() == null) ? PlanetRawResourceType.None : ResourceDropdown.GetSelectedItem().Type,
                                        (BuildingDropdown.GetSelectedItem() == null) ? NodeBuildingType.None : BuildingDropdown.GetSelectedItem().Type
                                     ) == false )
                    continue;

                NumberDropdown.AddItem( i );
            }
            NumberDropdown.IsVisible = NumberDropdown.IsEnabled = true;

            // If the old number is no longer offered, the largest remaining value is chosen
            // instead of the first. For example, a previous 10 with only 1, 4 and 7 left selects
            // 7, since items are added in ascending order.
            NumberDropdown.SetSelectedItem( previous );
            if ( previous > 0 && NumberDropdown.GetSelectedItem() != previous )
            {
                List<int> list = NumberDropdown.GetItems();
                if ( list.Count > 0 )
                    NumberDropdown.SetSelectedItem( list[list.Count - 1] );
            }
            // Falls back to the first item only if no selection has been set.
            NumberDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        }

    }

    //used for when combat starts and another handler needs to reload the contracts window, but the changes
    //are all just subtractions, no additions...so we can just refresh the current window to remove the actions that are
    //not possible anymore, and get it to show new results, without having to actually close and reopen
    public void HandleNotificationOfChangeFromAbilityProcessing(bool DoRefresh)
    {
        // The first reset swaps out a vanished selection before the list is rebuilt. Refresh may
        // hide the window for federation deals and also queues a new contract list, while
        // PopulateData only rebuilds from the current list.
        this.ResetSelectedContract();
        if ( DoRefresh )
            Refresh();
        else
            PopulateData();

        // we generally want to do this twice, because we don't know if the refresh will change the selected contract (since it'll
        // be deferred because it's been queued)
        this.ResetSelectedContract();
    }
    /// <summary>
    /// If the selected contract's ID no longer exists in the world, selects the first contract of
    /// the same type on the docked node, or clears the selection when none matches.
    /// </summary>
    public void ResetSelectedContract()
    {
        if ( this.SelectedContract != null )
        {
            Contract checker = World.Instance.FindContractByID(SelectedContract.PrimaryKeyID);
            if ( checker == null )
            {
                ContractType type = SelectedContract.TypeData.Type;
                SelectedContract = null;
                MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(false, false);
                if ( dockedNode != null )
                {
                    for ( int i = 0; i < dockedNode.Contracts.Count; i++ )
                    {
                        // The match is by contract type only, so another contract of the same type
                        // can take over the selection.
                        if ( dockedNode.Contracts[i].TypeData.Type == type )
                        {
                            SelectedContract = dockedNode.Contracts[i];
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Cancel closes without suppressing the politics reopen check.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch ( Bind )
        {
            case KeyBind.Cancel:
                Close(false);
                return true;
        }
        return false;
    }
    /// <summary>
    /// Chooses the full-screen backdrop: the politics window's black-market image for ownerless
    /// nodes, otherwise the owner's background. Assist and Hinder divisions prefer the planet's
    /// city image, then the node's exterior image.
    /// </summary>
    public override bool DoBlockingWindowNonGUIRenderLogic(UnityRenderer R)
    {
        GameImage imageToUse = null;
        MetaMapNode homeNode = World.Instance.GetHomeFleetDockedNode(false, false);
        if ( homeNode != null )
        {
            if ( homeNode.Owner.Type == RaceType.None )
                imageToUse = PoliticsWindow.Instance.imgBlackMarket;
            else
                imageToUse = homeNode.Owner.BackgroundImage;
            
            switch ( RelatedDivision )
            {
                case ContractDivision.AssistLocals:
                case ContractDivision.HinderLocals:
                    if ( homeNode.PlanetTypeData != null && homeNode.PlanetTypeData.CityImage != null )
                        imageToUse = homeNode.PlanetTypeData.CityImage;
                    else if ( homeNode.TypeData.ExteriorImage != null )
                        imageToUse = homeNode.TypeData.ExteriorImage;
                    break;
            }
        }
        // The image is drawn, and true returned, only once it has loaded; otherwise the method
        // returns false for that frame.
        if ( imageToUse != null && imageToUse.CheckIfNeedsToLoad() == false )
        {
            Game.Instance.DrawSingleWholeScreenBackgroundImage( R, imageToUse, DrawLayer.PreGUI_FreestandingStuffBySeries );
            return true;
        }
        return false;
    }
    /// <summary>
    /// Draws the 955x100 panel anchored to the currency label, the header centered at the top of a
    /// 1024x720 reference area, and the close button.
    /// </summary>
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // The panel's x is the label's x minus 535 and its y is 26 above the label, both shifted
        // into screen space by the window origin.
        R.Draw9PartSprite(Game.defButton, Mathf.RoundToInt( CurrentCreditLabel.childBounds.x - 360 - 175 + windowBoxBounds.x ), Mathf.RoundToInt( CurrentCreditLabel.childBounds.y - 26 + windowBoxBounds.y ),
                        955, 100, true, DrawIn.ScreenUnits, ColorMath.White, DrawLayer.PreGUI_LowestWorldMapPopups);
        
        ZenmevelPoint centerScreenTextCenter = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 512, 5 );
        R.DrawSpriteTextAutosized( headerText,
                        centerScreenTextCenter.X, centerScreenTextCenter.Y, 1000, 0, 0, AnchorLocation.Center,
                        ColorMath.White, BitmapFontType.EarthADGradientColored, 18, DrawIn.ScreenUnits,
                        NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff );


        ZenmevelPoint closeButtonPosition = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 977, -1 );
        // The first handler covers clicks on the close button. The second closes on a click more
        // than 512 pixels horizontally or 360 vertically from the screen center, that is, outside
        // the centered 1024x720 area. Both handlers report the input as handled.
        Game.Instance.EnableStandardCloseButton(R,
        closeButtonPosition.X, closeButtonPosition.Y,
        delegate(ZenmevelMouseInput input)
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                Close(false);
                return true;
            }
            return true;
        }, delegate(ZenmevelMouseInput input)
        {
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                int mouseWidthDiffFromMid = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (mouseWidthDiffFromMid > 512)
                {
                    Close(false);
                    return true;
                }
                int mouseHeightDiffFromMid = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if ( mouseHeightDiffFromMid > 360 )
                {
                    Close(false);
                    return true;
                }
            }
            return true;
        });
    }

    /// <summary>
    /// Scratch text buffer shared by the tooltip delegates and the detail refresh; each user clears
    /// it before writing.
    /// </summary>
    private static readonly ZenmevelCharacterBuffer workingBuffer = new ZenmevelCharacterBuffer();
}
