/*
 * Groups queued sprite draws into batches that share one image, shader and (for HSV shaders) hue,
 * and draws each batch as one dynamic mesh. A caller gets a SpriteSeries from
 * SpriteSeriesList.GetSpriteSeriesForImage and a pooled SpriteSeriesItem from
 * GetNextFreeSpriteSeriesItem, fills the item with one of its SetUVUseType methods and adds it to
 * the series' Items. At draw time SpriteSeries.Render borrows a SpriteSeriesMesh sized to exactly
 * Items.Count from the static per-size pools, writes every item's UVs, colors and transformed
 * corners into it, and issues the draw. SpriteSeriesList.Reset rewinds every pool cursor and
 * clears all series, so it must run between draw loops; objects are kept and reused rather than
 * freed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Divides sprite into 1200 sprite chunks and queues single all-identical-item batches per these "chunks" for SpriteSeriesMesh drawing
/// (meshes are stored in SpriteSeriesMeshList)
/// </summary>
public class SpriteSeries
{
    #region Init Mode Data

    /// <summary>
    /// Compared in GetIsMatch and passed to Image.GetMaterial in Render, so two series with the
    /// same image but different shaders never share a batch.
    /// </summary>
    public FinalShaderType Shader;
    /// <summary>
    /// Only matters when UsesHSV is true: it is compared in GetIsMatch and sent to the material as
    /// _HueShift only in that case.
    /// </summary>
    public float HueShift;
    public GameImage Image = null;

    // Helper boolean, determined in Init(...) from Shader
    public bool UsesHSV = false;

    /// <summary>
    /// Items.Count selects the mesh size in Render; GetSpriteSeriesForImage stops returning a
    /// series once it holds MAX_SPRITES_PER_BATCH items, which keeps the count within the static
    /// mesh-list array.
    /// </summary>
    public List<SpriteSeriesItem> Items = new List<SpriteSeriesItem>();

    #endregion Init Mode Data

    #region Setup Once Per Draw Loop Data

    /// <summary>
    /// Borrowed from the static per-size pool in SpriteSeriesList; it is dropped in Reset because
    /// the pool cursors are rewound at the same time and may hand this mesh to another series.
    /// </summary>
    public SpriteSeriesMesh Mesh = null;
    /// <summary>
    /// Lets repeated Render calls in one draw loop skip rewriting the mesh; it is cleared whenever
    /// a different mesh is taken and in Reset.
    /// </summary>
    private bool hasRenderedYet = false;

    #endregion Setup Once Per Draw Loop Data

    #region Constructors + Init (Constructor + Reusable Version)

    public SpriteSeries(GameImage Img, FinalShaderType Shad, float Hue)
    {
        Init(Img, Shad, Hue);
    }

    /// <summary>
    /// Reinitialises a pooled series for new image, shader and hue; Items are not touched here, so
    /// they rely on Reset having cleared them.
    /// </summary>
    public void Init(GameImage Img, FinalShaderType Shad, float Hue)
    {
        Image = Img;
        Shader = Shad;
        HueShift = Hue;

        UsesHSV = false;
        // Only the HSV and HSVAdditive shaders read _HueShift, so UsesHSV stays false for every
        // other shader.
        switch (Shader)
        {
            case FinalShaderType.HSV:
            case FinalShaderType.HSVAdditive:
                UsesHSV = true;
                break;
        }
    }

    #endregion Constructors + Init (Constructor + Reusable Version)

    /// <summary>
    /// Decides whether an item with this image, shader and hue may join this batch; the image IDs
    /// and shaders must be equal, and the hue is checked only for HSV shaders.
    /// </summary>
    public bool GetIsMatch(IGameImage OtherImage, FinalShaderType OtherShader, float OtherHueShift)
    {
        if (Image.ID != OtherImage.ID)
            return false;

        if (Shader != OtherShader)
            return false;

        // Example: two items on a non-HSV shader with hue 0.2 and 0.7 still match, since the hue
        // is never sent to that material.
        if (UsesHSV)
        {
            if (HueShift != OtherHueShift)
                return false;
        }

        return true;
    }

    #region Reset

    /// <summary>
    /// Called from SpriteSeriesList.Reset for every series, used or not, before the next draw loop
    /// starts filling Items.
    /// </summary>
    public void Reset()
    {
        // Clear Items (Done with data, gets remade each execution)
        Items.Clear();

        // Free Mesh for next usage
		Mesh = null;

        // Reset boolean
        hasRenderedYet = false;
    }

    #endregion Reset

    #region Render

    /// <summary>
    /// Static and shared by every series; each HSV draw clears it before adding its own hue.
    /// </summary>
    public static MaterialPropertyBlock ReusablePropertyBlock = new MaterialPropertyBlock();
    
    /// <summary>
    /// Builds the mesh from Items if needed, then draws it either immediately with each material
    /// pass (UseDrawMeshNow) or queued on layer 0 through Graphics.DrawMesh.
    /// </summary>
    public void Render(bool UseDrawMeshNow)
    {
        // Example: last draw had 37 items and this one has 38, so the 37-sprite mesh cannot be
        // reused and a 38-sprite mesh is taken from the 38 pool.
        if ((Mesh == null) || (Mesh.SpritesInMesh != Items.Count))         // Cannot reuse currently assigned Mesh, need different length
        {
            // Find the next Free Mesh, take ownership of it
            Mesh = SpriteSeriesList.GetNextFreeSpriteSeriesMesh(Items.Count);
            hasRenderedYet = false;
        }

        // Each item is written at its list index, so quad i of the mesh always holds Items[i].
        if (!hasRenderedYet)     // Continuous Script pass to multiple Graphics.DrawMesh(...) calls, or single Graphics.DrawMeshNow calls - single pass only
        {
            // Finalize the Mesh, using Items
            for(int i = 0; i < Items.Count; i++)
            {
                Mesh.WriteSpriteSeriesItemIntoMesh(this, Items[i], i);
            }
            // Runs after all items are written, pushing the arrays into the Unity mesh and
            // recalculating bounds in one go.
            Mesh.FinalizeMesh();

            hasRenderedYet = true;
        }

        // Now Render...
        var mat = Image.GetMaterial(Shader, UseDrawMeshNow);

        // Immediate path: the hue is set on the material itself, and the mesh is drawn once for
        // every pass the material has.
        if(UseDrawMeshNow)
        {
            // Set mesh material
            if(UsesHSV)
                mat.SetFloat("_HueShift", HueShift);

            var passCount = mat.passCount;
            for(int pass = 0; pass < passCount; pass++)
            {
                // Each pass must be activated before DrawMeshNow, otherwise the mesh would draw
                // with whichever pass was set last.
                mat.SetPass(pass);
                mat.color = Color.white;
                Graphics.DrawMeshNow(Mesh.mesh, Matrix4x4.identity);
            }
        }
        else
        {
            // Queued path: the hue goes through the property block so the shared material is left
            // unchanged for other series.
            if(UsesHSV)
            {
                ReusablePropertyBlock.Clear();
                ReusablePropertyBlock.AddFloat("_HueShift", HueShift);
                Graphics.DrawMesh(Mesh.mesh, Matrix4x4.identity, mat, 0, null, 0, ReusablePropertyBlock);
            }
            else
            {
                Graphics.DrawMesh(Mesh.mesh, Matrix4x4.identity, mat, 0);
            }
        }
    }

    #endregion Render
}

/// <summary>
/// One quad's draw request; instances come from a static pool and are reused across loops, so each
/// setter overwrites every field its UV mode reads.
/// </summary>
public class SpriteSeriesItem
{
    #region Write Mesh Information

    // If UVUseType.None, the whole image is used for UVs, flipping and Extended data are ignored
    // If UVUseType.Basic, flipping and the Indexer (if any) are used
    // If UVUseType.ExtendedTiled, Basic data plus DrawWidth/DrawHeight, UVX/UVY and TileType are used
    public UVUseType UVUseType = UVUseType.None;
    public TileType TileType = TileType.XY;
    public bool FlipX = false;
    public bool FlipY = false;
    /// <summary>
    /// Set when the image passed to a setter is a GameImageIndexer; its Draw_IndexX/Y and
    /// Draw_Width/HeightPercentage select a sub-rectangle of the texture.
    /// </summary>
    public GameImageIndexer Indexer;
    /// <summary>
    /// In ExtendedTiled mode DrawWidth/DrawHeight are the quad size before the matrix;
    /// SetUVsMeshExtended divides them by the sprite size to get how many image lengths to span.
    /// </summary>
    public float DrawWidth = 0;
    public float DrawHeight = 0;
    /// <summary>
    /// UV offsets in sprite units; SetUVsMeshExtended folds them into the range up to the sprite
    /// size and writes the folded value back to the item.
    /// </summary>
    public float UVX;
    public float UVY;

    #endregion Write Mesh Information

    #region Write Vertex Information

    /// <summary>
    /// Written to all four vertex colors of the quad.
    /// </summary>
    public Color DiffuseColor;

    /// <summary>
    /// Only x and y are used; the z of the transform comes from DelayedRenderer.OuterCurrentZIndex
    /// plus ZIndexInLayer.
    /// </summary>
    public Vector3 BasePosition;
    public Quaternion BaseQuaternion;
    public Vector3 BaseScale;

    // User-configurable (advanced), combined with the High Level draw call functions, may only be useful for re-ordering identical images
    public int ZIndexInLayer = 0;

    #endregion Write Vertex Information

    public SpriteSeriesItem()
    {

    }

    /// <summary>
    /// Full-image mode, but an indexer image switches the item to Basic so its sub-rectangle is
    /// used instead of the whole texture; flips are forced off.
    /// </summary>
    public void SetUVUseTypeNone(IGameImage Image, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor)
    {
        UVUseType = UVUseType.None;
        BasePosition = Position;
        BaseQuaternion = Quaternion;
        BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;

        FlipX = false;
        FlipY = false;

        Indexer = null;
        // The None UV writer ignores the indexer, so without this switch an indexer item would
        // show its whole sheet.
        if (Image is GameImageIndexer)
        {
            Indexer = ((GameImageIndexer)Image);
            UVUseType = UVUseType.Basic;
        }
    }

    /// <summary>
    /// Flipped mode; DrawWidth, DrawHeight, UVX, UVY and TileType keep older values from a reused
    /// item, which is harmless because Basic never reads them.
    /// </summary>
    public void SetUVUseTypeBasic(IGameImage Image, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY)
    {
        UVUseType = UVUseType.Basic;
        BasePosition = Position;
        BaseQuaternion = Quaternion;
        BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;

        this.FlipX = FlipX;
        this.FlipY = FlipY;

        Indexer = null;
        if (Image is GameImageIndexer)            Indexer = ((GameImageIndexer)Image);
    }

    /// <summary>
    /// Tiled mode: the quad is DrawWidth by DrawHeight and the UVs repeat or offset the image by
    /// the ratios computed in SetUVsMeshExtended.
    /// </summary>
    public void SetUVUseTypeExtended(IGameImage Image, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, float DrawWidth, float DrawHeight, float UVX, float UVY, TileType TileType)
    {
        UVUseType = UVUseType.ExtendedTiled;
        BasePosition = Position;
        BaseQuaternion = Quaternion;
        BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;

        this.FlipX = FlipX;
        this.FlipY = FlipY;
        this.DrawWidth = DrawWidth;
        this.DrawHeight = DrawHeight;
        this.UVX = UVX;
        this.UVY = UVY;
        this.TileType = TileType;

        Indexer = null;
        if (Image is GameImageIndexer)               Indexer = ((GameImageIndexer)Image);
    }
}

/// <summary>
/// Primitive U3D Mesh wrapper, requires enough vertices (1200 images *4 vertices), can easily recalculate UVs + modify matrix, etc.
/// </summary>
public class SpriteSeriesMesh
{
    #region Dynamic Mesh Data

    public Mesh mesh;
    public int SpritesInMesh;

    protected Vector3[] vertices;
    protected Vector2[] uvs;
    protected Color[] colors;

    #endregion Dynamic Mesh Data

    /// <summary>
    /// Allocates a fixed quad count for life, so a mesh is only reused by series with exactly
    /// BaseSpriteCount items; all vertex, UV and color arrays hold four entries per sprite.
    /// </summary>
    public SpriteSeriesMesh(int BaseSpriteCount)
    {
        SpritesInMesh = BaseSpriteCount;

        mesh = new Mesh();
        vertices = new Vector3[SpritesInMesh * 4];
        uvs = new Vector2[SpritesInMesh * 4];
        colors = new Color[SpritesInMesh * 4];
        int[] indices = new int[SpritesInMesh * 6];

        // Mesh is allocated here and kept forever, will update vertices, uvs automatically later
        for (int i = 0; i < SpritesInMesh; ++i)
        {
            // Corners per quad are 0 top-left, 1 bottom-left, 2 bottom-right, 3 top-right, so the
            // two triangles are (0,3,1) and (3,2,1); quad 2 uses vertices 8 to 11.
            indices[i * 6 + 0] = i * 4 + 0;
            indices[i * 6 + 1] = i * 4 + 3;
            indices[i * 6 + 2] = i * 4 + 1;
            indices[i * 6 + 3] = i * 4 + 3;
            indices[i * 6 + 4] = i * 4 + 2;
            indices[i * 6 + 5] = i * 4 + 1;
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.SetIndices(indices, MeshTopology.Triangles, 0);
        mesh.colors = colors;
        mesh.Optimize();
        // Optimize may reorder the vertices and indices; the original indices are set again so
        // FinalizeMesh's writes in corner order still match them.
        mesh.SetIndices(indices, MeshTopology.Triangles, 0);
        mesh.MarkDynamic();

        // The white fill reaches only the array here; the mesh receives it, or the item colors
        // written over it, at the next FinalizeMesh.
        for (int i = 0; i < colors.Length; ++i)
        {
            colors[i] = ColorMath.White;
        }
    }

    /// <summary>
    /// Takes a quad index and converts it to its first vertex, so quad 3 clears vertices 12 to 15;
    /// an index past the end returns without writing.
    /// </summary>
    private void ZeroQuad(int i)
    {
        i *= 4;

        if( (i >= vertices.Length) )
            return;

        vertices[i] = vertices[i + 1] = vertices[i + 2] = vertices[i + 3] = Vector3.zero;
    }

    /// <summary>
    /// ItemIndex is already a vertex index (quad times four), so the loop covers that quad's four
    /// corners.
    /// </summary>
    private void SetColor(Color Diffuse, int ItemIndex)
    {
        for (int i = ItemIndex; i < ItemIndex + 4; i++)
        {
            colors[i] = Diffuse;
        }
    }

    #region Finalize Mesh

    /// <summary>
    /// Needed after writing items because only the local arrays were changed; bounds are
    /// recalculated so culling sees the new positions.
    /// </summary>
    public void FinalizeMesh()
    {
        // Assign new UV, tri data
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.RecalculateBounds();
    }

    #endregion Finalize Mesh

    #region Write Mesh

    /// <summary>
    /// Writes the Item's UVs, colors and transformed vertices into the quad at BaseArbitraryIndex
    /// </summary>
    /// <param name="Series">Series owning the Item, supplies the image size when the Item has no Indexer</param>
    /// <param name="Item">Item to write</param>
    /// <param name="BaseArbitraryIndex">Quad index within the mesh</param>
    public void WriteSpriteSeriesItemIntoMesh(SpriteSeries Series, SpriteSeriesItem Item, int BaseArbitraryIndex)
    {
        // Called before the indexer's sizes and Draw_ values are read below.
        if(Item.Indexer != null)
            Item.Indexer.CheckOffsets();

        // Converts the quad index to its first vertex; index 0 needs no scaling since 0 * 4 is 0,
        // and quad 5 starts at vertex 20.
        int itemIndex = BaseArbitraryIndex;
        if (BaseArbitraryIndex > 0)
            itemIndex = BaseArbitraryIndex * 4;

        // An indexer supplies its own sprite size, otherwise the series image's size is used for
        // every item.
        float height = (float)(Item.Indexer != null ? Item.Indexer.SpriteHeight : Series.Image.SpriteHeight);
        float width = (float)(Item.Indexer != null ? Item.Indexer.SpriteWidth : Series.Image.SpriteWidth);

        // Position, rotation and scale become one matrix that every corner passes through; the z
        // combines the renderer's current layer with the item's in-layer index.
        Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(Item.BasePosition.x, Item.BasePosition.y, DelayedRenderer.OuterCurrentZIndex + Item.ZIndexInLayer), Item.BaseQuaternion, Item.BaseScale);

        // Each branch writes UVs, then colors, then corner positions for this quad; a mode outside
        // these three leaves the quad as it was.
        switch (Item.UVUseType)
        {
            case UVUseType.None:
                SetUVsMeshNone(Item, itemIndex);              // Runs before CalcSizePosMeshNoneOrBasic for optimization reasons

                SetColor(Item.DiffuseColor, itemIndex);
                CalcSizePosMeshNoneOrBasic(itemIndex, width, height, matrix);
                break;

            case UVUseType.Basic:
                SetUVsMeshBasic(Item, itemIndex);              // Runs before CalcSizePosMeshNoneOrBasic for optimization reasons

                SetColor(Item.DiffuseColor, itemIndex);
                CalcSizePosMeshNoneOrBasic(itemIndex, width, height, matrix);
                break;

            case UVUseType.ExtendedTiled:
                SetUVsMeshExtended(Item, itemIndex, width, height);           // Runs before CalcSizePosMeshExtended for optimization reasons

                SetColor(Item.DiffuseColor, itemIndex);
                CalcSizePosMeshExtended(Item, itemIndex, matrix);
                break;
        }
    }

    /// <summary>
    /// Maps the whole texture onto the quad: x 0 on the left corners, 1 on the right, y 1 on the
    /// top corners, 0 on the bottom.
    /// </summary>
    public void SetUVsMeshNone(SpriteSeriesItem Item, int ItemIndex)
    {
        int top_left = 0,
            bottom_left = 1,
            bottom_right = 2,
            top_right = 3;

        int top_left_v2 = 0,
            bottom_left_v2 = 1,
            bottom_right_v2 = 2,
            top_right_v2 = 3;

        uvs[ItemIndex + top_left].x = 0F;
        uvs[ItemIndex + top_left_v2].y = 1F;

        uvs[ItemIndex + bottom_left].x = 0F;
        uvs[ItemIndex + bottom_left_v2].y = 0F;

        uvs[ItemIndex + bottom_right].x = 1F;
        uvs[ItemIndex + bottom_right_v2].y = 0F;

        uvs[ItemIndex + top_right].x = 1F;
        uvs[ItemIndex + top_right_v2].y = 1F;
    }

    /// <summary>
    /// Sets the quad corners from Width/Height and transforms them by Matrix
    /// </summary>
    public void CalcSizePosMeshNoneOrBasic(int ItemIndex, float Width, float Height, Matrix4x4 Matrix)
    {
        // Builds the untransformed quad with its bottom-left at the origin, so the item's position
        // is the sprite's bottom-left corner before rotation and scale.
        Vector3 tmpVector;

        tmpVector = vertices[ItemIndex + 0];
        tmpVector.x = 0; tmpVector.y = Height; tmpVector.z = 0f;
        vertices[ItemIndex + 0] = tmpVector;

        tmpVector = vertices[ItemIndex + 1];
        tmpVector.x = 0; tmpVector.y = 0; tmpVector.z = 0f;
        vertices[ItemIndex + 1] = tmpVector;

        tmpVector = vertices[ItemIndex + 2];
        tmpVector.x = Width; tmpVector.y = 0; tmpVector.z = 0f;
        vertices[ItemIndex + 2] = tmpVector;

        tmpVector = vertices[ItemIndex + 3];
        tmpVector.x = Width; tmpVector.y = Height; tmpVector.z = 0f;
        vertices[ItemIndex + 3] = tmpVector;

        // Scale and flip corners, also might as well inline the matrix multiplications
        tmpVector = vertices[ItemIndex + 0];
        // MultiplyPoint3x4 applies translation, rotation and scale without a projective divide.
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 0] = tmpVector;

        tmpVector = vertices[ItemIndex + 1];
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 1] = tmpVector;

        tmpVector = vertices[ItemIndex + 2];
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 2] = tmpVector;

        tmpVector = vertices[ItemIndex + 3];
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 3] = tmpVector;
    }

    /// <summary>
    /// Writes x and y through separate corner-index sets so each axis flips on its own.
    /// </summary>
    public void SetUVsMeshBasic(SpriteSeriesItem Item, int ItemIndex)
    {
        if (Item.Indexer == null)
        {
            // Example FlipX: the x meant for top-left goes to vertex 2 and bottom-right's x to
            // vertex 0, so top-left gets u 1 and bottom-right gets u 0, mirroring horizontally.
            int top_left = Item.FlipX ? 2 : 0,
                bottom_left = Item.FlipX ? 3 : 1,
                bottom_right = Item.FlipX ? 0 : 2,
                top_right = Item.FlipX ? 1 : 3;

            int top_left_v2 = Item.FlipY ? 2 : 0,
                bottom_left_v2 = Item.FlipY ? 3 : 1,
                bottom_right_v2 = Item.FlipY ? 0 : 2,
                top_right_v2 = Item.FlipY ? 1 : 3;

            uvs[ItemIndex + top_left].x = 0F;
            uvs[ItemIndex + top_left_v2].y = 1F;

            uvs[ItemIndex + bottom_left].x = 0F;
            uvs[ItemIndex + bottom_left_v2].y = 0F;

            uvs[ItemIndex + bottom_right].x = 1F;
            uvs[ItemIndex + bottom_right_v2].y = 0F;

            uvs[ItemIndex + top_right].x = 1F;
            uvs[ItemIndex + top_right_v2].y = 1F;
        }
        else
        {
            int top_left = Item.FlipX ? 2 : 0,
                bottom_left = Item.FlipX ? 3 : 1,
                bottom_right = Item.FlipX ? 0 : 2,
                top_right = Item.FlipX ? 1 : 3;

            int top_left_v2 = Item.FlipY ? 2 : 0,
                bottom_left_v2 = Item.FlipY ? 3 : 1,
                bottom_right_v2 = Item.FlipY ? 0 : 2,
                top_right_v2 = Item.FlipY ? 1 : 3;

            // Example: heightP 0.25 and Draw_IndexY 1 give a y span of 0.25 to 0.5, with 0.5 on
            // the top corners; widthP 0.5 and Draw_IndexX 1 give x 0.5 to 1.
            float widthP = Item.Indexer.Draw_WidthPercentage,
                heightP = Item.Indexer.Draw_HeightPercentage,
                left_uv_x = Item.Indexer.Draw_IndexX * widthP,
                right_uv_x = left_uv_x + widthP,
                top_uv_y = Item.Indexer.Draw_IndexY * heightP,
                bottom_uv_y = top_uv_y + heightP;

            uvs[ItemIndex + top_left].x = left_uv_x;
            uvs[ItemIndex + top_left_v2].y = bottom_uv_y;

            uvs[ItemIndex + bottom_left].x = left_uv_x;
            uvs[ItemIndex + bottom_left_v2].y = top_uv_y;

            uvs[ItemIndex + bottom_right].x = right_uv_x;
            uvs[ItemIndex + bottom_right_v2].y = top_uv_y;

            uvs[ItemIndex + top_right].x = right_uv_x;
            uvs[ItemIndex + top_right_v2].y = bottom_uv_y;
        }
    }

    /// <summary>
    /// Computes how many image lengths the quad spans on each tiled axis, adds the offsets, then
    /// writes the UVs for a plain image or a sheet cell.
    /// </summary>
    public void SetUVsMeshExtended(SpriteSeriesItem Item, int ItemIndex, float Width, float Height)
    {
        float RectangleWidth = 1, RectangleHeight = 1;

        // Example: TileType X, DrawWidth 96 and sprite Width 32 give RectangleWidth 3, while the
        // height ratio stays 1 so the y axis stretches rather than repeats.
        switch (Item.TileType)
        {
            case TileType.XY:
                if (Item.DrawWidth != Width)    RectangleWidth = Item.DrawWidth /(float)Width;
                if (Item.DrawHeight != Height)  RectangleHeight = Item.DrawHeight /(float)Height;
                break;

            case TileType.X:
                if (Item.DrawWidth != Width)    RectangleWidth = Item.DrawWidth /(float)Width;
                break;

            case TileType.Y:
                if (Item.DrawHeight != Height)  RectangleHeight = Item.DrawHeight /(float)Height;
                break;
        }

        // Very important - ensures images can offset just in positive direction, requiring less math
        // In theory this could get slow if someone sets UV to 1000000 from 1
        while (Item.UVX > Width) Item.UVX -= Width;
        while (Item.UVY > Height) Item.UVY -= Height;

        // Example: Width 64 and UVX 150 fold to 86 then 22; leftXOffset is (64 - 22) / 64, about
        // 0.656. UVX exactly 64 stays at 64 and gives offset 1.
        float leftXOffset = 0, topYOffset = 0;

        if (Item.UVX != 0)
        {
            if (Item.UVX == Width)      leftXOffset = 1;
            else                leftXOffset = (Width - Item.UVX) / (float)Width;
        }

        // The y offset is UVY / Height directly, so UVY 16 with Height 64 gives 0.25; UVY equal to
        // Height gives 1.
        if (Item.UVY != 0)
        {
            if (Item.UVY == Height)     topYOffset = 1;
            else                topYOffset = Item.UVY / (float)Height;
        }

        // Shifts the far edge by the same offset as the near edge, so the span keeps its length;
        // RectangleWidth 3 with offset 0.656 runs from 0.656 to 3.656.
        RectangleWidth += leftXOffset;
        RectangleHeight += topYOffset;

        // Clockwise order to quad, left to right to left to right; really just a convention
        int top_left = Item.FlipX ? 2 : 0,
                bottom_left = Item.FlipX ? 3 : 1,
                bottom_right = Item.FlipX ? 0 : 2,
                top_right = Item.FlipX ? 1 : 3;

        int top_left_v2 = Item.FlipY ? 2 : 0,
            bottom_left_v2 = Item.FlipY ? 3 : 1,
            bottom_right_v2 = Item.FlipY ? 0 : 2,
            top_right_v2 = Item.FlipY ? 1 : 3;

        // Normal textures/standalone images
        if (Item.Indexer == null)
        {
            uvs[ItemIndex + top_left].x = leftXOffset;
            uvs[ItemIndex + top_left_v2].y = RectangleHeight;

            uvs[ItemIndex + bottom_left].x = leftXOffset;
            uvs[ItemIndex + bottom_left_v2].y = topYOffset;

            uvs[ItemIndex + bottom_right].x = RectangleWidth;
            uvs[ItemIndex + bottom_right_v2].y = topYOffset;

            uvs[ItemIndex + top_right].x = RectangleWidth;
            uvs[ItemIndex + top_right_v2].y = RectangleHeight;
        }
        // Sprite sheets
        else
        {
            // For a sheet cell the span is scaled by the cell percentage, so the right and bottom
            // edges can reach into neighbouring cells when the ratio is above 1.
            float widthP = Item.Indexer.Draw_WidthPercentage,
                heightP = Item.Indexer.Draw_HeightPercentage,
                left_uv_x = Item.Indexer.Draw_IndexX * widthP,
                // Just non-percentage doubling
                right_uv_x = left_uv_x + (widthP * RectangleWidth),
                top_uv_y = Item.Indexer.Draw_IndexY * heightP,
                bottom_uv_y = top_uv_y + (heightP * RectangleHeight);

            uvs[ItemIndex + top_left].x = left_uv_x;
            uvs[ItemIndex + top_left_v2].y = bottom_uv_y;

            uvs[ItemIndex + bottom_left].x = left_uv_x;
            uvs[ItemIndex + bottom_left_v2].y = top_uv_y;

            uvs[ItemIndex + bottom_right].x = right_uv_x;
            uvs[ItemIndex + bottom_right_v2].y = top_uv_y;

            uvs[ItemIndex + top_right].x = right_uv_x;
            uvs[ItemIndex + top_right_v2].y = bottom_uv_y;
        }
    }

    /// <summary>
    /// Same corner layout as CalcSizePosMeshNoneOrBasic, but the quad is sized by DrawWidth and
    /// DrawHeight instead of the sprite size.
    /// </summary>
    public void CalcSizePosMeshExtended(SpriteSeriesItem Item, int ItemIndex, Matrix4x4 Matrix)
    {
        Vector3 tmpVector;

        float width = (float)Item.DrawWidth,
            height = (float)Item.DrawHeight;

        tmpVector = vertices[ItemIndex + 0];
        tmpVector.x = 0; tmpVector.y = height; tmpVector.z = 0f;
        vertices[ItemIndex + 0] = tmpVector;

        tmpVector = vertices[ItemIndex + 1];
        tmpVector.x = 0; tmpVector.y = 0; tmpVector.z = 0f;
        vertices[ItemIndex + 1] = tmpVector;

        tmpVector = vertices[ItemIndex + 2];
        tmpVector.x = width; tmpVector.y = 0; tmpVector.z = 0f;
        vertices[ItemIndex + 2] = tmpVector;

        tmpVector = vertices[ItemIndex + 3];
        tmpVector.x = width; tmpVector.y = height; tmpVector.z = 0f;
        vertices[ItemIndex + 3] = tmpVector;

        // Scale and flip corners, also might as well inline the matrix multiplications
        tmpVector = vertices[ItemIndex + 0];
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 0] = tmpVector;

        tmpVector = vertices[ItemIndex + 1];
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 1] = tmpVector;

        tmpVector = vertices[ItemIndex + 2];
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 2] = tmpVector;

        tmpVector = vertices[ItemIndex + 3];
        tmpVector = Matrix.MultiplyPoint3x4(tmpVector);
        vertices[ItemIndex + 3] = tmpVector;
    }

    #endregion Write Mesh
}

/// <summary>
/// Keeps track of Meshes of increasing sprite series item length, returns the next free mesh
/// </summary>
public class SpriteSeriesMeshList
{
    /// <summary>
    /// Upper bound on items per series; SpriteSeriesList also sizes its mesh-list array from it,
    /// one slot for each count from 0 to 1200.
    /// </summary>
    public const int MAX_SPRITES_PER_BATCH = 1200;

    #region Init-Based Constant Data

    private readonly int SpritesInMesh;

    #endregion Init-Based Constant Data

    #region Dynamic Data

    /// <summary>
    /// Index of the last mesh handed out in this draw loop; -1 means none yet, so the first request
    /// returns element 0.
    /// </summary>
    private int CurrentSpriteSeriesMeshIndex = -1;
    private List<SpriteSeriesMesh> snMeshes = new List<SpriteSeriesMesh>();

    #endregion Dynamic Data

    public SpriteSeriesMeshList(int SpriteCount)
    {
        SpritesInMesh = SpriteCount;
    }

    #region Grab New Mesh From Free List

    /// <summary>
    /// Returns meshes in creation order, reusing those built in earlier loops and allocating a new
    /// one only when this loop needs more meshes of this size than ever before.
    /// </summary>
    public SpriteSeriesMesh GetNextFreeSpriteSeriesMesh()
    {
        CurrentSpriteSeriesMeshIndex++;

        if (CurrentSpriteSeriesMeshIndex < snMeshes.Count)
        {
            return snMeshes[CurrentSpriteSeriesMeshIndex];
        }

        SpriteSeriesMesh newMesh = new SpriteSeriesMesh(SpritesInMesh);
        snMeshes.Add(newMesh);

        return newMesh;
    }

	/// <summary>
	/// Only rewinds the cursor; the meshes stay allocated for the next loop.
	/// </summary>
	public void Reset()
	{
        CurrentSpriteSeriesMeshIndex = -1;
	}

    #endregion Grab New Mesh From Free List
}

#region High Level Static Data + Management

/// <summary>
/// Keeps track of used and free SpriteSeries instance List until Reset(...) is called
/// </summary>
public class SpriteSeriesList
{
    #region Dynamic Data

    /// <summary>
    /// Cursor into snSeries for series handed out since the last Reset; -1 means none.
    /// </summary>
    private int CurrentSpriteSeriesIndex = -1;
    private List<SpriteSeries> snSeries = new List<SpriteSeries>();

    #endregion Dynamic Data

    #region Get Free Item For Image (May Create New SpriteSeries List)

    /// <summary>
    /// Returns a series with room for another item that fits the request, searching only series at
    /// indices below CurrentSpriteSeriesIndex, otherwise takes the next pooled series or creates
    /// one.
    /// </summary>
    public SpriteSeries GetSpriteSeriesForImage(bool DoSimpleMatchOnImageID, GameImage Image, FinalShaderType Shader, float HueShift)
    {
        SpriteSeries serie;

        // Simple mode matches on image id alone and ignores shader and hue, so the first non-full
        // series with that image is returned.
        if (DoSimpleMatchOnImageID)
        {
            for (int i = 0; i < snSeries.Count && i < CurrentSpriteSeriesIndex; i++)
            {
                serie = snSeries[i];
                if (serie.Image.id != Image.id)
                {
                    continue;
                }

                // Full series are passed over, so a run of 2500 items for one image is spread over
                // three series of 1200, 1200 and 100.
                if (serie.Items.Count < SpriteSeriesMeshList.MAX_SPRITES_PER_BATCH)
                {
                    return serie;
                }
            }
        }
        else
        {
            for (int i = 0; i < snSeries.Count && i < CurrentSpriteSeriesIndex; i++)
            {
                serie = snSeries[i];
                // Full series are skipped before the costlier GetIsMatch check.
                if (serie.Items.Count >= SpriteSeriesMeshList.MAX_SPRITES_PER_BATCH)
                {
                    continue;
                }

                if (serie.GetIsMatch(Image, Shader, HueShift))
                {
                    return serie;
                }
            }
        }

        // Advancing the cursor claims the next series; a pooled one is reinitialised rather than
        // recreated.
        CurrentSpriteSeriesIndex++;
        if (CurrentSpriteSeriesIndex < snSeries.Count)
        {
            // Found a Free Series, init shader + sprite
            serie = snSeries[CurrentSpriteSeriesIndex];
            serie.Init(Image, Shader, HueShift);

            return serie;
        }

        // No Free Series, create a single instance and add, use
        SpriteSeries actualNewSeries = new SpriteSeries(Image, Shader, HueShift);
        snSeries.Add(actualNewSeries);

        return actualNewSeries;
    }

    #endregion Get Free Item For Image (May Create New SpriteSeries List)

    #region Grab New Item and Mesh From Free List

    /// <summary>
    /// Static, so the item pool is shared by every SpriteSeriesList; any instance's Reset rewinds
    /// it.
    /// </summary>
    private static int CurrentSpriteSeriesItemIndex = -1;
    private static List<SpriteSeriesItem> snSeriesItems = new List<SpriteSeriesItem>();

    public static SpriteSeriesItem GetNextFreeSpriteSeriesItem()
    {
        CurrentSpriteSeriesItemIndex++;

        if (CurrentSpriteSeriesItemIndex < snSeriesItems.Count)
        {
            return snSeriesItems[CurrentSpriteSeriesItemIndex];
        }

        SpriteSeriesItem newItem = new SpriteSeriesItem();
        snSeriesItems.Add(newItem);

        return newItem;
    }

    /// <summary>
    /// Indexed directly by sprite count, so SpriteCount must be between 0 and
    /// MAX_SPRITES_PER_BATCH; each size keeps its own pool.
    /// </summary>
    private static SpriteSeriesMeshList[] snSeriesMeshLists = new SpriteSeriesMeshList[SpriteSeriesMeshList.MAX_SPRITES_PER_BATCH + 1];

    /// <summary>
    /// Returns the next free Mesh holding SpriteCount sprites from its SpriteSeriesMeshList,
    /// creating that list on first use
    /// </summary>
    /// <param name="SpriteCount"></param>
    public static SpriteSeriesMesh GetNextFreeSpriteSeriesMesh(int SpriteCount)
    {
        // A size's list is created the first time a series of that count renders and kept from
        // then on.
        if(snSeriesMeshLists[SpriteCount] == null)
            snSeriesMeshLists[SpriteCount] = new SpriteSeriesMeshList(SpriteCount);

        return snSeriesMeshLists[SpriteCount].GetNextFreeSpriteSeriesMesh();
    }

    #endregion Grab New Item and Mesh From Free List

    #region Reset

    /// <summary>
    /// Starts a new draw loop: rewinds the series, item and mesh cursors and clears every series,
    /// so all handed-out objects become free again.
    /// </summary>
    public void Reset()
    {
        CurrentSpriteSeriesIndex = -1;

        // Items are not cleared here; each one is overwritten by a setter when it is handed out
        // again.
        CurrentSpriteSeriesItemIndex = -1;
        for (int i = 0; i < snSeries.Count; i++)
        {
            snSeries[i].Reset();
        }

        // Every size slot is visited because any of them may have handed out meshes this loop;
        // empty slots are skipped.
        for(int i = 0; i < snSeriesMeshLists.Length; i++)
        {
            SpriteSeriesMeshList mesh = snSeriesMeshLists[i];
            if (mesh != null)
                mesh.Reset();
        }
    }

    #endregion Reset
}

#endregion High Level Static Data + Management
