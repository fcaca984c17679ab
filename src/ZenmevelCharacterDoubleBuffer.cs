/// <summary>
/// Text that is rebuilt every update but rarely changes: the finished string is kept, and handed
/// out again without a new allocation as long as the rebuilt text is the same.
/// </summary>
public class ZenmevelCharacterDoubleBuffer
{
    private readonly ZenmevelCharacterBuffer working = new ZenmevelCharacterBuffer();
    private string lastString = "";
    private bool needsReset = false;

    /// <summary>
    /// Starts a fresh text if the last one was already handed out.
    /// </summary>
    public void EnsureResetForNextUpdate()
    {
        if ( needsReset )
        {
            working.Clear();
            needsReset = false;
        }
    }

    public ZenmevelCharacterDoubleBuffer Add( string Text )
    {
        EnsureResetForNextUpdate();
        working.Add( Text );
        return this;
    }
    public ZenmevelCharacterDoubleBuffer Add( char Character )
    {
        EnsureResetForNextUpdate();
        working.Add( Character );
        return this;
    }
    public ZenmevelCharacterDoubleBuffer Add( int Number )
    {
        EnsureResetForNextUpdate();
        working.Add( Number );
        return this;
    }
    public ZenmevelCharacterDoubleBuffer Add( float Number )
    {
        EnsureResetForNextUpdate();
        working.Add( Number );
        return this;
    }

    public void Clear()
    {
        working.Clear();
        needsReset = false;
    }

    /// <summary>
    /// Length of the text being built; 0 once it has been handed out and not yet restarted.
    /// </summary>
    public int GetLength()
    {
        return needsReset ? 0 : working.GetLength();
    }

    /// <summary>
    /// The finished text; the next Add or EnsureResetForNextUpdate starts a new one.
    /// </summary>
    public string GetStringAndResetForNextUpdate()
    {
        if ( !needsReset && !working.GetContentsEqual( lastString ) )
            lastString = working.ToString();
        needsReset = true;
        return lastString;
    }

    public override string ToString()
    {
        return needsReset ? lastString : working.ToString();
    }
}
