/*
 * Describes a group of same-type drones owned by a parent ship: ship type, remaining count, pilot,
 * creating race and combat side. Modifier effects come from the design that World finds for the
 * type and creating race. SerializeTo and DeserializeFrom move five fields in a fixed order, and
 * the reader's caller supplies Side. Deployment queries scan the side's ships for drones tagged
 * with this squadron.
 */
using UnityEngine;
public class Squadron
{
  public ShipType Type;
  public int CurrentCount;
  public PilotType PilotType;
  public RaceType CreatingRace;
  public bool IsTemporarySquadron;
  public CombatSide Side;
  public int AutoResolveTempLostHealth = 0;

  /// <summary>
  /// Read fresh on every access, so the checks below see whichever combat is current, or null
  /// outside combat.
  /// </summary>
  private static CombatEncounter Combat
  { get { return World.Instance.CurrentCombat; } }

  private Squadron(ShipType Type)
  {
    this.Type = Type;
  }
  /// <summary>
  /// CurrentCount starts at zero and Side stays null until a caller sets them.
  /// </summary>
  public static Squadron Create(ShipType Type, PilotType PilotType, RaceType CreatingRace)
  {
    Squadron toReturn = new Squadron(Type);
    toReturn.CreatingRace = CreatingRace;
    toReturn.PilotType = PilotType;
    return toReturn;
  }


  public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
  {
    Buffer
      .AddItem((int)Type)
      .AddItem(CurrentCount)
      .AddItem((int)PilotType)
      .AddItem((int)CreatingRace)
      .AddItem(IsTemporarySquadron)
      ;
  }
  public static Squadron DeserializeFrom(CombatSide Side, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
  {
    // Reads must follow the exact order SerializeTo writes: type, count, pilot, race, temporary
    // flag; reordering either side misreads every later field.
    ShipType Type = (ShipType)InputBuffer.ReadInt32();
    Squadron newSquadron = new Squadron(Type);
    newSquadron.Side = Side;
    newSquadron.CurrentCount = InputBuffer.ReadInt32();
    newSquadron.PilotType = (PilotType)InputBuffer.ReadInt32();
    newSquadron.CreatingRace = (RaceType)InputBuffer.ReadInt32();
    newSquadron.IsTemporarySquadron = InputBuffer.ReadBool();
    return newSquadron;
  }

  public void DoForModifiers(ShipModifierTypeData.ProcessorDelegate Processor)
  {
    ShipDesign design = GetDesignOrNull();
    if (design != null) design.DoForModifiers(Side, PilotType, Processor);
  }
  public float GetEffectMagnitude(ShipModifierEffectType Effect)
  {
    ShipDesign design = GetDesignOrNull();
    // With no design the magnitude is 1.0, so GetDeploymentSpeedMulitplier then yields 2.0 before
    // penalties.
    if (design == null) return 1.0f;

    return design.GetEffectMagnitude(Side, PilotType, Effect);
  }
  public float GetDeploymentSpeedMulitplier()
  {
    float multiplier = 1.0f;
    multiplier *= (1+GetEffectMagnitude(ShipModifierEffectType.DeploymentSpeed));
    // Non-player sides lose 10% per active penalty modifier, compounded: magnitude 0.2 with two
    // penalties gives 1.2 × 0.9 × 0.9 = 0.972; the floor of 0.1 keeps the result positive.
    if (Side != null && Side.SideType != CombatSideType.Player && Side.Race.GetData() != null && Side.Race.GetData().State != null)
    {
      int count = Side.Race.GetData().State.GetCountOfActiveModifiersOfType(MetagameModifierType.SquadronDeploymentSpeed_Penalty_10);
      for (int i = 0; i < count; i++)
        multiplier *= 0.9f;
    }
    if (multiplier < 0.1f) multiplier = 0.1f;
    return multiplier;
  }

  public ShipDesign GetDesignOrNull()
  {
    return World.Instance.GetDesignOrNull(this.Type, CreatingRace);
  }

  public bool GetIsAlreadyDeployed(int SquadronIndex, Ship ParentShip)
  {
    if (Combat == null)
      return false;

    if (CurrentCount <= 0) 
      return true; //there are no more to deploy, which means by definition they are already deployed

    return GetFirstDeployedDrone(SquadronIndex, ParentShip) != null;
  }
  public Ship GetFirstDeployedDrone(int SquadronIndex, Ship ParentShip)
  {
    if (Combat == null)
      return null;

    if (CurrentCount <= 0)
      return null;

    if (Side == null) return null;

    Ship toReturn = null;
    // The callback cannot stop the scan, so the null check keeps the first matching drone;
    // ParentShip is dereferenced as soon as any drone shares the squadron index.
    Side.DoForShips(delegate(Ship drone)
    {
      if (toReturn != null) return;
      if (drone.SquadronIndex != SquadronIndex) return;
      if (drone.DeployedByShipID != ParentShip.PrimaryKeyID) return;
      if (drone.Design.TypeData.Type != Type) return;
      toReturn = drone;
    });
    return toReturn;
  }

  public int GetMaximumShipsInSquadron()
  {
    // Only race-less squadrons are scaled by the combat difficulty: base 4 with multiplier 2 gives
    // 8.
    if (CreatingRace == RaceType.None)
      return (Type.GetData().BaseShipsPerSquadron * World.Instance.DifficultyCombat.PlayerSquadronSizeMultiplier);
    else
      return (Type.GetData().BaseShipsPerSquadron);
  }

  public delegate void ProcessorDelegate(Squadron Item);
}
