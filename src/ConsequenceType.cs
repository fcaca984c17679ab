using UnityEngine;
using System;

public static class ConsequenceTypeExtensionMethods {
    /// <summary>
    /// Lookup is only filled by ConsequenceTypeData.Initialize, so this must not be called before
    /// Initialize has run.
    /// </summary>
    public static ConsequenceTypeData GetData(this ConsequenceType Type) { return ConsequenceTypeData.Lookup[(int)Type]; }
}

public class ZenmevelEnumIndexedArray_ConsequenceType<T> {
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_ConsequenceType( ConsequenceType Length ) {
	internalArray = new T[ (int)Length ];
    }

    public T this[ ConsequenceType key ] {
	get {
	    return internalArray[(int)key];
	}
	set {
	    internalArray[(int)key] = value;
	}
    }
}

/// <summary>
/// This holds all the information for a type of negotiation consequence.  
/// </summary>
public class ConsequenceTypeData {
    /// <summary>
    /// Format string shown when predicting this consequence.
    /// </summary>
    public readonly string PredictionString = "";
    /// <summary>
    /// Format string shown when this consequence has happened.
    /// </summary>
    public readonly string ResultString = "";
    public readonly ConsequenceType Type;
	
    /// <summary>
    /// This is setup at startup for performance reasons.
    /// </summary>
    public static readonly ConsequenceTypeData[] Lookup = new ConsequenceTypeData[183];
    private static bool HasInitialized = false;

    public static void Initialize() {
	//we do this to ensure we only ever call Initialize once per run
	if ( HasInitialized ) return;
	HasInitialized = true;
	// Counts to the same fixed 183 so every Lookup slot gets an entry.
	for ( ConsequenceType type = ConsequenceType.None; (int)type < 183; type++ ) {
	    Lookup[(int)type] = new ConsequenceTypeData(type);
	}
    }

    public ConsequenceTypeData( ConsequenceType Type ) {
	this.Type = Type;
	bool Proceed = true;
	// The base consequence only predicts, and its Success and Failure outcomes only report. A
	// string that is not needed stays empty.
	bool NeedsPrediction = true;
	bool NeedsResult = true;
	switch (this.Type) {
	  case ConsequenceType.None:
	  case ConsequenceType.Length: Proceed = false; break;

	  case ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy:
	    NeedsResult = false;
	    break;
	  case ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy_Success:
	  case ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy_Failure:
	    NeedsPrediction = false;
	    break;
	}
	if ( Proceed ) {
	    // The prediction uses GetValueOnce while the result uses GetValue.
	    if ( NeedsPrediction ) PredictionString = Language.Current.GetValueOnce( "Consequence_Prediction_" + Type.ToString() );
	    if ( NeedsResult ) ResultString = Language.Current.GetValue( "Consequence_Result_" + Type.ToString() );
	}
    }
}
