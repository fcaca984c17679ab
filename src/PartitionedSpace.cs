using System.Collections.Generic;

public class PartitionedSpace
{
  /// <summary>
  /// Shifting by 10 divides by 1024, matching IndividualPartitionWorldSideLength; change both
  /// together or indices will not line up with cell sizes.
  /// </summary>
  private const int WORLD_TO_PARTITION_SHIFT = 10;
  /// <summary>
  /// Note: this object is totally a singleton (though not in name), and it assumes there is only ONE set forever.
  /// Otherwise this would be non-static
  /// </summary>
  public static readonly ZenmevelRectangle OverallWorldAreaRectangle = ZenmevelRectangle.Create( Configuration.CombatCenter.X - (IndividualPartitionWorldSideLength * OverallSideLengthInPartitions / 2), Configuration.CombatCenter.Y - (IndividualPartitionWorldSideLength * OverallSideLengthInPartitions / 2), IndividualPartitionWorldSideLength * OverallSideLengthInPartitions * 2, IndividualPartitionWorldSideLength * OverallSideLengthInPartitions * 2 );
  private const int IndividualPartitionWorldSideLength = 1024;
  private const int OverallWorldSideLength = IndividualPartitionWorldSideLength * OverallSideLengthInPartitions;
  /// <summary>
  /// 64 cells of 1024 units give 65536 world units per side; indices outside 0..63 are clamped and
  /// routed to OuterArea.
  /// </summary>
  private const int OverallSideLengthInPartitions = 64;
  /// <summary>
  /// Rows and cells are created lazily on first use, so any entry may still be null.
  /// </summary>
  public Partition[][] Partitions = new Partition[OverallSideLengthInPartitions][]; //first ordinal is row, second ordinal is column

  //anything off the grid gets thrown into this one shared outer partition
  Partition OuterArea = new Partition(-1, -1);
  /// <summary>
  /// One grid cell holding every ship, shot and debris whose bounding square overlaps it; an entity
  /// may sit in several cells at once.
  /// </summary>
  public class Partition
  {
    public int RowIndex;
    public int ColumnIndex;
    public List<Ship> Ships = new List<Ship>();
    public List<Shot> Shots = new List<Shot>();
    public List<Debris> Debris = new List<Debris>();
    public Partition(
      int RowIndex,
      int ColumnIndex)
    {
      this.RowIndex = RowIndex;
      this.ColumnIndex = ColumnIndex;
    }


    
    public void DoForShips(Ship.ProcessorDelegate Processor)
    {
      for ( int i = 0; i < Ships.Count; i++ )
      {
        Ship ship = Ships[i];
        Processor( ship );
      }
    }
  }

  
  public PartitionedSpace()
  {
  }

  /// <summary>
  /// Syncs an entity's cell membership with its square of side 2*Radius around CenterPoint.
  /// PartitionList is the entity's own record of its cells and must be kept in step with the cells'
  /// lists. Exactly one of the three entity arguments is expected to be non-null; only the first
  /// non-null one is added or removed.
  /// </summary>
  public void UpdatePartitioningFor( List<Partition> PartitionList, ZenmevelPoint CenterPoint, int Radius, Ship ShipOrNull, Shot ShotOrNull, Debris DebrisOrNull )
  {
    // With no player ship, nothing is repartitioned and the entity keeps its old cells.
    if ( World.Instance.CurrentCombat.PlayerShip == null )
      return;

    {
      ZenmevelPoint Center = CenterPoint;
      int radius = Radius;
      ZenmevelRectangle Rect;
      // Shifting into grid space so the world area's top-left becomes 0,0 and the shift yields a
      // cell index.
      Rect.X = Center.X - radius - OverallWorldAreaRectangle.Left;
      Rect.Y = Center.Y - radius - OverallWorldAreaRectangle.Top;
      Rect.Width = radius + radius;
      Rect.Height = radius + radius;


      int westColumnIndex = -1;
      int eastColumnIndex = -1;
      int northRowIndex = -1;
      int southRowIndex = -1;

      //here, convert them into partition index coordinates
      westColumnIndex = Rect.X >> WORLD_TO_PARTITION_SHIFT;
      // Example: Rect.X 3000 and width 200 give columns 3000>>10 = 2 through 3200>>10 = 3.
      eastColumnIndex = Rect.Right >> WORLD_TO_PARTITION_SHIFT;
      northRowIndex = Rect.Y >> WORLD_TO_PARTITION_SHIFT;
      southRowIndex = Rect.Bottom >> WORLD_TO_PARTITION_SHIFT;


      //Now, we know all the 4 corners of our rect are in the new partition space.
      //This means we need to REMOVE this entity from any partitions that are NOT in our rect
      //and then ADD this entity to any partitions in our rect that require it.
      bool isCurrentlyInOuterArea = false;

      // Each edge clamped into 0..63; any clamp means part of the square lies off the grid, so the
      // entity also belongs to OuterArea.
      if ( westColumnIndex < 0 )
      {
        westColumnIndex = 0;
        isCurrentlyInOuterArea = true;
      }
      else
      {
        if ( westColumnIndex >= OverallSideLengthInPartitions )
        {
          westColumnIndex = OverallSideLengthInPartitions - 1;
          isCurrentlyInOuterArea = true;
        }
      }
      if ( eastColumnIndex < 0 )
      {
        eastColumnIndex = 0;
        isCurrentlyInOuterArea = true;
      }
      else
      {
        if ( eastColumnIndex >= OverallSideLengthInPartitions )
        {
          eastColumnIndex = OverallSideLengthInPartitions - 1;
          isCurrentlyInOuterArea = true;
        }
      }

      if ( northRowIndex < 0 )
      {
        northRowIndex = 0;
        isCurrentlyInOuterArea = true;
      }
      else
      {
        if ( northRowIndex >= OverallSideLengthInPartitions )
        {
          northRowIndex = OverallSideLengthInPartitions - 1;
          isCurrentlyInOuterArea = true;
        }
      }
      if ( southRowIndex < 0 )
      {
        southRowIndex = 0;
        isCurrentlyInOuterArea = true;
      }
      else
      {
        if ( southRowIndex >= OverallSideLengthInPartitions )
        {
          southRowIndex = OverallSideLengthInPartitions - 1;
          isCurrentlyInOuterArea = true;
        }
      }

      //remove from the outer area if we're not anymore
      for ( int i = PartitionList.Count - 1; i >= 0; i-- )
      {
        if ( OuterArea == PartitionList[i] )
        {
          if ( isCurrentlyInOuterArea )
            continue; //still in outer area, so given it a miss
        }
        else if ( northRowIndex <= PartitionList[i].RowIndex && PartitionList[i].RowIndex <= southRowIndex && westColumnIndex <= PartitionList[i].ColumnIndex && PartitionList[i].ColumnIndex <= eastColumnIndex )
          continue; //still in the normal area, so just move on, as it will for sure be in the right partition for us

        //if we've gotten here, then we've noticed that we no longer SHOULD be in this partition. remove now
        if ( ShipOrNull != null )
          PartitionList[i].Ships.Remove( ShipOrNull );
        else if ( ShotOrNull != null )
          PartitionList[i].Shots.Remove( ShotOrNull );
        else if ( DebrisOrNull != null )
          PartitionList[i].Debris.Remove( DebrisOrNull );
        PartitionList.RemoveAt( i );
      }

      //add to the outer area if we're not already
      if ( isCurrentlyInOuterArea )
      {
        // The Contains check keeps the entity from being listed twice in OuterArea.
        if ( !PartitionList.Contains( OuterArea ) )
        {
          PartitionList.Add( OuterArea );
          if ( ShipOrNull != null )
            OuterArea.Ships.Add( ShipOrNull );
          else if ( ShotOrNull != null )
            OuterArea.Shots.Add( ShotOrNull );
          else if ( DebrisOrNull != null )
            OuterArea.Debris.Add( DebrisOrNull );
        }
      }

      for ( int row = northRowIndex; row <= southRowIndex; row++ )
      {
        Partition[] partitionColumn = Partitions[row];
        if ( partitionColumn == null )
          partitionColumn = Partitions[row] = new Partition[OverallSideLengthInPartitions];

        for ( int column = westColumnIndex; column <= eastColumnIndex; column++ )
        {
          Partition partitionToAdd = partitionColumn[column];
          if ( partitionToAdd == null )
            partitionToAdd = partitionColumn[column] = new Partition( row, column );

          // Only cells new to this entity are added, so an entity that stays still changes
          // nothing.
          if ( !PartitionList.Contains( partitionToAdd ) )
          {
            PartitionList.Add( partitionToAdd );
            //also add to the object itself
            if ( ShipOrNull != null )
              partitionToAdd.Ships.Add( ShipOrNull );
            else if ( ShotOrNull != null )
              partitionToAdd.Shots.Add( ShotOrNull );
            else if ( DebrisOrNull != null )
              partitionToAdd.Debris.Add( DebrisOrNull );
          }
        }
      }
    }

  }


}
