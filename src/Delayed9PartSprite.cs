using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled nine-part panel request: UnityRenderer.Draw9PartSprite fills it, and the delayed
/// renderer draws it right away with DrawMeshNow. The meshes come from a pool shared by all
/// requests that is rewound every frame, so a frame needs only as many meshes as it draws panels.
/// </summary>
public class Delayed9PartSprite
{
    /// <summary>
    /// The last pooled mesh handed out this frame; DelayedRenderer.ResetUsage sets it back to -1.
    /// </summary>
    public static int CurrentSprite9PartIndex = -1;
    private static readonly List<Mesh> Sprite9PartMeshes = new List<Mesh>();
    private static readonly int[] Sprite9PartTriangles = Sprite9PartMeshDefinition.GetTriangles();

    //do NOT set this, it is set by the draw layer when the delayed sprite is created
    public int DelayedIndex = 0;
    public Sprite9PartMeshDefinition Def = null;
    public int ZIndexInLayer = 0;

    private float X;
    private float Y;
    private int Width;
    private int Height;
    private Color DiffuseColor;

    private readonly Vector3[] vertices = new Vector3[16];
    private readonly Vector2[] uvs = new Vector2[16];
    private readonly Color[] colors = new Color[16];

    public Delayed9PartSprite( int DelayedIndex )
    {
        this.DelayedIndex = DelayedIndex;
    }

    /// <summary>
    /// X and Y are the lower-left corner in Unity's upward screen coordinates.
    /// </summary>
    public void Set9PartMeshToDisplay( Sprite9PartMeshDefinition Def, float X, float Y, int Width, int Height, Color DiffuseColor )
    {
        this.Def = Def;
        this.X = X;
        this.Y = Y;
        this.Width = Width;
        this.Height = Height;
        this.DiffuseColor = DiffuseColor;
    }

    private static Mesh GetNextSprite9PartMesh()
    {
        CurrentSprite9PartIndex++;
        if ( CurrentSprite9PartIndex < Sprite9PartMeshes.Count )
            return Sprite9PartMeshes[CurrentSprite9PartIndex];
        Mesh mesh = new Mesh();
        mesh.MarkDynamic();
        Sprite9PartMeshes.Add( mesh );
        return mesh;
    }

    /// <summary>
    /// Builds the nine parts at the requested size and draws them at the layer's depth plus this
    /// request's own place in the layer. Nothing is drawn while the image has no texture or no
    /// material, or when the size is empty.
    /// </summary>
    public void RenderUseDrawMeshNow( int OuterCurrentZIndex )
    {
        if ( Def == null || Def.Image == null )
            return;
        Texture2D texture = Def.Image.Texture;
        if ( texture == null || texture.width <= 0 || texture.height <= 0 )
            return;
        if ( Width <= 0 || Height <= 0 )
            return;
        Material mat = Def.Image.GetMaterial( FinalShaderType.Normal, true );
        if ( mat == null )
            return;

        Def.FillGeometry( Width, Height, texture.width, texture.height, vertices, uvs );
        for ( int i = 0; i < colors.Length; i++ )
            colors[i] = DiffuseColor;

        Mesh mesh = GetNextSprite9PartMesh();
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.triangles = Sprite9PartTriangles;
        mesh.RecalculateBounds();

        mat.SetPass( 0 );
        DelayedRenderer.LastDirect_MaterialSetCount++;
        Graphics.DrawMeshNow( mesh, new Vector3( X, Y, OuterCurrentZIndex + ZIndexInLayer ), Quaternion.identity );
    }
}
