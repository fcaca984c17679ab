/// <summary>
/// A window kept in the middle of the screen, not draggable, and hidden by Close, which the
/// Cancel key calls.
/// </summary>
public abstract class AbstractCenteredWindow : AbstractZenmevelWindow
{
    protected AbstractCenteredWindow()
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Hides the window.
    /// </summary>
    public virtual void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        if ( Bind != KeyBind.Cancel )
            return false;
        this.Close();
        return true;
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }
}
