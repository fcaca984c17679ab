/*
 * Collects race-level helpers: combat power multipliers, ending ongoing actions, armada caps and
 * the base power of new armadas, attitude and influence display text, alliance eligibility and
 * membership, tech theft, becoming spacefaring, and the per-race attitude shifts run by the
 * periodic check. Most methods read this race's own state together with the global World.Instance,
 * walking other races through DoForRacesMeeting and skipping this race's own state. The static
 * fields are scratch collections shared by every RaceState instance. Methods that change state
 * take a DoPredictionOnly flag where a caller may want a preview without applying the change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class RaceState {
  /// <summary>
  /// Shared scratch collections are static, so every RaceState uses the same instances; whatever
  /// one use leaves in them is overwritten by the next, and their contents must be consumed before
  /// another call refills them.
  /// </summary>
  private static readonly List<int> tempStatic_ChooseActionsTargets = new List<int>();
  private static readonly ZenmevelRandomDrawBag<RaceActionType> tempStatic_ChoosePeaceableActions = ZenmevelRandomDrawBag<RaceActionType>.Create();
  private static readonly ZenmevelRandomDrawBag<RaceActionType> tempStatic_ChooseMilitaryActions = ZenmevelRandomDrawBag<RaceActionType>.Create();
  private static readonly List<TechType> tempStatic_GetTechsICouldStealFrom = new List<TechType>();
  private static readonly List<AbilityUseResultType> tempStatic_GetMustBeFriendlyTowards = new List<AbilityUseResultType>();
  private static readonly List<PlanetRawResourceType> tempStatic_ResourceBleats = new List<PlanetRawResourceType>();
  private static readonly List<AbilityUseResultType> tempStatic_GetMayGoToWar = new List<AbilityUseResultType>();
  private static List<NavyPriorityTypeData> workingNavyPriorityTypes = new List<NavyPriorityTypeData>();
  private static readonly ZenmevelEnumIndexedArray_ShipPriorityType<int> tempStatic_ReevaluateAllShipPriorities_Current = new ZenmevelEnumIndexedArray_ShipPriorityType<int>(ShipPriorityType.Length);
  private static readonly ZenmevelEnumIndexedArray_ShipPriorityType<int> tempStatic_ReevaluateAllShipPriorities_Desired = new ZenmevelEnumIndexedArray_ShipPriorityType<int>(ShipPriorityType.Length);
  private static readonly List<int> tempStatic_priorityRaidingTargetIDs = new List<int>();
  private static List<MetaMapNode> workingNodes = new List<MetaMapNode>();
  private static readonly List<TechType> tempStatic_GetRandomResearchableTechs = new List<TechType>();
  private static readonly List<AbilityUseResultType> tempStatic_GetCanDeclareWarOn = new List<AbilityUseResultType>();
  private static readonly List<AbilityUseResultType> tempStatic_GetIsEligibleForBoarineManipulation = new List<AbilityUseResultType>();
  private static List<TechType> workingTechTypes = new List<TechType>();

   #region Precalculated Values Accessed By Many Things
  /// <summary>
  /// The multiplier is the precalculated ship multiplier, plus the world's pirate growth for pirate
  /// ships, doubled during Burlust turmoil. The addition comes before the doubling, so the growth
  /// is doubled too: base 1.2 with growth 0.3 gives 1.5, or 3.0 during turmoil.
  /// </summary>
  public float GetShipAttackPowerMultiplier(ShipScale Scale, ShipGroup Group) {
    if ( this.PrecalculatedAutoresolveAttackPowerMultiplier == 0f )
      this.RecalculateHullAndShieldMultipliers( false ); //sneak in an update which should only happen once per race at the start of the game, this boost is important for doing the pirate balance stuff
    float multiplier = this.PrecalculatedShipAttackMultiplier;
    switch ( Group ) {
      case ShipGroup.Pirate: multiplier += World.Instance.PirateShipPowerGrowth; break;
    }
    if ( this.RemainingMonthsOfBurlustTurmoil > 0 )
      multiplier *= 2f;
    return multiplier;
  }
  /// <summary>
  /// Convenience overload that does no logging.
  /// </summary>
  public float GetShipAutoResolveMultiplier( ShipGroup Group ) {
    return GetShipAutoResolveMultiplier( Group, null );
  }
        /// <summary>
        /// Same lazy recalculation as the attack multiplier, but this autoresolve value gets only
        /// the pirate growth and no turmoil doubling. When LogTarget is given, the final multiplier
        /// is appended to it for diagnostics.
        /// </summary>
        public float GetShipAutoResolveMultiplier( ShipGroup Group, ZenmevelCharacterBuffer LogTarget ) {
    if ( this.PrecalculatedAutoresolveAttackPowerMultiplier == 0f )
      this.RecalculateHullAndShieldMultipliers( false ); //sneak in an update which should only happen once per race at the start of the game, this boost is important for doing the pirate balance stuff
    float multiplier = this.PrecalculatedAutoresolveAttackPowerMultiplier;
    switch ( Group ) {
      case ShipGroup.Pirate:
        multiplier += World.Instance.PirateShipPowerGrowth;
        break;
    }
    if ( LogTarget != null ) {
      LogTarget.Add( Environment.NewLine ).Add( "= GetShipAutoResolveMultiplier" );
      LogTarget.Add( Environment.NewLine ).Add( "multiplier = ( PirateScale <= 0 ? this.PrecalculatedAutoresolveAttackPowerMultiplier_Normal : this.PrecalculatedAutoresolveAttackPowerMultiplier_Pirate ) = " ).Add( multiplier.ToString( "0.##" ) );
    }
    return multiplier;
  }
  #endregion

  public bool IsNotSpacefaring { get { return !this.IsSpacefaring; } }

  #region Actions

  /// <summary>
  /// Looks up the action by index in the list for the slot and defers to the RaceAction overload;
  /// an unrecognised slot ends nothing and returns false.
  /// </summary>
  public bool EndAction ( int ActionIndex, RaceActionSlot Slot, bool ForceEnd ) {
    switch ( Slot ) {
      case RaceActionSlot.Military: return EndAction( this.CurrentMilitaryActions[ ActionIndex ], Slot, ForceEnd );
      case RaceActionSlot.Civic: return EndAction( this.CurrentCivicActions[ ActionIndex ], Slot, ForceEnd );
      case RaceActionSlot.Special: return EndAction( this.CurrentSpecialActions[ ActionIndex ], Slot, ForceEnd );
    }
    return false;
  }

        /// <summary>
        /// Returns false, leaving the action in place, while it still has months left and a
        /// keep-alive rule applies. Otherwise it records a premature end if the action never
        /// completed, removes it from its slot list, and raises notifications. ForceEnd skips the
        /// planet-type and moon rules but not the forced-war rule.
        /// </summary>
        public bool EndAction( RaceAction Action, RaceActionSlot Slot, bool ForceEnd ) {
            if ( Action.RemainingMonths > 0 ) {
                if ( Action.TypeData.NeverStopsUnlessLosesAllRequiredPlanetTypes && !ForceEnd ) {
                    if ( Action.TypeData.RequiresPlanetType.Count > 0 ) {
                        bool foundOne = false;
                        for ( int i = 0; i < Action.TypeData.RequiresPlanetType.Count; i++ ) {
                            PlanetType type = Action.TypeData.RequiresPlanetType[i];
                            if ( this.GetHasPlanetOfType( type ) ) {
                                foundOne = true;
                                break;
                            }
                        }
                        if ( foundOne )
                            return false; //region isn't empty, so don't end it!
                    }
                }
                if ( Action.TypeData.NeverStopsUnlessHasNoMoons && !ForceEnd ) {
                    MetaMapNode moonPlanet = GetPlanetWithResource( StockpileItemType.UncolonizedMoons );
                    if ( moonPlanet != null )
                        return false; //we have moons!  don't end it
                }
                // This forced-war guard is not bypassed by ForceEnd, so an attack action stays
                // while GetIsInForcedWarWith holds for the target's owner.
                if ( Action.TypeData.IsAttackAction && Action.TargetNode != null && this.GetIsInForcedWarWith( Action.TargetNode.Owner.Type ) )
                    return false; //it is a forced war, so don't end it

            }
            if ( !Action.DidComplete )
                StatisticSet.RecordActionEndedPrematurely( Action.TypeData.Type );
            // The action is removed before the war check below, so GetIsAttacking is asked with
            // this action already gone from its list.
            switch ( Slot ) {
                case RaceActionSlot.Military: CurrentMilitaryActions.Remove( Action ); break;
                case RaceActionSlot.Civic: CurrentCivicActions.Remove( Action ); break;
                case RaceActionSlot.Special: CurrentSpecialActions.Remove( Action ); break;
            }
            // The war-ended notification fires only when neither side is still attacking the other
            // after this removal.
            if ( Action.TypeData.IsAttackAction ) {
                if ( Action.TargetNode != null && Action.TargetNode.Owner != null && Action.TargetNode.Owner.State != null &&
                    !this.GetIsAttacking( Action.TargetNode.Owner.State ) && //are we no longer attacking them
                    !Action.TargetNode.Owner.State.GetIsAttacking( this ) ) { //and they're not attacking us?
                    NotificationTypeData.Hook_WarEnded( this.TypeData.Type, Action.TargetNode.Owner.Type );
                }
            }
            NotificationTypeData.Hook_RaceActionEnded( Action, this.TypeData.Type );
            return true;
        }

  /// <summary>
  /// A forced war counts only if a start month was recorded (above zero) and it began within the
  /// last 40 months. At month 100, a start at 70 gives true; a start at 55 gives false.
  /// </summary>
  public bool GetIsInForcedWarWith( RaceType Other ) {
    if ( this.MonthForcedWarStartedTowardsRace[Other] > 0f && this.MonthForcedWarStartedTowardsRace[Other] > World.Instance.SolarMonths - 40 )
      return true; //60 months is 5 years, so we check at 40 months roughly

    return false;
  }
  #endregion

  #region Actions considering Armadas
  /// <summary>
  /// Three limits apply in turn: the betrayal cap for a betrayal-controlled race, the global
  /// MaxArmadas, and a population-based cap that never drops below 10. With 300 population units
  /// and 20 needed per armada the cap is 15, so a race already holding 15 armadas may build no
  /// more.
  /// </summary>
  public bool GetMayBuildMoreArmadas() {
    int total = this.GetTotalArmadas();
    if ( this.IsBetrayalControlledRace && total > GetBetrayalControlledRaceArmadaCap() )
      return false;
    if ( total >= this.MaxArmadas )
      return false; //they're over their global limit
    float popPerArmada = this.GetTotalPopulationOfAllProfessions() / this.TypeData.PopulationUnitsRequiredToSupportOneArmada;
    if ( popPerArmada < 10 ) popPerArmada = 10; //always allow at least 10
    if ( total >= popPerArmada )
      return false;
    return true;
  }

  /// <summary>
  /// Starts at 5 and adds each tech's IncreasesBetrayalControlledRaceArmadaCap for every tech from
  /// SolettaArray up to Length that is researched by this race or by the player.
  /// </summary>
  public int GetBetrayalControlledRaceArmadaCap() {
    int betrayalFleetSizeCapBase = 5;
    for ( TechType type = TechType.SolettaArray; type < TechType.Length; type++ ) {
      if ( type.GetData().IncreasesBetrayalControlledRaceArmadaCap <= 0 )
        continue;
      if ( !this.ResearchedTechs[ type ] && !World.Instance.PlayerTechs[ type ] )
        continue;
      betrayalFleetSizeCapBase += type.GetData().IncreasesBetrayalControlledRaceArmadaCap;
    }
    return betrayalFleetSizeCapBase;
  }
  #endregion

  #region Attitude / Influence / Alliance
  /// <summary>
  /// Builds text such as a range name followed by the attitude value in parentheses, then a status
  /// suffix. Alliance membership is checked after war, so "Allied" replaces "AtWar" when both
  /// apply. Races with no alliance are never shown as allied to each other.
  /// </summary>
  public string GetAttitudeString( RaceType Other ) {
    float attitude = GetAttitude( Other );
    string attitudeName = AttitudeRangeTypeData.GetRangeFor( attitude ).GetData().Name;

    string atWar = "";
    if ( this.GetIsAttacking( Other.GetData().State ) ||
        Other.GetData().State.GetIsAttacking( this ) )
      atWar = Language.Current.GetValue( "AtWar" );

    //we no longer show any suspicion values, as this is advanced logic that a player doesn't really need to know to play
    string suspicion = "";

    if ( CurrentAlliance != AllianceType.None && CurrentAlliance == Other.GetData().State.CurrentAlliance )
      atWar = Language.Current.GetValue( "Allied" );

    // The temporary buffer is released in finally, after ToString has already copied out the text,
    // so the returned string does not depend on the buffer afterwards.
    var buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
    try {

      buffer.Add( attitudeName );
      buffer.Add( " (" );
      buffer.Add( attitude.ToString( "0.##" ) );
      buffer.Add( ")" );
      buffer.Add( atWar );
      buffer.Add( suspicion );

      return buffer.ToString();
    }
    finally {
      ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
    }
  }

  /// <summary>
  /// Same layout as the attitude string: influence range name plus the value to two decimals, with
  /// no suffix.
  /// </summary>
  public string GetInfluenceString() {
    float influence = this.Influence;
    string influenceName = InfluenceRangeTypeData.GetRangeFor( influence ).GetData().Name;

    var buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
    try {
      buffer.Add( influenceName );
      buffer.Add( " (" );
      buffer.Add( influence.ToString( "0.##" ) );
      buffer.Add( ")" );

      return buffer.ToString();
    }
    finally {
      ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
    }
  }

  /// <summary>
  /// Returns the first drastic action in DoForActions order, or null if there is none; later
  /// matches are ignored.
  /// </summary>
  public RaceAction GetCurrentDrasticAction() {
    RaceAction drasticAction = null;
    DoForActions( delegate ( RaceAction action ) {
      if ( drasticAction != null ) return; //already found one
      if ( !action.TypeData.IsDrasticAction ) return; //what we're looking for is a drastic action
      drasticAction = action;
    } );
    return drasticAction;
  }

  /// <summary>
  /// Counts 20 seconds per remaining month of every DevelopSpacefaringTechnology action, then
  /// subtracts the progress already made toward the next month. With 3 months left and 7.4 seconds
  /// of progress: 60 - 7 = 53. The result is 0 once the race is spacefaring.
  /// </summary>
  public int GetSecondsRemainingUntilSpacefaringDisplayOnly() {
    if ( IsSpacefaring )
      return 0;

    int timeRemaining = 0;
    DoForActions( delegate ( RaceAction action ) {
      if ( action.TypeData.Type != RaceActionType.DevelopSpacefaringTechnology ) return; //not the one we're looking for
      timeRemaining += action.RemainingMonths * Mathf.RoundToInt( 20f );
    } );
    if ( timeRemaining > 0 ) {
      timeRemaining -= Mathf.RoundToInt( (float)World.Instance.SecondsProgressTowardNextMonth );
    }

    return timeRemaining;
  }
  #endregion

  #region Create New Armada

  /// <summary>
  /// Designed for use in single player only. Use of this is not multiplayer or multithreading safe.
  /// </summary>
  public Armada CreateNewRaceArmada() {
    return CreateNewRaceArmada( ShipType.None);
  }
  /// <summary>
  /// Designed for use in single player only. Use of this is not multiplayer or multithreading safe.
  /// </summary>
  public Armada CreateNewRaceArmada( ShipType CenterpieceType ) {
    // Base power comes from GetBasePowerOfNewRaceArmada, so it grows with game age.
    int basePower = this.GetBasePowerOfNewRaceArmada();
    return CreateNewRaceArmada( CenterpieceType, basePower );
  }
    /// <summary>
    /// Designed for use in single player only. Use of this is not multiplayer or multithreading safe.
    /// </summary>
    public Armada CreateNewRaceArmada( int Power ) { return CreateNewRaceArmada( ShipType.None, Power ); }
  /// <summary>
  /// Starts from a quarter of the average base armada power, raises it to a floor that grows with
  /// game age in 9-year steps, then adds a small random bonus. The generator is seeded from the
  /// race type plus the current solar month, so the same race gets the same bonus within a month.
  /// For example, average 120 gives 30; at 40 years the floor of 30 holds and a bonus from Next(0,
  /// 4) is added.
  /// </summary>
  public int GetBasePowerOfNewRaceArmada() {
    int basePower = this.GetAverageBaseArmadaPower() / 4;
    if ( basePower < 10 ) basePower = 10;
    float years = Configuration.GetYearsForSolarMonths( World.Instance.SolarMonths );
    int randomSeed = (int)this.TypeData.Type + Mathf.RoundToInt( (float)World.Instance.SolarMonths );
    MersenneTwister random = new MersenneTwister( randomSeed );
    if ( years > 63 ) {
      if ( basePower < 45 ) basePower = 45;
      basePower += random.Next( 0, 6 ); //random in general
    } else if ( years > 54 ) {
      if ( basePower < 40 ) basePower = 40;
      basePower += random.Next( 0, 5 ); //random in general
    } else if ( years > 45 ) {
      if ( basePower < 35 ) basePower = 35;
      basePower += random.Next( 0, 5 ); //random in general
    } else if ( years > 36 ) {
      if ( basePower < 30 ) basePower = 30;
      basePower += random.Next( 0, 4 ); //random in general
    } else if ( years > 27 ) {
      if ( basePower < 25 ) basePower = 25;
      basePower += random.Next( 0, 4 ); //random in general
    } else if ( years > 18 ) {
      if ( basePower < 20 ) basePower = 20;
      basePower += random.Next( 0, 3 ); //random in general
    } else if ( years > 9 ) {
      if ( basePower < 15 ) basePower = 15;
      basePower += random.Next( 0, 3 ); //random in general
    } else {
      if ( basePower < 10 ) basePower = 10;
      basePower += random.Next( 0, 3 ); //random in general
    }
    return basePower;
  }

  /// <summary>
  /// Designed for use in single player only. Use of this is not multiplayer or multithreading safe.
  /// </summary>
  public Armada CreateNewRaceArmada( ShipType CenterpieceType, int Power ) {
    // Creates the armada around the optional centerpiece, gives it the requested power, and then
    // runs the armada's consistency checks before returning it.
    Armada armada = Armada.Create( CenterpieceType );
    armada.AddPower( Power );
    armada.DoConsistencyChecks();
    return armada;
  }
  #endregion

  /// <summary>
  /// Returns true as soon as this race owns any planet. Only when it has none does it look for an
  /// outpost whose type can produce ships.
  /// </summary>
  public bool GetHasUnsuppressedShipProducer() {
    bool foundOne = false;
    this.DoForPlanets( delegate ( MetaMapNode planet ) {
      foundOne = true;
    } );
    if ( !foundOne ) {
      this.DoForOutposts( delegate ( MetaMapNode outpost ) {
        if ( !outpost.TypeData.CanProduceShips ) return;
        foundOne = true;
      } );
    }
    return foundOne;
  }

  /// <summary>
  /// Counts modifier entries whose type matches, so duplicates of one type are each counted.
  /// </summary>
  public int GetCountOfActiveModifiersOfType( MetagameModifierType Type ) {
    int count = 0;
    for ( int i = 0; i < this.Modifiers.Count; i++ )
      if ( this.Modifiers[i].Modifier == Type )
        count++;
    return count;
  }

  #region Do Processors
  /// <summary>
  /// Calls Processor for every other met race that is at war with this race in either direction.
  /// </summary>
  public void DoForRacesIAmAtWarWith( ProcessorDelegate Processor ) {
    World.Instance.DoForRacesMeeting( null, delegate ( RaceState race ) {
      if ( race == this ) return; //our own state
      if ( !race.GetIsAttacking( this ) &&
           !this.GetIsAttacking( race ) )
        return;
      Processor(race);
    } );
  }

  /// <summary>
  /// Returns at once when this race has no alliance, so races that all have None are not treated as
  /// allies of one another.
  /// </summary>
  public void DoForRacesIAmAlliedWith( ProcessorDelegate Processor ) {
    if ( this.CurrentAlliance == AllianceType.None )
      return;
    World.Instance.DoForRacesMeeting( null, delegate ( RaceState race ) {
      if ( race == this ) return; //our own state
      if ( race.CurrentAlliance != this.CurrentAlliance )
        return;
      Processor(race);
    } );
  }

  /// <summary>
  /// Calls Processor for every met race except this one.
  /// </summary>
  public void DoForRaces( ProcessorDelegate Processor ) {
    World.Instance.DoForRacesMeeting( null, delegate ( RaceState race ) {
      if ( race == this ) return; //our own state
      Processor(race);
    } );
  }
  #endregion

  /// <summary>
  /// Having TheFuzz anywhere overrides the race's own cowardice multiplier with a fixed 3.
  /// </summary>
  public float GetCowardiceMultiplier() {
    if ( this.GetHasDiseaseAnywhere( DiseaseType.TheFuzz ) )
      return 3f; //this is the only modifier we have right now

    return this.TypeData.CowardiceMultiplier;
  }

  /// <summary>
  /// Returns 0 during a combat whose scenario shows all sides with the Pirate Hydral or Obscura
  /// flair; otherwise it uses the normal multiplier.
  /// </summary>
  public float GetCowardiceMultiplier_ForCombatContext() {
    if ( World.Instance.CurrentCombat != null ) {
      ScenarioTypeData data = World.Instance.CurrentCombat.Scenario.GetData();
      if ( data.ShowAllSidesWithPirateHydralFlair )
        return 0f; //always show all sides in the case of Pirate Hydrals
      if ( data.ShowAllSidesWithObscuraFlair )
        return 0f; //always show all sides in the case of Obscura Cloaking
    }
    return this.GetCowardiceMultiplier();
  }

  /// <summary>
  /// Every valid planet is added with the same weight of 1, so each has an equal chance. The chosen
  /// planet's probe count for this race rises by one. Returns false when no planet qualifies.
  /// </summary>
  public bool SendSpyProbeToRandomValidTarget() {
    ZenmevelRandomDrawBag<MetaMapNode> validSpyTargets = new ZenmevelRandomDrawBag<MetaMapNode>();

    World.Instance.DoForPlanets( delegate ( MetaMapNode planet ) {
      if ( !planet.GetIsValidSpyTarget( this.TypeData.Type ) )
        return;
      validSpyTargets.AddItem( planet, 1 );
    } );

    if ( !validSpyTargets.GetHasItems() ) {
      return false;
    } else {
      MetaMapNode probeTarget = validSpyTargets.PickRandomItemAndReplace( Configuration.PermanentRandom );
      probeTarget.SpyProbesByRace[this.TypeData.Type]++;
      return true; //created one!
    }
  }

  /// <summary>
  /// Each other met race that strongly dislikes this race, is strongly disliked by it (-75 or
  /// lower), or is at war with it in either direction gains half the influence through
  /// AbettingTheEnemy. A gain of 8 gives each such race 4. Zero or negative gains are ignored.
  /// </summary>
  public void CheckForAbettingTheEnemyCascadeInfluence( float InfluenceGain, bool DoPredictionOnly ) {
    if ( InfluenceGain <= 0f ) return; //nothing to share around
    World.Instance.DoForRacesMeeting( null, delegate ( RaceState race ) {
      if ( race.TypeData.Type == this.TypeData.Type ) return;
      bool canDo = false;
      if ( race.GetAttitude( this.TypeData.Type ) <= -75 )
        canDo = true;//they hate you, so of course they'll be satisfied by abetting it
      else if ( this.TypeData.Type.GetData().State.GetAttitude( race.TypeData.Type ) <= -75 )
        canDo = true;//you hate them, so of course you would be happy abetting it
      else if ( race.GetIsAttacking( this.TypeData.Type.GetData().State ) )
        canDo = true;//they're at war with you, so of course they like it
      else if ( this.TypeData.Type.GetData().State.GetIsAttacking( race ) )
        canDo = true;//you're at war with them, so of course you like that other race abetting it
      if ( canDo )
        race.ShiftInfluence( InfluenceFactorType.AbettingTheEnemy, InfluenceGain * .5f, DoPredictionOnly );
    } );
  }

  /// <summary>
  /// Steals a random count of techs: the ceiling of the candidate count times a random portion
  /// between 0.25 and 0.5. With 10 candidates and a portion of 0.3, 3 techs are taken. Each pick is
  /// removed from the list, so no tech is taken twice. The return value is the number of unlock
  /// attempts, including techs already known.
  /// </summary>
  public int StealTechsFrom( RaceType Target, float PortionOfUnknownTechsToSteal ) {
    List<TechType> techsICouldSteal = GetTechsICouldStealFrom( Target.GetData().State );
    float topPortion = Configuration.PermanentRandom.NextFloat( .25f, .5f );
    int topQuantity = Mathf.CeilToInt( techsICouldSteal.Count * topPortion );
    int techsStolen = 0;
    for ( int i = 0; i < topQuantity; i++ ) {
      if ( techsICouldSteal.Count <= 0 )
        break;

      TechType techType = techsICouldSteal[ Configuration.PermanentRandom.Next( 0, techsICouldSteal.Count ) ];
      if ( !this.ResearchedTechs[techType] ) {
        //only put a log entry if we didn't already know the tech.
        MetaMapNode planetForCompatReasons = this.GetMostCompatibleOwnedPlanet(); //if we aren't on any planets somehow, just don't bother logging it, that should never happen anyway
        if ( planetForCompatReasons != null ) {
          RaceAction action = RaceAction.Create( this, RaceActionType.TechnologyHasBeenStolen );
          action.RelatedTechType = techType;
          action.RelatedRaceType = Target;
          // The log entry goes through the state of the owner of the most compatible planet, and
          // only for techs this race did not already have.
          planetForCompatReasons.Owner.State.PassiveLogAction( action );
        }
      }
      this.UnlockTech( techType );

      techsICouldSteal.Remove( techType );
      techsStolen++;
    }
    return techsStolen;
  }

    /// <summary>
    /// Marks the race spacefaring and stamps the month, then applies the initial hull unlocks.
    /// Outside game start, a piratical race with negative influence that is neither invaded nor
    /// betrayal-controlled spawns a pirate base, and the spacefaring notice and a per-race voice
    /// line are played.
    /// </summary>
    public void DoGainedSpacefaringLogic( bool isDuringGameStart, bool discoveredNaturally, bool deliveredIt ) {
        IsSpacefaring = true;
        MonthBecameSpacefaring = (float)World.Instance.SolarMonths;
        if ( !isDuringGameStart && !TypeData.IsNotPiratical && Influence < 0 && !IsObscuraInvadedRace && !IsBetrayalControlledRace )
            World.Instance.AddNewPirateBase( TypeData.Type, RaceActionType.PirateBaseFormed_SpacefaringAndDislikesHydral );
        DoInitialSpacefaringHullUnlocks( isDuringGameStart, discoveredNaturally, deliveredIt );
        if ( !isDuringGameStart ) {
            if ( !IsObscuraInvadedRace && !IsBetrayalControlledRace )
                CheckForGainedSpacefaringBleat();

            switch ( TypeData.Type ) {
                case RaceType.Acutian: Game.Instance.PlayVoiceTrack( false, false, "003acutian" ); break;
                case RaceType.Andor: Game.Instance.PlayVoiceTrack( false, false, "004andors" ); break;
                case RaceType.Boarine: Game.Instance.PlayVoiceTrack( false, false, "005boarines" ); break;
                case RaceType.Burlust: Game.Instance.PlayVoiceTrack( false, false, "006burlust" ); break;
                case RaceType.Evuck: Game.Instance.PlayVoiceTrack( false, false, "007evucks" ); break;
                case RaceType.Peltian: Game.Instance.PlayVoiceTrack( false, false, "008peltians" ); break;
                case RaceType.Skylaxian: Game.Instance.PlayVoiceTrack( false, false, "010skylaxians" ); break;
                case RaceType.Thoraxian: Game.Instance.PlayVoiceTrack( false, false, "009thoraxians" ); break;
            }
        }
    }
    /// <summary>
    /// True for betrayal-controlled or Obscura-invaded races, or while any current action has
    /// CausesLossOfMembershipFromAllAlliances.
    /// </summary>
    public bool GetShouldGetKickedOutOfAnyNonSoloAlliance() {
        if ( IsBetrayalControlledRace )
            return true;//cannot join alliances when under Betrayal control
        if ( IsObscuraInvadedRace )
            return true; //cannot join alliances when being invaded
        bool foundBlocker = false;
        DoForActions( delegate ( RaceAction action ) {
            if ( !action.TypeData.CausesLossOfMembershipFromAllAlliances ) return;
            foundBlocker = true;
        } );
        if ( foundBlocker )
            return true;//cannot join alliances when causing a block
        else
            return false;
    }
    /// <summary>
    /// The statistic is recorded only on an actual change to a real alliance, for a race whose type
    /// is not None; leaving an alliance is not recorded.
    /// </summary>
    public AllianceType CurrentAlliance {
        get { return this._currentAlliance; }
        set {
            if ( _currentAlliance == value ) return; //no change
            if ( value != AllianceType.None && TypeData.Type != RaceType.None )
                StatisticSet.RecordRaceJoiningAlliance( this.TypeData.Type, value );
            this._currentAlliance = value;
        }
    }

    /// <summary>
    /// In prediction mode the points are left unchanged, so callers can preview the effect; a zero
    /// amount does nothing.
    /// </summary>
    public void ShiftFederationPoints( int Amount, bool DoPredictionOnly ) {
    if ( Amount == 0 ) return;
    if ( !DoPredictionOnly )
      this.CurrentFederationPoints += Amount;
  }
  #region Alliance

  /// <summary>
  /// Refuses dead races and races that must leave alliances, then applies the alliance's own rules
  /// against current members. For the war window: limit 120, now month 500, last war at month 420
  /// gives 80 months, which is under 120, so joining is refused. A recorded month of 0 or less
  /// means never at war.
  /// </summary>
  public bool GetCanJoinNonFederationAlliance(  AllianceType Alliance  ) {
    if ( !GetIsStillAlive( true ) )
      return false;
    if ( GetShouldGetKickedOutOfAnyNonSoloAlliance() )
      return false;
    //check to see if this alliance had previous wars
    if ( Alliance.GetData().WillNotFormBetweenRacesThatWereAtWarWithEachOtherWithinTheLastXMonths > 0 ) {
      bool foundConflict = false;
      World.Instance.DoForRacesMeeting( null, delegate ( RaceState race ) {
        if ( race.CurrentAlliance != Alliance ) return;
        if ( this.MonthMostRecentlyAtWarWithRace[race.TypeData.Type] <= 0 ) return; //if they've never been at war, no conflict!
        if ( World.Instance.SolarMonths - this.MonthMostRecentlyAtWarWithRace[race.TypeData.Type] >= Alliance.GetData().WillNotFormBetweenRacesThatWereAtWarWithEachOtherWithinTheLastXMonths ) return; //too long ago, no conflict!
        foundConflict = true;
      } );
      if ( foundConflict )
        return false;
    }
    if ( Alliance.GetData().WillNotFormBetweenRacesThatEverTookPlanetsFromOneAnother ) {
      bool foundConflict = false;
      World.Instance.DoForRacesMeeting( null, delegate ( RaceState race ) {
        if ( race.CurrentAlliance != Alliance ) return;
        if ( !this.HasEverTakenPlanetFrom[race.TypeData.Type] && !race.HasEverTakenPlanetFrom[this.TypeData.Type] ) return; //they've never taken any planets from one another, no conflict!
        foundConflict = true;
      } );
      if ( foundConflict )
        return false;

    }
    return true;
  }

  /// <summary>
  /// Applies a 60-month truce to both sides, but only when this race is attacking the other. It is
  /// skipped while the other race still has armada power and its attitude toward this race is below
  /// -10.
  /// </summary>
  private void ForceUneasyTruceWithRace( RaceState race ) {
        if ( race == this ) return;
        if ( !GetIsAttacking( race ) ) return;
        if ( race.GetTotalBaseArmadaPower() > 0 && race.GetAttitude(TypeData.Type) < -10f ) return;
        this.ForcedIntoUneasyTruceForXMonths = 60; //this creates a truce with anyone we've gone to war with recently
        race.ForcedIntoUneasyTruceForXMonths = 60; //this creates a truce with anyone we've gone to war with recently
    }

    /// <summary>
    /// True only for the player's race in the Betrayal game mode.
    /// </summary>
    public bool IsBetrayalControlledRace {
        get {
            if ( World.Instance.GameMode != GameModeType.Betrayal_EXP1 )
                return false;
            if ( World.Instance.PlayerRace != this.TypeData.Type )
                return false;
            return true;
        }
    }

    /// <summary>
    /// True only for the player's race in the Invasion game mode.
    /// </summary>
    public bool IsObscuraInvadedRace {
        get {
            if ( World.Instance.GameMode != GameModeType.Invasion_EXP1 )
                return false;
            if ( World.Instance.PlayerRace != this.TypeData.Type )
                return false;
            return true;
        }
    }
    #endregion

    /// <summary>
    /// Counts researched techs from SolettaArray up to Length.
    /// </summary>
    public int GetNumberOfResearchedTechs() {
        int count = 0;
        for ( TechType type = TechType.SolettaArray; type < TechType.Length; type++ )
            if ( this.ResearchedTechs[type] )
                count++;
        return count;
    }

    /// <summary>
    /// Counts diseases from MaggotPox up to Length whose temporary cure value is above zero.
    /// </summary>
    public int GetNumberOfTemporaryCures() {
        int count = 0;
        for ( DiseaseType type = DiseaseType.MaggotPox; type < DiseaseType.Length; type++ )
            if ( this.TemporaryCures[type] > 0 )
                count++;
        return count;
    }

    /// <summary>
    /// A betrayal-controlled race counts as independent only when the IndependentBetrayalMinions
    /// conduct is enabled.
    /// </summary>
    public bool GetIsNonIndepdendentBetrayalControlledRace() {
        if ( !IsBetrayalControlledRace )
            return false;
        if ( World.Instance.EnabledConducts.Contains( ConductType.IndependentBetrayalMinions ) )
            return false;
        return true;
    }

    #region Do Monday Check
    /// <summary>
    /// Item must share this race's CurrentAlliance value and still be alive; it counts as in
    /// conflict if it is under attack or attacking anyone.
    /// </summary>
    private bool GetIsAllianceMemberInConflict( RaceState Item ) {
        if ( Item.CurrentAlliance != CurrentAlliance )
            return false;
        if ( !Item.GetIsStillAlive( false ) )
            return false;
        if ( Item.GetIsUnderAttack() )
            return true;
        if ( Item.GetIsAttackingAny() )
            return true;
        return false;
    }

    /// <summary>
    /// Adds 0.2 toward the given race under FuzzyPacifism, without any further conditions.
    /// </summary>
    private void ShiftAttitude_FuzzyPacifism( RaceState race ) {
        if ( race == this ) return;
        ShiftAttitude( race.TypeData.Type, AttitudeFactorType.FuzzyPacifism, .2f, false );
    }

    /// <summary>
    /// Applies only toward races this one dislikes (attitude below zero). One of their planets with
    /// this race's compatibility above 1 and a wellbeing multiplier above 0.5 is enough. The shift
    /// is 0.1, applied once no matter how many planets qualify.
    /// </summary>
    private void ShiftAttitude_PlanetEnvy( RaceState race ) {
        if ( race == this ) return;
        if ( GetAttitude( race.TypeData.Type ) >= 0 )
            return;
        bool foundPositiveCompatAndWellbeing = false;
        race.DoForPlanets( delegate ( MetaMapNode node ) {
            if ( GetCompatibilityFor( node ) <= 1 ) return; //they don't have a positive enough compat
            if ( node.GetWellbeingMultiplier() <= .5f ) return; //it doesn't have enough wellbeing
            foundPositiveCompatAndWellbeing = true;
        } );
        if ( foundPositiveCompatAndWellbeing )
            ShiftAttitude( race.TypeData.Type, AttitudeFactorType.PlanetEnvy, .1f, false );
    }

    /// <summary>
    /// Shifts 0.2 toward a race whose racial wellbeing multiplier is strictly higher than this
    /// race's own.
    /// </summary>
    private void ShiftAttitude_WellbeingAdmiration( RaceState race ) {
        if ( race == this ) return;
        if ( GetRacialWellbeingMultiplier() >= race.GetRacialWellbeingMultiplier() ) return;
        ShiftAttitude( race.TypeData.Type, AttitudeFactorType.WellbeingAdmiration, .2f, false );
    }

    /// <summary>
    /// Applies only toward a liked race that is at war, in either direction, with a third race this
    /// one dislikes. The foundMatch flag stops further checks, so the 0.1 shift happens at most
    /// once.
    /// </summary>
    private void ShiftAttitude_EnemyOfMyEnemy( RaceState race ) {
        if ( race == this ) return;
        if ( GetAttitude( race.TypeData.Type ) <= 0 )
            return;
        bool foundMatch = false;
        World.Instance.DoForRacesMeeting( null, delegate ( RaceState thirdRace ) {
            if ( foundMatch ) return;
            if ( thirdRace == race || thirdRace == this ) return;
            if ( GetAttitude( thirdRace.TypeData.Type ) >= 0 ) return;
            if ( !race.GetIsAttacking( thirdRace ) && !thirdRace.GetIsAttacking( race ) ) return;
            foundMatch = true;
            ShiftAttitude( race.TypeData.Type, AttitudeFactorType.EnemyOfMyEnemy, .1f, false );
        } );
    }

    /// <summary>
    /// Needs attitude of at least 25 toward race. Each third race that race likes at 50 or more,
    /// that this race does not dislike, and that race likes more than this race does adds its own
    /// 0.1 shift, so several can stack. For example, 30 toward race, race at 60 toward a third, and
    /// this race at 10 toward that third gives one shift.
    /// </summary>
    private void ShiftAttitude_FriendOfMyFriend( RaceState race ) {
        if ( race == this ) return;
        if ( GetAttitude( race.TypeData.Type ) < 25f ) return;
        World.Instance.DoForRacesMeeting( null, delegate ( RaceState thirdRace ) {
            if ( thirdRace == race || thirdRace == this ) return;
            if ( race.GetAttitude( thirdRace.TypeData.Type ) < 50f ) return;
            if ( GetAttitude( thirdRace.TypeData.Type ) < 0 ) return;
            if ( race.GetAttitude( thirdRace.TypeData.Type ) <= GetAttitude( thirdRace.TypeData.Type ) ) return;
            ShiftAttitude( race.TypeData.Type, AttitudeFactorType.FriendOfMyFriend, .1f, false );
        } );
    }

    /// <summary>
    /// Acts only on Andor, Evuck and Peltian, and only while attitude toward them is above -75.
    /// </summary>
    private void ShiftAttitude_HatesWimps( RaceState race ) {
        switch ( race.TypeData.Type ) {
            case RaceType.Andor:
            case RaceType.Evuck:
            case RaceType.Peltian:
                break;
            default:
                return;
        }
        if ( GetAttitude( race.TypeData.Type ) <= -75 )
            return;
        ShiftAttitude( race.TypeData.Type, AttitudeFactorType.HatesWimps, .1f, false );
    }

    /// <summary>
    /// Acts only on Acutian, Burlust and Thoraxian, and only while attitude toward them is above
    /// -75.
    /// </summary>
    private void ShiftAttitude_FearsBullies( RaceState race ) {
        switch ( race.TypeData.Type ) {
            case RaceType.Acutian:
            case RaceType.Burlust:
            case RaceType.Thoraxian:
                break;
            default:
                return;
        }
        if ( GetAttitude( race.TypeData.Type ) <= -75 )
            return;
        ShiftAttitude( race.TypeData.Type, AttitudeFactorType.FearsBullies, .1f, false );
    }
    #endregion
}
