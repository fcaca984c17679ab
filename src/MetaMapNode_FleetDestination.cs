/*
 * Chooses the next meta-map node that a moving node should head for, with one branch per node
 * type, and adds a few small checks on strength, destruction and attackers. Attack fleets follow
 * any ready attack action of their owner first, but only when their key ID is even; otherwise they
 * follow the priority held by their first defense armada. Some branches write a new priority to
 * that armada or change the node's own type, then call the method again so the new branch makes
 * the choice. The static ID list tempStatic_InnerGetNewFleetDestination is shared scratch space,
 * so it is cleared before it is filled and again after a pick is made. Several branches can return
 * null when nothing qualifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This is the crux of the A4X meta map game, aside from TaskForce.
/// It handles anything that sits in the space of the meta map.  
/// This should not be confused with the MetaMap itself, which is a static manager of these nodes to handle pathfinding.
/// MetaMapNode instances can be border hubs, races' home fleets, races' attack fleets, etc.  
/// Simpler than TaskForce instances but also way less resource intensive, as these don't contain/simulate individual ships.
/// Each of those have nested Armada objects, which contain/manage one type of ship for the race
/// </summary>
public partial class MetaMapNode
{
    /// <summary>
    /// Returns the node this one should travel to, or null when it should stay put or nothing fits.
    /// The recursive calls always end: falling back to DefendPlanet leads to a branch that never
    /// recurses, and a skirmisher becomes an AttackFleet, which has no path back to the skirmisher
    /// branch.
    /// </summary>
    private MetaMapNode InnerGetNewFleetDestination()
    {
        // Set only inside the AttackFleet branch; every log line in this method is written only
        // when it is true.
        bool debugging;
        switch (TypeData.Type)
        {
            case MetaMapNodeType.HomeFleet: //no intended destination for this type, as it shouldn't move
                return null;
            // An attack fleet needs at least one defense armada, because every later step in this
            // branch reads the priority of DefenseArmadas[0].
            case MetaMapNodeType.AttackFleet:
                // Fleets of a race that is controlled in betrayal mode get no destination from
                // here.
                if (this.Owner.State.IsBetrayalControlledRace) return null;
                if (!(DefenseArmadas.Count > 0)) return null;
                debugging = Configuration.GetShouldLog(LoggingType.NodeGetDestination) && this == Game.Instance.MetaMapNodeBeingHoveredOver_Tooltip;
                debugging = false;
                if (debugging)
                {
                    loggingBuffer.Clear();
                    loggingBuffer.Add("AttackFleet get-new-destination").Add(Environment.NewLine)
                    .Add("Type:").Add(TypeData.Type.ToString()).Add(Environment.NewLine)
                    .Add("Owner:").Add(Owner.Type.ToString()).Add(Environment.NewLine)
                    .Add("PrimaryKeyID:").Add(PrimaryKeyID).Add(Environment.NewLine)
                    .Add("DefenseAramdas.Count:").Add(DefenseArmadas.Count).Add(Environment.NewLine)
                    .Add("Priority:").Add(DefenseArmadas[0].GetPriority(this).GetData().Type.ToString());
                }
                // Only fleets with an even key ID look at the owner's current actions, so about
                // half of a race's attack fleets chase attack targets while the rest follow their
                // armada priority. For example, ID 14 checks actions first, and ID 15 goes
                // straight to the priority switch.
                if (PrimaryKeyID % 2 == 0)
                {
                    if (debugging)
                    {
                        loggingBuffer.Add(Environment.NewLine).Add("Key ID is even, so checking for current attack target");
                    }
                    // Military actions are scanned before civic ones, and the first action that
                    // passes all three checks wins; a later action is never looked at once one is
                    // accepted.
                    for (int i = 0; i < Owner.State.CurrentMilitaryActions.Count; i++)
                    {
                        RaceAction action = Owner.State.CurrentMilitaryActions[i];
                        if (!action.TypeData.IsAttackAction)
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("Not considering action ").Add(action.TypeData.Type.ToString()).Add(" because is not attack action");
                            }
                            continue;
                        }
                        if (action.TargetNode == null)
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("Not considering action ").Add(action.TypeData.Type.ToString()).Add(" because TargetNode is null");
                            }
                            continue;
                        }
                        // Actions that are still too young to steer fleets are skipped, so a new
                        // attack does not pull fleets away at once.
                        if (action.GetNeedsToWaitMoreBeforeAttacking())
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("Not considering action ").Add(action.TypeData.Type.ToString()).Add(" because has not passed MonthsBeforeAttackActionInfluencesFleetBehavior threshold.");
                            }
                            continue;
                        }
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("Accepting action ").Add(action.TypeData.Type.ToString()).Add(" target of ").Add(action.TargetNode.TypeData.Type.ToString()).Add(" (Name:").Add(action.TargetNode.IndividualName).Add(")");
                            Helper_Log_InnerGetNewFleetDestination();
                        }
                        return action.TargetNode; //if we're attacking a particular location, always go there!
                    }
                    // Reached only when no military action qualified; it applies the same three
                    // filters to the civic actions.
                    for (int i = 0; i < Owner.State.CurrentCivicActions.Count; i++)
                    {
                        RaceAction action = Owner.State.CurrentCivicActions[i];
                        if (!action.TypeData.IsAttackAction)
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("Not considering action ").Add(action.TypeData.Type.ToString()).Add(" because is not attack action");
                            }
                            continue;
                        }
                        if (action.TargetNode == null)
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("Not considering action ").Add(action.TypeData.Type.ToString()).Add(" because TargetNode is null");
                            }
                            continue;
                        }
                        if (action.GetNeedsToWaitMoreBeforeAttacking())
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("Not considering action ").Add(action.TypeData.Type.ToString()).Add(" because has not passed MonthsBeforeAttackActionInfluencesFleetBehavior threshold.");
                            }
                            continue;
                        }
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("Accepting action ").Add(action.TypeData.Type.ToString()).Add(" target of ").Add(action.TargetNode.TypeData.Type.ToString()).Add(" (Name:").Add(action.TargetNode.IndividualName).Add(")");
                            Helper_Log_InnerGetNewFleetDestination();
                        }
                        return action.TargetNode; //if we're attacking a particular location, always go there!
                    }
                }

                // If no action target was returned, the first armada's priority picks the search.
                // Some cases below change that armada's CurrentPriority, so the next call may take
                // a different case.
                switch (DefenseArmadas[0].GetPriority(this))
                {
                    // Searches the owner's planets for the one with the fewest defense armadas,
                    // skipping destroyed ones and any for which GetMustBeFriendlyTowards is true.
                    case ShipPriorityType.DefendPlanet:
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("ShipPriorityType.DefendPlanet, searching planets");
                        }
                        MetaMapNode leastDefendedPlanet = null;
                        Owner.State.DoForPlanets(delegate (MetaMapNode node)
                        {
                            if (node.GetHasBeenDestroyed()) return;
                            if (GetMustBeFriendlyTowards(node)) return;
                            if (leastDefendedPlanet == null)
                            {
                                leastDefendedPlanet = node;
                                return;
                            }
                            // The strict greater-than keeps the first planet seen on ties. With
                            // counts 2, 1, 1 in visit order, the second planet is chosen.
                            if (leastDefendedPlanet.DefenseArmadas.Count > node.DefenseArmadas.Count)
                            {
                                leastDefendedPlanet = node;
                                return;
                            }
                        });
                        if (debugging)
                        {
                            if (leastDefendedPlanet == null) loggingBuffer.Add(Environment.NewLine).Add("no planet found to defend!");
                            else loggingBuffer.Add(Environment.NewLine).Add("accepting planet ").Add(leastDefendedPlanet.IndividualName);
                            Helper_Log_InnerGetNewFleetDestination();
                        }
                        // Null when every planet was skipped; this case has no further fallback.
                        return leastDefendedPlanet;
                    // Like DefendPlanet, but it searches every planet in the world whose owner is
                    // a real race that is friendly toward this fleet's owner.
                    case ShipPriorityType.DefendAlliedPlanet:
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("ShipPriorityType.DefendAlliedPlanet, searching planets");
                        }
                        MetaMapNode leastDefendedPlanet2 = null;
                        World.Instance.DoForPlanets(delegate (MetaMapNode node)
                        {
                            if (node.Owner.Type == RaceType.None) return; //ignore nodes the race doesn't own or have an alliance with
                            if (!node.Owner.GetIsFriendlyTowards(Owner.Type)) return;
                            if (node.GetHasBeenDestroyed()) return;
                            if (leastDefendedPlanet2 == null)
                            {
                                leastDefendedPlanet2 = node;
                                return;
                            }
                            if (leastDefendedPlanet2.DefenseArmadas.Count > node.DefenseArmadas.Count)
                            {
                                leastDefendedPlanet2 = node;
                                return;
                            }
                        });
                        if (debugging)
                        {
                            if (leastDefendedPlanet2 == null) loggingBuffer.Add(Environment.NewLine).Add("no planet found to defend!");
                            else loggingBuffer.Add(Environment.NewLine).Add("accepting planet ").Add(leastDefendedPlanet2.IndividualName);
                            Helper_Log_InnerGetNewFleetDestination();
                        }
                        return leastDefendedPlanet2;
                    // Looks only at the owner's dockable nodes that are outposts and not
                    // destroyed, and takes the least defended one in the same strict-less-than
                    // way.
                    case ShipPriorityType.DefendOutpost:
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("ShipPriorityType.DefendOutpost, searching own dockable nodes");
                        }
                        MetaMapNode leastDefendedOutpost = null;
                        Owner.State.DoForDockables(delegate (MetaMapNode node)
                        {
                            if (!node.TypeData.IsOutpost) return;
                            if (node.GetHasBeenDestroyed()) return;
                            if (leastDefendedOutpost == null)
                            {
                                leastDefendedOutpost = node;
                                return;
                            }
                            if (leastDefendedOutpost.DefenseArmadas.Count > node.DefenseArmadas.Count)
                            {
                                leastDefendedOutpost = node;
                                return;
                            }
                        });
                        // With no outpost to guard, the armada's priority is lowered to
                        // DefendPlanet for good, and the method runs again so that case answers.
                        if (leastDefendedOutpost == null)
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("no outpost found to defend!  Trying DefendPlanet next");
                                Helper_Log_InnerGetNewFleetDestination();
                            }
                            DefenseArmadas[0].CurrentPriority = ShipPriorityType.DefendPlanet;
                            return InnerGetNewFleetDestination();
                        }
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("accepting node").Add(leastDefendedOutpost.TypeData.Type.ToString()).Add(" (#").Add(leastDefendedOutpost.PrimaryKeyID).Add(") : ");
                            Helper_Log_InnerGetNewFleetDestination();
                        }
                        return leastDefendedOutpost;
                    // Patrol and picket share one search: they pick a random friendly dockable
                    // node, skipping the node the fleet is docked at.
                    case ShipPriorityType.PeacefulPatrolling:
                    case ShipPriorityType.Picket:
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("ShipPriorityType.PeacefulPatrolling or Picket");
                        }
                        MetaMapNode currentlyDockedAt = GetNodeIsDockedAt(false, false);
                        bool foundAnyUnderAttack = false;
                        // Clears the shared ID list first, since another branch or an earlier call
                        // may have left entries in it.
                        tempStatic_InnerGetNewFleetDestination.Clear();
                        Owner.State.DoForDockables(delegate (MetaMapNode node)
                        {
                            if (node == currentlyDockedAt) return; //if we're already there, don't bother
                            if (GetMustBeFriendlyTowards(node)) return;
                            if (node.GetHasBeenDestroyed()) return;
                            // Once a node under attack has been seen, quiet nodes stop being
                            // added, but quiet nodes added before it stay in the list. With visit
                            // order A quiet, B attacked, C quiet, the list is A, B.
                            if (node.CurrentlyUnderAttackBy_Armadas.Count > 0)
                            {
                                foundAnyUnderAttack = true;
                                tempStatic_InnerGetNewFleetDestination.Add(node.PrimaryKeyID);
                            }
                            else
                            {
                                if (!foundAnyUnderAttack) tempStatic_InnerGetNewFleetDestination.Add(node.PrimaryKeyID);
                            }
                        });
                        // Having no candidate at all, for example when the fleet's only dockable
                        // is the one it sits at, lowers the priority to DefendPlanet and retries.
                        if (tempStatic_InnerGetNewFleetDestination.Count <= 0)
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("no node found to patrol/picket!  Trying DefendPlanet next");
                                Helper_Log_InnerGetNewFleetDestination();
                            }
                            DefenseArmadas[0].CurrentPriority = ShipPriorityType.DefendPlanet;
                            return InnerGetNewFleetDestination();
                        }

                        // Random.Next has an exclusive upper bound, so the index always lies in
                        // 0..Count-1. IDs are stored rather than nodes, so the pick is resolved
                        // through FindMetaMapNodeByID.
                        MetaMapNode nodeWeWillPatrol = World.Instance.FindMetaMapNodeByID(tempStatic_InnerGetNewFleetDestination[Configuration.PermanentRandom.Next(0, tempStatic_InnerGetNewFleetDestination.Count)]);
                        // Empties the shared list right away so the next user starts clean.
                        tempStatic_InnerGetNewFleetDestination.Clear();
                        if (debugging)
                        {
                            loggingBuffer.Add(Environment.NewLine).Add("accepting node ").Add(nodeWeWillPatrol.TypeData.Type.ToString()).Add(" (#").Add(nodeWeWillPatrol.PrimaryKeyID).Add(")").Add(" owner ").Add(nodeWeWillPatrol.Owner.Type.ToString());
                        }
                        // The chosen node is still returned, but if it is under attack, the
                        // priority is raised for later calls. It becomes DefendPlanet for a major
                        // dockable and DefendOutpost otherwise.
                        if (nodeWeWillPatrol.CurrentlyUnderAttackBy_Armadas.Count > 0)
                        {
                            if (debugging)
                            {
                                loggingBuffer.Add(Environment.NewLine).Add("because node is under attack, switching to DefendPlanet or DefendOutpost.");
                            }
                            if (nodeWeWillPatrol.TypeData.IsMajorDockableNode)
                                DefenseArmadas[0].CurrentPriority = ShipPriorityType.DefendPlanet;
                            else
                                DefenseArmadas[0].CurrentPriority = ShipPriorityType.DefendOutpost;
                        }
                        if (debugging)
                        {
                            Helper_Log_InnerGetNewFleetDestination();
                        }
                        return nodeWeWillPatrol;
                    // Raiding tries three targets in turn: an undefended minor dockable that is
                    // not a market, then a non-rogue fleet that this one is at least as strong as,
                    // then any dockable node of its own owner. Each pick is random among the nodes
                    // that qualify.
                    case ShipPriorityType.Raiding:
                        //first, we'll check for undefended minor dockable nodes
                        MetaMapNode asteroid = World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                        {
                            if (!Node.TypeData.IsDockableNode) return false;
                            if (Node.TypeData.IsMajorDockableNode) return false;
                            if (Node.TypeData.IsMarketDockable) return false;
                            // Any defense armada at all rules a node out, so raiders only take
                            // nodes with zero defenders here.
                            if (Node.DefenseArmadas.Count > 0) return false;
                            if (GetMustBeFriendlyTowards(Node)) return false;
                            return true;
                        });
                        if (asteroid != null) return asteroid;
                        //that wasn't a valid node, so we'll look for fleets we can beat
                        MetaMapNode beatableFleet = World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                        {
                            if (!Node.TypeData.IsFleetNode) return false;
                            if (Node.TypeData.IsRogueFleet) return false;
                            if (GetMustBeFriendlyTowards(Node)) return false;
                            // Strength is only a comparison of armada counts, with ties counted as
                            // stronger; a fleet with 3 armadas may raid one with 3.
                            if (!GetAmIStrongerThan(Node)) return false;
                            return true;
                        });
                        if (beatableFleet != null) return beatableFleet;

                        //nothing to raid, so just wander about near our own dockable nodes
                        return World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                        {
                            if (!Node.TypeData.IsDockableNode) return false;
                            if (Node.Owner != Owner) return false;
                            return true;
                        });
                    // Suppressing targets nodes that can produce ships, preferring undefended
                    // ones, and otherwise the least defended one.
                    case ShipPriorityType.Suppressing:
                        MetaMapNode dockedNode = GetNodeIsDockedAt(false, false);
                        // Returning null keeps the fleet where it is. That happens while it is
                        // docked at a non-friendly producer and no other undefended, non-friendly
                        // producer exists, so there is nowhere better to go.
                        if (dockedNode != null && dockedNode.TypeData.CanProduceShips && !GetMustBeFriendlyTowards(dockedNode) &&
                            !World.Instance.GetDoesAnyNodeMeet(delegate (MetaMapNode Node)
                            {
                                if (Node == dockedNode) return false;
                                if (!Node.TypeData.CanProduceShips) return false;
                                if (Node.DefenseArmadas.Count > 0) return false;
                                if (GetMustBeFriendlyTowards(Node)) return false;
                                return true;
                            }))
                        {
                            return null;
                        }
                        // A random undefended producer is taken first, even if it is far away or
                        // the fleet is already suppressing another producer.
                        MetaMapNode undefendedProducer = World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                        {
                            if (!Node.TypeData.CanProduceShips) return false;
                            if (Node.DefenseArmadas.Count > 0) return false;
                            if (GetMustBeFriendlyTowards(Node)) return false;
                            return true;
                        });
                        if (undefendedProducer != null)
                        {
                            return undefendedProducer;
                        }
                        // Every producer this fleet need not be friendly toward, whether defended
                        // or not.
                        List<MetaMapNode> producers = World.Instance.GetNodesMeeting(delegate (MetaMapNode Node)
                        {
                            if (!Node.TypeData.CanProduceShips) return false;
                            if (GetMustBeFriendlyTowards(Node)) return false;
                            return true;
                        });
                        if (producers.Count > 0)
                        {
                            // Sorts in ascending order of defense armada count, so index 0 is the
                            // least defended; List.Sort is not stable, so ties may come out in any
                            // order.
                            producers.Sort(delegate (MetaMapNode Left, MetaMapNode Right)
                            {
                                return Left.DefenseArmadas.Count.CompareTo(Right.DefenseArmadas.Count);
                            });
                            return producers[0];
                        }
                        // Only reached when no non-friendly producer exists at all; the fleet then
                        // wanders to one of its owner's dockables, which may be none.
                        return World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                        {
                            if (!Node.TypeData.IsDockableNode) return false;
                            if (Node.Owner != Owner) return false;
                            return true;
                        });
                    // Any priority not handled above sends the fleet to the owner's most
                    // compatible planet.
                    default://unknown other priority
                        return Owner.State.GetMostCompatibleOwnedPlanet();
                }
            // Planet crackers go to a random planet: one that is a major dockable, not destroyed,
            // and not one the cracker must be friendly toward. The list holds IDs in the same
            // shared buffer as the patrol branch.
            case MetaMapNodeType.PlanetCracker:
                //previously, we always sent a planet cracker to the most helpful place for our target's plan.  
                //The problem with this, is that the AI then blew too many planet crackers into a pile!
                //So instead we're going to send a planet cracker to a random planet

                //to do this, we'll first grab the list of valid targets
                tempStatic_InnerGetNewFleetDestination.Clear();
                // Loops over World.Instance.AllPlanets, but the IsMajorDockableNode check below
                // still filters out any entry that is not a major dockable.
                for (int i = 0; i < World.Instance.AllPlanets.Count; i++)
                {
                    MetaMapNode planet = World.Instance.AllPlanets[i];
                    if (!(planet.TypeData.IsMajorDockableNode))
                    {
                        continue;
                    }
                    if (planet.GetHasBeenDestroyed())
                        continue;
                    if (GetMustBeFriendlyTowards(planet))
                        continue;
                    tempStatic_InnerGetNewFleetDestination.Add(planet.PrimaryKeyID);
                }
                //did we get any?
                if (!(tempStatic_InnerGetNewFleetDestination.Count > 0))
                    return null;
                //we did, so pick a random one
                int id = tempStatic_InnerGetNewFleetDestination[Configuration.PermanentRandom.Next(0, tempStatic_InnerGetNewFleetDestination.Count)];
                // Clears the shared list before the lookup so that it is empty for the next call.
                tempStatic_InnerGetNewFleetDestination.Clear();
                return World.Instance.FindMetaMapNodeByID(id);
            // A rogue asteroid heads for any random fleet or dockable node, except home fleets and
            // black markets, no matter who owns it.
            case MetaMapNodeType.RogueAsteroid:
                return World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                {
                    switch (Node.TypeData.Type)
                    {
                        case MetaMapNodeType.HomeFleet:
                        case MetaMapNodeType.BlackMarket:
                            return false;
                    }
                    if (!Node.TypeData.IsFleetNode && !Node.TypeData.IsDockableNode)
                        return false;

                    return true;
                });

            // Pirates and skirmishers share this branch; only pirates can go for player-owned
            // nodes first.
            case MetaMapNodeType.PirateFleet:
            case MetaMapNodeType.SkirmisherFleet:
                MetaMapNode targetNode = null;
                if (TypeData.Type == MetaMapNodeType.PirateFleet)
                {
                    // Counts nodes for which GetIsPlayerOwned(true) is true; the null first
                    // argument gives the visit no filter, and the lambda does the counting.
                    int numberOfPlayerOwnedNodes = 0;
                    World.Instance.DoForNodesMeeting(null, delegate (MetaMapNode node)
                    {
                        if (node.GetIsPlayerOwned(true))
                            numberOfPlayerOwnedNodes++;
                    });
                    // More than four player-owned nodes, or the Betrayal_EXP1 game mode, makes a
                    // pirate take the first player-owned node it need not be friendly toward. With
                    // exactly 4 such nodes in another mode, this step is skipped.
                    if (numberOfPlayerOwnedNodes > 4 || World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                    {
                        targetNode = World.Instance.GetFirstNodeThatMeets(node
                            => node.GetIsPlayerOwned(true) && !GetMustBeFriendlyTowards(node));
                    }
                }
                // Skirmishers always, and pirates when the player step found nothing, fall back to
                // the random pirate target search.
                if (targetNode == null) targetNode = Helper_GetPirateTarget();
                //if we can't find a target and we were a skirmisher, we should switch to an attackfleet
                if (targetNode == null && TypeData.Type == MetaMapNodeType.SkirmisherFleet)
                {
                    // A skirmisher that has nothing to hit turns itself into an AttackFleet. The
                    // call below then runs the AttackFleet branch under the new type.
                    SwitchFleetTypeTo(MetaMapNodeType.AttackFleet);
                    return InnerGetNewFleetDestination();
                }
                // A pirate with no target gets null; unlike a skirmisher, it keeps its type.
                return targetNode;
            // Pirate base fleets and salvage fleets get no destination from here.
            case MetaMapNodeType.PirateBaseFleet:
                return null;
            case MetaMapNodeType.PirateSalvageFleet:
                return null;
            // This branch and the two below use the same rule: a random home fleet that has not
            // been destroyed. In observer mode no node passes the test, so none of them gets a
            // home-fleet target.
            case MetaMapNodeType.AFAFleet:
                return World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                {
                    if (Node.GetHasBeenDestroyed())
                        return false;
                    if (Node.TypeData.Type == MetaMapNodeType.HomeFleet && !World.Instance.ObserverMode)
                        return true;
                    return false;
                });
            case MetaMapNodeType.AssassinFleet:
                return World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                {
                    if (Node.GetHasBeenDestroyed())
                        return false;
                    if (Node.TypeData.Type == MetaMapNodeType.HomeFleet && !World.Instance.ObserverMode)
                        return true;
                    return false;
                });
            case MetaMapNodeType.ThoraxianHunterFleet:
                return World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
                {
                    if (Node.GetHasBeenDestroyed())
                        return false;
                    if (Node.TypeData.Type == MetaMapNodeType.HomeFleet && !World.Instance.ObserverMode)
                        return true;
                    return false;
                });
            // Goes through the owner's most compatible planet to find a nearby spot for a new
            // outpost, which the fleet flies to and clears; null when there is no planet or no
            // spot.
            case MetaMapNodeType.OutpostBuildingFleet:
                //this fleet flies to a nearby node to clear it out so the outpost can be built
                MetaMapNode port = Owner.State.GetMostCompatibleOwnedPlanet();
                if (port != null)
                {
                    MetaMapNode target = port.GetNearbyNodeToBuildNewOutpost();
                    if (target != null)
                        return target;
                }
                return null;
            default:
                return null;
        }
    }

    /// <summary>
    /// Picks a random node for pirates and skirmishers to hit. It must not be destroyed, must not
    /// share this fleet's owner type, must not be a market, and must not be one this fleet must be
    /// friendly toward.
    /// </summary>
    private MetaMapNode Helper_GetPirateTarget()
    {
        return World.Instance.GetRandomNodeThatMeets(delegate (MetaMapNode Node)
        {
            if (Node.GetHasBeenDestroyed())
                return false;
            if (Node.Owner.Type == Owner.Type)
                return false;
            if (Node.TypeData.IsMarketDockable)
                return false;
            if (GetMustBeFriendlyTowards(Node))
                return false;
            // These fleet types are always valid targets once the checks above pass. Rogue
            // asteroids, salvage fleets and all other types fall through to the dockable test.
            switch (Node.TypeData.Type)
            {
                case MetaMapNodeType.AttackFleet:
                case MetaMapNodeType.OutpostBuildingFleet:
                case MetaMapNodeType.TradeFleet:
                case MetaMapNodeType.ThoraxianHunterFleet:
                case MetaMapNodeType.SkirmisherFleet:
                    return true;
                case MetaMapNodeType.RogueAsteroid:
                case MetaMapNodeType.PirateSalvageFleet:
                default:
                    break;
            }
            // Other nodes qualify only if they are dockable and have at least one defense armada,
            // so empty dockables are never pirate targets.
            if (Node.TypeData.IsDockableNode && Node.DefenseArmadas.Count > 0)
                return true;
            return false;
        });
    }

    /// <summary>
    /// Writes everything gathered in loggingBuffer as one log entry, then clears it so the next log
    /// starts from nothing.
    /// </summary>
    private void Helper_Log_InnerGetNewFleetDestination()
    {
        ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString(), Verbosity.Silent);
        loggingBuffer.Clear();
    }

    /// <summary>
    /// Compares only how many defense armadas each side has, not their power; equal counts return
    /// true.
    /// </summary>
    public bool GetAmIStrongerThan(MetaMapNode Other)
    {
        return DefenseArmadas.Count >= Other.DefenseArmadas.Count;
    }

    /// <summary>
    /// Reports whether the node should count as gone. Three separate rules are checked in order,
    /// and any one of them that applies returns true.
    /// </summary>
    public bool GetHasBeenDestroyed()
    {
        // For types removed when they have no defense ships, the node counts as destroyed unless
        // at least one armada has a BasePowerLevel above zero. An empty armada list also counts as
        // destroyed.
        if (TypeData.ShouldBeRemovedIfNoDefenseShips)
        {
            bool foundAny = false;
            for (int i = 0; i < DefenseArmadas.Count; i++)
            {
                Armada armada = DefenseArmadas[i];
                if (!(armada.BasePowerLevel > 0))
                {
                    continue;
                }
                foundAny = true;
                break;
            }
            if (!foundAny)
                return true;
        }
        // Types that only exist while travelling count as destroyed once Destination is null.
        if (TypeData.ShouldBeRemovedIfNoDestination)
        {
            if (Destination == null)
                return true;
        }
        // An area strike flag destroys any node that is not already a destroyed planet. In
        // observer mode, a home fleet instead has the flag cleared here, so this getter can change
        // state and the home fleet survives.
        if (HasBeenDestroyedByMetaMapAOE && !TypeData.IsDestroyedPlanet)
        {
            if (TypeData.Type == MetaMapNodeType.HomeFleet && World.Instance.ObserverMode)
                HasBeenDestroyedByMetaMapAOE = false;
            else
                return true;
        }
        return false;
    }

    /// <summary>
    /// Minor dockables that are not markets are not removed: they lose their owner, turn back into
    /// a potential outpost location, and false is returned. Every other node returns true.
    /// </summary>
    public bool Die()
    {
        if (TypeData.IsDockableNode && !TypeData.IsMarketDockable && !TypeData.IsMajorDockableNode)
        {
            SwitchOwnerTo(RaceType.None);
            SwitchNonFleetTypeTo(MetaMapNodeType.PotentialOutpostLocation);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gives the node that owns the first armada attacking this one, or null when nobody is
    /// attacking.
    /// </summary>
    public MetaMapNode GetFirstAttackingFleet()
    {
        if (!(CurrentlyUnderAttackBy_Armadas.Count > 0))
            return null;
        return CurrentlyUnderAttackBy_Armadas[0].ParentNode;
    }
}
