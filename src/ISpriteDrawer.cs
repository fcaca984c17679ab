/*
 * Contract for setting up a sprite draw at three levels of detail. Every method takes the image
 * and its ID, a shader mode, position, rotation, scale, tint and hue shift.
 */
using UnityEngine;
public interface ISpriteDrawer
{
    void SetUVUseTypeNone(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position,
       Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, float HueShift);
    /// <summary>
    /// Basic adds horizontal and vertical flips and an IZenmevelSkews.
    /// </summary>
    void SetUVUseTypeBasic(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position,
        Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews,
        float HueShift);
    /// <summary>
    /// Extended also takes an explicit draw size, UV offsets and a TileType.
    /// </summary>
    void SetUVUseTypeExtended(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position,
       Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews,
       float DrawWidth, float DrawHeight, float UVX, float UVY, float HueShift, TileType TileType);
}
