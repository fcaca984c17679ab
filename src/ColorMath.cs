using UnityEngine;

/// <summary>
/// Named colours, the matching "[#rrggbb]" text tags, and small colour and texture helpers.
/// </summary>
public static class ColorMath
{
    #region Colours
    public static readonly Color White = new Color( 1f, 1f, 1f, 1f );
    public static readonly Color AlmostWhite = new Color( 0.94f, 0.94f, 0.94f, 1f );
    public static readonly Color WhiteHalfA = new Color( 1f, 1f, 1f, 0.5f );
    public static readonly Color WhiteQuarterA = new Color( 1f, 1f, 1f, 0.25f );
    public static readonly Color Black = new Color( 0f, 0f, 0f, 1f );
    public static readonly Color BlackHalfA = new Color( 0f, 0f, 0f, 0.5f );

    public static readonly Color LightestGray = new Color( 0.867f, 0.867f, 0.867f, 1f );
    public static readonly Color LightGray = new Color( 0.8f, 0.8f, 0.8f, 1f );
    public static readonly Color Gray = new Color( 0.6f, 0.6f, 0.6f, 1f );
    public static readonly Color LessDarkGray = new Color( 0.4f, 0.4f, 0.4f, 1f );
    public static readonly Color DarkerGray = new Color( 0.3f, 0.3f, 0.3f, 1f );
    public static readonly Color DarkestGray = new Color( 0.15f, 0.15f, 0.15f, 1f );
    /// <summary>
    /// A see-through gray for cell and panel backgrounds.
    /// </summary>
    public static readonly Color HazeGray = new Color( 0.5f, 0.5f, 0.5f, 0.35f );

    public static readonly Color Red = new Color( 1f, 0f, 0f, 1f );
    public static readonly Color RedHalfA = new Color( 1f, 0f, 0f, 0.5f );
    public static readonly Color LightRed = new Color( 1f, 0.557f, 0.557f, 1f );
    public static readonly Color LightestRed = new Color( 1f, 0.75f, 0.75f, 1f );
    public static readonly Color DarkerRed = new Color( 0.6f, 0f, 0f, 1f );

    public static readonly Color Yellow = new Color( 1f, 1f, 0f, 1f );
    public static readonly Color LightYellow = new Color( 1f, 0.933f, 0.612f, 1f );
    public static readonly Color Gold = new Color( 1f, 0.843f, 0f, 1f );
    public static readonly Color DarkOrange = new Color( 1f, 0.549f, 0f, 1f );
    public static readonly Color LightOrange = new Color( 1f, 0.647f, 0.475f, 1f );

    public static readonly Color LightGreen = new Color( 0.498f, 1f, 0.58f, 1f );
    public static readonly Color DarkGreen = new Color( 0f, 0.4f, 0f, 1f );
    public static readonly Color GridLineGreen1 = new Color( 0.2f, 0.5f, 0.3f, 0.35f );
    public static readonly Color GridLineGreen2 = new Color( 0.2f, 0.5f, 0.3f, 0.2f );

    public static readonly Color LightBlue = new Color( 0.6f, 0.8f, 1f, 1f );

    public static readonly Color Purple = new Color( 0.5f, 0f, 0.5f, 1f );
    public static readonly Color PurpleHalfA = new Color( 0.5f, 0f, 0.5f, 0.5f );
    public static readonly Color LightPurple = new Color( 0.98f, 0.498f, 1f, 1f );
    public static readonly Color Pink = new Color( 1f, 0.753f, 0.796f, 1f );
    /// <summary>
    /// Deliberately loud: it fills the texture of an image that failed to load.
    /// </summary>
    public static readonly Color HotPink = new Color( 1f, 0.412f, 0.706f, 1f );

    /// <summary>
    /// Default text tint of buttons, labels and lists; it is multiplied with other colours.
    /// </summary>
    public static readonly Color MenuTextColor = new Color( 0.9f, 0.95f, 1f, 1f );
    public static readonly Color DropdownTextColor = new Color( 0.9f, 0.95f, 1f, 1f );
    public static readonly Color MinimapBox = new Color( 0.498f, 1f, 0.58f, 0.6f );
    #endregion

    #region Text colour tags
    public static readonly string WhiteString = "[#ffffff]";
    public static readonly string GrayString = "[#999999]";
    public static readonly string LightRedString = "[#ff8e8e]";
    public static readonly string LightPurpleString = "[#fa7fff]";
    public static readonly string LightRedStringForContracts = "[#ffa579]";
    public static readonly string LightGreenStringForContracts = "[#7fff94]";
    #endregion

    #region Building colours
    /// <summary>
    /// Channels 0 to 255, fully opaque.
    /// </summary>
    public static Color FromRGB( int R, int G, int B )
    {
        return new Color( R / 255f, G / 255f, B / 255f, 1f );
    }

    /// <summary>
    /// Channels 0 to 255.
    /// </summary>
    public static Color FromARGB( int A, int R, int G, int B )
    {
        return new Color( R / 255f, G / 255f, B / 255f, A / 255f );
    }

    /// <summary>
    /// The colour with its alpha replaced by A (0 to 255).
    /// </summary>
    public static Color FromARGB( int A, Color BaseColor )
    {
        return new Color( BaseColor.r, BaseColor.g, BaseColor.b, A / 255f );
    }

    /// <summary>
    /// The colour with its alpha replaced by Alpha (0 to 1).
    /// </summary>
    public static Color FromAlphaAndColor( Color BaseColor, float Alpha )
    {
        return new Color( BaseColor.r, BaseColor.g, BaseColor.b, Alpha );
    }

    /// <summary>
    /// Darkens BaseColor by Offsets scaled by Amount, channel by channel, stopping at 0; the
    /// alpha of BaseColor is kept.
    /// </summary>
    public static Color SubtractColors( Color BaseColor, Color Offsets, float Amount )
    {
        return new Color( System.Math.Clamp( BaseColor.r - Offsets.r * Amount, 0f, 1f ),
            System.Math.Clamp( BaseColor.g - Offsets.g * Amount, 0f, 1f ),
            System.Math.Clamp( BaseColor.b - Offsets.b * Amount, 0f, 1f ),
            BaseColor.a );
    }
    #endregion

    #region Textures
    public static Texture2D CreateColoredTexture( int Width, int Height, Color FillColor, bool MipMap )
    {
        Texture2D texture = new Texture2D( Width, Height, TextureFormat.ARGB32, MipMap );
        Color[] pixels = new Color[Width * Height];
        for ( int i = 0; i < pixels.Length; i++ )
            pixels[i] = FillColor;
        texture.SetPixels( pixels );
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// The smallest rectangle, in image coordinates with Y growing downward, holding every pixel
    /// whose alpha is above 0. A missing or fully transparent image gives AllZerosInstance.
    /// </summary>
    public static ZenmevelRectangle FindBoundsOfNonTransparentPixels( GameImage Image )
    {
        if ( Image == null || Image.Texture == null )
            return ZenmevelRectangle.AllZerosInstance;
        Texture2D texture = Image.Texture;
        int width = texture.width;
        int height = texture.height;
        Color[] pixels = texture.GetPixels();

        int minX = width, minY = height, maxX = -1, maxY = -1;
        for ( int row = 0; row < height; row++ )
        {
            //texture rows run bottom-up; flip so the result matches screen drawing
            int y = height - 1 - row;
            for ( int x = 0; x < width; x++ )
            {
                if ( pixels[row * width + x].a <= 0f )
                    continue;
                if ( x < minX ) minX = x;
                if ( x > maxX ) maxX = x;
                if ( y < minY ) minY = y;
                if ( y > maxY ) maxY = y;
            }
        }
        if ( maxX < 0 )
            return ZenmevelRectangle.AllZerosInstance;
        return ZenmevelRectangle.Create( minX, minY, maxX - minX + 1, maxY - minY + 1 );
    }
    #endregion
}
