/*
 * Contract for a loadable sprite image. It exposes its texture, a per-shader material, sprite
 * dimensions and scale, and operations to load, repair and unload the texture.
 */
using UnityEngine;
public interface IGameImage
{
    int ID { get; }
    /// <summary>
    /// Callers choose the material by FinalShaderType and by whether the draw is immediate.
    /// </summary>
    Material GetMaterial(FinalShaderType ShaderType, bool IsForImmediateDraw);
    Texture2D GetTexture();
    bool CheckIfNeedsToLoad();
    bool IsImmuneToOverallRotations { get; set; }
    bool IsTextureReady { get; }
    bool ShouldSkipSortingBasedOnShader { get; set; }
    bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
    int SpriteWidth { get; }
    int SpriteHalfWidth { get; }
    int SpriteHeight { get; }
    int SpriteHalfHeight { get; }
    string ImageDisplayName { get; }
    void TryToRepairMissingTexture();
    void UnloadTexture();
    TextureWrapMode WrapMode { get; }
    bool UseTextureScale { get; }
    float TextureScale { get; set; }

}
