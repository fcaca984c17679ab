using UnityEngine;

/// <summary>
/// Scrolling set of TextLines. Hovering a line runs its own MouseoverDelegate, then the set's;
/// clicking one runs its own ClickDelegate, or else the set's.
/// </summary>
public abstract class AbstractZenmevelTextLineSet : AbstractZenmevelScrollingItemSet<TextLine>
{
    private ZenmevelButtonSetItemClicked<TextLine> itemClickedDelegate = null;
    private float lastClicked = 0;

    public void SetItemClickedDelegate( ZenmevelButtonSetItemClicked<TextLine> NewItemClickedDelegate )
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        // The scrollbar takes input before the enabled and bounds checks, so it still works while
        // the set is disabled or the cursor is outside it.
        this.Scrollbar.OnInput( MousePositionFromTopLeft );
        if ( !this.IsEnabled || !this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
            return;
        if ( !this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, false ) )
            return;

        Event currentEvent = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        bool isMouseDown = this.CanReceiveMouseInput && currentEvent.isMouse && currentEvent.type == EventType.MouseDown;
        // Read before lastClicked is updated below, so it compares against the previous click.
        // Only the set's delegate is told of a rapid click; an item's own ClickDelegate is not.
        bool isRapidMouseClick = Time.time - this.lastClicked < 0.3f;
        // Stops at the shorter list, so an item with no recorded bounds is never hovered or
        // clicked. There is no break, so overlapping bounds send the event to every item under the
        // cursor.
        for ( int i = 0; i < this.items.Count && i < this.lastAdjustedScreenBoundsPerItem.Count; i++ )
        {
            if ( !this.lastAdjustedScreenBoundsPerItem[i].Contains( MousePositionFromTopLeft ) )
                continue;
            TextLine item = this.items[i];
            if ( item.MouseoverDelegate != null )
                item.MouseoverDelegate();
            if ( this.itemMouseoverDelegate != null )
                this.itemMouseoverDelegate( item );

            if ( !isMouseDown )
                continue;
            bool isRightClick = ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right;
            if ( item.ClickDelegate != null )
            {
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( item.ClickDelegate, isRightClick );
            }
            else if ( this.itemClickedDelegate != null )
            {
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<TextLine>( this.itemClickedDelegate, item, isRapidMouseClick, isRightClick );
            }
            // Set on any mouse-down over an item, even one with no delegate to call.
            this.lastClicked = Time.time;
        }
    }
}
