/*
 * Builds and shows a three-column politics screen for the race that owns the node where the home
 * fleet is docked. Show runs the one-time layout in SubclassInit if needed, then PopulateData
 * reads World.Instance and the docked node to fill the summary, issue-stance, influence, attitude
 * and deal lists; HandleNotificationOfChangeFromAbilityProcessing reruns that same fill. List
 * items carry tags (parties, races, contract categories, aliens), and the mouseover and click
 * delegates registered in SubclassInit read those tags to build tooltips or open the bribe and
 * contract windows. Rendering draws a full-screen race background, a translucent box, the header
 * text and a close button. Nearly every fill, handler and draw step returns early when no docked
 * node exists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PoliticsWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The single shared window; the private constructor below means callers reach the window only
    /// through this field.
    /// </summary>
    public static PoliticsWindow Instance = new PoliticsWindow();
    #region Instance Variables
    //object-references
    ZenmevelLabel summaryHeaderLabel;
    ZenmevelLabel summaryLabel;

    
   
    
    
    /// <summary>
    /// Left-column list whose content depends on race: issue percentages, council members, CEOs,
    /// warlords, party speakers and so on. Item tags differ per race, so the mouseover delegate
    /// only reacts to AndorPartyType tags.
    /// </summary>
    ZenmevelLabel IssueStancesLabel;
    ZenmevelButtonTextlineSet IssueStances;

    
    
    
    /// <summary>
    /// Influence heading and the paragraph below it, which PopulateData fills with the influence
    /// string followed by the most significant influence factor's race-specific description.
    /// </summary>
    ZenmevelLabel InfluenceLabel;
    ZenmevelLabel InfluenceExplanationLabel;

    
    
    /// <summary>
    /// Middle-column list of the docked owner's attitude towards each other race; each line is
    /// tagged with that race's RaceState so the mouseover can look up the driving attitude factor.
    /// </summary>
    ZenmevelButtonTextlineSet AttitudesTextlines;

    
    
    
    
    
    
    
    
    /// <summary>
    /// Right-column clickable list of deal categories and bribe targets. Tags are either
    /// ContractCategory or Alien, and the click handler branches on which one it finds.
    /// </summary>
    ZenmevelLabel DealCategoryLabel;
    ZenmevelFlowButtons DealCategoryButtons;

    /// <summary>
    /// Heading and body text explaining the docked owner's political system, set at the end of
    /// PopulateData.
    /// </summary>
    ZenmevelLabel PoliticalSystemExplanationHeaderLabel;
    ZenmevelLabel PoliticalSystemExplanationLabel;
    

    /// <summary>
    /// Set by PopulateData from the docked owner's race and drawn centred at the top in
    /// DoNonGUIRenderStuff; empty until the first fill.
    /// </summary>
    string headerText = "";

    /// <summary>
    /// Full-screen background used when the docked node's owner has RaceType.None; otherwise the
    /// owner's own BackgroundImage is drawn instead.
    /// </summary>
    public GameImage imgBlackMarket;
    #endregion
    #region Singleton Trickery
    /// <summary>
    /// Sets fixed window behaviour (no dragging, low world-map popup layer, toolbar font) and loads
    /// the black-market image once, since this runs only when the static Instance is created.
    /// </summary>
    private PoliticsWindow()
    {
        AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;

        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        ShouldDrawUnderlyingBox = false;

        imgBlackMarket = Game.Instance.LoadImage("OutpostPortraits/BlackMarketExterior", 1920, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
    }
    #endregion
    #region void Init()
    /// <summary>
    /// Empty on purpose for this window: nothing here is kept across games, so Close's call to
    /// ReinitializeForNewGame has no subclass state to clear.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {

    }
    /// <summary>
    /// Lays out three columns in order; each AddLabel/AddButtonTextlineSet call places a control in
    /// the current column, so the sequence of calls is the layout and reordering them moves
    /// controls.
    /// </summary>
    protected override void SubclassInit()
    {
        // Shared column sizes: the explanation height of 312 drives the influence paragraph (312 -
        // 27 = 285), the attitudes list (312 + 5 = 317) and the deal buttons (312 - 30 = 282).
        int crucialTextWidth = 340;
        int politicalSystemExplanationHeight = 312;

        // Blank 10x10 label that acts only as a spacer at the top of the left column.
        AddLabel(10, 10, "");

        InfluenceLabel = AddLabel(crucialTextWidth, 20, "", BitmapFontType.EarthADGradientColored, 17f);
        InfluenceLabel.InnerColor = ColorMath.White;
        InfluenceExplanationLabel = AddLabel(crucialTextWidth, politicalSystemExplanationHeight - 27, "", BitmapFontType.ZektonWhiteBoldForParagraphs, 13f);

        IssueStancesLabel = AddLabel(crucialTextWidth, 20, "", BitmapFontType.EarthADGradientColored, 17f);
        IssueStancesLabel.InnerColor = ColorMath.White;

        // The row wraps a small spacer and the issue list so the list sits indented by the 5-pixel
        // blank label.
        BeginRow();
        AddLabel(5, 5, "");
        
        IssueStances = AddButtonTextlineSet(crucialTextWidth, 255, null, null);
        // Tooltip only for Andor party lines: other races' items are tagged with issues, indices
        // or industry types and are ignored here. The description key is built from the party enum
        // name.
        IssueStances.SetItemMouseoverDelegate(delegate (TextLine Item)
        {
            if (Item.Tag == null)
                return;
            if (Item.Tag is AndorPartyType)
            {
                AndorPartyType type = (AndorPartyType)Item.Tag;
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("AndorPartyType_" + type + "_Desc"), TooltipLinePriorityType.Normal);
            }
        });
        IssueStances.CenterTextHorizontally = false;
        EndRow();

        
        
        // Ends the left column; the attitude list and summary below go into the middle column.
        EndLayoutColumnAndStartAnother();

        
        int midWidth = 250;
        
        AttitudesTextlines = AddButtonTextlineSet(midWidth, politicalSystemExplanationHeight + 5, null, null);
        AttitudesTextlines.CenterTextHorizontally = false;
        // Adds a tooltip naming the docked owner's most significant attitude factor towards the
        // hovered race. Nothing is added if no node is docked, the tag is not a RaceState (the
        // header line has no tag), or the factor is None.
        AttitudesTextlines.SetItemMouseoverDelegate(delegate(TextLine Item)
        {
            MetaMapNode n = World.Instance.GetHomeFleetDockedNode();
            if (n == null)
                return;
            if (Item.Tag == null || !(Item.Tag is RaceState))
                return;
            RaceState otherRace = (RaceState)Item.Tag;
            // The factor is computed from the docked owner's state towards the hovered race's
            // type, and its description is then chosen by the docked owner's race.
            AttitudeFactorType attitudeFactor = n.Owner.State.GetMostSignificantAttitudeFactorTowards(otherRace.TypeData.Type);
            if (attitudeFactor == AttitudeFactorType.None)
                return;
            string build = attitudeFactor.GetData().GetRaceSpecificDescription(n.Owner.Type);
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(build, TooltipLinePriorityType.Normal);
        });

        summaryHeaderLabel = AddLabel(midWidth, 20, "", BitmapFontType.EarthADGradientColored, 17f);
        summaryHeaderLabel.InnerColor = ColorMath.White;
        summaryLabel = AddLabel(midWidth, 300, "", BitmapFontType.ZektonWhiteBoldForParagraphs, 14f);
        

        
        
        // Ends the middle column; the next column holds only a 5-pixel spacer, acting as a gap
        // before the right column.
        EndLayoutColumnAndStartAnother();

        AddLabel(5, 5, "");

        
        
        EndLayoutColumnAndStartAnother();

        int rightWidth = 300;
        
        
        
        

        AddLabel(10, 10, "");
        // Only this header gets its text at layout time; the other labels start empty and are
        // filled by PopulateData.
        DealCategoryLabel = AddLabel(rightWidth, 20, Language.Current.GetValue("PoliticsWindow_DealCategory"), BitmapFontType.EarthADGradientColored, 17f);
        DealCategoryLabel.InnerColor = ColorMath.White;
        // Click handler: right-clicks are ignored. An Alien tag opens the bribe window for that
        // alien and closes this window; a ContractCategory tag opens the contracts window for that
        // category while this window stays open, and only when a node is still docked.
        DealCategoryButtons = AddFlowButtons(rightWidth, politicalSystemExplanationHeight - 30, 300, 26, null, delegate(TextLine Item, bool WasDoubleClick, bool WasRightClick )
        {
		    if (WasRightClick) return;
            if (Item.Tag is Alien)
            {
                BribesWindow.Instance.Show((Alien)Item.Tag);
                Close();
            }
            else if (Item.Tag != null && Item.Tag is ContractCategory)
            {
                MetaMapNode n = World.Instance.GetHomeFleetDockedNode();
                if (n == null)
                    return;
                ContractCategory category = (ContractCategory)Item.Tag;
                ContractsOrPoliticalDealsWindow.Instance.Show(category, ContractDivision.None, false);
            }
        }, delegate (TextLine Item)
        {
            if (Item.Tag == null || !(Item.Tag is ContractCategory))
                return;
            MetaMapNode n = World.Instance.GetHomeFleetDockedNode();
            if (n == null)
                return;
            ContractCategory category = (ContractCategory)Item.Tag;
            if (n.Owner.State.GetCanDoContractsOf(category, n))
                return;
            // Default message, formatted with the localized category name (itself formatted with
            // the node's name) and the influence needed. The two checks below may replace it; when
            // both fail, the Acutian message wins because it is assigned last.
            string text = String.Format(Language.Current.GetValue("PoliticsWindow_CannotDoDealsOfThatCategory"), String.Format(Language.Current.GetValue("ContractCategory_" + category), n.IndividualName), n.Owner.State.GetInfluenceRequiredToDoContractsOf(category));
            if (!World.Instance.GetCanAndorContractCategoryBeDone(category))
            {
                // Used when the Andor ruling party blocks the category; it shows the current
                // ruling party and the party that would be required.
                text = String.Format(Language.Current.GetValue("PoliticsWindow_CannotDoDealsOfThatCategory_Andors"), Language.Current.GetValue("AndorPartyType_" + World.Instance.AndorRulingParty), Language.Current.GetValue("AndorPartyType_" + World.Instance.GetRequiredAndorRulingPartyForContractCategory(category)));
            }
            if (!n.GetCanAcutianContractCategoryBeDone(category))
            {
                // Used when the docked node's Acutian industry state blocks the category; it names
                // the industry that maps to that category.
                text = String.Format(Language.Current.GetValue("PoliticsWindow_CannotDoDealsOfThatCategory_Acutian"), Language.Current.GetValue("AcutianIndustryType_" + World.Instance.GetAcutianIndustryTypeForContractCategory(category)));
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(text, TooltipLinePriorityType.Normal);
        });
        // No background, left-aligned text and a 20-pixel indent make the deal list read as plain
        // text lines.
        DealCategoryButtons.BackgroundStyle = null;
        DealCategoryButtons.CenterTextHorizontally = false;
        DealCategoryButtons.TextOffset.X = 20;

        
        PoliticalSystemExplanationHeaderLabel = AddLabel(rightWidth, 20, "", BitmapFontType.EarthADGradientColored, 17f);
        PoliticalSystemExplanationHeaderLabel.InnerColor = ColorMath.White;
        PoliticalSystemExplanationLabel = AddLabel(rightWidth, 300, "", BitmapFontType.ZektonWhiteBoldForParagraphsTight, 14f);
        
        // SetFromControls runs after every control exists, and CenterWindow last so the finished
        // layout is centred.
        SetFromControls();

        CenterWindow();
    }
    /// <summary>
    /// Returns the single leader who can receive a general bribe, or null. The player must hold at
    /// least one bribe item with a positive count whose effectiveness against the docked owner's
    /// race is positive; only Thoraxian, Skylaxian, Peltian and Boarine owners have such a leader.
    /// </summary>
    private Alien GetGeneralBribeTarget()
    {
        MetaMapNode n = World.Instance.GetHomeFleetDockedNode();
        if (n == null)
            return null;

        bool hasItem = false;
        // Scans every BribeType from the first member up to Length and stops at the first usable
        // item; an empty inventory or items with zero or negative effectiveness leave hasItem
        // false.
        for (BribeType i = BribeType.RoboticPersonalAssistant; i < BribeType.Length; i++)
        {
            if (World.Instance.PlayerBribeItems[i] <= 0)
                continue;
            if (i.GetData().Effectiveness[n.Owner.Type] <= 0)
                continue;
            hasItem = true;
            break;
        }
        if (!hasItem)
            return null;

        switch (n.Owner.Type)
        {
            case RaceType.Thoraxian:
                return n.HiveQueen;
            case RaceType.Skylaxian:
                // The Skylaxian speaker is world-wide rather than per node, unlike the other three
                // leaders, which are read from the docked node.
                return World.Instance.SkylaxianSpeakerForTheSenate;
            case RaceType.Peltian:
                return n.Spokespeltian;
            case RaceType.Boarine:
                return n.BoarineRegent;
        }

        return null;
    }
    /// <summary>
    /// Returns the Index-th bribe target from a race's list of council members, CEOs or warlords,
    /// or null when no usable bribe item is held, the race has no such list, or Index is out of
    /// range (negative or at least Count).
    /// </summary>
    private Alien GetSpecificBribeTarget(int Index)
    {
        MetaMapNode n = World.Instance.GetHomeFleetDockedNode();
        if (n == null)
            return null;

        bool hasItem = false;
        for (BribeType i = BribeType.RoboticPersonalAssistant; i < BribeType.Length; i++)
        {
            if (World.Instance.PlayerBribeItems[i] <= 0)
                continue;
            if (i.GetData().Effectiveness[n.Owner.Type] <= 0)
                continue;
            hasItem = true;
            break;
        }
        if (!hasItem)
            return null;

        // Evuck council members come from World.Instance and are shared; Acutian CEOs and Burlust
        // warlords belong to the docked node.
        switch (n.Owner.Type)
        {
            case RaceType.Evuck:
                if (Index < 0 || Index >= World.Instance.EvuckCouncilMembers.Count)
                    return null;
                return World.Instance.EvuckCouncilMembers[Index];
            case RaceType.Acutian:
                if (Index < 0 || Index >= n.AcutianCEOs.Count)
                    return null;
                return n.AcutianCEOs[Index];
            case RaceType.Burlust:
                if (Index < 0 || Index >= n.BurlustWarlords.Count)
                    return null;
                return n.BurlustWarlords[Index];
        }

        return null;
    }

    /// <summary>
    /// Hides the window from the next GUI frame on; ReinitializeForNewGame is then called, and this
    /// class adds nothing to it since SubclassReinitializeForNewGame is empty.
    /// </summary>
    public void Close()
    {
        
        ShouldBeDrawnNextGUIFrame = false;
        ReinitializeForNewGame();
    }
    /// <summary>
    /// Returns false without recentring when the fleet is not docked; otherwise recentres each
    /// frame, so the window stays centred after resolution changes, and defers to the base result.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        if (World.Instance.GetHomeFleetDockedNode() == null)
            return false;
        CenterWindow();
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Initializes the layout on first use, so Init runs before PopulateData touches any label.
    /// When no node is docked the window is not shown at all.
    /// </summary>
    public void Show()
    {
        if (!HasInitialized)
            Init();
        MetaMapNode n = World.Instance.GetHomeFleetDockedNode();
        if (n == null)
            return;
        PopulateData();

        ShouldBeDrawnNextGUIFrame = true;
        // The first-time flag lives on the race state, so the notification hook fires once per
        // race, not once per opening.
        if (!n.Owner.State.HasPlayerOpenedPoliticsScreenForThisRace)
        {
            n.Owner.State.HasPlayerOpenedPoliticsScreenForThisRace = true;
            NotificationTypeData.Hook_FirstTimePoliticsScreenForRace(n.Owner.Type);
        }
    }

    /// <summary>
    /// Rebuilds every list and label from current world data. Each list is cleared before it is
    /// refilled, so calling this again (as HandleNotificationOfChangeFromAbilityProcessing does)
    /// replaces content rather than appending to it.
    /// </summary>
    private void PopulateData()
    {
        MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode();
        if (dockedNode == null)
            return;
        // Despite the name, this is the state of the docked node's owning race, and every
        // race-specific branch below switches on it.
        RaceState playerState = dockedNode.Owner.State;
        
        headerText = Language.Current.GetValue("PoliticsWindow_Header_" + playerState.TypeData.Type);
        
        // Cleared first so a race that hits the default branch, or sets no header, shows no stale
        // heading from a previous fill.
        summaryHeaderLabel.SetText("");
        switch (playerState.TypeData.Type)
        {
            case RaceType.Skylaxian:
                #region Skylaxian Logic
                string skylaxianSpeaker = "";
                if (World.Instance.SkylaxianSpeakerForTheSenate != null)
                    skylaxianSpeaker = World.Instance.SkylaxianSpeakerForTheSenate.Name;
                // Elections fall every 30 solar months. Example: SolarMonths = 47.25 gives whole
                // 47, partial 0.25, 30 - (47 % 30) = 13, and 13 - 0.25 = 12.75 months left. At
                // exactly 60.0 the result is a full 30.
                int wholeMonthsPhased = Mathf.FloorToInt((float)World.Instance.SolarMonths);
                float partialMonthsPhased = (float)(World.Instance.SolarMonths - wholeMonthsPhased);
                float monthsUntilNextElection = (30 - (wholeMonthsPhased % 30));
                monthsUntilNextElection -= partialMonthsPhased;
                // If the result is not positive, a full cycle is added so the countdown stays
                // positive.
                if ( monthsUntilNextElection <= 0 )
                    monthsUntilNextElection += 30;
                float secondsUntilNextElection = Configuration.GetSecondsForSolarMonths(monthsUntilNextElection);

                summaryHeaderLabel.SetText(Language.Current.GetValue("SkylaxianDetailsHeader"));
                // Shows the speaker's name (empty if none), the in-game date of the next election,
                // and a short real-time countdown rounded up to whole seconds.
                summaryLabel.SetText(String.Format(Language.Current.GetValue("PoliticsWindow_SkylaxianElection"), skylaxianSpeaker, Configuration.GetStringForSolarMonths(World.Instance.SolarMonths + monthsUntilNextElection, false), Configuration.ToVerySmallTimespanString(Mathf.CeilToInt(secondsUntilNextElection))));
                #endregion
                break;
            case RaceType.Andor:
                #region Andor Logic
                string parliamentTitle = "";
                if (World.Instance.AndorRulingParty != AndorPartyType.None)
                    parliamentTitle = Language.Current.GetValue("AndorPartyType_" + World.Instance.AndorRulingParty);
                int wholeMonthsPhasedAndor = Mathf.FloorToInt((float)World.Instance.SolarMonths);
                float partialMonthsPhasedAndor = (float)(World.Instance.SolarMonths - wholeMonthsPhasedAndor);
                // Same countdown as the Skylaxian branch but on a 60-month cycle. Example:
                // SolarMonths = 47.25 gives 60 - 47 = 13, then 12.75 months.
                float monthsUntilNextElectionAndor = (60 - (wholeMonthsPhasedAndor % 60));
                monthsUntilNextElectionAndor -= partialMonthsPhasedAndor;
                if ( monthsUntilNextElectionAndor <= 0 )
                    monthsUntilNextElectionAndor += 60;
                float secondsUntilNextElectionAndor = Configuration.GetSecondsForSolarMonths(monthsUntilNextElectionAndor);

                summaryHeaderLabel.SetText(Language.Current.GetValue("AndorDetailsHeader"));
                summaryLabel.SetText(String.Format(Language.Current.GetValue("PoliticsWindow_AndorElection"), parliamentTitle, Configuration.GetStringForSolarMonths(World.Instance.SolarMonths + monthsUntilNextElectionAndor, false), Configuration.ToVerySmallTimespanString(Mathf.CeilToInt(secondsUntilNextElectionAndor))));
                #endregion
                break;
            case RaceType.Acutian:
                #region Acutian Logic
                // Acutian quorum timing comes straight from the node's own countdown rather than
                // from a fixed cycle; the seconds are rounded to nearest rather than up.
                float secondsUntilNextQuorum = Configuration.GetSecondsForSolarMonths(dockedNode.MonthsUntilNextAcutianIndustryQuorum);
                summaryHeaderLabel.SetText(Language.Current.GetValue("AcutianQuorumHeader"));
                summaryLabel.SetText(String.Format(Language.Current.GetValue("AcutianQuorum"),  Configuration.GetStringForSolarMonths(World.Instance.SolarMonths + dockedNode.MonthsUntilNextAcutianIndustryQuorum, false), Configuration.ToVerySmallTimespanString(Mathf.RoundToInt(secondsUntilNextQuorum))));
                #endregion
                break;
            case RaceType.Thoraxian:
                #region Thoraxian Logic
                if (dockedNode.HiveQueen != null)
                {
                    string mood = Language.Current.GetValue("ThoraxianQueenMood_Name_" + dockedNode.HiveQueenMood);
                    string timeframeText;
                    // Buckets the months until the queen's next mood swing: below 15 VerySoon, 15
                    // to below 30 Soonish, 30 to below 60 InAWhile, else NotForQuiteAWhile.
                    // Example: 20 months gives Soonish.
                    if (dockedNode.HiveQueenMonthsUntilNextMoodSwing < 15)
                        timeframeText = "VerySoon";
                    else if (dockedNode.HiveQueenMonthsUntilNextMoodSwing < 30)
                        timeframeText = "Soonish";
                    else if (dockedNode.HiveQueenMonthsUntilNextMoodSwing < 60)
                        timeframeText = "InAWhile";
                    else
                        timeframeText = "NotForQuiteAWhile";
                    string timeframe = Language.Current.GetValue("ThoraxianQueenSwingTimeframe_" + timeframeText);

                    summaryHeaderLabel.SetText(Language.Current.GetValue("ThoraxianMoodHeader"));
                    summaryLabel.SetText(String.Format(Language.Current.GetValue("PoliticsWindow_ThoraxianMood"), mood, timeframe));
                }
                else
                {
                    string timeText;
                    // Without a queen, the wait for a new one uses tighter buckets: below 2
                    // VerySoon, 2 to below 5 Soonish, else InAWhile. This text also uses the
                    // ThoraxianQueenSwingTimeframe_ keys.
                    if (dockedNode.MonthsUntilNextHiveQueen < 2)
                        timeText = "VerySoon";
                    else if (dockedNode.MonthsUntilNextHiveQueen < 5)
                        timeText = "Soonish";
                    else
                        timeText = "InAWhile";
                    string timeframe = Language.Current.GetValue("ThoraxianQueenSwingTimeframe_" + timeText);
                    summaryHeaderLabel.SetText(Language.Current.GetValue("ThoraxianQueenMissing"));
                    summaryLabel.SetText(String.Format(Language.Current.GetValue("PoliticsWindow_ThoraxianNewQueen"), timeframe));
                }
                #endregion
                break;
            case RaceType.Peltian:
                #region Peltian Logic
                string speakerPeltian = "";
                if (dockedNode.Spokespeltian != null)
                    speakerPeltian = dockedNode.Spokespeltian.Name;
                summaryHeaderLabel.SetText(Language.Current.GetValue("PeltianProxiesHeader"));
                // Proxy count is shown with thousands separators, e.g. 12345 becomes 12,345; the
                // speaker name is empty when there is no Spokespeltian.
                summaryLabel.SetText(String.Format(Language.Current.GetValue("PeltianProxiesLine"), dockedNode.PeltianVotingProxies.ToString("#,##0"), speakerPeltian));
                #endregion
                break;
            case RaceType.Boarine:
                #region Boarine Logic
                string regent = "";
                string priority = "";
                if (dockedNode.BoarineRegent != null)
                {
                    regent = dockedNode.BoarineRegent.Name;
                    priority = Language.Current.GetValue("BoarineRegentPriority_" + dockedNode.BoarineRegent.BoarinePriority);
                }
                // Positive momentum is shifted up by one before display, while zero or negative
                // values are shown unchanged. Example: 0.5 shows as 1.5, -0.3 as -0.3; the format
                // keeps up to two decimals.
                float popularity = dockedNode.Owner.State.RageMomentum;
                if (popularity > 0)
                    popularity++;
                summaryHeaderLabel.SetText(Language.Current.GetValue("BoarinePriorityHeader"));
                summaryLabel.SetText(String.Format(Language.Current.GetValue("BoarinePriorityLine"), regent, priority, popularity.ToString("0.##")));
                #endregion
                break;
            case RaceType.Evuck:
                #region Evuck Logic
                summaryHeaderLabel.SetText(Language.Current.GetValue("EvuckAnnoyance"));
                // Zero or negative meddling cost uses the plain message; only a positive cost is
                // formatted into the text.
                if (playerState.CreditCostFromPriorMeddling <= 0)
                    summaryLabel.SetText(Language.Current.GetValue("EvuckAnnoyanceZero"));
                else
                    summaryLabel.SetText(String.Format(Language.Current.GetValue("EvuckAnnoyancePositive"), playerState.CreditCostFromPriorMeddling));
                #endregion
                break;
            default:
                summaryHeaderLabel.SetText("");
                summaryLabel.SetText("");
                break;
        }


        // Issue list and its heading are reset before the race switch; races without a case here
        // (the switch has no default) end up with an empty list and heading.
        IssueStancesLabel.SetText("");
        IssueStances.ClearItems();
        switch (playerState.TypeData.Type)
        {
            case RaceType.Skylaxian:
                #region Skylaxian Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Skylaxians"));
                // For each political issue, counts how many power-block positions hold that
                // stance. Example: 2 of 7 blocks gives 100 * 2 / 7 = 28.57, rounded to 29%. With
                // no blocks, total stays 0 and 0% is shown instead of dividing by zero.
                for (PoliticalIssueType issue = PoliticalIssueType.ProWar; issue < PoliticalIssueType.Length; issue++)
                {
                    int count = 0;
                    int total = 0;
                    for (int senatorIndex = 0; senatorIndex < playerState.PolitcalPowerBlockPositions.Count; senatorIndex++)
                    {
                        if (playerState.PolitcalPowerBlockPositions[senatorIndex][issue])
                            count++;
                        total++;
                    }
                    int percentage = 0;
                    if (total > 0)
                        percentage = Mathf.RoundToInt(100f * (float)count / (float)total);
                    IssueStances.AddItem(new TextLine(issue.GetData().Name + " " + percentage + "%", BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, issue));
                }
                #endregion
                break;
            case RaceType.Evuck:
                #region Evuck Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Evucks"));
                for (int i = 0; i < World.Instance.EvuckCouncilMembers.Count; i++)
                {
                    Alien evuck = World.Instance.EvuckCouncilMembers[i];
                    if (evuck.BribePoints > 0)
                    {
                        // Bribe points are scaled by 3.3 and capped at 100 for display. Example:
                        // 165 points shows 50; 400 points gives 121.2, shown as 100. Unbribed
                        // members use the shorter message without a figure.
                        float pretty = evuck.BribePoints / 3.3f;
                        if (pretty > 100)
                            pretty = 100;
                        // Lines wrap to the list's inner width minus 20 pixels and are tagged with
                        // the member's index, which the issue-list mouseover ignores.
                        IssueStances.AddItem(new TextLine(null, String.Format(Language.Current.GetValue("EvuckCouncilMember_Bribed"), evuck.Name, Language.Current.GetValue("EvuckDisposition_" + evuck.EvuckDisposition), pretty.ToString("0.#")), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), i));
                    }
                    else
                    {
                        IssueStances.AddItem(new TextLine(null, String.Format(Language.Current.GetValue("EvuckCouncilMember"), evuck.Name, Language.Current.GetValue("EvuckDisposition_" + evuck.EvuckDisposition)), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), i));
                    }
                }
                #endregion
                break;
            case RaceType.Acutian:
                #region Acutian Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Acutians"));
                for (int i = 0; i < dockedNode.AcutianCEOs.Count; i++)
                {
                    Alien acutian = dockedNode.AcutianCEOs[i];
                    if (acutian.BribePoints > 0)
                    {
                        // CEO bribe points are scaled by 10 instead of 3.3, with the same cap of
                        // 100. Example: 250 points shows 25.
                        float pretty = acutian.BribePoints / 10f;
                        if (pretty > 100)
                            pretty = 100;
                        IssueStances.AddItem(new TextLine(null, String.Format(Language.Current.GetValue("AcutianCEO_Bribed"), acutian.Name, Language.Current.GetValue("AcutianIndustryType_" + acutian.AcutianCEOIndustry), pretty.ToString("0.#")), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), i));
                    }
                    else
                    {
                        IssueStances.AddItem(new TextLine(null, String.Format(Language.Current.GetValue("AcutianCEO"), acutian.Name, Language.Current.GetValue("AcutianIndustryType_" + acutian.AcutianCEOIndustry)), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), i));
                    }
                }
                // A small blank line separates the CEO list from the top-industries heading added
                // next.
                IssueStances.AddItem(new TextLine(" ", BitmapFontType.EarthADGradientColored, 10f, ColorMath.White));
                IssueStances.AddItem(new TextLine(Language.Current.GetValue("AcutianTopIndustries"), BitmapFontType.EarthADGradientColored, 17f, ColorMath.White));
                List<AcutianIndustryType> industryTypes = new List<AcutianIndustryType>();
                // Collects only industries with a positive value on this node, then orders them by
                // value descending with ties broken by localized name, so equal values appear
                // alphabetically.
                for (AcutianIndustryType industry = AcutianIndustryType.Transportation; industry < AcutianIndustryType.Length; industry++)
                {
                    int tempVal = dockedNode.GetAcutianIndustryValue(industry);
                    if ( tempVal <= 0 )
                        continue;
                    industryTypes.Add(industry);
                }
                industryTypes.Sort(delegate (AcutianIndustryType Left, AcutianIndustryType Right)
                {
                    int val = dockedNode.GetAcutianIndustryValue(Right).CompareTo(dockedNode.GetAcutianIndustryValue(Left));
                    if (val != 0)
                        return val;
                    val = Language.Current.GetValue("AcutianIndustryType_" + Left).CompareTo(Language.Current.GetValue("AcutianIndustryType_" + Right));
                    return val;
                });
                for (int i = 0; i < industryTypes.Count; i++)
                {
                    AcutianIndustryType type = industryTypes[i];
                    int tempVal = dockedNode.GetAcutianIndustryValue(type);
                    if (tempVal <= 0)
                        continue;
                    IssueStances.AddItem(new TextLine(null, Language.Current.GetValue("AcutianIndustryType_" + type) + " (" + tempVal + ")", BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), type));
                }
                
                #endregion
                break;
            case RaceType.Burlust:
                #region Burlust Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Burlusts"));
                for (int i = 0; i < dockedNode.BurlustWarlords.Count; i++)
                {
                    Alien burlust = dockedNode.BurlustWarlords[i];
                    // Each warlord line uses a prime-warlord or plain-warlord message depending on
                    // BurlustIsPrimeWarlord, followed by the warlord's leverage.
                    IssueStances.AddItem(new TextLine(null, String.Format(burlust.BurlustIsPrimeWarlord ? Language.Current.GetValue("BurlustPrimeWarlord") : Language.Current.GetValue("BurlustWarlord"), burlust.Name, burlust.Leverage), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), i));
                }
                #endregion
                break;
            case RaceType.Boarine:
                #region Boarine Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Boarines"));
                if (dockedNode.BoarineRegent != null)
                {
                    IssueStances.AddItem(new TextLine(null, dockedNode.BoarineRegent.Name, BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), 0));
                }
                #endregion
                break;
            case RaceType.Peltian:
                #region Peltian Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Peltians"));
                if (dockedNode.Spokespeltian != null)
                {
                    IssueStances.AddItem(new TextLine(null, String.Format(Language.Current.GetValue("PoliticsWindow_IssueStances_PeltianName"), dockedNode.Spokespeltian.Name), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), 0));
                }
                #endregion
                break;
            case RaceType.Thoraxian:
                #region Thoraxian Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Thoraxians"));
                if (dockedNode.HiveQueen != null)
                {
                    IssueStances.AddItem(new TextLine(null, Language.Current.GetValue("PoliticsWindow_Thoraxians_QueenPresent"), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), 0));
                }
                else
                    IssueStances.AddItem(new TextLine(null, Language.Current.GetValue("PoliticsWindow_Thoraxians_QueenMissing"), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), 0));
                #endregion
                break;
            case RaceType.Andor:
                #region Andor Logic
                IssueStancesLabel.SetText(Language.Current.GetValue("PoliticsWindow_IssueStances_Andors"));
                // Copies the shared speaker list so sorting does not reorder
                // World.Instance.AndorPartySpeakers.
                List<Alien> andorSpeakers = new List<Alien>();
                for (int i = 0; i < World.Instance.AndorPartySpeakers.Count; i++)
                {
                    Alien andor = World.Instance.AndorPartySpeakers[i];
                    andorSpeakers.Add(andor);
                }
                // Speakers are ordered by their party's parliament count, largest first, with ties
                // broken by localized party name. Example: counts 40, 25, 25 keep the 40-seat
                // party first and put the two 25-seat parties in name order.
                andorSpeakers.Sort(delegate (Alien Left, Alien Right)
                {
                    int val = World.Instance.AndorParliament[Right.AndorIsSpeakerFor].CompareTo(World.Instance.AndorParliament[Left.AndorIsSpeakerFor]);
                    if (val != 0)
                        return val;
                    val = Language.Current.GetValue("AndorPartyType_" + Left.AndorIsSpeakerFor).CompareTo(Language.Current.GetValue("AndorPartyType_" + Right.AndorIsSpeakerFor));
                    return val;
                });
                for (int i = 0; i < andorSpeakers.Count; i++)
                {
                    Alien andor = andorSpeakers[i];
                    // Tagged with the speaker's AndorPartyType, which is the one tag type the
                    // issue-list mouseover turns into a party-description tooltip.
                    IssueStances.AddItem(new TextLine(null, String.Format(Language.Current.GetValue("AndorPartySpeaker"), andor.Name, Language.Current.GetValue("AndorPartyType_" + andor.AndorIsSpeakerFor), World.Instance.AndorParliament[andor.AndorIsSpeakerFor]), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, Mathf.RoundToInt(IssueStances.childBounds.width - 20), andor.AndorIsSpeakerFor));
                }
                #endregion
                break;
        }

        
        string influenceString = playerState.GetInfluenceString();
        InfluenceLabel.SetText(String.Format(Language.Current.GetValue("PoliticsWindow_Influence"), playerState.TypeData.NamePlural));
        InfluenceFactorType mostSigInfluence = playerState.GetMostSignificantInfluenceFactor();
        string raceSpecificInfluence = mostSigInfluence.GetData().GetRaceSpecificDescription(playerState.TypeData.Type);
        // The explanation shows the raw influence string, a blank line, then the description of
        // whichever influence factor currently matters most for this race.
        raceSpecificInfluence = influenceString + "\n\n" + raceSpecificInfluence;
        InfluenceExplanationLabel.SetText(raceSpecificInfluence);


        
        AttitudesTextlines.ClearItems();
        // The first line is an untagged heading, so the attitude mouseover skips it.
        AttitudesTextlines.AddItem(new TextLine(playerState.TypeData.Name + " " + Language.Current.GetValue("AttitudesPrefix"), BitmapFontType.EarthADGradientColored, 17f, ColorMath.White));
        for (int i = 0; i < World.Instance.Races.Count; i++)
        {
            RaceState other = World.Instance.Races[i];
            // Skips the docked owner itself by reference, so each other race in
            // World.Instance.Races gets exactly one line.
            if (other == playerState)
                continue;
             
            string attitudeValueString = playerState.GetAttitudeString(other.TypeData.Type);
            // The race's ColorHex is prefixed to its name so the name is drawn in that race's
            // colour.
            AttitudesTextlines.AddItem(new TextLine(String.Format(Language.Current.GetValue("AttitudesLine"), other.TypeData.ColorHex + other.TypeData.Name, attitudeValueString), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, other));
        }




        





        #region Deal Category

        // Starts from the race's configured political deal categories and drops
        // Political_Federation in the Invasion, Betrayal and TechRace modes.
        List<ContractCategory> options = new List<ContractCategory>();
        for (int i = 0; i < playerState.TypeData.PoliticalDealCategories.Count; i++)
        {
            ContractCategory category = playerState.TypeData.PoliticalDealCategories[i];
            if (category == ContractCategory.Political_Federation && (World.Instance.GameMode == GameModeType.Invasion_EXP1 || World.Instance.GameMode == GameModeType.Betrayal_EXP1 || World.Instance.GameMode == GameModeType.TechRace_EXP2))
            {
                continue;
            }
            options.Add(category);
        }
        // Orders categories by GetContractCategoryOrderIndex, then by localized name. Example:
        // GeneralAgenda (0) comes before Speeches (1), any unlisted category (1000), Federation
        // (10000) and the Andor party categories (20000).
        options.Sort(delegate(ContractCategory Left, ContractCategory Right)
        {
            int val = GetContractCategoryOrderIndex(Left).CompareTo(GetContractCategoryOrderIndex(Right));
            if (val != 0)
                return val;
            val = Language.Current.GetValue("ContractCategory_" + Left).CompareTo(Language.Current.GetValue("ContractCategory_" + Right));
            return val;
        });

        // Cleared here, once, so the fixed categories, Acutian industries, Andor parties and bribe
        // lines below all append to one fresh list in that order.
        DealCategoryButtons.ClearItems();
        for (int i = 0; i < options.Count; i++)
        {
            ContractCategory ctt = options[i];

            Color color;
            // Lines the player can act on are white; blocked ones are light red, and only blocked
            // ones get the hover tooltip explaining why.
            if (playerState.GetCanDoContractsOf(ctt, dockedNode))
                color = ColorMath.White;
            else
                color = ColorMath.LightRed;
            
            String firstStringParam = GetFirstStringParamForCategory(dockedNode, ctt);
            TextLine line = new TextLine(String.Format(Language.Current.GetValue("ContractCategory_" + ctt), firstStringParam), BitmapFontType.ZektonWhiteBold, 13f, color, ctt);
            DealCategoryButtons.AddItem(line);

            // After each warlord category, a bribe line for the matching entry in the Burlust
            // warlord list (positions 0, 1 and 2) is inserted right below it.
            // GetSpecificBribeTarget returns null, so no line is added, for non-Burlust owners or
            // when no usable bribe item is held.
            switch ( ctt )
            {
                case ContractCategory.Political_PrimeWarlord:
                    Alien em = GetSpecificBribeTarget(0);
                    if (em == null)
                        break;
                    line = new TextLine(String.Format(Language.Current.GetValue("ContractCategory_Bribe_" + ctt), em.Name), BitmapFontType.ZektonWhiteBold, 13f, ColorMath.White, em);
                    DealCategoryButtons.AddItem(line);
                    break;
                case ContractCategory.Political_FirstNonPrimeWarlord:
                    Alien em2 = GetSpecificBribeTarget(1);
                    if (em2 == null)
                        break;
                    line = new TextLine(String.Format(Language.Current.GetValue("ContractCategory_Bribe_" + ctt), em2.Name), BitmapFontType.ZektonWhiteBold, 13f, ColorMath.White, em2);
                    DealCategoryButtons.AddItem(line);
                    break;
                case ContractCategory.Political_SecondNonPrimeWarlord:
                    Alien em3 = GetSpecificBribeTarget(2);
                    if (em3 == null)
                        break;
                    line = new TextLine(String.Format(Language.Current.GetValue("ContractCategory_Bribe_" + ctt), em3.Name), BitmapFontType.ZektonWhiteBold, 13f, ColorMath.White, em3);
                    DealCategoryButtons.AddItem(line);
                    break;
            }
        }

        // Acutian nodes also list every industry as a deal line. Industries whose CEO is present
        // on the node come first, then higher industry values; the line's tag is the contract
        // category mapped from that industry.
        if (dockedNode.Owner.Type == RaceType.Acutian)
        {
            List<AcutianIndustryType> optionsT2 = new List<AcutianIndustryType>();
            for (AcutianIndustryType type = AcutianIndustryType.Transportation; type < AcutianIndustryType.Length; type++)
            {
                optionsT2.Add(type);
            }
            optionsT2.Sort(delegate (AcutianIndustryType Left, AcutianIndustryType Right)
            {
                bool ceoPresentLeft = false;
                bool ceoPresentRight = false;
                for (int i = 0; i < dockedNode.AcutianCEOs.Count; i++)
                {
                    Alien a = dockedNode.AcutianCEOs[i];
                    if (a.AcutianCEOIndustry == Left)
                        ceoPresentLeft = true;
                    if (a.AcutianCEOIndustry == Right)
                        ceoPresentRight = true;
                }
                // The bool comparison puts true before false because Right is compared to Left: a
                // Left with a CEO and a Right without gives -1.
                int val = ceoPresentRight.CompareTo(ceoPresentLeft);
                if (val != 0)
                    return val;
                val = dockedNode.GetAcutianIndustryValue(Right).CompareTo(dockedNode.GetAcutianIndustryValue(Left));
                return val;
            });
            for (int i = 0; i < optionsT2.Count; i++)
            {
                AcutianIndustryType type = optionsT2[i];
                
                ContractCategory ctt = World.Instance.GetContractCategoryForAcutianIndustry(type);
                Color color;
                if (playerState.GetCanDoContractsOf(ctt, dockedNode))
                    color = ColorMath.White;
                else
                    color = ColorMath.LightRed;

                TextLine line = new TextLine(String.Format(Language.Current.GetValue("AcutianIndustryType_" + type), dockedNode.IndividualName), BitmapFontType.ZektonWhiteBold, 13f, color, ctt);
                DealCategoryButtons.AddItem(line);

                // The loop position i is used as the CEO index here, so the bribe line after the
                // i-th sorted industry is for the i-th CEO in the node's list; positions past the
                // CEO count return null and add no line.
                Alien em = GetSpecificBribeTarget(i);
                if (em != null)
                {
                    line = new TextLine(String.Format(Language.Current.GetValue("ContractCategory_Bribe"), em.Name), BitmapFontType.ZektonWhiteBold, 13f, ColorMath.White, em);
                    DealCategoryButtons.AddItem(line);
                }
            }
        }

        // Andor nodes get one deal line per party that has a speaker, sorted like the speaker list
        // above by parliament count and then by name.
        if (dockedNode.Owner.Type == RaceType.Andor)
        {
            List<AndorPartyType> optionsT2 = new List<AndorPartyType>();
            for ( int i = 0; i < World.Instance.AndorPartySpeakers.Count; i++)
            {
                Alien a = World.Instance.AndorPartySpeakers[i];
                optionsT2.Add(a.AndorIsSpeakerFor);
            }
            optionsT2.Sort(delegate (AndorPartyType Left, AndorPartyType Right)
            {
                int val = World.Instance.AndorParliament[Right].CompareTo(World.Instance.AndorParliament[Left]);
                if (val != 0)
                    return val;
                val = Language.Current.GetValue("AndorPartyType_" + Left).CompareTo(Language.Current.GetValue("AndorPartyType_" + Right));
                return val;
            });
            for (int i = 0; i < optionsT2.Count; i++)
            {
                ContractCategory ctt = World.Instance.GetContractCategoryForAndorParty(optionsT2[i]);
                Color color;
                if (playerState.GetCanDoContractsOf(ctt, dockedNode))
                    color = ColorMath.White;
                else
                    color = ColorMath.LightRed;
                
                // When the party's category is currently allowed (white), the AndorRulingParty
                // text is appended to the party name; blocked parties show the name alone.
                TextLine line = new TextLine(String.Format(Language.Current.GetValue("AndorPartyType_" + optionsT2[i]), dockedNode.IndividualName) + (color == ColorMath.White ? Language.Current.GetValue("AndorRulingParty") : ""), BitmapFontType.ZektonWhiteBold, 13f, color, ctt);
                DealCategoryButtons.AddItem(line);
            }
        }

        // At most one general bribe line, added after all category lines; Boarine falls to the
        // default text with the regent's name.
        Alien bribeTarget = GetGeneralBribeTarget();
        if (bribeTarget != null)
        {
            String bribeString = "";
            switch (dockedNode.Owner.Type)
            {
                case RaceType.Thoraxian:
                    bribeString = Language.Current.GetValue("BribeHiveQueen");
                    break;
                case RaceType.Skylaxian:
                    bribeString = Language.Current.GetValue("GiftTributeToSenate");
                    break;
                case RaceType.Peltian:
                    bribeString = Language.Current.GetValue("BribeSpokespeltian");
                    break;
                default:
                    bribeString = String.Format(Language.Current.GetValue("ContractCategory_Bribe"), bribeTarget.Name);
                    break;
            }

            TextLine line = new TextLine(bribeString, BitmapFontType.ZektonWhiteBold, 13f, ColorMath.White, bribeTarget);
            DealCategoryButtons.AddItem(line);
        }

        // Evuck owners get one bribe line per council member; each line is skipped when
        // GetSpecificBribeTarget returns null, for example when no usable bribe item is held.
        if (dockedNode.Owner.Type == RaceType.Evuck)
        {
            for (int i = 0; i < World.Instance.EvuckCouncilMembers.Count; i++)
            {
                Alien em = GetSpecificBribeTarget(i);
                if (em != null)
                {
                    TextLine line = new TextLine(String.Format(Language.Current.GetValue("ContractCategory_Bribe"), em.Name), BitmapFontType.ZektonWhiteBold, 13f, ColorMath.White, em);
                    DealCategoryButtons.AddItem(line);
                }
            }
        }

        #endregion


        PoliticalSystemExplanationHeaderLabel.SetText(String.Format(Language.Current.GetValue("PoliticsWindow_PoliticalSystemExplanation"), playerState.TypeData.Name));
        PoliticalSystemExplanationLabel.SetText(dockedNode.Owner.GetPoliticalSystemExplanationString());
    }
    /// <summary>
    /// Returns the text placed into a category's display format: the node's name by default. For
    /// the three warlord categories it is the warlord's name, or the node name when that warlord is
    /// missing, wrapped in the MakeDealWith format.
    /// </summary>
    public static string GetFirstStringParamForCategory(MetaMapNode dockedNode, ContractCategory i)
    {
        string firstStringParam = dockedNode.IndividualName;
        switch (i)
        {
            case ContractCategory.Political_PrimeWarlord:
                Alien prime = dockedNode.GetPrimeBurlustWarlord();
                if (prime != null)
                    firstStringParam = prime.Name;
                firstStringParam = String.Format(Language.Current.GetValue("MakeDealWith"), firstStringParam);
                break;
            case ContractCategory.Political_FirstNonPrimeWarlord:
                Alien f = dockedNode.GetFirstNonPrimeBurlustWarlord();
                if (f != null)
                    firstStringParam = f.Name;
                firstStringParam = String.Format(Language.Current.GetValue("MakeDealWith"), firstStringParam);
                break;
            case ContractCategory.Political_SecondNonPrimeWarlord:
                Alien s = dockedNode.GetSecondNonPrimeBurlustWarlord();
                if (s != null)
                    firstStringParam = s.Name;
                firstStringParam = String.Format(Language.Current.GetValue("MakeDealWith"), firstStringParam);
                break;
        }
        return firstStringParam;
    }

    /// <summary>
    /// Rebuilds all window content from current world state after an ability has changed it.
    /// </summary>
    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        PopulateData();
    }


    /// <summary>
    /// Cancel closes the window and reports the key as handled; every other binding returns false
    /// so it is not consumed here.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch ( Bind )
        {
             case KeyBind.Cancel:
                Close();
                return true;
                     
        }
        return false;
    }
    #endregion
    #region Overrides
    #region bool DoBlockingWindowNonGUIRenderLogic()
    /// <summary>
    /// Draws the docked race's full-screen background, or the black-market image for unowned nodes,
    /// and returns true only when an image was drawn. It returns false when nothing is docked or
    /// the image is still loading.
    /// </summary>
    public override bool DoBlockingWindowNonGUIRenderLogic(UnityRenderer R)
    {
        GameImage bgImage = null;
        // Passes false to GetHomeFleetDockedNode here, unlike the parameterless calls used
        // elsewhere in the window.
        MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(false);
        if (dockedNode != null)
        {
            if (dockedNode.Owner.Type == RaceType.None)
                bgImage = imgBlackMarket;
            else
                bgImage = dockedNode.Owner.BackgroundImage;
        }

        if (bgImage != null && !bgImage.CheckIfNeedsToLoad())
        {
            Game.Instance.DrawSingleWholeScreenBackgroundImage(R, bgImage, DrawLayer.PreGUI_FreestandingStuffBySeries);
            return true;
        }
        else
            return false;
    }
    #endregion
    #region void DoNonGUIRenderStuff()
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        //draw a light background behind the whole window
        ZenmevelPoint start = Game.Instance.GetOffsetBasedOn1920x1080Display_Outer(0,0);
        // Overlay alpha runs from 0.5 to 1.0 as Game.BackgroundAlpha goes from 0 to 1; for
        // example, 0.4 gives 0.5 + 0.2 = 0.7.
        R.DrawImage(Game.imgBoundingBox, start.X, start.Y, ColorMath.FromAlphaAndColor(ColorMath.White, 0.5f + (Game.BackgroundAlpha / 2.0f)), ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffBySeries);

        // The header is centred at x = 512 in 1024x720 inner coordinates, i.e. the horizontal
        // middle of that area, and autosized within 1000 units.
        ZenmevelPoint pos = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 15);
        R.DrawSpriteTextAutosized(headerText, pos.X, pos.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradient, 20f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);

        //draw the close button
        ZenmevelPoint closePos = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        // The first delegate handles the close button itself and closes on the first unhandled
        // left press. The second handles clicks outside the window, and both return true in every
        // case.
        Game.Instance.EnableStandardCloseButton(R, closePos.X, closePos.Y, delegate(ZenmevelMouseInput input)
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                Close();
                return true;
            }
            return true;
        },
        delegate(ZenmevelMouseInput input)
        {
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // Closes when the click lies more than half of 1024 pixels from the screen centre
                // horizontally, or more than half of 720 vertically. Example: on a 1920-wide
                // screen, a click at x = 300 is |960 - 300| = 660 > 512, so the window closes.
                int diffX = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (diffX > 1024 / 2)
                {
                    Close();
                    return true;
                }
                int diffY = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (diffY > 720 / 2)
                {
                    Close();
                    return true;
                }
            }
            return true;
        });
    }
    #endregion
    #endregion
    /// <summary>
    /// Sort key for deal categories, lower first: GeneralAgenda 0, Speeches 1, anything not listed
    /// 1000, Federation 10000, and every Andor party category 20000, so party deals sink to the end
    /// of the fixed category list.
    /// </summary>
    public int GetContractCategoryOrderIndex(ContractCategory Category)
    {
        switch (Category)
        {
            case ContractCategory.Political_Federation:
                return 10000;
            case ContractCategory.Political_GeneralAgenda:
                return 0;
            case ContractCategory.Political_Speeches:
                return 1;
            case ContractCategory.Political_AndorParty_Roboticists:
            case ContractCategory.Political_AndorParty_Samaritans:
            case ContractCategory.Political_AndorParty_TradeUnion:
            case ContractCategory.Political_AndorParty_Technologists:
            case ContractCategory.Political_AndorParty_Pluralists:
            case ContractCategory.Political_AndorParty_Federationists:
            case ContractCategory.Political_AndorParty_Pacifiers:
            case ContractCategory.Political_AndorParty_Environmentalists:
            case ContractCategory.Political_AndorParty_Economists:
            case ContractCategory.Political_AndorParty_Criminologists:
            case ContractCategory.Political_AndorParty_Pharmacists:
            case ContractCategory.Political_AndorParty_Peacebrokers:
            case ContractCategory.Political_AndorParty_Abstainers:
                return 20000;
        }
        return 1000;
    }
}
