using UnityEngine;

/// <summary>
/// How one panel or button image is cut into nine parts: the four borders, in image pixels, keep
/// their size while the edges stretch along one axis and the centre along both. Borders are given
/// in the order of Unity's RectOffset: left, right, top, bottom.
/// </summary>
public class Sprite9PartMeshDefinition
{
    public GameImage Image = null;
    public readonly int BorderLeft;
    public readonly int BorderRight;
    public readonly int BorderTop;
    public readonly int BorderBottom;
    /// <summary>
    /// Shifts the drawn panel in screen pixels; positive Y moves it down.
    /// </summary>
    public int OffsetX = 0;
    public int OffsetY = 0;
    /// <summary>
    /// Space kept free inside the panel for its content, same order as the borders.
    /// </summary>
    public int PaddingLeft = 0;
    public int PaddingRight = 0;
    public int PaddingTop = 0;
    public int PaddingBottom = 0;

    public Sprite9PartMeshDefinition( int BorderLeft, int BorderRight, int BorderTop, int BorderBottom )
    {
        this.BorderLeft = BorderLeft;
        this.BorderRight = BorderRight;
        this.BorderTop = BorderTop;
        this.BorderBottom = BorderBottom;
    }

    public Sprite9PartMeshDefinition Offsets( int X, int Y )
    {
        this.OffsetX = X;
        this.OffsetY = Y;
        return this;
    }

    public Sprite9PartMeshDefinition Padding( int Left, int Right, int Top, int Bottom )
    {
        this.PaddingLeft = Left;
        this.PaddingRight = Right;
        this.PaddingTop = Top;
        this.PaddingBottom = Bottom;
        return this;
    }

    /// <summary>
    /// Writes the 16 corner points of the nine parts for a panel Width by Height whose lower-left
    /// corner is the origin, with their UVs on a TextureWidth by TextureHeight image. Points are
    /// row by row from the bottom, four to a row. When the panel is smaller than its two borders,
    /// both borders shrink by the same factor so they meet in the middle: a 20 wide panel with
    /// borders 15 and 15 gets borders of 10.
    /// </summary>
    public void FillGeometry( int Width, int Height, int TextureWidth, int TextureHeight, Vector3[] Vertices, Vector2[] UVs )
    {
        float left = BorderLeft, right = BorderRight, top = BorderTop, bottom = BorderBottom;
        if ( left + right > Width && left + right > 0 )
        {
            float factor = Width / ( left + right );
            left *= factor;
            right *= factor;
        }
        if ( top + bottom > Height && top + bottom > 0 )
        {
            float factor = Height / ( top + bottom );
            top *= factor;
            bottom *= factor;
        }

        float[] xs = { 0f, left, Width - right, Width };
        float[] ys = { 0f, bottom, Height - top, Height };
        // The UV cuts stay at the full border sizes, so a shrunk border shows the whole border art
        // squeezed rather than cut off.
        float[] us = { 0f, BorderLeft / (float)TextureWidth, 1f - BorderRight / (float)TextureWidth, 1f };
        float[] vs = { 0f, BorderBottom / (float)TextureHeight, 1f - BorderTop / (float)TextureHeight, 1f };

        for ( int row = 0; row < 4; row++ )
        {
            for ( int column = 0; column < 4; column++ )
            {
                int i = row * 4 + column;
                Vertices[i] = new Vector3( xs[column] + OffsetX, ys[row] - OffsetY, 0f );
                UVs[i] = new Vector2( us[column], vs[row] );
            }
        }
    }

    /// <summary>
    /// The triangles of the nine quads over the points FillGeometry writes; they never change.
    /// </summary>
    public static int[] GetTriangles()
    {
        int[] triangles = new int[9 * 6];
        int t = 0;
        for ( int row = 0; row < 3; row++ )
        {
            for ( int column = 0; column < 3; column++ )
            {
                int bottomLeft = row * 4 + column;
                int bottomRight = bottomLeft + 1;
                int topLeft = bottomLeft + 4;
                int topRight = topLeft + 1;
                triangles[t++] = topLeft;
                triangles[t++] = topRight;
                triangles[t++] = bottomLeft;
                triangles[t++] = topRight;
                triangles[t++] = bottomRight;
                triangles[t++] = bottomLeft;
            }
        }
        return triangles;
    }
}
