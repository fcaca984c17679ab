/*
 * Runs the main menu, which shows only at game start when nothing is loading or covering it, and
 * holds the entry points that start a new world or load a saved one. A new game clears the old one
 * and writes the chosen settings into World.Instance. It then picks a free Ironman save name,
 * creates a fresh account, generates the map and calls HandleLocalWorldStart. Loading checks that
 * the save file exists and loads it, records it as the last savegame, picks a player account, and
 * passes that account to DoActualStartWorldWithPlayerAccount to start the world. Each pre-render
 * also caches whether the last savegame still exists and measures the beta status text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

/// <summary>
/// Small window, only has one button, a button to get to the Start Game wizard.
/// </summary>
public class MainMenu : AbstractZenmevelWindow
{
    public const int WindowPaddingHorizontal = 24;

    //button handlers
    #region Constructors

    public static MainMenu Instance = new MainMenu();
    /// <summary>
    /// Constructor, sets some static values on the window. (Singleton, don't invoke directly)
    /// </summary>
    private MainMenu()
    {
        //Set things in this constructor to prevent blinking windows.
        AllowsDragging = false;
        IsWindowBackgroundDrawn = true;
        ShouldDrawUnderlyingBox = false;
    }
    #endregion Constructors
    /// <summary>
    /// The beta text and its measured size are cached so MeasureSpriteText runs only when the
    /// localized text changes, or when nothing has been measured yet (width 0).
    /// </summary>
    string betaStatusString = "";
    ZenmevelSize betaStatusSize = ZenmevelSize.ZeroZeroInstance;
    #region Init
    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Fully fades the window in, and assigns Screen.fullScreen only when it differs from the saved
    /// setting.
    /// </summary>
    public void SetMenuDisplay()
    {
        FadeInAmount = 1;
        if (Screen.fullScreen != Game.Instance.GameSettings.IsFullscreen)
            Screen.fullScreen = Game.Instance.GameSettings.IsFullscreen;
    }
    protected override void SubclassInit()
    {
        //Other stuff   
        SetMenuDisplay();
    }
    #endregion Init
    #region Button Click Handlers

    public void DoStartNewWorldPopup(bool IsAdvancedMode)
    {
        if (IsAdvancedMode)
        {
            NewGameAdvancedStart.Instance.Show();
        }
        else
        {
            NewGameQuickStart.Instance.Show();
        }
    }

    /// <summary>
    /// The old game is cleared first, and the settings below are then written straight into
    /// World.Instance; conducts are appended with AddRange rather than replacing the list.
    /// </summary>
    public void StartGameButton_HandleClick(MetaMapType MapType, CombatDifficultyType CombatDifficulty, StrategicDifficultyType StrategicDifficulty, RaceType PlayerFactionType, List<ConductType> Conducts, bool IsMultiplayer, bool IsIronman, int StartingYears, SolarMapBackgroundType SolarMapBackground, GameModeType GameMode)
    {
        //first things first, we need to blow away the old game datas
        Game.Instance.ClearAllTraceOfExistingGame();
        // A Random background is turned into a concrete type drawn from ValidSolarMapTypesNoRand;
        // Next(0, Count) excludes Count, so the index stays inside the list.
        if (SolarMapBackground == SolarMapBackgroundType.Random)
            SolarMapBackground = SolarMapBackgroundTypeData.ValidSolarMapTypesNoRand[Configuration.PermanentRandom.Next(0, SolarMapBackgroundTypeData.ValidSolarMapTypesNoRand.Count)].Type;
        
        World.Instance.UniqueGameIdentifier = System.Guid.NewGuid().ToString();
        World.Instance.MetaMapType = MapType;
        World.Instance.MapRandomSeed = Configuration.PermanentRandom.Next();
        World.Instance.DifficultyStrategic = StrategicDifficulty.GetData();
        World.Instance.DifficultyCombat = CombatDifficulty.GetData();
        World.Instance.PlayerRace = PlayerFactionType;
        // Each starting year counts as 20 solar months, so 3 years become 60.
        World.Instance.SolarMonths = StartingYears * 20;
        World.Instance.SolarMapBackground = SolarMapBackground;
        World.Instance.GameMode = GameMode;
        World.Instance.IsMultiplayer = IsMultiplayer;
        World.Instance.IsIronman = IsIronman;
        if (Conducts != null)
            World.Instance.EnabledConducts.AddRange(Conducts);

        // Enabled expansions are rebuilt from scratch from the installed ones, walking enum values
        // from BetrayedHope up to but not including Length.
        World.Instance.EnabledExpansions.Clear();
        for (Expansion expansion = Expansion.BetrayedHope; expansion < Expansion.Length; expansion++)
        {
            if (Game.Instance.GetExpansionStatus(expansion) == ExpansionsStatus.Installed)
                World.Instance.EnabledExpansions.Add(expansion);
        }

        if (World.Instance.IsIronman)
        {
            try
            {
                // Tries Ironman_1, Ironman_2 and so on in the Save folder and takes the first with
                // no .save file; with Ironman_1.save and Ironman_2.save present the name is
                // Ironman_3. Any exception during the search leaves AutosaveIronmanName as it was.
                string folder = Configuration.CurrentDirectory + "Save/";
                string startingName = "Ironman_";
                int ironmanNumber = 1;
                while (true)
                {
                    string name = startingName + ironmanNumber;
                    string path = folder + name + ".save";
                    if (!System.IO.File.Exists(path))
                    {
                        World.Instance.AutosaveIronmanName = name;
                        break;
                    }
                    ironmanNumber++;
                }
            }
            catch
            {
            }
        }

        // The run status becomes Running before the account is created and the map is generated.
        Game.Instance.SetRunStatus(RunStatus.Running);


        PlayerAccount account = PlayerAccount.CreateBrandNew(Game.Instance.CurrentLocalPlayerProfile.ProfileName);
        Game.Instance.SetLocalPlayerAccount(account);

        //generate all the new map data
        World.Instance.GenerateNewGame(World.Instance.MetaMapType);

        // With this flag set and items still remaining, LoadingWindow decides to show itself over
        // the start.
        Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
        World.Instance.StartedPlayingAt = DateTime.Now;

        World.Instance.CheckForStartOrStopServerListening();
        
        //and get the game started
        World.Instance.HandleLocalWorldStart();//will trigger the queued cross chunk effect
    }
    /// <summary>
    /// Uses the same path form (CurrentDirectory + "Save/" + name + ".save") that the error popups
    /// in LoadGame and LoadGameInner report.
    /// </summary>
    public bool GetDoesSavegameExist(string Savename)
    {
        string path = Configuration.CurrentDirectory + "Save/" + Savename + ".save";
        //first check the known path
        if (!System.IO.File.Exists(path))
            return false;

        return true;
    }
    /// <summary>
    /// A missing file gets an error popup that includes the full path; otherwise the load always
    /// runs with transitions on.
    /// </summary>
    public void LoadGame(string Savename)
    {
        if (!GetDoesSavegameExist(Savename))
        {
            Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotLoadWorld"), Language.Current.GetValue("ErrorCouldNotLoadWorldDetails") + Configuration.CurrentDirectory + "Save/" + Savename + ".save");
        }
        else LoadGameInner(Savename, true);
    }
    /// <summary>
    /// Queued cross chunk effects are dropped before loading, so none from the menu state run
    /// against the loaded world.
    /// </summary>
    public void LoadGameInner(string Savename, bool DoTransitions)
    {
        Game.Instance.QueuedCrossChunkEffects.Clear();
        if (!World.Instance.LoadWorldFromDisk(Savename))
        {
            // The error is shown only when no generic popup is already set for the next frame, so
            // an existing popup is not replaced.
            if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
            {
                Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotLoadWorld"), Language.Current.GetValue("ErrorCouldNotLoadWorldDetails") + Configuration.CurrentDirectory + "Save/" + Savename + ".save");
            }
            return;
        }
        else
        {
            // Settings are written to disk only when the save name changes, so reloading the same
            // save does no extra write.
            if (Game.Instance.GameSettings.LastSavegame != Savename)
            {
                Game.Instance.GameSettings.LastSavegame = Savename;
                Game.Instance.GameSettings.SaveToDisk();
            }

            World.Instance.StartedPlayingAt = DateTime.Now;

            //Alright, commence the actual loading
            
            PlayerAccount playerAccount = World.Instance.FindPlayerAccountByCustomerIDAndUsername(Game.Instance.CurrentLocalPlayerProfile.ProfileName);
            // The account whose name matches the local profile is used first, otherwise the first
            // account in the save; a save with no accounts falls through to the popup below with
            // an empty name list.
            if (playerAccount == null && World.Instance.AllPlayerAccounts.Count > 0)
                playerAccount = World.Instance.AllPlayerAccounts[0];
            if (playerAccount == null)
            {
                // Usernames are joined with ", ", for example "alpha, beta", for the not-found
                // message.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(World.Instance.AllPlayerAccounts[i].Username);
                }
                Game.Instance.ShowPopup(Language.Current.GetValue("UsernameNotFoundHeader"),
                                        string.Format(Language.Current.GetValue("UsernameNotFoundBody"), Game.Instance.CurrentLocalPlayerProfile.ProfileName, sb.ToString()));
                if (Game.Instance.QueuedCrossChunkEffects.Count > 0)
                    Game.Instance.QueuedCrossChunkEffects.Clear();
            }
            else
                DoActualStartWorldWithPlayerAccount(DoTransitions, playerAccount);
        }
    }
    /// <summary>
    /// A null account is replaced by a new one made from the local profile name; the method always
    /// returns true. The order is: clear queued effects, cancel queued abilities and queue the
    /// main-menu exit effect, then hide every window and start the world; DoTransitions only
    /// decides the asset-wait flag at the end.
    /// </summary>
    static bool DoActualStartWorldWithPlayerAccount(bool DoTransitions, PlayerAccount playerAccount)
    {
        Game.Instance.SetRunStatus(RunStatus.Running);

        if (playerAccount == null)
        {
            playerAccount = PlayerAccount.CreateBrandNew(Game.Instance.CurrentLocalPlayerProfile.ProfileName);
            Game.Instance.SetLocalPlayerAccount(playerAccount);
        }
        else
        {
            Game.Instance.SetLocalPlayerAccount(playerAccount);
        }

        //and get the game started
        if (Game.Instance.QueuedCrossChunkEffects.Count > 0)
            Game.Instance.QueuedCrossChunkEffects.Clear();
        if (Game.Instance.LocalPlayerAccount != null)
        {
            QueuedAbilityUse queuedAbility = QueuedAbilityUse.Create(AbilityType.PlayExitCrossChunkEffectFromMainMenu);
            Game.Instance.CancelAllQueuedAbilityUses();
            Game.Instance.QueueAbilityUse(queuedAbility);
        }
        World.Instance.CheckForStartOrStopServerListening();
        ZenmevelGUIManager.Instance.HideAllWindows();
        World.Instance.HandleLocalWorldStart();

        //and get the right transitions once we've got everything else cleared out
        if (DoTransitions)
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
        return true;
    }
    #endregion Button Click Handlers
    #region Update
    /// <summary>
    /// Manually manage IsVisible.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        // Any of these conditions hides the menu: not at the game start, a multi-stage process,
        // items still loading, the loading screen up, or startup not yet begun.
        bool hardblockactive = Game.Instance.RunStatus != RunStatus.GameStart || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None || Game.Instance.LoadingItems > 0 || LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame || !Game.Instance.HasStartedInit;
        // This flag is always false here, so whenever no hard block applies, the scan of other
        // windows below runs.
        bool windowThatCanCover = false; //any addition stuff must go here
        bool enabled = this.ShouldBeDrawnNextGUIFrame;
        if (hardblockactive)
        {
            enabled = false;
        }
        else
        {
            enabled = true;
            if (!windowThatCanCover)
            {
                // The menu hides while any other window will draw next frame, unless that window
                // is flagged DoesNotImpactOtherWindows.
                foreach (AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows)
                    if (window != this && window.ShouldBeDrawnNextGUIFrame && !window.DoesNotImpactOtherWindows)
                    {
                        enabled = false;
                        break;
                    }
            }
        }
        if (enabled != this.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = enabled;
    }

    /// <summary>
    /// Stuff that the window needs to do before show. Do not set bounds here, after child windows
    /// are resized window won't know its bounds for a little while.
    /// </summary>
    protected override void SubclassPreShow()
    {
    }
    /// <summary>
    /// lastSavegameChecked remembers which name was last looked up, so the disk is checked only
    /// when LastSavegame changes; an empty name gives false without touching the disk.
    /// </summary>
    public bool lastSavegameExisted = false;
    string lastSavegameChecked = "";

    //**
    //Perfom Update specific code.
    //**
    /// <summary>
    /// Prerender is where you should do any positioning and calcuations you need.
    /// </summary>
    /// <returns>False if we shouldn't actually show, true if we really should.</returns>
    protected override bool SubclassPreRender()
    {
        // With no local profile, the profile window is forced on every pre-render until one
        // exists.
        if (Game.Instance.CurrentLocalPlayerProfile == null)
            LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        
        if (Game.Instance.GameSettings.LastSavegame == "")
            lastSavegameExisted = false;
        else if (lastSavegameChecked != Game.Instance.GameSettings.LastSavegame)
        {
            lastSavegameChecked = Game.Instance.GameSettings.LastSavegame;
            lastSavegameExisted = GetDoesSavegameExist(Game.Instance.GameSettings.LastSavegame);
        }

        SetFromControls();
        CenterLeftWindow(30);

        // The beta text is measured only while the loading screen is not up.
        if (!LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
        {
            string newBetaString = Language.Current.GetValue("BetaStatus");
            if (betaStatusSize.Width == 0 || newBetaString != betaStatusString)
            {
                betaStatusString = newBetaString;
                betaStatusSize = Game.Instance.renderer.MeasureSpriteText(betaStatusString, BitmapFontType.ZektonWhiteBold, 11);
            }
        }
        return base.SubclassPreRender();
    }
    /// <summary>
    /// Aligns ButtonToBeAligned next to ButtonY, then updates ButtonY by the appropriate amount. Will not update button y if button is not currently visible.
    /// </summary>
    private void AlignButton(ZenmevelButton ButtonToBeAligned, float ButtonX, ref float ButtonY)
    {
        // The button is always moved, but ButtonY advances only for visible buttons, by height
        // plus 4. A visible 40-high button at y 100 puts the next one at 144; a hidden one leaves
        // the next one at 100.
        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;
        if (ButtonToBeAligned.IsVisible)
        {
            ButtonY += ButtonToBeAligned.childBounds.height + 4;
        }
    }
    #endregion PreRender
    
}
