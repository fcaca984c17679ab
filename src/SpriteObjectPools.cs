/*
 * Pools the four-corner quad meshes that sprites are drawn with, in three kinds. One shows a whole
 * image, one can mirror and show one cell of an image grid, and one can also tile or scroll an
 * image across a larger drawn size. Each SpriteObjectList hands out objects through per-kind
 * cursors that only move forward, creating new objects past the end. Each list registers itself
 * statically, so ResetAll can rewind every cursor, or destroy every mesh when the game setting
 * asks for it. A pooled object creates its Unity Mesh in its Init method, which must run before
 * the colour, UV or size methods touch the mesh.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

///SpriteObject Master List
public class SpriteObjectList
{
    public SpriteObjectNone SpriteObjectNoneDirect = new SpriteObjectNone();
    public SpriteObjectBasic SpriteObjectBasicDirect = new SpriteObjectBasic();
    public SpriteObjectExtended SpriteObjectExtendedDirect = new SpriteObjectExtended();

    /// <summary>
    /// Fills the pools ahead of time with 300, 300 and 20 objects. The fill goes through the
    /// GetNext methods, so each cursor is left on the last prefilled object, and those objects are
    /// handed out again only after ResetAll rewinds the cursors.
    /// </summary>
    public SpriteObjectList()
    {
        for (int i = 0; i < 300; i++) GetNextSpriteObjectNone();
        for (int i = 0; i < 300; i++) GetNextSpriteObjectBasic();
        for (int i = 0; i < 20; i++) GetNextSpriteObjectExtended();
        RegisteredSpriteObjectLists.Add(this);
    }

    #region Thread Count
    #region None
    private int CurrentSpriteObjectNoneIndex = -1;
    private List<SpriteObjectNone> snObjectNones = new List<SpriteObjectNone>();
    /// <summary>
    /// Hands objects out in list order. Nothing marks an object as returned: it stays in use until
    /// the next rewind, and a rewind treats every object as free. The list keeps the largest size
    /// reached, so a pass that needed 350 leaves 350 for later passes.
    /// </summary>
    public SpriteObjectNone GetNextSpriteObjectNone()
    {
        CurrentSpriteObjectNoneIndex++;
        if (CurrentSpriteObjectNoneIndex < snObjectNones.Count) return snObjectNones[CurrentSpriteObjectNoneIndex];
        else
        {
            SpriteObjectNone spriteObjectNone = new SpriteObjectNone();
            snObjectNones.Add(spriteObjectNone);
            return spriteObjectNone;
        }
    }
    #endregion
        #region Basic
    private int CurrentSpriteObjectBasicIndex = -1;
    private List<SpriteObjectBasic> snObjectBasics = new List<SpriteObjectBasic>();
    /// <summary>
    /// Same cursor scheme as the None pool, over this pool's own list and cursor.
    /// </summary>
    public SpriteObjectBasic GetNextSpriteObjectBasic()
    {
        CurrentSpriteObjectBasicIndex++;
        if (CurrentSpriteObjectBasicIndex < snObjectBasics.Count) return snObjectBasics[CurrentSpriteObjectBasicIndex];
        else
        {
            SpriteObjectBasic spriteObjectBasic = new SpriteObjectBasic();
            snObjectBasics.Add(spriteObjectBasic);
            return spriteObjectBasic;
        }
    }
    #endregion
        #region Extended
    private int CurrentSpriteObjectExtendedIndex = -1;
    private List<SpriteObjectExtended> snObjectExtendeds = new List<SpriteObjectExtended>();
    public SpriteObjectExtended GetNextSpriteObjectExtended()
    {
        CurrentSpriteObjectExtendedIndex++;
        if (CurrentSpriteObjectExtendedIndex < snObjectExtendeds.Count) return snObjectExtendeds[CurrentSpriteObjectExtendedIndex];
        else
        {
            SpriteObjectExtended spriteObjectExtended = new SpriteObjectExtended();
            snObjectExtendeds.Add(spriteObjectExtended);
            return spriteObjectExtended;
        }
    }
    #endregion
    #endregion

    #region Global Reset Calls

    /// <summary>
    /// The constructor adds every SpriteObjectList here, so ResetAll reaches each one.
    /// </summary>
    private static List<SpriteObjectList> RegisteredSpriteObjectLists = new List<SpriteObjectList>();
    /// <summary>
    /// Destroys each pooled mesh and empties all three lists, walking backwards so that RemoveAt
    /// never shifts an entry still to be visited. The next GetNext calls then build fresh objects,
    /// whose meshes are created again by Init.
    /// </summary>
    public void ClearSpriteObjects()
    {
        for (int i = snObjectNones.Count - 1; i >= 0; i--)
        {
            snObjectNones[i].DestroyInternals();
            snObjectNones.RemoveAt(i);
        }
        this.CurrentSpriteObjectNoneIndex = -1;

        for (int i = snObjectBasics.Count - 1; i >= 0; i--)
        {
            snObjectBasics[i].DestroyInternals();
            snObjectBasics.RemoveAt(i);
        }
        this.CurrentSpriteObjectBasicIndex = -1;

        for (int i = snObjectExtendeds.Count - 1; i >= 0; i--)
        {
            snObjectExtendeds[i].DestroyInternals();
            snObjectExtendeds.RemoveAt(i);
        }
        this.CurrentSpriteObjectExtendedIndex = -1;
    }

    /// <summary>
    /// Returns every object of every list to its pool. By default only the cursors rewind, so the
    /// same objects, with their meshes, colours and UVs, are handed out again.
    /// </summary>
    public static void ResetAll()
    {
        if (Game.Instance.GameSettings.DestroySpriteObjectsBetweenFrames)
        {
            //turns out calling DestroyImmediate as many times as we do here really devastates performance here. .2ms per call. So now we don't call it unless we need to, by default
            for ( int i = 0; i < RegisteredSpriteObjectLists.Count; i++ )
            {
                RegisteredSpriteObjectLists[ i ].ClearSpriteObjects();
            }
        }
        else
        {
            for (int i = 0; i < RegisteredSpriteObjectLists.Count; i++)
            {
                SpriteObjectList objList = RegisteredSpriteObjectLists[ i ];
                objList.CurrentSpriteObjectNoneIndex = -1;
                objList.CurrentSpriteObjectBasicIndex = -1;
                objList.CurrentSpriteObjectExtendedIndex = -1;
            }
        }
    }

    #endregion
}

///SpriteObjectNone
public class SpriteObjectNone
{
    public Mesh MeshNone = null;
    protected Vector3[] vertices = new Vector3[4];
    protected Vector2[] uvs = new Vector2[4];
    protected Color[] colors = new Color[4];
    protected int[] faces = new int[6];
    /// <summary>
    /// Starts as black, while the colours array starts all zero (transparent black), which is a
    /// different colour. So even a first SetColor with black writes the mesh colours.
    /// </summary>
    private Color lastColor = Color.black;

    public SpriteObjectNone()
    {
        // Two triangles over corners 0 top-left, 1 bottom-left, 2 bottom-right and 3 top-right:
        // 0-3-1 and 3-2-1, which share the top-right to bottom-left diagonal.
        faces[0] = 0; faces[1] = 3; faces[2] = 1; faces[3] = 3; faces[4] = 2; faces[5] = 1;
    }

    public void InitMeshNone()
    {
        // A repeated call does nothing, so the mesh is created once and kept across cursor
        // rewinds. The vertices sit at the origin until a size method sets them.
        if (MeshNone != null) return;
        MeshNone = new Mesh();
        MeshNone.Clear();
        MeshNone.vertices = vertices;
        MeshNone.uv = uvs;
        MeshNone.triangles = faces;

        //we need to set these since we are not calling update()
        MeshNone.Optimize();
        // Optimize may reorder the vertices; the indices and UVs are set again in the corner order
        // that later writes use.
        MeshNone.triangles = faces;
        SetUVsMeshNone();
        MeshNone.MarkDynamic();
    }

    /// <summary>
    /// Maps the whole image onto the quad: u 0 on the left corners, u 1 on the right, v 0 at the
    /// bottom and v 1 at the top. The Actual indices equal the plain ones, since this kind never
    /// mirrors.
    /// </summary>
    public void SetUVsMeshNone()
    {
        const int TopLeft = 0;
        const int BotLeft = 1;
        const int BotRight = 2;
        const int TopRight = 3;

        int TopLeftActual = TopLeft;
        int BotLeftActual = BotLeft;
        int BotRightActual = BotRight;
        int TopRightActual = TopRight;

        uvs[BotLeftActual].x = (float)(0);
        uvs[TopLeftActual].y = (float)(1);
        uvs[TopLeftActual].x = (float)(0);
        uvs[BotLeftActual].y = (float)(0);
        uvs[TopRightActual].x = (float)(1);
        uvs[BotRightActual].y = (float)(0);
        uvs[BotRightActual].x = (float)(1);
        uvs[TopRightActual].y = (float)(1);
        MeshNone.uv = uvs;
    }

    public void SetColor(Color Diffuse)
    {
        // Skips the write only when the colour array already holds this colour.
        if (Diffuse == lastColor && colors[0] == Diffuse) return;
        lastColor = Diffuse;
        for (int i = 0; i < colors.Length; i++)
            colors[i] = Diffuse;
        MeshNone.colors = colors;
    }

    /// <summary>
    /// Puts the quad's bottom-left corner at the local origin, extending Width to the right and
    /// Height upward. Recalculating the bounds keeps them in line with the new size.
    /// </summary>
    public void CalcSizeMeshNone( float Width, float Height )
    {
        vertices[0].x = 0.0f; vertices[0].y = Height; vertices[0].z = 0.0f;
        vertices[1].x = 0.0f; vertices[1].y = 0; vertices[1].z = 0.0f;
        vertices[2].x = Width; vertices[2].y = 0; vertices[2].z = 0.0f;
        vertices[3].x = Width; vertices[3].y = Height; vertices[3].z = 0.0f;

        MeshNone.vertices = vertices;
        MeshNone.RecalculateBounds();
    }

    public void DestroyInternals()
    {
        if (MeshNone != null)
        {
            UnityEngine.Object.Destroy(MeshNone);
        }
    }

    public static List<SpriteObjectNone> AllSpriteObjects = new List<SpriteObjectNone>();
}

///SpriteObjectBasic
public class SpriteObjectBasic
{
    public Mesh MeshBasic = null;

    /// <summary>
    /// The mirror flags and grid cell are read only by SetUVsMeshBasic, and the skew only by
    /// CalcSizeMeshBasic. A change takes effect only when that method is called again.
    /// </summary>
    public bool BasicFlipX = false;
    public bool BasicFlipY = false;
    public GameImageIndexer BasicIndexer = null;
    public IZenmevelSkews BasicSkews = null;

    protected Vector3[] vertices = new Vector3[4];
    protected Vector2[] uvs = new Vector2[4];
    protected Color[] colors = new Color[4];
    protected int[] faces = new int[6];
    private Color lastColor = Color.black;

    public SpriteObjectBasic( )
    {
        faces[0] = 0; faces[1] = 3; faces[2] = 1; faces[3] = 3; faces[4] = 2; faces[5] = 1;
    }

    public void InitMeshBasic()
    {
        if (MeshBasic != null) return;
        MeshBasic = new Mesh();
        MeshBasic.Clear();
        MeshBasic.vertices = vertices;
        MeshBasic.uv = uvs;
        MeshBasic.triangles = faces;
        //we need to set these since we are not calling update()
        MeshBasic.Optimize();
        MeshBasic.triangles = faces;
        SetUVsMeshBasic();
        MeshBasic.MarkDynamic();
    }

    /// <summary>
    /// Each flip remaps only its own axis, because x and y are written through separate index sets.
    /// With BasicFlipX the writes put u 1 on the left corners and u 0 on the right ones. With
    /// BasicFlipY, v 0 goes to the top corners and v 1 to the bottom, so the image mirrors while
    /// the vertices stay in place.
    /// </summary>
    public void SetUVsMeshBasic()
    {
        const int TopLeft = 0;
        const int BotLeft = 1;
        const int BotRight = 2;
        const int TopRight = 3;

        int TopLeftActual = BasicFlipX ? TopRight : TopLeft;
        int BotLeftActual = BasicFlipX ? BotRight : BotLeft;
        int BotRightActual = BasicFlipX ? TopLeft : BotRight;
        int TopRightActual = BasicFlipX ? BotLeft : TopRight;

        int TopLeftActualY = BasicFlipY ? BotLeft : TopLeft;
        int BotLeftActualY = BasicFlipY ? TopLeft : BotLeft;
        int BotRightActualY = BasicFlipY ? TopRight : BotRight;
        int TopRightActualY = BasicFlipY ? BotRight : TopRight;

        if (BasicIndexer == null)
        {
            uvs[BotLeftActual].x = (float)(0);
            uvs[TopLeftActualY].y = (float)(1);
            uvs[TopLeftActual].x = (float)(0);
            uvs[BotLeftActualY].y = (float)(0);
            uvs[TopRightActual].x = (float)(1);
            uvs[BotRightActualY].y = (float)(0);
            uvs[BotRightActual].x = (float)(1);
            uvs[TopRightActualY].y = (float)(1);
        }
        else
        {
            // The indexer picks one cell of a grid laid over the image. Column 2 with a width
            // fraction of 0.25 spans u 0.5 to 0.75, and rows map to v the same way.
            int IndexX = (int)BasicIndexer.Draw_IndexX;
            int IndexY = (int)BasicIndexer.Draw_IndexY;
            float Percentage = BasicIndexer.Draw_WidthPercentage;
            float HPercentage = BasicIndexer.Draw_HeightPercentage;

            float u0 = (IndexX * Percentage);
            float v0 = (IndexY * HPercentage);
            float u1 = u0 + Percentage;
            float v1 = v0 + HPercentage;

            uvs[BotLeftActual].x = u0;
            uvs[TopLeftActualY].y = v1;
            uvs[TopLeftActual].x = u0;
            uvs[BotLeftActualY].y = v0;
            uvs[TopRightActual].x = u1;
            uvs[BotRightActualY].y = v0;
            uvs[BotRightActual].x = u1;
            uvs[TopRightActualY].y = v1;
        }
        MeshBasic.uv = uvs;
    }

    public void SetColor(Color Diffuse)
    {
        if (Diffuse == lastColor && colors[0] == Diffuse) return;
        lastColor = Diffuse;
        for (int i = 0; i < colors.Length; i++)
            colors[i] = Diffuse;
        MeshBasic.colors = colors;
    }

    /// <summary>
    /// When a skew is set, it fills all four vertices from the size in place of the plain
    /// rectangle.
    /// </summary>
    public void CalcSizeMeshBasic( float Width, float Height )
    {
        if (BasicSkews != null)
            BasicSkews.SkewVertices( ref vertices, Width, Height );
        else
        {
            vertices[0].x = 0.0f; vertices[0].y = (float)(Height); vertices[0].z = 0.0f;
            vertices[1].x = 0.0f; vertices[1].y = (float)(0); vertices[1].z = 0.0f;
            vertices[2].x = (float)(Width); vertices[2].y = (float)(0); vertices[2].z = 0.0f;
            vertices[3].x = (float)(Width); vertices[3].y = (float)(Height); vertices[3].z = 0.0f;
        }
        MeshBasic.vertices = vertices;
        MeshBasic.RecalculateBounds();
    }

    public void DestroyInternals()
    {
        if (MeshBasic != null)
        {
            UnityEngine.Object.Destroy(MeshBasic);
        }
    }

    public static List<SpriteObjectBasic> AllSpriteObjects = new List<SpriteObjectBasic>();
}

///SpriteObjectExtended
public class SpriteObjectExtended
{
    public Mesh MeshExtended = null;
    /// <summary>
    /// Scroll offset into the image, in the same units as the image size passed to
    /// SetUVsMeshExtended; that method wraps the stored value in place.
    /// </summary>
    public float ExtendedUVX;
    public float ExtendedUVY;
    /// <summary>
    /// Size of the quad as drawn. CalcSizeMeshExtended builds the vertices from it, and
    /// SetUVsMeshExtended compares it with the image size.
    /// </summary>
    public float ExtendedDrawWidth = 0;
    public float ExtendedDrawHeight = 0;
    public bool ExtendedFlipX = false;
    public bool ExtendedFlipY = false;
    /// <summary>
    /// Selects which axes repeat the image when the drawn size differs from the image size. An axis
    /// that is not tiled keeps a UV span of 1, so the image stretches along it.
    /// </summary>
    public TileType ExtendedTileType = TileType.XY;

    public GameImageIndexer BasicIndexer = null;
    public IZenmevelSkews BasicSkews = null;

    protected Vector3[] vertices = new Vector3[4];
    protected Vector2[] uvs = new Vector2[4];
    protected Color[] colors = new Color[4];
    protected int[] faces = new int[6];
    private Color lastColor = Color.black;

    public SpriteObjectExtended()
    {
        faces[0] = 0; faces[1] = 3; faces[2] = 1; faces[3] = 3; faces[4] = 2; faces[5] = 1;
    }

    /// <summary>
    /// Unlike the other kinds, this sets no UVs, because they depend on the image size.
    /// SetUVsMeshExtended supplies them.
    /// </summary>
    public void InitMeshExtended()
    {
        if (MeshExtended != null) return;
        MeshExtended = new Mesh();
        MeshExtended.Clear();
        MeshExtended.vertices = vertices;
        MeshExtended.uv = uvs;
        MeshExtended.triangles = faces;
        //we need to set these since we are not calling update()
        MeshExtended.Optimize();
        MeshExtended.triangles = faces;
        MeshExtended.MarkDynamic();
    }

    public void SetColor( Color Diffuse )
    {
        if (Diffuse == lastColor && colors[0] == Diffuse) return;
        lastColor = Diffuse;
        for (int i = 0; i < colors.Length; i++)
            colors[ i ] = Diffuse;
        MeshExtended.colors = colors;
    }

    /// <summary>
    /// Width and Height are the image size. A tiled axis gets a UV span of drawn size over image
    /// size: drawn 300 over image 100 gives 3, so the image repeats three times across the quad
    /// when the texture wraps. The scroll offset then moves the starting coordinate.
    /// </summary>
    public void SetUVsMeshExtended(float Width, float Height)
    {
        float TotalMaxWidth = 1;
        float TotalMaxHeight = 1;

        switch (ExtendedTileType)
        {
            case TileType.XY:
                if (ExtendedDrawWidth != Width)
                    TotalMaxWidth = ExtendedDrawWidth / (float)Width;
                if (ExtendedDrawHeight != Height)
                    TotalMaxHeight = ExtendedDrawHeight / (float)Height;
                break;
            case TileType.X:
                if (ExtendedDrawWidth != Width)
                    TotalMaxWidth = ExtendedDrawWidth / (float)Width;
                break;
            case TileType.Y:
                if (ExtendedDrawHeight != Height)
                    TotalMaxHeight = ExtendedDrawHeight / (float)Height;
                break;
        }

        // The offsets are reduced by whole image sizes and the reduced value is stored back. A
        // value exactly equal to the size is kept and becomes a start coordinate of 1 below.
        while (ExtendedUVX > Width)
            ExtendedUVX -= Width;
        while (ExtendedUVY > Height)
            ExtendedUVY -= Height;

        // The start coordinates come from the offsets, with x inverted. For an image width of 100
        // and an offset of 30, TLu is (100 - 30) / 100 = 0.7, while an offset of 30 in y gives TLv
        // 0.3. The span is then added to the start, so a span of 3 makes u run from 0.7 to 3.7.
        float TLu = 0;
        float TLv = 0;
        if (ExtendedUVX != 0)
        {
            if (ExtendedUVX == Width)
                TLu = 1;
            else
                TLu = (float)((Width - ExtendedUVX) / (float)Width);
        }
        if (ExtendedUVY != 0)
        {
            if (ExtendedUVY == Height)
                TLv = 1;
            else
                TLv = (float)(ExtendedUVY / (float)Height);
        }
        TotalMaxWidth += TLu;
        TotalMaxHeight += TLv;

        int TopLeft = 0;
        int BotLeft = 1;
        int BotRight = 2;
        int TopRight = 3;

        int TopLeftActual = ExtendedFlipX ? TopRight : TopLeft;
        int BotLeftActual = ExtendedFlipX ? BotRight : BotLeft;
        int BotRightActual = ExtendedFlipX ? TopLeft : BotRight;
        int TopRightActual = ExtendedFlipX ? BotLeft : TopRight;

        int TopLeftActualY = ExtendedFlipY ? BotLeft : TopLeft;
        int BotLeftActualY = ExtendedFlipY ? TopLeft : BotLeft;
        int BotRightActualY = ExtendedFlipY ? TopRight : BotRight;
        int TopRightActualY = ExtendedFlipY ? BotRight : TopRight;

        // Without an indexer, the shifted and tiled range is written directly, using the same flip
        // remapping as the Basic kind.
        if (BasicIndexer == null)
        {
            uvs[BotLeftActual].x = TLu;
            uvs[TopLeftActualY].y = TotalMaxHeight;
            uvs[TopLeftActual].x = TLu;
            uvs[BotLeftActualY].y = TLv;
            uvs[TopRightActual].x = (float)(TotalMaxWidth);
            uvs[BotRightActualY].y = TLv;
            uvs[BotRightActual].x = (float)(TotalMaxWidth);
            uvs[TopRightActualY].y = TotalMaxHeight;
        }
        else
        {
            int IndexX = (int)BasicIndexer.Draw_IndexX;
            int IndexY = (int)BasicIndexer.Draw_IndexY;
            float IndexWidth = BasicIndexer.Draw_WidthPercentage;
            float HPercentage = BasicIndexer.Draw_HeightPercentage;

            float u0 = (IndexX * IndexWidth);
            float v0 = (IndexY * HPercentage);
            float u1 = u0 + IndexWidth * TotalMaxWidth;
            float v1 = v0 + HPercentage * TotalMaxHeight;

            uvs[BotLeftActual].x = u0;
            uvs[TopLeftActualY].y = v1;
            uvs[TopLeftActual].x = u0;
            uvs[BotLeftActualY].y = v0;
            uvs[TopRightActual].x = u1;
            uvs[BotRightActualY].y = v0;
            uvs[BotRightActual].x = u1;
            uvs[TopRightActualY].y = v1;
        }
        MeshExtended.uv = uvs;
    }

    /// <summary>
    /// Sizes the quad from ExtendedDrawWidth and ExtendedDrawHeight rather than from arguments, so
    /// those fields must be set first. A skew replaces the rectangle, as in the Basic kind.
    /// </summary>
    public void CalcSizeMeshExtended( )
    {
        float Width = ExtendedDrawWidth;
        float Height = ExtendedDrawHeight;
        if (BasicSkews != null)
            BasicSkews.SkewVertices( ref vertices, Width, Height );
        else
        {
            vertices[0].x = 0.0f; vertices[0].y = (float)(Height); vertices[0].z = 0.0f;
            vertices[1].x = 0.0f; vertices[1].y = (float)(0); vertices[1].z = 0.0f;
            vertices[2].x = (float)(Width); vertices[2].y = (float)(0); vertices[2].z = 0.0f;
            vertices[3].x = (float)(Width); vertices[3].y = (float)(Height); vertices[3].z = 0.0f;
        }
        MeshExtended.vertices = vertices;
        MeshExtended.RecalculateBounds();
    }

    public void DestroyInternals()
    {
        if (MeshExtended != null)
        {
            UnityEngine.Object.Destroy(MeshExtended);
        }
    }

    public static List<SpriteObjectExtended> AllSpriteObjects = new List<SpriteObjectExtended>();
}
