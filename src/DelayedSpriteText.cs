using UnityEngine;

/// <summary>
/// A pooled text draw request: callers fill it with SetTextToDisplay and the delayed renderer later
/// calls Render with the layer's base depth.
/// </summary>
public class DelayedSpriteText
{
    /// <summary>
    /// Takes the next unused entry from the draw list of the given layer; the entry keeps whatever
    /// values it last held until SetTextToDisplay overwrites them.
    /// </summary>
    public static DelayedSpriteText GetNextFree( DrawLayer Layer )
    {
        DrawLayerData list = DelayedRenderer.listsByDrawLayer[ (int)Layer ];
        return list.GetNextFreeDelayedSpriteText();
    }

    //do NOT set this, it is set by the delayed sprite list when the delayed sprite is created
    public int DelayedIndex = 0;

    #region private variables
    private SpriteText sprite = null;
    public string Text;
    private float X;
    private float Y;
    private int Width;
    private int Height;
    private float CharacterSize;
    private Color TextColor;
    private BitmapFontType FontType = BitmapFontType.None;
    private SpriteText.Alignment_Type Alignment;
    #endregion

    #region constructor
    /// <summary>
    /// Each entry owns one SpriteText for its whole life, so font, size and layout state carry over
    /// between frames and only changed values force a relayout.
    /// </summary>
    public DelayedSpriteText( int DelayedIndex )
    {
        this.DelayedIndex = DelayedIndex;
        sprite = new SpriteText();
    }
    #endregion

    #region set text values to display
    public void SetTextToDisplay( string Text, float X, float Y, int Width, int Height, float CharacterSize, Color TextColor, BitmapFontType FontType, SpriteText.Alignment_Type Alignment )
    {
        this.Text = Text;
        this.X = X;
        this.Y = Y;
        this.Width = Width;
        this.Height = Height;
        this.CharacterSize = CharacterSize;
        this.TextColor = TextColor;
        this.FontType = FontType;
        this.Alignment = Alignment;
    }
    #endregion

    #region render call
    public void Render( int OuterCurrentZIndex, bool UseDrawMeshNow )
    {
        // Null, empty text or an unset font draws nothing, so a pooled entry that was never filled
        // stays invisible.
        if (Text == null || Text.Length <= 0 || this.FontType == BitmapFontType.None) return; //don't try rendering empty strings

        //these checks were in SpriteText, so replicate them here
        if (this.X > Game.Instance.ActualWidth) return;
        if (this.Y > Game.Instance.ActualHeight) return;
        if (this.X + Width < 0) return;
        if (this.Y + Height < 0) return;

        // Each setter is called with false and returns true on a change, so the relayout is
        // deferred and done at most once below.
        bool NeedsRelayout = false;
        if ( sprite.SetFont( this.FontType, false ) ) NeedsRelayout = true;
        // Must follow SetFont, because the font image checked next is only present after the font
        // is set and the sprite started.
        sprite.EnsureHasBeenStarted();

        if (sprite.fontImage == null) return;
        if (sprite.fontImage.Texture == null) return; //can't do this until the texture has been passed to the GPU. Hmm, but won't this also block things that want to set the size, even though in theory they could be setting the size before the texture is passed?
        if ( sprite.SetCharacterSize( this.CharacterSize, false ) ) NeedsRelayout = true;
        if ( sprite.SetColor( this.TextColor, false ) ) NeedsRelayout = true;
        if ( sprite.SetAlignment( this.Alignment, false ) ) NeedsRelayout = true;

        // SetText returning false means the text itself was unchanged and did not lay itself out,
        // so any font, size, colour or alignment change still needs the explicit relayout here.
        if (sprite.SetText( this.Text ) == false)
        {
            //we didn't change text, but we may have changed other things that require a relayout, due to a font change or size change or something
            if ( NeedsRelayout )
                sprite.LayoutText( sprite.removeUnsupportedCharacters );
        }

        //MUST be after SetFont in all cases, because even with the same object, the UV mapping will change
        if ( sprite.fontImage != null )
        {
            // A font whose texture is not yet on the GPU is queued for loading and skipped this
            // frame, so the text can appear one frame late.
            if (sprite.fontImage.Texture == null)
                sprite.fontImage.QueueForLoading( ); //it'll be done once this is returned, but may be one cycle before it is actually set with a proper order
            else
            {
                if (sprite.hasEverSetPixelToUV == false)
                    sprite.SetPixelToUV(); //we were preventing this from happening unless the texure was set before, but that's never going to be true now

                if ( UseDrawMeshNow )
                {
                    // Immediate drawing needs the material pass set on the GPU; it is skipped when
                    // the previous immediate draw used the same font image, which holds only while
                    // nothing else sets a pass in between.
                    if ( sprite.fontImage.ID != DelayedRenderer.LastGameImageIDForDrawMeshNow )
                    {
                        sprite.fontImage.GetMaterial(FinalShaderType.Normal, true ).SetPass(0);
                        DelayedRenderer.LastDirect_MaterialSetCount++;
                    }
                    DelayedRenderer.LastDirect_TextCount++;
                    // Screen Y is flipped into world Y, and depth is the layer's base plus this
                    // entry's own order, e.g. layer base 100 and ZIndexInLayer 3 gives z 103.
                    UnityEngine.Graphics.DrawMeshNow(sprite.mesh, new Vector3(X, Game.Instance.ActualHeight - Y, OuterCurrentZIndex + this.ZIndexInLayer), Quaternion.identity);
                    DelayedRenderer.LastGameImageIDForDrawMeshNow = sprite.fontImage.ID;
                }
                else
                {
                    DelayedRenderer.LastIndirect_TextCount++;
                    // The shared property block is cleared so values left by an earlier queued
                    // draw do not carry into this one.
                    DelayedRenderer.ReusablePropertyBlock.Clear();
                    Material mat = sprite.fontImage.GetMaterial(FinalShaderType.Normal, false);
                    Graphics.DrawMesh(sprite.mesh, Matrix4x4.TRS(new Vector3(X, Game.Instance.ActualHeight - Y, OuterCurrentZIndex + this.ZIndexInLayer), Quaternion.identity, Vector3.one), mat, 0, null, 0, DelayedRenderer.ReusablePropertyBlock);
                }
            }
        }
    }
    public int ZIndexInLayer; //we do need these delayed ones to track their z index, because otherwise things that are intended to be inline,
                              //like the clear/back panels that get rendered between the button icons and the button text,
                              //will get displaying at the very end of the draw list
    #endregion
}
