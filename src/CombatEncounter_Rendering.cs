/*
 * Draws one frame of a combat encounter and updates the mouse-hover, tooltip and popup state tied
 * to it. Hit tests for ships, debris and shots run first and store the nearest hovered object on
 * Game.Instance. Drawing then happens in two passes: world objects under the zoom transform, and
 * screen-space overlays under the no-zoom transform. The overlays are the minimap, range displays,
 * the end-of-combat button, turn popups, capture beams and tooltips. State is shared with the rest
 * of the class through the dust scroll offsets, the cached salvo-preview targets and the
 * wasCombatOverLastFrame latch. The hover fields and the tooltip text read near the end are set
 * earlier in the same call.
 */
using System;
using UnityEngine;

public partial class CombatEncounter
{
    /// <summary>
    /// Runs once per frame. HasOpenWindowOrMouseIsOverWindow is only passed on to the per-object
    /// render calls, to RenderTextboxStuff and to nothing else here. R must stay valid for the
    /// whole call, because every draw and mouse-zone registration goes through it or through
    /// Game.Instance.
    /// </summary>
    public void RenderCombat(UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow)
    {
        // The four viewport-center limits are reset to 0 on every frame that goes through this
        // method.
        Game.Instance.MaxViewportCenterX = 0;
        Game.Instance.MinViewportCenterX = 0;
        Game.Instance.MaxViewportCenterY = 0;
        Game.Instance.MinViewportCenterY = 0;

        //See if we have a new hover for our ship, etc
        ZenmevelRectangle bound = Game.Instance.ViewportRectangle;
        bound.X -= 150;
        bound.Width += 300;

        bound.Y -= 150;
        bound.Height += 300;



        //actually, do ship always, and debris/shots only when the sim is not playing out or the pause-time display is up
        if (Game.Instance.Zoom < Game.MaxZoom)
            Game.Instance.zoom = Game.MaxZoom;
        // Hover hit tests run only when the mouse isn't blocked by GUI. Game.Instance.zoom has
        // just been raised to at least Game.MaxZoom, so the Zoom values read below are never under
        // that floor.
        if (Game.Instance.GetIsMouseBlocked() == false)
        {
            // Picks the ship closest to the mouse cursor among those whose mouse radius contains
            // it. Ships that never render or are fully hidden and disabled can't be hovered.
            DoForShips(delegate(Ship ship)
            {
                if (ship.Design.TypeData.NeverRenders || ship.IsCompletelyHiddenAndDisabled)
                    return;
                // Widens the hit radius when zoomed out. At Zoom 0.5 the factor is 1 + 0.5 = 1.5,
                // so a CollisionRadiusMouse of 40 becomes a 60-unit radius. At Zoom 1 or more the
                // radius stays unscaled.
                float zoomBumpFactor = 1f;
                if (Game.Instance.Zoom < 1f)
                    zoomBumpFactor = zoomBumpFactor + (1f - Game.Instance.Zoom) * 1.00f;
                int radius = Mathf.RoundToInt((float)ship.Design.TypeData.CollisionRadiusMouse * zoomBumpFactor);
                // The radius is passed to the approximate distance routine as well as used for the
                // cutoff. The same radius is reused when measuring the current hovered ship, so
                // both distances are computed the same way.
                int distance = Mat.ApproxDistanceBetweenPointsFast(ship.WorldLocation, ZenmevelMouseInput.Instance.WorldPoint.ToVector2(), radius);
                if (distance > radius)
                    return;
                // A candidate replaces the ship already stored only if it is strictly closer. On a
                // tie the earlier ship stays, so the result depends on DoForShips order.
                if (Game.Instance.ShipBeingHoveredOver != null && distance >= Mat.ApproxDistanceBetweenPointsFast(Game.Instance.ShipBeingHoveredOver.WorldLocation, ZenmevelMouseInput.Instance.WorldPoint.ToVector2(), radius))
                    return;
                Game.Instance.ShipBeingHoveredOver = ship;
            });
            // Debris and shots can be hovered only while the simulation is paused, or once the
            // turn's action display time has run out. While a turn is playing out, only ships
            // react to the mouse.
            if (World.Instance.IsSimulationPaused || TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0f)
            {


                // Uses the same nearest-wins rule as ships, but with the debris type's plain
                // Radius and an exact GetDistanceTo rather than the approximate routine. No zoom
                // widening is applied.
                DoForDebris(delegate(Debris debris)
                {
                   int radius = debris.TypeData.Radius;
                   int distance = debris.WorldLocation.GetDistanceTo(ZenmevelMouseInput.Instance.WorldPoint.ToVector2(), false);
                   if (distance > radius)
                       return;
                   if (Game.Instance.DebrisBeingHoveredOver != null && distance >= Game.Instance.DebrisBeingHoveredOver.WorldLocation.GetDistanceTo(ZenmevelMouseInput.Instance.WorldPoint.ToVector2(), false))
                       return;
                   Game.Instance.DebrisBeingHoveredOver = debris;
                });

                // Loops over the live Shots list by index and applies the same strictly-closer
                // rule to each shot's CollisionRadius. A later shot at equal distance doesn't take
                // the hover.
                for (int i = 0; i < Shots.Count; i++)
                {
                    Shot shot = Shots[i];
                    int radius = shot.TypeData.CollisionRadius;
                    int distance = shot.WorldLocation.GetDistanceTo(ZenmevelMouseInput.Instance.WorldPoint.ToVector2(), false);
                    if (distance > radius)
                        continue;
                    if (Game.Instance.ShotBeingHoveredOver != null && distance >= Game.Instance.ShotBeingHoveredOver.WorldLocation.GetDistanceTo(ZenmevelMouseInput.Instance.WorldPoint.ToVector2(), false))
                        continue;
                    Game.Instance.ShotBeingHoveredOver = shot;
                }
            }
        }

        int x;
        Color backgroundColor;
        if (BackgroundImage != null)
        {
            Game.BackgroundAlpha = 1f;

            // Turns the brightness setting into a grey tint. A setting of 0.5 gives x =
            // RoundToInt(127.5) = 128, which RGB(128,128,128) uses to dim the image. A setting of
            // 1 gives full white, so the image is drawn unchanged.
            x = Mathf.RoundToInt((float)(255f * Game.Instance.GameSettings.CombatBackgroundBrightness));
            backgroundColor = ColorMath.FromRGB(x, x, x);

            //use this to draw the background, at the proper size
            Game.Instance.DrawSingleWholeScreenBackgroundImage(R, BackgroundImage, backgroundColor, DrawLayer.Combat_Background);
        }
        // The dust overlay is drawn only when a player ship exists. Its alpha and scroll offsets
        // are fields, so they carry over from frame to frame.
        float dustSpeedFactor;
        if (PlayerShip != null)
        {
            // With no actual movement on the last step, the dust fades out at 2 alpha per unit of
            // GameDeltaTime. Going from 1 to 0 therefore takes accumulated delta of 0.5. The clamp
            // keeps alpha from going negative.
            if (PlayerShip.LastActualDX == 0 && PlayerShip.LastActualDY == 0)
            {
                if (this.blowingDust_Alpha > 0)
                {
                    this.blowingDust_Alpha -= Game.Instance.GameDeltaTime * 2f;
                    if (this.blowingDust_Alpha < 0f)
                        this.blowingDust_Alpha = 0f;
                }
            }
            else
            {
                // While moving, the dust fades in at the same rate, clamped at 1. The scroll
                // offsets advance only when the simulation isn't paused, so paused dust stays
                // visible but still.
                if (this.blowingDust_Alpha < 1f)
                {
                    this.blowingDust_Alpha += Game.Instance.GameDeltaTime * 2f;
                    if (this.blowingDust_Alpha > 1f)
                        this.blowingDust_Alpha = 1f;
                }
                if (World.Instance.IsSimulationPaused == false)
                {
                    // Eases the player's speed setting toward 1 so the dust doesn't scale fully
                    // with it. At 0.5 the factor is 1 - (1 - 0.5) / 4 = 0.875. At 3 it is 1 + (3 -
                    // 1) / 5 = 1.4. At exactly 1 it stays 1.
                    dustSpeedFactor = World.Instance.SimulationSpeedSetByPlayer;
                    if (dustSpeedFactor < 1)
                    {
                        dustSpeedFactor = 1 - dustSpeedFactor;
                        dustSpeedFactor /= 4;
                        dustSpeedFactor = 1f - dustSpeedFactor;
                    }
                    else if (dustSpeedFactor > 1)
                    {

                        dustSpeedFactor--;
                        dustSpeedFactor /= 5;
                        dustSpeedFactor++;
                    }


                    // The slow layer scrolls opposite to the ship's motion. The loops wrap each
                    // offset into [0, 1024). For example, an offset of 10 minus a DX of 20 gives
                    // -10, which wraps to 1014.
                    this.blowingDust_SlowUVX -= PlayerShip.LastActualDX * dustSpeedFactor;
                    this.blowingDust_SlowUVY -= PlayerShip.LastActualDY * dustSpeedFactor;
                    while (this.blowingDust_SlowUVX < 0)
                        this.blowingDust_SlowUVX += 1024;
                    while (this.blowingDust_SlowUVY < 0)
                        this.blowingDust_SlowUVY += 1024;
                    while (this.blowingDust_SlowUVX >= 1024)
                        this.blowingDust_SlowUVX -= 1024;
                    while (this.blowingDust_SlowUVY >= 1024)
                        this.blowingDust_SlowUVY -= 1024;



                    // The fast layer moves three times as far per step as the slow one, which
                    // gives a parallax effect. It wraps into the same [0, 1024) range.
                    this.blowingDust_FastUVX -= PlayerShip.LastActualDX * dustSpeedFactor * 3f;
                    this.blowingDust_FastUVY -= PlayerShip.LastActualDY * dustSpeedFactor * 3f;
                    while (this.blowingDust_FastUVX < 0)
                        this.blowingDust_FastUVX += 1024;
                    while (this.blowingDust_FastUVY < 0)
                        this.blowingDust_FastUVY += 1024;
                    while (this.blowingDust_FastUVX >= 1024)
                        this.blowingDust_FastUVX -= 1024;
                    while (this.blowingDust_FastUVY >= 1024)
                        this.blowingDust_FastUVY -= 1024;
                }
            }

            // Both dust layers cover the whole screen from the upper-left corner, using
            // ExtendedTiled UVs, the current offsets and a shared alpha. Nothing is drawn once the
            // alpha has reached 0.
            if (this.blowingDust_Alpha > 0)
            {
                R.DrawImage(Game.imgBlowingDustSlow, 0, 0, ColorMath.FromAlphaAndColor(ColorMath.White, this.blowingDust_Alpha), ShaderType.Normal, 0, 0, false, false, this.blowingDust_SlowUVX, this.blowingDust_SlowUVY, Game.Instance.ActualWidth, Game.Instance.ActualHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.Combat_SpaceGridBySeries);
                R.DrawImage(Game.imgBlowingDustFast, 0, 0, ColorMath.FromAlphaAndColor(ColorMath.White, this.blowingDust_Alpha), ShaderType.Normal, 0, 0, false, false, this.blowingDust_FastUVX, this.blowingDust_FastUVY, Game.Instance.ActualWidth, Game.Instance.ActualHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.Combat_SpaceGridBySeries);
            }
        }








        //apply our zoom, for our combat rendering
        Game.Instance.ApplyZoomTransform();
        //render the debris
        DoForDebris(delegate(Debris debris)
        {
            // World objects are drawn after ApplyZoomTransform, so they follow the camera zoom.
            // Debris is submitted first, then ships, then shots. Each call passes the window flag
            // through.
            debris.RenderDebris(R, HasOpenWindowOrMouseIsOverWindow);
        });
        //render the ship
        DoForShips(delegate(Ship ship)
        {
            ship.RenderShip(R, HasOpenWindowOrMouseIsOverWindow);
        });
        // Draws the player ship's corner GUI between the ships and the shots. This call uses
        // PlayerShip without the null check that the dust block applies.
        this.PlayerShip.Helper_NonStaticRenderCombatTopCornerGUI(R, false, 0);

        //render the shots
        for (int i = 0; i < Shots.Count; i++)
        {
            // Entries in Shots are null-checked before rendering, unlike in the hover loop and the
            // debug loop.
            Shot shot = Shots[i];
            if (shot != null)
                shot.RenderShot(R, HasOpenWindowOrMouseIsOverWindow);
        }



        //draw the box-select box, if it exists
        if (Game.Instance.BoxSelectFirstPoint != ZenmevelPoint.ZeroZeroPoint)
        {
            // The selection box is drawn whenever BoxSelectFirstPoint differs from (0,0), so (0,0)
            // is the "no box" marker. Both corners are converted to cursor space. Render scaling
            // is switched off for this one rectangle and then restored to its earlier value, so
            // later draws keep their setting.
            bool oldUseRenderScale = R.UseRenderScale;
            R.UseRenderScale = false;
            ZenmevelRectangle bat = ZenmevelRectangle.GetSmallestRectangleEncapsulatingPoints(
                Game.Instance.PointToCursor(Game.Instance.BoxSelectFirstPoint),
                Game.Instance.PointToCursor(ZenmevelMouseInput.Instance.WorldPoint));
            R.DrawRect(ZenmevelRectangle.UnityRect_FromZenmevelRectangle(bat), ZenmevelLineType.Basic, 1f, ColorMath.LightGreen, DrawIn.ScreenUnits, DrawLayer.Combat_OffscreenArrows);
            R.UseRenderScale = oldUseRenderScale;
        }


        // Set to true once something claims the tooltip this frame. The minimap button callbacks
        // capture this local variable, so any of them that runs before the tooltip checks below
        // gives that button priority over ship, shot and debris hover.
        bool didSetTooltipHover = false;

        // Everything from here on is drawn in screen space without zoom. The whole overlay block,
        // including the minimap, HUD, popups and tooltips, is skipped when the main game interface
        // is disabled.
        Game.Instance.ApplyNoZoomTransform();

        if (Game.Instance.GetIsMainGameInterfaceDisabled() == false)
        {
            int minimapWorldHalfWidth;
            int minimapWorldHalfHeight;


            GameImage minimapBackgroundImage = null;
            GameImage minimapBorderImage = null;
            int minimaplength = 0;
            int minimapheight = 0;
            int toolbarX = 0;
            int toolbarY = 0;
            int enlargeidleX = 0;
            int enlargeidleY = 0;

            // Each minimap size chooses its art, visible size in pixels and the offsets for the
            // toolbar and the enlarge button column. Small is 164x100, Medium 274x166 and Large
            // 400x242. minimapBackgroundImage is dereferenced right after this switch.
            switch (Game.Instance.GameSettings.MinimapSize)
            {
                case MinimapSize.Small:
                    minimapBackgroundImage = Game.imgMinimap_Small;
                    minimapBorderImage = Game.imgMinimapBorder_Small;
                    minimaplength = 164;
                    minimapheight = 100;
                    toolbarX = -15;
                    toolbarY = 32;
                    enlargeidleX = -23;
                    enlargeidleY = 37;
                    break;
                case MinimapSize.Medium:
                    minimapBackgroundImage = Game.imgMinimap_Middle;
                    minimapBorderImage = Game.imgMinimapBorder_Middle;
                    minimaplength = 274;
                    minimapheight = 166;
                    toolbarX = -14;
                    toolbarY = 27;
                    enlargeidleX = -24;
                    enlargeidleY = 31;
                    break;
                case MinimapSize.Large:
                    minimapBackgroundImage = Game.imgMinimap_Large;
                    minimapBorderImage = Game.imgMinimapBorder_Large;
                    minimaplength = 400;
                    minimapheight = 242;
                    toolbarX = -13;
                    toolbarY = 24;
                    enlargeidleX = -21;
                    enlargeidleY = 30;
                    break;
            }
            GameImage minimapModeFrameImage = null;
            // The mode-toggle button shows the art for the current mode: side colours in Normal,
            // race colours in ColorByTeams.
            switch (Game.Instance.GameSettings.MinimapMode)
            {
                case MinimapMode.Normal:
                    minimapModeFrameImage = Game.imgMinimapViewBySideColor;
                    break;
                case MinimapMode.ColorByTeams:
                    minimapModeFrameImage = Game.imgMinimapViewByRaceColor;
                    break;
            }


            // The border sprite is right-aligned on screen. It sits just below the messages window
            // while that window is drawn next GUI frame, and at the top edge otherwise. The
            // background and the visible map area are shifted by the toolbar offsets from that
            // anchor.
            int minimapBX = Game.Instance.ActualWidth - minimapBackgroundImage.SpriteWidth;
            int minimapBY = (MessagesWindow.Instance.ShouldBeDrawnNextGUIFrame) ? Mathf.RoundToInt(MessagesWindow.Instance.Bounds.yMax + 10f) : 0;
            int minimapTX = minimapBX + toolbarX;
            int minimapVisualX = Game.Instance.ActualWidth - minimaplength + toolbarX;

            int minimapTY = minimapBY + toolbarY;
            int minimapVisualY = minimapTY;

            R.DrawImage(minimapBackgroundImage, minimapTX, minimapTY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_MinimapUnderlayUnsorted);
            R.DrawImage(minimapBorderImage, minimapBX, minimapBY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_MinimapOverlayUnsorted);
            // Stores where the minimap appeared this frame and blocks mouse input over that
            // rectangle for this frame only, so clicks there don't reach the combat view.
            Game.Instance.BoundOfLastMinimapDraw.X = minimapVisualX;
            Game.Instance.BoundOfLastMinimapDraw.Y = minimapVisualY;
            Game.Instance.BoundOfLastMinimapDraw.Width = minimaplength;
            Game.Instance.BoundOfLastMinimapDraw.Height = minimapheight;
            Game.Instance.AddMouseBlockingZone_ThisFrameOnly(Game.Instance.BoundOfLastMinimapDraw);

            // The three buttons stack down from enlargeY, left of the minimap: enlarge, then
            // shrink, then mode toggle. Each step moves down by the height of the sprite above it.
            int enlargeX = Game.Instance.ActualWidth - minimaplength - Game.imgMinimapEnlarge.SpriteWidth + enlargeidleX;
            int enlargeY = minimapBY + enlargeidleY;
            Game.Instance.AddMouseZone_ThisFrameOnly(enlargeX, enlargeY, Game.imgMinimapEnlarge, DrawLayer.Combat_MinimapOverlayUnsorted, delegate(ZenmevelMouseInput a)
            {
                // A first unhandled left press steps the size up, Small to Medium to Large, and
                // saves settings. At Large the size stays the same but settings are still saved.
                // Any other event over the zone sets the tooltip instead. The callback always
                // returns true.
                if (ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent)
                {
                    switch (Game.Instance.GameSettings.MinimapSize)
                    {
                        case MinimapSize.Small:
                            Game.Instance.GameSettings.MinimapSize = MinimapSize.Medium;
                            break;
                        case MinimapSize.Medium:
                            Game.Instance.GameSettings.MinimapSize = MinimapSize.Large;
                            break;
                    }
                    Game.Instance.GameSettings.SaveToDisk();
                }
                else
                {
                    didSetTooltipHover = true;
                    Game.Instance.GUIStringHeaderToDrawForTooltip = "";
                    Game.Instance.GUIStringToDrawForTooltip = Language.Current.GetValue("MinimapButtonTooltip_Enlarge");
                }

                return true;
            });
            enlargeY += Game.imgMinimapEnlarge.SpriteHeight;
            Game.Instance.AddMouseZone_ThisFrameOnly(enlargeX, enlargeY, Game.imgMinimapShrink, DrawLayer.Combat_MinimapOverlayUnsorted, delegate(ZenmevelMouseInput a)
            {
                // Does the reverse of the enlarge button: Large goes to Medium and Medium to
                // Small. Small stays Small, and settings are saved after every press.
                if (ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent)
                {
                    switch (Game.Instance.GameSettings.MinimapSize)
                    {
                        case MinimapSize.Large:
                            Game.Instance.GameSettings.MinimapSize = MinimapSize.Medium;
                            break;
                        case MinimapSize.Medium:
                            Game.Instance.GameSettings.MinimapSize = MinimapSize.Small;
                            break;
                    }
                    Game.Instance.GameSettings.SaveToDisk();
                }
                else
                {
                    didSetTooltipHover = true;
                    Game.Instance.GUIStringHeaderToDrawForTooltip = "";
                    Game.Instance.GUIStringToDrawForTooltip = Language.Current.GetValue("MinimapButtonTooltip_Shrink");
                }

                return true;
            });
            enlargeY += Game.imgMinimapShrink.SpriteHeight;
            Game.Instance.AddMouseZone_ThisFrameOnly(enlargeX, enlargeY, minimapModeFrameImage, DrawLayer.Combat_MinimapOverlayUnsorted, delegate(ZenmevelMouseInput a)
            {
                // A press flips between Normal and ColorByTeams and saves. Hovering sets the
                // toggle tooltip and marks it as claimed.
                if (ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent)
                {
                    switch (Game.Instance.GameSettings.MinimapMode)
                    {
                        case MinimapMode.Normal:
                            Game.Instance.GameSettings.MinimapMode = MinimapMode.ColorByTeams;
                            break;
                        case MinimapMode.ColorByTeams:
                            Game.Instance.GameSettings.MinimapMode = MinimapMode.Normal;
                            break;
                    }
                    Game.Instance.GameSettings.SaveToDisk();
                }
                else
                {
                    didSetTooltipHover = true;
                    Game.Instance.GUIStringHeaderToDrawForTooltip = "";
                    Game.Instance.GUIStringToDrawForTooltip = Language.Current.GetValue("MinimapButtonTooltip_ToggleOverlay");
                }

                return true;
            });


            // The minimap is centred on the viewport centre. Its world extent is worked out below
            // so that every relevant flock fits, and then the camera's viewport is drawn as a box
            // inside it.
            int minimapScreenHalfWidth = minimaplength / 2;
            int minimapScreenHalfHeight = minimapheight / 2;
            int viewBoxHalfWidth, viewBoxHalfHeight;
            float viewBoxWidthScale, viewBoxHeightScale;
            int minimapWorldWidth, minimapWorldHeight;
            {
                // Starts from the current viewport rectangle, so the minimap always covers at
                // least the visible area.
                ZenmevelRectangle boundsOfAllBlips;
                boundsOfAllBlips.X = Game.Instance.ViewportCenterX - (Game.Instance.ViewportWidth / 2);
                boundsOfAllBlips.Y = Game.Instance.ViewportCenterY - (Game.Instance.ViewportHeight / 2);
                boundsOfAllBlips.Width = Game.Instance.ViewportWidth;
                boundsOfAllBlips.Height = Game.Instance.ViewportHeight;
                DoForFlocks(delegate(Flock flock)
                {
                    Ship flagship = flock.GetLeadShip();
                    if (flagship == null)
                        return;

                    ZenmevelRectangle encompassingFlockBounds;


                    // In scenarios other than destroy-all-enemies, only important flocks widen the
                    // bounds. Those are flocks whose lead ship is a civilian goodie, a guard
                    // target, an outpost, marked to draw an X, or a flagship type. In destroy-all
                    // scenarios every flock with a lead ship counts.
                    if (!Scenario.GetData().GetIsDestroyAllEnemiesScenario())
                    {
                        bool isImportantFlock = false;
                        if (!(!flagship.Design.TypeData.IsCivilianGoodie && !flagship.AIGuardTarget && !flagship.Design.TypeData.IsOutpostCategory) || flagship.Design.TypeData.DrawsXOnMinimap)
                            isImportantFlock = true;
                        else if (flagship.Design.TypeData.IsFlagshipType)
                            isImportantFlock = true;

                        if (!isImportantFlock)
                            return;
                    }

                    // Each counted flock adds a 2000x2000 square centred on its lead ship. For
                    // example, a lead ship at (5000, 0) extends the bounds out to x = 6000.
                    encompassingFlockBounds.X = flagship.WorldLocation.ToZenmevelPoint().X - 1000;
                    encompassingFlockBounds.Y = flagship.WorldLocation.ToZenmevelPoint().Y - 1000;
                    encompassingFlockBounds.Width = 2000;
                    encompassingFlockBounds.Height = 2000;

                    boundsOfAllBlips = boundsOfAllBlips.ExtendHorizontallyToCoverAreaOf(encompassingFlockBounds);
                    boundsOfAllBlips = boundsOfAllBlips.ExtendVerticallyToCoverAreaOf(encompassingFlockBounds);
                });

                // distanceRight is the reach from the viewport centre to the left edge of the
                // bounds, and distanceLeft the reach to the right edge. The same applies
                // vertically. Only the larger side of each pair is used, which keeps the map
                // symmetric about the centre.
                float distanceRight = Game.Instance.ViewportCenterX - boundsOfAllBlips.Left;
                float distanceLeft = boundsOfAllBlips.Right - Game.Instance.ViewportCenterX;
                float distanceBottom = Game.Instance.ViewportCenterY - boundsOfAllBlips.Top;
                float distanceTop = boundsOfAllBlips.Bottom - Game.Instance.ViewportCenterY;
                //take the bigger of each of those pairs, then take the bigger width out of those, 
                //and use that relationship as the relationship we draw jazz to
                float distanceX = distanceRight > distanceLeft ? distanceRight : distanceLeft;
                float distanceY = distanceBottom > distanceTop ? distanceBottom : distanceTop;
                // Forces a 3:2 world aspect by growing the smaller axis. With X = 3000 and Y =
                // 1500, the X equivalent of Y is 2250 and the Y equivalent of X is 2000. X stays
                // 3000 and Y becomes 2000, so the world area is 6000x4000.
                float distanceYEquivalentOfX = distanceX * (2f / 3f);
                float distanceXEquivalentOfY = distanceY * 1.5f;
                if (distanceX < distanceXEquivalentOfY)
                    distanceX = distanceXEquivalentOfY;
                if (distanceY < distanceYEquivalentOfX)
                    distanceY = distanceYEquivalentOfX;
                //Now, distanceX and distanceY should be usable width and height to draw of the whole thing for the minimap!
                minimapWorldWidth = Mathf.RoundToInt(distanceX * 2);
                minimapWorldHeight = Mathf.RoundToInt(distanceY * 2);
                minimapWorldHalfWidth = minimapWorldWidth / 2;
                minimapWorldHalfHeight = minimapWorldHeight / 2;
                // The viewport box is scaled by the viewport-to-world ratio. Take a 1920-wide
                // viewport and a 6000-wide world: the scale is 0.32, so on the Small map (half
                // width 82) the box is RoundToInt(26.24) = 26 pixels on each side of centre.
                viewBoxWidthScale = (float)Game.Instance.ViewportWidth / (float)minimapWorldWidth;
                viewBoxHalfWidth = Mathf.RoundToInt(minimapScreenHalfWidth * viewBoxWidthScale);
                viewBoxHeightScale = (float)Game.Instance.ViewportHeight / (float)minimapWorldHeight;
                viewBoxHalfHeight = Mathf.RoundToInt(minimapScreenHalfHeight * viewBoxHeightScale);
                UnityEngine.Rect box = ZenmevelRectangle.UnityRect_Empty;
                box.x = minimapVisualX + minimapScreenHalfWidth - viewBoxHalfWidth;
                box.y = minimapVisualY + minimapScreenHalfHeight - viewBoxHalfHeight;
                box.width = viewBoxHalfWidth * 2;
                box.height = viewBoxHalfHeight * 2;
                R.DrawRect(box, ZenmevelLineType.Basic, 0.5f, ColorMath.MinimapBox, DrawIn.ScreenUnits, DrawLayer.Combat_MinimapUnderlayUnsorted);

            }
            // Draws one blip per flock at its lead ship's position. Flocks without a lead ship are
            // skipped.
            DoForFlocks(delegate(Flock flock)
            {
                Ship flagship = flock.GetLeadShip();
                if (flagship == null)
                    return;

                GameImage image = null;
                DrawLayer layer = DrawLayer.Combat_MinimapBlipsSmallBySeries;
                // Important flocks get the outpost or civilian blip on the key-stuff layer.
                // Flagship types get the flagship blip and layer. Other flocks get the normal blip
                // only when TurretWithSeedingFrequency is 0 or less. Otherwise image stays null
                // and no blip is drawn.
                if (!(!flagship.Design.TypeData.IsCivilianGoodie && !flagship.AIGuardTarget && !flagship.Design.TypeData.IsOutpostCategory) || flagship.Design.TypeData.DrawsXOnMinimap)
                {
                    image = Game.imgOutpostOrCivilianGoodieBlip;
                    layer = DrawLayer.Combat_MinimapBlipsKeyStuffBySeries;
                }
                else
                {
                    if (flagship.Design.TypeData.IsFlagshipType)
                    {
                        image = Game.imgFlagshipFlockBlip;
                        layer = DrawLayer.Combat_MinimapBlipsFlagshipBySeries;
                    }
                    else if (flagship.Design.TypeData.TurretWithSeedingFrequency <= 0)
                        image = Game.imgNormalFlockBlip;
                }
                if (image == null)
                    return;

                // Blips outside the computed world half extents are dropped. The offset from the
                // viewport centre is then mapped linearly onto the minimap. An X offset of 1500
                // with a half width of 3000 is 0.5, which puts the blip 41 pixels right of centre
                // on the Small map.
                int relativeTo0X = Mathf.RoundToInt(flagship.WorldLocation.x - Game.Instance.ViewportCenterX);
                if (Math.Abs(relativeTo0X) > minimapWorldHalfWidth)
                    return;
                int relativeTo0Y = Mathf.RoundToInt(flagship.WorldLocation.y - Game.Instance.ViewportCenterY);
                if (Math.Abs(relativeTo0Y) > minimapWorldHalfHeight)
                    return;

                float percentageX = (float)relativeTo0X / (float)minimapWorldHalfWidth;
                int finalX = minimapVisualX + minimapScreenHalfWidth + Mathf.RoundToInt(percentageX * minimapScreenHalfWidth);

                float percentageY = (float)relativeTo0Y / (float)minimapWorldHalfHeight;
                int finalY = minimapVisualY + minimapScreenHalfHeight + Mathf.RoundToInt(percentageY * minimapScreenHalfHeight);

                bool useHSV = false;
                // In Normal mode the lead ship's own hue settings are used. In ColorByTeams the
                // HSV shader is always on: the player's side gets a 0.35 hue shift, hostile sides
                // use the Boarine race hue and all other sides use the Andor race hue.
                switch (Game.Instance.GameSettings.MinimapMode)
                {
                    case MinimapMode.Normal:
                        flagship.SetHueVariables(true);
                        R.NextHueShift = flagship.nextHueShift;
                        useHSV = flagship.useHSV;
                        break;
                    case MinimapMode.ColorByTeams:
                        useHSV = true;
                        if (flock.Side.SideType == CombatSideType.Player)
                            R.NextHueShift = 0.35f;
                        else if (flock.Side.GetIsHostileTowardsPlayer())
                            R.NextHueShift = RaceType.Boarine.GetData().GetShipHueShift_ForCombatContext();
                        else
                            R.NextHueShift = RaceType.Andor.GetData().GetShipHueShift_ForCombatContext();
                        break;
                }


                // Only flagship blips turn with the ship. Their angle is the ship's heading in
                // degrees plus 90. All other blips are drawn unrotated and centred on the point.
                float angle = layer == DrawLayer.Combat_MinimapBlipsFlagshipBySeries ? (float)Mat.SafeAngleAddDegrees(90, (double)Mat.RadiansToDegrees((float)flagship.CurrentAngleRadians)) : 0;
                R.DrawImage(image, finalX, finalY, useHSV ? ShaderType.HSV : ShaderType.Normal, angle, 0, DrawFrom.CenterScreen, layer);
            });

            Game.Instance.RenderCombatObjectivesHeaderBar(R);

            // Another ship under the cursor always shows its attack range. The player's own ship
            // shows its range while hovered only when the show-ranges bind is active, and that
            // bind also draws ranges for every ship.
            if (Game.Instance.ShipBeingHoveredOver != null && Game.Instance.ShipBeingHoveredOver != PlayerShip)
                Game.Instance.ShipBeingHoveredOver.RenderAttackRange(R);
            if (Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowRanges_UKB1] != 0)
            {
                if (Game.Instance.ShipBeingHoveredOver != null && Game.Instance.ShipBeingHoveredOver == PlayerShip)
                    Game.Instance.ShipBeingHoveredOver.RenderAttackRange(R);
                DoForShips(delegate(Ship ship)
                {
                    ship.RenderAttackRange(R);
                });
            }

            if (Game.Instance.SystemBeingHoveredOver != null)
            {
                // Hovering a ship system shows its range. Some weapon systems also get a target
                // preview during planning. These are weapons that aren't the direct-fire flagship
                // ability and have a positive RangeToLiveMultiplier, and the preview appears only
                // while a player ship exists and the turn display time has run out.
                Game.Instance.SystemBeingHoveredOver.RenderAttackRange(R, null, true);

                if (PlayerShip != null && Game.Instance.SystemBeingHoveredOver.TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.DirectFireWeapon && Game.Instance.SystemBeingHoveredOver.TypeData.Category == ShipSystemCategory.Weapon && Game.Instance.SystemBeingHoveredOver.TypeData.RangeToLiveMultiplier > 0f && this.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0f)
                {
                    // Target preview results are cached by system type and turn. ActuallyFireSalvo
                    // is called again only when the hovered type or the current turn changes. On
                    // other frames the stored target list is redrawn as laser beams from the
                    // player ship.
                    if (NonSimLastHighlightedSystem != Game.Instance.SystemBeingHoveredOver.TypeData.Type || NonSimLastHighlightedSystemTurn != this.CurrentTurn)
                    {
                        NonSimLastHighlightedSystemTargets.Clear();
                        Game.Instance.SystemBeingHoveredOver.ActuallyFireSalvo(true, NonSimLastHighlightedSystemTargets);
                        NonSimLastHighlightedSystem = Game.Instance.SystemBeingHoveredOver.TypeData.Type;
                        NonSimLastHighlightedSystemTurn = CurrentTurn;
                    }
                    for (int i = 0; i < NonSimLastHighlightedSystemTargets.Count; i++)
                    {
                        Ship ship = NonSimLastHighlightedSystemTargets[i];
                        Shot.DrawBeam(R, PlayerShip.WorldLocation, ship.WorldLocation, ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, ColorMath.White, ShotType.Laser, 1f, ShotType.Laser.GetData().AnimatorToCopy_Friend.Image, DrawLayer.Combat_AttackRangesBySeries);
                    }
                }
            }

            // Debug collision ranges are drawn for every ship and every shot. This loop doesn't
            // null-check shots.
            if (Game.Instance.DebugRanges)
            {
                DoForShips(delegate(Ship ship)
                {
                    ship.DebugRenderCollisionRanges(R);
                });
                for (int i = 0; i < this.Shots.Count; i++)
                    this.Shots[i].DebugRenderCollisionRanges(R);
            }
            Game.Instance.RenderCombatHUD(R);


            bool renderedPopup = false;
            // Combat counts as over once the conclusion is anything but NotConcluded. The latch
            // field makes the first-frame block below run only once per encounter.
            bool combatOver = this.GetCombatConclusion() != ContractConclusionType.NotConcluded;
            if (combatOver)
            {
                if (!wasCombatOverLastFrame)
                {
                    wasCombatOverLastFrame = true;
                    // In ironman games, EndCombat is queued automatically on the first concluded
                    // frame. RelatedBool is true when the current turn is 1 or earlier, the same
                    // value the button below sends.
                    if (World.Instance.IsIronman)
                    {
                        QueuedAbilityUse endCombat = QueuedAbilityUse.Create(AbilityType.EndCombat);
                        endCombat.RelatedBool = this.CurrentTurn <= 1;
                        Game.Instance.QueueAbilityUse(endCombat);
                    }
                }
                renderedPopup = true;
                // The end-combat button sits at x 650 and ActualHeight - 225. A first unhandled
                // left press in its zone queues EndCombat. The caption key is built from the
                // conclusion's enum name appended to "Popup_End_".
                int endCombatX = 650;
                int endCombatY = Game.Instance.ActualHeight + 120 - 320 - 25;
                GameImage image = Game.imgEndCombat;
                Game.Instance.Helper_AddNonSystemButton(R, endCombatX, endCombatY, 48, 36, 175, 60, image, Game.Instance.FadeInAndOutDiffuse.CurrentColor, delegate(ZenmevelMouseInput input)
                {
                    if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent == false)
                        return true;
                    QueuedAbilityUse endCombat = QueuedAbilityUse.Create(AbilityType.EndCombat);
                    endCombat.RelatedBool = this.CurrentTurn <= 1;
                    Game.Instance.QueueAbilityUse(endCombat);
                    return true;
                }, DrawLayer.Combat_ShipSystemButtons);
                R.DrawSpriteTextAutosized(Language.Current.GetValue("Popup_End_" + this.GetCombatConclusion()), endCombatX + 207 - 66, endCombatY + 76 + 20, 10000, 0, 0, AnchorLocation.Center, Game.Instance.FadeInAndOutDiffuse.CurrentColor, BitmapFontType.UnispaceGlow, 13f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false, null, SpriteText.Alignment_Type.Center, DrawLayer.Combat_CentralPopups);
            }
            else
            {
                if (!renderedPopup)
                {
                    // On Misery difficulty both the power-management and special-abilities
                    // mechanics are forced on immediately. On any other difficulty, power
                    // management is forced on from turn 12.
                    switch (World.Instance.DifficultyCombat.Difficulty)
                    {
                        case CombatDifficultyType.Misery:
                            GameMechanicType.FlagshipPowerManagement.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                            GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                            break;
                        default:
                            if (this.CurrentTurn >= 12)
                                GameMechanicType.FlagshipPowerManagement.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
                            break;
                    }
                    // Explanations are shown at most once each. Which one appears depends on
                    // whether movement is set, on the scenario type, on ability-disabled missions,
                    // and on whether the player faces both hostile and non-hostile flocks.
                    if (this.NextTurn_HasSetMovement)
                        ExplanationType.CombatFirstTimeAttackMode.GetData().ShowIfNoHasAlreadyBeenShown();
                    else
                        ExplanationType.WelcomeToCombat.GetData().ShowIfNoHasAlreadyBeenShown();
                    switch (Scenario.GetData().Type)
                    {
                        case ScenarioType.FirstEncounter:
                            if (this.CurrentTurn >= 6)
                                ExplanationType.CombatFirstCombatObjectives.GetData().ShowIfNoHasAlreadyBeenShown();
                            break;
                        case ScenarioType.DeliverSpacefaringTech:
                        case ScenarioType.Quest_DeliverTechnicalDocuments:
                            ExplanationType.FirstTimeToDeliverTechnicalDocuments.GetData().ShowIfNoHasAlreadyBeenShown();
                            break;
                        case ScenarioType.ExposedConflict:
                        case ScenarioType.ConflictInterventionEmptySpace:
                        case ScenarioType.ConflictInterventionHighOrbit:
                        case ScenarioType.ConflictInterventionMiddleOrbit:
                        case ScenarioType.ConflictInterventionLowOrbit:
                        case ScenarioType.ConflictInterventionNearCivilianOutpost:
                        case ScenarioType.ConflictInterventionNearMilitaryOutpost:
                        case ScenarioType.PirateDefenseHighOrbit:
                        case ScenarioType.PirateDefenseMiddleOrbit:
                        case ScenarioType.PirateDefenseLowOrbit:
                        case ScenarioType.PirateDefenseNearCivilianOutpost:
                        case ScenarioType.AttackPlanetaryDefensiveArmadas:
                        case ScenarioType.AttackMilitaryOutpostDefensiveArmadas:
                        case ScenarioType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                            // Big-battle scenarios show their explanation only when the player
                            // faces at least 10 hostile flocks. The scenario types listed after
                            // this do nothing here.
                            if (this.PlayerShip.Side.CountFlocksThatAreHostileToMe(true) >= 10)
                                ExplanationType.FirstTimeInBigGeneralBattleAgainstManyFoes.GetData().ShowIfNoHasAlreadyBeenShown();
                            break;
                        case ScenarioType.AttackLocalSmugglers:
                            ExplanationType.FirstTimeInAttackLocalSmugglers.GetData().ShowIfNoHasAlreadyBeenShown();
                            break;
                        case ScenarioType.AttackLocalSpyProbes:
                            ExplanationType.FirstTimeInAttackLocalSpyProbes.GetData().ShowIfNoHasAlreadyBeenShown();
                            break;
                        case ScenarioType.RaidHydralTechnologyLab:
                        case ScenarioType.CaptureTechnology:
                        case ScenarioType.Quest_ScientistDefection:
                        case ScenarioType.SearchHydralHomeworldForTech:
                            ExplanationType.FirstTimeInACaptureStyleMission.GetData().ShowIfNoHasAlreadyBeenShown();
                            break;

                        case ScenarioType.FreighterConvoy:
                            break;
                        case ScenarioType.DestroyPirateBase:
                            break;
                        case ScenarioType.SmuggleInResistanceFighters:
                            break;
                        case ScenarioType.ExploringLowOrbitAlliedOrNeutralSpace:
                            break;
                        case ScenarioType.ExploringLowOrbitEnemy:
                            break;
                        case ScenarioType.HoldOffOverwhelmingAttack:
                            break;
                        case ScenarioType.AttackedByAFA:
                            break;
                        case ScenarioType.AttackedByAssassins:
                            break;
                        case ScenarioType.DuelingBurlustWarlord:
                            break;
                        case ScenarioType.ApproachingPirateBase:
                            break;
                        case ScenarioType.RaidPirateConvoy:
                            break;
                        case ScenarioType.CaptureCivilianOutpost:
                            break;
                        case ScenarioType.DestroyMilitaryOutpost:
                            break;
                        case ScenarioType.AttackCivilianOutpostDefensiveArmadas:
                            break;
                        case ScenarioType.AssistOrbitalBombardment:
                            break;
                        case ScenarioType.Quest_BringSomethingToRaceWhileBlockedByAnotherRace:
                            break;
                        case ScenarioType.Quest_FreighterDistressCall:
                            break;
                        case ScenarioType.Quest_AttackDetentionFacility:
                            break;
                        case ScenarioType.Quest_DestroyFlagshipsForBounty_EnemyAll:
                            break;
                        case ScenarioType.CleaningUpAFA:
                            break;
                    }
                    if (Scenario.GetData().DisablesSpecialAbilities && GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().GetIsEnabled())
                        ExplanationType.FirstTimeToDisabledAbilitiesMission.GetData().ShowIfNoHasAlreadyBeenShown();
                    if (PlayerShip.Side.CountFlocksThatAreHostileToMe(true) >= 1 && PlayerShip.Side.CountFlocksThatAreNotHostileToMe(true) >= 1)
                        ExplanationType.FirstTimeWithMultipleSidesWithFlagships.GetData().ShowIfNoHasAlreadyBeenShown();
                }

                bool shouldRenderPause = false;
                // During planning, meaning the turn display time is 0 or less, the orders popup at
                // (590, ActualHeight - 210) shows the step the player has to do next. That is set
                // movement if none is set, otherwise the chosen attack mode, with key bindings
                // filled into the text.
                if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0)
                {
                    int popupX = 590;
                    int popupY = Game.Instance.ActualHeight + 120 - 305 - 25;
                    IGameImage popup = null;
                    string textToShow = "";
                    if (World.Instance.CurrentCombat.NextTurn_HasSetMovement == false)
                    {
                        popup = Game.imgOrders_SetMovementPopup;

                        textToShow = string.Format(Language.Current.GetValue("Popup_Movement"),
                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.SkipMovementOrAttack_Combat));
                    }
                    else
                    {
                        switch (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode)
                        {
                            case PlayerAttackMode.Autofire:
                                popup = Game.imgOrders_AutofirePopup;
                                textToShow = string.Format(Language.Current.GetValue("Popup_Autofire"),
                                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.PlayerAttackMode_Autofire_Combat_UKB1));
                                break;
                            case PlayerAttackMode.HoldFire:
                                popup = Game.imgOrders_HoldFirePopup;
                                textToShow = string.Format(Language.Current.GetValue("Popup_HoldFire"),
                                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.SkipMovementOrAttack_Combat));
                                break;
                            case PlayerAttackMode.SelectedTargets:
                                popup = Game.imgOrders_TargetShipsPopup;
                                textToShow = string.Format(Language.Current.GetValue("Popup_SelectedTargets"),
                                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.SelecteTargets_SelectMoreThanOne_Combat),
                                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.PlayerAttackMode_SelectedTargets_Combat_UKB1));
                                break;
                            case PlayerAttackMode.TargetPoint:
                                popup = Game.imgOrders_AttackPointPopup;
                                textToShow = Language.Current.GetValue("Popup_TargetPoint");
                                break;
                        }
                    }

                    // The popup art and text are drawn separately. A mode not covered by the
                    // switch leaves both empty, so nothing is drawn.
                    if (popup != null)
                        R.DrawImage(popup, popupX, popupY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_CentralPopups);
                    if (textToShow != "")
                        R.DrawSpriteTextAutosized(textToShow, popupX + 207, popupY + 81, 10000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlow, 12f, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayType.Length, false, null, SpriteText.Alignment_Type.Center, DrawLayer.Combat_CentralPopups);
                }
                else
                {
                    // While the turn plays out, the pause popup takes the same slot, but only when
                    // the simulation is paused.
                    shouldRenderPause = true;
                    if (!renderedPopup)
                    {
                        if (World.Instance.IsSimulationPaused)
                        {
                            renderedPopup = true;
                            int popupX = 590;
                            int popupY = Game.Instance.ActualHeight + 120 - 305 - 25;
                            R.DrawImage(Game.imgPausePopup, popupX, popupY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_CentralPopups);
                        }
                    }
                }

                // The withdraw popup appears only if no popup was drawn above. That happens during
                // planning or during unpaused playback. During planning it moves 60 pixels higher
                // so it sits above the orders popup.
                if (!renderedPopup && this.IsPlayerWithdrawing)
                {
                    int popupX = 590;
                    int popupY = Game.Instance.ActualHeight + 120 - 305 - 25 - ((shouldRenderPause) ? 0 : 60);
                    renderedPopup = true;
                    R.DrawImage(Game.imgWithdrawingPopup, popupX, popupY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_CentralPopups);
                    R.DrawSpriteTextAutosized(string.Format(Language.Current.GetValue("Popup_Withdraw"), this.TurnsLeftUntilWithdrawSuccessful), popupX + 207, popupY + 76, 10000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlow, 12f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false, null, SpriteText.Alignment_Type.Center, DrawLayer.Combat_CentralPopups);
                }
            }

            if (PlayerShip != null && PlayerShip.CurrentRedockingCountdownThreshold > 0 && this.GetCombatConclusion() == ContractConclusionType.NotConcluded)
            {
                // The capture beam alpha climbs with redocking progress. Half done gives 0.1 + 0.5
                // × 3 = 1.6, and the start gives 0.1. A target centre of exactly (0,0) means no
                // beams are drawn.
                float alpha = 0.1f + (PlayerShip.TimeSpentRedocking / PlayerShip.CurrentRedockingCountdownThreshold * 3);
                if (PlayerShip.CurrentRedockingTargetCenter.x != 0 || 
                    PlayerShip.CurrentRedockingTargetCenter.y != 0)
                {
                    ShotTypeData typeData = ShotType.CaptureBeam.GetData();
                    // The shared capture-beam animator is advanced once per frame here, outside
                    // the simulation. Nine beams are then drawn from the player to the target with
                    // fixed start offsets spread 32 and 16 units around the ship.
                    typeData.AnimatorToCopy_Friend.UpdateNonSim(Game.Instance.GameDeltaTime);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(-32, 0), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(32, 0), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(0, -32), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(0, 32), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(-16, 16), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(16, -16), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(-16, -16), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                    Shot.DrawBeam(R, PlayerShip.WorldLocation, PlayerShip.CurrentRedockingTargetCenter,
                        ZenmevelPoint.Create(16, 16), ZenmevelPoint.ZeroZeroPoint, ColorMath.White, typeData.Type, alpha, typeData.AnimatorToCopy_Friend.Image, DrawLayer.Combat_ShotsBySeriesSorted);
                }
            }

            //Block underlying mouse-hovering on the GUI buttons that are part of the underlay to the overlay layer of HUD
            Game.Instance.Helper_AddInvisibleButton(R, 0, 0, 102, 182, delegate(ZenmevelMouseInput input)
            {
                return true;
            });
            // These three invisible zones return true and do nothing else, which covers the
            // top-left, lower-left and bottom HUD strips. Mouse hover and clicks there stop at the
            // zone and don't reach objects underneath.
            Game.Instance.Helper_AddInvisibleButton(R, 0, Game.Instance.ActualHeight - 321, 179, 321, delegate(ZenmevelMouseInput input)
            {
                return true;
            });
            Game.Instance.Helper_AddInvisibleButton(R, 0, Game.Instance.ActualHeight - 141, 980, 141, delegate(ZenmevelMouseInput input)
            {
                return true;
            });

            // Outside GUI windows, the hover tooltip goes to the first free match in a fixed
            // order: ship, then shot, then debris. Each check needs the claimed flag still false.
            if (ZenmevelMouseInput.Instance.InsideGUIWindow == false)
            {
                if (Game.Instance.ShipBeingHoveredOver != null && didSetTooltipHover == false)
                {
                    didSetTooltipHover = true;
                    SetTooltipMode(TooltipMode.Ship);
                    this.Tooltip_Ship = Game.Instance.ShipBeingHoveredOver;
                }
                if (Game.Instance.ShotBeingHoveredOver != null && didSetTooltipHover == false)
                {
                    didSetTooltipHover = true;
                    SetTooltipMode(TooltipMode.Shot);
                    this.Tooltip_Shot = Game.Instance.ShotBeingHoveredOver;
                }
                if (Game.Instance.DebrisBeingHoveredOver != null && didSetTooltipHover == false)
                {
                    didSetTooltipHover = true;
                    SetTooltipMode(TooltipMode.Debris);
                    this.Tooltip_Debris = Game.Instance.DebrisBeingHoveredOver;
                }
            }
            // Withdraw and capture tooltips fill in only when nothing has claimed the tooltip, the
            // string is still empty and combat isn't over. Because the withdraw text is written
            // first, it wins over the capture text when both apply.
            if (didSetTooltipHover == false && this.IsPlayerWithdrawing && Game.Instance.GUIStringToDrawForTooltip == "" && combatOver == false)
            {
                Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("CurrentlyWithdrawingHeader");
                Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("CurrentlyWithdrawingTooltip"), this.TurnsLeftUntilWithdrawSuccessful.ToString());
            }
            if (didSetTooltipHover == false && this.PlayerShip != null && this.PlayerShip.CurrentRedockingCountdownThreshold > 0 && Game.Instance.GUIStringToDrawForTooltip == "" && combatOver == false)
            {
                float timeLeft = PlayerShip.CurrentRedockingCountdownThreshold - PlayerShip.TimeSpentRedocking;
                if (timeLeft > 0)
                {
                    Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("CurrentlyCapturingHeader");
                    // Shows the remaining redocking time divided by 2.5 and rounded up. A timeLeft
                    // of 6 gives CeilToInt(2.4) = 3. Nothing is shown once the threshold has been
                    // reached.
                    Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("CurrentlyCapturingTooltip"), Mathf.CeilToInt(timeLeft / 2.5f));
                }
            }
            if (didSetTooltipHover == false && Game.Instance.GUIStringToDrawForTooltip == "" && combatOver == false)
            {
                didSetTooltipHover = true;
                // As a fallback, planning with movement set shows the attack-mode tooltip.
                // Otherwise the scenario's name and description are shown.
                if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 &&
                    World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                {
                    ShowTooltipForAttackMode(World.Instance.CurrentCombat.NextTurn_PlayerAttackMode);
                }
                else
                {
                    Game.Instance.GUIStringHeaderToDrawForTooltip = Scenario.GetData().Name;
                    Game.Instance.GUIStringToDrawForTooltip = Scenario.GetData().Description;
                }
            }
            // Any non-empty tooltip string switches to HUD tooltip mode. That includes strings set
            // by the minimap buttons or the fallbacks above, so a string written after a ship
            // hover set Ship mode turns it into HUD mode.
            if (Game.Instance.GUIStringToDrawForTooltip != "")
                SetTooltipMode(TooltipMode.HUDTooltip);

            // Textbox rendering runs last and only when the main interface is enabled.
            this.RenderTextboxStuff(R, HasOpenWindowOrMouseIsOverWindow);
        }
    }
}
