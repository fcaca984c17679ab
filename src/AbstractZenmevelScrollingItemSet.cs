using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling list of items beside a vertical scrollbar, drawn only in RenderNonGUI. Remembers
/// where it and each item were last drawn, for input and the mouse wheel.
/// </summary>
public abstract class AbstractZenmevelScrollingItemSet<T> : AbstractZenmevelControl
{
    protected readonly List<T> items = new List<T>();
    protected readonly List<Rect> lastAdjustedScreenBoundsPerItem = new List<Rect>();
    protected ZenmevelButtonSetItemMouseoverDelegate<T> itemMouseoverDelegate = null;

    /// <summary>
    /// Height of all the items together at the last draw.
    /// </summary>
    public float LastMaxInnerY = 0;

    public ZenmevelScrollbarVertical Scrollbar;
    public Rect lastAdjustedScreenBounds;

    protected AbstractZenmevelScrollingItemSet()
    {
        this.Scrollbar = new ZenmevelScrollbarVertical();
    }

    public void AddItem( T Item )
    {
        this.items.Add( Item );
    }

    public void ClearItems()
    {
        this.items.Clear();
    }

    public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<T> NewItemMouseoverDelegate )
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public override void OnPreShow()
    {
        this.Scrollbar.OnPreShow();
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //drawn only in RenderNonGUI
    }

    public override bool HandleMouseWheel( float MouseWheelDelta, Vector2 MousePositionFromTopLeftIncludingScrollOffsetCurrent )
    {
        if ( !this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeftIncludingScrollOffsetCurrent ) )
            return false;
        this.Scrollbar.HandleMouseWheel( MouseWheelDelta );
        return true;
    }

    public override void HandleMouseWheel( float MouseWheelDelta )
    {
        this.Scrollbar.HandleMouseWheel( MouseWheelDelta );
    }
}
