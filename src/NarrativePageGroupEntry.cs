/*
 * Records one log book entry: a narrative page group, the solar month it happened on and the pages
 * in it. It serializes as solar month, group number, page count and then each page in list order,
 * and DeserializeFrom reads back in that same order, passing the world version through so each
 * page applies its own version gates.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A group of narrative pages recorded as a log book line item.
/// </summary>
public class NarrativePageGroupEntry : ILogBookLineItem
{
    public float SolarMonth;
    public NarrativePageGroup Group;
    public List<NarrativePage> Pages = new List<NarrativePage>();

    /// <summary>
    /// Private and parameterless so only DeserializeFrom builds an entry before filling its fields.
    /// </summary>
    private NarrativePageGroupEntry() { }

    public NarrativePageGroupEntry(NarrativePageGroup Group, float SolarMonth)
    {
        this.Group = Group;
        this.SolarMonth = SolarMonth;
    }

    #region ILogBookLineItem members
    /// <summary>
    /// Gets the solar month on which this log entry happened.
    /// </summary>
    public float GetSolarMonth()
    {
        return this.SolarMonth;
    }
    #endregion   

    #region Serialization members
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( this.SolarMonth );
        Buffer.AddItem( (int)this.Group );

        // The count goes before the pages so DeserializeFrom knows how many to read; an empty list
        // writes just a zero.
        Buffer.AddItem( this.Pages.Count );
        for( int i = 0; i < this.Pages.Count; i++ )
            this.Pages[i].SerializeTo( Buffer, IsForSendingOverNetwork );
    }
    public static NarrativePageGroupEntry DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer,
        bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        NarrativePageGroupEntry entry = new NarrativePageGroupEntry();
        entry.SolarMonth = InputBuffer.ReadFloat();
        entry.Group = (NarrativePageGroup)InputBuffer.ReadInt32();

        int count = InputBuffer.ReadInt32();
        for( int i = 0; i < count; i++ )
            entry.Pages.Add( NarrativePage.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );

        return entry;
    }
    #endregion
}
