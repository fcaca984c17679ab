/*
 * Exposes one square cell of a sprite sheet GameImage through the same IGameImage interface,
 * forwarding loading, flags and material lookups to the wrapped image. CheckOffsets, run from
 * GetMaterial and TryToRepairMissingTexture, turns DrawIndex into the cell's column and row and
 * its size as a fraction of the texture once the texture is present.
 */
using UnityEngine;

public class GameImageIndexer : IGameImage {
    #region vars
    public GameImage Image;
    public int DrawSize = 0;
    public int DrawHalfSize = 0;
    public int DrawIndex = 0;
    /// <summary>
    /// -1 marks offsets not yet computed; CheckOffsets fills all four.
    /// </summary>
    public float Draw_IndexX = -1f;
    public float Draw_IndexY = -1f;
    public float Draw_WidthPercentage = -1f;
    public float Draw_HeightPercentage = -1f;
    private bool hasEverFailedToLoadIndex = false;
    #endregion vars
    
    #region pseudoConstructors
    public GameImageIndexer( GameImage Image, int DrawSize, int DrawIndex ) {
        this.Image = Image;
        this.DrawSize = DrawSize;
        this.DrawHalfSize = DrawSize / 2;
        this.DrawIndex = DrawIndex;
    }
    #endregion pseudoConstructors


    public bool CheckIfNeedsToLoad() {
        return Image.CheckIfNeedsToLoad();
    }

    public bool UseTextureScale {
        get {
            return Image.UseTextureScale;
        }
    }

    public float TextureScale {
        get {
            return Image.TextureScale;
        }
        set {
            Image.TextureScale = value;
        }
    }

    public bool IsImmuneToOverallRotations {
        get { return Image.isImmuneToOverallRotations; }
        set { Image.isImmuneToOverallRotations = value; }
    }
    public bool ShouldSkipSortingBasedOnShader {
        get { return Image.shouldSkipSortingBasedOnShader; }
        set { Image.shouldSkipSortingBasedOnShader = value; }
    }
    public bool ShouldInvertSortingBasedOnDrawOrder {
        get { return Image.shouldInvertSortingBasedOnDrawOrder; }
        set { Image.shouldInvertSortingBasedOnDrawOrder = value; }
    }

    public bool IsTextureReady {
        get {
            return Image.Texture != null;
        }
    }

    /// <summary>
    /// Cells are square, so width and height both report DrawSize; the half uses integer division,
    /// 33 giving 16.
    /// </summary>
    public int SpriteWidth { get { return DrawSize; } }
    public int SpriteHalfWidth { get { return DrawHalfSize; } }
    public int SpriteHeight { get { return DrawSize; } }
    public int SpriteHalfHeight { get { return DrawHalfSize; } }
    /// <summary>
    /// All indexers over one sheet report the sheet's id.
    /// </summary>
    public int ID { get { return Image.id; } }
    public string ImageDisplayName { get { return Image.TextureLookupName + " (Index " + this.DrawIndex + ")"; } }

    public Texture2D GetTexture() {
        return Image.Texture;
    }

    public TextureWrapMode WrapMode { get { return Image.wrapMode; } }

    public void TryToRepairMissingTexture() {
        Image.CheckIfNeedsToLoad();
        CheckOffsets();
    }

    /// <summary>
    /// Cells are numbered left to right from pixel row 0, with Index_Y starting at the highest row
    /// index and counting down. For a 256x128 sheet and DrawSize 64 there are 4 columns and 2 rows;
    /// index 5 gives X 1, Y 0, width fraction 0.25 and height fraction 0.5.
    /// </summary>
    public void CheckOffsets() {
        if (Image.IsCurrentlyLoading)
            return;
        if (Draw_WidthPercentage >= 0f)
            return;

        if (Image.Texture == null)
            return;

        Draw_WidthPercentage = (float)DrawSize / (float)Image.Texture.width;
        Draw_HeightPercentage = (float)DrawSize / (float)Image.Texture.height;

        int width = Image.Texture.width;
        int height = Image.Texture.height;
        int IndexWalker = 0;

        int Index_Y = (Image.Texture.height / DrawSize) - 1;

        int Index_X = 0;
        for (int y = 0; y + DrawSize <= height; y += DrawSize) {
            Index_X = 0;
            for (int x = 0; x + DrawSize <= width; x += DrawSize) {
                if (IndexWalker == DrawIndex) {
                    Draw_IndexX = Index_X;
                    Draw_IndexY = Index_Y;
                    return;
                }
                IndexWalker++;
                Index_X++;
            }
            Index_Y--;
        }
        // An index past the last cell triggers one synchronous reload per image, a flag shared by
        // all its indexers, then a single retry; after that the cell falls back to 0,0 and is
        // logged once per indexer unless the image failed to load.
        if (!Image.HasEverFailedToReloadFailedImagePriorToFailedIndex) {
            Image.HasEverFailedToReloadFailedImagePriorToFailedIndex = true;
            Image.UnloadTexture();
            Image.ForceImmediateLoadNotAsync();
            Draw_WidthPercentage = -1f;
            Draw_HeightPercentage = -1f;
            CheckOffsets();
        } else {
            Draw_IndexX = 0f;
            Draw_IndexY = 0f;
            if (!Image.FailedToLoad && !hasEverFailedToLoadIndex) {
                hasEverFailedToLoadIndex = true;
                ZenmevelDebugging.ZenmevelDebugLog("Failed to find index! " + Image.Filename + ", I: " + this.DrawIndex + ", W:" + Image.Texture.width + ", H: " + Image.Texture.height + ", S:" + this.DrawSize, Verbosity.Displayed);
            }
        }
    }

    public Material GetMaterial(FinalShaderType ShaderType, bool IsForImmediateDraw) {
        // No material while the sheet is loading; otherwise offsets are computed before the
        // material is fetched.
        if (Image.IsCurrentlyLoading)
            return null;
        CheckOffsets();
        return Image.GetMaterial(ShaderType, IsForImmediateDraw);
    }

    public void UnloadTexture() {
        Image.UnloadTexture();
    }
}
