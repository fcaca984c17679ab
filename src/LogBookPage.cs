using System;
using System.Collections.Generic;

/// <summary>
/// One concluded contract recorded in the log book: what it was, for whom, how it ended, and the
/// result lines shown when the entry is clicked.
/// </summary>
public class LogBookPage : ILogBookLineItem
{
    public float SolarMonth;
    public string Name = "";
    /// <summary>
    /// The client race; None stands for the player.
    /// </summary>
    public RaceType Race;
    /// <summary>
    /// Set for deals made at the black market, which are drawn with the pirate icon.
    /// </summary>
    public bool ForPirate;
    public ContractConclusionType Conclusion;
    public readonly List<string> ResultStrings = new List<string>();

    private LogBookPage() { }

    /// <summary>
    /// Takes the result lines from the consequences of the completion logic that just ran, so it
    /// must be called before Contract.LastCompletionLogicCall_Consequences is cleared.
    /// </summary>
    public static LogBookPage Create( string Name, RaceType Race, bool ForPirate, ContractConclusionType Conclusion )
    {
        LogBookPage page = new LogBookPage();
        page.SolarMonth = (float)World.Instance.SolarMonths;
        page.Name = Name;
        page.Race = Race;
        page.ForPirate = ForPirate;
        page.Conclusion = Conclusion;
        for ( int i = 0; i < Contract.LastCompletionLogicCall_Consequences.Count; i++ )
            page.ResultStrings.Add( Contract.LastCompletionLogicCall_Consequences[i].GetResultString() );
        return page;
    }

    #region ILogBookLineItem members
    public float GetSolarMonth()
    {
        return this.SolarMonth;
    }
    #endregion

    #region Serialization members
    /// <summary>
    /// The field order must match DeserializeFrom.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( this.SolarMonth );
        Buffer.AddItem( this.Name );
        Buffer.AddItem( (int)this.Race );
        Buffer.AddItem( this.ForPirate );
        Buffer.AddItem( (int)this.Conclusion );
        Buffer.AddItem( this.ResultStrings.Count );
        for ( int i = 0; i < this.ResultStrings.Count; i++ )
            Buffer.AddItem( this.ResultStrings[i] );
    }
    public static LogBookPage DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer,
        bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        LogBookPage page = new LogBookPage();
        page.SolarMonth = InputBuffer.ReadFloat();
        page.Name = InputBuffer.ReadString();
        page.Race = (RaceType)InputBuffer.ReadInt32();
        page.ForPirate = InputBuffer.ReadBool();
        page.Conclusion = (ContractConclusionType)InputBuffer.ReadInt32();
        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            page.ResultStrings.Add( InputBuffer.ReadString() );
        return page;
    }
    #endregion
}
