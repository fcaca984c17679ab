/*
 * Draws each frame's screen and holds the popup, screen-offset, floating-text and debris helpers
 * of the Game class. UpdateDisplay drives a frame: IncrementDrawCycle resets the renderers,
 * DrawGame draws the scene, per-frame hover and tooltip state is cleared, the version banner is
 * drawn on the start screen or escape menu, line batches are registered, the GUI renders, and the
 * delayed renderer is sorted last. DrawGame returns early for an asset wait, a hue-shifting
 * window, a narrative or a cutscene. Otherwise it layers menu starfields, blocking windows, the
 * meta map or non-sim combat, then floating texts, effects and debris queued by the Add and Do
 * helpers. NonSimPointsLoggedRecently links AddNonSimFloatingText, which stacks texts on recently
 * used points, with DrawGame, which drops entries older than two seconds.
 */
using System;
using System.Reflection;
using System.IO;
using Ionic.Zip;

using UnityEngine;
using Random = UnityEngine.Random;

public partial class Game {
    /// <summary>
    /// The path is plain concatenation of the app-data folder and ErrorFilename, so any separator
    /// must already be present in one of them. Any exception from File.Delete is swallowed, so the
    /// call returns normally either way.
    /// </summary>
    public static void ClearErrorFileIfExists(string ErrorFilename)
    {
        String ourFile = Configuration.GetLocalApplicationDataFolder() + ErrorFilename;
        if (File.Exists(ourFile))
        {
            try
            {
                File.Delete(ourFile);
            }
            catch
            {
            }
        }
    }

    public void ShowPopup(String Caption, String Text)
    {
        Popup.Instance.Show(Caption, Text, false, OptOutType.None);
    }

    /// <summary>
    /// The voice is queued only when Show returns true, so a popup that Show declines plays no
    /// voice.
    /// </summary>
    public void ShowPopupWithVoice(String Caption, String Text, String VoiceToPlay)
    {
        if (Popup.Instance.Show(Caption, Text, false, OptOutType.None))
            QueueAmbientTrack(VoiceToPlay, false, false, true);
    }

    /// <summary>
    /// Forwards the caller's opt-out type to Show, so whether the voice plays depends on how Show
    /// treats that type.
    /// </summary>
    public void ShowPopupWithVoice(String Caption, String Text, String VoiceToPlay, OptOutType OptOutType)
    {
        if (Popup.Instance.Show(Caption, Text, false, OptOutType))
            QueueAmbientTrack(VoiceToPlay, false, false, true);
    }
    public void ShowModelessPopup(String Caption, String Text)
    {
        Popup.Instance.Show(Caption, Text, false, OptOutType.None);
    }

    public bool GetIsMouseCursorInsideGameWindow()
    {
        //using a different method, because Unity's all messed up sometimes
        ZenmevelPoint point = ZenmevelMouseInput.Instance.ScreenPoint;
        point = ZenmevelPoint.Create(Mathf.RoundToInt(Input.mousePosition.x), Mathf.RoundToInt(Input.mousePosition.y));
        // The bounds are inclusive: with ActualWidth 1920, x = 1920 counts as inside and 1921 as
        // outside. The point is rounded from Input.mousePosition in the line above.
        if (point.X < 0) return false;
        if (point.Y < 0) return false;
        if (point.X > Game.Instance.ActualWidth) return false;
        if (point.Y > Game.Instance.ActualHeight) return false;
        return true;
    }

    /// <summary>
    /// Expansion.None counts as installed without a lookup. Other values index ExpansionsInstalled
    /// by their integer value, so that array needs a slot for every such value.
    /// </summary>
    public ExpansionsStatus GetExpansionStatus(Expansion expansion)
    {
        if (expansion == Expansion.None)
            return ExpansionsStatus.Installed;
        if (!Instance.ExpansionsInstalled[(int)expansion])
            return ExpansionsStatus.Missing;
        return ExpansionsStatus.Installed;
    }

    /// <summary>
    /// Used by UpdateDisplay to hide the version banner while a cutscene or narrative owns the
    /// screen.
    /// </summary>
    public bool GetIsCutsceneOrNarrativeActive()
    {
        if (Cutscene.CurrentScene != null)
            return true;
        if (NarrativeSceneHandler.GetIsActive())
            return true;
            return false;
    }

    /// <summary>
    /// Linear search that compares only LeftItem with == and ignores the timestamp. Entries older
    /// than two seconds are pruned in DrawGame.
    /// </summary>
    public bool NonSimPointsLoggedRecentlyContains(ZenmevelPoint Point)
    {
        for (int i = 0; i < NonSimPointsLoggedRecently.Count; i++)
        {
            if (NonSimPointsLoggedRecently[i].LeftItem == Point)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Maps a point laid out on a fixed outer canvas to the actual window by subtracting half the
    /// size difference, which centres the layout. Example: with ActualHeight 900, Y drops by (1080
    /// - 900) / 2 = 90, so 100 becomes 10. With ActualHeight 1200 the difference is negative and Y
    /// grows by 60. Integer division drops the half pixel when a difference is odd.
    /// </summary>
    public ZenmevelPoint GetOffsetBasedOn1920x1080Display_Outer(int X, int Y)
    {
        ZenmevelPoint point = ZenmevelPoint.Create(X, Y);
        point.X -= (Game.MAX_OPTIMAL_WIDTH - Game.Instance.ActualWidth) / 2;
        point.Y -= (1080 - Game.Instance.ActualHeight) / 2;
        return point;
    }
    /// <summary>
    /// Does the same centring against MIN_WIDTH and MIN_HEIGHT. When the window is larger than the
    /// minimum, the differences are negative and the point moves right and down by half the extra
    /// space. For example, 200 extra pixels of width add 100 to X.
    /// </summary>
    public ZenmevelPoint GetOffsetBasedOn1024x720Display_Inner(int X, int Y)
    {
        ZenmevelPoint point = ZenmevelPoint.Create(X, Y);
        point.X -= (Game.MIN_WIDTH - Game.Instance.ActualWidth) / 2;
        point.Y -= (Game.MIN_HEIGHT - Game.Instance.ActualHeight) / 2; 
        return point;
    }
    /// <summary>
    /// After centring, the point moves left by ShiftAmount only while X is positive, and it is
    /// never pushed left of the caller's original X. Example: X = 50 with 300 extra width centres
    /// to 200. A shift of 100 gives 100, but a shift of 200 gives 0, which is clamped back to 50.
    /// </summary>
    public ZenmevelPoint GetOffsetBasedOn1024x720Display_Inner_ShiftLeft(int X, int Y, int ShiftAmount)
    {
        ZenmevelPoint point = ZenmevelPoint.Create(X, Y);
        point.X -= (Game.MIN_WIDTH - Game.Instance.ActualWidth) / 2;
        point.Y -= (Game.MIN_HEIGHT - Game.Instance.ActualHeight) / 2;
        if (point.X > 0)
        {
            point.X -= ShiftAmount;
            if (point.X < X)
                point.X = X;
        }
        return point;
    }

    /// <summary>
    /// Does nothing while the game HUD is hidden. Every point logged in the last two seconds pushes
    /// the text up by 15 / zoom pixels, rounded, until a free point is found. At zoom 1, three
    /// texts at the same spot land at Y, Y - 15 and Y - 30.
    /// </summary>
    public void AddNonSimFloatingText(String Text, ZenmevelPoint LocationCenter, BitmapFontType FontType, float CharacterSize, float MovementSpeedY, float TimeToLive, Color Color, DrawLayer Layer, DrawIn DrawIn)
    {
        if (!Instance.ShowGameHUD)
            return;

        while (NonSimPointsLoggedRecentlyContains(LocationCenter))
            LocationCenter.Y -= Mathf.RoundToInt(15 / zoom);

        // Logs the adjusted location, not the requested one, so the next text aimed at the same
        // spot is stepped past this one as well.
        NonSimPointsLoggedRecently.Add(RefPair<ZenmevelPoint, DateTime>.Create(LocationCenter, DateTime.Now));
        NonSimFloatingText TheText = NonSimFloatingText.Create(Text, FontType, CharacterSize, MovementSpeedY, TimeToLive, Layer);
        TheText.DrawIn = DrawIn;
        TheText.LocationCenter = LocationCenter.ToVector2();
        TheText.Color = Color;
        NonSimFloatingTexts.Add(TheText);
    }
    /// <summary>
    /// Returns its argument so callers can chain configuration calls on the new debris.
    /// </summary>
    public NonSimLargeDebris AddNonSimLargeDebris(NonSimLargeDebris LargeDebris)
    {
        NonSimDebris.Add(LargeDebris);
        return LargeDebris;
    }

    /// <summary>
    /// YDirection is drawn once per call from PermanentRandom and flips the sign of both fly-off
    /// arguments together. Only the smite and default branches use it. The flags are tested in
    /// order: SlowlyRise wins over ShouldJustFadeOut, which wins over DoGiantSmite. The default
    /// branch is the only one that passes 0.5f instead of 999 as the last constructor argument.
    /// </summary>
    public void DoStandardDebrisDrop(ZenmevelPoint LocationCenter, IGameImage Img, bool SlowlyRise, bool ShouldJustFadeOut, bool DoGiantSmite, float RotationDegrees)
    {
        int YDirection = Configuration.PermanentRandom.NextBool() ? 1 : -1;
        if (SlowlyRise)
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 0, 2, 0, 999)).SetToRiseSlowly(100, 50);
        else if (ShouldJustFadeOut)
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 0, 8, 0, 999));
        else if (DoGiantSmite)
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 300, 1, 0, 999)).SetToFlyOffInAnUpwardsDirection(800 * YDirection, 1600 * YDirection);
        else
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 200, 0, 0, 0.5f)).SetToFlyOffInAnUpwardsDirection(600 * YDirection, 1200 * YDirection);
    }

    /// <summary>
    /// Spawns two copies of the same image. The first is cut to the left half (offset 0, width
    /// SpriteHalfWidth) and the second to the right half (offset SpriteHalfWidth). Their
    /// half-direction flag is true and false respectively. The smite case uses 300/300 and 20 where
    /// the normal case uses 200/200 and 10.
    /// </summary>
    public void DoStandardDebrisDropSplitInHalf(ZenmevelPoint LocationCenter, IGameImage Img, bool DoGiantSmite, float RotationDegrees)
    {
        if (DoGiantSmite)
        {
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 20, 1.5f, 0, 999)).SetToFlyOffInAnUpwardsHalfDirection(300, 300, true).SetWhiteness(1, 3).ForceXOffsetAndWidth(0, Img.SpriteHalfWidth);
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 20, 1.5f, 0, 999)).SetToFlyOffInAnUpwardsHalfDirection(300, 300, false).SetWhiteness(1, 3).ForceXOffsetAndWidth(Img.SpriteHalfWidth, Img.SpriteHalfWidth);
        }
        else
        {
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 10, 1.5f, 0, 999)).SetToFlyOffInAnUpwardsHalfDirection(200, 200, true).SetWhiteness(1, 3).ForceXOffsetAndWidth(0, Img.SpriteHalfWidth);
            Instance.AddNonSimLargeDebris(new NonSimLargeDebris(Img, LocationCenter.X, LocationCenter.Y, false, false, RotationDegrees, 10, 1.5f, 0, 999)).SetToFlyOffInAnUpwardsHalfDirection(200, 200, false).SetWhiteness(1, 3).ForceXOffsetAndWidth(Img.SpriteHalfWidth, Img.SpriteHalfWidth);
        }
    }

    /// <summary>
    /// The static flag is true only for the duration of the loop. UnloadTexture can therefore tell
    /// a bulk unload from a normal one. Texture data without a root texture is skipped entirely.
    /// </summary>
    public void UnloadAllTextures()
    {
        GameImage.IsCurrentlyForcingUnloadOfEverything = true;
        for (int i = 0; i < GameImage.AllGameImageTextureDatas.Count; i++)
        {
            GameImage.TextureData data = GameImage.AllGameImageTextureDatas[i];
            if (!data.HasRootTexture)
                continue;
            for (int j = 0; j < data.ImagesUsingThis.Count; j++)
                data.ImagesUsingThis[j].UnloadTexture();
        }
        GameImage.IsCurrentlyForcingUnloadOfEverything = false;
    }

    /// <summary>
    /// UI-less runs return before anything is reset or drawn. The order matters: the renderer is
    /// reset first, the scene is drawn, then the GUI renders, and SortToOptimize runs last so it
    /// sees every registration made this frame.
    /// </summary>
    public void UpdateDisplay(bool IsFullVisualUpdate)
    {
        if (IsUILess)
            return;
        IncrementDrawCycle();

        CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
        NonWindowFadeDisplayTypeData.IncrementDrawCycle();
        DrawGame();

        // These hover, tooltip and draw-twice values are reset every frame between DrawGame and
        // the GUI render below. Values from the previous frame do not carry over unless something
        // sets them again.
        RaceIconHoverIndex = -1;
        RelationsHoverIndex = -1;
        ButtonImageToDrawTwice = null;
        ButtonImageToDrawTwiceExtra = null;
        ButtonImageToDrawTwice_X = -1000;
        ButtonImageToDrawTwice_Y = -1000;
        GUIStringToDrawForTooltip = "";
        GUIStringHeaderToDrawForTooltip = "";
        renderer.BaseUseDiffuseAlternative = false;
        renderer.UseDiffuseOffset = false;
        renderer.UseMiddlingLightingModel = false;

        DrawDebugText();

        // The banner appears on the start screen or when the escape menu is about to draw. It is
        // hidden during a cutscene or narrative, and it needs ShowMainMenuHUD.
        if ((RunStatus == RunStatus.GameStart || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame) && !GetIsCutsceneOrNarrativeActive() && ShowMainMenuHUD)
        {
            versionMessageBufferTop.Clear();
            versionMessageBufferBottom.Clear();

            // The bracketed hex tags switch text colour inline, so DEV MODE is drawn in its own
            // colour and the colour returns to white afterwards.
            versionMessageBufferTop.Add(Language.Start_version).Add(' ').Add(GameVersionString);
            if (IsDeveloperMode)
                versionMessageBufferTop.Add("  [#f0e938]DEV MODE[#ffffff]");

            if (!hasFinishedInitializingGUI)
                versionMessageBufferTop.Add(" GUI INIT...");
            
            if (NetworkServerWrapper.Instance.IsServerRunning)
                versionMessageBufferTop.Add(" (").Add(Language.Start_server).Add(' ').Add(Game.Instance.GameSettings.NetworkPort).Add(')');
            if (NetworkClientWrapper.Instance.IsClientRunning)
                versionMessageBufferTop.Add(" (").Add(Language.Start_client).Add(' ').Add(NetworkClientWrapper.Instance.LastPort).Add(')');
            if (IsTrialModeEffective)
                versionMessageBufferBottom.Add(Language.Start_trial);

            // The platform line always ends up on the second line of the bottom text. With trial
            // text the result is "trial", newline, newline, platform. Without it, the text starts
            // with a single newline before the platform line.
            if (IS_STEAM_VERSION || SteamworksController.IsRunning)
            {
                if (versionMessageBufferBottom.GetLength() > 0)
                    versionMessageBufferBottom.Add('\n');
                versionMessageBufferBottom.Add('\n').Add(Language.Start_Steam).Add(" (").Add(SteamworksController.PersonaName).Add(')');
            }
            
            // The top text is drawn at (2, 2) at size 14. The bottom text is drawn at y = 24 at
            // size 13, and only while no multi-stage process is running.
            renderer.DrawSpriteText(versionMessageBufferTop.GetStringAndResetForNextUpdate(), 2, 2, 14f, ColorMath.White, BitmapFontType.EarthADGradient, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            if (CurrentMultiStageProcess == MultiStageProcessType.None)
            {
            renderer.DrawSpriteText(versionMessageBufferBottom.GetStringAndResetForNextUpdate(), 2, 24, 13f, ColorMath.White, BitmapFontType.EarthADGradient, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            }
        }

        // lineBatches may be null. When it is not, each batch is registered in its own DrawLayer
        // before the GUI render and the final sort.
        if (ZenmevelVectorLineBatch.lineBatches != null) {
            for (int i = 0; i < ZenmevelVectorLineBatch.lineBatches.Count; i++) {
                ZenmevelVectorLineBatch batch = ZenmevelVectorLineBatch.lineBatches[i];
                DelayedRenderer.RegisterLineBatchForDrawingInLayer(batch.DrawLayer, batch);
            }
        }
        ZenmevelGUIManager.Instance.Render(renderer);

        DelayedRenderer.SortToOptimize();
    }

    public void IncrementDrawCycle()
    {
        // The counter wraps to 0 once it passes 200000, so it stays within 0..200000.
        drawCycleNonSim++;
        if (drawCycleNonSim > 200000)
            drawCycleNonSim = 0;

        // Delayed-renderer usage and the renderer are reset before DrawGame adds anything for the
        // new frame.
        DelayedRenderer.ResetUsage();

        ClearDisplay(Color.black);
        renderer.Reset();
    }

    public void ClearDisplay(Color ColorToClearTo)
    {
    }

    /// <summary>
    /// Closes any popup that is already showing, so this message replaces it. A null or empty
    /// Header falls back to the localized GeneralNotice text; the empty if-body exists only to
    /// express that test.
    /// </summary>
    public void ShowExternalPopup(String Header, string Text)
    {
        //FOR IMPORTANT MESSAGES THAT ARE OTHER PEOPLE'S FAULT AND THAT YOU DON'T CARE ABOUT (like an exception to a mod event chain)

        if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
            Popup.Instance.Close(false);
        if (Header != null && Header != "") { }
        else
            Header = Language.Current.GetValue("GeneralNotice");
        Popup.Instance.Show(Header, Text, false, OptOutType.None);
    }

    /// <summary>
    /// Also replaces any showing popup, but passes Header through unchanged, including null or
    /// empty.
    /// </summary>
    public void ShowInternalPopup(String Header, String Text)
    {
        //FOR IMPORTANT MESSAGES THAT ARE YOUR PEOPLE'S FAULT, OR THAT YOU DO CARE ABOUT (like an exception to a data file)
        if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
            Popup.Instance.Close(false);
        Popup.Instance.Show(Header, Text, false, OptOutType.None);
    }

    /// <summary>
    /// Replaces any showing popup and forwards the caller's opt-out type to Show.
    /// </summary>
    public void ShowOptOutPopup(String Header, String Text, OptOutType OptOutType)
    {
        if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
            Popup.Instance.Close(false);
        Popup.Instance.Show(Header, Text, false, OptOutType);
    }

    /// <summary>
    /// Acts only when the window size changed since the last call. The orthographic size is set to
    /// half the pixel height, so one world unit equals one pixel. The camera is placed at the
    /// screen centre, so the view spans 0..width by 0..height. Music and sound objects are moved to
    /// the same position as the camera.
    /// </summary>
    public void SetOrthographicPerfect()
    {
        // Returning here leaves LastWidth and LastHeight untouched, so a later call with a camera
        // present still sees the size change.
        if (Instance == null || Instance.MainCameraCamera == null)
            return;
        if (LastWidth != ActualWidth || LastHeight != ActualHeight)
        {
            LastWidth = ActualWidth;
            LastHeight = ActualHeight;

            Instance.MainCameraCamera.orthographicSize = Instance.MainCameraCamera.pixelHeight / 2f;
            Vector3 newPos = new Vector3(Instance.MainCameraCamera.pixelWidth / 2f, Instance.MainCameraCamera.pixelHeight / 2f, -1);
            Instance.MainCameraCamera.transform.position = newPos;
            if (Instance.musicObj != null)
                Instance.musicObj.transform.position = newPos;
            for (int i = 0; i < Instance.soundObjs.Length; i++)
            {
                GameObject ourSoundLocator = Instance.soundObjs[i];
                if (ourSoundLocator != null)
                    ourSoundLocator.transform.position = newPos;
            }
            foreach (GameObject audio in audioObjects)
            {
                audio.transform.position = newPos;
            }
            Vector.SetCamera(true);
        }
    }

    public void AddQueuedCrossChunkEffect(CrossChunkEffect Effect)
    {
        QueuedCrossChunkEffects.Add(Effect);
    }
    /// <summary>
    /// Looks only at the head of the queue and is false when the queue is empty. DrawGame uses it
    /// to skip the asset-wait gate during a fade-out.
    /// </summary>
    public bool IsCrossChunkEffectExit
    {
        get
        {
            if (QueuedCrossChunkEffects.Count == 0)
                return false;
            return QueuedCrossChunkEffects[0].IsFadingOut;
        }
    }

    /// <summary>
    /// Mouse zones and mouse-up listeners from last frame are disabled and cleared first. Only
    /// those registered during this frame's drawing are live afterwards.
    /// </summary>
    public void DrawGame()
    {
        for (int i = 0; i < MouseZones_ThisFrameOnly.Count; i++)
            MouseZones_ThisFrameOnly[i].Disable();
        MouseZones_ThisFrameOnly.Clear();
        MouseBlockingZones_ThisFrameOnly.Clear();
        for (int i = 0; i < MouseUpListeners_ThisFrameOnly.Count; i++)
            MouseUpListeners_ThisFrameOnly[i].Disable();
        MouseUpListeners_ThisFrameOnly.Clear();
        if (LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame || MainMenu.Instance.ShouldBeDrawnNextGUIFrame)
            LoadingWindow.Instance.DoNonGUIRenderStuff(renderer);

        if (CombatSpeedTinyWindow.Instance.ShouldBeDrawnNextGUIFrame)
            CombatSpeedTinyWindow.Instance.DoNonGUIRenderStuff(renderer);

        // While waiting for assets, only the loading and combat-speed windows above are drawn.
        // RemainingItems must read 0 on 31 frames, and the counter is not reset on frames where it
        // is nonzero. On the 31st such frame the gate opens and the counter returns to 0.
        if (WaitUntilAllAssetsAreLoadedBeforeTryingToDraw && !IsCrossChunkEffectExit)
        {
            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
            if (RemainingItems == 0)
            {
                WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount++;
                if (WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount > 30)
                {
                    WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
                    WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;
                }
            }
            return;
        }

        // The honor count is compared with the previous cycle's total before that total is zeroed.
        // If last cycle made 5 calls, the count steps 1, 2, 3, 4, 5 and then wraps to 1.
        UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle++;
        if (UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle > UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle)
            UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle = 1;
        UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle = 0;
        UnityRenderer.Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;

        // Re-entry guard. The flag is set before the try, and the finally clears it on every early
        // return below.
        if (IsRendering)
            return;
        IsRendering = true;

        ApplyNoZoomTransform();
        try //since we return out of this, which is kind of evil, we need a finally block!
        {
            // Hue shifting, narrative and cutscene are checked in that order. The first that
            // applies draws and returns, which skips menus, world drawing, floating texts, effects
            // and debris.
            if (HueShiftingWindow.Instance.ShouldBeDrawnNextGUIFrame)
            {
                HueShiftingWindow.Instance.DoNonGUIRenderStuff(renderer);
                return;
            }

            if (NarrativeSceneHandler.GetIsActive())
            {
                NarrativeSceneHandler.RenderNarrative(renderer);
                return;
            }

            if (Cutscene.CurrentScene != null)
            {
                Cutscene.DrawCutscene(renderer);
                DrawLetterboxing(true);
                return;
            }

            // True while any listed menu or the dark text-input popup is showing. It darkens the
            // background and keeps the world and effects from drawing below.
            bool MenuOverlayDimming = false;
            if ((CreditsWindow.Instance.ShouldBeDrawnNextGUIFrame ||
                 NewGameQuickStart.Instance.ShouldBeDrawnNextGUIFrame ||
                 NewGameAdvancedStart.Instance.ShouldBeDrawnNextGUIFrame ||
                 SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                 EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                 LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                 SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame ||
                 EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame ||
                 InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                 LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame ||
                 AchievementsWindow.Instance.ShouldBeDrawnNextGUIFrame ||
                 ProfileStatisticsWindow.Instance.ShouldBeDrawnNextGUIFrame ||
                 LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame) ||
                TextboxInputPopupDark.Instance.ShouldBeDrawnNextGUIFrame)
                MenuOverlayDimming = true;

            RecalculateViewport();
            bool UseLightBackground = false;

            // The main-menu background is drawn on the start screen or under menus. It needs no
            // loading window, no multi-stage process, both images loaded and the GUI enabled.
            // Alpha rises 0.5 per second of game time, so a full fade takes about two seconds. One
            // frame may draw slightly above 1 before the next frame clamps it.
            if ((RunStatus == RunStatus.GameStart || MenuOverlayDimming) &&
                !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame &&
                CurrentMultiStageProcess == MultiStageProcessType.None &&
                !imgMainMenu.CheckIfNeedsToLoad() &&
                !imgMainMenuOverlay.CheckIfNeedsToLoad() &&
                !DisableGUI)
            {
                UseLightBackground = true;
                if (BackgroundAlpha >= 1f)
                    BackgroundAlpha = 1f;
                else
                    BackgroundAlpha += World.Instance.GetGameDeltaTime(false) * 0.5f;

                // This is a cover scale: fit the width to 1920, and if the height would then fall
                // short, fit the height to 1080 instead. Example: at 1280x1024, 1280 / 1920 gives
                // 720 rows, which is less than 1024. The scale becomes 1024 / 1080 ≈ 0.948, and
                // the sides are cropped.
                float Scale = (float)ActualWidth / 1920;
                if ((Scale * 1080) < ActualHeight)
                    Scale = (float)ActualHeight / 1080;
                Color Color = ColorMath.White;
                if (MenuOverlayDimming)
                    Color = ColorMath.DarkerGray;

                renderer.DrawImageScaled(imgMainMenu, 0, 0, ColorMath.FromAlphaAndColor(Color, BackgroundAlpha), ShaderType.Normal, 0, 0, Scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_ShipFlybys);
                MainMenuShipFlyby.ProcessNonSimStep();
                MainMenuShipFlyby.RenderAll(renderer);
                // Outside the main menu itself, the background is drawn again at 70% alpha on the
                // same layer after the flybys, so submenus show the flybys behind a veil.
                if (!MainMenu.Instance.ShouldBeDrawnNextGUIFrame)
                {
                    renderer.DrawImageScaled(imgMainMenu, 0, 0, ColorMath.FromAlphaAndColor(Color, BackgroundAlpha * 0.7f), ShaderType.Normal, 0, 0, Scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_ShipFlybys);
                }
                renderer.DrawImageScaled(imgMainMenuOverlay, 0, 0, ColorMath.White, ShaderType.Normal, 0, 0, Scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_ShipFlybys);

                if (CreditsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                {
                    Game.Instance.renderer.DrawImage(Game.zenmevelLogo, 5, Game.Instance.ActualHeight - 87, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_ButtonsUnsorted);
                }
            }

            if (MainMenu.Instance.ShouldBeDrawnNextGUIFrame && !DisableGUI && ShowMainMenuHUD)
            {
                RenderMainMenuHUD(renderer);
                RenderBleatTicker(renderer);
            }
            // A blocking window clears MenuOverlayDimming, so the floating texts and effects below
            // still draw. It also prevents the world branch from running. Each showing window with
            // a non-negative DrawLightBackgroundIndex draws the matching LightStarfieldMenus
            // image, using the same cover scale and fade as the main menu.
            AbstractZenmevelWindow BlockingWindow = GetBlockingWindowShowing();
            if (BlockingWindow != null)
            {
                if (!DisableGUI)
                {
                    MenuOverlayDimming = false;
                    if (BlockingWindow.DrawLightBackgroundIndex < 0)
                        UseLightBackground = BlockingWindow.DoBlockingWindowNonGUIRenderLogic(renderer);
                    for (int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++)
                    {
                        AbstractZenmevelWindow window = ZenmevelGUIManager.Instance.AllWindows[i];
                        if (window.ShouldBeDrawnNextGUIFrame)
                        {
                            window.DoNonGUIRenderStuff(renderer);
                            if (window.DrawLightBackgroundIndex >= 0)
                            {
                                UseLightBackground = true;
                                float Scale = (float)ActualWidth / 1920;
                                if ((Scale * 1080) < ActualHeight)
                                    Scale = (float)ActualHeight / 1080;

                                renderer.DrawImageScaled(LightStarfieldMenus[window.DrawLightBackgroundIndex], 0, 0, ColorMath.FromAlphaAndColor(ColorMath.White, BackgroundAlpha), ShaderType.Normal, 0, 0, Scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_ShipFlybys);
                                MainMenuShipFlyby.ProcessNonSimStep();
                                MainMenuShipFlyby.RenderAll(renderer);
                                renderer.DrawImageScaled(LightStarfieldMenus[window.DrawLightBackgroundIndex], 0, 0, ColorMath.FromAlphaAndColor(ColorMath.White, BackgroundAlpha * 0.7f), ShaderType.Normal, 0, 0, Scale, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_ShipFlybys);

                                if (BackgroundAlpha >= 1f)
                                    BackgroundAlpha = 1f;
                                else
                                    BackgroundAlpha += Game.Instance.GameDeltaTime * 0.5f;

                                // The bounding box is placed at the origin of the outer canvas.
                                // Its alpha is 0.5 plus half of BackgroundAlpha, so it goes from
                                // 0.5 to 1 as the fade completes.
                                if (window.GetShouldSuppressBoundingBox() == false)
                                {
                                    ZenmevelPoint BoundingBoxPoint = GetOffsetBasedOn1920x1080Display_Outer(0, 0);
                                    renderer.DrawImage(imgBoundingBox, BoundingBoxPoint.X, BoundingBoxPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, 0.5f + (BackgroundAlpha / 2)), ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffBySeries);
                                }
                            }
                        }
                    }
                }
            }
            else if (RunStatus != RunStatus.GameStart && !MenuOverlayDimming)
            {
                // The world branch runs only with no blocking window, outside the start screen and
                // with no menu dimming. Hover targets are cleared so that this frame's drawing can
                // set them again. Clicks count as blocked when a GUI window is open, the mouse is
                // inside a GUI window, or the HUD is hidden.
                ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();

                MetaMapNodeBeingHoveredOver_DockableOnly = null;
                MetaMapNodeBeingHoveredOver_Tooltip = null;
                ShipBeingHoveredOver = null;
                DebrisBeingHoveredOver = null;
                ShotBeingHoveredOver = null;
                bool ClicksBlockedThisFrame = ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) || ZenmevelMouseInput.Instance.InsideGUIWindow || !ShowGameHUD;
                if (GetShouldDrawMetaMap())
                {
                    // The meta map is drawn under the zoom transform. Window non-GUI rendering
                    // happens after switching back to screen space.
                    ApplyZoomTransform();
                    DrawMetaMap(ClicksBlockedThisFrame);
                    ApplyNoZoomTransform();
                    if (!DisableGUI)
                    {
                        for (int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++)
                        {
                            AbstractZenmevelWindow window = ZenmevelGUIManager.Instance.AllWindows[i];
                            if (window.ShouldBeDrawnNextGUIFrame)
                                window.DoNonGUIRenderStuff(renderer);
                        }
                    }
                    // The whiteout is a full-screen line as thick as the window. Its alpha is
                    // WhiteoutSeconds / 3, so 3 seconds gives full white, and it fades linearly as
                    // game time counts it down.
                    if (WhiteoutSeconds > 0)
                    {
                        renderer.DrawLineHorizontal(-10, ActualWidth + 10, ActualHeight / 2, ZenmevelLineType.Basic, ActualHeight, ColorMath.FromAlphaAndColor(ColorMath.White, WhiteoutSeconds / 3), DrawIn.ScreenUnits, DrawLayer.MetaMap_WhiteOut);
                        WhiteoutSeconds -= World.Instance.GetGameDeltaTime(false);
                    }
                }
                else if (World.Instance.GetIsInNonSimulationCombat())
                {
                    // The player's ship is put into the selection on every combat frame before the
                    // combat renders.
                    TryAddingShipToSelection(World.Instance.CurrentCombat.PlayerShip);
                    World.Instance.CurrentCombat.RenderCombat(renderer, ClicksBlockedThisFrame);
                }
            }

            if (CreditsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                CreditsWindow.Instance.DoNonGUIRenderStuff(renderer);

            // Any frame without a light background resets the fade, so the next menu background
            // fades in from zero.
            if (!UseLightBackground)
                BackgroundAlpha = 0f;

            //don't do this for the menus
            if (!MenuOverlayDimming && RunStatus != RunStatus.GameStart)
            {
                // Floating texts are drawn in screen space. Background, pre-central and
                // pre-foreground effects and debris are drawn under the zoom transform. With no
                // current combat, every effect uses the meta-map particle layer.
                for (int i = 0; i < NonSimFloatingTexts.Count; i++)
                {
                    NonSimFloatingText ourText = NonSimFloatingTexts[i];
                    ourText.Render(renderer);
                }

                ApplyZoomTransform();

                for (int i = 0; i < NonSimEffectsBackground.Count; i++)
                {
                    NonSimEffect effect = NonSimEffectsBackground[i];
                    effect.Render(renderer, World.Instance.CurrentCombat == null ? DrawLayer.MetaMapParticlesBySeries : DrawLayer.NonSimEffects_BackgroundBySeries);
                }

                for (int i = 0; i < NonSimEffectsPreCentral.Count; i++)
                {
                    NonSimEffect effect = NonSimEffectsPreCentral[i];
                    effect.Render(renderer, World.Instance.CurrentCombat == null ? DrawLayer.MetaMapParticlesBySeries : DrawLayer.NonSimEffects_PreCentralTileLayersBySeries);
                }

                for (int i = 0; i < NonSimEffectsPreForeground.Count; i++)
                {
                    NonSimEffect effect = NonSimEffectsPreForeground[i];
                    effect.Render(renderer, World.Instance.CurrentCombat == null ? DrawLayer.MetaMapParticlesBySeries : DrawLayer.NonSimEffects_PreCenterEntitiesBySeries);
                }

                // Drops logged points older than two seconds. The loop runs backwards so RemoveAt
                // does not skip entries, and pruning happens only on frames that reach this
                // branch.
                DateTime ToDelete = DateTime.Now.AddSeconds(-2);
                for (int i = NonSimPointsLoggedRecently.Count - 1; i >= 0; i--)
                {
                    if (NonSimPointsLoggedRecently[i].RightItem <= ToDelete)
                        NonSimPointsLoggedRecently.RemoveAt(i);
                }

                for (int i = 0; i < NonSimDebris.Count; i++)
                {
                    NonSimLargeDebris effect = NonSimDebris[i];
                    effect.Render(renderer);
                }

                ApplyNoZoomTransform();
            }

            // Reached only when no early return fired. UpdateDisplay also clears this flag after
            // DrawGame.
            renderer.UseDiffuseOffset = false;
        }
        finally
        {
            IsRendering = false;
        }
    }

    public void DrawTunnelZoom(DrawLayer Layer)
    {

    }

    /// <summary>
    /// Builds a snapshot from the current Viewport fields; later changes to those fields do not
    /// update it.
    /// </summary>
    public ZenmevelRectangle GetViewportRectangle()
    {
        ZenmevelRectangle ourRectangle = ZenmevelRectangle.Create(ViewportX, ViewportY, ViewportWidth, ViewportHeight);
        return ourRectangle;
    }

    /// <summary>
    /// The meta map is drawn whenever non-sim combat is not active, so DrawGame's combat branch
    /// runs only when this returns false.
    /// </summary>
    public bool GetShouldDrawMetaMap()
    {
        return !World.Instance.GetIsInNonSimulationCombat();
    }
}
