/*
 * Holds one armada's state on the metamap: its power level, current priority, random seed, name,
 * combat losses, upgrade queue and cosmetic beam effects. Create and DeserializeFrom are the only
 * ways to build one, and SerializeTo must write fields in exactly the order DeserializeFrom reads
 * them. Power changes go through LosePower, AddPower and the outpost-progress helper, which clamp
 * the level between 0 and 100. The DoFiring methods only record a target and a half-second timer.
 * RenderNonSimBeamShots reads those fields each frame, counts them down and clears them once the
 * target is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//static class members
public partial class Armada
{
  #region FactoryCreate
  /// <summary>
  /// Builds an armada with no special centerpiece ship by delegating to the centerpiece overload.
  /// </summary>
  public static Armada Create()
  {
    return Create(ShipType.None);
  }
  public static Armada Create(int BasePowerLevel)
  {
    // The seed and debug ID are assigned first by the shared factory; only the power level is set
    // afterwards.
    Armada a = Create(ShipType.None);
    a.BasePowerLevel = BasePowerLevel;
    return a;
  }
  public static Armada Create(ShipType SpecialCenterpieceType)
  {
    Armada a = new Armada();
    a.SpecialCenterpieceType = SpecialCenterpieceType;
    // Each new armada draws its own seed from the shared permanent random source, while
    // deserialized armadas restore the stored seed instead.
    a.RandomSeed = Configuration.PermanentRandom.Next(1, 1000000000);
    return a;
  }
  /// <summary>
  /// Shared by every armada and bumped in the private constructor, so both factory and deserialized
  /// instances get distinct IDs within a run; the value is not saved.
  /// </summary>
  private static int nextDebugID = 0;

  /// <summary>
  /// Private so that instances can only come from Create or DeserializeFrom.
  /// </summary>
  private Armada()
  {
    this.debugID = nextDebugID++;
  }

  #endregion
}

public partial class Armada
{
  public delegate void ProcessorDelegate(Armada Item);

  public int BasePowerLevel;
  public int RandomSeed;
  public ShipPriorityType CurrentPriority;
  public ShipType SpecialCenterpieceType;
  public MetaMapNode ParentNode;
  public int debugID;
  public int NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame;
  public bool WorkingHaveAlreadyAssignedPriorityThisCycle;
  public NonSimNodeDecoration Decoration = new NonSimNodeDecoration();
  public string PlayerOnly_Name = "";
  /// <summary>
  /// Gives a name only to armadas whose owner is a betrayal-controlled race and that have no name
  /// yet. It retries random names until the World reports none of that owner's armadas already uses
  /// it.
  /// </summary>
  public void AssignNameIfHasNone()
  {
    // A parent node with an owner is required, because both the race check and the duplicate
    // lookup go through the owner.
    if (this.ParentNode == null || this.ParentNode.Owner == null) return;
    if (!this.ParentNode.Owner.State.IsBetrayalControlledRace) return;
    if ( this.PlayerOnly_Name != null && this.PlayerOnly_Name.Length > 0 ) return;
    string result = "";
    do
    {
      // Builds a five-character name from upper, lower, upper and lower letters followed by one
      // digit, for example "KtRa4".
      result = "" + ((char)Configuration.PermanentRandom.NextInclus('A', 'Z')) + ((char)Configuration.PermanentRandom.NextInclus('a', 'z')) + ((char)Configuration.PermanentRandom.NextInclus('A', 'Z'))
        + ((char)Configuration.PermanentRandom.NextInclus('a', 'z')) + Configuration.PermanentRandom.NextInclus(0, 9);
      //if we collide OR it's a special 3-character sequence used as rapid text for combat AND the Seraph, intercept that and just don't allow that name
    } while (result == "???" || World.Instance.GetHasArmadaNameAlready(this.ParentNode.Owner.Type, result));
    this.PlayerOnly_Name = result;
  }
  public int LostInThisCombat_Flagships;
  public float LostInThisCombat_NonFlagshipPower;

  /// <summary>
  /// The write order here is the read order in DeserializeFrom; reordering or inserting a field
  /// without a matching version-gated read breaks loading. The two double fields are written as
  /// floats, so they come back with float precision.
  /// </summary>
  public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
  {
    Buffer
      .AddItem(BasePowerLevel)
      .AddItem(RandomSeed)
      .AddItem((int)CurrentPriority)
      .AddItem((int)SpecialCenterpieceType)
      .AddItem(LostInThisCombat_Flagships)
      .AddItem(LostInThisCombat_NonFlagshipPower)
      .AddItem(IsEmergencyReserveSquadronArmada)
      .AddItem(AutoresolveProgressTowardsTakingPowerDamage)
      .AddItem(ProgressTowardsImprovementFromMilitaryOutpost)
      .AddItem(PlayerOnly_QueuedUpgrades)
      .AddItem((float)PlayerOnly_ProgressTowardsNextUpgradePoint)
      .AddItem((float)PlayerOnly_PortionConstructionRemaining)
      .AddItem(PlayerOnly_Name)
      ;
  }

  /// <summary>
  /// Reads fields in the SerializeTo order. Fields newer than the save's version are skipped and
  /// keep their constructor defaults.
  /// </summary>
  public static Armada DeserializeFrom(MetaMapNode ParentNode, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
  {
    Armada a = new Armada();
    // ParentNode must be set before AssignNameIfHasNone below, which returns early without it.
    a.ParentNode = ParentNode;

    // Older saves stored an extra leading integer; it is read and discarded so the following reads
    // stay aligned.
    if (DeserializingWorldVersion < WorldSerializationVersion.No_Longer_Persisting_Armada_PowerLevelAtTurnStart) InputBuffer.ReadInt32();
    a.BasePowerLevel = InputBuffer.ReadInt32();
    a.RandomSeed = InputBuffer.ReadInt32();
    a.CurrentPriority = (ShipPriorityType)InputBuffer.ReadInt32();
    a.SpecialCenterpieceType = (ShipType)InputBuffer.ReadInt32();
    a.LostInThisCombat_Flagships = InputBuffer.ReadInt32();
    a.LostInThisCombat_NonFlagshipPower = InputBuffer.ReadFloat();
    if (DeserializingWorldVersion >= WorldSerializationVersion.Emergency_Reserve_Squadrons) a.IsEmergencyReserveSquadronArmada = InputBuffer.ReadBool();

    if (DeserializingWorldVersion >= WorldSerializationVersion.Autoresolve_Damages_Some_Ships) a.AutoresolveProgressTowardsTakingPowerDamage = InputBuffer.ReadFloat();

    if (DeserializingWorldVersion >= WorldSerializationVersion.Huge_Navy_Yards) a.ProgressTowardsImprovementFromMilitaryOutpost = InputBuffer.ReadFloat();

    // These three values were added together, so they are read as a block under a single version
    // check.
    if (DeserializingWorldVersion >= WorldSerializationVersion.Queueable_Navy_Yards)
    {
      a.PlayerOnly_QueuedUpgrades = InputBuffer.ReadInt32();
      a.PlayerOnly_ProgressTowardsNextUpgradePoint = InputBuffer.ReadFloat();
      a.PlayerOnly_PortionConstructionRemaining = InputBuffer.ReadFloat();
    }
    if (DeserializingWorldVersion >= WorldSerializationVersion.Emergency_Reserve_Squadrons_Names)
      a.PlayerOnly_Name = InputBuffer.ReadString();
    // Saves from before names were persisted, or with an empty name, get a fresh name here.
    a.AssignNameIfHasNone();
    return a;
  }

  /// <summary>
  /// Returns how much power one flagship stands for, by contract. Obscura-invaded owners use 1, 1
  /// or 2, against 4, 2 or 10 for everyone else. The null check covers ParentNode only, so the
  /// owner must be present.
  /// </summary>
  public int GetFlagshipsPerPowerLevel(ContractType Contract)
  {
    switch (Contract)
    {
      case ContractType.AttackMilitaryOutpostArmadas:
      case ContractType.AttackPlanetaryDefensiveArmadasWithHelp:
        if (this.ParentNode != null && this.ParentNode.Owner.State.IsObscuraInvadedRace) return 1;
        return 4;
      case ContractType.AttackPlanetaryDefensiveArmadasOnYourOwn:
        if (this.ParentNode != null && this.ParentNode.Owner.State.IsObscuraInvadedRace) return 1;
        return 2;
      default:
        if (this.ParentNode != null && this.ParentNode.Owner.State.IsObscuraInvadedRace) return 2;
        return 10;
    }
  }

  public int GetFlagshipsToSeed(ContractType Contract)
  {
    // Example: power 25 on a default contract for a normal owner gives 25/10 = 2.5, which rounds
    // up to 3 flagships.
    int result = Mathf.CeilToInt(((float)this.BasePowerLevel) / ((float)GetFlagshipsPerPowerLevel(Contract)));
    // Power 0 or less would yield zero or fewer flagships, so at least one is always seeded.
    if (result < 1) result = 1;
    return result;
  }
  /// <summary>
  /// Classifies the armada for multiplier lookups. The four pirate and AFA fleet node types count
  /// as Pirate; any other node type, or no node at all, counts as Normal.
  /// </summary>
  public ShipGroup IsConsideredShipGroup
  {
    get
    {
      if (this.ParentNode == null) return ShipGroup.Normal;
      switch (this.ParentNode.TypeData.Type)
      {
        case MetaMapNodeType.PirateFleet:
        case MetaMapNodeType.AFAFleet:
        case MetaMapNodeType.PirateBaseFleet:
        case MetaMapNodeType.PirateSalvageFleet:
          return ShipGroup.Pirate;
      }
      return ShipGroup.Normal;
    }
  }

  public int GetEffectivePowerLevel()
  {
    // Example: power 10 with a 1.25 multiplier gives 12.5, which rounds up to 13. This call needs
    // ParentNode and its owner to be set.
    return Mathf.CeilToInt(this.BasePowerLevel * ParentNode.Owner.State.GetShipAutoResolveMultiplier(this.IsConsideredShipGroup));
  }

  /// <summary>
  /// This is the unrounded multiplier to effective power
  /// </summary>
  public float GetEffectivePowerMultiplier()
  {
    return ParentNode.Owner.State.GetShipAutoResolveMultiplier(this.IsConsideredShipGroup);
  }

  /// <summary>
  /// Outgoing beam state: the target armada, or null when a node is the target, that target's node
  /// ID with -1 meaning none, and the seconds remaining. The DoFiring methods set these fields, and
  /// the render methods count them down and reset them.
  /// </summary>
  public Armada NonSimBeamOutgoing_Armada;
  public int NonSimBeamOutgoing_NodeID = -1;
  public float NonSimBeamOutgoing_SecondsLeft = 0;
  /// <summary>
  /// Incoming beam state: the ID of the node firing at this armada (-1 for none) and the seconds
  /// remaining.
  /// </summary>
  public int NonSimBeamIncoming_NodeID = -1;
  public float NonSimBeamIncoming_SecondsLeft = 0;


  /// <summary>
  /// Normal armadas of betrayal-controlled or Obscura-invaded owners get a dedicated image. Every
  /// other case uses the per-race image for its armada type, falling back to the RaceType.None
  /// entry when the race has none.
  /// </summary>
  public GameImage GetImage()
  {
    ArmadaType armadaType = this.GetArmadaType();
    if (armadaType == ArmadaType.Normal)
    {
      if (this.ParentNode.Owner.State.IsBetrayalControlledRace)
        return Game.imgBetrayalControlledArmada;
      if (this.ParentNode.Owner.State.IsObscuraInvadedRace)
        return Game.imgObscuraArmada;
    }
    GameImage result = armadaType.GetData().ImagesByRace[ParentNode.Owner.Type];
    if (result != null) return result;
    return armadaType.GetData().ImagesByRace[RaceType.None];
  }

  public ArmadaType GetArmadaType()
  {
    if (this.ParentNode == null) return ArmadaType.Normal;
    // The pirate-fleet test runs before the switch, so any node type flagged as a pirate fleet
    // maps to Pirate regardless of the cases below.
    if (this.ParentNode.TypeData.IsPirateFleet) return ArmadaType.Pirate;
    switch (this.ParentNode.TypeData.Type)
    {
      case MetaMapNodeType.AFAFleet:
        return ArmadaType.AFA;
      case MetaMapNodeType.AssassinFleet:
        return ArmadaType.Assassin;
      case MetaMapNodeType.OutpostBuildingFleet:
        return ArmadaType.OutpostConstructorEscort;
      case MetaMapNodeType.TradeFleet:
        return ArmadaType.FreighterEscort;
      case MetaMapNodeType.SkirmisherFleet:
        return ArmadaType.Skirmisher;
    }
    return ArmadaType.Normal;
  }

  /// <summary>
  /// Returns the effective priority without changing CurrentPriority. DefendPlanet falls back to
  /// Raiding when the owner has no planet that is not invincible. DefendAlliedPlanet falls back to
  /// Picket when no allied planet is under attack. Raiding becomes Picket while raids are
  /// suppressed.
  /// </summary>
  public ShipPriorityType GetPriority(MetaMapNode ContainingNode)
  {
    switch (this.CurrentPriority)
    {
      case ShipPriorityType.DefendPlanet:
        //do a quick verification and see if we don't have any planets to defend
        bool foundNonInvinciblePlanet = false;
        // The owner of ContainingNode is checked here, not the owner of ParentNode.
        ContainingNode.Owner.State.DoForPlanets(planet =>
        {
          // The callback cannot stop the iteration, so once a match is found each remaining call
          // returns immediately.
          if (foundNonInvinciblePlanet) return;
          if (planet.GetIsInvincible()) return;
          foundNonInvinciblePlanet = true;
        });
        // The Raiding fallback is returned directly, so the raid-suppression check below is not
        // applied to it.
        if (!foundNonInvinciblePlanet) return ShipPriorityType.Raiding;
        break;
      case ShipPriorityType.DefendAlliedPlanet:
        //do a quick verification and see if we don't have any planets to defend
        bool foundDefendablePlanet = false;
        World.Instance.DoForRacesMeeting(null, Race => 
        {
          if (foundDefendablePlanet) return;
          if (Race.TypeData.Type == this.ParentNode.Owner.Type) return;
          //we only want to defend ally planets
          if (Race.CurrentAlliance == AllianceType.None) return;
          if (Race.CurrentAlliance != this.ParentNode.Owner.State.CurrentAlliance) return;
          Race.DoForPlanets(planet =>
          {
            if (foundDefendablePlanet) return;
            if (planet.GetIsInvincible()) return;
            // An allied planet only counts when at least one armada is currently attacking it.
            if (planet.CurrentlyUnderAttackBy_Armadas.Count <= 0) return;
            foundDefendablePlanet = true;
          });
        });
        if (!foundDefendablePlanet) return ShipPriorityType.Picket;
        break;
      case ShipPriorityType.Raiding:
        if (ContainingNode.Owner.State.SuppressRaidBehaviorForXMonths > 0) return ShipPriorityType.Picket;
        break;
    }
    return this.CurrentPriority;
  }

  /// <summary>
  /// Moves the armada into the node that suits its effective priority and returns that node;
  /// callers must carry on with the returned node rather than the one they passed in. Every branch
  /// first splits the armada into its own AttackFleet node when needed. The defend branches then
  /// try to merge that node into a dock owned by the same owner.
  /// </summary>
  public MetaMapNode DoOnPriorityChangeLogic(MetaMapNode CurrentlyPartOfNode, bool ForceDisconnectFromNonFleetNode)
  {
    switch (this.GetPriority(CurrentlyPartOfNode))
    {
      case ShipPriorityType.DefendPlanet: //if we move into this state from an outpost state, we need to do a couple of things
        /*  1. Make sure we're not part of an outpost node.
         *  2. Also make sure that we're dock up so we defend the docked at instead of just acting as our own independent power value
         */
        if (CurrentlyPartOfNode.TypeData.IsMajorDockableNode && !ForceDisconnectFromNonFleetNode)
        {
          //don't do anything yet if it's already a major dockable node
          break;
        }
        else
        {
          // Example: a fleet node holding three armadas gets a new AttackFleet node created at its
          // location for this armada alone, and this armada is removed from the old node's list.
          if (!CurrentlyPartOfNode.TypeData.IsFleetNode || CurrentlyPartOfNode.DefenseArmadas.Count > 1)
          {
            MetaMapNode newNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.AttackFleet, CurrentlyPartOfNode.Location, CurrentlyPartOfNode.Owner);
            CurrentlyPartOfNode.DefenseArmadas.Remove(this);
            newNode.AddDefenseArmada(this);
            CurrentlyPartOfNode = newNode;
          }



          // The merge happens only into a major dockable node with the same owner. Population,
          // stockpile and every armada on the fleet node move across.
          MetaMapNode olddockedat = CurrentlyPartOfNode.GetNodeIsDockedAt(false, false);
          if (olddockedat != null
            && olddockedat.TypeData.IsMajorDockableNode
            && olddockedat.Owner == CurrentlyPartOfNode.Owner)
          {
            CurrentlyPartOfNode.TransferAllPopulationAndStockpileTo(olddockedat);
            olddockedat.AddDefenseShipRange(CurrentlyPartOfNode.DefenseArmadas);
            // Clearing the list stops the moved armadas from being listed on both nodes.
            CurrentlyPartOfNode.DefenseArmadas.Clear();
            CurrentlyPartOfNode = olddockedat;
          }
        }
        break;
      case ShipPriorityType.DefendAlliedPlanet:
        if (!CurrentlyPartOfNode.TypeData.IsFleetNode || CurrentlyPartOfNode.DefenseArmadas.Count > 1)
        {
          MetaMapNode newNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.AttackFleet, CurrentlyPartOfNode.Location, CurrentlyPartOfNode.Owner);
          CurrentlyPartOfNode.DefenseArmadas.Remove(this);
          newNode.AddDefenseArmada(this);
          CurrentlyPartOfNode = newNode;
        }
        break;
      // Same pattern as DefendPlanet, but the target is a minor dockable node. Staying put also
      // requires the current node not to be derelict.
      case ShipPriorityType.DefendOutpost: //if we move into this state from a planet state, we need to do a couple of things
        /*  1. Make sure we're not part of a planet.
         *  2. Also make sure that we're dock down so we defend the docked at instead of just acting as our own independent power value
         */
        if (CurrentlyPartOfNode.TypeData.IsDockableNode
          && !CurrentlyPartOfNode.TypeData.IsMajorDockableNode
          && !CurrentlyPartOfNode.IsDerelict
          && !ForceDisconnectFromNonFleetNode)
        {
          //don't do anything yet if it's already a minor dockable node
          break;
        }
        else
        {
          if (!CurrentlyPartOfNode.TypeData.IsFleetNode || CurrentlyPartOfNode.DefenseArmadas.Count > 1)
          {
            MetaMapNode newNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.AttackFleet, CurrentlyPartOfNode.Location, CurrentlyPartOfNode.Owner);
            CurrentlyPartOfNode.DefenseArmadas.Remove(this);
            newNode.AddDefenseArmada(this);
            CurrentlyPartOfNode = newNode;
          }



          MetaMapNode olddockedat = CurrentlyPartOfNode.GetNodeIsDockedAt(false, false);
          if (olddockedat != null
            && olddockedat.TypeData.IsDockableNode
            && !olddockedat.TypeData.IsMajorDockableNode
            && olddockedat.GetMayBeReinforced(false)
            && olddockedat.Owner == CurrentlyPartOfNode.Owner)
          {
            CurrentlyPartOfNode.TransferAllPopulationAndStockpileTo(olddockedat);
            olddockedat.AddDefenseShipRange(CurrentlyPartOfNode.DefenseArmadas);
            CurrentlyPartOfNode.DefenseArmadas.Clear();
            CurrentlyPartOfNode = olddockedat;
          }
        }
        break;
      // Moving priorities only need the armada alone in a fleet node; no docking is attempted.
      case ShipPriorityType.PeacefulPatrolling:
      case ShipPriorityType.Picket:
      case ShipPriorityType.Raiding:
      case ShipPriorityType.Suppressing:
        if (!CurrentlyPartOfNode.TypeData.IsFleetNode || CurrentlyPartOfNode.DefenseArmadas.Count > 1)
        {
          MetaMapNode newNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.AttackFleet, CurrentlyPartOfNode.Location, CurrentlyPartOfNode.Owner);
          CurrentlyPartOfNode.DefenseArmadas.Remove(this);
          newNode.AddDefenseArmada(this);
          CurrentlyPartOfNode = newNode;
        }
        break;
    }

    return CurrentlyPartOfNode;
  }

  public bool GetHasBeenDestroyed()
  {
    // Power at or below zero counts as destroyed; LosePower floors the level at exactly 0.
    return BasePowerLevel <= 0;
  }

  public void DoArmadaDeathBleatLogic(MetaMapNode ContainingNode, MetaMapNode OpponentNode)
  {
  }

  public void DoConsistencyChecks()
  {
    //do nothing
  }

  #region PowerAccumulation / Lose Power

  /// <summary>
  /// Removes at most the current power and returns the amount actually removed. Example: power 5
  /// with a request of 8 removes 5, returns 5, leaves 0 and triggers the death effects.
  /// </summary>
  public int LosePower(int Power)
  {
    if (Power > BasePowerLevel) Power = BasePowerLevel;
    BasePowerLevel -= Power;
    if (BasePowerLevel <= 0)
    {
      BasePowerLevel = 0;

      DoOnDeathParticles();
    }
    return Power;
  }
  public void AddPower(int Power)
  {
    BasePowerLevel += Power;
    // The upper cap of 100 also bounds the upgrade queue in PlayerOnly_QueueUpgrade.
    if (BasePowerLevel > 100) BasePowerLevel = 100;
  }

  public float GetCurrentStrengthForAutoresolve()
  {
    return this.GetCurrentStrengthForAutoresolve(null);
  }
  /// <summary>
  /// Starts from base power, subtracts the accumulated partial damage, then lets the parent node
  /// adjust the value for its stationed forces. Example: power 10 with 0.4 progress gives 9.6
  /// before the node adjustment. When LogTarget is given, each step is appended to it as a trace.
  /// </summary>
  public float GetCurrentStrengthForAutoresolve(ZenmevelCharacterBuffer LogTarget)
  {
    float result = this.BasePowerLevel;
    if (LogTarget != null)
    {
      LogTarget.Add(Environment.NewLine).Add("result += this.BasePowerLevel = ").Add(result.ToString("0.##"));
    }
    result -= this.AutoresolveProgressTowardsTakingPowerDamage;
    if (LogTarget != null)
    {
      LogTarget.Add(Environment.NewLine).Add("result -= this.AutoresolveProgressTowardsTakingPowerDamage = ").Add(result.ToString("0.##"));
    }


    // ParentNode must be set here; there is no null check on this path.
    result = this.ParentNode.GetAutoresolveStrengthForBasePowerStationedHere(LogTarget, result,
      this.IsConsideredShipGroup);

    return result;
  }
  /// <summary>
  /// Fractional damage built up during autoresolve. It lowers strength directly and is saved with
  /// the armada.
  /// </summary>
  public float AutoresolveProgressTowardsTakingPowerDamage = 0;
  /// <summary>
  /// Not saved; guards against playing the death effect twice for the same armada.
  /// </summary>
  public bool haveDoneOnDeathParticles;
  private void DoOnDeathParticles()
  {
    if (this.ParentNode == null) return;

    //we don't do beams if it's inside a combat that has its own graphics showing it anyway
    if (World.Instance.CurrentCombat != null) return;

    if (haveDoneOnDeathParticles) return;
    // The flag is set before the speed check, so a death skipped at high simulation speed is not
    // replayed later.
    haveDoneOnDeathParticles = true;
    // Above player speed 5 the effects are skipped.
    if (World.Instance.SimulationSpeedSetByPlayer > 5) return;

    Vector2 loc = this.GetLocationOfVisualIcon();

    // Picks one configured death pattern and, below, one sound at random.
    ParticlePattern pattern = Configuration.MetaMapArmadaDeath_Particles[Configuration.PermanentRandom.Next(0, Configuration.MetaMapArmadaDeath_Particles.Length)];
    Game.Instance.DoSimpleMetamapParticle(pattern, loc.ToZenmevelPoint(), true);

    string sound = Configuration.MetaMapArmadaDeath_Sounds[Configuration.PermanentRandom.Next(0, Configuration.MetaMapArmadaDeath_Sounds.Length)];
    Game.Instance.PlaySound(sound, World.Instance.GetMetaMapContextualSoundMultiplier(loc, MetamapSoundType.ShipsExploding));
  }

  #endregion

  #region OnFire


  /// <summary>
  /// Starts one second in the past so the first shot is not throttled by the 200 ms window.
  /// </summary>
  private DateTime TimeSinceLastFiringOnSomething = DateTime.Now.AddSeconds(-1);
  /// <summary>
  /// Records an outgoing beam to an armada for half a second and plays a particle and a sound at
  /// the target. It is skipped during non-primary sim steps, detailed combat and high speed, and is
  /// limited to one effect per 200 ms per armada.
  /// </summary>
  public void DoFiringOnArmadaParticles(Armada Target)
  {
    if (World.Instance.IsCurrentlyInNonPrimarySimStep) return;

    if (this.ParentNode == null) return;
    if (Target.ParentNode == null) return;

    //we don't do beams if it's inside a combat that has its own graphics showing it anyway
    if (World.Instance.CurrentCombat != null) return;

    // don't do graphics if we're too spammy
    if (TimeSinceLastFiringOnSomething.AddMilliseconds(200) >= DateTime.Now) return;
    // The timestamp is updated before the speed check, so high-speed calls still use up the
    // throttle window.
    TimeSinceLastFiringOnSomething = DateTime.Now;
    if (World.Instance.SimulationSpeedSetByPlayer > 5) return;

    Vector2 loc = Target.GetLocationOfVisualIcon();
    // The node ID is kept so the renderer can confirm that the target still belongs to that node.
    this.NonSimBeamOutgoing_NodeID = Target.ParentNode.PrimaryKeyID;
    this.NonSimBeamOutgoing_Armada = Target;
    this.NonSimBeamOutgoing_SecondsLeft = 0.5f;

    ParticlePattern pattern = Configuration.MetaMapArmadaAttackArmada_Particles[Configuration.PermanentRandom.Next(0, Configuration.MetaMapArmadaAttackArmada_Particles.Length)];
    Game.Instance.DoSimpleMetamapParticle(pattern, loc.ToZenmevelPoint(), true);

    string sound = Configuration.MetaMapArmadaAttackArmada_Sounds[Configuration.PermanentRandom.Next(0, Configuration.MetaMapArmadaAttackArmada_Sounds.Length)];
    Game.Instance.PlaySound(sound, World.Instance.GetMetaMapContextualSoundMultiplier(loc, MetamapSoundType.ShipsFighting));
  }

  /// <summary>
  /// Same as the armada version but aimed at a node. A null target armada sends the renderer down
  /// its node branch.
  /// </summary>
  public void DoFiringOnNodeParticles(MetaMapNode Target)
  {
    if (World.Instance.IsCurrentlyInNonPrimarySimStep) return;

    if (this.ParentNode == null) return;
    if (Target == null) return;

    //we don't do beams if it's inside a combat that has its own graphics showing it anyway
    if (World.Instance.CurrentCombat != null) return;

    // don't do graphics if we're too spammy
    if (TimeSinceLastFiringOnSomething.AddMilliseconds(200) >= DateTime.Now) return;
    TimeSinceLastFiringOnSomething = DateTime.Now;
    if (World.Instance.SimulationSpeedSetByPlayer > 5) return;

    Vector2 loc = Target.Location;
    this.NonSimBeamOutgoing_NodeID = Target.PrimaryKeyID;
    // Clearing the armada reference is what makes RenderNonSimBeamShots_Outgoing treat this as a
    // node target.
    this.NonSimBeamOutgoing_Armada = null;
    this.NonSimBeamOutgoing_SecondsLeft = 0.5f;

    ParticlePattern pattern = Configuration.MetaMapArmadaAttackArmada_Particles[Configuration.PermanentRandom.Next(0, Configuration.MetaMapArmadaAttackArmada_Particles.Length)];
    Game.Instance.DoSimpleMetamapParticle(pattern, loc.ToZenmevelPoint(), true);

    string sound = Configuration.MetaMapArmadaAttackArmada_Sounds[Configuration.PermanentRandom.Next(0, Configuration.MetaMapArmadaAttackArmada_Sounds.Length)];
    Game.Instance.PlaySound(sound, World.Instance.GetMetaMapContextualSoundMultiplier(loc, MetamapSoundType.ShipsFighting));
  }

  /// <summary>
  /// Records an incoming beam from a node and plays only a sound. Unlike the outgoing methods, it
  /// has no 200 ms throttle and spawns no particle.
  /// </summary>
  public void DoBeingFiredOnByNodeParticles(MetaMapNode FiringNode)
  {
    if (World.Instance.IsCurrentlyInNonPrimarySimStep) return;

    if (this.ParentNode == null) return;
    if (FiringNode == null) return;

    //we don't do beams if it's inside a combat that has its own graphics showing it anyway
    if (World.Instance.CurrentCombat != null) return;

    if (World.Instance.SimulationSpeedSetByPlayer > 5) return;

    this.NonSimBeamIncoming_NodeID = FiringNode.PrimaryKeyID;
    this.NonSimBeamIncoming_SecondsLeft = 0.5f;

    string sound = Configuration.MetaMapArmadaAttackArmada_Sounds[Configuration.PermanentRandom.Next(0, Configuration.MetaMapArmadaAttackArmada_Sounds.Length)];
    Game.Instance.PlaySound(sound, World.Instance.GetMetaMapContextualSoundMultiplier(this.ParentNode.Location, MetamapSoundType.ShipsFighting));
  }

  /// <summary>
  /// Docked armadas sit at the node plus their decoration offset. Armadas scheduled for autoresolve
  /// are drawn at the opponent node plus the offset, or at their own node if the opponent is not
  /// found. Any other armada is drawn at its parent node.
  /// </summary>
  public Vector2 GetLocationOfVisualIcon()
  {
    Vector2 result;
    if (this.ParentNode.TypeData.IsDockableNode)
    {
      result = this.ParentNode.Location;
      result.x += this.Decoration.CurrentOffset.x;
      result.y += this.Decoration.CurrentOffset.y;
    }
    else if (this.ParentNode.ScheduledAutoResolveCombatWithNodeID >= 0)
    {
      MetaMapNode node = this.ParentNode.GetNodeIsAutoresolvingAgainst();
      if (node != null)
      {
        result = node.Location;
        result.x += this.Decoration.CurrentOffset.x;
        result.y += this.Decoration.CurrentOffset.y;
      }
      else
        result = this.ParentNode.Location;
    }
    else
      result = this.ParentNode.Location;

    return result;
  }

  /// <summary>
  /// Per-frame entry point; both halves depend on ParentNode and the owner.
  /// </summary>
  public void RenderNonSimBeamShots()
  {
    if (this.ParentNode == null) return;

    this.RenderNonSimBeamShots_Outgoing();
    this.RenderNonSimBeamShots_Incoming();
  }
  public void RenderNonSimBeamShots_Outgoing()
  {
    // The timer is reduced before the combat check, so beams still expire while a combat is
    // showing.
    if (this.NonSimBeamOutgoing_SecondsLeft <= 0) return;
    this.NonSimBeamOutgoing_SecondsLeft -= World.Instance.GetGameDeltaTime(true, true);
    //we don't do beams if it's inside a combat that has its own graphics showing it anyway
    if (World.Instance.CurrentCombat != null) return;



    if (this.NonSimBeamOutgoing_Armada != null)
    {
      Armada target = null;
      if (this.NonSimBeamOutgoing_NodeID != -1)
      {
        MetaMapNode parent = World.Instance.FindMetaMapNodeByID(this.NonSimBeamOutgoing_NodeID);
        // The target must still be listed on the recorded node and time must remain after this
        // frame's decrement; otherwise the state is cleared.
        if (parent != null && parent.DefenseArmadas.Contains(this.NonSimBeamOutgoing_Armada)
          && this.NonSimBeamOutgoing_SecondsLeft > 0)
          target = this.NonSimBeamOutgoing_Armada;
      }
      if (target == null || target.ParentNode == null)
      {
        this.NonSimBeamOutgoing_NodeID = -1;
        this.NonSimBeamOutgoing_Armada = null;
        this.NonSimBeamOutgoing_SecondsLeft = 0;
        return;
      }

      Vector2 start = this.NonSimBeamOutgoing_Armada.GetLocationOfVisualIcon();
      Vector2 end = this.GetLocationOfVisualIcon();

      ShotType shotType = ShotType.SolarMapLance;
      ShotTypeData data = shotType.GetData();
      data.AnimatorToCopy_Friend.UpdateNonSim(Game.Instance.GameDeltaTime);
      // Start and end are passed swapped, so the beam runs from this armada to its target, tinted
      // by the owner's hue shift.
      Shot.DrawBeam(Game.Instance.renderer, end, start, ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, ColorMath.White, shotType,
        1, data.AnimatorToCopy_Friend.Image, this.ParentNode.Owner.ShipHueShift, DrawLayer.MetaMapParticlesBySeries);
    }
    else if (this.NonSimBeamOutgoing_NodeID != -1)
    {
      MetaMapNode target = World.Instance.FindMetaMapNodeByID(this.NonSimBeamOutgoing_NodeID);
      if (target == null)
      {
        this.NonSimBeamOutgoing_NodeID = -1;
        this.NonSimBeamOutgoing_Armada = null;
        this.NonSimBeamOutgoing_SecondsLeft = 0;
        return;
      }

      Vector2 start = target.Location;
      Vector2 end = this.GetLocationOfVisualIcon();

      ShotType shotType = ShotType.SolarMapLance;
      ShotTypeData data = shotType.GetData();
      data.AnimatorToCopy_Friend.UpdateNonSim(Game.Instance.GameDeltaTime);
      Shot.DrawBeam(Game.Instance.renderer, end, start, ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, ColorMath.White, shotType,
        1, data.AnimatorToCopy_Friend.Image, this.ParentNode.Owner.ShipHueShift, DrawLayer.MetaMapParticlesBySeries);
    }

  }
  /// <summary>
  /// Draws a beam from the firing node to this armada. Player-owned shooters use the lance with
  /// factor 0.35. Other shooters use the ion cannon with factor -1 and, when the node radius
  /// exceeds 3, a start point jittered up to 3 units.
  /// </summary>
  public void RenderNonSimBeamShots_Incoming()
  {
    if (this.NonSimBeamIncoming_SecondsLeft <= 0) return;
    this.NonSimBeamIncoming_SecondsLeft -= World.Instance.GetGameDeltaTime(true, true);
    //we don't do beams if it's inside a combat that has its own graphics showing it anyway
    if (World.Instance.CurrentCombat != null) return;



    if (this.NonSimBeamIncoming_NodeID != -1)
    {
      float colorFactor;
      Vector2 start;
      ShotType shotType;
      MetaMapNode target = World.Instance.FindMetaMapNodeByID(this.NonSimBeamIncoming_NodeID);
      // A node that no longer exists ends the beam immediately.
      if (target == null)
      {
        this.NonSimBeamIncoming_NodeID = -1;
        this.NonSimBeamIncoming_SecondsLeft = 0;
        return;
      }

      start = target.Location;
      if (target.GetIsPlayerOwned(true))
      {
        colorFactor = 0.35f;
        shotType = ShotType.SolarMapLance;
      }
      else
      {
        colorFactor = -1f;
        shotType = ShotType.SolarMapIonCannon;
        int radius = target.GetEffectiveRadius();
        if (radius > 3)
        {
          ZenmevelPoint tempPoint = ZenmevelPoint.FromUnityVector2(start);
          tempPoint = tempPoint.GetRandomPointWithinDistance(Configuration.PermanentRandom, 0, 3);
          start = tempPoint.ToVector2();
        }
      }

      Vector2 end = this.GetLocationOfVisualIcon();

      ShotTypeData data = shotType.GetData();
      data.AnimatorToCopy_Friend.UpdateNonSim(Game.Instance.GameDeltaTime);
      Shot.DrawBeam(Game.Instance.renderer, start, end, ZenmevelPoint.ZeroZeroPoint, ZenmevelPoint.ZeroZeroPoint, ColorMath.White, shotType,
        1, data.AnimatorToCopy_Friend.Image, colorFactor, DrawLayer.MetaMapParticlesBySeries);
    }



  }

  #endregion OnFire

  #region Improvement from Military Outposts

  /// <summary>
  /// Fractional progress toward the next point of power; whole points are turned into power as they
  /// accumulate, and the value is saved.
  /// </summary>
  public float ProgressTowardsImprovementFromMilitaryOutpost = 0;

  /// <summary>
  /// Example: progress 0.7 plus 0.6 gives 1.3, so one power is added and 0.3 remains. Large amounts
  /// loop once per whole point. Progress is still used up when AddPower is already capped at 100.
  /// </summary>
  public void AddPartialProgressTowardsImprovementFromMilitaryOutpost(float Amount)
  {
    this.ProgressTowardsImprovementFromMilitaryOutpost += Amount;
    while (this.ProgressTowardsImprovementFromMilitaryOutpost >= 1)
    {
      this.ProgressTowardsImprovementFromMilitaryOutpost -= 1;
      this.AddPower(1);
    }
  }

  #endregion

  #region Emergency Reserve Squadrons

  public bool IsEmergencyReserveSquadronArmada;

  #endregion

  #region Navy Yards
  #region Upgradeable Navy Yards
  /// <summary>
  /// Upgrade points waiting to be built; power plus queued upgrades is kept at no more than 100.
  /// </summary>
  public int PlayerOnly_QueuedUpgrades = 0;
  public double PlayerOnly_ProgressTowardsNextUpgradePoint;
  public double PlayerOnly_PortionConstructionRemaining;
  public void PlayerOnly_QueueUpgrade(int Amount)
  {
    // Example: power 90 with 5 already queued leaves 5 free spaces, so a request for 10 queues
    // only 5. A request that is zero or negative after capping changes nothing.
    int emptySpaces = 100 - this.BasePowerLevel - this.PlayerOnly_QueuedUpgrades;
    if (Amount > emptySpaces) Amount = emptySpaces;
    if (Amount <= 0) return;

    this.PlayerOnly_QueuedUpgrades += Amount;
  }
  #endregion
  #endregion
}
