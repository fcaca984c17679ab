using System;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zip;
using UnityEngine;

/// <summary>
/// Used in a dropdown menu to specify a conduct type
/// </summary>
public class ConductTypeData { //define key/value pairs
    public static ConductTypeData[] Lookup = new ConductTypeData[(int)ConductType.Length];
    public static readonly List<ConductTypeData> SortedListFromInstalledExpansions = new List<ConductTypeData>();

    public ConductType Type;
    public string Name;
    public string Description;
    public Expansion RequiredExpansion = Expansion.None;
    public int SortIndex = 100;

    private static bool HasInitialized = false;


    public ConductTypeData( ConductType Type) { //construct all of the data from its keys and default value
        this.Type = Type;
        switch ( this.Type ) {
            case ConductType.None:
            case ConductType.Length:
                // None and Length return before Name and Description are set, so both stay null.
                return;//no data for this
            case ConductType.ObserverMode:
                this.SortIndex = 1;
                break;
            case ConductType.AllGameMechanicsOnFromStart:
            case ConductType.SkipIntroStory:
                this.SortIndex = 10;
                break;
            case ConductType.Permadeath:
            case ConductType.ExtraDangerousAlliances:
            case ConductType.DisableRCITrends:
            case ConductType.DisableRCICompletely:
            case ConductType.IndependentBetrayalMinions:
                break;
            default:
                // Every new ConductType must get a case here, or Initialize throws.
                throw new Exception( "ConductTypeData.ctor: no switch case defined for ConductType '" + this.Type.ToString() + "'!" );
        }
        // Text keys are built from the enum name, for example "Conduct_Name_Permadeath".
        this.Name = Language.Current.GetValue( "Conduct_Name_" + this.Type );
        this.Description = Language.Current.GetValue( "Conduct_Desc_" + this.Type );
    }


    public static void Initialize() { //used to pre-cache a bunch of stuff so it's not lazy initialized multiple times simultaneously from the background thread
        if ( HasInitialized )
            return; //don't initialize twice
        HasInitialized = true;

        // Starts at ObserverMode, so any value ordered before it keeps a null Lookup entry.
        for ( ConductType i = ConductType.ObserverMode; i < ConductType.Length; i++ ) {
            ConductTypeData data = ConductTypeData.Lookup[(int)i] = new ConductTypeData( i );
            // Only types whose required expansion is installed are listed. RequiredExpansion is
            // never changed from None here.
            if ( Game.Instance.GetExpansionStatus( data.RequiredExpansion ) == ExpansionsStatus.Installed )
                SortedListFromInstalledExpansions.Add( data );
        }

        // Sorts ObserverMode (1) first, then the types at 10, then the rest at the default 100.
        // Ties are ordered by name.
        ConductTypeData.SortedListFromInstalledExpansions.Sort( delegate( ConductTypeData Left, ConductTypeData Right ) {
            int result = Left.SortIndex.CompareTo( Right.SortIndex );
            if ( result == 0 )
                return Left.Name.CompareTo( Right.Name );
            return result;
        } );
	}
	


    public void PreloadAllImages() {
    }
}
/// <summary>
/// Creates a layer of abstraction between the AI's decision, and how this is executed.
/// e.g. if the AI decides to fire all gravbeams, this will let us fire them in opposite order one turn, and a random order the next
/// </summary>
public class AIShipActionTemplate {
    public AIShipActionType ActionType;
    public ShipSystemType SystemType;
    public static readonly ZenmevelEnumIndexedArray_AIShipActionType<AIShipActionTemplate> Templates;
    public static readonly ZenmevelEnumIndexedArray_ShipSystemType<AIShipActionTemplate> SystemTemplates;

    private AIShipActionTemplate( AIShipActionType ActionType, ShipSystemType SystemType ) {
        this.ActionType = ActionType;
        this.SystemType = SystemType;
    }

    /// <summary>
    /// Runs once, on first use of the class. Slots for values ordered before DoNothing or
    /// SingleBulletWeak stay null.
    /// </summary>
    static AIShipActionTemplate() {
        Templates = new ZenmevelEnumIndexedArray_AIShipActionType<AIShipActionTemplate>( AIShipActionType.Length );
        SystemTemplates = new ZenmevelEnumIndexedArray_ShipSystemType<AIShipActionTemplate>( ShipSystemType.Length );
        { //old system
            for ( AIShipActionType i = AIShipActionType.DoNothing; i < AIShipActionType.Length; i++ )
                Templates[i] = new AIShipActionTemplate( i, ShipSystemType.None );
        }

        { //new system
            // Every system template has the UseSystem action type and differs only by SystemType.
            for ( ShipSystemType i = ShipSystemType.SingleBulletWeak; i < ShipSystemType.Length; i++ )
                SystemTemplates[i] = new AIShipActionTemplate( AIShipActionType.UseSystem, i );
        }
    }
}

/// <summary>
/// Simple wrapper around an enum indexed array.
/// </summary>
public class ZenmevelEnumIndexedArray_AIShipActionType<T>{ //NOTE: file generated by a tool, do not directly modify!
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_AIShipActionType(AIShipActionType Length){
        this.internalArray = new T[(int)Length];
    }

    public T this[AIShipActionType key] {
        get { return this.internalArray[(int)key]; }
        set { this.internalArray[(int)key] = value; }
    }
}
