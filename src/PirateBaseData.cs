/*
 * Holds one pirate base's race and its countdown to the next spawn. Create leaves the countdown at
 * 0, and the record is saved as the race's int value followed by the float countdown.
 */
using System;

public class PirateBaseData
{
    public RaceType Race;
    public float SecondsLeftUntilNextSpawn;


    private PirateBaseData() { }
    public static PirateBaseData Create( RaceType Race )
    {
        PirateBaseData toReturn = new PirateBaseData();
        toReturn.Race = Race;
        return toReturn;
    }

    #region Save and Load
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( (int)Race );
        Buffer.AddItem( SecondsLeftUntilNextSpawn );
    }
    /// <summary>
    /// Reads the race and countdown in the same order that SerializeTo writes them.
    /// </summary>
    public static PirateBaseData DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork,
        WorldSerializationVersion DeserializingWorldVersion )
    {
        PirateBaseData toReturn = new PirateBaseData();
        toReturn.Race = (RaceType)InputBuffer.ReadInt32();
        toReturn.SecondsLeftUntilNextSpawn = InputBuffer.ReadFloat();
        return toReturn;
    }
    #endregion
    public delegate void ProcessorDelegate( PirateBaseData Item );
}
