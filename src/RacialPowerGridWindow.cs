/*
 * Builds and draws a table that compares each race met in the world, plus an optional player row
 * and a pirate row, across fourteen fixed-width columns. SubclassInit lays out the grid and its
 * header row once; Show marks the window visible and calls PopulateData, which appends the data
 * rows, and HandleNotificationOfChangesFromAbilityProcessing repeats that rebuild. Cell text is
 * computed when rows are built, while each cell's MouseoverDelegate assembles its tooltip on
 * hover, either from values captured at build time or by querying World and RaceState again. All
 * multi-line tooltips share one static buffer. DoNonGUIRenderStuff draws the header, a backdrop
 * image, the close button and a footnote, and closes the window on clicks outside the central
 * area.
 */
using System;

public class RacialPowerGridWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Created eagerly when the class loads; the private constructor keeps this the only instance,
    /// so callers reach the window through Instance.
    /// </summary>
    public static RacialPowerGridWindow Instance = new RacialPowerGridWindow();

    /// <summary>
    /// Null until SubclassInit creates it. Row 0 is the header row; PopulateData appends every
    /// other row.
    /// </summary>
    private ZenmevelGrid Grid = null;
    /// <summary>
    /// Static and shared by every tooltip delegate in both rows and methods. Each delegate calls
    /// EnsureResetForNextUpdate before appending and GetStringAndResetForNextUpdate when it hands
    /// the text over, so no text is left behind for the next hover.
    /// </summary>
    private static readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// Loaded lazily on the first DoNonGUIRenderStuff call and then reused on every later frame.
    /// </summary>
    public GameImage imgRacialPowerGridMiddleGround = null;

    private RacialPowerGridWindow() 
    {
        // The window cannot be dragged. It draws in a low pre-GUI layer and without the usual
        // underlying box, because DoNonGUIRenderStuff supplies its own backdrop image.
        AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {//note that Header goes in DoNonGUIRenderStuff, unlike most windows
        // The spacer label opens the control row. The grid follows it, and EndRow closes the row.
        BeginRow();
        // Empty 40 by 20 label used only to push the grid to the right.
        AddLabel(40, 20, "");//this is the indentifier for the spacer row at the beginning, 40 x 20 pixels just to offset the icons at the start

        ZenmevelGridRow row;
        ////////////////setting widths
        int colNameWidth_Race = 30;
        int colNameWidth_Armada = 80;
        int colNameWidth_SpacePower = 90;
        int colNameWidth_GroundPower = 90;
        int colNameWidth_TotalPopulation = 80;
        int colNameWidth_Planets = 40;
        int colNameWidth_Outposts = 55;
        int colNameWidth_Alliance = 80;
        int colNameWidth_Wars = 50;
        int colNameWidth_Techs = 50;
        int colNameWidth_Science = 60;
        int colNameWidth_Manufacturing = 60;
        int colNameWidth_ShipMult = 60;
        int colNameWidth_ShipPirateMult = 60;

        // Sums the fourteen column widths plus a 2-pixel gap between each neighbouring pair.
        // Worked example: the widths add up to 885, and the thirteen gaps add 26, which gives a
        // grid 911 pixels wide and 430 high.
        int overallWidth = colNameWidth_Race + 2 + colNameWidth_Armada + 2 + colNameWidth_SpacePower + 2 + colNameWidth_GroundPower + 2 + colNameWidth_TotalPopulation + 2 + colNameWidth_Alliance + 2 + colNameWidth_Planets + 2 + colNameWidth_Outposts + 2 + colNameWidth_Wars + 2 + colNameWidth_Techs + 2 + colNameWidth_Science + 2 + colNameWidth_Manufacturing + 2 + colNameWidth_ShipMult + 2 + colNameWidth_ShipPirateMult;
        // The grid has no background style, so the backdrop drawn in DoNonGUIRenderStuff shows
        // through.
        Grid = AddZenmevelGrid(overallWidth, 430);
        Grid.BackgroundStyle = null;
        // This first row becomes Grid.Rows[0], the header row that Helper_AddColumn writes into.
        row = Grid.AddRow();
            //here we set the height of the header row
            row.MinimumHeight = 20;
            // The header row may grow from 20 to 60 pixels, so translated header text can wrap.
            row.MaximumHeight = 60;
            // Each call adds one header cell and one column definition together. The order of
            // these calls sets the column order, and every data row in PopulateData and AddRaceRow
            // must add its fourteen cells in this same order.
            Helper_AddColumn("RacialPowerGrid_Header_Race", colNameWidth_Race, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Armadas", colNameWidth_Armada, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_SpacePower", colNameWidth_SpacePower, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_GroundPower", colNameWidth_GroundPower, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_TotalPopulation", colNameWidth_TotalPopulation, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Alliance", colNameWidth_Alliance, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Planets", colNameWidth_Planets, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Outposts", colNameWidth_Outposts, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Wars", colNameWidth_Wars, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Techs", colNameWidth_Techs, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Science", colNameWidth_Science, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_Manufacturing", colNameWidth_Manufacturing, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_ShipMult", colNameWidth_ShipMult, BitmapFontType.ZektonWhiteBold, 10f);
            Helper_AddColumn("RacialPowerGrid_Header_ShipPirateMult", colNameWidth_ShipPirateMult, BitmapFontType.ZektonWhiteBold, 10f);

        EndRow();
        // Called after EndRow, once all controls of the row exist.
        SetFromControls();
    }

    /// <summary>
    /// Adds one localized header cell to row 0 and one column definition of a fixed width. It
    /// depends on SubclassInit having already added the header row, and it must run once per column
    /// in display order.
    /// </summary>
    private void Helper_AddColumn(string LocaKey, int Width, BitmapFontType FontType, float FontSize)
    { 
        ZenmevelGridCell cell = Grid.Rows[0].AddCell(Language.Current.GetValue(LocaKey), FontType, FontSize);
        ZenmevelGridColumnDefinition colDef = Grid.AddColumn();
        // Setting the minimum and maximum to the same value pins the column width, so cell
        // contents never resize it.
        colDef.MinimumWidth = Width;
        colDef.MaximumWidth = Width;//we're hardcoding these to be a static size because this isn't the kind of thing that changes and you don't
        //need to scale because of one extra entry, so we don't need it to be flexiable like a lot of these windows
    }

    protected override void SubclassPreShow()
    {
        // Centres the window before the first show, and SubclassPreRender centres it again every
        // frame.
        CenterWindow();
    }
    protected override bool SubclassPreRender()
    {
        // Picks a random light starfield background once. The index stays at -1 or below until it
        // is chosen, and the check also skips this when no light starfield menus are loaded.
        if (DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        // Re-centring every frame keeps the window in place as the screen size changes. The
        // click-outside test in DoNonGUIRenderStuff relies on it being centred.
        CenterWindow();
        return true;
    }
    public void Show()
    {
        // Does nothing if the window is already shown, so calling Show again does not rebuild the
        // rows.
        if ( !ShouldBeDrawnNextGUIFrame )
        {
            // PreShow runs before PopulateData touches Grid, so initialization happens before the
            // first fill.
            if ( !HasInitialized )
                PreShow();
            ShouldBeDrawnNextGUIFrame = true;
            // Rows are rebuilt each time the window opens, so the cell values reflect the world
            // state at that moment.
            PopulateData();
        }
    }
    private void PopulateData()
    {
        // Passes 1 as the start index, the row right after the header at index 0. Every data row
        // below is appended again by AddRow on each rebuild.
        Grid.ClearRowCellContents( 1, true );

        ZenmevelGridRow row;
        ZenmevelGridCell cell;

        // The player row is left out in Betrayal_EXP1 mode; the table then holds only race rows
        // and the pirate row.
        if(World.Instance.GameMode != GameModeType.Betrayal_EXP1)
        {
            row = Grid.AddRow();
            row.MinimumHeight = 20;
            row.MaximumHeight = 200;

            // The player's race cell uses the player-owned image. Its tooltip shows the name of
            // RaceType.None, followed by the current influence of each living race met, which is
            // queried again on every hover.
            cell = row.AddCell(Game.imgPlayerOwned);//race
                cell.MouseoverDelegate = delegate ()
                {
                    tooltipBuffer.EnsureResetForNextUpdate();
                    tooltipBuffer.Add(RaceType.None.GetData().Name);
                    tooltipBuffer.Add("\n");

                    World.Instance.DoForRacesMeeting(null, delegate (RaceState them)
                    {
                        // Races that are no longer alive get no influence line.
                        if (!them.GetIsStillAlive(true))
                            return;
                        tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_RaceTooltip_InfluenceLine"), them.TypeData.Name, them.GetInfluenceString()));
                    });

                    // The tooltip is pushed only when the buffer holds text.
                    if (tooltipBuffer.GetLength() > 0)
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                };

            // The armada, space power and ground power cells stay blank for the player row, but
            // they must still be added to keep later cells under their headers.
            cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 13f);//armada
            cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 13f);//space power
            cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//ground power

            // The fifth cell, under the total-population header, holds the literal text 1. It is
            // followed by the Federation icon in the alliance column and an empty planets cell.
            cell = row.AddCell("1", BitmapFontType.ZektonWhiteBold, 13f);
            cell = row.AddCell(AllianceType.Federation.GetData().Icon32);//alliance

            cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);

            // Outpost count of the state behind RaceType.None. Zero shows as blank rather than 0.
            int numOutposts = RaceType.None.GetData().State.GetNumberOfOwnedOutposts();
            cell = row.AddCell(numOutposts == 0 ? "" : numOutposts.ToString(), BitmapFontType.ZektonWhiteBold, 13f);//Outposts
                cell.MouseoverDelegate = delegate ()
                {
                    tooltipBuffer.EnsureResetForNextUpdate();
                    // A fresh count array is made on each hover, with one zero-initialized slot
                    // per node type. Outposts are counted again every time, so the tooltip stays
                    // live while the cell text does not.
                    ZenmevelEnumIndexedArray_MetaMapNodeType<int> countByType = new ZenmevelEnumIndexedArray_MetaMapNodeType<int>(MetaMapNodeType.Length);//note, the default for an int is zero
                    World.Instance.DoForNodesMeeting(null, delegate (MetaMapNode node)
                    {
                        // Only nodes whose type is an outpost and that the player owns are
                        // counted.
                        if (!node.TypeData.IsOutpost)
                            return;
                        if (!node.GetIsPlayerOwned(true))
                            return;
                        countByType[node.TypeData.Type]++;
                    });

                    // Lists only node types from HomeFleet onward that have at least one outpost.
                    // Example: two of one type and none of any other give a single line with the
                    // count 2.
                    for (MetaMapNodeType type = MetaMapNodeType.HomeFleet; type < MetaMapNodeType.Length; type++)
                    {
                        if (countByType[type] <= 0)
                            continue;
                        tooltipBuffer.Add("\n");
                        tooltipBuffer.Add(string.Format(Language.Current.GetValue("RacePowerGrid_OutpostsTooltip_OutpostTypeLine"), type.GetData().NonRaceSpecificName, countByType[type]));
                    }

                    if (tooltipBuffer.GetLength() > 0)
                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                };

            cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//wars

            // Player tech count, shown even when it is zero, unlike race rows.
            int techCount = World.Instance.GetNumberOfPlayerTechs();
            cell = row.AddCell(techCount.ToString(), BitmapFontType.ZektonWhiteBold, 13f);//tech

            // The multiplier parts string is copied into a local right after the call, and the
            // tooltip closure captures that local. The tooltip therefore shows the breakdown from
            // this rebuild, not a live one.
            float play_scienceMult = World.Instance.GetScienceMultiplier(World.Instance.PlayerTechs, RaceType.None, true);//player tech with multiplier, but no race specific bonus
            //if it's the player, then player multipliers don't include -racial- bonuses, thus None here
            string play_techString = World.Instance.ScienceMultiplierParts;
            cell = row.AddCell(play_scienceMult.ToString("#,##0.0"), BitmapFontType.ZektonWhiteBold, 13f);//science
                cell.MouseoverDelegate = delegate ()
                {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacePowerGrid_ScienceTooltip") + play_techString, TooltipLinePriorityType.Normal);
                };

            // Same capture pattern as science. Note that the player tooltips join the label and
            // parts with no newline, while race rows put a newline between them.
            float play_manufacturingMult = World.Instance.GetManufacturingMultiplier(World.Instance.PlayerTechs, RaceType.None, true);
            string play_manufactString = World.Instance.ManufacturingMultiplierParts;
            cell = row.AddCell(play_manufacturingMult.ToString("#,##0.0"), BitmapFontType.ZektonWhiteBold, 13f);//maufacturing
                cell.MouseoverDelegate = delegate ()
                {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacePowerGrid_ManufacturingTooltip") + play_manufactString, TooltipLinePriorityType.Normal);
                };

            // Recalculates the hull and shield multipliers first, so the parts string and the
            // auto-resolve multiplier read on the next lines reflect the current state. The value
            // is shown to two decimals, for example 1.25.
            RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers(true);
            string play_shipMultString = RaceType.None.GetData().State.HullAndShieldMultiplierParts;
            cell = row.AddCell(RaceType.None.GetData().State.GetShipAutoResolveMultiplier(ShipGroup.Normal).ToString("0.00"), BitmapFontType.ZektonWhiteBold, 13f);//ship mult
                cell.MouseoverDelegate = delegate ()
                {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacePowerGrid_PlayerShipMultTooltip") + "\n" + play_shipMultString, TooltipLinePriorityType.Normal);
                };

            // The player has no pirate ship multiplier, so this cell is left empty.
            cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//ship pirate mult
        }

        //THIS NEXT PART IS ALL THE NON-PLAYER, NON-PIRATE RACES
        World.Instance.DoForRacesMeeting(null, delegate (RaceState item)
        {
            // Three passes over the met races fix the row order: betrayal-controlled races first,
            // then races that are neither betrayal-controlled nor obscura-invaded, then
            // obscura-invaded races.
            if (item.IsBetrayalControlledRace)
                AddRaceRow(item);
        });

        World.Instance.DoForRacesMeeting(null, delegate (RaceState item)
        {
            if (!item.IsBetrayalControlledRace && !item.IsObscuraInvadedRace)
                AddRaceRow(item);
        });

        World.Instance.DoForRacesMeeting(null, delegate (RaceState item)
        {
            if (item.IsObscuraInvadedRace)
                AddRaceRow(item);
        });

        //AFTER ADDING EACH RACE YOU ADD PIRATE SPECIFIC ROW HERE

        row = Grid.AddRow();
        // The pirate row is always added last, after all race rows, whatever the game mode.
        row.MinimumHeight = 20;
        row.MaximumHeight = 200;

        cell = row.AddCell(Game.imgPirateIcon);//a cell that has the icon, with no text
            cell.MouseoverDelegate = delegate ()
            {
                // Static tooltip: just the localized pirates label.
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacialPowerGrid_Pirates"), TooltipLinePriorityType.Normal); ;
            };

        // shipAmount is reused. It first counts the armadas on PirateFleet nodes for the armada
        // column, then is reset to 0 at the second pass and sums their effective power for the
        // space power column.
        int shipAmount = 0;//mobile pirates
        World.Instance.DoForNodesMeeting(null, delegate (MetaMapNode node)
        {
            if (node.TypeData.Type != MetaMapNodeType.PirateFleet)
                return;
            shipAmount += node.DefenseArmadas.Count;
        });
        cell = row.AddCell(shipAmount.ToString(), BitmapFontType.ZektonWhiteBold, 13f);//fleets

        shipAmount = 0;//pirate ship power
        World.Instance.DoForNodesMeeting(null, delegate (MetaMapNode node)
        {
            if (node.TypeData.Type != MetaMapNodeType.PirateFleet)
                return;
            // Adds the effective power of each defending armada. Example: two fleets with powers
            // 1,200 and 800 show as 2,000.
            for (int i = 0; i < node.DefenseArmadas.Count; i++)
                shipAmount += node.DefenseArmadas[i].GetEffectivePowerLevel();
        });
        cell = row.AddCell(shipAmount.ToString("#,##0"), BitmapFontType.ZektonWhiteBold, 13f);

        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);
        // Shows the pirate empire icon in the alliance column only while a pirate empire exists;
        // otherwise the cell has no image.
        cell = row.AddCell((World.Instance.PirateEmpireExists ? Game.imgPirateEmpireIcon : null));
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);
        // The number of pirate bases fills the outposts column. The tooltip breaks the bases down
        // by the race stored on each base.
        cell = row.AddCell(World.Instance.PirateBases.Count.ToString(), BitmapFontType.ZektonWhiteBold, 13f);//descensions
            cell.MouseoverDelegate = delegate ()
            {
                tooltipBuffer.EnsureResetForNextUpdate();
                // Counts are rebuilt from World.Instance.PirateBases on every hover, one slot per
                // race type, starting at zero.
                ZenmevelEnumIndexedArray_RaceType<int> countByType = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);//note, the default for an int is zero
                for (int i = 0; i < World.Instance.PirateBases.Count; i++)
                    countByType[World.Instance.PirateBases[i].Race]++;

                //careful of these values! We can exclude things here
                for (RaceType raceType = RaceType.Acutian; raceType < RaceType.Length; raceType++)
                {
                    // Only race types from Acutian onward are listed, and only those with at least
                    // one base. Bases tagged with an earlier race type are counted but never
                    // printed.
                    if (countByType[raceType] <= 0)
                        continue;
                    tooltipBuffer.Add("\n");
                    tooltipBuffer.Add(string.Format(Language.Current.GetValue("RacePowerGrid_OutpostsTooltip_PirateBaseLine"), raceType.GetData().Name, countByType[raceType]));
                }

                if (tooltipBuffer.GetLength() > 0)
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
            };

        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//wars
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//techs
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//science
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//manufacturing
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//ship mult - they don't have this...yhet
        cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 10f);//pirate ship mult - don't need it for pirates
    }

    /// <summary>
    /// Appends one fourteen-cell row for a single race, in header order. Most values are computed
    /// once here; the tooltips either use captured copies or walk the race's planets, outposts,
    /// armadas and relations again on hover. It requires the header row and column definitions from
    /// SubclassInit to exist.
    /// </summary>
    public void AddRaceRow(RaceState item)
    {
        ZenmevelGridRow row = Grid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 200;

        ZenmevelGridCell cell;
        // Copies the parameter into a local that all the tooltip delegates below capture.
        RaceState me = item;//we need to work around closures, unfortunately
        bool isSpacefaring = me.IsSpacefaring;
        // Liveness is read once with false, while tooltips test other races with
        // GetIsStillAlive(true), so the two checks may not agree.
        bool isAlive = me.GetIsStillAlive(false);
        bool isHydralRaceStandin = me.IsBetrayalControlledRace;

        cell = row.AddCell(me.TypeData.Icon);//race
            cell.MouseoverDelegate = delegate ()
            {
                tooltipBuffer.EnsureResetForNextUpdate();
                tooltipBuffer.Add(me.TypeData.Name);

                if (isHydralRaceStandin) //this ugly block is to show "influence" for the hydrals, which has no other use really
                {
                    World.Instance.DoForRacesMeeting(null, delegate (RaceState them)
                    {
                        if (!them.GetIsStillAlive(true))
                            return;
                        tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_RaceTooltip_InfluenceLine"), them.TypeData.Name, them.GetInfluenceString()));
                    });
                }
                else if (isAlive)
                {
                    // This extra newline leaves a blank line between the race name and the
                    // attitude lines.
                    tooltipBuffer.Add("\n");
                    World.Instance.DoForRacesMeeting(null, delegate (RaceState them)
                    {
                        // Skips the race itself, so it never shows an attitude toward itself.
                        if (them == me)//don't do a diplomatic status for own race
                            return;
                        if (!them.GetIsStillAlive(true))
                            return;
                        tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_RaceTooltip_AttitudeLine"), me.TypeData.Name, them.TypeData.Name, me.GetAttitudeString(them.TypeData.Type), them.GetAttitudeString(me.TypeData.Type)));
                    });

                    tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_RaceTooltip_InfluenceLine"), me.TypeData.Name, me.GetInfluenceString()));
                }

                if (tooltipBuffer.GetLength() > 0)
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
            };

        // The armada count is shown only when the race is both alive and spacefaring. The hover
        // breakdown below is also reused by the space power cell.
        cell = row.AddCell(isAlive & isSpacefaring ? me.GetTotalArmadas().ToString() : "", BitmapFontType.ZektonWhiteBold, 13f);//armada
            cell.MouseoverDelegate = delegate ()
            {
                tooltipBuffer.EnsureResetForNextUpdate();

                // The tooltip has three blocks, each rebuilt on hover: planets with their armada
                // count and summed power, outposts with the same figures, and then totals per ship
                // priority. Bare newlines separate the blocks.
                me.DoForPlanets(delegate (MetaMapNode planet)
                {
                    int numArmadasHere = planet.DefenseArmadas.Count;
                    int powerHere = 0;
                    for (int i = 0; i < planet.DefenseArmadas.Count; i++)
                        powerHere += planet.DefenseArmadas[i].GetEffectivePowerLevel();
                    tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_PowerTooltip_PlanetLine"), planet.IndividualName, numArmadasHere, powerHere));
                });

                tooltipBuffer.Add("\n");
                me.DoForOutposts(delegate (MetaMapNode outpost)
                {
                    int numArmadasHere = outpost.DefenseArmadas.Count;
                    int powerHere = 0;
                    for (int i = 0; i < outpost.DefenseArmadas.Count; i++)
                        powerHere += outpost.DefenseArmadas[i].GetEffectivePowerLevel();
                    tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_PowerTooltip_PlanetLine"), MetaMapNodeTypeData.GetName(outpost, true, true), numArmadasHere, powerHere));
                });

                tooltipBuffer.Add("\n");
                // Walks all of the race's armadas once per priority value, from None up to Length.
                // It counts and sums power for the armadas whose CurrentPriority matches, and the
                // localized name is looked up as "ShipPriorityType_" plus the enum name.
                for (ShipPriorityType type = ShipPriorityType.None; type < ShipPriorityType.Length; type++)
                {//Go through each "Priority" for ship defense
                    int count = 0;
                    int power = 0;
                    me.DoForArmadas(delegate (Armada armada)
                    {
                        if (armada.CurrentPriority == type)
                        {
                            count++;
                            power += armada.GetEffectivePowerLevel();
                        }
                    });
                    if (count <= 0)//If there's no ship of that priority, don't add it to the tooltip
                        continue;
                    // A priority line is written only when at least one armada has that priority.
                    tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_PowerTooltip_PriorityLine"), Language.Current.GetValue("ShipPriorityType_" + type), count, power));
                }

                if (tooltipBuffer.GetLength() > 0)
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
            };
        
        // Holds the armada cell so its tooltip delegate can be copied once cell points to the next
        // cell.
        ZenmevelGridCell tempCell = cell;//save a reference, so no animosity with the delegate here when sharing

        // Alive and spacefaring: total effective armada power with thousands separators, for
        // example 1234567 becomes 1,234,567. Alive but not spacefaring: the localized
        // not-spacefaring text in 9-point type. Dead: the not-alive text, with the font size still
        // chosen by spacefaring alone.
        cell = row.AddCell(isAlive ? (isSpacefaring ? me.GetTotalEffectiveArmadaPower().ToString("#,##0" //with this (kind of clunky syntax) this will format it to have comma's between digits
            ) : Language.Current.GetValue("RacialPowerGrid_NotSpacefaring")) : Language.Current.GetValue("RacialPowerGrid_NotAlive"),
        BitmapFontType.ZektonWhiteBold, isSpacefaring ? 13f : 9f);//for not spacefaring we shrink the font to fit the text

        // The space power cell shows the same armada breakdown as the armada cell.
        cell.MouseoverDelegate = tempCell.MouseoverDelegate;//set the mouseover the same as the armada one, so you can get an easy reference to how we count that

        // Ground values are computed even for dead races, but the cell shows text only if the race
        // is alive. The tooltip is attached either way.
        double groundPower = me.GetEffectiveTotalGroundPower();
        int groundSoldiers = me.GetTotalPopulationOfProfession(ProfessionType.GroundSoldiers);
        string output = groundPower.ToString("#,##0");
        // The multiplier and its breakdown string are captured here. The tooltip shows the
        // multiplier with format "#.##", for example 1.5.
        float groundMultiplier = me.CalculateGroundCombatMultiplier(true);
        string groundBreakdownString = me.GroundCombatMultiplierParts;

        cell = row.AddCell(isAlive ? output : "", BitmapFontType.ZektonWhiteBold, 13f);//ground
        cell.MouseoverDelegate = delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(ProfessionType.GroundSoldiers.GetData().Name + ": " + Configuration.GetNumberFormattedMillionsBillions(groundSoldiers, true, false)
                + "\n" + string.Format(Language.Current.GetValue("PlanetInventory_GroundCombatMultiplier"), groundMultiplier.ToString("#.##"))
                + "\n\n" + Language.Current.GetValue("PlanetInventoryTooltip_GroundPower") + "\n" + groundBreakdownString, TooltipLinePriorityType.Normal);
        };

        int civilians = me.GetTotalPopulationOfProfession(ProfessionType.Civilians);
        int children = me.GetTotalPopulationOfChildren();
        // Transport population is floored to an int, for example 12.7 becomes 12.
        int personnelTransports = UnityEngine.Mathf.FloorToInt(me.GetTotalPopulationOfPersonnelTransports());
        int pop5 = me.GetTotalPopulationOfAllProfessions();
        output = Configuration.GetNumberFormattedMillionsBillions(pop5, false);//POPULATION TOTAL!!!

        double medianPopulationGrowth = me.GetEffectiveAveragePopulationGrowth();
        // A positive growth gets a "+" prefix, for example 1.5 becomes "+1.5". Zero or negative
        // growth instead gets the colour tag [#ffa579], for example -0.25 becomes
        // "[#ffa579]-0.25".
        string effectiveMedianPopulationGrowthString = (medianPopulationGrowth > 0 ? "+" : "[#ffa579]") + medianPopulationGrowth.ToString("#,##0.##");

        // The population total is tinted with the same tag only when growth is negative. Dead
        // races get an empty cell but keep the tooltip.
        cell = row.AddCell(isAlive ? ((medianPopulationGrowth < 0 ? "[#ffa579]" : "") + output) : "", BitmapFontType.ZektonWhiteBold, 13f);//total pops
        cell.MouseoverDelegate = delegate ()
        {
            if (isHydralRaceStandin)//simple popup for the Hydral stuff
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("HydralStandinRace_Population") + Configuration.GetNumberFormattedMillionsBillions(groundSoldiers, true, false)
                + "\n" + StockpileItemType.PersonnelTransports.GetData().Name + ": " + Configuration.GetNumberFormattedMillionsBillions(personnelTransports, true, false)
                + "\n" + string.Format(Language.Current.GetValue("CurrentMedianPopulationGrowth"), effectiveMedianPopulationGrowthString), TooltipLinePriorityType.Normal);
            else
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(ProfessionType.GroundSoldiers.GetData().Name + ": " + Configuration.GetNumberFormattedMillionsBillions(groundSoldiers, true, false)
                + "\n" + ProfessionType.Civilians.GetData().Name + ": " + Configuration.GetNumberFormattedMillionsBillions(civilians, true, false)
                + "\n" + ProfessionType.Children1.GetData().Name + ": " + Configuration.GetNumberFormattedMillionsBillions(children, true, false)
                + "\n" + StockpileItemType.PersonnelTransports.GetData().Name + ": " + Configuration.GetNumberFormattedMillionsBillions(personnelTransports, true, false)
                + "\n" + string.Format(Language.Current.GetValue("CurrentMedianPopulationGrowth"), effectiveMedianPopulationGrowthString), TooltipLinePriorityType.Normal);
        };

        // The alliance icon shows only for a living race in an alliance other than None.
        cell = row.AddCell((me.CurrentAlliance != AllianceType.None && isAlive ? me.CurrentAlliance.GetData().Icon32 : null));//alliance
            cell.MouseoverDelegate = delegate ()
            {
                // Races with no alliance get no tooltip at all.
                if (me.CurrentAlliance == AllianceType.None)
                    return;
                tooltipBuffer.EnsureResetForNextUpdate();
                tooltipBuffer.Add(me.CurrentAlliance.GetData().Name);
                tooltipBuffer.Add("\n");
                tooltipBuffer.Add("\n").Add(me.CurrentAlliance.GetData().Description);

                // Lists every met race in the same alliance, including this race itself, below the
                // alliance name and description.
                World.Instance.DoForRacesMeeting(null, delegate (RaceState them)
                {
                    if (them.CurrentAlliance != me.CurrentAlliance)
                        return;
                    tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_AllianceTooltip_MemberLine"), them.TypeData.Name, them.CurrentAlliance.GetData().Name));
                });
                if (tooltipBuffer.GetLength() > 0)
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
            };

        // The planet count is blank for dead races. The tooltip lists each owned planet whether
        // the race is alive or not.
        int numOwnedPlanets = me.GetNumberOfOwnedPlanets(false);
        cell = row.AddCell(isAlive ? numOwnedPlanets.ToString() : "", BitmapFontType.ZektonWhiteBold, 13f); //planets, blank if dead
        cell.MouseoverDelegate = delegate ()
        {
            tooltipBuffer.EnsureResetForNextUpdate();
            me.DoForPlanets(delegate (MetaMapNode planet)
            {
                // Each line gives the planet name, the planet type name, the formatted population
                // and this race's compatibility with the planet to one decimal, for example 0.8.
                int pop = planet.GetTotalPopulation(false);
                string popAsString = Configuration.GetNumberFormattedMillionsBillions(pop, true);//POPULATION TOTAL!!!
                tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_PlanetsTooltip_PlanetLine"), planet.IndividualName, planet.PlanetTypeData.Name, popAsString, me.GetCompatibilityFor(planet).ToString("0.0")));
            });
            if (tooltipBuffer.GetLength() > 0)
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
        };

        // The outpost count is blank when the race is dead or owns none.
        int numOutposts = me.GetNumberOfOwnedOutposts();
        cell = row.AddCell(isAlive && numOutposts > 0 ? numOutposts.ToString() : "", BitmapFontType.ZektonWhiteBold, 13f);//Outposts, now blank if 0
        cell.MouseoverDelegate = delegate ()
        {
            tooltipBuffer.EnsureResetForNextUpdate();
            // Counts the race's own outposts by node type. Unlike the player row, it does not
            // filter by IsOutpost, because DoForOutposts already supplies the nodes.
            ZenmevelEnumIndexedArray_MetaMapNodeType<int> countByType = new ZenmevelEnumIndexedArray_MetaMapNodeType<int>(MetaMapNodeType.Length);//note, the default for an int is zero
            me.DoForOutposts(delegate (MetaMapNode outpost)
            {
                countByType[outpost.TypeData.Type]++;
            });

            // Same listing as the player row: node types from HomeFleet onward that have a nonzero
            // count.
            for (MetaMapNodeType type = MetaMapNodeType.HomeFleet; type < MetaMapNodeType.Length; type++)
            {
                if (countByType[type] <= 0)
                    continue;
                tooltipBuffer.Add("\n");
                tooltipBuffer.Add(string.Format(Language.Current.GetValue("RacePowerGrid_OutpostsTooltip_OutpostTypeLine"), type.GetData().NonRaceSpecificName, countByType[type]));
            }

            if (tooltipBuffer.GetLength() > 0)
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
        };

        // Wars show only when the count is positive and the race is alive.
        int warCount = me.GetCountOfWars(false);
        cell = row.AddCell(warCount > 0 && isAlive ? warCount.ToString() : "", BitmapFontType.ZektonWhiteBold, 13f);//wars
        cell.MouseoverDelegate = delegate ()
        {
            tooltipBuffer.EnsureResetForNextUpdate();
            World.Instance.DoForRacesMeeting(null, delegate (RaceState them)
            {
                if (me == them)//don't do a war for your own race ever
                    return;
                // A war line is written when either race is attacking the other, so one-sided
                // aggression also counts.
                if (!me.GetIsAttacking(them) && !them.GetIsAttacking(me))
                    return;
                tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_WarsTooltip_WarWithRaceLine"), me.TypeData.Name, them.TypeData.Name));
            });

            // An internal war adds its own line after the list of wars with other races.
            if (me.CurrentState == RaceStatus.InternalWar)
                tooltipBuffer.Add("\n").Add(string.Format(Language.Current.GetValue("RacePowerGrid_WarsTooltip_InternalWarLine"), me.TypeData.Name));

            if (tooltipBuffer.GetLength() > 0)
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
        };

        // The tech column is left blank at zero, unlike the player row, which shows 0.
        cell = row.AddCell((me.GetNumberOfResearchedTechs() == 0 ? "" : me.GetNumberOfResearchedTechs().ToString()), BitmapFontType.ZektonWhiteBold, 13f);//techs - only shows if not zero

        // Unlike the player row, this passes the race's own type, so racial bonuses are included.
        // The parts string is captured right after the call.
        float scienceMult = World.Instance.GetScienceMultiplier(me.ResearchedTechs, me.TypeData.Type, true);
        string techString = World.Instance.ScienceMultiplierParts;
        cell = row.AddCell(scienceMult.ToString("#,##0.0"), BitmapFontType.ZektonWhiteBold, 13f);//science
        cell.MouseoverDelegate = delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacePowerGrid_ScienceTooltip") + "\n" + techString, TooltipLinePriorityType.Normal);
        };

        float manufacturingMult = World.Instance.GetManufacturingMultiplier(me.ResearchedTechs, me.TypeData.Type, true);
        string manufactString = World.Instance.ManufacturingMultiplierParts;
        cell = row.AddCell(manufacturingMult.ToString("#,##0.0"), BitmapFontType.ZektonWhiteBold, 13f);//maufacturing
        cell.MouseoverDelegate = delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacePowerGrid_ManufacturingTooltip") + "\n" + manufactString, TooltipLinePriorityType.Normal);
        };

        // Recalculates before reading the parts string and the normal and pirate auto-resolve
        // multipliers used below.
        me.RecalculateHullAndShieldMultipliers(true);
        string shipMultString = me.HullAndShieldMultiplierParts;
        cell = row.AddCell(me.GetShipAutoResolveMultiplier(ShipGroup.Normal).ToString("0.00"), BitmapFontType.ZektonWhiteBold, 13f);//ship mult
        cell.MouseoverDelegate = delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacePowerGrid_ShipMultTooltip") + "\n" + shipMultString, TooltipLinePriorityType.Normal);
        };

        // Starts from the same hull and shield breakdown, then adds a line with the world pirate
        // ship power growth and the difficulty's monthly minimum and maximum pirate power.
        string pirateMultString = me.HullAndShieldMultiplierParts;//This one needs the "world pirate multiplier" on top of the race one
        pirateMultString = pirateMultString + "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_PirateGrowth"), World.Instance.PirateShipPowerGrowth.ToString("#,##0.##"), World.Instance.DifficultyStrategic.MonthlyPiratePowerMin.ToString("#,##0.####"), World.Instance.DifficultyStrategic.MonthlyPiratePowerMax.ToString("#,##0.####"));

        // Non-piratical races get a blank cell with no tooltip. All others show the pirate-group
        // multiplier to two decimals.
        if (me.TypeData.IsNotPiratical)
            cell = row.AddCell("", BitmapFontType.ZektonWhiteBold, 13f);//ship PIRATE mult - not actually piratical for these owners
        else
        {
            cell = row.AddCell(me.GetShipAutoResolveMultiplier(ShipGroup.Pirate).ToString("0.00"), BitmapFontType.ZektonWhiteBold, 13f);//ship PIRATE mult
            cell.MouseoverDelegate = delegate ()
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RacePowerGrid_ShipPirateMultTooltip") + "\n" + pirateMultString, TooltipLinePriorityType.Normal);
            };
        }
    }

    public void Close()
    {
        // Only hides the window. The rows stay as they are until the next PopulateData.
        ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Cancel closes the window and returns true; every other key returns false.
        if (Bind == KeyBind.Cancel) 
        {
            Close();
            return true;
        }
        return false;
    }

    public void HandleNotificationOfChangesFromAbilityProcessing()
    {
        // Rebuilds all rows at once, whether or not the window is currently shown.
        PopulateData();
    }

    /// <summary>
    /// Drawn outside the GUI grid: the header title, the backdrop image, the close button with
    /// click-outside handling, and the footnote. All use screen-unit offsets scaled from the fixed
    /// reference layouts.
    /// </summary>
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // The point (512, 5) in the 1024x720 inner layout is the horizontal centre at the top; the
        // title is centre-anchored there.
        ZenmevelPoint middle = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);//draws header from top of window, pixel distance from left, top
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Header_RacialPowerGrid"), middle.X, middle.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);

        // Loaded once at width 1920, compressed and with clamped wrapping, then cached in the
        // field.
        if(imgRacialPowerGridMiddleGround == null)
            imgRacialPowerGridMiddleGround = Game.Instance.LoadImage("Misc/ExtraGUIParts/RacialPowerGrid", 1920, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
        // The backdrop is placed from the 1920x1080 outer layout at its origin, rather than the
        // inner layout used for the other parts.
        ZenmevelPoint edge = Game.Instance.GetOffsetBasedOn1920x1080Display_Outer(0, 0);//the image is larger than the norm, and must be placed distinctly from normal
        // Alpha is 0.5 plus half of Game.BackgroundAlpha. A BackgroundAlpha of 0 gives 0.5 and 1
        // gives 1.0, so the backdrop is always at least half opaque.
        R.DrawImage(imgRacialPowerGridMiddleGround,
            edge.X, edge.Y,//draws from over here
            ColorMath.FromAlphaAndColor(ColorMath.White, 0.5f + Game.BackgroundAlpha / 2f), ShaderType.Normal,
            0f, 0f,//offsets
            DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);

        // The close button sits at (977, -1) in the 1024x720 inner layout, near the top right
        // corner.
        ZenmevelPoint searchCorner = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);//draws adds the close button
        // Registers the close button with two handlers: the first for input on the button itself,
        // the second for clicks elsewhere. Both always return true.
        Game.Instance.EnableStandardCloseButton(R,
            searchCorner.X, searchCorner.Y,
            delegate (ZenmevelMouseInput input)
            {
                // Sets the button image to the close button image on each input passed to this
                // handler.
                Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
                // Only the first unhandled left mouse-down event closes the window, so a held
                // button does not trigger again.
                if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                {//if hit the exit button
                    Close();
                    return true;
                }
                return true;
            },
            delegate (ZenmevelMouseInput input)
            {
                if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                {//if hit anything other than the close button
                    // Measures the horizontal distance of the click from the screen centre, using
                    // integer division of the width. Example: on a 1920-wide screen, a click at x
                    // = 300 is 660 from the centre, which is more than 512, so the window closes.
                    int rightSide = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);//you have the mouse position, so you need the window locations and you can test for this
                    if (rightSide > 512)
                    {
                        Close();
                        return true;
                    }
                    // Same test vertically against half of 720. A click more than 360 from the
                    // centre closes the window.
                    int upSide = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                    if (upSide > 360)
                    {
                        Close();
                        return true;
                    }
                }
                // Clicks inside the 1024x720 centre area are reported as handled without closing
                // the window.
                return true;
            });

        // The footnote is centred at (512, 690) in the inner layout, just above the bottom edge.
        ZenmevelPoint bottom = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 690);//Footnote for the bottom of the window
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Note_RacialPowerGrid"), bottom.X, bottom.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.ZektonWhiteBold, 13f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
    }
}
