using UnityEngine;

/// <summary>
/// Text (and optionally an image) drawn inside its bounds. The text is word-wrapped to the width
/// plus AllowedOverflowWidthBuffer, so a line a little longer than the label still stays on one
/// line; the wrapping is redone only when the text, font or width changes.
/// </summary>
public class ZenmevelLabel : AbstractZenmevelControl
{
    private string text = "";
    private string wrappedText = "";
    private bool wrappingIsStale = true;
    private float widthLastWrappedTo = -1;
    private ZenmevelSize wrappedSize = ZenmevelSize.Create( 0, 0 );

    public BitmapFontType FontType = BitmapFontType.ZektonWhiteBold;
    public float CharacterSize = 14f;
    public Color InnerColor = ColorMath.MenuTextColor;
    public bool CenterHorizontally = false;
    public bool CenterVertically = false;
    /// <summary>
    /// How far past the label's width a line may run before it is wrapped.
    /// </summary>
    public int AllowedOverflowWidthBuffer = 100;
    /// <summary>
    /// Drawn at the label's top left, under the text.
    /// </summary>
    public IGameImage Image = null;

    public Rect lastAdjustedScreenBounds;

    public string GetText()
    {
        return this.text;
    }

    public void SetText( string NewText )
    {
        if ( NewText == null )
            NewText = "";
        if ( this.text == NewText )
            return;
        this.text = NewText;
        this.wrappingIsStale = true;
    }

    public void SetText( string NewText, BitmapFontType NewFontType )
    {
        this.SetText( NewText, NewFontType, this.CharacterSize );
    }

    public void SetText( string NewText, BitmapFontType NewFontType, float NewCharacterSize )
    {
        if ( this.FontType != NewFontType || this.CharacterSize != NewCharacterSize )
        {
            this.FontType = NewFontType;
            this.CharacterSize = NewCharacterSize;
            this.wrappingIsStale = true;
        }
        this.SetText( NewText );
    }

    public override void OnPreShow()
    {
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, false );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        if ( this.Image != null )
            R.DrawImage( this.Image, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), DrawColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer );

        if ( this.text.Length == 0 )
            return;

        // Fonts measure differently, so the wrap is redone when the label's width changes too.
        if ( this.wrappingIsStale || this.widthLastWrappedTo != adjustedScreenBounds.width )
        {
            this.wrappedText = this.text;
            this.wrappedSize = R.MeasureAndWordWrapSpriteText( ref this.wrappedText, adjustedScreenBounds.width + this.AllowedOverflowWidthBuffer, this.FontType, this.CharacterSize );
            this.widthLastWrappedTo = adjustedScreenBounds.width;
            this.wrappingIsStale = false;
        }

        int x = Mathf.RoundToInt( adjustedScreenBounds.x );
        int y = Mathf.RoundToInt( adjustedScreenBounds.y );
        if ( this.CenterHorizontally )
            x = Mathf.RoundToInt( adjustedScreenBounds.x + ( adjustedScreenBounds.width - this.wrappedSize.Width ) / 2f );
        if ( this.CenterVertically )
            y = Mathf.RoundToInt( adjustedScreenBounds.y + ( adjustedScreenBounds.height - this.wrappedSize.Height ) / 2f );

        // The draw width is wider than the wrap width, so the wrapped lines are not wrapped again.
        R.DrawSpriteText( this.wrappedText, x, y, this.wrappedSize.Width + 100, this.wrappedSize.Height + 100, this.CharacterSize, this.InnerColor * DrawColor, this.FontType, DrawIn.ScreenUnits, DrawLayer );
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //drawn only in RenderNonGUI
    }
}
