/*
 * Holds helpers for races and tech: delegate signatures for scoring, visiting and filtering
 * RaceState items, a lazily built list of technology priorities, and a TechType lookup extension.
 * It also has enum-keyed arrays for TechType and TechResearchCategory, and TechSpecial, a tech
 * effect value tied to an expansion. GetData indexes TechTypeData.Lookup directly, so that table
 * must be filled before the call.
 */
using System;
using System.Collections.Generic;

#region Race State
public partial class RaceState {
#region delegates
    public delegate int IntScoreDelegate( RaceState ItemToEvaluate );
    public delegate double DoubleScoreDelegate( RaceState ItemToEvaluate );
    public delegate void ProcessorDelegate( RaceState Item );
    public delegate bool EvaluatorDelegate( RaceState ItemToEvaluate );
#endregion
} // class RaceState
#endregion

#region Data Types
public class TechnologyPriorityTypeData {
    /// <summary>
    /// Builds the list on the first call and returns the same cached instance afterwards, so a
    /// change one caller makes to it is seen by every later caller. Values before
    /// SpaceMilitaryPower, and any whose name contains "_Old", are left out.
    /// </summary>
    public static List<TechnologyPriorityType> GetValidPriorities() {
        if ( validPriorities != null )
            return validPriorities;

        validPriorities = new List<TechnologyPriorityType>();
        for ( TechnologyPriorityType i = TechnologyPriorityType.SpaceMilitaryPower; i < TechnologyPriorityType.Length; i++ ) {
            if ( i.ToString().Contains( "_Old" ) ) {
                continue;
            }
            validPriorities.Add(i);
        }
        return validPriorities;
    }
    private static List<TechnologyPriorityType> validPriorities = null;
}
#endregion
#region Lookup Extension Methods
public static class TechTypeExtensionMethods {
    public static TechTypeData GetData( this TechType Type ) {
        return TechTypeData.Lookup[ (int)Type ];
    }
    /// <summary>
    /// The tech tied to the size of a race's planets. No tech is, so every race gets None, whose
    /// data has no cost multipliers.
    /// </summary>
    public static TechType GetPlanetSizeTechTypeFor( RaceType Race ) {
        return TechType.None;
    }
}
#endregion
#region Enum-Keyed Arrays
public class ZenmevelEnumIndexedArray_TechType<T> {
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_TechType( TechType Length ) {
        this.internalArray = new T[ (int)Length ];
    }
    public T this[ TechType key ] {
        get { return this.internalArray[ (int)key ]; }
        set { this.internalArray[ (int)key ] = value; }
    }
}
#endregion
#region TechResearchCategory
public class ZenmevelEnumIndexedArray_TechResearchCategory<T> {
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_TechResearchCategory( TechResearchCategory Length ) {
        this.internalArray = new T[ (int)Length ];
    }
    public T this[ TechResearchCategory key ] {
        get { return this.internalArray[ (int)key ]; }
        set { this.internalArray[ (int)key ] = value; }
    }
}
#endregion
#region Data Types
public class TechSpecial {
    public readonly string description;
    public readonly float value;
    public readonly float autoresolveBoost;
    public readonly Expansion exp;

    public TechSpecial( string desc, float val, float spaceCombatBoostForAutoResolve, Expansion expansion ) {
        this.description = desc;
        this.value = val;
        this.exp = expansion;
        this.autoresolveBoost = spaceCombatBoostForAutoResolve;
    }

    /// <summary>
    /// Checks the game's current expansion status on each call; only Installed counts, and any
    /// other status returns false.
    /// </summary>
    public bool isEnabled() {
        return Game.Instance.GetExpansionStatus( this.exp ) == ExpansionsStatus.Installed;
    }
} 
#endregion
