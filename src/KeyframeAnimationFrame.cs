/// <summary>
/// Holds one frame's transform for KeyframeAnimation: opacity, rotation in degrees with its pivot,
/// X and Y scale with their pivot, an X and Y offset, mirror flags, and the three Does flags copied
/// from the whole animation. The constructor sets every value to identity (alpha and scales 1,
/// rotation and offsets 0, centred pivots), so unset properties change nothing. ToString prints the
/// frame number and only the values that differ from identity. Pivots are compared with TopLeft
/// instead, so centred pivots are always printed.
/// </summary>
public class KeyframeAnimationFrame
{
    #region values
    public int FrameIndex = 0;
    public FInt Alpha;
    public FInt RotationDegrees;
    public AnchorLocation RotateAnchor;
    public FInt ScaleX;
    public FInt ScaleY;
    public AnchorLocation ScaleAnchor;
    public FInt XOffset;
    public FInt YOffset;
    public bool FlipX = false;
    public bool FlipY = false;

    public bool DoesRotation = false;
    public bool DoesScaling = false;
    public bool DoesMovement = false;
    #endregion


    #region constructor
    public KeyframeAnimationFrame( int FrameIndex )
    {
        this.FrameIndex = FrameIndex;
        Alpha = Mat.One;
        RotationDegrees = Mat.Zero;
        RotateAnchor = AnchorLocation.Center;
        ScaleX = Mat.One;
        ScaleY = Mat.One;
        ScaleAnchor = AnchorLocation.Center;
        XOffset = Mat.Zero;
        YOffset = Mat.Zero;
    }
    #endregion

    #region to string
    public override string ToString()
    {
        return "FI:" + FrameIndex +
            (Alpha != Mat.One ? ", A:" + Alpha.ToDoubleNonSim() : "") +
            (RotationDegrees != Mat.Zero ? ", R:" + RotationDegrees.ToDoubleNonSim() : "") + (RotateAnchor != AnchorLocation.TopLeft ? ", RA:" + RotateAnchor : "") +
            (ScaleX != Mat.One ? ", SX:" + ScaleX.ToDoubleNonSim(): "") + (ScaleY != Mat.One ? ", SY:" + ScaleY.ToDoubleNonSim(): "") + (ScaleAnchor != AnchorLocation.TopLeft ? ", SA:" + ScaleAnchor: "") +
            (XOffset != Mat.Zero ? ", X:" + XOffset.ToDoubleNonSim() : "") +
            (YOffset != Mat.Zero ? ", Y:" + YOffset.ToDoubleNonSim() : "") +
            (FlipX ? ", FlipX" : "") + (FlipY ? ", FlipY" : "");
    }
    #endregion
}
