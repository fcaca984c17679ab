/*
 * Builds static, enum-indexed tables of settings for ship priorities, solar map backgrounds and
 * stockpile items. Each data class's Initialize creates the instances for its enum values and
 * stores them in its Lookup array. A HasInitialized flag makes repeat calls do nothing. The
 * matching GetData extension only indexes that array, so Initialize must run before any GetData
 * call. The solar background table also loads images and builds the lists of selectable
 * backgrounds. The enum-keyed array classes wrap a T[] and index it by the enum cast to int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Lookup Extension Methods
public static class ShipPriorityTypeExtensionMethods {
    /// <summary>
    /// Returns null if Initialize has not run yet, and throws IndexOutOfRangeException for a value
    /// past the end of the Lookup array.
    /// </summary>
    public static ShipPriorityTypeData GetData( this ShipPriorityType Type ) {
        return ShipPriorityTypeData.Lookup[ (int)Type ];
    }
}
#endregion
#region Enum-Keyed Arrays
/// <summary>
/// Fixed-size array addressed by ShipPriorityType. Pass the Length value so every value below it
/// gets a slot; slots start at default(T), and a key at or past Length throws.
/// </summary>
public class ZenmevelEnumIndexedArray_ShipPriorityType<T> {
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_ShipPriorityType( ShipPriorityType Length ) {
        this.internalArray = new T[ (int)Length ];
    }
    public T this[ ShipPriorityType key ] {
        get { return this.internalArray[ (int)key ]; }
        set { this.internalArray[ (int)key ] = value; }
    }
}
#endregion
#region Data Types
public class ShipPriorityTypeData {
    public readonly ShipPriorityType Type;
    public readonly bool AvailableForAttackDuty = false;

    /// <summary>
    /// Needs room for every value below Length, because Initialize writes one slot per value and a
    /// shorter array throws during Initialize.
    /// </summary>
    public static ShipPriorityTypeData[] Lookup = new ShipPriorityTypeData[8];
    private static bool HasInitialized = false;

    public ShipPriorityTypeData( ShipPriorityType Type ) {
        this.Type = Type;
        //here is where we "parse" the Type() property, essentially caching a ton of values for easy retrieval
        switch ( this.Type ) {
            case ShipPriorityType.None:
            case ShipPriorityType.Length:
                break;
            case ShipPriorityType.DefendPlanet:
                break;
            case ShipPriorityType.DefendAlliedPlanet:
                break;
            case ShipPriorityType.DefendOutpost:
                break;
            case ShipPriorityType.PeacefulPatrolling:
                // Only PeacefulPatrolling, Picket and Raiding set this; every other value keeps
                // the false default.
                this.AvailableForAttackDuty = true;
                break;
            case ShipPriorityType.Picket:
                this.AvailableForAttackDuty = true;
                break;
            case ShipPriorityType.Raiding:
                this.AvailableForAttackDuty = true;
                break;
            case ShipPriorityType.Suppressing:
                break;
            // Any enum value without a case lands here and throws, so a new ShipPriorityType
            // member needs a case or Initialize fails on it.
            default: throw new Exception( "ShipPriorityTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }
    }

    public static void Initialize() {
        if ( HasInitialized ) return; HasInitialized = true;
        // Runs from None up to the value before Length, so the None slot holds a real instance
        // too.
        for ( ShipPriorityType i = ShipPriorityType.None; i < ShipPriorityType.Length; i++ )
            ShipPriorityTypeData.Lookup[ (int)i ] = new ShipPriorityTypeData( i );
    }
    public void PreloadAllImages() {
    }//end PreloadAllImages
}
#endregion

#region Lookup Extension Methods
public static class SolarMapBackgroundTypeExtensionMethods {
    public static SolarMapBackgroundTypeData GetData( this SolarMapBackgroundType Type ) {
        return SolarMapBackgroundTypeData.Lookup[ (int)Type ];
    }
}
#endregion
#region Enum-Keyed Arrays
/// <summary>
/// Same wrapper as the ShipPriorityType one, keyed by SolarMapBackgroundType.
/// </summary>
public class ZenmevelEnumIndexedArray_SolarMapBackgroundType<T> {
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_SolarMapBackgroundType( SolarMapBackgroundType Length ) {
        this.internalArray = new T[ (int)Length ];
    }
    public T this[ SolarMapBackgroundType key ] {
        get { return this.internalArray[ (int)key ]; }
        set { this.internalArray[ (int)key ] = value; }
    }
}
#endregion
#region Data Types
public class SolarMapBackgroundTypeData {
    public readonly SolarMapBackgroundType Type;
    /// <summary>
    /// Stays null for None and Length, and Initialize relies on that to keep them out of the
    /// selectable lists.
    /// </summary>
    public GameImage Image;
    public readonly string Name = "";
    public readonly string Filename = "";
    public Expansion RelatedExpansion = Expansion.None;

    public static SolarMapBackgroundTypeData[] Lookup = new SolarMapBackgroundTypeData[5];
    /// <summary>
    /// Both lists are filled once by Initialize in enum order and are never rebuilt; only the
    /// PlusRand list can also start with Random.
    /// </summary>
    public static List<SolarMapBackgroundTypeData> ValidSolarMapTypesNoRand = new List<SolarMapBackgroundTypeData>();
    public static List<SolarMapBackgroundTypeData> ValidSolarMapTypesPlusRand = new List<SolarMapBackgroundTypeData>();
    private static bool HasInitialized = false;

    public SolarMapBackgroundTypeData( SolarMapBackgroundType Type ) {
        this.Type = Type;
        //here is where we "parse" the Type() property, essentially caching a ton of values for easy retrieval
        bool InitializeFully = true;
        switch ( this.Type ) {
            case SolarMapBackgroundType.None:
            case SolarMapBackgroundType.Length:
                InitializeFully = false;
                break;
            case SolarMapBackgroundType.Standard:
            // Random shares Standard's file, so it also gets a loaded image even though Initialize
            // handles it separately.
            case SolarMapBackgroundType.Random:
                this.Filename = "SolarBackground";
                break;
            case SolarMapBackgroundType.BlueOrb_EXP1:
                this.RelatedExpansion = Expansion.BetrayedHope;
                this.Filename = "SolarBackground_BlueOrb";
                break;
            case SolarMapBackgroundType.GreenBurst_EXP1:
                this.RelatedExpansion = Expansion.BetrayedHope;
                this.Filename = "SolarBackground_GreenBurst";
                break;
            default: throw new Exception( "SolarMapBackgroundTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }

        if ( InitializeFully ) {
            // The key is the prefix plus the enum name; for example, Standard reads
            // SolarMapBackgroundType_Name_Standard.
            this.Name = Language.Current.GetValue( "SolarMapBackgroundType_Name_" + this.Type );
            // The path is the folder prefix plus Filename, loaded under RelatedExpansion; a null
            // result keeps the entry out of both lists.
            this.Image = Game.Instance.LoadImage( "Planets/" + this.Filename, 3152, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp, this.RelatedExpansion, false );
        }
    }

    public static void Initialize() {
        if ( HasInitialized ) return; HasInitialized = true;
        for ( SolarMapBackgroundType i = SolarMapBackgroundType.None; i < SolarMapBackgroundType.Length; i++ ) {
            SolarMapBackgroundTypeData Data = new SolarMapBackgroundTypeData( i );
            SolarMapBackgroundTypeData.Lookup[ (int)i ] = Data;

            // Filters run in order: Random is held back, then anything with no image (None
            // included) is skipped, then anything whose expansion the current World has disabled.
            // This reads World.Instance, so the world must exist before Initialize, and later
            // expansion changes are not picked up because Initialize runs once.
            if ( Data.Type == SolarMapBackgroundType.Random )
                continue; //skip this one, we need to manually add it to the first spot at the bottom of this function
            else if ( Data.Image == null )
                continue;
            else if ( !World.Instance.GetIsExpansionEnabled( Data.RelatedExpansion ) )
                continue;

            SolarMapBackgroundTypeData.ValidSolarMapTypesNoRand.Add( Data );
            SolarMapBackgroundTypeData.ValidSolarMapTypesPlusRand.Add( Data );
        }

        // With Standard and BlueOrb_EXP1 both valid, NoRand is [Standard, BlueOrb_EXP1] and
        // PlusRand becomes [Random, Standard, BlueOrb_EXP1]. With only Standard valid, PlusRand
        // stays [Standard]. Random.GetData() works here because the loop has already filled its
        // Lookup slot.
        if ( ValidSolarMapTypesNoRand.Count > 1 ) //if there is nothing to randomize to, don't bother with the random option
            SolarMapBackgroundTypeData.ValidSolarMapTypesPlusRand.Insert( 0, SolarMapBackgroundType.Random.GetData() );
    }
    public void PreloadAllImages() {
    }//end PreloadAllImages
}
#endregion

#region Lookup Extension Methods
public static class StockpileItemTypeExtensionMethods {
    public static StockpileItemTypeData GetData( this StockpileItemType Type ) {
        return StockpileItemTypeData.Lookup[ (int)Type ];
    }
}
#endregion
#region Enum-Keyed Arrays
public class ZenmevelEnumIndexedArray_StockpileItemType<T> {
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_StockpileItemType( StockpileItemType Length ) {
        this.internalArray = new T[ (int)Length ];
    }
    public T this[ StockpileItemType key ] {
        get { return this.internalArray[ (int)key ]; }
        set { this.internalArray[ (int)key ] = value; }
    }
}
#endregion
#region Data Types
public class StockpileItemTypeData {
    public readonly StockpileItemType Type;

    public readonly string Name = "";
    /// <summary>
    /// The constructor sets at most one of these three flags per type, and CalculateShouldShowFor
    /// reads them.
    /// </summary>
    public bool OnlyShowIfHasAny = false;
    public bool OnlyShowIfFederationHasFormed = false;
    public bool RequiresRawResourcesUnlocked = false;

    /// <summary>
    /// Sized to hold every value below Length, indexed by the enum cast to int.
    /// </summary>
    public static StockpileItemTypeData[] Lookup = new StockpileItemTypeData[7];
    private static bool HasInitialized = false;

    public StockpileItemTypeData( StockpileItemType Type ) {
        this.Type = Type;
        //here is where we "parse" the Type() property, essentially caching a ton of values for easy retrieval
        switch ( this.Type ) {
            case StockpileItemType.None:
            case StockpileItemType.Length:
                break;
            case StockpileItemType.UncolonizedMoons:
                this.RequiresRawResourcesUnlocked = true;
                break;
            case StockpileItemType.Smugglers:
                break;
            case StockpileItemType.AntiFederationDemonstrators:
            case StockpileItemType.AntiFederationInsurgents:
                this.OnlyShowIfFederationHasFormed = true;
                break;
            case StockpileItemType.PersonnelTransports:
                break;
            case StockpileItemType.InfectedPopulation:
                this.OnlyShowIfHasAny = true;
                break;
            default: throw new Exception( "PlanetaryResourceTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }

        // Runs for every constructed type; the key is the prefix plus the enum name, for example
        // PlanetaryResourceType_Name_Smugglers.
        this.Name = Language.Current.GetValue( "PlanetaryResourceType_Name_" + this.Type );
    }


    /// <summary>
    /// Returns false at the first rule that fails and true otherwise. Node is read only when
    /// OnlyShowIfHasAny is set: an InfectedPopulation entry is hidden on a node whose stockpile
    /// holds 0 of it and shown on one holding 3.
    /// </summary>
    public bool CalculateShouldShowFor( MetaMapNode Node ) {
        if ( this.OnlyShowIfFederationHasFormed && !World.Instance.HasFederationFormed )
            return false;
        else if ( this.OnlyShowIfHasAny && Node.Stockpile[ this.Type ] <= 0 )
            return false;
        else if ( this.RequiresRawResourcesUnlocked && !GameMechanicType.PlanetaryRawResources.GetData().GetIsEnabled() )
            return false;
        else
            return true;
    }

    #region Initialize
    public static void Initialize() {
        if ( HasInitialized ) return; HasInitialized = true;
        // Starts at UncolonizedMoons rather than None, so values before it are never constructed
        // and their Lookup slots stay null; GetData on them returns null.
        for ( StockpileItemType i = StockpileItemType.UncolonizedMoons; i < StockpileItemType.Length; i++ ) {
            StockpileItemTypeData Data = new StockpileItemTypeData( i );
            StockpileItemTypeData.Lookup[ (int)i ] = Data;
        }
    }
    public void PreloadAllImages() {
    }//end PreloadAllImages
    #endregion
}
#endregion
