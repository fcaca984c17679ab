using UnityEngine;

/// <summary>
/// One sprite of a theme layer: an image from the theme's folder (or, for special sprites, one of
/// the game's logos) at a location in theme pixels, with optional flips, rotation, alpha, scrolling
/// UVs and a keyframe animation. A new sprite adds itself to its layer.
/// </summary>
public class GameThemeSprite
{
    public readonly GameThemeLayer Layer;
    public string ImageName = "";
    public string SpriteName = "";
    public SpecialSpriteType SpecialType = SpecialSpriteType.None;
    public FInt LocationX;
    public FInt LocationY;
    /// <summary>
    /// The size the image is loaded at, and the size its scrolling UVs repeat over.
    /// </summary>
    public int SideLength = 0;
    public ScrollingDirection UVScrollDirection = ScrollingDirection.None;
    /// <summary>
    /// UV scroll speed in hundredths of a pixel per update, like a layer's scroll speed.
    /// </summary>
    public int UVScrollSpeedRaw = 0;
    public bool FlipTextureX = false;
    public bool FlipTextureY = false;
    public int Rotation = 0;
    /// <summary>
    /// Keyframe commands as KeyframeAnimation parses them; empty means none. A changed text is
    /// parsed again on the next update or render.
    /// </summary>
    public string Keyframing = "";
    /// <summary>
    /// Opacity in thousandths: 1000 is opaque.
    /// </summary>
    public int AlphaInt = 1000;

    private GameImage stillImage = null;
    private GameImage scrollingImage = null;
    private float uvOffsetX = 0f;
    private float uvOffsetY = 0f;
    private KeyframeAnimation keyframeAnimation = null;
    private string keyframeAnimationSource = "";

    public GameThemeSprite( GameThemeLayer Layer )
    {
        this.Layer = Layer;
        Layer.Sprites.Add( this );
    }

    /// <summary>
    /// Only records the name: the image is loaded on first use, once SideLength is known.
    /// </summary>
    public void SetImage( string ImageName )
    {
        this.ImageName = ImageName;
        stillImage = null;
        scrollingImage = null;
    }

    private string ImagePath
    {
        get { return "Themes/" + Layer.Theme.ThemeFolder + "/" + ImageName; }
    }

    /// <summary>
    /// The image drawn when the UVs do not scroll: the logo for special sprites, otherwise the
    /// theme image with clamped edges. Null for a scrolling sprite.
    /// </summary>
    public GameImage GetImage1()
    {
        switch ( SpecialType )
        {
            case SpecialSpriteType.GameLogo:
                return Game.gameLogo;
            case SpecialSpriteType.ZenmevelLogo:
                return Game.zenmevelLogo;
        }
        if ( UVScrollDirection != ScrollingDirection.None || ImageName == "" )
            return null;
        if ( stillImage == null )
            stillImage = Cutscene.LoadImageRaw( ImagePath, SideLength, TextureWrapMode.Clamp );
        return stillImage;
    }

    /// <summary>
    /// The image drawn when the UVs scroll: the same file with repeating edges, so the scrolled
    /// texture wraps around. Null for special and non-scrolling sprites.
    /// </summary>
    public GameImage GetImage2()
    {
        if ( SpecialType != SpecialSpriteType.None || UVScrollDirection == ScrollingDirection.None || ImageName == "" )
            return null;
        if ( scrollingImage == null )
            scrollingImage = Cutscene.LoadImageRaw( ImagePath, SideLength, TextureWrapMode.Repeat );
        return scrollingImage;
    }

    private KeyframeAnimationFrame GetCurrentKeyframe()
    {
        if ( Keyframing != keyframeAnimationSource )
        {
            keyframeAnimationSource = Keyframing;
            keyframeAnimation = ( Keyframing == null || Keyframing.Length == 0 ) ? null : new KeyframeAnimation( Keyframing, SpriteName );
        }
        if ( keyframeAnimation == null || keyframeAnimation.FullFramesList == null )
            return null;
        int frame = keyframeAnimation.CurrentFrame;
        if ( frame < 0 || frame >= keyframeAnimation.FullFramesList.Length )
            return null;
        return keyframeAnimation.FullFramesList[frame];
    }

    public void Update()
    {
        if ( GetCurrentKeyframe() != null )
            keyframeAnimation.FixedTimingUpdate();

        // Offsets stay within one image size, since the sprite renderer only wraps positive
        // offsets.
        float step = UVScrollSpeedRaw / 100f;
        switch ( UVScrollDirection )
        {
            case ScrollingDirection.Up:
                uvOffsetY += step;
                break;
            case ScrollingDirection.Down:
                uvOffsetY -= step;
                break;
            case ScrollingDirection.Left:
                uvOffsetX -= step;
                break;
            case ScrollingDirection.Right:
                uvOffsetX += step;
                break;
        }
        GameImage image = GetImage2();
        if ( image != null && image.SpriteWidth > 0 && image.SpriteHeight > 0 )
        {
            uvOffsetX %= image.SpriteWidth;
            if ( uvOffsetX < 0f )
                uvOffsetX += image.SpriteWidth;
            uvOffsetY %= image.SpriteHeight;
            if ( uvOffsetY < 0f )
                uvOffsetY += image.SpriteHeight;
        }
    }

    /// <summary>
    /// Draws from the sprite's upper-left corner, moved by the alignment, the layer's scroll and
    /// the current keyframe. A sprite pushed off one side by a scrolling layer comes back in on the
    /// other side.
    /// </summary>
    public void Render( UnityRenderer R, int AlignX, int AlignY, Color Diffuse )
    {
        bool scrollsUVs = UVScrollDirection != ScrollingDirection.None && SpecialType == SpecialSpriteType.None;
        GameImage image = scrollsUVs ? GetImage2() : GetImage1();
        if ( image == null )
            return;

        float alpha = AlphaInt / 1000f;
        float rotation = Rotation;
        float scaleX = 1f;
        float scaleY = 1f;
        int offsetX = 0;
        int offsetY = 0;
        bool flipX = FlipTextureX;
        bool flipY = FlipTextureY;
        AnchorLocation anchor = AnchorLocation.Center;
        KeyframeAnimationFrame frame = GetCurrentKeyframe();
        if ( frame != null )
        {
            alpha *= frame.Alpha.ToFloatNonSim();
            if ( frame.DoesRotation )
            {
                rotation += frame.RotationDegrees.ToFloatNonSim();
                anchor = frame.RotateAnchor;
            }
            if ( frame.DoesScaling )
            {
                scaleX = frame.ScaleX.ToFloatNonSim();
                scaleY = frame.ScaleY.ToFloatNonSim();
            }
            if ( frame.DoesMovement )
            {
                offsetX = frame.XOffset.IntValue;
                offsetY = frame.YOffset.IntValue;
            }
            if ( frame.FlipX )
                flipX = !flipX;
            if ( frame.FlipY )
                flipY = !flipY;
        }
        if ( alpha <= 0f )
            return;

        int width = image.SpriteWidth;
        int height = image.SpriteHeight;
        float x = LocationX.IntValue + Layer.ScrollOffsetX;
        float y = LocationY.IntValue + Layer.ScrollOffsetY;
        if ( Layer.ScrollOffsetX != 0f )
        {
            x = ( x + width ) % ( GameTheme.THEME_WIDTH + width );
            if ( x < 0f )
                x += GameTheme.THEME_WIDTH + width;
            x -= width;
        }
        if ( Layer.ScrollOffsetY != 0f )
        {
            y = ( y + height ) % ( GameTheme.THEME_HEIGHT + height );
            if ( y < 0f )
                y += GameTheme.THEME_HEIGHT + height;
            y -= height;
        }

        Color color = new Color( Diffuse.r, Diffuse.g, Diffuse.b, Diffuse.a * alpha );
        R.DrawImage( image, Mathf.RoundToInt( x ) + AlignX + offsetX, Mathf.RoundToInt( y ) + AlignY + offsetY, color, ShaderType.Normal,
            rotation, 0f, scaleX, scaleY, flipX, flipY, uvOffsetX, uvOffsetY, width, height, false,
            scrollsUVs ? UVUseType.ExtendedTiled : UVUseType.Basic, DrawFrom.UpperLeftScreen, anchor,
            ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, DrawLayer.CutsceneGraphics );
    }
}
