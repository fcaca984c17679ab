/// <summary>
/// One sample of a graphed value, stamped with the whole solar month it was taken in.
/// </summary>
public class HistoricalDataPoint
{
    public int SolarMonth;
    public int Value;

    public static HistoricalDataPoint Create( int Value )
    {
        HistoricalDataPoint result = new HistoricalDataPoint();
        result.SolarMonth = (int)World.Instance.SolarMonths;
        result.Value = Value;
        return result;
    }

    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( SolarMonth );
        Buffer.AddItem( Value );
    }

    public static HistoricalDataPoint DeserializeFrom( ZenmevelDeserializationBuffer Buffer, bool IsFromTheNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        HistoricalDataPoint result = new HistoricalDataPoint();
        result.SolarMonth = Buffer.ReadInt32();
        result.Value = Buffer.ReadInt32();
        return result;
    }
}
