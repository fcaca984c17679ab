/*
 * Holds the World members that query and change map nodes, pirate armadas, race relations,
 * notifications and player abilities. Most of them run a predicate or action over every node or
 * race through DoForNodesMeeting, DoForRacesMeeting or GetRandomNodeThatMeets, and many read the
 * shared Instance rather than this. Several methods share static working lists:
 * GetMercenaryEligibleRaces fills one and hands it back to its callers, so they must finish with
 * it before the next call. The two Betrayal ability checks can also copy a failure already stored
 * in a passed-in AbilityUseResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class World
{
  public void QueueNotification(Notification Notification, bool IsConsideredAMinorNotification)
  {
    // Every non-null notification goes into AllNotifications, and that happens before the
    // minor-suppression check, so suppressed notifications are still recorded.
    if (Notification == null)
      return;
    AllNotifications.Add(Notification);
    if (IsConsideredAMinorNotification && Game.Instance.GameSettings.SuppressMinorNotificationsOnSidebar)
      return;
    // The sidebar keeps the newest first; both branches put the notification at index 0.
    if (SidebarNotifications.Count <= 0)
      SidebarNotifications.Add(Notification);
    else
      SidebarNotifications.Insert(0, Notification);
    // Caps the sidebar at 50 entries by cutting from the end, which drops the oldest; for example,
    // a 51st entry removes the one at index 50.
    if (SidebarNotifications.Count > 50)
      SidebarNotifications.RemoveRange(50, SidebarNotifications.Count - 50);
    // Marks the queue as changed so the next draw can pick up the change.
    NotificationQueueChangedSinceLastDraw = true;
  }

  public bool ObserverMode
  {
    get
    {
      return Instance.EnabledConducts.Contains(ConductType.ObserverMode);
    }
  }

  public bool GetIsPointInAsteroidBelt(Vector2 point)
  {
    // True when the point lies within 64 units of any potential pirate spawn point, using the
    // approximate fast distance.
    for (int index = 0; index < Instance.PotentialPirateSpawnPoints.Count; ++index)
    {
      if (Mat.ApproxDistanceBetweenPointsFast(point, Instance.PotentialPirateSpawnPoints[index].ToVector2(), 64) <= 64)
        return true;
    }
    return false;
  }
  public bool GetIsPointInIceBelt(Vector2 point)
  {
    bool result = false;
    Instance.DoForNodesMeeting(null, node =>
    {
      if (result)
        return;
      // Potential outpost locations always qualify. Other nodes qualify only if they are dockable
      // but neither major-dockable nor market-dockable.
      if (node.TypeData.Type != MetaMapNodeType.PotentialOutpostLocation)
      {
        if (!node.TypeData.IsDockableNode)
          return;
        if (node.TypeData.IsMajorDockableNode || node.TypeData.IsMarketDockable)
          return;
      }
      // A qualifying node counts only within 256 units. Once result is set, the early return at
      // the top skips the remaining nodes.
      if (Mat.ApproxDistanceBetweenPointsFast(point, node.Location, 256) > 256)
        return;
      result = true;
    });
    return result;
  }

  public void ClearAllStandardCombatContracts()
  {
    DoForNodesMeeting(null, node =>
    {
      for (int index = 0; index < node.Contracts.Count; ++index)
      {
        // The index is stepped back after RemoveAt, so the element that moves into the freed slot
        // is still checked.
        if (node.Contracts[index].TypeData.IsClearedWithAllStandardCombatContracts)
          node.Contracts.RemoveAt(index--);
      }
    });
  }

  public Armada CreateNewPirateArmada(int Power)
  {
    Armada Armada = Armada.Create();
    Armada.AddPower(Power);
    return Armada;
  }

  public Armada CreateNewPirateBaseArmada()
  {
    Armada Armada = Armada.Create(ShipType.PirateBase);
    Armada.AddPower(40);
    return Armada;
  }

  public float Credit
  {
    get
    {
      return this._Credit;
    }
    set
    {
      // Negative values are stored as zero, so Credit never goes below zero.
      if (value < 0f)
        value = 0.0f;
      this._Credit = value;
    }
  }

  public bool GetHasPirateBaseOfRace(RaceType Race)
  {
    for (int index = 0; index < this.PirateBases.Count; ++index)
    {
      if (this.PirateBases[index].Race == Race)
        return true;
    }
    return false;
  }

  public void RemovePirateBaseOfRace(RaceType Race)
  {
    // Only the first base of the matching race is removed. Any later bases of that race stay in
    // the list.
    for (int index = 0; index < this.PirateBases.Count; ++index)
    {
      if (this.PirateBases[index].Race == Race)
      {
        this.PirateBases.RemoveAt(index);
        break;
      }
    }
  }

  public MetaMapNode GetTargetForSkirmisher(RaceType RaceLookingForTarget, MetaMapNodeType FleetTypeLookingForTarget)
  {
    // Picks a random node that is not destroyed, not owned by the seeking race, and not
    // market-dockable. Its owner must not be one the seeker must be friendly to, and the seeker's
    // attitude toward that owner must be below -25; an attitude of exactly -25 is rejected.
    return Instance.GetRandomNodeThatMeets(Node =>
    {
      if (Node.GetHasBeenDestroyed())
        return false;
      if (Node.Owner.Type == RaceLookingForTarget)
        return false;
      if (Node.TypeData.IsMarketDockable)
        return false;
      if (RaceLookingForTarget.GetData().State.GetMustBeFriendlyTowards(Node.Owner.Type))
        return false;
      if (RaceLookingForTarget.GetData().State.GetAttitude(Node.Owner.Type) >= -25f)
        return false;
      // Before game second 18000, nodes whose owner is in an alliance other than the seeker's are
      // skipped; owners with no alliance remain targets.
      if (Instance.GetGameSecond() < 18000)
      {
        if (Node.Owner.State.CurrentAlliance != AllianceType.None && Node.Owner.State.CurrentAlliance != RaceLookingForTarget.GetData().State.CurrentAlliance)
          return false;
      }
      switch (Node.TypeData.Type)
      {
        case MetaMapNodeType.AttackFleet:
        case MetaMapNodeType.OutpostBuildingFleet:
        case MetaMapNodeType.TradeFleet:
        case MetaMapNodeType.ThoraxianHunterFleet:
        case MetaMapNodeType.SkirmisherFleet:
          return true;
        default:
          // Any other node type qualifies only if it is dockable and has at least one defense
          // armada.
          if (Node.TypeData.IsDockableNode && Node.DefenseArmadas.Count > 0)
            return true;
          return false;
      }
    });
  }
  
  public void UnloadExcessTextures()
  {
  }

  private static List<RaceType> workingRaceTypes = new List<RaceType>();
  private static readonly List<RaceType> tempList_GetRandomPirateRace = new List<RaceType>();
  /// <summary>
  /// Fills the shared static list and returns it, not a copy. Callers must finish with it before
  /// calling again, because the next call clears it.
  /// </summary>
  public List<RaceType> GetMercenaryEligibleRaces()
  {
    tempList_GetRandomPirateRace.Clear();

    DoForRacesMeeting(null, race =>
    {
      // A race is skipped if it is not spacefaring, is marked non-piratical, or already has a side
      // in the current combat. It is also skipped if it is dead and has no pirate base; a dead
      // race that still has a pirate base stays eligible.
      if (!race.IsSpacefaring || race.TypeData.IsNotPiratical || (Instance.CurrentCombat != null && Instance.CurrentCombat.GetSideForRace(race.TypeData.Type) != null) || (!race.GetIsStillAlive(true) && !GetHasPirateBaseOfRace(race.TypeData.Type)))
        return;
      tempList_GetRandomPirateRace.Add(race.TypeData.Type);
    });
    return tempList_GetRandomPirateRace;
  }
  private static readonly List<RaceType> tempStatic_GetRandomSpacefaringPotentialPiraticalRace = new List<RaceType>();
  private static readonly List<MetaMapNode> tempStatic_GetNodesMeeting = new List<MetaMapNode>();
  private static readonly List<Alien> tempStatic_GetBleaterFor = new List<Alien>();
  private static readonly List<RaceType> tempStatic_GetMercenaryEligibleRaces = new List<RaceType>();

  public bool GetAreThereAnyMercenaryEligibleRaces()
  {
    bool Result = GetMercenaryEligibleRaces().Count > 0;
    World.tempStatic_GetMercenaryEligibleRaces.Clear();
    return Result;
  }

  public RaceType GetRandomMercenaryEligibleRace(MersenneTwister Random)
  {
    List<RaceType> MercenaryRaces = GetMercenaryEligibleRaces();
    if (MercenaryRaces.Count <= 0)
      return RaceType.None;
    // Next(0, Count) draws an index into the list. The shared list is cleared once the race has
    // been read from it.
    RaceType raceType = MercenaryRaces[Random.Next(0, MercenaryRaces.Count)];
    MercenaryRaces.Clear();
    return raceType;
  }

  public bool PlayerIsInDispatch
  {
    get
    {
      // True only while the contract the player must fight is set and is a dispatch.
      return Instance.PlayerMustFight_Contract != null && Instance.PlayerMustFight_Contract.TypeData.IsDispatch;
    }
  }
  public bool GetDoesPlayerHaveOutsourceableOutpostOfType(MetaMapNodeType Type)
  {
    // Finds a node of the given type that the player owns and that has no outsourced contract yet.
    return Instance.GetDoesAnyNodeMeet(node =>
    {
      if (node.TypeData.Type != Type)
        return false;
      if (!node.GetIsPlayerOwned(true))
        return false;
      if (node.OutsourcedContract != null)
        return false;
      return true;
    });
  }

  private bool GetIsEligibleToJoinSolarAxisPact(RaceState Item)
  {
    bool foundAttitudeConflict;
    // The cheap checks run first: the race must have no alliance, be alive, own at least two
    // planets, be allowed to join the pact, and have its dislike factor below 100.
    if (Item.CurrentAlliance != AllianceType.None)
      return false;
    if (!Item.GetIsStillAlive(true))
      return false;
    if (Item.GetNumberOfOwnedPlanets(false) < 2)
      return false;
    if (!Item.GetCanJoinNonFederationAlliance(AllianceType.SolarAxisPact))
      return false;
    if (Item.InfluenceFactors[InfluenceFactorType.DislikeOfOtherMembersOfSolarAxisPact] >= 100f)
      return false;
    foundAttitudeConflict = false;
    // Any current pact member causes a conflict when either side's attitude toward the other is
    // below zero.
    DoForRacesMeeting(null, OtherItem =>
    {
      if (OtherItem.CurrentAlliance != AllianceType.SolarAxisPact)
        return;
      if (Item.GetAttitude(OtherItem.TypeData.Type) < 0f)
        foundAttitudeConflict = true;
      else if (OtherItem.GetAttitude(Item.TypeData.Type) < 0f)
        foundAttitudeConflict = true;
    });
    if (foundAttitudeConflict)
      return false;
    return true;
  }

  public void DoScaryMurdererAndImpressiveMurdererLogic(RaceType Victim, bool DoPredictionOnly)
  {
    // The victim is skipped. Andor and Peltian shift ScaryMurderer by 40, Burlust and Thoraxian
    // shift ImpressiveMurderer by 20, and all other races are left unchanged. DoPredictionOnly is
    // passed on to ShiftInfluence.
    Instance.DoForRacesMeeting(null, race =>
    {
      if (race.TypeData.Type == Victim)
        return;
      switch (race.TypeData.Type)
      {
        case RaceType.Andor:
        case RaceType.Peltian:
          race.ShiftInfluence(InfluenceFactorType.ScaryMurderer, 40f, DoPredictionOnly);
          break;
        case RaceType.Burlust:
        case RaceType.Thoraxian:
          race.ShiftInfluence(InfluenceFactorType.ImpressiveMurderer, 20f, DoPredictionOnly);
          break;
      }
    });
  }

  public AndorPartyType AndorRulingParty
  {
    get
    {
      // An explicitly stored party wins. Otherwise the first speaker that speaks for a party is
      // used, and Abstainers is returned when no speaker does.
      if (this._AndorRulingParty != AndorPartyType.None)
        return this._AndorRulingParty;
      for (int index = 0; index < this.AndorPartySpeakers.Count; ++index)
      {
        Alien andorPartySpeaker = this.AndorPartySpeakers[index];
        if (andorPartySpeaker.AndorIsSpeakerFor != AndorPartyType.None)
          return andorPartySpeaker.AndorIsSpeakerFor;
      }
      return AndorPartyType.Abstainers;
    }
  }
  private static readonly List<AndorPartyType> tempStatic_KillRandomAndorParliamentMember = new List<AndorPartyType>();
  private static readonly List<AndorPartyType> tempStatic_GetAndorPartiesSortedBySize = new List<AndorPartyType>();

  // This method calculates the number of player-owned outposts in a game.
  public int GetNumberOfPlayerOwnedOutposts()
  {
    // Initialize a variable to store the number of player-owned nodes.
    int numberOfPlayerOwnedNodes = 0;

    // Iterate over all nodes in the game.
    this.DoForNodesMeeting(null, node =>
    {
      // Check if the node is player-owned.
      if (node.GetIsPlayerOwned(true))
      {
        // Increment the count if the node is player-owned.
        ++numberOfPlayerOwnedNodes;
      }
    });

    // Return the total number of player-owned outposts.
    return numberOfPlayerOwnedNodes;
  }

  public float GetMetaMapContextualSoundMultiplier(Vector2 point, MetamapSoundType SoundType)
  {
    // The audible radius starts at 500. It is doubled to 1000 for bombing and ground fighting and
    // tripled to 1500 for ship explosions. Major explosion events skip the distance step and
    // always return 1.
    int audibleRadius = 500;
    switch (SoundType)
    {
      case MetamapSoundType.MajorExplosionEvents:
        return 1f;
      case MetamapSoundType.PlanetsBombing:
      case MetamapSoundType.PlanetGroundFighting:
        audibleRadius += audibleRadius;
        break;
      case MetamapSoundType.ShipsExploding:
        audibleRadius += audibleRadius + audibleRadius;
        break;
    }
    float volume = 1f;
    float minimumVolume = 0.2f;
    int Dist = point.GetDistanceTo(ZenmevelPoint.Create(Game.Instance.ViewportCenterX, Game.Instance.ViewportCenterY), false);
    // Volume falls linearly from 1 at the viewport center to 0.2 at the radius and stays at 0.2
    // beyond it. For example, at distance 250 with radius 500 the volume is 0.2 + 0.8 × 0.5 = 0.6.
    if (Dist < audibleRadius)
      volume = minimumVolume + (1f - minimumVolume) * ((float) (audibleRadius - Dist) / (float) audibleRadius);
    else
      volume = minimumVolume;
    // Ship explosions are then scaled by 0.4, so their volume runs from 0.08 to 0.4.
    if (SoundType == MetamapSoundType.ShipsExploding)
      volume *= 0.4f;
    return volume;
  }

  public static readonly ZenmevelProfilingStopwatchSet ProfilingStopwatchSet = ZenmevelProfilingStopwatchSet.Create();
  /// <summary>
  /// Profiling in UpdateAllCurrentlyUnderAttackValues runs only when this level is at least
  /// BasicPerStepStuff.
  /// </summary>
  internal static readonly ProfilingLevel DoProfilingLevel = ProfilingLevel.None;
  public void UpdateAllCurrentlyUnderAttackValues()
  {
    if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
      World.ProfilingStopwatchSet.StartRecordingAgainstSample("UpdateAllCurrentlyUnderAttackValues");
    // The three passes each run over every node before the next pass starts. This way the in-loop
    // step on any node sees every node's pre-loop state already set up.
    this.DoForNodesMeeting(null, node => node.DoUpdateUnderAttackCount_PreLoopLogic());
    this.DoForNodesMeeting(null, node => node.DoUpdateUnderAttackCount_InLoopLogic(null, null, null));
    this.DoForNodesMeeting(null, node => node.DoUpdateUnderAttackCount_PostLoopLogic());
    if (World.DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
      World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("UpdateAllCurrentlyUnderAttackValues");
  }

  public float GetPlayerSecurityGoonPowerMultiplier()
  {
    // The hull and shield multipliers of the RaceType.None state are recalculated before its
    // auto-resolve multiplier is read, and the result is floored at 1.
    RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers(false);
    float multiplier = RaceType.None.GetData().State.GetShipAutoResolveMultiplier(ShipGroup.Normal);
    if (multiplier < 1f)
      multiplier = 1f;
    return multiplier;
  }

  public bool GetIsTradeRouteValid(MetaMapNode planet1, MetaMapNode planet2, PlanetRawResourceType originResource, PlanetRawResourceType destinationResource, bool IsForProposedRoute)
  {
    if (planet1.Owner == planet2.Owner)
      return false;
    if (originResource == destinationResource)
      return false;
    // For a proposed route, the new route is added to each side's current count. For example, with
    // 2 existing routes and a max of 3, the total is 3, which is allowed; with 3 existing routes
    // the total is 4, which is refused. An existing route is allowed while its count equals the
    // max.
    int extraRoute = 0;
    if (IsForProposedRoute)
      ++extraRoute;
    if (planet1.GetOutgoingTradeRouteCount(originResource) + extraRoute > planet1.GetOutgoingTradeRouteMax(originResource))
      return false;
    if (planet2.GetOutgoingTradeRouteCount(destinationResource) + extraRoute > planet2.GetOutgoingTradeRouteMax(destinationResource))
      return false;
    // A route is refused if either owner is attacking the other.
    if (planet1.Owner.State.GetIsAttacking(planet2.Owner.State))
      return false;
    if (planet2.Owner.State.GetIsAttacking(planet1.Owner.State))
      return false;
    if (IsForProposedRoute)
    {
      bool foundMatch = false;
      // A proposed route is refused if planet1 already has a route with planet2 that carries the
      // same pair of resources in either direction.
      planet1.DoForTradeRoutes((route, Other, IncomingResource, OutgoingResource) =>
      {
        if (Other != planet2)
          return ProcessorDelegateReturnType.Continue;
        if (IncomingResource == destinationResource && OutgoingResource == originResource)
        {
          foundMatch = true;
          return ProcessorDelegateReturnType.Break;
        }
        if (IncomingResource != originResource || OutgoingResource != destinationResource)
          return ProcessorDelegateReturnType.Continue;
        foundMatch = true;
        return ProcessorDelegateReturnType.Break;
      });
      if (foundMatch)
        return false;
    }
    return true;
  }

  public void RemoveNode(int index)
  {
    // An index outside the node list is ignored.
    if (index < 0 || index >= this.AllMetaMapNodes.Count)
      return;
    this.RemoveNode(this.AllMetaMapNodes[index]);
  }

  public void RemoveNode(MetaMapNode Node)
  {
    this.UpdateListMembership(Node, true);
  }

  public void AddNode(MetaMapNode Node)
  {
    this.UpdateListMembership(Node, false);
  }

  public void UpdateListMembership(MetaMapNode Node, bool IsRemovingInsteadOfAdding)
  {
    // Nodes are added to AllPlanets only when they are major-dockable, and every node is added to
    // AllMetaMapNodes. On removal, the node is taken out of both lists whatever its type.
    this.Helper_UpdateListMembership(Node, IsRemovingInsteadOfAdding, (List<MetaMapNode>) this.AllPlanets, Node.TypeData.IsMajorDockableNode);
    this.Helper_UpdateListMembership(Node, IsRemovingInsteadOfAdding, (List<MetaMapNode>) this.AllMetaMapNodes, true);
  }

  public void Helper_UpdateListMembership(MetaMapNode Node, bool IsRemovingInsteadOfAdding, List<MetaMapNode> List, bool ShouldBePresent)
  {
    if (IsRemovingInsteadOfAdding)
    {
      if (!List.Contains(Node))
        return;
      List.Remove(Node);
    }
    else
    {
      // Adding skips nodes that should not be present and nodes already in the list, so a node is
      // never listed twice.
      if (!ShouldBePresent || List.Contains(Node))
        return;
      List.Add(Node);
    }
  }

  public AbilityUseResultType GetCanPlayerCreateNewArmada(AbilityType creationType)
  {
    MetaMapNode planet;
    return this.GetCanPlayerCreateNewArmada(creationType, out planet, null);
  }
  
  public AbilityUseResultType GetCanPlayerCreateNewArmada(
    AbilityType creationType,
    out MetaMapNode planet,
    AbilityUseResult ResultOrNull)
  {
    // The first failing check decides the result, and Unknown is returned when no check fails.
    // Each live check is followed by a check of ResultOrNull: a result produced elsewhere that
    // already holds that failure type forces the same failure, even if the live check passes.
    planet = Instance.PlayerRace.GetData().State.GetMostCompatibleOwnedPlanet();
    if (planet == null)
      return AbilityUseResultType.NodeNotFound;
    if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.NodeNotFound)
      return AbilityUseResultType.NodeNotFound;
    // The player's armada total must stay below the betrayal-controlled armada cap.
    if ((long) Instance.PlayerRace.GetData().State.GetTotalArmadas() >= (long) Instance.PlayerRace.GetData().State.GetBetrayalControlledRaceArmadaCap())
      return AbilityUseResultType.BetrayalControlledArmadaCapAlreadyReached;
    if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.BetrayalControlledArmadaCapAlreadyReached)
      return AbilityUseResultType.BetrayalControlledArmadaCapAlreadyReached;
    switch (creationType)
    {
      case AbilityType.Betrayal_CreateArmadaViaCredit:
        // Creating an armada through credit needs 10000 credits. Creating one through resources
        // needs 1500 Terbium and 1500 Uranium.
        if (Instance.Credit < 10000f)
          return AbilityUseResultType.CreditsInsufficient;
        if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.CreditsInsufficient)
          return AbilityUseResultType.CreditsInsufficient;
        break;
      case AbilityType.Betrayal_CreateArmadaViaResources:
        if (Instance.PlayerResourceCargo[PlanetRawResourceType.Terbium] < 1500)
          return AbilityUseResultType.ResourcesInsufficient;
        if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.ResourcesInsufficient)
          return AbilityUseResultType.ResourcesInsufficient;
        if (Instance.PlayerResourceCargo[PlanetRawResourceType.Uranium] < 1500)
          return AbilityUseResultType.ResourcesInsufficient;
        if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.ResourcesInsufficient)
          return AbilityUseResultType.ResourcesInsufficient;
        break;
    }
    return AbilityUseResultType.Unknown;
  }
  
  public AbilityUseResultType GetCanPlayerImproveArmadaBy(
    ref int AmountToImproveBy,
    AbilityType improvementType,
    Armada armada,
    AbilityUseResult ResultOrNull)
  {
    if (armada == null)
      return AbilityUseResultType.ArmadaNotFound;
    if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.ArmadaNotFound)
      return AbilityUseResultType.ArmadaNotFound;
    // The armada's base power plus its queued upgrades is capped at 100. When that cap is already
    // reached, the amount is set to 0.
    if (armada.BasePowerLevel + armada.PlayerOnly_QueuedUpgrades >= 100)
    {
      AmountToImproveBy = 0;
      return AbilityUseResultType.ArmadaAlreadyFull;
    }
    if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.ArmadaAlreadyFull)
    {
      AmountToImproveBy = 0;
      return AbilityUseResultType.ArmadaAlreadyFull;
    }
    // AmountToImproveBy is passed by ref and is clamped before the cost checks, so the caller sees
    // the clamped amount even when a check fails. For example, with base 60, queued 30 and a
    // request of 20, the amount becomes 10. That costs 1500 Xenotime, or 3000 credits.
    if (AmountToImproveBy + armada.BasePowerLevel + armada.PlayerOnly_QueuedUpgrades > 100)
      AmountToImproveBy = 100 - armada.BasePowerLevel - armada.PlayerOnly_QueuedUpgrades;
    switch (improvementType)
    {
      case AbilityType.Betrayal_ImproveArmadaViaResources:
        if (Instance.PlayerResourceCargo[PlanetRawResourceType.Xenotime] < 150 * AmountToImproveBy)
          return AbilityUseResultType.ResourcesInsufficient;
        if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.ResourcesInsufficient)
          return AbilityUseResultType.ResourcesInsufficient;
        break;
      case AbilityType.Betrayal_ImproveArmadaViaCredit:
        if ((double) Instance.Credit < (double) (300 * AmountToImproveBy))
          return AbilityUseResultType.CreditsInsufficient;
        if (ResultOrNull != null && !ResultOrNull.IsBeingGeneratedByThisProcess && ResultOrNull.ResultType == AbilityUseResultType.CreditsInsufficient)
          return AbilityUseResultType.CreditsInsufficient;
        break;
    }
    return AbilityUseResultType.Unknown;
  }

  public int GetNumberOfPlayerTechs()
  {
    int count = 0;
    // Counts the techs the player owns from SolettaArray up to, but not including, Length. Enum
    // values below SolettaArray are never visited.
    for (TechType index = TechType.SolettaArray; index < TechType.Length; ++index)
    {
      if (Instance.PlayerTechs[index])
        ++count;
    }
    return count;
  }
}
