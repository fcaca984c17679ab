/*
 * Builds and runs a single settings window with four tabs (Game, Graphics, Audio, Extras) whose
 * controls all hang off the window's layout and are shown or hidden as a group. SubclassInit
 * creates every control once, filing each tab's controls in tabSpecificControls while
 * tabCurrentlyAddingControlsTo names the tab being built. SubclassPreShow copies the current
 * GameSettings into the controls, remembers the starting volumes and forces the Game tab visible.
 * The volume sliders write straight into GameSettings as they move, so the Cancel and ViewControls
 * buttons restore the remembered volumes. Save validates the window size, copies every control
 * back into GameSettings, writes it to disk and applies resolution and vSync.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class SettingsMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Sole instance, created eagerly when the class is first touched; the private constructor
    /// stops any other instance from being made.
    /// </summary>
    public static SettingsMenu Instance = new SettingsMenu();

    /// <summary>
    /// Tab selected every time the window is shown, because SubclassPreShow ends by switching to
    /// it.
    /// </summary>
    private const SettingsWindowTab DEFAULT_TAB = SettingsWindowTab.Game;
    
    ZenmevelToggle DarkenChatterScrollToggle;
    ZenmevelToggle ShowRedGlowOnAllEnemiesToggle;
    /// <summary>
    /// Offers the 21 values 0, 0.05, 0.10 … 1.0 built in SubclassInit; it is the only control field
    /// that is public.
    /// </summary>
    public ZenmevelHorizontalSlider<float> CombatBackgroundBrightnessSlider;
    private SettingsWindowTab currentTab = SettingsWindowTab.Game;
    /// <summary>
    /// One button per tab, indexed by the enum's integer value; SettingsWindowTab.Length (4) sizes
    /// the array, so the enum and this array stay in step.
    /// </summary>
    private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)SettingsWindowTab.Length];
    /// <summary>
    /// Maps each tab to every control that must appear only on that tab. Controls not registered
    /// here, such as the bottom data-directory row and the Cancel and Save buttons, are never
    /// hidden by tab switching.
    /// </summary>
    private Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>>();
    /// <summary>
    /// Target tab for AddControlToCurrentTab; it is only meaningful during SubclassInit, between
    /// StartAddingControlsToTab calls.
    /// </summary>
    private SettingsWindowTab tabCurrentlyAddingControlsTo = SettingsWindowTab.Game;
    private ZenmevelTextbox gameDataDirectoryTextbox = null;
    private ZenmevelToggle automaticallyCheckForUpdatesOnGameStartToggle = null;
    private ZenmevelToggle useGameWindowSizeToggle = null;
    private ZenmevelTextbox gameWindowWidthTextbox = null;
    private ZenmevelTextbox gameWindowHeightTextbox = null;
    private ZenmevelToggle isFullscreenToggle = null;
    private ZenmevelSingleSelectDropdown<ScreenResolutionData> fullscreenResolutionDropdown = null;
    private ZenmevelHorizontalSlider<int> fullscreenRefreshSlider = null;
    private ZenmevelToggle useVSyncToggle = null;
    private ZenmevelToggle DisableContrailsToggle = null;
    private ZenmevelToggle disableAdditiveBlendingToggle = null;
    private ZenmevelToggle disableExplosionsToggle = null;
    private ZenmevelToggle destroyMaterialsBetweenFramesToggle = null;
    private ZenmevelToggle destroySpriteObjectsBetweenFramesToggle = null;
    private ZenmevelToggle showFPSInChatLogToggle = null;
    private ZenmevelToggle chkAllowEdgePanningInMetaMap = null;
    private ZenmevelToggle chkAllowEdgePanningInFullscreenMode = null;
    private ZenmevelToggle chkMouseZoomInCenterOnCursor = null;
    private ZenmevelToggle chkKeyboardZoomInCenterOnCursor = null;
    private ZenmevelToggle chkShowBattlePopups = null;
    private ZenmevelToggle chkShowDetailedAttitudeEntries = null;
    private ZenmevelToggle chkShowDetailedInfluenceEntries = null;
    private ZenmevelToggle chkSuppressMinorNotificationsOnSidebar = null;
    private ZenmevelToggle chkShowRCIValuesOnAllPlanetOverlays = null;
    private ZenmevelToggle chkShowPlanetNames = null;
    private ZenmevelToggle chkShowAlertsOfNPCsAttackingEachOther = null;
    private ZenmevelHorizontalSlider<int> musicVolumeSlider = null;
    private ZenmevelHorizontalSlider<int> ambientTrackVolumeSlider = null;
    private ZenmevelHorizontalSlider<int> voiceTrackVolumeSlider = null;
    private ZenmevelHorizontalSlider<int> soundVolumeSlider = null;
    private ZenmevelToggle disableMusicToggle = null;
    private ZenmevelToggle disableSoundToggle = null;
    private ZenmevelToggle disableVoiceToggle = null;

    /// <summary>
    /// Volumes captured when the window is shown (and refreshed after Save), used to undo the live
    /// slider preview when the player backs out.
    /// </summary>
    private int StartingSoundVolume = 0;
    private int StartingMusicVolume = 0;
    private int StartingAmbientTrackVolume = 0;
    private int StartingVoiceTrackVolume = 0;

    /// <summary>
    /// Set by the resolution dropdown's selection callback and by SubclassPreShow; when it stays
    /// null, Save leaves the stored fullscreen width and height as they were.
    /// </summary>
    private ScreenResolutionData currentlySelectedFullscreenResolutionData = null;

    /// <summary>
    /// Fixed, non-draggable window that hides the game HUD while open and turns off keyboard
    /// navigation between controls.
    /// </summary>
    private SettingsMenu()
    {
        AllowsDragging = false;
        SuppressesGameHUD = true;
        AllowsKeyboardNavigation = false;
    }

    /// <summary>
    /// Nothing is kept per game, since every control is refilled from GameSettings in
    /// SubclassPreShow.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        //leave this blank
    }
    
    /// <summary>
    /// Restyles the old and new tab buttons, then hides all tab controls and shows only those of
    /// NewTab. IsForPreShow forces the full refresh even when NewTab already equals currentTab,
    /// which is needed on every show because a plain click on the already current tab otherwise
    /// does nothing.
    /// </summary>
    private void SwitchToTab(SettingsWindowTab NewTab, bool IsForPreShow)
    {
        if(currentTab != NewTab || IsForPreShow)
        {
            // The previous tab's button must be reset before currentTab is overwritten, otherwise
            // it would keep its yellow highlighted look.
            tabButtons[(int)currentTab].RevertTextColorToDefault();
            tabButtons[(int)currentTab].UnselectedStyle = Game.defMenuTab;

            currentTab = NewTab;
            tabButtons[(int)currentTab].TextColor = ColorMath.Yellow;
            tabButtons[(int)currentTab].UnselectedStyle = Game.defMenuTabHighlighted;

            // Hiding everything first and then showing one tab means no control from a previously
            // shown tab survives the switch.
            HideAllTabSpecificElements();
            // Clears any open dropdown list or focused textbox so it cannot stay active after its
            // control has been hidden.
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            ShowElementsForTab(currentTab);
        }
    }

    /// <summary>
    /// Switches registration to Tab, creating its control list on first use; the ContainsKey check
    /// prevents Dictionary.Add from throwing if the same tab were started twice.
    /// </summary>
    private void StartAddingControlsToTab(SettingsWindowTab Tab)
    {
        tabCurrentlyAddingControlsTo = Tab;
        if(!tabSpecificControls.ContainsKey(tabCurrentlyAddingControlsTo))
            tabSpecificControls.Add(tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
        // Each tab opens a new alternate content inside the unioned area begun before the Game tab
        // and ended after the Extras tab, so the four tabs' layouts are built as alternates of
        // that one area.
        StartNewAlternateContentForUnionedArea();
    }

    /// <summary>
    /// Registers Control under the tab last passed to StartAddingControlsToTab; calling it before
    /// any StartAddingControlsToTab would throw, because the Game entry is not yet in the
    /// dictionary.
    /// </summary>
    private void AddControlToCurrentTab(AbstractZenmevelControl Control)
    {
        tabSpecificControls[tabCurrentlyAddingControlsTo].Add(Control);
    }
    
    /// <summary>
    /// Walks every tab's list, including the one about to be shown, so ShowElementsForTab must
    /// always follow it.
    /// </summary>
    private void HideAllTabSpecificElements()
    {
        foreach(KeyValuePair<SettingsWindowTab, List<AbstractZenmevelControl>> kv in tabSpecificControls)
        {
            foreach(AbstractZenmevelControl c in kv.Value)
            {
                c.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Direct indexing throws KeyNotFoundException for a tab that never had
    /// StartAddingControlsToTab called, so every enum value below Length needs a build block in
    /// SubclassInit.
    /// </summary>
    private void ShowElementsForTab(SettingsWindowTab Tab)
    {
        List<AbstractZenmevelControl> controlsForTab = tabSpecificControls[Tab];
        foreach(AbstractZenmevelControl c in controlsForTab)
        {
            c.IsVisible = true;
        }
    }

    //used to ensure that, if the player decides to exit without saving, it goes back to the original volumes.
    private void RememberStartingVolume()
    {
        // Reads the live in-memory settings, which at show time still hold the last saved (or last
        // reverted) values.
        GameSettings settings = Game.Instance.GameSettings;
        StartingSoundVolume = settings.SoundVolume;
        StartingMusicVolume = settings.MusicVolume;
        StartingAmbientTrackVolume = settings.AmbientTrackVolume;
        StartingVoiceTrackVolume = settings.VoiceTrackVolume;        
    }

    //temporarily changes the in-memory setting to be the starting setting
    private void RevertToStartingVolume()
    {
        Game.Instance.GameSettings.SoundVolume = StartingSoundVolume;
        Game.Instance.GameSettings.MusicVolume = StartingMusicVolume;            
        Game.Instance.GameSettings.AmbientTrackVolume = StartingAmbientTrackVolume;
        Game.Instance.GameSettings.VoiceTrackVolume = StartingVoiceTrackVolume;
    }

    /// <summary>
    /// Copies all four slider values into GameSettings at once, whichever slider moved, so the
    /// player hears the change before saving. Every volume slider callback and the SetDefaultLevels
    /// button route through here.
    /// </summary>
    private void TemporarilyChangeRealVolume()
    {
        Game.Instance.GameSettings.SoundVolume = soundVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.MusicVolume = musicVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.AmbientTrackVolume = ambientTrackVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.VoiceTrackVolume = voiceTrackVolumeSlider.GetSelectedItem();
    }

    /// <summary>
    /// Builds the whole window once, top to bottom: the tab button row, the four tabs inside one
    /// unioned area, then the always visible data-directory row and the Cancel and Save buttons.
    /// Controls are placed in the order they are added, so moving an Add call moves it on screen.
    /// </summary>
    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue("WindowHeader_Settings");

        BeginRow();//begin tab buttons

        // Iterates the enum as integers from Game up to, but not including, the Length sentinel,
        // so exactly four buttons are made.
        for (SettingsWindowTab tab = SettingsWindowTab.Game; tab < SettingsWindowTab.Length; ++tab)
        {
            // A per-iteration copy is needed because a C# for-loop variable is shared by all
            // iterations; capturing tab directly would make every button switch to Length and
            // index past the end of tabButtons.
            SettingsWindowTab tabForDelegate = tab;
            // The caption key is the enum name plus "Settings", e.g. Graphics gives the key
            // "GraphicsSettings".
            tabButtons[(int)tab] = AddButton(140, 26, Language.Current.GetValue(tab.ToString() + "Settings"), (bool value) => SwitchToTab(tabForDelegate, false));
            tabButtons[(int)tab].UnselectedStyle = Game.defMenuTab;
            tabButtons[(int)tab].TextColor = ColorMath.AlmostWhite;
        }
        
        EndRow();//end tab buttons
                
        // Separates the tab button row from the tab contents that follow.
        EndLayoutHorizontalSectionAndStartAnother();

        ZenmevelToggle newToggle;
        
        {//general tab
            // Opened once here and closed once after the Extras tab, so all four tab blocks must
            // sit between these two calls.
            BeginUnionedArea();

            StartAddingControlsToTab(SettingsWindowTab.Game);
            
            AddControlToCurrentTab(AddLabel(30, 30, ""));
            // Restores the starting volumes before leaving, since unsaved slider changes are
            // already live in GameSettings, then hides this window and shows the key-bindings
            // window in its place.
            AddControlToCurrentTab(AddButton(360, 40, Language.Current.GetValue("ViewControls"), (bool value) => {RevertToStartingVolume(); ShouldBeDrawnNextGUIFrame = false; (InputBindingsMenu.Instance).ShouldBeDrawnNextGUIFrame = true;}));
            
            EndLayoutColumnAndStartAnother();//end first column and start the new one
            
            AddControlToCurrentTab(AddLabel(40, 1, ""));

            EndLayoutColumnAndStartAnother();//end second column and start the new one
            
            AddControlToCurrentTab(AddLabel(30, 30, ""));
            
            // The chained assignment keeps a typed field for SubclassPreShow and Save, while
            // newToggle is passed on for tab registration.
            automaticallyCheckForUpdatesOnGameStartToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkAutomaticallyCheckForUpdates"));
            AddControlToCurrentTab(newToggle);

            chkSuppressMinorNotificationsOnSidebar = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkSuppressMinorNotificationsOnSidebar"));
            AddControlToCurrentTab(newToggle);
			// The tooltip line is added only while the pointer is over this toggle; the same
			// pattern repeats for most toggles below, each with its own "_Tooltip" key.
			chkSuppressMinorNotificationsOnSidebar.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkSuppressMinorNotificationsOnSidebar_Tooltip"), TooltipLinePriorityType.Normal);
			    });


            chkShowBattlePopups = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkShowBattlePopups"));
            AddControlToCurrentTab(newToggle);
			chkShowBattlePopups.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkShowBattlePopups_Tooltip"), TooltipLinePriorityType.Normal);
			    });


            chkShowRCIValuesOnAllPlanetOverlays = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkShowRCIValuesOnAllPlanetOverlays"));
            AddControlToCurrentTab(newToggle);
			chkShowRCIValuesOnAllPlanetOverlays.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkShowRCIValuesOnAllPlanetOverlays_Tooltip"), TooltipLinePriorityType.Normal);
			    });


            chkShowPlanetNames = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkShowPlanetNames"));
            AddControlToCurrentTab(newToggle);
			chkShowPlanetNames.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkShowPlanetNames_Tooltip"), TooltipLinePriorityType.Normal);
			    });


            chkShowAlertsOfNPCsAttackingEachOther = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkShowAlertsOfNPCsAttackingEachOther"));
            AddControlToCurrentTab(newToggle);
			chkShowAlertsOfNPCsAttackingEachOther.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkShowAlertsOfNPCsAttackingEachOther_Tooltip"), TooltipLinePriorityType.Normal);
			    });


            chkShowDetailedAttitudeEntries = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkShowDetailedAttitudeEntries"));
            AddControlToCurrentTab(newToggle);
			chkShowDetailedAttitudeEntries.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkShowDetailedAttitudeEntries_Tooltip"), TooltipLinePriorityType.Normal);
			    });


            chkShowDetailedInfluenceEntries = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkShowDetailedInfluenceEntries"));
            AddControlToCurrentTab(newToggle);
			chkShowDetailedInfluenceEntries.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkShowDetailedInfluenceEntries_Tooltip"), TooltipLinePriorityType.Normal);
			    });

            
            ShowRedGlowOnAllEnemiesToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("ShowRedGlowOnAllEnemiesToggle"));
            AddControlToCurrentTab(newToggle);
			ShowRedGlowOnAllEnemiesToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("ShowRedGlowOnAllEnemiesToggle_Tooltip"), TooltipLinePriorityType.Normal);
			    });
        }

        {//graphics/window tab
            // No EndUnionedArea between tabs; StartAddingControlsToTab begins the next alternate
            // content itself.
            StartAddingControlsToTab(SettingsWindowTab.Graphics);
            
            AddControlToCurrentTab(AddLabel(30, 15, ""));
            AddControlToCurrentTab(AddLabel(300, 20, Language.Current.GetValue("WindowSettings")));
            BeginRow();
            // This toggle and the two size textboxes share one row, with an "x" label between
            // width and height.
            useGameWindowSizeToggle = AddToggle(170, 20, Language.Current.GetValue("SizeWindow"));
            AddControlToCurrentTab(useGameWindowSizeToggle);
            AddControlToCurrentTab(gameWindowWidthTextbox = AddTextbox(80, 26, ""));
            // Integer validation only limits what can be typed; the 800–6000 and 600–6000 ranges
            // are enforced later by Save.
            gameWindowWidthTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
            AddControlToCurrentTab(AddLabel(20, 26, "x", BitmapFontType.ZektonWhiteSmall, 14f, true));
            AddControlToCurrentTab(gameWindowHeightTextbox = AddTextbox(80, 26, ""));
            gameWindowHeightTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
            EndRow();
            AddControlToCurrentTab(AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenResolution")));
            // Created with no items; SubclassPreShow fills it from ScreenResolutionData.List on
            // each show. Choosing an entry only records it in
            // currentlySelectedFullscreenResolutionData, and nothing is applied until Save.
            AddControlToCurrentTab(fullscreenResolutionDropdown =
                AddSingleSelect<ScreenResolutionData>(360, 26, null,
                (ScreenResolutionData NewSelection) => currentlySelectedFullscreenResolutionData = NewSelection,
                (ScreenResolutionData Item) => Item.Name));
			
            isFullscreenToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("Settings_chkIsFullscreen"));
            AddControlToCurrentTab(newToggle);
			isFullscreenToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_chkIsFullscreen_ToolTip"), TooltipLinePriorityType.Normal);
			    });
			
            AddControlToCurrentTab(AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenRefresh")));
            // Builds the 300 choices 0 through 299, so the slider's selected value is the refresh
            // rate itself, e.g. index 60 holds 60.
            int[] validRefreshRates = new int[300];
            for(int i = 0; i < validRefreshRates.Length; i++)
            {
                validRefreshRates[i] = i;
            }
            // No change callback is given, so moving this slider has no effect until Save reads
            // it.
            AddControlToCurrentTab(
                fullscreenRefreshSlider = AddHorizontalSlider<int>(300, 20, 50, 
                    validRefreshRates,
                    null)
                );
			fullscreenRefreshSlider.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_FullscreenRefresh_Tooltip"), TooltipLinePriorityType.Normal);
			    });
            
            // Twenty-one steps from 0 to 1.0 in 0.05 increments: i = 0 gives 0, i = 10 gives 0.5,
            // i = 20 gives 1.0.
            List<float> CombatBrightnessValues = new List<float>();
            for (int i = 0; i <= 20; i++)
            {
                CombatBrightnessValues.Add((float)i * .05f);
            }
            AddControlToCurrentTab(AddLabel(300, 26, Language.Current.GetValue("CombatBackgroundBrightnessSlider")));
            AddControlToCurrentTab(CombatBackgroundBrightnessSlider = AddHorizontalSlider<float>(300, 20, 50, 
                CombatBrightnessValues,
                null)
            );
            CombatBackgroundBrightnessSlider.SetMouseoverDelegate(
                delegate () {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("CombatBackgroundBrightnessSlider_Tooltip"), TooltipLinePriorityType.Normal);
                });
            
            // The remaining graphics toggles go into a second column of this tab.
            EndLayoutColumnAndStartAnother();//end column
            
            AddControlToCurrentTab(AddLabel(30, 15, ""));

            useVSyncToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("Settings_UseVSync"));
            AddControlToCurrentTab(newToggle);
			useVSyncToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_UseVSync_Tooltip"), TooltipLinePriorityType.Normal);
			    });

            DisableContrailsToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("Settings_DisableContrails"));
            AddControlToCurrentTab(newToggle);
			DisableContrailsToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableContrails_Tooltip"), TooltipLinePriorityType.Normal);
			    });
            
            disableAdditiveBlendingToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("disableAdditiveBlendingToggle"));
            AddControlToCurrentTab(newToggle);
			disableAdditiveBlendingToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("disableAdditiveBlendingToggle_Tooltip"), TooltipLinePriorityType.Normal);
			    });

            disableExplosionsToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("disableExplosionsToggle"));
            AddControlToCurrentTab(newToggle);
			disableExplosionsToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("disableExplosionsToggle_Tooltip"), TooltipLinePriorityType.Normal);
			    });

            destroyMaterialsBetweenFramesToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("destroyMaterialsBetweenFramesToggle"));
            AddControlToCurrentTab(newToggle);
			destroyMaterialsBetweenFramesToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("destroyMaterialsBetweenFramesToggle_Tooltip"), TooltipLinePriorityType.Normal);
			    });


            destroySpriteObjectsBetweenFramesToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("destroySpriteObjectsBetweenFramesToggle"));
            AddControlToCurrentTab(newToggle);
			destroySpriteObjectsBetweenFramesToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("destroySpriteObjectsBetweenFramesToggle_Tooltip"), TooltipLinePriorityType.Normal);
			    });
            
            DarkenChatterScrollToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("DarkenChatterScrollToggle"));
            AddControlToCurrentTab(newToggle);
			DarkenChatterScrollToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("DarkenChatterScrollToggle_Tooltip"), TooltipLinePriorityType.Normal);
			    });

			showFPSInChatLogToggle = newToggle = AddToggle(360, 20, Language.Current.GetValue("Settings_ShowFPSInChatLog"));
			AddControlToCurrentTab(newToggle);
			showFPSInChatLogToggle.SetMouseoverDelegate(
			    delegate () {
			        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_ShowFPSInChatLog_Tooltip"), TooltipLinePriorityType.Normal);
			    });
        }
        
        {//audio tab
            // Every audio control is registered under the Audio tab, including the default-levels
            // button and the three disable toggles in the last row.
            StartAddingControlsToTab(SettingsWindowTab.Audio);

            AddControlToCurrentTab(AddLabel(30, 15, ""));

            BeginRow();
            AddControlToCurrentTab(AddLabel(200, 20, Language.Current.GetValue("MusicVolume")));
            // Choices come from Configuration.ValidVolumes; moving the slider applies all four
            // volumes at once through TemporarilyChangeRealVolume.
            AddControlToCurrentTab(
                musicVolumeSlider = AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes, delegate (int NewItem) { TemporarilyChangeRealVolume(); }, null));
            EndRow();

            BeginRow();
            AddControlToCurrentTab(AddLabel(200, 20, Language.Current.GetValue("AmbientTrackVolume")));
            AddControlToCurrentTab(
                ambientTrackVolumeSlider = AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes, delegate (int NewItem) { TemporarilyChangeRealVolume(); }, null));
            EndRow();

            BeginRow();
            AddControlToCurrentTab(AddLabel(200, 20, Language.Current.GetValue("VoiceTrackVolume")));
            AddControlToCurrentTab(
                voiceTrackVolumeSlider = AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes, delegate (int NewItem) { TemporarilyChangeRealVolume(); }, null));
            EndRow();

            BeginRow();
            AddControlToCurrentTab(AddLabel(200, 20, Language.Current.GetValue("MasterSoundVolume")));
            AddControlToCurrentTab(
                soundVolumeSlider = AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes, delegate (int NewItem) { TemporarilyChangeRealVolume(); }, null));
            EndRow();

            BeginRow();
            // Sets fixed levels (music 70, ambient 20, voice 90, master 50), then applies them
            // live. Like the sliders, they are not saved until Save and are undone by Cancel.
            AddControlToCurrentTab(AddButton(200, 26, Language.Current.GetValue("SetDefaultLevels"), delegate (bool value) {
                musicVolumeSlider.SetSelectedItem(70);
                ambientTrackVolumeSlider.SetSelectedItem(20);
                voiceTrackVolumeSlider.SetSelectedItem(90);
                soundVolumeSlider.SetSelectedItem(50);
                TemporarilyChangeRealVolume();
            }));
            disableMusicToggle = newToggle = AddToggle(175, 20, Language.Current.GetValue("DisableMusic"));
            AddControlToCurrentTab(newToggle);

            disableSoundToggle = newToggle = AddToggle(175, 20, Language.Current.GetValue("DisableSound"));
            AddControlToCurrentTab(newToggle);

            disableVoiceToggle = newToggle = AddToggle(175, 20, Language.Current.GetValue("DisableVoice"));
            AddControlToCurrentTab(newToggle);
            EndRow();
        }

        {//extras tab
            StartAddingControlsToTab(SettingsWindowTab.Extras);

            AddControlToCurrentTab(AddLabel(30, 30, ""));

            chkAllowEdgePanningInMetaMap = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkAllowEdgePanningInMetaMap"));
            AddControlToCurrentTab(newToggle);
            chkAllowEdgePanningInMetaMap.SetMouseoverDelegate(
                delegate () {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkAllowEdgePanningInMetaMap_Tooltip"), TooltipLinePriorityType.Normal);
                });


            chkAllowEdgePanningInFullscreenMode = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkAllowEdgePanningInFullscreenMode"));
            AddControlToCurrentTab(newToggle);
            chkAllowEdgePanningInFullscreenMode.SetMouseoverDelegate(
                delegate () {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkAllowEdgePanningInFullscreenMode_Tooltip"), TooltipLinePriorityType.Normal);
                });


            chkMouseZoomInCenterOnCursor = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkMouseZoomInCenterOnCursor"));
            AddControlToCurrentTab(newToggle);
            chkMouseZoomInCenterOnCursor.SetMouseoverDelegate(
                delegate () {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkMouseZoomInCenterOnCursor_Tooltip"), TooltipLinePriorityType.Normal);
                });


            chkKeyboardZoomInCenterOnCursor = newToggle = AddToggle(360, 20, Language.Current.GetValue("chkKeyboardZoomInCenterOnCursor"));
            AddControlToCurrentTab(newToggle);
            chkKeyboardZoomInCenterOnCursor.SetMouseoverDelegate(
                delegate () {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkKeyboardZoomInCenterOnCursor_Tooltip"), TooltipLinePriorityType.Normal);
                });

            EndLayoutColumnAndStartAnother();//end first column and start the new one



            AddControlToCurrentTab(AddLabel(30, 30, ""));

            AddControlToCurrentTab(AddButton(360, 40, Language.Current.GetValue("LicenseKeysAndExpansions"), (bool value) => { LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = true; }));

            // Clears both the stored opt-out flags and the current session's flags, so tutorial
            // messages can appear again, and closes the window. The change is made only in memory;
            // it is not written to disk here.
            AddControlToCurrentTab(AddButton(360, 40, Language.Current.GetValue("ResetTutorialMessages"), delegate (bool value) {
                 ShouldBeDrawnNextGUIFrame = false;
                 for (int i = 0; i < Game.Instance.GameSettings.OptOutStatuses.Length; i++)
                 {
                     Game.Instance.GameSettings.OptOutStatuses[i] = false;
                 }
                 for (int i = 0; i < World.Instance.ThisSessionOptOutStatuses.Length; i++)
                 {
                     World.Instance.ThisSessionOptOutStatuses[i] = false;
                 }
             }));


            // Closes the area opened before the Game tab; controls added after this line sit
            // outside the tabs and stay visible on every tab.
            EndUnionedArea();
        }

        // Blank label used as a spacer above the data-directory row.
        AddLabel(20, 50, "");
        AddLabel(300, 26, Language.Current.GetValue("GameDataDir")).CenterVertically = true;
        gameDataDirectoryTextbox = AddTextbox(750, 26, "");
        // Disabled so the directory can be read but not edited; SubclassPreShow refills it on each
        // show.
        gameDataDirectoryTextbox.IsEnabled = false;

        BeginRow();

		//empty label to keep the two buttons on the right
        AddLabel(440, 20, "");
        // Discards edits: restores the starting volumes that the sliders may have changed live and
        // hides the window. Every other control is simply reloaded from GameSettings on the next
        // show.
        AddButton(150, 26, Language.Current.GetValue("Cancel"), delegate (bool value)
        {
            RevertToStartingVolume();
            ShouldBeDrawnNextGUIFrame = false;
            // if the game hasn't started, don't go back to the escape menu
            if (Game.Instance.RunStatus != RunStatus.GameStart)
                EscapeMenu.Instance.Show();
        });
        
        // Nothing is written unless both window dimensions are in range, and at most one error
        // popup is shown per click, width first. When the check fails the window stays open with
        // the edits intact.
        AddButton(150, 26, Language.Current.GetValue("Save"), delegate (bool value)
        {

            GameSettings settings = Game.Instance.GameSettings;

            int windowW;
            int windowH;
            // A failed parse leaves the value at 0, which is below the minimum, so non-numeric or
            // empty text fails the range check. Example: width "abc" gives 0, which is below 800,
            // so the InvalidWindowWidth popup appears.
            int.TryParse(gameWindowWidthTextbox.GetText(), out windowW);
            int.TryParse(gameWindowHeightTextbox.GetText(), out windowH);
            // Valid widths are 800 to 6000 inclusive; e.g. 1920 passes, while 799 and 6001 show
            // the popup.
            if (windowW > 6000 || windowW < 800)
            {
                Game.Instance.ShowPopup(Language.Current.GetValue("InvalidSettings"), Language.Current.GetValue("InvalidWindowWidth"));
            }
            else if (windowH > 6000 || windowH < 600)
            {
                Game.Instance.ShowPopup(Language.Current.GetValue("InvalidSettings"), Language.Current.GetValue("InvalidWindowHeight"));
            }
            else
            {                
                // Must run before settings.DisableMusic is overwritten below, because it compares
                // the new toggle state with the old stored value. Only the change from disabled to
                // enabled raises the flag.
                if (disableMusicToggle.GetIsOn() == false && settings.DisableMusic == true)
                {
                    Game.Instance.WasMusicJustEnabled = true;
                }

                settings.AutomaticallyCheckForUpdates = automaticallyCheckForUpdatesOnGameStartToggle.GetIsOn();
                settings.SizeWindow = useGameWindowSizeToggle.GetIsOn();
                // Safe to convert here because both texts already parsed as integers inside the
                // allowed range.
                settings.WindowWidth = Convert.ToInt32(gameWindowWidthTextbox.GetText());
                settings.WindowHeight = Convert.ToInt32(gameWindowHeightTextbox.GetText());

                // With no dropdown selection (no matching resolution was found on show and none
                // was chosen), the stored fullscreen size is kept.
                if(currentlySelectedFullscreenResolutionData != null)
                {
                    settings.FullscreenWidth = currentlySelectedFullscreenResolutionData.Width;
                    settings.FullscreenHeight = currentlySelectedFullscreenResolutionData.Height;
                }

                // Runs after the fullscreen width and height are assigned, so the clamping applies
                // to the newly chosen values.
                settings.ClampResolutionValues();
                settings.FullscreenPreferredRefreshRate = fullscreenRefreshSlider.GetSelectedItem();
                settings.CombatBackgroundBrightness = CombatBackgroundBrightnessSlider.GetSelectedItem();
                settings.IsFullscreen = isFullscreenToggle.GetIsOn();
                settings.UseVSync = useVSyncToggle.GetIsOn();
                settings.DarkenChatterScroll = DarkenChatterScrollToggle.GetIsOn();
                settings.ShowRedGlowOnAllEnemies = ShowRedGlowOnAllEnemiesToggle.GetIsOn();
                settings.DisableContrails = DisableContrailsToggle.GetIsOn();
                settings.DisableAdditiveBlending = disableAdditiveBlendingToggle.GetIsOn();
                settings.DestroyMaterialsBetweenFrames = destroyMaterialsBetweenFramesToggle.GetIsOn();
                settings.DestroySpriteObjectsBetweenFrames = destroySpriteObjectsBetweenFramesToggle.GetIsOn();
                settings.ShowFPSInChatLog = showFPSInChatLogToggle.GetIsOn();

                //for the audio
                settings.MusicVolume = musicVolumeSlider.GetSelectedItem();
                settings.AmbientTrackVolume = ambientTrackVolumeSlider.GetSelectedItem();
                settings.VoiceTrackVolume = voiceTrackVolumeSlider.GetSelectedItem();
                settings.SoundVolume = soundVolumeSlider.GetSelectedItem();
                settings.DisableMusic = disableMusicToggle.GetIsOn();
                settings.DisableSound = disableSoundToggle.GetIsOn();
                settings.DisableVoice = disableVoiceToggle.GetIsOn();

                settings.AllowEdgePanning = chkAllowEdgePanningInMetaMap.GetIsOn();
                settings.AllowEdgePanningInFullscreenMode = chkAllowEdgePanningInFullscreenMode.GetIsOn();
                settings.MouseZoomInCenterOnCursor = chkMouseZoomInCenterOnCursor.GetIsOn();
                settings.KeyboardZoomInCenterOnCursor = chkKeyboardZoomInCenterOnCursor.GetIsOn();
                settings.DisableExplosions = disableExplosionsToggle.GetIsOn();
                settings.ShowBattlePopups = chkShowBattlePopups.GetIsOn();
                settings.ShowDetailedAttitudeEntries = chkShowDetailedAttitudeEntries.GetIsOn();
                settings.ShowDetailedInfluenceEntries = chkShowDetailedInfluenceEntries.GetIsOn();
                settings.SuppressMinorNotificationsOnSidebar = chkSuppressMinorNotificationsOnSidebar.GetIsOn();
                settings.ShowRCIValuesOnAllPlanetOverlays = chkShowRCIValuesOnAllPlanetOverlays.GetIsOn();
                settings.ShowPlanetNames = chkShowPlanetNames.GetIsOn();
                settings.ShowAlertsOfNPCsAttackingEachOther = chkShowAlertsOfNPCsAttackingEachOther.GetIsOn();

                //save all of that to disk
                settings.SaveToDisk();

                // Called after SaveToDisk, once GameSettings already holds the new window and
                // fullscreen values.
                Game.SetScreenResolution();

                // The saved volumes become the new baseline, so a later Cancel in this same
                // session reverts to them rather than to the values from when the window was
                // opened.
                StartingSoundVolume = settings.SoundVolume;
                StartingMusicVolume = settings.MusicVolume;
                StartingAmbientTrackVolume = settings.AmbientTrackVolume;
                StartingVoiceTrackVolume = settings.VoiceTrackVolume;

                // Hides the window before vSync is applied; both steps run within the same click
                // handler.
                ShouldBeDrawnNextGUIFrame = false;

                // Unity's vSyncCount 1 syncs to every vertical blank and 0 turns vSync off; it is
                // written only when it differs from the current value.
                if (Game.Instance.GameSettings.UseVSync)
                {
                    if (QualitySettings.vSyncCount != 1)
                        QualitySettings.vSyncCount = 1;
                }
                else
                {
                    if (QualitySettings.vSyncCount != 0)
                        QualitySettings.vSyncCount = 0;
                }
            }
        });
        EndRow();
        
        SetFromControls();
    }

    /// <summary>
    /// Runs before each show and overwrites every control from the current GameSettings, which
    /// discards unsaved edits left from an earlier visit. It ends by remembering the volumes and
    /// forcing the default tab to show.
    /// </summary>
    protected override void SubclassPreShow()
    {
        GameSettings settings = Game.Instance.GameSettings;

        gameDataDirectoryTextbox.SetText(Configuration.CurrentDirectory);
        automaticallyCheckForUpdatesOnGameStartToggle.SetIsOn(settings.AutomaticallyCheckForUpdates);
        useGameWindowSizeToggle.SetIsOn(settings.SizeWindow);
        isFullscreenToggle.SetIsOn(settings.IsFullscreen);
        
        // Cleared first so a match from a previous show cannot carry over.
        currentlySelectedFullscreenResolutionData = null;
        // Takes the first list entry whose size equals the stored fullscreen size.
        foreach(ScreenResolutionData data in ScreenResolutionData.List)
        {
            if(settings.FullscreenWidth == data.Width && settings.FullscreenHeight == data.Height)
            {
                currentlySelectedFullscreenResolutionData = data;
                break;
            }
        }
        
        //we need to deal with the possibility of the player going from one fullscreen resolution to another, where the user has fullcreen turned off
        //we want to be able to handle that case. 
        if (currentlySelectedFullscreenResolutionData == null)
        {
            // Fallback to the game's current actual size. Example: stored 1920x1080 has no entry
            // but the game runs at 1280x720, which has one, so 1280x720 is preselected. If neither
            // matches, the selection stays null.
            foreach (ScreenResolutionData data in ScreenResolutionData.List)
            {
                if (Game.Instance.ActualWidth == data.Width && Game.Instance.ActualHeight == data.Height)
                {
                    currentlySelectedFullscreenResolutionData = data;
                    break;
                }
            }
        }
        
        // Items are set before the selection so that the chosen entry is already one of the
        // dropdown's items.
        fullscreenResolutionDropdown.SetItems(ScreenResolutionData.List);
        fullscreenResolutionDropdown.SetSelectedItem(currentlySelectedFullscreenResolutionData);

        // Collects the names of the folders under TexturePacks into a local list whose first entry
        // is an empty string.
        string texturePacksDirectory = Configuration.CurrentDirectory + "/TexturePacks";
        if(Directory.Exists(texturePacksDirectory))
        {
            string[] directories = Directory.GetDirectories(texturePacksDirectory);
            List<string> texturePackNames = new List<string>();
            texturePackNames.Add("");
            for(int i = 0; i < directories.Length; i++)
            {
                string dirName = Path.GetFileName(directories[i]);
                // Folder names that start with a dot are skipped.
                if(dirName.StartsWith("."))
                {
                    //no
                }
                else
                {
                    texturePackNames.Add(dirName);
                }
            }
        }
        // Refresh values 0–299 are offered, so the stored rate is selected directly by value.
        fullscreenRefreshSlider.SetSelectedItem(settings.FullscreenPreferredRefreshRate);
        CombatBackgroundBrightnessSlider.SetSelectedItem(settings.CombatBackgroundBrightness);
        // Shown as text so the player can type any number; Save parses and range-checks it again.
        gameWindowWidthTextbox.SetText(settings.WindowWidth.ToString());
        gameWindowHeightTextbox.SetText(settings.WindowHeight.ToString());
        useVSyncToggle.SetIsOn(settings.UseVSync);
        DarkenChatterScrollToggle.SetIsOn(settings.DarkenChatterScroll);
        ShowRedGlowOnAllEnemiesToggle.SetIsOn(settings.ShowRedGlowOnAllEnemies);
        DisableContrailsToggle.SetIsOn(settings.DisableContrails);
        disableAdditiveBlendingToggle.SetIsOn(settings.DisableAdditiveBlending);
        disableExplosionsToggle.SetIsOn(settings.DisableExplosions);
        destroyMaterialsBetweenFramesToggle.SetIsOn(settings.DestroyMaterialsBetweenFrames);
        destroySpriteObjectsBetweenFramesToggle.SetIsOn(settings.DestroySpriteObjectsBetweenFrames);
        showFPSInChatLogToggle.SetIsOn(settings.ShowFPSInChatLog);

        //for the audio
        musicVolumeSlider.SetSelectedItem(settings.MusicVolume);
        ambientTrackVolumeSlider.SetSelectedItem(settings.AmbientTrackVolume);
        voiceTrackVolumeSlider.SetSelectedItem(settings.VoiceTrackVolume);
        soundVolumeSlider.SetSelectedItem(settings.SoundVolume);
        disableMusicToggle.SetIsOn(settings.DisableMusic);
        disableSoundToggle.SetIsOn(settings.DisableSound);
        disableVoiceToggle.SetIsOn(settings.DisableVoice);

        chkAllowEdgePanningInMetaMap.SetIsOn(settings.AllowEdgePanning);
        chkAllowEdgePanningInFullscreenMode.SetIsOn(settings.AllowEdgePanningInFullscreenMode);
        chkMouseZoomInCenterOnCursor.SetIsOn(settings.MouseZoomInCenterOnCursor);
        chkKeyboardZoomInCenterOnCursor.SetIsOn(settings.KeyboardZoomInCenterOnCursor);
        chkShowBattlePopups.SetIsOn(settings.ShowBattlePopups);
        chkShowDetailedAttitudeEntries.SetIsOn(settings.ShowDetailedAttitudeEntries);
        chkShowDetailedInfluenceEntries.SetIsOn(settings.ShowDetailedInfluenceEntries);
        chkSuppressMinorNotificationsOnSidebar.SetIsOn(settings.SuppressMinorNotificationsOnSidebar);
        chkShowRCIValuesOnAllPlanetOverlays.SetIsOn(settings.ShowRCIValuesOnAllPlanetOverlays);
        chkShowPlanetNames.SetIsOn(settings.ShowPlanetNames);
        chkShowAlertsOfNPCsAttackingEachOther.SetIsOn(settings.ShowAlertsOfNPCsAttackingEachOther);

        // Taken after the sliders are filled, from GameSettings, so the baseline matches what the
        // sliders show.
        RememberStartingVolume();

        // IsForPreShow is true, so the Game tab is refreshed and shown even when it is already the
        // current tab.
        SwitchToTab(DEFAULT_TAB, true);
    }

    protected override bool SubclassPreRender()
    {
        // Recentred before every render, so the window stays centred even after the screen
        // resolution changes.
        this.CenterWindow();
        return base.SubclassPreRender();
    }


    /// <summary>
    /// Only hides the window; no settings are restored or saved.
    /// </summary>
    public void Close()
    {
        ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Returning true consumes the key, so the rest of the keyboard handling is skipped.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // The Cancel key binding closes the window through Close.
        if(Bind == KeyBind.Cancel)
        {
            Close();
            return true;
        }

        return false; //return true to cancel out the rest of our handling!
    }

    /// <summary>
    /// Tab order here sets the button order, the array index and the loop range in SubclassInit.
    /// </summary>
    private enum SettingsWindowTab
    {
        Game,
        Graphics,
        Audio,
        Extras,

        /// <summary>
        /// Sentinel used as the tab count; new tabs must be added above it.
        /// </summary>
        Length
    }
}
