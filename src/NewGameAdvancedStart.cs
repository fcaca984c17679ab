using System;
using System.Collections.Generic;

/// <summary>
/// The full setup of a new game from the main menu: every input of the world generation is picked
/// here (map type, strategic and combat difficulty, game mode, player race, solar map background,
/// starting years, conducts, ironman and multiplayer). The choices are remembered in GameSettings'
/// Last* fields, then handed to MainMenu.StartGameButton_HandleClick, which generates the world
/// and starts it.
/// </summary>
public class NewGameAdvancedStart : AbstractCenteredWindow
{
    /// <summary>
    /// Created eagerly as the single instance. The constructor is private.
    /// </summary>
    public static NewGameAdvancedStart Instance = new NewGameAdvancedStart();

    private const int LabelWidth = 220;
    private const int ControlWidth = 300;
    private const int RowHeight = 26;

    private ZenmevelSingleSelectDropdown<MetaMapType> mapTypeDropdown = null;
    private ZenmevelSingleSelectDropdown<StrategicDifficultyType> strategicDifficultyDropdown = null;
    private ZenmevelSingleSelectDropdown<CombatDifficultyType> combatDifficultyDropdown = null;
    private ZenmevelSingleSelectDropdown<GameModeType> gameModeDropdown = null;
    private ZenmevelSingleSelectDropdown<RaceType> playerRaceDropdown = null;
    private ZenmevelSingleSelectDropdown<SolarMapBackgroundType> solarMapBackgroundDropdown = null;
    private ZenmevelTextbox startingYearsTextbox = null;
    private ZenmevelToggle ironmanToggle = null;
    private ZenmevelToggle multiplayerToggle = null;
    private readonly List<RefPair<ConductType, ZenmevelToggle>> conductToggles = new List<RefPair<ConductType, ZenmevelToggle>>();

    private NewGameAdvancedStart()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("WindowHeader_AdvancedStart");

        List<StrategicDifficultyType> strategicDifficulties = new List<StrategicDifficultyType>();
        // Both difficulty lists keep the data's sorted order. Combat difficulty uses its separate
        // advanced-start list.
        for (int i = 0; i < StrategicDifficultyTypeData.Sorted.Count; i++)
            strategicDifficulties.Add(StrategicDifficultyTypeData.Sorted[i].Difficulty);
        List<CombatDifficultyType> combatDifficulties = new List<CombatDifficultyType>();
        for (int i = 0; i < CombatDifficultyTypeData.SortedAdvancedStart.Count; i++)
            combatDifficulties.Add(CombatDifficultyTypeData.SortedAdvancedStart[i].Difficulty);
        // The modes of an expansion are offered only when that expansion is installed.
        List<GameModeType> gameModes = new List<GameModeType>();
        // Every mode from Standard up to, but not including, Length is a candidate.
        for (GameModeType mode = GameModeType.Standard; mode < GameModeType.Length; mode++)
        {
            if (Game.Instance.GetExpansionStatus(GetRequiredExpansion(mode)) == ExpansionsStatus.Installed)
                gameModes.Add(mode);
        }
        List<RaceType> playerRaces = new List<RaceType>();
        // Races are offered from Acutian up to Length, with no expansion filter.
        for (RaceType race = RaceType.Acutian; race < RaceType.Length; race++)
            playerRaces.Add(race);
        // Random comes first when there is more than one real background to pick from.
        List<SolarMapBackgroundType> solarMapBackgrounds = new List<SolarMapBackgroundType>();
        for (int i = 0; i < SolarMapBackgroundTypeData.ValidSolarMapTypesPlusRand.Count; i++)
            solarMapBackgrounds.Add(SolarMapBackgroundTypeData.ValidSolarMapTypesPlusRand[i].Type);

        this.BeginRow();
        this.AddLabel(LabelWidth, RowHeight, Language.Current.GetValue("NewGame_MapType"));
        this.mapTypeDropdown = this.AddSingleSelect<MetaMapType>(ControlWidth, RowHeight, MetaMapTypeData.MapTypeList, null,
            delegate (MetaMapType Item) { return Item.GetData().Name; });
        this.EndRow();

        this.BeginRow();
        this.AddLabel(LabelWidth, RowHeight, Language.Current.GetValue("NewGame_StrategicDifficulty"));
        this.strategicDifficultyDropdown = this.AddSingleSelect<StrategicDifficultyType>(ControlWidth, RowHeight, strategicDifficulties, null,
            delegate (StrategicDifficultyType Item) { return Item.GetData().JustTheName; });
        this.EndRow();

        this.BeginRow();
        this.AddLabel(LabelWidth, RowHeight, Language.Current.GetValue("NewGame_CombatDifficulty"));
        this.combatDifficultyDropdown = this.AddSingleSelect<CombatDifficultyType>(ControlWidth, RowHeight, combatDifficulties, null,
            delegate (CombatDifficultyType Item) { return Item.GetData().JustTheName; });
        this.EndRow();

        this.BeginRow();
        this.AddLabel(LabelWidth, RowHeight, Language.Current.GetValue("NewGame_GameMode"));
        this.gameModeDropdown = this.AddSingleSelect<GameModeType>(ControlWidth, RowHeight, gameModes, null,
            delegate (GameModeType Item) { return Language.Current.GetValue("GameModeType_Name_" + Item); });
        this.EndRow();

        this.BeginRow();
        this.AddLabel(LabelWidth, RowHeight, Language.Current.GetValue("NewGame_PlayerRace"));
        this.playerRaceDropdown = this.AddSingleSelect<RaceType>(ControlWidth, RowHeight, playerRaces, null,
            delegate (RaceType Item) { return Item.GetData().NamePlural; });
        this.EndRow();

        this.BeginRow();
        this.AddLabel(LabelWidth, RowHeight, Language.Current.GetValue("NewGame_SolarMapBackground"));
        this.solarMapBackgroundDropdown = this.AddSingleSelect<SolarMapBackgroundType>(ControlWidth, RowHeight, solarMapBackgrounds, null,
            delegate (SolarMapBackgroundType Item) { return SolarMapBackgroundTypeData.Lookup[(int)Item].Name; });
        this.EndRow();

        this.BeginRow();
        this.AddLabel(LabelWidth, RowHeight, Language.Current.GetValue("NewGame_StartingYears"));
        // Defaults to "0". Integer validation with a minimum of 0 keeps negative years out.
        this.startingYearsTextbox = this.AddTextbox(80, RowHeight, "0");
        this.startingYearsTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.startingYearsTextbox.MinimumValueDelegate = delegate (ZenmevelTextbox Textbox) { return 0; };
        this.EndRow();

        // Empty labels here and below act only as vertical spacers.
        this.AddLabel(20, 10, "");
        this.ironmanToggle = this.AddToggle(LabelWidth + ControlWidth, 20, Language.Current.GetValue("NewGame_Ironman"));
        // Multiplayer is refused in trial mode, as the multiplayer menu refuses it.
        this.multiplayerToggle = this.AddToggle(LabelWidth + ControlWidth, 20, Language.Current.GetValue("NewGame_Multiplayer"), delegate (bool NewValue)
        {
            if (NewValue && Game.Instance.IsTrialModeEffective)
            {
                Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
                // Returning false refuses the change, so the toggle stays off.
                return false;
            }
            return true;
        });

        this.AddLabel(20, 10, "");
        this.AddLabel(LabelWidth + ControlWidth, 20, Language.Current.GetValue("NewGame_Conducts"));
        // Only conducts from installed expansions get a toggle. A remembered conduct from another
        // expansion gets no toggle, so starting a game drops it from the settings.
        for (int i = 0; i < ConductTypeData.SortedListFromInstalledExpansions.Count; i++)
        {
            ConductTypeData conduct = ConductTypeData.SortedListFromInstalledExpansions[i];
            ZenmevelToggle toggle = this.AddToggle(LabelWidth + ControlWidth, 20, conduct.Name);
            this.conductToggles.Add(RefPair<ConductType, ZenmevelToggle>.Create(conduct.Type, toggle));
        }

        this.AddLabel(20, 20, "");
        this.BeginRow();
        this.AddButton(140, RowHeight, Language.Current.GetValue("Cancel"), delegate (bool WasRightClick)
        {
            this.Close();
        });
        // The spacer is 520 - 280 = 240 wide. Two 140 buttons plus this spacer span exactly the
        // 520 of label and control width.
        this.AddLabel(LabelWidth + ControlWidth - 280, RowHeight, "");
        this.AddButton(140, RowHeight, Language.Current.GetValue("NewGame_StartGame"), delegate (bool WasRightClick)
        {
            this.StartGame();
        });
        this.EndRow();

        this.SetFromControls();
    }

    /// <summary>
    /// Betrayal and Invasion come with the first expansion, the tech race with the second.
    /// </summary>
    private static Expansion GetRequiredExpansion(GameModeType Mode)
    {
        // Any mode not listed needs no expansion.
        switch (Mode)
        {
            case GameModeType.Betrayal_EXP1:
            case GameModeType.Invasion_EXP1:
                return Expansion.BetrayedHope;
            case GameModeType.TechRace_EXP2:
                return Expansion.LostTechnologies;
            default:
                return Expansion.None;
        }
    }

    /// <summary>
    /// Opens the window with the choices of the last new game (from the settings) preselected. A
    /// remembered value that is not offered now falls back to the first item of its list.
    /// </summary>
    public void Show()
    {
        if (!this.HasInitialized)
            this.Init();
        this.SelectRememberedChoices();
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    private void SelectRememberedChoices()
    {
        GameSettings settings = Game.Instance.GameSettings;
        this.mapTypeDropdown.SetSelectedItem(settings.LastMapType);
        this.mapTypeDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        this.strategicDifficultyDropdown.SetSelectedItem(settings.LastStrategicDifficulty);
        this.strategicDifficultyDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        this.combatDifficultyDropdown.SetSelectedItem(settings.LastCombatDifficulty_MainGame);
        this.combatDifficultyDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        this.gameModeDropdown.SetSelectedItem(settings.LastGameModeType);
        this.gameModeDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        this.playerRaceDropdown.SetSelectedItem(settings.LastPlayerRace);
        this.playerRaceDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        this.solarMapBackgroundDropdown.SetSelectedItem(settings.LastSolarMapBackgroundType);
        this.solarMapBackgroundDropdown.SetSelectionToFirstItemIfCurrentlyNull();
        this.startingYearsTextbox.SetText(settings.LastStartingYearsIntoGame.ToString());
        this.ironmanToggle.SetIsOn(settings.LastIronman);
        // Multiplayer is never remembered. It always starts off.
        this.multiplayerToggle.SetIsOn(false);
        for (int i = 0; i < this.conductToggles.Count; i++)
            this.conductToggles[i].RightItem.SetIsOn(settings.LastConducts.Contains(this.conductToggles[i].LeftItem));
    }

    /// <summary>
    /// Closes the window, stores the choices in the settings (written to disk), and has the main
    /// menu generate and start the new world from them.
    /// </summary>
    public void StartGame()
    {
        // Started without the window having been shown: the remembered choices are used.
        if (!this.HasInitialized)
        {
            this.Init();
            this.SelectRememberedChoices();
        }
        MetaMapType mapType = this.mapTypeDropdown.GetSelectedItem();
        StrategicDifficultyType strategicDifficulty = this.strategicDifficultyDropdown.GetSelectedItem();
        CombatDifficultyType combatDifficulty = this.combatDifficultyDropdown.GetSelectedItem();
        GameModeType gameMode = this.gameModeDropdown.GetSelectedItem();
        RaceType playerRace = this.playerRaceDropdown.GetSelectedItem();
        SolarMapBackgroundType solarMapBackground = this.solarMapBackgroundDropdown.GetSelectedItem();
        // The INTEGER textbox always hands back a number ("0" for text that is none).
        int startingYears = int.Parse(this.startingYearsTextbox.GetText());
        bool isIronman = this.ironmanToggle.GetIsOn();
        bool isMultiplayer = this.multiplayerToggle.GetIsOn();
        List<ConductType> conducts = new List<ConductType>();
        for (int i = 0; i < this.conductToggles.Count; i++)
        {
            if (this.conductToggles[i].RightItem.GetIsOn())
                conducts.Add(this.conductToggles[i].LeftItem);
        }

        // The window is hidden before the settings are written and the world is generated.
        this.ShouldBeDrawnNextGUIFrame = false;

        GameSettings settings = Game.Instance.GameSettings;
        settings.LastMapType = mapType;
        settings.LastStrategicDifficulty = strategicDifficulty;
        settings.LastCombatDifficulty_MainGame = combatDifficulty;
        settings.LastGameModeType = gameMode;
        settings.LastPlayerRace = playerRace;
        settings.LastSolarMapBackgroundType = solarMapBackground;
        settings.LastStartingYearsIntoGame = startingYears;
        settings.LastIronman = isIronman;
        // The remembered conducts are replaced entirely, not merged.
        settings.LastConducts.Clear();
        settings.LastConducts.AddRange(conducts);
        settings.SaveToDisk();

        // Combat difficulty comes before strategic difficulty in this call, the reverse of the
        // field order above.
        MainMenu.Instance.StartGameButton_HandleClick(mapType, combatDifficulty, strategicDifficulty, playerRace, conducts,
            isMultiplayer, isIronman, startingYears, solarMapBackground, gameMode);
    }

    /// <summary>
    /// Hides the window and shows the main menu again.
    /// </summary>
    public override void Close()
    {
        // Cancel goes through here and shows the main menu again. StartGame only hides the window
        // and does not call this.
        base.Close();
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }
}
