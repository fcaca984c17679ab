/*
 * Two value-type points, one with integer and one with double components, with exact
 * component-wise equality and conversions to and from Unity's Vector2. The integer point also has
 * grid helpers for direction steps, bounding rectangles and containment tests. Its distance, angle
 * and random-point helpers hand the work to Mat. The Vector2 extension methods give Vector2 the
 * same calls, rounding it to an integer point first where a point is required. Several instance
 * methods change the struct in place and then return it, so calling them on a variable changes
 * that variable as well.
 */
using UnityEngine;
using System;



//A group of X,Y values for a point.
public struct ZenmevelDoublePoint
{
    public double X;
    public double Y;

    public static ZenmevelDoublePoint ZeroZeroPoint = ZenmevelDoublePoint.Create( 0f, 0f );

    //returns a copy
    public static ZenmevelDoublePoint Create( double X, double Y )
    {
        ZenmevelDoublePoint result;
        result.X = X;
        result.Y = Y;
        return result;
    }

    public override bool Equals( object obj )
    {
        if ( obj == null ||
             !( obj is ZenmevelDoublePoint ) )
            return false;

        ZenmevelDoublePoint other = (ZenmevelDoublePoint)obj;

        // Components are compared with exact double equality, so (0.1+0.2, 0) does not equal (0.3,
        // 0); null or any object that is not a boxed ZenmevelDoublePoint is unequal.
        return this.X == other.X &&
               this.Y == other.Y;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator ==( ZenmevelDoublePoint one, ZenmevelDoublePoint other )
    {
        return one.X == other.X &&
               one.Y == other.Y;
    }
    public static bool operator !=( ZenmevelDoublePoint one, ZenmevelDoublePoint other )
    {
        return !( one.X == other.X &&
                 one.Y == other.Y );
    }

    /// <summary>
    /// Moves the Y value towards the center based on how big the rect is
    /// </summary>
    public ZenmevelDoublePoint CalculateCenterOfMass( int HeightToCenterOn )
    {
        // Adds half of HeightToCenterOn, taken by a right shift, to Y on this instance and returns
        // the changed value; odd heights round down, so 7 adds 3, and negative ones round toward
        // negative infinity, so -7 adds -4.
        this.Y += HeightToCenterOn >> 1;
        return this;
    }
    public override string ToString()
    {
        return "(" + X.ToString() + "," + Y.ToString() + ")";
    }
}

//A group of X,Y values for a point.
public struct ZenmevelPoint
{
    public int X;
    public int Y;

    public static readonly ZenmevelPoint ZeroZeroPoint = ZenmevelPoint.Create( 0, 0 );
    /// <summary>
    /// Same (0,0) value as ZeroZeroPoint under a second name.
    /// </summary>
    public static readonly ZenmevelPoint Zero = ZenmevelPoint.Create( 0, 0 );

    //returns a copy
    public static ZenmevelPoint Create( int X, int Y )
    {
        ZenmevelPoint result;
        result.X = X;
        result.Y = Y;
        return result;
    }

    public override bool Equals( object obj )
    {
        if ( obj == null ||
             !( obj is ZenmevelPoint ) )
            return false;

        ZenmevelPoint other = (ZenmevelPoint)obj;

        return this.X == other.X &&
               this.Y == other.Y;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Changes this instance and also returns it, so calling Offset(1, -1) on a variable holding
    /// (2,3) leaves that variable at (3,2) and returns (3,2); Offset(Other) and Subtract work the
    /// same way.
    /// </summary>
    public ZenmevelPoint Offset( int X, int Y )
    {
        this.X += X;
        this.Y += Y;
        return this;
    }
    public ZenmevelPoint Offset( ZenmevelPoint Other )
    {
        this.X += Other.X;
        this.Y += Other.Y;
        return this;
    }
    public ZenmevelPoint Subtract( ZenmevelPoint Other )
    {
        this.X -= Other.X;
        this.Y -= Other.Y;
        return this;
    }
    
    public static bool operator ==( ZenmevelPoint one, ZenmevelPoint other )
    {
        return one.X == other.X &&
               one.Y == other.Y;
    }
    public static bool operator !=( ZenmevelPoint one, ZenmevelPoint other )
    {
        return !( one.X == other.X &&
                 one.Y == other.Y );
    }

    public ZenmevelPoint GetPointInDirection( FourDirection Direction, int Distance )
    {
        // Works on a copy, so the receiver is not moved. Y grows southward: (5,5) North by 2 gives
        // (5,3), and East by 2 gives (7,5). A direction the switch does not match returns the
        // point unchanged.
        ZenmevelPoint result = this;
        switch ( Direction )
        {
            case FourDirection.North:
                result.Y -= Distance;
                break;
            case FourDirection.East:
                result.X += Distance;
                break;
            case FourDirection.South:
                result.Y += Distance;
                break;
            case FourDirection.West:
                result.X -= Distance;
                break;
        }
        return result;
    }
    public override string ToString()
    {
        return "(" + X.ToString() + "," + Y.ToString() + ")";
    }
    public ZenmevelDoublePoint ToZenmevelDoublePoint()
    {
        ZenmevelDoublePoint result;
        result.X = this.X;
        result.Y = this.Y;
        return result;
    }
    public Vector2 ToVector2()
    {
        Vector2 result;
        result.x = this.X;
        result.y = this.Y;
        return result;
    }

    public static ZenmevelPoint FromUnityVector2( Vector2 UnityVector )
    {
        ZenmevelPoint result;
        // Rounds to the nearest int, and Unity sends exact halves to the even neighbour, so 2.5
        // becomes 2 and 3.5 becomes 4.
        result.X = Mathf.RoundToInt( UnityVector.x );
        result.Y = Mathf.RoundToInt( UnityVector.y );
        return result;
    }
    
    public ZenmevelRectangle GetRectangleCenteredOnThis( int Width, int Height )
    {
        // Takes half of one less than the size. An odd Width of 5 gives 2, so the rectangle starts
        // at X-2 and is centred exactly. An even Width of 4 gives 1, so it starts at X-1 and the
        // extra column lies past the point.
        int halfWidth = ( Width - 1 ) / 2;
        int halfHeight = ( Height - 1 ) / 2;

        ZenmevelRectangle result = ZenmevelRectangle.AllZerosInstance;
        result.X = this.X - halfWidth;
        result.Y = this.Y - halfHeight;
        result.Width = Width;
        result.Height = Height;
        return result;
    }

    //shrink from left is useful to avoid things that are "off to your right" to speed up some processing in cases where you know you aren't interested in those
    public bool GetIsInRect( Rect R, int ShrinkFromLeft )
    {
        // R is the caller's Rect passed by value, so the caller's rectangle does not change.
        // Moving the left edge right and narrowing by the same amount keeps the right edge fixed:
        // x=0, width=10 with 3 becomes x=3, width=7, still ending at 10.
        R.x += ShrinkFromLeft;
        R.width -= ShrinkFromLeft;

        return R.Contains( this.ToVector2() );
    }

    public ZenmevelRectangle GetRectangleEncapsulatingThisAnd( ZenmevelPoint Other )
    {
        int minX = System.Math.Min( X, Other.X );
        int minY = System.Math.Min( Y, Other.Y );
        int maxX = System.Math.Max( X, Other.X );
        int maxY = System.Math.Max( Y, Other.Y );

        // The +1 counts both end cells, so (2,5) and (4,1) give X=2, Y=1, Width=3, Height=5; a
        // point paired with itself gives a 1x1 rectangle.
        return ZenmevelRectangle.Create( minX, minY, maxX - minX + 1, maxY - minY + 1 );
    }

    public int GetDistanceTo( UnityEngine.Vector2 Other, bool ForbidApproximations = false )
    {
        // The exact path rounds Other to an integer point before measuring; both paths return an
        // int distance computed by Mat.
        if ( ForbidApproximations )
            return Mat.DistanceBetweenPoints( this, FromUnityVector2( Other ) );
        else
            return Mat.ApproxDistanceBetweenPointsFast( this, FromUnityVector2( Other ), -1 );
    }
    public int GetDistanceTo( ZenmevelPoint Other, bool ForbidApproximations = false )
    {
        if ( ForbidApproximations )
            return Mat.DistanceBetweenPoints( this, Other );
        else
            return Mat.ApproxDistanceBetweenPointsFast( this, Other, -1 );
    }
    public float GetAngleToDegrees( UnityEngine.Vector2 Other )
    {
        return (float)Mat.SafeAngleAddDegrees( 0, Mat.AngleBetweenPointsDegreesDouble( this.ToVector2(), Other ) );
    }
    public float GetAngleToDegrees( ZenmevelPoint Other )
    {
        return (float)Mat.SafeAngleAddDegrees( 0, Mat.AngleBetweenPointsDegreesDouble( this.ToVector2(), Other.ToVector2() ) );
    }
    public ZenmevelPoint GetPointAtAngleAndDistance( double angle, double distance )
    {
        return Mat.GetPointFromCircleCenterD( this, distance, angle );
    }
    public ZenmevelPoint GetRandomPointWithinDistance( MersenneTwister Random, int MinDistance, int MaxDistance )
    {
        return Mat.GetRandomPointFromCircleCenter( Random, this, MinDistance, MaxDistance );
    }
}

public static class _Vector2ExtensionMethods
{
    public static ZenmevelPoint ToZenmevelPoint( this Vector2 Origin )
    {
        // Uses the same round-half-to-even conversion as FromUnityVector2.
        return ZenmevelPoint.FromUnityVector2( Origin );
    }

    public static float GetAngleToDegrees( this Vector2 Origin, Vector2 Other )
    {
        return (float)Mat.SafeAngleAddDegrees( 0, Mat.AngleBetweenPointsDegreesDouble( Origin, Other ) );
    }
    public static float GetAngleToDegrees( this Vector2 Origin, ZenmevelPoint Other )
    {
        return (float)Mat.SafeAngleAddDegrees( 0, Mat.AngleBetweenPointsDegreesDouble( Origin, Other.ToVector2() ) );
    }
    public static ZenmevelPoint GetPointAtAngleAndDistance( this Vector2 Origin, double angle, double distance )
    {
        return Mat.GetPointFromCircleCenterD( Origin.ToZenmevelPoint(), distance, angle );
    }
    public static int GetDistanceTo( this Vector2 Origin, Vector2 Other, bool ForbidApproximations = false )
    {
        // The exact path rounds both Vector2 values to integer points, while the approximate path
        // passes the unrounded Vector2 values to Mat.
        if ( ForbidApproximations )
            return Mat.DistanceBetweenPoints( Origin.ToZenmevelPoint(), Other.ToZenmevelPoint() );
        else
            return Mat.ApproxDistanceBetweenPointsFast( Origin, Other, -1 );
    }
    public static int GetDistanceTo( this Vector2 Origin, ZenmevelPoint Other, bool ForbidApproximations = false )
    {
        if ( ForbidApproximations )
            return Mat.DistanceBetweenPoints( Origin.ToZenmevelPoint(), Other );
        else
            return Mat.ApproxDistanceBetweenPointsFast( Origin, Other.ToVector2(), -1 );
    }
    public static ZenmevelPoint GetRandomPointWithinDistance( this Vector2 Origin, MersenneTwister Random, int MinDistance, int MaxDistance )
    {
        return Mat.GetRandomPointFromCircleCenter( Random, Origin.ToZenmevelPoint(), MinDistance, MaxDistance );
    }
}
