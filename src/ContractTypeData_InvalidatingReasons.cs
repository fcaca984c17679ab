/*
 * Builds the list of reasons why a contract definition cannot currently be offered or taken at a
 * given map node, judged against the owning race, the player and the game mode. One method fills a
 * reused result list by running a long series of independent checks. Each failed check appends an
 * AbilityUseResultType code and the method carries on, so a caller gets every blocking reason at
 * once; only the deprecation check returns early. Checks driven by general requirement flags run
 * first. A switch on BaseType then adds checks for specific contract kinds, some of which call
 * race-state helpers that append into the same list. A final pass removes repeated codes before
 * the list is returned.
 */
using System.Collections.Generic;

public partial class ContractTypeData
{
    /// <summary>
    /// Returns the reasons found; an empty list means no check failed. Race2, RelatedNodeID and
    /// AndorParty feed only the credit cost calculation. Race1 also feeds the attitude checks, the
    /// denounce/laud race filter and the federation-creation check. RelatedBribe feeds only the
    /// number-selection test. An InfluenceRequired of -10000 or lower disables the general
    /// influence check, and the value is passed on unchanged to the federation helpers.
    /// IsForAddingToContractsWindow turns on two checks that apply only when populating the
    /// contracts window.
    /// </summary>
    public List<AbilityUseResultType> CheckForInvalidatingReasons(MetaMapNode Node, RaceType Race1, RaceType Race2, int RelatedNodeID, AndorPartyType AndorParty, int InfluenceRequired, BribeType RelatedBribe, bool IsForAddingToContractsWindow)
    {
        // The result is the list object held in this field, not a new list, so each call clears
        // and refills the same instance. A caller that keeps the returned reference across a
        // second call sees its contents replaced, and must copy it first if it needs both results.
        List<AbilityUseResultType> WhyThisIsInvalidList = tempStatic_WhyThisIsInvalidList;

        WhyThisIsInvalidList.Clear();

        // A deprecated contract reports exactly one reason and skips every other check.
        if (IsDeprecated)
        {
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NeverShownOnContractsWindow);
            return WhyThisIsInvalidList;
        }

        // Observer mode blocks contracts, but developer mode lifts the block so contracts can
        // still be exercised while observing.
        if (World.Instance.ObserverMode && !Game.Instance.IsDeveloperMode)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InObserverMode);

        // A node whose owner type is RaceType.None belongs to no race. Only contracts in the
        // BlackMarket division may target such nodes; every other division gets this code.
        if (Node.Owner.Type == RaceType.None && Division != ContractDivision.BlackMarket)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_IneligibleForBlackMarket);

        // For other callers these two checks are skipped, so a node that already holds a contract
        // of this Type is not blocked by the duplicate test there.
        if (IsForAddingToContractsWindow)
        {
            if (IsNeverOnContractsWindow)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NeverShownOnContractsWindow);

            if (Node.GetHasContractOfType(Type))
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_AlreadyHaveContractOfThatType);
        }

        // The cost is computed for the given node, races, related node and party, with
        // TechType.None and a null final argument, then compared with the world's credit balance.
        // A cost exactly equal to the balance passes.
        if (GetCreditCost(Node, Race1, Race2, RelatedNodeID, AndorParty, TechType.None, null) > World.Instance.Credit)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientCredit);

        // Both political gates test Category: the world answers for the Andor side and the node
        // for the Acutian side. The Acutian code can be added a second time by the CEO-industry
        // check further down; the final pass merges the repeat.
        if (!World.Instance.GetCanAndorContractCategoryBeDone(Category))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_WrongAndorPoliticalParty);

        if (!Node.GetCanAcutianContractCategoryBeDone(Category))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoSuitableAcutianCEOInPowerOnPlanet);

        // These are not supported in betrayal mode for now, at least in part due to difficulties in tracking interactions
        if ((Type == ContractType.DeliverSpacefaringTech) && (World.Instance.GameMode == GameModeType.Betrayal_EXP1))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_WillNotDeliverSpacefaringTechInBetrayalMode);


        // The alliance and spacefaring checks read the owner's race state and run only when the
        // node has an owning race.
        if (Node.Owner.Type != RaceType.None)
        {
            // An owner with no alliance counts as a non-ally, and so does one whose alliance is
            // hostile to the player. Only membership in a non-hostile alliance fails
            // RequiresNonAlly. RequiresAlly below is the exact inverse, so on an owned node a
            // contract with both flags set always fails one of them.
            if (RequiresNonAlly && Node.Owner.State.CurrentAlliance != AllianceType.None && !Node.Owner.State.CurrentAlliance.GetData().IsHostileToPlayer)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresNonAlly);

            if (RequiresAlly && (Node.Owner.State.CurrentAlliance == AllianceType.None || Node.Owner.State.CurrentAlliance.GetData().IsHostileToPlayer))
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresAlly);

            if (RequiresSpacefaring && Node.Owner.State.IsNotSpacefaring)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresSpacefaring);

            if (RequiresNonSpacefaring && Node.Owner.State.IsSpacefaring)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresNonSpacefaring);
        }

        // MetaMapNodeType.None means there is no node-type requirement; otherwise the node's type
        // must match exactly.
        if (RequiresMetaMapNodeType != MetaMapNodeType.None && RequiresMetaMapNodeType != Node.TypeData.Type)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresAnotherMetaMapNodeType);

        // Destroyed planets are excluded only for contracts with this flag.
        // RequiresMajorDockableOrDestroyedPlanetNode further down accepts them instead, and
        // RequiresMajorDockableNode just below shares CV_RequiresPlanet with that check.
        if (NeverForDestroyedPlanets && Node.TypeData.IsDestroyedPlanet)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_DestroyedPlanet);

        if (RequiresMajorDockableNode && !Node.TypeData.IsMajorDockableNode)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPlanet);

        // A contract with a positive outsourcing duration cannot target a race that is
        // betrayal-controlled or Obscura-invaded. A duration of zero or less skips this check.
        if (BaseOutsourcingDurationInMonths > 0 && (Node.Owner.State.IsBetrayalControlledRace || Node.Owner.State.IsObscuraInvadedRace))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotOutsourceToHydralsOrObscura);

        // Operator precedence groups this as: not dockable, or (dockable and major), or
        // market-dockable. The middle term reduces to "major", so an outpost here means a dockable
        // node that is neither major nor market-dockable. The else branch therefore runs both when
        // RequiresOutpost is off and when the node passes it. The planet-or-destroyed check is
        // skipped only when CV_RequiresOutpost was just added.
        if (RequiresOutpost && (!Node.TypeData.IsDockableNode || Node.TypeData.IsDockableNode && Node.TypeData.IsMajorDockableNode || Node.TypeData.IsMarketDockable))
        {
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresOutpost);
        }
        else
        {
            // A node passes if it is either major dockable or a destroyed planet. Failing both
            // adds CV_RequiresPlanet, the same code RequiresMajorDockableNode uses, and the final
            // pass keeps only one copy.
            if (RequiresMajorDockableOrDestroyedPlanetNode && !Node.TypeData.IsMajorDockableNode && !Node.TypeData.IsDestroyedPlanet)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPlanet);
        }

        // The informant is demanded only on major dockable nodes; on any other node this flag has
        // no effect.
        if (RequiresLocalInformant && Node.TypeData.IsMajorDockableNode && !Node.HasPlayerInformant)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresLocalInformant);

        // The two owner-type tests are exclusive, so at most one of the two codes is added for a
        // given node.
        if (BlockedByThoraxianHivemindsAndAndorUtopias)
        {
            if (Node.Owner.Type == RaceType.Andor)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_BlockedByAndorUtopia);
            if (Node.Owner.Type == RaceType.Thoraxian)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_BlockedByThoraxianHivemind);
        }
        
        // RequiresNonMajorDockableNode reuses CV_RequiresOutpost. If the outpost check above
        // already added that code, the duplicate is removed at the end.
        if(RequiresNonMajorDockableNode && Node.TypeData.IsMajorDockableNode)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresOutpost);

        // GetIsPlayerOwned is called with true in both checks, as it is throughout this method, so
        // both flags test the same notion of ownership and setting both always fails one.
        if (RequiresPlayerOwned && !Node.GetIsPlayerOwned(true))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPlayerOwned);

        if (RequiresNotPlayerOwned && Node.GetIsPlayerOwned(true))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresNotPlayerOwned);

        // Both betrayal flags use the same game-mode test but add distinct codes, so callers can
        // tell the two kinds of refusal apart.
        if (RequiresNotBetrayalMode_AndHides && World.Instance.GameMode == GameModeType.Betrayal_EXP1)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresNotBetrayalMode_AndHides);

        if (RequiresNotBetrayalMode_ButShows && World.Instance.GameMode == GameModeType.Betrayal_EXP1)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresNotBetrayalMode_ButShows);

        // A DefenseArmadas count of zero fails here. RequiresAbsenceOfDefenseShips further down is
        // the inverse test on the same count.
        if (RequiresPresenceOfDefenseShips && (Node.DefenseArmadas.Count <= 0))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresDefenseShips);

        if (RequiresLocalSpyProbes && (Node.GetTotalLocalSpyProbes() <= 0))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresSpyProbes);

        // Smuggler contracts need two things: a piratical owner and at least one whole smuggler in
        // the stockpile. A stockpile of 0.5 fails the second test even for a piratical owner, and
        // both codes can be added together.
        if (RequiresLocalSmugglers && Node.Owner.IsNotPiratical)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequriesPiraticalRace);

        if (RequiresLocalSmugglers && Node.Stockpile[StockpileItemType.Smugglers] < 1.0f)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresSmugglers);

        // The local check reads only this node's last overwhelming-attack result. The anywhere
        // check below visits every planet of the owning race and records a match in a captured
        // flag.
        if (RequiresLocalOverwhelmingAttack && !Node.WasUnderOverwhelmingAttackOnLastCheck)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresLocalOverwhelmingAttack);

        if (RequiresOverwhelmingAttackAnywhere)
        {
            // The callback only sets the flag; once it is true, later planets leave it unchanged.
            bool foundOverwhelmingAttack = false;
            Node.Owner.State.DoForPlanets((PlanetNode) =>
            {
                if (!foundOverwhelmingAttack && PlanetNode.WasUnderOverwhelmingAttackOnLastCheck)
                    foundOverwhelmingAttack = true;
            });
            if(!foundOverwhelmingAttack)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresOverwhelmingAttackAnywhere);
        }

        // For the at-most thresholds, 10000 is the "no limit" value, and any smaller value enables
        // the check. The owner race's lowest value for the bar across its planets must be at or
        // below the threshold. For example, a threshold of 3000 fails when the race's lowest
        // planet is at 4500, because then no planet is low enough. The same pattern repeats for
        // the other three bars.
        if (RequiresPlanetWithAtMost_RCI_Economic < 10000)
        {
            if(Node.Owner.State.GetLowestOfAnyPlanet(RCIBarType.Economic, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) > RequiresPlanetWithAtMost_RCI_Economic)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Economic);
        }
        if (RequiresPlanetWithAtMost_RCI_Environmental < 10000)
        {
            if (Node.Owner.State.GetLowestOfAnyPlanet(RCIBarType.Environmental, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) > RequiresPlanetWithAtMost_RCI_Environmental)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Environmental);
        }
        if (RequiresPlanetWithAtMost_RCI_PublicOrder < 10000)
        {
            if (Node.Owner.State.GetLowestOfAnyPlanet(RCIBarType.PublicOrder, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) > RequiresPlanetWithAtMost_RCI_PublicOrder)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_PublicOrder);
        }
        if (RequiresPlanetWithAtMost_RCI_Medical < 10000)
        {
            if (Node.Owner.State.GetLowestOfAnyPlanet(RCIBarType.Medical, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) > RequiresPlanetWithAtMost_RCI_Medical)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Medical);
        }
        // For the at-least thresholds, -10000 is the "no requirement" value. Unlike the at-most
        // checks, these read only this node's own bar value, not any planet of the race. With a
        // threshold of 500, a node at 499 fails and one at 500 passes.
        if (RequiresThisPlanetAtLeast_RCI_Economic > - 10000)
        {
            if (Node.GetRCIImpact(RCIBarType.Economic, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) < RequiresThisPlanetAtLeast_RCI_Economic)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Economic);
        }
        if (RequiresThisPlanetAtLeast_RCI_Environmental > -10000)
        {
            if (Node.GetRCIImpact(RCIBarType.Environmental, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) < RequiresThisPlanetAtLeast_RCI_Environmental)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Environmental);
        }
        if (RequiresThisPlanetAtLeast_RCI_PublicOrder > -10000)
        {
            if (Node.GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) < RequiresThisPlanetAtLeast_RCI_PublicOrder)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_PublicOrder);
        }
        if (RequiresThisPlanetAtLeast_RCI_Medical > -10000)
        {
            if (Node.GetRCIImpact(RCIBarType.Medical, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) < RequiresThisPlanetAtLeast_RCI_Medical)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Medical);
        }
        // The contract stays blocked while the world's solar month count is below this minimum; at
        // an equal count it passes.
        if (MustBeAtLeastSolarMonthBeforeShows > World.Instance.SolarMonths)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresHigherSolarMonth);

        if (RequiresAbsenceOfDefenseShips && (Node.DefenseArmadas.Count > 0))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresAbsencesOfDefenseShips);

        // The voting-proxy cost is computed with RaceType.None for both races, independent of
        // Race1 and Race2. A cost of zero skips the comparison; otherwise the node's
        // PeltianVotingProxies must reach at least the cost. The cost is evaluated twice with the
        // same arguments.
        if (GetCostInVotingProxies(Node, RaceType.None, RaceType.None) > 0  && Node.PeltianVotingProxies < GetCostInVotingProxies(Node, RaceType.None, RaceType.None))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientVotingProxies);

        // Leverage works the same way, but the node's leverage is read for this contract's
        // Category, so leverage held for another category does not count.
        if (GetCostInLeverage(Node, RaceType.None, RaceType.None) > 0 && Node.GetLeverageForCategory(Category) < GetCostInLeverage(Node, RaceType.None, RaceType.None))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientLeverage);

        // An empty RequiresRace list allows any race. Otherwise the owner type must be listed and
        // the owner must not be Obscura-invaded, so a listed race still fails once invaded.
        // RequiresNonObscuraNonBetrayal below adds the same code, which the final pass merges.
        if (RequiresRace.Count > 0)
        {
            if (!RequiresRace.Contains(Node.Owner.Type) || Node.Owner.State.IsObscuraInvadedRace)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresDifferentRace);
        }
        if(RequiresNonObscuraNonBetrayal)
        {
            if(Node.Owner.State.IsObscuraInvadedRace || Node.Owner.State.IsBetrayalControlledRace)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresDifferentRace);
        }

        // Both federation flags test the owner's current alliance, and they are inverses of each
        // other.
        if (RequiresFederationNode && Node.Owner.State.CurrentAlliance != AllianceType.Federation)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresFederationNode);

        if (RequiresNonFederationNode && Node.Owner.State.CurrentAlliance == AllianceType.Federation)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresNonFederationNode);

        // When moods are required, a node with no hive queen fails whatever the list holds.
        // Otherwise the queen's mood must appear in the list.
        if (RequiredMoods.Count > 0 && (Node.HiveQueen == null || !RequiredMoods.Contains(Node.HiveQueenMood)))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresDifferentMood);

        // -10000 disables the general influence check. Any larger value is compared with the owner
        // race's influence, so an owner at 15 fails a requirement of 20.
        if (InfluenceRequired > -10000 && Node.Owner.State.Influence < InfluenceRequired)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientInfluence_General);

        // For Acutian owners in any category other than Normal, at least one CEO on the node must
        // be in an industry whose AcutianBaseCreditCosts entry is positive. A node with no CEOs,
        // or only CEOs in industries mapped to zero or less, gets
        // CV_NoSuitableAcutianCEOInPowerOnPlanet. The loop stops at the first qualifying CEO.
        // Contracts flagged to ignore these restrictions skip the whole check.
        if (!IgnoresAcutianIndustryAndBoarinePriorityRestrictions && Node.Owner.Type == RaceType.Acutian && Category != ContractCategory.Normal)
        {
            bool foundOne = false;
            for (int i = 0; i < Node.AcutianCEOs.Count; i++)
            {
                if (AcutianBaseCreditCosts[Node.AcutianCEOs[i].AcutianCEOIndustry] <= 0)
                    continue; // This industry type means that even if it's negotiable, it'll have no cost difference so we'll never need to count it

                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoSuitableAcutianCEOInPowerOnPlanet);
        }

        // An empty RequiredParties list allows any party; otherwise the world's Andor ruling party
        // must be listed. This adds the same code as the category check near the top.
        if (RequiredParties.Count > 0 && !RequiredParties.Contains(World.Instance.AndorRulingParty))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_WrongAndorPoliticalParty);

        // RaceType.None disables this check; otherwise the named race must still be alive.
        if (RequiresOtherRaceStillAlive != RaceType.None && !RequiresOtherRaceStillAlive.GetData().State.GetIsStillAlive(true))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoOtherRoboticRacesAlive);

        // This is the Boarine counterpart of the CEO check. For Boarine owners in non-Normal
        // categories, a regent whose priority maps to exactly zero in
        // CreditCostChangesWithBoarinePriority blocks the contract. A node with no regent passes,
        // and the same ignore flag skips the check.
        if (Node.Owner.Type == RaceType.Boarine &&
            Category != ContractCategory.Normal &&
            Node.BoarineRegent != null &&
            CreditCostChangesWithBoarinePriority[Node.BoarineRegent.BoarinePriority] == 0 &&
            !IgnoresAcutianIndustryAndBoarinePriorityRestrictions
            )
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoBoarineRegentWithSuitablePriority);

        // The consumed ship type must appear at least once in World.Instance.OtherPlayerShips. The
        // scan stops at the first match, and an empty collection fails.
        if(ConsumesShipType != ShipType.None)
        {
            bool foundOne = false;
            for (int i = 0; i < World.Instance.OtherPlayerShips.Count; i++)
            {
                ShipType TestShip = World.Instance.OtherPlayerShips[i];

                if (TestShip != ConsumesShipType)
                    continue;

                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresSpecificShipType);
        }

        // A required event fails both when the node has no current event and when the event is of
        // another type. The null test comes first, so Type is never read from a missing event.
        if(RequiresEventType != NodeEventType.None)
        {
            if (Node.CurrentEvent == null)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresSpecificEvent);
            else if (Node.CurrentEvent.Type != RequiresEventType)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresSpecificEvent);
        }

        // Outsourcing needs two things: the player must have an outsourceable outpost of the
        // required node type, and no node anywhere may already be protected by an outpost of that
        // type. Both codes can be added together.
        if (RequiresOutsourcingType != MetaMapNodeType.None)
        {
            if (!World.Instance.GetDoesPlayerHaveOutsourceableOutpostOfType(RequiresOutsourcingType))
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresOutsourceablePlayerOutpost);

            // We have to check whether the need was already met because we check for that when showing the choices.
            if (World.Instance.GetDoesAnyNodeMeet((targetedNode) => 
            {
                // Only outsourced, not outpost-supported, counts for this!
                if (targetedNode.GetProtectingOutpostType() == RequiresOutsourcingType)
                    return true;
                // A node protected by any other type does not count as already meeting the need.
                return false;
            }))
            {
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_ThatOutsourcingNeedIsAlreadyBeingMet);
            }
        }

        // The callback sets the flag for each valid race without stopping early, and one valid
        // race is enough to pass. This call, like every DoForRacesMeeting call in this method,
        // passes null as its first argument.
        if (RequiresFirstRaceSelection)
        { 
            bool foundOne = false;

            World.Instance.DoForRacesMeeting(null, (race) =>
            {
                if (race.GetIsContractFirstRaceValid(Type, Node))
                    foundOne = true;
            });

            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidRaceSelection);
        }

        // The check passes if at least one planet in the world accepts this contract as its planet
        // selection; every planet is visited.
        if (RequiresPlanetSelection)
        {
            bool foundOne = false;

            World.Instance.DoForPlanets((planetNode) => 
            { 
                if (planetNode.GetIsContractPlanetSelectionValid(this))
                    foundOne = true;
            });

            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidPlanetSelection);
        }

        // Each selection check below follows one pattern. It walks an enum from the named starting
        // member up to but not including Length, asks the matching ForDisplay helper whether that
        // choice is valid for this node, and stops at the first valid one. Finding none adds the
        // matching code.
        if (RequiresDiseaseSelection)
        {
            bool foundOne = false;

            for(DiseaseType TestType = DiseaseType.MaggotPox; TestType < DiseaseType.Length; TestType++)
            {
                if (!GetIsDiseaseSelectionValidForDisplay(Node, TestType.GetData()))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidDiseaseSelection);
        }

        if (RequiresEvidenceSelection)
        {
            bool foundOne = false;

            for (EvidenceType TestType = EvidenceType.EvidenceOfBetrayal; TestType < EvidenceType.Length; TestType++)
            {
                if (!GetIsEvidenceSelectionValidForDisplay(Node, TestType.GetData()))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidEvidenceSelection);
        }

        if (RequiresResourceSelection)
        {
            bool foundOne = false;

            for (PlanetRawResourceType TestType = PlanetRawResourceType.Cesium; TestType < PlanetRawResourceType.Length; TestType++)
            {
                if (!GetIsResourceSelectionValidForDisplay(Node, TestType.GetData()))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidResourceSelection);
        }

        if (RequiresTechSelection)
        {
            bool foundOne = false;
            // Unlike the other enum walks, the tech test also takes a race argument, and it is
            // given RaceType.None rather than Race1.
            for (TechType TestType = TechType.SolettaArray; TestType < TechType.Length; TestType++)
            {
                if (!GetIsTechSelectionValidForDisplay(Node, RaceType.None, TestType.GetData()))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidTechSelection);
        }

        if (RequiresNodeTypeSelection)
        {
            bool foundOne = false;
            for (MetaMapNodeType TestType = MetaMapNodeType.HomeFleet; TestType < MetaMapNodeType.Length; TestType++)
            {
                if (!GetIsNodeTypeSelectionValidForDisplay(Node, TestType.GetData()))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidNodeTypeSelection);
        }

        if (RequiresBuildingTypeSelection)
        {
            bool foundOne = false;
            for (NodeBuildingType TestType = NodeBuildingType.SolarShield; TestType < NodeBuildingType.Length; TestType++)
            {
                if (!GetIsBuildingTypeSelectionValidForDisplay(Node, TestType.GetData()))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidBuildingSelection);
        }

        // Bribe items are walked by index through BribeTypeData.SortedByName instead of an enum
        // range, so they are tried in that list's order. An empty list fails the check.
        if (RequiresBribeItemSelection)
        {
            bool foundOne = false;
            for(int i = 0; i < BribeTypeData.SortedByName.Count; i++)
            {
                if (!GetIsBribeItemSelectionValidForDisplay(Node, BribeTypeData.SortedByName[i]))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidBribeItemSelection);
        }

        // Numbers are tried from NumberSelectionMinimum to NumberSelectionMaximum inclusive, in
        // steps of NumberSelectionStep. With 100, 500 and 100 the values 100, 200, 300, 400 and
        // 500 are tested. A minimum above the maximum tests nothing and adds the code.
        // RelatedBribe is forwarded to the test, with no race, resource or building.
        if (RequiresNumberSelection)
        {
            bool foundOne = false;
            for (int TestNumber = NumberSelectionMinimum; TestNumber <= NumberSelectionMaximum; TestNumber += NumberSelectionStep)
            {
                if (!GetIsNumberSelectionValidForDisplay(Node, TestNumber, RaceType.None, RelatedBribe, PlanetRawResourceType.None, NodeBuildingType.None))
                    continue;
                foundOne = true;
                break;
            }
            if (!foundOne)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresValidNumberSelection);
        }

        // GameMechanicType.None means no mechanic is needed; otherwise that mechanic's data must
        // report itself enabled.
        if (RequiredGameMechanicType != GameMechanicType.None)
        {
            if (!RequiredGameMechanicType.GetData().GetIsEnabled())
            {
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiredGameMechanicTypeNotUnlocked);
            }
        }

        // Federation deals, whether creating a new one or joining an existing one, are refused in
        // these three game modes.
        if (World.Instance.GameMode == GameModeType.Betrayal_EXP1 ||
            World.Instance.GameMode == GameModeType.Invasion_EXP1 ||
            World.Instance.GameMode == GameModeType.TechRace_EXP2)
        {
            if (IsFederationCreateNewDeal || IsFederationJoinExistingDeal)
            {
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_BetrayalModePreventsFederationDeals);
            }
        }

        // The switch is on BaseType, while the checks above use Type. Every contract whose
        // BaseType matches a case therefore gets that case's checks, whatever its Type. Kinds with
        // no case add nothing here.
        switch (BaseType)
        {
            // A Burlust turmoil period, counted in remaining months on the owner race, blocks this
            // contract and the duel contracts below. Any value above zero blocks.
            case ContractType.Skylaxian_StopAttacking:
                if(Node.Owner.State.RemainingMonthsOfBurlustTurmoil > 0)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotStopAttackingDuringTurmoil);
                break;

            case ContractType.Burlust_ChallengePrimeWarlordToDuel:
            case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
            case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                if(Node.Owner.State.RemainingMonthsOfBurlustTurmoil > 0)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotDuelDuringTurmoil);
                break;

            // Held pilot counts are indexed by the node owner's race, so the player must hold at
            // least one pilot of that race. Exchange and release use the same test.
            case ContractType.Skylaxian_PrisonerExchange:
                if (!(World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[Node.Owner.Type] > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPrisonersOfThatRace);
                break;

            case ContractType.Skylaxian_ReleasePrisoners:
                if (!(World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[Node.Owner.Type] > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPrisonersOfThatRace);
                break;

            case ContractType.TacticalSupportForResistanceFighters:

                if(!(Node.GetTotalMinorityPopulation(MinorityPopulationType.ResistanceFighter) > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetLacksResistance);
                break;

            // This case runs two separate tests. The first adds a code when there are no invading
            // ground troops at all. The second looks race by race for invaders whose race is not
            // the player's race. With only the player's troops present, only the second code is
            // added; with no invaders, both are.
            case ContractType.SupportGroundInvasion_NotPlayerTroops:
                {
                    if (!(Node.GetTotalMinorityPopulation(MinorityPopulationType.InvadingGroundTroop) > 0))
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoGroundInvasionToSupport);

                    // The race check limits the count to troops that are not the player's. If only
                    // the player's troops are invading, none are found and the contract is
                    // refused.
                    bool foundIt = false;
                    World.Instance.DoForRacesMeeting(null, (test)=>
                    {
                        if (test.TypeData.Type != World.Instance.PlayerRace && Node.GetTotalMinorityPopulation(test.TypeData.Type, MinorityPopulationType.InvadingGroundTroop) > 0)
                            foundIt = true;
                    });
                    if (!foundIt)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_GroundInvasionIsPurelyYourOwnTroops);
                }
                break;

            // This case counts invading troops from every race the enumeration visits, with no
            // filter on the player's race. It adds its code only when none of them has any.
            case ContractType.SupportGroundInvasion_PlayerTroops:
                {
                    bool foundIt = false;
                    World.Instance.DoForRacesMeeting(null, (test) =>
                    {
                        if (Node.GetTotalMinorityPopulation(test.TypeData.Type, MinorityPopulationType.InvadingGroundTroop) > 0)
                            foundIt = true;
                    });
                    if (!foundIt)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoGroundInvasionByYourOwnTroops);
                }
                break;

            // Ground defense needs some invading troop population on the node, from any race.
            case ContractType.SupportGroundDefense:

                if (!(Node.GetTotalMinorityPopulation(MinorityPopulationType.InvadingGroundTroop) > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoGroundInvasionInProgress);
                break;

            // At least 100 units of unusable land must remain. Both ownership variants share this
            // threshold.
            case ContractType.ExpandUsableLandArea_NotPlayerOwned:
            case ContractType.ExpandUsableLandArea_PlayerOwned:

                if(Node.UnusableLandArea < 100)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientUnusableLand);
                break;

            // A positive dispatch is refused once the related bar, read with the
            // dispatch-permission impact kind, is already at or above 2000.0. It is also refused
            // when the current event's type lists this bar in PreventsRise. The resource check
            // applies only to player-owned nodes and only when the contract spends a resource; any
            // stored amount above zero passes.
            case ContractType.RCIDispatch_Economy_Positive:
            case ContractType.RCIDispatch_Environment_Positive:
            case ContractType.RCIDispatch_Medical_Positive:
            case ContractType.RCIDispatch_PublicOrder_Positive:
                if(Node.GetRCIImpact(RelatedRCIType, RCIImpact.RCIDispatchPermission) >= 2000.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RCIAlreadyAbove20000);
                if (Node.CurrentEvent != null && Node.CurrentEvent.Type.GetData().PreventsRise.Contains(RelatedRCIType))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RCIIncreaseBlockedByEvent);
                if (SpendsResourceType != PlanetRawResourceType.None)
                {
                    if(Node.GetIsPlayerOwned(true))
                    {
                        if (!(Node.GetStoredResourceAmount(SpendsResourceType) > 0))
                            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientCentralPlayerResourceForThatChoice);
                    }
                }
                break;

            // The negative dispatches mirror the cap at -2000.0 and have no event or resource
            // checks.
            case ContractType.RCIDispatch_Economy_Negative:
            case ContractType.RCIDispatch_Environment_Negative:
            case ContractType.RCIDispatch_Medical_Negative:
            case ContractType.RCIDispatch_PublicOrder_Negative:

                if (Node.GetRCIImpact(RelatedRCIType, RCIImpact.RCIDispatchPermission) <= -2000.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RCIAlreadyBelow20000);
                break;

            // Each attitude test needs its condition on both sides: the owner toward Race1 and
            // Race1 toward the owner. If only one side is stuck or maxed out, the contract stays
            // valid. The increase case checks the positive persuasion factor.
            case ContractType.AttitudeDispatch_Increase:
                if(Node.Owner.State.GetIsAttitudeSoLowCannotBeIncreased(Race1) && Race1.GetData().State.GetIsAttitudeSoLowCannotBeIncreased(Node.Owner.Type))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RacesHaveIrreconcilableDifferencesAndCannotImprove);
                if (Node.Owner.State.GetIsAttitudeFactorMaxedOut(Race1, AttitudeFactorType.PersuasionFromPlayerPositive) && Race1.GetData().State.GetIsAttitudeFactorMaxedOut(Node.Owner.Type, AttitudeFactorType.PersuasionFromPlayerPositive))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RacesWillNotListenToFurtherPositiveTalk);
                break;

            // The decrease case reuses the same "so low it cannot be increased" test as the
            // increase case. It reports that state as differences already being irreconcilable,
            // and it checks the negative persuasion factor.
            case ContractType.AttitudeDispatch_Decrease:
                if (Node.Owner.State.GetIsAttitudeSoLowCannotBeIncreased(Race1) && Race1.GetData().State.GetIsAttitudeSoLowCannotBeIncreased(Node.Owner.Type))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RacesAlreadyHaveIrreconcilableDifferences);
                if (Node.Owner.State.GetIsAttitudeFactorMaxedOut(Race1, AttitudeFactorType.PersuasionFromPlayerNegative) && Race1.GetData().State.GetIsAttitudeFactorMaxedOut(Node.Owner.Type, AttitudeFactorType.PersuasionFromPlayerNegative))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RacesWillNotListenToFurtherNegativeTalk);
                break;
           
            // The three capture checks are independent. A derelict, non-capturable outpost of a
            // betrayal-controlled race collects all three codes.
            case ContractType.CaptureScienceOutpost:
            case ContractType.CaptureManufacturingOutpost:
                if (Node.IsDerelict)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotCaptureDerelict);
                if (!Node.TypeData.IsCapturableOutpost)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_ThisTypeOfOutpostCanOnlyBeDestroyedNotCaptured);
                if (Node.Owner.State.IsBetrayalControlledRace)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotCaptureOutpostYourRaceAlreadyOwnsInBetrayalMode);

                break;

            // This is the inverse of the capture check: capturable outposts cannot be destroyed
            // through this contract.
            case ContractType.DestroyMilitaryOutpost:
                if (Node.TypeData.IsCapturableOutpost)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_ThisTypeOfOutpostCanOnlyBeCapturedNotDestroyed);
                break;

            case ContractType.GiftOutpost:
                if (Node.OutsourcedContract != null)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotGiftOutsourcedOutpost);
                break;

            // At least one whole uncolonized moon is needed. The moon colonizing and mining cases
            // further down use the same threshold with their own codes.
            case ContractType.LaunchPlanetcrackerAtPlanet:
                if (Node.Stockpile[StockpileItemType.UncolonizedMoons] < 1.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUncolonizedMoonsToStrapRocketsTo);
                break;

            // The pirate-base checks form a chain. With no bases at all, only CV_NoPirateBasesLeft
            // is added. Otherwise the world is asked for a random pirate base race given the owner
            // type, and a RaceType.None answer adds the second code. Negative influence blocks
            // only nodes the player does not own.
            case ContractType.FindAndDestroyPirateBaseWithHelp:
            case ContractType.RaidPirateConvoyForLootWithHelp:
                if (!(World.Instance.PirateBases.Count > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPirateBasesLeft);
                else if (World.Instance.GetRandomPirateBaseRace(Node.Owner.Type) == RaceType.None)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPirateBasesOfOtherRaces);

                if (!Node.GetIsPlayerOwned(true) && Node.Owner.State.Influence < 0.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientInfluence_0);

                // Only the convoy raid also needs a remaining pirate convoy signal; the base hunt
                // does not.
                if(BaseType == ContractType.RaidPirateConvoyForLootWithHelp)
                {
                    if(!(World.Instance.RemainingPirateConvoySignals > 0))
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresPirateConvoySignal);
                }

                break;

            // Each Hydral tech purchase asks the world twice, varying only the final flag. A false
            // from the first call adds the "none left" code. Only if the first call passes can a
            // false from the second call add the "none now but more later" code, so at most one of
            // the two is added. The typed variants pass their ability category instead of None.
            case ContractType.BuyHydralTech:

                if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.None, false))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeft);
                else if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.None, true))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesAvailableNowButMoreLater);
                break;

            case ContractType.BuyHydralTech_Weapons:

                if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.DirectFireWeapon, false))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeftOfType);
                else if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.DirectFireWeapon, true))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesOfTypeAvailableNowButMoreLater);
                break;

            case ContractType.BuyHydralTech_Offensive:

                if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.Offensive, false))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeftOfType);
                else if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.Offensive, true))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesOfTypeAvailableNowButMoreLater);
                break;

            case ContractType.BuyHydralTech_Operations:
                if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.Operations, false))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeftOfType);
                else if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.Operations, true))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesOfTypeAvailableNowButMoreLater);
                break;

            case ContractType.BuyHydralTech_SpecialAbility:
                if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.Specialty, false))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeftOfType);
                else if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.Specialty, true))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesOfTypeAvailableNowButMoreLater);
                break;

            // The belt searches combine the untyped Hydral tech test with further requirements.
            // They need a potential piratical spacefaring race, non-negative influence at nodes
            // the player does not own, and a remaining Hydral tech signal. The inner switch then
            // requires the node's location to lie in the belt that matches the contract.
            case ContractType.SearchNearbyAsteroidBeltForHydralTechnology:
            case ContractType.SearchNearbyIceBeltForHydralTechnology:

                if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.None, false))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeft);
                else if (!World.Instance.GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType.None, true))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesAvailableNowButMoreLater);

                if (World.Instance.GetRandomSpacefaringPotentialPiraticalRace(RaceType.None) == RaceType.None)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPotentialPirates);

                if (!Node.GetIsPlayerOwned(true) && Node.Owner.State.Influence < 0.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientInfluence_0);

                if(!(World.Instance.RemainingHydralTechSignals > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresHydralTechSignal);

                switch(BaseType)
                {
                    case ContractType.SearchNearbyAsteroidBeltForHydralTechnology:
                        if(!World.Instance.GetIsPointInAsteroidBelt(Node.Location))
                            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresAsteroidBelt);
                        break;

                    case ContractType.SearchNearbyIceBeltForHydralTechnology:
                        if (!World.Instance.GetIsPointInIceBelt(Node.Location))
                            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresIceBelt);
                        break;
                }


                break;

            // These checks run only when the LostTechnologies expansion is enabled; otherwise this
            // case adds nothing. When no hidden tech is available now, a non-empty HiddenTechs
            // list yields the "more later" code and an empty one the "none left" code. The search
            // also needs a remaining homeworld signal, and reports the Hydral tech signal code
            // when none is left.
            case ContractType.SearchHydralHomeworld:
            case ContractType.SearchHydralHomeworldFriendly:
                if (World.Instance.GetIsExpansionEnabled(Expansion.LostTechnologies))
                {
                    if (!World.Instance.AreAvailableHiddenTechs())
                    {
                        if (TechTypeData.HiddenTechs.Count > 0)
                        {
                            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesAvailableNowButMoreLater);
                        }
                        else
                        {
                            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeft);
                        }
                    }

                    if (!(World.Instance.RemainingHomeworldSignals > 0))
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresHydralTechSignal);
                }
                break;

            // All four defence and attack variants need some fleet currently attacking the node.
            case ContractType.HelpDefendAgainstInvaderArmadas_NonPlayerPlanet:
            case ContractType.HelpInvaderArmadasWithAttack:
            case ContractType.DefendOutpost:
            case ContractType.HelpDefendAgainstInvaderArmadas_PlayerPlanet:
                if (Node.GetFirstAttackingFleet() == null)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoAttackingFleet);
                break;

            case ContractType.AttackAFAOnFederationPlanet:
            case ContractType.AttackAFAOnNonFederationPlanet:
                if (!World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);
                if(Node.Stockpile[StockpileItemType.AntiFederationInsurgents] < 1.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoInsurgents);
                break;
            case ContractType.Skylaxian_PacifyAFADemonstrators:
                if (!World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);
                if (Node.Stockpile[StockpileItemType.AntiFederationDemonstrators] < 1.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoDemonstrators);
                break;
            case ContractType.BuyInformant:
                if (Node.HasPlayerInformant)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NodeHasInformant);
                break;
            case ContractType.HireDiplomat:
                if (Node.Owner.State.HasPlayerDiplomat)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceAlreadyHasDiplomat);
                break;
            case ContractType.FireDiplomat:
                if (!Node.Owner.State.HasPlayerDiplomat)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceAlreadyHasNoDiplomat);
                break;
            // Attack beacon contracts are valid only in Betrayal_EXP1. Outside that mode both
            // fail, alongside any beacon-presence code.
            case ContractType.PlaceAttackBeacon:
                if(World.Instance.GameMode != GameModeType.Betrayal_EXP1)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InvalidForThisGameMode);
                if (Node.HasPlayerAttackBeacon)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetAlreadyHasAttackBeacon);
                break;
            case ContractType.RemoveAttackBeacon:
                if (World.Instance.GameMode != GameModeType.Betrayal_EXP1)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InvalidForThisGameMode);
                if(!Node.HasPlayerAttackBeacon)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetAlreadyHasNoAttackBeacon);
                break;
            // The vaccine checks form a chain, so at most one code is added. The cases are: no
            // disease, a disease with no preventing tech, or a disease whose preventing tech the
            // owner race has already researched.
            case ContractType.HelpResearchVaccine:
                if (Node.CurrentDisease == DiseaseType.None)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoDisease);
                else if (Node.CurrentDisease.GetData().PreventedBy == TechType.None)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoVaccine);
                else if (Node.Owner.State.ResearchedTechs[Node.CurrentDisease.GetData().PreventedBy])
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_ClientAlreadyHasVaccine);
                break;

            // Bio-terrorists need a disease on the node and an owner race that has not researched
            // the tech listed as that disease's prevention.
            case ContractType.HireBioTerrorists:
                if (Node.CurrentDisease == DiseaseType.None)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoDisease);

                if (Node.Owner.State.ResearchedTechs[Node.CurrentDisease.GetData().PreventedBy])
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_ClientHasVaccine);
                break;
            // The federation helpers on the owner's race state append their own codes into this
            // same list rather than returning them. Here the owner's own state is passed as the
            // other party, with the base convincing kind. The join check then runs with
            // InfluenceRequired and this contract's IsDirectPlayerAction. Codes that the helpers
            // share with the direct tests are merged by the final pass.
            case ContractType.Skylaxian_VoteToJoinExistingFederation:
                Node.Owner.State.GetCanInviteIntoFederationOrCreateWith(
                    Node.Owner.State,
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    FederationCheckKind.JoinByPlayerConvincing_Base,
                    false
                    );
                if (Node.Owner.State.CurrentAlliance == AllianceType.Federation)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_AlreadyInFederation);

                if (!World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);

                Node.Owner.State.GetCanJoinFederation(
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    IsDirectPlayerAction
                    );
                break;
            // The desperation contracts run the same sequence as the vote-to-join case. They
            // differ only in the check kind passed to the invitation helper.
            case ContractType.Skylaxian_PressureToJoinFederationDueToOverwhelmingAttacks:
            case ContractType.Skylaxian_JoinFederationDueToDesperatePublicOrder:
            case ContractType.Acutian_JoinFederationDueToDesperateEconomy:
            case ContractType.Andor_JoinFederationDueToDesperateEnvironmental:
            case ContractType.Evuck_JoinFederationDueToDesperateMedical:
                Node.Owner.State.GetCanInviteIntoFederationOrCreateWith(
                    Node.Owner.State,
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    FederationCheckKind.JoinByPlayerConvincing_Desperation,
                    false
                    );

                if (Node.Owner.State.CurrentAlliance == AllianceType.Federation)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_AlreadyInFederation);
                if (!World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);
                Node.Owner.State.GetCanJoinFederation(
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    IsDirectPlayerAction
                    );
                break;

            // The owner's power divided by 10 must be strictly greater than the highest power
            // among the races visited. An owner at 25,009 gives 2,500 under integer division,
            // which fails if the highest is 2,500 or more. The owner must also reach 10,000 on its
            // own. The standard federation checks follow, using the smug inviting kind.
            case ContractType.Evuck_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Acutian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Boarine_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Skylaxian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Andor_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Peltian_InviteIntoFederationWhenMilitarilySupreme:
                {
                    // The highest power starts at zero. With no races visited, the first
                    // comparison reduces to ourPower / 10 <= 0, which fails any owner below 10.
                    int highestEffectivePower = 0;
                    World.Instance.DoForRacesMeeting(null, (race) =>
                    {
                        if (highestEffectivePower < race.GetTotalEffectiveArmadaPower())
                            highestEffectivePower = race.GetTotalEffectiveArmadaPower();
                    });
                    int ourPower = Node.Owner.State.GetTotalEffectiveArmadaPower();
                    if (ourPower / 10 <= highestEffectivePower)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_MustHaveArmadaPower10xLargerThanAnyOtherRace);
                    if (ourPower < 10000)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_MustHaveArmadaPowerOfAtLeast10000);

                    Node.Owner.State.GetCanInviteIntoFederationOrCreateWith(
                        Node.Owner.State,
                        WhyThisIsInvalidList,
                        InfluenceRequired,
                        FederationCheckKind.JoinByPlayerInviting_Smug,
                        false
                        );

                    if (Node.Owner.State.CurrentAlliance == AllianceType.Federation)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_AlreadyInFederation);
                    if (!World.Instance.HasFederationFormed)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);
                    Node.Owner.State.GetCanJoinFederation(
                        WhyThisIsInvalidList,
                        InfluenceRequired,
                        IsDirectPlayerAction
                        );
                }
                break;
            // Convincing Burlusts to join a strong federation needs an Acutian or Thoraxian race
            // that is alive and in the Federation. The member count then excludes those two races,
            // and more than one other member fails; Andor and Peltian both in the Federation make
            // two.
            case ContractType.Burlust_ConvinceToJoinStrongFederation:
                Node.Owner.State.GetCanInviteIntoFederationOrCreateWith(
                    Node.Owner.State,
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    FederationCheckKind.JoinByPlayerConvincing_Desperation,
                    false
                    );

                if (Node.Owner.State.CurrentAlliance == AllianceType.Federation)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_AlreadyInFederation);
                if (!World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);

                if (!(RaceType.Acutian.GetData().State.GetIsStillAlive(true) && RaceType.Acutian.GetData().State.CurrentAlliance == AllianceType.Federation ||
                    RaceType.Thoraxian.GetData().State.GetIsStillAlive(true) && RaceType.Thoraxian.GetData().State.CurrentAlliance == AllianceType.Federation))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresEitherAcutianOrThoraxian);

                int otherRacesInFed = 0;
                World.Instance.DoForRacesMeeting(null, (race) =>
                {
                    if (race.CurrentAlliance == AllianceType.Federation && race.TypeData.Type != RaceType.Acutian && race.TypeData.Type != RaceType.Thoraxian)
                        otherRacesInFed++;
                });
                if (otherRacesInFed > 1)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresNoMoreThanOneNonStrongRaceInFederation);
                Node.Owner.State.GetCanJoinFederation(
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    IsDirectPlayerAction
                    );
                break;
            // Pressure succeeds only if the Federation's combined power exceeds twenty times the
            // Burlust power. Burlust power of 100 gives 2,000, so a Federation total of 2,000
            // fails and 2,001 passes. A Burlust race already in the Federation adds to the
            // Federation side, not its own.
            case ContractType.Burlust_PressureToJoinFederation:
                Node.Owner.State.GetCanInviteIntoFederationOrCreateWith(
                    Node.Owner.State,
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    FederationCheckKind.JoinByPlayerConvincing_Desperation,
                    false
                    );

                if (Node.Owner.State.CurrentAlliance == AllianceType.Federation)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_AlreadyInFederation);
                if (!World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);
                Node.Owner.State.GetCanJoinFederation(
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    IsDirectPlayerAction
                    );

                {
                    int fedFleetSize = 0;
                    int burFleetSize = 0;
                    World.Instance.DoForRacesMeeting(null, (race) =>
                    {
                        if(race.CurrentAlliance == AllianceType.Federation)
                        {
                            fedFleetSize += race.GetTotalEffectiveArmadaPower();
                        }
                        else if (race.TypeData.Type == RaceType.Burlust)
                        {
                            burFleetSize += race.GetTotalEffectiveArmadaPower();
                        }
                    });
                    if (burFleetSize * 20 >= fedFleetSize)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_BurlustsNotImpressedEnoughToJoinFederation);
                }
                break;

            // The race action's choice weight reports its blocking reasons through the out list,
            // and only a weight of zero or less copies them in. Any repeats are merged by the
            // final pass. Reasons is declared inside the switch block, so that name is taken for
            // every section of this switch.
            case ContractType.Skylaxian_AttackAnotherRace:
                List<AbilityUseResultType> Reasons;
                if (RaceActionType.Attack_HydralRequest.GetData().GetChoiceWeight(Node.Owner.State, false, true, out Reasons) <= 0)
                    WhyThisIsInvalidList.AddRange(Reasons);
                break;

            // This case uses the same thresholds as the Andor pirate-base case: at least one
            // pirate base must exist, and the owner's base armada power must reach 30.
            case ContractType.Skylaxian_DestroyPirateBase:
                if (!(World.Instance.PirateBases.Count > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPirateBasesLeft);
                if (Node.Owner.State.GetTotalBaseArmadaPower() < 30)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceHasToLittleArmadaPowerToBeWillingToSendAfterPirates);
                break;
            case ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation:
                if (Node.Owner.State.CurrentAlliance != AllianceType.Federation)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceIsNotInFederation);
                break;
            case ContractType.Skylaxian_AccelerateWarshipMobilization:
                if(Node.HasDoubledShipConstructionRateForXMonths > 0)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_WarshipMobilizationIsAlreadyAccelerated);
                break;
            // The five policy cases share one pattern. GetHasTrendStopper returns a blocking code
            // or None, and a node already trending positive on the matching bar is refused.
            // Industrialize and HugeTaxBreaks both target the Economic bar, so a positive Economic
            // trend refuses both.
            case ContractType.Skylaxian_PrioritizeTheEnvironment:
                {
                    AbilityUseResultType reason = Node.GetHasTrendStopper();
                    if (reason != AbilityUseResultType.None)
                        WhyThisIsInvalidList.Add(reason);
                    if (Node.TrendingRCIValue == RCIBarType.Environmental && Node.TrendingPositive)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetAlreadyHasThatTrend);
                }
                break;
            case ContractType.Skylaxian_Industrialize:
                {
                    AbilityUseResultType reason = Node.GetHasTrendStopper();
                    if (reason != AbilityUseResultType.None)
                        WhyThisIsInvalidList.Add(reason);
                    if (Node.TrendingRCIValue == RCIBarType.Economic && Node.TrendingPositive)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetAlreadyHasThatTrend);
                }
                break;
            case ContractType.Skylaxian_InvestInMedicine:
                {
                    AbilityUseResultType reason = Node.GetHasTrendStopper();
                    if (reason != AbilityUseResultType.None)
                        WhyThisIsInvalidList.Add(reason);
                    if (Node.TrendingRCIValue == RCIBarType.Medical && Node.TrendingPositive)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetAlreadyHasThatTrend);
                }
                break;
            case ContractType.Skylaxian_CrackDownOnCrime:
                {
                    AbilityUseResultType reason = Node.GetHasTrendStopper();
                    if (reason != AbilityUseResultType.None)
                        WhyThisIsInvalidList.Add(reason);
                    if (Node.TrendingRCIValue == RCIBarType.PublicOrder && Node.TrendingPositive)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetAlreadyHasThatTrend);
                }
                break;
            case ContractType.Skylaxian_HugeTaxBreaks:
                {
                    AbilityUseResultType reason = Node.GetHasTrendStopper();
                    if(reason != AbilityUseResultType.None)
                        WhyThisIsInvalidList.Add(reason);
                    if (Node.TrendingRCIValue == RCIBarType.Economic && Node.TrendingPositive)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_PlanetAlreadyHasThatTrend);
                }
                break;

            // A node qualifies if it has at least one building of a type flagged as sabotageable.
            // The break inside the loop ends only the loop; the break at the end of this block
            // leaves the switch.
            case ContractType.HireSaboteurs:
                {
                    bool foundOne = false;
                    for (NodeBuildingType TestType = NodeBuildingType.SolarShield; TestType < NodeBuildingType.Length; TestType++)
                    {
                        if (Node.Buildings[TestType] <= 0)
                            continue;
                        if (!TestType.GetData().CanBeSabotaged)
                            continue;

                        foundOne = true;
                        break;
                    }
                    if (!foundOne)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoBuildingsToSabotage);
                    break;
                }

            case ContractType.RepairOutpost:
                if (!Node.IsDerelict)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_OutpostDoesNotNeedRepairs);
                break;

            // A colonized moon for any raw resource counts as a target.
            case ContractType.HireSaboteursAgainstMoonColony:
                {
                    bool foundOne = false;
                    for (PlanetRawResourceType TestType = PlanetRawResourceType.Cesium; TestType < PlanetRawResourceType.Length; TestType++)
                    {
                        if (Node.ColonizedMoonsForResources[TestType] <= 0)
                            continue;

                        foundOne = true;
                        break;
                    }
                    if (!foundOne)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoColonizedMoonsToSabotage);
                    break;
                }

            case ContractType.Skylaxian_ColonizeMoon:
                if (Node.Stockpile[StockpileItemType.UncolonizedMoons] < 1.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoMoonsToColonize);
                break;

            case ContractType.MineUncolonizedMoon_NotPlayerOwned:
            case ContractType.MineUncolonizedMoon_AtMyPlanet:
                if (Node.Stockpile[StockpileItemType.UncolonizedMoons] < 1.0f)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoMoonsToMine);
                break;

            case ContractType.HarvestSpaceJunk_NotPlayerOwned:
            case ContractType.HarvestSpaceJunk_PlayerOwned:
                // Space junk buildup must reach 200 before either harvesting variant is allowed.
                if (Node.SpaceJunkBuildup < 200)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientSpaceJunk);
                break;

            // Brokering needs at least one planet the node can open a route with; every planet is
            // visited and the flag only records a match. The three trade-route cases after it use
            // the same scan with different tests: any existing route, any route without a tariff,
            // and any route with one.
            case ContractType.Skylaxian_BrokerTradeRoute:
                {
                    bool foundAnyPotentialTradeRoutes = false;
                    World.Instance.DoForPlanets((planetNode) =>
                    {
                        if (Node.GetCanEstablishTradeRouteWith(planetNode))
                            foundAnyPotentialTradeRoutes = true;
                    });
                    if (!foundAnyPotentialTradeRoutes)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPossibleTradeRoutes);
                }
                break;

            case ContractType.Skylaxian_BreakOffTradeRoute:
                {
                    bool foundAnyPotentialTradeRoutes = false;
                    World.Instance.DoForPlanets((planetNode) =>
                    {
                        if (Node.GetHasTradeRouteWith(planetNode))
                            foundAnyPotentialTradeRoutes = true;
                    });
                    if (!foundAnyPotentialTradeRoutes)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoExistingTradeRoutes);
                }
                break;

            case ContractType.Skylaxian_ImposeTariffAgainstPlanet:
                {
                    bool foundAnyPotentialTradeRoutes = false;
                    World.Instance.DoForPlanets((planetNode) =>
                    {
                        if (Node.GetHasTradeRouteWith(planetNode) && !Node.GetHasTariffAgainst(planetNode))
                            foundAnyPotentialTradeRoutes = true;
                    });
                    if (!foundAnyPotentialTradeRoutes)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoExistingUntariffedTradeRoutes);
                }
                break;

            case ContractType.Skylaxian_EliminateTariffAgainstPlanet:
                {
                    bool foundAnyPotentialTradeRoutes = false;
                    World.Instance.DoForPlanets((planetNode) =>
                    {
                        if (Node.GetHasTradeRouteWith(planetNode) && Node.GetHasTariffAgainst(planetNode))
                            foundAnyPotentialTradeRoutes = true;
                    });
                    if (!foundAnyPotentialTradeRoutes)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoExistingTariffedTradeRoutes);
                }
                break;

            // Creating a federation needs that none exists yet and that the owner passes the join
            // check. The invitation check for the partner runs only when Race1 is set, using the
            // creation kind.
            case ContractType.Skylaxian_CreateFederationWithOtherRace:
                if (World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationAlreadyExists);
                Node.Owner.State.GetCanJoinFederation(
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    IsDirectPlayerAction
                    );
                if (Race1 != RaceType.None)
                    Node.Owner.State.GetCanInviteIntoFederationOrCreateWith(
                        Race1.GetData().State,
                        WhyThisIsInvalidList,
                        InfluenceRequired,
                        FederationCheckKind.Creation,
                        false
                        );
                break;

            // Both partner races must be alive and hold attitude of at least 90 in each direction
            // with the owner. For example, Acutians at 95 toward the owner with the owner at 89
            // toward Acutians fails. Only when all six conditions hold are the partners' own join
            // checks run, with -10000 passed as the influence requirement.
            case ContractType.Burlust_CreateStrongFederation:
                if (World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationAlreadyExists);
                Node.Owner.State.GetCanJoinFederation(
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    IsDirectPlayerAction
                    );
                if (!RaceType.Acutian.GetData().State.GetIsStillAlive(true) ||
                    RaceType.Acutian.GetData().State.GetAttitude(Node.Owner.Type) < 90 ||
                    Node.Owner.State.GetAttitude(RaceType.Acutian) < 90 ||
                    !RaceType.Boarine.GetData().State.GetIsStillAlive(true) ||
                    RaceType.Boarine.GetData().State.GetAttitude(Node.Owner.Type) < 90 ||
                    Node.Owner.State.GetAttitude(RaceType.Boarine) < 90)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresBothAcutianAndBoarine);
                else
                {
                    if (RaceType.Acutian.GetData().State.GetIsStillAlive(true))
                        RaceType.Acutian.GetData().State.GetCanJoinFederation(WhyThisIsInvalidList, -10000, IsDirectPlayerAction);
                    if (RaceType.Boarine.GetData().State.GetIsStillAlive(true))
                        RaceType.Boarine.GetData().State.GetCanJoinFederation(WhyThisIsInvalidList, -10000, IsDirectPlayerAction);
                }
                break;

            // The Peltian case repeats the strong-federation pattern, with Andor and Skylaxian as
            // the required partners.
            case ContractType.Peltian_CreateFederationForSafety:
                if (World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationAlreadyExists);
                Node.Owner.State.GetCanJoinFederation(
                    WhyThisIsInvalidList,
                    InfluenceRequired,
                    IsDirectPlayerAction
                    );
                if (!RaceType.Andor.GetData().State.GetIsStillAlive(true) ||
                    RaceType.Andor.GetData().State.GetAttitude(Node.Owner.Type) < 90 ||
                    Node.Owner.State.GetAttitude(RaceType.Andor) < 90 ||
                    !RaceType.Skylaxian.GetData().State.GetIsStillAlive(true) ||
                    RaceType.Skylaxian.GetData().State.GetAttitude(Node.Owner.Type) < 90 ||
                    Node.Owner.State.GetAttitude(RaceType.Skylaxian) < 90)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RequiresBothAndorAndSkylaxian);
                else
                {
                    if (RaceType.Andor.GetData().State.GetIsStillAlive(true))
                        RaceType.Andor.GetData().State.GetCanJoinFederation(WhyThisIsInvalidList, -10000, IsDirectPlayerAction);
                    if (RaceType.Skylaxian.GetData().State.GetIsStillAlive(true))
                        RaceType.Skylaxian.GetData().State.GetCanJoinFederation(WhyThisIsInvalidList, -10000, IsDirectPlayerAction);
                }
                break;

            // This case needs some building still buildable, shown by GetRandomBuildableBuilding
            // returning anything but None. It also needs no extra construction project with months
            // remaining.
            case ContractType.Skylaxian_InvestInInfrastructure:
                if (Node.GetRandomBuildableBuilding(true, false) == NodeBuildingType.None)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoBuildingsLeftToBuild);
                if (Node.ExtraConstructionProjectMonthsRemaining > 0)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_SpecialBuildingProjectAlreadyUnderway);
                break;

            // Someone must be willing to listen: a living race that is neither the owner nor
            // Race1, with an attitude toward the owner of zero or higher.
            case ContractType.Skylaxian_DenounceRace:
            case ContractType.Skylaxian_LaudRace:
                {
                    bool foundOne = false;
                    for (int i = 0; i < World.Instance.Races.Count; i++)
                    {
                        RaceState TestRace = World.Instance.Races[i];

                        if (!TestRace.GetIsStillAlive(true) || TestRace.TypeData.Type == Node.Owner.Type || TestRace.TypeData.Type == Race1)
                            continue;
                        if (TestRace.GetAttitude(Node.Owner.Type) < 0)
                            continue;

                        foundOne = true;
                        break;
                    }
                    if (!foundOne)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoOneWillingToListen);
                    break;
                }

            // Player-owned nodes never qualify, because the resource loop is skipped and the flag
            // stays false. Otherwise some raw resource must be stored at 800 or more.
            case ContractType.RaidTraderConvoy:
                {
                    bool foundOne = false;
                    if(!Node.GetIsPlayerOwned(true))
                    {
                        for (PlanetRawResourceType TestType = PlanetRawResourceType.Cesium; TestType < PlanetRawResourceType.Length; TestType++)
                        {
                            if (Node.GetStoredResourceAmount(TestType) < 800)
                                continue; // Not enough to be worth stealing

                            foundOne = true;
                            break;
                        }
                    }
                    if (!foundOne)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoRawResourcesToSteal);
                    break;
                }


            // Evucks sell blackmail only while their attitude toward Burlusts is below zero and
            // they do not share an alliance with them. Two races that are both at
            // AllianceType.None are not counted as sharing one.
            case ContractType.Evuck_BuyBlackmailAgainstBurlusts:
                {
                    if(Node.Owner.State.GetAttitude(RaceType.Burlust) >= 0)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_EvucksDontHateBurlustsEnoughToSellBlackmail);
                    if (Node.Owner.State.CurrentAlliance != AllianceType.None && Node.Owner.State.CurrentAlliance == RaceType.Burlust.GetData().State.CurrentAlliance)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_EvucksInAllianceWithBurlustsAndCannotSellBlackmail);
                }
                break;

            case ContractType.Burlust_BuyGossip:
            case ContractType.Burlust_HireBurlustSpies:
                if (Node.Owner.State.CurrentAlliance == AllianceType.Federation)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotBuyGossipFromBurlustsInFederation);
                break;

            // A tech qualifies only if the owner has researched it and the owner state reports
            // that the player can steal it. The scan stops at the first such tech.
            case ContractType.RaidPlanetForTechnology:
                {
                    bool foundOne = false;
                    for (TechType TestType = TechType.SolettaArray; TestType < TechType.Length; TestType++)
                    {
                        if (!Node.Owner.State.ResearchedTechs[TestType])
                            continue;
                        if (Node.Owner.State.GetCanPlayerSteal(TestType))
                        {
                            foundOne = true;
                            break;
                        }
                    }
                    if(!foundOne)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoTechToSteal);
                    break;
                }

            // This mirrors the raid: the player must own the tech, and the owner state must report
            // that the player can gift it.
            case ContractType.GiftTechnology:
                {
                    bool foundOne = false;
                    for (TechType TestType = TechType.SolettaArray; TestType < TechType.Length; TestType++)
                    {
                        if (!World.Instance.PlayerTechs[TestType])
                            continue;
                        if (Node.Owner.State.GetCanPlayerGift(TestType))
                        {
                            foundOne = true;
                            break;
                        }
                    }
                    if (!foundOne)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_YouHaveNoTechToGift);
                    break;
                }

            case ContractType.AssassinateHiveQueen:
                if (Node.HiveQueen == null)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoHiveQueenToAssassinate);
                break;
            case ContractType.AssassinateBoarineRegent:
                if(Node.BoarineRegent == null)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoBoarineRegentToAssassinate);
                break;

            case ContractType.Thoraxian_PrioritizeProductionOfWorkers:
                if (Node.BirthRateDoubledForXMonths > 0)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_BirthRateAlreadyIncreased);
                break;

            case ContractType.Thoraxian_RecallRaidShips:
                if (Node.Owner.State.SuppressRaidBehaviorForXMonths > 0)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaidBehaviorAlreadySuppressed);
                {
                    // The if above has a single statement, so this braced block runs whether or
                    // not raiding is already suppressed, and both codes can be added. Every armada
                    // of the owner is visited, and any one on Raiding priority clears the second
                    // code. The break inside the block ends this switch section.
                    bool foundRaider = false;
                    Node.Owner.State.DoForArmadas((armada)=>
                    {
                        if (armada.CurrentPriority != ShipPriorityType.Raiding)
                            return;
                        foundRaider = true;
                    });

                    if (!foundRaider)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoRaidingShips);
                    break;
                }

            case ContractType.BoostOutpostAndBuildingConstruction:
                if(Node.NormalConstructionProjectType == NodeBuildingType.None && Node.ExtraConstructionProjectType == NodeBuildingType.None)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoOngoingGeneralConstructionProject);
                break;

            case ContractType.SubvertRelationsBetweenRaces:
                if (Node.BoarineRegent != null && Node.BoarineRegent.BoarinePriority == BoarineRegentPriority.SolarUnity)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_BoarinesWillNotSubvertRelationsWhenSolarUnity);
                {
                    // As in the recall case, this block runs unconditionally after the
                    // single-statement if. At least two races must be eligible; a single eligible
                    // race fails.
                    int eligibleFound = 0;
                    World.Instance.DoForRacesMeeting(null, (race) =>
                    {
                        if (race.GetIsEligibleForBoarineSubvertRelations())
                            eligibleFound++;
                    });
                    if (eligibleFound < 2)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NotEnoughRacesEligibleForSubversion);
                }
                break;

            case ContractType.EncourageRelationsBetweenRaces:
                if (Node.BoarineRegent != null && Node.BoarineRegent.BoarinePriority == BoarineRegentPriority.Defense)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_BoarinesWillNotEncourageRelationsWhenDefensive);
                {
                    // This has the same layout as the subversion case, with the regent's Defense
                    // priority as the blocking state.
                    int eligibleFound = 0;
                    World.Instance.DoForRacesMeeting(null, (race) =>
                    {
                        if (race.GetIsEligibleForBoarineEncourageRelations())
                            eligibleFound++;
                    });
                    if (eligibleFound < 2)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NotEnoughRacesEligibleForEncouragement);
                }
                break;

            case ContractType.Acutian_PacifyAFADemonstrators:
                if (Node.Owner.State.CurrentAlliance != AllianceType.Federation)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NotInFederation);
                break;

            case ContractType.HelpAcutianWarEffort:
                if (Helper_GetValidTargetForHelpAcutianWarEffort() == null)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoValidTargetsToAttackToHelpAcutianWarEffort);
                break;

            case ContractType.PacifyPirateBase:
                if (!Node.Owner.State.GetCanDoPacifyPirateBase())
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CannotPacifyPirates);
                break;

            case ContractType.Andor_DestroyAPirateBase:
                if (!(World.Instance.PirateBases.Count > 0))
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoPirateBasesLeft);
                if (Node.Owner.State.GetTotalBaseArmadaPower() < 30)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceHasToLittleArmadaPowerToBeWillingToAttackPirateBase);
                break;

            case ContractType.Burlust_PutInAWordWithYourBossFirstNonPrime:
            case ContractType.Burlust_PutInAWordWithYourBossSecondNonPrime:
                // With no warlords, or none for this Category, only the presence code is added.
                // Otherwise the category's warlord is fetched again for the leverage test, which
                // fails at zero or below.
                if(Node.BurlustWarlords.Count <= 0 || Node.GetWarlordForCategory(Category) == null)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_NoBurlustWarlordsPresent);
                else if (Node.GetWarlordForCategory(Category).Leverage <= 0)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_InsufficientLeverage);
                break;

            case ContractType.PacifyDistantAFADemonstrators:
                if(!World.Instance.HasFederationFormed)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_FederationDoesNotExist);
                break;

            case ContractType.AssistWithArmadaConstruction:
                if(!Node.Owner.State.GetMayBuildMoreArmadas())
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceIsAtArmadaCap);
                break;
        }

        // This pass removes repeated codes while keeping each code at its first position.
        // RemoveAt(B--) steps the index back, so the element that shifts into slot B is also
        // tested. For [X, Y, X, X], removing index 2 moves the last X into index 2, which is then
        // removed too, leaving [X, Y]. The pass is quadratic in the list length.
        for (int A = 0; A < WhyThisIsInvalidList.Count; A++)
        {
            for (int B = A + 1; B < WhyThisIsInvalidList.Count; B++)
                if (WhyThisIsInvalidList[A] == WhyThisIsInvalidList[B])
                    WhyThisIsInvalidList.RemoveAt(B--);
        }

        // An empty list means every check passed; a non-empty list holds each failing code once.
        return WhyThisIsInvalidList;
    }
}
