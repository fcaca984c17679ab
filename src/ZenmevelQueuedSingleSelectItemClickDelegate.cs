/// <summary>
/// A queued change of a dropdown's selection.
/// </summary>
public class ZenmevelQueuedSingleSelectItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
    private readonly ZenmevelSingleSelectSelectionChangedDelegate<T> selectionChangedDelegate;
    private readonly T item;

    public ZenmevelQueuedSingleSelectItemClickDelegate( ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item )
    {
        this.selectionChangedDelegate = Delegate;
        this.item = Item;
    }

    /// <summary>
    /// A null delegate makes this a no-op; the delegate gets the item chosen when the click was
    /// queued.
    /// </summary>
    public override void Execute()
    {
        if ( this.selectionChangedDelegate != null )
            this.selectionChangedDelegate( this.item );
    }
}
