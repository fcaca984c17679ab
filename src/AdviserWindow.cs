/*
 * Builds and draws a full-screen adviser panel, a single scrolling list of notes grouped under
 * header entries. Each time it opens, PopulateData rebuilds four categories in a fixed order:
 * suggested allies, top non-allied powers, military technology the player lacks, and technology to
 * focus on. Every category fills the shared workingItems list between StartPopulation and
 * FinishPopulation, and FinishPopulation moves those items into the custom-draw button list behind
 * a localized header. Clicking an entry opens a popup with its full text. Cancel, the close
 * button, or a click outside the 1024x720 area hides the window.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class AdviserWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so all access goes through this field.
    /// </summary>
    public static AdviserWindow Instance = new AdviserWindow();
    private AdviserWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldDrawUnderlyingBox = false;
        this.OverrideBackgroundStyle = Game.defPanel;
    }

    /// <summary>
    /// Scrolling list that draws every AdviserNote; it is created in SubclassInit and stays null
    /// until then.
    /// </summary>
    private ZenmevelCustomDrawButtons<AdviserNote> buttons;
    /// <summary>
    /// Scratch list for the category currently being built; it is emptied by StartPopulation and
    /// again by FinishPopulation.
    /// </summary>
    private List<AdviserNote> workingItems = new List<AdviserNote>();

    /// <summary>
    /// Scratch list of candidate races for the two race categories; each category clears it when it
    /// is done.
    /// </summary>
    private List<RaceState> workingRaces = new List<RaceState>();

    #region Subclasses
    protected override void SubclassReinitializeForNewGame()
    {
        // The null check covers a new game starting before this window was ever initialized.
        if (this.buttons != null)
            this.buttons.ClearItems();
    }
    protected override void SubclassInit()
    {
        int width = 850; int height = 40;
        // Each row is 850x40 inside an 850x640 list area, so 16 rows fit at once. A click on any
        // row shows the note's title and untruncated text in a popup.
        buttons = AddCustomDrawButtons<AdviserNote>(width, height * 16, width, height, null, new ZenmevelCustomDrawItemClicked<AdviserNote>((ClickedItem, ScreenDrawRect, ClickPoint, IsDoubleClick, IsRightClick) =>
        {
            Game.Instance.ShowPopup(ClickedItem.Title, ClickedItem.FullText);
        }), (Item) => { },
            new ZenmevelCustomDrawItemDelegate<AdviserNote>((Item, R, DrawLayer, ScreenDrawRect, Alpha) =>
            {
                Color color = ColorMath.FromAlphaAndColor(ColorMath.White, Alpha);
                Color textColor = ColorMath.FromAlphaAndColor(ColorMath.Gray, Alpha);

                BitmapFontType titleFont = BitmapFontType.ZektonWhiteBold;
                float titleSize = 14;

                BitmapFontType bodyFont = BitmapFontType.ZektonWhiteBold;
                float bodySize = 13;

                ZenmevelPoint drawLocation;
                drawLocation.X = ScreenDrawRect.X + 10;
                drawLocation.Y = ScreenDrawRect.Y;

                // Rows start 16 units in from the row's left edge. Header rows shift the text 32
                // more to make room for the info icon, and use a larger orange title font.
                drawLocation.X += 6;
                if (Item.IsHeader)
                {
                    R.DrawImage(Game.imgInfo, drawLocation.X, drawLocation.Y + 8, color, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
                    drawLocation.X += 32;
                    titleFont = BitmapFontType.UnispaceGlowOrange;
                    titleSize = 15;
                }

                R.DrawSpriteText(Item.Title, drawLocation.X, drawLocation.Y, titleSize, color, titleFont, DrawIn.ScreenUnits, DrawLayer);

                // The preview sits 14 units below the title, or 16 for ordinary rows, and uses the
                // gray text color.
                drawLocation.Y += 14;
                if (!Item.IsHeader)
                    drawLocation.Y += 2;
                R.DrawSpriteText(Item.GetFullTextPreview(), drawLocation.X, drawLocation.Y, bodySize, textColor, bodyFont, DrawIn.ScreenUnits, DrawLayer);
            })
        );

        this.buttons.CenterTextHorizontally = false;
        this.buttons.TextOffset.X = 20;
        this.buttons.SecondaryTextOffset.X = 40;
        this.buttons.SecondaryTextOffset.Y = 16;
        this.buttons.NonHighlightedItemStyle = Game.defButton;
        this.buttons.BackgroundStyle = null;

        this.AddButton(200, 26, Language.Current.GetValue("PlayerNotes"),
            (isClick) =>
            {
                PlayerNotesWindow.Instance.Show();

            });

        this.SetFromControls();

        this.CenterWindow();
    }

    private void PopulateData()
    {
        // The list is rebuilt from scratch on every Show, so each category reflects the world
        // state at the moment the window opens.
        this.buttons.ClearItems();

        this.PopulateCategory_SuggestedAllies();

        this.PopulateCategory_TopNonAlliedPowers();

        this.PopulateCategory_MilitaryTechnologyYouAreBehindOn();

        this.PopulateCategory_TechnologyYouShouldFocusOn();
    }

    private void PopulateCategory_SuggestedAllies()
    {
        // In Betrayal mode this category returns before StartPopulation and adds no header at all,
        // so the section is missing from the list entirely.
        GameModeType mode = World.Instance.GameMode;
        if (mode == GameModeType.Betrayal_EXP1)
            return;

        this.StartPopulation();

        RaceState race;

        // Candidates are living races in no alliance whose influence is above -90; a race at
        // exactly -90 is excluded.
        for (int i = 0; i < World.Instance.Races.Count; i++)
        {
            race = World.Instance.Races[i];
            if (!race.GetIsStillAlive())
                continue;
            if (race.CurrentAlliance != AllianceType.None)
                continue;
            if (race.Influence <= -90)
                continue;
            this.workingRaces.Add(race);
        }
        // The largest armada count must be stored before sorting, because del_AllyRank reads
        // val_LargestArmadas to choose its weights.
        this.val_LargestArmadas = World.Instance.GetRaceTopscoreI(this.workingRaces, (Race) => { return Race.GetTotalArmadas(); });
        World.Instance.SortAndEliminateRacesByScoreD(this.workingRaces, 3, false, this.del_AllyRank);

        for (int i = 0; i < this.workingRaces.Count; i++)
        {
            race = this.workingRaces[i];
            // The title is the race's color code followed by its plural name; with debug output
            // on, the sort score is appended. The body format receives six value/rank pairs plus a
            // trailing empty argument.
            this.workingItems.Add(new AdviserNote(false,
                race.TypeData.ColorHex + race.TypeData.NamePlural + (Game.Instance.DebugOutputOn ? " " + race.WorkingScoreForSortOnlyD : ""),
                string.Format(Language.Current.GetValue("Adviser_SuggestedAllyInfo"),
                race.GetTotalOwnedPlanetCompatibility().ToString("0.00"),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetTotalOwnedPlanetCompatibility(); }),
                race.GetTotalArmadas(),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetTotalArmadas(); }),
                race.GetTotalEffectiveArmadaPower().ToString("#,##0"),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetTotalEffectiveArmadaPower(); }),
                race.GetNumberOfOwnedPlanets(),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetNumberOfOwnedPlanets(); }),
                World.Instance.GetScienceMultiplier(race.ResearchedTechs, race.TypeData.Type).ToString("0.00"),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return World.Instance.GetScienceMultiplier(thisRace.ResearchedTechs, thisRace.TypeData.Type); }),
                race.GetNumberOfResearchedTechs(),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetNumberOfResearchedTechs(); }),
                "")));
        }

        this.workingRaces.Clear();

        this.FinishPopulation(false,
            "Adviser_SuggestedAllies_" + World.Instance.GameMode, "Adviser_SuggestedAllies_Desc_" + World.Instance.GameMode,
            "Adviser_NoSuggestedAllies_Header", World.Instance.HasFederationFormed ? "Adviser_NoSuggestedAllies_Federation" : "Adviser_NoSuggestedAllies_NoFederation");
    }
    /// <summary>
    /// Set only by PopulateCategory_SuggestedAllies just before sorting; it switches del_AllyRank
    /// between two weightings.
    /// </summary>
    int val_LargestArmadas = 0;
    /// <summary>
    /// Score used to rank ally candidates. Every weighted sum is multiplied by the planet count, so
    /// a race with zero planets always scores 0. Example with compatibility 2.0, armada power 500,
    /// science multiplier 1.5, 4 techs and 3 planets: when the largest armada count is under 10,
    /// (2000+500+15+40)*3 = 7665; otherwise (200+500+3+400)*3 = 3309.
    /// </summary>
    private double del_AllyRank(RaceState Race)
    {
        double toReturn = 0;
        if (this.val_LargestArmadas < 10)
        {
            toReturn = Race.GetTotalOwnedPlanetCompatibility() * 1000;
            toReturn += Race.GetTotalEffectiveArmadaPower();
            toReturn += World.Instance.GetScienceMultiplier(Race.ResearchedTechs, Race.TypeData.Type) * 10;
            toReturn += Race.GetNumberOfResearchedTechs() * 10;
            toReturn *= Race.GetNumberOfOwnedPlanets();
        }
        else
        {
            toReturn = Race.GetTotalOwnedPlanetCompatibility() * 100;
            toReturn += Race.GetTotalEffectiveArmadaPower();
            toReturn += World.Instance.GetScienceMultiplier(Race.ResearchedTechs, Race.TypeData.Type) * 2;
            toReturn += Race.GetNumberOfResearchedTechs() * 100;
            toReturn *= Race.GetNumberOfOwnedPlanets();
        }
        return toReturn;
    }

    private void PopulateCategory_TopNonAlliedPowers()
    {
        this.StartPopulation();

        RaceState race;

        // Candidates are living races that are not in the federation and are neither
        // Obscura-invaded nor Betrayal-controlled.
        for (int i = 0; i < World.Instance.Races.Count; i++)
        {
            race = World.Instance.Races[i];
            if (!race.GetIsStillAlive())
                continue;
            if (race.CurrentAlliance == AllianceType.Federation)
                continue;
            if (race.IsObscuraInvadedRace || race.IsBetrayalControlledRace)
                continue;
            this.workingRaces.Add(race);
        }
        World.Instance.SortAndEliminateRacesByScoreD(this.workingRaces, 3, false, this.del_EnemyRank);

        for (int i = 0; i < this.workingRaces.Count; i++)
        {
            race = this.workingRaces[i];
            this.workingItems.Add(new AdviserNote(false,
                race.TypeData.ColorHex + race.TypeData.NamePlural + (Game.Instance.DebugOutputOn ? " " + race.WorkingScoreForSortOnlyD : ""),
                string.Format(Language.Current.GetValue("Adviser_TopNonAlliedPowerInfo"),
                race.GetTotalOwnedPlanetCompatibility().ToString("0.00"),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetTotalOwnedPlanetCompatibility(); }),
                race.GetTotalArmadas(),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetTotalArmadas(); }),
                race.GetTotalEffectiveArmadaPower().ToString("#,##0"),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetTotalEffectiveArmadaPower(); }),
                race.GetNumberOfOwnedPlanets(),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetNumberOfOwnedPlanets(); }),
                race.GetEffectiveTotalGroundPower(),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetEffectiveTotalGroundPower(); }),
                race.GetTotalPopulationOfAllProfessions(),
                World.Instance.GetRankOfRaceD(race, (thisRace) => { return thisRace.GetTotalPopulationOfAllProfessions(); }),
                "")));
        }

        this.workingRaces.Clear();

        this.FinishPopulation(false,
            "Adviser_TopNonAlliedPowers_" + World.Instance.GameMode, "Adviser_TopNonAlliedPowers_Desc_" + World.Instance.GameMode, 
            "Adviser_NoTopNonAlliedPowers_Header", "Adviser_NoTopNonAlliedPowers");
    }

    /// <summary>
    /// Ground power counts at one thirtieth of armada power before the result is multiplied by the
    /// planet count. Example: armada power 1000, ground power 3000 and 4 planets gives (1000+100)*4
    /// = 4400.
    /// </summary>
    private double del_EnemyRank(RaceState Race)
    {
        double toReturn = 0;
        toReturn = Race.GetTotalEffectiveArmadaPower();
        toReturn += Race.GetEffectiveTotalGroundPower()/30d;
        toReturn *= Race.GetNumberOfOwnedPlanets(true);
        return toReturn;
    }

    private void PopulateCategory_MilitaryTechnologyYouAreBehindOn()
    {
        // If either the technology tree or the black market is disabled, this category returns
        // before StartPopulation, so neither its header nor its entries appear.
        if (!GameMechanicType.TechnologyTree.GetData().GetIsEnabled() ||
            !GameMechanicType.BlackMarket.GetData().GetIsEnabled())
            return;

        this.StartPopulation();

        RaceState race;
        for (TechType type = TechType.SolettaArray; type < TechType.Length; type++)
        {
            if (World.Instance.PlayerTechs[type])
                continue; //already got it, so can't be behind on it

            // who lists every living race that already has the tech. whoFirstLevel lists those
            // among them with no invalidating reasons for the player learning it from them.
            // whoOtherRaces lists races without the tech that have no invalidating reasons for
            // researching it themselves.
            string who = "";
            string whoFirstLevel = "";
            string whoOtherRaces = "";

            for (int i = 0; i < World.Instance.Races.Count; i++)
            {
                race = World.Instance.Races[i];
                if (!race.GetIsStillAlive())
                    continue;

                if (race.ResearchedTechs[type])
                {
                    if (who != "")
                        who += ", ";
                    who += race.TypeData.Name;

                    if (!type.GetData().CheckForInvalidatingReasonsForDirectResearchBy(race, false, TechResearchKind.PlayerLearningFromRace).Any())
                    {
                        if (whoFirstLevel != "")
                            whoFirstLevel += ", ";
                        whoFirstLevel += race.TypeData.Name;
                    }
                }
                else
                {
                    if (!type.GetData().CheckForInvalidatingReasonsForDirectResearchBy(race, false, TechResearchKind.RaceAndPlayer).Any())
                    {
                        if (whoOtherRaces != "")
                            whoOtherRaces += ", ";
                        whoOtherRaces += race.TypeData.Name;
                    }
                }
            }

            // "None" is substituted so the format string never receives an empty list.
            if (whoOtherRaces == "")
                whoOtherRaces = Language.Current.GetValue("None");
            if (whoFirstLevel == "")
                whoFirstLevel = Language.Current.GetValue("None");

            // A tech no living race has is skipped, so this section only names techs the player is
            // actually behind on.
            if (who == "") continue;

            // Only techs that add to space combat or scientific research count here.
            if (type.GetData().SpaceCombatAddition <= 0 && type.GetData().ScientificResearchAddition <= 0)
                continue; //not a military tech, so skip

            if (type.GetData().ResearchCategory == TechResearchCategory.RaceSpecials)
                continue; //don't let them see race specials

            this.workingItems.Add(new AdviserNote(false,
                Language.Current.GetValue("TechSortGroup_" + type.GetData().SortGroup) + type.GetData().Name,
                string.Format(Language.Current.GetValue("Adviser_MilitaryTechInfo"),
                who,
                type.GetData().Description,
                whoOtherRaces, whoFirstLevel)));
        }

        // This is the only category sorted by title, and the comparison in FinishPopulation puts
        // titles in descending order.
        this.FinishPopulation(true,
            "Adviser_MilitaryTechnologyYouAreBehindOn", "Adviser_MilitaryTechnologyYouAreBehindOn_Desc",
            "Adviser_MilitaryTechnologyYouAreBehindOn_Header", "Adviser_MilitaryTechnologyYouAreBehindOn_None");
    }

    private void PopulateCategory_TechnologyYouShouldFocusOn()
    {
        if (!GameMechanicType.TechnologyTree.GetData().GetIsEnabled() ||
            !GameMechanicType.BlackMarket.GetData().GetIsEnabled())
            return;

        this.StartPopulation();

        List<TechType> armadaCap = new List<TechType>();
        List<TechType> militaryPower = new List<TechType>();
        List<TechType> science = new List<TechType>();
        List<TechType> manufacturing = new List<TechType>();
        List<TechType> ground = new List<TechType>();

        // Converted once so every tech's minimum start year can be compared against the current
        // game year.
        double currentYears = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);

        // Candidates are techs the player lacks, has the prerequisites for, may use in the current
        // game mode, that are not race specials, and whose minimum start year has been reached.
        for (TechType type = TechType.SolettaArray; type < TechType.Length; type++)
        {
            if (World.Instance.PlayerTechs[type])
                continue; //already got it, can't learn it again
            if (!type.GetData().GetDoesPlayerHavePrerequisites())
                continue;//don't have prereqs

            if (type.GetData().IsBarredFromInvasionMode && World.Instance.GameMode == GameModeType.Invasion_EXP1)
                continue; //not available in this mode

            if (type.GetData().IsBarredFromBetrayalMode && World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                continue; //not available in this mode

            if (type.GetData().ShowsInBetrayalModeOnly && World.Instance.GameMode != GameModeType.Betrayal_EXP1)
                continue; //not available in this mode

            if (type.GetData().ResearchCategory == TechResearchCategory.RaceSpecials)
                continue; //don't let them see race specials

            if (type.GetData().MinYearForResearchStart > currentYears)
                continue;

            // The buckets are checked independently, so one tech can appear under several focus
            // groups.
            if (type.GetData().IncreasesBetrayalControlledRaceArmadaCap > 0)
                armadaCap.Add(type);

            if (type.GetData().SpaceCombatAddition > 0)
                militaryPower.Add(type);

            if (type.GetData().ScientificResearchAddition > 0)
                science.Add(type);

            if (type.GetData().ManufacturingSpeedAddition > 0)
                manufacturing.Add(type);

            if (type.GetData().GroundCombatAddition > 0)
                ground.Add(type);
        }

        // Armada-cap, manufacturing and ground techs are only suggested in Betrayal mode.
        // Military-power techs use a mode-specific text, and science techs are shown in every
        // mode.
        if (armadaCap.Count > 0)
        {
            if (World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                this.PopulateCategory_TechnologyYouShouldFocusOn_AddAllFromList(armadaCap, "Adviser_FocusOn_ArmadaCapTechs");
        }
        if (militaryPower.Count > 0)
        {
            if (World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                this.PopulateCategory_TechnologyYouShouldFocusOn_AddAllFromList(militaryPower, "Adviser_FocusOn_MilitaryPowerTechs_Betrayal");
            else
                this.PopulateCategory_TechnologyYouShouldFocusOn_AddAllFromList(militaryPower, "Adviser_FocusOn_MilitaryPowerTechs");
        }
        if (science.Count > 0)
            this.PopulateCategory_TechnologyYouShouldFocusOn_AddAllFromList(science, "Adviser_FocusOn_ScienceTechs");
        if (manufacturing.Count > 0)
        {
            if (World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                this.PopulateCategory_TechnologyYouShouldFocusOn_AddAllFromList(manufacturing, "Adviser_FocusOn_ManufacturingTechs_Betrayal");
        }
        if (ground.Count > 0)
        {
            if (World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                this.PopulateCategory_TechnologyYouShouldFocusOn_AddAllFromList(ground, "Adviser_FocusOn_GroundPowerTechs_Betrayal");
        }

        // All focus groups share one header and keep the order in which they were added, so no
        // title sort is applied.
        this.FinishPopulation(false,
            "Adviser_FocusOnTechnologyYouAreBehindOn", "Adviser_FocusOnTechnologyYouAreBehindOn_Desc",
            "Adviser_FocusOnTechnologyYouAreBehindOn_Header", "Adviser_FocusOnTechnologyYouAreBehindOn_None");
    }

    /// <summary>
    /// Sorts the given list in place by localized sort-group label plus tech name, then adds one
    /// note per tech. Each note's body starts with the group's explanation and a blank line.
    /// </summary>
    private void PopulateCategory_TechnologyYouShouldFocusOn_AddAllFromList(List<TechType> List, string LocaForGroup)
    {
        List.Sort((Left, Right) =>
            string.Compare(Language.Current.GetValue("TechSortGroup_" + Left.GetData().SortGroup) + Left.GetData().Name, Language.Current.GetValue("TechSortGroup_" + Right.GetData().SortGroup) + Right.GetData().Name));

        TechType type;
        RaceState race;
        for (int i = 0; i < List.Count; i++)
        {
            type = List[i];
            string whoFirstLevel = "";
            string whoOtherRaces = "";

            // The race split matches the military-tech category, except that no list of current
            // owners is built.
            for (int j = 0; j < World.Instance.Races.Count; j++)
            {
                race = World.Instance.Races[j];
                if (!race.GetIsStillAlive())
                    continue;

                if (race.ResearchedTechs[type])
                {
                    if (!type.GetData().CheckForInvalidatingReasonsForDirectResearchBy(race, false, TechResearchKind.PlayerLearningFromRace).Any())
                    {
                        if (whoFirstLevel != "")
                            whoFirstLevel += ", ";
                        whoFirstLevel += race.TypeData.Name;
                    }
                }
                else
                {
                    if (!type.GetData().CheckForInvalidatingReasonsForDirectResearchBy(race, false, TechResearchKind.RaceAndPlayer).Any())
                    {
                        if (whoOtherRaces != "")
                            whoOtherRaces += ", ";
                        whoOtherRaces += race.TypeData.Name;
                    }
                }
            }

            if (whoOtherRaces == "")
                whoOtherRaces = Language.Current.GetValue("None");
            if (whoFirstLevel == "")
                whoFirstLevel = Language.Current.GetValue("None");

            this.workingItems.Add(new AdviserNote(false,
                Language.Current.GetValue("TechSortGroup_" + type.GetData().SortGroup) + type.GetData().Name,
                Language.Current.GetValue(LocaForGroup) + "\n\n" + string.Format(Language.Current.GetValue("Adviser_FocusOnTechInfo"),
                type.GetData().Description,
                whoOtherRaces, whoFirstLevel)));
        }
    }

    /// <summary>
    /// Must run before a category adds entries, so leftovers from an earlier category cannot leak
    /// in.
    /// </summary>
    private void StartPopulation()
    {
        this.workingItems.Clear();
    }

    /// <summary>
    /// Appends the header, then either the no-suggestion note (when the category found nothing) or
    /// every collected item, and leaves workingItems empty for the next category.
    /// </summary>
    private void FinishPopulation(bool SortByTitle, string HeaderTitle, string HeaderFullText, string NoSuggestionHeader, string NoSuggestionFullText)
    {
        if (SortByTitle)
        {
            // Right is compared to Left, so titles end up in descending order.
            this.workingItems.Sort((Left, Right) => { return Right.Title.CompareTo(Left.Title); });
        }

        this.buttons.AddItem(new AdviserNote(true, Language.Current.GetValue(HeaderTitle), Language.Current.GetValue(HeaderFullText)));
        if (this.workingItems.Count == 0)
            this.buttons.AddItem(new AdviserNote(false, Language.Current.GetValue(NoSuggestionHeader), Language.Current.GetValue(NoSuggestionFullText)));
        
        for (int i = 0; i < this.workingItems.Count; i++)
            this.buttons.AddItem(this.workingItems[i]);
        this.workingItems.Clear();
    }

    public void Close()
    {
        // Closing only stops drawing on the next GUI frame; the list contents stay until the next
        // Show rebuilds them.
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Cancel closes the window and reports the key as handled; any other bind is left for
        // other handlers.
        if (Bind == KeyBind.Cancel)
        {
            this.Close();
            return true;
        }
        return false;
    }

    protected override void SubclassPreShow()
    {
        this.SetFromControls();
    }

    protected override bool SubclassPreRender()
    {
        // A random starfield background is picked once, while the index is still negative, and
        // then kept on later frames.
        if (this.DrawLightBackgroundIndex < 0
            && Game.LightStarfieldMenus != null)
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        // The window is re-centered every frame, which keeps it in place when the screen size
        // changes.
        this.CenterWindow();

        return base.SubclassPreRender();
    }
    #endregion

    public void Show()
    {
        // Opening an already visible window does nothing, so its list is not rebuilt while it is
        // shown.
        if (!this.ShouldBeDrawnNextGUIFrame)
        {
            // First-time setup runs before PopulateData, since populating needs the button list
            // that SubclassInit creates.
            if (!this.HasInitialized)
                this.PreShow();
            this.ShouldBeDrawnNextGUIFrame = true;

            this.PopulateData();

            ExplanationType.FirstTimeOpeningYourLogbook.GetData().ShowIfNoHasAlreadyBeenShown();

            this.SetFocus();
        }
    }

    public void HandleMouseWheel(float Delta)
    {
        // Before initialization the button list may not exist yet, so wheel input is ignored.
        if (!this.HasInitialized)
            return;

        this.buttons.HandleMouseWheel(Delta);
    }

    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // Positions are given in 1024x720 layout coordinates and converted to actual screen
        // points.
        ZenmevelPoint headerPoint = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Adviser_Header"), headerPoint.X, headerPoint.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);

        ZenmevelPoint xButtonImagePoint = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        // Hovering the close button swaps in the close-button image. A fresh left click on it
        // closes the window, and the handler returns true whether or not it was clicked.
        Game.Instance.EnableStandardCloseButton(R, xButtonImagePoint.X, xButtonImagePoint.Y, (input) =>
        { //mouseOver
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                this.Close();
                return true;
            }
            return true;
        }, (input) =>//outsideClick
        {
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // A click more than 512 units horizontally or 360 vertically from the screen
                // center closes the window. Example: on a 1920-wide screen, a click at x=300 is
                // 660 from center, so it closes.
                int width = Math.Abs((Game.Instance.ActualWidth / 2) - input.ScreenPoint.X);
                if (width > 512)
                {
                    this.Close();
                    return true;
                }
                int height = Math.Abs((Game.Instance.ActualHeight / 2) - input.ScreenPoint.Y);
                if (height > 360)
                {
                    this.Close();
                    return true;
                }
            }
            // Every input reaching this handler is reported as handled, whether or not it closed
            // the window.
            return true;
        });
    }
}
