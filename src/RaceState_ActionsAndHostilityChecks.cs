/*
 * Handles a race's strategic choices: how urgently to build each outpost kind, which techs can be
 * stolen in either direction, how new actions get targets and start, and whether hostility toward
 * another race is currently forbidden. Outpost priority is built from three counts: the race's
 * current outposts, a desired number, and a cap derived from the desired number. New actions enter
 * through TryToAddNewAction, which picks a target and hands off to StartNewAction; that method
 * enforces slot limits and fires the war and action notifications. GetMustBeFriendlyTowards
 * collects reasons against hostility, and target selection uses it as a filter. The two tech
 * queries share one reusable list, and GetMustBeFriendlyTowards hands out another, so each result
 * holds only until the next call that fills the same list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class RaceState
{
    /// <summary>
    /// Returns 0 when the race already owns as many outposts of this type as
    /// GetMaxNumberOfOutpostType allows, and otherwise a positive weight. Unsupported outpost types
    /// throw.
    /// </summary>
    public int GetPriorityOfBuildingOutpostType(MetaMapNodeType OutpostType)
    {
        // Counts come first because the cap check must run before any type-specific scoring.
        int currentNumberOfOutpostType = GetCurrentNumberOfOutpostType(OutpostType);
        int maxNumberOfOutpostType = GetMaxNumberOfOutpostType(OutpostType);
        if (currentNumberOfOutpostType >= maxNumberOfOutpostType)
            return 0;
        int desiredNumberOfOutpostType = GetDesiredNumberOfOutpostType(OutpostType);
        // Below the desired count, the priority is the shortfall times a per-type multiplier from
        // the race data; at or above it, the priority is 1. Example for science outposts: desired
        // 3, current 1, multiplier 5 gives (3-1)*5 = 10.
        switch (OutpostType)
        {
            case MetaMapNodeType.MilitaryOutpost:
                // A "struggling" planet is a major dockable node owned by this race whose economic
                // compatibility value is below 1.0. GetDesiredNumberOfOutpostType uses the same
                // predicate.
                int strugglingPlanetCount = World.Instance.GetCountOfNodesThatMeet(Node => Node.Owner == TypeData && Node.TypeData.IsMajorDockableNode && GetCompatibilityForEventWeightingOnly(RCIBarType.Economic, Node, RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue) < 1.0);
                int priority = 1;
                // While there are fewer military outposts than struggling planets, priority jumps
                // to 100. The deficit score below only replaces it if it is larger. Example: 1
                // outpost, 2 struggling planets, desired 3, multiplier 40 gives max(100, 2*40) =
                // 100.
                if (currentNumberOfOutpostType < strugglingPlanetCount)
                    priority = 100;
                if (currentNumberOfOutpostType < desiredNumberOfOutpostType)
                {
                    int deficitPriority = (desiredNumberOfOutpostType - currentNumberOfOutpostType) * TypeData.DesiredMilitaryOutpostsMultiplier;
                    if (deficitPriority > priority)
                        priority = deficitPriority;
                }
                return priority;
            case MetaMapNodeType.ScienceOutpost:
                return currentNumberOfOutpostType < desiredNumberOfOutpostType ? (desiredNumberOfOutpostType - currentNumberOfOutpostType) * TypeData.DesiredScienceOutpostsMultiplier : 1;
            case MetaMapNodeType.ManufacturingOutpost:
                return currentNumberOfOutpostType < desiredNumberOfOutpostType ? (desiredNumberOfOutpostType - currentNumberOfOutpostType) * TypeData.DesiredManufacturingOutpostsMultiplier : 1;
            default:
                throw new Exception("No GetPriorityOfBuildingOutpostType defined for " + OutpostType);
        }
    }

    public int GetCurrentNumberOfOutpostType(MetaMapNodeType OutpostType)
    {
        // Scans every world node, so the cost grows with map size. Nodes owned by other races
        // never count.
        return World.Instance.GetCountOfNodesThatMeet(Node => Node.Owner == TypeData && Node.TypeData.Type == OutpostType);
    }

    /// <summary>
    /// For military outposts, the desired number grows with each struggling planet, added on top of
    /// the base number from the race data. The other two types use the race data alone.
    /// </summary>
    public int GetDesiredNumberOfOutpostType(MetaMapNodeType OutpostType)
    {
        int desired = 0;
        switch (OutpostType)
        {
            case MetaMapNodeType.MilitaryOutpost:
                desired = World.Instance.GetCountOfNodesThatMeet(Node => Node.Owner == TypeData && Node.TypeData.IsMajorDockableNode && GetCompatibilityForEventWeightingOnly(RCIBarType.Economic, Node, RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue) < 1.0) + TypeData.DesiredMilitaryOutposts;
                break;
            case MetaMapNodeType.ScienceOutpost:
                desired = TypeData.DesiredScienceOutposts;
                break;
            case MetaMapNodeType.ManufacturingOutpost:
                desired = TypeData.DesiredManufacturingOutposts;
                break;
            default:
                throw new Exception("No GetPriorityOfBuildingOutpostType defined for " + OutpostType);
        }
        return desired;
    }

    /// <summary>
    /// The cap is twice the desired count, clamped to the range 1..3, then raised back to the
    /// desired count if that is larger. Examples: desired 0 gives 1; desired 2 gives 4, clamped to
    /// 3; desired 5 gives 10, clamped to 3, then raised to 5.
    /// </summary>
    public int GetMaxNumberOfOutpostType(MetaMapNodeType OutpostType)
    {
        int desiredNumberOfOutpostType = GetDesiredNumberOfOutpostType(OutpostType);
        int max = desiredNumberOfOutpostType + desiredNumberOfOutpostType;
        if (max > 3)
            max = 3;
        if (max < 1)
            max = 1;
        if (max < desiredNumberOfOutpostType)
            max = desiredNumberOfOutpostType;
        return max;
    }

    /// <summary>
    /// Lists techs the other race has researched that this race lacks and could research on its
    /// own. The returned list is reused by both tech queries here, so copy it before calling either
    /// one again.
    /// </summary>
    public List<TechType> GetTechsICouldStealFrom(RaceState race)
    {
        tempStatic_GetTechsICouldStealFrom.Clear();
        // The tech loop starts at SolettaArray and stops before TechType.Length, so values outside
        // that range are never offered.
        for (TechType tech = TechType.SolettaArray; tech < TechType.Length; ++tech)
        {
            // Each check skips the tech on its first failure. The cheap ownership lookups run
            // before the two data checks.
            if (!race.ResearchedTechs[tech])
                continue;
            if (ResearchedTechs[tech])
                continue;
            if (!tech.GetData().GetMayEverBeResearchedBy(this, true))
                continue;
            // Any invalidating reason at all excludes the tech, whatever the reason is.
            if (tech.GetData().CheckForInvalidatingReasonsForDirectResearchBy(this, true, TechResearchKind.RaceAlone, true).Count > 0)
                continue;
            tempStatic_GetTechsICouldStealFrom.Add(tech);
        }
        return tempStatic_GetTechsICouldStealFrom;
    }

    /// <summary>
    /// The mirror query from the player's side. It checks World.PlayerTechs and the player's
    /// prerequisites, not this race's research rules. It clears and refills the same shared list as
    /// GetTechsICouldStealFrom.
    /// </summary>
    public List<TechType> GetTechsPlayerCouldStealFromMe()
    {
        tempStatic_GetTechsICouldStealFrom.Clear();
        for (TechType tech = TechType.SolettaArray; tech < TechType.Length; ++tech)
        {
            if (!ResearchedTechs[tech])
                continue;
            if (World.Instance.PlayerTechs[tech])
                continue;
            if (!tech.GetData().GetDoesPlayerHavePrerequisites())
                continue;
            // Race-special techs are never offered to the player here, even when every other
            // condition holds.
            if (tech.GetData().ResearchCategory == TechResearchCategory.RaceSpecials)
                continue;
            tempStatic_GetTechsICouldStealFrom.Add(tech);
        }
        return tempStatic_GetTechsICouldStealFrom;
    }

    public void PassiveLogAction(RaceAction Action)
    {
        // Empty extra texts keep the notification to the action's own title and description.
        PassiveLogAction(Action, "", "");
    }

    public void PassiveLogAction(RaceAction Action, string ExtraTitleText, string ExtraDescriptionText)
    {
        // A race that is no longer alive logs nothing, so its notifications stop.
        if (!GetIsStillAlive(false))
            return;
        NotificationTypeData.Hook_RaceActionPassiveLogged(Action, TypeData.Type, ExtraTitleText, ExtraDescriptionText);
    }

    public void PassiveLogAction(RaceActionType ActionType)
    {
        PassiveLogAction(ActionType, "", "");
    }

    public void PassiveLogAction(RaceActionType ActionType, string ExtraTitleText, string ExtraDescriptionText)
    {
        if (!GetIsStillAlive(false))
            return;
        // The action is built only to describe the log entry. It is not added to any action list.
        RaceAction action = RaceAction.Create(this, ActionType);
        NotificationTypeData.Hook_RaceActionPassiveLogged(action, TypeData.Type, ExtraTitleText, ExtraDescriptionText);
    }

    /// <summary>
    /// Registers an action in its slot and runs its start logic. The call returns silently, with no
    /// notification, when the race is not alive, is betrayal-controlled, or the slot is full.
    /// </summary>
    public void StartNewAction(RaceAction Action, BleatType OverrideBleatType)
    {
        if (!GetIsStillAlive(true))
            return;
        if (IsBetrayalControlledRace)
            return;
        // Must be computed before the action is added to a list. Afterwards GetIsAttacking would
        // already see this action, and no attack would ever count as a new war. A war is new only
        // if neither side is already attacking the other.
        bool isNewWar = Action.TypeData.IsAttackAction && !IsObscuraInvadedRace && !GetIsAttacking(Action.TargetNode.Owner.State) && !Action.TargetNode.Owner.State.GetIsAttacking(this);
        switch (Action.TypeData.Slot)
        {
            case RaceActionSlot.Military:
                // Military and civic slots hold at most two actions each. Civic actions are
                // refused outright for an Obscura-invaded race. The special slot has no limit.
                if (CurrentMilitaryActions.Count >= 2)
                    return;
                CurrentMilitaryActions.Add(Action);
                break;
            case RaceActionSlot.Civic:
                if (CurrentCivicActions.Count >= 2 || IsObscuraInvadedRace)
                    return;
                CurrentCivicActions.Add(Action);
                break;
            case RaceActionSlot.Special:
                CurrentSpecialActions.Add(Action);
                break;
        }
        // The declaration hook fires before the action's own start logic and its started
        // notification, so the war announcement comes first.
        if (isNewWar)
        {
            Debug.Log("someone declared war on someone else");
            NotificationTypeData.Hook_DeclarationOfWar(TypeData.Type, Action.TargetNode.Owner.Type, Action.TargetNode);
        }
        Action.DoActionStartLogic(OverrideBleatType);
        NotificationTypeData.Hook_RaceActionStarted(Action, TypeData.Type);
        // Both recalculations run after the action is in its list so that they take it into
        // account.
        RecalculateHullAndShieldMultipliers(false);
        RecalculatePreCyclePerCycleStuff();
    }

    /// <summary>
    /// Chooses a target according to the action type, then starts the action. When no valid target
    /// exists, shouldStart becomes false and nothing happens. Types not listed in the switch start
    /// with whatever target they already carry.
    /// </summary>
    public void TryToAddNewAction(RaceAction newAction, RaceType TargetRaceIfAny)
    {
        if (!GetIsStillAlive(true))
            return;
        bool shouldStart = true;
        if (newAction.TypeData.NeedsTargetEnemyPlanet)
        {
            List<MetaMapNode> processedTargets = new List<MetaMapNode>();
            for (int index = 0; index < World.Instance.AllPlanets.Count; ++index)
            {
                MetaMapNode planet = World.Instance.AllPlanets[index];
                // The friendliness filter also drops this race's own planets and ownerless ones,
                // because GetMustBeFriendlyTowards always returns true for the same race or for
                // RaceType.None.
                if (planet.TypeData.IsMajorDockableNode && (TargetRaceIfAny == RaceType.None || planet.Owner.Type == TargetRaceIfAny) && !GetMustBeFriendlyTowards(planet.Owner.Type))
                    processedTargets.Add(planet);
            }
            if (processedTargets.Count > 0)
            {
                // Shuffling first randomizes the order going into Sort, so planets of equal
                // strength are not always chosen in the same order. After the ascending sort,
                // index 0 is the weakest candidate.
                Configuration.Randomize(processedTargets, Configuration.PermanentRandom);
                processedTargets.Sort((left, right) => left.GetTotalStrengthForAutoresolve().CompareTo(right.GetTotalStrengthForAutoresolve()));
                newAction.TargetNode = processedTargets[0];
                newAction.RelatedRaceType = newAction.TargetNode.Owner.Type;
            }
            else
                shouldStart = false;
        }
        else
        {
            switch (newAction.TypeData.Type)
            {
                case RaceActionType.Andor_SendInAssistance:
                    List<MetaMapNode> eligiblePlanets = new List<MetaMapNode>();
                    // Only military outposts whose owner shares this race's alliance are eligible,
                    // and the target is picked uniformly from them.
                    World.Instance.DoForPlanets(Node =>
                    {
                        if (Node.Owner.State.CurrentAlliance != CurrentAlliance || Node.TypeData.Type != MetaMapNodeType.MilitaryOutpost)
                            return;
                        eligiblePlanets.Add(Node);
                    });
                    // With no allied military outpost there is no target node, which the action's
                    // validity check and monthly logic work on: the action is abandoned.
                    if (eligiblePlanets.Count > 0)
                    {
                        newAction.TargetNode = eligiblePlanets[Configuration.PermanentRandom.Next(0, eligiblePlanets.Count)];
                        newAction.RelatedRaceType = newAction.TargetNode.Owner.Type;
                    }
                    else
                        shouldStart = false;
                    break;
                case RaceActionType.Andor_SpreadFederationPropaganda:
                    List<RaceType> eligibleRaces = new List<RaceType>();
                    // Races are added once per qualifying planet, so a race that owns more planets
                    // is proportionally more likely to be picked. If no race qualifies, the action
                    // still starts with RelatedRaceType left unchanged.
                    World.Instance.DoForPlanets(Node =>
                    {
                        RaceTypeData data = Node.Owner.Type.GetData();
                        if (data.IsMajorNeutralRace || data.State.CurrentAlliance == CurrentAlliance || data.State.IsNotSpacefaring || data.State.IsObscuraInvadedRace)
                            return;
                        eligibleRaces.Add(Node.Owner.Type);
                    });
                    if (eligibleRaces.Count > 0)
                    {
                        newAction.RelatedRaceType = eligibleRaces[Configuration.PermanentRandom.Next(0, eligibleRaces.Count)];
                        break;
                    }
                    break;
                case RaceActionType.Andor_PacifyPirateBase:
                    MetaMapNode fleetToSend = null;
                    // Takes the first assault fleet that DoForAttackFleets reports. The
                    // fleetToSend check stops later fleets from replacing it.
                    DoForAttackFleets(delegate (MetaMapNode _fleet)
                    {
                        if (!_fleet.TypeData.IsAssaultFleet || fleetToSend != null)
                            return;
                        fleetToSend = _fleet;
                    });
                    if (fleetToSend != null)
                    {
                        List<MetaMapNode> eligibleTargets = new List<MetaMapNode>();
                        // Any PotentialOutpostLocation node anywhere on the map can be chosen. The
                        // action starts whether or not a fleet or a destination was found.
                        World.Instance.DoForNodesMeeting(null, node =>
                        {
                            if (node.TypeData.Type != MetaMapNodeType.PotentialOutpostLocation)
                                return;
                            eligibleTargets.Add(node);
                        });
                        if (eligibleTargets.Count > 0)
                        {
                            fleetToSend.SetDestination(eligibleTargets[Configuration.PermanentRandom.Next(0, eligibleTargets.Count)]);
                            break;
                        }
                        break;
                    }
                    break;
                case RaceActionType.RaisingRCI_Environment:
                case RaceActionType.RaisingRCI_Economic:
                case RaceActionType.RaisingRCI_Medical:
                case RaceActionType.RaisingRCI_PublicOrder:
                    // Maps each RCI-raising action onto the bar it targets. Any other type leaves
                    // the bar at RCIBarType.None.
                    RCIBarType barType = RCIBarType.None;
                    switch (newAction.TypeData.Type)
                    {
                        case RaceActionType.RaisingRCI_Economic:
                            barType = RCIBarType.Economic;
                            break;
                        case RaceActionType.RaisingRCI_Environment:
                            barType = RCIBarType.Environmental;
                            break;
                        case RaceActionType.RaisingRCI_Medical:
                            barType = RCIBarType.Medical;
                            break;
                        case RaceActionType.RaisingRCI_PublicOrder:
                            barType = RCIBarType.PublicOrder;
                            break;
                    }
                    List<MetaMapNode> problemPlanets = new List<MetaMapNode>();
                    World.Instance.DoForPlanets(Node =>
                    {
                        // Eligible planets are major dockable nodes in this race's alliance, not
                        // Obscura-invaded, whose bar value is below 1.0.
                        if (!Node.TypeData.IsMajorDockableNode || Node.Owner.State.CurrentAlliance != CurrentAlliance || Node.Owner.State.IsObscuraInvadedRace || Node.GetCurrentValueForRCIBar(false, barType) >= 1.0)
                            return;
                        // Each eligible planet gets 100 entries, plus one extra when its owner is
                        // on Easy difficulty. Example: one Easy planet and one normal planet are
                        // picked with chances 101/201 and 100/201.
                        if (Node.Owner.Type.GetData().DifficultyLevel == StrategicDifficultyType.Easy)
                            problemPlanets.Add(Node);
                        for (int index = 0; index < 100; ++index)
                            problemPlanets.Add(Node);
                    });
                    if (problemPlanets.Count > 0)
                    {
                        newAction.TargetNode = problemPlanets[Configuration.PermanentRandom.Next(0, problemPlanets.Count)];
                        break;
                    }
                    shouldStart = false;
                    break;
            }
        }
        if (!shouldStart)
            return;
        StartNewAction(newAction, BleatType.None);
        // Runs right after StartNewAction returns, including when StartNewAction returned early
        // because of a full slot or betrayal control.
        newAction.DoActionJustChosenLogic();
    }

    public bool GetMustBeFriendlyTowardsAll()
    {
        List<AbilityUseResultType> WhyMustBeFriendlyList = null;
        // A null list tells the overload below to skip recording reasons.
        return GetMustBeFriendlyTowardsAll(ref WhyMustBeFriendlyList);
    }

    /// <summary>
    /// Only Obscura-invaded races can be forced into friendliness toward everyone. For every other
    /// race this returns false. The method can also change world Obscura state as a side effect.
    /// </summary>
    public bool GetMustBeFriendlyTowardsAll(ref List<AbilityUseResultType> WhyMustBeFriendlyList)
    {
        if (IsObscuraInvadedRace)
        {
            // For the first 20 solar months, the Obscura are always treated as gathering.
            if (World.Instance.SolarMonths / 20.0 < 1.0)
            {
                if (WhyMustBeFriendlyList != null)
                    WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_ObscuraAreGathering);
                return true;
            }
            int ownedPlanetsCount = GetNumberOfOwnedPlanets(true);
            // Raises the world's planet cap one step at a time until it reaches the owned count.
            // Each step adds a random increment to the shared multiplier: 2-4 while the cap is
            // below 3, 3-7 while it is below 5, and 1-4 after that. These increases persist in
            // World.
            while (ownedPlanetsCount > World.Instance.ObscuraMaxPlanetsHeld)
            {
                if (World.Instance.ObscuraMaxPlanetsHeld < 3)
                    World.Instance.ObscuraMultiplier += Configuration.PermanentRandom.NextFloat(2f, 4f);
                else if (World.Instance.ObscuraMaxPlanetsHeld < 5)
                    World.Instance.ObscuraMultiplier += Configuration.PermanentRandom.NextFloat(3f, 7f);
                else
                    World.Instance.ObscuraMultiplier += Configuration.PermanentRandom.NextFloat(1f, 4f);
                ++World.Instance.ObscuraMaxPlanetsHeld;
            }
            float obscuraMultiplier = World.Instance.ObscuraMultiplier;
            // Scales the multiplier by the share of the cap currently held. Example: cap 4,
            // multiplier 6, 2 planets gives 3. At month 40 the threshold is 40/20 = 2, and 3 > 2,
            // so the result is true.
            if (ownedPlanetsCount > 0 && ownedPlanetsCount < World.Instance.ObscuraMaxPlanetsHeld)
                obscuraMultiplier *= ownedPlanetsCount / (float)World.Instance.ObscuraMaxPlanetsHeld;
            // Holding one planet or none never forces friendliness at this stage, however large
            // the multiplier.
            if (ownedPlanetsCount > 1 && obscuraMultiplier > World.Instance.SolarMonths / 20.0)
            {
                if (WhyMustBeFriendlyList != null)
                    WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_ObscuraAreGathering);
                return true;
            }
        }
        return false;
    }

    public bool GetMustBeFriendlyTowards(RaceType RaceType)
    {
        List<AbilityUseResultType> WhyMustBeFriendlyList;
        return GetMustBeFriendlyTowards(RaceType, out WhyMustBeFriendlyList);
    }

    /// <summary>
    /// Returns true when at least one reason forbids hostility toward RaceType. The out list is a
    /// shared field cleared at the start of each call, so its contents last only until the next
    /// call.
    /// </summary>
    public bool GetMustBeFriendlyTowards(RaceType RaceType, out List<AbilityUseResultType> WhyMustBeFriendlyList)
    {
        tempStatic_GetMustBeFriendlyTowards.Clear();
        WhyMustBeFriendlyList = tempStatic_GetMustBeFriendlyTowards;
        GetMustBeFriendlyTowardsAll(ref WhyMustBeFriendlyList);
        // Once the Obscura have finished gathering, an Obscura-invaded race and its opponents may
        // always fight, and every later rule is skipped.
        if (WhyMustBeFriendlyList.Count <= 0 && (IsObscuraInvadedRace || RaceType.GetData().State.IsObscuraInvadedRace) && TypeData.Type != RaceType)
            return false;
        if (RaceType == global::RaceType.None)
            WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_TargetIsNone);
        if (TypeData.Type == RaceType)
            WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_TargetIsSameRace);
        // Betrayal-controlled or Obscura-invaded races on either side may fight unless a reason
        // has already been recorded above, such as the target being None or the same race.
        if ((IsBetrayalControlledRace || RaceType.GetData().State.IsBetrayalControlledRace) && WhyMustBeFriendlyList.Count <= 0 || (IsObscuraInvadedRace || RaceType.GetData().State.IsObscuraInvadedRace) && WhyMustBeFriendlyList.Count <= 0)
            return false;
        if (RaceType.GetData().State.IsNotSpacefaring)
            WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_TargetIsNotSpacefaring);
        if (IsNotSpacefaring)
            WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_IAmNotSpacefaring);
        // The spacefaring grace periods, the truce, and mutual goodwill apply only while the race
        // has no Burlust turmoil months left.
        if (RemainingMonthsOfBurlustTurmoil <= 0)
        {
            if (World.Instance.SolarMonths - MonthBecameSpacefaring < World.Instance.DifficultyStrategic.MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar)
                WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar_Me);
            if (World.Instance.SolarMonths - RaceType.GetData().State.MonthBecameSpacefaring < World.Instance.DifficultyStrategic.MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar)
                WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar_Target);
            // A truce start month of 0 or less means no truce. A recorded truce forbids hostility
            // for 60 months after it starts.
            if (MonthTruceStartedTowardsRace[RaceType] > 0.0 && World.Instance.SolarMonths - MonthTruceStartedTowardsRace[RaceType] < 60.0)
                WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_ForcedTruce);
            // Both attitudes must reach 60. Goodwill on one side only does not block hostility.
            if (GetAttitude(RaceType) >= 60.0 && RaceType.GetData().State.GetAttitude(TypeData.Type) >= 60.0)
                WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_MutualAttitudeTooHigh);
        }
        // Alliance members are kept apart only if the alliance data forbids it, and this rule is
        // lifted once everyone has gone stark raving mad.
        if (CurrentAlliance != AllianceType.None && CurrentAlliance == RaceType.GetData().State.CurrentAlliance && CurrentAlliance.GetData().ForbidHostilitiesBetweenMembers && !World.Instance.GetHasEveryoneGoneStarkRavingMad())
            WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_InSameAlliance);
        if (World.Instance.HasFederationFormed && CurrentAlliance != AllianceType.Federation && RaceType.GetData().State.CurrentAlliance != AllianceType.Federation && !TypeData.IsWarlikeRace && !RaceType.GetData().IsWarlikeRace)
        {
            int nonFederationPlanets = 0;
            World.Instance.DoForPlanets(P =>
            {
                // Counts major dockable planets that are not destroyed and not held by the
                // Federation. With 4 or fewer such planets left, two non-warlike races outside the
                // Federation may not fight each other.
                if (!P.TypeData.IsMajorDockableNode || P.TypeData.IsDestroyedPlanet || P.Owner.State.CurrentAlliance == AllianceType.Federation)
                    return;
                ++nonFederationPlanets;
            });
            if (nonFederationPlanets <= 4)
                WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_FederationControlsAtLeastHalfOfSolarSystem);
        }
        bool fearEmpireExists = false;
        for (int index = 0; index < World.Instance.Races.Count; ++index)
        {
            if (World.Instance.Races[index].CurrentAlliance == AllianceType.FearEmpire)
            {
                fearEmpireExists = true;
                break;
            }
        }
        // While any race belongs to the Fear Empire, two non-warlike races that both stay outside
        // the Federation and the Fear Empire may not fight each other.
        if (fearEmpireExists && CurrentAlliance != AllianceType.Federation && RaceType.GetData().State.CurrentAlliance != AllianceType.Federation && CurrentAlliance != AllianceType.FearEmpire && RaceType.GetData().State.CurrentAlliance != AllianceType.FearEmpire && (!TypeData.IsWarlikeRace && !RaceType.GetData().IsWarlikeRace))
            WhyMustBeFriendlyList.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_FearEmpireExists);
        return WhyMustBeFriendlyList.Count > 0;
    }

    public bool GetIsUnderAttackFromFarSuperiorFoe()
    {
        // The totals are accumulated across attackers in list order, and the test runs again after
        // each attacker is added. A single weak attacker can therefore pass once combined with
        // those checked before it.
        int myArmadas = GetTotalArmadas();
        int myPower = GetTotalEffectiveArmadaPower();
        int attackerArmadas = 0;
        int attackerPower = 0;
        bool foundFarSuperiorFoe = false;
        for (int index = 0; index < World.Instance.Races.Count; ++index)
        {
            RaceState race = World.Instance.Races[index];
            if (race != this && race.GetIsAttacking(this))
            {
                attackerArmadas += race.GetTotalArmadas();
                attackerPower += race.GetTotalEffectiveArmadaPower();
                // Passes if this race has at most 5 armadas against a combined 40 or more; if
                // there are 40 or more attackers' armadas and either none of its own or at least 8
                // times as many (integer division, e.g. 320/40 = 8); or if its power is below 20
                // times the attackers' power (e.g. 100 < 10*20). The division runs only after the
                // 40-armada check, so it never divides by zero.
                if (myArmadas <= 5 && attackerArmadas >= 40 || attackerArmadas >= 40 && (myArmadas <= 0 || myArmadas / attackerArmadas >= 8) || myPower < attackerPower * 20)
                {
                    foundFarSuperiorFoe = true;
                    break;
                }
            }
        }
        return foundFarSuperiorFoe;
    }

    public bool GetIsUnderAttack()
    {
        for (int index = 0; index < World.Instance.Races.Count; ++index)
        {
            RaceState race = World.Instance.Races[index];
            // An attack means at least one of the other race's current actions targets a node this
            // race owns.
            if (race != this && race.GetIsAttacking(this))
                return true;
        }
        return false;
    }

    public bool GetIsAnyAllyUnderAttack()
    {
        for (int index = 0; index < World.Instance.Races.Count; ++index)
        {
            RaceState race = World.Instance.Races[index];
            // Races with no alliance never count as allies of each other.
            if (race != this && race.CurrentAlliance != AllianceType.None && race.CurrentAlliance == CurrentAlliance && race.GetIsUnderAttack())
                return true;
        }
        return false;
    }

    /// <summary>
    /// True if any attack action in any of this race's three slots has a target node owned by
    /// Other. Attack actions without a target node are ignored.
    /// </summary>
    public bool GetIsAttacking(RaceState Other)
    {
        for (int index = 0; index < CurrentCivicActions.Count; ++index)
        {
            RaceAction currentCivicAction = CurrentCivicActions[index];
            if (currentCivicAction.TypeData.IsAttackAction && currentCivicAction.TargetNode != null && currentCivicAction.TargetNode.Owner == Other.TypeData)
                return true;
        }
        for (int index = 0; index < CurrentMilitaryActions.Count; ++index)
        {
            RaceAction currentMilitaryAction = CurrentMilitaryActions[index];
            if (currentMilitaryAction.TypeData.IsAttackAction && currentMilitaryAction.TargetNode != null && currentMilitaryAction.TargetNode.Owner == Other.TypeData)
                return true;
        }
        for (int index = 0; index < CurrentSpecialActions.Count; ++index)
        {
            RaceAction currentSpecialAction = CurrentSpecialActions[index];
            if (currentSpecialAction.TypeData.IsAttackAction && currentSpecialAction.TargetNode != null && currentSpecialAction.TargetNode.Owner == Other.TypeData)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Counts the races this race is at war with, in either direction. Each race counts once,
    /// however many attack actions link the two. With OnlyCountPlanets, only attacks on major
    /// dockable nodes count.
    /// </summary>
    public int GetCountOfWars(bool OnlyCountPlanets)
    {
        int warCount = 0;
        for (int index = 0; index < World.Instance.Races.Count; ++index)
        {
            RaceState race = World.Instance.Races[index];
            bool atWar = false;
            // This race's own attacks are checked first. The other race's attacks on this race are
            // checked only if none were found.
            for (int index2 = 0; index2 < CurrentMilitaryActions.Count; ++index2)
            {
                RaceAction currentMilitaryAction = CurrentMilitaryActions[index2];
                if (currentMilitaryAction.TypeData.IsAttackAction && currentMilitaryAction.TargetNode != null && currentMilitaryAction.TargetNode.Owner.Type == race.TypeData.Type && (!OnlyCountPlanets || currentMilitaryAction.TargetNode.TypeData.IsMajorDockableNode))
                {
                    atWar = true;
                    break;
                }
            }
            if (!atWar)
            {
                for (int index2 = 0; index2 < CurrentCivicActions.Count; ++index2)
                {
                    RaceAction currentCivicAction = CurrentCivicActions[index2];
                    if (currentCivicAction.TypeData.IsAttackAction && currentCivicAction.TargetNode != null && currentCivicAction.TargetNode.Owner.Type == race.TypeData.Type && (!OnlyCountPlanets || currentCivicAction.TargetNode.TypeData.IsMajorDockableNode))
                    {
                        atWar = true;
                        break;
                    }
                }
            }
            if (!atWar)
            {
                for (int index2 = 0; index2 < CurrentSpecialActions.Count; ++index2)
                {
                    RaceAction currentSpecialAction = CurrentSpecialActions[index2];
                    if (currentSpecialAction.TypeData.IsAttackAction && currentSpecialAction.TargetNode != null && currentSpecialAction.TargetNode.Owner.Type == race.TypeData.Type && (!OnlyCountPlanets || currentSpecialAction.TargetNode.TypeData.IsMajorDockableNode))
                    {
                        atWar = true;
                        break;
                    }
                }
            }
            if (!atWar)
            {
                for (int index2 = 0; index2 < race.CurrentMilitaryActions.Count; ++index2)
                {
                    RaceAction currentMilitaryAction = race.CurrentMilitaryActions[index2];
                    if (currentMilitaryAction.TypeData.IsAttackAction && currentMilitaryAction.TargetNode != null && currentMilitaryAction.TargetNode.Owner.Type == TypeData.Type && (!OnlyCountPlanets || currentMilitaryAction.TargetNode.TypeData.IsMajorDockableNode))
                    {
                        atWar = true;
                        break;
                    }
                }
                if (!atWar)
                {
                    for (int index2 = 0; index2 < race.CurrentCivicActions.Count; ++index2)
                    {
                        RaceAction currentCivicAction = race.CurrentCivicActions[index2];
                        if (currentCivicAction.TypeData.IsAttackAction && currentCivicAction.TargetNode != null && currentCivicAction.TargetNode.Owner.Type == TypeData.Type && (!OnlyCountPlanets || currentCivicAction.TargetNode.TypeData.IsMajorDockableNode))
                        {
                            atWar = true;
                            break;
                        }
                    }
                }
                if (!atWar)
                {
                    for (int index2 = 0; index2 < race.CurrentSpecialActions.Count; ++index2)
                    {
                        RaceAction currentSpecialAction = race.CurrentSpecialActions[index2];
                        if (currentSpecialAction.TypeData.IsAttackAction && currentSpecialAction.TargetNode != null && currentSpecialAction.TargetNode.Owner.Type == TypeData.Type && (!OnlyCountPlanets || currentSpecialAction.TargetNode.TypeData.IsMajorDockableNode))
                        {
                            atWar = true;
                            break;
                        }
                    }
                }
            }
            if (atWar)
                ++warCount;
        }
        return warCount;
    }

    /// <summary>
    /// True as soon as any slot holds an attack action with a target, whoever owns that target.
    /// </summary>
    public bool GetIsAttackingAny()
    {
        for (int index = 0; index < CurrentMilitaryActions.Count; ++index)
        {
            RaceAction currentMilitaryAction = CurrentMilitaryActions[index];
            if (currentMilitaryAction.TypeData.IsAttackAction && currentMilitaryAction.TargetNode != null)
                return true;
        }
        for (int index = 0; index < CurrentCivicActions.Count; ++index)
        {
            RaceAction currentCivicAction = CurrentCivicActions[index];
            if (currentCivicAction.TypeData.IsAttackAction && currentCivicAction.TargetNode != null)
                return true;
        }
        for (int index = 0; index < CurrentSpecialActions.Count; ++index)
        {
            RaceAction currentSpecialAction = CurrentSpecialActions[index];
            if (currentSpecialAction.TypeData.IsAttackAction && currentSpecialAction.TargetNode != null)
                return true;
        }
        return false;
    }
}
