/*
 * Runs queued player abilities against the shared world state, with each ability type handled as
 * one case of the switch in TryExecuteInner. TryExecute wraps that switch for two roles: the
 * process generating a result writes its outcome into the AbilityUseResult, while a process
 * playing the same use back must reach the recorded outcome or be rejected. Many cases pair each
 * precondition with a check against the recorded result, so both sides stop at the same step.
 * StartContract and EndCombat carry most of the logic, building combat encounters, follow-up
 * contracts and spawned fleet nodes, then tearing a finished combat down through
 * Helper_DoEndOfCombatLogic. The quit and main-menu abilities defer through HasFadedOut until a
 * fade effect has been queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public static class Ability
{
    /// <summary>
    /// Gate for abilities that must wait on a screen fade: true means execution may proceed, false
    /// means the caller should defer. Only the local player's own uses wait. The first call on a
    /// given QueuedAbilityUse queues the fade and sets hasTriggeredFadeOut, so a later call on that
    /// same object reaches the final branch and returns true. ForceUseMainMenuBackground,
    /// MakeEntityInvincible and Result are not read here.
    /// </summary>
    private static bool HasFadedOut(QueuedAbilityUse QueuedAbilityUse, PlayerAccount Account, bool ForceUseMainMenuBackground, bool MakeEntityInvincible, AbilityUseResult Result)
    {
		// Uses sent by any other account pass straight through, so a process never waits on a fade
		// it did not queue for its own player.
		if (Account != Game.Instance.LocalPlayerAccount)
			return true; //this function will resolve to true when another player does it
        else if (Game.Instance.IsCrossChunkEffectExit)
        {
            //special case for having gone into a fade, and then an emergency quit is needed... just do it
            QueuedAbilityUse.hasTriggeredFadeOut = true;
            // Marking the fade as triggered does not release this call: while
            // IsCrossChunkEffectExit stays set, this branch is tested first and keeps returning
            // false without queueing another effect.
            return false;
        }else if (!QueuedAbilityUse.hasTriggeredFadeOut)
        {
            //first time here... show the fade
            QueuedAbilityUse.hasTriggeredFadeOut = true;
            // Any effects already waiting are dropped, so the fade queued next is the only pending
            // cross-chunk effect.
            if (Game.Instance.QueuedCrossChunkEffects.Count > 0)
                Game.Instance.QueuedCrossChunkEffects.Clear();
            // The effect built with true is the fade; PlayExitCrossChunkEffectFromMainMenu queues
            // the one built with false once this gate has passed.
            Game.Instance.AddQueuedCrossChunkEffect(new CrossChunkEffect(true));
            // Returning false makes TryExecuteInner report DeferExecution for this pass.
            return false;
        }
        else
        {
            //already did the fade, so we're okay to follow through now
            return true;
        }
    }

    /// <summary>
    /// Executes one queued use in either role and returns the outcome the caller should act on.
    /// When Result.IsBeingGeneratedByThisProcess is true, this process decides the outcome and
    /// stores it in Result; otherwise Result already holds the outcome the generating process
    /// recorded, and the local execution is compared against it. A mismatch the ability type does
    /// not tolerate becomes ExceptionOccurredDoNotEchoUnderAnyCircumstances.
    /// AbortSimulationImmediately from the inner call is passed back unchanged and skips all later
    /// bookkeeping.
    /// </summary>
    public static AbilityUseResultType TryExecute(QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result)
    {
        if (Result.IsBeingGeneratedByThisProcess)
        {
            // The generating process starts from Unknown so the paired checks in TryExecuteInner,
            // which compare against Result.ResultType, never read a value left over from an
            // earlier attempt as a recorded failure.
            Result.ResultType = AbilityUseResultType.Unknown;
        }else
        {
            // During playback Unknown would mean nothing was recorded, and every paired check in
            // TryExecuteInner depends on the recorded value, so an unpopulated result is treated
            // as a hard error.
            if (Result.ResultType == AbilityUseResultType.Unknown)
                throw new Exception("Ability.TryExecute:" + QueuedAbilityUse.AbilityTypeData.Type + ": IsActuallySimulatingThisAsChunkOwner is false but Result.ResultType has not been populated!");
        }

        AbilityUseResultType TryExecuteResult = TryExecuteInner(QueuedAbilityUse, Result);
        // Helper_DoEndOfCombatLogic returns this after the flagship is lost and the game has been
        // torn down; returning here skips the window notification and leaves Result unwritten.
        if (TryExecuteResult == AbilityUseResultType.AbortSimulationImmediately)
            return AbilityUseResultType.AbortSimulationImmediately;

        // The armada management window hears back on every outcome of these five betrayal
        // abilities, failures included, before the result is stored or compared.
        switch (QueuedAbilityUse.AbilityTypeData.Type)
        {
            case AbilityType.Betrayal_ImproveArmadaViaResources:
            case AbilityType.Betrayal_ImproveArmadaViaCredit:
            case AbilityType.Betrayal_CreateArmadaViaCredit:
            case AbilityType.Betrayal_SetArmadaMission:
            case AbilityType.Betrayal_CreateArmadaViaResources:
                ArmadaManagementWindow.Instance.ReceiveNotificationThatRequestHasBeenProcessed(QueuedAbilityUse.AbilityTypeData.Type, TryExecuteResult);
                break;
        }

        // In the generating process the inner outcome becomes the recorded outcome as is,
        // including DeferExecution and every failure type.
        if (Result.IsBeingGeneratedByThisProcess)
            Result.ResultType = TryExecuteResult;
        else
        {
            if (Result.ResultType != TryExecuteResult)
            {
                // A differing playback outcome is accepted only when the ability type data lists
                // it as tolerated. For example, if the owner recorded Success and this client got
                // ShipNotFound, the use is rejected unless ShipNotFound is on that list.
                bool IsAllowed = QueuedAbilityUse.AbilityTypeData.ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned.Contains(TryExecuteResult);
                if (!IsAllowed)
                {
                    // The mismatch is reported only in developer mode, but the rejecting return
                    // below happens in every mode.
                    if (Game.Instance.IsDeveloperMode)
                        ZenmevelDebugging.ProcessAssertionFailure("Ability.TryExecute:" + QueuedAbilityUse.AbilityTypeData.Type + ": client's result type '" + TryExecuteResult + "' does not match owner's result type '" + Result.ResultType + "'");
                    return AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances;
                }
            }

        }
        // When outcomes match or the difference is tolerated, the caller gets the recorded owner
        // outcome rather than the local one, so both sides act on the same value.
        return Result.ResultType;
    }
    /// <summary>
    /// Performs one ability and returns Success or the first failing check. Failure checks mostly
    /// come in pairs: a test of local state, then a test of whether playback recorded a failure at
    /// that same point; the second makes a client stop where the owner stopped even when its own
    /// state would let it continue. Exceptions inside the switch, other than
    /// IntentionallyCausedException, are reported and turned into
    /// ExceptionOccurredDoNotEchoUnderAnyCircumstances. A pass that breaks out of the switch ends
    /// by syncing the sender's connection flag through Result.
    /// </summary>
    private static AbilityUseResultType TryExecuteInner(QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result)
    {
        // Type data is looked up again from the type instead of being read from
        // QueuedAbilityUse.AbilityTypeData; this lookup and the account lookup sit outside the try
        // block, so failures in them are not converted into a result.
        AbilityTypeData AbilityTypeData = GetTypeData(QueuedAbilityUse.AbilityTypeData.Type);
        PlayerAccount SendingPlayerAccount = World.Instance.GetPlayerAccountByPrimaryID(QueuedAbilityUse.SendingPlayerAccountID);
        try
        {
            // Each case either breaks, which leads to the connection sync after the switch, or
            // returns its own result; the quit case returns Success itself.
            switch (AbilityTypeData.Type)
            {
                // FloatMagnitude carries the requested speed; negative values are raised to 0 and
                // there is no upper clamp, so 2.5 is stored as 2.5 and -1 as 0.
                case AbilityType.ChangeSimulationSpeed:
                    float SimulationSpeedSetByPlayer = QueuedAbilityUse.FloatMagnitude;
                    if (SimulationSpeedSetByPlayer < 0)
                        SimulationSpeedSetByPlayer = 0;
                    World.Instance.SimulationSpeedSetByPlayer = SimulationSpeedSetByPlayer;
                    break;
                // Same clamp as ChangeSimulationSpeed, applied to the separate combat speed
                // request.
                case AbilityType.ChangeCombatSimulationSpeed:
                    float CombatSpeedRequestedByPlayer = QueuedAbilityUse.FloatMagnitude;
                    if (CombatSpeedRequestedByPlayer < 0)
                        CombatSpeedRequestedByPlayer = 0;
                    World.Instance.CombatSpeedRequestedByPlayer = CombatSpeedRequestedByPlayer;
                    break;
                // The checks run in a fixed order (combat, home fleet, destination), so the
                // failure reported is the earliest one in that sequence.
                case AbilityType.SetHomeFleetDestination:
                    if (World.Instance.GetIsInNonSimulationCombat())
                        return AbilityUseResultType.CombatIsTakingPlace;
                    // Paired check: during playback, if the owner recorded CombatIsTakingPlace,
                    // the client returns it too even when it is not in combat itself. The later
                    // failure checks across the switch follow this same pairing.
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsTakingPlace)
                        return AbilityUseResultType.CombatIsTakingPlace;
                    MetaMapNode HomeFleet = World.Instance.GetHomeFleet();
                    if (HomeFleet == null)
                        return AbilityUseResultType.HomeFleetNotFound;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.HomeFleetNotFound)
                        return AbilityUseResultType.HomeFleetNotFound;
                    // TargetPoint.X carries the destination node ID; an ID that matches no node
                    // yields NodeNotFound before the fleet moves.
                    MetaMapNode DestinationNode = World.Instance.FindMetaMapNodeByID(QueuedAbilityUse.TargetPoint.X);
                    if (DestinationNode == null)
                        return AbilityUseResultType.NodeNotFound;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.NodeNotFound)
                        return AbilityUseResultType.NodeNotFound;
                    // The fleet is moved before the attack check, so reaching an enemy fleet node
                    // relocates the home fleet first and then sets up the fight.
                    World.Instance.MoveHomeFleet(DestinationNode, true, true, true);
                    //If Destination node is a Fleet node then create a contract to be attack since there is no way to intentionally attack enemy fleets atm
                    if (World.Instance.AllowClickToAttackArmadas && DestinationNode.TypeData.IsFleetNode && DestinationNode.DefenseArmadas.Count > 0)
                    {
                        ContractType fightContractType = ContractType.SurpriseAttackFleet;
                        // The contract targets the node's first defense armada; indexing
                        // DefenseArmadas[0] relies on the Count check in the condition above. It
                        // is added to the destination's own contract list and replaces whatever
                        // PlayerMustFight_Contract held before.
                        Contract fightContract = Contract.CreateNewOnServerOnly(DestinationNode, fightContractType, DestinationNode.DefenseArmadas[0]);
                        DestinationNode.Contracts.Add(fightContract);
                        World.Instance.PlayerMustFight_Contract = fightContract;
                    }
                    break;
                // Runs with no combat or playback checks. The open contracts window is refreshed
                // with false here, while StartContract passes true for the same notification.
                case AbilityType.RepopulateContracts:
                    World.Instance.RepopulateContracts();
                    if (ContractsOrPoliticalDealsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                        ContractsOrPoliticalDealsWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing(false);
                    break;
                // IntMagnitude carries the contract ID. After the combat check the contract is
                // stamped with the related values from the queued use, then at most one branch
                // runs: dispatch, outsourcing, non-combat completion, a direct combat encounter,
                // or spawning a follow-up fight contract. The contract list and open windows are
                // refreshed afterwards unless a check returned early.
                case AbilityType.StartContract:
                    if (World.Instance.GetIsInNonSimulationCombat())
                    {
                        return AbilityUseResultType.CombatIsTakingPlace;
                    }
                    else
                    {
                        if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsTakingPlace)
                            return AbilityUseResultType.CombatIsTakingPlace;
                        // A missing contract fails with ContractNotFound; this check has no paired
                        // playback test.
                        Contract relatedContract = World.Instance.FindContractByID(QueuedAbilityUse.IntMagnitude);
                        if (relatedContract == null)
                        {
                            return AbilityUseResultType.ContractNotFound;
                        }

                        // Every related field is copied onto the contract before any branch reads
                        // it; RelatedNodeID comes from OriginPoint.Y and RelatedNumber1 from
                        // RelatedContractQuantity.
                        relatedContract.RelatedTechType = QueuedAbilityUse.RelatedTech;
                        relatedContract.RelatedNodeType = QueuedAbilityUse.RelatedNodeType;
                        relatedContract.RelatedBuildingType = QueuedAbilityUse.RelatedBuilding;
                        relatedContract.RelatedResourceType = QueuedAbilityUse.RelatedResource;
                        relatedContract.RelatedNodeID = QueuedAbilityUse.OriginPoint.Y;
                        relatedContract.RelatedFirstRace = QueuedAbilityUse.RelatedFirstRace;
                        relatedContract.RelatedSecondRace = QueuedAbilityUse.RelatedSecondRace;
                        relatedContract.RelatedAcutianIndustry = QueuedAbilityUse.RelatedIndustry;
                        relatedContract.RelatedAndorParty = QueuedAbilityUse.RelatedParty;
                        relatedContract.RelatedDisease = QueuedAbilityUse.RelatedDisease;
                        relatedContract.RelatedEvidenceType = QueuedAbilityUse.RelatedEvidenceType;
                        relatedContract.RelatedBribeType = QueuedAbilityUse.RelatedBribeType;
                        relatedContract.RelatedNumber1 = QueuedAbilityUse.RelatedContractQuantity;
                        // A dispatch contract opens no combat here: it becomes the must-fight
                        // contract, runs its dispatch start logic and sets the simulation speed to
                        // 1.
                        if (relatedContract.TypeData.IsDispatch) {
                          World.Instance.PlayerMustFight_Contract = relatedContract;
                          World.Instance.PlayerMustFight_Contract.DoDispatchStartLogic();
                          World.Instance.SimulationSpeedSetByPlayer = 1f;
                        } else if (relatedContract.TypeData.RequiresOutsourcingType != MetaMapNodeType.None)
                        {
                            // Outsourcing: the first node found that has the required type, is
                            // player owned and holds no outsourced contract yet takes the
                            // contract. When none qualifies the contract stays where it is, and
                            // the contracts window is still closed below.
                            MetaMapNode bestNode = World.Instance.GetFirstNodeThatMeets(delegate(MetaMapNode node)
                            {
                                if (node.TypeData.Type != relatedContract.TypeData.RequiresOutsourcingType)
                                    return false;
                                if (!node.GetIsPlayerOwned(true))
                                    return false;
                                if (node.OutsourcedContract != null)
                                    return false;
                                return true;
                            });
                            if (bestNode != null)
                            {
                                // Client race and the original node ID are read from the old
                                // parent before ParentNode is reassigned below; reversing that
                                // order would record the outsourcing node for both. This
                                // RelatedNodeID replaces the value copied from OriginPoint.Y
                                // above.
                                relatedContract.ClientRace = relatedContract.ParentNode.Owner.Type;
                                relatedContract.RelatedNodeID = relatedContract.ParentNode.PrimaryKeyID;
                                bestNode.OutsourcedContract = relatedContract;
                                // The contract leaves the original node's list and is held through
                                // bestNode.OutsourcedContract from here on.
                                relatedContract.ParentNode.Contracts.Remove(relatedContract);
                                relatedContract.ParentNode = bestNode;
                                // The outsourcing countdown starts from the contract type's
                                // effective outsourcing length.
                                bestNode.OutsourcedContractRemainingTime = relatedContract.TypeData.GetEffectiveOutSourcingMonths();
                            }
                            // The window closes whether or not a node took the contract.
                            ContractsOrPoliticalDealsWindow.Instance.Close(false);
                        }else if (relatedContract.GetIsNonCombatMission())
                        {
                            //this can only be non-combat conclusion types
                            relatedContract.DoCompletionLogic(ContractConclusionType.Won, false, false, ConsequenceType.None);
                        }
                        else if (!GetSpawnsAnotherContract(relatedContract.TypeData.Type))
                        {
                            // Direct combat branch. When the contract's node takes part through
                            // armadas but has none on the AI side, it either fields an emergency
                            // reserve armada or the start fails with ContractTargetNotFound before
                            // any location or encounter work.
                            if (!relatedContract.TypeData.ParentNodeIgnoresArmadas && relatedContract.GetFirstAISideArmada() == null)
                            {
                                if (relatedContract.TypeData.ParentNodeLaunchesEmergencyReserveSquadronsIfNoDefenseArmada)
                                {
                                    // The reserve's power is the floor of the node's
                                    // EmergencyReserveSquadrons, so 3.7 gives 3. The reserve flag
                                    // lets Helper_DoEndOfCombatLogic charge its losses back to the
                                    // node and strip it from the node once combat ends.
                                    Armada reserveArmada = Armada.Create(ShipType.InvisibleSpot);
                                    reserveArmada.IsEmergencyReserveSquadronArmada = true;
                                    reserveArmada.AddPower(Mathf.FloorToInt(relatedContract.ParentNode.EmergencyReserveSquadrons));
                                    relatedContract.ParentNode.AddDefenseArmada(reserveArmada);
                                }
                                else
                                    return AbilityUseResultType.ContractTargetNotFound;
                            }
                            // Only the presence of the home fleet data is tested here.
                            PlayerShipMetaGameData playerShipData = World.Instance.HomeFleet;
                            if (playerShipData == null)
                                return AbilityUseResultType.ShipNotFound;

                            // Location defaults to empty space with junk level 0. A docked planet
                            // with its own combat location supplies the location and a junk level
                            // of SpaceJunkBuildup / 100 in integer steps capped at 10, so 99 gives
                            // 0, 450 gives 4 and 1250 gives 10; other docked nodes count as near a
                            // military or a non-military outpost.
                            CombatLocationType combatLocationType = CombatLocationType.EmptySpace;
                            int spaceJunkLevel = 0;
                            MetaMapNode homeFleetNode = World.Instance.GetHomeFleet();
                            MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(true, false);
                            if (dockedNode != null)
                            {
                                if (dockedNode.PlanetTypeData != null && dockedNode.PlanetTypeData.CombatLocationType != CombatLocationType.None)
                                {
                                    combatLocationType = dockedNode.PlanetTypeData.CombatLocationType;
                                    spaceJunkLevel = dockedNode.SpaceJunkBuildup / 100;
                                    if (spaceJunkLevel > 10)
                                        spaceJunkLevel = 10;
                                }
                                else if (dockedNode.TypeData.Type == MetaMapNodeType.MilitaryOutpost)
                                    combatLocationType = CombatLocationType.NearMilitaryOutpost;
                                else
                                    combatLocationType = CombatLocationType.NearNonMilitaryOutpost;
                            }
                            // Belt checks apply only when nothing more specific was found, and the
                            // asteroid belt is tested first, so a point inside both belts becomes
                            // AsteroidBelt.
                            if (combatLocationType == CombatLocationType.EmptySpace && World.Instance.GetIsPointInAsteroidBelt(homeFleetNode.Location))
                                combatLocationType = CombatLocationType.AsteroidBelt;
                            if (combatLocationType == CombatLocationType.EmptySpace && World.Instance.GetIsPointInIceBelt(homeFleetNode.Location))
                                combatLocationType = CombatLocationType.IceBelt;

                            // ExposedConflict is used only when the contract type lists no
                            // scenarios; otherwise one is drawn uniformly, and since Next excludes
                            // its upper bound, a list of 3 yields index 0, 1 or 2.
                            ScenarioType scenario = ScenarioType.ExposedConflict;
                            if (relatedContract.TypeData.Scenarios.Count > 0)
                                scenario = relatedContract.TypeData.Scenarios[Configuration.PermanentRandom.Next(0, relatedContract.TypeData.Scenarios.Count)];
                            // The first AI side comes from the chosen scenario, not from the
                            // contract.
                            CombatSideType firstAISideType = scenario.GetData().FirstAISideType;
                            // Quest-linked contracts take their extra involved nodes from quest
                            // antagonists; all other contracts gather nearby nodes that would be
                            // drawn into the fight.
                            QuestType questType = relatedContract.RelatedQuest == null ? QuestType.None : relatedContract.RelatedQuest.Type;
                            List<MetaMapNode> involvedNodes = new List<MetaMapNode>();
                            switch (questType)
                            {
                                case QuestType.ExamineHydralTechToGainNewTech:
                                case QuestType.TransferRCI_Economic:
                                case QuestType.TransferRCI_Medical:
                                case QuestType.TransferRCI_Environmental:
                                case QuestType.TransferRCI_PublicOrder:
                                case QuestType.JointBombingRun:
                                case QuestType.JointGroundInvasion:
                                    // Only the first antagonist race contributes, with one armada
                                    // obtained near the contract's node; its node is added when an
                                    // armada comes back.
                                    if (relatedContract.RelatedQuest.AntagonistRaces.Count > 0)
                                    {
                                        Armada questArmada = relatedContract.RelatedQuest.AntagonistRaces[0].GetData().State.YoinkSplitOrCreateArmadaForQuest(relatedContract.ParentNode.Location.ToZenmevelPoint());
                                        if (questArmada != null)
                                            involvedNodes.Add(questArmada.ParentNode);
                                    }
                                    break;
                                // Each antagonist race is asked twice, so 3 antagonist races give
                                // up to 6 armadas; null results are skipped.
                                case QuestType.SpacefaringThroughDestruction:
                                    for (int i = 0; i < relatedContract.RelatedQuest.AntagonistRaces.Count; i++)
                                    {
                                        for (int j = 0; j < 2; j++)
                                        {
                                            Armada spawnedArmada = relatedContract.RelatedQuest.AntagonistRaces[i].GetData().State.YoinkSplitOrCreateArmadaForQuest(relatedContract.ParentNode.Location.ToZenmevelPoint());
                                            if (spawnedArmada != null)
                                                involvedNodes.Add(spawnedArmada.ParentNode);
                                        }
                                    }
                                    break;
                                default:
                                    // The scenario caps the involved node count and asks for a
                                    // number of nodes that are attacking the contract's node; the
                                    // contract types below override that request.
                                    int maxInvolvedNodes = scenario.GetData().MaxInvolvedNodes;
                                    int wantXMoreNodesThatAreAttackingMainNode = scenario.GetData().TryForXInvolvedNodesAttackingMainNode;
                                    switch (relatedContract.TypeData.Type)
                                    {
                                        // Both defend variants ask for 4 attacking nodes whatever
                                        // the scenario says.
                                        case ContractType.HelpDefendAgainstInvaderArmadas_NonPlayerPlanet:
                                        case ContractType.HelpDefendAgainstInvaderArmadas_PlayerPlanet:
                                            wantXMoreNodesThatAreAttackingMainNode = 4;
                                            break;
                                        // The request is limited by the node's defenders: min(4,
                                        // defenders), minus one when defenders outnumber the
                                        // node's attackers, never below 1. With 3 defenders and 1
                                        // attacker: min(4, 3) = 3, then 3 > 1 gives 2; with 0
                                        // defenders it drops to 0 and is raised to 1.
                                        case ContractType.HelpInvaderArmadasWithAttack:
                                            wantXMoreNodesThatAreAttackingMainNode = 4;
                                            int defenseArmadaCount = relatedContract.ParentNode.DefenseArmadas.Count;
                                            int armadasAttackingCount = relatedContract.ParentNode.GetNumberOfArmadasAttackingMe();
                                            if (wantXMoreNodesThatAreAttackingMainNode > defenseArmadaCount)
                                                wantXMoreNodesThatAreAttackingMainNode = defenseArmadaCount;
                                            if (defenseArmadaCount > armadasAttackingCount)
                                                wantXMoreNodesThatAreAttackingMainNode--;
                                            if (wantXMoreNodesThatAreAttackingMainNode < 1)
                                                wantXMoreNodesThatAreAttackingMainNode = 1;
                                            break;
                                    }
                                    // The contract's own node is seeded first so candidates are
                                    // judged against it and it counts toward maxInvolvedNodes; it
                                    // is taken out again after gathering.
                                    involvedNodes.Add(relatedContract.ParentNode);
                                    // Gathering runs in passes. While attackers are still wanted,
                                    // only nodes scheduled to auto-resolve against the contract's
                                    // node are accepted; a pass that adds nothing drops that
                                    // demand to 0 so the next pass accepts any node that would be
                                    // pulled in, and a second empty pass ends the loop. The cap is
                                    // checked only between passes, so one pass can add several
                                    // nodes.
                                    while (involvedNodes.Count < maxInvolvedNodes)
                                    {
                                        bool foundAnyNewOnes = false;
                                        World.Instance.DoForNodesMeeting(null, delegate (MetaMapNode node)
                                        {
                                            // Destroyed nodes, nodes without defense armadas and
                                            // nodes already involved are never added.
                                            if (node.GetHasBeenDestroyed())
                                                return;
                                            if (node.DefenseArmadas.Count <= 0)
                                                return;
                                            if (involvedNodes.Contains(node))
                                                return;
                                            bool isPulledIntoCombat = false;
                                            // A node qualifies if it would be pulled into combat
                                            // with any node already listed, including nodes added
                                            // earlier in this same pass, so involvement can chain
                                            // outward from the contract's node.
                                            for (int i = 0; i < involvedNodes.Count; i++)
                                            {
                                                if (node.GetShouldBePulledIntoCombatInvolving(involvedNodes[i]))
                                                {
                                                    isPulledIntoCombat = true;
                                                    break;
                                                }
                                            }
                                            if (!isPulledIntoCombat)
                                                return;
                                            // Each accepted attacker lowers the outstanding
                                            // request by one; while it is above 0, nodes not
                                            // scheduled against the contract's node are skipped.
                                            if (wantXMoreNodesThatAreAttackingMainNode > 0)
                                            {
                                                if (node.ScheduledAutoResolveCombatWithNodeID != relatedContract.ParentNode.PrimaryKeyID)
                                                    return;
                                                wantXMoreNodesThatAreAttackingMainNode--;
                                            }
                                            involvedNodes.Add(node);
                                            foundAnyNewOnes = true;
                                        });
                                        if (!foundAnyNewOnes)
                                        {
                                            if (wantXMoreNodesThatAreAttackingMainNode > 0)
                                                wantXMoreNodesThatAreAttackingMainNode = 0;
                                            else
                                                break;
                                        }
                                    }
                                    break;
                            }
                            // The contract's node leaves the list so involvedNodes holds only the
                            // additional participants; that node still reaches the encounter
                            // through relatedContract.
                            involvedNodes.Remove(relatedContract.ParentNode);
                            // The hook runs before the encounter is created.
                            NotificationTypeData.Hook_CombatJustAboutToStart(scenario, relatedContract.TypeData.Type);
                            // The background is chosen by the location's gravity well intensity,
                            // and the encounter receives the same location and junk level worked
                            // out above.
                            CombatEncounter.Create(World.Instance.GetRandomCombatBackgroundName(combatLocationType.GetData().GravWellIntensity), relatedContract, scenario, firstAISideType, involvedNodes, combatLocationType, spaceJunkLevel);
                        }
                        else if (World.Instance.PlayerMustFight_Contract == null)
                        {
                            // Follow-up branch for the types listed in GetSpawnsAnotherContract,
                            // skipped when a must-fight contract is already pending. Each case
                            // creates temporary nodes recorded in nodesAdded and picks the type of
                            // the actual fight; leaving CombatNode null or CombatContractType None
                            // means nothing spawns and the original contract stays in place, while
                            // the ability still reports Success.
                            MetaMapNode CombatNode = null;
                            ContractType CombatContractType = ContractType.None;
                            List<MetaMapNode> nodesAdded = new List<MetaMapNode>();
                            switch(relatedContract.TypeData.Type)
                            {
                                case ContractType.FindAndDestroyPirateBaseWithHelp:
                                case ContractType.RaidPirateConvoyForLootWithHelp:
                                {
                                    // With no pirate bases, or no pirate base race for the helping
                                    // race, the case exits with nothing spawned.
                                    if (World.Instance.PirateBases.Count <= 0)
                                    {
                                        CombatNode = null;
                                        CombatContractType = ContractType.None;
                                        break;
                                    }
                                    // raceToGetHelpFrom decides both which pirate base race is
                                    // drawn and whether a helper fleet is created below;
                                    // RaceType.None skips the helper.
                                    RaceType raceToGetHelpFrom = relatedContract.GetClientOrParentNodeRace();
                                    RaceType randomPirateBaseRace = World.Instance.GetRandomPirateBaseRace(raceToGetHelpFrom);
                                    if(randomPirateBaseRace == RaceType.None)
                                    {
                                        CombatNode = null;
                                        CombatContractType = ContractType.None;
                                        break;
                                    }
                                    // The spawn point is drawn uniformly from
                                    // PotentialPirateSpawnPoints with PermanentRandom.
                                    ZenmevelPoint point = World.Instance.PotentialPirateSpawnPoints[Configuration.PermanentRandom.Next(0, World.Instance.PotentialPirateSpawnPoints.Count)];
                                    Vector2 pirateFleetLocation = point.ToVector2();
                                    nodesAdded.Add(CombatNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.PirateBaseFleet, pirateFleetLocation, randomPirateBaseRace.GetData()));
                                    int maxPower;
                                    // maxPower is filled by the standard pirate power lookup and
                                    // sets both the pirate armada and the helper's minimum.
                                    World.Instance.GetStandardPirateArmadaPower(out maxPower);
                                    CombatNode.AddDefenseArmada(World.Instance.CreateNewPirateArmada(maxPower));
                                    // The fight type follows the original: pirate base hunts
                                    // become ActuallyAttackPirateBase, convoy raids become the
                                    // convoy fight type.
                                    CombatContractType = relatedContract.TypeData.Type == ContractType.FindAndDestroyPirateBaseWithHelp ? ContractType.ActuallyAttackPirateBase : ContractType.ActualFight_RaidPirateConvoyForLootWithHelp;
                                    // The helper minimum is three quarters of the pirate power in
                                    // integer arithmetic, at least 20: 40 gives 30, while 20 gives
                                    // 15 and is raised to 20.
                                    int minAFAPower = maxPower * 3 / 4;
                                    if (minAFAPower < 20)
                                        minAFAPower = 20;
                                    if (raceToGetHelpFrom != RaceType.None)
                                    {
                                        // The helper fleet spawns at the pirate fleet's location
                                        // with a new race armada, is topped up to the minimum,
                                        // then gains floor(power × Influence / 100) when influence
                                        // is positive: 30 power at Influence 50 gains 15 and
                                        // reaches 45.
                                        MetaMapNode attackFleetNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.AttackFleet, CombatNode.Location, raceToGetHelpFrom.GetData());
                                        nodesAdded.Add(attackFleetNode);
                                        Armada raceAttackForce = raceToGetHelpFrom.GetData().State.CreateNewRaceArmada();
                                        attackFleetNode.AddDefenseArmada(raceAttackForce);
                                        if (raceAttackForce.BasePowerLevel < minAFAPower)
                                            raceAttackForce.AddPower(minAFAPower - raceAttackForce.BasePowerLevel);
                                        float influence = raceToGetHelpFrom.GetData().State.Influence / 100f;
                                        if (influence > 0)
                                        {
                                            int extra = Mathf.FloorToInt(raceAttackForce.BasePowerLevel * influence);
                                            if (extra > 0)
                                                raceAttackForce.AddPower(extra);
                                        }
                                        // The helper is scheduled to auto-resolve against the
                                        // pirate fleet, tying the two spawned nodes together.
                                        attackFleetNode.ScheduleAutoResolveCombatAgainst(CombatNode);

                                    }
                                    break;
                                }
                                case ContractType.AttackAFAOnNonFederationPlanet:
                                case ContractType.AttackAFAOnFederationPlanet:
                                    // The AFA fleet spawns on the contract's node, owned by that
                                    // node's owner. Ship count is 2 plus one per full 10
                                    // insurgents in the node's stockpile, kept between 2 and 5: 27
                                    // insurgents give 4 ships, 45 give 6 and then 5. Its base
                                    // power is the owner's average base armada power, at least 10.
                                    nodesAdded.Add(CombatNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.AFAFleet, relatedContract.ParentNode.Location, relatedContract.ParentNode.Owner));
                                    {
                                        int numberOfShips = 2;
                                        numberOfShips += Mathf.FloorToInt(relatedContract.ParentNode.Stockpile[StockpileItemType.AntiFederationInsurgents] / 10f);
                                        if (numberOfShips < 2)
                                            numberOfShips = 2;
                                        if (numberOfShips > 5)
                                            numberOfShips = 5;
                                        int basePowerLevel = CombatNode.Owner.State.GetAverageBaseArmadaPower();
                                        if (basePowerLevel < 10)
                                            basePowerLevel = 10;
                                        CombatNode.PopulateAsPirateEsqueFleet(numberOfShips, basePowerLevel);
                                        CombatContractType = ContractType.ActualFight_AttackAFA;
                                    }
                                    break;
                                case ContractType.SearchNearbyIceBeltForHydralTechnology:
                                case ContractType.SearchNearbyAsteroidBeltForHydralTechnology:
                                    {
                                        // Candidate races go into a draw bag with equal weights of
                                        // 1; the loop walks every race from Acutian up to Length
                                        // and leaves out those marked IsNotPiratical or
                                        // IsNotSpacefaring.
                                        ZenmevelRandomDrawBag<RaceType> racesAvailable = new ZenmevelRandomDrawBag<RaceType>();
                                        for (RaceType i = RaceType.Acutian; i < RaceType.Length; i++)
                                        {
                                            if (i.GetData().IsNotPiratical)
                                                continue;
                                            if (i.GetData().State.IsNotSpacefaring)
                                                continue;
                                            racesAvailable.AddItem(i, 1);
                                        }
                                        if (!racesAvailable.GetHasItems())
                                        {
                                            CombatNode = null;
                                            CombatContractType = ContractType.None;
                                            break;
                                        }
                                        else
                                        {
                                            // Draws use CombatRandom and do not replace, so the
                                            // salvage fleet's race and the up to two pirate races
                                            // all differ. The salvage fleet spawns at the home
                                            // fleet's location with three pirate armadas of power
                                            // 10.
                                            RaceType directPickedOne = racesAvailable.PickRandomItemAndDoNotReplace(World.Instance.CombatRandom);
                                            nodesAdded.Add(CombatNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.PirateSalvageFleet, World.Instance.GetHomeFleet().Location, directPickedOne.GetData()));
                                            CombatNode.AddDefenseArmada(World.Instance.CreateNewPirateArmada(10));
                                            CombatNode.AddDefenseArmada(World.Instance.CreateNewPirateArmada(10));
                                            CombatNode.AddDefenseArmada(World.Instance.CreateNewPirateArmada(10));
                                            // Up to two more pirate fleets of one ship at power 10
                                            // are added, stopping early when the bag empties, each
                                            // scheduled to auto-resolve against the salvage fleet.
                                            // With three candidate races all three fleets appear;
                                            // with one, only the salvage fleet does.
                                            for (int i = 0; i < 2; i++)
                                            {
                                                if (!racesAvailable.GetHasItems())
                                                    break;
                                                RaceType directPirate = racesAvailable.PickRandomItemAndDoNotReplace(World.Instance.CombatRandom);
                                                MetaMapNode pirateNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.PirateFleet, CombatNode.Location, directPirate.GetData());
                                                nodesAdded.Add(pirateNode);
                                                pirateNode.PopulateAsPirateEsqueFleet(1, 10);
                                                pirateNode.ScheduleAutoResolveCombatAgainst(CombatNode);
                                            }
                                            // The asteroid belt search maps to its own fight type;
                                            // anything else reaching this case is the ice belt
                                            // search.
                                            CombatContractType = relatedContract.TypeData.Type == ContractType.SearchNearbyAsteroidBeltForHydralTechnology ? ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology : ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology;
                                        }
                                        break;
                                    }
                                default:
                                    // Reached only if GetSpawnsAnotherContract lists a type with
                                    // no case here; the catch below turns this into
                                    // ExceptionOccurredDoNotEchoUnderAnyCircumstances, so the two
                                    // lists must stay in step.
                                    throw new Exception("StartContract has special spawn-another-contract case for " + relatedContract.TypeData.Type + " but no inner case to tell it what to spawn!");
                            }

                            // Nothing is spawned when a case left either value unset, and the
                            // original contract then stays on its node.
                            if (CombatNode != null && CombatContractType != ContractType.None)
                            {
                                // The fight contract has no target armada and inherits the
                                // original's reward, client, influence, anger and quest settings;
                                // the original is then removed from its node and the new one
                                // becomes the must-fight contract at simulation speed 1.
                                Contract afaContract = Contract.CreateNewOnServerOnly(CombatNode, CombatContractType, null);
                                afaContract.CreditReward = relatedContract.CreditReward;
                                afaContract.ClientRace = relatedContract.ClientRace;
                                afaContract.IsInfluenceLostWithAllSpacefaring = relatedContract.IsInfluenceLostWithAllSpacefaring;
                                afaContract.InfluenceToGainWithClient = relatedContract.InfluenceToGainWithClient;
                                afaContract.ClientRaceInfluenceType = relatedContract.ClientRaceInfluenceType;
                                afaContract.InfluenceToLoseWithAngered = relatedContract.InfluenceToLoseWithAngered;
                                afaContract.RaceToAnger = relatedContract.RaceToAnger;
                                afaContract.RaceToAngerInfluenceType = relatedContract.RaceToAngerInfluenceType;
                                afaContract.RelatedQuest = relatedContract.RelatedQuest;
                                CombatNode.Contracts.Add(afaContract);
                                relatedContract.ParentNode.Contracts.Remove(relatedContract);
                                World.Instance.PlayerMustFight_Contract = afaContract;
                                World.Instance.SimulationSpeedSetByPlayer = 1;
                                //The following nodes will self delete when this contracts finishes
                                for (int i = 0; i < nodesAdded.Count; i++)
                                    nodesAdded[i].ShouldBeRemovedWhenContractIDNoLongerPresent = afaContract.PrimaryKeyID;
                            }
                        }
                        // Reached by every StartContract branch that did not return early; the
                        // window refresh passes true here, against false in RepopulateContracts.
                        World.Instance.RepopulateContracts();
                        if (ContractsOrPoliticalDealsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                            ContractsOrPoliticalDealsWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing(true);
                        if (PoliticsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                            PoliticsWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    }
                    break;
                // Acts on the current must-fight contract, not on an ID from the queued use. A
                // dispatch is only flagged as cancelled; anything else goes through
                // DoAbandonContract.
                case AbilityType.AbandonContract:
                    if (World.Instance.GetIsInNonSimulationCombat())
                    {
                        return AbilityUseResultType.CombatIsTakingPlace;
                    }
                    else
                    {
                        if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsTakingPlace)
                            return AbilityUseResultType.CombatIsTakingPlace;
                        Contract relatedContract = World.Instance.PlayerMustFight_Contract;
                        if (relatedContract == null)
                        {
                            return AbilityUseResultType.ContractNotFound;
                        }

                        if (relatedContract.TypeData.IsDispatch)
                          relatedContract.DispatchHasBeenCancelled = true;
                        else
                          DoAbandonContract();
                    }
                    break;
                // RelatedBool marks an end requested before the battle actually started. Scenarios
                // whose post-combat cost depends on surviving enemy flagship health treat every
                // end as a real battle, so completion logic runs and the contract is not
                // abandoned.
                case AbilityType.EndCombat:
                    if (!World.Instance.GetIsInNonSimulationCombat())
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsNotTakingPlace)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    bool IsFromBeforeBattleActuallyStarted = QueuedAbilityUse.RelatedBool;
                    if (World.Instance.CurrentCombat.Scenario.GetData().PostCombatCostIncreasesBySurvivingEnemyFlagshipHealth)
                        IsFromBeforeBattleActuallyStarted = false;
                    // Player ship and contract are captured first because
                    // Helper_DoEndOfCombatLogic sets World.Instance.CurrentCombat to null.
                    Ship playerShip = World.Instance.CurrentCombat.PlayerShip;
                    Contract relatedContract2 = World.Instance.CurrentCombat.RelatedContract;
                    AbilityUseResultType EndOfCombatResult = Helper_DoEndOfCombatLogic(playerShip, relatedContract2, IsFromBeforeBattleActuallyStarted);
                    // The helper returns Unknown to mean carry on, and AbortSimulationImmediately
                    // only after the flagship is lost and the game has been torn down.
                    if (EndOfCombatResult != AbilityUseResultType.Unknown)
                        return EndOfCombatResult;
                    // An early end of the contract the player had to fight abandons it, which also
                    // removes pirate base and salvage fleet nodes.
                    if (IsFromBeforeBattleActuallyStarted && World.Instance.PlayerMustFight_Contract != null && World.Instance.PlayerMustFight_Contract == relatedContract2)
                        DoAbandonContract();
                    // An undocked home fleet is moved to its nearest dockable node when one
                    // exists; the zoom is reset afterwards in every case.
                    if (World.Instance.GetHomeFleetDockedNode(false, false) == null)
                    {
                        MetaMapNode homeFleet = World.Instance.GetHomeFleet();
                        if (homeFleet != null)
                        {
                            MetaMapNode nearestDockableNode = homeFleet.GetNearestDockableNode();
                            if (nearestDockableNode != null)
                                World.Instance.MoveHomeFleet(nearestDockableNode, false, false, false);
                        }
                    }
                    Game.Instance.SetZoomWithSpeed(1f, true, true, 0f);
                    break;
                // Gives the flagship its orders for the next turn. Orders are refused while the
                // previous turn is still being displayed and when the combat has no player ship.
                case AbilityType.TriggerPlayerShipMoveAndAttack:
                    if (!World.Instance.GetIsInNonSimulationCombat())
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsNotTakingPlace)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    if(World.Instance.CurrentCombat.PlayerShip == null)
                        return AbilityUseResultType.ShipNotFound;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ShipNotFound)
                        return AbilityUseResultType.ShipNotFound;

                    // The weapon chosen by SwitchPlayerDirectedWeapon is committed here by copying
                    // NextDirectFireWeaponIndex into LastDirectFireWeaponIndex.
                    World.Instance.HomeFleet.LastDirectFireWeaponIndex = World.Instance.HomeFleet.NextDirectFireWeaponIndex;
                    // OriginPoint is the direct-fire aim point, IntMagnitude the attack mode and
                    // FloatMagnitude the attack angle in degrees.
                    World.Instance.CurrentCombat.PlayerCurrentlyDirectFiringAt = QueuedAbilityUse.OriginPoint;
                    World.Instance.CurrentCombat.PlayerCurrentAttackMode = (PlayerAttackMode)QueuedAbilityUse.IntMagnitude;
                    World.Instance.CurrentCombat.PlayerCurrentAttackAngleDegrees = QueuedAbilityUse.FloatMagnitude;
                    // The target list is rebuilt from the ship IDs in IntsList; IDs that no longer
                    // match a ship are dropped without failing the ability.
                    World.Instance.CurrentCombat.PlayerCurrentlyFiringAtShips.Clear();
                    for(int i=0;i<QueuedAbilityUse.IntsList.Count;i++)
                    {
                        Ship ship = World.Instance.CurrentCombat.GetShipByID(QueuedAbilityUse.IntsList[i]);
                        if (ship != null)
                            World.Instance.CurrentCombat.PlayerCurrentlyFiringAtShips.Add(ship);
                    }
                    // Existing orders are cleared, then one move order is queued per point, in
                    // PointsList order.
                    World.Instance.CurrentCombat.PlayerShip.Flock.ClearOrders();
                    for (int i=0;i<QueuedAbilityUse.PointsList.Count;i++)
                    {
                        FlockOrder order = FlockOrder.Create_Move(FlockOrderType.Move, QueuedAbilityUse.PointsList[i]);
                        World.Instance.CurrentCombat.PlayerShip.Flock.QueueOrder(order);
                    }

                    // Turn power levels are set only after all orders are in place, and the
                    // before-turn logic runs last.
                    World.Instance.CurrentCombat.SetPlayerPowerLevelsForThisTurnAndAdjustBasedOnActivity();

                    World.Instance.CurrentCombat.DoBeforeTurnLogic();
                    break;
                // This and the following combat cases test CurrentCombat for null rather than
                // calling GetIsInNonSimulationCombat. OriginPoint.X indexes the flagship system to
                // use.
                case AbilityType.DeployDrone:
                {
                    if (World.Instance.CurrentCombat == null)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsNotTakingPlace)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    Ship ship = World.Instance.CurrentCombat.PlayerShip;
                    ShipSystem system = ship.GetSystemByIndex(QueuedAbilityUse.OriginPoint.X);
                    if (system == null)
                        return AbilityUseResultType.SystemNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.SystemNotFound)
                        return AbilityUseResultType.SystemNotFound;
                    // The system's own readiness check also receives Result, and any non-Success
                    // outcome from it is returned as is.
                    AbilityUseResultType returnResult = system.GetCanDoDeployDrone(Result);
                    if (returnResult != AbilityUseResultType.Success)
                        return returnResult;
                    // Using the system sets current orders to HoldFire and starts the ability
                    // explosion before the system acts.
                    World.Instance.CurrentCombat.ClearCurrentPlayerShipOrdersAndSetAttackModeIfNotDuringTurnAndSetNextTurnTime(PlayerAttackMode.HoldFire);
                    World.Instance.CurrentCombat.StartAbilityExplosion();
                    system.DoDeployDrone();
                    // The charge time resets only for drone deployment, not for direct-use
                    // systems.
                    system.SecondsSpentChargingThisShot = 0;
                }
                break;
                // Same order of checks and steps as DeployDrone, using the system's direct-use
                // validation and action; the charge time is left untouched.
                case AbilityType.UseDirectUseSystem:
                {
                    if (World.Instance.CurrentCombat == null)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsNotTakingPlace)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    Ship ship = World.Instance.CurrentCombat.PlayerShip;
                    ShipSystem system = ship.GetSystemByIndex(QueuedAbilityUse.OriginPoint.X);
                    if (system == null)
                        return AbilityUseResultType.SystemNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.SystemNotFound)
                        return AbilityUseResultType.SystemNotFound;
                    AbilityUseResultType returnResult = system.GetCanDoDirectUseLogic(Result);
                    if (returnResult != AbilityUseResultType.Success)
                        return returnResult;
                    World.Instance.CurrentCombat.ClearCurrentPlayerShipOrdersAndSetAttackModeIfNotDuringTurnAndSetNextTurnTime(PlayerAttackMode.HoldFire);
                    World.Instance.CurrentCombat.StartAbilityExplosion();
                    system.DoDirectUseLogic();
                }
                break;
                // Only sets NextDirectFireWeaponIndex, which TriggerPlayerShipMoveAndAttack copies
                // into LastDirectFireWeaponIndex; unlike the other combat orders it is accepted
                // while a turn is displaying. The index must name a system whose flagship ability
                // type is DirectFireWeapon.
                case AbilityType.SwitchPlayerDirectedWeapon:
                {
                    if (World.Instance.CurrentCombat == null)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsNotTakingPlace)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    Ship ship = World.Instance.CurrentCombat.PlayerShip;
                    ShipSystem system = ship.GetDirectFireWeaponByIndex(QueuedAbilityUse.OriginPoint.X);
                    if (system == null || system.TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.DirectFireWeapon)
                        return AbilityUseResultType.SystemNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.SystemNotFound)
                        return AbilityUseResultType.SystemNotFound;
                    World.Instance.HomeFleet.NextDirectFireWeaponIndex = QueuedAbilityUse.OriginPoint.X;
                }
                break;
                // Firing is validated by GetCanBeFired with false as its second argument; on
                // success orders go to HoldFire and the system is flagged as authorized to fire.
                case AbilityType.AuthorizeWeaponToFire:
                {
                    if (World.Instance.CurrentCombat == null)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsNotTakingPlace)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    Ship ship = World.Instance.CurrentCombat.PlayerShip;
                    ShipSystem system = ship.GetSystemByIndex(QueuedAbilityUse.OriginPoint.X);
                    if (system == null)
                        return AbilityUseResultType.SystemNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.SystemNotFound)
                        return AbilityUseResultType.SystemNotFound;
                    AbilityUseResultType returnResult = system.GetCanBeFired(Result, false);
                    if (returnResult != AbilityUseResultType.Success)
                        return returnResult;
                    World.Instance.CurrentCombat.ClearCurrentPlayerShipOrdersAndSetAttackModeIfNotDuringTurnAndSetNextTurnTime(PlayerAttackMode.HoldFire);
                    World.Instance.CurrentCombat.StartAbilityExplosion();
                    system.IsAuthorizedToFire = true;
                }
                break;
                // Only raises IsPlayerWithdrawing; Helper_DoEndOfCombatLogic later treats the
                // withdrawal as successful once TurnsLeftUntilWithdrawSuccessful is 0 or below.
                case AbilityType.StartWithdraw:
                    if (World.Instance.CurrentCombat == null)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsNotTakingPlace)
                        return AbilityUseResultType.CombatIsNotTakingPlace;
                    if(World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying)
                        return AbilityUseResultType.CannotGiveOrdersToPlayerShipsWhileTurnIsPlaying;
                    
                    World.Instance.CurrentCombat.IsPlayerWithdrawing = true;
                    break;
                // Special abilities change only outside combat, and the customization window is
                // refreshed only while it is being drawn.
                case AbilityType.ClearSpecialAbilities:
                    if (World.Instance.GetIsInNonSimulationCombat())
                        return AbilityUseResultType.CombatIsTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsTakingPlace)
                        return AbilityUseResultType.CombatIsTakingPlace;
                    World.Instance.HomeFleet.SpecialAbilities.Clear();
                    if (FlagshipCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame)
                        FlagshipCustomizationWindow.Instance.HandleNotificationOfChangesFromAbilityProcessing();
                    break;
                case AbilityType.AddSpecialAbility:
                    if (World.Instance.GetIsInNonSimulationCombat())
                        return AbilityUseResultType.CombatIsTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsTakingPlace)
                        return AbilityUseResultType.CombatIsTakingPlace;
                    // IntMagnitude is the system type; a type whose expansion is disabled is
                    // refused before it is added.
                    ShipSystemType type = (ShipSystemType)QueuedAbilityUse.IntMagnitude;
                    if (!World.Instance.GetIsExpansionEnabled(type.GetData().AssociatedExpansion))
                        return AbilityUseResultType.RequiresUnavailableExpansion;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.RequiresUnavailableExpansion)
                        return AbilityUseResultType.RequiresUnavailableExpansion;
                    World.Instance.HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(type));
                    if (FlagshipCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame)
                        FlagshipCustomizationWindow.Instance.HandleNotificationOfChangesFromAbilityProcessing();
                    break;
                // Needs a docked home fleet, and the docked node is passed to the bribe effects.
                // OriginPoint.X is the bribe type and TargetPoint.X the alien ID.
                case AbilityType.Bribe:
                    if (World.Instance.GetIsInNonSimulationCombat())
                        return AbilityUseResultType.CombatIsTakingPlace;
                    if (!Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.CombatIsTakingPlace)
                        return AbilityUseResultType.CombatIsTakingPlace;
                    MetaMapNode fleetLocation = World.Instance.GetHomeFleetDockedNode(true, false);
                    if (fleetLocation == null)
                        return AbilityUseResultType.HomeFleetNotDocked;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.HomeFleetNotDocked)
                        return AbilityUseResultType.HomeFleetNotDocked;
                    BribeType bribeType = (BribeType)QueuedAbilityUse.OriginPoint.X;
                    // Both bounds are exclusive, so None and Length are rejected and only real
                    // bribe types reach the inventory lookup.
                    if (bribeType <= BribeType.None || bribeType >= BribeType.Length)
                        return AbilityUseResultType.BribeTypeInvalid;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.BribeTypeInvalid)
                        return AbilityUseResultType.BribeTypeInvalid;
                    if (World.Instance.PlayerBribeItems[bribeType] <= 0)
                        return AbilityUseResultType.BribeTypeNotInInventory;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.BribeTypeNotInInventory)
                        return AbilityUseResultType.BribeTypeNotInInventory;
                    Alien relatedAlien = World.Instance.FindAlienByID(QueuedAbilityUse.TargetPoint.X);
                    if (relatedAlien == null)
                        return AbilityUseResultType.AlienNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.AlienNotFound)
                        return AbilityUseResultType.AlienNotFound;
                    // One item is taken from inventory before the effects run, and the text the
                    // effects return is shown in a popup with an empty header.
                    World.Instance.PlayerBribeItems[bribeType]--;
                    string suffix = bribeType.GetData().DoBribeEffects(relatedAlien, fleetLocation, false);
                    Popup.Instance.Show("", suffix, false, OptOutType.None);
                    if (BribesWindow.Instance.ShouldBeDrawnNextGUIFrame)
                        BribesWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    break;
                // TargetPoint.X is the node ID, TargetPoint.Y the armada's index in its
                // DefenseArmadas and IntMagnitude the number of upgrade steps.
                case AbilityType.Betrayal_ImproveArmadaViaResources:
                case AbilityType.Betrayal_ImproveArmadaViaCredit:
                    int nodeID = QueuedAbilityUse.TargetPoint.X;
                    MetaMapNode targetNode = World.Instance.FindMetaMapNodeByID(nodeID);
                    if (targetNode == null)
                        return AbilityUseResultType.NodeNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.NodeNotFound)
                        return AbilityUseResultType.NodeNotFound;
                    int armadaIndex = QueuedAbilityUse.TargetPoint.Y;
                    if (armadaIndex < 0 || armadaIndex >= targetNode.DefenseArmadas.Count)
                        return AbilityUseResultType.ArmadaNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ArmadaNotFound)
                        return AbilityUseResultType.ArmadaNotFound;
                    int quantityToAdd = QueuedAbilityUse.IntMagnitude;
                    if(quantityToAdd < 1)
                        return AbilityUseResultType.InvalidQuantity;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.InvalidQuantity)
                        return AbilityUseResultType.InvalidQuantity;
                    Armada armadaToImprove = targetNode.DefenseArmadas[armadaIndex];
                    // The affordability check can lower quantityToAdd through ref, so the quantity
                    // is tested again afterwards; an adjusted quantity below 1 yields
                    // InvalidQuantity.
                    AbilityUseResultType canExecuteCheck = World.Instance.GetCanPlayerImproveArmadaBy(ref quantityToAdd, AbilityTypeData.Type, armadaToImprove, Result);
                    if (canExecuteCheck != AbilityUseResultType.Success)
                        return canExecuteCheck;
                    if (quantityToAdd < 1)
                        return AbilityUseResultType.InvalidQuantity;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.InvalidQuantity)
                        return AbilityUseResultType.InvalidQuantity;
                    // Cost scales with the adjusted quantity: 150 Xenotime or 300 credit per step,
                    // so 3 steps cost 450 Xenotime or 900 credit. Credit spending is also recorded
                    // as a statistic.
                    switch (AbilityTypeData.Type)
                    {
                        case AbilityType.Betrayal_ImproveArmadaViaResources:
                            World.Instance.PlayerResourceCargo[PlanetRawResourceType.Xenotime] -= 150 * quantityToAdd;
                            break;
                        case AbilityType.Betrayal_ImproveArmadaViaCredit:
                            World.Instance.Credit -= 300 * quantityToAdd;
                            StatisticSet.RecordPlayerUsedCreditsToCreateOrUpgradeArmada();
                            break;
                    }
                    // The upgrade is queued on the armada only after payment has been taken.
                    armadaToImprove.PlayerOnly_QueueUpgrade(quantityToAdd);
                    break;
                // GetCanPlayerCreateNewArmada supplies the build node through its out parameter,
                // and the cost is charged only after it returns Success: 10000 credit, or 1500
                // Terbium and 1500 Uranium taken from that node's stored resources.
                case AbilityType.Betrayal_CreateArmadaViaCredit:
                case AbilityType.Betrayal_CreateArmadaViaResources:
                    MetaMapNode location;
                    AbilityUseResultType canCreateCheck = World.Instance.GetCanPlayerCreateNewArmada(AbilityTypeData.Type, out location, Result);
                    if (canCreateCheck != AbilityUseResultType.Success)
                        return canCreateCheck;
                    switch (AbilityTypeData.Type)
                    {
                        case AbilityType.Betrayal_CreateArmadaViaCredit:
                            World.Instance.Credit -= 10000;
                            StatisticSet.RecordPlayerUsedCreditsToCreateOrUpgradeArmada();
                            break;
                        case AbilityType.Betrayal_CreateArmadaViaResources:
                            location.AddToStoredResourceAmount(PlanetRawResourceType.Terbium, -1500);
                            location.AddToStoredResourceAmount(PlanetRawResourceType.Uranium, -1500);
                            break;
                    }
                    // The new armada belongs to the location's owner, starts at power 10 and has
                    // PlayerOnly_PortionConstructionRemaining at 1, which makes
                    // Betrayal_SetArmadaMission refuse it while that value is above 0.
                    Armada newArmada = location.Owner.State.CreateNewRaceArmada(10);
                    newArmada.PlayerOnly_PortionConstructionRemaining = 1;
                    location.AddDefenseArmada(newArmada);
                    // The statistic records the player race's total armada count after the
                    // addition.
                    int totalNow = World.Instance.PlayerRace.GetData().State.GetTotalArmadas();
                    StatisticSet.RecordArmadaCountControlledByPlayer(totalNow);
                    break;
                // OriginPoint carries the armada's node ID and index, TargetPoint.X the
                // destination node ID.
                case AbilityType.Betrayal_SetArmadaMission:
                    int nodeID2 = QueuedAbilityUse.OriginPoint.X;
                    MetaMapNode targetNode2 = World.Instance.FindMetaMapNodeByID(nodeID2);
                    if (targetNode2 == null)
                        return AbilityUseResultType.NodeNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.NodeNotFound)
                        return AbilityUseResultType.NodeNotFound;
                    int armadaIndex2 = QueuedAbilityUse.OriginPoint.Y;
                    if (armadaIndex2 < 0 || armadaIndex2 >= targetNode2.DefenseArmadas.Count)
                        return AbilityUseResultType.ArmadaNotFound;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ArmadaNotFound)
                        return AbilityUseResultType.ArmadaNotFound;
                    Armada armadaToRedirect = targetNode2.DefenseArmadas[armadaIndex2];
                    if (armadaToRedirect.PlayerOnly_PortionConstructionRemaining > 0)
                        return AbilityUseResultType.ArmadaStillUnderConstruction;
                    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.ArmadaStillUnderConstruction)
                        return AbilityUseResultType.ArmadaStillUnderConstruction;

                    int destinationNodeID = QueuedAbilityUse.TargetPoint.X;
                    MetaMapNode destinationNode = World.Instance.FindMetaMapNodeByID(destinationNodeID);

                    // A non-fleet node, or a fleet holding other armadas, is not moved itself: the
                    // armada is first moved into a new AttackFleet node at the same location and
                    // owner, and the disengage and destination calls below act through the
                    // armada's ParentNode.
                    if(!armadaToRedirect.ParentNode.TypeData.IsFleetNode || armadaToRedirect.ParentNode.DefenseArmadas.Count > 1)
                    {
                        MetaMapNode fleetNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.AttackFleet, armadaToRedirect.ParentNode.Location, armadaToRedirect.ParentNode.Owner);
                        armadaToRedirect.ParentNode.DefenseArmadas.Remove(armadaToRedirect);
                        fleetNode.AddDefenseArmada(armadaToRedirect);
                    }

                    // Any scheduled auto-resolve fight is dropped before the new destination is
                    // set.
                    armadaToRedirect.ParentNode.DisengageFromScheduledAutoResolve();
                    armadaToRedirect.ParentNode.SetDestination(destinationNode);
                    break;
                // Deferred through HasFadedOut. Once the gate passes, only the local sender queues
                // the non-fade effect.
                case AbilityType.PlayExitCrossChunkEffectFromMainMenu:
                    if (!HasFadedOut(QueuedAbilityUse, SendingPlayerAccount, true, true, Result))
                        return AbilityUseResultType.DeferExecution;

                    //the fade was finished, so do the change
                    if (Game.Instance.LocalPlayerAccount == SendingPlayerAccount)
                        Game.Instance.AddQueuedCrossChunkEffect(new CrossChunkEffect(false));

                    break;
                // Both quit types wait for the fade the same way; the exit-to-OS variant also
                // force-closes after returning to the main menu.
                case AbilityType.QuitGame:
                case AbilityType.QuitGameAndExitToOS:
                    if (!HasFadedOut(QueuedAbilityUse, SendingPlayerAccount, false, false, Result))
                        return AbilityUseResultType.DeferExecution;

                    //if we get here, then it is time to perform the quit
                    Game.QuitGameAndTransitionToMainMenu();
                    if (AbilityTypeData.Type == AbilityType.QuitGameAndExitToOS)
                        Game.Instance.ForceClose();
                    // Returning here skips the connection-status sync at the end of the method.
                    return AbilityUseResultType.Success;

                // TargetPlayerAccountID names the account to rename; when no account matches,
                // nothing changes and the ability still reports Success.
                case AbilityType.RenamePlayer:
                    {
                        PlayerAccount account = World.Instance.GetPlayerAccountByPrimaryID(QueuedAbilityUse.TargetPlayerAccountID);
                        if (account != null)
                            account.Username = QueuedAbilityUse.StringValueToActOn;
                    }
                    break;
                // A client only marks the sender inactive; the host or single-player process
                // announces the disconnection in chat with the localized PlayerDisconnected
                // template and runs the account's disconnect handling.
                case AbilityType.ProcessDisconnectionOfPlayer:
                    PlayerAccount pendingPlayerAccount = SendingPlayerAccount;
                    if(Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
                    {
                        if (pendingPlayerAccount != null)
                            pendingPlayerAccount.ServerSaysThisPlayerAccountIsActiveNonSim = false;
                    }
                    if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
                    {
                        if (pendingPlayerAccount != null)
                        {
                            Game.Instance.ComposeAndSendIngameChat(string.Format(Language.Current.GetValue("PlayerDisconnected"), pendingPlayerAccount.GetNameForShowingToOtherPlayers()));
                            pendingPlayerAccount.HandleAccountHasDisconnected();
                        }
                    }
                    break;
            }
        } catch (Exception e)
        {
			// Exceptions of this type propagate unchanged; anything else thrown by a case,
			// including the missing-case exception in StartContract, is reported with its message
			// and stack trace and becomes ExceptionOccurredDoNotEchoUnderAnyCircumstances.
			if (e is IntentionallyCausedException) {
				// Don't double-catch this failure. It was intentionally caused.
				throw;
			}
            ZenmevelCharacterBuffer Message = new ZenmevelCharacterBuffer(); //better to use a buffer, which we already make anyway, in this situation, to reduce GC in exceptions that could be repeating and overflow the CPU
            Message.Add("   ");
            Message.Add(e.Message);
            Message.Add("\n\n");
            Message.Add(e.StackTrace);
            ZenmevelDebugging.ProcessAssertionFailure(Message.ToString());
            return AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances;
        }

        // Connection sync after a case breaks: the host or single-player process records whether
        // the sender is connected, other generating processes record true, and playback copies the
        // recorded flag onto the sender account.
        if (Result.IsBeingGeneratedByThisProcess)
        {
            if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
                Result.CurrentIsConnectedForRelatedPlayerAccount = SendingPlayerAccount.DoNotReferenceOnClient_IsConnected;
            else
                Result.CurrentIsConnectedForRelatedPlayerAccount = true;
        }else
        {
            SendingPlayerAccount.ServerSaysThisPlayerAccountIsActiveNonSim = Result.CurrentIsConnectedForRelatedPlayerAccount;

        }

        return AbilityUseResultType.Success;
    }

    /// <summary>
    /// Lists the contract types that StartContract handles by spawning a separate fight contract.
    /// Each type here needs a matching case in that inner switch or StartContract throws; unlisted
    /// types take the direct combat encounter path.
    /// </summary>
    private static bool GetSpawnsAnotherContract(ContractType Type)
    {
        switch (Type)
        {
            case ContractType.FindAndDestroyPirateBaseWithHelp:
            case ContractType.AttackAFAOnFederationPlanet:
            case ContractType.AttackAFAOnNonFederationPlanet:
            case ContractType.RaidPirateConvoyForLootWithHelp:
            case ContractType.SearchNearbyIceBeltForHydralTechnology:
            case ContractType.SearchNearbyAsteroidBeltForHydralTechnology:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Undoes a pending fight: removes pirate base and salvage fleet nodes, clears the must-fight
    /// contract with an abandoned label, clears standard combat contracts and pauses the simulation
    /// at speed 0. The removal sweep covers every such node in the world, not only ones spawned for
    /// the current contract.
    /// </summary>
    private static void DoAbandonContract()
    {
        //Remove any already spawned pirate fleet
        for (int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++)
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[i];
            switch(node.TypeData.Type)
            {
                case MetaMapNodeType.PirateBaseFleet:
                case MetaMapNodeType.PirateSalvageFleet:
                    // i-- makes the loop revisit this index, which after removal holds the next
                    // node, so none is skipped.
                    World.Instance.RemoveNode(i--);
                    break;
            }
        }
        World.Instance.ClearMustFightNodeAndContract(false, "(Abandoned!)");
        World.Instance.ClearAllStandardCombatContracts();
        World.Instance.SimulationSpeedSetByPlayer = 0;
    }
    /// <summary>
    /// Closes out the current combat. Unless it is combat practice, losses and statistics are
    /// posted as consequences first, then contract completion runs, then the flagship's fate is
    /// settled, the combat is torn down, and post-combat time, movement and contract cleanup
    /// follow. Returns AbortSimulationImmediately when the flagship was lost and the game ended,
    /// otherwise Unknown so EndCombat continues.
    /// </summary>
    private static AbilityUseResultType Helper_DoEndOfCombatLogic(Ship playerShip, Contract relatedContract, bool IsFromBeforeBattleActuallyStarted)
    {
        // The conclusion is read before any armada or contract state below changes.
        ContractConclusionType conclusionType = World.Instance.CurrentCombat.GetCombatConclusion();
        bool didAutoResolve = false;
        bool IsCombatPractice = World.Instance.CurrentCombat.Scenario == ScenarioType.CombatPractice;
        if (!IsCombatPractice)
        {
            // An AutoResolved mid-combat consequence changes how armada losses are computed and
            // suppresses the damage and spawn statistics.
            for (int i = 0; i < World.Instance.CurrentCombat.MidCombatConsequences.Count; i++)
            {
                if (World.Instance.CurrentCombat.MidCombatConsequences[i].TypeData.Type == ConsequenceType.AutoResolved)
                {
                    didAutoResolve = true;
                    break;
                }
            }
            if (playerShip != null)
            {
                // Hull loss and each system's spent ammunition carry over to the home fleet's
                // data.
                World.Instance.HomeFleet.LostHullHealth = playerShip.HullStrengthLost;
                for (int i = 0; i < playerShip.Systems.Count; i++)
                {
                    World.Instance.HomeFleet.SetLostAmmoForAbility(playerShip.Systems[i].TypeData.Type, playerShip.Systems[i].SpentAmmunition);
                }
            }

            // Per-race tallies indexed by RaceType: armadas destroyed, base power lost, effective
            // power lost, and the armada type used for the loss label.
            ZenmevelEnumIndexedArray_RaceType<int> armadasLostByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);
            ZenmevelEnumIndexedArray_RaceType<int> basePowerLostByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);
            ZenmevelEnumIndexedArray_RaceType<int> effectivePowerLostByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);
            ZenmevelEnumIndexedArray_RaceType<ArmadaType> armadaTypeByRace = new ZenmevelEnumIndexedArray_RaceType<ArmadaType>(RaceType.Length);

            World.Instance.DoForNodesMeeting(null, delegate (MetaMapNode node)
            {
                for (int i = 0; i < node.DefenseArmadas.Count; i++)
                {
                    Armada armada = node.DefenseArmadas[i];
                    // Effective power is sampled before any loss is applied so the drop can be
                    // measured afterwards.
                    int powerBefore = armada.GetEffectivePowerLevel();
                    bool involvedInCombat = false;

                    // Only armadas that lost flagships in this combat have losses applied.
                    if (armada.LostInThisCombat_Flagships > 0)
                    {
                        involvedInCombat = true;

                        //Remove lost ship
                        float powerToLose = !(!didAutoResolve || conclusionType == ContractConclusionType.Won) ? armada.LostInThisCombat_NonFlagshipPower : armada.LostInThisCombat_Flagships * armada.GetFlagshipsPerPowerLevel(relatedContract.TypeData.Type);
                        // The base loss is LostInThisCombat_NonFlagshipPower when the combat
                        // auto-resolved and was not won, otherwise flagships lost times
                        // GetFlagshipsPerPowerLevel. Non-flagship losses are then capped at 20% of
                        // the power left after that base loss and added on. With base power 100, 2
                        // flagships at 10 each and 25 non-flagship power: base loss 20, cap (100 -
                        // 20) × 0.2 = 16, total 36.
                        float maximumExtraPowerPossible = (armada.BasePowerLevel - powerToLose) * 0.2f;
                        if (armada.LostInThisCombat_NonFlagshipPower > maximumExtraPowerPossible)
                            armada.LostInThisCombat_NonFlagshipPower = maximumExtraPowerPossible;
                        powerToLose += armada.LostInThisCombat_NonFlagshipPower;
                        int previousPower = armada.BasePowerLevel;
                        // The loss is rounded up before LosePower, so 36.2 becomes 37, and the
                        // returned amount feeds the tallies. The per-combat counters are reset
                        // right after so they cannot be applied twice.
                        int powerLoss = armada.LosePower(Mathf.CeilToInt(powerToLose));
                        armada.LostInThisCombat_Flagships = 0;
                        armada.LostInThisCombat_NonFlagshipPower = 0;
                        if (powerLoss > 0)
                        {
                            basePowerLostByRace[node.Owner.Type] += powerLoss;
                            // The effective loss here is the base loss scaled by the armada's
                            // multiplier and rounded.
                            effectivePowerLostByRace[node.Owner.Type] += Mathf.RoundToInt(powerLoss * armada.GetEffectivePowerMultiplier());
                            if (armada.IsEmergencyReserveSquadronArmada)
                            {
                                // An emergency reserve armada charges its loss back to the node's
                                // reserve at one squadron per 10 power, integer division, floored
                                // at 0: a loss of 25 removes 2.
                                armada.ParentNode.EmergencyReserveSquadrons -= powerLoss / 10;
                                if (armada.ParentNode.EmergencyReserveSquadrons < 0)
                                    armada.ParentNode.EmergencyReserveSquadrons = 0;
                            }
                        }

                        // An armada counts as lost only when this combat took it from positive
                        // power to 0 or below.
                        if (armada.BasePowerLevel <= 0 && previousPower > 0)
                        {
                            armadasLostByRace[node.Owner.Type]++;
                            // Races with no side in this combat also get the death bleat.
                            CombatSide side = World.Instance.CurrentCombat.GetSideForRace(node.Owner.Type);
                            if (side == null || !World.Instance.CurrentCombat.GetPlayerSide().GetIsFriendlyTowards(side)) //Only play death bleat if the player side is hostile to us side
                                armada.DoArmadaDeathBleatLogic(armada.ParentNode, World.Instance.GetHomeFleet());
                        }

                        // In scenarios where victory destroys all parent-node armadas, armadas on
                        // the contract's node lose their remaining base power; this comes after
                        // the lost-armada count above and applies only to armadas that lost
                        // flagships.
                        if (ScenarioTypeExtensionMethods.GetData(World.Instance.CurrentCombat.Scenario).VictoryDestroysAllParentNodeArmadas)
                        {
                            if(node == World.Instance.CurrentCombat.RelatedContract.ParentNode)
                                armada.LosePower(armada.BasePowerLevel);
                        }
                    }
                    // The effective power drop of every armada, including those without flagship
                    // losses, is added to its race's effective loss; a destroyed armada counts as
                    // 0 afterwards.
                    int powerAfter = armada.GetHasBeenDestroyed() ? 0 : armada.GetEffectivePowerLevel();
                    int powerLost = powerBefore - powerAfter;
                    if (powerLost > 0)
                        effectivePowerLostByRace[node.Owner.Type] += powerLost;

                    // The last involved armada visited for a race sets that race's armada type for
                    // the loss label.
                    if (involvedInCombat)
                        armadaTypeByRace[node.Owner.Type] = armada.GetArmadaType();
                    // Emergency reserve armadas are removed from every node once their losses are
                    // counted; i-- keeps the next armada from being skipped.
                    if (armada.IsEmergencyReserveSquadronArmada)
                        node.DefenseArmadas.RemoveAt(i--);
                }
            });
            for (RaceType race = RaceType.Acutian; race < RaceType.Length; race++)
            {
                // Races with nothing lost get no loss line. A label is added for AFA, assassin and
                // pirate armadas; other armada types get none.
                if (armadasLostByRace[race] <= 0 && effectivePowerLostByRace[race] <= 0 && basePowerLostByRace[race] <= 0)
                    continue;
                string prefix = "";
                switch (armadaTypeByRace[race])
                {
                    case ArmadaType.AFA:
                        prefix = Language.Current.GetValue("ArmadaDamageRaceNameSuffix_AFA");
                        break;
                    case ArmadaType.Assassin:
                        prefix = Language.Current.GetValue("ArmadaDamageRaceNameSuffix_Assassin");
                        break;
                    case ArmadaType.Pirate:
                        prefix = Language.Current.GetValue("ArmadaDamageRaceNameSuffix_Pirate");
                        break;
                }
                // Arguments: colored plural race name followed by the label, armadas lost,
                // effective power lost, base power lost.
                Contract.AddConsequence(ConsequenceType.ArmadaLossesFromCombat, false, new string[] { race.GetData().GetColorHex_ForCombatContext() + race.GetData().GetNamePlural_ForCombatContext() + ColorMath.WhiteString + prefix, armadasLostByRace[race].ToString(), effectivePowerLostByRace[race].ToString(), basePowerLostByRace[race].ToString() });
            }
            Contract.AddConsequence(ConsequenceType.CombatStats_TurnsTaken, false, new string[] { World.Instance.CurrentCombat.CurrentTurn.ToString("#,##0") });
            // One line per ship system type the player used at least once.
            for (ShipSystemType type = ShipSystemType.SingleBulletWeak; type < ShipSystemType.Length; type++)
            {
                int count = World.Instance.CurrentCombat.Stats_SpecialAbilityUsesByType[type];
                if (count <= 0)
                    continue;
                Contract.AddConsequence(ConsequenceType.CombatStats_PlayerSpecialAbilityUsed, false, new string[] { type.GetData().Name, count.ToString("#,##0") });
            }
            // Damage and spawn statistics are posted only when the combat did not auto-resolve;
            // kill statistics are posted either way, the non-player ones only when above 0.
            if (!didAutoResolve)
            {
                Contract.AddConsequence(ConsequenceType.CombatStats_PlayerDamageTaken, false, new string[] { World.Instance.CurrentCombat.Stats_PlayerShieldDamageTaken.ToString("#,##0"), World.Instance.CurrentCombat.Stats_PlayerHullDamageTaken.ToString("#,##0") });
                Contract.AddConsequence(ConsequenceType.CombatStats_HostileShipsSpawned, false, new string[] { World.Instance.CurrentCombat.Stats_HostileShipsSpawned.ToString("#,##0") });
                if (World.Instance.CurrentCombat.Stats_NonHostileShipsSpawned > 0)
                    Contract.AddConsequence(ConsequenceType.CombatStats_NonHostileShipsSpawned, false, new string[] { World.Instance.CurrentCombat.Stats_NonHostileShipsSpawned.ToString("#,##0") });
            }

            Contract.AddConsequence(ConsequenceType.CombatStats_KillsByPlayer, false, new string[] { World.Instance.CurrentCombat.Stats_KillsByPlayerSide.ToString("#,##0") });
            if (World.Instance.CurrentCombat.Stats_KillsByNonHostileSides > 0)
                Contract.AddConsequence(ConsequenceType.CombatStats_KillsByNonHostile, false, new string[] { World.Instance.CurrentCombat.Stats_KillsByNonHostileSides.ToString("#,##0") });
            if (World.Instance.CurrentCombat.Stats_KillsByHostileSides > 0)
                Contract.AddConsequence(ConsequenceType.CombatStats_KillsByHostile, false, new string[] { World.Instance.CurrentCombat.Stats_KillsByHostileSides.ToString("#,##0") });
            if (World.Instance.CurrentCombat.Stats_CowardlyRetreatsByHostileSides > 0)
                Contract.AddConsequence(ConsequenceType.CombatStats_CowardlyRetreatsByHostile, false, new string[] { World.Instance.CurrentCombat.Stats_CowardlyRetreatsByHostileSides.ToString("#,##0") });
        }
        // Completion is skipped for an end before the battle started and for practice; its second
        // argument is true only when the player was withdrawing and the withdrawal countdown had
        // run out.
        if (!IsFromBeforeBattleActuallyStarted && !IsCombatPractice)
        {
            //Make sure to handle contract completion before doing anything else
            relatedContract.DoCompletionLogic(conclusionType, World.Instance.CurrentCombat.IsPlayerWithdrawing && World.Instance.CurrentCombat.TurnsLeftUntilWithdrawSuccessful <= 0, false, ConsequenceType.None);
        }

        // playerWithdrew starts from the scenario condition and can be forced true below by an
        // escape.
        bool playerWithdrew = ScenarioCondition.GetIsFulfilled(ScenarioConditionType.PlayerWithdrew, false, false, new ShipType[0]);
        bool didDieEntirely = false;
        bool didEscape = false;
        // Without the Permadeath conduct, a missing or destroyed flagship, or one at 1 hull or
        // less, becomes an escape: not dead, escaped and withdrew. Under Permadeath a destroyed
        // flagship stays dead.
        if (!IsCombatPractice)
        {
            if (World.Instance.CurrentCombat.PlayerShip == null || World.Instance.CurrentCombat.PlayerShip.GetHasBeenDestroyed())
                didDieEntirely = true;
            if (!World.Instance.EnabledConducts.Contains(ConductType.Permadeath)) //Can't escape a permadeath game
            {
                if (didDieEntirely || World.Instance.CurrentCombat.PlayerShip != null && World.Instance.CurrentCombat.PlayerShip.GetCurrentHullStrength() <= 1) //The player withdrew due to being in critical condition
                {
                    didDieEntirely = false;
                    didEscape = true;
                    playerWithdrew = true;
                }
            }
        }

        // Repairs happen for every outcome except a flagship lost for good.
        if (!didDieEntirely)
            World.Instance.HomeFleet.DoAllRepairs();

        // Both time values are read before the combat is cleared below. The combat's days figure
        // is divided by 20, so 60 gives 3.0.
        float daysSpentInCombat = World.Instance.CurrentCombat.GetDaysSpentInThisCombat() / 20f;
        float daysTimeExtraForWithdrawal = World.Instance.CurrentCombat.GetExtraSpentMonthsIfWithdrawl();
        // Tear-down order: textures unloaded, combat reference cleared, local combat UI data
        // cleared, simulation paused.
        World.Instance.CurrentCombat.UnloadTextures();
        World.Instance.CurrentCombat = null;
        World.Instance.ClearAllLocalCombatUIData(false);
        World.Instance.SimulationSpeedSetByPlayer = 0;

        if (!IsFromBeforeBattleActuallyStarted && !IsCombatPractice)
        {
            // Post-combat time goes onto the fast-forward backlog only for real, non-practice
            // battles, with the withdrawal time added when the player withdrew or no time was
            // spent.
            World.Instance.RemainingMonthsToSuperFastForwardAfterContract += daysSpentInCombat;
            if (playerWithdrew || daysSpentInCombat <= 0) //at most one of these will get to be true
            {
                if (daysTimeExtraForWithdrawal > 0)
                    World.Instance.RemainingMonthsToSuperFastForwardAfterContract += daysTimeExtraForWithdrawal;
            }

            if (playerWithdrew)
            {
                // After withdrawing from these fights the enemy fleet node becomes a skirmisher
                // fleet.
                switch (relatedContract.TypeData.Type)
                {
                    case ContractType.DefendYourselfFromAFAFleet:
                    case ContractType.DefendYourselfFromAssassinFleet:
                    case ContractType.ActualFight_AttackAFA:
                        relatedContract.ParentNode.SwitchFleetTypeTo(MetaMapNodeType.SkirmisherFleet);
                        break;
                }
                // An escape moves the home fleet to GetDestroyedHydralPlanetOrBlackMarket's result
                // when both exist, adds the difficulty's MonthsToLoseWhenDying to the backlog and
                // explains it in a popup; a plain withdrawal with extra time does the same move
                // and shows the extra time instead.
                if (didEscape)
                {
                    MetaMapNode homeFleet = World.Instance.GetHomeFleet();
                    MetaMapNode nearestPort = World.Instance.GetDestroyedHydralPlanetOrBlackMarket();
                    if (homeFleet != null && nearestPort != null)
                        World.Instance.MoveHomeFleet(nearestPort, false, true, false);
                    World.Instance.RemainingMonthsToSuperFastForwardAfterContract += World.Instance.DifficultyStrategic.MonthsToLoseWhenDying;
                    Popup.Instance.Show(Language.Current.GetValue("EscapedDueToCriticalHealth_Header"), string.Format(Language.Current.GetValue("EscapedDueToCriticalHealth_Body"), World.Instance.DifficultyStrategic.MonthsToLoseWhenDying), false, OptOutType.None);
                }
                else if (daysTimeExtraForWithdrawal > 0)
                {
                    MetaMapNode homeFleet = World.Instance.GetHomeFleet();
                    MetaMapNode nearestPort = World.Instance.GetDestroyedHydralPlanetOrBlackMarket();
                    if (homeFleet != null && nearestPort != null)
                        World.Instance.MoveHomeFleet(nearestPort, false, true, false);
                    Popup.Instance.Show(Language.Current.GetValue("WithdrewFromForcedCombat_Header"), string.Format(Language.Current.GetValue("WithdrewFromForcedCombat_Body"), daysTimeExtraForWithdrawal), false, OptOutType.None);
                }
            }

            // The finished contract leaves its node and the must-fight slot, then the ship lists
            // are cleaned.
            if (relatedContract.ParentNode.Contracts.Contains(relatedContract))
                relatedContract.ParentNode.Contracts.Remove(relatedContract);

            if (World.Instance.PlayerMustFight_Contract == relatedContract)
                World.Instance.PlayerMustFight_Contract = null;

            World.Instance.CleanUpShipLists(true);

            // Reachable only under Permadeath, since otherwise a dead flagship was turned into an
            // escape above.
            if (didDieEntirely)
            {
                World.Instance.ConclusionType = CampaignConclusionType.Lost;
                List<NarrativePage> consequenceNarrativePages = null;
                if (didDieEntirely)
                {
                    StatisticSet.RecordDiedInCombat();
                    // The game's identifier is added to the profile's lost list once, and the
                    // profile is saved only when the identifier was new.
                    if (!Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost.Contains(World.Instance.UniqueGameIdentifier))
                    {
                        Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost.Add(World.Instance.UniqueGameIdentifier);
                        Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
                    }
                    // Narrative pages are fetched before the game is cleared and queued after the
                    // run status switches to GameStart.
                    consequenceNarrativePages = NotificationTypeData.Hook_GameLostViaFlagshipDeath();
                }
                Game.Instance.ClearAllTraceOfExistingGame();
                Game.Instance.CancelAllQueuedAbilityUses();
                Game.Instance.SetRunStatus(RunStatus.GameStart);
                if (consequenceNarrativePages != null)
                {
                    for (int i = 0; i < consequenceNarrativePages.Count; i++)
                        World.Instance.QueueNarrativePage(consequenceNarrativePages[i], true);
                }
                // Ironman games are autosaved after the loss.
                if (World.Instance.IsIronman)
                {
                    SaveGameWindow.Instance.DoSave(World.Instance.AutosaveIronmanName, false, true);
                }
                // Abort makes TryExecute return at once.
                return AbilityUseResultType.AbortSimulationImmediately;
            }
        }

        // Every other ending, including practice and early ends, autosaves ironman games as well.
        if (World.Instance.IsIronman)
        {
            SaveGameWindow.Instance.DoSave(World.Instance.AutosaveIronmanName, false, true);
        }

        // Unknown signals EndCombat to continue with its own follow-up steps.
        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Returns the ability type's multiplayer model; NotApplicable is reported as an assertion
    /// failure but is still returned.
    /// </summary>
    public static AbilityMultiplayerModelType GetMultiplayerModelType(AbilityType AbilityType)
    {
        AbilityMultiplayerModelType returnType = GetTypeData(AbilityType).MultiplayerModelType;
        if (returnType == AbilityMultiplayerModelType.NotApplicable)
            ZenmevelDebugging.ProcessAssertionFailure("GetMultiplayerModelType() found a NotApplicable ability: " + AbilityType + "; this is not supported.");

        return returnType;
    }
    /// <summary>
    /// Thin wrapper over the ability type's data lookup, used by every type-data read in this
    /// class.
    /// </summary>
    public static AbilityTypeData GetTypeData(AbilityType AbilityType)
    {
        return AbilityType.GetData();
    }
}
