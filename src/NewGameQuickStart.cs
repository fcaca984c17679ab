using System;
using System.Collections.Generic;

/// <summary>
/// The quick way to a new game from the main menu: only the combat difficulty is picked (from the
/// levels offered for quick start); every other input of the world generation keeps the default
/// that GameSettings starts with. Start hands them to MainMenu.StartGameButton_HandleClick, which
/// generates the world and starts it.
/// </summary>
public class NewGameQuickStart : AbstractCenteredWindow
{
    public static NewGameQuickStart Instance = new NewGameQuickStart();

    // The defaults of GameSettings' Last* fields, which a quick start always uses.
    public const MetaMapType DEFAULT_MAP_TYPE = MetaMapType.Default;
    public const StrategicDifficultyType DEFAULT_STRATEGIC_DIFFICULTY = StrategicDifficultyType.Normal;
    public const RaceType DEFAULT_PLAYER_RACE = RaceType.Acutian;
    public const SolarMapBackgroundType DEFAULT_SOLAR_MAP_BACKGROUND = SolarMapBackgroundType.Standard;
    public const GameModeType DEFAULT_GAME_MODE = GameModeType.Standard;
    public const int DEFAULT_STARTING_YEARS = 0;

    private ZenmevelSingleSelectDropdown<CombatDifficultyType> combatDifficultyDropdown = null;

    private NewGameQuickStart()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("WindowHeader_QuickStart");

        List<CombatDifficultyType> combatDifficulties = new List<CombatDifficultyType>();
        for (int i = 0; i < CombatDifficultyTypeData.SortedQuickStart.Count; i++)
            combatDifficulties.Add(CombatDifficultyTypeData.SortedQuickStart[i].Difficulty);

        this.BeginRow();
        this.AddLabel(200, 26, Language.Current.GetValue("NewGame_CombatDifficulty"));
        this.combatDifficultyDropdown = this.AddSingleSelect<CombatDifficultyType>(300, 26, combatDifficulties, null,
            delegate (CombatDifficultyType Item) { return Item.GetData().JustTheName; });
        this.EndRow();

        this.AddLabel(20, 20, "");
        this.BeginRow();
        this.AddButton(140, 26, Language.Current.GetValue("Cancel"), delegate (bool WasRightClick)
        {
            this.Close();
        });
        this.AddLabel(220, 26, "");
        this.AddButton(140, 26, Language.Current.GetValue("NewGame_StartGame"), delegate (bool WasRightClick)
        {
            this.StartGame();
        });
        this.EndRow();

        this.SetFromControls();
    }

    /// <summary>
    /// Opens the window with the combat difficulty last used preselected (the first level offered
    /// when that one is not offered for quick start).
    /// </summary>
    public void Show()
    {
        if (!this.HasInitialized)
            this.Init();
        this.SelectRememberedCombatDifficulty();
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    private void SelectRememberedCombatDifficulty()
    {
        this.combatDifficultyDropdown.SetSelectedItem(Game.Instance.GameSettings.LastCombatDifficulty_MainGame);
        this.combatDifficultyDropdown.SetSelectionToFirstItemIfCurrentlyNull();
    }

    /// <summary>
    /// Closes the window, remembers the combat difficulty in the settings, and has the main menu
    /// generate and start the new world with the defaults.
    /// </summary>
    public void StartGame()
    {
        // Started without the window having been shown: the preselected difficulty is used.
        if (!this.HasInitialized)
        {
            this.Init();
            this.SelectRememberedCombatDifficulty();
        }
        CombatDifficultyType combatDifficulty = this.combatDifficultyDropdown.GetSelectedItem();
        this.ShouldBeDrawnNextGUIFrame = false;

        GameSettings settings = Game.Instance.GameSettings;
        if (settings.LastCombatDifficulty_MainGame != combatDifficulty)
        {
            settings.LastCombatDifficulty_MainGame = combatDifficulty;
            settings.SaveToDisk();
        }

        // No conducts, single player, not ironman.
        MainMenu.Instance.StartGameButton_HandleClick(DEFAULT_MAP_TYPE, combatDifficulty, DEFAULT_STRATEGIC_DIFFICULTY, DEFAULT_PLAYER_RACE,
            null, false, false, DEFAULT_STARTING_YEARS, DEFAULT_SOLAR_MAP_BACKGROUND, DEFAULT_GAME_MODE);
    }

    /// <summary>
    /// Hides the window and shows the main menu again.
    /// </summary>
    public override void Close()
    {
        base.Close();
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }
}
