/*
 * Runs one frame of the game's main loop. It refreshes the mouse position and starts the camera
 * logic if needed. It then follows the camera's pixel size to re-centre a 1024x720 layout, builds
 * up the frame delta, and handles input, networking, the simulation step and the loading display.
 * Control returns early when the camera logic has an error, when no Game instance exists, or when
 * the built-up delta is still under 0.01 seconds. In that last case the delta carries into the
 * next frame. The resize, simulation and display stages each catch their own exceptions, log them
 * through MainCameraLogic.LogWritten, and let the rest of the frame continue.
 */
using UnityEngine;

public static class ZenmevelMainCameraImplementations
{
    public static void MainUpdateLogic()
	{
        // The mouse position is refreshed before any early return, so it stays current even while
        // the camera logic is in error or no game exists.
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();

        if (MainCameraLogic.Instance.HasHadError)
            return;

        // Start-up is driven from here, on frames where HasStarted is false, before anything reads
        // Game.Instance.
        if (!MainCameraLogic.HasStarted)
        {
            MainCameraLogic.Instance.Proxy_StartInternal();
        }

        if (Game.Instance == null)
        {
            return;
        }

        Game.Instance.UpdateStreaming();

        if (Game.Instance.MainCameraCamera.clearFlags != CameraClearFlags.SolidColor)
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;

        int currentWidth;
        int currentHeight;

        try
        {
            // Offsets centre a 1024x720 area in the real pixel size. For example, 1920x1080 gives
            // X offset (1920-1024)/2 = 448 and Y offset (1080-720)/2 = 180. A smaller screen gives
            // negative offsets, for example 800 wide gives -112. Integer division drops odd
            // halves, so 1025 wide gives 0.
            currentWidth = Mathf.CeilToInt(MainCameraLogic.Instance.GetComponent<Camera>().pixelWidth);
            currentHeight = Mathf.CeilToInt(MainCameraLogic.Instance.GetComponent<Camera>().pixelHeight);

            if (Game.Instance.ActualWidth != currentWidth || Game.Instance.ActualHeight != currentHeight)
            {
                Game.Instance.ActualWidth = currentWidth;
                Game.Instance.ActualHeight = currentHeight;

                Game.Instance.GameUnitsOffsetX = (Game.Instance.ActualWidth - 1024) / 2;
                Game.Instance.GameUnitsOffsetY = (Game.Instance.ActualHeight - 720) / 2;
            }

            // This runs every frame, not only when the size changed.
            Game.Instance.SetOrthographicPerfect();
        }
        catch (System.Exception e)
        {
            Log("FixedUpdate: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }

        // While a multi-stage process is active, music and ambient tracks get a pause call with
        // 0.2 on every frame it continues.
        if (Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
        {
            Game.Instance.ContinueMultiStageProcess();

            if (Game.Instance.currentMusic != null)
                Game.Instance.currentMusic.Pause(.2f);
            if (Game.Instance.currentAmbientTrack != null)
                Game.Instance.currentAmbientTrack.Pause(.2f);
        }

        // The log callback is registered again on each of the first four frames (numberOfFrames 0
        // to 3), then no more.
        if (Game.numberOfFrames < 4)
        {
            Game.numberOfFrames++;
            MainCameraLogic.Instance.Proxy_RegisterLogCallback();
        }

        if (!Game.Instance.HasStartedInit)
            Game.Instance.InitializeGame();

        // RemainingItems is captured before input and simulation, so the loading display below
        // compares against the count at the start of the frame.
        int oldRemainingItems = Game.Instance.RemainingItems;

        // When the previous frame was skipped for a small delta, that time is kept and this
        // frame's time is added to it. For example, 0.006 s then 0.006 s: the first frame sets the
        // skip flag, and the second reaches 0.012 and clears it, so the simulation runs with
        // 0.012.
        if (!Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall)
            Game.Instance.GameDeltaTime = 0;
        //This can take a while, and we want to let this detect a lag spike to make sure the game unfreezes itself when appropriate.
        Game.Instance.GameDeltaTime += Time.deltaTime;

        if (Game.Instance.GameDeltaTime < 0.01f)
            Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = true;
        else
            Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;

        // Full input checks begin only after more than 20 OnGUI calls since focus returned. Until
        // then all input is cleared every frame.
        if (Game.OnGUICallsSinceApplicationLastGotFocus > 20)
        {
            Game.Instance.CanDoFullInputCheck = true;
            Game.Instance.CheckInput();
        }
        else
        {
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
        }

        {
            // Steam and network polling sit before the small-delta return, so they still run on
            // skipped frames, except in UI-less mode.
            if (!Game.IsUILess)
            {
                SteamworksController.PerCycleCheck();
                NetworkClientWrapper.Instance.CheckClient();
                NetworkServerWrapper.Instance.CheckServer();
                NetworkClientWrapper.Instance.DiscoveryStatusCheck();
            }

            // Returning here also skips animations, network handling, the simulation and the
            // loading display for this frame.
            if (Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall)
                return;

            // A value of 0 halts the simulation. A positive count runs that many frames, each with
            // the fixed DebuggingStepGameDeltaTime, then reaches 0 and halts. For example, 3 gives
            // three fixed steps. A negative value leaves the simulation running on real time.
            bool DoGameplaySimulation = true;
            if (Game.Instance.NumberOfDebuggingStepsRemaining == 0)
                DoGameplaySimulation = false;

            if (Game.Instance.NumberOfDebuggingStepsRemaining > 0)
            {
                Game.Instance.NumberOfDebuggingStepsRemaining--;
                Game.Instance.GameDeltaTime = Game.Instance.DebuggingStepGameDeltaTime;
            }
            //allow this in paused mode, so that GUI-controlled animations can still progress
            {
                Game.Instance.UpdateNonFixedAnimations();
            }

            Game.Instance.DoNetworkHandling();
            SteamworksController.PerCycleCheck();
            Game.Instance.PingHandling();

            // The repaint accumulator gets the delta before the 0.666 cap below, so it can grow by
            // more than the simulation step.
            ZenmevelGUIManager.Instance.DeltaTimeSinceLastRepaint += Game.Instance.GameDeltaTime;

            //We don't actually want to run a huge number of steps - we cap it at some maximum
            if (Game.Instance.GameDeltaTime > 0.666f)
                Game.Instance.GameDeltaTime = 0.666f;

            try
            {
                if (DoGameplaySimulation)
                {
                    // Heartbeats go out once 3 seconds of simulated delta have built up, except
                    // during GameStart. A multiplayer client sends to the server, and every other
                    // mode broadcasts from the server wrapper.
                    if (Game.Instance.RunStatus != RunStatus.GameStart)
                    {
                        Game.Instance.SecondsSinceThisHasSentHeartbeatMessage += Game.Instance.GameDeltaTime;
                        if (Game.Instance.SecondsSinceThisHasSentHeartbeatMessage >= 3f)
                        {
                            Game.Instance.SecondsSinceThisHasSentHeartbeatMessage = 0;
                            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
                                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_Heartbeat, "");
                            else
                                NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_Heartbeat, "");
                        }
                    }

                    // Narrative and cutscene steps run whenever the simulation is enabled,
                    // whatever the RunStatus.
                    if (NarrativeSceneHandler.GetIsActive())
                        NarrativeSceneHandler.DoNarrativeStepLogic();
                    if (Cutscene.CurrentScene != null)
                        Cutscene.ProcessSimForCurrentCutscene();
                    // The main simulation step needs Running or Paused status, a loaded world and
                    // an unfrozen loop. Otherwise, on the start screen, only the news ticker
                    // advances.
                    if ((Game.Instance.RunStatus == RunStatus.Running || Game.Instance.RunStatus == RunStatus.Paused)
                        && World.Instance.GetIsLoaded())
                    {
                        if (!Game.Instance.FreezeGameLoop)
                        {
							Game.Instance.ProcessSimStep();
						}
                    }
                    else if (Game.Instance.RunStatus == RunStatus.GameStart
                        && MainMenu.Instance.ShouldBeDrawnNextGUIFrame)
                    {
                        World.DoBleatTickerStepLogic();

                        if (World.Instance.BleatScrollQueue.Count > 0)
                        {
                            //only require 10 pixels of space to the left and right to add the item onto the heap
                            //otherwise we wait and let their widths in time keep adding up until they overflow
                            //so we can do a slightly more interesting and stable scrolling behavior
                            if (World.Instance.GetHypotheticalXOffsetOfNextTickerItem() <= Game.Instance.ActualWidth + 10)
                            {
                                World.Instance.BleatNewsTicker.Add(World.Instance.BleatScrollQueue[0]);
                                World.Instance.BleatScrollQueue.RemoveAt(0);
                                // When the ticker was empty before this add, its leftmost offset
                                // restarts just past the right edge (ActualWidth + 10), so the
                                // first item scrolls in from off screen.
                                if (World.Instance.BleatNewsTicker.Count == 1)
                                    World.Instance.BleatNewsTickerXOffsetOfLeftmostItem = Game.Instance.ActualWidth + 10;
                            }
                        }
                    }

                    // A pause request becomes Paused status only after this frame's simulation
                    // work has run.
                    if (Game.Instance.IsPausing)
                    {
                        Game.Instance.IsPausing = false;
                        Game.Instance.SetRunStatus(RunStatus.Paused);
                    }
                }
            }
            catch (System.Exception e)
            {
                Log("FixedUpdate: " + e.ToString(), e.StackTrace, LogType.Error, e);
            }

            try
            {
                // LoadingItems holds the largest RemainingItems seen while loading, so the total
                // does not shrink as items finish. For example, 150 remaining sets it to 150, and
                // it stays 150 at 40 remaining. At 0 remaining it resets to 0, but still draws
                // with false this frame, and the next frame takes the else branch with true.
                // Loading is entered only when more than 100 items remain, or when it is already
                // under way.
                if (Game.Instance.LoadingItems > 0 || oldRemainingItems > 100)
                {
                    if (Game.Instance.LoadingItems < oldRemainingItems)
                        Game.Instance.LoadingItems = oldRemainingItems;
                    if (oldRemainingItems == 0)
                        Game.Instance.LoadingItems = 0;
                    Game.Instance.UpdateDisplay(false);
                }
                else
                {
                    Game.Instance.LoadingItems = 0;
                    Game.Instance.UpdateDisplay(true);
                }
            }
            catch (System.Exception e)
            {
                Log("Update: " + e.ToString(), e.StackTrace, LogType.Error, e);
            }
        }
    }

    //Things that should just get logged immediately rather than queued for later
    static void Log(string LogString, string StackTrace, LogType Type, System.Exception Cause)
    {
        // Sends the message straight to MainCameraLogic.LogWritten with no queueing.
        MainCameraLogic.Instance.LogWritten(LogString, StackTrace, Type, Cause);
    }
}
