using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class World
{
    public TechTypeData UnlockRandomHiddenTechnology()
    {
        int index;
        TechTypeData data;

        List<TechTypeData> temporarilyUnchosenTechs = new List<TechTypeData>();

        bool shouldDraw = false;
        float currentYear = Configuration.GetYearsForSolarMonths(SolarMonths);
        do
        {
            index = Configuration.PermanentRandom.Next(0, TechTypeData.HiddenTechs.Count);
            data = TechTypeData.HiddenTechs[index];
            TechTypeData.HiddenTechs.RemoveAt(index);
            if (data.ShowsInBetrayalModeOnly && this.GameMode == GameModeType.Betrayal_EXP1)
            {
                shouldDraw = true;
            }
            else if (data.IsBarredFromBetrayalMode && this.GameMode == GameModeType.Betrayal_EXP1)
            {
                //That... that'd be weird, but yeah
            }
            else if (data.IsBarredFromInvasionMode && this.GameMode == GameModeType.Invasion_EXP1)
            {
            }
            else
            {
                shouldDraw = true;
            }

            if (World.Instance.PlayerTechs[data.Type])
            {
                shouldDraw = false;
            }

            if (shouldDraw && data.MinYearForResearchStart > currentYear)
            {
                shouldDraw = false;
                temporarilyUnchosenTechs.Add(data);
            }
        }
        while (!shouldDraw && TechTypeData.HiddenTechs.Count > 0);
        TechTypeData.HiddenTechs.AddRange(temporarilyUnchosenTechs);
        if (shouldDraw)
        {
            TechTypeData.UnlockHiddenTechForRace(RaceType.None, data.Type);
            StatisticSet.RecordHydralTechFound();
            return data;
        }
        return null;
    }

    public bool AreAvailableHiddenTechs()
    {
        int index;
        TechTypeData data;

        List<TechTypeData> temporarilyUnchosenTechs = new List<TechTypeData>();

        bool success = false;
        float currentYear = Configuration.GetYearsForSolarMonths(this.SolarMonths);
        while (!success && TechTypeData.HiddenTechs.Count > 0)
        {
            index = Configuration.PermanentRandom.Next(0, TechTypeData.HiddenTechs.Count);
            data = TechTypeData.HiddenTechs[index];

            if (data.ShowsInBetrayalModeOnly && this.GameMode == GameModeType.Betrayal_EXP1)
            {
                success = true;
            }
            else if (data.IsBarredFromBetrayalMode && this.GameMode == GameModeType.Betrayal_EXP1)
            {
                //That... that'd be weird, but yeah
            }
            else if (data.IsBarredFromInvasionMode && this.GameMode == GameModeType.Invasion_EXP1)
            {
            }
            else
            {
                success = true;
            }

            if (success && data.MinYearForResearchStart > currentYear)
            {
                success = false;
                TechTypeData.HiddenTechs.RemoveAt(index);
                temporarilyUnchosenTechs.Add(data);
            }
            else if (!success)
            {
                TechTypeData.HiddenTechs.RemoveAt(index);
                temporarilyUnchosenTechs.Add(data);
            }
        }
        TechTypeData.HiddenTechs.AddRange(temporarilyUnchosenTechs);
        if (success)
        {
            return true;
        }

        return false;
    }

    public string GetRandomCombatBackgroundName(int GravityWellIntensity)
    {
        string directoryPath = Configuration.CurrentDirectory + "Images/BattleBackgrounds/";
        if (!Directory.Exists(directoryPath))
            return "GreenAsteroids";
        string extensionMonkier = "*.png";

        string[] fileNames = Directory.GetFiles(directoryPath, extensionMonkier);
        if (fileNames.Length == 0)
            return "GreenAsteroids";

        return Path.GetFileNameWithoutExtension(fileNames[Configuration.PermanentRandom.Next(0, fileNames.Length)]);
    }

    public void RepopulateContracts()
    {
        for (int j = 0; j < World.Instance.AllMetaMapNodes.Count; j++)
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[j];
            if (!node.TypeData.IsDockableNode)
            {
                //Don't use contracts here
                continue;
            }

            node.Contracts.Clear();
            for (int k = 0; k < ContractTypeData.Sorted.Count; k++)
            {
                ContractTypeData type = ContractTypeData.Sorted[k];
                if (!type.CheckForBlockingReasons(node, type.BaseRequiresInfluence, true))
                {
                    //it's possible that this could -not- be blocked, and may no blocking reasons have any messages to display, etc.
                    //in which case it doesn't really matter
                    type.CheckForAddingContracts(node);
                }
            }
        }
    }

    public void CleanUpShipLists(bool FromPlayerCombat)
    {
        for (int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++)
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[i];
            for (int j = 0; j < node.DefenseArmadas.Count; j++)
            {
                Armada armada = node.DefenseArmadas[j];
                if (armada.GetHasBeenDestroyed())
                {
                    if (node.TypeData.Type == MetaMapNodeType.AFAFleet)
                    {
                        MetaMapNode palacePlanet = node.Owner.State.GetPlanetWithResource(StockpileItemType.AntiFederationInsurgents);
                        if (palacePlanet != null)
                            palacePlanet.KillInsurgents(10);
                    }

                    node.DefenseArmadas.RemoveAt(j--);
                    if (!node.TypeData.IsRogueFleet)
                        node.Owner.State.ReevaluateAllArmadaPriorities();
                }
            }
        }

        //Clean up the player contracts list, in case combat added/aborted one
        if (World.Instance.PlayerMustFight_Contract != null && !World.Instance.PlayerIsInDispatch)
        {
            if (World.Instance.PlayerMustFight_Contract.CheckForBlockingReasons(true))
                World.Instance.ClearMustFightNodeAndContract(!FromPlayerCombat, "(Blocking B!)");
            if (World.Instance.PlayerMustFight_Contract.ParentNode.DefenseArmadas.Count <= 0)
                World.Instance.ClearMustFightNodeAndContract(!FromPlayerCombat, "(No Defense Armadas!)");
        }
    }

    public void GeneralPerLoopCleanupOnAllMachines()
    {
        //Failsafe for save loading causing the combat to nullify this value
        if (this.DifficultyCombat == null)
        {
#if DEBUG
            ZenmevelDebugging.ZenmevelDebugLog("Title: World.GeneralPerLoopCleanupOnAllMachines, DifficultyCombat was null.", Verbosity.ShowAsError);
#endif
            this.DifficultyCombat = CombatDifficultyType.LowerNormal.GetData();
        }

        //Failsafe for save loading causing the combat to nullify this value
        if (this.DifficultyStrategic == null)
        {
#if DEBUG
            ZenmevelDebugging.ZenmevelDebugLog("Title: World.GeneralPerLoopCleanupOnAllMachines, DifficultyStrategic was null.", Verbosity.ShowAsError);
#endif
            this.DifficultyStrategic = StrategicDifficultyType.Normal.GetData();
        }
    }

    public int GetNumberOfSimLoopsToRun()
    {
        float speedBase = 1f;

        //This is the time where you can see the years-end popup, so no simulation, just sped up waiting
        if (World.Instance.RemainingMonthsToSuperFastForwardAfterContract > 0 && World.Instance.CurrentCombat == null)
            speedBase *= 60f;
        else
        {
            speedBase *= this.SimulationSpeedSetByPlayer;
            if (this.CurrentCombat != null)
                speedBase *= this.CombatSpeedRequestedByPlayer;
                
            if (World.Instance.ObserverMode && !World.Instance.PlayerIsInDispatch && World.Instance.CurrentCombat == null)
            {
                //If we're not paused in observer mode, just silently speed up for us.
                if (this.SimulationSpeedSetByPlayer > 1f)
                {
                    if (this.SimulationSpeedSetByPlayer < 80)
                        speedBase *= 10f;
                    else
                        speedBase *= 6f;
                }
            }
        }

        int numLoops = Mathf.RoundToInt(speedBase);
        if (numLoops < 1)
            numLoops = 1;
        return numLoops;
    }

    public float GetGameDeltaTime(bool ConsiderSimulationSpeed)
    {
        return GetGameDeltaTime(ConsiderSimulationSpeed, false);
    }

    public float GetGameDeltaTime(bool ConsiderSimulationSpeed, bool AllowSpeedingUp_UseThisForAnimationsOnly)
    {
        float returnValue = Game.Instance.GameDeltaTime;

        if (ConsiderSimulationSpeed)
        {
            if ((this.CurrentCombat != null && this.CombatSpeedRequestedByPlayer < 1f) || AllowSpeedingUp_UseThisForAnimationsOnly)
                returnValue *= this.CombatSpeedRequestedByPlayer;
            if (this.SimulationSpeedSetByPlayer < 1f || AllowSpeedingUp_UseThisForAnimationsOnly)
                returnValue *= this.SimulationSpeedSetByPlayer;
                
            if (World.Instance.CurrentCombat != null)
            {
                //slow things down as the turn nears its conclusion
                float extraSpeedPercent = 1f;
                if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0)
                {
                    if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn < 0.01f)
                        extraSpeedPercent = 0.6f;
                    else if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn < 0.05f)
                        extraSpeedPercent = 0.7f;
                    else if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn < 0.1f)
                        extraSpeedPercent = 0.8f;
                    else if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn < 0.15f)
                        extraSpeedPercent = 0.9f;
                    else
                    {
                        //This took so much tweaking, so document this well...
                        //OK, so basically we weren't thinking about the fact that, this deals with values APPROACHING zero
                        //so we need to mirror these numbers
                        //So to do that, we should figure out what this value should be to be an upper limit
                        //Which we know is 2.5f, because we start the turn by waiting the full 2.5 secs.
                        //So we just get the diff from that, 
                        float timeIntoTurnDisplay = 2.5f - World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn;
                        if (timeIntoTurnDisplay < 0.01f)
                            extraSpeedPercent = 0.6f;
                        else if (timeIntoTurnDisplay < 0.05f)
                            extraSpeedPercent = 0.7f;
                        else if (timeIntoTurnDisplay < 0.1f)
                            extraSpeedPercent = 0.8f;
                        else if (timeIntoTurnDisplay < 0.15f)
                            extraSpeedPercent = 0.9f;
                    }
                }
                returnValue *= extraSpeedPercent;
            }
            else
            {
                if (AllowSpeedingUp_UseThisForAnimationsOnly)
                    return Game.Instance.GameDeltaTime * this.GetNumberOfSimLoopsToRun();
                if (World.Instance.RemainingMonthsToSuperFastForwardAfterContract > 0)
                    return Game.Instance.GameDeltaTime;
            }
        }
        return returnValue;
    }

    public bool GetDoesAllianceExist(AllianceType Alliance)
    {
        RaceState race;
        for (int i = 0; i < this.Races.Count; i++)
        {
            race = this.Races[i];
            if (race.CurrentAlliance == Alliance &&
                race.GetIsStillAlive(false))
                return true;
        }
        return false;
    }

    public bool ProcessSimStepOnPrimaryMachineOnly(int SimLoopNumber)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            return false;

        float deltaTime = World.Instance.GetGameDeltaTime(true);

        //Check for the end of a contract battle
        if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StartRecordingAgainstSample("Check for player-must-fight");
        if (!this.GetIsInNonSimulationCombat() && World.Instance.PlayerMustFight_Contract != null && !World.Instance.PlayerIsInDispatch)
        {
            if (World.Instance.PlayerMustFight_Contract.CheckForBlockingReasons(true))
            {
                World.Instance.ClearMustFightNodeAndContract(true, "(Blocking A!)");
            }
            else
            {
                MetaMapNode homeFleet = World.Instance.GetHomeFleet();
                if ((homeFleet != null && World.Instance.PlayerMustFight_Contract.ParentNode.Location == homeFleet.Location) ||
                    World.Instance.GetHomeFleetDockedNode(false, false) == World.Instance.PlayerMustFight_Contract.ParentNode)
                {
                    ContractsOrPoliticalDealsWindow.Instance.Close(true);
                    CurrentActivityWindow.Instance.Close();
                    FlagshipCustomizationWindow.Instance.Close();
                    CombatPracticeWindow.Instance.Close();
                    NotificationHistoryWindow.Instance.Close();
                    NodeSummaryWindow.Instance.Close();
                    PoliticsWindow.Instance.Close();
                    AliensWindow.Instance.Close();
                    AlienBleatsWindow.Instance.Close();
                    TipsWindow.Instance.Close();
                    BribesWindow.Instance.Close();
                    RaceRelationsWindow.Instance.Close();
                    RaceAttitudeBarGraphWindow.Instance.Close();
                    PostContractResultsWindow.Instance.Close();
                    PopulationGraphWindow.Instance.Close();
                    FleetGraphWindow.Instance.Close();
                    TechnologyWindow.Instance.Close();
                    InventoryWindow.Instance.Close();
                    PlanetaryHealthGraphWindow.Instance.Close();
                    ShipTypeDetailsWindow.Instance.Close();
                    RacialPowerGridWindow.Instance.Close();
                    ArmadaManagementWindow.Instance.Close();

                    if (!Game.Instance.GetHasQueuedAbilityUses(AbilityType.StartContract))
                    {
                        //Added check for exp mode, you can't save during one
                        if (!World.Instance.IsIronman)
                            SaveGameWindow.Instance.DoSave(World.AutosavePreCombatName, true, false);
                        QueuedAbilityUse queued =
                            QueuedAbilityUse.Create(AbilityType.StartContract);
                        queued.IntMagnitude = World.Instance.PlayerMustFight_Contract.PrimaryKeyID;
                        queued.RelatedTech = World.Instance.PlayerMustFight_Contract.RelatedTechType;
                        queued.RelatedNodeType = World.Instance.PlayerMustFight_Contract.RelatedNodeType;
                        queued.RelatedBuilding = World.Instance.PlayerMustFight_Contract.RelatedBuildingType;
                        queued.RelatedResource = World.Instance.PlayerMustFight_Contract.RelatedResourceType;
                        queued.OriginPoint.Y = World.Instance.PlayerMustFight_Contract.RelatedNodeID; //store it here because we would be wasting memory otherwise
                        queued.RelatedFirstRace = World.Instance.PlayerMustFight_Contract.RelatedFirstRace;
                        queued.RelatedSecondRace = World.Instance.PlayerMustFight_Contract.RelatedSecondRace;
                        queued.RelatedIndustry = World.Instance.PlayerMustFight_Contract.RelatedAcutianIndustry;
                        queued.RelatedParty = World.Instance.PlayerMustFight_Contract.RelatedAndorParty;
                        queued.RelatedDisease = World.Instance.PlayerMustFight_Contract.RelatedDisease;
                        queued.RelatedEvidenceType = World.Instance.PlayerMustFight_Contract.RelatedEvidenceType; 
                        queued.RelatedBribeType = World.Instance.PlayerMustFight_Contract.RelatedBribeType;
                        queued.RelatedContractQuantity = World.Instance.PlayerMustFight_Contract.RelatedNumber1;
                        Game.Instance.QueueAbilityUse(queued);
                    }
                    if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Check for player-must-fight");
                    return false; //Don't do anything else this frame
                }
            }
        }
        if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Check for player-must-fight");

        //don't sim away when the user reads a popup
        if (!ZenmevelGUIManager.Instance.GetIsSimSuppressingWindowShowing())
        {
            if (this.GetIsInNonSimulationCombat())
            {
                //Combat just does a "step", rather than needing to do an actual main loop
                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StartRecordingAgainstSample("DoCombatStep");
                this.CurrentCombat.DoCombatStep(deltaTime);
                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoCombatStep");
            }
            else
            {
                //SOLAR EXPLORATION
                World.Instance.SolarMapRelativeSecondPartial += deltaTime;
                while (World.Instance.SolarMapRelativeSecondPartial >= 1f)
                {
                    World.Instance.SolarMapRelativeSeconds++;
                    World.Instance.SolarMapRelativeSecondPartial -= 1f;
                }

                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StartRecordingAgainstSample("Advance Solar Time");
                double oldMonth = World.Instance.SolarMonths;
                float solarMonthsToAddThisRound = deltaTime / 20f; //1 solar month = 1/20 sec
                World.Instance.SolarMonths += solarMonthsToAddThisRound;
                if (this.RemainingMonthsToSuperFastForwardAfterContract > 0)
                {
                    this.RemainingMonthsToSuperFastForwardAfterContract -= solarMonthsToAddThisRound;
                    if (this.RemainingMonthsToSuperFastForwardAfterContract <= 0)
                        this.RemainingMonthsToSuperFastForwardAfterContract = 0;
                }

                int floorOldMonth = (int)Math.Floor(oldMonth);
                int floorSolarMonth = (int)Math.Floor(World.Instance.SolarMonths);
                for (int j = floorOldMonth; j < floorSolarMonth; j++)
                    this.DoWorldMonthLogic(j); 
                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Advance Solar Time");

                if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
                    ExplanationType.FirstTimeToSolarMap.GetData().ShowIfNoHasAlreadyBeenShown();

                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StartRecordingAgainstSample("DoWorldStepLogic");
                if (this.DoWorldStepLogic(deltaTime, SimLoopNumber == 0))
                {
                    if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoWorldStepLogic");
                    return true;
                }
                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoWorldStepLogic");


                if (SimLoopNumber == 0)
                {
                    if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StartRecordingAgainstSample("DoBleatTickerStepLogic");
                    DoBleatTickerStepLogic();

                    //Decongest when the queue gets too long, so that all wouldn't be displayed
                    //Have to do this after processMouseInput of client(s) when merging in from the server
                    if (World.Instance.BleatScrollQueue.Count > 10)
                    {
                        int b;

                        for (b = (int)BleatPriority.Low; b < (int)BleatPriority.VeryHigh; b++)
                        {
                            Helper_DecongestBleatQueue((BleatPriority)b);
                            if (World.Instance.BleatScrollQueue.Count <= 10)
                                break;
                        }
                    }

                    if (World.Instance.BleatScrollQueue.Count > 0)
                    {
                        //num is the hypothetical start point, if it's on screen already, don't let it queue up
                        if (World.Instance.GetHypotheticalXOffsetOfNextTickerItem() <= Game.Instance.ActualWidth + 10)
                        {
                            World.Instance.BleatNewsTicker.Add(World.Instance.BleatScrollQueue[0]);
                            World.Instance.BleatScrollQueue.RemoveAt(0);
                            if (World.Instance.BleatNewsTicker.Count == 1)
                                World.Instance.BleatNewsTickerXOffsetOfLeftmostItem = Game.Instance.ActualWidth + 10;
                        }
                    }
                    if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoBleatTickerStepLogic");
                }
            }

            this.DoHandlingOfPrimarySimPerTurnStuff = true;
        }

        //Observer mode when unpaused works best when we just automatically speed up.
        //Could probably just do this locally, but... nah, let's also see how it interacts with the renderer, and can make some optimizations there.
        if (!World.Instance.GetIsInNonSimulationCombat())
        {
            if (Game.Instance.IsDeveloperMode || World.Instance.EnabledConducts.Contains(ConductType.ObserverMode))
            {
                float speedMeantForOurselves = 1f;
                if (this.SimulationSpeedSetByPlayer != speedMeantForOurselves &&
                    this.SimulationSpeedSetByPlayer > 0)
                {
                    if (Game.Instance.ActiveKeyBinds[(int)KeyBind.OpenMenu] == 0 &&
                        Game.Instance.ActiveKeyBinds[(int)KeyBind.Pause_UKB3] == InputSource.None)
                    {
                        if (!ZenmevelMouseInput.Instance.LeftBeingHeldDown &&
                            !ZenmevelMouseInput.Instance.MiddleBeingHeldDown &&
                            !ZenmevelMouseInput.Instance.RightBeingHeldDown)
                        {
                            if (!Game.Instance.GetHasQueuedAbilityUses())
                            {
                                QueuedAbilityUse queued =
                                    QueuedAbilityUse.Create(AbilityType.ChangeSimulationSpeed);
                                queued.FloatMagnitude = speedMeantForOurselves;
                                Game.Instance.QueueAbilityUse(queued);
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    public static void DoBleatTickerStepLogic()
    {
        if (World.Instance.BleatNewsTicker.Count > 0)
        {
            World.Instance.BleatNewsTickerXOffsetOfLeftmostItem -= Game.Instance.GameDeltaTime * 50; //This is one line crossed in 30 seconds

            float xOffsetTally = World.Instance.BleatNewsTickerXOffsetOfLeftmostItem;
            while (World.Instance.BleatNewsTickerXOffsetOfLeftmostItem < -World.Instance.BleatNewsTicker[0].GetUnwrappedWidthForTicker())
            {
                xOffsetTally += (World.Instance.BleatNewsTicker[0].GetUnwrappedWidthForTicker() + 100);
                World.Instance.BleatNewsTicker.RemoveAt(0);
                if (World.Instance.BleatNewsTicker.Count <= 0)
                {
                    World.Instance.BleatNewsTickerXOffsetOfLeftmostItem = 0;
                    break;
                }
                World.Instance.BleatNewsTickerXOffsetOfLeftmostItem = xOffsetTally;
            }
            xOffsetTally = World.Instance.BleatNewsTickerXOffsetOfLeftmostItem;
            for (int i = 0; i < World.Instance.BleatNewsTicker.Count; i++)
            {
                //Cull out-of-date bleats that are not currently visible
                if (xOffsetTally > Game.Instance.ActualWidth &&
                    World.Instance.BleatNewsTicker[i].GetIsOutOfDate())
                {
                    World.Instance.BleatNewsTicker.RemoveAt(i);
                    i--;
                    continue;
                }

                xOffsetTally += (World.Instance.BleatNewsTicker[i].GetUnwrappedWidthForTicker() + 100);
            }
        }
        for (int i = 0; i < World.Instance.BleatScrollQueue.Count; i++)
        {
            if (World.Instance.BleatScrollQueue[i].GetIsOutOfDate())
            {
                World.Instance.BleatScrollQueue.RemoveAt(i);
                i--;
                continue;
            }
        }
    }

    public void Helper_DecongestBleatQueue(BleatPriority PriorityToPrune)
    {
        IBleat bleat;
        RacialBleat racial;
        for (int i = 0; i < World.Instance.BleatScrollQueue.Count; i++)
        {
            bleat = World.Instance.BleatScrollQueue[i];

            if (bleat is RacialBleat)
            {
                racial = (RacialBleat)bleat;
                if (racial.TypeData.Priority == PriorityToPrune)
                {
                    World.Instance.BleatScrollQueue.RemoveAt(i);
                    i--;

                    if (World.Instance.BleatScrollQueue.Count <= 10)
                        return;
                }
            }
            else
            {
                //We should just remove held-over events if we are really congested
                World.Instance.BleatScrollQueue.RemoveAt(i);
                i--;

                if (World.Instance.BleatScrollQueue.Count <= 10)
                    return;
            }
        }
    }
}
