/*
 * Lists the kinds of news bleats the game can show and builds, for each kind, a general text
 * template plus optional per-race templates. Initialize creates one BleatTypeData per enum value
 * into Lookup, and GetData reads it back by int index. Each constructor loads localized templates
 * and rewrites readable placeholders such as {RelatedRace} into numbered string.Format slots {0}
 * to {8}. Their order has to match the argument list that RacialBleat.GetUnwrappedText passes. The
 * class also holds the shared font, size, wrap width and colour used to lay bleats out.
 */
using UnityEngine;

public enum BleatType : int {
    None = 0,
    FirstRaceInSpace = 1,//{RelatedRace} is the race that got into space
    SecondRaceGetsIntoSpace = 2,
    OtherRacesGetIntoSpace = 3,
    LastRaceGetsIntoSpace = 4,
    RaceDeclaresWarOfAggression = 5,
    RaceDeclaresWarOfDefense = 6,
    ConstructionCompleteOnPlanet = 7, //{RelatedBuildingType}      {RelatedNode}
    MoonColonizedAtPlanet = 8, //{RelatedNode}
    ResearchCompletedByRace = 9, //{RelatedRace}   {RelatedTechType}       {RelatedString}:    0 if nonwinning, 1 if first
    RaceWipesOutAnother = 10,
    RaceWantsAResource = 11,//{RelatedTechType}       {RelatedString}:    0 if nonwinning, 1 if first
    RaceDoesntLikePlayer = 12,
    LargestMilitary = 13,
    AttackedByPirates = 14,
    DiseaseBreaksOut = 15,//{RelatedDiseaseType}      {RelatedRace}
    NewSkylaxianSenateSpeaker = 16,  //No arguments required   {RelatedRace}
    SkylaxianElection = 17, //No arguments required
    NewThoraxianHiveQueen = 18, //{RelatedRace}
    LostAShip = 19, //{RelatedShipType}       {RelatedShipName}       {RelatedNode}
    VaccineIsDiscovered = 20, //{RelatedDiseaseType}
    InternalWarStarts = 21,
    Length = 22,
}

public static class BleatTypeExtensionMethods {
    /// <summary>
    /// Returns null until BleatTypeData.Initialize has run. Length (22) is past the end of Lookup
    /// and throws IndexOutOfRangeException.
    /// </summary>
    public static BleatTypeData GetData( this BleatType Type ) {
        return BleatTypeData.Lookup[(int)Type];
    }
}
// An array typed with the correct enum for an indexer
public class ZenmevelEnumIndexedArray_BleatType<T> {
    private readonly T[] internalArray = null;
    /// <summary>
    /// Sized by the numeric value of the argument; keys are cast to int and checked only by the
    /// array itself.
    /// </summary>
    public ZenmevelEnumIndexedArray_BleatType( BleatType Length ) {
        internalArray = new T[(int)Length];
    }
    public T this[BleatType key] {
        get {
            return internalArray[(int)key];
        }
        set {
            internalArray[(int)key] = value;
        }
    }
}
public class BleatTypeData {
    public readonly BleatType Type;
    public readonly BleatPriority Priority;
    public readonly string GeneralTextTemplate = "";
    /// <summary>
    /// Created with one slot per RaceType value. Slots the constructor does not fill stay null,
    /// which RacialBleat checks before using a race template.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<string> RaceSpecificTextTemplates = new ZenmevelEnumIndexedArray_RaceType<string>(RaceType.Length);
    public BleatTypeData( BleatType Type ) {
        this.Type = Type;
        bool CreateLocalizableTexts = true;
        // Real types need no per-type data here, but each still needs a case, because the default
        // branch throws for any value not listed.
        switch ( this.Type ) {//include all enum values
            default: throw new System.Exception( "BleatTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
            case BleatType.None: CreateLocalizableTexts = false; break;//this is a fake
            case BleatType.Length: CreateLocalizableTexts = false; break;//this is a fake
            case BleatType.FirstRaceInSpace: break;
            case BleatType.SecondRaceGetsIntoSpace: break;
            case BleatType.OtherRacesGetIntoSpace: break;
            case BleatType.LastRaceGetsIntoSpace: break;
            case BleatType.RaceDeclaresWarOfAggression: break;
            case BleatType.RaceDeclaresWarOfDefense: break;
            case BleatType.ConstructionCompleteOnPlanet: break;
            case BleatType.MoonColonizedAtPlanet: break;
            case BleatType.ResearchCompletedByRace: break;
            case BleatType.RaceWipesOutAnother: break;
            case BleatType.RaceWantsAResource: break;
            case BleatType.RaceDoesntLikePlayer: break;
            case BleatType.LargestMilitary: break;
            case BleatType.AttackedByPirates: break;
            case BleatType.DiseaseBreaksOut: break;
            case BleatType.NewSkylaxianSenateSpeaker: break;
            case BleatType.SkylaxianElection: break;
            case BleatType.NewThoraxianHiveQueen: break;
            case BleatType.LostAShip: break;
            case BleatType.VaccineIsDiscovered: break;
            case BleatType.InternalWarStarts: break;
        }
        if ( CreateLocalizableTexts ) {
            // Keys come from the enum name. The general template uses GetValue, and the race
            // templates use GetValueIfExists with the race appended, for example
            // BleatType_TextTemplate_LostAShip_Acutian.
            GeneralTextTemplate = TranslateHumanReadableFormatParametersToMachineReadableOnes( Language.Current.GetValue( "BleatType_TextTemplate_" + this.Type ) );
            // Runs from Acutian up to but not including Length, so slots for any RaceType ordered
            // before Acutian stay null.
            for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                RaceSpecificTextTemplates[race] = TranslateHumanReadableFormatParametersToMachineReadableOnes( Language.Current.GetValueIfExists( "BleatType_TextTemplate_" + this.Type + "_" + race ) );
        }
    }
    private string TranslateHumanReadableFormatParametersToMachineReadableOnes( string text ) {
        // Empty text is returned as it is; a null argument throws NullReferenceException here on
        // Length.
        if ( !(text.Length > 0) )
            return text;
        // Example: "{RelatedRace} lost {RelatedShipName}" becomes "{0} lost {5}". Each number is
        // an argument position in RacialBleat.GetUnwrappedText, so reordering either side swaps
        // the values shown.
        text = text.Replace( "{RelatedRace}", "{0}" );//{RelatedRace}
        text = text.Replace( "{RelatedBuildingType}", "{1}" );//RelatedBuildingType
        text = text.Replace( "{RelatedNode}", "{2}" );//{RelatedNode}
        text = text.Replace( "{RelatedResourceType}", "{3}" );//{RelatedResourceType}
        text = text.Replace( "{RelatedShipType}", "{4}" );//{RelatedShipType}
        text = text.Replace( "{RelatedShipName}", "{5}" );//{RelatedShipName}
        text = text.Replace( "{RelatedString}", "{6}" );//{RelatedString}
        text = text.Replace( "{RelatedDiseaseType}", "{7}" );//{RelatedDiseaseType}
        text = text.Replace( "{RelatedTechType}", "{8}" );//{RelatedTechType}
        return text;
    }
    private static bool HasInitialized = false;
    public static void Initialize() {
        if ( HasInitialized )
            return;
        // Set before building, so repeated calls do nothing.
        HasInitialized = true;
        // Starts at None so every index from 0 to 21 is filled.
        for ( BleatType type = BleatType.None; type < BleatType.Length; type++ )
            Lookup[ (int)type ] = new BleatTypeData( type );
    }

    public static BleatTypeData[] Lookup = new BleatTypeData[(int)BleatType.Length];
    /// <summary>
    /// Font, size and wrap width are used by RacialBleat for both measuring and wrapping, so
    /// changing one moves ticker width and wrapped height together.
    /// </summary>
    public const BitmapFontType BLEAT_FONT = BitmapFontType.EarthADNormal;
    public const float BLEAT_FONT_SIZE = 17f;
    public const int RACIAL_BLEAT_WRAPPED_WIDTH = 740;
    public const int NONRACIAL_BLEAT_WRAPPED_WIDTH = 740;
    /// <summary>
    /// A static field rather than a const, because Color is a struct and C# cannot declare it
    /// const.
    /// </summary>
    public static Color BLEAT_COLOR = ColorMath.FromRGB( 115, 195, 173 );
}
