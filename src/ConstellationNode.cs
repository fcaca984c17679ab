/// <summary>
/// A node within a constellation template, which will be used to actually place objects when that constellation appears in combat on the map.
/// </summary>
public class ConstellationNode
{
  public ConstellationNodeTypeData TypeData;
  public ZenmevelPoint Offset;
  public float RotationAngleDegrees;
  /// <summary>
  /// Ignored by node types other than ShipOfASpecificSort.
  /// </summary>
  public ShipType RelatedShipType;//used only for the ShipOfASpecificSort type

  private ConstellationNode(ConstellationNodeType Type)
  {
    // Needs ConstellationNodeTypeData.Initialize to have run or TypeData will be null.
    TypeData = Type.GetData();
  }
  public static ConstellationNode Create( ConstellationNodeType Type )
  {
    return new ConstellationNode( Type );
  }
}
