using UnityEngine;

/// <summary>
/// This maps an influence range to its inclusive value bounds, relation-line image and localized
/// name. The bounds and images follow AttitudeRangeTypeData, range for range.
/// </summary>
public class InfluenceRangeTypeData {
    public readonly InfluenceRangeType Type;
    /// <summary>
    /// Both bounds are inclusive, and GetRangeFor tests ranges in enum order.
    /// </summary>
    public readonly int MinimumValue;
    public readonly int MaximumValue;
    public readonly GameImage RelationLineImage;
    public readonly string Name = "";
    public InfluenceRangeTypeData( InfluenceRangeType Type ) {
        this.Type = Type;
        bool CreateLocalizableTexts = true;
        switch ( this.Type ) {//include all enum values
            // Any enum value without a case throws, so a new InfluenceRangeType needs a case here.
            default: throw new System.Exception( "InfluenceRangeTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
            // None and Length keep both bounds at 0, with no image and no name.
            case InfluenceRangeType.None: CreateLocalizableTexts = false; break;//this is a fake
            case InfluenceRangeType.Length: CreateLocalizableTexts = false; break;//this is a fake
            // Bounds are inclusive on both ends and neighbouring ranges share endpoints, so a
            // shared value lands in the lower range (GetRangeFor scans from Hate7 upward).
            case InfluenceRangeType.Hate7: MinimumValue=-1000000; MaximumValue=-1000; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Hate6: MinimumValue=-1000; MaximumValue=-500; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Hate5: MinimumValue=-500; MaximumValue=-250; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Hate4: MinimumValue=-250; MaximumValue=-125; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            // This overlaps Hate4 from -150 to -125, which is wider than the single shared
            // endpoint elsewhere. Such values go to whichever of the two GetRangeFor reaches
            // first.
            case InfluenceRangeType.Hate3: MinimumValue=-150; MaximumValue=-90; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Hate2: MinimumValue=-90; MaximumValue=-50; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Hate1: MinimumValue=-50; MaximumValue=-25; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Hate1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            // Stops at 24 so that 25 belongs only to Love1. The value -25 is shared with Hate1.
            case InfluenceRangeType.Neutral: MinimumValue=-25; MaximumValue=24; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Neutral", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Love1: MinimumValue=25; MaximumValue=50; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Love2: MinimumValue=50; MaximumValue=90; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love1", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Love3: MinimumValue=90; MaximumValue=125; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Love4: MinimumValue=125; MaximumValue=250; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love2", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Love5: MinimumValue=250; MaximumValue=500; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Love6: MinimumValue=500; MaximumValue=1000; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
            case InfluenceRangeType.Love7: MinimumValue=1000; MaximumValue=1000000; RelationLineImage = Game.Instance.LoadImage( "Misc/RelationLines/Love3", 16, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ); break;
        }
        if ( CreateLocalizableTexts ) {
            // For Love1 the key is "InfluenceRangeType_Love1".
            Name = Language.Current.GetValue( "InfluenceRangeType_" + this.Type );
        }
    }
    private static bool HasInitialized = false;
    /// <summary>
    /// Construction loads images through Game.Instance and names through Language.Current, so both
    /// must be ready first.
    /// </summary>
    public static void Initialize() {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( InfluenceRangeType type = InfluenceRangeType.None; type < InfluenceRangeType.Length; type++ )
            Lookup[ (int)type ] = new InfluenceRangeTypeData( type );
    }

    /// <summary>
    /// This returns the first range in enum order whose inclusive bounds contain Value; a value
    /// that matches none returns Neutral.
    /// </summary>
    public static InfluenceRangeType GetRangeFor( float Value ) {
        // Float values are compared against integer bounds, and both bounds are inclusive.
        for ( InfluenceRangeType type = InfluenceRangeType.Hate7; type < InfluenceRangeType.Length; type++ ) {
            if ( type.GetData().MinimumValue > Value )
                continue;
            if ( type.GetData().MaximumValue < Value )
                continue;
            return type;
        }
        // Reached by values outside every range. For example, 24.5 lies between Neutral's 24 and
        // Love1's 25, and 2000000 is past Love7's bound, so both return Neutral.
        return InfluenceRangeType.Neutral;
    }

    /// <summary>
    /// Indexed by (int)InfluenceRangeType. Slots stay null until Initialize runs.
    /// </summary>
    public static InfluenceRangeTypeData[] Lookup = new InfluenceRangeTypeData[(int)InfluenceRangeType.Length];
}
