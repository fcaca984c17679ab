using UnityEngine;

/// <summary>
/// Scrolling grid of TextLine buttons, ItemWidth by ItemHeight each, flowing left to right and
/// then down. Each button shows its line's image (scaled by ImageScale, hue shifted when the line
/// asks) and its text.
/// </summary>
public class ZenmevelFlowButtons : AbstractZenmevelTextLineSet
{
    public int ItemWidth = 64;
    public int ItemHeight = 64;
    public int TopOffsetY = 12;

    public Sprite9PartMeshDefinition BackgroundStyle = Game.defPanelTextWhite;
    public Sprite9PartMeshDefinition HighlightedItemStyle = Game.defButtonHighlighted;
    public Sprite9PartMeshDefinition NonHighlightedItemStyle = Game.defButton;

    public ZenmevelPoint TextOffset = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint ImageOffset = ZenmevelPoint.ZeroZeroPoint;
    public float ImageScale = 1f;
    public bool CenterTextHorizontally = true;
    public bool CenterTextVertically = false;

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;
        this.lastAdjustedScreenBoundsPerItem.Clear();

        if ( this.BackgroundStyle != null )
            R.Draw9PartSprite( this.BackgroundStyle, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ),
                Mathf.RoundToInt( adjustedScreenBounds.width ), Mathf.RoundToInt( adjustedScreenBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        // LastMaxInnerY is recomputed further down, so the scroll range uses the content height
        // from the previous frame.
        this.Scrollbar.MaxScrollingOffset = this.LastMaxInnerY - this.childBounds.height;
        this.Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft );

        // Room is kept at the right for the scrollbar.
        float maxX = adjustedScreenBounds.width - ZenmevelGUIManager.SCROLLBAR_FULL_WIDTH;
        float curX = 0;
        float curY = this.TopOffsetY;
        float topOfScrollbarZone = adjustedScreenBounds.y + this.TopOffsetY;
        float bottomOfScrollbarZone = adjustedScreenBounds.yMax;
        Color fadeColor = ColorMath.White;
        this.LastMaxInnerY = 0;
        for ( int i = 0; i < this.items.Count; i++ )
        {
            TextLine item = this.items[i];
            // Rows are laid out in unscrolled coordinates. The scroll offset is subtracted only
            // here.
            Rect currentRect = new Rect( adjustedScreenBounds.x + curX, adjustedScreenBounds.y + curY - this.Scrollbar.CurrentScrollingOffset, this.ItemWidth, this.ItemHeight );
            this.LastMaxInnerY = curY + this.ItemHeight;
            // Bounds are recorded before culling, so every item keeps bounds at the same index as
            // in items, even when it is not drawn.
            item.LastAdjustedScreenBounds = currentRect;
            this.lastAdjustedScreenBoundsPerItem.Add( currentRect );

            // Wrapping is checked after placing, so the first item of a row is placed even if it
            // is wider than maxX. Example: maxX 280 and ItemWidth 64 give x of 0, 64, 128 and 192,
            // then 256 + 64 > 280 wraps, so four per row.
            curX += this.ItemWidth;
            // A row is full when the next button would pass the usable width.
            if ( curX + this.ItemWidth > maxX )
            {
                curX = 0;
                curY += this.ItemHeight;
            }

            // Half the item height, but at most 18, is passed to the scrollbar's visibility and
            // fade tests.
            float halfPointOrCapped = Mathf.Min( currentRect.height / 2f, 18f );
            if ( !this.Scrollbar.CalculateShouldDrawElementAtAll( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone ) )
                continue;
            fadeColor.a = this.Scrollbar.CalculateFadeColorAlpha( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone );
            Color buttonColor = DrawColor * fadeColor;

            bool isHovered = currentRect.Contains( MousePositionFromTopLeft );
            Sprite9PartMeshDefinition style = isHovered ? this.HighlightedItemStyle : this.NonHighlightedItemStyle;
            // A style set on the item overrides the panel's style for that state.
            if ( isHovered && item.defHighlighted != null )
                style = item.defHighlighted;
            else if ( !isHovered && item.defNormal != null )
                style = item.defNormal;
            if ( style != null )
                R.Draw9PartSprite( style, Mathf.RoundToInt( currentRect.x ), Mathf.RoundToInt( currentRect.y ), Mathf.RoundToInt( currentRect.width ), Mathf.RoundToInt( currentRect.height ), true, DrawIn.ScreenUnits, buttonColor, DrawLayer );

            if ( item.Image != null )
            {
                // The image is centred on the button, then moved by ImageOffset.
                float imageWidth = item.Image.SpriteWidth * this.ImageScale;
                float imageHeight = item.Image.SpriteHeight * this.ImageScale;
                int imageX = Mathf.RoundToInt( currentRect.x + ( currentRect.width - imageWidth ) / 2f ) + this.ImageOffset.X;
                int imageY = Mathf.RoundToInt( currentRect.y + ( currentRect.height - imageHeight ) / 2f ) + this.ImageOffset.Y;
                ShaderType shader = ShaderType.Normal;
                // A negative HueShift means no shift. NextHueShift must be set before the HSV draw
                // that uses it.
                if ( item.HueShift >= 0 )
                {
                    R.NextHueShift = item.HueShift;
                    shader = ShaderType.HSV;
                }
                R.DrawImageScaled( item.Image, imageX, imageY, buttonColor, shader, 0, 0, this.ImageScale, DrawFrom.UpperLeftScreen, DrawLayer );
                // The overlay always uses the normal shader, so it is never hue shifted.
                if ( item.OverlayImage != null )
                    R.DrawImageScaled( item.OverlayImage, imageX, imageY, buttonColor, ShaderType.Normal, 0, 0, this.ImageScale, DrawFrom.UpperLeftScreen, DrawLayer );
            }

            if ( string.IsNullOrEmpty( item.DrawnText ) )
                continue;
            float textX = currentRect.x;
            float textY = currentRect.y;
            if ( this.CenterTextHorizontally )
                textX += ( currentRect.width - item.TextSize.Width ) / 2f;
            if ( this.CenterTextVertically )
                textY += ( currentRect.height - item.TextSize.Height ) / 2f;
            R.DrawSpriteText( item.DrawnText, Mathf.RoundToInt( textX ) + this.TextOffset.X, Mathf.RoundToInt( textY ) + this.TextOffset.Y, item.DrawnFontCharacterSize,
                item.InnerColor * buttonColor, item.DrawnFontType, DrawIn.ScreenUnits, DrawLayer );
        }
        // Adds the top offset again so the scrollable height leaves the same space below the last
        // row.
        this.LastMaxInnerY += this.TopOffsetY;
    }
}
