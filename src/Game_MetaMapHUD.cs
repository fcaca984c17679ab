    public partial class Game {

         /// <summary>
         /// Draws the metamap HUD for one frame: portrait and frames, one or two info panels, a
         /// docked-node panel with its buttons, then the menu, pause and speed buttons, dispatch
         /// readouts and the notifications button. Button delegates are registered as the HUD is
         /// drawn, so the buttons exist only in frames where this method runs and their conditions
         /// hold.
         /// </summary>
         public void RenderMetamapHUD( UnityRenderer R ) {
            // A null result means the home fleet is not docked; every docked-only element below
            // keys off this one value.
            MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(false, false);

            int x = 0;
            // Anchors the HUD to the bottom edge: the left frame's top sits its own sprite height
            // plus 2 pixels above the screen bottom.
            int y = Game.Instance.ActualHeight - imgLeftFrame.SpriteHeight - 2;
            // Mouse blocking is registered for this frame only, so it has to be added again on
            // every call.
            this.AddMouseBlockingZone_ThisFrameOnly(x, y + 24, 182, 208);

         
            // Portrait priority is the planet type's small portrait, then the node type's, and the
            // empty-space portrait when not docked or when neither has an image.
            GameImage portrait = Game.emptySpacePortrait;
            if (dockedNode != null) {
                if (dockedNode.PlanetTypeData != null && dockedNode.PlanetTypeData.SmallPortraitImage != null) portrait = dockedNode.PlanetTypeData.SmallPortraitImage;
                else if (dockedNode.TypeData != null && dockedNode.TypeData.SmallPortraitImage != null) portrait = dockedNode.TypeData.SmallPortraitImage;
            }

            // The portrait is placed 30 pixels below the frame's top, and both share the same GUI
            // layer.
            R.DrawImage(portrait, x, y + 30, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);
            R.DrawImage(imgLeftFrame, x, y, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);


            // 178 is the same step the docked panel adds at the end of the docked block when there
            // is no double button, so the right frame moves from x 559 to 737 when docked.
            int extraWidth = 0;
            if (dockedNode != null)
                extraWidth += 178;

            R.DrawImage(imgRightFrame, x + 0 + 559 + extraWidth, y - 20, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);

        

            // On a 1080-pixel-high screen the panels start at y 887 (1080 - 161 - 32), and the
            // tooltip anchor lands 18 lower at 905.
            int infoCollumn1X = 183;
            int infoCollumn1Y = Game.Instance.ActualHeight - 161 - 32;
            bool showExtra = true;
            SolarMapTooltipX = infoCollumn1X;
            SolarMapTooltipY = infoCollumn1Y + 18;
            // Uses the same condition that adds the speed buttons to the menu row further down; in
            // those modes the tooltip anchor moves from x 183 to 297.
            if (World.Instance.PlayerIsInDispatch || World.Instance.EnabledConducts.Contains(ConductType.ObserverMode)) {
                SolarMapTooltipX += 114;
            }

            const int PanelWidth = 432;
            // The fixed part is 183 + 90 + 432 + 294 = 999, so two panels need an ActualWidth of
            // at least 1431. At 1920 wide totalWidth is 921 and both panels show; at 1280 it is
            // 281 and only one shows.
            int totalWidth = Game.Instance.ActualWidth - infoCollumn1X - 90 - PanelWidth - 294;
            bool canShowRightPanel = totalWidth >= PanelWidth;
            if (canShowRightPanel) {
                // The X and Y are passed by reference, so DrawLeftPanel can move them. After each
                // call the column X moves one panel width right, ready for the next element.
                DrawLeftPanel(R, ref infoCollumn1X, ref infoCollumn1Y, SolarMapInfoPanel.BasicInfo, true, false);
                infoCollumn1X += PanelWidth;
                DrawLeftPanel(R, ref infoCollumn1X, ref infoCollumn1Y, SolarMapInfoPanel.DetailedIntel, false, true);
                infoCollumn1X += PanelWidth;
            } else {
                // Narrow screens show only the panel chosen in
                // CurrentSolarMapInfoPanel_IfNotWideEnough instead of the fixed basic/detailed
                // pair.
                DrawLeftPanel(R, ref infoCollumn1X, ref infoCollumn1Y, CurrentSolarMapInfoPanel_IfNotWideEnough, true, true);
                infoCollumn1X += PanelWidth;
            }

            // showExtra is set true above and never changed, so in practice this depends only on
            // being docked.
            if (dockedNode != null && showExtra ) {
                // Dispatch mode uses the wider panel image. It also uses a 293-pixel blocking zone
                // instead of 177 and a 294-pixel column step instead of 178, so these three must
                // change together.
                bool withDoubleButton = World.Instance.PlayerIsInDispatch;
                R.DrawImage(withDoubleButton ? imgPanelUpperUpperMidsizeTall : imgPanelSmallTall, infoCollumn1X, infoCollumn1Y, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);
                this.AddMouseBlockingZone_ThisFrameOnly(infoCollumn1X, infoCollumn1Y, withDoubleButton ? 293 : 177, 127);
                
                // Exactly one header branch runs: dispatch, then black market, then any other
                // docked node.
                if (World.Instance.PlayerIsInDispatch) {
                    R.DrawSpriteText(Language.Current.GetValue("SolarMen_Dispatch"), infoCollumn1X + 13, infoCollumn1Y - 5, 10f, ColorMath.White, BitmapFontType.UnispaceTabHeader, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);
                    // In dispatch mode the fight contract is used directly here and again in the
                    // menu row.
                    R.DrawSpriteText(World.Instance.PlayerMustFight_Contract.GetDispatchDetailsString(), infoCollumn1X + 22, infoCollumn1Y + 12, 13f, ColorMath.White, BitmapFontType.ZektonWhiteBoldForParagraphsTight, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);

                } else if ( dockedNode.TypeData.Type == MetaMapNodeType.BlackMarket ) {
                    R.DrawSpriteText(Language.Current.GetValue("SolarMen_BlackMarket"), infoCollumn1X + 13, infoCollumn1Y - 5, 10f, ColorMath.White, BitmapFontType.UnispaceTabHeader, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);

                    // Buttons in this panel sit 36 pixels left of the panel edge and stack 34
                    // pixels apart.
                    int buttonCol1Left = infoCollumn1X - 36;
                    int buttonCol1Top = infoCollumn1Y;
                    // The negotiate button appears only while the black-market mechanic is
                    // enabled.
                    if ( GameMechanicType.BlackMarket.GetData().GetIsEnabled() ) {
                        this.Helper_AddNonSystemButton( R, buttonCol1Left, buttonCol1Top, 64, 17, 126, 32, imgButtonNegotiateWithMercenaries, ColorMath.White,
                            delegate( ZenmevelMouseInput input ) {
                                // Every button delegate sets its image as the one to draw twice
                                // before it checks the input. That way it happens on any input the
                                // zone receives, while the action itself runs only on an unhandled
                                // first left-mouse-down.
                                Game.Instance.ButtonImageToDrawTwice = imgButtonNegotiateWithMercenaries;

                                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                                ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Normal, ContractDivision.BlackMarket, true );
                                return true;
                            }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    // The step runs even when the negotiate button was skipped, so combat practice
                    // always sits 34 pixels below the top and leaves an empty slot above it.
                    buttonCol1Top += 34;
                    this.Helper_AddNonSystemButton( R, buttonCol1Left, buttonCol1Top, 64, 17, 126, 32, imgButtonCombatPractice, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                        Game.Instance.ButtonImageToDrawTwice = imgButtonCombatPractice;

                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                        CombatPracticeWindow.Instance.Show();
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );
                } else {
                    // The node's individual name is shown unless it is null or empty, in which
                    // case the type's non-race-specific name is used.
                    R.DrawSpriteText( dockedNode.IndividualName == "" || dockedNode.IndividualName == null ? dockedNode.TypeData.NonRaceSpecificName : dockedNode.IndividualName, infoCollumn1X + 13, infoCollumn1Y - 5, 10f, ColorMath.White, BitmapFontType.UnispaceTabHeader, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted );

                    // A node counts as having a planet only with planet data whose type is not
                    // PlanetType.None. That choice selects the planet or outpost details image and
                    // gates the politics button.
                    bool hasPlanet = dockedNode.PlanetTypeData != null && dockedNode.PlanetTypeData.Type != PlanetType.None;

                    {
                        int buttonCol1Left = infoCollumn1X - 36;
                        int buttonCol1Top = infoCollumn1Y;
                        GameImage detailsImage = hasPlanet ? imgButtonPlanetDetails : imgButtonOutpostDetails;
                        // The delegate captures the local detailsImage and dockedNode, so a click
                        // opens the summary for the node that was docked when this frame built the
                        // button.
                        this.Helper_AddNonSystemButton( R, buttonCol1Left, buttonCol1Top, 64, 17, 126, 32, detailsImage, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                            Game.Instance.ButtonImageToDrawTwice = detailsImage;

                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                            NodeSummaryWindow.Instance.Show( dockedNode );
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    // This second stack shares the first stack's X and starts one slot lower, at
                    // the panel top plus 34.
                    int buttonCol2Left = infoCollumn1X - 36;
                    int buttonCol2Top = infoCollumn1Y + 34;

                    // The friendly-acts button is hidden when the owner race is invaded by the
                    // Obscura.
                    if ( !( dockedNode.Owner.State.IsObscuraInvadedRace ) ) {
                        this.Helper_AddNonSystemButton( R, buttonCol2Left, buttonCol2Top, 64, 17, 126, 32, imgButtonFriendlyActs, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                            Game.Instance.ButtonImageToDrawTwice = imgButtonFriendlyActs;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                            ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Normal, ContractDivision.AssistLocals, true );
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    // Hostile acts need a spacefaring owner with a real race and a node not owned
                    // by the player. The slot step happens inside the condition, so if friendly
                    // acts was hidden this button lands at +68 and leaves +34 empty.
                    if ( !( dockedNode.Owner.State.IsNotSpacefaring ) && dockedNode.Owner.Type != RaceType.None && !( dockedNode.GetIsPlayerOwned( true ) ) ) {
                        buttonCol2Top += 34;
                        this.Helper_AddNonSystemButton( R, buttonCol2Left, buttonCol2Top, 64, 17, 126, 32, imgButtonHostileActs, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                            Game.Instance.ButtonImageToDrawTwice = imgButtonHostileActs;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return false;
                            ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Normal, ContractDivision.HinderLocals, true );
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }
                    //politics button
                    if ( hasPlanet && !( dockedNode.Owner.State.IsNotSpacefaring ) && dockedNode.TypeData.IsMajorDockableNode
                        && !( dockedNode.GetIsPlayerOwned( true ) ) && !( dockedNode.Owner.State.IsObscuraInvadedRace )
                        ) {
                        // Each listed owner race maps to its own politics image; for any other
                        // race politicsImage stays null.
                        GameImage politicsImage = null;
                        switch ( dockedNode.Owner.Type ) {
                            case RaceType.Acutian: politicsImage = imgButtonAcutianCEOs; break;
                            case RaceType.Andor: politicsImage = imgButtonAndorParliament; break;
                            case RaceType.Boarine: politicsImage = imgButtonBoarineRegent; break;
                            case RaceType.Burlust: politicsImage = imgButtonBurlustWarlords; break;
                            case RaceType.Evuck: politicsImage = imgButtonEvuckElders; break;
                            case RaceType.Peltian: politicsImage = imgButtonPeltianCollective; break;
                            case RaceType.Skylaxian: politicsImage = imgButtonSkylaxianSenate; break;
                            case RaceType.Thoraxian: politicsImage = imgButtonThoraxianQueen; break;
                        }

                        buttonCol2Top += 34;
                        this.Helper_AddNonSystemButton( R, buttonCol2Left, buttonCol2Top, 64, 17, 126, 32, politicsImage, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                            Game.Instance.ButtonImageToDrawTwice = politicsImage;
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                            PoliticsWindow.Instance.Show();
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }


                }

                // Moves the column past the docked panel by the same width choice made for the
                // panel image.
                infoCollumn1X += withDoubleButton ? 294 : 178;
            }
            {
                //some buttons
                int menuX = -8;
                // The menu row sits 260 pixels above the bottom. Each button steps 64 right from
                // -8, giving menu at -8, pause at 56, then fast forward at 120, ultra fast forward
                // at 184 and cancel dispatch at 248 when shown.
                int menuY = Game.Instance.ActualHeight - 260;

                this.Helper_AddNonSystemButton( R, menuX, menuY, 42, 20, 44, 30, imgMenuMetamap, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                    Game.Instance.ButtonImageToDrawTwice = imgMenuMetamap;
                    // The tooltip text is set before the click check so hovering alone shows it.
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring = Game.GetButtonTooltip_Menu();
                    if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                        EscapeMenu.Instance.Show();
                    return true;
                }, DrawLayer.GUI_ButtonsUnsorted );

                menuX += 64;
                {

                    // The image is chosen from the pause state at draw time, so it updates one
                    // frame after a toggle.
                    GameImage pauseButtonImage = World.Instance.IsSimulationPaused ? imgPause_Actve : imgPause;
                    this.Helper_AddNonSystemButton( R, menuX, menuY, 42, 20, 44, 30, pauseButtonImage, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                        Game.Instance.ButtonImageToDrawTwice = pauseButtonImage;
                        Game.Instance.SolarMapTooltipTextForStandardAnchoring = Game.GetButtonTooltip_Pause( true );
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                        Game.Instance.DoPauseButtonLogic();
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );
                }

                // While paused, a popup is drawn 340 pixels above the bottom edge.
                if ( World.Instance.IsSimulationPaused )
                    R.DrawImage( imgPausePopup, -10, Game.Instance.ActualHeight - 340, DrawFrom.UpperLeftScreen, DrawLayer.GUI_ButtonsUnsorted );

                // The speed buttons, and in dispatch the cancel button, are offered only in
                // dispatch or observer mode.
                if ( World.Instance.PlayerIsInDispatch || World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) ) {
                    menuX += 64;

                    // The active image shows only when the player's speed is exactly 5; the ultra
                    // button below checks for exactly 80.
                    GameImage ffButtonImage = World.Instance.SimulationSpeedSetByPlayer == 5f ? imgFF_Active : imgFF;
                    this.Helper_AddNonSystemButton( R, menuX, menuY, 42, 20, 44, 30, ffButtonImage, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                        Game.Instance.ButtonImageToDrawTwice = ffButtonImage;
                        Game.Instance.SolarMapTooltipTextForStandardAnchoring = Game.GetButtonTooltip_FastForward( true );
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                        Game.Instance.DoFastForwardButtonLogic_SolarMap(true);
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );


                    {
                        menuX += 64;
                        GameImage ff2ButtonImage = World.Instance.SimulationSpeedSetByPlayer == 80f ? imgFF2_Active : imgFF2;
                        this.Helper_AddNonSystemButton( R, menuX, menuY, 42, 20, 44, 30, ff2ButtonImage, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                            Game.Instance.ButtonImageToDrawTwice = ff2ButtonImage;
                            Game.Instance.SolarMapTooltipTextForStandardAnchoring = Game.GetButtonTooltip_UltraFastForward( true );
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                            Game.Instance.DoSuperFastForwardButtonLogic_SolarMap(true);
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );
                    }

                    if ( World.Instance.PlayerIsInDispatch ) {
                        menuX += 64;
                        // The cancel-dispatch button is drawn 4 pixels lower than the rest of the
                        // row.
                        this.Helper_AddNonSystemButton( R, menuX, menuY + 4, 42, 20, 44, 30, imgCancelDispatch, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                            Game.Instance.ButtonImageToDrawTwice = imgCancelDispatch;
                            Game.Instance.SolarMapTooltipTextForStandardAnchoring = Language.Current.GetValue( "Confirm_CancelContract_Body" );
                            if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                            Game.Instance.HelperShowCancelDispatchOption();
                            return true;
                        }, DrawLayer.GUI_ButtonsUnsorted );


                        // The dispatching popup sits 370 pixels above the bottom, or 440 while
                        // paused, so it stacks above the pause popup at 340.
                        R.DrawImage( imgDispatchingPopup, -10, Game.Instance.ActualHeight - (370 + (World.Instance.IsSimulationPaused ? 70 : 0)), DrawFrom.UpperLeftScreen, DrawLayer.GUI_ButtonsUnsorted );
                        // The contract description is centred horizontally, 10 pixels below
                        // MaxLastSolarMapY; the months-left line goes 20 pixels below that.
                        R.DrawSpriteTextAutosized( World.Instance.PlayerMustFight_Contract.GetPrimaryDescription(), Game.Instance.ActualWidth / 2, this.MaxLastSolarMapY + 10, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlow, 20, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false, null, SpriteText.Alignment_Type.Center, DrawLayer.GUI_ButtonsUnsorted );
                        
                        { 
                            float contractDuration = World.Instance.PlayerMustFight_Contract.GetDispatchDurationInMonths();
                            // A negative duration hides the months-left line. With 6 months and
                            // 2.5 elapsed it shows "3.5"; "0.##" keeps at most two decimals, so 4
                            // shows as "4" and 1.333 as "1.33".
                            if ( contractDuration >= 0 ) {
                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "DispatchMonthsLeft" ), ( contractDuration - World.Instance.PlayerMustFight_Contract.DispatchMonthsElapsed ).ToString( "0.##" ) ), Game.Instance.ActualWidth / 2, this.MaxLastSolarMapY + 30, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlow, 16, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false, null, SpriteText.Alignment_Type.Center, DrawLayer.GUI_ButtonsUnsorted );
                            }
                        }
                    }

                }


                // The notifications history button is added only while the notifications-sidebar
                // mechanic is enabled.
                if (GameMechanicType.NotificationsSidebar.GetData().GetIsEnabled()) {
                    // The notification history button is anchored a fixed 140 pixels
                    // above the bottom edge and 200 pixels in from the right edge.
                    int notificationsY = Game.Instance.ActualHeight - 140;

                    this.Helper_AddNonSystemButton( R, Game.Instance.ActualWidth - 200, notificationsY, 56, 0, 90, 90, imgOlderNotificationsButton, ColorMath.White, delegate( ZenmevelMouseInput input ) {
                        Game.Instance.ButtonImageToDrawTwice = imgOlderNotificationsButton;

                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) return true;
                        // The window is opened with no race filter and is told that it came from
                        // the solar map.
                        NotificationHistoryWindow.Instance.Show( RaceType.None, "", NotificationHistoryWindow.CameFromType.SolarMap );
                        return true;
                    }, DrawLayer.GUI_ButtonsUnsorted );
                }
            }
        }

    }
