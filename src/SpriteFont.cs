using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Metrics and texture of one bitmap font. No font definition file ships with the game's data and
/// nothing here reads one, so every font gets a simple monospace metric derived from its character
/// size: glyphs sit in square cells of a 16 by 16 grid over character codes 0 to 255, each glyph
/// advances by 3/5 of the character size and a line is one character size tall. Measurements are
/// in font pixels; callers scale them by CharacterSize / PixelSize.
/// </summary>
public class SpriteFont
{
    public const int GRID_CELLS_PER_SIDE = 16;
    public const int COLOR_TAG_LENGTH = 9; //"[#rrggbb]"

    private static readonly SpriteFont[] Fonts = new SpriteFont[(int)BitmapFontType.Length];

    public readonly BitmapFontType Type;
    /// <summary>
    /// The size the font's cells were drawn at. With the monospace metric it cancels out of every
    /// measurement, since all lengths are multiples of it.
    /// </summary>
    public readonly int PixelSize = 32;
    public readonly float CharacterAdvance;
    public readonly float LineHeight;
    private GameImage image = null;

    private SpriteFont( BitmapFontType Type )
    {
        this.Type = Type;
        this.CharacterAdvance = PixelSize * 3f / 5f;
        this.LineHeight = PixelSize;
    }

    /// <summary>
    /// Builds one font per type; None gets none, so text set to None measures and draws as
    /// nothing. Calling it again keeps the fonts already built.
    /// </summary>
    public static void Initialize()
    {
        for ( BitmapFontType type = BitmapFontType.None + 1; type < BitmapFontType.Length; type++ )
        {
            if ( Fonts[(int)type] == null )
                Fonts[(int)type] = new SpriteFont( type );
        }
    }

    public static SpriteFont GetFont( BitmapFontType Type )
    {
        if ( Type <= BitmapFontType.None || Type >= BitmapFontType.Length )
            return null;
        return Fonts[(int)Type];
    }

    /// <summary>
    /// The font sheet, Images/Fonts/(type name), is only looked up the first time text in this font
    /// is drawn, so measuring never touches the image.
    /// </summary>
    public GameImage Image
    {
        get
        {
            if ( image == null )
                image = Game.Instance.LoadImage( "Fonts/" + this.Type, PixelSize * GRID_CELLS_PER_SIDE, CompressionType.None, TextureWrapMode.Clamp );
            return image;
        }
    }

    /// <summary>
    /// Printable characters that have a cell in the grid. Line breaks and other control characters
    /// are not glyphs.
    /// </summary>
    public bool HasCharacter( char Character )
    {
        return Character >= ' ' && Character < GRID_CELLS_PER_SIDE * GRID_CELLS_PER_SIDE;
    }

    /// <summary>
    /// The cell of a character on a sheet of the given size, in pixels from the top left of the
    /// sheet. Character 65 on a 512 sheet is column 1, row 4: x 32, y 128, 32 by 32.
    /// </summary>
    public Rect GetCharacterPixelRect( char Character, int SheetWidth, int SheetHeight )
    {
        float cellWidth = SheetWidth / (float)GRID_CELLS_PER_SIDE;
        float cellHeight = SheetHeight / (float)GRID_CELLS_PER_SIDE;
        int column = Character % GRID_CELLS_PER_SIDE;
        int row = Character / GRID_CELLS_PER_SIDE;
        return new Rect( column * cellWidth, row * cellHeight, cellWidth, cellHeight );
    }

    /// <summary>
    /// True when a colour tag such as "[#ff8e8e]" starts at Index; the colour is returned opaque.
    /// </summary>
    public static bool GetIsColorTagAt( string Text, int Index, out Color TagColor )
    {
        TagColor = Color.white;
        if ( Index + COLOR_TAG_LENGTH > Text.Length )
            return false;
        if ( Text[Index] != '[' || Text[Index + 1] != '#' || Text[Index + COLOR_TAG_LENGTH - 1] != ']' )
            return false;
        int rgb;
        if ( !int.TryParse( Text.Substring( Index + 2, 6 ), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgb ) )
            return false;
        TagColor = ColorMath.FromRGB( ( rgb >> 16 ) & 0xff, ( rgb >> 8 ) & 0xff, rgb & 0xff );
        return true;
    }

    /// <summary>
    /// Width of the widest line and, through Height, the height of all lines, both scaled. Empty
    /// text is 0 by 0. With SkipColorTags the colour tags take no room, as they are not drawn.
    /// </summary>
    public float GetWidthAndHeight( string Text, float ScaleMult, out float Height, bool SkipColorTags )
    {
        Height = 0f;
        if ( Text == null || Text.Length == 0 )
            return 0f;

        // Glyphs are counted rather than their widths summed, so widths stay exact multiples of the
        // advance and do not round up a pixel.
        int widestLine = 0;
        int lineGlyphs = 0;
        int lineCount = 1;
        Color tagColor;
        for ( int i = 0; i < Text.Length; i++ )
        {
            char c = Text[i];
            if ( SkipColorTags && GetIsColorTagAt( Text, i, out tagColor ) )
            {
                i += COLOR_TAG_LENGTH - 1;
                continue;
            }
            if ( c == '\n' )
            {
                if ( lineGlyphs > widestLine )
                    widestLine = lineGlyphs;
                lineGlyphs = 0;
                lineCount++;
                continue;
            }
            if ( HasCharacter( c ) )
                lineGlyphs++;
        }
        if ( lineGlyphs > widestLine )
            widestLine = lineGlyphs;

        Height = lineCount * LineHeight * ScaleMult;
        return widestLine * CharacterAdvance * ScaleMult;
    }

    /// <summary>
    /// As GetWidthAndHeight, after breaking Text into lines no wider than MaxWidth. A line breaks at
    /// its last space, which becomes the line break; a word longer than a whole line is broken
    /// where it overflows. Existing line breaks are kept.
    /// </summary>
    public float GetWidthAndHeightAndWordwrap( ref string Text, float ScaleMult, out float Height, bool SkipColorTags, float MaxWidth )
    {
        Height = 0f;
        if ( Text == null || Text.Length == 0 )
            return 0f;

        float advance = CharacterAdvance * ScaleMult;
        StringBuilder wrapped = new StringBuilder( Text.Length + 8 );
        int widestLine = 0;
        int lineGlyphs = 0;
        int lineCount = 1;
        // Index in wrapped of the last space on the current line, and the glyphs before it.
        int lastSpace = -1;
        int glyphsBeforeLastSpace = 0;
        Color tagColor;
        for ( int i = 0; i < Text.Length; i++ )
        {
            char c = Text[i];
            if ( SkipColorTags && GetIsColorTagAt( Text, i, out tagColor ) )
            {
                wrapped.Append( Text, i, COLOR_TAG_LENGTH );
                i += COLOR_TAG_LENGTH - 1;
                continue;
            }
            if ( c == '\n' )
            {
                if ( lineGlyphs > widestLine )
                    widestLine = lineGlyphs;
                lineGlyphs = 0;
                lastSpace = -1;
                lineCount++;
                wrapped.Append( c );
                continue;
            }
            if ( !HasCharacter( c ) )
            {
                wrapped.Append( c );
                continue;
            }

            if ( lineGlyphs > 0 && ( lineGlyphs + 1 ) * advance > MaxWidth )
            {
                if ( c == ' ' )
                {
                    // The overflowing space itself becomes the break.
                    if ( lineGlyphs > widestLine )
                        widestLine = lineGlyphs;
                    lineGlyphs = 0;
                    lastSpace = -1;
                    lineCount++;
                    wrapped.Append( '\n' );
                    continue;
                }
                if ( lastSpace >= 0 )
                {
                    // The word after the last space moves down: the line keeps what was before the
                    // space, and the new line starts with the rest of the word.
                    wrapped[lastSpace] = '\n';
                    if ( glyphsBeforeLastSpace > widestLine )
                        widestLine = glyphsBeforeLastSpace;
                    lineGlyphs -= glyphsBeforeLastSpace + 1;
                }
                else
                {
                    wrapped.Append( '\n' );
                    if ( lineGlyphs > widestLine )
                        widestLine = lineGlyphs;
                    lineGlyphs = 0;
                }
                lastSpace = -1;
                lineCount++;
            }

            if ( c == ' ' )
            {
                lastSpace = wrapped.Length;
                glyphsBeforeLastSpace = lineGlyphs;
            }
            wrapped.Append( c );
            lineGlyphs++;
        }
        if ( lineGlyphs > widestLine )
            widestLine = lineGlyphs;

        Text = wrapped.ToString();
        Height = lineCount * LineHeight * ScaleMult;
        return widestLine * advance;
    }
}
