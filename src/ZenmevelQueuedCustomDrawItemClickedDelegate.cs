/// <summary>
/// A queued click on an item of a custom-drawn button set.
/// </summary>
public class ZenmevelQueuedCustomDrawItemClickedDelegate<T> : ZenmevelQueuedClickDelegate
{
    private readonly ZenmevelCustomDrawItemClicked<T> clickDelegate;
    private readonly T item;
    private readonly ZenmevelRectangle screenDrawRect;
    private readonly ZenmevelPoint clickPoint;
    private readonly bool isDoubleClick;
    private readonly bool isRightClick;

    public ZenmevelQueuedCustomDrawItemClickedDelegate( ZenmevelCustomDrawItemClicked<T> Delegate, T Item, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick )
    {
        this.clickDelegate = Delegate;
        this.item = Item;
        this.screenDrawRect = ScreenDrawRect;
        this.clickPoint = ClickPoint;
        this.isDoubleClick = IsDoubleClick;
        this.isRightClick = IsRightClick;
    }

    /// <summary>
    /// A null delegate makes this a no-op; arguments go to the delegate in constructor order, with
    /// the draw rectangle and click point held from when the click was queued.
    /// </summary>
    public override void Execute()
    {
        if ( this.clickDelegate != null )
            this.clickDelegate( this.item, this.screenDrawRect, this.clickPoint, this.isDoubleClick, this.isRightClick );
    }
}
