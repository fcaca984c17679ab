/*
 * Answers queries over the world's races and map nodes: it picks random races by liveness,
 * attitude and war filters, finds the home fleet, contracts and special nodes, and ranks, sorts
 * and filters races or nodes by caller-supplied delegates. The random race pickers share
 * workingRaceTypes. Each one clears the list, fills it with candidates, draws one entry with
 * Configuration.PermanentRandom and clears it again. GetRacesMeeting and GetNodesMeeting return
 * reused scratch lists, so a caller holding a result sees it overwritten by the next call.
 * HandlePrimarySimPerTurnStuff times one step per set flag and keeps the ten most recent timings.
 */
using System;
using System.Collections.Generic;

public partial class World
{
  /// <summary>
  /// Obtains a random living race. Can be null.
  /// </summary>
  public RaceType GetRandomLivingNormalRace( bool CanIncludeSecondaryFactors )
  {
    // workingRaceTypes is shared scratch state, so it is cleared before filling to drop any
    // leftovers and cleared again after the pick so the next caller starts empty.
    workingRaceTypes.Clear();
    // A null evaluator makes DoForRacesMeeting pass every race to the delegate, so all filtering
    // happens inside it: dead, obscura-invaded and betrayal-controlled races are skipped.
    this.DoForRacesMeeting( null, delegate (RaceState race)
    {
      if ( !race.GetIsStillAlive( CanIncludeSecondaryFactors ) )
        return;
      if ( race.IsObscuraInvadedRace )
        return;
      if ( race.IsBetrayalControlledRace )
        return;
      workingRaceTypes.Add( race.TypeData.Type );
    } );
    // With no candidates the method returns RaceType.None rather than indexing an empty list.
    if ( workingRaceTypes.Count <= 0 )
      return RaceType.None;
    RaceType raceType = workingRaceTypes[Configuration.PermanentRandom.Next( 0, workingRaceTypes.Count )];
    workingRaceTypes.Clear();
    return raceType;
  }

  /// <summary>
  /// Obtains a random living race. Can be null.
  /// </summary>
  public RaceType GetRandomLivingRace( bool CanIncludeSecondaryFactors )
  {
    workingRaceTypes.Clear();
    // Same flow as GetRandomLivingNormalRace, but obscura-invaded and betrayal-controlled races
    // stay eligible as long as they are alive.
    this.DoForRacesMeeting( null, delegate ( RaceState race )
    {
      if ( !race.GetIsStillAlive( CanIncludeSecondaryFactors ) )
        return;
      workingRaceTypes.Add( race.TypeData.Type );
    } );
    if ( workingRaceTypes.Count <= 0 )
      return RaceType.None;
    RaceType raceType = workingRaceTypes[Configuration.PermanentRandom.Next( 0, workingRaceTypes.Count )];
    workingRaceTypes.Clear();
    return raceType;
  }

  /// <summary>
  /// Obtains an antagonist to the specififed race. Can be null. Must be alive.
  /// </summary>
  public RaceType GetRandomAntagonistRace( RaceType RaceTypeToFindAntagonistOf, int AntagonistCutoff, int ArmadasMustHave, bool MustNotBeInFederation, bool MustNotBeObscura )
  {
    workingRaceTypes.Clear();
    for ( int index = 0; index < Instance.Races.Count; ++index )
    {
      RaceState race = Instance.Races[index];
      // A candidate must differ from the target, pass the optional federation and obscura
      // exclusions, and not be betrayal-controlled. It must also hold at least ArmadasMustHave
      // armadas, and either have an attitude toward the target at or below AntagonistCutoff or be
      // attacking, or be attacked by, the target. Example: with cutoff -20, attitude -30, no
      // fighting and 2 armadas against a minimum of 1, the race qualifies; with attitude 10 and no
      // fighting, it does not.
      if ( race.TypeData.Type != RaceTypeToFindAntagonistOf && (!MustNotBeInFederation || race.CurrentAlliance != AllianceType.Federation) && (!MustNotBeObscura || !race.IsObscuraInvadedRace) && !race.IsBetrayalControlledRace && ( (race.GetAttitude( RaceTypeToFindAntagonistOf ) <= AntagonistCutoff || RaceTypeToFindAntagonistOf.GetData().State.GetIsAttacking( race ) || race.GetIsAttacking( RaceTypeToFindAntagonistOf.GetData().State ) ) && race.GetTotalArmadas() >= ArmadasMustHave ) )
        workingRaceTypes.Add( race.TypeData.Type );
    }
    if ( workingRaceTypes.Count <= 0 )
      return RaceType.None;
    RaceType raceType = workingRaceTypes[Configuration.PermanentRandom.Next( 0, workingRaceTypes.Count )];
    workingRaceTypes.Clear();
    return raceType;
  }

  /// <summary>
  /// Obtains an antagonist to the specififed race. Can be null. Must be alive.
  /// </summary>
  public RaceType GetRandomAntagonistRaceWithRCIAtLeastThatCanBeReduced( RaceType RaceTypeToFindAntagonistOf, int AntagonistCutoff, int ArmadasMustHave, RCIBarType Bar, RCIImpact Impact, int MinValue, bool MustNotBeInFederation, bool MustNotBeObscura )
  {
    workingRaceTypes.Clear();
    for ( int index = 0; index < Instance.Races.Count; ++index )
    {
      RaceState race = Instance.Races[index];
      // Same antagonist filter as GetRandomAntagonistRace; passing it only makes the race eligible
      // for the RCI check below.
      if ( race.TypeData.Type != RaceTypeToFindAntagonistOf && ( !MustNotBeInFederation || race.CurrentAlliance != AllianceType.Federation ) && (!MustNotBeObscura || !race.IsObscuraInvadedRace) && !race.IsBetrayalControlledRace && ((race.GetAttitude(RaceTypeToFindAntagonistOf) <= AntagonistCutoff || RaceTypeToFindAntagonistOf.GetData().State.GetIsAttacking(race) || race.GetIsAttacking(RaceTypeToFindAntagonistOf.GetData().State)) && race.GetTotalArmadas() >= ArmadasMustHave))
      {
        // The race also needs a node returned by its reducible-RCI lookup for this Bar and Impact.
        // If the lookup gives null or a node whose impact is below MinValue, the race is skipped.
        MetaMapNode nodeWithHighestRciBarImpact = race.GetPlanetWithHighestThatCanBeReduced( Bar, Impact );
        if (nodeWithHighestRciBarImpact != null && nodeWithHighestRciBarImpact.GetRCIImpact(Bar, Impact) >= MinValue)
          workingRaceTypes.Add( race.TypeData.Type );
      }
    }
    if ( workingRaceTypes.Count <= 0 )
      return RaceType.None;
    RaceType raceType = workingRaceTypes[Configuration.PermanentRandom.Next( 0, workingRaceTypes.Count )];
    workingRaceTypes.Clear();
    return raceType;
  }

  /// <summary>
  /// Obtains a friend to the specififed race. Can be null. Must be alive.
  /// </summary>
  public RaceType GetRandomFriendlyRace( RaceType RaceTypeToFindFriendOf, int FriendCutoff, int ArmadasMustHave )
  {
    workingRaceTypes.Clear();
    for ( int index = 0; index < Instance.Races.Count; ++index )
    {
      RaceState race = Instance.Races[index];
      // A friend needs attitude at or above FriendCutoff, no attack in either direction and enough
      // armadas; unlike the antagonist pickers, there are no federation, obscura or betrayal
      // checks.
      if ( race.TypeData.Type != RaceTypeToFindFriendOf && race.GetAttitude( RaceTypeToFindFriendOf ) >= FriendCutoff && ( !RaceTypeToFindFriendOf.GetData().State.GetIsAttacking( race ) && !race.GetIsAttacking(RaceTypeToFindFriendOf.GetData().State)) && race.GetTotalArmadas() >= ArmadasMustHave )
        workingRaceTypes.Add( race.TypeData.Type );
    }
    if ( workingRaceTypes.Count <= 0 )
      return RaceType.None;
    RaceType raceType = workingRaceTypes[Configuration.PermanentRandom.Next( 0, workingRaceTypes.Count )];
    workingRaceTypes.Clear();
    return raceType;
  }

  public void HandlePrimarySimPerTurnStuff( int SimLoopNumber )
  {
    // This is set before the flag check, so it updates on every call even when the handling is
    // skipped.
    this.IsCurrentlyInNonPrimarySimStep = SimLoopNumber > 0;
    if ( !this.DoHandlingOfPrimarySimPerTurnStuff )
      return;
    // Clearing the flag means the timed block runs at most once each time the flag is set to true.
    this.DoHandlingOfPrimarySimPerTurnStuff = false;
    // Resetting before starting makes the measured time cover only this step.
    ZenmevelDebugging.ResetStopwatch();
    ZenmevelDebugging.StartStopwatch();
    try
    {
    }
    catch ( Exception ex )
    {
      // The exception is logged and not rethrown, so the stopwatch stop and timing bookkeeping
      // below still run.
      ZenmevelDebugging.ZenmevelDebugLogSingleLine( ex.ToString(), Verbosity.Displayed );
    }
    ZenmevelDebugging.StopStopwatch();
    // The newest timing goes to index 0, so the list is ordered newest first.
    Game.perfLog_RecentAITimes.Insert( 0, ZenmevelDebugging.GetStopwatchMilliseconds() );
    // Trimming from the end down to index 10 keeps the ten newest entries; with 11 entries, only
    // index 10 is removed.
    for ( int index = Game.perfLog_RecentAITimes.Count - 1; index >= 10; --index )
      Game.perfLog_RecentAITimes.RemoveAt( index );
    ZenmevelDebugging.ResetStopwatch();
  }

  /// <summary>
  /// Obtains the home fleet node, if it exists. Expensive. VERY HIGH SPEED IF CALLING THIS IN FOR LOOPS YOU NEED TO CACHE THE RESULT!
  /// </summary>
  public MetaMapNode GetHomeFleet()
  {
    // Linear scan that returns the first node typed HomeFleet, or null when there is none.
    for ( int index = 0; index < Instance.AllMetaMapNodes.Count; ++index )
    {
      MetaMapNode node = Instance.AllMetaMapNodes[index];
      if ( node.TypeData.Type == MetaMapNodeType.HomeFleet )
        return node;
    }
    return null;
  }

  /// <summary>
  /// Obtains the planet that the player's home fleet is docked at, if it is docked. -- expensive if there are many planets!
  /// </summary>
  public MetaMapNode GetHomeFleetDockedNode( bool RequireMajorNode = false, bool RequireMarketNode = false )
  {
    MetaMapNode homeFleet = this.GetHomeFleet();
    if ( homeFleet == null )
      return null;
    // Both flags are forwarded unchanged to the fleet node's own docked-node lookup.
    return homeFleet.GetNodeIsDockedAt( RequireMajorNode, RequireMarketNode );
  }

  /// <summary>
  /// Obtains the node nearest to the home fleet that is a major or market node, and that is not hostile towards the player
  /// </summary>
  public MetaMapNode GetHomeFleetNearestDockableNode()
  {
    MetaMapNode homeFleet = this.GetHomeFleet();
    if ( homeFleet == null )
      return null;
    return homeFleet.GetNearestDockableNode();
  }

  /// <summary>
  /// Obtains the planet that was destroyed by Hydral. -- expensive if there are more than a couple planets!
  /// </summary>
  public MetaMapNode GetDestroyedHydralPlanetOrBlackMarket()
  {
    // Two full passes give priority to a DestroyedHydralPlanet anywhere in the list; only when
    // none exists is the first BlackMarket node returned.
    for ( int index = 0; index < Instance.AllMetaMapNodes.Count; ++index )
    {
      MetaMapNode node = Instance.AllMetaMapNodes[index];
      if ( node.TypeData.Type == MetaMapNodeType.DestroyedHydralPlanet )
        return node;
    }
    for ( int index = 0; index < Instance.AllMetaMapNodes.Count; ++index )
    {
      MetaMapNode node = Instance.AllMetaMapNodes[index];
      if ( node.TypeData.Type == MetaMapNodeType.BlackMarket )
        return node;
    }
    return null;
  }

  /// <summary>
  /// Expensive. VERY HIGH SPEED IF CALLING THIS IN FOR LOOPS YOU NEED TO CACHE THE RESULT!
  /// </summary>
  public Contract FindContractByID( int ContractID )
  {
    MetaMapNode ContractOrigin;
    // Convenience overload that discards the origin node.
    return this.FindContractByID( ContractID, out ContractOrigin );
  }

  public Contract FindContractByID( int ContractID, out MetaMapNode ContractOrigin )
  {
    // Every node's contract list is scanned in order, and the first contract whose PrimaryKeyID
    // matches wins.
    for ( int index = 0; index < Instance.AllMetaMapNodes.Count; ++index )
    {
      MetaMapNode node = Instance.AllMetaMapNodes[index];
      for ( int i = 0; i < node.Contracts.Count; ++i )
      {
        Contract contract = node.Contracts[i];
        if ( contract.PrimaryKeyID == ContractID )
        {
          ContractOrigin = node;
          return contract;
        }
      }
    }    
    // Contracts not held by any node are still found through PlayerMustFight_Contract, whose
    // origin is reported as its ParentNode.
    if ( this.PlayerMustFight_Contract != null && this.PlayerMustFight_Contract.PrimaryKeyID == ContractID )
    {
      ContractOrigin = this.PlayerMustFight_Contract.ParentNode;
      return this.PlayerMustFight_Contract;
    }
    // The out parameter must be assigned on every path, so a miss reports null for both the origin
    // and the result.
    ContractOrigin = null;
    return null;
  }

  public AbilityUseResultType GetCanTakeOutLoan(AbilityUseResult Result)
  {
    // The home fleet must be docked at a market node; a major node is not required.
    if (World.Instance.GetHomeFleetDockedNode(false, true) == null)
      return AbilityUseResultType.HomeFleetNotDocked;
    // A result produced by a different process that already recorded HomeFleetNotDocked keeps that
    // outcome. Unknown is returned when neither check blocks the loan.
    if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.HomeFleetNotDocked)
      return AbilityUseResultType.HomeFleetNotDocked;
    return AbilityUseResultType.Unknown;
  }

  public List<RaceState> GetRacesMeeting( RaceState.EvaluatorDelegate evaluator )
  {
    // This scratch list is reused on every call and returned directly, so callers must copy it
    // before calling again.
    this.tempStatic_GetRacesMeeting.Clear();
    for ( int index = 0; index < this.Races.Count; ++index )
    {
      RaceState race = this.Races[index];
      if ( evaluator.Invoke( race ) )
        this.tempStatic_GetRacesMeeting.Add( race );
    }
    return this.tempStatic_GetRacesMeeting;
  }

  public void DoForRacesMeeting( RaceState.EvaluatorDelegate evaluator, RaceState.ProcessorDelegate processor )
  {
    for ( int index = 0; index < this.Races.Count; ++index )
    {
      RaceState race = this.Races[index];
      // A null evaluator means the processor runs for every race.
      if ( evaluator == null || evaluator.Invoke( race ) )
        processor.Invoke( race );
    }
  }

  public double GetRaceTopscoreD( RaceState.DoubleScoreDelegate evaluator )
  {
    return this.GetRaceTopscoreD( this.Races, evaluator );
  }

  public double GetRaceTopscoreD( List<RaceState> WorkingRaces, RaceState.DoubleScoreDelegate evaluator )
  {
    // The top score starts at 0, so an empty list or all-negative scores return 0; for example,
    // scores -3 and -1 give 0.
    double topScore = 0.0;
    double score = 0.0;
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState workingRace = WorkingRaces[index];
      score = evaluator.Invoke( workingRace );
      if ( score > topScore )
        topScore = score;
    }
    return topScore;
  }

  public RaceState GetRaceWithBestScoreD( RaceState.DoubleScoreDelegate evaluator )
  {
    return this.GetRaceWithBestScoreD( this.Races, evaluator );
  }

  /// <summary>
  /// The best score starts at 0 and the comparison is strict, so null is returned unless some score
  /// is positive, and ties keep the earliest race. For example, scores 0, 5, 5 return the second
  /// race.
  /// </summary>
  public RaceState GetRaceWithBestScoreD( List<RaceState> WorkingRaces, RaceState.DoubleScoreDelegate evaluator )
  {
    RaceState raceState = null;
    double bestScore = 0.0;
    double score = 0.0;
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState workingRace = WorkingRaces[index];
      score = evaluator.Invoke( workingRace );
      if (score > bestScore)
      {
        raceState = workingRace;
        bestScore = score;
      }
    }
    return raceState;
  }

  public int GetRankOfRaceD( RaceState RaceToCheck, RaceState.DoubleScoreDelegate evaluator )
  {
    return this.GetRankOfRaceD( RaceToCheck, this.Races, evaluator );
  }

  /// <summary>
  /// The rank is 1 plus the number of other races with a strictly higher score, so tied races share
  /// a rank. For scores 7, 9, 7, 3, a race scoring 7 is rank 2. RaceToCheck does not need to be in
  /// WorkingRaces.
  /// </summary>
  public int GetRankOfRaceD( RaceState RaceToCheck, List<RaceState> WorkingRaces, RaceState.DoubleScoreDelegate evaluator )
  {
    double scoreOfRaceToCheck = evaluator.Invoke( RaceToCheck );
    int rank = 1;
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState raceState = WorkingRaces[index];
      if ( raceState != RaceToCheck && evaluator.Invoke( raceState ) > scoreOfRaceToCheck)
        ++rank;
    }
    return rank;
  }

  public void SortAndEliminateRacesByScoreD( List<RaceState> WorkingRaces, int KeepOnlyThisMany, bool SortAsc, RaceState.DoubleScoreDelegate evaluator)
  {
    // This reference check refuses the master race list, because sorting and trimming it would
    // reorder and shrink World.Races itself; it logs and returns instead.
    if ( WorkingRaces == Races )
    {
      ZenmevelDebugging.ZenmevelDebugLogSingleLine( "SortAndEliminateRacesByScore called for World.Instance.Races -- that's a no-no!", Verbosity.Displayed );
      return;
    }
    // Each score is evaluated once and cached on the race, so the comparator does not re-run the
    // evaluator. The cached field is overwritten by every call.
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState workingRace = WorkingRaces[index];
      workingRace.WorkingScoreForSortOnlyD = evaluator.Invoke( workingRace );
    }
    WorkingRaces.Sort( (Left, Right) =>
    {
      // SortAsc false sorts descending, and trimming from the end keeps the first
      // KeepOnlyThisMany. Example: descending scores 4, 9, 1 with a keep count of 2 leave 9, 4.
      return !SortAsc ? Right.WorkingScoreForSortOnlyD.CompareTo( Left.WorkingScoreForSortOnlyD ) : Left.WorkingScoreForSortOnlyD.CompareTo( Right.WorkingScoreForSortOnlyD );
    } );
    // The Count > 0 guard stops the loop at an empty list, so a negative KeepOnlyThisMany empties
    // it without error.
    while ( WorkingRaces.Count > KeepOnlyThisMany && WorkingRaces.Count > 0 )
      WorkingRaces.RemoveAt( WorkingRaces.Count - 1 );
  }

  public int GetRaceTopscoreI( RaceState.IntScoreDelegate evaluator )
  {
    return this.GetRaceTopscoreI( this.Races, evaluator );
  }

  public int GetRaceTopscoreI( List<RaceState> WorkingRaces, RaceState.IntScoreDelegate evaluator )
  {
    // Integer counterpart of GetRaceTopscoreD with the same rules: it starts at 0 and returns 0
    // when nothing is positive.
    int topScore = 0;
    int score = 0;
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState workingRace = WorkingRaces[index];
      score = evaluator.Invoke( workingRace );
      if ( score > topScore )
        topScore = score;
    }
    return topScore;
  }

  public RaceState GetRaceWithBestScoreI( RaceState.IntScoreDelegate evaluator )
  {
    return this.GetRaceWithBestScoreI( this.Races, evaluator );
  }

  public RaceState GetRaceWithBestScoreI( List<RaceState> WorkingRaces, RaceState.IntScoreDelegate evaluator )
  {
    RaceState raceState = null;
    // Integer counterpart of GetRaceWithBestScoreD: it returns null unless some score is above 0,
    // and the earliest race wins ties.
    int bestScore = 0;
    int score = 0;
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState workingRace = WorkingRaces[index];
      score = evaluator.Invoke( workingRace );
      if (score > bestScore)
      {
        raceState = workingRace;
        bestScore = score;
      }
    }
    return raceState;
  }

  public int GetRankOfRaceI( RaceState RaceToCheck, RaceState.IntScoreDelegate evaluator )
  {
    return this.GetRankOfRaceI( RaceToCheck, this.Races, evaluator );
  }

  public int GetRankOfRaceI( RaceState RaceToCheck, List<RaceState> WorkingRaces, RaceState.IntScoreDelegate evaluator )
  {
    // Integer counterpart of GetRankOfRaceD: only strictly higher scores push the rank down.
    int scoreOfRaceToCheck = evaluator.Invoke( RaceToCheck );
    int rank = 1;
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState raceState = WorkingRaces[index];
      if ( raceState != RaceToCheck && evaluator.Invoke( raceState ) > scoreOfRaceToCheck)
        ++rank;
    }
    return rank;
  }

  public void SortAndEliminateRacesByScoreI( List<RaceState> WorkingRaces, int KeepOnlyThisMany, bool SortAsc, RaceState.IntScoreDelegate evaluator)
  {
    // Same guard as the double version; WorkingScoreForSortOnlyI is the separate cache field used
    // here.
    if ( WorkingRaces == Races )
    {
      ZenmevelDebugging.ZenmevelDebugLogSingleLine( "SortAndEliminateRacesByScore called for World.Instance.Races -- that's a no-no!", Verbosity.Displayed );
      return;
    }
    for ( int index = 0; index < WorkingRaces.Count; ++index )
    {
      RaceState workingRace = WorkingRaces[index];
      workingRace.WorkingScoreForSortOnlyI = evaluator.Invoke( workingRace );
    }
    WorkingRaces.Sort( (Left, Right) =>
    {
      return !SortAsc ? Right.WorkingScoreForSortOnlyI.CompareTo( Left.WorkingScoreForSortOnlyI ) : Left.WorkingScoreForSortOnlyI.CompareTo( Right.WorkingScoreForSortOnlyI );
    } );
    while ( WorkingRaces.Count > KeepOnlyThisMany && WorkingRaces.Count > 0 )
      WorkingRaces.RemoveAt( WorkingRaces.Count - 1 );
  }

  public int GetCountOfRacesMeeting( RaceState.EvaluatorDelegate evaluator )
  {
    // Every race is evaluated; for an early exit, GetDoesAnyRaceMeet stops at the first match.
    int count = 0;
    for ( int index = 0; index < this.Races.Count; ++index )
    {
      RaceState race = this.Races[index];
      if ( evaluator.Invoke( race ) )
        ++count;
    }
    return count;
  }

  public bool GetDoesAnyRaceMeet( RaceState.EvaluatorDelegate evaluator )
  {
    for ( int index = 0; index < this.Races.Count; ++index )
    {
      RaceState race = this.Races[index];
      if ( evaluator.Invoke( race ) )
        return true;
    }
    return false;
  }

  public RaceState GetFirstRaceThatMeets( RaceState.EvaluatorDelegate evaluator )
  {
    for ( int index = 0; index < this.Races.Count; ++index )
    {
      RaceState race = this.Races[index];
      if ( evaluator.Invoke( race ) )
        return race;
    }
    return null;
  }

  public List<MetaMapNode> GetNodesMeeting( MetaMapNode.EvaluatorDelegate Evaluator )
  {
    // The list is static and shared by every World, and the node helpers below all go through it.
    World.tempStatic_GetNodesMeeting.Clear();
    for ( int index = 0; index < this.AllMetaMapNodes.Count; ++index )
    {
      MetaMapNode node = this.AllMetaMapNodes[index];
      if ( Evaluator.Invoke( node ) )
        World.tempStatic_GetNodesMeeting.Add( node );
    }
    return World.tempStatic_GetNodesMeeting;
  }

  public MetaMapNode GetRandomNodeThatMeets( MetaMapNode.EvaluatorDelegate Evaluator )
  {
    List<MetaMapNode> nodesMeeting = this.GetNodesMeeting( Evaluator );
    // nodesMeeting and tempStatic_GetNodesMeeting are the same list; it is cleared after the pick
    // so the scratch list does not keep the matched nodes.
    MetaMapNode metaMapNode = World.tempStatic_GetNodesMeeting.Count <= 0 ? null : World.tempStatic_GetNodesMeeting[Configuration.PermanentRandom.Next( 0, World.tempStatic_GetNodesMeeting.Count )];
    World.tempStatic_GetNodesMeeting.Clear();
    return metaMapNode;
  }

  public MetaMapNode GetFirstNodeThatMeets( MetaMapNode.EvaluatorDelegate Evaluator )
  {
    List<MetaMapNode> nodesMeeting = this.GetNodesMeeting( Evaluator );
    // Returns the first match in AllMetaMapNodes order; every node is still evaluated, and the
    // scratch list is left filled.
    return nodesMeeting.Count <= 0 ? null : nodesMeeting[0];
  }

  public int GetCountOfNodesThatMeet( MetaMapNode.EvaluatorDelegate Evaluator )
  {
    return this.GetNodesMeeting( Evaluator ).Count;
  }

  public bool GetDoesAnyNodeMeet( MetaMapNode.EvaluatorDelegate Evaluator )
  {
    // Unlike GetDoesAnyRaceMeet, this builds the full match list before checking its count, so
    // every node is evaluated.
    return this.GetNodesMeeting( Evaluator ).Count > 0;
  }

  public void DoForNodesMeeting( MetaMapNode.EvaluatorDelegate evaluator, MetaMapNode.ProcessorDelegate processor )
  {
    for ( int index = 0; index < this.AllMetaMapNodes.Count; ++index )
    {
      MetaMapNode node = this.AllMetaMapNodes[index];
      // A null evaluator processes every node.
      if ( evaluator == null || evaluator.Invoke( node ) )
        processor.Invoke( node );
    }
  }

  public MetaMapNode GetNodeByID( string NodeID )
  {
    for ( int index = 0; index < this.AllMetaMapNodes.Count; ++index )
    {
      MetaMapNode node = this.AllMetaMapNodes[index];
      // The string == operator compares by value, ordinally; the first node with that ID is
      // returned, or null.
      if ( node.NodeID == NodeID)
        return node;
    }
    return null;
  }

  public float GetScienceMultiplier( ZenmevelEnumIndexedArray_TechType<bool> UnlockedTechs, RaceType Race, bool WriteString = false )
  {
    // Forwards to the four-argument overload with null as the last argument.
    return this.GetScienceMultiplier( UnlockedTechs, Race, WriteString, null );
  }
}
