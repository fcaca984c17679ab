using System;
using System.Text;

/// <summary>
/// A reusable text builder for logs and tooltips: Clear keeps the grown storage, so building the
/// same kind of text every frame makes no new garbage until ToString is called.
/// </summary>
public class ZenmevelCharacterBuffer
{
    private readonly StringBuilder builder = new StringBuilder( 256 );

    //one shared instance for short-lived use, guarded like ZenmevelSerializationBuffer's
    private static readonly ZenmevelCharacterBuffer temporaryBuffer = new ZenmevelCharacterBuffer();
    private static bool temporaryBufferIsAvailable = true;

    public ZenmevelCharacterBuffer Add( string Text )
    {
        builder.Append( Text );
        return this;
    }
    public ZenmevelCharacterBuffer Add( char Character )
    {
        builder.Append( Character );
        return this;
    }
    public ZenmevelCharacterBuffer Add( int Number )
    {
        builder.Append( Number );
        return this;
    }
    public ZenmevelCharacterBuffer Add( long Number )
    {
        builder.Append( Number );
        return this;
    }
    public ZenmevelCharacterBuffer Add( float Number )
    {
        builder.Append( Number );
        return this;
    }
    public ZenmevelCharacterBuffer Add( double Number )
    {
        builder.Append( Number );
        return this;
    }
    public ZenmevelCharacterBuffer Add( bool Value )
    {
        builder.Append( Value );
        return this;
    }

    public void Clear()
    {
        builder.Length = 0;
    }

    public int GetLength()
    {
        return builder.Length;
    }

    public bool GetIsEmpty()
    {
        return builder.Length == 0;
    }

    /// <summary>
    /// True when the contents are exactly Text, compared without building a string.
    /// </summary>
    internal bool GetContentsEqual( string Text )
    {
        return Text != null && builder.Equals( Text.AsSpan() );
    }

    public override string ToString()
    {
        return builder.ToString();
    }

    /// <summary>
    /// Hands out the shared instance; every call must be matched by one ReleaseTemporaryBuffer.
    /// </summary>
    public static ZenmevelCharacterBuffer AcquireTemporaryBuffer()
    {
        if ( !temporaryBufferIsAvailable )
        {
            ReleaseTemporaryBuffer();
            throw new Exception( "ZenmevelCharacterBuffer.AcquireTemporaryBuffer() called twice since last call to ReleaseTemporaryBuffer (if any)! Calling code needs to use a different instance." );
        }
        temporaryBufferIsAvailable = false;
        return temporaryBuffer;
    }
    public static void ReleaseTemporaryBuffer()
    {
        if ( temporaryBufferIsAvailable )
            throw new Exception( "ZenmevelCharacterBuffer.ReleaseTemporaryBuffer() called twice since last call to AcquireTemporaryBuffer (or called before AcquireTemporaryBuffer was ever called)!" );
        temporaryBufferIsAvailable = true;
        temporaryBuffer.Clear();
    }
}
