/*
 * Runs Game's start-up as numbered steps, one step per call, chosen by
 * CurrentMultiStageProcessStep while CurrentMultiStageProcess is GameInit. Each step fills fields
 * on the Game instance: vendor flags, core GUI and menu images, screen and audio setup, background
 * and HUD art, then the last used profile. The method never changes the step counter, so whatever
 * calls it has to advance the step between calls. A true result means a step number was handled or
 * skipped and initialization is not yet finished. False comes back either when no game-init
 * process is running or after step 10, which marks initialization as finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lidgren.Network;
using UnityEngine;


public partial class Game
{
    /// <summary>
    /// Runs the current step of game initialization: vendor info, core images, screen and audio setup, then the last used profile
    /// </summary>
    private bool ContinueInitializeGame()
    {
        // Without this guard a stale step number could re-run image loading or profile loading
        // during some other multi-stage process. Returning false here also gives the caller the
        // same answer it gets after the final step.
        if ( this.CurrentMultiStageProcess != MultiStageProcessType.GameInit )
            return false;

        // Step numbers run from 0 to 10 with gaps: 5 and 6 have no case and there is no default.
        // Those values, and any number outside 0..10, do no work and drop through to the final
        // return true.
        switch ( this.CurrentMultiStageProcessStep )
        {
            #region 0
            // Step 0 only stretches the GC by 100 MB before any asset is loaded.
            case 0:
                StretchTheGC(100);
                // Like every case except 10, this break leads to the return true at the end of the
                // method.
                break;
            #endregion
            #region 1
            case 1:
                #region Vendor
                try
                {
                    // The folder string is joined straight onto the file name with no separator
                    // added, so it must already end with one for the file to be found inside that
                    // folder.
                    String fileName = Configuration.GetLocalApplicationDataFolder() + "vendor.dat";
                    // When the file is absent, VendorLines keeps whatever value it had before this
                    // step, which can be null. Any I/O exception from the read is swallowed by the
                    // empty catch below and has the same effect.
                    if ( File.Exists( fileName ) )
                        VendorLines = File.ReadAllLines( fileName );
                }
                catch { }
                // A separate try keeps a parsing failure from affecting the read above. It also
                // means that a failure partway through the loop leaves any flags already set by
                // earlier lines in place.
                try
                {
                    // The null check covers both the missing-file case and a swallowed read error,
                    // and it skips vendor parsing entirely.
                    if ( VendorLines != null )
                    {
                        // Every line is scanned. When several lines start with "http", the last
                        // one wins, because each match overwrites VendorURL.
                        foreach ( String line in VendorLines )
                        {
                            // The "http" test comes first, so a single line can set either the URL
                            // or the Steam flag but never both. Neither flag is cleared here when
                            // no line matches, so IsSteamVersion and VendorURL only ever move away
                            // from their prior values.
                            if ( line.StartsWith( "http" ) )
                                VendorURL = line;
                            else if ( line.StartsWith( "Steamworks" ) )
                                Game.Instance.IsSteamVersion = true;
                        }
                    }
                }
                catch { }
                #endregion vendor

                // The trial flag depends on the presence of one specific image under the current
                // directory. If the file exists, the flag is left untouched rather than set to
                // false, so it keeps any value it already held.
                if ( !File.Exists( Configuration.CurrentDirectory + "/Images/Misc/Actions/BoarineRegentDiesFromAssassination.png" ) )
                    Game.Instance.IsTrialModeBaseGame = true;
                break;
            #endregion
            #region 2
            case 2:
                // Silent verbosity sends these diagnostics to the log only, unlike the Displayed
                // level used for load errors in step 3.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Version: " + Game.GameVersionString, Verbosity.Silent );
                // Resources.LoadAll loads every AudioClip under the InstantSounds resource path
                // into memory. The count is logged, but the returned array itself is not kept.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "audio load: " + Resources.LoadAll( "InstantSounds", typeof( AudioClip ) ).Length, Verbosity.Silent );
                break;
            #endregion
            #region 3
            case 3:
                try
                {
                    // The loop walks the Expansion values from BetrayedHope up to, but not
                    // including, numeric value 3. Each value's integer is used directly as its
                    // index into expansionLogos, so the array must have a slot for every value the
                    // loop reaches.
                    for ( Expansion i = Expansion.BetrayedHope; (int)i < 3; i++ )
                    {
                        // Missing expansions are skipped, so their expansionLogos slots keep
                        // whatever they held before, typically null. Drawing code has to tolerate
                        // that.
                        if ( Game.Instance.GetExpansionStatus( i ) == ExpansionsStatus.Missing )
                            continue;

                        // The trailing expansion argument ties the Logo lookup to that expansion,
                        // so the same image name loads a different file for each expansion.
                        expansionLogos[ (int)i ] = Game.Instance.LoadImage( "Logo", 256, CompressionType.None, TextureWrapMode.Clamp, i );
                    }

                    // A fresh ten-slot array is allocated on every run of this step, replacing any
                    // earlier main-menu ship set.
                    mainMenuShipImages = new GameImage[ 10 ];
                    // GetFiles returns full paths, searches only the top directory, and returns
                    // them in no guaranteed order. The random draw below is what decides which
                    // ships appear.
                    string[] images = Directory.GetFiles( Configuration.CurrentDirectory + "Images/Ships/Sideview", "*.png" );
                    List<string> shipChoices = new List<string>();
                    
                    // Each full path is reduced to the form LoadImage expects, relative to the
                    // Images folder with no extension. For example,
                    // ".../Images/Ships/Sideview/Scout.png" becomes "Ships/Sideview/Scout".
                    for ( int i = 0; i < images.Length; i++ )
                        shipChoices.Add( "Ships/Sideview/" + Path.GetFileNameWithoutExtension( images[i] ) );

                    int chosen;
                    for ( int i = 0; i < mainMenuShipImages.Length; i++ )
                    {
                        // The upper bound passed to Next is the current list count, which shrinks
                        // by one per pass. With 12 files, the first pick comes from indices 0..11,
                        // the next from 0..10, and so on, until ten ships are chosen and two are
                        // left unused.
                        chosen = Configuration.PermanentRandom.Next( 0, shipChoices.Count );
                        // The folder must hold at least ten images. Once the list runs empty,
                        // indexing it throws. The catch below then logs the error, and every later
                        // load and def assignment in this step is skipped.
                        mainMenuShipImages[ i ] = Game.Instance.LoadImage( shipChoices[ chosen ], 256, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
                        // Removing the chosen entry makes the draw sampling without replacement,
                        // so no ship appears twice among the ten.
                        shipChoices.RemoveAt( chosen );
                    }

                    // The portrait is loaded uncompressed at size 256, matching the expansion
                    // logos rather than the compressed ship images.
                    mainMenuPortraitImage = Game.Instance.LoadImage( "Misc/MainMenuHydralImage", 256, CompressionType.None, TextureWrapMode.Clamp );

                    emptySpacePortrait = Game.Instance.LoadImage( "OutpostPortraits/EmptySpace", 32, CompressionType.None, TextureWrapMode.Clamp, true );

                    // The GUI skin images are all loaded before any def entry is wired to them
                    // below. The def assignments read these fields, so moving an assignment above
                    // its load would hand it a stale or null image.
                    guiButton = Game.Instance.LoadImage( "GUI/Button", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiButtonLight = Game.Instance.LoadImage( "GUI/ButtonLight", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiButtonBlack = Game.Instance.LoadImage( "GUI/ButtonBlack", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiButtonClear = Game.Instance.LoadImage( "GUI/ButtonClear", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiButtonDark = Game.Instance.LoadImage( "GUI/ButtonDark", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiHighlighedMenuTab = Game.Instance.LoadImage( "GUI/HighlighedMenuTab", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiHighlightedButton = Game.Instance.LoadImage( "GUI/HighlightedButton", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiHorizontalScrollbar = Game.Instance.LoadImage( "GUI/HorizontalScrollbar", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiHorizontalScrollbarThumb = Game.Instance.LoadImage( "GUI/HorizontalScrollbarThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiHorizontalSlider = Game.Instance.LoadImage( "GUI/HorizontalSlider", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiHorizontalSliderThumb = Game.Instance.LoadImage( "GUI/HorizontalSliderThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiHorizontalSliderThumbActive = Game.Instance.LoadImage( "GUI/HorizontalSliderThumbActive", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiMenuTab = Game.Instance.LoadImage( "GUI/MenuTab", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanel = Game.Instance.LoadImage( "GUI/Panel", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelDark = Game.Instance.LoadImage( "GUI/PanelDark", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelDarkness = Game.Instance.LoadImage( "GUI/PanelDarkness", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelWhiteness = Game.Instance.LoadImage( "GUI/PanelWhiteness", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelTextWhite = Game.Instance.LoadImage( "GUI/PanelTextWhite", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelTextWhiteFlatTop = Game.Instance.LoadImage( "GUI/PanelTextWhiteFlatTop", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelTextDarker = Game.Instance.LoadImage( "GUI/PanelTextDarker", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelBlack = Game.Instance.LoadImage( "GUI/PanelBlack", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiPanelTextRed = Game.Instance.LoadImage( "GUI/PanelTextRed", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiSingleSelectEntry = Game.Instance.LoadImage( "GUI/SingleSelectEntry", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiSingleSelectLabel = Game.Instance.LoadImage( "GUI/SingleSelectLabel", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiTextBox = Game.Instance.LoadImage( "GUI/TextBox", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiTextboxActive = Game.Instance.LoadImage( "GUI/TextboxActive", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiToggle = Game.Instance.LoadImage( "GUI/Toggle", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiToggleOn = Game.Instance.LoadImage( "GUI/ToggleOn", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiVerticalScrollbar = Game.Instance.LoadImage( "GUI/VerticalScrollbar", 32, CompressionType.None, TextureWrapMode.Clamp, true );
                    guiVerticalScrollbarThumb = Game.Instance.LoadImage( "GUI/VerticalScrollbarThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true );

                    // The effect preload sits inside the same try, so an exception from it also
                    // skips the def wiring that follows and is reported through the same catch.
                    NonSimEffectTypeData.PreloadImagesForAllEffects();

                    // From here on, the loaded images are attached to the def style objects. Any
                    // of these objects that code draws with before this step has run will have no
                    // image from here.
                    defPanel.Image = guiPanel;
                    defPanelDark.Image = guiPanelDark;
                    // The transparent panel shares guiPanel with defPanel rather than loading its
                    // own image, so both draw the same texture.
                    defPanelTrans.Image = guiPanel;
                    defPanelTextWhite.Image = guiPanelTextWhite;
                    defPanelTextWhiteFlatTop.Image = guiPanelTextWhiteFlatTop;
                    defPanelTextDarker.Image = guiPanelTextDarker;
                    defPanelBlack.Image = guiPanelBlack;
                    defPanelTextRed.Image = guiPanelTextRed;
                    defPanelDarkness.Image = guiPanelDarkness;
                    defPanelWhiteness.Image = guiPanelWhiteness;
                    defButton.Image = guiButton;
                    defButtonLight.Image = guiButtonLight;
                    defButtonBlack.Image = guiButtonBlack;
                    defButtonClear.Image = guiButtonClear;
                    defButtonDark.Image = guiButtonDark;
                    defButtonHighlighted.Image = guiHighlightedButton;
                    defMenuTab.Image = guiMenuTab;
                    defMenuTabHighlighted.Image = guiHighlighedMenuTab;
                    defVerticalScrollbar.Image = guiVerticalScrollbar;
                    defVerticalScrollbarThumb.Image = guiVerticalScrollbarThumb;
                    defHorizontalSlider.Image = guiHorizontalSlider;
                    defTextbox.Image = guiTextBox;
                    defSingleSelectLabel.Image = guiSingleSelectLabel;
                    defSingleSelectEntry.Image = guiSingleSelectEntry;
                }
                catch ( Exception e )
                {
                    // Load errors in this step go to two places: the debug log at Displayed
                    // verbosity, with message and stack trace, and the camera logic's error log
                    // with the full exception.
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( e.Message + "\n-------------\n" + e.StackTrace, Verbosity.Displayed );
                    // Because one try wraps the whole step, a single failed load leaves every
                    // field assigned after it unset. Initialization still continues to the next
                    // step.
                    MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString(), e.StackTrace, LogType.Error, e );
                }
                break;
            #endregion
            #region 4
            case 4:
                try
                {
                    // Resolution data is initialized before GameForm_Load and SetScreenResolution
                    // run, and the call order is kept so that the resolution is set only after
                    // that data exists. An exception from any of these calls skips the rest of the
                    // sequence, including the audio check.
                    ScreenResolutionData.Initialize();
                    Game.Instance.GameForm_Load();
                    Game.SetScreenResolution();
                    // The audio check receives the stored AudioCheck setting, so it depends on
                    // GameSettings already being populated by the time step 4 runs.
                    Game.Instance.CheckAudio( Game.Instance.GameSettings.AudioCheck );
                }
                catch ( Exception e )
                {
                    // Unlike step 3, this failure path only reaches LogWritten and writes nothing
                    // through ZenmevelDebugging.
                    MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString(), e.StackTrace, LogType.Error, e );
                }
                break;
            #endregion
            #region 7
            case 7:
                try
                {
                    // Only top-level .png files are listed. The LightColored subfolder is not
                    // searched by this call and is handled separately below.
                    string[] imageChoices = Directory.GetFiles( Configuration.CurrentDirectory + "Images/BattleBackgrounds", "*.png" );
                    // One background is picked from those files. If the folder holds no .png, Next
                    // gets the range 0..0 and indexing the empty array throws. The empty catch at
                    // the end of this step swallows that silently and skips everything after it,
                    // including the menu offset.
                    imgMainMenu = Instance.LoadImage( "BattleBackgrounds/" + Path.GetFileNameWithoutExtension( imageChoices[ Configuration.FrivolousRandom.Next( 0, imageChoices.Length ) ] ),
                                                      MIN_WIDTH, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );

                    // These files come from the LightColored subfolder only and are kept apart
                    // from the single main-menu background chosen above.
                    string[] lightStarfieldChoices = Directory.GetFiles( Configuration.CurrentDirectory + "Images/BattleBackgrounds/LightColored", "*.png" );
                    // The array is sized to the number of files found, so an empty folder yields a
                    // zero-length array rather than null. Code that picks from it has to handle
                    // that case.
                    LightStarfieldMenus = new GameImage[ lightStarfieldChoices.Length ];
                    for ( int i = 0; i < lightStarfieldChoices.Length; i++ )
                        LightStarfieldMenus[ i ] = Instance.LoadImage( "BattleBackgrounds/LightColored/" + Path.GetFileNameWithoutExtension( lightStarfieldChoices[ i ] ),
                                                                       MIN_WIDTH, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, false );

                    // The animator takes its frame settings and sprite dictionary as arguments,
                    // separate from the LoadImage path used for the still images around it.
                    animSpyDroneRange = OtherAnimator.Create( "Misc/SpyDroneRange", 64, true, 30, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, 512, SpriteDict.d2048_2048_2048_2048, false );
                    imgAbilityExplosion_Orange = Game.Instance.LoadImage( "Misc/AbilityExplosion_Orange", MIN_WIDTH, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
                    imgAbilityExplosion_Inner = Game.Instance.LoadImage( "Misc/AbilityExplosion_Inner", MIN_WIDTH, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
                    imgAbilityExplosion_Outer = Game.Instance.LoadImage( "Misc/AbilityExplosion_Outer", MIN_WIDTH, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
                    imgMainMenuOverlay = Game.Instance.LoadImage( "MainMenuOverlay", 512, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );

                    // Repeat, unlike the Clamp used for most images here, makes Unity wrap texture
                    // coordinates outside 0..1. The texture then tiles instead of stretching its
                    // edge pixels. The bar line, hull and shield chunks, left side, objective
                    // center and blowing dust below use it too.
                    imgStarfield = Game.Instance.LoadImage( "Starfield", 512, CompressionType.AlwaysCompressed, TextureWrapMode.Repeat );

                    // From here on, most images use OptionalCompressed. The menu backgrounds above
                    // and the attack ring below use AlwaysCompressed, and the GUI skin in step 3
                    // uses None.
                    imgChatter = Game.Instance.LoadImage( "Misc/Chatter", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCredit = Game.Instance.LoadImage( "Misc/Credit", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_BarFaceplate = Game.Instance.LoadImage( "Misc/Calendar/BarFaceplate", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_BarLine = Game.Instance.LoadImage( "Misc/Calendar/BarLine", 64, CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                    imgCalendar_HeliaBackground = Game.Instance.LoadImage( "Misc/Calendar/HeliaBackground", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_HeliaIcon = Game.Instance.LoadImage( "Misc/Calendar/HeliaIcon", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_ProtoBackground = Game.Instance.LoadImage( "Misc/Calendar/ProtoBackground", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_ProtoIcon = Game.Instance.LoadImage( "Misc/Calendar/ProtoIcon", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_PyranBackground = Game.Instance.LoadImage( "Misc/Calendar/PyranBackground", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_PyranIcon = Game.Instance.LoadImage( "Misc/Calendar/PyranIcon", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_ThermoBackground = Game.Instance.LoadImage( "Misc/Calendar/ThermoBackground", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_ThermoIcon = Game.Instance.LoadImage( "Misc/Calendar/ThermoIcon", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_UltraBackground = Game.Instance.LoadImage( "Misc/Calendar/UltraBackground", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCalendar_UltraIcon = Game.Instance.LoadImage( "Misc/Calendar/UltraIcon", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    // HUD frames and panels are sized by MIN_WIDTH, so changing that constant
                    // changes the size requested for every one of them at once.
                    imgChatterBar = Game.Instance.LoadImage( "MetaMap/HUD/ChatterBar", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgLeftFrame = Game.Instance.LoadImage( "MetaMap/HUD/LeftFrame", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgRightFrame = Game.Instance.LoadImage( "MetaMap/HUD/RightFrame", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPanelLarge = Game.Instance.LoadImage( "MetaMap/HUD/PanelLarge", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPanelUpperMidsize = Game.Instance.LoadImage( "MetaMap/HUD/PanelUpperMidsize", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPanelSmallTall = Game.Instance.LoadImage( "MetaMap/HUD/PanelSmallTall", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPanelSmallShort = Game.Instance.LoadImage( "MetaMap/HUD/PanelSmallShort", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPanelUpperUpperMidsizeTall = Game.Instance.LoadImage( "MetaMap/HUD/PanelUpperUpperMidsizeTall", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgOlderNotificationsButton = Game.Instance.LoadImage( "MetaMap/HUD/OlderNotificationsButton", 146, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgTab1 = Game.Instance.LoadImage( "MetaMap/HUD/Tab1", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgTab2 = Game.Instance.LoadImage( "MetaMap/HUD/Tab2", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );

                    // Menu buttons are all requested at size 96. Some calls pass a trailing false,
                    // which others omit, so the two groups do not necessarily load the same way.
                    imgQuit = Game.Instance.LoadImage( "Misc/ButtonQuit", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgSettings = Game.Instance.LoadImage( "Misc/ButtonSettings", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCredits = Game.Instance.LoadImage( "Misc/ButtonCredits", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgAchievements = Game.Instance.LoadImage( "Misc/ButtonAchievements", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgChangelog = Game.Instance.LoadImage( "Misc/ButtonChangelog", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMultiplayer = Game.Instance.LoadImage( "Misc/ButtonMultiplayer", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgInfo = Game.Instance.LoadImage( "Misc/Info", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonAdvancedStart = Game.Instance.LoadImage( "Misc/ButtonAdvancedStart", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonCancel = Game.Instance.LoadImage( "Misc/ButtonCancel", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonVersionBeta = Game.Instance.LoadImage( "Misc/ButtonVersionBeta", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonVersionOfficial = Game.Instance.LoadImage( "Misc/ButtonVersionOfficial", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonLoadGame = Game.Instance.LoadImage( "Misc/ButtonLoadGame", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonProfile = Game.Instance.LoadImage( "Misc/ButtonProfile", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonQuickLoad = Game.Instance.LoadImage( "Misc/ButtonQuickLoad", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonQuickStart = Game.Instance.LoadImage( "Misc/ButtonQuickStart", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonStartNewGame = Game.Instance.LoadImage( "Misc/ButtonStartNewGame", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );

                    imgButtonCustomizeFlagship = Game.Instance.LoadImage( "MetaMap/HUD/ButtonCustomizeFlagship", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonLogbook = Game.Instance.LoadImage( "MetaMap/HUD/ButtonYourLogbook", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonAdviser = Game.Instance.LoadImage( "MetaMap/HUD/ButtonAdviser", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonNegotiateWithMercenaries = Game.Instance.LoadImage( "MetaMap/HUD/ButtonNegotiateWithMercenaries", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonCombatPractice = Game.Instance.LoadImage( "MetaMap/HUD/ButtonCombatPractice", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonFriendlyActs = Game.Instance.LoadImage( "MetaMap/HUD/ButtonFriendlyActs", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonHostileActs = Game.Instance.LoadImage( "MetaMap/HUD/ButtonHostileActs", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonSkylaxianSenate = Game.Instance.LoadImage( "MetaMap/HUD/ButtonSkylaxianSenate", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonAndorParliament = Game.Instance.LoadImage( "MetaMap/HUD/ButtonAndorParliament", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonAcutianCEOs = Game.Instance.LoadImage( "MetaMap/HUD/ButtonAcutianCEOs", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonBoarineRegent = Game.Instance.LoadImage( "MetaMap/HUD/ButtonBoarineRegent", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonEvuckElders = Game.Instance.LoadImage( "MetaMap/HUD/ButtonEvuckElders", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonThoraxianQueen = Game.Instance.LoadImage( "MetaMap/HUD/ButtonThoraxianQueen", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonPeltianCollective = Game.Instance.LoadImage( "MetaMap/HUD/ButtonPeltianCollective", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonBurlustWarlords = Game.Instance.LoadImage( "MetaMap/HUD/ButtonBurlustWarlords", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonInventory = Game.Instance.LoadImage( "MetaMap/HUD/ButtonInventory", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonRaceRelations = Game.Instance.LoadImage( "MetaMap/HUD/ButtonRaceRelations", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonFederation = Game.Instance.LoadImage( "MetaMap/HUD/ButtonFederation", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonRacialPowerGrid = Game.Instance.LoadImage( "MetaMap/HUD/ButtonRacialPowerGrid", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonTechProgress = Game.Instance.LoadImage( "MetaMap/HUD/ButtonTechProgress", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonArmadaManagement = Game.Instance.LoadImage( "MetaMap/HUD/ButtonArmadaManagement", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonObserveRaceActs = Game.Instance.LoadImage( "MetaMap/HUD/ButtonObserveRaceActs", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonPlanetDetails = Game.Instance.LoadImage( "MetaMap/HUD/ButtonPlanetDetails", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonOutpostDetails = Game.Instance.LoadImage( "MetaMap/HUD/ButtonOutpostDetails", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonEnablePlanetOverlays = Game.Instance.LoadImage( "MetaMap/HUD/ButtonEnablePlanetOverlays", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonDisablePlanetOverlays = Game.Instance.LoadImage( "MetaMap/HUD/ButtonDisablePlanetOverlays", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonDisablePlanetSidebar = Game.Instance.LoadImage( "MetaMap/HUD/ButtonDisablePlanetSidebar", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonEnablePlanetSidebar = Game.Instance.LoadImage( "MetaMap/HUD/ButtonEnablePlanetSidebar", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonEnableArmada = Game.Instance.LoadImage( "MetaMap/HUD/ButtonEnableArmada", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonDisableArmada = Game.Instance.LoadImage( "MetaMap/HUD/ButtonDisableArmada", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonDisableClickToAttack = Game.Instance.LoadImage( "MetaMap/HUD/ButtonDisableClickToAttack", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonEnableClickToAttack = Game.Instance.LoadImage( "MetaMap/HUD/ButtonEnableClickToAttack", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgButtonPopulationGraphs = Game.Instance.LoadImage( "MetaMap/HUD/ButtonPopulationGraphs", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonPlanetHealthGraphs = Game.Instance.LoadImage( "MetaMap/HUD/ButtonPlanetHealthGraphs", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonPlanetInventories = Game.Instance.LoadImage( "MetaMap/HUD/ButtonPlanetInventories", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgButtonArmadaGraphs = Game.Instance.LoadImage( "MetaMap/HUD/ButtonArmadaGraphs", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );

                    imgPlayerOwned = Game.Instance.LoadImage( "Misc/PlayerOwned", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPirateIcon = Game.Instance.LoadImage( "Misc/Pirate", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgSatellite = Game.Instance.LoadImage( "Ships/MetaMap/Satellite", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgSelectedRaceIcon = Game.Instance.LoadImage( "Misc/SelectedRaceIcon", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );

                    imgUnusedEnergy = Game.Instance.LoadImage( "Misc/Battle/UnusedEnergy", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgPower_EnginesChunk = Game.Instance.LoadImage( "Misc/Battle/Power_Engines", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPower_ShieldsChunk = Game.Instance.LoadImage( "Misc/Battle/Power_Shields", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPower_WeaponsChunk = Game.Instance.LoadImage( "Misc/Battle/Power_Weapons", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgHullBarChunk = Game.Instance.LoadImage( "Misc/Battle/Hull", 32, CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                    // HullPartial and ShieldPartial are animators rather than single images. They
                    // are built next to the solid hull and shield chunk images they accompany.
                    HullPartial = OtherAnimator.Create( "Misc/Battle/HullPartial", 11, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, 32, SpriteDict.d128 );
                    imgShieldBarChunk = Game.Instance.LoadImage( "Misc/Battle/Shields", 32, CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                    ShieldPartial = OtherAnimator.Create( "Misc/Battle/ShieldsPartial", 10, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, 32, SpriteDict.d128 );
                    imgPlayerHullShieldBarBackground = Game.Instance.LoadImage( "Misc/Battle/PlayerHealth", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCombatGUI_CornerBottomLeft = Game.Instance.LoadImage( "Misc/Battle/CornerBottomLeft", 300, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCombatGUI_CornerTopRight = Game.Instance.LoadImage( "Misc/Battle/CornerTopRight", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCombatGUI_LeftSide = Game.Instance.LoadImage( "Misc/Battle/LeftSide", 128, CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                    imgBackgroundBase = Game.Instance.LoadImage( "Misc/Battle/BackgroundBase", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgBackgroundBase_Attack = Game.Instance.LoadImage( "Misc/Battle/BackgroundBase_Attack", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgBackgroundBase_NoAbilities = Game.Instance.LoadImage( "Misc/Battle/BackgroundBase_NoAbilities", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPause = Game.Instance.LoadImage( "Misc/Battle/Pause", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPause_Actve = Game.Instance.LoadImage( "Misc/Battle/Pause_Actve", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgFF = Game.Instance.LoadImage( "Misc/Battle/FF", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgFF_Active = Game.Instance.LoadImage( "Misc/Battle/FF_Active", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgFF2 = Game.Instance.LoadImage( "Misc/Battle/FF2", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgFF2_Active = Game.Instance.LoadImage( "Misc/Battle/FF2_Active", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgMenuMetamap = Game.Instance.LoadImage( "Misc/Battle/Menu", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgMenuCombat = Game.Instance.LoadImage( "Misc/Battle/Menu2", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgAutoResolve = Game.Instance.LoadImage( "Misc/Battle/AutoResolve", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgPausePopup = Game.Instance.LoadImage( "Misc/Battle/PausePopup", 400, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgEndCombat = Game.Instance.LoadImage( "Misc/Battle/EndCombat", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgWithdraw = Game.Instance.LoadImage( "Misc/Battle/Withdraw", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgWithdraw_Active = Game.Instance.LoadImage( "Misc/Battle/Withdraw_Active", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgWithdraw_Disabled = Game.Instance.LoadImage( "Misc/Battle/Withdraw_Disabled", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgWithdrawingPopup = Game.Instance.LoadImage( "Misc/Battle/WithdrawingPopup", 400, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgShipList = Game.Instance.LoadImage( "Misc/Battle/ShipList", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgMinimap_Large = Game.Instance.LoadImage( "Misc/Battle/Minimap/BG_Large", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimap_Middle = Game.Instance.LoadImage( "Misc/Battle/Minimap/BG_Middle", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimap_Small = Game.Instance.LoadImage( "Misc/Battle/Minimap/BG_Small", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimapBorder_Large = Game.Instance.LoadImage( "Misc/Battle/Minimap/Box_Large", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimapBorder_Middle = Game.Instance.LoadImage( "Misc/Battle/Minimap/Box_Middle", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimapBorder_Small = Game.Instance.LoadImage( "Misc/Battle/Minimap/Box_Small", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimapEnlarge = Game.Instance.LoadImage( "Misc/Battle/Minimap/Enlarge", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimapShrink = Game.Instance.LoadImage( "Misc/Battle/Minimap/Shrink", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimapViewByRaceColor = Game.Instance.LoadImage( "Misc/Battle/Minimap/ViewByRaceColor", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgMinimapViewBySideColor = Game.Instance.LoadImage( "Misc/Battle/Minimap/ViewBySideColor", 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgFlagshipFlockBlip = Game.Instance.LoadImage( "Misc/Battle/Minimap/FlagshipFlockBlip", 8, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgNormalFlockBlip = Game.Instance.LoadImage( "Misc/Battle/Minimap/NormalFlockBlip", 2, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgOutpostOrCivilianGoodieBlip = Game.Instance.LoadImage( "Misc/Battle/Minimap/OutpostOrCivilianGoodieBlip", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgCancelDispatch = Game.Instance.LoadImage( "Misc/CancelDispatch", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgDispatchingPopup = Game.Instance.LoadImage( "Misc/DispatchingPopup", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgAttack_AutoFire = Game.Instance.LoadImage( "Misc/Battle/Attack_AutoFire", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgAttack_HoldFire = Game.Instance.LoadImage( "Misc/Battle/Attack_HoldFire", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgAttack_TargetPoint = Game.Instance.LoadImage( "Misc/Battle/Attack_TargetPoint", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgAttack_TargetShip = Game.Instance.LoadImage( "Misc/Battle/Attack_TargetShip", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgOrders_SetMovementPopup = Game.Instance.LoadImage( "Misc/Battle/Orders_SetMovementPopup", 400, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgOrders_HoldFirePopup = Game.Instance.LoadImage( "Misc/Battle/Orders_HoldFirePopup", 400, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgOrders_TargetShipsPopup = Game.Instance.LoadImage( "Misc/Battle/Orders_TargetShipsPopup", 400, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgOrders_AttackPointPopup = Game.Instance.LoadImage( "Misc/Battle/Orders_AttackPointPopup", 400, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgOrders_AutofirePopup = Game.Instance.LoadImage( "Misc/Battle/Orders_AutofirePopup", 400, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgTargetPointDisplay = Game.Instance.LoadImage( "Misc/Battle/TargetPointDisplay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgCursor_Autofire = Game.Instance.LoadImage( "Misc/Battle/Cursor_Autofire", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgCursor_HoldFire = Game.Instance.LoadImage( "Misc/Battle/Cursor_HoldFire", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgAttackRing800 = Game.Instance.LoadImage( "Misc/Battle/AttackRing800", 128, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, false );
                    imgSpeedControlOverlay = Game.Instance.LoadImage( "Misc/Battle/SpeedControlOverlay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgObjective_Left = Game.Instance.LoadImage( "Misc/Battle/Objective_Left", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgObjective_Center = Game.Instance.LoadImage( "Misc/Battle/Objective_Center", 128, CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
                    imgObjective_Right = Game.Instance.LoadImage( "Misc/Battle/Objective_Right", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgArmadaAttack = Game.Instance.LoadImage( "Misc/SolarIndicators/ArmadaAttack", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgArmadaDefense = Game.Instance.LoadImage( "Misc/SolarIndicators/ArmadaDefense", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgArmadaPowerAttack = Game.Instance.LoadImage( "Misc/SolarIndicators/ArmadaPowerAttack", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgArmadaPowerDefense = Game.Instance.LoadImage( "Misc/SolarIndicators/ArmadaPowerDefense", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgPopulation = Game.Instance.LoadImage( "Misc/SolarIndicators/Population", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgTimeTillSpaceFaring = Game.Instance.LoadImage( "Misc/SolarIndicators/TimeTillSpaceFaring", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgInfluence = Game.Instance.LoadImage( "Misc/SolarIndicators/Influence", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgPlanetCompatibility = Game.Instance.LoadImage( "Misc/SolarIndicators/PlanetCompatibility", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgSoldiers = Game.Instance.LoadImage( "Misc/SolarIndicators/Soldiers", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgSoldiersAttack = Game.Instance.LoadImage( "Misc/SolarIndicators/SoldiersAttack", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgBetrayalControlledArmada = Game.Instance.LoadImage( "Ships/MetaMap/Armada_Robotic", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgObscuraArmada = Game.Instance.LoadImage( "Ships/MetaMap/Armada_Obscura", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgBlowingDustFast = Game.Instance.LoadImage( "Misc/Battle/BlowingDust/Fast", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, false );
                    imgBlowingDustSlow = Game.Instance.LoadImage( "Misc/Battle/BlowingDust/Slow", MIN_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, false );
                    imgCloseButton = Game.Instance.LoadImage( "Misc/ButtonClose", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgBoundingBox = Game.Instance.LoadImage( "BoundingBox", MAX_OPTIMAL_WIDTH, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPlayerOwnedCrest = Game.Instance.LoadImage( "Misc/PlayerOwnedCrest", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgObscuraCrest = Game.Instance.LoadImage( "Misc/ObscuraCrest", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgObscura = Game.Instance.LoadImage( "Misc/Obscura", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgTechRace = Game.Instance.LoadImage( "Misc/TechRace", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgBarGraphPositive = Game.Instance.LoadImage( "Misc/BarGraphBlue", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgBarGraphNegative = Game.Instance.LoadImage( "Misc/BarGraphRed", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgPlayerHalfBackground = Game.Instance.LoadImage( "Aliens/HalfBackgrounds/Hydral", 960, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgHomeFleetInnerRing = Game.Instance.LoadImage( "MetaMap/MyShip_InnerRing", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgHomeFleetMiddleRing = Game.Instance.LoadImage( "MetaMap/MyShip_NonRotatingDetail", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgHomeFleetOuterRing = Game.Instance.LoadImage( "MetaMap/MyShip_OuterRing", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgCheckMark = Game.Instance.LoadImage( "Misc/CheckMark", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgCheckMarkBlank = Game.Instance.LoadImage( "Misc/CheckMarkBlank", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgCheckMarkEmpty = Game.Instance.LoadImage( "Misc/CheckMarkEmpty", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgCheckMarkEmptyOtherRace = Game.Instance.LoadImage( "Misc/CheckMarkEmptyOtherRace", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgPlayerFlagship = Game.Instance.LoadImage( "Ships/MetaMap/PlayerFlagship", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    // These line images are written to static fields on UnityRenderer rather than
                    // to Game fields, so renderer code reads them even though they are loaded
                    // here.
                    UnityRenderer.imgLine = Game.Instance.LoadImage( "Line", 8, CompressionType.None, TextureWrapMode.Repeat );
                    UnityRenderer.imgLineDashed = Game.Instance.LoadImage( "LineDashed", 8, CompressionType.None, TextureWrapMode.Clamp );
                    UnityRenderer.imgBasicLine = Game.Instance.LoadImage( "BasicLine", 2, CompressionType.None, TextureWrapMode.Repeat );
                    UnityRenderer.imgDottedLine = Game.Instance.LoadImage( "DottedLine", 8, CompressionType.None, TextureWrapMode.Repeat );
                    imgRelationsAttack = Game.Instance.LoadImage( "Misc/Battle/Relations/Attack", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgRelationsNotAttack = Game.Instance.LoadImage( "Misc/Battle/Relations/NotAttack", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    imgBackgroundObscura = Game.Instance.LoadImage( "Scenes/BetrayalMode", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
                    imgBackgroundObscuraHalf = Game.Instance.LoadImage( "Aliens/HalfBackgrounds/Obscura", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );

                    // Five tiers of relation icons are loaded per category. For i = 0, the names
                    // are "Misc/Battle/Relations/1Ally", "1Enemy" and "1Neutral", and the last
                    // pass loads the "5..." files. All three arrays need at least five slots.
                    for ( int i = 0; i < 5; i++ )
                    {
                        imgRelationsAlly[ i ] = Game.Instance.LoadImage( "Misc/Battle/Relations/" + ( i + 1 ) + "Ally", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                        imgRelationsEnemy[ i ] = Game.Instance.LoadImage( "Misc/Battle/Relations/" + ( i + 1 ) + "Enemy", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                        imgRelationsNeutral[ i ] = Game.Instance.LoadImage( "Misc/Battle/Relations/" + ( i + 1 ) + "Neutral", 96, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                    }

                    // The offset range is half of whatever the screen width leaves free in 2048.
                    // For a 1920-wide screen, halfMax is 128 and half is 64, so Next receives -64
                    // and 64.
                    int halfMax = 2048 - GetScreenWidth();
                    int half = halfMax >> 1;
                    // This runs last in the step, so any exception earlier in step 7 leaves
                    // MainMenuImageOffset at its previous value.
                    MainMenuImageOffset = Configuration.PermanentRandom.Next( -half, half );
                }
                catch { }
                // The catch above has no body, so failures in step 7 leave no log entry. The only
                // sign of them is image fields left unset.
                break;
            #endregion
            #region 8
            case 8:
                // Step 8 does no work of its own and only returns true.
                break;
            #endregion
            #region 9
            case 9:
                // A profile load is tried only for a non-empty saved name. When the name is null
                // or empty, CurrentLocalPlayerProfile keeps whatever value it already had.
                if ( Instance.GameSettings.LastProfileNameSelected != null && Instance.GameSettings.LastProfileNameSelected != "" )
                    Instance.CurrentLocalPlayerProfile = PlayerProfile.LoadFromDisk( Instance.GameSettings.LastProfileNameSelected );

                // The null test covers three cases: no saved name, a load that returned null, and
                // a profile never set. In each of them the profile picker is scheduled for the
                // next GUI frame.
                if ( Instance.CurrentLocalPlayerProfile == null )
                    LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                break;
            #endregion
            #region 10
            case 10:
                // Drawing is held back until all assets have loaded. This flag is set before the
                // run status changes to GameStart.
                Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
                SetRunStatus( global::RunStatus.GameStart );
                // HasFinishedInit is set only here, after the run status change. Nothing earlier
                // in this method marks initialization as complete.
                Instance.HasFinishedInit = true;

                // This is the only false result that comes after real work. It tells the caller
                // the final step has run, unlike the guard's false, which means no game-init
                // process was active.
                return false;
            #endregion
        }

        // True is returned for every handled step except 10, and for step numbers that have no
        // case. The step counter itself is left unchanged.
        return true;
    }
}
