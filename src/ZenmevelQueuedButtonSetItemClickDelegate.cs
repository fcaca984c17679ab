/// <summary>
/// A queued click on an item of a button set.
/// </summary>
public class ZenmevelQueuedButtonSetItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
    private readonly ZenmevelButtonSetItemClicked<T> clickDelegate;
    private readonly T item;
    private readonly bool isDoubleClick;
    private readonly bool isRightClick;

    public ZenmevelQueuedButtonSetItemClickDelegate( ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick, bool IsRightClick )
    {
        this.clickDelegate = Delegate;
        this.item = Item;
        this.isDoubleClick = IsDoubleClick;
        this.isRightClick = IsRightClick;
    }

    /// <summary>
    /// A null delegate makes this a no-op; the double- and right-click flags are those given when
    /// the click was queued.
    /// </summary>
    public override void Execute()
    {
        if ( this.clickDelegate != null )
            this.clickDelegate( this.item, this.isDoubleClick, this.isRightClick );
    }
}
