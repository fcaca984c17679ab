/// <summary>
/// A queued button click.
/// </summary>
public class ZenmevelQueuedButtonClickDelegate : ZenmevelQueuedClickDelegate
{
    private readonly ZenmevelButtonClickDelegate clickDelegate;
    private readonly bool wasRightClick;

    public ZenmevelQueuedButtonClickDelegate( ZenmevelButtonClickDelegate Delegate, bool WasRightClick )
    {
        this.clickDelegate = Delegate;
        this.wasRightClick = WasRightClick;
    }

    /// <summary>
    /// A null delegate makes this a no-op; the delegate gets the right-click flag captured when
    /// queued.
    /// </summary>
    public override void Execute()
    {
        if ( this.clickDelegate != null )
            this.clickDelegate( this.wasRightClick );
    }
}
