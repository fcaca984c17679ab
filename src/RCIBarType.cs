/*
 * Defines the RCI bar categories and builds one read-only data record per category, holding its UI
 * color, localized name and description, and stable, rising and falling icons. Initialize fills
 * the static Lookup table once. GetData reads that table by casting the enum to an index, so
 * Initialize has to run first or GetData returns null. The constructor reads Language.Current and
 * Game.Instance, so both must be ready before Initialize is called. The generic wrapper gives
 * arrays that are sized and indexed by the same enum.
 */
using UnityEngine;
#pragma warning disable 1591

/// <summary>
/// The RCI bar colors
/// </summary>
public enum RCIBarType : int
{
    None,

    Economic,
    Medical,
    Environmental,
    PublicOrder,

    /// <summary>
    /// Length is a count, not a bar. Its value 5 sizes Lookup and stops the Initialize loop, so any
    /// new bar type must go above it.
    /// </summary>
    Length
}

/// <summary>
/// Accessor extension method wrapper for RCIBarTypeData
/// </summary>
public static class RCIBarTypeExtensionMethods
{
    public static RCIBarTypeData GetData( this RCIBarType Type )
    {
        // Casts the enum straight to an index. Before Initialize the slot is null, and Length
        // itself is one past the end of Lookup.
        return RCIBarTypeData.Lookup[(int)Type];
    }
}

/// <summary>
/// Type-safe array wrapper for RCIBarTypeData
/// </summary>
public class ZenmevelEnumIndexedArray_RCIBarType<T>
{
    private readonly T[] internalArray = null;
    public int Length
    {
        get
        {
            return internalArray.Length;
        }
    }

    /// <summary>
    /// The size comes from the enum value, so passing RCIBarType.Length gives five slots, one for
    /// each value from None to PublicOrder.
    /// </summary>
    public ZenmevelEnumIndexedArray_RCIBarType( RCIBarType Length )
    {
        internalArray = new T[(int)Length];
    }

    /// <summary>
    /// Type-safe accessor for the array elements
    /// </summary>
    public T this[RCIBarType key]
    {
        get
        {
            return internalArray[(int)key];
        }
        set
        {
            internalArray[(int)key] = value;
        }
    }
}

/// <summary>
/// A pre-instantiated piece of data, meant to be easily accessible by any script
/// </summary>
public class RCIBarTypeData
{
    public readonly RCIBarType Type;

    public readonly GameImage IconStable;
    public readonly GameImage IconRising;
    public readonly GameImage IconFalling;
    public readonly string Name = "";
    public readonly string Description = "";
    public readonly Color Color = ColorMath.White;

    public RCIBarTypeData( RCIBarType Type )
    {
        this.Type = Type;
        bool ShouldLoadImage = true;
        string TextureName = "";
        switch ( this.Type )
        {
            // The sentinel values keep the white default color, empty strings and null icons,
            // since no text or image is loaded for them.
            case RCIBarType.None:
            case RCIBarType.Length:
                ShouldLoadImage = false;
                break;

            case RCIBarType.Economic:
                Color = ColorMath.FromRGB( 128, 216, 244 );
                TextureName = "Economic";
                break;
            case RCIBarType.Medical:
                Color = ColorMath.FromRGB( 240, 245, 91 );
                TextureName = "Medical";
                break;
            case RCIBarType.Environmental:
                Color = ColorMath.FromRGB( 126, 193, 37 );
                TextureName = "Enviroment";
                break;
            case RCIBarType.PublicOrder:
                Color = ColorMath.FromRGB( 170, 102, 233 );
                TextureName = "PublicOrder";
                break;

            default:
                throw new System.Exception( "RCIBarTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );

        }

        if ( ShouldLoadImage )
        {
            this.Name = Language.Current.GetValue( "RCIBarType_Name_" + this.Type );
            this.Description = Language.Current.GetValue( "RCIBarType_Description_" + this.Type );

            // Each icon path is Misc/RCI/ plus the texture name, with _Rising or _Falling added
            // for the trend icons, e.g. Misc/RCI/Medical_Rising.
            IconStable = Game.Instance.LoadImage( "Misc/RCI/" + TextureName, 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
            IconRising = Game.Instance.LoadImage( "Misc/RCI/" + TextureName + "_Rising", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
            IconFalling = Game.Instance.LoadImage( "Misc/RCI/" + TextureName + "_Falling", 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
        }
    }

    public static RCIBarTypeData[] Lookup = new RCIBarTypeData[(int)RCIBarType.Length];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        // The flag is set before the loop, so a later call returns at once even if a constructor
        // threw partway through.
        HasInitialized = true;
        for ( RCIBarType type = RCIBarType.None; type < RCIBarType.Length; type++ )
            Lookup[(int)type] = new RCIBarTypeData( type );
    }

    public void PreloadAllImages()
    {
    }
}
