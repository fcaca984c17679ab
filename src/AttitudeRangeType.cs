/*
 * Defines fifteen attitude bands from Hate7 to Love7, plus None and Length markers, and a data
 * table that gives each band an inclusive numeric range, a relation-line image and a localized
 * name. Initialize fills the static Lookup array once, with one entry per enum value in order.
 * GetData reads that array by casting the enum to int, so Initialize has to run before GetData or
 * GetRangeFor is used. GetRangeFor maps a raw attitude number to a band by scanning the table in
 * enum order and taking the first band whose range contains the number.
 */
using UnityEngine;

//Attitude is basically a gradient. There's no specific way to get even most of these attitudes, because it just tends to float around based on influence and attitudes, as well as time since something happened.
//These are meant to denote some attitude ranges, rather than being things that an alien can actually use as an attitude they use for something.
public enum AttitudeRangeType : int {
    None = 0,
    Hate7 = 1,
    Hate6 = 2,
    Hate5 = 3,
    Hate4 = 4,
    Hate3 = 5,
    Hate2 = 6,
    Hate1 = 7,
    Neutral = 8,
    Love1 = 9,
    Love2 = 10,
    Love3 = 11,
    Love4 = 12,
    Love5 = 13,
    Love6 = 14,
    Love7 = 15,
    Length = 16,
}

public static class AttitudeRangeTypeExtensionMethods {
    /// <summary>
    /// Returns null for every value until Initialize has filled Lookup. Length itself (16) is past
    /// the end of Lookup and throws IndexOutOfRangeException.
    /// </summary>
    public static AttitudeRangeTypeData GetData( this AttitudeRangeType Type ) {
        return AttitudeRangeTypeData.Lookup[(int)Type];
    }
}
// An array typed with the correct enum for an indexer
public class ZenmevelEnumIndexedArray_AttitudeRangeType<T> {
    private readonly T[] internalArray = null;
    /// <summary>
    /// The array gets as many slots as the numeric value of the argument, so passing
    /// AttitudeRangeType.Length gives one slot per enum member, including None.
    /// </summary>
    public ZenmevelEnumIndexedArray_AttitudeRangeType( AttitudeRangeType Length ) {
        internalArray = new T[(int)Length];
    }
    /// <summary>
    /// Keys are cast straight to int with no range check of their own, so a key at or past the
    /// constructed size throws IndexOutOfRangeException from the array.
    /// </summary>
    public T this[AttitudeRangeType key] {
        get {
            return internalArray[(int)key];
        }
        set {
            internalArray[(int)key] = value;
        }
    }
}
public class AttitudeRangeTypeData {
    public readonly AttitudeRangeType Type;
    public readonly int MinimumValue;
    public readonly int MaximumValue;
    public readonly GameImage RelationLineImage;
    public readonly string Name = "";
    /// <summary>
    /// Every field is set from the switch below. None and Length keep the zero range, a null image
    /// and an empty Name.
    /// </summary>
    public AttitudeRangeTypeData( AttitudeRangeType Type ) {
        this.Type = Type;
        bool CreateLocalizableTexts = true;
        switch ( this.Type ) {//include all enum values
            // Reached only for a numeric value with no case, so any new enum member needs its own
            // case here or Initialize throws.
            default: throw new System.Exception( "AttitudeRangeTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
            case AttitudeRangeType.None: CreateLocalizableTexts = false; break;//this is a fake
            case AttitudeRangeType.Length: CreateLocalizableTexts = false; break;//this is a fake
            // Ranges are inclusive at both ends and neighbours share endpoints. For example, -1000
            // ends Hate7 and starts Hate6, and GetRangeFor resolves a shared endpoint to the
            // earlier band in enum order.
            case AttitudeRangeType.Hate7: MinimumValue=-1000000; MaximumValue=-1000; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Hate6: MinimumValue=-1000; MaximumValue=-500; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Hate5: MinimumValue=-500; MaximumValue=-250; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Hate4: MinimumValue=-250; MaximumValue=-125; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Hate3: MinimumValue=-150; MaximumValue=-90; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Hate2: MinimumValue=-90; MaximumValue=-50; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Hate1: MinimumValue=-50; MaximumValue=-25; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            // Neutral stops at 24 while Love1 starts at 25, so a fractional value such as 24.5
            // fits no band and GetRangeFor returns its Neutral fallback.
            case AttitudeRangeType.Neutral: MinimumValue=-25; MaximumValue=24; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Neutral", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Love1: MinimumValue=25; MaximumValue=50; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Love2: MinimumValue=50; MaximumValue=90; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Love3: MinimumValue=90; MaximumValue=125; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Love4: MinimumValue=125; MaximumValue=250; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Love5: MinimumValue=250; MaximumValue=500; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Love6: MinimumValue=500; MaximumValue=1000; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case AttitudeRangeType.Love7: MinimumValue=1000; MaximumValue=1000000; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
        }
        if ( CreateLocalizableTexts ) {
            // The key is built from the enum name, for example AttitudeRangeType_Love3 for Love3.
            Name = Language.Current.GetValue( "AttitudeRangeType_" + this.Type );
        }
    }
    private static bool HasInitialized = false;
    public static void Initialize() {
        if ( HasInitialized )
            return;
        // Set before the loop, so a second call returns at once and the table is built only once.
        HasInitialized = true;
        // Starts at None so that index 0 is filled too, and stops before Length, giving Lookup
        // exactly 16 entries.
        for ( AttitudeRangeType type = AttitudeRangeType.None; type < AttitudeRangeType.Length; type++ )
            Lookup[ (int)type ] = new AttitudeRangeTypeData( type );
    }

    public static AttitudeRangeType GetRangeFor( float Value ) {
        // Begins at Hate7 to skip None, whose zero range would otherwise capture the value 0 ahead
        // of Neutral. Trace: -60 fails Hate7 through Hate3 on the maximum check and matches Hate2
        // (-90 to -50).
        for ( AttitudeRangeType type = AttitudeRangeType.Hate7; type < AttitudeRangeType.Length; type++ ) {
            if ( type.GetData().MinimumValue > Value )
                continue;
            if ( type.GetData().MaximumValue < Value )
                continue;
            return type;
        }
        // Also reached for values below -1000000 or above 1000000, since no band covers them.
        return AttitudeRangeType.Neutral; //did not match any range; must be extremely neutral.
    }

    /// <summary>
    /// Indexed by the enum's int value and filled only by Initialize.
    /// </summary>
    public static AttitudeRangeTypeData[] Lookup = new AttitudeRangeTypeData[(int)AttitudeRangeType.Length];
}
