
  /// <summary>
  /// This is a one-shot class - created, added to a list, then destroyed, so no housekeeping
  /// </summary>
  public class ShipDetailsEntry
  {
    /// <summary>
    /// Side is null and Pilot is None for design-only entries not tied to ships in combat.
    /// </summary>
    public ShipDesign Design;
    public CombatSide Side;
    public PilotType Pilot;
    public int CurrentAliveAndVisibleCount;
    public int CurrentAliveOverallCount;
  }
