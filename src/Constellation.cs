using System.Collections.Generic;

/// <summary>
/// An instance of a constellation of enemy turrets.
/// Used for calculating combat behaviors.
/// </summary>
public class Constellation
{
  //generic, needed for all constellations
  public ZenmevelPoint CentralPoint;
  public int CentralShipID = 1;
  public int OverallRadius;

  //turret-specific, may not be set if this is a flagship combat
  public readonly List<int> TurretIDs = new List<int>();

  //flagship-specific, may not be set if this is a turret combat
  public readonly List<int> AssignedFlagshipIDs = new List<int>();

  private Constellation() { }

  public static Constellation Create()
  {
    return new Constellation();
  }


   public delegate void ProcessorDelegate( Constellation Item );

  /// <summary>
  /// Field order must match DeserializeFrom exactly; each list is written as a count followed by
  /// its IDs.
  /// </summary>
  public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
  {
    Buffer.AddItem( CentralShipID ).AddItem( CentralPoint.X ).AddItem( CentralPoint.Y ).AddItem( OverallRadius );
    Buffer.AddItem( TurretIDs.Count );
    for ( int i = 0; i < TurretIDs.Count; i++ )
      Buffer.AddItem( TurretIDs[i] );
    Buffer.AddItem( AssignedFlagshipIDs.Count );
    for ( int i = 0; i < AssignedFlagshipIDs.Count; i++ )
      Buffer.AddItem( AssignedFlagshipIDs[i] );
  }
  /// <summary>
  /// Reads fields in the order SerializeTo writes them; the two flags and version are not
  /// consulted.
  /// </summary>
  public static Constellation DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
  {
    Constellation constellation = new Constellation();
    constellation.CentralShipID = InputBuffer.ReadInt32();
    constellation.CentralPoint.X = InputBuffer.ReadInt32(); constellation.CentralPoint.Y = InputBuffer.ReadInt32(); 
    constellation.OverallRadius = InputBuffer.ReadInt32();
    int countOfTurrets = InputBuffer.ReadInt32();
    for ( int i = 0; i < countOfTurrets; i++ )
      constellation.TurretIDs.Add( InputBuffer.ReadInt32() );
    countOfTurrets = InputBuffer.ReadInt32();
    for ( int i = 0; i < countOfTurrets; i++ )
      constellation.AssignedFlagshipIDs.Add( InputBuffer.ReadInt32() );
    return constellation;
  }
}
