using System;

public partial class Armada
{
  #region Owner and type

  /// <summary>
  /// The race owning the node this armada belongs to; null while the armada has no parent node.
  /// </summary>
  public RaceTypeData Owner
  {
    get
    {
      if (this.ParentNode == null) return null;
      return this.ParentNode.Owner;
    }
  }

  /// <summary>
  /// The data of the armada type worked out from its parent node, see GetArmadaType.
  /// </summary>
  public ArmadaTypeData TypeData
  {
    get { return this.GetArmadaType().GetData(); }
  }

  #endregion

  #region Combat readiness

  /// <summary>
  /// The effective power this armada brings to a fight, on the same scale as BasePowerLevel.
  /// </summary>
  public int CombatPower
  {
    get
    {
      if (this.ParentNode == null) return this.BasePowerLevel;
      return this.GetEffectivePowerLevel();
    }
  }

  /// <summary>
  /// The node this armada's node is currently fighting an auto-resolved battle against, or null
  /// when it is not fighting.
  /// </summary>
  public MetaMapNode CurrentCombatZone
  {
    get
    {
      if (this.ParentNode == null) return null;
      return this.ParentNode.GetNodeIsAutoresolvingAgainst();
    }
  }

  /// <summary>
  /// The node this armada's fleet is travelling towards, or null when it is not moving anywhere.
  /// </summary>
  public MetaMapNode TargetedNodeForFleetMovement
  {
    get
    {
      if (this.ParentNode == null) return null;
      return this.ParentNode.Destination;
    }
  }

  /// <summary>
  /// Set by a contract's resolution to send this armada off on the given kind of race action; None
  /// means no contract has forced a movement. It is not saved.
  /// </summary>
  public RaceActionType ForceFleetMovementContractResolution = RaceActionType.None;

  /// <summary>
  /// True when the armada's current duty already commits it to fighting, so it is not idle.
  /// Raiding and suppressing always count; defending counts while the defended node is under
  /// attack, or always with CountDefendersAsReady; picket duty counts only with
  /// CountPicketsAsReady. Peaceful patrols never count.
  /// </summary>
  public bool GetIsReadyForCombat(bool CountDefendersAsReady, bool CountPicketsAsReady)
  {
    if (this.GetHasBeenDestroyed()) return false;
    if (this.ParentNode == null) return false;
    switch (this.GetPriority(this.ParentNode))
    {
      case ShipPriorityType.Raiding:
      case ShipPriorityType.Suppressing:
        return true;
      case ShipPriorityType.DefendPlanet:
      case ShipPriorityType.DefendOutpost:
      case ShipPriorityType.DefendAlliedPlanet:
        if (CountDefendersAsReady) return true;
        return this.ParentNode.CurrentlyUnderAttackBy_Armadas.Count > 0;
      case ShipPriorityType.Picket:
        return CountPicketsAsReady;
    }
    return false;
  }

  #endregion

  #region Ship roles

  /// <summary>
  /// The duty the armada is carrying out now; see GetPriority.
  /// </summary>
  private ShipPriorityType GetCurrentDuty()
  {
    if (this.ParentNode == null) return this.CurrentPriority;
    return this.GetPriority(this.ParentNode);
  }

  /// <summary>
  /// An armada that is out raiding carries raider ships.
  /// </summary>
  public bool HasRaiderShips()
  {
    if (this.GetHasBeenDestroyed()) return false;
    return this.GetCurrentDuty() == ShipPriorityType.Raiding;
  }

  /// <summary>
  /// An armada is not a list of ships: all the flagships it would seed (see GetFlagshipsToSeed)
  /// share the role of its current duty, so they all count when that duty is Role and none do
  /// otherwise.
  /// </summary>
  public int GetCountOfShipsWithRole(ShipPriorityType Role)
  {
    if (this.GetHasBeenDestroyed()) return 0;
    if (this.GetCurrentDuty() != Role) return 0;
    return this.GetFlagshipsToSeed(ContractType.None);
  }

  #endregion
}
