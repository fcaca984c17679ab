using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A block of text laid out as one mesh of glyph quads from its SpriteFont. The mesh origin is the
/// top left of the block and it grows right and down (negative Y), so it can be drawn at the flipped
/// screen position. Lines are aligned within the width of the widest line; "[#rrggbb]" tags change
/// the colour of the glyphs after them and are not drawn.
/// </summary>
public class SpriteText
{
    public enum Alignment_Type
    {
        Left,
        Center,
        Right
    }

    public Mesh mesh = null;
    public GameImage fontImage = null;
    /// <summary>
    /// Characters the font has no glyph for are left out when set, and shown as '?' otherwise.
    /// </summary>
    public bool removeUnsupportedCharacters = true;
    /// <summary>
    /// UVs need the size of the font sheet, so they are only written once the sheet has a texture;
    /// a font change clears this again.
    /// </summary>
    public bool hasEverSetPixelToUV = false;

    private SpriteFont font = null;
    private BitmapFontType fontType = BitmapFontType.None;
    private float characterSize = 0f;
    private Color color = Color.white;
    private Alignment_Type alignment = Alignment_Type.Left;
    private string text = "";
    private bool hasBeenStarted = false;
    private Vector2 pixelToUV = Vector2.zero;
    private int sheetWidth = 0;
    private int sheetHeight = 0;

    //working lists for LayoutText, kept to avoid allocating on every relayout
    private readonly List<char> glyphCharacters = new List<char>();
    private readonly List<Color> glyphColors = new List<Color>();
    private readonly List<int> glyphLines = new List<int>();
    private readonly List<int> lineGlyphCounts = new List<int>();

    /// <summary>
    /// Creates the mesh and takes the font's sheet, queueing it for loading. Runs once; the setters
    /// before it only record their values.
    /// </summary>
    public void EnsureHasBeenStarted()
    {
        if ( hasBeenStarted )
            return;
        hasBeenStarted = true;

        mesh = new Mesh();
        mesh.MarkDynamic();
        TakeFontImage();
        LayoutText( removeUnsupportedCharacters );
    }

    private void TakeFontImage()
    {
        fontImage = font == null ? null : font.Image;
        hasEverSetPixelToUV = false;
        if ( fontImage != null && fontImage.Texture == null && !fontImage.FailedToLoad )
            fontImage.QueueForLoading();
    }

    #region setters
    /// <summary>
    /// Each setter returns true when the value changed, and lays the text out again at once only
    /// when LayoutNow is set.
    /// </summary>
    public bool SetFont( BitmapFontType Type, bool LayoutNow )
    {
        if ( Type == fontType )
            return false;
        fontType = Type;
        font = SpriteFont.GetFont( Type );
        if ( hasBeenStarted )
            TakeFontImage();
        if ( LayoutNow )
            LayoutText( removeUnsupportedCharacters );
        return true;
    }

    public bool SetCharacterSize( float CharacterSize, bool LayoutNow )
    {
        if ( CharacterSize == characterSize )
            return false;
        characterSize = CharacterSize;
        if ( LayoutNow )
            LayoutText( removeUnsupportedCharacters );
        return true;
    }

    public bool SetColor( Color Color, bool LayoutNow )
    {
        if ( Color == color )
            return false;
        color = Color;
        if ( LayoutNow )
            LayoutText( removeUnsupportedCharacters );
        return true;
    }

    public bool SetAlignment( Alignment_Type Alignment, bool LayoutNow )
    {
        if ( Alignment == alignment )
            return false;
        alignment = Alignment;
        if ( LayoutNow )
            LayoutText( removeUnsupportedCharacters );
        return true;
    }

    /// <summary>
    /// Lays the text out when it changed and returns true; unchanged text returns false and is not
    /// laid out again.
    /// </summary>
    public bool SetText( string Text )
    {
        if ( Text == null )
            Text = "";
        if ( Text == text )
            return false;
        text = Text;
        LayoutText( removeUnsupportedCharacters );
        return true;
    }
    #endregion

    /// <summary>
    /// Reads the size of the font sheet so glyph cells can be turned into UVs, then lays the text
    /// out again with them.
    /// </summary>
    public void SetPixelToUV()
    {
        if ( fontImage == null || fontImage.Texture == null )
            return;
        sheetWidth = fontImage.Texture.width;
        sheetHeight = fontImage.Texture.height;
        if ( sheetWidth <= 0 || sheetHeight <= 0 )
            return;
        pixelToUV = new Vector2( 1f / sheetWidth, 1f / sheetHeight );
        hasEverSetPixelToUV = true;
        LayoutText( removeUnsupportedCharacters );
    }

    /// <summary>
    /// Rebuilds the mesh: one quad per glyph, each line placed one line height below the last and
    /// shifted by the alignment. For example, centred lines 100 and 60 wide put the second line 20
    /// to the right.
    /// </summary>
    public void LayoutText( bool RemoveUnsupportedCharacters )
    {
        if ( !hasBeenStarted )
            return;

        glyphCharacters.Clear();
        glyphColors.Clear();
        glyphLines.Clear();
        lineGlyphCounts.Clear();

        if ( font != null && characterSize > 0f )
        {
            Color current = color;
            Color tagColor;
            lineGlyphCounts.Add( 0 );
            for ( int i = 0; i < text.Length; i++ )
            {
                char c = text[i];
                if ( SpriteFont.GetIsColorTagAt( text, i, out tagColor ) )
                {
                    // Tags set the hue; the alpha stays the text's own so fades still apply.
                    current = new Color( tagColor.r, tagColor.g, tagColor.b, color.a );
                    i += SpriteFont.COLOR_TAG_LENGTH - 1;
                    continue;
                }
                if ( c == '\n' )
                {
                    lineGlyphCounts.Add( 0 );
                    continue;
                }
                if ( !font.HasCharacter( c ) )
                {
                    if ( RemoveUnsupportedCharacters || c < ' ' )
                        continue;
                    c = '?';
                }
                glyphCharacters.Add( c );
                glyphColors.Add( current );
                glyphLines.Add( lineGlyphCounts.Count - 1 );
                lineGlyphCounts[lineGlyphCounts.Count - 1]++;
            }
        }

        int glyphCount = glyphCharacters.Count;
        Vector3[] vertices = new Vector3[glyphCount * 4];
        Vector2[] uvs = new Vector2[glyphCount * 4];
        Color[] colors = new Color[glyphCount * 4];
        int[] triangles = new int[glyphCount * 6];

        if ( glyphCount > 0 )
        {
            float scale = characterSize / font.PixelSize;
            float advance = font.CharacterAdvance * scale;
            float lineHeight = font.LineHeight * scale;
            // The cell is square and may be wider than the advance; it is centred on the advance so
            // neighbouring glyphs overlap evenly.
            float cellSize = font.PixelSize * scale;
            float cellInset = ( advance - cellSize ) / 2f;

            int widestLine = 0;
            for ( int i = 0; i < lineGlyphCounts.Count; i++ )
            {
                if ( lineGlyphCounts[i] > widestLine )
                    widestLine = lineGlyphCounts[i];
            }

            int line = -1;
            float penX = 0f;
            for ( int i = 0; i < glyphCount; i++ )
            {
                if ( glyphLines[i] != line )
                {
                    line = glyphLines[i];
                    switch ( alignment )
                    {
                        case Alignment_Type.Center:
                            penX = ( widestLine - lineGlyphCounts[line] ) * advance / 2f;
                            break;
                        case Alignment_Type.Right:
                            penX = ( widestLine - lineGlyphCounts[line] ) * advance;
                            break;
                        default:
                            penX = 0f;
                            break;
                    }
                }

                float left = penX + cellInset;
                float right = left + cellSize;
                float top = -line * lineHeight;
                float bottom = top - cellSize;
                int v = i * 4;
                // Corners: 0 top-left, 1 bottom-left, 2 bottom-right, 3 top-right.
                vertices[v + 0] = new Vector3( left, top, 0f );
                vertices[v + 1] = new Vector3( left, bottom, 0f );
                vertices[v + 2] = new Vector3( right, bottom, 0f );
                vertices[v + 3] = new Vector3( right, top, 0f );

                if ( hasEverSetPixelToUV )
                {
                    // Sheet rows count down from the top while V counts up from the bottom.
                    Rect cell = font.GetCharacterPixelRect( glyphCharacters[i], sheetWidth, sheetHeight );
                    float u0 = cell.x * pixelToUV.x;
                    float u1 = ( cell.x + cell.width ) * pixelToUV.x;
                    float vTop = 1f - cell.y * pixelToUV.y;
                    float vBottom = 1f - ( cell.y + cell.height ) * pixelToUV.y;
                    uvs[v + 0] = new Vector2( u0, vTop );
                    uvs[v + 1] = new Vector2( u0, vBottom );
                    uvs[v + 2] = new Vector2( u1, vBottom );
                    uvs[v + 3] = new Vector2( u1, vTop );
                }

                colors[v + 0] = colors[v + 1] = colors[v + 2] = colors[v + 3] = glyphColors[i];

                int t = i * 6;
                triangles[t + 0] = v + 0;
                triangles[t + 1] = v + 3;
                triangles[t + 2] = v + 1;
                triangles[t + 3] = v + 3;
                triangles[t + 4] = v + 2;
                triangles[t + 5] = v + 1;

                penX += advance;
            }
        }

        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
    }
}
