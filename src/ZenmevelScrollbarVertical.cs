using UnityEngine;

/// <summary>
/// Vertical scrollbar owned by a scrolling control. The owner passes its own screen bounds to
/// RenderNonGUI and OnInput; the bar takes the rightmost SCROLLBAR_FULL_WIDTH pixels of them and is
/// only drawn while there is something to scroll (MaxScrollingOffset above 0).
/// </summary>
public class ZenmevelScrollbarVertical : AbstractZenmevelControl
{
    /// <summary>
    /// Pixels scrolled per unit of mouse wheel delta.
    /// </summary>
    public const float PIXELS_PER_WHEEL_UNIT = 10f;
    public const int MINIMUM_THUMB_HEIGHT = 20;

    /// <summary>
    /// How far the content reaches past the owner's height; 0 or less means nothing to scroll.
    /// </summary>
    public float MaxScrollingOffset = 0;
    /// <summary>
    /// How far the content is scrolled up, from 0 to MaxScrollingOffset.
    /// </summary>
    public float CurrentScrollingOffset = 0;
    public bool DidRenderOnLastAttempt = false;

    private Rect lastTrackBounds;
    private Rect lastThumbBounds;
    private bool isDraggingThumb = false;
    private float dragOffsetWithinThumb = 0;

    public override void OnPreShow()
    {
        this.isDraggingThumb = false;
    }

    private void ClampOffset()
    {
        if ( this.CurrentScrollingOffset > this.MaxScrollingOffset )
            this.CurrentScrollingOffset = this.MaxScrollingOffset;
        if ( this.CurrentScrollingOffset < 0 )
            this.CurrentScrollingOffset = 0;
    }

    /// <summary>
    /// Sets the offset from the thumb's top at screen Y.
    /// </summary>
    private void ScrollThumbTo( float ThumbTop )
    {
        float travel = this.lastTrackBounds.height - this.lastThumbBounds.height;
        if ( travel <= 0 )
            return;
        this.CurrentScrollingOffset = ( ThumbTop - this.lastTrackBounds.y ) / travel * this.MaxScrollingOffset;
        this.ClampOffset();
    }

    /// <summary>
    /// A press on the thumb drags it; a press elsewhere on the bar jumps the thumb there. Uses the
    /// bounds of the last draw.
    /// </summary>
    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event currentEvent = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( this.isDraggingThumb )
        {
            if ( currentEvent.type == EventType.MouseUp )
                this.isDraggingThumb = false;
            else if ( currentEvent.type == EventType.MouseDrag )
                this.ScrollThumbTo( MousePositionFromTopLeft.y - this.dragOffsetWithinThumb );
            return;
        }
        if ( !this.DidRenderOnLastAttempt || !this.IsEnabled || !this.CanReceiveMouseInput )
            return;
        if ( !currentEvent.isMouse || currentEvent.type != EventType.MouseDown || !this.lastTrackBounds.Contains( MousePositionFromTopLeft ) )
            return;

        ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
        if ( this.lastThumbBounds.Contains( MousePositionFromTopLeft ) )
            this.dragOffsetWithinThumb = MousePositionFromTopLeft.y - this.lastThumbBounds.y;
        else
        {
            this.dragOffsetWithinThumb = this.lastThumbBounds.height / 2f;
            this.ScrollThumbTo( MousePositionFromTopLeft.y - this.dragOffsetWithinThumb );
        }
        this.isDraggingThumb = true;
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        if ( this.MaxScrollingOffset <= 0 )
        {
            this.CurrentScrollingOffset = 0;
            this.DidRenderOnLastAttempt = false;
            this.isDraggingThumb = false;
            return;
        }
        this.ClampOffset();

        this.lastTrackBounds = new Rect( ParentBounds.xMax - ZenmevelGUIManager.SCROLLBAR_FULL_WIDTH + ZenmevelGUIManager.SCROLLBAR_INNER_PADDING, ParentBounds.y,
            ZenmevelGUIManager.SCROLLBAR_INNER_WIDTH, ParentBounds.height );
        // The thumb is as much of the track as the owner shows of its content.
        float thumbHeight = this.lastTrackBounds.height * this.lastTrackBounds.height / ( this.lastTrackBounds.height + this.MaxScrollingOffset );
        if ( thumbHeight < MINIMUM_THUMB_HEIGHT )
            thumbHeight = MINIMUM_THUMB_HEIGHT;
        if ( thumbHeight > this.lastTrackBounds.height )
            thumbHeight = this.lastTrackBounds.height;
        float thumbY = this.lastTrackBounds.y + ( this.lastTrackBounds.height - thumbHeight ) * ( this.CurrentScrollingOffset / this.MaxScrollingOffset );
        this.lastThumbBounds = new Rect( this.lastTrackBounds.x, thumbY, this.lastTrackBounds.width, thumbHeight );

        R.Draw9PartSprite( Game.defVerticalScrollbar, Mathf.RoundToInt( this.lastTrackBounds.x ), Mathf.RoundToInt( this.lastTrackBounds.y ),
            Mathf.RoundToInt( this.lastTrackBounds.width ), Mathf.RoundToInt( this.lastTrackBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
        R.Draw9PartSprite( Game.defVerticalScrollbarThumb, Mathf.RoundToInt( this.lastThumbBounds.x ), Mathf.RoundToInt( this.lastThumbBounds.y ),
            Mathf.RoundToInt( this.lastThumbBounds.width ), Mathf.RoundToInt( this.lastThumbBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
        this.DidRenderOnLastAttempt = true;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //drawn only in RenderNonGUI
    }

    /// <summary>
    /// A positive delta (wheel up) scrolls towards the top.
    /// </summary>
    public override void HandleMouseWheel( float MouseWheelDelta )
    {
        if ( this.MaxScrollingOffset <= 0 )
            return;
        this.CurrentScrollingOffset -= MouseWheelDelta * PIXELS_PER_WHEEL_UNIT;
        this.ClampOffset();
    }

    /// <summary>
    /// An element whose top is at Y is drawn while no more than FadeDistance of it lies outside the
    /// zone from Top to Bottom.
    /// </summary>
    public bool CalculateShouldDrawElementAtAll( float Y, float FadeDistance, float Top, float Bottom )
    {
        return Y >= Top - FadeDistance && Y <= Bottom - FadeDistance;
    }

    /// <summary>
    /// 1 inside the zone, fading to 0 over FadeDistance as the element crosses the top edge or its
    /// lower part (2 x FadeDistance below its top) crosses the bottom edge.
    /// </summary>
    public float CalculateFadeColorAlpha( float Y, float FadeDistance, float Top, float Bottom )
    {
        if ( FadeDistance <= 0 )
            return ( Y >= Top && Y <= Bottom ) ? 1f : 0f;
        float alpha = 1f;
        if ( Y < Top )
            alpha = 1f - ( Top - Y ) / FadeDistance;
        else if ( Y + FadeDistance + FadeDistance > Bottom )
            alpha = ( Bottom - FadeDistance - Y ) / FadeDistance;
        return Mathf.Clamp( alpha, 0f, 1f );
    }
}
