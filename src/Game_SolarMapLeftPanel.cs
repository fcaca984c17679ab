/*
 * Draws the solar map's left info panel each frame: a large background, one or two tab headers,
 * and the contents of whichever panel the caller passes in PanelToDraw. Clicking a tab only stores
 * the choice in CurrentSolarMapInfoPanel_IfNotWideEnough; this method reads nothing but its
 * PanelToDraw argument, so the new tab appears once a caller passes that value. The basic panel
 * draws a calendar bar, a popup text block counting races by alliance for the current game mode,
 * and two rows of window buttons. The detailed panel draws buttons for inventory, flagship, graphs
 * and several toggles that flip flags on Instance or World. Nearly every button handler follows
 * one pattern: mark its image for highlighting on any event, return early unless this is the first
 * unhandled left mouse down, then act and return true. GetFlagshipString separately formats the
 * home fleet's remaining hull as a percentage.
 */
using UnityEngine;
using System.Linq;
using System;

	public partial class Game
	{
		/// <summary>
		/// Lays everything out at fixed pixel offsets from leftFrameBarX and leftFrameBarY; the ref
		/// parameters are only read here, never reassigned. DrawBasicTab and DrawDetailedTab
		/// control which tab headers appear, while PanelToDraw alone decides which content is
		/// drawn, so a caller may show content whose tab header is hidden.
		/// </summary>
		private void DrawLeftPanel( UnityRenderer R, ref int leftFrameBarX, ref int leftFrameBarY, SolarMapInfoPanel PanelToDraw, bool DrawBasicTab, bool DrawDetailedTab )
        {
            R.DrawImage( Game.imgPanelLarge, leftFrameBarX, leftFrameBarY, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted );
            // The blocking zone lasts a single frame, so it must be re-added on every frame the
            // panel is visible, or clicks would fall through the 432 by 427 area to the map
            // beneath.
            AddMouseBlockingZone_ThisFrameOnly( leftFrameBarX, leftFrameBarY, 432, 427 );
            // Horizontal shift for the detailed tab's label; it stays 0 unless the basic tab is
            // drawn.
            int TabMod = 0;

            #region Basic Info Tab
            if ( DrawBasicTab )
            {
                // The active tab's label is full white and the inactive one half transparent; the
                // button image below uses a quarter-alpha tint when inactive.
                R.DrawSpriteText( Language.Current.GetValue( "Tab_BasicInfo" ), leftFrameBarX + 13, leftFrameBarY - 5, 10f, PanelToDraw == SolarMapInfoPanel.BasicInfo ? ColorMath.White : ColorMath.WhiteHalfA, BitmapFontType.UnispaceTabHeader, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted );
                Helper_AddNonSystemButton( R, leftFrameBarX - 15, leftFrameBarY - 2, 47, 0, 102, 18, imgTab1, PanelToDraw == SolarMapInfoPanel.BasicInfo ? ColorMath.White : ColorMath.WhiteQuarterA, delegate( ZenmevelMouseInput input )
                {
                    // Runs on every event routed to the button, including plain hover, so the
                    // inactive tab is highlighted while the pointer is over it; the already active
                    // tab is never highlighted.
                    if ( PanelToDraw != SolarMapInfoPanel.BasicInfo ) Instance.ButtonImageToDrawTwice = imgTab1;
                    // Only the first unhandled left mouse down switches tabs; every other event
                    // still returns true.
                    if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                        return true;
                    CurrentSolarMapInfoPanel_IfNotWideEnough = SolarMapInfoPanel.BasicInfo;

                    return true;
                }, DrawLayer.GUI_ButtonsUnsorted );

                // When the basic tab is drawn, this shifts the detailed tab's label right by
                // 100 pixels. When it is absent, TabMod stays 0 and the detailed label
                // takes the first tab slot.
                TabMod = 100;
            }
            #endregion

            #region Detailed Info Tab
            if ( DrawDetailedTab )
            {
                GameImage DetailImageStartClosed = imgTab2;

                // With both tabs drawn, the detailed button starts 85 px right of the basic one
                // and is 133 px wide, so its left edge is at leftFrameBarX + 70.
                int DetailImageWidth = 133;
                int DetailImageOffset = 85;

                // Alone, the detailed tab takes the basic tab's geometry: width 102 and no offset,
                // placing its button at leftFrameBarX - 15 and its label at leftFrameBarX + 13.
                if ( !DrawBasicTab )
                {
                    DetailImageWidth = 102;
                    DetailImageOffset = 0;
                }

                R.DrawSpriteText( Language.Current.GetValue( "Tab_DetailedIntel" ), leftFrameBarX + 13 + TabMod, leftFrameBarY - 5, 10f, PanelToDraw == SolarMapInfoPanel.DetailedIntel ? ColorMath.White : ColorMath.WhiteHalfA, BitmapFontType.UnispaceTabHeader, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted );
                Helper_AddNonSystemButton( R, leftFrameBarX - 15 + DetailImageOffset, leftFrameBarY - 2, 47, 0, DetailImageWidth, 18, DetailImageStartClosed, PanelToDraw == SolarMapInfoPanel.DetailedIntel ? ColorMath.White : ColorMath.WhiteQuarterA, delegate( ZenmevelMouseInput input )
                {
                    // The image local is captured by the closure, so the highlight names the same
                    // image the button was drawn with.
                    if ( PanelToDraw != SolarMapInfoPanel.DetailedIntel ) Instance.ButtonImageToDrawTwice = DetailImageStartClosed;
                    if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                        return true;
                    CurrentSolarMapInfoPanel_IfNotWideEnough = SolarMapInfoPanel.DetailedIntel;
                    return true;
                }, DrawLayer.GUI_ButtonsUnsorted );
            }
            #endregion
            
            switch ( PanelToDraw )
            {
                case SolarMapInfoPanel.BasicInfo:
                    #region Derp
                    // Button grid origin for this panel: columns are 130 px apart for 126 px wide
                    // buttons, and rows are 34 px apart for 32 px tall buttons.
                    int baseX = leftFrameBarX - 36;
                    int iconY = leftFrameBarY + 3;
                    int iconX = baseX;
                    int popupX = leftFrameBarX;
                    int popupY = leftFrameBarY + 18;

                    // The month string serves both as the date text and as the key for picking the
                    // calendar artwork below.
                    string monthToDraw = Configuration.GetStringForSolarMonths( World.Instance.SolarMonths );
                    string drawnDate = string.Format( Language.Current.GetValue( "SolarDate" ), monthToDraw );

                    // Clamped to 1 so the red progress bar, drawn 387 px times this fraction,
                    // never grows past the bar's track; at 0.5 it is 193.5 px wide, and at 0 or
                    // below it is not drawn.
                    float timeThroughCurrentYear = Configuration.GetPercentThroughTheYear( World.Instance.SolarMonths );
                    if ( timeThroughCurrentYear > 1f ) timeThroughCurrentYear = 1f;

                    GameImage drawnIcon = null;
                    GameImage drawnBackground = null;

                    // The first month name found as a substring wins, in this fixed order;
                    // Contains is case-sensitive, and if no name matches, both images stay null.
                    if (monthToDraw.Contains("Helia"))
                    {
                        drawnIcon = imgCalendar_HeliaIcon;
                        drawnBackground = imgCalendar_HeliaBackground;
                    }
                    else if (monthToDraw.Contains("Proto"))
                    {
                        drawnIcon = imgCalendar_ProtoIcon;
                        drawnBackground = imgCalendar_ProtoBackground;
                    }
                    else if (monthToDraw.Contains("Pyran"))
                    {
                        drawnIcon = imgCalendar_PyranIcon;
                        drawnBackground = imgCalendar_PyranBackground;
                    }
                    else if (monthToDraw.Contains("Thermo"))
                    {
                        drawnIcon = imgCalendar_ThermoIcon;
                        drawnBackground = imgCalendar_ThermoBackground;
                    }
                    else if (monthToDraw.Contains("Ultra"))
                    {
                        drawnIcon = imgCalendar_UltraIcon;
                        drawnBackground = imgCalendar_UltraBackground;
                    }

                    int calendarY = leftFrameBarY + 10;
                    int calendarX = leftFrameBarX + 25;

                    //date bar
                    R.DrawImage(drawnBackground, calendarX, calendarY, DrawFrom.UpperLeftScreen, DrawLayer.GUI_ButtonsUnsorted);
                    // The faceplate is drawn over the season background on the same layer, and the
                    // season icon sits at its right end, 353 px in.
                    R.DrawImage(imgCalendar_BarFaceplate, calendarX, calendarY, DrawFrom.UpperLeftScreen, DrawLayer.GUI_ButtonsUnsorted);
                    R.DrawImage(drawnIcon, calendarX + 353, calendarY + 9, DrawFrom.UpperLeftScreen, DrawLayer.GUI_ButtonsUnsorted);

                    //red bar
                    if (timeThroughCurrentYear > 0.0f)
                        R.DrawImage(imgCalendar_BarLine, calendarX + 2, calendarY + 13, ColorMath.White, ShaderType.Normal, 0.0f, 0.0f, false, false, 0.0f, 0.0f, 387f * timeThroughCurrentYear, 8f, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.GUI_ButtonsUnsorted);

                    //date
                    R.DrawSpriteText(drawnDate, calendarX + 154, calendarY + 23, 11f, ColorMath.White, BitmapFontType.ZektonWhiteBoldForParagraphs, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);
                    R.DrawSpriteText(drawnDate, calendarX + 154, calendarY + 23, 11f, ColorMath.White, BitmapFontType.ZektonWhiteBoldForParagraphs, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);

                    //Number of Federation races
                    int numberPlayerRaces = 0;
                    //Total number of player races
                    int totalNumberPlayerRaces = 0;
                    //Number of player races who are spacefaring
                    int numberSpaceFaringRaces = 0;
                    //Number of non Federation spacefaring races
                    int numberSpacefaringNonFederationRaces = 0;
                    //Number of planets held by the invaded race
                    int numberInvadedNonFederationRaces = 0;

                    // Tallies living races for the status line. Dead and betrayal-controlled races
                    // are skipped; an Obscura-invaded race contributes only its planet count,
                    // which is assigned rather than added, so with several such races the last one
                    // counted wins. Every other race adds one to the total, one to the spacefaring
                    // count if spacefaring, and one to either the Federation count or, for any
                    // alliance other than None, the non-Federation count. Example: five plain
                    // races, three spacefaring, two in the Federation, one in another alliance and
                    // two in none give 5, 3, 2 and 1.
                    for ( int i = 0; i < World.Instance.Races.Count; i++ )
                    {
                        RaceState race = World.Instance.Races[ i ];
                        if ( !race.GetIsStillAlive( true ) )
                            continue;
                        else if (race.IsBetrayalControlledRace)
                            continue;
                        else if (race.IsObscuraInvadedRace)
                            numberInvadedNonFederationRaces = race.GetNumberOfOwnedPlanets(false);

                        else
                        {
                            totalNumberPlayerRaces++;
                            if (race.IsSpacefaring)
                                numberSpaceFaringRaces++;
                            
                            if (race.CurrentAlliance == AllianceType.Federation)
                                numberPlayerRaces++;
                            else if (race.CurrentAlliance != AllianceType.None)
                                numberSpacefaringNonFederationRaces++;
                        }
                    }

                    // The popup text opens with a newline, and every later entry starts on its own
                    // line; the bracketed hex codes switch the text colour to grey for the pirate
                    // label and back to white for its value.
                    ZenmevelCharacterBuffer extraPopupText = new ZenmevelCharacterBuffer();
                    extraPopupText.Add( "\n" );
                    // The "#,##0" format groups thousands, so 1234567 credits show as 1,234,567,
                    // with separators that depend on the current culture.
                    extraPopupText.Add( string.Format( Language.Current.GetValue( "Credit" ), World.Instance.Credit.ToString( "#,##0" ) ) );

                    extraPopupText.Add("\n");
                    extraPopupText.Add("[#999999]");
                    // The pirate label key depends on whether a pirate empire exists, but the
                    // number that follows is always the count of pirate bases.
                    extraPopupText.Add(Language.Current.GetValue(World.Instance.PirateEmpireExists ? "PirateBasePrefix_Empire" : "PirateBasePrefix_Normal"));
                    extraPopupText.Add( ": [#ffffff]" );
                    extraPopupText.Add( World.Instance.PirateBases.Count.ToString() );

                    extraPopupText.Add( "\n" );
                    // Each mode's format string receives a different subset of the tallies, in the
                    // order listed; a mode not named here adds nothing after the newline.
                    switch ( World.Instance.GameMode )
                    {
                        case GameModeType.Standard:
                            extraPopupText.Add( string.Format( Language.Current.GetValue( "RaceStatusText_Standard" ), numberSpaceFaringRaces, numberPlayerRaces, numberSpacefaringNonFederationRaces, totalNumberPlayerRaces ) );
                            break;
                        case GameModeType.Betrayal_EXP1:
                            extraPopupText.Add( string.Format( Language.Current.GetValue( "RaceStatusText_Betrayal" ), numberSpaceFaringRaces, totalNumberPlayerRaces ) );
                            break;
                        case GameModeType.Invasion_EXP1:
                            extraPopupText.Add( string.Format( Language.Current.GetValue( "RaceStatusText_Invasion" ), totalNumberPlayerRaces, numberInvadedNonFederationRaces ) );
                            break;
                        case GameModeType.TechRace_EXP2:
                            // Looks for the living race with the fewest technologies still missing
                            // (needed minus known). The starting values 0 and 100000 let the first
                            // race with fewer than 100000 missing take the lead, and the strict
                            // less-than keeps the earlier race on ties. Example: race A needs 40
                            // and knows 30 (10 missing), race B needs 50 and knows 45 (5 missing),
                            // so B is reported. If no race qualifies, winningRace remains None.
                            int bestTechKnownCount = 0;
                            int bestTechNeededCount = 100000;

                            RaceType winningRace = RaceType.None;


                            int techKnownCount = 0;
                            int techNeededCount = 0;
                            for (int i = 0; i < World.Instance.Races.Count; i++)
                            {
                                RaceState race = World.Instance.Races[i];
                                if (!race.GetIsStillAlive(true))
                                    continue;
                                techKnownCount = race.GetTechnologyKnownCount_ForTechRace_EXP2();
                                techNeededCount = race.GetTechnologyNeededCount_ForTechRace_EXP2();

                                if (techNeededCount - techKnownCount < bestTechNeededCount - bestTechKnownCount)
                                {
                                    //thats the value we want
                                    //set it as the best progress so far
                                    winningRace = race.TypeData.Type;
                                    bestTechKnownCount = techKnownCount;
                                    bestTechNeededCount = techNeededCount;
                                }
                            }

                            // The first two arguments come from RaceType.None's own state; the
                            // third joins the leader's colour hex directly onto its plural name,
                            // followed by the leader's known and needed counts.
                            extraPopupText.Add(string.Format(Language.Current.GetValue("RaceStatusText_TechRace"),
                                RaceType.None.GetData().State.GetTechnologyKnownCount_ForTechRace_EXP2(), RaceType.None.GetData().State.GetTechnologyNeededCount_ForTechRace_EXP2(),
                                winningRace.GetData().ColorHex + winningRace.GetData().NamePlural, bestTechKnownCount, bestTechNeededCount));
                            break;
                    }
                    // The whole buffer is drawn as one multi-line string, so the line order set
                    // above is the order on screen.
                    R.DrawSpriteText( extraPopupText.ToString(), leftFrameBarX + 32, leftFrameBarY + 14, 11f, ColorMath.White, BitmapFontType.ZektonWhiteBoldForParagraphs, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted );

                    iconX = baseX;
                    // Skips two 34 px rows, leaving room for the date and status text above the
                    // first button row.
                    iconY += 34 + 34; //moved down
                    // The toolbar handlers anchor their tooltips where the solar map anchors its own.
                    ToolbarButtonHandlers toolbarHandlers = new ToolbarButtonHandlers();
                    toolbarHandlers.tooltipX = SolarMapTooltipX;
                    toolbarHandlers.tooltipY = SolarMapTooltipY;
                    // The logbook and adviser clicks go to the shared toolbar handler methods
                    // instead of inline delegates, so they use the tooltip position copied just
                    // above.
                    Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonLogbook, ColorMath.White, toolbarHandlers.HandleLogbookButton, DrawLayer.GUI_ButtonsUnsorted );
                    iconX += 130;
                    Helper_AddNonSystemButton(R, iconX, iconY, 64, 17, 126, 32, imgButtonAdviser, ColorMath.White, toolbarHandlers.HandleAdviserButton, DrawLayer.GUI_ButtonsUnsorted );
                    
                    iconX += 130;
                    
                    // The third slot of this row holds one button at most. Observer mode always
                    // gets the observe button. Modes other than Betrayal, Invasion and TechRace
                    // get the Federation button, but only when the alliance mechanic is enabled.
                    // Otherwise, Invasion gets the Obscura image, TechRace gets its window, and
                    // the final branch can only be reached in Betrayal, where it shows armada
                    // management.
                    if ( World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) )
                    {
                        Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonObserveRaceActs, ColorMath.White, delegate( ZenmevelMouseInput input )
                        {
                            // Unlike the tab buttons, this highlight is set on every event,
                            // whatever panel is active.
                            Instance.ButtonImageToDrawTwice = imgButtonObserveRaceActs;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                return true;
                            //show window here
                            CurrentActivityWindow.Instance.Show();
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                        
                    }
                    else if ( World.Instance.GameMode != GameModeType.Betrayal_EXP1 && World.Instance.GameMode != GameModeType.Invasion_EXP1 && World.Instance.GameMode != GameModeType.TechRace_EXP2 )
                    {
                        if ( GameMechanicType.AlliancesIncludingFederation.GetData().GetIsEnabled() )
                        {
                            Helper_AddNonSystemButton(R, iconX, iconY, 64, 17, 126, 32, imgButtonFederation, ColorMath.White, toolbarHandlers.HandleFederationButton, DrawLayer.GUI_ButtonsUnsorted );
                        }
                    }
                    else
                    {
                        if ( World.Instance.GameMode == GameModeType.Invasion_EXP1 )
                        {
                            Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgObscura, ColorMath.White, delegate( ZenmevelMouseInput input )
                            {
                                return true;
                            }, DrawLayer.GUI_ButtonsUnsorted );
                        }
                        else if ( World.Instance.GameMode == GameModeType.TechRace_EXP2 )
                        {
                            Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgTechRace, ColorMath.White, delegate( ZenmevelMouseInput input )
                            {
                                Instance.ButtonImageToDrawTwice = imgTechRace;
                                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                    return true;
                                CurrentTechRaceWindow_EXP2.Instance.Show();
                                return true;
                            }, DrawLayer.GUI_ButtonsUnsorted );
                        }
                        else
                        {
                            Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonArmadaManagement, ColorMath.White, delegate( ZenmevelMouseInput input )
                            {
                                Instance.ButtonImageToDrawTwice = imgButtonArmadaManagement;
                                // Sets the hover tooltip on every event, before the click check,
                                // so the text shows while the pointer rests on the button.
                                Instance.SolarMapTooltipTextForStandardAnchoring = Language.Current.GetValue( "ArmadaManagementButtonTooltip" );
                                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                    return true;
                                ArmadaManagementWindow.Instance.Show();
                                return true;
                            }, DrawLayer.GUI_ButtonsUnsorted );
                        }
                    }
                    // Second button row, starting again at the left column.
                    iconX = baseX;
                    iconY += 34; //moved down
                    Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonRacialPowerGrid, ColorMath.White, delegate( ZenmevelMouseInput input )
                    {
                        Instance.ButtonImageToDrawTwice = imgButtonRacialPowerGrid;
                        Instance.SolarMapTooltipTextForStandardAnchoring = Language.Current.GetValue( "RacialPowerGridTooltip" );
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                            return true;
                        RacialPowerGridWindow.Instance.Show();
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );
                    
                    iconX += 130;
                    Helper_AddNonSystemButton(R, iconX, iconY, 64, 17, 126, 32, imgButtonRaceRelations, ColorMath.White, delegate( ZenmevelMouseInput input )
                    {
                        Instance.ButtonImageToDrawTwice = imgButtonRaceRelations;
                        Instance.SolarMapTooltipTextForStandardAnchoring = Language.Current.GetValue( "RaceRelationsTooltip" );
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                            return true;
                        RaceRelationsWindow.Instance.Show();
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );

                    iconX += 130;
                    // When the technology tree mechanic is off, the third slot of this row stays
                    // empty rather than the other buttons shifting over.
                    if ( GameMechanicType.TechnologyTree.GetData().GetIsEnabled() )
                    {
                        Helper_AddNonSystemButton(R, iconX, iconY, 64, 17, 126, 32, imgButtonTechProgress, ColorMath.White, delegate( ZenmevelMouseInput input )
                        {
                            Instance.ButtonImageToDrawTwice = imgButtonTechProgress;
                            Instance.SolarMapTooltipTextForStandardAnchoring = Language.Current.GetValue( "TechnologyGridTooltip" );
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                return true;
                            TechnologyWindow.Instance.Show();
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    break;
                    #endregion
                
                case SolarMapInfoPanel.DetailedIntel:
                    #region Base Info Tab
                    // These are assignments, not declarations: C# switch sections share one scope,
                    // so the locals declared under BasicInfo are reused here with the same
                    // starting values.
                    baseX = leftFrameBarX - 36;
                    iconY = leftFrameBarY + 3;
                    iconX = baseX;
                    popupX = leftFrameBarX;
                    popupY = leftFrameBarY + 18;
                    Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonInventory, ColorMath.White, delegate( ZenmevelMouseInput input )
                    {
                        Instance.ButtonImageToDrawTwice = imgButtonInventory;
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                            return true;
                        //show window here
                        InventoryWindow.Instance.Show();
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );
                    
                    iconX += 130;
                    // Flagship customization is hidden in observer mode as well as when its
                    // mechanic is disabled, leaving the second slot empty.
                    if ( GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().GetIsEnabled() && !World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) )
                    {
                        Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonCustomizeFlagship, ColorMath.White, delegate( ZenmevelMouseInput input )
                        {
                            Instance.ButtonImageToDrawTwice = imgButtonCustomizeFlagship;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                return true;
                            //show window here
                            FlagshipCustomizationWindow.Instance.Show();
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    iconX += 130;
                    
                    // The next row starts again at the left column, whatever was drawn in the row
                    // above.
                    iconX = baseX;
                    iconY += 34;
                    
                    // The graph buttons are drawn only when the graphs mechanic is on; the planet
                    // health graph also needs the RCI data mechanic.
                    bool graphsGameMech = GameMechanicType.Graphs.GetData().GetIsEnabled();
                    if ( graphsGameMech )
                    {
                        Helper_AddNonSystemButton(R, iconX, iconY, 64, 17, 126, 32, imgButtonArmadaGraphs, ColorMath.White, delegate( ZenmevelMouseInput input )
                        {
                            Instance.ButtonImageToDrawTwice = imgButtonArmadaGraphs;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                return true;
                            FleetGraphWindow.Instance.Show();
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                        iconX += 130;
                        Helper_AddNonSystemButton(R, iconX, iconY, 64, 17, 126, 32, imgButtonPopulationGraphs, ColorMath.White, delegate( ZenmevelMouseInput input )
                        {
                            Instance.ButtonImageToDrawTwice = imgButtonPopulationGraphs;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                return true;
                            PopulationGraphWindow.Instance.Show();
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                        iconX += 130;
                        if ( graphsGameMech && GameMechanicType.RCIData.GetData().GetIsEnabled() )
                        {
                            Helper_AddNonSystemButton(R, iconX, iconY, 64, 17, 126, 32, imgButtonPlanetHealthGraphs, ColorMath.White, delegate( ZenmevelMouseInput input )
                            {
                                Instance.ButtonImageToDrawTwice = imgButtonPlanetHealthGraphs;
                                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                    return true;
                                // Opened with a null argument, unlike the other windows here,
                                // which take no argument.
                                PlanetaryHealthGraphWindow.Instance.Show( null );
                                return true;
                            }, DrawLayer.GUI_ButtonsUnsorted );
                        }
                    }
                    
                    iconX = baseX;
                    iconY = iconY + 34;
                    // The image is chosen from the flag's current value, so the button shows the
                    // action a click will perform; after a click flips the flag, the next frame
                    // draws the opposite image.
                    GameImage imgButtonTogglePlanetOverlay = Instance.DisplayingExtraSolarMapData ? Game.imgButtonDisablePlanetOverlays : Game.imgButtonEnablePlanetOverlays;
                    Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonTogglePlanetOverlay, ColorMath.White, delegate( ZenmevelMouseInput input )
                    {
                        Instance.ButtonImageToDrawTwice = imgButtonTogglePlanetOverlay;
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                            return true;
                        // Flips a flag held on Instance, not on World, so this setting lives with
                        // the game object rather than the world state that the other toggles here
                        // change.
                        Instance.DisplayingExtraSolarMapData = !Instance.DisplayingExtraSolarMapData;
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );
                    iconX += 130;
                    if ( GameMechanicType.DetailedPlanetStats.GetData().GetIsEnabled() )
                    {
                        // The sidebar toggle shares World.Instance.CurrentOverlay with other
                        // overlays: a click while any other overlay is active replaces it with
                        // AdvancedNodeDetails, and a click while AdvancedNodeDetails is active
                        // sets the overlay to None.
                        GameImage imgButtonTogglePlanetSidebar = World.Instance.CurrentOverlay == OverlayType.AdvancedNodeDetails ? Game.imgButtonDisablePlanetSidebar : Game.imgButtonEnablePlanetSidebar;
                        Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonTogglePlanetSidebar, ColorMath.White, delegate( ZenmevelMouseInput input )
                        {
                            Instance.ButtonImageToDrawTwice = imgButtonTogglePlanetSidebar;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                return true;
                            if ( World.Instance.CurrentOverlay == OverlayType.AdvancedNodeDetails ) World.Instance.CurrentOverlay = OverlayType.None;
                            else World.Instance.CurrentOverlay = OverlayType.AdvancedNodeDetails;
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    
                    iconX += 130;
                    // Same pattern as the overlay toggle: the image reflects the current hover
                    // flag, and a click inverts it on World.Instance.
                    GameImage imgButtonToggleArmada = World.Instance.AllowHoveringOverArmadas ? Game.imgButtonDisableArmada : Game.imgButtonEnableArmada;
                    Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonToggleArmada, ColorMath.White, delegate( ZenmevelMouseInput input )
                    {
                        Instance.ButtonImageToDrawTwice = imgButtonToggleArmada;
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                            return true;
                        World.Instance.AllowHoveringOverArmadas = !World.Instance.AllowHoveringOverArmadas;
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );
                    
                    iconX = baseX;
                    iconY = iconY + 34;
                    // In observer mode, click-to-attack is forced off on every frame this panel is
                    // drawn, and no button is offered that could turn it back on.
                    if ( World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) ) World.Instance.AllowClickToAttackArmadas = false;
                    else
                    {
                        // Only reached outside observer mode, so this toggle is the only place in
                        // the panel where the player can turn click-to-attack on or off.
                        GameImage imgButtonToggleClickToAttack = World.Instance.AllowClickToAttackArmadas ? Game.imgButtonDisableClickToAttack : Game.imgButtonEnableClickToAttack;
                        Helper_AddNonSystemButton( R, iconX, iconY, 64, 17, 126, 32, imgButtonToggleClickToAttack, ColorMath.White, delegate( ZenmevelMouseInput input )
                                                  {
                                                      Instance.ButtonImageToDrawTwice = imgButtonToggleClickToAttack;
                                                      if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                                                          return true;
                                                      World.Instance.AllowClickToAttackArmadas = !World.Instance.AllowClickToAttackArmadas;
                                                      return true;
                                                  }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// Returns an empty string when there is no home fleet or it has no design. Otherwise the
        /// remaining hull is the maximum minus LostHullHealth, shown as a whole-number percentage:
        /// a maximum of 200 with 50 lost gives 150 * 100 / 200 = 75, formatted as "75" through the
        /// localized line.
        /// </summary>
        private static string GetFlagshipString()
        {
            if ( World.Instance.HomeFleet == null || World.Instance.HomeFleet.Design == null ) return "";
            int maxHealth = World.Instance.HomeFleet.Design.GetMaxHullStrength( null, PilotType.None );
            int currentHealth = maxHealth - World.Instance.HomeFleet.LostHullHealth;
            // Multiplying by the float 100f makes the division floating point; integer division
            // would drop the fraction before the percentage is rounded by the "0" format.
            float percent = (currentHealth * 100f / maxHealth);
            string toReturn = string.Format( Language.Current.GetValue( "SolarFlagshipLine" ), percent.ToString( "0" ) );
            return toReturn;
        }
	}
