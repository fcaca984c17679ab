/*
 * A singleton window that lists, for each of eight race slots, either that race's betrayal
 * progress inside the Federation or the Federation deals it could take part in, each as a row with
 * a status line and a hover tooltip. SubclassInit builds one header label and one button list per
 * slot, in two columns of four. Show marks the window visible and calls PopulateData, which clears
 * every list and refills it through Helper_ProcessContract, one call per candidate contract and
 * target race, then sorts the rows. DoNonGUIRenderStuff draws the title, a per-race underlay
 * behind each label and list, and the close handling. Close and a new game both empty the lists
 * without destroying the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FederationWindow : AbstractZenmevelWindow {
    /// <summary>
    /// Sole instance; the constructor is private, so every caller shares these controls and lists.
    /// </summary>
    public static FederationWindow Instance = new FederationWindow();
    /// <summary>
    /// Slot i belongs to race (RaceType)(i + 1), matching the casts in SubclassInit, PopulateData
    /// and DoNonGUIRenderStuff. This array must keep the same length as buttonsByRace, because
    /// DoNonGUIRenderStuff walks both with one counter bounded by buttonsByRace.Length.
    /// </summary>
    private ZenmevelCustomDrawLabel[] headerLabelsByRace = new ZenmevelCustomDrawLabel[8];
    /// <summary>
    /// Entries stay null until SubclassInit runs, which is why every loop over this array checks
    /// each slot for null.
    /// </summary>
    private ZenmevelCustomDrawButtons<RaceFederationLineItem>[] buttonsByRace = new ZenmevelCustomDrawButtons<RaceFederationLineItem>[8];

    private FederationWindow() {
        IsPaletteStyleWindow = true;

        // Position comes from CenterWindow, which runs after init and again on every pre-render,
        // so dragging would be undone each frame anyway.
        AllowsDragging = false;

        ShouldDrawUnderlyingBox = false; //instead we do our own background

        OverrideBackgroundStyle = Game.defPanel; //we should never see it, normally, but just in case
    }

    /// <summary>
    /// Only the rows are dropped; the label and list controls survive, and PopulateData refills
    /// them the next time Show runs.
    /// </summary>
    protected override void SubclassReinitializeForNewGame() {
        for ( int i = 0; i < buttonsByRace.Length; i++ ) {
            if ( buttonsByRace[i] != null )
                buttonsByRace[i].ClearItems();
        }
    }

    protected override void SubclassInit() {
        // Works out to 450; every list is placed at this x, and the layout column break below
        // supplies the horizontal offset for the second column.
        int startX = -550 + 1000;
        int startY = 124;
        int width = 440;
        int height = 32;
        // Each pass adds a header label and then its button list, so each race's label sits
        // directly above its rows. Reaching index 4 starts a new column, putting races 1 to 4 on
        // the left and 5 to 8 on the right.
        for ( int i = 0; i < buttonsByRace.Length; i++ ) {
            if ( i == 4 ) //we want a second column
                EndLayoutColumnAndStartAnother();
            // Declared inside the loop body, so each delegate captures its own race; capturing i
            // directly would make every delegate see the loop's final value of 8.
            RaceType raceForTooltips = (RaceType)( i + 1 );
            headerLabelsByRace[i] = AddCustomDrawLabel( startX, 30 );
            // Runs on every draw and reads live race state, so the header follows alliance changes
            // and deaths without a repopulate.
            headerLabelsByRace[i].SetItemDrawDelegate( delegate ( UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float Alpha ) {
                Color color = ColorMath.FromAlphaAndColor( ColorMath.White, Alpha );
                BitmapFontType fontType = BitmapFontType.UnispaceGlow;
                float scale = 16f;
                ZenmevelPoint point;
                point.X = ScreenDrawRect.X + 10;
                point.Y = ScreenDrawRect.Y;

                // Purple marks Federation members, orange marks membership in any other alliance,
                // and the default glow font means no alliance.
                if ( raceForTooltips.GetData().State.CurrentAlliance == AllianceType.Federation )
                    fontType = BitmapFontType.UnispaceGlowPurple;
                else if ( raceForTooltips.GetData().State.CurrentAlliance != AllianceType.None )
                    fontType = BitmapFontType.UnispaceGlowOrange;

                point.Y += 6;

                string textLine1 = raceForTooltips.GetData().Name;
                ZenmevelSize size = R.MeasureSpriteText( textLine1, fontType, scale );
                R.DrawSpriteText( textLine1, point.X, point.Y, scale, color, fontType, DrawIn.ScreenUnits, DrawLayer );

                // The status text starts 20 units past the measured width of the name, so long and
                // short names never overlap it.
                point.X += size.Width + 20;

                string textLine2;
                // Order matters: death is tested first, so a dead Federation member reads as dead.
                // The last branch is reached only when the race is in a non-Federation alliance
                // whose PreventsJoiningFederation is true.
                if ( raceForTooltips.GetData().State.GetIsStillAlive( true ) == false )
                    textLine2 = Language.Current.GetValue( "FederationWindow_RaceStatus_Dead" );
                else if ( raceForTooltips.GetData().State.CurrentAlliance == AllianceType.Federation )
                    textLine2 = Language.Current.GetValue( "FederationWindow_RaceStatus_InFederation" );
                else if ( raceForTooltips.GetData().State.CurrentAlliance == AllianceType.None )
                    textLine2 = Language.Current.GetValue( "FederationWindow_RaceStatus_NotInFederation_NoAlliance" );
                else if ( raceForTooltips.GetData().State.CurrentAlliance.GetData().PreventsJoiningFederation == false )
                    textLine2 = Language.Current.GetValue( "FederationWindow_RaceStatus_NotInFederation_InAlliance" );
                else
                    textLine2 = Language.Current.GetValue( "FederationWindow_RaceStatus_NotInFederation_InAllianceThatUtterlyHatesTheFederation" );

                textLine1 = textLine2;
                size = R.MeasureSpriteText( textLine1, fontType, scale );
                R.DrawSpriteText( textLine1, point.X, point.Y, scale, color, fontType, DrawIn.ScreenUnits, DrawLayer );
                point.X += size.Width + 20;
            } );
            // The click and hover delegates have empty bodies, so rows are display-only; the draw
            // delegate is the only one that does work, including adding the tooltip.
            ZenmevelCustomDrawButtons<RaceFederationLineItem> customButton = buttonsByRace[i] = this.AddCustomDrawButtons<RaceFederationLineItem>( startX, startY, width, height, null, delegate ( RaceFederationLineItem ClickedItem, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick ) {

            }, delegate ( RaceFederationLineItem HoveredItem ) {

            }, delegate ( RaceFederationLineItem Item, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float Alpha ) {
                Color color = ColorMath.FromAlphaAndColor( ColorMath.White, Alpha );
                ZenmevelPoint point;
                point.X = ScreenDrawRect.X + 10;
                point.Y = ScreenDrawRect.Y;

                point.X = ScreenDrawRect.X + 10;
                // The icon is drawn at its own size, 10 units in from the row's left edge.
                R.DrawImage( Item.raceIcon, point.X, point.Y, color, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer );

                // Text begins 20 units past the icon's width. The first line is raised 4 units at
                // size 13, and the second sits 18 units lower at size 11, so both lines fit in the
                // 32-unit row.
                point.X += Item.raceIcon.SpriteWidth + 20;
                point.Y -= 4;
                R.DrawSpriteText( Item.textLine1, point.X, point.Y, 13f, color, BitmapFontType.ZektonWhiteBold, DrawIn.ScreenUnits, DrawLayer );
                point.Y += 18;
                R.DrawSpriteText( Item.textLine2, point.X, point.Y, 11f, color, BitmapFontType.ZektonWhiteBold, DrawIn.ScreenUnits, DrawLayer );
                // The tooltip is only queued while the mouse is inside this row. For rows that got
                // no invalidating reasons, TooltipText is still empty.
                if ( ScreenDrawRect.ContainsPoint( ZenmevelMouseInput.Instance.ScreenPoint ) )
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.TooltipText, TooltipLinePriorityType.Normal );
            } );
            // Every style is cleared so that the race underlay drawn in DoNonGUIRenderStuff shows
            // through behind the rows.
            customButton.CenterTextHorizontally = false;
            customButton.NonHighlightedItemStyle = null;
            customButton.HighlightedItemStyle = null;
            customButton.BackgroundStyle = null;
            customButton.ScrollbarOffsetX = -10;
        }

        SetFromControls();
        CenterWindow();
    }

    /// <summary>
    /// Tries one contract for ClientRace on each of that race's planets and keeps the best planet.
    /// It then builds a row with a coloured title, a status line explaining what is missing, and a
    /// tooltip of invalidity reasons, and appends it to ButtonsToAddTo. Returns without adding
    /// anything when no planet qualifies.
    /// </summary>
    private void Helper_ProcessContract( ContractType PotentialContract, RaceType ClientRace, RaceType TargetRace, ZenmevelCustomDrawButtons<RaceFederationLineItem> ButtonsToAddTo ) {
        if ( ButtonsToAddTo == null )
            return;

        // An empty RequiresRace list means any race qualifies; otherwise ClientRace must be
        // listed.
        if ( PotentialContract.GetData().RequiresRace.Count > 0 && !PotentialContract.GetData().RequiresRace.Contains( ClientRace ) )
            return;

        // Two results are tracked. planetWhichAllowsThis is a planet with no invalidating reasons
        // at all. planetWhichWillShowThis is one whose reasons still let the deal be listed. A
        // fully valid planet sets both.
        MetaMapNode planetWhichWillShowThis = null;
        MetaMapNode planetWhichAllowsThis = null;
        List<AbilityUseResultType> invalidatingReasonsOfBestPlanet = null;

        Contract tempContract = null;
        // If the client race has no planets, neither planet is set, and the method returns at the
        // null check after the loop before tempContract is ever used.
        ClientRace.GetData().State.DoForPlanets( delegate ( MetaMapNode planet ) {
            // Both are only ever set together by a fully valid planet, so this stops the search at
            // the first such planet.
            if ( planetWhichWillShowThis != null && planetWhichAllowsThis != null )
                return;

            tempContract = Contract.CreateNewOnServerOnly( planet, PotentialContract, null );
            tempContract.RelatedFirstRace = TargetRace;
            tempContract.ClientRace = ClientRace;

            List<AbilityUseResultType> invalidatingReasons = PotentialContract.GetData().CheckForInvalidatingReasons( planet, TargetRace, 
                RaceType.None, -1, AndorPartyType.None, tempContract.GetInfluenceRequired( ClientRace ), BribeType.None, false );

            // Reasons from the first-race check are merged into the main list, skipping ones
            // already present, so each reason appears at most once.
            if ( TargetRace != RaceType.None ) {
                List<AbilityUseResultType> newReasons = PotentialContract.GetData().GetIsFirstRaceSelectionValidForDisplay( 
                    planet, TargetRace.GetData(), tempContract.GetInfluenceRequired( ClientRace ) );
                for ( int i = 0; i < newReasons.Count; i++ ) {
                    AbilityUseResultType res = newReasons[i];
                    if ( invalidatingReasons.Contains( res ) ) {

                    } else {
                        invalidatingReasons.Add( res );
                    }
                }
            }

            if ( invalidatingReasons.Count <= 0 ) {
                planetWhichAllowsThis = planet;
                planetWhichWillShowThis = planet;
                invalidatingReasonsOfBestPlanet = invalidatingReasons;
                return;
            } else {
                // Only the first planet that passes is kept as the display planet; later partial
                // matches never replace it, but a later fully valid planet still does through the
                // branch above. For example, reasons of only an attitude shortfall give
                // isHardError false, and if CheckForBlockingReasons also returns false, this
                // planet becomes the display planet.
                if ( planetWhichWillShowThis == null ) {
                    //if we find one that at least will show us, we should prefer it over a planet we don't even show
                    bool isHardError = false;
                    for ( int i = 0; i < invalidatingReasons.Count; i++ ) {
                        AbilityUseResultType res = invalidatingReasons[i];
                        if ( res != AbilityUseResultType.CV_RaceIsNotInFederation )
                            continue; //these errors are not relevant for this screen
                        isHardError = true; //found some non-shown errors
                    }
                    if ( isHardError == false && !PotentialContract.GetData().CheckForBlockingReasons( invalidatingReasons ) ) {
                        planetWhichWillShowThis = planet;
                        invalidatingReasonsOfBestPlanet = invalidatingReasons;
                    }
                }
            }
        } );

        if ( planetWhichWillShowThis == null )
            return;
        // This is checked on the chosen planet's reasons, so the deal is hidden even though a
        // planet was found to display it.
        if ( invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_ThoraxiansWillNotFormFederation ) )
            return; //no need to stick around here

        RaceFederationLineItem newItem = new RaceFederationLineItem();
        newItem.raceIcon = ClientRace.GetData().Icon;
        string color = "";
        // A light-red prefix marks deals that no planet fully allows. It also becomes part of the
        // sort key in PopulateData.
        if ( planetWhichAllowsThis == null ) color = ColorMath.LightRedStringForContracts;

        string raceString;
        // The name format gets a plural race name: the target's for deals whose base type is the
        // Skylaxian convince deal, and the client's for everything else.
        if ( PotentialContract.GetData().BaseType == ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation )
            raceString = TargetRace.GetData().NamePlural;
        else
            raceString = ClientRace.GetData().NamePlural;

        newItem.textLine1 = color + string.Format( PotentialContract.GetData().Name, raceString );
        newItem.IsCreationOption = PotentialContract.GetData().IsFederationCreateNewDeal;
        if ( planetWhichAllowsThis == null ) { //show an error along the lines of be in attitude of XXX before approaching them
            newItem.textLine2 = "";
            // Each explanation appended below is separated from the previous one by four spaces.
            // The attitude texts show both directions of attitude rounded to whole numbers, for
            // example 120.4 shows as 120.
            if ( invalidatingReasonsOfBestPlanet != null && invalidatingReasonsOfBestPlanet.Count > 0 ) {
                if ( invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationInvitation )
                    || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationInvitation ) ) {
                    if ( newItem.textLine2.Length > 0 )
                        newItem.textLine2 += "    ";
                    // Invitation shortfalls show 300 as the needed attitude, and creation
                    // shortfalls below show 100.
                    newItem.textLine2 += string.Format( Language.Current.GetValue( "HigherAttitudeNeeded" ),
                        ClientRace.GetData().State.GetAttitude( TargetRace ).ToString( "0" ),
                        TargetRace.GetData().State.GetAttitude( ClientRace ).ToString( "0" ),
                        300 );
                }
                if ( invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationCreation )
                    || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationCreation ) ) {
                    if ( newItem.textLine2.Length > 0 )
                        newItem.textLine2 += "    ";
                    newItem.textLine2 += string.Format( Language.Current.GetValue( "HigherAttitudeNeeded" ),
                        ClientRace.GetData().State.GetAttitude( TargetRace ).ToString( "0" ),
                        TargetRace.GetData().State.GetAttitude( ClientRace ).ToString( "0" ),
                        100 );
                }
                if ( invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Base )
                    || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Base )
                    || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Desperation )
                    || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Desperation )
                    || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Smug )
                    || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Smug ) ) {
                    // The skip inside the loop does not depend on the race being looked at.
                    // raceCount is therefore zero when ClientRace is outside the Federation, and
                    // otherwise the number of races other than ClientRace.
                    int raceCount = 0;
                    for ( int i = 0; i < World.Instance.Races.Count; i++ ) {
                        RaceState race = World.Instance.Races[i];
                        if ( race.TypeData.Type == ClientRace.GetData().State.TypeData.Type )
                            continue;
                        if ( ClientRace.GetData().State.CurrentAlliance != AllianceType.Federation )
                            continue; //if we're not in the Federation, don't count other Federation races as existing for this purpose
                        raceCount++;
                    }
                    if ( raceCount > 0 ) { //skip this check if there's no one else we would be comparing against
                        float myRaceAverageAttitudeTowardEveryoneElse = ClientRace.GetData().State.GetAverageAttitudeTowardFederationRaces();
                        float everyoneElseAverageAttitudeTowardMyRace = ClientRace.GetData().State.GetAverageAttitudeFromFederationRaces();
                        // The base requirement is 100. Desperation reasons lower it to 0 and smug
                        // reasons to -100; desperation is tested first, so it wins if both kinds
                        // are present.
                        int requiredAttitude = 100;
                        if ( invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Desperation )
                            || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Desperation ) )
                            requiredAttitude = 0;
                        else if ( invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Smug )
                            || invalidatingReasonsOfBestPlanet.Contains( AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Smug ) )
                            requiredAttitude = -100;
                        if ( newItem.textLine2.Length > 0 )
                            newItem.textLine2 += "    ";
                        newItem.textLine2 += string.Format( Language.Current.GetValue( "HigherAverageAttitudeNeeded" ),
                            myRaceAverageAttitudeTowardEveryoneElse.ToString( "0" ),
                            everyoneElseAverageAttitudeTowardMyRace.ToString( "0" ),
                            requiredAttitude );
                    }
                }
            }
            // Resource shortfalls are only listed when no attitude text was produced. For example,
            // a credit cost of 5000 with 3200 credits on hand shows a shortfall of "1,800".
            if ( newItem.textLine2.Length == 0 ) {
                int creditCost = tempContract.GetCreditCost();
                if ( creditCost > 0 && creditCost > World.Instance.Credit ) {
                    if ( newItem.textLine2.Length > 0 )
                        newItem.textLine2 += "    ";
                    newItem.textLine2 += string.Format( Language.Current.GetValue( "AdditionalCreditsNeeded" ), ( creditCost - World.Instance.Credit ).ToString( "#,##0" ) );
                }
                int votingProxyCost = tempContract.GetCostInVotingProxies();
                // Voting proxies and leverage are measured on the chosen display planet, not on
                // the race as a whole.
                if ( votingProxyCost > 0 && votingProxyCost > planetWhichWillShowThis.PeltianVotingProxies ) {
                    if ( newItem.textLine2.Length > 0 )
                        newItem.textLine2 += "    ";
                    newItem.textLine2 += string.Format( Language.Current.GetValue( "AdditionalVotingProxiesNeeded" ), ( votingProxyCost - planetWhichWillShowThis.PeltianVotingProxies ).ToString( "#.##" ) );
                }
                int leverageCost = tempContract.GetCostInLeverage();
                if ( leverageCost > 0 && leverageCost > planetWhichWillShowThis.GetHighestLeverage() ) {
                    if ( newItem.textLine2.Length > 0 )
                        newItem.textLine2 += "    ";
                    newItem.textLine2 += string.Format( Language.Current.GetValue( "AdditionalLeverageNeeded" ), ( leverageCost - planetWhichWillShowThis.GetHighestLeverage() ).ToString( "#,##0" ) );
                }
                int influenceCost = tempContract.GetInfluenceRequired( ClientRace );
                // Unlike the three costs above, influence has no positive-cost guard, so any
                // requirement above the race's current influence is reported.
                if ( influenceCost > ClientRace.GetData().State.Influence ) {
                    if ( newItem.textLine2.Length > 0 )
                        newItem.textLine2 += "    ";
                    newItem.textLine2 += string.Format( Language.Current.GetValue( "AdditionalInfluenceNeeded" ), ( influenceCost - ClientRace.GetData().State.Influence ).ToString( "#,##0" ) );
                }
            }
            // A fallback so that a deal which is not ready never shows an empty status line.
            if ( newItem.textLine2.Length == 0 ) {
                newItem.textLine2 = Language.Current.GetValue( "OtherReasonsForDealNotReady" );
            }
        } else {
            // Reached only when some planet had no invalidating reasons at all.
            newItem.textLine2 = Language.Current.GetValue( "ReadyToMakeDeal" );
        }
        // Fully valid deals have no reasons and so keep an empty tooltip. The writer is handed a
        // fresh copy of the list, so nothing it does to that list affects
        // invalidatingReasonsOfBestPlanet.
        if ( invalidatingReasonsOfBestPlanet != null && invalidatingReasonsOfBestPlanet.Count > 0 ) {
            List<AbilityUseResultType> invalidatingReasonsCopy = new List<AbilityUseResultType>();
            invalidatingReasonsCopy.AddRange( invalidatingReasonsOfBestPlanet );
            ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
            ContractType data = PotentialContract; MetaMapNode planet = planetWhichWillShowThis;
            data.GetData().WriteInvalidityReasonsToBuffer( planet, MetaMapNodeType.None, NodeBuildingType.None, TechType.None, TargetRace, buffer,
                ContractCategory.None, tempContract.GetInfluenceRequired( ClientRace ), invalidatingReasonsCopy, false );
            // The tooltip is the contract's primary description, then the type description in
            // light grey when it is present, then a blank line, then the reasons written to the
            // buffer.
            string tooltipText = tempContract.GetPrimaryDescription();
            string desc = data.GetData().Description;
            if ( desc != null && desc != "" )
                tooltipText += "\n[#dddddd]" + desc;
            newItem.TooltipText = tooltipText + "\n\n" + buffer.ToString();
        }
        ButtonsToAddTo.AddItem( newItem );
    }

    /// <summary>
    /// Rebuilds every race's rows from current world state; it is called each time Show makes the
    /// window visible.
    /// </summary>
    private void PopulateData() {
        // If any race is already in the Federation, only join deals are offered below; otherwise
        // both create and join deals qualify.
        bool federationIsActive = false;
        for ( int i = 0; i < World.Instance.Races.Count; i++ ) {
            if ( World.Instance.Races[i].CurrentAlliance == AllianceType.Federation ) {
                federationIsActive = true;
                break;
            }
        }

        for ( int i = 0; i < buttonsByRace.Length; i++ ) {
            if ( buttonsByRace[i] != null ) {
                buttonsByRace[i].ClearItems();
                RaceType clientRace = (RaceType)( i + 1 );
                // Dead races keep the empty list from the ClearItems call just above.
                if ( clientRace.GetData().State.GetIsStillAlive( true ) == false )
                    continue;
                // A Federation member gets a single row instead of deals. The row shows the sum of
                // its three betrayal factors against the defection threshold, for example 30 + 10
                // + 5 = 45 of 150, which is 30%.
                if ( clientRace.GetData().State.CurrentAlliance == AllianceType.Federation ) {
                    RaceFederationLineItem newItem = new RaceFederationLineItem();
                    newItem.raceIcon = clientRace.GetData().Icon;
                    float currentBetrayalProgress = clientRace.GetData().State.InfluenceFactors[InfluenceFactorType.BetrayalFromWithinFederation_AttackingUs]
                        + clientRace.GetData().State.InfluenceFactors[InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral]
                        + clientRace.GetData().State.InfluenceFactors[InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs];
                    float threshold = World.Instance.DifficultyStrategic.BetrayalFromWithinDefectionThreshold;
                    float pctProgress = currentBetrayalProgress * 100f / threshold;
                    newItem.textLine1 = string.Format( Language.Current.GetValue( "BetrayalProgress" ), currentBetrayalProgress.ToString( "#,##0" ), threshold.ToString( "#,##0" ), pctProgress.ToString( "0" ) );
                    buttonsByRace[i].AddItem( newItem );
                } else {
                    // First pass: deals that need no first-race selection, offered to this race
                    // alone, so RaceType.None is passed as the target.
                    for ( ContractType potentialContract = ContractType.SurpriseAttackFleet; potentialContract < ContractType.Length; potentialContract++ ) {
                        if ( federationIsActive ) {
                            if ( !potentialContract.GetData().IsFederationJoinExistingDeal )
                                continue;
                        } else {
                            if ( !potentialContract.GetData().IsFederationCreateNewDeal
                                && !potentialContract.GetData().IsFederationJoinExistingDeal )
                                continue;
                        }
                        if ( potentialContract.GetData().BaseType == ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation )
                            continue; //we don't want this (disabled) base deal to show up
                        if ( potentialContract.GetData().RequiresFirstRaceSelection )
                            continue; //we'll handle this below, if it's valid
                        Helper_ProcessContract( potentialContract, clientRace, RaceType.None, buttonsByRace[i] );
                    }
                    // Second pass: each other living race becomes the helper's ClientRace, and
                    // this window's race becomes its TargetRace. The resulting rows therefore
                    // carry the other race's icon and are checked against that race's planets.
                    for ( RaceType targetRace = RaceType.Acutian; targetRace < RaceType.Length; targetRace++ ) {
                        if ( targetRace == clientRace )
                            continue; //we don't want twenty copies of the same deal with every race -- just the ones we're not currently working on
                        if ( !targetRace.GetData().State.GetIsStillAlive( true ) )
                            continue;
                        for ( ContractType potentialContract = ContractType.SurpriseAttackFleet; potentialContract < ContractType.Length; potentialContract++ ) {
                            if ( federationIsActive ) {
                                if ( !potentialContract.GetData().IsFederationJoinExistingDeal )
                                    continue;
                            } else {
                                if ( !potentialContract.GetData().IsFederationCreateNewDeal
                                    && !potentialContract.GetData().IsFederationJoinExistingDeal )
                                    continue;
                            }
                            if ( potentialContract.GetData().RequiresRace.Count > 0 && !potentialContract.GetData().RequiresRace.Contains( targetRace ) )
                                continue;
                            // Deals without a first-race selection get through this pass only for
                            // two listed pairings: the Burlust deal when this window's race is
                            // Acutian or Boarine, and the Peltian deal when it is Andor or
                            // Skylaxian. Inside these switches, continue moves on to the next
                            // contract in the loop.
                            if ( potentialContract.GetData().RequiresFirstRaceSelection == false ) {
                                switch ( potentialContract ) {
                                    case ContractType.Burlust_CreateStrongFederation:
                                        switch ( clientRace ) {
                                            case RaceType.Acutian:
                                            case RaceType.Boarine:
                                                break;
                                            default:
                                                continue;
                                        }
                                        break;
                                    case ContractType.Peltian_CreateFederationForSafety:
                                        switch ( clientRace ) {
                                            case RaceType.Andor:
                                            case RaceType.Skylaxian:
                                                break;
                                            default:
                                                continue;
                                        }
                                        break;
                                    default:
                                        continue;
                                }
                            }
                            Helper_ProcessContract( potentialContract, targetRace, clientRace, buttonsByRace[i] );
                        }
                    }
                }
            }
        }

        // Creation options sort first, because comparing s2 to s1 puts true before false. Rows are
        // then ordered by textLine1, which includes any colour prefix.
        for ( int i = 0; i < buttonsByRace.Length; i++ ) {
            //some tidy sorting
            if ( buttonsByRace[i] != null )
                buttonsByRace[i].GetItems().Sort( ( RaceFederationLineItem s1, RaceFederationLineItem s2 ) => {
                    int result;
                    result = s2.IsCreationOption.CompareTo( s1.IsCreationOption );
                    if ( result != 0 )
                        return result;
                    result = s1.textLine1.CompareTo( s2.textLine1 );
                    return result;
                } );
        }
    }

    /// <summary>
    /// Rows are dropped on close and rebuilt by PopulateData on the next Show.
    /// </summary>
    public void Close() {
        for ( int i = 0; i < buttonsByRace.Length; i++ ) {
            if ( buttonsByRace[i] != null )
                buttonsByRace[i].ClearItems();
        }
        ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// The cancel binding closes the window and reports the key as handled; every other binding is
    /// left for other handlers.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind ) {
        if ( Bind == KeyBind.Cancel ) {
            Close();
            return true;
        } else
            return false;
    }

    protected override void SubclassPreShow() {
        SetFromControls();
    }

    /// <summary>
    /// A negative index means no background has been picked yet, so a random light starfield is
    /// chosen once and then kept.
    /// </summary>
    protected override bool SubclassPreRender() {
        if ( this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null )
            DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next( 0, Game.LightStarfieldMenus.Length );

        CenterWindow();

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Does nothing while the window is already visible, so repeated calls do not rebuild the rows.
    /// PreShow is called first when the window has not initialized.
    /// </summary>
    public void Show() {
        if ( this.ShouldBeDrawnNextGUIFrame == false ) {
            if ( this.HasInitialized == false )
                PreShow();
            this.ShouldBeDrawnNextGUIFrame = true;
            PopulateData();
            this.SetFocus();
        }
    }

    public void HandleMouseWheel( float Delta ) {
        if ( HasInitialized == false ) //some of the buttons didn't exist when the window was rendered -- do not attempt this
            return;
    }

    public override void DoNonGUIRenderStuff( UnityRenderer R ) {
        {
            // The title is placed at x 512 of a 1024x720 reference layout, which is its horizontal
            // centre, and mapped to the real screen by the offset helper.
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 512, 5 );
            R.DrawSpriteTextAutosized( Language.Current.GetValue( "FederationWindow_Header" ), point.X, point.Y, 1000, 0, 0,
                AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null,
                global::DrawLayer.GUI_LowestFreestandingStuff );
        }
        for ( int i=0;i < buttonsByRace.Length;i++ ) {
            ZenmevelCustomDrawLabel label = headerLabelsByRace[i];
            ZenmevelCustomDrawButtons<RaceFederationLineItem> buttonsCustomButton = buttonsByRace[i];
            if ( label == null || buttonsCustomButton == null )
                continue;

            // The underlay covers the union of the race's header label and button list, shifted
            // into screen space by the window's position plus 12.
            ZenmevelRectangle drawRect = ZenmevelRectangle.FromUnityRect( ZenmevelRectangle.UnityRect_Union( label.childBounds, buttonsCustomButton.childBounds ) );
            drawRect.X += Mathf.RoundToInt( windowBoxBounds.x );
            drawRect.Y += Mathf.RoundToInt( windowBoxBounds.y ) + 12; //+12 for the header text

            R.DrawImage( ((RaceType)( i + 1 )).GetData().FederationUnderlay, drawRect.X, drawRect.Y, DrawFrom.UpperLeftScreen,
                global::DrawLayer.GUI_LowestFreestandingStuff );
        }

        //now the standard close button
        {
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 977, -1 );
            // The first handler returns true in both branches, so every event in the button's zone
            // is consumed; only the first unhandled left press closes the window.
            Game.Instance.EnableStandardCloseButton( R, point.X, point.Y, delegate ( ZenmevelMouseInput input ) { //input (mosue) handler
                Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
                if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) {
                    Close();
                    return true;
                } else
                    return true;
            }, delegate ( ZenmevelMouseInput input ) { //clicking outside the window closes it
                if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) {
                    // Closes when a press lands more than 512 units horizontally or 360 vertically
                    // from the screen centre, that is, outside a centred 1024x720 area. For
                    // example, on a 1920-wide screen a press at x 300 is 660 from centre, so the
                    // window closes.
                    int diffX = Math.Abs( Game.Instance.ActualWidth / 2 - input.ScreenPoint.X );
                    if ( diffX > 512 ) {
                        Close();
                        return true;
                    }
                    int diffY = Math.Abs( Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y );
                    if ( diffY > 360 ) {
                        Close();
                        return true;
                    }
                }
                return true;
            } );
        }
    }
}

/// <summary>
/// Data for one row. raceIcon and the two text lines are drawn by the list's draw delegate, and
/// textLine1 is also the secondary sort key. IsCreationOption lifts the row to the top, and
/// TooltipText stays empty unless reasons were written.
/// </summary>
public class RaceFederationLineItem {
    public GameImage raceIcon = null;
    public string textLine1 = "";
    public string textLine2 = "";
    public bool IsCreationOption;
    public string TooltipText = "";
}
