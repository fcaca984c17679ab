using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling list of TextLines, one under the other, each as tall as its (already wrapped) text.
/// A line can be clicked and hovered: its own delegates run first, then the set's.
/// </summary>
public class ZenmevelButtonTextlineSet : AbstractZenmevelTextLineSet
{
    /// <summary>
    /// Room kept at the left of every line.
    /// </summary>
    public const int TEXT_PADDING_LEFT = 5;

    public bool CenterTextHorizontally = true;
    public int SpacingBetweenItems = 0;
    /// <summary>
    /// Box drawn behind every line that has no box types of its own; null draws none.
    /// </summary>
    public Sprite9PartMeshDefinition Style = Game.defButtonClear;
    /// <summary>
    /// Box drawn behind the whole set; null draws none.
    /// </summary>
    public Sprite9PartMeshDefinition CustomBoxStyle = null;
    /// <summary>
    /// Shrinks the CustomBoxStyle box to the text actually shown, grown by the buffers below.
    /// </summary>
    public bool DrawBoxStyleAroundActualTextSizeOnly = false;
    public int DrawBoxStyleAroundActualTextSize_BufferXLeft = 0;
    public int DrawBoxStyleAroundActualTextSize_BufferXRight = 0;
    public int DrawBoxStyleAroundActualTextSize_BufferY = 0;
    /// <summary>
    /// Added to a line's width when it is drawn, so text already wrapped is not wrapped again.
    /// </summary>
    public int AddedWidthOnTextDraw = 100;

    private bool resetScrollPositionNext = false;

    public void SetItems( IEnumerable<TextLine> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
    }

    public List<TextLine> GetItems()
    {
        return this.items;
    }

    /// <summary>
    /// Each line of Text (split at newlines) becomes its own item, wrapped to Width.
    /// </summary>
    public void AddAndWrapTextAsIndependentItems( string Text, float Width, BitmapFontType FontType, float CharacterSize )
    {
        if ( Text == null )
            return;
        string[] lines = Text.Split( '\n' );
        for ( int i = 0; i < lines.Length; i++ )
            this.items.Add( new TextLine( lines[i], FontType, CharacterSize, ColorMath.White, Mathf.RoundToInt( Width ) ) );
    }

    /// <summary>
    /// Scrolls back to the top on the next draw.
    /// </summary>
    public void ResetScrollPosition()
    {
        this.resetScrollPositionNext = true;
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;
        this.lastAdjustedScreenBoundsPerItem.Clear();

        if ( this.resetScrollPositionNext )
        {
            this.Scrollbar.CurrentScrollingOffset = 0;
            this.resetScrollPositionNext = false;
        }

        // Measured on the last draw, like the other scrolling controls.
        this.Scrollbar.MaxScrollingOffset = this.LastMaxInnerY - this.childBounds.height;

        float lineX = adjustedScreenBounds.x + TEXT_PADDING_LEFT;
        float lineWidth = adjustedScreenBounds.width - ZenmevelGUIManager.SCROLLBAR_FULL_WIDTH - TEXT_PADDING_LEFT;

        if ( this.CustomBoxStyle != null )
        {
            Rect box = adjustedScreenBounds;
            if ( this.DrawBoxStyleAroundActualTextSizeOnly )
            {
                float widestText = 0;
                for ( int i = 0; i < this.items.Count; i++ )
                {
                    if ( this.items[i].TextSize.Width > widestText )
                        widestText = this.items[i].TextSize.Width;
                }
                float shownHeight = Mathf.Min( this.LastMaxInnerY, adjustedScreenBounds.height );
                box = new Rect( lineX - this.DrawBoxStyleAroundActualTextSize_BufferXLeft, adjustedScreenBounds.y - this.DrawBoxStyleAroundActualTextSize_BufferY,
                    Mathf.Min( widestText, lineWidth ) + this.DrawBoxStyleAroundActualTextSize_BufferXLeft + this.DrawBoxStyleAroundActualTextSize_BufferXRight,
                    shownHeight + this.DrawBoxStyleAroundActualTextSize_BufferY + this.DrawBoxStyleAroundActualTextSize_BufferY );
            }
            R.Draw9PartSprite( this.CustomBoxStyle, Mathf.RoundToInt( box.x ), Mathf.RoundToInt( box.y ), Mathf.RoundToInt( box.width ), Mathf.RoundToInt( box.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
        }

        this.Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft );

        float topOfScrollbarZone = adjustedScreenBounds.y;
        float bottomOfScrollbarZone = adjustedScreenBounds.yMax;
        float curY = 0;
        Color fadeColor = ColorMath.White;
        for ( int i = 0; i < this.items.Count; i++ )
        {
            TextLine item = this.items[i];
            float height = item.TextSize.Height;
            if ( item.Image != null && item.Image.SpriteHeight > height )
                height = item.Image.SpriteHeight;
            Rect currentRect = new Rect( lineX, adjustedScreenBounds.y + curY - this.Scrollbar.CurrentScrollingOffset, lineWidth, height );
            curY += height + this.SpacingBetweenItems;
            item.LastAdjustedScreenBounds = currentRect;
            this.lastAdjustedScreenBoundsPerItem.Add( currentRect );

            // The fade reaches in half a line, at most 18 pixels.
            float halfPointOrCapped = Mathf.Min( height / 2f, 18f );
            if ( !this.Scrollbar.CalculateShouldDrawElementAtAll( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone ) )
                continue;
            fadeColor.a = this.Scrollbar.CalculateFadeColorAlpha( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone );
            Color lineColor = DrawColor * fadeColor;

            bool isHovered = currentRect.Contains( MousePositionFromTopLeft );
            Sprite9PartMeshDefinition box = this.Style;
            if ( isHovered && item.defHighlighted != null )
                box = item.defHighlighted;
            else if ( item.defNormal != null )
                box = item.defNormal;
            if ( box != null )
                R.Draw9PartSprite( box, Mathf.RoundToInt( currentRect.x ), Mathf.RoundToInt( currentRect.y ), Mathf.RoundToInt( currentRect.width ), Mathf.RoundToInt( currentRect.height ), true, DrawIn.ScreenUnits, lineColor, DrawLayer );

            float textX = currentRect.x;
            if ( item.Image != null )
            {
                R.DrawImage( item.Image, Mathf.RoundToInt( currentRect.x ), Mathf.RoundToInt( currentRect.y ), lineColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer );
                textX += item.Image.SpriteWidth + 4;
            }
            if ( item.OverlayImage != null )
                R.DrawImage( item.OverlayImage, Mathf.RoundToInt( currentRect.x ), Mathf.RoundToInt( currentRect.y ), lineColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer );

            if ( string.IsNullOrEmpty( item.DrawnText ) )
                continue;
            if ( this.CenterTextHorizontally )
                textX = currentRect.x + ( currentRect.width - item.TextSize.Width ) / 2f;
            R.DrawSpriteText( item.DrawnText, Mathf.RoundToInt( textX ), Mathf.RoundToInt( currentRect.y ), Mathf.RoundToInt( currentRect.xMax - textX ) + this.AddedWidthOnTextDraw,
                Mathf.RoundToInt( currentRect.height ) + this.AddedWidthOnTextDraw, item.DrawnFontCharacterSize, item.InnerColor * lineColor, item.DrawnFontType, DrawIn.ScreenUnits, DrawLayer );
        }
        this.LastMaxInnerY = curY;
    }
}
