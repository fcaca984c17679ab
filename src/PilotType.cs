using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values index PilotTypeData.Lookup, so new entries go before Length.
/// </summary>
public enum PilotType : int
{
    #region Universal Single Digit Variants
    /// <summary>
    /// no value
    /// </summary>
    None = 0,
    #endregion

    #region All Other Variants
    AcutianSpeed,
    AndorDefensive,
    BoarineTanklike,
    BurlustPulverizer,
    EvuckSplitters,
    PeltianExplosive,
    SkylaxianSnipers,
    ThoraxianTerrors,
    #endregion

    #region Universal Tail Sentinel
    /// <summary>
    /// Hidden value that keeps track of the highest actual entry in the enum
    /// </summary>
    Length
    #endregion
}

#region Extension Methods and Helper Classes
public static class PilotTypeExtensionMethods
{
    public static PilotTypeData GetData( this PilotType Type )
    {
        return PilotTypeData.Lookup[(int)Type];
    }
}
/// <summary>
/// Array indexed directly by the enum value; pass Length as the size so every entry including None
/// fits.
/// </summary>
public class ZenmevelEnumIndexedArray_PilotType<T>
{
    private readonly T[] internalArray = null;
    /// <summary>
    /// Do not use PilotType.Length for the array size!  Use PilotType.Length-1 instead... the reason
    /// is that Length is considered a keyword in Visual Studio, so has a different color.  I didn't want to name the type Length,
    /// nor did I feel that something so late in the enum should be even, but PilotType.Length is the statement that means
    /// "last entry in the enum"... meaning that -1 is the actual length of the array, if you were to use Length as the length.  Relying
    /// on people to remember all that each time was ugly, so this array now just takes Length as the size, and sized itself appropriately.
    /// </summary>
    public ZenmevelEnumIndexedArray_PilotType( PilotType Length )
    {
        internalArray = new T[(int)Length];
    }

    public T this[PilotType key]
    {
        get { return internalArray[(int)key]; }
        set { internalArray[(int)key] = value; }
    }
}
#endregion

#region Data Class
public class PilotTypeData
{
    #region Universal Static Lookup
    /// <summary>
    /// Sized by Length, so slots run from None through the last real entry.
    /// </summary>
    public static PilotTypeData[] Lookup = new PilotTypeData[(int)PilotType.Length];
    public static readonly List<PilotTypeData> List = new List<PilotTypeData>();
    /// <summary>
    /// Indexed by RaceType value, so a RaceType value of 9 or more would fall outside this array.
    /// </summary>
    public static readonly List<PilotTypeData>[] PilotTypesByRace = new List<PilotTypeData>[9];
    #endregion

    #region Initialization
    private static bool HasInitialized = false;
    #endregion

    #region Data References
    public readonly PilotType Type;
    public readonly RaceTypeData RelatedRace;
    #endregion

    #region Special Variables
    public bool CanBeSelectedByPlayer = true;
    #endregion

    #region Text Variables
    public readonly string Name = "";
    public readonly string ShortName = "";
    public readonly string Description = "";
    #endregion

    #region Static Initialization
    /// <summary>
    /// Each pilot kind is tied to exactly one race; an unknown value throws, so new enum entries
    /// need a case here.
    /// </summary>
    public PilotTypeData( PilotType Type )
    {
        this.Type = Type;
        RaceType relatedRace = RaceType.None;

        bool shouldLoadLanguage = true;
        switch ( this.Type )
        {
            case PilotType.None:
            case PilotType.Length:
                shouldLoadLanguage = false;
                break;

            case PilotType.AcutianSpeed:
                relatedRace = RaceType.Acutian;
                break;
            case PilotType.AndorDefensive:
                relatedRace = RaceType.Andor;
                break;
            case PilotType.BoarineTanklike:
                relatedRace = RaceType.Boarine;
                break;
            case PilotType.BurlustPulverizer:
                relatedRace = RaceType.Burlust;
                break;
            case PilotType.EvuckSplitters:
                relatedRace = RaceType.Evuck;
                break;
            case PilotType.PeltianExplosive:
                relatedRace = RaceType.Peltian;
                break;
            case PilotType.SkylaxianSnipers:
                relatedRace = RaceType.Skylaxian;
                break;
            case PilotType.ThoraxianTerrors:
                relatedRace = RaceType.Thoraxian;
                // Still listed under its race, so random picks for that race can return it.
                CanBeSelectedByPlayer = false;
                break;
            default: throw new Exception( "MetaMapFactionTypeData.ctor: no switch case defined for MetaMapFactionType '" + this.Type + "'!" );
        }
        // Needs RaceTypeData.Lookup filled first, so race data must initialize before pilots.
        this.RelatedRace = RaceTypeData.Lookup[(int)relatedRace];

        if ( shouldLoadLanguage )
        {
            Name = Language.Current.GetValue( "PilotType_Name_" + this.Type );
            ShortName = Language.Current.GetValue( "PilotType_ShortName_" + this.Type );
            Description = Language.Current.GetValue( "PilotType_Description_" + this.Type );
        }
        switch ( this.Type )
        {
            // None is read from the Hydral text keys, since its own name has no language entries.
            case PilotType.None:
                {
                    //need this to use the Type field, so doing it down here
                    string suffix = "Hydral";
                    Name = Language.Current.GetValue( "PilotType_Name_" + suffix );
                    ShortName = Language.Current.GetValue( "PilotType_ShortName_" + suffix );
                    Description = Language.Current.GetValue( "PilotType_Description_" + suffix );
                }
                break;
        }
    }


    /// <summary>
    /// Returns None when the race has no list. Picks with the combat random source, so its sequence
    /// depends on each call.
    /// </summary>
    public static PilotType GetRandomPilotTypeForRace( RaceType Race )
    {
        if ( PilotTypesByRace[(int)Race] == null )
            return PilotType.None;

        List<PilotTypeData> ofRace = PilotTypesByRace[(int)Race];

        // The upper bound of Next is exclusive, so the result covers every index from 0 to
        // Count-1.
        return ofRace[World.Instance.CombatRandom.Next( 0, ofRace.Count )].Type;
    }


    /// <summary>
    /// Runs once; later calls return at once even if the first run threw partway.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        List<PilotTypeData> currentList = null;
        for ( PilotType MetaMapFactionTypeIndex = PilotType.None;
            MetaMapFactionTypeIndex < PilotType.Length;
            MetaMapFactionTypeIndex++ )
        {
            PilotTypeData data = new PilotTypeData( MetaMapFactionTypeIndex );
            Lookup[(int)MetaMapFactionTypeIndex] = data;
            if ( data.Type != PilotType.None )
                List.Add( data );

            // None falls under RaceType.None, so that race's list holds the None entry.
            if ( PilotTypesByRace[(int)data.RelatedRace.Type] == null )
                PilotTypesByRace[(int)data.RelatedRace.Type] = new List<PilotTypeData>();
            currentList = PilotTypesByRace[(int)data.RelatedRace.Type];
            currentList.Add( data );
        }
    }
    #endregion

    #region File Loading and Post Processing
    public void PreloadAllImages()
    {
    }
    #endregion

}
#endregion
