/*
 * Pairs a consequence type's shared data with the string arguments for its format strings, and
 * saves and loads that pair. Saving writes the type's int value, then the argument count, then
 * each argument. Loading checks the int against ConsequenceTypeData.Lookup and rejects a negative
 * count. The two string methods fill the type's prediction or result format with the arguments and
 * fall back to a debug text when formatting throws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Consequence {
    public ConsequenceTypeData TypeData;
    public string[] FormatParameters;
    
    /// <summary>
    /// The constructor is private, so callers go through Create or DeserializeFrom;
    /// ConsequenceTypeData must already be initialized, or TypeData ends up null.
    /// </summary>
    private Consequence( ConsequenceType Type ) {
	this.TypeData = Type.GetData();
    }
    /// <summary>
    /// Use this instead of calling the constructor directly.
    /// </summary>
    public static Consequence Create( ConsequenceType Type, string[] FormatParameters ) {
	Consequence Result = new Consequence( Type );
	Result.FormatParameters = FormatParameters;
	return Result;
    }


    #region Serialization Methods
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) { 
	Buffer.AddItem( (int)this.TypeData.Type );
	// A null array is saved as count 0, so it loads back as an empty array rather than null.
	if ( this.FormatParameters == null )
	    Buffer.AddItem( 0 );
	else {
	    Buffer.AddItem( this.FormatParameters.Length );
	    for ( int i = 0; i < this.FormatParameters.Length; i++ )
	      Buffer.AddItem( this.FormatParameters[i] );
	}
    }
    public static Consequence DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
	int RawType = InputBuffer.ReadInt32();
	if ( RawType < 0 || RawType >= ConsequenceTypeData.Lookup.Length )
	    throw new Exception( "Consequence.DeserializeFrom: ConsequenceType '" + RawType + "' is out of range!" );
	ConsequenceType Type = (ConsequenceType)RawType;
	Consequence Result = new Consequence( Type );
	int Count = InputBuffer.ReadInt32();
	if ( Count < 0 )
	    throw new Exception( "Consequence.DeserializeFrom: parameter count '" + Count + "' is negative!" );
	List<string> Parameters = new List<string>();
	for ( int i = 0; i < Count; i++ )
	    Parameters.Add( InputBuffer.ReadString() );
	Result.FormatParameters = Parameters.ToArray();
	return Result;
    }
    #endregion


    public string GetPredictionString() {
	try {
	    // The string array fills {0}, {1} and so on in order; a placeholder past its end (for
	    // example {2} with two arguments) or a null array throws, and the catch returns the debug
	    // text instead.
	    return string.Format( this.TypeData.PredictionString, this.FormatParameters );
	} catch {
	    string Result = "ERROR PREDICT (" + this.TypeData.Type + "): " + this.TypeData.PredictionString + " -- PARAMS: ";
	    if ( this.FormatParameters != null )
		for ( int i = 0; i < this.FormatParameters.Length; i++ ) 
		    Result += this.FormatParameters[i] + " -- ";
	    return Result;
	}
    }
    public string GetResultString() {
	try {
	    return string.Format( this.TypeData.ResultString, this.FormatParameters );
	} catch {
	    string Result = "ERROR RESULT (" + this.TypeData.Type + "): " + this.TypeData.ResultString + " -- PARAMS: ";
	    if ( this.FormatParameters != null )
		for ( int i = 0; i < this.FormatParameters.Length; i++ ) 
		    Result += this.FormatParameters[i] + " -- ";
	    return Result;
	}
    }
}
