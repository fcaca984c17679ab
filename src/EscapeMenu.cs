/*
 * The in-game pause menu, kept as one shared window with two pages of buttons: the outer menu and
 * an exit page. SubclassInit builds every button once and files it under its page in
 * MenuDisplayControls, and SetMenuDisplay switches pages by flipping visibility and rebuilding
 * keyboard navigation. Each frame SubclassPreRender hides conditional buttons (ironman,
 * multiplayer host, notifications), stacks the visible ones, sizes and places the window, and
 * caches status text with its measured size for SubclassCustomRender to draw in the screen corner.
 * Show and PerformPreGUILogic keep the window closed during game start or a multi-stage process,
 * and Show ignores requests within 200 ms of a Cancel key press handled here.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class EscapeMenu : AbstractZenmevelWindow
{

    /// <summary>
    /// Created eagerly; the constructor is private, so code outside the class reaches the menu only
    /// through this field.
    /// </summary>
    public static EscapeMenu Instance = new EscapeMenu();

    /// <summary>
    /// Starts a minute in the past so the 200 ms check in Show cannot block the first opening;
    /// CustomHandleKeyboard updates it on Cancel.
    /// </summary>
    public DateTime LastTimeAWindowCanceled = DateTime.Now.AddMinutes( -1 );

    /// <summary>
    /// The values index MenuDisplayControls, and Length is a count rather than a page, so a new
    /// page added before Length gets its own list and also receives the shared back button in
    /// SubclassInit.
    /// </summary>
    public enum EscapeMenuDisplay
    {
        OuterMenu = 0,
        ExitMenu = 1,
        Length = 2,
    }

    /// <summary>
    /// One list per page, created in SubclassInit; SetMenuDisplay and the render methods fail on
    /// null lists before that runs. The order of adds is both the stacking order and the keyboard
    /// row order.
    /// </summary>
    private List<AbstractZenmevelControl>[] MenuDisplayControls = new List<AbstractZenmevelControl>[(int)EscapeMenuDisplay.Length];
    /// <summary>
    /// Scratch list refilled each pre-render with the visible controls of the current page.
    /// </summary>
    private List<AbstractZenmevelControl> workingButtons = new List<AbstractZenmevelControl>();

    private string gameStatusString = "";
    /// <summary>
    /// A width of 0 forces the next pre-render to measure gameStatusString.
    /// </summary>
    private ZenmevelSize gameStatusSize = ZenmevelSize.ZeroZeroInstance;
    private string listeningStatusString = "";
    private ZenmevelSize listeningStatusSize = ZenmevelSize.ZeroZeroInstance;

    #region included for completeness, but not interesting to most modders
    private EscapeMenu()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }
    #endregion

    private EscapeMenuDisplay menuDisplay = EscapeMenuDisplay.OuterMenu;
    /// <summary>
    /// Hides the controls of every page before showing the chosen page's controls; this order
    /// matters because btnBackToOuter sits in several lists, and showing first would let a later
    /// hide switch it off again.
    /// </summary>
    public void SetMenuDisplay( EscapeMenuDisplay MenuDisplay )
    {
        menuDisplay = MenuDisplay;
        FadeInAmount = 1f;

        List<AbstractZenmevelControl> ControlsThatCanBeSeen;
        for ( int i = 0; i < MenuDisplayControls.Length; i++ )
        {
            ControlsThatCanBeSeen = MenuDisplayControls[i];
            for (int index = 0; index < ControlsThatCanBeSeen.Count; index++)
            {
                ControlsThatCanBeSeen[index].IsVisible = false;
            }
        }

        //Show the controls in the right phase
        ControlsThatCanBeSeen = MenuDisplayControls[(int)MenuDisplay];
        for (int index = 0; index < ControlsThatCanBeSeen.Count; index++)
        {
            ControlsThatCanBeSeen[index].IsVisible = true;
        }

        //Make sure our keyboard mapping is correct
        SetKeyboardNavigationMap();
    }

    #region Keyboard Nav
    /// <summary>
    /// Replaces the map and puts the selection on column 0, row 0, the first control of the page.
    /// </summary>
    private void SetKeyboardNavigationMap()
    {
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
        
        //Set us on which control is selected to control 0 each time
        this.KeyboardNavigationMap.SetColumnManually( 0 );
        this.KeyboardNavigationMap.SetRowManually( 0 );
    }
    #endregion


    /// <summary>
    /// Kept in fields because SubclassPreRender changes their visibility, enabled state or text
    /// each frame.
    /// </summary>
    private ZenmevelButton btnManagePlayers = null;
    private ZenmevelButton btnBackToOuter;
    private ZenmevelButton btnToggleMultiplayer = null;
    private ZenmevelButton btnSave;
    private ZenmevelButton btnLoad;
    private ZenmevelButton btnNotificationHistory;
    private ZenmevelButton btnExit;

    #region buttons for the main menu
    protected override void SubclassInit()
    {
        for ( int i = 0; i < MenuDisplayControls.Length; i++ )
            MenuDisplayControls[i] = new List<AbstractZenmevelControl>();

        #region show the outer menu
        {
            int buttonWidth = 240;
            int buttonHeight = 40;

            //Game controls
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( btnSave = AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "EscapeMen_SaveGame" ), BitmapFontType.ZektonWhiteBold, delegate ( bool firstTime )
            {
                // In ironman games the button saves straight to the ironman autosave name instead
                // of opening the save window; SubclassPreRender relabels it to match.
                if ( World.Instance.IsIronman )
                {
                    SaveGameWindow.Instance.DoSave( World.Instance.AutosaveIronmanName, false, true );
                }
                else
                    SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            } ) );
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( btnLoad = AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "MainMen_btnLoadSavegame" ), BitmapFontType.ZektonWhiteBold, delegate ( bool firstTime )
            {
                LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            } ) );
            //Multiplayer controls, for the host only
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( btnManagePlayers = AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "ManagePlayers" ), delegate ( bool firstTime )
            {
                // If RefusedInTrialMode returns true the click does nothing; otherwise this menu
                // closes and the player management window opens.
                if ( MultiplayerWindow.RefusedInTrialMode() )
                    return;
                this.ShouldBeDrawnNextGUIFrame = false;
                ManagePlayersMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            } ) );
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( btnToggleMultiplayer = AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "btnToggleMultiplayer_Off" ), delegate ( bool firstTime )
            {
                // The trial check applies only when turning multiplayer on; turning it off is
                // always allowed. The flag is flipped before CheckForStartOrStopServerListening so
                // that call sees the new value.
                if ( !World.Instance.IsMultiplayer && MultiplayerWindow.RefusedInTrialMode() )
                    return;
                World.Instance.IsMultiplayer = !World.Instance.IsMultiplayer;
                World.Instance.CheckForStartOrStopServerListening();
            } ) );
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "MainMen_btnShowYourLogbook" ), BitmapFontType.ZektonWhiteBold, delegate ( bool firstTime )
            {
                LogbookWindow.Instance.Show();
                this.ShouldBeDrawnNextGUIFrame = false;
            } ) );
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( btnNotificationHistory = AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "MainMen_btnNotificationHistory" ), BitmapFontType.ZektonWhiteBold, delegate ( bool firstTime )
            {
                NotificationHistoryWindow.Instance.Show( RaceType.None, "", NotificationHistoryWindow.CameFromType.SolarMap );
            } ) );
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "MainMen_btnSetting" ), delegate ( bool firstTime )
            {
                this.ShouldBeDrawnNextGUIFrame = false;
                SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            } ) );
            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "MainMen_btnAchievements" ), delegate ( bool firstTime )
            {
                this.ShouldBeDrawnNextGUIFrame = false;
                AchievementsWindow.Instance.Show( AchievementsWindow.AchievementsWindowTab.Achievements );
            } ) );

            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( btnExit = AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "EscapeMen_btnExit" ), delegate ( bool firstTime )
            {
                // Does not leave the game; it only switches to the exit page.
                SetMenuDisplay( EscapeMenuDisplay.ExitMenu );
            } ) );

            MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "EscapeMen_btnBackToGame" ), delegate ( bool first )
            {
                this.ShouldBeDrawnNextGUIFrame = false;
            } ) );
        }
        #endregion

        #region show the exit menu
        {
            int buttonWidth = 240;
            int buttonHeight = 40;

            // The confirm popup gets two callbacks: one quits to the main menu through
            // HandleQuit(false), the other opens the save window and closes this menu.
            MenuDisplayControls[ (int)EscapeMenuDisplay.ExitMenu ].Add( AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "EscapeMen_System_Quit" ), delegate ( bool firstTime )
            {
                ConfirmPopup.Instance.Show( Language.Current.GetValue( "ExitDidYouSave_Header" ),
                    Language.Current.GetValue( "ExitDidYouSave_Text" ), delegate ( bool valThatMeansNothing )
                    {
                        HandleQuit( false );
                    }, delegate ( bool valThatMeansNothing )
                    {
                        SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                        Instance.ShouldBeDrawnNextGUIFrame = false;
                    }, Language.Current.GetValue( "ExitDidYouSave_Yes" ), Language.Current.GetValue( "ExitDidYouSave_No" ) );
            } ) );

            // Same popup as the quit button, but the quit callback passes true, so HandleQuit
            // queues the exit-to-OS ability.
            MenuDisplayControls[ (int)EscapeMenuDisplay.ExitMenu ].Add( AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "EscapeMen_System_ExitToOS" ), delegate ( bool firstTime )
            {
                ConfirmPopup.Instance.Show( Language.Current.GetValue( "ExitDidYouSave_Header" ),
                    Language.Current.GetValue( "ExitDidYouSave_Text" ), delegate ( bool valThatMeansNothing )
                    {
                        HandleQuit( true );
                    }, delegate ( bool valThatMeansNothing )
                    {
                        SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                        Instance.ShouldBeDrawnNextGUIFrame = false;
                    }, Language.Current.GetValue( "ExitDidYouSave_Yes" ), Language.Current.GetValue( "ExitDidYouSave_No" ) );
            } ) );

            // One button object is shared by every page after OuterMenu (with Length at 2, only
            // ExitMenu). It is added last, so it is stacked at the bottom, and being the last
            // visible control it also sets the window width.
            btnBackToOuter = AddButton( buttonWidth, buttonHeight, Language.Current.GetValue( "EscapeMen_btnBackToEscapeMenu" ), ( bool first ) => SetMenuDisplay( EscapeMenuDisplay.OuterMenu ) );
            //Add the same button to each of the other menus that need it
            for ( int i = (int)EscapeMenuDisplay.OuterMenu + 1; i < (int)EscapeMenuDisplay.Length; i++ )
            {
                MenuDisplayControls[ i ].Add( btnBackToOuter );
            }
        }
        #endregion

        //Start us on the outer menu
        SetMenuDisplay( EscapeMenuDisplay.OuterMenu );
    }
    #endregion

    #region a helper method for a simpler flow when the player hits quit
    /// <summary>
    /// Shuts down the client and server wrappers, then queues the quit ability. The cancel call
    /// comes before the queue call, so the quit use is added after the clear rather than removed by
    /// it.
    /// </summary>
    private static void HandleQuit( bool exitToOS )
    {
        NetworkClientWrapper.Instance.ShutDown( exitToOS );
        NetworkServerWrapper.Instance.ShutDown( exitToOS );

        QueuedAbilityUse qau = QueuedAbilityUse.Create( exitToOS ? AbilityType.QuitGameAndExitToOS : AbilityType.QuitGame );
        Game.Instance.CancelAllQueuedAbilityUses();
        Game.Instance.QueueAbilityUse( qau );
    }
    #endregion

    /// <summary>
    /// Runs every frame, so the menu is forced shut as soon as the game enters a state where it
    /// should not show.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if ( GetShouldNotShow() )
            ShouldBeDrawnNextGUIFrame = false;
    }

    private static bool GetShouldNotShow()
    {
        // True during RunStatus.GameStart or while any multi-stage process is running.
        bool shouldNotShow = Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;
        return shouldNotShow;
    }

    #region Pre-render
    /// <summary>
    /// Each opening stops and drops the current ambient track, returns to the outer page and writes
    /// the local player profile to disk; none of this happens when the menu is suppressed.
    /// </summary>
    protected override void SubclassPreShow () {
        if ( GetShouldNotShow() )
            return;
        if ( Game.Instance.currentAmbientTrack != null ) {
            Game.Instance.currentAmbientTrack.Destroy();
            Game.Instance.currentAmbientTrack = null;
        }
        SetMenuDisplay( EscapeMenuDisplay.OuterMenu );

        Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
	}



    /// <summary>
    /// Returning false in suppressed states skips rendering. The Contains checks keep buttons of
    /// other pages hidden even when their other conditions hold; on the exit page, for example,
    /// btnExit stays hidden.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        if ( GetShouldNotShow() )
            return false;
        
        //Set a couple of things that are invariant
        List<AbstractZenmevelControl> controlsToBeVisible = MenuDisplayControls[ (int)menuDisplay ];

        // The chained assignment gives IsEnabled and IsVisible the same value.
        btnNotificationHistory.IsEnabled = btnNotificationHistory.IsVisible = controlsToBeVisible.Contains( btnNotificationHistory ) && GameMechanicType.NotificationsSidebar.GetData().GetIsEnabled();


        // Ironman games hide Exit and Load, leaving the relabelled save button as the way out.
        btnExit.IsEnabled = btnExit.IsVisible = controlsToBeVisible.Contains( btnExit ) && !World.Instance.IsIronman;
        btnLoad.IsEnabled = btnLoad.IsVisible = controlsToBeVisible.Contains( btnLoad ) && !World.Instance.IsIronman;

        btnSave.SetText( World.Instance.IsIronman ? Language.Current.GetValue( "EscapeMen_SaveAndQuit" ) : Language.Current.GetValue( "EscapeMen_SaveGame" ) );

        // Both fields are assigned in SubclassInit, so after init this block always runs.
        if ( btnToggleMultiplayer != null && btnManagePlayers != null )
        {
            // Manage Players appears only while multiplayer is on and this process is single
            // player or the host; the toggle needs only the host condition.
            btnManagePlayers.IsEnabled = btnManagePlayers.IsVisible = World.Instance.IsMultiplayer && controlsToBeVisible.Contains( btnManagePlayers ) && Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost;
            btnToggleMultiplayer.IsEnabled = btnToggleMultiplayer.IsVisible = controlsToBeVisible.Contains( btnToggleMultiplayer ) && Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost;
            if ( btnToggleMultiplayer.IsVisible )
                if ( World.Instance.IsMultiplayer )
                    btnToggleMultiplayer.SetText( string.Format( Language.Current.GetValue( "btnToggleMultiplayer_On" ), Game.Instance.GameSettings.NetworkPort ) );
                else
                    btnToggleMultiplayer.SetText( Language.Current.GetValue( "btnToggleMultiplayer_Off" ) );
        }

        //Clear out anything from last time we drew
        workingButtons.Clear();

        //Get all the buttons that we are meant to be drawn
        for (int i = 0; i < controlsToBeVisible.Count; i++)
        {
            // Collects visible controls in page order; hidden ones take no space in the stack.
            if ( controlsToBeVisible[i].IsVisible )
                workingButtons.Add( controlsToBeVisible[i] );
        }

        // Needs at least one visible control: the back-to-game button on the outer page and the
        // shared back button on the exit page are never hidden here.
        AbstractZenmevelControl lastAdded = workingButtons[ workingButtons.Count - 1 ];
        int x = 100;
        // With a 240-wide last button, x = 100 - 240 = -140, which the clamp raises to 30; any
        // width of 70 or more ends at 30.
        x -= Mathf.CeilToInt( lastAdded.childBounds.width );

        if ( x < 30 )
            x = 30;

        // Each button adds its height plus a 4 px gap, so ten 40-tall buttons give y = 440,
        // including one trailing gap.
        float y = 0;
        for (int i = 0; i < workingButtons.Count; i++)
        {
            AlignButton( workingButtons[i], 0, ref y );
        }

        SetWidth( Mathf.CeilToInt( lastAdded.childBounds.width ) );
        SetHeight( Mathf.CeilToInt( y ) );
        SetX( x );
        // Centers the window vertically; a 440-high box on a 1080 screen gives (1080 - 440) / 2 =
        // 320.
        SetY( Mathf.RoundToInt( (Game.Instance.ActualHeight - this.windowBoxBounds.height) / 2 ) );

        // Status text is rebuilt only while the loading window is hidden; SubclassCustomRender
        // uses the same condition before drawing it.
        if ( !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
        {
            string pTitle = "";

            // Arguments fill the GameStatus placeholders in order: combat difficulty or "???",
            // profile name, empty title, solar-map time, 0, real time played, month text, months,
            // years, strategic difficulty.
            string statusString = string.Format( Language.Current.GetValue( "GameStatus" ),
                World.Instance.DifficultyCombat == null ? "???" : World.Instance.DifficultyCombat.JustTheName,
                Game.Instance.CurrentLocalPlayerProfile.ProfileName,
                pTitle,
                Configuration.ToHoursAndMinutesString( (int)World.Instance.SolarMapRelativeSeconds ),
                0,
                Configuration.ToHoursAndMinutesString( (int)World.Instance.CampaignRealSecondsPlayed ),
                Configuration.GetStringForSolarMonths( World.Instance.SolarMonths, false ),
                World.Instance.SolarMonths.ToString("#,##0.#"),
                Configuration.GetYearsForSolarMonths( World.Instance.SolarMonths ).ToString("#,##0.#"),
                World.Instance.DifficultyStrategic == null ? "???" : World.Instance.DifficultyStrategic.JustTheName );
            // Measuring is repeated only when the text changes or nothing has been measured yet.
            if ( gameStatusSize.Width == 0 || statusString != gameStatusString )
            {
                gameStatusString = statusString;
                gameStatusSize = Game.Instance.renderer.MeasureSpriteText( gameStatusString, BitmapFontType.ZektonWhiteBold, 13f );
            }

            string listeningStatus;
            // Empty unless this process hosts a multiplayer game; an empty string makes
            // SubclassCustomRender skip the second line.
            if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost || !World.Instance.IsMultiplayer )
                listeningStatus = "";
            else
            {
                if ( NetworkServerWrapper.Instance.IsServerRunning )
                    listeningStatus = string.Format( Language.Current.GetValue( "ServerListeningStatus_Listening" ), Game.Instance.GameSettings.NetworkPort );
                else
                    listeningStatus = string.Format( Language.Current.GetValue( "ServerListeningStatus_NotListening" ), Game.Instance.GameSettings.NetworkPort );
            }
            if ( listeningStatusSize.Width == 0 || listeningStatus != listeningStatusString )
            {
                listeningStatusString = listeningStatus;
                listeningStatusSize = Game.Instance.renderer.MeasureSpriteText( listeningStatusString, BitmapFontType.ZektonWhiteBold, 13f );
            }

        }

        return base.SubclassPreRender();
    }

    public const int WindowPaddingHorizontal = 24;
    /// <summary>
    /// The backing panel is as wide as the wider line and as tall as both lines plus a 4 px gap,
    /// kept 10 px from the bottom-right corner. With a 300x60 status and a 250x16 listening line on
    /// 1920x1080, width = 300, height = 80, xPos = 1610, yPos = 990.
    /// </summary>
    protected override void SubclassCustomRender( UnityRenderer R )
    {
        if ( !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
        {
            int width = gameStatusSize.Width;
            int height = gameStatusSize.Height;

            if ( listeningStatusString != "" )
            {
                if(listeningStatusSize.Width > width)
                    width = listeningStatusSize.Width;
                height += 4 + listeningStatusSize.Height;
            }

            int xPos = Game.Instance.ActualWidth - width - 10;
            int yPos = Game.Instance.ActualHeight - height - 10;

            Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, xPos, yPos, width, height, true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.PreGUI_Popups );

            Game.Instance.renderer.DrawSpriteText( gameStatusString, xPos, yPos, 13, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.ZektonWhiteBold, SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.PreGUI_Popups );

            // Drawn below the status text at the same 4 px gap used in the height sum.
            if ( listeningStatusString != "" )
                Game.Instance.renderer.DrawSpriteText( listeningStatusString, xPos, yPos + 4 + gameStatusSize.Height, 13, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.ZektonWhiteBold, SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.PreGUI_Popups );
        }
    }
    #endregion
    
    #region utility methods
    /// <summary>
    /// Places the control at (ButtonX, ButtonY) and moves ButtonY down by its height plus 4, ready
    /// for the next control.
    /// </summary>
    private static void AlignButton(AbstractZenmevelControl ButtonToBeAligned, float ButtonX, ref float ButtonY)
    {
        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;

        ButtonY += (ButtonToBeAligned.childBounds.height + 4);
    }
    #endregion

    #region Keyboard Nav
    /// <summary>
    /// Builds one column with the row equal to the control's index in the page list. Non-buttons
    /// are skipped but still use up an index, and hidden buttons of the page still get rows.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap toReturn = WindowKeyNavigationMap.Create();

        //Column 0 for buttons, one row per button
        List<AbstractZenmevelControl> ControlsThatCanBeSeen = MenuDisplayControls[(int)menuDisplay];

        for (int row = 0; row < ControlsThatCanBeSeen.Count; row++)
        {
            if (ControlsThatCanBeSeen[row] is ZenmevelButton)
                toReturn.AddControl( ControlsThatCanBeSeen[row], 0, row, 1, 1, false );
        }

        return toReturn;
    }

    /// <summary>
    /// Cancel records the time for Show's 200 ms check. When the back button is usable (the exit
    /// page), it is handed to the GUI manager as the control last receiving a keyboard confirm
    /// press; otherwise the menu closes. Returns true when handled; if btnBackToOuter is still
    /// null, it returns false.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Cancel:
                this.LastTimeAWindowCanceled = System.DateTime.Now;
                if ( this.btnBackToOuter != null )
                {
                    if ( this.btnBackToOuter.IsEnabled && this.btnBackToOuter.IsVisible )
                        ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnBackToOuter;
                    else
                        this.ShouldBeDrawnNextGUIFrame = false;
                    return true;
                }
                break;
            default:
                return false;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// A Cancel at time t followed by Show at t + 150 ms gives Now - 200 ms = t - 50 ms, which is
    /// not after t, so Show is ignored; at t + 250 ms the window opens.
    /// </summary>
    public void Show()
    {
        if ( GetShouldNotShow() )
            return;
        if ( DateTime.Now.AddMilliseconds( -200 ) <= LastTimeAWindowCanceled )
            return;
        this.ShouldBeDrawnNextGUIFrame = true;
    }
}
