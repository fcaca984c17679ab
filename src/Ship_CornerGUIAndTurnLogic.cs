/*
 * Runs a ship's per-turn bookkeeping, previews its planned path, and draws the combat HUD corner
 * with hull, shield and power bars. Helper_PredictMovement steps a local copy of the ship's motion
 * through Helper_GetMovementPoint and, when given a renderer, draws the path as beam segments. The
 * non-static corner method turns the ship's hull and shield into fractions of their maximums and
 * passes them to the static renderer, which places the plate and calls RenderHullAndShieldBar.
 * That method draws chunked bars and adds invisible buttons whose handlers fill the shared tooltip
 * fields on Game.Instance and edit the home fleet's next-turn power split. DoShipBeforeTurnLogic
 * clears the per-turn damage flag that DoShipAfterTurnLogic reads before it grants regeneration.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Ship
{
    #region Primary Logic
    /// <summary>
    /// True only when all four checks pass: fade-in time is left, the ship holds a deploying ship
    /// ID of zero or more, Combat finds a ship with that ID, and that ship's type is InvisibleSpot.
    /// The first check that fails returns false, so a deploying ship that cannot be found counts as
    /// not warping.
    /// </summary>
    bool GetIsWarpingInSim()
    {
        if (RemainingFadeInTime <= 0) return false;
        if (DeployedByShipID < 0) return false;
        Ship otherShip = Combat.GetShipByID(DeployedByShipID);
        if (otherShip == null) return false; //not really any good reason for this, probably
        if (otherShip.Design.TypeData.Type != ShipType.InvisibleSpot) return false;

        return true;
    }

    //returns complete or not
    bool Helper_PredictMovement(UnityRenderer R, List<ZenmevelPoint> TargetMovementPoints)
    {

        // A ship with no speed, or an empty waypoint list, counts as already complete and nothing
        // is drawn.
        double maxVelocity = GetMaxVelocity(true, false);
        if (maxVelocity <= 0 || TargetMovementPoints.Count <= 0) return true;
        // The preview simulates 2.5 units of time in 0.05 steps, about 50 iterations. The ship's
        // angle, velocity and turning multiplier are copied into locals, so the simulation never
        // writes back to the ship.
        float iterationSize = 2.5f;
        float iterationLength = 0.05f;
        Vector2 originalLocation = this.WorldLocation;
        // oldLocation is the simulated position after the latest step, while newLocation is the
        // end of the last drawn segment; the two differ while steps are still too short to draw.
        Vector2 oldLocation = this.WorldLocation;
        Vector2 newLocation = this.WorldLocation;
        double prevCurrentTurningVelocityMultiplier = this.CurrentTurningVelocityMultiplier;
        double prevCurrentAngleRadians = this.CurrentAngleRadians;
        float prevCurrentVelocity = this.CurrentVelocity;

        // Once set, completed is never cleared, so every later step passes true to
        // Helper_GetMovementPoint and every later segment is drawn faded.
        bool completed = false;

        // Index of the waypoint being steered toward; it only moves forward.
        int workingIndex = 0;

        for (float index = 0; index < iterationSize; index += iterationLength)
        {
            #region JustAboveHere
            // A waypoint counts as reached within the positioning collision radius plus 60.
            // Reaching the last waypoint marks the path complete, and reaching any earlier one
            // advances to the next. At most one waypoint is passed per step.
            if (oldLocation.GetDistanceTo(TargetMovementPoints[workingIndex], false) <= this.Design.TypeData.CollisionRadiusPositioning + 60)
            {
                if (workingIndex >= TargetMovementPoints.Count - 1)
                {
                    completed = true;
                }
                else
                    workingIndex++;
            }
            #endregion

            double thrustAngleUnused, orientation, thrustX, thrustY, projectedVelocity;
            // Gets this step's displacement toward the current waypoint from the simulated
            // position, angle and speed. It also passes how many waypoints remain counting the
            // current one, so three waypoints at index 1 give 2. The turning multiplier goes by
            // ref to its local copy, so its changes carry from step to step.
            Helper_GetMovementPoint(iterationLength, false, TargetMovementPoints[workingIndex].ToVector2(), oldLocation, originalLocation, prevCurrentAngleRadians, prevCurrentVelocity, maxVelocity, completed, TargetMovementPoints.Count - workingIndex, true, ref prevCurrentTurningVelocityMultiplier, out thrustAngleUnused, out thrustX, out thrustY, out orientation, out projectedVelocity);

            Vector2 newPoint = oldLocation;
            newPoint.x += (float)thrustX;
            newPoint.y += (float)thrustY;
            
            // Steps are merged until the value from Mat.VeryBasicWrongRange between the last drawn
            // end and the new point exceeds 24, so the path is drawn as a few longer beams instead
            // of one per step. With R null, nothing is drawn and only the completion result is
            // computed.
            if (R != null && Mat.VeryBasicWrongRange(newLocation, newPoint) > 24)
            {
                ShotTypeData MShot = ShotType.TargetAngleDisplay.GetData();

                // After completion, the beam runs from the new point back to the last drawn end in
                // quarter-alpha white, marking segments simulated after the final waypoint. Before
                // completion, it runs from the last end to the new point in full white.
                if (completed)
                {//faded
                    Shot.DrawBeam(R,
                        newPoint,
                        newLocation,
                            //old location is used for a target in this situation, so we need to set things to 0 to not wrong-render if we have an object there's an issue with
                        ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint,
                        ColorMath.WhiteQuarterA,
                        MShot.Type, 0.4f, MShot.AnimatorToCopy_Friend.Image, DrawLayer.Combat_SpaceGridBySeries);
                }
                else
                {//nonfaded
                    Shot.DrawBeam(R,
                        newLocation,
                        newPoint,
                            //old location is used for a target in this situation, so we need to set things to 0 to not wrong-render if we have an object there's an issue with
                        ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint,
                        ColorMath.White,
                        MShot.Type, 0.4f, MShot.AnimatorToCopy_Friend.Image, DrawLayer.Combat_SpaceGridBySeries);
                }
                newLocation = newPoint;
            }
            // This step's position, speed and heading feed the next step, while newLocation only
            // moves when a segment is actually drawn.
            oldLocation = newPoint;
            prevCurrentVelocity = (float)projectedVelocity;
            prevCurrentAngleRadians = orientation;
        }

        // Draws the short tail left undrawn after the loop, with a lower threshold of 5 so most of
        // the remaining path still appears. The faded or full style follows the final completed
        // value.
        if (R != null && Mat.VeryBasicWrongRange(newLocation, oldLocation) > 5)
        {
            ShotTypeData MShot = ShotType.TargetAngleDisplay.GetData();

            if (completed)
            {//faded
                Shot.DrawBeam(R,
                    oldLocation,
                    newLocation,
                        //old location is used for a target in this situation, so we need to set things to 0 to not wrong-render if we have an object there's an issue with
                    ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint,
                    ColorMath.WhiteQuarterA,
                    MShot.Type, 0.4f, MShot.AnimatorToCopy_Friend.Image, DrawLayer.Combat_SpaceGridBySeries);
            }
            else
            {//nonfaded
                Shot.DrawBeam(R,
                    newLocation,
                    oldLocation,
                        //old location is used for a target in this situation, so we need to set things to 0 to not wrong-render if we have an object there's an issue with
                    ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint,
                    ColorMath.White,
                    MShot.Type, 0.4f, MShot.AnimatorToCopy_Friend.Image, DrawLayer.Combat_SpaceGridBySeries);

            }
        }

        // False means the simulated time ran out before the last waypoint was reached.
        return completed;
    }
    #endregion

    #region Render
    /// This is not an optimized way to render the corner GUI. If possible, do not use this. It's meant for lazy rendering for things such as gui errors.
    public void Helper_NonStaticRenderCombatTopCornerGUI(UnityRenderer R, bool flipX, int FlagshipIndex)
    {
        // Maximums below 1 are raised to 1 so the divisions below are never by zero; a ship with
        // max shield 0 and current shield 0 gets a shield portion of 0.
        int maxShield = this.GetMaxShieldStrength();
        if (maxShield < 1) maxShield = 1;
        int maxHull = this.GetMaxHullStrength();
        if (maxHull < 1) maxHull = 1;
        // The portions are current over max, so 300 hull out of 400 passes 0.75.
        Ship.Helper_RenderCombatTopCornerGUI(R, flipX, FlagshipIndex, "",
            (float)this.GetCurrentHullStrength() / (float)maxHull,
            (float)this.GetCurrentShieldStrength() / (float)maxShield);
    }

    static void Helper_RenderCombatTopCornerGUI(UnityRenderer R, bool flipX, int FlagshipIndex, string Name, float HullPortion, float ShieldPortion)
    {
        // Only flagship slots 0 through 4 are drawn; any other index returns before the transform
        // is changed.
        if (FlagshipIndex < 0 || FlagshipIndex > 4)
            return;

        // Screen-space drawing follows, and both branches below end with ApplyZoomTransform to
        // restore the zoomed transform for later draws.
        Game.Instance.ApplyNoZoomTransform();

        if (flipX)
        {
            if (FlagshipIndex == 0)
            {
                // The strip sits against the right edge, starts 3 pixels down and is ActualHeight
                // minus 152 tall, so it stops 149 pixels above the bottom; on a 1080-high screen
                // it is 928 pixels tall.
                int bottomBarHeight = Game.Instance.ActualHeight - 149 - 3;

                R.DrawImage(Game.imgCombatGUI_LeftSide,
                     Game.Instance.ActualWidth - Game.imgCombatGUI_LeftSide.SpriteWidth, 3,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    true, false, 0, 0,
                    Game.imgCombatGUI_LeftSide.SpriteWidth, bottomBarHeight,
                    false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.Combat_GUIBackgroundLowest);
            }
            if (FlagshipIndex == 0)
            {
                //bottom left corner
                if (flipX)
                {
                    R.DrawImage(Game.imgCombatGUI_CornerBottomLeft,
                        Game.Instance.ActualWidth - Game.imgCombatGUI_CornerBottomLeft.SpriteWidth, Game.Instance.ActualHeight - Game.imgCombatGUI_CornerBottomLeft.SpriteHeight,
                        ColorMath.White, ShaderType.Normal,
                        0, 0,
                        true, false, false, DrawFrom.UpperLeftScreen, DrawLayer.Combat_GUIBackgroundMid);
                    R.DrawImage(Game.imgCombatGUI_CornerTopRight,
                        0, 0,
                        ColorMath.White, ShaderType.Normal,
                        0, 0,
                        true, false, false, DrawFrom.UpperLeftScreen, DrawLayer.Combat_GUIBackgroundMid);
                }
            }
            Game.Instance.ApplyZoomTransform();
        }
        else
        {
            // Each flagship slot's text sits 54 pixels below the previous slot's, so slot 0 is at
            // 38 and slot 2 at 146.
            int iconTopHeight = 38 + (54 * FlagshipIndex);

            if (flipX)
            {
                R.DrawSpriteText(Name,
                    Game.Instance.ActualWidth - Game.imgCombatGUI_LeftSide.SpriteWidth - 65 + (FlagshipIndex > 0 ? 20 : 0), 3 + iconTopHeight - 7,
                14, ColorMath.White, BitmapFontType.EarthADGradient, DrawIn.ScreenUnits, DrawLayer.Combat_ShipTitles);
            }
            else 
            {
                string turnText;
                // A turn limit of zero or less means no limit, and the current turn is shown.
                // Otherwise the turns left are shown, so a limit of 20 at turn 7 shows 13.
                if (Combat.Scenario.GetData().MaxTurnsInBattleBeforeFail <= 0)
                    turnText = string.Format(Language.Current.GetValue("CombatTurns_NoLimit"), Combat.CurrentTurn);
                else
                    turnText = string.Format(Language.Current.GetValue("CombatTurns_Limit"), Combat.Scenario.GetData().MaxTurnsInBattleBeforeFail-Combat.CurrentTurn);
                R.DrawSpriteText(turnText,
                    50, 3 + iconTopHeight,
                14, ColorMath.White, BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, DrawLayer.Combat_ShipTitles);
            }

            ZenmevelPoint firstPos = ZenmevelPoint.ZeroZeroPoint;
            GameImage backgroundImage = null;
            if (flipX)
            {
            }
            else
            {
                // The plate's position and size are stored in
                // Game.Instance.BoundsOfLastPlayerHealthPlateDraw first, and the plate is drawn
                // from those stored bounds, so they always match the latest plate drawn.
                backgroundImage = Game.imgPlayerHullShieldBarBackground;
                firstPos = ZenmevelPoint.ZeroZeroPoint;
                if (flipX)
                {
                    firstPos.X = Game.Instance.ActualWidth - backgroundImage.SpriteWidth;
                    firstPos.Y = 0;
                }
                else
                {
                    firstPos.X = 0;
                    firstPos.Y = 0;
                }
                Game.Instance.BoundsOfLastPlayerHealthPlateDraw.X = firstPos.X;
                Game.Instance.BoundsOfLastPlayerHealthPlateDraw.Y = firstPos.Y;
                Game.Instance.BoundsOfLastPlayerHealthPlateDraw.Width = backgroundImage.SpriteWidth;
                Game.Instance.BoundsOfLastPlayerHealthPlateDraw.Height = backgroundImage.SpriteHeight;
                R.DrawImage(backgroundImage,
                    Game.Instance.BoundsOfLastPlayerHealthPlateDraw.X, Game.Instance.BoundsOfLastPlayerHealthPlateDraw.Y,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    flipX, false, false, DrawFrom.UpperLeftScreen, DrawLayer.Combat_ShipBarBackgrounds);
            }

            // Slots after the first move down 54 pixels per index and in by 20 pixels, so slot 3
            // starts 162 down and 20 across from the plate origin.
            firstPos.Y += (54 * FlagshipIndex);
            firstPos.X += (FlagshipIndex > 0 ? 20 : 0);

            #region The Health And Shield Bars

            // The plate width goes in as the flipped offset, which RenderHullAndShieldBar uses to
            // place mirrored bars relative to the plate's right side.
            RenderHullAndShieldBar(R, HullPortion, ShieldPortion, FlagshipIndex, flipX, firstPos, backgroundImage.SpriteWidth, DrawLayer.Combat_ShipBars);

            Game.Instance.ApplyZoomTransform();
            #endregion
        }
    }

    public static void RenderHullAndShieldBar(UnityRenderer R, float HullPortion, float ShieldPortion, int FlagshipIndex, bool flipX, ZenmevelPoint backgroundTopLeft, int FlippedOffset, DrawLayer Layer)
    {
        // Nothing is drawn without a current combat and player ship, because the tooltip handlers
        // added below read the player ship's values.
        if (World.Instance.CurrentCombat == null || World.Instance.CurrentCombat.PlayerShip == null) return;

        ZenmevelPoint topLeft = ZenmevelPoint.ZeroZeroPoint;
        // Chunks sit 10 pixels apart, moving right normally and left when flipped, so mirrored
        // bars grow toward the left.
        int xModifier = flipX ? -10 : 10;

        #region Player Ship Bars
        int fullnessOfHullChunks;
        int indexForHullPartialChunk;
        int healthChunksToAdd;
        {
            float portion = HullPortion;
            // Slot 0 uses chunks of 0.05 of the hull portion and other slots 1/15. For 0.43 hull
            // in slot 0, p is 8.6, giving eight full chunks and a 0.6 remainder that picks a
            // partial image. With four partial images that index is floor(0.6 × 5) − 1 = 2, and a
            // remainder under 1/5 gives −1, which draws no partial chunk.
            float p = portion / (FlagshipIndex == 0 ? 0.05f : (1/15f));
            fullnessOfHullChunks = Mathf.FloorToInt(p);
            float toAdd = p - fullnessOfHullChunks;
            indexForHullPartialChunk = Mathf.FloorToInt(toAdd * (Game.HullPartial.Images.Length + 1)) - 1;
        }
        topLeft = ZenmevelPoint.ZeroZeroPoint;
        // The hull bar sits 24 pixels below the plate top, then moves up 7 when flipped or 2
        // otherwise. Horizontally it starts 54 pixels in, or 91 pixels left of the plate's right
        // edge when flipped.
        topLeft.Y = backgroundTopLeft.Y + 24;

        if (flipX)
        {
            topLeft.X = backgroundTopLeft.X + FlippedOffset - 91;
            topLeft.Y -= 7;
        }
        else
        {
            topLeft.X = backgroundTopLeft.X + 54;
            topLeft.Y -= 2;
        }

        Color barTint = ColorMath.White;
        // Below 40% hull the bar takes the game's low-health colour instead of white; the shield
        // bar always stays white.
        if (HullPortion < 0.4f)
            barTint = Game.Instance.LowHealthDiffuse.CurrentColor;

        for (healthChunksToAdd = 0; healthChunksToAdd < fullnessOfHullChunks; healthChunksToAdd++)
            R.DrawImage(Game.imgHullBarChunk,
                topLeft.X + healthChunksToAdd * xModifier,
                topLeft.Y,
                barTint, ShaderType.Normal,
                0, 0,
                flipX, false, false, DrawFrom.UpperLeftScreen, Layer);
        
        // After the loop, healthChunksToAdd equals the full-chunk count, so the partial chunk
        // lands in the slot right after the last full one. The index is clamped to the last
        // partial image so it can never go past the array.
        if (indexForHullPartialChunk >= 0)
        {
            if (indexForHullPartialChunk >= Game.HullPartial.Images.Length)
                indexForHullPartialChunk = Game.HullPartial.Images.Length - 1;

            R.DrawImage(Game.HullPartial.Images[indexForHullPartialChunk],
                topLeft.X + healthChunksToAdd * xModifier,
                topLeft.Y,
                barTint, ShaderType.Normal,
                0, 0,
                flipX, false, false, DrawFrom.UpperLeftScreen, Layer);
        }

        ZenmevelPoint ShieldTopLeft = ZenmevelPoint.ZeroZeroPoint;
        // The shield bar sits 11 pixels below the hull bar, shifted 11 pixels left normally and 11
        // pixels right when flipped.
        ShieldTopLeft.Y = topLeft.Y + 11;
        if (flipX)
            ShieldTopLeft.X = topLeft.X + 11;
        else
            ShieldTopLeft.X = topLeft.X - 11;
        // A shield portion of zero or less draws no shield chunks, but the shield tooltip button
        // is still added. Slot 0 uses chunks of 0.058823530 of the portion and other slots 12/144.
        // A portion of 0.3 in slot 0 gives p of about 5.1, so five full chunks and a small
        // remainder for the partial image, which is picked the same way as for hull.
        if (ShieldPortion > 0)
        {
            float portion = ShieldPortion;
            float p = portion / (FlagshipIndex == 0 ? 0.058823530f : (12 / 144f));
            int fullnessOfShieldChunks = Mathf.FloorToInt(p);
            float toAdd = p - fullnessOfShieldChunks;
            int indexForShieldPartialBlock = Mathf.FloorToInt(toAdd * (Game.ShieldPartial.Images.Length + 1)) - 1;

            for (int ShieldChunksToAdd = 0; ShieldChunksToAdd < fullnessOfShieldChunks; ShieldChunksToAdd++)
                R.DrawImage(Game.imgShieldBarChunk,
                    ShieldTopLeft.X + ShieldChunksToAdd * xModifier,
                    ShieldTopLeft.Y,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    flipX, false, false, DrawFrom.UpperLeftScreen, Layer);
            if (indexForShieldPartialBlock >= 0)
            {
                if (indexForShieldPartialBlock >= Game.ShieldPartial.Images.Length)
                    indexForShieldPartialBlock = Game.ShieldPartial.Images.Length - 1;

                // The partial block uses fullnessOfShieldChunks as its slot, which places it right
                // after the last full chunk.
                R.DrawImage(Game.ShieldPartial.Images[indexForShieldPartialBlock],
                    ShieldTopLeft.X + fullnessOfShieldChunks * xModifier,
                    ShieldTopLeft.Y,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    flipX, false, false, DrawFrom.UpperLeftScreen, Layer);
            }
        }

        // The handler of the 210×13 invisible button over the hull bar fills the shared tooltip
        // header and text on Game.Instance and switches the combat to HUD tooltip mode. Its
        // numbers come from the player ship at the moment the handler runs, not from the portions
        // passed in, and are formatted with thousands separators.
        Game.Instance.Helper_AddInvisibleButton(R, topLeft.X, topLeft.Y - 2, 210, 13,
            delegate(ZenmevelMouseInput input)
            {
                Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("AboutHealth_Header");
                Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("AboutHealth"), World.Instance.CurrentCombat.PlayerShip.GetCurrentHullStrength().ToString("#,##0"), World.Instance.CurrentCombat.PlayerShip.GetMaxHullStrength().ToString("#,##0"));
                World.Instance.CurrentCombat.SetTooltipMode(CombatEncounter.TooltipMode.HUDTooltip);
                return true;
            });

        // Same for the 178×13 area over the shield bar. The recharge rate is requested with true
        // when no turn-action display time remains and is shown with two decimals.
        Game.Instance.Helper_AddInvisibleButton(R, ShieldTopLeft.X, ShieldTopLeft.Y, 178, 13,
            delegate(ZenmevelMouseInput input)
            {
                Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("AboutShields_Header");
                Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("AboutShields"),
                    World.Instance.CurrentCombat.PlayerShip.GetCurrentShieldStrength().ToString("#,##0"),
                    World.Instance.CurrentCombat.PlayerShip.GetMaxShieldStrength().ToString("#,##0"),
                    World.Instance.CurrentCombat.PlayerShip.GetShieldRechargeRate(World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0).ToString("#,##0.00"));
                World.Instance.CurrentCombat.SetTooltipMode(CombatEncounter.TooltipMode.HUDTooltip);
                return true;
            });
        #endregion

        #region Power Bars
        // Power bars appear only when the flagship power management mechanic is enabled. The home
        // fleet splits a 12-point budget between weapons, shields and engines.
        if (GameMechanicType.FlagshipPowerManagement.GetData().GetIsEnabled())
        {
            int weaponsBars = World.Instance.HomeFleet.NextPowerLevel_Weapons;
            int shieldsBars = World.Instance.HomeFleet.NextPowerLevel_Shields;
            int enginesBars = World.Instance.HomeFleet.NextPowerLevel_Engines;
            // While time remains in the current turn's action display, the Last levels are shown
            // instead of the Next levels that the buttons below edit.
            if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0)
            {
                weaponsBars = World.Instance.HomeFleet.LastPowerLevel_Weapons;
                shieldsBars = World.Instance.HomeFleet.LastPowerLevel_Shields;
                enginesBars = World.Instance.HomeFleet.LastPowerLevel_Engines;
            }
            ZenmevelPoint powerTopLeft = ZenmevelPoint.ZeroZeroPoint;
            // The three columns start 77 pixels below the plate at 42, 57 and 72 pixels in, and
            // each bar stacks 10 pixels below the previous one.
            powerTopLeft.Y = backgroundTopLeft.Y + 77;
            powerTopLeft.X = backgroundTopLeft.X + 42;
            for (int index = 0; index < weaponsBars; index++)
            {
                R.DrawImage(
                    Game.imgPower_WeaponsChunk,
                    powerTopLeft.X,
                    powerTopLeft.Y + index * 10,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    flipX, false, false, DrawFrom.UpperLeftScreen, Layer);
                // When a handler below has stored this column's image in ButtonImageToDrawTwice,
                // each chunk is drawn again at 1.1 scale from its centre as a highlight.
                if (Game.Instance.ButtonImageToDrawTwice == Game.imgPower_WeaponsChunk)
                {
                    R.DrawImageScaled(
                        Game.imgPower_WeaponsChunk,
                        powerTopLeft.X,
                        powerTopLeft.Y + index * 10,
                        ColorMath.White, ShaderType.Normal,
                        0, 0, 1.1f,
                        flipX, false, false, DrawFrom.UpperLeftScreen, AnchorLocation.Center, Layer);
                }
            }
            // The button covers the column from 28 pixels above its first bar and is 124 tall. Its
            // handler always sets the highlight and tooltip and computes free power as 12 minus
            // the three levels, using the Last levels while the action display runs. In that case
            // it returns without editing anything.
            Game.Instance.Helper_AddInvisibleButton(R, powerTopLeft.X, powerTopLeft.Y - 28, 15, 124,
                delegate(ZenmevelMouseInput input)
                {
                    int powerLeft = 12 - (World.Instance.HomeFleet.NextPowerLevel_Weapons + World.Instance.HomeFleet.NextPowerLevel_Shields + World.Instance.HomeFleet.NextPowerLevel_Engines);
                    bool fadedIn = World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0;
                    int weapsBarsDisplay = World.Instance.HomeFleet.NextPowerLevel_Weapons;
                    if (fadedIn)
                    {
                        powerLeft = 12 - (World.Instance.HomeFleet.LastPowerLevel_Weapons + World.Instance.HomeFleet.LastPowerLevel_Shields + World.Instance.HomeFleet.LastPowerLevel_Engines);
                        weapsBarsDisplay = World.Instance.HomeFleet.LastPowerLevel_Weapons;
                    }
                    Game.Instance.ButtonImageToDrawTwice = Game.imgPower_WeaponsChunk;
                    Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("Power_Weapons_Header");
                    Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("Power_ExpanationStart"), weapsBarsDisplay, powerLeft);
                    Game.Instance.GUIStringToDrawForTooltip += "\n" + string.Format(Language.Current.GetValue("Power_Weapons"), World.Instance.HomeFleet.GetAttackPowerMultiplierFromPowerLevel(weapsBarsDisplay).ToString("0.00"), World.Instance.HomeFleet.GetAttackRangeMultiplierFromPowerLevel(weapsBarsDisplay).ToString("0.00"));
                    World.Instance.CurrentCombat.SetTooltipMode(CombatEncounter.TooltipMode.HUDTooltip);
                    if (fadedIn)
                        return true;
                    // Left click raises weapons to at most 8. It uses free power first, otherwise
                    // takes one from shields and then from engines, never dropping a donor below
                    // 1, and buzzes when nothing can give. At 4/4/4 there is no free power, so a
                    // click makes weapons 5 and shields 3. Right click lowers weapons to no less
                    // than 1.
                    if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                    {
                        if (World.Instance.HomeFleet.NextPowerLevel_Weapons < 8)
                        {
                            if (powerLeft > 0)
                                World.Instance.HomeFleet.NextPowerLevel_Weapons += 1;
                            else if (World.Instance.HomeFleet.NextPowerLevel_Shields > 1)
                            {
                                World.Instance.HomeFleet.NextPowerLevel_Shields--;
                                World.Instance.HomeFleet.NextPowerLevel_Weapons += 1;
                            }
                            else if (World.Instance.HomeFleet.NextPowerLevel_Engines > 1)
                            {
                                World.Instance.HomeFleet.NextPowerLevel_Engines--;
                                World.Instance.HomeFleet.NextPowerLevel_Weapons += 1;
                            }
                            else
                                Game.Instance.PlaySound("Buzz", SoundType.Interface);
                        }
                        else
                            Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    }
                    else if (input.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent)
                    {
                        if (World.Instance.HomeFleet.NextPowerLevel_Weapons > 1)
                            World.Instance.HomeFleet.NextPowerLevel_Weapons--;
                        else
                            Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    }
                    return true;
                });

            ZenmevelPoint powerTopLeft2 = ZenmevelPoint.ZeroZeroPoint;
            powerTopLeft2.Y = backgroundTopLeft.Y + 77;
            powerTopLeft2.X = backgroundTopLeft.X + 42 + 15;
            for (int index = 0; index < shieldsBars; index++)
            {
                R.DrawImage(
                    Game.imgPower_ShieldsChunk,
                    powerTopLeft2.X,
                    powerTopLeft2.Y + index * 10,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    flipX, false, false, DrawFrom.UpperLeftScreen, Layer);

                if (Game.Instance.ButtonImageToDrawTwice == Game.imgPower_ShieldsChunk)
                {
                    R.DrawImageScaled(
                        Game.imgPower_ShieldsChunk,
                        powerTopLeft2.X,
                        powerTopLeft2.Y + index * 10,
                        ColorMath.White, ShaderType.Normal,
                        0, 0, 1.1f,
                        flipX, false, false, DrawFrom.UpperLeftScreen, AnchorLocation.Center, Layer);
                }
            }
            Game.Instance.Helper_AddInvisibleButton(R, powerTopLeft2.X, powerTopLeft2.Y - 28, 15, 124,
                delegate(ZenmevelMouseInput input)
                {
                    // Works like the weapons button but for shields; a left click with no free
                    // power takes from weapons first, then engines.
                    int powerLeft = 12 - (World.Instance.HomeFleet.NextPowerLevel_Weapons + World.Instance.HomeFleet.NextPowerLevel_Shields + World.Instance.HomeFleet.NextPowerLevel_Engines);
                    bool fadedIn = World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0;
                    int shieldBarsDisplay = World.Instance.HomeFleet.NextPowerLevel_Shields;
                    if (fadedIn)
                    {
                        powerLeft = 12 - (World.Instance.HomeFleet.LastPowerLevel_Weapons + World.Instance.HomeFleet.LastPowerLevel_Shields + World.Instance.HomeFleet.LastPowerLevel_Engines);
                        shieldBarsDisplay = World.Instance.HomeFleet.LastPowerLevel_Shields;
                    }
                    Game.Instance.ButtonImageToDrawTwice = Game.imgPower_ShieldsChunk;
                    Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("Power_Shields_Header");
                    Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("Power_ExpanationStart"), shieldBarsDisplay, powerLeft);
                    Game.Instance.GUIStringToDrawForTooltip += "\n" + string.Format(Language.Current.GetValue("Power_Shields"), World.Instance.HomeFleet.GetShieldRechargeMultiplierFromPowerLevel(shieldBarsDisplay).ToString("0.00"), World.Instance.HomeFleet.GetShieldIncomingDamageMultiplierFromPowerLevel(shieldBarsDisplay).ToString("0.00"));
                    World.Instance.CurrentCombat.SetTooltipMode(CombatEncounter.TooltipMode.HUDTooltip);
                    if (fadedIn)
                        return true;
                    if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                    {
                        if (World.Instance.HomeFleet.NextPowerLevel_Shields < 8)
                        {
                            if (powerLeft > 0)
                                World.Instance.HomeFleet.NextPowerLevel_Shields += 1;
                            else if (World.Instance.HomeFleet.NextPowerLevel_Weapons > 1)
                            {
                                World.Instance.HomeFleet.NextPowerLevel_Weapons--;
                                World.Instance.HomeFleet.NextPowerLevel_Shields += 1;
                            }
                            else if (World.Instance.HomeFleet.NextPowerLevel_Engines > 1)
                            {
                                World.Instance.HomeFleet.NextPowerLevel_Engines--;
                                World.Instance.HomeFleet.NextPowerLevel_Shields += 1;
                            }
                            else
                                Game.Instance.PlaySound("Buzz", SoundType.Interface);
                        }
                        else
                            Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    }
                    else if (input.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent)
                    {
                        if (World.Instance.HomeFleet.NextPowerLevel_Shields > 1)
                            World.Instance.HomeFleet.NextPowerLevel_Shields--;
                        else
                            Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    }
                    return true;
                });

            ZenmevelPoint powerTopLeft3 = ZenmevelPoint.ZeroZeroPoint;
            powerTopLeft3.Y = backgroundTopLeft.Y + 77;
            powerTopLeft3.X = backgroundTopLeft.X + 42 + 15 + 15;
            for (int index = 0; index < enginesBars; index++)
            {
                R.DrawImage(
                    Game.imgPower_EnginesChunk,
                    powerTopLeft3.X,
                    powerTopLeft3.Y + index * 10,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    flipX, false, false, DrawFrom.UpperLeftScreen, Layer);

                if (Game.Instance.ButtonImageToDrawTwice == Game.imgPower_EnginesChunk)
                {
                    R.DrawImageScaled(
                        Game.imgPower_EnginesChunk,
                        powerTopLeft3.X,
                        powerTopLeft3.Y + index * 10,
                        ColorMath.White, ShaderType.Normal,
                        0, 0, 1.1f,
                        flipX, false, false, DrawFrom.UpperLeftScreen, AnchorLocation.Center, Layer);
                }
            }
            Game.Instance.Helper_AddInvisibleButton(R, powerTopLeft3.X, powerTopLeft3.Y - 28, 15, 124,
                delegate(ZenmevelMouseInput input)
                {
                    // Works like the weapons button but for engines; a left click with no free
                    // power takes from weapons first, then shields.
                    int powerLeft = 12 - (World.Instance.HomeFleet.NextPowerLevel_Weapons + World.Instance.HomeFleet.NextPowerLevel_Shields + World.Instance.HomeFleet.NextPowerLevel_Engines);
                    bool fadedIn = World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0;
                    int engineBarsDisplay = World.Instance.HomeFleet.NextPowerLevel_Engines;
                    if (fadedIn)
                    {
                        powerLeft = 12 - (World.Instance.HomeFleet.LastPowerLevel_Weapons + World.Instance.HomeFleet.LastPowerLevel_Shields + World.Instance.HomeFleet.LastPowerLevel_Engines);
                        engineBarsDisplay = World.Instance.HomeFleet.LastPowerLevel_Engines;
                    }
                    Game.Instance.ButtonImageToDrawTwice = Game.imgPower_EnginesChunk;
                    Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("Power_Engines_Header");
                    Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("Power_ExpanationStart"), engineBarsDisplay, powerLeft);
                    Game.Instance.GUIStringToDrawForTooltip += "\n" + string.Format(Language.Current.GetValue("Power_Engines"), World.Instance.HomeFleet.GetMoveSpeedMultiplierFromPowerLevel(engineBarsDisplay).ToString("0.00"));
                    World.Instance.CurrentCombat.SetTooltipMode(CombatEncounter.TooltipMode.HUDTooltip);
                    if (fadedIn)
                        return true;
                    if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                    {
                        if (World.Instance.HomeFleet.NextPowerLevel_Engines < 8)
                        {
                            if (powerLeft > 0)
                                World.Instance.HomeFleet.NextPowerLevel_Engines += 1;
                            else if (World.Instance.HomeFleet.NextPowerLevel_Weapons > 1)
                            {
                                World.Instance.HomeFleet.NextPowerLevel_Weapons--;
                                World.Instance.HomeFleet.NextPowerLevel_Engines += 1;
                            }
                            else if (World.Instance.HomeFleet.NextPowerLevel_Shields > 1)
                            {
                                World.Instance.HomeFleet.NextPowerLevel_Shields--;
                                World.Instance.HomeFleet.NextPowerLevel_Engines += 1;
                            }
                            else
                                Game.Instance.PlaySound("Buzz", SoundType.Interface);
                        }
                        else
                            Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    }
                    else if (input.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent)
                    {
                        if (World.Instance.HomeFleet.NextPowerLevel_Engines > 1)
                            World.Instance.HomeFleet.NextPowerLevel_Engines--;
                        else
                            Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    }
                    return true;
                });
            // Unused energy is 12 minus the displayed levels, so during the action display it
            // comes from the Last levels; levels of 3, 4 and 3 leave 2. The icon, count and button
            // use fixed screen positions rather than the plate origin.
            int unusedEnergy = 12 - enginesBars - shieldsBars - weaponsBars;
            if (unusedEnergy != 0)
            {
                R.DrawImage(
                    Game.imgUnusedEnergy, 128, 75,
                    ColorMath.White, ShaderType.Normal,
                    0, 0,
                    false, false, false, DrawFrom.UpperLeftScreen, Layer);

                // When highlighted, the icon is drawn four more times at the same spot, stacked
                // over the first copy.
                if (Game.Instance.ButtonImageToDrawTwice == Game.imgUnusedEnergy)
                {
                    R.DrawImage(
                        Game.imgUnusedEnergy, 128, 75,
                        ColorMath.White, ShaderType.Normal,
                        0, 0,
                        false, false, false, DrawFrom.UpperLeftScreen, Layer);

                    R.DrawImage(
                        Game.imgUnusedEnergy, 128, 75,
                        ColorMath.White, ShaderType.Normal,
                        0, 0,
                        false, false, false, DrawFrom.UpperLeftScreen, Layer);

                    R.DrawImage(
                        Game.imgUnusedEnergy, 128, 75,
                        ColorMath.White, ShaderType.Normal,
                        0, 0,
                        false, false, false, DrawFrom.UpperLeftScreen, Layer);

                    R.DrawImage(
                        Game.imgUnusedEnergy, 128, 75,
                        ColorMath.White, ShaderType.Normal,
                        0, 0,
                        false, false, false, DrawFrom.UpperLeftScreen, Layer);
                }
                R.DrawSpriteText(unusedEnergy.ToString(), 160, 84, 12, ColorMath.White, BitmapFontType.UnispaceGlow, DrawIn.ScreenUnits, Layer);
                // The handler captures unusedEnergy as computed on the draw that added the button,
                // so the tooltip shows that draw's value.
                Game.Instance.Helper_AddInvisibleButton(R, 128, 75, 50, 32,
                    delegate(ZenmevelMouseInput input)
                    {
                        Game.Instance.ButtonImageToDrawTwice = Game.imgUnusedEnergy;
                        
                        Game.Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue("Power_Unused_Header");
                        Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue("Power_Unused"), unusedEnergy);
                        World.Instance.CurrentCombat.SetTooltipMode(CombatEncounter.TooltipMode.HUDTooltip);
                        return true;
                    });
            }
        }
        #endregion
    }

    #endregion

    #region Public Methods
    public void UpdateNonFixedAnimations()
    {
    }
    #endregion
    #region Turn Order Logic
    /// This is for pre-turn logic that operates even if ships aren't turning. In some cases, this is also done before the battle begins to make sure that the ships are all randomized and ready to go.
    public void DoBeginningOfCombatLogic()
    {
        // Records this turn's starting position; DoShipAfterTurnLogic refreshes it at the end of
        // each turn.
        OriginalLocationThisTurn = WorldLocation;
        for (int i = 0; i < Systems.Count; i++)
        {
            ShipSystem s = Systems[i];
            if (s == null)
                continue;
            s.SecondsSpentChargingThisShot = 1200;
        }
        // Only ships whose type data allows being a centerpiece get a random starting angle
        // between 0 and 2π from the combat's random source; all other ships keep their current
        // angle.
        if (Design.TypeData.MayBeCenterpiece)
            CurrentAngleRadians = World.Instance.CombatRandom.NextFloat(0, (float)(2 * Math.PI));
    }

    /// Called before every turn. 
    public void DoShipBeforeTurnLogic()
    {
        // Clears the flag that DoShipAfterTurnLogic checks before hull regeneration, along with
        // this turn's player damage tallies and the list of modifiers the player triggered.
        HasBeenDamagedThisTurn = false;
        HullDamageDoneToOrByPlayerThisTurnNonSim = 0;
        ShieldDamageDoneToOrByPlayerThisTurnNonSim = 0;
        ModifiersTriggeredByPlayerNonSim.Clear();
    }

    /// Called after every turn. 
    public void DoShipAfterTurnLogic()
    {
        // The ship's current position becomes the starting reference for the next turn.
        OriginalLocationThisTurn = WorldLocation;
        for (int m = 0; m < TemporaryModifiers.Count; m++)
        {
            TemporaryShipModifierEntry Details = TemporaryModifiers[m];
            // Burst radiation deals its magnitude rounded up once per turn, so 2.3 deals 3. The
            // damage comes before the countdown, so it still lands on the modifier's final turn.
            ShipModifierEffectType type = Details.Modifier.GetData().EffectType;
            switch (type)
            {
                case ShipModifierEffectType.BurstRadiationDOT:
                    TakeDamage(Mathf.CeilToInt(Details.Modifier.GetData().Magnitude), null, null, true, true);
                    break;
            }

            // RemainingTurns of -1 marks a modifier that never expires. All others count down and
            // are removed at zero or below, and m is decremented with each removal so the entry
            // that slides into this index is not skipped. A modifier with 1 turn left deals its
            // effect, drops to 0 and is removed.
            if (Details.RemainingTurns != -1)
            {
                Details.RemainingTurns--;
                if (Details.RemainingTurns <= 0)
                    TemporaryModifiers.RemoveAt(m--);
            }
        }

        // Cloak turns count down to zero, and the cloaking type resets to None once they reach it,
        // so a ship with 1 cloak turn left loses its cloak at this turn's end.
        if (CurrentAnyTypeCloakTurns > 0)
            CurrentAnyTypeCloakTurns--;
        if (CurrentAnyTypeCloakTurns <= 0)
            this.CloakingType = CloakingType.None;

        // Each system then runs its own per-turn step.
        for (int i = 0; i < Systems.Count; i++)
            Systems[i].DoSystemPerTurnLogic();

        // Regeneration happens only on turns the ship took no damage, and only for scales above
        // DiplomacyStructure in ShipScale's order. Each of the two techs heals its value times max
        // hull, rounded, so 0.02 of 500 heals 10, and the two stack. A tech counts only if its
        // special ability exists and is enabled, and either the ship's race has researched it or
        // the ship is on the player's side and the player owns it.
        if (!HasBeenDamagedThisTurn
            && Design.TypeData.Scale > ShipScale.DiplomacyStructure)
        {
            TechType type = TechType.WeldingDrones;
            TechSpecial s = type.GetData().specialAbility;
            float regen = s != null ? s.value * GetMaxHullStrength() : 0;
            if (s != null
                && s.isEnabled()
                && (Side.Race.GetData().State.ResearchedTechs[type] || (Side.SideType == CombatSideType.Player && World.Instance.PlayerTechs[type])))
            {
                TakeHealing(Mathf.RoundToInt(regen));
            }

            type = TechType.NanoRepairBots;
            s = type.GetData().specialAbility;
            regen = s != null ? s.value * GetMaxHullStrength() : 0;
            if (s != null
                && s.isEnabled()
                && (Side.Race.GetData().State.ResearchedTechs[type] || (Side.SideType == CombatSideType.Player && World.Instance.PlayerTechs[type])))
            {
                TakeHealing(Mathf.RoundToInt(regen));
            }
        }
    }

    #endregion

}
