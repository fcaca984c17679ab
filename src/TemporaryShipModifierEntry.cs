/*
 * Pairs a ship modifier type with a count of turns left, built only through CreateWithTurnDuration
 * and saved as two ints. Loading older saves turns a stored float into whole turns.
 */
using UnityEngine;

public class TemporaryShipModifierEntry
{
	public ShipModifierType Modifier;
	public int RemainingTurns;

	private TemporaryShipModifierEntry() { }

	public static TemporaryShipModifierEntry CreateWithTurnDuration( ShipModifierType Modifier, int DurationInTurns )
	{
		TemporaryShipModifierEntry toReturn = new TemporaryShipModifierEntry();
		toReturn.Modifier = Modifier;
		toReturn.RemainingTurns = DurationInTurns;
		return toReturn;
	}

	#region Serialization
	public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
	{
		Buffer.AddItem( (int)this.Modifier );
		Buffer.AddItem( this.RemainingTurns );
	}
	public static TemporaryShipModifierEntry DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
	{
		TemporaryShipModifierEntry toReturn = new TemporaryShipModifierEntry();
		toReturn.Modifier = (ShipModifierType)InputBuffer.ReadInt32();

		// Saves older than OneHalfTurnsBasedOnSeconds stored a float, which becomes turns by
		// dividing by 2.5 and rounding up, e.g. 6 gives 2.4 and so 3 turns.
		if ( DeserializingWorldVersion < WorldSerializationVersion.OneHalfTurnsBasedOnSeconds )
			toReturn.RemainingTurns = Mathf.CeilToInt( InputBuffer.ReadFloat() / 2.5f );
		else
			toReturn.RemainingTurns = InputBuffer.ReadInt32();

		return toReturn;
	}
	#endregion
}
