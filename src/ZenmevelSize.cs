/// <summary>
/// A width and height in whole units, as returned by text measuring.
/// </summary>
public struct ZenmevelSize
{
    public int Width;
    public int Height;

    public static readonly ZenmevelSize ZeroZeroInstance = ZenmevelSize.Create( 0, 0 );

    //returns a copy
    public static ZenmevelSize Create( int Width, int Height )
    {
        ZenmevelSize result;
        result.Width = Width;
        result.Height = Height;
        return result;
    }
}
