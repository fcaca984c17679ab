/*
 * Drives the map camera each frame: stepped zooming from held keys or toward a stored target zoom,
 * edge-of-screen panning, and the check for a modal window that blocks map input. Both CheckZoom
 * and MouseScroll bail out while loading, popups or windows are showing, then change the view only
 * through SetZoomInner and CenterViewportOn. The keyboard and target zoom paths share
 * accumulatedCheckZoomTicks, so time built up in one path carries into the other. The full-screen
 * background drawers share BackgroundAlpha, which fades up by game delta time on each call until
 * it reaches 1. RenderMainMenuHUD lays out the main menu's panels, buttons and mouse zones from
 * the bottom-left frame each time it is called.
 */
using System;
using System.Linq;
using System.Data;
using System.Net.Sockets;
using UnityEngine;
using Ionic.Zip;
using ExcelLibrary.SpreadSheet;
using Steamworks;
using Lidgren.Network;

public partial class Game {

    /// <summary>
    /// Runs one of two modes. While a SmoothZoomIn or SmoothZoomOut bind is held it zooms directly
    /// at the keyboard speed. Otherwise, if isTargetZooming was set elsewhere, it steps Zoom toward
    /// targetZoom at targetZoomSpeed. Both modes apply at most one zoom step per 0.032 of
    /// accumulated game delta time.
    /// </summary>
    public void CheckZoom() {
        if (LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame) return; //no zooming while loading, or zooming could force early caches
        if (Game.Instance.QueuedCrossChunkEffects.Count > 0) return; //do not zoom while things are loading
        //we're now going to avoid interpolating zoomings with lags...
        if (Popup.Instance.ShouldBeDrawnNextGUIFrame) return;
        // Any of the three confirm popup types blocks zooming, the same as the plain popup above.
        if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || QuickConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || TriConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame) return;
        // A window reported open by the GUI manager also stops zooming, so the scroll input stays
        // with that window.
        if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, false, false))
            return;

        //ok, if we're zooming with a keypress, we'll instead do direct zooming
        bool zoomKeyIsZoomingIn = this.ActiveKeyBinds[(int)KeyBind.SmoothZoomIn] == InputSource.Keyboard || this.ActiveKeyBinds[(int)KeyBind.SmoothZoomIn] == InputSource.Mouse;
        // A bind counts as held only when its source is Keyboard or Mouse. Any other InputSource
        // value counts as not held.
        bool zoomKeyIsZoomingOut = this.ActiveKeyBinds[(int)KeyBind.SmoothZoomOut] == InputSource.Keyboard || this.ActiveKeyBinds[(int)KeyBind.SmoothZoomOut] == InputSource.Mouse;
        if (zoomKeyIsZoomingIn || zoomKeyIsZoomingOut) {
            // Pressing a zoom key cancels any target zoom in progress, so the two modes never both
            // advance in the same call.
            this.targetZoom = 0;
            this.targetZoomSpeed = 0;
            this.isTargetZooming = false;

            // The ZoomAtDoubleSpeed bind doubles the speed when it has any source other than None.
            float speedToZoomBy = this.GameSettings.KeyboardDirectZoomSpeed;
            if (this.ActiveKeyBinds[(int)KeyBind.ZoomAtDoubleSpeed] != InputSource.None)
                speedToZoomBy = speedToZoomBy * 2f;
            // Below zoom 0.5 the speed shrinks in proportion to zoom. At zoom 0.25 it is halved,
            // and at 0.1 it is a fifth, so steps stay small when far zoomed out.
            if (this.zoom < 0.5f)
                speedToZoomBy = speedToZoomBy * (this.zoom / 0.5f);
            //we also should not be able to zoom extremely quickly
            this.accumulatedCheckZoomTicks += World.Instance.GetGameDeltaTime(false);
            // Delta time builds up across calls until it reaches 0.032. One step then uses the
            // whole accumulated time. Example: speed 2 and three frames of 0.012 give 0.036, so
            // the step is 0.072.
            if (accumulatedCheckZoomTicks < 0.032) //this applies when we get super high FPS
                return;
            speedToZoomBy *= accumulatedCheckZoomTicks;

            // A zero or negative step returns before the accumulator is reset, so the time already
            // gathered is kept for the next call.
            if (speedToZoomBy <= 0)
                return;
            // The reset happens only after a step is sure to be applied, so each step consumes
            // exactly the time it was scaled by.
            accumulatedCheckZoomTicks = 0;
            
            // If both zoom keys are held, zooming in wins.
            if (zoomKeyIsZoomingIn) {
                // The game point under the live cursor is read before the zoom changes. It is
                // compared with the point read after the change to keep the cursor anchored.
                ZenmevelPoint beforeZoomGamePoint = Game.Instance.PointFromCursor(ZenmevelMouseInput.Instance.ScreenPoint);
                // The step is added linearly to the current zoom.
                float newZoom = this.Zoom + speedToZoomBy;
                // SetZoomInner must run before the second PointFromCursor, or the after-point
                // would match the before-point and the view would not shift.
                this.SetZoomInner(newZoom);

                //now re-get the point, and adjust us
                if (this.GameSettings.KeyboardZoomInCenterOnCursor) {
                    ZenmevelPoint afterZoomGamePoint = Game.Instance.PointFromCursor(ZenmevelMouseInput.Instance.ScreenPoint);
                    // The center moves by the drift of the point under the cursor. Example: before
                    // (500,300) and after (480,310) move the center by (+20,-10), so the same game
                    // point stays under the cursor.
                    int newX = this.ViewportCenterX + (beforeZoomGamePoint.X - afterZoomGamePoint.X);
                    int newY = this.ViewportCenterY + (beforeZoomGamePoint.Y - afterZoomGamePoint.Y);
                    this.CenterViewportOn(newX, newY);
                }
            }
            else {
                // Zooming out by key keeps the current viewport center and does no cursor
                // anchoring.
                float newZoom = this.Zoom - speedToZoomBy;
                this.SetZoomInner(newZoom);
            }
        } else if (this.isTargetZooming) {
            // The target path uses targetZoomSpeed with the same low-zoom slow-down and 0.032
            // throttle as the key path.
            float zoomFactorToApply = this.targetZoomSpeed;
            if (this.zoom < 0.5f)
                zoomFactorToApply = zoomFactorToApply * (this.zoom / 0.5f);
            this.accumulatedCheckZoomTicks += World.Instance.GetGameDeltaTime(false);
            if (accumulatedCheckZoomTicks < 0.032) //this applies when we get super high FPS
                return;
            zoomFactorToApply *= accumulatedCheckZoomTicks;

            if ( zoomFactorToApply <= 0 )
                return;

            accumulatedCheckZoomTicks = 0;
            
            // The direction comes from comparing Zoom with targetZoom. An exact match falls into
            // the zoom-out branch, which finishes at once because Zoom is already at or below the
            // target.
            if (this.Zoom < this.targetZoom) {
                //zooming to a new target requires pinpointing the place on screen
                ZenmevelPoint beforeZoomGamePoint = Game.Instance.PointFromCursor(this.nonCenterZoomScreenPoint);
                float newZoom = this.Zoom + zoomFactorToApply;
                // The step is clamped so it cannot pass the target. Example: zoom 1.9, target 2
                // and step 0.3 give 2.0, and the zoom finishes.
                if (newZoom >= this.targetZoom) //applies if we went past it
                    newZoom = this.targetZoom;
                this.SetZoomInner(newZoom);
                // The target fields are cleared on the final step, yet the anchoring below still
                // runs for that step.
                if (newZoom >= this.targetZoom) {
                    //this means we have finished
                    this.targetZoom = 0;
                    this.targetZoomSpeed = 0;
                    this.isTargetZooming = false;
                }
                
                //now re-get the point, and adjust us
                if (!this.isCenterZooming) {
                    // Anchoring is skipped while isCenterZooming is set, so the view then zooms
                    // about the current center.
                    ZenmevelPoint afterZoomGamePoint = Game.Instance.PointFromCursor(this.nonCenterZoomScreenPoint);
                    int newX = this.ViewportCenterX + (beforeZoomGamePoint.X - afterZoomGamePoint.X);
                    int newY = this.ViewportCenterY + (beforeZoomGamePoint.Y - afterZoomGamePoint.Y);
                    this.CenterViewportOn(newX, newY);
                }
            } else {
                // A zoom-out step sets isCenterZooming. Nothing in this method clears that flag
                // again.
                this.SetZoomInner(this.Zoom - zoomFactorToApply);
                this.isCenterZooming = true;

                // The check reads Zoom after SetZoomInner has stored it. On reaching or passing
                // the target, zoom is snapped to the target exactly.
                if (this.Zoom <= this.targetZoom) {
                    this.SetZoomInner(this.targetZoom);
                    this.targetZoom = 0;
                    this.targetZoomSpeed = 0;
                    this.isTargetZooming = false;
                }
            }
        }
    }

    /// <summary>
    /// Render scaling is switched on only when zoomed out below 1. The zoom value is still stored
    /// in RenderScale at 1 or above.
    /// </summary>
    public void ApplyZoomTransform() {
        this.renderer.UseRenderScale = this.zoom < 1.0;
        this.renderer.RenderScale = this.zoom;
    }
    
    /// <summary>
    /// Turns render scaling off while keeping RenderScale in step with the current zoom.
    /// </summary>
    public void ApplyNoZoomTransform() {
        this.renderer.UseRenderScale = false;
        this.renderer.RenderScale = this.zoom;
    }

    /// <summary>
    /// Tests a fixed list of windows in order and returns the first one set to draw on the next GUI
    /// frame, or null when none is. The order decides only which window is returned when several
    /// are open.
    /// </summary>
    public AbstractZenmevelWindow GetBlockingWindowShowing() {
        if (PoliticsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return PoliticsWindow.Instance;
        else if (ContractsOrPoliticalDealsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return ContractsOrPoliticalDealsWindow.Instance;
        else if (BribesWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return BribesWindow.Instance;
        else if (RaceRelationsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return RaceRelationsWindow.Instance;
        else if (RaceAttitudeBarGraphWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return RaceAttitudeBarGraphWindow.Instance;
        else if (PostContractResultsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return PostContractResultsWindow.Instance;
        else if (NodeSummaryWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return NodeSummaryWindow.Instance;
        else if (NotificationHistoryWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return NotificationHistoryWindow.Instance;
        else if (FlagshipCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return FlagshipCustomizationWindow.Instance;
        else if (CombatPracticeWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return CombatPracticeWindow.Instance;
        else if (LogbookWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return LogbookWindow.Instance;
        else if (AdviserWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return AdviserWindow.Instance;
        else if (FederationWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return FederationWindow.Instance;
        else if (PopulationGraphWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return PopulationGraphWindow.Instance;
        else if (FleetGraphWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return FleetGraphWindow.Instance;
        else if (TechnologyWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return TechnologyWindow.Instance;
        else if (InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return InventoryWindow.Instance;
        else if (PlanetaryHealthGraphWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return PlanetaryHealthGraphWindow.Instance;
        else if (CreditsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return CreditsWindow.Instance;
        else if (ShipTypeDetailsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return ShipTypeDetailsWindow.Instance;
        else if (AlienBleatsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return AlienBleatsWindow.Instance;
        else if (TipsWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return TipsWindow.Instance;
        else if (RacialPowerGridWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return RacialPowerGridWindow.Instance;
        else if (ArmadaManagementWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return ArmadaManagementWindow.Instance;
        return null;
    }

    /// <summary>
    /// Pans the viewport when the cursor sits at a screen edge, despite what the name suggests.
    /// Every guard returns before any panning, so panning stops while unfocused, during narrative
    /// pages, behind a blocking window, on the game-start screen, or behind popups.
    /// </summary>
    public void MouseScroll() {
        // With both arguments false this is simply the negation of ApplicationHasFocus.
        if (Game.GetApplicationShouldActAsIfItDoesNotHaveFocus(false, false))
            return;
        if (World.Instance.QueuedNarrativePages.Count > 0)
            return;
        if (Game.Instance.GetBlockingWindowShowing() != null)
            return;
        if (this.RunStatus == RunStatus.GameStart)
            return;

        // Panning continues when AllowEdgePanning is true. When it is false, panning continues
        // only if AllowEdgePanningInFullscreenMode is true and the game is fullscreen.
        if (this.GameSettings.AllowEdgePanning == false) {
            if (this.GameSettings.AllowEdgePanningInFullscreenMode == false || this.GameSettings.IsFullscreen == false)
                return; //cancel actually doing edge panning
        }

        if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
            return;
        if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || QuickConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || TriConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame) 
            return;

        //ok, let's set up a nice base speed modifier based on how long the last frame took.  Frames that took
        //longer than they should in order to run at 60 fps will change the rate at which we move pretty
        //dramatically, so this rough fix is actually super important
        int lastFrameSpeedModifier = Mathf.CeilToInt(this.GameSettings.BasePanSpeed * World.Instance.GetGameDeltaTime(false) / Zoom);
        // The step is at least 1, so panning still moves on very short frames or at high zoom.
        if (lastFrameSpeedModifier < 1)
            lastFrameSpeedModifier = 1;

        //ok, so now we need to do screen-mouse-based map panning
        //so first, record the point the player is centered on, which we will then be changing
        int viewportCenterX = this.ViewportCenterX;
        int viewportCenterY = this.ViewportCenterY;

        // The cursor must be within 1 pixel of an edge. Left is tested before right and top before
        // bottom, and the two axes are independent, so corners pan diagonally.
        if (ZenmevelMouseInput.Instance.ScreenPoint.X <= 1)
            viewportCenterX = viewportCenterX - lastFrameSpeedModifier;
        else if (ZenmevelMouseInput.Instance.ScreenPoint.X >= this.ActualWidth - 1)
            viewportCenterX = viewportCenterX + lastFrameSpeedModifier;

        if (ZenmevelMouseInput.Instance.ScreenPoint.Y <= 1)
            viewportCenterY = viewportCenterY - lastFrameSpeedModifier;
        else if (ZenmevelMouseInput.Instance.ScreenPoint.Y >= this.ActualHeight - 1)
            viewportCenterY = viewportCenterY + lastFrameSpeedModifier;

        //now see if we changed it, and center our position if so
        if (viewportCenterX != this.ViewportCenterX || viewportCenterY != this.ViewportCenterY)
            this.CenterViewportOn(viewportCenterX, viewportCenterY);
    }
    
    /// <summary>
    /// When ReturnFalseIfWindowed is set and the game is windowed, the answer is false whatever the
    /// focus. If Game.Instance or its settings are null, the result falls through to the focus
    /// test.
    /// </summary>
    public static bool GetApplicationShouldActAsIfItDoesNotHaveFocus(bool ConsiderAutoPauseDisablingToggle, bool ReturnFalseIfWindowed) {
        if (Game.Instance != null && Game.Instance.GameSettings != null) {
            if (ReturnFalseIfWindowed && !Game.Instance.GameSettings.IsFullscreen)
                return false; //if we're windowed, never treat it as if we don't have focus.
        }
        return !Game.ApplicationHasFocus;
    }
    #region =============HUD RENDERING

    /// <summary>
    /// Fills the textbox skin backgrounds for the normal, active and focused states. If any image
    /// is missing or its texture is not loaded yet, the method returns without setting the flag, so
    /// the next call tries again.
    /// </summary>
    public void InitializeGUIIfNotInitialized() {
        if (this.hasFinishedInitializingGUI) return;
        
        bool Okay = true;

        // All three calls run even after one fails, so each state's texture gets queued for
        // loading in the same pass.
        if (!this.CheckForGUIImageInit_GUIStyleStateBackground(MainCameraLogic.Instance.CurrentSkin.textField.normal, guiTextboxActive)) Okay = false;
        if (!this.CheckForGUIImageInit_GUIStyleStateBackground(MainCameraLogic.Instance.CurrentSkin.textField.active, guiTextboxActive)) Okay = false;
        if (!this.CheckForGUIImageInit_GUIStyleStateBackground(MainCameraLogic.Instance.CurrentSkin.textField.focused, guiTextboxActive)) Okay = false;
        if (!Okay) return;

        this.hasFinishedInitializingGUI = true;
    }

    /// <summary>
    /// note that this can only load images that are non-textblock. Textblock images must be drawn
    /// with the renderspritetext mechanism
    /// </summary>
    bool CheckForGUIImageInit_CustomStyleNormalBackground(int CustomStyle, GameImage Image) {
        // Returns false while the texture is unavailable, and true once it has been applied or a
        // background was already present.
        if (Image == null) return false; //just bail; noncritical if we don't have that texture
        if (Image.Texture == null) {
            Image.QueueForLoading();
            return false;
        }

        // Only an empty background is filled; one that is already set is kept.
        if (MainCameraLogic.Instance.CurrentSkin.customStyles[CustomStyle].normal.background == null)
            MainCameraLogic.Instance.CurrentSkin.customStyles[CustomStyle].normal.background = Image.Texture;

        return true;
    }

    /// <summary>
    /// Works like the custom-style version but writes into the given GUIStyleState. That state is a
    /// Unity reference type, so the change lands in the skin.
    /// </summary>
    bool CheckForGUIImageInit_GUIStyleStateBackground(GUIStyleState State, GameImage Image) {
        if (Image == null) return false; //just bail; noncritical if we don't have that texture
        if (Image.Texture == null) {
            Image.QueueForLoading();
            return false;
        }

        if (State.background == null)
            State.background = Image.Texture;

        return true;
    }

    /// <summary>
    /// Clamps a rectangle's top-left so the rectangle stays on screen, with the top limit at 14
    /// rather than 0. The far-edge clamps run last and win. Example: with height 768, a 100-high
    /// box at Y 700 moves to 668, while an 800-high box ends at Y -32.
    /// </summary>
    public static ZenmevelPoint SnapPointToScreen(int DrawingRectangleWidth, int DrawingRectangleHeight, ZenmevelPoint DrawingRectangleCurrentTopLeft) {
        if (DrawingRectangleCurrentTopLeft.Y < 14)
            DrawingRectangleCurrentTopLeft.Y = 14;
        if (DrawingRectangleCurrentTopLeft.Y > Game.Instance.ActualHeight - DrawingRectangleHeight)
            DrawingRectangleCurrentTopLeft.Y = Game.Instance.ActualHeight - DrawingRectangleHeight;
        if (DrawingRectangleCurrentTopLeft.X < 0)
            DrawingRectangleCurrentTopLeft.X = 0;
        if (DrawingRectangleCurrentTopLeft.X > Game.Instance.ActualWidth - DrawingRectangleWidth)
            DrawingRectangleCurrentTopLeft.X = Game.Instance.ActualWidth - DrawingRectangleWidth;
        return DrawingRectangleCurrentTopLeft;
    }

    /// <summary>
    /// Draws black bars outside the MIN_WIDTH × MIN_HEIGHT game area. The area is offset by
    /// GameUnitsOffsetX and GameUnitsOffsetY. Bars are skipped on the game-start screen unless
    /// OverrideGameStart is set.
    /// </summary>
    void DrawLetterboxing(bool OverrideGameStart) {
        if (this.RunStatus == RunStatus.GameStart && !OverrideGameStart )
            return;
        int width = MIN_WIDTH;
        int height = MIN_HEIGHT;
        // The shift halves the offset, rounding down. Example: an offset of 81 gives 40. An axis
        // whose half is 0 gets no bars.
        int halfHorizontalPillarboxAmount = GameUnitsOffsetX >> 1;
        int halfVerticalPillarboxAmount = GameUnitsOffsetY >> 1;

        if (halfVerticalPillarboxAmount > 0) {
            //note that we do the side comparison check with a 1 magnitude up, so that it properly encompasses the lines we draw
            //however, we do NOT do that on the top/bottom comparison, or we'll end up with a 1px schism
            renderer.DrawLineHorizontal(GameUnitsOffsetX - 1, GameUnitsOffsetX + width + 1, halfVerticalPillarboxAmount - 1, ZenmevelLineType.Normal, halfVerticalPillarboxAmount + 1, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLowBySeries);
            renderer.DrawLineHorizontal(GameUnitsOffsetX - 1, GameUnitsOffsetX + width + 1, GameUnitsOffsetY + height + halfVerticalPillarboxAmount + 2, ZenmevelLineType.Normal, halfVerticalPillarboxAmount + 2, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLowBySeries);
        }
        if (halfHorizontalPillarboxAmount > 0) {
            renderer.DrawLineVertical(halfHorizontalPillarboxAmount - 1, -1, ActualHeight + 1, ZenmevelLineType.Normal, halfHorizontalPillarboxAmount + 1, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLowBySeries);
            renderer.DrawLineVertical(GameUnitsOffsetX + width + halfHorizontalPillarboxAmount + 2, -1, ActualHeight + 1, ZenmevelLineType.Normal, halfHorizontalPillarboxAmount + 2, ColorMath.Black, DrawIn.ScreenUnits, DrawLayer.LetterboxingLowBySeries);
        }
    }
    

    /// <summary>
    /// Uses white as the diffuse colour, so the image is drawn untinted apart from the fade.
    /// </summary>
    public void DrawSingleWholeScreenBackgroundImage(UnityRenderer R, IGameImage background, DrawLayer DrawLayer) {
        this.DrawSingleWholeScreenBackgroundImage(R, background, ColorMath.White, DrawLayer);
    }

    /// <summary>
    /// Each call raises the shared BackgroundAlpha by GameDeltaTime until it reaches 1, where it is
    /// pinned. The methods that fade share this value, so switching between them does not restart
    /// the fade.
    /// </summary>
    public void DrawSingleWholeScreenBackgroundImage(UnityRenderer R, IGameImage background, Color Diffuse, DrawLayer DrawLayer) {
        if (BackgroundAlpha >= 1)
            BackgroundAlpha = 1f;
        else
            BackgroundAlpha += this.GameDeltaTime * 1f;
        //now draw it
        const float realWidth = 1920f;
        const float realHeight = 1080f;

        //first, compute a scale

        float scale = (float)this.ActualWidth / realWidth;
        // Cover-fits a 1920×1080 image. The width ratio is tried first, and the height ratio
        // replaces it if the width ratio would leave a gap below. Example: at 1280×1024 the width
        // ratio 0.667 gives a height of 720, less than 1024, so the scale becomes 0.948 and the
        // image overflows to the right.
        if (scale * realHeight < this.ActualHeight)
            scale = (float)this.ActualHeight / realHeight;

        R.DrawImageScaled(background, 0, 0,
                          ColorMath.FromAlphaAndColor(Diffuse, BackgroundAlpha),
                          ShaderType.Normal, 0, 0,
                          scale,
                          DrawFrom.UpperLeftScreen, DrawLayer);
    }

    /// <summary>
    /// Uses the same cover scaling but neither reads nor advances BackgroundAlpha. The diffuse
    /// colour is passed through as given.
    /// </summary>
    public void DrawSingleWholeScreenBackgroundImageDontMessWithAlpha(UnityRenderer R, IGameImage background, Color Diffuse, DrawLayer DrawLayer) {
        //now draw it
        const float realWidth = 1920f;
        const float realHeight = 1080f;

        //first, compute a scale

        float scale = (float)this.ActualWidth / realWidth;
        if (scale * realHeight < this.ActualHeight)
            scale = (float)this.ActualHeight / realHeight;

        R.DrawImageScaled(background, 0, 0,
                          Diffuse,
                          ShaderType.Normal, 0, 0,
                          scale,
                          DrawFrom.UpperLeftScreen, DrawLayer);
    }

    /// <summary>
    /// Centers by sprite size using integer division. An image larger than the screen gets negative
    /// offsets and is cropped evenly on both sides.
    /// </summary>
    public void DrawSingleScreenBackgroundImageCentered(UnityRenderer R, IGameImage background, Color Diffuse, DrawLayer DrawLayer) {
        if (BackgroundAlpha >= 1)
            BackgroundAlpha = 1f;
        else
            BackgroundAlpha += this.GameDeltaTime * 1f;

        R.DrawImage(background, (this.ActualWidth - background.SpriteWidth) / 2, (this.ActualHeight - background.SpriteHeight) / 2,
                    ColorMath.FromAlphaAndColor(Diffuse, BackgroundAlpha),
                    ShaderType.Normal, 0, 0,
                    DrawFrom.UpperLeftScreen, DrawLayer);
    }
    /// <summary>
    /// Centers the image's non-transparent region horizontally at YOffset. The image is then drawn
    /// offset by the region's X and Y so that region lands there. Example: bounds X 40 and width
    /// 600 on a 1280-wide screen put the region at 340 and the image at 300. An optional 9-part
    /// frame is drawn first over the same rectangle.
    /// </summary>
    public void DrawSingleScreenBackgroundImageTopCentered(UnityRenderer R, int YOffset, IGameImage background, Color Diffuse, ZenmevelRectangle NonTransparentBoundsInImage, Sprite9PartMeshDefinition Def, DrawLayer DrawLayer) {
        if (BackgroundAlpha >= 1)
            BackgroundAlpha = 1f;
        else
            BackgroundAlpha += this.GameDeltaTime * 1f;

        int centeredX = (this.ActualWidth - NonTransparentBoundsInImage.Width) / 2;
        int y = YOffset;

        if (Def != null)
            R.Draw9PartSprite(Def, centeredX, y, NonTransparentBoundsInImage.Width, NonTransparentBoundsInImage.Height, true, DrawIn.ScreenUnits, ColorMath.FromAlphaAndColor(Diffuse, BackgroundAlpha), DrawLayer);
        R.DrawImage(background, centeredX - NonTransparentBoundsInImage.X, y - NonTransparentBoundsInImage.Y,
                  ColorMath.FromAlphaAndColor(Diffuse, BackgroundAlpha),
                  ShaderType.Normal, 0, 0,
                  DrawFrom.UpperLeftScreen, DrawLayer);
    }

    public void DrawSingleScreenBackgroundImageCentered(UnityRenderer R, int TopAreaToDefinitelyNotCross, int BottomAreaToTryNotToGoInto, IGameImage background, Color Diffuse, ZenmevelRectangle NonTransparentBoundsInImage, Sprite9PartMeshDefinition Def, DrawLayer DrawLayer) {
        if (BackgroundAlpha >= 1)
            BackgroundAlpha = 1f;
        else
            BackgroundAlpha += this.GameDeltaTime * 1f;

        int centeredX = (this.ActualWidth - NonTransparentBoundsInImage.Width) / 2;
        int centeredY = (this.ActualHeight - NonTransparentBoundsInImage.Height) / 2;
        // Vertical placement starts centered. It is raised if the bottom edge plus a 10-pixel
        // margin would enter the reserved bottom area. Example: screen 768, region 500 and bottom
        // area 200 give centered 134; 644 exceeds 568, so Y becomes 58.
        if (centeredY + NonTransparentBoundsInImage.Height + 10 > Game.Instance.ActualHeight - BottomAreaToTryNotToGoInto)
            centeredY = Game.Instance.ActualHeight - BottomAreaToTryNotToGoInto - NonTransparentBoundsInImage.Height - 10;
        // The top limit is applied last and wins over the bottom rule. In the example above, a top
        // area of 80 pushes Y back to 80.
        if (centeredY < TopAreaToDefinitelyNotCross)
            centeredY = TopAreaToDefinitelyNotCross;

        if (Def != null)
            R.Draw9PartSprite(Def, centeredX, centeredY, NonTransparentBoundsInImage.Width, NonTransparentBoundsInImage.Height, true, DrawIn.ScreenUnits, ColorMath.FromAlphaAndColor(Diffuse, BackgroundAlpha), DrawLayer);
        R.DrawImage(background, centeredX - NonTransparentBoundsInImage.X, centeredY - NonTransparentBoundsInImage.Y,
                  ColorMath.FromAlphaAndColor(Diffuse, BackgroundAlpha),
                  ShaderType.Normal, 0, 0,
                  DrawFrom.UpperLeftScreen, DrawLayer);
    }

    /// <summary>
    /// Lays out the main menu from the bottom-left frame upward and rightward with fixed pixel
    /// offsets. Each button callback sets ButtonImageToDrawTwice for any input reaching it, and
    /// acts only on the first unhandled left mouse down.
    /// </summary>
    public void RenderMainMenuHUD(UnityRenderer R) {
        int curX = 0;
        // The frame is anchored by its own height, so the whole menu follows the bottom of the
        // screen.
        int curY = Game.Instance.ActualHeight - Game.imgLeftFrame.SpriteHeight - 2;

        R.DrawImage(mainMenuPortraitImage, curX, curY+30, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);
        R.DrawImage(imgLeftFrame, curX, curY, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);
        // The right frame is placed at a fixed offset from the left frame, 559 across and 20
        // higher.
        R.DrawImage(imgRightFrame, curX+559, curY-20, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);

        
        // The play panel sits 183 right of the frame and 32 above the screen bottom. Later rows
        // reuse this curY.
        curX += 183;
        curY = Game.Instance.ActualHeight - imgPanelSmallShort.SpriteHeight - 32;
        R.DrawImage(imgPanelSmallShort, curX, curY, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);
        // The blocking zone covers the panel so clicks on it do not reach the map.
        this.AddMouseBlockingZone_ThisFrameOnly(curX, curY, 177, 127);
        R.DrawSpriteText(Language.Current.GetValue("MainMen_Play"), curX + 13, curY - 5, 10, ColorMath.White, BitmapFontType.UnispaceTabHeader, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);
        // The three start buttons sit 36 left of the panel and are stacked 34 pixels apart.
        int buttonX = curX - 36;
        int buttonY = curY;
        // Quick start and advanced start open the same new-world popup, with false and true
        // respectively.
        this.Helper_AddNonSystemButton(R, buttonX, buttonY, 64, 17, 126, 32, Game.imgButtonQuickStart, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgButtonQuickStart;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            MainMenu.Instance.DoStartNewWorldPopup(false);
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        buttonY += 34;
        this.Helper_AddNonSystemButton(R, buttonX, buttonY, 64, 17, 126, 32, Game.imgButtonAdvancedStart, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgButtonAdvancedStart;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            MainMenu.Instance.DoStartNewWorldPopup(true);
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        buttonY += 34;
        this.Helper_AddNonSystemButton(R, buttonX, buttonY, 64, 17, 126, 32, Game.imgButtonLoadGame, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgButtonLoadGame;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);



        // The profile panel sits 178 further right on the same row.
        curX += 178;
        R.DrawImage(imgPanelUpperMidsize, curX, curY, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MenuBackgroundCenterUnsorted);
        this.AddMouseBlockingZone_ThisFrameOnly(curX, curY, 256, 127);
        R.DrawSpriteText(Game.Instance.CurrentLocalPlayerProfile.ProfileName, curX + 13, curY - 5, 10, ColorMath.White, BitmapFontType.UnispaceTabHeader, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);
        buttonX = curX - 36;
        buttonY = curY;
        // The profile button is shifted 43 further left and uses a wider, shorter hit size than
        // the start buttons.
        this.Helper_AddNonSystemButton(R, buttonX - 43, buttonY, 107, 17, 83, 32, Game.imgButtonProfile, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgButtonProfile;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            ProfileStatisticsWindow.Instance.Show();
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        // The aiwSequel image sits 58 right of and 93 above the profile button. Its mouse zone
        // matches the image size, so the whole image is clickable.
        ZenmevelRectangle rect;
        rect.X = buttonX + 58;
        rect.Y = buttonY - 93;
        rect.Width = aiwSequel.SpriteWidth;
        rect.Height = aiwSequel.SpriteHeight;
        R.DrawImage(aiwSequel, rect.X, rect.Y, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LoadingScreenImages);
        Game.Instance.AddMouseZone_ThisFrameOnly(rect, delegate(ZenmevelMouseInput input)
      {
          Game.Instance.ButtonImageToDrawTwice = aiwSequel;
          if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
              return true;
          NewZenmevelProjectWindow.Instance.Show();
          return true;
      });
        
        buttonX += 87;
        // Quick load is added only when MainMenu saw a last savegame, and it loads the name stored
        // in GameSettings.LastSavegame.
        if (MainMenu.Instance.lastSavegameExisted) {
            this.Helper_AddNonSystemButton(R, buttonX, buttonY, 64, 17, 126, 32, Game.imgButtonQuickLoad, ColorMath.White, delegate(ZenmevelMouseInput input) {
                Game.Instance.ButtonImageToDrawTwice = Game.imgButtonQuickLoad;
                if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                    return true;
                MainMenu.Instance.LoadGame(Game.Instance.GameSettings.LastSavegame);
                return true;
            }, DrawLayer.GUI_ButtonsUnsorted);
        }
        // The update button is 70 below the profile row. It shows only when updates are listed and
        // none are downloaded yet, preferring the official image whenever official updates exist.
        buttonY += 70;
        if ((ZenmevelAsyncFile.OfficialUpdates.Count > 0 || ZenmevelAsyncFile.BetaUpdates.Count > 0) && ZenmevelAsyncFile.DownloadedUpdates.Count == 0) {
            GameImage updateImage = ZenmevelAsyncFile.OfficialUpdates.Count > 0 ? imgButtonVersionOfficial : imgButtonVersionBeta;

            this.Helper_AddNonSystemButton(R, buttonX, buttonY, 64, 17, 126, 32, updateImage, ColorMath.White, delegate(ZenmevelMouseInput input) {
                Game.Instance.ButtonImageToDrawTwice = updateImage;
                // The tooltip is built on every input, including hover. It lists the official
                // count and label, then the beta count and label, and leaves out either one when
                // its count is zero.
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("UpdatesExplanation") + "\n\n" + (ZenmevelAsyncFile.OfficialUpdates.Count > 0 ? ZenmevelAsyncFile.OfficialUpdates.Count + " " + Language.Official + "   " : "") + (ZenmevelAsyncFile.BetaUpdates.Count > 0 ? ZenmevelAsyncFile.BetaUpdates.Count + " " + Language.Beta : ""), TooltipLinePriorityType.Normal);
                if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                    return true;
                UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                return true;
            }, DrawLayer.GUI_ButtonsUnsorted);
        }

        
        if (Game.Instance.CurrentLocalPlayerProfile != null) {
            // The format arguments are played, won and lost counts, then the top score with
            // thousands separators. Three zeros and the last save name, or an empty string,
            // follow. The text is placed relative to the profile panel.
            R.DrawSpriteText(string.Format(Language.Current.GetValue("ProfileStats"), Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersPlayed.Count, Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersWon.Count, Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost.Count, Game.Instance.CurrentLocalPlayerProfile.TopScore.ToString("#,##0"), 0, 0, 0, MainMenu.Instance.lastSavegameExisted ? Game.Instance.GameSettings.LastSavegame : ""), curX + 32, curY + 48, 11, ColorMath.White, BitmapFontType.ZektonWhiteBoldForParagraphs, DrawIn.ScreenUnits, DrawLayer.GUI_ButtonsUnsorted);
        }
        // The quit button sits alone at a fixed offset from the screen bottom. The remaining
        // system buttons form a row 42 pixels lower, spaced 64 apart.
        int systemButtonX = -8;
        int systemButtonY = Game.Instance.ActualHeight - 260;
        this.Helper_AddNonSystemButton(R, systemButtonX, systemButtonY, 42, 20, 44, 30, Game.imgQuit, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgQuit;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            Game.Instance.ForceClose();
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        systemButtonX = 90;
        systemButtonY = Game.Instance.ActualHeight - 218;
        // The multiplayer button opens the row, one step left of settings.
        this.Helper_AddNonSystemButton(R, systemButtonX - 64, systemButtonY, 42, 20, 44, 30, Game.imgMultiplayer, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgMultiplayer;
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("MainMen_btnMultiPlayer"), TooltipLinePriorityType.Normal);
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            MultiplayerWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        this.Helper_AddNonSystemButton(R, systemButtonX, systemButtonY, 42, 20, 44, 30, Game.imgSettings, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgSettings;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        // Each later system button steps 64 to the right of the settings button.
        systemButtonX += 64;
        this.Helper_AddNonSystemButton(R, systemButtonX, systemButtonY, 42, 20, 44, 30, Game.imgAchievements, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgAchievements;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        systemButtonX += 64;
        this.Helper_AddNonSystemButton(R, systemButtonX, systemButtonY, 42, 20, 44, 30, Game.imgCredits, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCredits;
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;
            CreditsWindow.Instance.Show();
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        systemButtonX += 64;
        this.Helper_AddNonSystemButton(R, systemButtonX, systemButtonY, 42, 20, 44, 30, Game.imgChangelog, ColorMath.White, delegate(ZenmevelMouseInput input) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgChangelog;
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("MainMen_btnWhatsNew"), TooltipLinePriorityType.Normal);
            if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                return true;

            // Process.Start on a web address opens it with the system's default handler, outside
            // the game.
            System.Diagnostics.Process.Start(@"http://wiki.example/index.php?title=The_Last_Federation_Post-2.0_Release_Notes");
            return true;
        }, DrawLayer.GUI_ButtonsUnsorted);
        
    }
    #endregion
}
