/*
 * Builds one read-only descriptor per flock order type, holding the type and the color of its
 * order line. Initialize fills the static Lookup array once, indexed by enum value, and must run
 * before GetData is used.
 */
using UnityEngine;

public class FlockOrderTypeData
{
	public readonly FlockOrderType Type;

	public readonly Color LineColor = ColorMath.White;

	public FlockOrderTypeData( FlockOrderType Type )
	{
		this.Type = Type;
		bool shouldPerformLookup = true;
		// None and Length keep the default white; a type without a case throws, so each new enum
		// member needs a case here.
		switch ( this.Type )
		{
			/*REPLACE: NEW_ORDER_TYPE*/
			case FlockOrderType.None:
			case FlockOrderType.Length:
				shouldPerformLookup = false;
				break;
			case FlockOrderType.Move:
				LineColor = ColorMath.Yellow;
				break;
			case FlockOrderType.Attack:
				LineColor = ColorMath.Red;
				break;
			default:
				throw new System.Exception( "ShipOrderTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
		}
		if ( shouldPerformLookup )
		{

		}
	}

	#region StaticMethodsAndFields
	public static FlockOrderTypeData[] Lookup = new FlockOrderTypeData[ (int)FlockOrderType.Length ];

	private static bool HasInitialized = false;
	public static void Initialize()
	{
		if ( HasInitialized )
			return;
		HasInitialized = true;

		for ( FlockOrderType type = FlockOrderType.None; type < FlockOrderType.Length; type++ )
			Lookup[ (int)type ] = new FlockOrderTypeData( type );
	}
	#endregion StaticMethodsAndFields


}
