/*
 * Represents one order given to a flock: a move toward a point, or an attack on a ship by ID, with
 * its per-type descriptor taken from the shared lookup. Orders are made through the two Create
 * methods, saved as four ints in a fixed order and rebuilt from them. GetIsValid decides whether
 * the order should still stand, and it can also retarget a buddy flock's move point, so it changes
 * the order as well as reading it.
 */
using System;
using UnityEngine;

public class FlockOrder
{
	public readonly FlockOrderTypeData TypeData;
	public ZenmevelPoint RelatedPoint;
	/// <summary>
	/// Every constructor call overwrites this initial -1: move orders get 0 and attack orders get
	/// the target ID.
	/// </summary>
	public readonly int RelatedShipID = -1;
	/// <summary>
	/// Read fresh on each access, so it follows whatever combat the world currently holds.
	/// </summary>
	private static CombatEncounter Combat { get { return World.Instance.CurrentCombat; } }

	private FlockOrder( FlockOrderType Type, ZenmevelPoint RelatedPoint, int RelatedShipID )
	{
		// Reads FlockOrderTypeData.Lookup, so FlockOrderTypeData.Initialize must have run first or
		// TypeData ends up null.
		TypeData = Type.GetData();
		this.RelatedPoint = RelatedPoint;
		this.RelatedShipID = RelatedShipID;
	}

	#region Create

	public static FlockOrder Create_Move( FlockOrderType Type, ZenmevelPoint RelatedPoint )
	{
		return new FlockOrder( Type, RelatedPoint, 0 );
	}

	public static FlockOrder Create_Attack( FlockOrderType Type, int RelatedShipID )
	{
		return new FlockOrder( Type, ZenmevelPoint.ZeroZeroPoint, RelatedShipID );
	}
	#endregion
	#region Serialization
	/// <summary>
	/// Writes type, X, Y and ship ID; DeserializeFrom reads the same four values in this order, so
	/// a change to one must be made to both.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
	{
		Buffer.AddItem( (int)this.TypeData.Type );
		Buffer.AddItem( this.RelatedPoint.X );
		Buffer.AddItem( this.RelatedPoint.Y );
		Buffer.AddItem( this.RelatedShipID );
	}
	public static FlockOrder DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
	{
		FlockOrderType type = (FlockOrderType)InputBuffer.ReadInt32();
		ZenmevelPoint relatedPoint = new ZenmevelPoint();
		relatedPoint.X = InputBuffer.ReadInt32();
		relatedPoint.Y = InputBuffer.ReadInt32();

		int relatedShipID = InputBuffer.ReadInt32();
		return new FlockOrder( type, relatedPoint, relatedShipID );
	}
	#endregion

	#region delegate
	public delegate void ProcessorDelegate( FlockOrder Item );
	#endregion

	public bool GetIsValid( Flock flock )
	{
		// A flock with no lead ship has no valid order of any kind.
		Ship leadShip = flock.GetLeadShip();
		if ( leadShip == null )
			return false;

		switch ( this.TypeData.Type )
		{
			case FlockOrderType.Move:
				#region Move
				if ( flock.CalculateFlockBehavior() == FlockBehaviorType.Buddy )
				{
					if ( flock.AIRelatedShipID >= 0 )
					{
						//buddy ships are constantly updating their move orders as the guide ship moves; if we're in here, they're still fine and so just
						//keep updating them as the guide ship moves around
						Ship buddy = World.Instance.CurrentCombat.GetShipByID( flock.AIRelatedShipID );
						if ( buddy != null )
						{
							ZenmevelPoint p = ZenmevelPoint.FromUnityVector2( buddy.WorldLocation );
							// The point moves to the buddy's spot only when
							// Mat.VeryBasicWrongRange between them exceeds 400, so small drift
							// leaves it alone.
							if ( Mat.VeryBasicWrongRange( p, this.RelatedPoint ) > 400 )
								this.RelatedPoint = p;
						}
					}
				}

				if ( !flock.GetMoveOrdersAreNeverInvalidatedByProximity() )
				{
					bool needsValid = false;
					// A flock that keeps moving stays valid while its lead ship is out of
					// position; otherwise the order holds while any ship is out of position, e.g.
					// with three ships and one still off its spot it stays valid.
					if ( flock.GetShouldStayInMotion() )
						needsValid = !leadShip.GetIsInOrderedPosition( this );
					else
					{
						for ( int i = 0; i < flock.Ships.Count; i++ )
						{
							if ( !flock.Ships[i].GetIsInOrderedPosition( this ) )
							{
								needsValid = true;
								break;
							}
						}
					}
					// Every ship already in position means the move is done, so the order lapses.
					if ( !needsValid )
						return false;
				}
				break;
			#endregion
			case FlockOrderType.Attack:
				#region Attack
				// The target must still exist, be visible to the lead ship's design if it is
				// cloaking, and be on a side hostile to the lead ship.
				Ship ship = Combat.GetShipByID( RelatedShipID );
				if ( ship == null )
					return false;//must be dead!

				if ( ship.CloakingType == CloakingType.Cloaking )
				{
					if ( !leadShip.Design.TypeData.CanSeeCloakedTargets )
						return false;
				}

				if ( !leadShip.Side.GetIsHostileTowards( ship.Side ) )
					return false;//flipped sides somehow?
				break;
			#endregion
		}


		// None and any other unhandled type reach here and count as valid.
		return true;
	}
}
