/*
 * Holds one line of bitmap-font text together with optional images, background box styles,
 * mouseover and click handlers and a tag. The text is measured with the game's renderer whenever
 * it is set. With a positive MaxTextWidth it is word-wrapped and TextSize gets the wrapped size;
 * otherwise it is measured as one line. Empty text gets a fixed 0 by 24 size and also sets
 * MaxTextWidth to 0, so later text is no longer wrapped.
 */
using System;
using UnityEngine;

public class TextLine {
    public string DrawnText;
    public string SecondaryText = "";
    public int MaxTextWidth = 500;
    public BitmapFontType DrawnFontType;
    public float DrawnFontCharacterSize;
    public object Tag = null;

    public IGameImage Image = null;
    public IGameImage OverlayImage = null;
    public float HueShift = -1f;
    public bool IsNew = false;
    public bool IsDisplayUntilSet = false;
    public DateTime DisplayUntil = DateTime.Now;

    public ZenmevelControlMouseoverDelegate MouseoverDelegate = null;
    public ZenmevelButtonClickDelegate ClickDelegate = null;

    public Color InnerColor;
    public ZenmevelSize TextSize;

    public Sprite9PartMeshDefinition defNormal;
    public Sprite9PartMeshDefinition defHighlighted;

    public Rect LastAdjustedScreenBounds;

    public const int TextPadding = 0;
    public const int TextPadding2x = 0;

    /// <summary>
    /// The shorter text constructors forward with no image, a width of 500 unless given, and a null
    /// tag unless given.
    /// </summary>
    public TextLine( string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor )
        : this( null, DrawnText, DrawnFontType, DrawnFontCharacterSize, InnerColor, 500, null ) {
    }
    public TextLine( string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor, int MaxTextWidth )
        : this( null, DrawnText, DrawnFontType, DrawnFontCharacterSize, InnerColor, MaxTextWidth, null ) {
    }
    public TextLine( string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor, object Tag )
        : this( null, DrawnText, DrawnFontType, DrawnFontCharacterSize, InnerColor, 500, Tag ) {
    }
    public TextLine( IGameImage Image, string DrawnText, BitmapFontType DrawnFontType, float DrawnFontCharacterSize, Color InnerColor, int MaxTextWidth, object Tag ) {
        this.Image = Image;
        this.DrawnText = DrawnText;
        this.DrawnFontType = DrawnFontType;
        this.DrawnFontCharacterSize = DrawnFontCharacterSize;
        this.InnerColor = InnerColor;
        this.MaxTextWidth = MaxTextWidth;
        this.Tag = Tag;

        // The empty-string check runs before measuring. Empty text is never passed to the renderer
        // and instead gets a fixed height of 24.
        if ( this.DrawnText == "" ) {
            TextSize = ZenmevelSize.Create( 0, 24 );
            this.MaxTextWidth = 0;
        } else {
            // DrawnText is passed by ref, so the renderer may replace the stored text with its
            // wrapped form.
            if ( this.MaxTextWidth > 0 )
                TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.DrawnText, this.MaxTextWidth, this.DrawnFontType, this.DrawnFontCharacterSize );
            else
                TextSize = Game.Instance.renderer.MeasureSpriteText( this.DrawnText, this.DrawnFontType, this.DrawnFontCharacterSize );
        }

        TextSize.Height += TextPadding2x;
    }
    /// <summary>
    /// The image-only constructors do no measuring. They leave DrawnText null and TextSize at its
    /// default.
    /// </summary>
    public TextLine( IGameImage Image ) : this( Image, null ) {
    }
    public TextLine( IGameImage Image, object Tag ) {
        this.Image = Image;
        this.Tag = Tag;
    }

    /// <summary>
    /// Returns this, so calls can be chained after a constructor.
    /// </summary>
    public TextLine AddImageAndTag( IGameImage Image, object Tag ) {
        this.Image = Image;
        this.Tag = Tag;
        return this;
    }

    public TextLine AddBackgroundBoxTypes( Sprite9PartMeshDefinition Normal, Sprite9PartMeshDefinition Highlighted ) {
        defNormal = Normal;
        defHighlighted = Highlighted;
        return this;
    }

    /// <summary>
    /// The check compares against the stored text, which may already be the wrapped form. Passing
    /// the original unwrapped string again can therefore still re-measure.
    /// </summary>
    public void SetDrawnText( string NewText ) {
        if ( DrawnText == NewText )
            return;

        DrawnText = NewText;

        if ( DrawnText == "" ) {
            TextSize = ZenmevelSize.Create( 0, 24 );
            // After the text has been empty once, MaxTextWidth stays 0, so later non-empty text is
            // measured on one line without wrapping.
            MaxTextWidth = 0;
        } else {
            if ( MaxTextWidth > 0 )
                TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref DrawnText, MaxTextWidth, DrawnFontType, DrawnFontCharacterSize );
            else
                TextSize = Game.Instance.renderer.MeasureSpriteText( DrawnText, DrawnFontType, DrawnFontCharacterSize );
        }

        TextSize.Height += TextPadding2x;
    }
}
