using UnityEngine;

/// <summary>
/// Setup for vector-line drawing: the lines are drawn through the game's main camera, which is
/// re-read whenever the screen size changes.
/// </summary>
public static class Vector
{
    public static Camera VectorCamera = null;
    public static bool IsOrthographic = false;

    public static void SetCamera( bool Orthographic )
    {
        VectorCamera = Game.Instance.MainCameraCamera;
        IsOrthographic = Orthographic;
    }
}
