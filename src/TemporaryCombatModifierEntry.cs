/// <summary>
/// Holds one combat modifier that stays active for a number of turns. It is created only through
/// CreateWithTurnDuration or DeserializeFrom, because the constructor is private. SerializeTo
/// writes the modifier as an int and then the remaining turns, and DeserializeFrom reads both back
/// in that same order. The network and version parameters are not used.
/// </summary>
public class TemporaryCombatModifierEntry
{
  public CombatModifierType Modifier;
  public int RemainingTurns;

  private TemporaryCombatModifierEntry()
  {

  }
  public static TemporaryCombatModifierEntry CreateWithTurnDuration( CombatModifierType Modifier, int DurationInTurns )
  {
    TemporaryCombatModifierEntry Entry = new TemporaryCombatModifierEntry();
    Entry.Modifier = Modifier;
    Entry.RemainingTurns = DurationInTurns;
    return Entry;
  }

  public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
  {
    Buffer.AddItem( (int)this.Modifier );
    Buffer.AddItem( this.RemainingTurns );
  }
  public static TemporaryCombatModifierEntry DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
  {
    TemporaryCombatModifierEntry Entry = new TemporaryCombatModifierEntry();
    Entry.Modifier = (CombatModifierType)InputBuffer.ReadInt32();
    Entry.RemainingTurns = InputBuffer.ReadInt32();
    return Entry;
  }
}
