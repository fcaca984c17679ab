/*
 * Holds per-style constellation data and builds templates. Initialize creates one data object per
 * style, localizes its name and collects the styles that may be picked at random; GetData reads
 * these entries by enum value. GenerateTemplate lays out node offsets and facings around the
 * origin, adding a main node first unless told not to, and PlaceTemplate later turns those nodes
 * into objects.
 */
using System.Collections.Generic;

/// <summary>
/// AUTO-GENERATED CLASS FOR ENUM ConstellationStyle - DO NOT HAND EDIT!
/// </summary>
public static class ConstellationStyleExtensionMethods
{
  /// <summary>
  /// Returns null until Initialize has filled Lookup.
  /// </summary>
  public static ConstellationStyleData GetData( this ConstellationStyle Type )
  {
    return ConstellationStyleData.Lookup[(int)Type];
  }
}
public class ZenmevelEnumIndexedArray_ConstellationStyle<T>
{
  private readonly T[] internalArray = null;
  public ZenmevelEnumIndexedArray_ConstellationStyle( ConstellationStyle Length )
  {
    internalArray = new T[(int)Length];
  }
  public T this[ConstellationStyle key]
  {
    get { return internalArray[(int)key]; }
    set { internalArray[(int)key] = value; }
  }
}

public class ConstellationStyleData
{
  public readonly ConstellationStyle Type;
  public readonly string Name;
  public readonly bool MayBeRandomlySelected;
  /// <summary>
  /// The constructor never changes this, so every style starts placement with a radius of 800.
  /// </summary>
  public readonly int MinimumRadius = 800;
  public static readonly ConstellationStyleData[] Lookup = new ConstellationStyleData[(int)ConstellationStyle.Length];
  public static readonly List<ConstellationStyle> RandomlySelectable = new List<ConstellationStyle>();
  public ConstellationStyleData( ConstellationStyle Type )
  {
    this.Type = Type;

    // None and Length get no name; Empty is kept out of random selection, and every other style
    // may be chosen.
    bool shouldInitializeFurtherData = true;
    switch ( this.Type )
    {
      case ConstellationStyle.None:
      case ConstellationStyle.Length:
        shouldInitializeFurtherData = false;
        break;
      case ConstellationStyle.Empty:
        MayBeRandomlySelected = false;
        break;
      default:
        MayBeRandomlySelected = true;
        break;
    }

    if ( shouldInitializeFurtherData )
    {
      // Read from the current language under a key built from the style's enum name.
      Name = Language.Current.GetValue( "ConstellationStyle_Name_" + this.Type );
    }
  }
  private static bool HasInitialized = false;
  public static void Initialize()
  {
    if ( HasInitialized )
      return;
    HasInitialized = true;

    for ( ConstellationStyle i = ConstellationStyle.None; i < ConstellationStyle.Length; i++ )
    {
      ConstellationStyleData loopObject = new ConstellationStyleData( i ); Lookup[(int)i] = loopObject;
      // RandomlySelectable follows enum order, since the loop walks values upward.
      if ( loopObject.MayBeRandomlySelected )
        RandomlySelectable.Add( loopObject.Type );
    }
  }
  /// <summary>
  /// Don't call this unless you're sure you need it...
  /// </summary>
  public ConstellationTemplate GenerateTemplate( ShipType OverrideMainObjectType, bool SeedNoMainObjectAtAll )
  {
    ConstellationTemplate result = ConstellationTemplate.Create( this.Type );

    // Added first and placed at the origin, so PlaceTemplate uses its ship as the central ship;
    // with SeedNoMainObjectAtAll the first layout node takes index 0 instead. A ShipType override
    // picks that exact ship, otherwise a random powerup is drawn.
    ConstellationNode mainNode;
    if ( !SeedNoMainObjectAtAll )
    {
      if ( OverrideMainObjectType != ShipType.None )
      {
        mainNode = result.AddNode( ConstellationNodeType.ShipOfASpecificSort );
        mainNode.RelatedShipType = OverrideMainObjectType;
      }
      else
      {
        mainNode = result.AddNode( ConstellationNodeType.Powerup );
      }
      mainNode.Offset = ZenmevelPoint.ZeroZeroPoint;
      mainNode.RotationAngleDegrees = 0;
    }

    switch ( Type )
    {
      default:
      case ConstellationStyle.Empty:
        break;
      case ConstellationStyle.SingleRing:
        {
          // Turrets spaced evenly on one circle, each facing along its angle from the origin; 12
          // nodes give 30-degree steps at 0, 30, ..., 330.
          int radius = World.Instance.CombatRandom.Next( 600, 900 );
          int nodeCount = World.Instance.CombatRandom.NextInclus( 10, 15 );

          float degrees = 360f / nodeCount;
          float curDegrees = 0;
          for ( int i = 0; i < nodeCount; i++ )
          {
            ConstellationNode loopNode = result.AddNode( ConstellationNodeType.Turret );
            loopNode.Offset = ZenmevelPoint.ZeroZeroPoint.GetPointAtAngleAndDistance( curDegrees, radius );
            loopNode.RotationAngleDegrees = ZenmevelPoint.ZeroZeroPoint.GetAngleToDegrees( loopNode.Offset );
            curDegrees += degrees;
          }
        }
        break;
      case ConstellationStyle.DoubleHalfRing:
        {
          int radius1 = World.Instance.CombatRandom.Next( 400, 600 );
          int radius2 = radius1 + World.Instance.CombatRandom.Next( 150, 250 );
          // Only half a circle is swept, with an inner and an outer turret per step; 6 steps give
          // 30-degree spacing from 0 to 150 and 12 turrets.
          int nodeCount = World.Instance.CombatRandom.NextInclus( 6, 9 ); //count for 180 degrees

          float degrees = 180f / nodeCount;
          float curDegrees = 0;
          for ( int i = 0; i < nodeCount; i++ )
          {
            ConstellationNode loopNode = result.AddNode( ConstellationNodeType.Turret );
            loopNode.Offset = ZenmevelPoint.ZeroZeroPoint.GetPointAtAngleAndDistance( curDegrees, radius1 );
            loopNode.RotationAngleDegrees = ZenmevelPoint.ZeroZeroPoint.GetAngleToDegrees( loopNode.Offset );

            loopNode = result.AddNode( ConstellationNodeType.Turret );
            loopNode.Offset = ZenmevelPoint.ZeroZeroPoint.GetPointAtAngleAndDistance( curDegrees, radius2 );
            loopNode.RotationAngleDegrees = ZenmevelPoint.ZeroZeroPoint.GetAngleToDegrees( loopNode.Offset );

            curDegrees += degrees;
          }
        }
        break;
      case ConstellationStyle.Triangle:
      case ConstellationStyle.BidirectionalRing:
        {
          // Groups sit evenly around the outer radius; each group's nodes circle the group center
          // starting at the origin-to-group angle, facing away from that center. Triangle gives 3
          // groups of 3 nodes 120 degrees apart (9 turrets); BidirectionalRing gives 6 groups of 2
          // nodes 180 degrees apart (12 turrets).
          int outerRadius = World.Instance.CombatRandom.Next( 400, 700 );
          int radiusFromCenterOfEachGroup = World.Instance.CombatRandom.Next( 75, 250 );
          int groupCount = 0;
          int nodesPerGroup = 0;
          switch ( Type )
          {
            case ConstellationStyle.Triangle:
              groupCount = 3;
              nodesPerGroup = 3;
              break;
            case ConstellationStyle.BidirectionalRing:
              groupCount = 6;
              nodesPerGroup = 2;
              break;
          }
          // Keeps the divisions below from running with zero counts.
          if ( groupCount <= 0 || nodesPerGroup <= 0 )
            break;
          float groupDegrees = 360f / groupCount;
          float nodeDegrees = 360f / nodesPerGroup;

          float curDegrees = 0;
          for ( int j = 0; j < groupCount; j++ )
          {
            ZenmevelPoint groupCenterPoint = ZenmevelPoint.ZeroZeroPoint.GetPointAtAngleAndDistance( curDegrees, outerRadius );
            float rotationDegreesTowardZero = ZenmevelPoint.ZeroZeroPoint.GetAngleToDegrees( groupCenterPoint );
            float curNodeDegrees = 0;
            for ( int i = 0; i < nodesPerGroup; i++ )
            {
              ConstellationNode loopNode = result.AddNode( ConstellationNodeType.Turret );
              loopNode.Offset = groupCenterPoint.GetPointAtAngleAndDistance( Mat.SafeAngleAddDegrees( rotationDegreesTowardZero, curNodeDegrees ), radiusFromCenterOfEachGroup );
              loopNode.RotationAngleDegrees = groupCenterPoint.GetAngleToDegrees( loopNode.Offset );
              curNodeDegrees += nodeDegrees;
            }

            curDegrees += groupDegrees;
          }

        }
        break;
      case ConstellationStyle.Line:
        {
          int distanceFromCenter = World.Instance.CombatRandom.Next( 500, 700 );
          int lineLength = World.Instance.CombatRandom.Next( 1600, 2000 );
          int nodeCount = World.Instance.CombatRandom.NextInclus( 10, 15 );

          // Integer division rounds the spacing down: 1800 over 12 nodes gives 150.
          int distanceBetweenNodes = lineLength / nodeCount;

          // The line runs parallel to the Y axis at X = distanceFromCenter, starting at Y =
          // -lineLength/2; with 1800 and 12 nodes the nodes sit from Y = -900 to 750, each facing
          // along its angle from the origin.
          ZenmevelPoint curCenterPoint = ZenmevelPoint.ZeroZeroPoint;
          curCenterPoint.X += distanceFromCenter;
          curCenterPoint.Y -= (lineLength / 2);
          for ( int i = 0; i < nodeCount; i++ )
          {
            ConstellationNode loopNode = result.AddNode( ConstellationNodeType.Turret );
            loopNode.Offset = curCenterPoint;
            loopNode.RotationAngleDegrees = ZenmevelPoint.ZeroZeroPoint.GetAngleToDegrees( loopNode.Offset );
            curCenterPoint.Y += distanceBetweenNodes;
          }
        }
        break;
    }

    return result;
  }
}
