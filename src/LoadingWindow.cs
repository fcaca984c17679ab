using UnityEngine;

/// <summary>
/// Window that displays a message on initial wave generation. This window blocks user action utterly when up.
/// </summary>
public class LoadingWindow : AbstractZenmevelWindow
{
    #region Class Variables

    private ZenmevelLabel label;

    public bool WouldBeShownIfNotBlocked = false;
    MultiStageProcessType lastMultiStageProcess = MultiStageProcessType.None;
    int lastMultiStageProcessStep = -1;
    string lastLabelText = "";
    int lastRemainingItems = 0;
    #endregion Class Variables
    #region Constructors

    //Singleton stuff
    public static LoadingWindow Instance = new LoadingWindow();
    /// <summary>
    /// Constructor, sets some static values on the window. (Singleton, don't invoke directly)
    /// </summary>
    LoadingWindow()
    {
        //Set things in this constructor to prevent blinking windows.
        IsInterruptWindow = true;
        ShouldDrawUnderlyingDarkness = true;
        ShouldDrawUnderlyingBox = false;
        IsPaletteStyleWindow = true;
        this.DrawLayer = DrawLayer.GUI_LoadingScreen;
    }
    #endregion Constructors
    #region Init
    protected override void SubclassReinitializeForNewGame()
    {
    }
    protected override void SubclassInit()
    {
        label = AddLabel(450, 75, "");
        label.CenterHorizontally = true;
        label.CenterVertically = true;

        //Other stuff
        this.CanBeAutoClosed = false;

        SetFromControls();
        CenterWindow();
    }
    #endregion Init
    #region PreShow

    /// <summary>
    /// Stuff that the window needs to do before show. Do not set bounds here, after child windows
    /// are resized window won't know its bounds for a little while.
    /// </summary>
    protected override void SubclassPreShow()
    {
        label.SetText("", BitmapFontType.EarthADGradient);
        SetFromControls();
    }
    #endregion PreShow
    #region Update


    /// <summary>
    /// Manually manage IsVisible.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        int remainingItems = Game.Instance.RemainingItems;
        // Shown only when no multi-stage process runs and 1 to 100 items remain, and only while
        // assets must finish loading or the game is starting; zero remaining items always leaves
        // it hidden.
        if (Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None && remainingItems <= 100 && //unfinished card loading taking forever can prevent this forever; confirm that we aren't waiting on any more cards to load still this way
            ((remainingItems > 0 && Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw) || remainingItems > 0 && Game.Instance.RunStatus == RunStatus.GameStart))
            WouldBeShownIfNotBlocked = true;
        else
            WouldBeShownIfNotBlocked = false;

        // A cross chunk effect exit always overrides the loading checks above and hides this
        // window.
        if (Game.Instance.IsCrossChunkEffectExit)
            WouldBeShownIfNotBlocked = false; //we don't currently show the LoadingWindow while a cross chunk effect LoadSavegame exit is running, so this shouldn't count
        // Checked after the exit override, so a fade-out that finished more than a second ago
        // shows the window even during an exit.
        if (CrossChunkEffect.TimeSinceWasLastFinished > 1f && CrossChunkEffect.LastWasFadingOut)
            WouldBeShownIfNotBlocked = true; //if we just finished a lingering CrossChunkEffect, we should stay over this entire transition

        // Any of these popups or setup windows takes priority; WouldBeShownIfNotBlocked still
        // records the wanted state so other windows can read it.
        if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || TriConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || Popup.Instance.ShouldBeDrawnNextGUIFrame || LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame || ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame || NewGameQuickStart.Instance.ShouldBeDrawnNextGUIFrame || NewGameAdvancedStart.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = WouldBeShownIfNotBlocked;
    }

    //**
    //Perfom Update specific code.
    //**
    /// <summary>
    /// Prerender is where you should do any positioning and calcuations you need.
    /// </summary>
    /// <returns>False if we shouldn't actually show, true if we really should.</returns>
    protected override bool SubclassPreRender()
    {
        if (Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
        {
            // The label is rebuilt only when the message, process or step changes, since SetText
            // is costly to call every frame.
            if (lastLabelText != Game.Instance.CurrentMultiStageProcessMessage ||
                lastMultiStageProcess != Game.Instance.CurrentMultiStageProcess ||
                lastMultiStageProcessStep != Game.Instance.CurrentMultiStageProcessStep)
            {
                lastLabelText = Game.Instance.CurrentMultiStageProcessMessage;
                lastMultiStageProcess = Game.Instance.CurrentMultiStageProcess;
                lastMultiStageProcessStep = Game.Instance.CurrentMultiStageProcessStep;
                // Example: message "Saving", process X, step 3 gives "Saving\nX (3 - <current
                // time>)"; an empty message drops the first line.
                string newText = (lastLabelText == "" ? "" : (lastLabelText + "\n")) + lastMultiStageProcess + " (" + lastMultiStageProcessStep + " - " + System.DateTime.Now + ")";
                // Each change is also written to the debug log, but only outside the editor.
                if (!Application.isEditor)
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine(newText, Verbosity.Silent);
                label.SetText(newText, BitmapFontType.EarthADGradient); //showing loading items this way is extremely slow (several seconds per thousand), so we don't want to do it during the multistage process, which could be extremely long
            }
        }
        else if (Game.Instance.RemainingItems > 0)
        {
            // Redrawn only when the count changes, which keeps slow text updates off most frames.
            if (lastRemainingItems != Game.Instance.RemainingItems)
            {
                lastRemainingItems = Game.Instance.RemainingItems;
                label.SetText(Language.Current.GetValue("Start_LoadingItemFromDisk") + Game.Instance.RemainingItems, BitmapFontType.EarthADGradient);
            }
        }
        else if (CrossChunkEffect.TimeSinceWasLastFinished > 1f && CrossChunkEffect.LastWasFadingOut)
        {
            // These two branches set the text every frame because they have no cached last value.
            label.SetText(Language.Current.GetValue("Start_WaitingOnChunkGen"), BitmapFontType.EarthADGradient);
        }
        else
        {
            label.SetText(Language.Current.GetValue("Start_LoadingGeneric"), BitmapFontType.EarthADGradient);
        }

        CenterWindow();
        return true;
    }
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // Centres a 1024 pixel wide logo; on a screen narrower than 1024 the x becomes negative.
        R.DrawImage(Game.gameLogo, Mathf.RoundToInt((Game.Instance.ActualWidth - 1024) / 2), 10, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LoadingScreenImages);
        if (this.ShouldBeDrawnNextGUIFrame)
            Game.Instance.DrawTunnelZoom(DrawLayer.GUI_LoadingScreenImages);

        // Starts 107 pixels above the bottom edge for the company logo; y is then moved up but is
        // not read again below.
        int y = Game.Instance.ActualHeight - 107;
        R.DrawImage(Game.zenmevelLogo, Game.Instance.ActualWidth - 290, y, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LoadingScreenImages);
        y -= Game.zenmevelLogo.SpriteHeight + 20;

        // Expansion logos stack downward from the top of the screen, each placed right below the
        // last one by its own height.
        int x = 20;
        // Walks every expansion from BetrayedHope up to, but not including, MAX_CHECK_RIGHTS; only
        // installed ones with a loaded logo are drawn.
        for (Expansion expansion = Expansion.BetrayedHope; expansion < Expansion.Length; expansion++)
        {
            if (Game.Instance.GetExpansionStatus(expansion) != ExpansionsStatus.Installed)
                continue;

            GameImage logo = Game.expansionLogos[(int)expansion];
            if (logo == null)
                continue; // Inevitable race condition edge case
            R.DrawImage(logo, Game.Instance.ActualWidth - 290, x, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LoadingScreenImages);
            x += logo.SpriteHeight;
        }
    }
    #endregion PreRender
}
