/*
 * Lets the player pick one of a list of items by clicking or dragging a thumb along a track.
 * RenderNonGUI works out the track rectangle on each draw and stores it, and OnInput hit-tests
 * against that stored rectangle, so input always uses the layout from the last draw. Pressing on
 * the track starts a drag that follows MouseDrag events until MouseUp. The isDragging flag is
 * shared between input and drawing, where it picks the active thumb sprite. The selected index is
 * the only selection state, and the thumb position and value text are derived from it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slider over a fixed list of items: the track spans the width less ValueTextWidth, and each item
/// has an even share of it. Dragging or clicking the track selects the nearest item and reports
/// it; SetSelectedItem changes the selection without reporting it.
/// </summary>
public class ZenmevelHorizontalSlider<T> : AbstractZenmevelControl
{
    /// <summary>
    /// Room kept right of the track for the selected item's text; 0 shows no text.
    /// </summary>
    public int ValueTextWidth = 0;
    public BitmapFontType FontType = BitmapFontType.ZektonWhiteBold;
    public float CharacterSize = 13f;

    private readonly List<T> items = new List<T>();
    /// <summary>
    /// -1 means no selection; SetItems sets it to -1 only when the list is empty.
    /// </summary>
    private int selectedIndex = -1;
    private ZenmevelHorizontalSliderSelectionChangedDelegate<T> selectionChangedDelegate = null;
    private ZenmevelHorizontalSliderItemDelegate<T> itemDelegate = null;

    /// <summary>
    /// Both rectangles are zero-sized until the first draw, so Rect.Contains is false for every
    /// point and no click can start a drag.
    /// </summary>
    private Rect lastAdjustedScreenBounds;
    private Rect lastTrackBounds;
    private bool isDragging = false;

    /// <summary>
    /// Replaces the items and selects the first one.
    /// </summary>
    public void SetItems( IEnumerable<T> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
        // Selecting the first item here does not call the selection-changed delegate.
        this.selectedIndex = this.items.Count > 0 ? 0 : -1;
    }

    public void SetSelectionChangedDelegate( ZenmevelHorizontalSliderSelectionChangedDelegate<T> NewSelectionChangedDelegate )
    {
        this.selectionChangedDelegate = NewSelectionChangedDelegate;
    }

    public void SetItemDelegate( ZenmevelHorizontalSliderItemDelegate<T> NewItemDelegate )
    {
        this.itemDelegate = NewItemDelegate;
    }

    /// <summary>
    /// With no items this is default(T).
    /// </summary>
    public T GetSelectedItem()
    {
        if ( this.selectedIndex < 0 || this.selectedIndex >= this.items.Count )
            return default( T );
        return this.items[this.selectedIndex];
    }

    /// <summary>
    /// Selects the first item equal to NewSelectedItem; an item not in the list leaves the
    /// selection as it is.
    /// </summary>
    public void SetSelectedItem( T NewSelectedItem )
    {
        int index = this.items.IndexOf( NewSelectedItem );
        if ( index >= 0 )
            this.selectedIndex = index;
    }

    public override void OnPreShow()
    {
        // Clears any drag left over, so the thumb is not drawn active and MouseDrag events are
        // ignored until a new MouseDown on the track.
        this.isDragging = false;
    }

    /// <summary>
    /// Selects the item nearest to screen X, reporting it when the selection changed.
    /// </summary>
    private void SelectFromScreenX( float X )
    {
        if ( this.items.Count == 0 )
            return;
        int index = 0;
        if ( this.items.Count > 1 && this.lastTrackBounds.width > 0 )
        {
            // Example: a track at x 100 and 200 wide with 5 items, and X 160, gives portion 0.3,
            // then 0.3 * 4 = 1.2, which rounds to index 1.
            float portion = ( X - this.lastTrackBounds.x ) / this.lastTrackBounds.width;
            index = Mathf.RoundToInt( portion * ( this.items.Count - 1 ) );
        }
        // A point left or right of the track gives a portion below 0 or above 1, which lands here
        // on the first or last item.
        index = Mathf.Clamp( index, 0, this.items.Count - 1 );
        // Dragging across one item's share reports it only once, on entry.
        if ( index == this.selectedIndex )
            return;
        this.selectedIndex = index;
        if ( this.selectionChangedDelegate != null )
            this.selectionChangedDelegate( this.items[index] );
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event currentEvent = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        // Once a drag has started, the mouse may leave the track and the control may be disabled,
        // and X still moves the selection; a MouseUp anywhere ends the drag.
        if ( this.isDragging )
        {
            if ( currentEvent.type == EventType.MouseUp )
                this.isDragging = false;
            else if ( currentEvent.type == EventType.MouseDrag )
                this.SelectFromScreenX( MousePositionFromTopLeft.x );
        }
        else if ( this.IsEnabled && this.CanReceiveMouseInput && currentEvent.isMouse && currentEvent.type == EventType.MouseDown &&
            this.lastTrackBounds.Contains( MousePositionFromTopLeft ) )
        {
            // Consumed so no other control also acts on this press.
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            this.isDragging = true;
            this.SelectFromScreenX( MousePositionFromTopLeft.x );
        }
        // Mouseover uses the whole bounds, value text area included, not just the track.
        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.IsEnabled && this.CanReceiveMouseInput );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;
        this.lastTrackBounds = new Rect( adjustedScreenBounds.x, adjustedScreenBounds.y, adjustedScreenBounds.width - this.ValueTextWidth, adjustedScreenBounds.height );

        R.Draw9PartSprite( Game.defHorizontalSlider, Mathf.RoundToInt( this.lastTrackBounds.x ), Mathf.RoundToInt( this.lastTrackBounds.y ),
            Mathf.RoundToInt( this.lastTrackBounds.width ), Mathf.RoundToInt( this.lastTrackBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        if ( this.selectedIndex < 0 || this.selectedIndex >= this.items.Count )
            return;

        GameImage thumb = this.isDragging ? Game.guiHorizontalSliderThumbActive : Game.guiHorizontalSliderThumb;
        if ( thumb != null )
        {
            // Example: with 5 items and index 2, portion is 2 / 4 = 0.5, so the thumb is centred
            // on the middle of the track. A single item sits at the left edge.
            float portion = this.items.Count > 1 ? (float)this.selectedIndex / ( this.items.Count - 1 ) : 0f;
            float thumbCenterX = this.lastTrackBounds.x + portion * this.lastTrackBounds.width;
            R.DrawImage( thumb, Mathf.RoundToInt( thumbCenterX - thumb.SpriteWidth / 2f ), Mathf.RoundToInt( this.lastTrackBounds.y + ( this.lastTrackBounds.height - thumb.SpriteHeight ) / 2f ),
                DrawColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer );
        }

        if ( this.ValueTextWidth <= 0 )
            return;
        T item = this.items[this.selectedIndex];
        // The item delegate's text is used when one is set; otherwise ToString, or an empty string
        // for a null item, which draws nothing.
        string valueText = this.itemDelegate != null ? this.itemDelegate( item ) : ( item == null ? "" : item.ToString() );
        if ( string.IsNullOrEmpty( valueText ) )
            return;
        // The text starts 5 pixels right of the track, and those 5 pixels come out of
        // ValueTextWidth.
        Rect textBounds = new Rect( this.lastTrackBounds.xMax + 5, adjustedScreenBounds.y, this.ValueTextWidth - 5, adjustedScreenBounds.height );
        ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( textBounds, valueText, this.FontType, this.CharacterSize, false, true, ColorMath.MenuTextColor * DrawColor, DrawLayer );
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //drawn only in RenderNonGUI
    }
}
