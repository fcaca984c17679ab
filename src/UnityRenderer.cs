/*
 * Queues sprites, lines, nine-part panels and bitmap-font text for a later render pass. Each draw
 * call takes top-down coordinates and may subtract the viewport origin and apply render scale. It
 * flips Y against a cached height, adjusts the tint, culls, rotates around an anchor, and hands
 * the result to a per-layer drawer from DelayedRenderer or DelayedSpriteText. Most overloads only
 * fill in defaults and forward to one full overload per family. Instance fields are shared state
 * read by every call; NextXScale, NextYScale and DrawNextNoMatterWhat are one-shot values used up
 * by a later DrawImage call. Reset copies the game's height into ActualHeight, which the Y flips
 * in the image and line paths depend on.
 */
using System;
using UnityEngine;

public class UnityRenderer
{
    /// <summary>
    /// Each line type has its own shared image: Normal uses imgLine, Basic uses imgBasicLine and
    /// Dotted uses imgDottedLine. While the image for a type is still null, the line methods return
    /// false for it.
    /// </summary>
    public static GameImage imgLine = null;
    public static GameImage imgLineDashed = null;
    public static GameImage imgBasicLine = null;
    public static GameImage imgDottedLine = null;

    /// <summary>
    /// ApplyDiffuseOffsets subtracts this colour from non-exempt tints when UseDiffuseOffset is
    /// true. It passes 1 - DiffuseOffsetResistance as the weight, so a resistance of 0.25 passes
    /// 0.75.
    /// </summary>
    public Color DiffuseOffsets = Color.black;
    public bool UseDiffuseOffset = false;
    /// <summary>
    /// When false, the image, line and nine-part methods return before queueing anything.
    /// DrawSpriteText does not check it, so text still draws.
    /// </summary>
    public bool ActuallyDrawImages = true;
    public bool UseMiddlingLightingModel = false;
    public float DiffuseOffsetResistance = 0;
    /// <summary>
    /// Cached screen height used to turn top-down Y into the bottom-up Y the drawers receive;
    /// Draw9PartSprite reads Game.Instance.ActualHeight instead. It stays 0 until Reset runs, and
    /// then a flipped Y is just -Y.
    /// </summary>
    public int ActualHeight = 0;
    /// <summary>
    /// Being readonly, it is set only by the constructor: 0.5 on the Windows player, web player and
    /// editor, 0 elsewhere. It is added to every final x and y after culling.
    /// </summary>
    public readonly float platformPixelOffset = 0; //to fix subpixel rendering issues on some platforms

    /// <summary>
    /// Master switch read by GetUseDiffuseAlternative; DiffuseAlternative has no effect while this
    /// is false.
    /// </summary>
    public bool BaseUseDiffuseAlternative = false;

    /// <summary>
    /// Text methods multiply the text alpha by this only when it is below 1, so values of 1 or more
    /// leave text alpha unchanged.
    /// </summary>
    public float TextAlpha = 1;

    /// <summary>
    /// Multiplied channel by channel into the tint of anything drawn on a layer that
    /// GetUseDiffuseAlternative accepts.
    /// </summary>
    public Color DiffuseAlternative = Color.white;
    /// <summary>
    /// When true, DrawImage and DrawImageScaled still scale positions by RenderScale, but the
    /// sprite's transform scale uses the caller's own scale. DrawImage then also ignores NextXScale
    /// and NextYScale in that scale.
    /// </summary>
    public bool SkipRenderScaleForActualScale = false;
    /// <summary>
    /// Scales positions and sizes by RenderScale. DrawImage, the text methods and Draw9PartSprite
    /// can soften the factor with UseRenderScaleMultiplier; DrawImageScaled and the line methods
    /// use RenderScale as is.
    /// </summary>
    public bool UseRenderScale = false;
    public float RenderScale = 1f;
    /// <summary>
    /// When set, the scale is pulled toward 1 as 1 - (1 - RenderScale) * RenderScaleMMultiplier.
    /// For example RenderScale 0.5 with a multiplier of 0.5 gives 0.75, and a multiplier of 0 gives
    /// 1.
    /// </summary>
    public bool UseRenderScaleMultiplier = false;
    public float RenderScaleMMultiplier = 1f;
    /// <summary>
    /// One-shot extra scale factors for the next DrawImage call; a negative value means unset.
    /// Early returns run before these are read: a null or loading image, disabled drawing,
    /// DontDrawAtAll and near-zero alpha. After any of these the factor stays pending for the
    /// following call.
    /// </summary>
    public float NextXScale = -1f;
    public float NextYScale = -1f;
    /// <summary>
    /// Hue shift passed to every queued sprite. Nothing here resets it, so it applies to all draws
    /// until changed.
    /// </summary>
    public float NextHueShift = 0f;
    /// <summary>
    /// One-shot flag that makes DrawImage skip its offscreen culling. It is cleared by the first
    /// DrawImage call that gets past the early returns.
    /// </summary>
    public bool DrawNextNoMatterWhat = false;
    /// <summary>
    /// Turns off DrawLineAngled's rejection of lines thinner than 0.2 or shorter than 5 units.
    /// </summary>
    public bool DoNotCareAboutFullThickness = false;

    public UnityRenderer()
    {
        // Sets the half-pixel offset for Windows targets; other platforms keep 0.
        switch(Configuration.GetApplicationPlatform())
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                platformPixelOffset = 0.5f;
                break;
        }
    }
    
    /// <summary>
    /// Refreshes the cached height used for every Y flip and clears UseMiddlingLightingModel.
    /// </summary>
    public void Reset()
    {
        ActualHeight = Game.Instance.ActualHeight;
        UseMiddlingLightingModel = false;
    }

    #region rendering support

    /// <summary>
    /// The alternative tint applies only when enabled and only to layers drawn before
    /// GUI_MenuBackgroundCenterUnsorted.
    /// </summary>
    public bool GetUseDiffuseAlternative( DrawLayer Layer )
    {
        if ( !BaseUseDiffuseAlternative )
            return false;
        if ( Layer >= DrawLayer.GUI_MenuBackgroundCenterUnsorted )
            return false;
        return true;
    }

    
    /// <summary>
    /// Every DrawImage overload forwards to the full one that takes XScale, YScale and TileType.
    /// This one uses a white tint, no rotation, scale 1, no flips, zero UV values, UVUseType.None,
    /// a Center anchor and no skews.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, Color.white, ShaderType.Normal, 0 , 0, 1, 1, false, false, 0, 0, 0, 0, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, Layer);
    }

    public bool DrawImage(IGameImage Img, int X, int Y, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, Color.white, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, false, false, 0, 0, 0, 0, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, Layer);
    }

    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, false, false, 0, 0, 0, 0, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY,  Layer);
    }

    /// <summary>
    /// Uses no rotation and DrawFrom.UpperLeftScreen, so X and Y are the sprite's top-left corner
    /// in screen pixels.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, DrawLayer DrawLayer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
    }
    
    
    /// <summary>
    /// The overloads that take flips default to UVUseType.Basic, because only the Basic and
    /// Extended drawer calls receive FlipX, FlipY and skews; the None path drops them.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom,  DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, 0, 0, 0, 0, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, Layer);
    }

    
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, IZenmevelSkews BasicSkews, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, 0, 0, 0, 0, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, BasicSkews, TileType.XY, Layer);
    }

    
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor,  DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, 0, 0, 0, 0, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, Layer);
    }

    
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset,  DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, 0, 0, 0, 0, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, RotationOffset, null, TileType.XY, Layer);
    }

    
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews,  DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, 0, 0, 0, 0, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, RotationOffset, BasicSkews, TileType.XY, Layer);
    }


    /// <summary>
    /// These overloads keep the caller's UVUseType. DrawWidth and DrawHeight only matter for the
    /// Extended types, and UVX and UVY are forwarded only for them.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, Layer);
    }
    

    
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor,  DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, Anchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, Layer);
    }

    
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
    {
        return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1, 1, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, Anchor, RotationOffset, BasicSkews, TileType.XY, Layer);
    }

    
    /// <summary>
    /// Returns false when nothing is queued: missing or loading image, drawing disabled, alpha at
    /// or below 0.01, a sprite under 2 pixels tall after scaling, or offscreen at near-zero
    /// rotation. Returns true when a sprite is queued or when the shader resolves to DontDrawAtAll,
    /// so a deliberately hidden sprite counts as a success.
    /// </summary>
    public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float XScale, float YScale, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, TileType TileType, DrawLayer Layer)
    {
        if (Debug_DrawImage)
            ZenmevelDebugging.ZenmevelDebugLog("DrawImage:color:1:" + DiffuseColor, Verbosity.Silent);

        if (Img == null)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:a", Verbosity.Silent);

            return false;
        }
        // A true result means the image cannot be drawn yet, so this call draws nothing and
        // reports false.
        if (Img.CheckIfNeedsToLoad())
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:b", Verbosity.Silent);

            return false;
        }
        if (!ActuallyDrawImages)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:c", Verbosity.Silent);

            return false;
        }

        // The alternative tint is applied before the diffuse offsets, so the offset subtraction
        // works on the already-tinted colour.
        if (this.GetUseDiffuseAlternative(Layer))
            DiffuseColor *= this.DiffuseAlternative;
        
        if (Debug_DrawImage)
            ZenmevelDebugging.ZenmevelDebugLog("DrawImage:color:2:" + DiffuseColor, Verbosity.Silent);

        FinalShaderType finalShaderType = GameImage.GetFinalShaderType(ShaderType);
        // This returns before the one-shot scale fields are read or cleared, so they carry over to
        // the next call.
        if (finalShaderType == FinalShaderType.DontDrawAtAll)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:1g", Verbosity.Silent);

            return true;
        }

        // Game-unit modes subtract the viewport origin to become screen-relative. For example X
        // 500 with ViewportX 200 becomes 300; screen modes are left as given.
        switch (DrawFrom)
        {
            case DrawFrom.UpperLeftGameUnits:
            case DrawFrom.CenterGameUnits:
            case DrawFrom.BottomCenterGameUnits:
                X -= Game.Instance.ViewportX;
                Y -= Game.Instance.ViewportY;
                break;
        }
     
        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);

        if (Debug_DrawImage)
            ZenmevelDebugging.ZenmevelDebugLog("DrawImage:color:3:" + DiffuseColor, Verbosity.Silent);

        // Checked after the offsets, so a strong DiffuseOffsets alpha can make an otherwise
        // visible sprite get skipped here.
        if (DiffuseColor.a <= 0.01f)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:1e", Verbosity.Silent);

            return false;
        }

        // A single wrap into range, for example 370 becomes 10 and -30 becomes 330.
        if (RotationDegrees > 360f)
            RotationDegrees -= 360f;
        if (RotationDegrees < 0f)
            RotationDegrees += 360f;

        Vector3 Scale;
        float XScale2 = XScale;
        float YScale2 = YScale;
        // With render scale on, XScale and YScale are replaced by RenderScale rather than
        // multiplied, and the position is scaled too. With RenderScale 0.5, a multiplier of 0.5
        // and X 400, the factor is 0.75 and X becomes 300.
        if (this.UseRenderScale)
        {
            XScale2 = this.RenderScale;
            YScale2 = this.RenderScale;
            if (this.UseRenderScaleMultiplier)
            {
                XScale2 = 1 - (1 - XScale2) * this.RenderScaleMMultiplier;
                YScale2 = 1 - (1 - YScale2) * this.RenderScaleMMultiplier;
            }
            X = Mathf.RoundToInt(X * XScale2);
            Y = Mathf.RoundToInt(Y * YScale2);
        }
        // When render scale or a one-shot scale is active, the half sizes used for anchoring and
        // culling are scaled as well. Otherwise they stay at the sprite's own size whatever XScale
        // and YScale say.
        bool ApplyRenderScalingTwice = this.UseRenderScale;
        // A one-shot factor multiplies the current scale, then is reset to -1 so it affects this
        // draw only.
        if (NextXScale >= 0)
        {
            ApplyRenderScalingTwice = true;
            XScale2 = XScale2 * NextXScale;
            NextXScale = -1;
        }
        if (NextYScale >= 0)
        {
            ApplyRenderScalingTwice = true;
            YScale2 = YScale2 * NextYScale;
            NextYScale = -1;
        }

        // The transform scale sent to the drawer. With SkipRenderScaleForActualScale set it is the
        // caller's raw XScale and YScale, without render scale or one-shot factors.
        if (SkipRenderScaleForActualScale)
            Scale = new Vector3(XScale, YScale, 1);
        else
            Scale = new Vector3(XScale2, YScale2, 1);

        float relHalfHeight = Img.SpriteHalfHeight;
        float relHalfWidth = Img.SpriteHalfWidth;

        if (ApplyRenderScalingTwice && !SkipRenderScaleForActualScale)
        {
            relHalfWidth *= XScale2;
            relHalfHeight *= YScale2;
        }
        // Checked before the ExtendedTiled override below, so the sprite's own height, not
        // DrawHeight, decides this rejection.
        if (relHalfHeight < 1f)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:f", Verbosity.Silent);

            return false;
        }

        // Tiled drawing sizes the quad from the requested area instead of the sprite. A DrawWidth
        // of 300 gives a half width of 150 before any scaling.
        if (UVUseType == UVUseType.ExtendedTiled)
        {
            relHalfHeight = DrawHeight / 2f;
            if (ApplyRenderScalingTwice)
                relHalfHeight *= YScale2;

            relHalfWidth = DrawWidth / 2f;
            if (ApplyRenderScalingTwice)
                relHalfWidth *= YScale2;
        }
        // Runs before SkewBoundingValues widens the cull box and before the skews object is handed
        // to the drawer.
        if (BasicSkews != null)
            BasicSkews.CalculateSkews();

        Vector3 Pos;
        // Pos is the sprite's lower-left corner in bottom-up coordinates. With ActualHeight 1080,
        // X 300, Y 200 and half sizes 32x16: Center modes give (268, 864); BottomCenter treats Y
        // as the bottom edge, giving (268, 880); the default treats X,Y as the top-left corner,
        // giving (300, 848).
        switch (DrawFrom)
        {
            case DrawFrom.CenterScreen:
            case DrawFrom.CenterGameUnits:
                Pos = new Vector3(X - relHalfWidth, (ActualHeight - Y) - relHalfHeight, 0);
                break;
            case DrawFrom.BottomCenterGameUnits:
            case DrawFrom.BottomCenterScreen:
                Pos = new Vector3(X - relHalfWidth, (ActualHeight - Y), 0);
                break;
            default:
                Pos = new Vector3(X, (ActualHeight - Y) - (relHalfHeight + relHalfHeight), 0);
                break;
        }


        if (!this.DrawNextNoMatterWhat)
        {
            // After the wrap above, this covers rotations within 5 degrees of 0 or 360; sprites
            // rotated further are never culled.
            if ((RotationDegrees >= (360f - 5f)) || (RotationDegrees <= (0f + 5f)) && RotationDegrees >= (0 - 5f))
            {
                //not bothering to do precise measurements at low rotations
                float X1 = Pos.x; //dubious, since usually these are centered
                float Y1 = Pos.y; //dubious, since usually these are centered
                float X2 = X1 + relHalfWidth + relHalfWidth;
                float Y2 = Y1 + relHalfHeight + relHalfHeight;
                if (BasicSkews != null)
                    BasicSkews.SkewBoundingValues(ref X1, ref Y1, ref X2, ref Y2);

                // The box is compared with the game's actual width and height. With
                // Debug_DisableCulling set, an offscreen sprite is only logged and still drawn.
                if (X2 < 0 || Y2 < 0 || X1 > Game.Instance.ActualWidth || Y1 > Game.Instance.ActualHeight)
                {
                    if (Debug_DrawImage)
                        ZenmevelDebugging.ZenmevelDebugLog("DrawImage:g:" + X1 + "," + Y1 + "|" + X2 + "," + Y2 + "|   " + X + "," + Y, Verbosity.Silent);

                    if (!Debug_DisableCulling)
                        return false;
                }
            }
        }
        this.DrawNextNoMatterWhat = false;

        // Added after culling, so the cull box uses the unshifted position.
        Pos.x += platformPixelOffset;
        Pos.y += platformPixelOffset;


        DrawLayerData ListToUse = DelayedRenderer.GetDrawLayer(Layer);

        Quaternion Rotation = Quaternion.identity;
        // Only positive angles rotate; 0 keeps the identity rotation and Pos unchanged.
        // RotateAround moves the lower-left corner Pos around the pivot so the sprite turns about
        // that point.
        if (RotationDegrees > 0f)
        {
            //we reverse it here because the direction is backwards; also, because no one likes a sprite
            //that pinwheels counter clockwise when commanded to spin clockwise...
            RotationDegrees = -RotationDegrees;
            // Pivots: Down is the bottom-edge middle and Up the top-edge middle, both shifted by
            // RotationOffset. CenterLeft is the right-edge middle, CenterRight the left-edge
            // middle, and Center and others the sprite centre. RotationOffset is only used for
            // Down and Up.
            switch (Anchor)
            {
                case AnchorLocation.Down:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth + RotationOffset.X, Pos.y + RotationOffset.Y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.Up:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth + RotationOffset.X, Pos.y + (relHalfHeight + relHalfHeight) + RotationOffset.Y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.CenterLeft:
                    Rotation = this.RotateAround(new Vector3(Pos.x + (relHalfWidth + relHalfWidth), Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.CenterRight:
                    Rotation = this.RotateAround(new Vector3(Pos.x, Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.Center:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth, Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                default:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth, Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
            }
        }

        if ( ZRotationDegrees > 0f )
        {
            //we reverse it here because the direction is backwards; also, because no one likes a sprite
            //that pinwheels counter clockwise when commanded to spin clockwise...
            ZRotationDegrees = -ZRotationDegrees;
            // The tilt turns about the X axis with Pos itself as the pivot, so Pos does not move.
            // It is combined with any in-plane rotation through quaternion multiplication.
            if ( Rotation != Quaternion.identity )
                Rotation *= RotateAround(new Vector3(Pos.x + 0, Pos.y + 0, Pos.z), ref Pos, new Vector3(1, 0, 0), ref ZRotationDegrees);
            else
                Rotation = RotateAround(new Vector3(Pos.x + 0, Pos.y + 0, Pos.z), ref Pos, new Vector3(1, 0, 0), ref ZRotationDegrees);
        }

        ISpriteDrawer ToUse = ListToUse;
        // A BySeries layer acts as the drawer itself; other layers hand out a pooled delayed
        // renderer for each sprite.
        if ( !ListToUse.BySeries )
            ToUse = ListToUse.GetNextFreeDelayedRenderer();


        // ExtendedStretched uses the same drawer call as ExtendedTiled but forces TileType.None,
        // so the region is stretched rather than repeated.
        switch (UVUseType)
        {
            case UVUseType.None:
                ToUse.SetUVUseTypeNone(Img.ID, Img, finalShaderType, Pos, Rotation, Scale, DiffuseColor, NextHueShift);
                break;
            case UVUseType.Basic:
                ToUse.SetUVUseTypeBasic(Img.ID, Img, finalShaderType, Pos, Rotation, Scale, DiffuseColor, FlipX, FlipY, BasicSkews, NextHueShift);
                break;
            case UVUseType.ExtendedTiled:
                ToUse.SetUVUseTypeExtended(Img.ID, Img, finalShaderType, Pos, Rotation, Scale, DiffuseColor, FlipX, FlipY, BasicSkews, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType);
                break;
            case UVUseType.ExtendedStretched:
                ToUse.SetUVUseTypeExtended(Img.ID, Img, finalShaderType, Pos, Rotation, Scale, DiffuseColor, FlipX, FlipY, BasicSkews, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType.None);
                break;
        }

        if (Debug_DrawImage)
        {
            ZenmevelDebugging.ZenmevelDebugLog("DrawImage:h::" + DiffuseColor, Verbosity.Silent);
            ZenmevelDebugging.ZenmevelDebugLog("DrawImage:h2:" + Pos + ":" + Rotation + ":" + Scale, Verbosity.Silent);
        }
        // Overwrites the game's debug text on every draw, so it ends up showing the last sprite
        // queued this pass.
        if (Debug_DrawImage_DebugTextOnly)
        {
            Game.Instance.DebugText = (Pos + ":" + Rotation + ":" + Scale);
        }

        return true;
    }

    /// <summary>
    /// The listed shader types are exempt and keep their colour; every other shader gets
    /// DiffuseOffsets subtracted when UseDiffuseOffset is on.
    /// </summary>
    public Color ApplyDiffuseOffsets(Color Diffuse, ShaderType Shader)
    {
        switch (Shader)
        {
            case ShaderType.InverseAdditive:
            case ShaderType.InverseAdditiveWithAlpha:
            case ShaderType.AdditiveAffectsLighting:
            case ShaderType.NormalAffectsLighting:
            case ShaderType.NormalImmuneToDiffuseOffsets:
                return Diffuse;
            default:
                if (UseDiffuseOffset)
                {
                    return ColorMath.SubtractColors(Diffuse, DiffuseOffsets, 1.0f - DiffuseOffsetResistance);
                }

                return Diffuse;
        }
    }

    /// <summary>
    /// Rotates position around point by angle degrees about axis, writes the moved position back
    /// through the ref, and returns the rotation for the drawer. With point (10,10), position
    /// (0,10) and angle -90 about Z, direction (-10,0) becomes (0,10), so position ends at (10,20).
    /// The angle is passed by ref but not changed.
    /// </summary>
    public Quaternion RotateAround(Vector3 point, ref Vector3 position, Vector3 axis, ref float angle)
    {
        Quaternion rotation = Quaternion.AngleAxis(angle, axis);
        Vector3 direction = position - point;
        direction = rotation * direction;
        position = point + direction;

        return rotation;
    }

    /// <summary>
    /// These overloads apply a single uniform Scale to both axes.
    /// </summary>
    public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, DrawFrom DrawFrom, DrawLayer Layer)
    {
        return DrawImageScaled(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, Scale, false, false, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, Layer);
    }

    
    public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation RotationAnchor,  DrawLayer Layer)
    {
        return DrawImageScaled(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, Scale, FlipX, FlipY, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, RotationAnchor, ZenmevelPoint.ZeroZeroPoint, null, Layer);
    }
         
    public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom,  AnchorLocation RotationAnchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
    {
        // A scale of exactly 1 goes through DrawImage, where the render-scale multiplier, one-shot
        // scales and rotation-dependent culling apply. A scale of 0 or less draws nothing and
        // returns false.
        if (Scale == 1f)
            return DrawImage(Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0, 0, 0, 0, SkipEffectivePositioning, UVUseType, DrawFrom, RotationAnchor, RotationOffset, BasicSkews, Layer);
        else if (Scale <= 0f)
            return false;

        if (Img == null)
            return false;
        if (Img.CheckIfNeedsToLoad())
            return false;
        if (!ActuallyDrawImages)
            return false;

        if (this.GetUseDiffuseAlternative(Layer))
            DiffuseColor *= this.DiffuseAlternative;
        
        // Unlike DrawImage, DontDrawAtAll is checked only after culling and rotation, so a hidden
        // sprite that is offscreen returns false here.
        FinalShaderType finalShaderType = GameImage.GetFinalShaderType(ShaderType);

        switch (DrawFrom)
        {
            case DrawFrom.UpperLeftGameUnits:
            case DrawFrom.CenterGameUnits:
            case DrawFrom.BottomCenterGameUnits:
                X -= Game.Instance.ViewportX;
                Y -= Game.Instance.ViewportY;
                break;
        }
        
        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);

        if (DiffuseColor.a <= 0.01f)
            return false;

        if (RotationDegrees > 360f)
            RotationDegrees -= 360f;
        if (RotationDegrees < 0)
            RotationDegrees += 360f;

        // A 64x32 sprite (half 32x16) at Scale 2 gets half sizes 64x32. With render scale 0.5 they
        // become 32x16 and the transform scale becomes 1. The render-scale multiplier is not
        // applied on this path.
        float relHalfWidth = Img.SpriteHalfWidth * Scale;
        float relHalfHeight = Img.SpriteHalfHeight * Scale;
        Vector3 Scale3;
        if (UseRenderScale)
        {
            if (!SkipRenderScaleForActualScale)
            {
                relHalfWidth *= RenderScale;
                relHalfHeight *= RenderScale;
            }
            X = Mathf.RoundToInt(X * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
            if (SkipRenderScaleForActualScale)
                Scale3 = new Vector3(Scale, Scale, 1f);
            else
                Scale3 = new Vector3(RenderScale * Scale, RenderScale * Scale, 1f);
        }
        else
        {
            Scale3 = new Vector3(Scale, Scale, 1f);
        }
        if (BasicSkews != null)
            BasicSkews.CalculateSkews();
        Vector3 Pos;
        switch (DrawFrom)
        {
            case DrawFrom.CenterScreen:
            case DrawFrom.CenterGameUnits:
                Pos = new Vector3(X - relHalfWidth, (ActualHeight - Y) - relHalfHeight, 0);
                break;
            case DrawFrom.BottomCenterGameUnits:
            case DrawFrom.BottomCenterScreen:
                Pos = new Vector3(X - relHalfWidth, (ActualHeight - Y), 0);
                break;
            default:
                Pos = new Vector3(X, (ActualHeight - Y) - (relHalfHeight + relHalfHeight), 0);
                break;
        }

        // This path always culls, whatever the rotation, and ignores DrawNextNoMatterWhat.
        float X1 = Pos.x; //dubious, since usually these are centered
        float Y1 = Pos.y; //dubious, since usually these are centered
        float X2 = X1 + relHalfWidth + relHalfWidth;
        float Y2 = Y1 + relHalfHeight + relHalfHeight;
        if ( BasicSkews != null )
            BasicSkews.SkewBoundingValues(ref X1, ref Y1, ref X2, ref Y2);

        if (X2 < 0 || Y2 < 0 || X1 > Game.Instance.ActualWidth || Y1 > Game.Instance.ActualHeight)
        {
            if (Debug_DrawImage)
                ZenmevelDebugging.ZenmevelDebugLog("DrawImage:g:" + X1 + "," + Y1 + "|" + X2 + "," + Y2 + "|   " + X + "," + Y, Verbosity.Silent);

            if (!Debug_DisableCulling)
                return false;
        }

        Pos.x += platformPixelOffset;
        Pos.y += platformPixelOffset;

        Quaternion Rotation = Quaternion.identity;
        if (RotationDegrees > 0f)
        {
            //we reverse it here because the direction is backwards; also, because no one likes a sprite
            //that pinwheels counter clockwise when commanded to spin clockwise...
            RotationDegrees = -RotationDegrees;
            switch (RotationAnchor)
            {
                case AnchorLocation.Down:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth + RotationOffset.X, Pos.y + RotationOffset.Y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.Up:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth + RotationOffset.X, Pos.y + (relHalfHeight + relHalfHeight) + RotationOffset.Y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.CenterLeft:
                    Rotation = this.RotateAround(new Vector3(Pos.x + (relHalfWidth + relHalfWidth), Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.CenterRight:
                    Rotation = this.RotateAround(new Vector3(Pos.x, Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                case AnchorLocation.Center:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth, Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
                default:
                    Rotation = this.RotateAround(new Vector3(Pos.x + relHalfWidth, Pos.y + relHalfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref RotationDegrees);
                    break;
            }
        }

        if (ZRotationDegrees > 0f)
        {
            //we reverse it here because the direction is backwards; also, because no one likes a sprite
            //that pinwheels counter clockwise when commanded to spin clockwise...
            ZRotationDegrees = -ZRotationDegrees;
            if ( Rotation != Quaternion.identity )
                Rotation *= RotateAround(new Vector3(Pos.x + 0, Pos.y + 0, Pos.z), ref Pos, new Vector3(1, 0, 0), ref ZRotationDegrees);
            else
                Rotation = RotateAround(new Vector3(Pos.x + 0, Pos.y + 0, Pos.z), ref Pos, new Vector3(1, 0, 0), ref ZRotationDegrees);
        }

        if (finalShaderType == FinalShaderType.DontDrawAtAll)
            return true;

        DrawLayerData ListToUse = DelayedRenderer.GetDrawLayer(Layer);
        ISpriteDrawer ToUse = ListToUse;
        if ( !ListToUse.BySeries )
            ToUse = ListToUse.GetNextFreeDelayedRenderer();

        // Only None and Basic queue a sprite; with an Extended type nothing is queued but the
        // method still returns true.
        switch (UVUseType)
        {
            case UVUseType.None:
                ToUse.SetUVUseTypeNone(Img.ID, Img, finalShaderType, Pos, Rotation, Scale3, DiffuseColor, NextHueShift);
                break;
            case UVUseType.Basic:
                ToUse.SetUVUseTypeBasic(Img.ID, Img, finalShaderType, Pos, Rotation, Scale3, DiffuseColor, FlipX, FlipY, BasicSkews, NextHueShift);
                break;
        }

        return true;
    }

    #endregion

    #region colors

    /// <summary>
    /// Maps a font type to a style held by MainCameraLogic.Instance; any type not listed gives
    /// null.
    /// </summary>
    public static GUIStyle GetGUIStyle(FontType Type)
    {
        GUIStyle Style = null;
        switch (Type)
        {
            case FontType.LightNormal:
                Style = MainCameraLogic.Instance.StyleLightNormal;
                break;
            case FontType.LightNormalNowrap:
                Style = MainCameraLogic.Instance.StyleLightNormalNowrap;
                break;
            case FontType.LightSmall:
                Style = MainCameraLogic.Instance.StyleLightSmall;
                break;
            case FontType.BlackSemiSmall:
                Style = MainCameraLogic.Instance.StyleBlackSemiSmall;
                break;
            case FontType.BlackSemiTiny:
                Style = MainCameraLogic.Instance.StyleBlackSemiTiny;
                break;
            case FontType.ChatText:
                Style = MainCameraLogic.Instance.StyleChatText;
                break;
            case FontType.BlackSmall:
                Style = MainCameraLogic.Instance.StyleBlackSmall;
                break;
            case FontType.BlackTiny:
                Style = MainCameraLogic.Instance.StyleBlackTiny;
                break;
        }

        return Style;
    }

    /// <summary>
    /// A null string is measured as empty and a missing font gives a zero size. ScaleMult turns the
    /// font's native pixel size into the requested size, for example 24 / 16 = 1.5. Both results
    /// are rounded up to whole pixels.
    /// </summary>
    public ZenmevelSize MeasureSpriteText(string Text, BitmapFontType Type, float CharacterSize)
    {
        if ( Text == null )
            Text = "";

        SpriteFont Font = SpriteFont.GetFont(Type);
        if ( Font == null )
            return ZenmevelSize.ZeroZeroInstance;

        float ScaleMult = CharacterSize / (float)Font.PixelSize;

        float Height;
        float Width = Font.GetWidthAndHeight(Text, ScaleMult, out Height, true );

        return ZenmevelSize.Create( Mathf.CeilToInt( Width ), Mathf.CeilToInt( Height ) );
    }

    /// <summary>
    /// Same as MeasureSpriteText, but Text is passed by ref to the font's word-wrap routine with
    /// MaxWidth. The caller keeps whatever string that routine writes back.
    /// </summary>
    public ZenmevelSize MeasureAndWordWrapSpriteText(ref String Text, float MaxWidth, BitmapFontType Type, float CharacterSize)
    {
        if (Text == null)
            Text = "";

        SpriteFont Font = SpriteFont.GetFont(Type);
        if (Font == null)
            return ZenmevelSize.ZeroZeroInstance;

        float ScaleMult = CharacterSize / (float)Font.PixelSize;

        float Height;
        float Width = Font.GetWidthAndHeightAndWordwrap(ref Text, ScaleMult, out Height, true, MaxWidth);

        return ZenmevelSize.Create(Mathf.CeilToInt(Width), Mathf.CeilToInt(Height));
    }
    #endregion

    #region helper functions that make it easier to draw some things onscreen

    /// <summary>
    /// Defaults to no on-screen clamping and left alignment.
    /// </summary>
    public void DrawSpriteTextAutosized( String Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color DiffuseColor, BitmapFontType Type, float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, Sprite9PartMeshDefinition Def, DrawLayer Layer )
    {
        this.DrawSpriteTextAutosized(Text, X, Y, MaxWidth, PaddingX, PaddingY, Anchor, DiffuseColor, Type, CharacterSize, DrawIn, FadeType, false, Def, SpriteText.Alignment_Type.Left, Layer );
    }

    public void DrawSpriteTextAutosized(String Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color DiffuseColor, BitmapFontType Type, float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, bool KeepOnscreen, Sprite9PartMeshDefinition Def, DrawLayer Layer)
    {
        this.DrawSpriteTextAutosized(Text, X, Y, MaxWidth, PaddingX, PaddingY, Anchor, DiffuseColor, Type, CharacterSize, DrawIn, FadeType, KeepOnscreen, Def, SpriteText.Alignment_Type.Left, Layer);
    }
    /// <summary>
    /// Measures and wraps the text, positions it from the anchor, optionally clamps it to the
    /// screen, and queues it with a padded nine-part background when Def is set. Game-unit input is
    /// turned into screen coordinates first through Game.Instance.PointToCursor.
    /// </summary>
    public void DrawSpriteTextAutosized(String Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color DiffuseColor, BitmapFontType Type, float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, bool KeepOnscreen, Sprite9PartMeshDefinition Def, SpriteText.Alignment_Type Alignment, DrawLayer Layer )
    {
        if ( DrawIn == DrawIn.GameUnits )
        {
            ZenmevelPoint P = Game.Instance.PointToCursor(X, Y);
            X = P.X;
            Y = P.Y;
        }

        ZenmevelSize Size = MeasureAndWordWrapSpriteText(ref Text, MaxWidth, Type, CharacterSize);

        // Up anchors treat Y as the bottom of the text block and the centre anchors as its middle;
        // Down anchors leave Y as the top.
        switch (Anchor)
        {
            case AnchorLocation.Up:
            case AnchorLocation.UpLeft:
            case AnchorLocation.UpRight:
                Y -= Size.Height;
                break;
            case AnchorLocation.Center:
            case AnchorLocation.Left:
            case AnchorLocation.Right:
            case AnchorLocation.CenterRight:
            case AnchorLocation.CenterLeft:
                Y -= Size.Height / 2;
                break;
        }

        // With a width of 200, CenterLeft shifts left by 50, Center, Up and Down by 100,
        // CenterRight by 150, and the Right anchors by 200; others leave X as the left edge.
        switch (Anchor)
        {
            case AnchorLocation.CenterLeft:
                X -= Size.Width / 4;
                break;
            case AnchorLocation.Center:
            case AnchorLocation.Up:
            case AnchorLocation.Down:
                X -= Size.Width / 2;
                break;
            case AnchorLocation.CenterRight:
                X -= (Size.Width / 2) + (Size.Width / 4);
                break;
            case AnchorLocation.Right:
            case AnchorLocation.UpRight:
            case AnchorLocation.DownRight:
                X -= Size.Width;
                break;
        }

        // The right and bottom edges are clamped first, then the left and top, so text wider or
        // taller than the screen ends up pinned at 0.
        if (KeepOnscreen)
        {
            if (X + Size.Width > Game.Instance.ActualWidth)
                X = Game.Instance.ActualWidth - Size.Width;
            if (X < 0)
                X = 0;

            if (Y + Size.Height > Game.Instance.ActualHeight)
                Y = Game.Instance.ActualHeight - Size.Height;
            if (Y < 0)
                Y = 0;
        }


        if (!(X <= Game.Instance.ActualWidth && Y <= Game.Instance.ActualHeight && X >= -Size.Width) || Y < -Size.Height)
        {
            return;
        }

        if (TextAlpha < 1f)
            DiffuseColor.a = DiffuseColor.a * TextAlpha;

        // In game units render scale only changes the character size; the position was already
        // converted by PointToCursor.
        float UseRenderScale2 = 1f;
        if (UseRenderScale && DrawIn == DrawIn.GameUnits)
        {
            UseRenderScale2 = RenderScale;
            if (this.UseRenderScaleMultiplier)
                UseRenderScale2 = 1 - (1 - UseRenderScale2) * this.RenderScaleMMultiplier;
            CharacterSize *= UseRenderScale2;
        }
        // The fade is applied after TextAlpha, so both reduce the final alpha.
        DiffuseColor = NonWindowFadeDisplayTypeData.Fade(FadeType, DiffuseColor);

        float finalX = X + platformPixelOffset;
        float finalY = Y + platformPixelOffset;
        DelayedSpriteText Text2 = DelayedSpriteText.GetNextFree(Layer);
        // The text was already wrapped to MaxWidth above; a 100000 by 100000 box is passed instead
        // of the measured size.
        Text2.SetTextToDisplay(Text, finalX, finalY, 100000, 100000, CharacterSize, DiffuseColor, Type, Alignment);

        // The panel grows by the padding on each side, so padding 8 turns a 200-wide text into a
        // 216-wide box starting 8 pixels left. ScreenUnits is passed because X and Y were already
        // converted, and the panel tint is white with the same fade.
        if (Def != null)
        {
            X -= PaddingX;
            Y -= PaddingY;
            Size.Width += (PaddingX + PaddingX);
            Size.Height += (PaddingY + PaddingY);
            this.Draw9PartSprite(Def, X, Y, Size.Width, Size.Height, true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade(FadeType, ColorMath.White), Layer);
        }
    }

    /// <summary>
    /// Draws without measuring or wrapping, using a 10000 by 10000 box and left alignment.
    /// </summary>
    public void DrawSpriteText(String Text, int X, int Y, float CharacterSize, Color DiffuseColor, BitmapFontType Type, DrawIn DrawIn, DrawLayer Layer )
    {
        this.DrawSpriteText(Text, X, Y, 10000, 10000, CharacterSize, DiffuseColor, Type, SpriteText.Alignment_Type.Left, DrawIn, Layer);
    }
    

    public void DrawSpriteText(String Text, int X, int Y, int Width, int Height, float CharacterSize, Color DiffuseColor, BitmapFontType Type,  DrawIn DrawIn, DrawLayer Layer)
    {
        this.DrawSpriteText(Text, X, Y, Width, Height, CharacterSize, DiffuseColor, Type, SpriteText.Alignment_Type.Left, DrawIn, Layer);
    }


    public void DrawSpriteText(String Text, int X, int Y, float CharacterSize, Color DiffuseColor, BitmapFontType Type, SpriteText.Alignment_Type Alignment, DrawIn DrawIn, DrawLayer Layer )
    {
        this.DrawSpriteText(Text, X, Y, 10000, 10000, CharacterSize, DiffuseColor, Type, Alignment, DrawIn, Layer);
    }

    /// <summary>
    /// Unlike the autosized version there is no wrapping, anchoring or background; Width and Height
    /// only feed the offscreen test and the text box.
    /// </summary>
    public void DrawSpriteText(String Text, int X, int Y, int Width, int Height, float CharacterSize, Color DiffuseColor, BitmapFontType Type, SpriteText.Alignment_Type Alignment, DrawIn DrawIn, DrawLayer Layer)
    {
        if ( DrawIn == DrawIn.GameUnits )
        {
            ZenmevelPoint P = Game.Instance.PointToCursor(X, Y);
            X = P.X;
            Y = P.Y;
        }

        if (!(X <= Game.Instance.ActualWidth && Y <= Game.Instance.ActualHeight && X >= -Width) || Y < -Height )
        {
            return;
        }

        if (TextAlpha < 1f)
            DiffuseColor.a = DiffuseColor.a * TextAlpha;

        float UseRenderScale2 = 1f;
        if (UseRenderScale && DrawIn == DrawIn.GameUnits)
        {
            UseRenderScale2 = RenderScale;
            if (this.UseRenderScaleMultiplier)
                UseRenderScale2 = 1 - (1 - UseRenderScale2) * this.RenderScaleMMultiplier;
            CharacterSize *= UseRenderScale2;
        }

        float finalX = X + platformPixelOffset;
        float finalY = Y + platformPixelOffset;
        DelayedSpriteText Text2 = DelayedSpriteText.GetNextFree(Layer);
        Text2.SetTextToDisplay(Text, finalX, finalY, Width, Height, CharacterSize, DiffuseColor, Type, Alignment);
    }

    /// <summary>
    /// When the texture is missing, loading is queued unless it already failed, and this call draws
    /// nothing. The sprite can appear on a later call once the texture exists.
    /// </summary>
    public void Draw9PartSprite(Sprite9PartMeshDefinition Def, int X, int Y, int Width, int Height, bool AutoOffsetForBorders, DrawIn DrawIn, Color DiffuseColor, DrawLayer Layer)
    {
        if (Def == null || Def.Image == null)
            return;

        if (Def.Image.Texture == null )
        {
            if ( !Def.Image.FailedToLoad )
                Def.Image.QueueForLoading();
            return;
        }
        if ( !ActuallyDrawImages)
            return;

        if ( Def.Image.Texture.width <= 0 || Def.Image.Texture.height <= 0 )
            return;

        float UseRenderScale2 = 1f;
        if ( this.UseRenderScale && DrawIn == DrawIn.GameUnits )
        {
            UseRenderScale2 = this.RenderScale;
            if ( this.UseRenderScaleMultiplier )
                UseRenderScale2 = 1 - (1 - UseRenderScale2) * this.RenderScaleMMultiplier;
        }
        // The given rectangle is treated as the inner area and grown by the borders. A left border
        // of 4 moves X from 100 to 96, and the width grows by the left plus right borders, scaled
        // by the render factor.
        if (AutoOffsetForBorders)
        {
            X -= Mathf.RoundToInt(Def.BorderLeft * UseRenderScale2);
            Y -= Mathf.RoundToInt(Def.BorderTop * UseRenderScale2);
            Width += Mathf.RoundToInt((Def.BorderLeft + Def.BorderRight) * UseRenderScale2);
            Height += Mathf.RoundToInt((Def.BorderTop + Def.BorderBottom) * UseRenderScale2);
        }

        if ( DrawIn == DrawIn.GameUnits )
        {
            ZenmevelPoint P = Game.Instance.PointToCursor(X, Y);
            X = P.X;
            Y = P.Y;
        }

        Width = Mathf.RoundToInt(Width * UseRenderScale2);
        Height = Mathf.RoundToInt(Height * UseRenderScale2);
        // Turns the top edge into the bottom edge in bottom-up coordinates using the game's
        // height, for example 1080 - (100 + 50) = 930.
        Y = Game.Instance.ActualHeight - (Y + Height); //unity fixup

        float finalX = X + platformPixelOffset;
        float finalY = Y + platformPixelOffset;

        // The layer list is indexed directly by the layer's integer value rather than through
        // GetDrawLayer.
        Delayed9PartSprite ToUse = DelayedRenderer.listsByDrawLayer[(int)Layer].GetNextFreeDelayed9PartSprite();

        ToUse.Set9PartMeshToDisplay(Def, finalX, finalY, Width, Height, DiffuseColor);
    }

    /// <summary>
    /// These overloads use the Normal line type, the Normal shader, no overriding image and
    /// UVUseType.None.
    /// </summary>
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, AnchorLocation Anchor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineAngled(P1X, P1Y, P2X, P2Y, ZenmevelLineType.Normal, FullThickness, DiffuseColor, ShaderType.Normal, null, 0, 0, UVUseType.None, DrawIn, false, false, Anchor, Layer);
    }

    
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, ZenmevelLineType LineType, float FullThickness, Color DiffuseColor, AnchorLocation Anchor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineAngled(P1X, P1Y, P2X, P2Y, LineType, FullThickness, DiffuseColor, ShaderType.Normal, null, 0, 0, UVUseType.None, DrawIn, false, false, Anchor, Layer);
    }



    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, ShaderType ShaderType, IGameImage OverridingImage, AnchorLocation Anchor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineAngled(P1X, P1Y, P2X, P2Y, ZenmevelLineType.Normal, FullThickness, DiffuseColor, ShaderType, OverridingImage, 0, 0, UVUseType.None, DrawIn, false, false, Anchor, Layer);
    }

    /// <summary>
    /// An overriding image keeps the caller's thickness. Otherwise Normal lines multiply it by 8
    /// and Dotted lines divide it by 4 to fit the shared line images; any other type has no image
    /// and returns false.
    /// </summary>
    public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, ZenmevelLineType LineType, float FullThickness, Color DiffuseColor, ShaderType ShaderType, IGameImage OverridingImage, float UVX, float UVY, UVUseType UVUseType, DrawIn DrawIn, bool DisallowPointFlipping, bool FlipWhenGoingSouth, AnchorLocation Anchor, DrawLayer Layer)
    {
        IGameImage Img;
        if (OverridingImage != null)
        {
            Img = OverridingImage;
        }
        else
        {
            switch (LineType)
            {
                case ZenmevelLineType.Normal:
                    Img = UnityRenderer.imgLine;
                    FullThickness *= 8; //to account for difference in thickness
                    break;
                case ZenmevelLineType.Basic:
                    Img = UnityRenderer.imgBasicLine;
                    break;
                case ZenmevelLineType.Dotted:
                    Img = UnityRenderer.imgDottedLine;
                    FullThickness /= 4; //to account for difference in thickness
                    break;
                default:
                    Img = null;
                    break;
            }
        }

        if (Img == null)
            return false;
        if (Img.CheckIfNeedsToLoad())
            return false;
        if (!ActuallyDrawImages)
            return false;

        FinalShaderType finalShaderType = GameImage.GetFinalShaderType(ShaderType);

        if (DrawIn == DrawIn.GameUnits)
        {
            P1X -= Game.Instance.ViewportX;
            P1Y -= Game.Instance.ViewportY;
            P2X -= Game.Instance.ViewportX;
            P2Y -= Game.Instance.ViewportY;
        }

        // In game units, points are scaled by RenderScale even when UseRenderScale is off, but the
        // thickness is scaled only when it is on.
        if ( UseRenderScale )
        {
            FullThickness *= RenderScale;
            P1X *= RenderScale;
            P1Y *= RenderScale;
            P2X *= RenderScale;
            P2Y *= RenderScale;
        }
        else if ( DrawIn == DrawIn.GameUnits )
        {
            P1X *= RenderScale;
            P1Y *= RenderScale;
            P2X *= RenderScale;
            P2Y *= RenderScale;
        }


        if (!DoNotCareAboutFullThickness)
        {
            if (FullThickness < 0.2)
                return false;
        }

        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);

        //figure out which one is higher, and if it's not too far above it, we want to flip it - otherwise stretching can look odd
        if (!DisallowPointFlipping && (P1X < P2X || P1Y < P2Y))
        {
            float XX = P2X;
            float YY = P2Y;
            P2X = P1X;
            P2Y = P1Y;
            P1X = XX;
            P1Y = YY;
        }

        bool FlippableWhenGoingSouth = false;
        // The flag set here is passed to the Extended drawers as their FlipX. With both options
        // on, (0,10) to (10,0) is first swapped to P1 (10,0), then swapped back here with the flag
        // set.
        if (FlipWhenGoingSouth && P1Y < P2Y)
        {
            float XX = P2X;
            float YY = P2Y;
            P2X = P1X;
            P2Y = P1Y;
            P1X = XX;
            P1Y = YY;
            FlippableWhenGoingSouth = true;
        }

        // The length is measured after render scaling, so the 5-unit minimum is in scaled units.
        float Distance = (float)Mat.DistanceBetweenPointsD(P1X, P1Y, P2X, P2Y);
        if (!DoNotCareAboutFullThickness)
        {
            if (Distance < 5)
                return false;
        }
        float halfthickness = FullThickness / 2f;
        float deltaX = P2X - P1X;
        float deltaY = P2Y - P1Y;

        //store the match functions for offsetting the given points to account for the line thickness
        float addX, add;
        // Both ends move half the thickness along the line's normal (-dy/d, dx/d). With thickness
        // 8 and delta (3,4), distance 5, the shift is (-3.2, 2.4). Purely vertical lines shift
        // only in X and purely horizontal lines only in Y.
        if (deltaX == 0)
        {
            addX = halfthickness;
            add = 0;
        }
        else if (deltaY == 0)
        {
            addX = 0;
            add = halfthickness;
        }
        else
        {
            float preFinalSin = -(deltaY / Distance);
            float preFinalCos = deltaX / Distance;

            addX = halfthickness * preFinalSin;
            add = halfthickness * preFinalCos;
        }

        P1X += addX;
        P1Y += add;
        P2X += addX;
        P2Y += add;

        // Both ends moved by the same amount, so the angle is that of the original segment.
        float Angle = (float)Mat.AngleBetweenPointsDegreesDouble(P1X, P1Y, P2X, P2Y);

        Vector3 Pos = new Vector3(P1X, (ActualHeight - P1Y), 0);
        float halfHeight = (FullThickness) / 2;
        float OFFBY = (FullThickness) / 2;

        Pos.x += platformPixelOffset;
        Pos.y += platformPixelOffset;

        ZenmevelPoint RotationOffset = ZenmevelPoint.ZeroZeroPoint;

        Quaternion Rotation = Quaternion.identity;
        // Pivots use half the thickness as the offset in both directions. Length pivots on the
        // start point itself, and RotationOffset is always zero here.
        Angle = -Angle;
        switch (Anchor)
        {
            case AnchorLocation.Down:
                Rotation = this.RotateAround(new Vector3(Pos.x + OFFBY + RotationOffset.X, Pos.y + RotationOffset.Y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
            case AnchorLocation.DownLeft:
                Rotation = this.RotateAround(new Vector3(Pos.x + OFFBY + OFFBY, Pos.y + RotationOffset.Y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
            case AnchorLocation.Up:
                Rotation = this.RotateAround(new Vector3(Pos.x + OFFBY + RotationOffset.X, Pos.y + (halfHeight + halfHeight) + RotationOffset.Y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
            case AnchorLocation.CenterLeft:
                Rotation = this.RotateAround(new Vector3(Pos.x + OFFBY + OFFBY, Pos.y + halfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
            case AnchorLocation.CenterRight:
                Rotation = this.RotateAround(new Vector3(Pos.x, Pos.y + halfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
            case AnchorLocation.Center:
                Rotation = this.RotateAround(new Vector3(Pos.x + OFFBY, Pos.y + halfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
            case AnchorLocation.Length:
                Rotation = this.RotateAround(new Vector3(Pos.x, Pos.y, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
            default:
                Rotation = this.RotateAround(new Vector3(Pos.x + OFFBY, Pos.y + halfHeight, Pos.z), ref Pos, new Vector3(0, 0, 1), ref Angle);
                break;
        }

        // Here the alternative tint comes after the diffuse offsets, the reverse of the order in
        // DrawImage.
        if (GetUseDiffuseAlternative(Layer))
            DiffuseColor *= this.DiffuseAlternative;

        DrawLayerData ListToUse = DelayedRenderer.GetDrawLayer(Layer);
        ISpriteDrawer ToUse = ListToUse;
        if ( !ListToUse.BySeries )
            ToUse = ListToUse.GetNextFreeDelayedRenderer();

        // None scales the sprite to the line's size: a 200-unit line with a 16-wide sprite gets X
        // scale 12.5. ExtendedTiled sets the draw area to the line length by the sprite height and
        // scales Y to the thickness. ExtendedStretched puts both into the transform over a
        // one-sprite-height area. Basic queues nothing but still returns true.
        switch (UVUseType)
        {
            case UVUseType.None:
                float Scale1X = Distance / Img.SpriteWidth;
                float Scale1Y = FullThickness / Img.SpriteHeight;
                ToUse.SetUVUseTypeNone(Img.ID, Img, finalShaderType, Pos, Rotation, new Vector3(Scale1X, Scale1Y, 1), DiffuseColor, NextHueShift);
                break;
            case UVUseType.ExtendedTiled:
                float DrawHeight = FullThickness / Img.SpriteHeight;
                ToUse.SetUVUseTypeExtended(Img.ID, Img, finalShaderType, Pos, Rotation, new Vector3(1, DrawHeight, 1), DiffuseColor, FlippableWhenGoingSouth, false, null, Distance, Img.SpriteHeight, UVX, UVY, NextHueShift, TileType.XY);
                break;
            case UVUseType.ExtendedStretched:
                float DrawWidth = Distance / Img.SpriteWidth;
                float DrawHeight2 = FullThickness / Img.SpriteHeight;
                ToUse.SetUVUseTypeExtended(Img.ID, Img, finalShaderType, Pos, Rotation, new Vector3(DrawWidth, DrawHeight2, 1), DiffuseColor, FlippableWhenGoingSouth, false, null, Img.SpriteHeight, Img.SpriteHeight, UVX, UVY, NextHueShift, TileType.XY);
                break;
        }

        return true;
    }

    public bool DrawLineHorizontal(int X1, int X2, int Y, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineHorizontal(X1, X2, Y, LineType, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false, Layer);
    }

    /// <summary>
    /// Normal lines multiply HalfThickness by 8 and Dotted lines by 4. Unlike DrawLineAngled this
    /// checks the texture directly and queues loading unless it is already loading.
    /// </summary>
    public bool DrawLineHorizontal(int X1, int X2, int Y, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToUseDiffuseAlternative, DrawLayer Layer)
    {
        GameImage Img;
        switch (LineType)
        {
            case ZenmevelLineType.Normal:
                Img = UnityRenderer.imgLine;
                HalfThickness *= 8; //to account for difference in thickness
                break;
            case ZenmevelLineType.Basic:
                Img = UnityRenderer.imgBasicLine;
                break;
            case ZenmevelLineType.Dotted:
                Img = UnityRenderer.imgDottedLine;
                HalfThickness *= 4; //to account for difference in thickness
                break;
            default:
                Img = null;
                break;
        }


        if (Img == null)
            return false;
        if (Img.Texture == null)
        {
            if (!Img.IsCurrentlyLoading)
                Img.QueueForLoading();
            return false;
        }
        if (!ActuallyDrawImages)
            return false;

        if (DrawIn == DrawIn.GameUnits)
        {
            X1 -= Game.Instance.ViewportX;
            X2 -= Game.Instance.ViewportX;
            Y -= Game.Instance.ViewportY;
        }

        if ( UseRenderScale )
        {
            HalfThickness *= RenderScale;
            X1 = Mathf.RoundToInt(X1 * RenderScale);
            X2 = Mathf.RoundToInt(X2 * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
        }
        else if ( DrawIn == DrawIn.GameUnits )
        {
            X1 = Mathf.RoundToInt(X1 * RenderScale);
            X2 = Mathf.RoundToInt(X2 * RenderScale);
            Y = Mathf.RoundToInt(Y * RenderScale);
        }
        
        // Culls against the viewport's width and height, not the actual screen size used by
        // DrawImage.
        if (!(X2 >= 0 && Y + HalfThickness >= 0 && X1 <= Game.Instance.ViewportWidth && Y - HalfThickness <= Game.Instance.ViewportHeight))
        {
            return false;
        }

        FinalShaderType finalShaderType = GameImage.GetFinalShaderType(ShaderType);

        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);
        // IsImmuneToUseDiffuseAlternative lets a caller keep its colour on layers where the
        // alternative tint would otherwise apply.
        if ( this.GetUseDiffuseAlternative(Layer) && !IsImmuneToUseDiffuseAlternative )
            DiffuseColor *= this.DiffuseAlternative;

        // Pos is the left end, moved down by half the thickness so the line is centred on Y after
        // the flip.
        Vector3 Pos = new Vector3(X1, (ActualHeight - Y) - HalfThickness, 0);
        Pos.x += platformPixelOffset;
        Pos.y += platformPixelOffset;

        Quaternion Rotation = Quaternion.identity;

        DrawLayerData ListToUse = DelayedRenderer.GetDrawLayer(Layer);
        ISpriteDrawer ToUse = ListToUse;
        if ( !ListToUse.BySeries )
            ToUse = ListToUse.GetNextFreeDelayedRenderer();
        // Dotted lines tile over a draw area of length X2 - X1 by full thickness. Other types use
        // half-length and half-thickness directly as the transform scale, with integer halving, so
        // X1 100 and X2 301 give 100.
        switch (LineType)
        {
            case ZenmevelLineType.Dotted:
                ToUse.SetUVUseTypeExtended(Img.ID, Img, finalShaderType, Pos, Rotation, new Vector3(1, 1, 1), DiffuseColor, false, false, null, X2 - X1, HalfThickness + HalfThickness, 0, 0, NextHueShift, TileType.XY);
                break;
            default:
                ToUse.SetUVUseTypeNone(Img.ID, Img, finalShaderType, Pos, Rotation, new Vector3((X2 - X1) >> 1, HalfThickness, 1), DiffuseColor, NextHueShift);
                break;
        }

        return true;
    }



    public bool DrawLineVertical(int X, int Y1, int Y2, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
    {
        return DrawLineVertical(X, Y1, Y2, LineType, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false, Layer);
    }

    /// <summary>
    /// Mirrors DrawLineHorizontal with the axes swapped, except that Dotted lines get no thickness
    /// adjustment here.
    /// </summary>
    public bool DrawLineVertical(int X, int Y1, int Y2, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToOverallRotationsWithoutColorization, DrawLayer Layer)
    {
        GameImage Img;
        switch (LineType)
        {
            case ZenmevelLineType.Normal:
                Img = UnityRenderer.imgLine;
                HalfThickness *= 8; //to account for difference in thickness
                break;
            case ZenmevelLineType.Basic:
                Img = UnityRenderer.imgBasicLine;
                break;
            case ZenmevelLineType.Dotted:
                Img = UnityRenderer.imgDottedLine;
                break;
            default:
                Img = null;
                break;
        }

        if (Img == null)
            return false;
        if (Img.Texture == null)
        {
            if (!Img.IsCurrentlyLoading)
                Img.QueueForLoading();
            return false;
        }
        if (!ActuallyDrawImages)
            return false;

        if (DrawIn == DrawIn.GameUnits)
        {
            X -= Game.Instance.ViewportX;
            Y1 -= Game.Instance.ViewportY;
            Y2 -= Game.Instance.ViewportY;
        }
        
        if ( UseRenderScale )
        {
            HalfThickness *= RenderScale;
            X = Mathf.RoundToInt(X * RenderScale);
            Y1 = Mathf.RoundToInt(Y1 * RenderScale);
            Y2 = Mathf.RoundToInt(Y2 * RenderScale);
        }
        else if ( DrawIn == DrawIn.GameUnits )
        {
            X = Mathf.RoundToInt(X * RenderScale);
            Y1 = Mathf.RoundToInt(Y1 * RenderScale);
            Y2 = Mathf.RoundToInt(Y2 * RenderScale);
        }


        if (!(X + HalfThickness >= 0 && Y2 >= 0 && X - HalfThickness <= Game.Instance.ViewportWidth && Y1 <= Game.Instance.ViewportHeight))
        {
            return false;
        }

        FinalShaderType finalShaderType = GameImage.GetFinalShaderType(ShaderType);

        DiffuseColor = ApplyDiffuseOffsets(DiffuseColor, ShaderType);
        if (this.GetUseDiffuseAlternative(Layer))
            DiffuseColor *= this.DiffuseAlternative;

        // Pos sits at the Y2 end after the flip, shifted left by half the thickness so the line is
        // centred on X.
        Vector3 Pos = new Vector3(X - HalfThickness, (ActualHeight - Y2), 0);
        Pos.x += platformPixelOffset;
        Pos.y += platformPixelOffset;
        Quaternion Rotation = Quaternion.identity;
        DrawLayerData ListToUse = DelayedRenderer.GetDrawLayer(Layer);
        ISpriteDrawer ToUse = ListToUse;
        if ( !ListToUse.BySeries )
            ToUse = ListToUse.GetNextFreeDelayedRenderer();
        switch (LineType)
        {
            case ZenmevelLineType.Dotted: //this is debatably useful here
                ToUse.SetUVUseTypeExtended(Img.ID, Img, finalShaderType, Pos, Rotation, new Vector3(1, 1, 1), DiffuseColor, false, false, null, HalfThickness + HalfThickness, Y2 - Y1, 0, 0, NextHueShift, TileType.XY);
                break;
            default:
                ToUse.SetUVUseTypeNone(Img.ID, Img, finalShaderType, Pos, Rotation, new Vector3(HalfThickness, (Y2 - Y1) >> 1, 1), DiffuseColor, NextHueShift);
                break;
        }

        return true;
    }


    /// <summary>
    /// Draws the four edges as separate lines; Thickness is passed on as the half thickness, and
    /// yMin is used as the top edge in top-down coordinates.
    /// </summary>
    public void DrawRect(Rect Rect, ZenmevelLineType LineType, float Thickness, Color Color, DrawIn DrawIn, DrawLayer Layer)
    {
        DrawLineHorizontal(Mathf.RoundToInt(Rect.xMin), Mathf.RoundToInt(Rect.xMax), Mathf.RoundToInt(Rect.yMin), LineType, Thickness, Color, DrawIn, Layer);
        DrawLineHorizontal(Mathf.RoundToInt(Rect.xMin), Mathf.RoundToInt(Rect.xMax), Mathf.RoundToInt(Rect.yMax), LineType, Thickness, Color, DrawIn, Layer);
        DrawLineVertical(Mathf.RoundToInt(Rect.xMin), Mathf.RoundToInt(Rect.yMin), Mathf.RoundToInt(Rect.yMax), LineType, Thickness, Color, DrawIn, Layer);
        DrawLineVertical(Mathf.RoundToInt(Rect.xMax), Mathf.RoundToInt(Rect.yMin), Mathf.RoundToInt(Rect.yMax), LineType, Thickness, Color, DrawIn, Layer);
    }

    public void DrawRect(ZenmevelRectangle Rect, ZenmevelLineType LineType, float Thickness, Color Color, DrawIn DrawIn, DrawLayer Layer)
    {
        DrawLineHorizontal(Rect.Left, Rect.Right, Rect.Top, LineType, Thickness, Color, DrawIn, Layer);
        DrawLineHorizontal(Rect.Left, Rect.Right, Rect.Bottom, LineType, Thickness, Color, DrawIn, Layer);
        DrawLineVertical(Rect.Left, Rect.Top, Rect.Bottom, LineType, Thickness, Color, DrawIn, Layer);
        DrawLineVertical(Rect.Right, Rect.Top, Rect.Bottom, LineType, Thickness, Color, DrawIn, Layer);
    }

    /// <summary>
    /// Fills the area with one thick Basic line through the vertical middle. Top 100 and Bottom 150
    /// give Y 125 with half thickness 25.
    /// </summary>
    public void DrawFilledRectangle(int Left, int Top, int Right, int Bottom, Color color, DrawIn DrawIn, DrawLayer DrawLayer )
    {
        this.DrawLineHorizontal(Left, Right, (Top + Bottom) / 2, ZenmevelLineType.Basic, ((Bottom - Top) / 2f), color, DrawIn, DrawLayer);
    }
    #endregion
    
    #region debugging
    /// <summary>
    /// Debug_DrawImage turns on the step-by-step DrawImage log. Debug_DrawImage_DebugTextOnly
    /// writes each queued sprite's position, rotation and scale to the game's debug text.
    /// Debug_DisableCulling keeps offscreen sprites drawn while still logging them.
    /// </summary>
    public static bool Debug_DrawImage = false;
    public static bool Debug_DrawImage_DebugTextOnly = false;
    public static int Debug_NumberOfDrawImageCallsLastCycle = 0;
    public static int Debug_NumberOfDrawImageCallsToHonorThisCycle = 0;
    public static int Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;
    public static bool Debug_DisableCulling = false;
    public static int Debug_LastDebugDrawnIndex = -1;
    #endregion
}
