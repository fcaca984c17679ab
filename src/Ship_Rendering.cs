/*
 * Draws one combat ship for the current frame. It draws the player ship's planning overlays and
 * the ability explosion, then the damage and status popup text, then the ship body in warp-in,
 * lightspeed-exit, cloaked or normal form with its cones, shields, damage masks and tints. Shared
 * state is changed along the way: the static workingMovementPoints list, per-ship effect timers,
 * the shield fade fields, and combat-wide values such as AbilityExplosion_Alpha. Because of that,
 * it is meant to be called once per ship per frame. Before the draws that use the HSV shader, the
 * ship's hue is loaded into R.NextHueShift; the render-scale bypass chosen at the zoom step is
 * cleared at the end of the body path.
 */
using System;
using Steamworks;
using Lidgren.Network;
using Ionic.Zlib;
using UnityEngine;
public partial class Ship {
/// <summary>
/// Set when the escape-pod line is added to the popup text. The branch that runs once the popup
/// condition stops holding reads it to clear escapePodsAvailableAtStart, and then clears this flag
/// too.
/// </summary>
private bool escapePodsPopupShownNonSim;
/// <summary>
/// Works in phases: early exits, player-only overlays, explosion fade, popup text, effect timer
/// countdowns, cloak visibility checks, and finally the body draws at the ship's world location.
/// </summary>
public void RenderShip(UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow) {
if (this.IsCompletelyHiddenAndDisabled) return;
// Every body, shield, overlay and tint draw below uses this layer, so ships flagged
// DrawsBelowShips sort under the rest as a group.
DrawLayer drawLayer = DrawLayer.Combat_ShipsBySeriesSorted;
if (this.Design.TypeData.DrawsBelowShips) drawLayer = DrawLayer.Combat_ShipsThatDrawBelowOthersBySeries;
// Destroyed ships draw nothing, not even the player's GUI corner or movement preview.
if (this.GetHasBeenDestroyed()) return;
if (Combat.PlayerShip == this) {
this.Helper_NonStaticRenderCombatTopCornerGUI(R, false, 0);
// A remaining action-display time of zero or less is the planning phase, when the player sets
// movement and attacks for the next turn.
if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0f) {
ZenmevelPoint shipPoint = ZenmevelPoint.FromUnityVector2(this.WorldLocation);
// The list is static and reused on each call, so it has to be cleared before the committed
// waypoints are copied in; otherwise points from earlier frames would pile up.
Ship.workingMovementPoints.Clear();
for (int i = 0; i < World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count; i++) {
Ship.workingMovementPoints.Add(World.Instance.CurrentCombat.NextTurn_TargetMovementLocations[i]);
}
// Until movement is committed, the cursor is added as a tentative last waypoint so the preview
// follows the mouse. It is left out while the mouse is inside a GUI window.
if (!World.Instance.CurrentCombat.NextTurn_HasSetMovement && !ZenmevelMouseInput.Instance.InsideGUIWindow) {
Ship.workingMovementPoints.Add(ZenmevelMouseInput.Instance.WorldPoint);
}
this.Helper_PredictMovement(R, Ship.workingMovementPoints);
if (World.Instance.CurrentCombat.NextTurn_HasSetMovement) {
bool drawAttackRangeToo = true;
// Scales the cursor icon up as the view zooms out. Zoom 1 gives 1, and zoom 0.5 gives 1 + 0.5 *
// 1.6 = 1.8.
float drawScale = 1f + (1f - Game.Instance.Zoom) * 1.6f;
// Autofire, HoldFire and SelectedTargets each draw their own cursor icon and turn off the range
// preview. TargetPoint draws its icon and keeps the preview on.
switch (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode) {
case PlayerAttackMode.Autofire:
drawAttackRangeToo = false;
R.DrawImageScaled(Game.imgCursor_Autofire, ZenmevelMouseInput.Instance.WorldPoint.X, ZenmevelMouseInput.Instance.WorldPoint.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, drawScale, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_AttackRangesBySeries);
break;
case PlayerAttackMode.HoldFire:
drawAttackRangeToo = false;
R.DrawImageScaled(Game.imgCursor_HoldFire, ZenmevelMouseInput.Instance.WorldPoint.X, ZenmevelMouseInput.Instance.WorldPoint.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, drawScale, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_AttackRangesBySeries);
break;
case PlayerAttackMode.SelectedTargets:
drawAttackRangeToo = false;
Color modeColor = ColorMath.White;
// The cursor stays white unless a ship hostile to the player is hovered. It then turns red, or
// gold when ActiveKeyBinds holds a source other than None for AddMovementWayPoints.
if (Game.Instance.ShipBeingHoveredOver != null) {
if (Game.Instance.ShipBeingHoveredOver.Side.GetIsPlayerHostileTowardsMe()) {
if (Game.Instance.ActiveKeyBinds[(int)KeyBind.AddMovementWayPoints] != InputSource.None) {
modeColor = ColorMath.Gold;
} else {
modeColor = ColorMath.Red;
}
}
}
R.DrawImageScaled(Game.imgTargetPointDisplay, ZenmevelMouseInput.Instance.WorldPoint.X, ZenmevelMouseInput.Instance.WorldPoint.Y, modeColor, ShaderType.Normal, 0f, 0f, drawScale, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_AttackRangesBySeries);
break;
case PlayerAttackMode.TargetPoint:
R.DrawImageScaled(Game.imgTargetPointDisplay, ZenmevelMouseInput.Instance.WorldPoint.X, ZenmevelMouseInput.Instance.WorldPoint.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, drawScale, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_AttackRangesBySeries);
break;
}
if (ZenmevelMouseInput.Instance.InsideGUIWindow) drawAttackRangeToo = false;
// The range preview is drawn at a fixed scale of 1, whatever the zoom level.
drawScale = 1f;
// The weapon is picked by the fleet's NextDirectFireWeaponIndex. A null result skips both the
// attack ring and the preview.
ShipSystem shipSystem = this.GetDirectFireWeaponByIndex(World.Instance.HomeFleet.NextDirectFireWeaponIndex);
if (shipSystem != null) {
bool onlyRenderHighlight = true;
if (onlyRenderHighlight) {
ZenmevelPoint ringPoint = ZenmevelPoint.FromUnityVector2(this.WorldLocation);
// The ring's alpha and scale come from combat-state fields, so whatever changes those fields
// controls the ring's pulse.
R.DrawImageScaled(Game.imgAttackRing800, ringPoint.X, ringPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfAttackRing), ShaderType.Normal, 0f, 0f, World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
}
if (drawAttackRangeToo) {
// Insta-fire shots preview as a beam from the ship to the cursor. The animator is advanced here by
// the frame delta so the beam image animates while it is shown.
if (shipSystem.TypeData.ShotType.GetData().UsesInstaFireAnimation) {
ShotTypeData data = shipSystem.TypeData.ShotType.GetData();
data.AnimatorToCopy_Friend.UpdateNonSim(Game.Instance.GameDeltaTime);
Shot.DrawBeam(R, this.WorldLocation, ZenmevelMouseInput.Instance.WorldPoint.ToVector2(), ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, ColorMath.WhiteHalfA, data.Type, data.BeamWidthMultiplier * drawScale, data.AnimatorToCopy_Friend.Image, DrawLayer.Combat_SpaceGridBySeries);
} else {
// Adding 90 degrees to the ship-to-cursor angle gives the rotation used for every shot image in
// the dotted preview line.
double cursorAngle = Mat.AngleBetweenPointsDegreesDouble(this.WorldLocation, ZenmevelMouseInput.Instance.WorldPoint.ToVector2());
float shotAngle = (float)Mat.SafeAngleAddDegrees(cursorAngle, 90.0);
ZenmevelPoint shotPoint = ZenmevelMouseInput.Instance.WorldPoint;
int attackRange = shipSystem.GetAttackRange(RangeCheckType.Display, true);
IGameImage gameImage = null;
// Uses the friendly animator's current frame when one exists, and falls back to the single
// friendly image otherwise.
if (shipSystem.TypeData.ShotType.GetData().AnimatorToCopy_Friend != null) {
gameImage = shipSystem.TypeData.ShotType.GetData().AnimatorToCopy_Friend.Image;
}
if (gameImage == null) {
gameImage = shipSystem.TypeData.ShotType.GetData().SingleImage_Friend;
}
// The first image goes at the cursor, then each step moves 50 units back toward the ship. At a
// distance of 170, images are drawn at 170, 120 and 70; the loop stops at 20 because that is
// within one spacing of the ship. The cap of 500 steps limits the line to 25,000 units.
int shotSpacing = Mathf.RoundToInt(50f * drawScale);
int remainingDistance = Mat.ApproxDistanceBetweenPointsFast(this.WorldLocation, shotPoint.ToVector2(), 0);
for (int j = 0; j < 500; j++) {
if (remainingDistance <= shotSpacing) break;
R.DrawImageScaled(gameImage, shotPoint.X, shotPoint.Y, ColorMath.White, ShaderType.Normal, shotAngle, 0f, drawScale, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.Combat_SpaceGridBySeries);
remainingDistance -= shotSpacing;
shotPoint = Mat.GetPointFromCircleCenterD(ZenmevelPoint.FromUnityVector2(this.WorldLocation), remainingDistance, cursorAngle);
}
}
}
}
}
}
// The explosion plays during the action display, centred on the player ship. It stops once either
// its radius or its alpha is zero or less.
if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0f && World.Instance.CurrentCombat.AbilityExplosion_Radius > 0f && World.Instance.CurrentCombat.AbilityExplosion_Alpha > 0f) {
// Radius 1200 gives 1200 / 300 / 4 * 1.5 = 1.5. The passes below use 2.25 (squared) at full alpha,
// 3.0 (doubled) at a quarter alpha, 4.5 (tripled) at alpha / 15, and 1.5 at full alpha. Below 1,
// squaring shrinks the value: radius 400 gives 0.5 and a squared pass of 0.25.
float explosionScale = World.Instance.CurrentCombat.AbilityExplosion_Radius / 300f / 4f;
explosionScale *= 1.5f;
ZenmevelPoint explosionPoint = ZenmevelPoint.FromUnityVector2(this.WorldLocation);
//outer
R.DrawImageScaled(Game.imgAbilityExplosion_Outer, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha), ShaderType.Normal, 0f, 0f, explosionScale*explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//inner
R.DrawImageScaled(Game.imgAbilityExplosion_Inner, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha), ShaderType.Normal, 0f, 0f, explosionScale*explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//orange 
R.DrawImageScaled(Game.imgAbilityExplosion_Orange, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha), ShaderType.Additive, 0f, 0f, explosionScale*explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//outer
R.DrawImageScaled(Game.imgAbilityExplosion_Outer, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha / 4f), ShaderType.Normal, 0f, 0f, explosionScale + explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//inner
R.DrawImageScaled(Game.imgAbilityExplosion_Inner, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha / 4f), ShaderType.Normal, 0f, 0f, explosionScale + explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//orange 
R.DrawImageScaled(Game.imgAbilityExplosion_Orange, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha / 4f), ShaderType.Additive, 0f, 0f, explosionScale + explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//outer
R.DrawImageScaled(Game.imgAbilityExplosion_Outer, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha / 15f), ShaderType.Normal, 0f, 0f, explosionScale + explosionScale + explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//outer
R.DrawImageScaled(Game.imgAbilityExplosion_Outer, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha), ShaderType.Normal, 0f, 0f, explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//inner
R.DrawImageScaled(Game.imgAbilityExplosion_Inner, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha), ShaderType.Normal, 0f, 0f, explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
//orange 
R.DrawImageScaled(Game.imgAbilityExplosion_Orange, explosionPoint.X, explosionPoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, World.Instance.CurrentCombat.AbilityExplosion_Alpha), ShaderType.Additive, 0f, 0f, explosionScale, DrawFrom.CenterGameUnits, DrawLayer.Combat_SpaceGridBySeries);
// Fades while drawing. Once the timer runs out, alpha drops 3 per second; in the last 0.4 seconds
// it drops 1 per second; before that it holds. When alpha reaches zero, the check above stops the
// draw.
if (World.Instance.CurrentCombat.AbilityExplosion_CurrentTimeRemaining <= 0f) {
World.Instance.CurrentCombat.AbilityExplosion_Alpha -= (Game.Instance.GameDeltaTime * 3f);
} else if (World.Instance.CurrentCombat.AbilityExplosion_CurrentTimeRemaining <= 0.4f) {
World.Instance.CurrentCombat.AbilityExplosion_Alpha -= Game.Instance.GameDeltaTime;
}
}
}
// Ships that never render still let the player overlays above run, but skip popups, timers and all
// body drawing.
if (this.Design.TypeData.NeverRenders) return;
// Popups show only in the planning phase, before movement is committed, and only when battle
// popups are enabled in settings.
if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0f && !World.Instance.CurrentCombat.NextTurn_HasSetMovement && Game.Instance.GameSettings.ShowBattlePopups) {
string text = "";
// A newline is added only when text already exists, so the combined popup never starts with a
// blank line.
if (this.ShieldDamageDoneToOrByPlayerThisTurnNonSim > 0f) {
// The "#,##0" format shows whole numbers with thousands separators, for example 12,345.
text += string.Format(Language.Current.GetValue("ShieldDamageDealth"), this.ShieldDamageDoneToOrByPlayerThisTurnNonSim.ToString("#,##0"));
}
if (this.HullDamageDoneToOrByPlayerThisTurnNonSim > 0f) {
if (text.Length > 0) text += "\n";
text += string.Format(Language.Current.GetValue("HullDamageDealth"), this.HullDamageDoneToOrByPlayerThisTurnNonSim.ToString("#,##0"));
}
// The line appears when the ship began combat with escape pods available and that availability has
// since changed.
if (this.escapePodsAvailableAtStart && this.escapePodsAvailableAtStart != this.escapePodsAvailable) {
if (text.Length > 0) text += "\n";
text += string.Format(Language.Current.GetValue("EscapePodsActivated"));
// The escape pod line shows for this planning phase; the start flag is cleared once it ends, so later turns do not repeat it.
this.escapePodsPopupShownNonSim = true;
}
for (int k = 0; k < this.ModifiersTriggeredByPlayerNonSim.Count; k++) {
if (text.Length > 0) text += "\n";
text += this.ModifiersTriggeredByPlayerNonSim[k];
}
// The withdraw and docking turn lines show only above the player ship, using counts recorded for
// the previous turn.
if (this == World.Instance.CurrentCombat.PlayerShip && World.Instance.CurrentCombat.NonSimWithdrawTurnsAddedLastTurn > 0) {
if (text.Length > 0) text += "\n";
text += string.Format(Language.Current.GetValue("WithdrawTurnsAdded"), World.Instance.CurrentCombat.NonSimWithdrawTurnsAddedLastTurn);
}
if (this == World.Instance.CurrentCombat.PlayerShip && World.Instance.CurrentCombat.NonSimDockingTurnsAddedLastTurn_FromDMG > 0) {
if (text.Length > 0) text += "\n";
text += string.Format(Language.Current.GetValue("DockingTurnsAdded_FromDMG"), World.Instance.CurrentCombat.NonSimDockingTurnsAddedLastTurn_FromDMG);
}
if (this == World.Instance.CurrentCombat.PlayerShip && World.Instance.CurrentCombat.NonSimDockingTurnsAddedLastTurn_FromAbilityUse > 0) {
if (text.Length > 0) text += "\n";
text += string.Format(Language.Current.GetValue("DockingTurnsAdded_FromAbilityUse"), World.Instance.CurrentCombat.NonSimDockingTurnsAddedLastTurn_FromAbilityUse);
}
// Shown above the ship the player is redocking to. Remaining time is turned into turns at 2.5 per
// turn and rounded up, so threshold 6 with 1.5 spent gives 4.5 / 2.5 = 1.8, shown as 2.
if (World.Instance.CurrentCombat.PlayerShip != null && this == World.Instance.CurrentCombat.PlayerShip.CurrentRedockingTarget && World.Instance.CurrentCombat.PlayerShip.CurrentRedockingCountdownThreshold - World.Instance.CurrentCombat.PlayerShip.TimeSpentRedocking > 0f) {
if (text.Length > 0) text += "\n";
text += string.Format(Language.Current.GetValue("TurnsLeftToDock"), UnityEngine.Mathf.CeilToInt((World.Instance.CurrentCombat.PlayerShip.CurrentRedockingCountdownThreshold - World.Instance.CurrentCombat.PlayerShip.TimeSpentRedocking) / 2.5f));
}
if (text.Length > 0) {
// The world location is converted to a screen point because the text is drawn in screen units. The
// player ship's text uses the larger 24-size font.
ZenmevelPoint textPoint = Game.Instance.PointToCursor(ZenmevelPoint.FromUnityVector2(this.WorldLocation));
R.DrawSpriteTextAutosized(text, textPoint.X, textPoint.Y, 10000, 0, 0, AnchorLocation.Center, ColorMath.White, (Combat.PlayerShip == this) ? BitmapFontType.GameFontWhite24_WithBlackDropShadow : BitmapFontType.GameFontWhite20_WithBlackDropShadow, 14f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false, null, SpriteText.Alignment_Type.Center, DrawLayer.Combat_ShipTitles);
}
} else if (this.escapePodsPopupShownNonSim) {
this.escapePodsAvailableAtStart = false;
this.escapePodsPopupShownNonSim = false;
}
// Both hit-flash timers count down here, before any cloak check can return, and are clamped at
// zero. The flash draws further down read them.
if (this.RemainingRecentlyHitShieldsEffectNonSim > 0f) {
this.RemainingRecentlyHitShieldsEffectNonSim -= Game.Instance.GameDeltaTime;
if (this.RemainingRecentlyHitShieldsEffectNonSim <= 0f) {
this.RemainingRecentlyHitShieldsEffectNonSim = 0f;
}
}
if (this.RemainingRecentlyHitHullEffectNonSim > 0f) {
this.RemainingRecentlyHitHullEffectNonSim -= Game.Instance.GameDeltaTime;
if (this.RemainingRecentlyHitHullEffectNonSim <= 0f) {
this.RemainingRecentlyHitHullEffectNonSim = 0f;
}
}
// Cloaked ships hostile to the player are not drawn at all. Hostile Shadow ships are drawn only
// when the player's side has at least one Shadow ship of its own.
switch (this.CloakingType) {
case global::CloakingType.Cloaking:
if (this.Side.GetIsHostileTowardsPlayer()) return;
break;
case global::CloakingType.Shadow:
if (this.Side.GetIsHostileTowardsPlayer()) {
bool foundIt = false;
// The captured flag makes the callback return early once a match is found, because the iteration
// itself cannot be stopped from inside the delegate.
Combat.GetPlayerSide().DoForShips(delegate(Ship drone) {
if (foundIt) return;
if (drone.CloakingType != global::CloakingType.Shadow) return;
foundIt = true;
});
if (!foundIt) return;
}
break;
}
var shipColor = ColorMath.White;
var drawScale2 = 1f;
// Enlarges ships when zoomed out. Zoom 0.5 gives a scale of 1.5 and a drawSize of 0.75, which is
// not above 1, so the scale of 1.5 is kept.
if (Game.Instance.Zoom < 1f) {
drawScale2 += (1f - Game.Instance.Zoom) * 1f;
float drawSize = drawScale2 * Game.Instance.Zoom;
if (drawSize > 1f) {
//So then we need to force a higher render size, and we can do this by setting the bypass
R.SkipRenderScaleForActualScale = true;
drawScale2 = 1f;
}
}
bool isWarpingIn = this.GetIsWarpingInSim();
if (!isWarpingIn) {
// Fade-in lasts one second and scales the ship along with its alpha. With 0.25 seconds left, both
// are 0.75.
if (this.RemainingFadeInTime > 0f) {
float fadeAlpha = 1f - this.RemainingFadeInTime / 1f;
shipColor = ColorMath.FromAlphaAndColor(shipColor, fadeAlpha);
drawScale2 = drawScale2 * fadeAlpha;
} else if (this.TimeSpentRedocking > 0f && !this.Design.TypeData.IsFlagshipType) {
//full fade after a half-second in
float fadeAlpha = 1f - this.TimeSpentRedocking / 0.5f;
shipColor = ColorMath.FromAlphaAndColor(shipColor, fadeAlpha);
}
}
Vector2 worldLocation = this.WorldLocation;
// All body drawing is nested under this check, so a ship with a negative x draws no body, shields
// or overlays.
if (worldLocation.x >= 0f) {
// Adds 90 degrees to the ship's angle to match the sprite orientation. The same facing is used for
// every body-aligned draw below.
float facingDegrees = (float)Mat.SafeAngleAddDegrees(90.0, Mat.RadiansToDegrees((float)this.CurrentAngleRadians));
// While warping in, the unlit image is offset from the ship along facing + 90 by 3000 units for
// each second of fade left. With 0.5 seconds left, the offset is 1500 units, shrinking to zero as
// the fade ends.
if (isWarpingIn) {
this.SetHueVariables(false);
R.NextHueShift = this.nextHueShift;
if (this.RemainingFadeInTime <= 0) Game.Instance.PlayRandomSound(SoundType.GeneralSound, new string[] { "WarpOut1", "WarpOut2", "WarpOut3", });
float warpDistance = 3000 * (this.RemainingFadeInTime / 1f);
if (warpDistance < 0f) warpDistance = 0f;
float directionD = Mat.SafeAngleAddDegrees(facingDegrees, 90);
ZenmevelPoint warpingAtPoint = Mat.GetPointFromCircleCenterD(ZenmevelPoint.FromUnityVector2(worldLocation), warpDistance, directionD);
float warpingInFacing = facingDegrees;
var imageToDraw = this.Design.TypeData.UnlitImage;
R.DrawImageScaled(imageToDraw, warpingAtPoint.X, warpingAtPoint.Y, shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, warpingInFacing, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
} else {
bool isLeavingAtLightspeed = false;
// A ship leaves at lightspeed once combat has concluded with its hull above zero, if it is the
// player ship or its type asks for that exit.
if (this.GetCurrentHullStrength() > 0f && World.Instance.CurrentCombat.GetCombatConclusion() != ContractConclusionType.NotConcluded) {
if (this == World.Instance.CurrentCombat.PlayerShip) isLeavingAtLightspeed = true;
if (this.Design.TypeData.DoesNonPlayerStyleMoveToLightspeedAfterCombat) isLeavingAtLightspeed = true;
}
if (isLeavingAtLightspeed) {
this.SetHueVariables(false);
R.NextHueShift = this.nextHueShift;
bool isPlayerShip = Combat.PlayerShip == this;
if (this.workingTimeAtLightspeed <= 0) Game.Instance.PlayRandomSound(SoundType.GeneralSound, new string[] { "WarpOut1", "WarpOut2", "WarpOut3", });
float lightspeedAngle;
// workingTimeAtLightspeed is used as the distance travelled and grows faster as it rises. At 0 it
// grows 600 per second, at 100 it grows 600 * 2 = 1200 per second, and at 1000 it grows 600 * 101
// = 60,600 per second. It stops growing at 3000.
if (this.workingTimeAtLightspeed < 3000) {
float diff = 1f + ((this.workingTimeAtLightspeed / 1000) * (this.workingTimeAtLightspeed / 1000) * 100);
this.workingTimeAtLightspeed += Game.Instance.GameDeltaTime * (600f * diff);
} else {
//if a ship gets far enough out, just destroy them (so we don't end up with a thousand-billion ships flying off into infinity and slowing the game down a lot)
if (!isPlayerShip) this.HullStrengthLost = this.GetMaxHullStrength() + 10;
}
// Flies along facing - 90, the opposite direction from the warp-in offset.
lightspeedAngle = Mat.SafeAngleAddDegrees(facingDegrees, -90);
ZenmevelPoint point = Mat.GetPointFromCircleCenterD(ZenmevelPoint.FromUnityVector2(worldLocation), this.workingTimeAtLightspeed, lightspeedAngle);
// The player ship uses its lightspeed image. Other ships use the lit animator's frame, or the
// unlit image when there is no animator.
var imageToDraw = isPlayerShip ? this.Design.TypeData.LightspeedImage :
this.LitAnimator == null ? this.Design.TypeData.UnlitImage :
this.LitAnimator.Image;
R.DrawImageScaled(imageToDraw, point.X, point.Y, shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, facingDegrees, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
} else {
// Visible cloaked or Shadow ships draw only their shadow image, or a half-alpha tinted silhouette,
// and then return. This skips cones, shields, overlays and the scale-bypass reset at the end.
switch (this.CloakingType) {
case global::CloakingType.Cloaking:
case global::CloakingType.Shadow:
if (this.Design.TypeData.ShadowImage != null) {
this.SetHueVariables(false);
R.NextHueShift = this.nextHueShift;
R.DrawImageScaled(this.Design.TypeData.ShadowImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, facingDegrees, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
} else {
R.DrawImageScaled(this.Design.TypeData.UnlitImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor((this.CloakingType == global::CloakingType.Cloaking) ? ColorMath.Black : ColorMath.Purple, 0.5f), ShaderType.Experimental, facingDegrees, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
}
return;
}
this.SetHueVariables(false);
R.NextHueShift = this.nextHueShift;
// In delivery-style smuggling runs, wandering spy probes show a red range image at 0.35 scale on
// the underlay layer.
if (this.Design.TypeData.IsSpyProbe && this.Flock.Behavior == FlockBehaviorType.Wanderer && Combat.Scenario.GetData().IsDeliveryStyleSmugglingRun) {
R.DrawImageScaled(Game.animSpyDroneRange.Image, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.Red, ShaderType.Normal, facingDegrees, 0f, drawScale2 * 0.35f, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: DrawLayer.Combat_ShipsUnderlaysBySeries);
}
// Draws a firing cone for each system whose cone has a positive width. The image is rotated to
// facing + start + width / 2, so a cone starting at -30 with width 60 is centred on the facing.
for (int i = 0; i < this.Systems.Count; i++) {
ShipSystem shipSystem = this.Systems[i];
if (shipSystem.TypeData.Cone.GetData().AngularWidthDegrees <= 0) {
continue;
}
bool isHueShifted = false;
float hueShift = 0f;
// Hostile ships add 0.5 to the hue and long-range systems add 0.2, so a hostile long-range cone
// gets 0.7. Unshifted cones keep the ship hue loaded earlier and use the normal shader.
if (this.Side.GetIsHostileTowardsPlayer()) {
hueShift = 0.5f;
isHueShifted = true;
}
if ((int)shipSystem.TypeData.RangeLiteral >= 18) {
hueShift += 0.2f;
isHueShifted = true;
}
if (isHueShifted) R.NextHueShift = hueShift;
var image = shipSystem.TypeData.Cone.GetData().Image;
ShaderType shaderType;
if (isHueShifted) {
    shaderType = ShaderType.HSV;
} else {
    shaderType = ShaderType.Normal;
}
R.DrawImageScaled(image, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(ColorMath.White, this.FiringConeOpacity), shaderType, (float)Mat.SafeAngleAddDegrees(facingDegrees, shipSystem.TypeData.LimitedAngleConeStartDegrees + (float)(shipSystem.TypeData.Cone.GetData().AngularWidthDegrees / 2)), 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: isHueShifted ? DrawLayer.Combat_AttackRangesBySeries : DrawLayer.Combat_AttackRangesBySeries);
}
switch (this.CloakingType) {
case global::CloakingType.Cloaking:
// The cloak shimmer's scale swings between 1.1 and 1.3 of the ship scale, following a sine of time
// at 8 radians per second.
R.DrawImageScaled(this.Design.TypeData.UnlitImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor((this.CloakingType == global::CloakingType.Cloaking) ? ColorMath.LightBlue : ColorMath.LightPurple, 0.5f), ShaderType.Experimental, facingDegrees, 0f, drawScale2 * (1.2f + UnityEngine.Mathf.Sin(UnityEngine.Time.time * 8f) * 0.1f), false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
break;
}
// Compares against the value stored on the previous call. A drop to zero starts a 0.5-second
// fade-out, and a rise from zero starts a 0.5-second fade-in.
float shieldStrength = this.GetCurrentShieldStrength();
if (shieldStrength != workingLastShieldValue) {
if (shieldStrength <= 0f && workingLastShieldValue > 0f) {
workingLastShieldFadeOutTime = 0.5f;
workingLastShieldFadeInTime = 0f;
} else if (workingLastShieldValue <= 0 && shieldStrength > 0f) {
workingLastShieldFadeOutTime = 0f;
workingLastShieldFadeInTime = 0.5f;
}
workingLastShieldValue = shieldStrength;
}
if (shieldStrength > 0f) {
// Below 25% shield, the base alpha scales down and the secondary alpha is 0.1: 10% gives 0.4 and
// 0.1. Otherwise the secondary alpha is perc - 0.25 with a floor of 0.1, so 80% gives 0.55 and 30%
// gives 0.1.
float perc = shieldStrength / this.GetMaxShieldStrength();
float alpha = 1f;
float secondaryImageAlpha = 0f;
if (perc < 0.25f) {
alpha *= perc / 0.25f;
secondaryImageAlpha = 0.1f;
} else if (alpha >= 1f) {
secondaryImageAlpha = perc - 0.25f;
if (secondaryImageAlpha < 0.1f) secondaryImageAlpha = 0.1f;
}
// Both timers count down together while either one is positive, so both end at or below zero until
// the next transition restarts one.
if (workingLastShieldFadeOutTime > 0 || workingLastShieldFadeInTime > 0) {
workingLastShieldFadeOutTime -= Game.Instance.GameDeltaTime;
workingLastShieldFadeInTime -= Game.Instance.GameDeltaTime;
}
if (workingLastShieldFadeOutTime <= 0 && workingLastShieldFadeInTime <= 0) {
if (alpha > 0f) {
R.DrawImageScaled(this.Design.TypeData.ShieldImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(shipColor, alpha * secondaryImageAlpha), ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
if (secondaryImageAlpha > 0f) {
//SECONDARY
R.DrawImageScaled(this.Design.TypeData.ShieldImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(shipColor, secondaryImageAlpha), ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer + 1);
}
}
} else {
// Multiplier used during a transition. A fade-out with 0.25 seconds left gives 0.5; a fade-in with
// 0.1 seconds left gives 0.8.
float changingAlphaOpposite = 1f;
if (workingLastShieldFadeOutTime > 0f) changingAlphaOpposite = workingLastShieldFadeOutTime / 0.5f;
else changingAlphaOpposite = 1f - (workingLastShieldFadeInTime / 0.5f);
if (alpha > 0f) {
R.DrawImageScaled(this.Design.TypeData.ShieldImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(shipColor, alpha * secondaryImageAlpha * changingAlphaOpposite), ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
if (secondaryImageAlpha > 0f) {
//SECONDARY
R.DrawImageScaled(this.Design.TypeData.ShieldImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(shipColor, secondaryImageAlpha * changingAlphaOpposite), ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer + 1);
}
}
}
if (this.RemainingRecentlyHitShieldsEffectNonSim > 0f) {
// The flash strengthens as the timer runs down, up to 0.75. With 0.2 seconds left it is 0.375, and
// it is further scaled by the shield-percentage alpha.
float alpha2 = 1f - this.RemainingRecentlyHitShieldsEffectNonSim / 0.4f;
alpha2 = alpha2 * 0.75f;
R.DrawImageScaled(this.Design.TypeData.ShieldImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(ColorMath.Red, alpha * alpha2), ShaderType.Experimental, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
}
}
if (this.Design.TypeData.SpinningUnderlayImage != null) {
// A sum over 360 is wrapped back by a single subtraction of 360.
float underlayRotation = this.SpinningUnderlayRotationDegrees + facingDegrees;
if (underlayRotation > 360f) underlayRotation -= 360f;
R.DrawImageScaled(this.Design.TypeData.SpinningUnderlayImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, underlayRotation, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
}
bool drawLitAsOverlay = false;
// Uncaptured powerups draw their inactive image. Moving ships with a lit animator draw the lit
// frame, or the unlit image when the animator is a transparent overlay drawn later. Everything
// else draws the unlit image.
if (this.Design.TypeData.IsPowerup && !this.IsCaptured) {
R.DrawImageScaled(this.Design.TypeData.InactiveImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
} else if (this.IsShipTryingToMoveNonSim && this.LitAnimator != null) {
drawLitAsOverlay = this.Design.TypeData.TreatLitAnimatorAsTransparentOverlay;
if (!drawLitAsOverlay) {
R.DrawImageScaled(this.LitAnimator.Image, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
// Sets a 0.5-second grace period that the overlay step below counts down after movement stops.
this.TimeSinceLitAnimatorWasNotDesiredToBeDrawn = 0.5f;
} else {
R.DrawImageScaled(this.Design.TypeData.UnlitImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
this.TimeSinceLitAnimatorWasNotDesiredToBeDrawn = 0.5f;
}
} else {
R.DrawImageScaled(this.Design.TypeData.UnlitImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
}
if (this.Design.TypeData.DamageMask != null) {
int damageIndex = -1;
// Picks a damage mask from hull percentage. 95% draws none, 80% uses index 0, 60% index 1, 40%
// index 2, 20% index 3 and 5% index 4. An index past the mask's image count draws nothing.
float hullPercent = (float)this.GetCurrentHullStrength() / this.GetMaxHullStrength();
if (hullPercent <= 0.1f) {
damageIndex = 4;
} else if (hullPercent <= 0.3f) {
damageIndex = 3;
} else if (hullPercent <= 0.5f) {
damageIndex = 2;
} else if (hullPercent <= 0.7f) {
damageIndex = 1;
} else if (hullPercent <= 0.9f) {
damageIndex = 0;
}
if (damageIndex >= 0 && damageIndex < this.Design.TypeData.DamageMask.Images.Length) {
R.DrawImageScaled(this.Design.TypeData.DamageMask.Images[damageIndex], UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.White, ShaderType.Normal, facingDegrees, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
}
}
if (this.flagshipAbility != null) {
R.DrawImageScaled(this.Design.TypeData.UnlitImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.PurpleHalfA, ShaderType.Experimental, facingDegrees, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
}
if (this.RemainingRecentlyHitHullEffectNonSim > 0f) {
// Hull hit flash uses the same timing as the shield flash, up to 0.75 alpha, in red over the unlit
// image.
float alpha3 = 1f - this.RemainingRecentlyHitHullEffectNonSim / 0.4f;
alpha3 *= 0.75f;
R.DrawImageScaled(this.Design.TypeData.UnlitImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(ColorMath.Red, alpha3), ShaderType.Experimental, facingDegrees, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
}
if (this.Design.TypeData.TreatLitAnimatorAsTransparentOverlay && this.LitAnimator != null) {
// The overlay draws while the ship moves, and keeps drawing afterwards until the grace timer runs
// out. The timer counts down only while the turn's action display is running.
if (drawLitAsOverlay || this.TimeSinceLitAnimatorWasNotDesiredToBeDrawn > 0f) {
if (!drawLitAsOverlay) {
if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0f) this.TimeSinceLitAnimatorWasNotDesiredToBeDrawn -= Game.Instance.GameDeltaTime;
}
R.DrawImageScaled(this.LitAnimator.Image, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), shipColor, this.useHSV ? ShaderType.HSV : ShaderType.Normal, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
}
}
// Mode glow for ships not on the player's side. Hostile ships glow red only when the all-enemies
// glow setting is on or the type may be a centerpiece; other ships glow yellow.
if (this.Design.TypeData.ModeImage != null && this.Flock != null && this.Side.SideType != CombatSideType.Player) {
Color modeColor = ColorMath.White;
bool drawIt = false;
if (this.Side.SideType != CombatSideType.Player) {
drawIt = true;
if (this.Side.GetIsHostileTowardsPlayer()) {
if (Game.Instance.GameSettings.ShowRedGlowOnAllEnemies || this.Design.TypeData.MayBeCenterpiece) modeColor = ColorMath.Red;
else drawIt = false;
} else modeColor = ColorMath.Yellow;
}
if (drawIt) {
// Two additive pulses with different rates. Their alpha ranges are -0.3 to 0.7 and 0.1 to 0.7.
R.DrawImageScaled(this.Design.TypeData.ModeImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(modeColor, (0.2f + Mathf.Sin(UnityEngine.Time.time * 12) * 0.5f)), ShaderType.Additive, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
R.DrawImageScaled(this.Design.TypeData.ModeImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.FromAlphaAndColor(modeColor, (0.4f + Mathf.Sin(UnityEngine.Time.time * 8) * 0.3f)), ShaderType.Additive, facingDegrees, 0f, drawScale2, false, false, true, DrawFrom.CenterGameUnits, AnchorLocation.Center, drawLayer);
}
}
// Ships the player is currently targeting get a half-alpha red tint over the unlit image.
if (this.GetIsCurrentTargetOfPlayer()) {
R.DrawImageScaled(this.Design.TypeData.UnlitImage, UnityEngine.Mathf.RoundToInt(worldLocation.x), UnityEngine.Mathf.RoundToInt(worldLocation.y), ColorMath.RedHalfA, ShaderType.Experimental, facingDegrees, 0f, drawScale2, FlipX: false, FlipY: false, SkipEffectivePositioning: true, DrawFrom: DrawFrom.CenterGameUnits, RotationAnchor: AnchorLocation.Center, Layer: drawLayer);
}
// Clears the render-scale bypass set at the zoom step, so later draws that reach this point use
// normal scaling.
R.SkipRenderScaleForActualScale = false;
}
}
}
}
}
