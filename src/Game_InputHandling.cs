/*
 * Turns the first key-down of each bound action into game behaviour, and records which binds are
 * held. OnKeyDownFirst runs a press through gates in a fixed order: disabled input, an active
 * narrative scene, a running cutscene, then the bind's input context and the run state. Only a
 * press that passes all of them reaches the big switch, which toggles debug switches, drives
 * window keyboard navigation, edits next-turn combat orders, queues ability uses and rebalances
 * flagship power. Tap-tracking fields persist on the instance between calls, and cancel handling
 * stamps EscapeMenu's LastTimeAWindowCanceled. LogKeyDown separately marks a bind as held and
 * switches the control mode to the sending device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public partial class Game
{
    /// <summary>
    /// Handles the first key-down of a bind, which may come from keyboard or gamepad as given by
    /// Source. The early returns are ordered so that narrative and cutscene handling override
    /// everything else, and the context check runs only after them.
    /// </summary>
    public void OnKeyDownFirst(KeyBind Bind, InputSource Source)
    {
        // The whole body is wrapped so that any exception in a handler is logged with the bind and
        // source and then swallowed; a failing bind never propagates to the input caller.
        try
        {
            if (this.ShouldDisableInput)
                return;
            // Later code reads GameSettings through both Instance and Game.Instance, so without
            // this guard the context lookup below would dereference null.
            if (Instance == null || Instance.GameSettings == null)
                return;

            // While a narrative scene is active only three binds do anything. Cancel clears the
            // current page group, confirm presses the narrative OK button, and screenshot falls
            // through to normal processing; every other bind is dropped.
            if ( NarrativeSceneHandler.GetIsActive() )
            {
                switch(Bind)
                {
                    case KeyBind.Cancel:
                        NarrativeSceneHandler.ClearAllPagesOfCurrentGroup();
                        return;

                    case KeyBind.Ingame_ConfirmOrAction:
                        NarrativeWindow.Instance.DoOKButtonClickBehavior();
                        return;

                    case KeyBind.TakeScreenshot:
                        // This break leaves only the inner switch, so a screenshot press continues
                        // down to the context gate and the TakeScreenshot case below.
                        break;

                    default:
                        return;
                }
            }

            // A running cutscene is handled the same way: Cancel ends it at once, a screenshot
            // falls through to normal handling, and every other bind is ignored.
            if ( Cutscene.CurrentScene != null)
            {
                switch(Bind)
                {
                    case KeyBind.Cancel:
                        Cutscene.CurrentScene.End();
                        return;

                    case KeyBind.TakeScreenshot:
                        break;

                    default:
                        return;
                }
            }

            // Each bind's configured InputContext decides how strict the remaining gates are, so a
            // bind's behaviour can change through its settings entry without touching this switch.
            InputContext context = Game.Instance.GameSettings.Bindings.Bindings[Bind].InputContext;
            switch (context)
            {
                // Binds in these two contexts bypass the full check, so they still work while a
                // menu is open or before a run is Running or Paused.
                case InputContext.UtilityAnytime:
                case InputContext.OnKeyboardNavigableMenu:
                    break;
                default:
                    // Every other context needs CanDoFullInputCheck to be true, no menu showing,
                    // and a run status of exactly Running or Paused; any other status, such as
                    // GameStart, silently drops the press.
                    if (!CanDoFullInputCheck)
                        return;
                    if (Instance.IsMenuShowing)
                        return;
                    if ((Instance.RunStatus != RunStatus.Running && Instance.RunStatus != RunStatus.Paused))
                        return;
                    break;
            }

            bool wasDoubleTap = false;
            bool wasTripleTap = false;


            // Tap tracking keeps the last and next-to-last bind pressed, together with their
            // timestamps. A different bind simply restarts the history with the current time.
            if (this.lastButtonDownFirstBind != Bind)
            { //we're the first key to get this event at all
                this.lastButtonDownFirstBind = Bind;
                this.lastButtonDownFirstTime = DateTime.Now;
            }
            else
            { //otherwise, we're either the second one to trigger, or the fifth
                // The previous timestamp is captured before the fields are overwritten, because
                // the gap from it to now is what decides a double tap.
                DateTime tempTime = this.lastButtonDownFirstTime;
                this.lastButtonDownFirstBind = Bind;
                this.lastButtonDownFirstTime = DateTime.Now;

                // Example: with DoubleTapMilliseconds at 300, presses of the same bind at 0 ms and
                // 250 ms give a 250 ms gap, which is 300 or less, so this is true; a gap of 350 ms
                // would make it false.
                wasDoubleTap = (DateTime.Now - tempTime).TotalMilliseconds <= Instance.GameSettings.DoubleTapMilliseconds;

                if (this.nextToLastButtonDownFirstBind != Bind)
                { //we're the second key to get this event, meaning that we should now set "twice" as true
                    this.nextToLastButtonDownFirstBind = Bind;
                    this.nextToLastButtonDownFirstTime = tempTime;
                }
                else
                { //otherwise, we're the fifth key (since for triples, wasDoubleTap gets set to false when it goes to triple)
                    // Here the bind matches both history slots. tempTime2 holds the older press,
                    // and the slot shifts down so the press just replaced becomes the
                    // next-to-last.
                    DateTime tempTime2 = this.nextToLastButtonDownFirstTime;
                    this.nextToLastButtonDownFirstBind = Bind;
                    this.nextToLastButtonDownFirstTime = tempTime;

                    // A triple tap needs both gaps within the limit. For example, presses at 0,
                    // 200 and 400 ms with a 300 ms limit give gaps of 200 and 200, so the press
                    // counts as a triple tap rather than a double.
                    wasTripleTap = wasDoubleTap && (tempTime - tempTime2).TotalMilliseconds <= Instance.GameSettings.DoubleTapMilliseconds;
                    if (wasTripleTap)
                        wasDoubleTap = false;
                }
            }
            switch (Bind)
            {
                // Network and general debug output are mutually exclusive: turning network output
                // on or off always forces debug output off first.
                case KeyBind.DebugNetwork:
                    this.DebugOutputOn = false;
                    this.NetworkOutputOn = !this.NetworkOutputOn;
                    break;

                case KeyBind.Debug:
                    // The first Debug press clears any debug text that is present without changing
                    // the toggles; only a press with no text pending turns network output off and
                    // flips debug output.
                    if (this.DebugText != "")
                    {
                        this.DebugText = "";
                    }
                    else
                    {
                        this.NetworkOutputOn = false;
                        this.DebugOutputOn = !this.DebugOutputOn;
                    }
                    break;

                // Several of the binds below are gated on IsDeveloperMode inside their case, so in
                // a normal run they pass the earlier gates yet have no effect.
                case KeyBind.ToggleHueShiftingMode:
                    if (Instance.IsDeveloperMode)
                        InHueShiftingMode = !InHueShiftingMode;
                    break;

                case KeyBind.ToggleGUI:
                    this.DisableGUI = !this.DisableGUI;
                    break;

                case KeyBind.ExportEventsSpreadsheet:
                    DoExportEventsSpreadsheet();
                    break;

                // The kerning offsets change by exactly one unit per press, with no bounds, so
                // repeated presses can push them negative or arbitrarily high.
                case KeyBind.Debug_IncrementKerningX:
                    if (Instance.IsDeveloperMode)
                        Instance.DebugKerningX = Instance.DebugKerningX + 1;
                    break;
                case KeyBind.Debug_DecrementKerningX:
                    if (Instance.IsDeveloperMode)
                        Instance.DebugKerningX = Instance.DebugKerningX - 1;
                    break;
                case KeyBind.Debug_IncrementKerningY:
                    if (Instance.IsDeveloperMode)
                        Instance.DebugKerningY = Instance.DebugKerningY + 1;
                    break;
                case KeyBind.Debug_DecrementKerningY:
                    if (Instance.IsDeveloperMode)
                        Instance.DebugKerningY = Instance.DebugKerningY - 1;
                    break;

                case KeyBind.ToggleObserverMode:
                    // Observer mode can only be toggled in developer mode, after game start and
                    // outside combat. Membership of ObserverMode in the enabled conducts set is
                    // the switch, and the message reports the resulting World.ObserverMode value.
                    if (Instance.RunStatus != RunStatus.GameStart && Instance.IsDeveloperMode && World.Instance.CurrentCombat == null)
                    {
                        if (World.Instance.EnabledConducts.Contains(ConductType.ObserverMode))
                            World.Instance.EnabledConducts.Remove(ConductType.ObserverMode);
                        else
                            World.Instance.EnabledConducts.Add(ConductType.ObserverMode);
                        ZenmevelGUIManager.Instance.AddLocalMessage(
                            "Observer mode status now: " + World.Instance.ObserverMode.ToString(), ColorMath.White);
                    }
                    break;
                case KeyBind.StartStopPerFrameDebugger:
                    if (Instance.IsDeveloperMode)
                    {
                        // A negative NumberOfDebuggingStepsRemaining means the per-frame debugger
                        // is off, and zero or more means it is on. This key flips between -1 (off)
                        // and 0 (on with no frames queued).
                        if (Instance.NumberOfDebuggingStepsRemaining >= 0)
                        {
                            Instance.NumberOfDebuggingStepsRemaining = -1;
                        }
                        else
                        {
                            Instance.NumberOfDebuggingStepsRemaining = 0;
                            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Per-frame debugger activated.", Verbosity.Displayed);
                        }
                    }
                    break;
                case KeyBind.NextFrameInPerFrameDebugger:
                    if (Instance.IsDeveloperMode)
                    {
                        // Stepping when the debugger is off both activates it and queues one
                        // frame, going from -1 to 1. When it is already on, each press adds one
                        // more frame, so 2 becomes 3.
                        if (Instance.NumberOfDebuggingStepsRemaining < 0)
                        {
                            Instance.NumberOfDebuggingStepsRemaining = 1;
                            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Per-frame debugger activated.", Verbosity.Displayed);
                        }
                        else
                            Instance.NumberOfDebuggingStepsRemaining++;
                    }
                    break;

                case KeyBind.DebugDoMemoryProfilingSample:
                    if (Instance.IsDeveloperMode)
                        ZenmevelMemoryProfiledType.DoSample("Manually Triggered Sample", true);
                    break;
                case KeyBind.TakeScreenshot:
                    // The capture is only flagged here and happens on the next frame; this is why
                    // narrative and cutscene handling let this bind fall through.
                    this.TakeScreenshotNextFrame = true;
                    break;
                case KeyBind.MarkAllLocalMessagesAsNew:
                    // Each press advances the message log scale. Once its integer value passes 3
                    // it wraps back to Off, and the player is shown a localized message naming the
                    // new scale along with the key that cycles it.
                    ZenmevelGUIManager.Instance.CurrentMessageLogScale++;
                    if ((int)ZenmevelGUIManager.Instance.CurrentMessageLogScale > 3)
                        ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Off;
                    switch (ZenmevelGUIManager.Instance.CurrentMessageLogScale)
                    {
                        case MessageLogScale.Full:
                            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("FullMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)), ColorMath.Gray);
                            break;
                        case MessageLogScale.Normal:
                            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("NormalMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)), ColorMath.Gray);
                            break;
                        case MessageLogScale.Disappears:
                            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("DisappearsMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)), ColorMath.Gray);
                            break;
                        case MessageLogScale.Off:
                            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("OffMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)), ColorMath.Gray);
                            break;
                    }

                    break;
                case KeyBind.DebugReloadLanguageFiles:
                    // The language files are reinitialized with the fixed "en" code, and scenario
                    // and ship type text are then reloaded so that cached strings pick up the new
                    // values.
                    ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("ReloadingLangaugeFiles"), ColorMath.Gold);
                    Language.Initialize("en");
                    ScenarioTypeData.ReloadText();
                    ShipTypeData.ReloadText();
                    break;
                case KeyBind.OpenChatPopup_UKB3:
                    // The chat popup opens only if it is not already due to be drawn, and only if
                    // no textbox has focus or the focused one is the chat's own input, so typing
                    // in another field does not open it.
                    if (!ChatPopup.Instance.ShouldBeDrawnNextGUIFrame && (ZenmevelGUIManager.Instance.ActiveTextbox == null || ZenmevelGUIManager.Instance.ActiveTextbox == ChatPopup.Instance.txtInput))
                        ChatPopup.Instance.Show();
                    break;
                case KeyBind.Ingame_MoveViewportLeft:
                case KeyBind.Ingame_MoveViewportRight:
                case KeyBind.Ingame_MoveViewportDown:
                case KeyBind.Ingame_MoveViewportUp:
                    // Viewport keys go first to the window that holds keyboard input. Otherwise,
                    // outside GameStart, visible windows are tried in AllWindows order and the
                    // first one that reports the key handled stops the search; if none does, the
                    // press has no further effect.
                    if (ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null)
                        ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation(Bind);
                    else //really, check every window
                        if (RunStatus != RunStatus.GameStart)
                        {
                            bool handledThisKeyPress = false;
                            for (int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++)
                            {
                                AbstractZenmevelWindow window = ZenmevelGUIManager.Instance.AllWindows[i];
                                if (!window.ShouldBeDrawnNextGUIFrame)
                                    continue;
                                if (window.HandleKeyboardNavigation(Bind))
                                {
                                    handledThisKeyPress = true;
                                    break;
                                }
                            }
                            if (handledThisKeyPress)
                                break;
                        }

                    break;

                case KeyBind.DebugClearGraphicalEffects:
                    // Only the non-simulation visual collections are cleared, so debris, effects
                    // and floating texts disappear without touching simulated state.
                    Instance.NonSimDebris.Clear();
                    Instance.NonSimEffectsBackground.Clear();
                    Instance.NonSimEffectsPreCentral.Clear();
                    Instance.NonSimEffectsPreForeground.Clear();
                    Instance.NonSimFloatingTexts.Clear();
                    Instance.NonSimPointsLoggedRecently.Clear();
                    break;
                case KeyBind.DebugReloadParticlePatterns:
                    // Particle and bullet pattern data are re-read from disk, and balance stat
                    // changes are parsed again, so edited configuration takes effect without a
                    // restart.
                    ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("ReloadingParticlesAndBullets"), ColorMath.Gold);
                    ParticlePatternData.ReadAllExternalConfigurationDataFromDisk();
                    BulletPatternData.ReadAllExternalConfigurationDataFromDisk();
                    CombatEncounter.ParseInBalanceStatChanges();
                    break;
                case KeyBind.OpenDebugMenu:
                    if (Instance.IsDeveloperMode)
                    {
                        // The developer window toggles: it closes if it is due to be drawn next
                        // frame and opens otherwise.
                        if (DeveloperHijinksWindow.Instance.ShouldBeDrawnNextGUIFrame)
                            DeveloperHijinksWindow.Instance.Close();
                        else
                            DeveloperHijinksWindow.Instance.Show();
                    }
                    break;

                case KeyBind.Pause_UKB3:
                    Instance.DoPauseButtonLogic();
                    break;
                case KeyBind.FastForward_SolarMap_UKB1:
                    Instance.DoFastForwardButtonLogic_SolarMap(true);
                    break;
                case KeyBind.SuperFastForward_SolarMap_UKB1:
                    Instance.DoSuperFastForwardButtonLogic_SolarMap(true);
                    break;

                case KeyBind.IncreaseSpeed_Combat_UKB2:
                    Instance.DoCombatSpeedIncrement();
                    break;
                case KeyBind.DecreaseSpeed_Combat_UKB2:
                    Instance.DoCombatSpeedDecrement();
                    break;
                case KeyBind.PlayerAttackMode_Autofire_Combat_UKB1:
                    // Attack-mode keys act only in non-simulation combat, and only after the
                    // previous turn's action display has finished (remaining time zero or less).
                    if (World.Instance.GetIsInNonSimulationCombat() && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0)
                    {
                        // The first press selects autofire and also marks movement as chosen. A
                        // second press, when autofire is already selected and movement is set,
                        // confirms the attack for the turn.
                        if (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode != PlayerAttackMode.Autofire || !World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                        {
                            if (!World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                            {
                                World.Instance.CurrentCombat.NextTurn_HasSetMovement = true;
                            }
                            World.Instance.CurrentCombat.NextTurn_PlayerAttackMode = PlayerAttackMode.Autofire;
                        }
                        else
                            World.Instance.CurrentCombat.NextTurn_HasSetAttack = true;
                    }
                    break;
                case KeyBind.PlayerAttackMode_SelectedTargets_Combat_UKB1:
                    if (World.Instance.GetIsInNonSimulationCombat() && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0)
                    {
                        // Works like the autofire key, except that the confirming second press
                        // sets HasSetAttack only when at least one target ship has been selected;
                        // with an empty list it does nothing.
                        if (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode != PlayerAttackMode.SelectedTargets || !World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                        {
                            if (!World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                            {
                                World.Instance.CurrentCombat.NextTurn_HasSetMovement = true;
                            }
                            World.Instance.CurrentCombat.NextTurn_PlayerAttackMode = PlayerAttackMode.SelectedTargets;
                        }
                        else if (World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Count > 0)
                            World.Instance.CurrentCombat.NextTurn_HasSetAttack = true;
                    }
                    break;
                case KeyBind.PlayerAttackMode_TargetPoint_Combat_UKB1:
                    if (World.Instance.GetIsInNonSimulationCombat() && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0)
                    {
                        // Target-point mode is only selected here and never confirmed by this key,
                        // so a repeat press just sets the same mode again.
                        if (!World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                        {
                            World.Instance.CurrentCombat.NextTurn_HasSetMovement = true;
                        }
                        World.Instance.CurrentCombat.NextTurn_PlayerAttackMode = PlayerAttackMode.TargetPoint;
                    }
                    break;
                case KeyBind.SkipMovementOrAttack_Combat:
                    if (World.Instance.GetIsInNonSimulationCombat())
                    {
                        if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0)
                        {
                            // The skip key advances one stage per press. With no movement set it
                            // marks movement done; next it switches the attack mode to HoldFire; a
                            // further press confirms the attack.
                            if (World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                            {
                                if (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode != PlayerAttackMode.HoldFire)
                                    World.Instance.CurrentCombat.NextTurn_PlayerAttackMode = PlayerAttackMode.HoldFire;
                                else
                                    World.Instance.CurrentCombat.NextTurn_HasSetAttack = true;
                            }
                            else
                            {
                                World.Instance.CurrentCombat.NextTurn_HasSetMovement = true;
                            }
                        }
                    }
                    break;
                case KeyBind.SelectedTargets_ClearAll_Combat:
                    // The target list can be cleared only in the selected-targets stage: movement
                    // set, mode SelectedTargets, and no action display running.
                    if (World.Instance.GetIsInNonSimulationCombat() && World.Instance.CurrentCombat.NextTurn_HasSetMovement && World.Instance.CurrentCombat.NextTurn_PlayerAttackMode == PlayerAttackMode.SelectedTargets && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0)
                    {
                        World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Clear();
                    }
                    break;
                case KeyBind.SelectedTargets_SelectAllInRange_Combat:
                    if (World.Instance.GetIsInNonSimulationCombat() && World.Instance.CurrentCombat.NextTurn_HasSetMovement && World.Instance.CurrentCombat.NextTurn_PlayerAttackMode == PlayerAttackMode.SelectedTargets && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0)
                    {
                        // Range is taken from the direct-fire weapon at the fleet's current weapon
                        // index. If no weapon exists at that index, the existing selection is left
                        // untouched.
                        ShipSystem attackSystem = World.Instance.CurrentCombat.PlayerShip.GetDirectFireWeaponByIndex(World.Instance.HomeFleet.NextDirectFireWeaponIndex);
                        if (attackSystem != null)
                        {
                            int attackRange = attackSystem.GetAttackRange(RangeCheckType.Display, true);
                            // The list is cleared before refilling, so the result replaces any
                            // earlier selection rather than adding to it.
                            World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Clear();
                            World.Instance.CurrentCombat.PlayerShip.Side.DoForShipsIAmHostileTowards( delegate ( Ship Ship )
                            {
                                // A hostile ship is added only if it is not flagged
                                // NobodyEverAutoTargets, lies within the weapon's display range,
                                // and would take positive DPS from this weapon; failing any check
                                // skips it.
                                if (Ship.Design.TypeData.NobodyEverAutoTargets)
                                    return;
                                if (Mat.ApproxDistanceBetweenPointsFast(World.Instance.CurrentCombat.PlayerShip.WorldLocation, Ship.WorldLocation, attackRange) > attackRange)
                                    return;
                                if (attackSystem.TypeData.GetDPS(World.Instance.CurrentCombat.PlayerShip.Design, World.Instance.CurrentCombat.PlayerShip.Side, World.Instance.CurrentCombat.PlayerShip.PilotType, Ship, true, true) <= 0)
                                    return;
                                World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Add(Ship);
                            } );
                        }
                    }
                    break;

                case KeyBind.SolarMap_TogglePlanetOverlays:
                    if (Instance.RunStatus != RunStatus.GameStart && World.Instance.CurrentCombat == null)
                    {
                        Instance.DisplayingExtraSolarMapData = !Instance.DisplayingExtraSolarMapData;
                    }
                    break;
                case KeyBind.SolarMap_TogglePlanetSidebar:
                    if (Instance.RunStatus != RunStatus.GameStart && World.Instance.CurrentCombat == null)
                    {
                        // The sidebar key toggles between the advanced node details overlay and no
                        // overlay; any other overlay that is showing is replaced by the details
                        // overlay.
                        if (World.Instance.CurrentOverlay == OverlayType.AdvancedNodeDetails)
                            World.Instance.CurrentOverlay = OverlayType.None;
                        else
                            World.Instance.CurrentOverlay = OverlayType.AdvancedNodeDetails;
                    }
                    break;
                case KeyBind.ToggleMinimapSize:
                    // The minimap size cycles Small, Medium, Large, then back to Small, and the
                    // settings are saved to disk on every press, not only on exit.
                    switch (Instance.GameSettings.MinimapSize)
                    {
                        case MinimapSize.Small:
                            Instance.GameSettings.MinimapSize = MinimapSize.Medium;
                            break;
                        case MinimapSize.Medium:
                            Instance.GameSettings.MinimapSize = MinimapSize.Large;
                            break;
                        case MinimapSize.Large:
                            Instance.GameSettings.MinimapSize = MinimapSize.Small;
                            break;
                    }
                    Instance.GameSettings.SaveToDisk();
                    break;
                case KeyBind.ToggleMinimapMode:
                    switch (Instance.GameSettings.MinimapMode)
                    {
                        case MinimapMode.Normal:
                            Instance.GameSettings.MinimapMode = MinimapMode.ColorByTeams;
                            break;
                        case MinimapMode.ColorByTeams:
                            Instance.GameSettings.MinimapMode = MinimapMode.Normal;
                            break;

                    }
                    Instance.GameSettings.SaveToDisk();
                    break;
                case KeyBind.ShowShipDetailedStats:
                    // The detailed stats window opens only during combat, after game start; this
                    // key never closes it.
                    if (Instance.RunStatus != RunStatus.GameStart && World.Instance.CurrentCombat != null)
                    {
                        ShipTypeDetailsWindow.Instance.Show();
                    }
                    break;
                case KeyBind.Ingame_ConfirmOrAction:
                    // Confirm follows the same window-first routing as the viewport keys. The
                    // difference is that a confirm no window consumes is recorded for direct
                    // control.
                    if (ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null)
                        ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation(Bind);
                    else //really, check every window
                    {
                        bool handledThisKeyPress = false;
                        for (int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++)
                        {
                            AbstractZenmevelWindow window = ZenmevelGUIManager.Instance.AllWindows[i];
                            if (!window.ShouldBeDrawnNextGUIFrame)
                                continue;
                            if (window.HandleKeyboardNavigation(Bind))
                            {
                                handledThisKeyPress = true;
                                break;
                            }
                        }
                        if (handledThisKeyPress)
                            break;

                        // The press is not acted on here. Outside GameStart its source is stored
                        // in the waiting array at the bind's integer index, which is presumably
                        // read elsewhere for direct control.
                        if (Instance.RunStatus != RunStatus.GameStart)
                            Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = Source;
                    }
                    break;
                case KeyBind.Cancel:
                    // A cancel that arrives within 200 ms of LastTimeWindowOpened is ignored, so
                    // the same press that opened a window cannot close it straight away.
                    if ((DateTime.Now.AddMilliseconds(-200) <= LastTimeWindowOpened))
                        break;

                    // Called before WindowTakingKeyboardInput is read, presumably to bring that
                    // value up to date for this press.
                    ZenmevelGUIManager.Instance.GetWindowThatIsTakingKeyboardInput();
                    if (ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null)
                    {
                        // If the focused window declines the cancel, the press is not offered to
                        // the other windows and continues on to the combat fallbacks below.
                        if (ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation(Bind))
                        {
                            EscapeMenu.Instance.LastTimeAWindowCanceled = DateTime.Now;
                            break;
                        }
                    }
                    else //really, check every window
                    {
                        bool handledThisKeyPress = false;
                        for (int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++)
                        {
                            AbstractZenmevelWindow window = ZenmevelGUIManager.Instance.AllWindows[i];
                            if (!window.ShouldBeDrawnNextGUIFrame)
                                continue;
                            if (window.HandleKeyboardNavigation(Instance.RunStatus == RunStatus.GameStart ? Bind : KeyBind.Cancel))
                            {
                                handledThisKeyPress = true;
                                EscapeMenu.Instance.LastTimeAWindowCanceled = DateTime.Now;
                                break;
                            }
                        }
                        if (handledThisKeyPress)
                            break;
                    }

                    // When no window consumes cancel, it undoes the most recent combat choice. The
                    // first case that applies wins: leave a concluded combat, un-set movement,
                    // then drop the last movement waypoint. Each case stamps
                    // LastTimeAWindowCanceled.
                    if (Instance.RunStatus != RunStatus.GameStart)
                    {
                        if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.GetCombatConclusion() != ContractConclusionType.NotConcluded)
                        { //this means the combat has ended, but we don't have a continue button, so escape should take us on
                            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(AbilityType.EndCombat);
                            // RelatedBool records whether the combat is ending on or before turn
                            // 1, so the EndCombat handler can tell that case apart.
                            abilityUse.RelatedBool = World.Instance.CurrentCombat.CurrentTurn <= 1;
                            Instance.QueueAbilityUse(abilityUse);
                            EscapeMenu.Instance.LastTimeAWindowCanceled = DateTime.Now;
                        }
                        else if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                        {
                            World.Instance.CurrentCombat.NextTurn_HasSetMovement = false;
                            // Resetting the movement ring's scale and alpha to zero makes the ring
                            // start from nothing when movement is chosen again.
                            World.Instance.CurrentCombat.NextTurn_CurrentScaleOfMovementRing = 0;
                            World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing = 0;
                            EscapeMenu.Instance.LastTimeAWindowCanceled = DateTime.Now;
                        }
                        else if (World.Instance.CurrentCombat != null && !World.Instance.CurrentCombat.NextTurn_HasSetMovement && World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count > 0)
                        {
                            // Only the last waypoint is removed, so repeated cancels remove
                            // waypoints one at a time in reverse order of placement.
                            World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.RemoveAt(World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count - 1);
                            EscapeMenu.Instance.LastTimeAWindowCanceled = DateTime.Now;
                        }
                    }
                    break;
                case KeyBind.OpenMenu:
                    // Applies the same 200 ms guard as Cancel, then also refuses to open the menu
                    // while the window manager reports an open window of the kinds queried.
                    if ((DateTime.Now.AddMilliseconds(-200) <= LastTimeWindowOpened))
                        break;
                    if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true))
                        break;

                    if (Instance.RunStatus != RunStatus.GameStart)
                    {
                        // These three cases mirror the Cancel fallbacks, so the escape menu opens
                        // only when Cancel would have had no combat choice to undo.
                        if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.GetCombatConclusion() != ContractConclusionType.NotConcluded)
                        { //this means the combat has ended, but we don't have a continue button, so escape should take us on
                            //in this case, we DON'T want to open the menu, this is escape menu, not don't-have-window menu
                        }
                        else if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.NextTurn_HasSetMovement)
                        {
                            //do nothing in this case
                        }
                        else if (World.Instance.CurrentCombat != null && !World.Instance.CurrentCombat.NextTurn_HasSetMovement && World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count > 0)
                        {
                            //do nothing in this case
                        }
                        else
                            EscapeMenu.Instance.Show();
                    }
                    break;

                case KeyBind.UseSpecialAbility1_UKB1:
                case KeyBind.UseSpecialAbility2_UKB1:
                case KeyBind.UseSpecialAbility3_UKB1:
                case KeyBind.UseSpecialAbility4_UKB1:
                case KeyBind.UseSpecialAbility5_UKB1:
                case KeyBind.UseSpecialAbility6_UKB1:
                case KeyBind.UseSpecialAbility7:
                case KeyBind.UseSpecialAbility8_UKB1:
                case KeyBind.UseSpecialAbility9_UKB1:
                    {
                        // Ability keys do nothing outside combat.
                        if (World.Instance.CurrentCombat == null)
                            break;
                        // The nine ability binds map to zero-based slots 0 to 8; for example,
                        // UseSpecialAbility4_UKB1 becomes slot 3.
                        int whichButton = 0;
                        switch (Bind)
                        {
                            case KeyBind.UseSpecialAbility1_UKB1:
                                whichButton = 0;
                                break;
                            case KeyBind.UseSpecialAbility2_UKB1:
                                whichButton = 1;
                                break;
                            case KeyBind.UseSpecialAbility3_UKB1:
                                whichButton = 2;
                                break;
                            case KeyBind.UseSpecialAbility4_UKB1:
                                whichButton = 3;
                                break;
                            case KeyBind.UseSpecialAbility5_UKB1:
                                whichButton = 4;
                                break;
                            case KeyBind.UseSpecialAbility6_UKB1:
                                whichButton = 5;
                                break;
                            case KeyBind.UseSpecialAbility7:
                                whichButton = 6;
                                break;
                            case KeyBind.UseSpecialAbility8_UKB1:
                                whichButton = 7;
                                break;
                            case KeyBind.UseSpecialAbility9_UKB1:
                                whichButton = 8;
                                break;
                        }
                        // Slots 0 to 2 are always allowed past this check. Slots 3 and up require
                        // either that the previous turn's action display is still running or that
                        // movement has not yet been set.
                        if ((World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0 || !World.Instance.CurrentCombat.NextTurn_HasSetMovement) || whichButton < 3)
                        {
                            // Slots 3 and up also need the special-abilities mechanic to be
                            // enabled and the current scenario not to disable special abilities.
                            // Slots 0 to 2 skip this requirement.
                            bool areFlagshipCustomAbilitiesEnabled = GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().GetIsEnabled();
                            if (World.Instance.CurrentCombat.Scenario.GetData().DisablesSpecialAbilities)
                                areFlagshipCustomAbilitiesEnabled = false;
                            if (areFlagshipCustomAbilitiesEnabled || whichButton < 3)
                            {
                                ShipSystem provider = World.Instance.CurrentCombat.PlayerShip.GetNthSpecialAbility(whichButton);
                                if (provider != null)
                                {
                                    // The queued index is normally the system's position in
                                    // PlayerShip.Systems. Player-directed weapons override it
                                    // below with their position among direct-fire weapons.
                                    int systemIndex = World.Instance.CurrentCombat.PlayerShip.Systems.IndexOf(provider);
                                    AbilityType abilityType = AbilityType.None;
                                    switch (provider.TypeData.Category)
                                    {
                                        case ShipSystemCategory.Weapon:
                                            abilityType = AbilityType.AuthorizeWeaponToFire;
                                            break;
                                        case ShipSystemCategory.DirectUseSystem:
                                            abilityType = AbilityType.UseDirectUseSystem;
                                            break;
                                        case ShipSystemCategory.PlayerDirectedWeapon:
                                            abilityType = AbilityType.SwitchPlayerDirectedWeapon;
                                            systemIndex = World.Instance.CurrentCombat.PlayerShip.GetIndexOfDirectFireWeapon(provider);
                                            break;
                                        case ShipSystemCategory.DroneBay:
                                            abilityType = AbilityType.DeployDrone;
                                            break;
                                    }
                                    // A system whose category matches none of the four cases
                                    // leaves the type at None, and nothing is queued; otherwise
                                    // the system index travels in OriginPoint.X.
                                    if (abilityType != AbilityType.None)
                                    {
                                        QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(abilityType);
                                        abilityUse.OriginPoint.X = systemIndex;
                                        Instance.QueueAbilityUse(abilityUse);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case KeyBind.IncreaseWeaponSystemPower:
                case KeyBind.DecreaseWeaponSystemPower:
                case KeyBind.IncreaseShieldPower:
                case KeyBind.DecreaseShieldPower:
                case KeyBind.IncreaseEnginePower:
                case KeyBind.DecreaseEnginePower:
                    // Power edits need an active combat after game start, an existing home fleet,
                    // and the flagship power management mechanic enabled; otherwise the keys are
                    // ignored silently.
                    if (Instance.RunStatus != RunStatus.GameStart && World.Instance.CurrentCombat != null && World.Instance.HomeFleet != null && GameMechanicType.FlagshipPowerManagement.GetData().GetIsEnabled())
                    {
                        // Twelve points are shared between weapons, shields and engines. For
                        // example, with levels 5, 4 and 2 there is 1 unclaimed point, and with 4,
                        // 4 and 4 there are none.
                        int unclaimedPower = 12 - World.Instance.HomeFleet.NextPowerLevel_Weapons - World.Instance.HomeFleet.NextPowerLevel_Shields - World.Instance.HomeFleet.NextPowerLevel_Engines;
                        switch (Bind)
                        {
                            case KeyBind.IncreaseWeaponSystemPower:
                                // Raising a system is capped at 8. Unclaimed power is used first;
                                // otherwise one point is taken from another system, but only if
                                // that leaves it at 1 or more. Example: with 4, 4, 4, raising
                                // weapons gives 5, 3, 4.
                                if (World.Instance.HomeFleet.NextPowerLevel_Weapons < 8)
                                {
                                    if (unclaimedPower > 0)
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
                                        Instance.PlaySound("Buzz", SoundType.Interface);
                                }
                                else
                                    Instance.PlaySound("Buzz", SoundType.Interface);
                                break;
                            case KeyBind.DecreaseWeaponSystemPower:
                                // Lowering never goes below 1. The freed point is not given to
                                // anything; it simply shows up as unclaimed in the next
                                // calculation.
                                if (World.Instance.HomeFleet.NextPowerLevel_Weapons > 1)
                                    World.Instance.HomeFleet.NextPowerLevel_Weapons--;
                                break;
                            case KeyBind.IncreaseShieldPower:
                                // Shields use the same cap and floor as weapons, drawing first
                                // from unclaimed power, then from weapons, then from engines.
                                if (World.Instance.HomeFleet.NextPowerLevel_Shields < 8)
                                {
                                    if (unclaimedPower > 0)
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
                                        Instance.PlaySound("Buzz", SoundType.Interface);
                                }
                                else
                                    Instance.PlaySound("Buzz", SoundType.Interface);
                                break;
                            case KeyBind.DecreaseShieldPower:
                                if (World.Instance.HomeFleet.NextPowerLevel_Shields > 1)
                                    World.Instance.HomeFleet.NextPowerLevel_Shields--;
                                break;
                            case KeyBind.IncreaseEnginePower:
                                // Engines draw first from unclaimed power, then from weapons, then
                                // from shields, with the same limits.
                                if (World.Instance.HomeFleet.NextPowerLevel_Engines < 8)
                                {
                                    if (unclaimedPower > 0)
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
                                        Instance.PlaySound("Buzz", SoundType.Interface);
                                }
                                else
                                    Instance.PlaySound("Buzz", SoundType.Interface);
                                break;
                            case KeyBind.DecreaseEnginePower:
                                if (World.Instance.HomeFleet.NextPowerLevel_Engines > 1)
                                    World.Instance.HomeFleet.NextPowerLevel_Engines--;
                                break;
                        }
                    }
                    break;
                case KeyBind.CycleWeaponLeft_UKB1:
                    if (World.Instance.CurrentCombat != null)
                    {
                        // The direct-fire weapon index wraps within 0 to 2: going left from 0
                        // gives 2, and going right from 2 gives 0.
                        World.Instance.HomeFleet.NextDirectFireWeaponIndex--;
                        if (World.Instance.HomeFleet.NextDirectFireWeaponIndex < 0)
                            World.Instance.HomeFleet.NextDirectFireWeaponIndex = 2;
                    }
                    break;
                case KeyBind.CycleWeaponRight_UKB1:
                    if (World.Instance.CurrentCombat != null)
                    {
                        World.Instance.HomeFleet.NextDirectFireWeaponIndex++;
                        if (World.Instance.HomeFleet.NextDirectFireWeaponIndex > 2)
                            World.Instance.HomeFleet.NextDirectFireWeaponIndex = 0;
                    }
                    break;
            }
        }
        catch (Exception e)
        {
            // The log line includes the bind and source together with the full exception text, so
            // a failure can be traced back to the key that caused it.
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Bind:" + Bind + " Source:" + Source + " \n" + e.ToString(), Verbosity.Displayed);
        }
    }

    /// <summary>
    /// Marks a bind as held on every key-down, unlike OnKeyDownFirst, but skips this whenever input
    /// is disabled or a cutscene or narrative is active.
    /// </summary>
    public void LogKeyDown(KeyBind Bind, InputSource Source, float PositiveMagnitude)
    {
        if (this.ShouldDisableInput)
            return;
        if (Instance.GetIsCutsceneOrNarrativeActive())
            return;
        // The control mode follows the device that sent the press; sources other than keyboard or
        // gamepad leave it unchanged.
        if (Source == InputSource.Keyboard)
            Instance.GameSettings.CurrentControlMode = ControlMode.KeyboardAction;
        else if (Source == InputSource.Gamepad)
            Instance.GameSettings.CurrentControlMode = ControlMode.GamepadAction;
        // The array is indexed by the bind's integer value and stores which source is holding it.
        ActiveKeyBinds[(int)Bind] = Source;
    }
}
