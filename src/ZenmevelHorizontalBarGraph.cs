using UnityEngine;

/// <summary>
/// Scrolling list of horizontal bars, one row per data point: the label in the first
/// LabelAreaWidth pixels, then a bar (drawn with the point's LineImage) as long as its value in
/// proportion to the largest value, then the value itself.
/// </summary>
public class ZenmevelHorizontalBarGraph : AbstractZenmevelScrollingItemSet<BarGraphDataPoint>
{
    public const int ROW_HEIGHT = 24;
    public const int BAR_THICKNESS = 14;
    /// <summary>
    /// Room kept right of the longest bar for its value.
    /// </summary>
    public const int VALUE_TEXT_WIDTH = 50;

    public int LabelAreaWidth = 200;
    public BitmapFontType ValueFontType = BitmapFontType.ZektonWhiteBold;
    public float ValueCharacterSize = 14f;

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        this.Scrollbar.OnInput( MousePositionFromTopLeft );
        if ( !this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, false ) )
            return;
        if ( this.itemMouseoverDelegate == null )
            return;
        // Row rects come from the last render, so both counts bound the loop; items added since
        // then get no mouseover until they are drawn.
        for ( int i = 0; i < this.items.Count && i < this.lastAdjustedScreenBoundsPerItem.Count; i++ )
        {
            if ( this.lastAdjustedScreenBoundsPerItem[i].Contains( MousePositionFromTopLeft ) )
                this.itemMouseoverDelegate( this.items[i] );
        }
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;
        this.lastAdjustedScreenBoundsPerItem.Clear();

        // LastMaxInnerY is set at the end of the previous render, so a change in row count reaches
        // the scroll range one frame later.
        this.Scrollbar.MaxScrollingOffset = this.LastMaxInnerY - this.childBounds.height;
        this.Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft );

        // Bars scale to the largest magnitude, so a negative value draws as long as its positive;
        // only the value text shows the sign.
        int largestValue = 0;
        for ( int i = 0; i < this.items.Count; i++ )
        {
            if ( Mathf.Abs( this.items[i].Value ) > largestValue )
                largestValue = Mathf.Abs( this.items[i].Value );
        }
        float barAreaX = adjustedScreenBounds.x + this.LabelAreaWidth;
        // E.g. a 600-pixel-wide graph with the default 200-pixel label area leaves 350 pixels for
        // bars, minus the scrollbar width.
        float barAreaWidth = adjustedScreenBounds.width - this.LabelAreaWidth - ZenmevelGUIManager.SCROLLBAR_FULL_WIDTH - VALUE_TEXT_WIDTH;

        float topOfScrollbarZone = adjustedScreenBounds.y;
        float bottomOfScrollbarZone = adjustedScreenBounds.yMax;
        Color fadeColor = ColorMath.White;
        float curY = 0;
        for ( int i = 0; i < this.items.Count; i++ )
        {
            BarGraphDataPoint item = this.items[i];
            Rect rowRect = new Rect( adjustedScreenBounds.x, adjustedScreenBounds.y + curY - this.Scrollbar.CurrentScrollingOffset,
                adjustedScreenBounds.width - ZenmevelGUIManager.SCROLLBAR_FULL_WIDTH, ROW_HEIGHT );
            curY += ROW_HEIGHT;
            // Added before the visibility check so that entry i always matches items[i] for
            // OnInput.
            this.lastAdjustedScreenBoundsPerItem.Add( rowRect );

            if ( !this.Scrollbar.CalculateShouldDrawElementAtAll( rowRect.y, ROW_HEIGHT / 2f, topOfScrollbarZone, bottomOfScrollbarZone ) )
                continue;
            fadeColor.a = this.Scrollbar.CalculateFadeColorAlpha( rowRect.y, ROW_HEIGHT / 2f, topOfScrollbarZone, bottomOfScrollbarZone );
            Color rowColor = DrawColor * fadeColor;

            if ( !string.IsNullOrEmpty( item.Label ) )
                ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( rowRect.x, rowRect.y, this.LabelAreaWidth, ROW_HEIGHT ), item.Label,
                    item.LabelFont, item.LabelFontSize, false, true, rowColor, DrawLayer );

            // E.g. value 20 with largest 80 and 300 pixels gives 75; when every value is 0 no bar
            // is drawn and nothing divides by zero.
            float barLength = largestValue > 0 ? barAreaWidth * Mathf.Abs( item.Value ) / largestValue : 0;
            float barCenterY = rowRect.y + ROW_HEIGHT / 2f;
            if ( barLength >= 1 && item.LineImage != null )
                R.DrawLineAngled( barAreaX, barCenterY, barAreaX + barLength, barCenterY, BAR_THICKNESS, rowColor, ShaderType.Normal, item.LineImage,
                    AnchorLocation.Length, DrawIn.ScreenUnits, DrawLayer );

            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( barAreaX + barLength + 6, rowRect.y, VALUE_TEXT_WIDTH, ROW_HEIGHT ), item.Value.ToString(),
                this.ValueFontType, this.ValueCharacterSize, false, true, rowColor, DrawLayer );
        }
        this.LastMaxInnerY = curY;
    }
}
