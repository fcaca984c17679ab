using UnityEngine;

/// <summary>
/// An integer rectangle: X and Y are the top-left corner, and Right and Bottom lie just past the
/// last column and row (X + Width, Y + Height).
/// </summary>
public struct ZenmevelRectangle
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public static readonly ZenmevelRectangle AllZerosInstance = ZenmevelRectangle.Create( 0, 0, 0, 0 );
    public static readonly Rect UnityRect_Empty = new Rect( 0, 0, 0, 0 );

    public ZenmevelRectangle( int X, int Y, int Width, int Height )
    {
        this.X = X;
        this.Y = Y;
        this.Width = Width;
        this.Height = Height;
    }

    //returns a copy
    public static ZenmevelRectangle Create( int X, int Y, int Width, int Height )
    {
        ZenmevelRectangle result;
        result.X = X;
        result.Y = Y;
        result.Width = Width;
        result.Height = Height;
        return result;
    }

    public int Left { get { return X; } }
    public int Top { get { return Y; } }
    public int Right { get { return X + Width; } }
    public int Bottom { get { return Y + Height; } }

    /// <summary>
    /// True when the two overlap by at least one unit; rectangles that only touch edges do not.
    /// </summary>
    public bool IntersectsWith( ZenmevelRectangle Other )
    {
        return Other.X < this.X + this.Width &&
               this.X < Other.X + Other.Width &&
               Other.Y < this.Y + this.Height &&
               this.Y < Other.Y + Other.Height;
    }

    public int CenterX { get { return X + Width / 2; } }
    public int CenterY { get { return Y + Height / 2; } }

    public ZenmevelPoint CalculateCenterPoint()
    {
        return ZenmevelPoint.Create( CenterX, CenterY );
    }

    /// <summary>
    /// The left and top edges count as inside; Right and Bottom do not.
    /// </summary>
    public bool ContainsPoint( ZenmevelPoint Point )
    {
        return Point.X >= X && Point.X < X + Width &&
               Point.Y >= Y && Point.Y < Y + Height;
    }
    public bool ContainsPoint( Vector2 Point )
    {
        return Point.x >= X && Point.x < X + Width &&
               Point.y >= Y && Point.y < Y + Height;
    }

    /// <summary>
    /// A copy widened, if needed, so its left-to-right span also covers Other's.
    /// </summary>
    public ZenmevelRectangle ExtendHorizontallyToCoverAreaOf( ZenmevelRectangle Other )
    {
        int left = System.Math.Min( this.Left, Other.Left );
        int right = System.Math.Max( this.Right, Other.Right );
        return Create( left, this.Y, right - left, this.Height );
    }

    /// <summary>
    /// A copy made taller, if needed, so its top-to-bottom span also covers Other's.
    /// </summary>
    public ZenmevelRectangle ExtendVerticallyToCoverAreaOf( ZenmevelRectangle Other )
    {
        int top = System.Math.Min( this.Top, Other.Top );
        int bottom = System.Math.Max( this.Bottom, Other.Bottom );
        return Create( this.X, top, this.Width, bottom - top );
    }

    /// <summary>
    /// Both points are inside: (2,5) and (4,3) give a 3 by 3 rectangle at (2,3).
    /// </summary>
    public static ZenmevelRectangle GetSmallestRectangleEncapsulatingPoints( ZenmevelPoint P1, ZenmevelPoint P2 )
    {
        return P1.GetRectangleEncapsulatingThisAnd( P2 );
    }

    /// <summary>
    /// Each edge is rounded to the nearest whole unit.
    /// </summary>
    public static ZenmevelRectangle FromUnityRect( Rect UnityRect )
    {
        int x = Mathf.RoundToInt( UnityRect.x );
        int y = Mathf.RoundToInt( UnityRect.y );
        return Create( x, y, Mathf.RoundToInt( UnityRect.x + UnityRect.width ) - x, Mathf.RoundToInt( UnityRect.y + UnityRect.height ) - y );
    }

    public static Rect UnityRect_FromZenmevelRectangle( ZenmevelRectangle Rectangle )
    {
        return new Rect( Rectangle.X, Rectangle.Y, Rectangle.Width, Rectangle.Height );
    }

    /// <summary>
    /// The smallest Rect holding both.
    /// </summary>
    public static Rect UnityRect_Union( Rect A, Rect B )
    {
        float xMin = Mathf.Min( A.x, B.x );
        float yMin = Mathf.Min( A.y, B.y );
        float xMax = Mathf.Max( A.x + A.width, B.x + B.width );
        float yMax = Mathf.Max( A.y + A.height, B.y + B.height );
        return new Rect( xMin, yMin, xMax - xMin, yMax - yMin );
    }

    public override bool Equals( object obj )
    {
        if ( obj == null ||
             !( obj is ZenmevelRectangle ) )
            return false;
        ZenmevelRectangle other = (ZenmevelRectangle)obj;
        return this.X == other.X && this.Y == other.Y &&
               this.Width == other.Width && this.Height == other.Height;
    }
    public override int GetHashCode()
    {
        return ( ( X * 31 + Y ) * 31 + Width ) * 31 + Height;
    }
}
