/*
 * Runs each frame's simulation and routes keyboard and mouse input into game actions.
 * ProcessSimStep drives the frame: it checks the play-time limit, reconnect and idle-disconnect
 * rules, applies direct controls, and runs HandleQueuedAbilityUses. It then sets up the combat
 * turn and runs a bounded number of world sim loops before adding up real seconds played. Input
 * flows through CheckInput, which rebuilds key state and input contexts, and through the two GUI
 * mouse passes. Clicks reach InnerCheckForClickAction, which either acts on a hovered map node or
 * edits the combat NextTurn orders. ProcessSimStep later turns those orders into a queued
 * TriggerPlayerShipMoveAndAttack ability.
 */
using System;
using UnityEngine;
using Steamworks;
using System.Collections.Generic;

public partial class Game
{
    /// <summary>
    /// Returns true when it stops early: either the status is GameStart after the queued abilities
    /// have run, or ProcessSimStepOnPrimaryMachineOnly reports a stop for a loop. Otherwise it
    /// returns false, including when the game is neither running nor paused.
    /// </summary>
    public bool ProcessSimStep()
    {
        bool playTimeExpired = false;
      //Who wants to jump into a world where it's locked and they don't get to play, and they don't know why!
        if (Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost && Instance.RunStatus == RunStatus.Running)
        {
            // The limit is measured from StartedPlayingAt. For example, with a 30-minute limit and
            // play started 31 minutes ago, "now minus 30 minutes" is later than the start, so play
            // has expired. A limit of zero or less switches the check off.
            if ( Instance.GameSettings.NumberOfMinutesToAllowPlay > 0 && World.Instance.StartedPlayingAt < System.DateTime.Now.AddMinutes( -Instance.GameSettings.NumberOfMinutesToAllowPlay ) )
            {
                ZenmevelGUIManager.Instance.StartCentralScreenMessage(Language.Current.GetValue("NumberOfMinutesToAllowPlay_Expired"), 3.0f);
                // Expiry only skips ProcessChangesFromDirectControls further down; queued
                // abilities and sim loops still run.
                playTimeExpired = true;
            }
        }

        // The reconnect prompt is offered at most once every 60 seconds, and only while none of
        // the listed menus or popups would draw. That keeps it from covering a window the player
        // is using.
        if (Instance.ProcessMode == ProcessMode.MultiplayerClient && DisconnectedFromServer && (DateTime.Now - LastTriedReconnect).TotalSeconds > 60f && !SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame && !EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame && !ChatPopup.Instance.ShouldBeDrawnNextGUIFrame && !InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame && !EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame)
        {
            // The timestamp is set before the popup is shown, so the 60-second wait restarts
            // whether or not the player accepts.
            LastTriedReconnect = DateTime.Now;
            ConfirmPopup.Instance.Show(string.Empty, Language.Current.GetValue("Reconnect"), NetworkClientWrapper.Instance.TryReconnect, null);
        }

        // Only the host checks other players for inactivity. Accounts that are not connected, and
        // the host's own account (matched by username against the local profile name), are
        // skipped.
        if (Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
        {
            for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
            {
                PlayerAccount playerAccount = World.Instance.AllPlayerAccounts[i];
                if (!playerAccount.DoNotReferenceOnClient_IsConnected)
                    continue;
                if (playerAccount.Username == Instance.CurrentLocalPlayerProfile.ProfileName)
                    continue;

                if (playerAccount.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity())
                {
                    // The pending-use check stops a second disconnection from being queued on
                    // later frames while the first is still in the queue.
                    if (!Instance.GetAreThereAnyPendingAbilityUsesForEntity(playerAccount, AbilityType.ProcessDisconnectionOfPlayer))
                    {
                        QueuedAbilityUse ability = QueuedAbilityUse.Create(AbilityType.ProcessDisconnectionOfPlayer);
                        ability.SendingPlayerAccountID = playerAccount.PlayerPrimaryKeyID;
                        Instance.QueueAbilityUse(ability);
                    }
                }
            }
        }

        ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();
        // Camera zoom and scroll react only while running, but direct controls and queued
        // abilities are still handled while paused.
        if (this.RunStatus == RunStatus.Running || this.RunStatus == RunStatus.Paused)
        {
            if (this.RunStatus == RunStatus.Running) {
                CheckZoom();
                MouseScroll();
            }
            
            // While the sim is running or paused, the connection status window is closed.
            if (ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame)
                ConnectionStatusWindow.Instance.Close(true);

            if (!playTimeExpired && this.RunStatus != RunStatus.GameStart)
            {
                //This contains the only kind of sim processing that goes quickly. This allows players to interact so quickly that if they have a poor connection, there might be some issues with them sending actions that conflict with what the server is doing!
                ProcessChangesFromDirectControls();
            }
            // This runs before the combat block below, so an ability queued there is executed on
            // the next call, not in this one.
            HandleQueuedAbilityUses();

            // This is checked after the queued abilities have run, so a GameStart status at this
            // point ends the step before any sim loop or combat setup.
            if (Instance.RunStatus == RunStatus.GameStart)
                return true;

            int numberOfLoopsToRun = World.Instance.GetNumberOfSimLoopsToRun();
            if (World.Instance.CurrentCombat != null)
            {
                // A time of zero or less means the previous turn's action display has finished and
                // the player is choosing orders. During that phase exactly one sim loop runs per
                // frame.
                if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0f)
                {
                    numberOfLoopsToRun = 1;
                    // Both flags are set by clicks in InnerCheckForClickAction. Only when both are
                    // set are the orders packed into one ability.
                    if (World.Instance.CurrentCombat.NextTurn_HasSetMovement && World.Instance.CurrentCombat.NextTurn_HasSetAttack)
                    {
                        // Targets that do not match the chosen attack mode are cleared first, so
                        // stale selections or a stale point are not sent with the turn.
                        if (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode != PlayerAttackMode.SelectedTargets)
                            World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Clear();
                        if (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode != PlayerAttackMode.TargetPoint)
                            World.Instance.CurrentCombat.NextTurn_TargetAttackPoint = ZenmevelPoint.ZeroZeroPoint;

                        QueuedAbilityUse ability = QueuedAbilityUse.Create(AbilityType.TriggerPlayerShipMoveAndAttack);
                        ability.OriginPoint = World.Instance.CurrentCombat.NextTurn_TargetAttackPoint;
                        // The ability carries the attack mode as an int, the angle as a float,
                        // target ship IDs in IntsList, and movement waypoints in PointsList in
                        // click order.
                        ability.IntMagnitude = (int)World.Instance.CurrentCombat.NextTurn_PlayerAttackMode;
                        ability.FloatMagnitude = World.Instance.CurrentCombat.NextTurn_PlayerAttackAngleDegrees;
                        for (int i = 0; i < World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Count; i++)
                            ability.IntsList.Add( World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips[i].PrimaryKeyID );
                        for (int i = 0; i < World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count; i++)
                            ability.PointsList.Add( World.Instance.CurrentCombat.NextTurn_TargetMovementLocations[i] );
                        Instance.QueueAbilityUse(ability);
                    }
                    else if (!World.Instance.CurrentCombat.NextTurn_HasSetMovement && World.Instance.CurrentCombat.PlayerShip != null)
                    {
                        // Until movement is chosen, the attack ring is hidden and the weapons
                        // fade-in timer is reset to 0.75. It counts down once movement is set.
                        World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing = 0f;
                        World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfAttackRing = 0f;
                        World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime = 0.75f;
                        // The ring target scale is the move distance divided by 800. For example,
                        // 1600 world units gives a scale of 2.0.
                        float targetMovementRingScale = World.Instance.CurrentCombat.PlayerShip.CalculateDistanceCanMovePerTurn(true) / 800.0f;
                        float speeduupFactor = 3f;
                        // At player speed 2.1 the animation factor becomes 3 × 2.1 = 6.3, so the
                        // rings keep pace with the faster simulation.
                        if (World.Instance.SimulationSpeedSetByPlayer == 2.1f)
                            speeduupFactor *= 2.1f;
                        // With a delta of 0.02 and a factor of 3, the scale grows by 0.15 per
                        // frame and is capped at the target. A target of 2.0 is reached in about
                        // 14 frames.
                        World.Instance.CurrentCombat.NextTurn_CurrentScaleOfMovementRing += Instance.GameDeltaTime * 2.5f * speeduupFactor;
                        if (World.Instance.CurrentCombat.NextTurn_CurrentScaleOfMovementRing > targetMovementRingScale)
                            World.Instance.CurrentCombat.NextTurn_CurrentScaleOfMovementRing = targetMovementRingScale;

                        // Alpha starts no lower than 0.3 and then rises by delta × 0.4 × factor up
                        // to 1. With a delta of 0.02 and a factor of 3, it takes about 30 frames
                        // to reach full opacity.
                        if (World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing < 0.3f)
                            World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing = 0.3f;
                        World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing += Instance.GameDeltaTime * 0.4f * speeduupFactor;
                        if (World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing > 1.0f)
                            World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing = 1f;
                    }
                    else if (World.Instance.CurrentCombat.NextTurn_HasSetMovement && World.Instance.CurrentCombat.PlayerShip != null)
                    {
                        // Once movement is locked in, the movement ring is hidden and the weapon
                        // attack ring takes over.
                        World.Instance.CurrentCombat.NextTurn_CurrentScaleOfMovementRing = 0f;
                        World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing = 0f;
                        if ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime > 0f )
                        {
                            float current = World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime;
                            float speedUp = 1f;
                            // The countdown speeds up as it nears zero. At 0.75 it falls at 1.1×
                            // delta, at 0.45 at 1.5×, and at 0.15 at 4×, so with a delta of 0.02
                            // the last case removes 0.08 per frame.
                            if ( current < 0.05f )
                                speedUp = 6f;
                            else if ( current < 0.1f )
                                speedUp = 5f;
                            else if ( current < 0.2f )
                                speedUp = 4f;
                            else if ( current < 0.3f )
                                speedUp = 3f;
                            else if ( current < 0.4f )
                                speedUp = 2f;
                            else if ( current < 0.5f )
                                speedUp = 1.5f;
                            else if ( current < 0.6f )
                                speedUp = 1.3f;
                            else if ( current < 0.7f )
                                speedUp = 1.2f;
                            else if ( current < 0.8f )
                                speedUp = 1.1f;
                            World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime -= Instance.GameDeltaTime * speedUp;
                        }

                        // The ring follows the weapon selected by the home fleet's
                        // NextDirectFireWeaponIndex. If no weapon is found, the attack ring is
                        // left as it is.
                        ShipSystem weapon = World.Instance.CurrentCombat.PlayerShip.GetDirectFireWeaponByIndex( World.Instance.HomeFleet.NextDirectFireWeaponIndex );
                        if ( weapon != null )
                        {
                            float targetWeaponRingScale = weapon.GetAttackRange( RangeCheckType.Display, true ) / 800.0f;
                            float speeduupFactor = 3f;
                            if ( World.Instance.SimulationSpeedSetByPlayer == 2.1f )
                                speeduupFactor *= 2.1f;

                            // Unlike the movement ring, the attack ring can also shrink, because
                            // switching to a shorter-range weapon lowers the target. Each
                            // direction clamps so the scale never overshoots.
                            if ( World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing < targetWeaponRingScale )
                            {
                                World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing += Instance.GameDeltaTime * 2.5f * speeduupFactor;
                                if ( World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing > targetWeaponRingScale )
                                    World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing = targetWeaponRingScale;
                            }
                            else if ( World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing > targetWeaponRingScale )
                            {
                                World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing -= Instance.GameDeltaTime * 2.5f * speeduupFactor;
                                if ( World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing < targetWeaponRingScale )
                                    World.Instance.CurrentCombat.NextTurn_CurrentScaleOfAttackRing = targetWeaponRingScale;
                            }

                            if ( World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfAttackRing < 0.3f )
                                World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfAttackRing = 0.3f;
                            World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfAttackRing += Instance.GameDeltaTime * 0.4f * speeduupFactor;
                            if ( World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfAttackRing > 1.0f )
                                World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfAttackRing = 1f;
                        }
                    }
                }
            }


            // The dispatch state and whole month are sampled before the loops, so a change during
            // the loops can be detected and end them early.
            bool wasInDispatch = World.Instance.PlayerIsInDispatch;
            int oldMonth = (int)Math.Floor(World.Instance.SolarMonths);

            World.Instance.IsCurrentlyInNonPrimarySimStep = false;

            // The stopwatch is restarted so the 250 ms or 500 ms budget below counts only this
            // frame's loops.
            SimStepTimer.Stop();
            SimStepTimer.Reset();
            SimStepTimer.Start();
            
            for ( int i = 0; i < numberOfLoopsToRun; i++)
            {
                if ( (int)World.DoProfilingLevel >= 1 )
                    World.ProfilingStopwatchSet.StartRecordingAgainstSample( "simStep" );
                World.Instance.GeneralPerLoopCleanupOnAllMachines();
                // A true result from the primary-machine step ends the whole frame at once, so
                // per-turn handling and the loop-exit checks below are skipped.
                if (World.Instance.ProcessSimStepOnPrimaryMachineOnly(i) )
                {
                    if ( (int)World.DoProfilingLevel >= 1 )
                        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "simStep" );
                    SimStepTimer.Stop();
                    SimStepTimer.Reset();
                    return true;
                }
                World.Instance.HandlePrimarySimPerTurnStuff( i );
                if ( (int)World.DoProfilingLevel >= 1 )
                    World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "simStep" );
                // The dispatch checks run only if the player was in dispatch when the loops began.
                // Leaving dispatch, or the contract reaching a conclusion, stops further loops so
                // the GUI can take over.
                if (wasInDispatch)
                {
                    if (!World.Instance.PlayerIsInDispatch)
                    {
                        //break out of this loop, so the GUI can take over
                        break;
                    }
                    ContractConclusionType conclusionType = World.Instance.PlayerMustFight_Contract.DispatchCheckForTermination();
                    if (conclusionType != ContractConclusionType.NotConcluded)
                    {
                        World.Instance.PlayerMustFight_Contract.DoCompletionLogic(conclusionType, false, false, ConsequenceType.None);
                        // The contract is removed from its parent node's list only if it is still
                        // there, and then the must-fight node and contract are cleared.
                        if (World.Instance.PlayerMustFight_Contract.ParentNode.Contracts.Contains(World.Instance.PlayerMustFight_Contract))
                            World.Instance.PlayerMustFight_Contract.ParentNode.Contracts.Remove(World.Instance.PlayerMustFight_Contract);
                        World.Instance.ClearMustFightNodeAndContract( false, "(Done!)" );
                        //break out of this loop, so the GUI can take over
                        break;
                    }
                }
                // In observer mode the loops may cover more months and more time. If oldMonth is
                // 5, they stop once the whole month reaches 8. Otherwise they stop as soon as the
                // month reaches 6, or after 250 ms of work.
                if (World.Instance.EnabledConducts.Contains(ConductType.ObserverMode))
                {
                    if (oldMonth < (int)Math.Floor(World.Instance.SolarMonths) - 2)
                        break;
                    if ( !( SimStepTimer.ElapsedMilliseconds < 500 ) )
                        break;
                }
                else
                {
                    if (oldMonth < (int)Math.Floor(World.Instance.SolarMonths))
                        break;

                    if ( !( SimStepTimer.ElapsedMilliseconds < 250 ) )
                        break;
                }
            }
            // The stopwatch is stopped and reset again here, after the loops end.
            SimStepTimer.Stop();
            SimStepTimer.Reset();

            World.Instance.IsCurrentlyInNonPrimarySimStep = false;

            if ( World.DoProfilingLevel > 0 )
            {
                // The temporary buffer is released in finally, so it is returned even if building
                // the profiling text throws.
                ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
                try
                {
                    buffer.Add( "Biggest First:\n" ).Add( World.ProfilingStopwatchSet.GetSamplesAsString( true, 1, false ) );
                    buffer.Add( "\n\nChronologically:\n" ).Add( World.ProfilingStopwatchSet.GetSamplesAsString( false, 0, true ) );
                }
                finally
                {
                    ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
                }
            }

            if (!World.Instance.IsSimulationPaused && !ZenmevelGUIManager.Instance.GetHasOpenWindow(false, false, false) )
            {
                //many things don't normally update if a gui window is open
                //so I bring this down such that it doesn't go if there is an open window
                if (!ZenmevelGUIManager.Instance.GetHasOpenWindow( false, false, false ))
                {
                    // Real time builds up in a fraction, and each full second is recorded once.
                    // For example, 0.9 plus 0.25 gives 1.15, which records one second and carries
                    // 0.15. A delta of 2.3 would record two seconds in the while loop.
                    World.Instance.CampaignRealSecondPartial += World.Instance.GetGameDeltaTime( true );
                    while ( World.Instance.CampaignRealSecondPartial >= 1.0f )
                    {
                        World.Instance.CampaignRealSecondsPlayed += 1;
                        Instance.CurrentLocalPlayerProfile.TotalGameSecondsPlayed += 1;
                        StatisticSet.RecordSecondPlayed( 1 );
                        World.Instance.CampaignRealSecondPartial -= 1.0f;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs each queued ability in order. Abilities that execute are cleaned up and removed; those
    /// whose TryExecute returns false stay queued and are tried again on later calls.
    /// </summary>
    public void HandleQueuedAbilityUses()
    {
        try
        {
            // This counts attempts, so abilities that fail to execute and stay queued are counted
            // too.
            Instance.NumberOfQueuedAbilityUsesProcessedThisStep = 0;
            for (int index = 0; index < queuedAbilityUses.Count; index++)
            {
                Instance.NumberOfQueuedAbilityUsesProcessedThisStep++;
                QueuedAbilityUse ability = queuedAbilityUses[index];
                Instance.IsInAbilityDeserializationOrProcessing = ability; //used by the DBSerialize function, so it knows how many bytes we've used
                // The inner finally clears the marker after each ability, and the outer one covers
                // an exception thrown outside the inner block.
                try
                {
                    if (ability.TryExecute())
                    {
                        //don't try cleaning, etc, if the game is now out of existence
                        if ( queuedAbilityUses.Count <= 0 )
                            continue;

                        ability.CleanupAfterUse();
                        queuedAbilityUses.RemoveAt(index);
                        // Stepping the index back after RemoveAt keeps the next ability from being
                        // skipped, because the list shifts down.
                        index--;
                        // Only on a client, and only for abilities sent by the local player that
                        // await a server reply, is the ability kept in a second list after it
                        // leaves the queue.
                        if (Instance.ProcessMode == ProcessMode.MultiplayerClient && ability.SendingPlayerAccountID == Instance.LocalPlayerAccount.PlayerPrimaryKeyID && ability.IsWaitingOnResponseFromServer)
                            queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Add(ability);
                    }
                }
                finally
                {
                    Instance.IsInAbilityDeserializationOrProcessing = null;
                }
            }
        }
        finally
        {
            Instance.IsInAbilityDeserializationOrProcessing = null;
        }

        // Each waiting ability ages by the frame delta. It is dropped once it has been answered or
        // after 60 seconds, with index-- used the same way as above.
        for ( int index = 0; index < queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; index++ )
        {
            QueuedAbilityUse ability = queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[index];
            ability.SecondsSinceSentToTheServer += Instance.GameDeltaTime;
            if ( !ability.IsWaitingOnResponseFromServer
                || ability.SecondsSinceSentToTheServer >= 60 )
            {
                queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.RemoveAt( index );
                index--;
            }
            //we're just leaving them in there! they can timeout/disconnect, or can get a response which will set IsWaitingOnResponseFromServer to false
        }
    }

    /// <summary>
    /// Reads input for this update. When the Steam overlay is active, the loading window is
    /// showing, or cross-chunk effects are queued, all input is wiped instead of read. If
    /// GameSettings is null, it returns without reading or clearing.
    /// </summary>
    public void CheckInput()
    {
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();
        if (!SteamworksController.IsOverlayActive && !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame && Instance.QueuedCrossChunkEffects.Count <= 0)
        {
            if (Instance.GameSettings == null)
                return;
            if (Instance.GameSettings.Bindings != null)
            {
                // The current key state is moved to last step before bindings are checked, so
                // presses can be compared across steps.
                Instance.ClearKeyDownsForBeginningOfNewStep();
                CustomAxisInternalData.CheckAllAxes();
                // All five input contexts are reset, then switched on again from the current
                // state, before CheckKeys uses them to decide which bindings fire.
                for (int i = 0; i < 5; i++)
                {
                    InputBindings.ActiveInputContexts[i] = false;
                }
                InputBindings.ActiveInputContexts[(int)InputBindingContext.Global] = true;
                InputBindings.ActiveInputContexts[(int)InputBindingContext.HasSomethingOtherThanGlobalContextKeyboardInput] = ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null;
                if (Instance.RunStatus != RunStatus.GameStart)
                {
                    InputBindings.ActiveInputContexts[(int)InputBindingContext.RunningState] = true;
                    // The menu-command contexts are active only outside GameStart and only while
                    // no window is taking keyboard input.
                    InputBindings.ActiveInputContexts[(int)InputBindingContext.PossibleMenuCommandIfNothingElseOnScreen] = InputBindings.ActiveInputContexts[(int)InputBindingContext.RunningState] && !InputBindings.ActiveInputContexts[(int)InputBindingContext.HasSomethingOtherThanGlobalContextKeyboardInput];
                    InputBindings.ActiveInputContexts[(int)InputBindingContext.PossibleMenuCommandIfNothingElseOnScreenOrReturnPressed] = InputBindings.ActiveInputContexts[(int)InputBindingContext.PossibleMenuCommandIfNothingElseOnScreen];
                }
                Instance.GameSettings.Bindings.CheckKeys();
            }
        }
        else
            ClearAllInputDueToHavingRecentlyRegainedFocus();
    }

    /// <summary>
    /// Clears both the current and last-step key arrays, as well as pending direct-control presses.
    /// That way no press or hold carries over the gap in input, and Unity's axes are reset as well.
    /// </summary>
    public void ClearAllInputDueToHavingRecentlyRegainedFocus()
    {
        for (int i = 0; i < 5; i++)
        {
            InputBindings.ActiveInputContexts[i] = false;
        }
        for ( int i = 0; i < this.ActiveKeyBinds.Length; i++ )
        {
            this.ActiveKeyBinds[i] = InputSource.None;
            this.KeyBindsActiveLastStep[i] = InputSource.None;
        }
        for ( int i = 0; i < this.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress.Length; i++ )
            this.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[i] = InputSource.None;
        this.KeyBindsActivatedByGUIAliasLastFrame.Clear();
        for ( int i = 0; i < this.ActiveKeyboardKeyCodes.Length; i++ )
            this.ActiveKeyboardKeyCodes[i] = false;

        UnityEngine.Input.ResetInputAxes();
        InputBindings.CheckKeys_keyboardBindingsToFire.Clear();
        InputBindings.CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Clear();
    }

    /// <summary>
    /// Runs the mouse work that has to happen before the GUI draws: wheel scrolling, closing an
    /// open dropdown on an outside click, and panning with the hold-to-pan bind.
    /// </summary>
    public void CheckMouseInputFromGUIBeforeDrawGUI()
    {
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromGUI();

        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.ScrollWheel)
        {
            // The wheel's vertical delta is sign-flipped before it goes to MouseWheel, and a zero
            // delta is ignored.
            float delta = -ZenmevelMouseInput.Instance.ExtendedUseEvent.delta.y;
            if (delta != 0f)
                Instance.MouseWheel(delta);
        }
        if ( !ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
            return;

        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown )
        {
            if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null )
            {
                // A mouse down outside the expanded dropdown's bounds closes the dropdown and the
                // active textbox. Clicks inside leave them open.
                if ( !ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains( ZenmevelMouseInput.Instance.ScreenPoint.ToVector2() ) )
                {
                    ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
                }
            }
        }
        if (Instance.ActiveKeyBinds[(int)KeyBind.HoldToPanViaMouse] != InputSource.None)
        {
            // X = -9999 marks that no drag point was stored, so the first frame of a hold only
            // records the point. After that, the view moves opposite to the mouse. A 10 px move to
            // the right shifts the centre left by the world distance of 10 px, so the map follows
            // the cursor.
            if ( lastMiddleDragPoint != ZenmevelMouseInput.Instance.ScreenPoint && lastMiddleDragPoint.X != -9999 )
            {
                int dragDeltaX = ZenmevelMouseInput.Instance.ScreenPoint.X - lastMiddleDragPoint.X;
                int dragDeltaY = ZenmevelMouseInput.Instance.ScreenPoint.Y - lastMiddleDragPoint.Y;
                if ( dragDeltaX != 0 || dragDeltaY != 0 )
                    CenterViewportOn( ViewportCenterX - GetWorldDistanceFromScreenDistance( dragDeltaX ), ViewportCenterY - GetWorldDistanceFromScreenDistance( dragDeltaY ) );
            }
            lastMiddleDragPoint = ZenmevelMouseInput.Instance.ScreenPoint;
        }
        else
            lastMiddleDragPoint = ZenmevelPoint.Create( -9999, -9999 );// reset
    }
    /// <summary>
    /// Runs after the GUI draws. Raw GUI zones get the mouse first, and if one uses it, every
    /// unhandled press flag is cleared so later click handlers ignore the event.
    /// </summary>
    public void CheckMouseInputFromGUIAfterDrawGUI()
    {
            bool wasUsedByRawZone = ZenmevelRawGUIManager.Instance.LetZonesProcessMouseInput( ZenmevelMouseInput.Instance );
            if ( wasUsedByRawZone )
            {
                ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent = false;
                ZenmevelMouseInput.Instance.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent = false;
                ZenmevelMouseInput.Instance.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent = false;
                ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownOngoingEvent = false;
                ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownFirstEvent = false;
                ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownOngoingEvent = false;
            }
        // A mouse up with a click type goes to the listener that took the matching mouse down, but
        // only if a raw zone did not already use the event.
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse
            && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp
            && ZenmevelMouseInput.Instance.ForGUI_GetClickType() != ClickType.None )
        {
            //we want mouse ups to go the last place a mouse down went! this is how we can tell what clicked on what
            if ( !wasUsedByRawZone )
            {
                if ( ZenmevelRawGUIManager.Instance.LetNextMouseUpListenersProcessMouseUp( ZenmevelMouseInput.Instance ) )
                    return;
            }
        }
    }
    public void ClearKeyDownsForBeginningOfNewStep()
    {
        // The previous state is copied first so that just-pressed checks can compare frames.
        for (int i = 0; i < (int)KeyBind.Length; i++)
        {
            // The loop covers every KeyBind index up to KeyBind.Length.
            this.KeyBindsActiveLastStep[i] = this.ActiveKeyBinds[i];
            this.ActiveKeyBinds[i] = InputSource.None;
        }
        for (int i = 0; i < this.ActiveKeyboardKeyCodes.Length; i++)
            this.ActiveKeyboardKeyCodes[i] = false;
    }

    public void OnAnyKeyDown()
    {
    }

    public bool ShouldDisableInput
    {
        get
        {
            // True while any of these menus or windows is showing.
            return Instance.IsMenuShowing
                || LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame
                || EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame
                || ChatPopup.Instance.ShouldBeDrawnNextGUIFrame;
        }
    }

    /// <summary>
    /// Left presses count only while running. An open quick confirm popup takes the click as cancel
    /// and consumes it. Open windows, or a cursor inside a GUI window, block game clicks.
    /// </summary>
    public void OnLeftMouseDownFirst()
    {
        if (Instance.RunStatus != RunStatus.Running)
            return;

        if ( QuickConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
        {
            QuickConfirmPopup.Instance.HandleCancelClick();
            if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, true );
            return;
        }

        if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) || ZenmevelMouseInput.Instance.InsideGUIWindow)
            return;
        if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent )
        {
            // The press is consumed only when the click action reports that it handled something.
            if ( CheckForClickAction( true ) )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, false );
        }
    }

    /// <summary>
    /// Mirrors the left-click path, but a right press confirms the quick popup. The game click
    /// result is not used to consume the event.
    /// </summary>
    public void OnRightMouseDownFirst()
    {
        if (Instance.RunStatus != RunStatus.Running)
            return;

        if ( QuickConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
        {
            QuickConfirmPopup.Instance.HandleConfirmClick();
            if ( ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownFirstEvent )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, true );
            return;
        }

        if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) || ZenmevelMouseInput.Instance.InsideGUIWindow)
            return;

        CheckForClickAction( false );
    }

    /// <summary>
    /// returns true if we should consume the mouse next
    /// </summary>
    public bool CheckForClickAction( bool IsLeft )
    {
        // The ability-type out value is discarded; only the consume flag is returned.
        AbilityType _;
        return InnerCheckForClickAction( IsLeft, false, out _ );
    }
    /// <summary>
    /// Runs the click logic with DoNotActuallyExecuteAction set, so a hovered map node is neither
    /// acted on nor opened, and returns the out value.
    /// </summary>
    public AbilityType GetAbilityTypeThatWouldResultFromClicking( bool IsLeft )
    {
        AbilityType abilityTypeThatWouldResult;
        InnerCheckForClickAction( IsLeft, true, out abilityTypeThatWouldResult );
        return abilityTypeThatWouldResult;
    }
    /// <summary>
    /// returns true if we should consume the mouse next
    /// </summary>
    public bool InnerCheckForClickAction( bool IsLeft, bool DoNotActuallyExecuteAction, out AbilityType AbilityTypeThatWouldResult )
    {
        // GUI blocking or a blocked mouse returns false before any state is looked at.
        AbilityTypeThatWouldResult = AbilityType.None; //override elsewhere
        if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame())
            return false;
        if (Instance.GetIsMouseBlocked())
            return false;

        AbilityTypeThatWouldResult = AbilityType.None;

        bool hasFoundSomething = false;
        // Outside combat, clicks act only on a dockable map node under the cursor, and only when
        // no post-contract fast-forward is running. Only this branch can return true.
        if ( !World.Instance.GetIsInNonSimulationCombat() )
        {
            if ( World.Instance.RemainingMonthsToSuperFastForwardAfterContract > 0f )
                return false;
            if (!hasFoundSomething)
            {
                MetaMapNode mouseOverMetaMapNode = Instance.MetaMapNodeBeingHoveredOver_DockableOnly;
                if ( mouseOverMetaMapNode != null )
                {
                    hasFoundSomething = true;
                    if ( !DoNotActuallyExecuteAction )
                    {
                        // A left click moves the home fleet or opens the contract screen; a right
                        // click shows the node summary.
                        if ( IsLeft )
                            Instance.MetaMapNodeBeingHoveredOver_DockableOnly.CheckForMovingHomeFleetOrOpeningContractScreen();
                        else
                            NodeSummaryWindow.Instance.Show( Instance.MetaMapNodeBeingHoveredOver_DockableOnly );
                    }
                }
            }
        }
        else
        {
            // Combat clicks edit next-turn orders only between turns, when the previous action
            // display has finished. ProcessSimStep sends the orders once movement and attack are
            // both set.
            if ( World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0f )
            {
                if ( IsLeft )
                {
                    if ( World.Instance.CurrentCombat.NextTurn_HasSetMovement )
                    {
                        switch (World.Instance.CurrentCombat.NextTurn_PlayerAttackMode)
                        {
                            // For autofire and hold fire, any left click after movement confirms
                            // the attack.
                            case PlayerAttackMode.Autofire:
                            case PlayerAttackMode.HoldFire:
                                World.Instance.CurrentCombat.NextTurn_HasSetAttack = true;
                                break;
                            case PlayerAttackMode.SelectedTargets:
                                if ( Instance.ShipBeingHoveredOver != null && Instance.ShipBeingHoveredOver.Side.GetIsPlayerHostileTowardsMe() )
                                {
                                    // With the multi-select bind held, a hostile ship is toggled
                                    // in or out of the target list without confirming. Without it,
                                    // the list is replaced by that one ship and the attack is
                                    // confirmed.
                                    if ( Instance.ActiveKeyBinds[(int)KeyBind.SelecteTargets_SelectMoreThanOne_Combat] != InputSource.None )
                                    {
                                        if ( World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Contains( Instance.ShipBeingHoveredOver ) )
                                            World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Remove( Instance.ShipBeingHoveredOver );
                                        else
                                            World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Add( Instance.ShipBeingHoveredOver );
                                    }
                                    else
                                    {
                                        World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Clear();
                                        World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Add( Instance.ShipBeingHoveredOver );
                                        World.Instance.CurrentCombat.NextTurn_HasSetAttack = true;
                                    }
                                }
                                else
                                {
                                    // Clicking off a hostile ship confirms the attack only when at
                                    // least one target is already chosen.
                                    if (World.Instance.CurrentCombat.NextTurn_PlayerFiringAtShips.Count > 0)
                                        World.Instance.CurrentCombat.NextTurn_HasSetAttack = true;
                                }
                                break;
                            case PlayerAttackMode.TargetPoint:
                                World.Instance.CurrentCombat.NextTurn_TargetAttackPoint = ZenmevelMouseInput.Instance.WorldPoint;
                                World.Instance.CurrentCombat.NextTurn_HasSetAttack = true;
                                break;
                        }
                    }
                    else
                    {
                        // Each left click adds a waypoint, and movement is set on the first click
                        // made without the waypoint bind held. For example, three clicks with the
                        // bind held and one without give four waypoints and lock movement.
                        World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Add( ZenmevelMouseInput.Instance.WorldPoint );
                        if ( Instance.ActiveKeyBinds[(int)KeyBind.AddMovementWayPoints] == InputSource.None )
                        {
                            World.Instance.CurrentCombat.NextTurn_HasSetMovement = true;
                        }
                    }
                }
                else
                {
                    // A right click after movement is set undoes the lock and hides the movement
                    // ring. A single waypoint is cleared, but a longer route keeps its points.
                    if ( World.Instance.CurrentCombat.NextTurn_HasSetMovement )
                    {
                        World.Instance.CurrentCombat.NextTurn_HasSetMovement = false;
                        World.Instance.CurrentCombat.NextTurn_CurrentScaleOfMovementRing = 0f;
                        World.Instance.CurrentCombat.NextTurn_CurrentAlphaOfMovementRing = 0f;
                        if (World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count == 1)
                        {
                            World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Clear();
                        }
                    }
                    else
                    {
                        // Before movement is set, a right click removes the last waypoint, and
                        // does nothing when the list is empty.
                        if ( World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count > 0 )
                            World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.RemoveAt( World.Instance.CurrentCombat.NextTurn_TargetMovementLocations.Count - 1 );
                    }
                }
            }

        }
        return hasFoundSomething;
    }

    /// <summary>
    /// Only while in dispatch, asks the player to confirm abandoning the contract. Accepting queues
    /// an AbandonContract ability.
    /// </summary>
    public void HelperShowCancelDispatchOption()
    {
        if (!World.Instance.PlayerIsInDispatch)
            return;

        ConfirmPopup .Instance.Show(
            Language.Current.GetValue("Confirm_CancelContrat_Header"),
            Language.Current.GetValue("Confirm_CancelContract_Body"),
            HelperSendQueuedAbilityUse,
            null,
            Language.Current.GetValue("Yes"),
            Language.Current.GetValue("No")
            );
    }
    /// <summary>
    /// Passed as the popup's confirm callback. The bool argument is not read.
    /// </summary>
    private void HelperSendQueuedAbilityUse( bool isConfirm )
    {
        Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.AbandonContract ) );
    }

    public void Inner_DoSetHomeFleetDestinationTo( MetaMapNode node )
    {
        QueuedAbilityUse ability;

        ability = QueuedAbilityUse.Create( AbilityType.SetHomeFleetDestination );
        // The target node's key is carried in TargetPoint.X.
        ability.TargetPoint.X = node.PrimaryKeyID;
        Instance.QueueAbilityUse( ability );
    }

    #region Selection
    /// <summary>
    /// After clearing, the player ship is selected again when a combat exists, provided it passes
    /// the checks in TryAddingShipToSelection.
    /// </summary>
    public void ClearSelection()
    {
        SelectedShipIDs.Clear();
        if (World.Instance.CurrentCombat != null)
            TryAddingShipToSelection(World.Instance.CurrentCombat.PlayerShip);
    }

    /// <summary>
    /// Selected IDs are resolved through the current combat. IDs with no matching ship are skipped,
    /// and nothing runs when there is no combat or no processor.
    /// </summary>
    public void DoForSelectedShips(Ship.ProcessorDelegate Processor)
    {
        if (Processor == null)
            return;
        if (World.Instance.CurrentCombat == null)
            return;

        for (int selectionIndex = 0; selectionIndex < SelectedShipIDs.Count; selectionIndex++)
        {
            Ship ship = World.Instance.CurrentCombat.GetShipByID(SelectedShipIDs[selectionIndex]);
            if (ship == null)
                continue;
            Processor(ship);
        }
    }
    /// <summary>
    /// Only the current combat's player ship can be selected. A ship already selected returns true
    /// without being added twice. Ships that are fading in, hidden and disabled, not on the player
    /// side, or powerups are rejected.
    /// </summary>
    public bool TryAddingShipToSelection(Ship ship)
    {
        if (ship == null)
            return false;
        if (World.Instance.CurrentCombat == null)
            return false;
        if (ship != World.Instance.CurrentCombat.PlayerShip)
            return false;
        if (ship.GetIsSelected())
            return true;
        if (ship.RemainingFadeInTime > 0f || ship.IsCompletelyHiddenAndDisabled)
            return false;
        if (ship.Side.SideType != CombatSideType.Player)
            return false;
        if (ship.Design.TypeData.IsPowerup)
            return false;
        SelectedShipIDs.Add(ship.PrimaryKeyID);
        return true;
    }
    #endregion
}
