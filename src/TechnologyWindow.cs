/*
 * Shows a grid of every technology for the current game mode against the player and each met race,
 * marking which techs each side has researched, cannot research or still needs. SubclassInit
 * gathers the races once and builds the header row. Show and the ability-processing notification
 * call PopulateData, which rebuilds the header and one row per tech. Clicking a header cell calls
 * ChangeSort, which stores that column in SortByRace and repopulates at once. DoNonGUIRenderStuff
 * draws the title, backdrop, close button and a footer that reads the counters PopulateData last
 * computed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TechnologyWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so this is the only way to reach the
    /// window.
    /// </summary>
    public static TechnologyWindow Instance = new TechnologyWindow();
    private const int ColumnWidthFirst = 300;
    private const int ColumnWidthRace = 40;
    private const int ColumnWidthPlayer = 40;
    private const int GridTotalWidth = 680;

    /// <summary>
    /// Created in SubclassInit and null before it, which is why HandleMouseWheel checks
    /// HasInitialized first.
    /// </summary>
    private ZenmevelGrid Grid = null;

    /// <summary>
    /// Filled once in SubclassInit; its order sets the order of the race columns in both the header
    /// and every data row, so the two must be built from the same list.
    /// </summary>
    private readonly List<RaceTypeData> raceList = new List<RaceTypeData>();

    /// <summary>
    /// RaceType.Length means keep the default order from SortedByGameMode, RaceType.None means sort
    /// by the player column, and any other value sorts by that race's column.
    /// </summary>
    private RaceType SortByRace = RaceType.Length;

    /// <summary>
    /// Reset and recounted by every PopulateData; the footer in DoNonGUIRenderStuff shows them.
    /// </summary>
    private int totalTechs = 0;
    private int techsLockedByYear = 0;

    /// <summary>
    /// Loaded on the first render and cached here.
    /// </summary>
    public GameImage imgTechGridMiddleGround = null;

    private TechnologyWindow() : base()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // A new game starts again with the default tech order.
        this.SortByRace = RaceType.Length;
    }

    protected override void SubclassInit()
    {
        {
            // Collects the type data of each race handed to the callback; these become the race
            // columns.
            World.Instance.DoForRacesMeeting(null, delegate (RaceState race)
            {
                this.raceList.Add(race.TypeData);
            });
            // Sorting fixes the left-to-right order of the race columns.
            this.raceList.Sort(delegate (RaceTypeData Left, RaceTypeData Right)
            {
                return Left.BaseName.CompareTo(Right.Name);
            });

            this.AddLabel(50, 50, "");

            this.Grid = this.AddZenmevelGrid(GridTotalWidth, 600);

            // Builds the header now so the grid has its columns before the first PopulateData.
            PopulateHeaderRow();
            this.Grid.BackgroundStyle = null;
            this.SetFromControls();
        }
    }

    /// <summary>
    /// Adds header cells and column definitions in step: every AddCell is paired with one
    /// AddColumn, so cell i lines up with column i. The columns are the tech name, the player, then
    /// one per raceList entry. Each clickable header cell calls ChangeSort with that column's sort
    /// key.
    /// </summary>
    private void PopulateHeaderRow()
    {
        int widthFirst = ColumnWidthFirst;
        int widthRace = ColumnWidthRace;
        int widthPlayer = ColumnWidthPlayer;

        {
            ZenmevelGridRow row = this.Grid.AddRow();
            row.MinimumHeight = 32;
            row.MaximumHeight = 32;

            ZenmevelGridCell cell;
            ZenmevelGridColumnDefinition column;

            //first we need to fill the first cell
            cell = row.AddCell(null);
            column = this.Grid.AddColumn();
            column.Alignment = TextAlign.Left;
            column.MinimumWidth = widthFirst;
            column.MaximumWidth = widthFirst;

            // Clicking the name header restores the default tech order.
            cell.ClickDelegate = delegate (bool ShiftState)
            {
                ChangeSort(RaceType.Length);
            };

            //then: the player
            cell = row.AddCell(null);
            column = this.Grid.AddColumn();
            column.MinimumWidth = widthPlayer;
            column.MaximumWidth = widthPlayer;
            column.Alignment = TextAlign.Center;

            cell.AddImage(Game.imgPlayerOwned);

            // Clicking the player header sorts by the player's own researched techs.
            cell.ClickDelegate = delegate (bool ShiftState)
            {
                ChangeSort(RaceType.None);
            };

            cell.MouseoverDelegate = () =>
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PlayerHealthBarTitle"));
            };

            //then: all the races
            for (int i = 0; i < this.raceList.Count; i++)
            {
                cell = row.AddCell(null);

                column = this.Grid.AddColumn();
                column.MinimumWidth = widthRace;
                column.MaximumWidth = widthRace;
                column.Alignment = TextAlign.Center;

                // In Betrayal or Invasion modes the player's own race gets a blank header with no
                // click or tooltip, so it cannot be chosen for sorting. The column is still added,
                // so later cells stay aligned.
                if ((World.Instance.GameMode == GameModeType.Betrayal_EXP1 || World.Instance.GameMode == GameModeType.Invasion_EXP1) &&
                    this.raceList[i].Type == World.Instance.PlayerRace)
                {
                    //if it's betrayal or invasion and this is the player's race, we just do a blank cell
                }
                else
                {
                    //otherwise, we do the race's icon
                    cell.AddImage(this.raceList[i].BaseIcon);

                    // Copies the race into a per-iteration local so each closure keeps its own
                    // race instead of sharing the loop index i.
                    RaceType raceForDelegate = this.raceList[i].Type;
                    cell.ClickDelegate = delegate (bool ShiftState)
                    {
                        ChangeSort(raceForDelegate);
                    };

                    cell.MouseoverDelegate = () =>
                    {
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(raceForDelegate.GetData().BaseName);
                    };
                }
            }
        }
    }

    /// <summary>
    /// Sorting takes effect right away because the whole grid is rebuilt here.
    /// </summary>
    private void ChangeSort(RaceType raceForDelegate)
    {
        this.SortByRace = raceForDelegate;
        this.PopulateData();
    }

    protected override void SubclassPreShow()
    {
        this.CenterWindow();
    }

    protected override bool SubclassPreRender()
    {
        // Picks a random light starfield background once; after that the index is no longer
        // negative, so the choice stays.
        if (this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        this.CenterWindow();
        return true;
    }

    public void Show()
    {
        // Acts only while hidden, so calling Show on an open window neither rebuilds the grid nor
        // retriggers the explanation popup.
        if (!this.ShouldBeDrawnNextGUIFrame)
        {
            if (!this.HasInitialized) this.PreShow();
            this.ShouldBeDrawnNextGUIFrame = true;

            if (World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                ExplanationType.FirstTimeInTechWindowInBetrayalMode.GetData().ShowIfNoHasAlreadyBeenShown();

            // Refreshed on every opening, since research may have changed while the window was
            // hidden.
            this.PopulateData();
        }
    }

    /// <summary>
    /// After the header it adds one empty 22-pixel row, then one row per tech holding the name
    /// cell, the player mark and one mark per race in raceList order.
    /// </summary>
    private void PopulateData()
    {
        // Row 0's contents are cleared and rebuilt along with the data rows, so header and data
        // are rebuilt together. The columns go too, as the header row adds them anew.
        this.Grid.ClearRowCellContents(0, true);
        this.Grid.ColumnDefinitions.Clear();
        this.PopulateHeaderRow();

        this.totalTechs = 0;
        this.techsLockedByYear = 0;

        ZenmevelGridRow row = this.Grid.AddRow();
        row.MinimumHeight = 22;
        row.MaximumHeight = 22;

        ZenmevelGridCell cell;
        List<TechTypeData> techsInOrder = new List<TechTypeData>();
        // AddRange copies the entries into a new list, so the sorts below reorder only this copy
        // and not the shared SortedByGameMode list.
        techsInOrder.AddRange(TechTypeData.SortedByGameMode[(int)World.Instance.GameMode]);

        if (this.SortByRace == RaceType.None)
        {
            //it's the player
            techsInOrder.Sort(delegate (TechTypeData Left, TechTypeData Right)
            {
                // Compares Right to Left so researched techs (true) come first. For example, if
                // Left is researched and Right is not, true.CompareTo(false) is 1, so this returns
                // -1 and Left goes first. List.Sort is not stable, so ties may not keep their
                // default order.
                int result = World.Instance.PlayerTechs[Right.Type].CompareTo(World.Instance.PlayerTechs[Left.Type]);
                if (result != 0) return result;

                return 0;
            });
        }
        else if (this.SortByRace != RaceType.Length)
        {
            //sort by the chosen race
            techsInOrder.Sort(delegate (TechTypeData Left, TechTypeData Right)
            {
                // Same descending order as the player sort, but using the chosen race's
                // ResearchedTechs.
                int result = this.SortByRace.GetData().State.ResearchedTechs[Right.Type].CompareTo(SortByRace.GetData().State.ResearchedTechs[Left.Type]);
                if (result != 0) return result;

                return 0;
            });
        }

        for (int i = 0; i < techsInOrder.Count; i++)
        {
            row = this.Grid.AddRow();
            row.MinimumHeight = 22;
            row.MaximumHeight = 22;

            // Stripes by the grid's total row count, so every other row gets a dark, nearly opaque
            // (alpha 220) background.
            if (this.Grid.Rows.Count % 2 == 0)
            {
                row.BackgroundStyle = Game.defPanelWhiteness;
                row.BackgroundColor = ColorMath.FromARGB(220, 20, 20, 20);
            }

            TechTypeData techForTooltip = techsInOrder[i];
            // A tech is locked when its minimum start year is later than the current year derived
            // from SolarMonths. Locked names are drawn darkest gray and counted for the footer.
            bool lockedFromYear = techForTooltip.MinYearForResearchStart > Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);
            string techName = Language.Current.GetValue(string.Concat("TechSortGroup_", techForTooltip.SortGroup)) + techForTooltip.Name;

            cell = row.AddCell(techName, BitmapFontType.ZektonWhiteBold, 12);

            this.totalTechs++;

            if (lockedFromYear)
            {
                cell.ForegoundColor = ColorMath.DarkestGray;
                this.techsLockedByYear++;
            }

            // The tooltip is built on hover rather than here, so the prerequisite colors reflect
            // the player's techs at the moment of hovering.
            cell.MouseoverDelegate = delegate ()
            {
                // The temporary buffer is released in the finally block, so it is handed back even
                // if building the text throws.
                ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
                try
                {
                    buffer.Add(Language.Current.GetValue("TechSortGroup_" + techForTooltip.SortGroup));
                    buffer.Add(techForTooltip.Name);
                    buffer.Add("\n");
                    buffer.Add(string.Format(Language.Current.GetValue("TechTooltip_MonthsRequiredForResearch"), techForTooltip.MonthsRequiredForDispatchResearch));
                    buffer.Add("\n");
                    buffer.Add(techForTooltip.Description);

                    if (techForTooltip.MinYearForResearchStart > 0)
                        buffer.Add("\n").Add(Language.Current.GetValue("TechTooltip_MinYearForResearchStart")).Add((3000 + techForTooltip.MinYearForResearchStart).ToString());

                    // Despite its name, this becomes true once the eligible-races heading is
                    // written. The first eligible race adds a newline and the heading; each later
                    // one adds a gray comma separator.
                    bool first = false;

                    for (int j = 0; j < RaceTypeData.List.Count; j++)
                    {
                        RaceTypeData race = RaceTypeData.List[j];
                        // Skips the None entry of the race list.
                        if (race.Type == RaceType.None) continue;

                        if (!techForTooltip.GetIsRaceEligible(race.Type))
                            continue;

                        if (first)
                            buffer.Add("[#999999], ");
                        else
                        {
                            buffer.Add("\n");
                            buffer.Add(Language.Current.GetValue("TechTooltip_EligibleRaces"));
                            first = true;
                        }

                        buffer.Add(race.ColorHex);
                        buffer.Add(race.Name);
                    }

                    if (techForTooltip.AllPrerequisites.Count > 0)
                    {
                        buffer.Add("\n");
                        buffer.Add(Language.Current.GetValue("TechTooltip_Prerequisites"));

                        for (int j = 0; j < techForTooltip.AllPrerequisites.Count; j++)
                        {
                            if (j > 0)
                                buffer.Add("[#999999], ");

                            // Each prerequisite is shown blue if the player already has it and red
                            // if not.
                            if (World.Instance.PlayerTechs[techForTooltip.AllPrerequisites[j]])
                                buffer.Add("[#8eb9ff]");
                            else
                                buffer.Add("[#ff8e8e]");

                            buffer.Add(techForTooltip.AllPrerequisites[j].GetData().Name);
                        }
                    }

                    if (techForTooltip.RequiredPreviousTechCount > 0)
                    {
                        buffer.Add("\n");
                        buffer.Add(string.Format(Language.Current.GetValue("TechTooltip_OtherPrerequisites"),
                            techForTooltip.RequiredPreviousTechCount));
                    }


                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(buffer.ToString(), TooltipLinePriorityType.Normal,
                        700);
                }
                finally
                {
                    ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
                }
            };


            // For the player column, an owned tech gets a check mark, and an unowned tech judged
            // useful gets an empty check mark.
            bool playerHasTech = World.Instance.PlayerTechs[techForTooltip.Type];
            bool playerNeedsTech = false;

            if (!playerHasTech)
            {
                // In TechRace mode a tech is needed when it can be researched directly and is not
                // marked as unneeded for the race.
                if (World.Instance.GameMode == GameModeType.TechRace_EXP2)
                {
                    if (techForTooltip.CanBeDirectlyResearched && !techForTooltip.NotRequiredForTechRace)
                        playerNeedsTech = true;
                }
                else
                {
                    // In other modes a tech is needed when it gives at least one positive bonus
                    // and is either not a race special or is in the HydralRelic sort group.
                    if ((techForTooltip.SpaceCombatAddition > 0 ||
                         techForTooltip.ScienceOutpostBenefitAddition > 0 ||
                         techForTooltip.ScientificResearchAddition > 0 ||
                         techForTooltip.ManufacturingSpeedAddition > 0 ||
                         techForTooltip.MinimumCreditForPlayer > 0 ||
                         techForTooltip.IncreasesBetrayalControlledRaceArmadaCap > 0) &&
                        (techForTooltip.ResearchCategory != TechResearchCategory.RaceSpecials ||
                         techForTooltip.SortGroup == DisplayOnlySortGroup.HydralRelic))
                    {
                        playerNeedsTech = true;
                    }
                }
            }

            cell = row.AddCell(playerHasTech ? Game.imgCheckMark : playerNeedsTech ? Game.imgCheckMarkEmpty : null);

            if (playerNeedsTech)
                cell.MouseoverDelegate = delegate ()
                {
                    if (World.Instance.GameMode == GameModeType.TechRace_EXP2)
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("TechScreenUsefulMarker_TechRace_EXP2"));
                    else
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("TechScreenUsefulMarker"));
                };

            for (int j = 0; j < raceList.Count; j++)
            {
                // One cell per race, in the same raceList order as the header.
                bool hasTech = this.raceList[j].State.ResearchedTechs[techForTooltip.Type];

                bool ineligible = !techForTooltip.GetIsRaceEligible(this.raceList[j].Type);

                bool needsTech = false;
                switch (World.Instance.GameMode)
                {
                    case GameModeType.Betrayal_EXP1:
                    case GameModeType.Invasion_EXP1:
                        // The player's own race column in these modes shows neither a check nor
                        // the ineligible mark, matching its blank header; needsTech stays false,
                        // so the cell is empty.
                        if (raceList[j].Type == World.Instance.PlayerRace)
                        {
                            hasTech = false;
                            ineligible = false;
                        }
                        break;
                    case GameModeType.TechRace_EXP2:
                        // Only TechRace mode marks techs a race still needs: ones it is eligible
                        // for, can research directly and that are required.
                        if (!ineligible && techForTooltip.CanBeDirectlyResearched && !techForTooltip.NotRequiredForTechRace)
                            needsTech = true;
                        break;
                }

                RaceTypeData raceForTooltip = this.raceList[j];

                // Precedence is researched, then ineligible, then needed, then empty. For example,
                // an ineligible race that still holds the tech shows the check mark.
                cell = row.AddCell(hasTech ? Game.imgCheckMark : ineligible ? Game.imgCheckMarkBlank : needsTech ? Game.imgCheckMarkEmptyOtherRace : null);

                if (ineligible)
                    cell.MouseoverDelegate = delegate ()
                    {
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("TechScreenIneligibleMarker"));
                    };
                else if (needsTech)
                    cell.MouseoverDelegate = delegate ()
                    {
                        // needsTech is only set in TechRace mode, so this test always passes when
                        // the tooltip is reached.
                        if (World.Instance.GameMode == GameModeType.TechRace_EXP2)
                            ZenmevelGUIManager.Instance.AddLineToNextTooltip(string.Format(Language.Current.GetValue("TechScreenUsefulMarker_OtherRace_TechRace_EXP2"), raceForTooltip.ColorHex + raceForTooltip.NamePlural));
                    };
            }
        }
    }

    /// <summary>
    /// Only hides the window; the grid stays built until the next Show repopulates it.
    /// </summary>
    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Cancel closes the window and reports the key as handled; any other key returns false.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Cancel:
                this.Close();
                return true;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// Ability processing can change researched techs, so the grid is rebuilt.
    /// </summary>
    public void HandleNotificationOfChangesFromAbilityProcessing()
    {
        this.PopulateData();
    }

    public void HandleMouseWheel(float Delta)
    {
        // Grid does not exist before init.
        if (!this.HasInitialized) return;
        this.Grid.HandleMouseWheel(Delta);
    }

    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        {
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
            R.DrawSpriteTextAutosized(Language.Current.GetValue("Header_TechnologyProgress"), point.X, point.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
        }

        if (this.imgTechGridMiddleGround == null)
            this.imgTechGridMiddleGround = Game.Instance.LoadImage("Misc/ExtraGUIParts/TechGrid", 1920, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
        {
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1920x1080Display_Outer(0, 0);
            // Alpha is 0.5 plus half of BackgroundAlpha, so 0 gives 0.5 and 1 gives fully opaque.
            R.DrawImage(this.imgTechGridMiddleGround, point.X, point.Y, ColorMath.FromAlphaAndColor(ColorMath.White, 0.5f + (Game.BackgroundAlpha / 2f)), ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);
        }

        {
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
            // The first handler draws the close button and closes on the first unhandled left
            // press. The second closes on a left press more than 512 pixels horizontally or 360
            // vertically from the screen center. For example, on a 1920-wide screen a press at
            // x=200 is 760 from center and closes. Both handlers return true in every case.
            Game.Instance.EnableStandardCloseButton(R, point.X, point.Y, delegate (ZenmevelMouseInput input)
            {
                Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
                if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                {
                    this.Close();
                    return true;
                }
                else
                    return true;
            }, delegate (ZenmevelMouseInput input)
            {
                if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                {
                    int xDiff = Mathf.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                    if (xDiff > 512)
                    {
                        this.Close();
                        return true;
                    }
                    int yDiff = Mathf.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                    if (yDiff > 360)
                    {
                        this.Close();
                        return true;
                    }
                }
                return true;
            });
        }
        {
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 690);
            // Footer shows the locked count, the total count and the current year on the 3000
            // base, floored.
            R.DrawSpriteTextAutosized(
                string.Format(
                    Language.Current.GetValue("Note_TechnologyProgress"),
                     techsLockedByYear, totalTechs, Mathf.FloorToInt(3000f + Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths))),
                point.X, point.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.ZektonWhiteBold, 13.0f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
        }
    }

}
