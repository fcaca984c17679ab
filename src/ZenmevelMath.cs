using System;
using System.Collections.Generic;
using UnityEngine;

public static class Mat {
    public static double AngleBetweenPointsRadiansDouble(ZenmevelPoint P1, ZenmevelPoint P2)
    {
        try
        {
            return Math.Atan2(P2.Y - P1.Y, P2.X - P1.X);
        }
        catch
        {
            return 0;
        }
    }
    public static double AngleBetweenPointsRadiansDouble(Vector2 P1, Vector2 P2)
    {
        try
        {
            return Math.Atan2(P2.y - P1.y, P2.x - P1.x);
        }
        catch
        {
            return 0;
        }
    }
    public static double AngleBetweenPointsRadiansDoubleAdjusted(float P1X, float P1Y, float P2X, float P2Y)
    {
        try {
            P2X -= P1X;
            P2Y -= P1Y;

            P1X = 0;
            P1Y = 0;
            return Math.Atan2(P2Y - P1Y, P2X - P1X);
        }
        catch
        {
            return 0;
        }
    }
    public static double AngleBetweenPointsDegreesDoubleNew(float P1X, float P1Y, float P2X, float P2Y)
    {
        return AngleBetweenPointsRadiansDoubleNew(P1X, P1Y, P2X, P2Y) * (180 / PID);
    }
    public static double AngleBetweenPointsRadiansDoubleNew(float P1X, float P1Y, float P2X, float P2Y)
    {
        try
        {
            return Mathf.Atan2( P2Y - P1Y, P2X - P1X);
        }
        catch
        {
            return 0;
        }
    }
    public static double AngleBetweenPointsRadiansDouble(double P1X, double P1Y, double P2X, double P2Y)
    {
        try
        {
            return Math.Atan2(P2Y - P1Y, P2X - P1X);
        }
        catch
        {
            return 0;
        }
    }

    public static double AngleBetweenPointsDegreesDouble(float P1X, float P1Y, float P2X, float P2Y)
    {
        return AngleBetweenPointsRadiansDouble(P1X, P1Y, P2X, P2Y) * (180 / PID);
    }
    public static double AngleBetweenPointsDegreesDouble(double P1X, double P1Y, double P2X, double P2Y)
    {
        return AngleBetweenPointsRadiansDouble(P1X, P1Y, P2X, P2Y) * (180 / PID);
    }
    public static double AngleBetweenPointsDegreesDouble(ZenmevelPoint P1, ZenmevelPoint P2)
    {
        return AngleBetweenPointsRadiansDouble(P1.X, P1.Y, P2.X, P2.Y) * (180 / PID);
    }
    public static double AngleBetweenPointsDegreesDouble(Vector2 P1, Vector2 P2)
    {
        return AngleBetweenPointsRadiansDouble(P1.x, P1.y, P2.x, P2.y) * (180 / PID);
    }

    public static int FloatToPercent(float F)
    {
        return Mathf.RoundToInt( F * 100 );
    }

    public const int EMPTY = 0;
    public static FInt Zero = (FInt)0;
    public static FInt One = (FInt)1;
    public static FInt NegativeOne = (FInt)(-1);

    public static ZenmevelPoint ZeroPoint = ZenmevelPoint.Create(0, 0);
    public static readonly ZenmevelPoint DefaultNonEmptyPoint = ZenmevelPoint.Create(1, 1);

    public static bool BasicRangeCheck(ZenmevelPoint P1, ZenmevelPoint P2, int Range)
    {
        int xDif = P1.X - P2.X;
        if (xDif < 0) xDif = -xDif;
        if (xDif > Range) return false; //no need to check now!  It's either out of range, or not; either way we're done

        int yDif = P1.Y - P2.Y;
        if (yDif < 0) yDif = -yDif;
        return yDif <= Range;
    }
    public static bool BasicRangeCheck(int P1x, int P1y, int P2x, int P2y, int Range)
    {
        int xDif = P1x - P2x;
        if (xDif < 0) xDif = -xDif;
        if (xDif > Range) return false; //no need to check now!  It's either out of range, or not; either way we're done

        int yDif = P1y - P2y;
        if (yDif < 0) yDif = -yDif;
        return yDif <= Range;
    }

    /// <summary>
    /// This takes into account diagonal movement being 1, and returns that one of the legs of the journey is longer than the other
    /// </summary>
    public static int VeryBasicWrongRange(int P1X, int P1Y, int P2X, int P2Y)
    {
        int xDif = P1X - P2X;
        if ( xDif < 0 ) xDif = -xDif;
        int yDif = P1Y - P2Y;
        if ( yDif < 0 ) yDif = -yDif;

        if (xDif > yDif) return xDif;
        return yDif;
    }
    /// <summary>
    /// This takes into account diagonal movement being 1, and returns that one of the legs of the journey is longer than the other
    /// </summary>
    public static int VeryBasicWrongRange(ZenmevelPoint P1, ZenmevelPoint P2)
    {
        int xDif = P1.X - P2.X;
        if ( xDif < 0 ) xDif = -xDif;
        int yDif = P1.Y - P2.Y;
        if ( yDif < 0 ) yDif = -yDif;

        if (xDif > yDif) return xDif;
        return yDif;
    }
    public static float VeryBasicWrongRange(Vector2 P1, Vector2 P2)
    {
        float xDif = P1.x - P2.x;
        if (xDif < 0f) xDif = -xDif;
        float yDif = P1.y - P2.y;
        if (yDif < 0f) yDif = -yDif;

        if (xDif > yDif) return xDif;
        return yDif;
    }

    /// <summary>
    /// Sum of axis differences. Example: (0,0) to (3,5) gives 8.
    /// </summary>
    public static int ManhattanDistance(int P1X, int P1Y, int P2X, int P2Y)
    {
        int xDif = P1X - P2X;
        if ( xDif < 0 ) xDif = -xDif;
        int yDif = P1Y - P2Y;
        if ( yDif < 0 ) yDif = -yDif;

        return xDif + yDif;
    }
    public static int ManhattanDistance(ZenmevelPoint P1, ZenmevelPoint P2)
    {
        int xDif = P1.X - P2.X;
        if ( xDif < 0 ) xDif = -xDif;
        int yDif = P1.Y - P2.Y;
        if ( yDif < 0 ) yDif = -yDif;

        return xDif + yDif;
    }
    /// <summary>
    /// Returns an approximation of the straight-line distance between the points.
    /// If ShortcutsBeyond is above zero and either axis difference exceeds it, the larger axis difference is returned instead.
    /// </summary>
    public static int ApproxDistanceBetweenPointsFast(Vector2 P1, Vector2 P2, int ShortcutsBeyond = -1)
    {
        return ApproxDistanceBetweenPointsFast(Mathf.RoundToInt(P1.x), Mathf.RoundToInt(P1.y), Mathf.RoundToInt(P2.x), Mathf.RoundToInt(P2.y), ShortcutsBeyond);
    }
    public static int ApproxDistanceBetweenPointsFast(ZenmevelPoint P1, ZenmevelPoint P2, int ShortcutsBeyond = -1)
    {
        int xDif = P1.X - P2.X;
        int yDif = P1.Y - P2.Y;

        if ( xDif < 0 ) xDif = -xDif;
        if ( yDif < 0 ) yDif = -yDif;

        // A zero or negative ShortcutsBeyond always runs the full estimate; a positive one returns
        // the larger axis difference for far points.
        if ( ShortcutsBeyond > 0 )
        {
            if ( ( xDif > ShortcutsBeyond ) || ( yDif > ShortcutsBeyond ) )
            {
                if ( xDif > yDif ) return xDif;
                return yDif;
            }
        }

        long iMin, iMax;

        if ( xDif < yDif )
        {
            iMin = xDif;
            iMax = yDif;
        }
        else
        {
            iMin = yDif;
            iMax = xDif;
        }

        // Fixed-point octagonal estimate scaled by 1024: 1007/1024 of the longer leg plus 441/1024
        // of the shorter. Example: legs 3 and 4 give 4028+1323-160=5191, and (5191+512)>>10 = 5.
        long iapprox = iMax * 1007 + iMin * 441;
        // The correction applies only when the shorter leg is more than a sixteenth of the longer
        // one, so near-straight lines keep the plain estimate.
        if (iMax < (iMin << 4) )
        {
            iapprox -= (iMax * 40);
        }

        // Adding 512 before the shift by 10 rounds to nearest instead of truncating.
        int iRet = (int)(( iapprox + 512) >> 10 );
        if (iRet < 0) return -iRet;
        else return iRet;
    }
    /// <summary>
    /// Returns an approximation of the straight-line distance between the points.
    /// If ShortcutsBeyond is above zero and either axis difference exceeds it, the larger axis difference is returned instead.
    /// </summary>
    public static int ApproxDistanceBetweenPointsFast(int P1x, int P1y, int P2x, int P2y, int ShortcutsBeyond)
    {
        int xDif = P1x - P2x;
        int yDif = P1y - P2y;

        if ( xDif < 0 ) xDif = -xDif;
        if ( yDif < 0 ) yDif = -yDif;

        if ( ShortcutsBeyond > 0 )
        {
            if ( ( xDif > ShortcutsBeyond ) || ( yDif > ShortcutsBeyond ) )
            {
                if ( xDif > yDif ) return xDif;
                return yDif;
            }
        }

        long iMin, iMax;

        if ( xDif < yDif )
        {
            iMin = xDif;
            iMax = yDif;
        }
        else
        {
            iMin = yDif;
            iMax = xDif;
        }

        long iapprox = iMax * 1007 + iMin * 441;
        if (iMax < (iMin << 4) )
        {
            iapprox -= (iMax * 40);
        }

        int iRet = (int)(( iapprox + 512) >> 10 );
        if (iRet < 0) return -iRet;
        else return iRet;
    }

    public static int DistanceBetweenPoints(int P1X, int P1Y, int P2X, int P2Y) {
        int xDif = P2X - P1X;
        int yDif = P2Y - P1Y;
        // The multiply is widened to long so large coordinates do not overflow int before the sum
        // is stored as a float.
        float difference = xDif * (long)xDif + yDif * (long)yDif;
        
        int distance = Mathf.RoundToInt( (float)Mathf.Sqrt(Math.Abs(difference)) );
        if ( distance < 0 ) return -distance;

        return distance;
    }
    public static int DistanceBetweenPoints(ZenmevelPoint P1, ZenmevelPoint P2) {
        int xDif = P2.X - P1.X;
        int yDif = P2.Y - P1.Y;
        
        float difference = xDif * (long)xDif + yDif * (long)yDif;

        int distance = Mathf.RoundToInt( (float)Mathf.Sqrt(Math.Abs(difference)) );
        if ( distance < 0 ) return -distance;

        return distance;
    }

    public static double DistanceBetweenPointsD(ZenmevelPoint P1, ZenmevelPoint P2)
    {
        int xDelta = P2.X - P1.X;
        int yDelta = P2.Y - P1.Y;
        return Math.Abs(Math.Sqrt(Math.Abs(xDelta * (long)xDelta + yDelta * (long)yDelta)));
    }
    public static double DistanceBetweenPointsD(float P1X, float P1Y, float P2X, float P2Y)
    {
        float xDelta = P2X - P1X;
        float yDelta = P2Y - P1Y;
        return Math.Abs(Math.Sqrt(Math.Abs(xDelta * (double)xDelta + yDelta * (double)yDelta)));
    }
    
    public static ZenmevelPoint GetCenterOfRectangle(ZenmevelRectangle Rect)
    {
        return ZenmevelPoint.Create(( Rect.X + (Rect.Width / 2)),
                                          ( Rect.Y + (Rect.Height / 2)) );
    }

    public static ZenmevelPoint GetCenterOfPoints( ZenmevelPoint P1, ZenmevelPoint P2 )
    {
        int x1, x2;
        if ( P1.X > P2.X )
        {
            x1 = P2.X;
            x2 = P1.X;
        }
        else
        {
            x1 = P1.X;
            x2 = P2.X;
        }
        int y1, y2;
        if ( P1.Y > P2.Y )
        {
            y1 = P2.Y;
            y2 = P1.Y;
        }
        else
        {
            y1 = P1.Y;
            y2 = P2.Y;
        }


        // The halves are taken from the smaller coordinate, so integer division always rounds
        // toward the lower point. Example: x of 3 and 6 gives 4.
        return ZenmevelPoint.Create(x1 + ((x2-x1) / 2),
                                         y1 + ((y2-y1) / 2) );
    }

    /// <summary>
    /// Tests only the circle's bounding square, so a rectangle touching just a corner of that
    /// square still counts.
    /// </summary>
    public static bool RectIntersectsCircle( ZenmevelRectangle Rect, ZenmevelPoint CircleCenter, int CircleRadius )
    {
        int diameter = CircleRadius*2;
        ZenmevelRectangle circleRect = ZenmevelRectangle.Create( CircleCenter.X - CircleRadius, 
                                                                    CircleCenter.Y - CircleRadius,
                                                                    diameter,
                                                                    diameter );
        if ( !Rect.IntersectsWith( circleRect ) )
            return false;

        return true;
    }
    
    /// <summary>
    /// Derived from http://stackoverflow.com/questions/99353/how-to-test-if-a-line-segment-intersects-an-axis-aligned-rectange-in-2d
    /// </summary>
    public static bool LineIntersectsRectangle( int RectangleMinX, int RectangleMinY, int RectangleWidth, int RectangleHeight, ZenmevelPoint LineStart, ZenmevelPoint LineEnd ) {

        //first, check X

        float xmin = LineStart.X;
        float xmax = LineEnd.X;
        if ( LineStart.X > LineEnd.X )
        {
            xmin = LineEnd.X;
            xmax = LineStart.X;
        }

        // Clips the segment's X span to the rectangle; an empty span means no overlap on X.
        int maxRectX = RectangleMinX + RectangleWidth;
        if (xmax > maxRectX)
            xmax = maxRectX;
        if (xmin < RectangleMinX)
            xmin = RectangleMinX;

        if (xmin > xmax)
            return false;

        //Now, check Y

        float ymin = LineStart.Y;
        float ymax = LineEnd.Y;
        
        // For a vertical segment the slope is undefined, so the Y span stays the segment's own end
        // points.
        float dx = LineEnd.X - LineStart.X;
        if (Mathf.Abs(dx) > 0.0f) {
            float a = (LineEnd.Y - LineStart.Y)/dx;
            float b = LineStart.Y - a*LineStart.X;
            // Y of the segment at the clipped X ends; the swap below puts them back in order for a
            // falling line.
            ymin = a*xmin + b;
            ymax = a*xmax + b;
        }
        if (ymin > ymax) {
            float swap = ymax;
            ymax = ymin;
            ymin = swap;
        }

        int maxRectY = RectangleMinY + RectangleHeight;

        if (ymax > maxRectY)
            ymax = maxRectY;
        if (ymin < RectangleMinY)
            ymin = RectangleMinY;

        if (ymin > ymax)
            return false;

        return true;
    }

    public static double DegreesToRadiansD( double Degrees )
    {
        return Degrees * PIOver180D;
    }
    public static float RadiansToDegrees(float Radians) {
        return Radians / Mathf.Deg2Rad;
    }

    public static bool IsPointEmpty(ZenmevelPoint P) {
        return P.X == EMPTY && P.Y == EMPTY;
    }

    /// <summary>
    /// A fixed-point value; the false argument controls how the raw number is read.
    /// </summary>
    public static FInt PI = FInt.Create( 12868, false ); //had to change this to false to preserve the legacy PI=3.1415927 value
    public static FInt TwoPIF = PI * 2;
    public static FInt PIOver180F = PI / (FInt)180;
    public static double PIOver180D = Math.PI / 180;
    public static double PID = Math.PI;
    public static float TwoPID = PI.ToFloatNonSim() * 2;
    public static FInt HalfPIF = PI / 2;
    public static FInt ThreeHalfPIF = PI + PI / 2;
    public static FInt QuarterPIF = PI / 4;
    public const double HalfPI = Math.PI / 2;
    public const double TwoPI = Math.PI * 2;
    /// <summary>
    /// A full turn in radians, as a float for the float random ranges.
    /// </summary>
    public const float RadOf360 = (float)( Math.PI * 2 );

    public static float Sin(float i)
    {
        return Mathf.Sin(i);
    }
    public static ZenmevelPoint BringPointsTogether(ZenmevelPoint P, ZenmevelPoint CenterP, int MaxRange)
    {
        // Passing MaxRange as the shortcut limit keeps the check cheap for far points; only points
        // beyond MaxRange are pulled onto the line toward P.
        if ( ApproxDistanceBetweenPointsFast( CenterP, P, MaxRange ) > MaxRange )
        {
            return GetPointOnLine(CenterP, P, MaxRange);
        }
        return P;
    }
    public static float Cos(float i)
    {
        return Mathf.Cos(i);
    }

    //This one came from 
    //http://stackoverflow.com/a/30308290
    public static float Asin( float F )
    {
        return Mathf.Asin( F );
    }

    //This one came from 
    //http://stackoverflow.com/a/30308290
    public static float Atan( float F )
    {
        return Asin( F / Mathf.Sqrt( 1f + F * F ) );
    }

    //This one came from 
    //http://stackoverflow.com/a/30308290
    public static float Atan2( float F1, float F2 )
    {
        // Both inputs zero give 0 instead of an undefined angle.
        if ( F2 == 0 && F1 == 0 )
            return 0;

        float returnAngle = 0;
        // F2 is the x component, F1 the y component, matching Math.Atan2(y, x). Results lie in
        // -PI..PI.
        if ( F2 > 0f )
            returnAngle =  Atan( F1 / F2 );
        else if ( F2 < 0 )
        {
            if ( F1 >= 0 )
                returnAngle =  Mathf.PI - Atan( Mat.Abs( F1 / F2 ) );
            else
                returnAngle =  -( Mathf.PI - Atan( Mat.Abs( F1 / F2 ) ) );
        }
        //that is, if F2 == 0
        else
            returnAngle = ( F1 >= 0 ? Mathf.PI : -Mathf.PI ) / 2;
        
        return returnAngle;
    }

    public static float Abs( float F )
    {
        return F < 0 ? -F : F;
    }
    

    /// <summary>
    /// Returns the smallest common divisor above 1 rather than a multiple. It returns 0 when the
    /// loop reaches min with none found; a divisor equal to min itself is not tested, so 4 and 8
    /// give 2 but 3 and 9 give 0.
    /// </summary>
    public static int LeastCommonDenominator(int Number1, int Number2)
    {
        int i;
        int min = Number1 > Number2 ? Number2 : Number1;
        for (i = 2; i < min; ++i)
        {
            if (Number1 % i == 0 && Number2 % i == 0)
            {
                break;
            }
        }

        return i == min ? 0 : i;
    }

    /// <summary>
    /// Euclid's algorithm. Example: 12 and 18 give 6. With Number2 of 0 it returns Number1
    /// unchanged.
    /// </summary>
    public static int GreatestCommonDivisor(int Number1, int Number2) {
        int remainder;
        while (Number2 != 0) {
            remainder = Number1 % Number2;
            Number1 = Number2;
            Number2 = remainder;
        }

        return Number1;
    }

    public static ZenmevelPoint GetRandomPointFromCircleCenter(MersenneTwister Rand, ZenmevelPoint Center, int DistanceMin, int DistanceMax)
    {
        // Integer angle in 0..359 and distance in DistanceMin..DistanceMax-1, per the exclusive
        // upper bound of Next.
        float angle = Rand.Next(0, 360);
        int distance = Rand.Next(DistanceMin, DistanceMax);
        int x = Mathf.RoundToInt(distance * Cos(MathG.PI * angle / 180));
        int y = Mathf.RoundToInt(distance * Sin(MathG.PI * angle / 180));
        return ZenmevelPoint.Create( Center.X + x, Center.Y + y );
    }
    public static ZenmevelPoint GetPointFromCircleCenterD( ZenmevelPoint Center, double DistanceFromCenter, double DegreesAngleFromCenter )
    {
        double x = DistanceFromCenter * Math.Cos((MathG.PIdouble * DegreesAngleFromCenter) / 180);
        double y = DistanceFromCenter * Math.Sin((MathG.PIdouble * DegreesAngleFromCenter) / 180);
        return ZenmevelPoint.Create((int)Math.Round(Center.X + x), (int)Math.Round(Center.Y + y));
    }
    public static Vector2 GetPointFromCircleCenterV(Vector2 Center, double DistanceFromCenter, double DegreesAngleFromCenter)
    {
        double x = DistanceFromCenter * Math.Cos((MathG.PIdouble * DegreesAngleFromCenter) / 180);
        double y = DistanceFromCenter * Math.Sin((MathG.PIdouble * DegreesAngleFromCenter) / 180);
        return new Vector2((float)(Center.x + x), (float)(Center.y + y));
    }

    /// <summary>
    /// This will never allow the starting point to overshoot the ending point if the ending point is closer
    /// </summary>
    public static float ClampMovement( float StartingPoint, float EndingPoint, float Movement )
    {
        // Returns the step to apply, cut short so the start lands exactly on the end point.
        // Example: start 0, end 5, movement 8 gives 5.
        if ( StartingPoint == EndingPoint )
            return 0;

        if ( StartingPoint < EndingPoint )
        {
            float jump = StartingPoint + Movement;
            if ( jump > EndingPoint )
                return EndingPoint - StartingPoint;
        }
        else
        {
            float jump = StartingPoint + Movement;
            if (jump < EndingPoint)
                return EndingPoint - StartingPoint;
        }
        return Movement;
    }
    /// <summary>
    /// This will never allow the starting point to overshoot the ending point if the ending point is closer
    /// </summary>
    public static double ClampMovement(double StartingPoint, double EndingPoint, double Movement)
    {
        if (StartingPoint == EndingPoint)
            return 0;

        if (StartingPoint < EndingPoint)
        {
            double jump = StartingPoint + Movement;
            if (jump > EndingPoint)
                return EndingPoint - StartingPoint;
        }
        else
        {
            double jump = StartingPoint + Movement;
            if (jump < EndingPoint)
                return EndingPoint - StartingPoint;
        }
        return Movement;
    }
    /// <summary>
    /// Returns one of the points on a line from point 1 to point 2, where the distance from point 1 to point 2 is DistanceFromPoint1ToPoint2
    /// </summary>
    public static ZenmevelPoint GetPointOnLine(ZenmevelPoint LinePoint1, ZenmevelPoint LinePoint2, int DistanceFromPoint1ToPoint2, int DistanceFromPoint1ToPoint3)
    {
        // A zero total length returns the start point and avoids dividing by zero.
        if ( DistanceFromPoint1ToPoint2 == 0 )
            return LinePoint1;
        // Fraction of the way along; values above 1 or below 0 extend past either end. Example:
        // total 10, wanted 4 gives step 0.4.
        float step = (float)DistanceFromPoint1ToPoint3 / (float)DistanceFromPoint1ToPoint2;
        int xDif = ( LinePoint2.X - LinePoint1.X );
        int yDif = ( LinePoint2.Y - LinePoint1.Y );
        int x = Mathf.RoundToInt(step * xDif);
        int y = Mathf.RoundToInt(step * yDif);
        return ZenmevelPoint.Create( LinePoint1.X + x, LinePoint1.Y + y );
    }

    /// <summary>
    /// Returns the point on the line from point 1 toward point 2 that lies DistanceFromPoint1ToResult away from point 1
    /// </summary>
    public static ZenmevelPoint GetPointOnLine(ZenmevelPoint LinePoint1, ZenmevelPoint LinePoint2, int DistanceFromPoint1ToResult)
    {
        int bonusDistance = Mat.DistanceBetweenPoints( LinePoint1, LinePoint2 );
        return GetPointOnLine( LinePoint1, LinePoint2, bonusDistance, DistanceFromPoint1ToResult );
    }
    
    public static void GetPointsOnPerpendicularLine(ZenmevelPoint LinePoint1, ZenmevelPoint LinePoint2, int DistanceStep, int NumberOfPoints, List<ZenmevelPoint> ListToFill )
    {
        if ( NumberOfPoints <= 0 )
            return;

        // The first point sits DistanceStep from LinePoint2 at 90 degrees to the line, and the
        // rest are placed along the line through LinePoint2 and that point.
        ZenmevelPoint perpendicularPoint = GetPointFromCircleCenterD(LinePoint2, DistanceStep, Mathf.RoundToInt( (float)Mat.AngleBetweenPointsDegreesDouble(LinePoint1, LinePoint2) + 90 ) );
        ListToFill.Add( perpendicularPoint );

        int thisDistance;
        for ( int i = 1; i < NumberOfPoints; i++ )
        {
            // Fills outward on alternating sides. Example: with step 10, i=1,2,3,4 give -10, 20,
            // -20, 30.
            thisDistance = ( i / 2 + 1 ) * DistanceStep;
            if ( i % 2 == 1 )
            {
                thisDistance = -thisDistance;
            }

            ListToFill.Add( GetPointOnLine( LinePoint2, perpendicularPoint,
                                                     DistanceStep,
                                                     thisDistance) );
        }
    }

    /// <summary>
    /// Basically, subtracts 1.0 from the first one, makes it positive if it's negative, divides it by DivisorOfSeverity, and adds 1.0 back again
    /// This can be used to, say, make incoming damage multipliers less severe
    /// I am sure there is a better term for all of this.  Equalize, maybe?
    /// </summary>
    public static float AdjustSeverityAround1Float( float Value, float DivisorOfSeverity )
    {
        // Pulls the value toward 1 by the divisor. Example: 1.5 with divisor 2 gives 1.25, and 0.5
        // gives 0.75. Exactly 1 is returned as is.
        if ( Value > 1f )
        {
            Value -= 1f;
            Value /= DivisorOfSeverity;
            Value += 1f;
        }
        else if ( Value < 1f )
        {
            Value -= 1f;
            Value /= DivisorOfSeverity;
            Value += 1f;
        }
        return Value;
    }

    public static ZenmevelPoint ConvertDesiredScreenPointToParallaxPoint(float ParallaxFactorX, float ParallaxFactorY, int DesiredPositionXScreenUnits, int DesiredPositionYScreenUnits)
    {
        ZenmevelPoint toReturn = default(ZenmevelPoint);

        //Try to preserve parity.  The direct outcome of this calc should never be negative.
        toReturn.Y = Mathf.RoundToInt(DesiredPositionYScreenUnits * ParallaxFactorY);
        // Adds back the difference, so Y always ends equal to DesiredPositionYScreenUnits; only X
        // is scaled.
        toReturn.Y += (DesiredPositionYScreenUnits - toReturn.Y);//this makes up for any decimals we've cut off, basically

        toReturn.X = Mathf.RoundToInt(DesiredPositionXScreenUnits * ParallaxFactorX);

        return toReturn;
    }

    /// <summary>
    /// Rounds num up, away from zero on the multiple's side. Example: 7 and 5 give 10. A multiple
    /// of 0 returns 0.
    /// </summary>
    public static int RoundToMultiple(int num, int multiple)
    {
        if (multiple == 0)
            return 0;

        // calculate the sign of multiple
        int sign = multiple / Math.Abs(multiple);

        // round num up to a multiple and return
        return (num + multiple - sign) / multiple * multiple;
    }

    public static FourDirection Opposite( FourDirection Dir )
    {
        switch (Dir)
        {
            case FourDirection.North:
                return FourDirection.South;
            case FourDirection.South:
                return FourDirection.North;
            case FourDirection.East:
                return FourDirection.West;
            case FourDirection.West:
                return FourDirection.East;
        }
        // Any value other than the four directions returns Length as a no-direction marker.
        return FourDirection.Length;
    }
    public static FourDirection OppositeIfVerticalOnly(FourDirection Dir)
    {
        switch (Dir)
        {
            case FourDirection.North:
                return FourDirection.South;
            case FourDirection.South:
                return FourDirection.North;
        }
        return Dir;
    }

    #region Lerping
    public static float LerpF(float from, float to, float value)
    {
        if (value < 0) return from;
        else if (value > 1) return to;
        else return (to - from) * value + from;
    }

    public static int LerpI(int from, int to, float value)
    {
        if (value < 0) return from;
        else if (value > 1) return to;
        else return Mathf.RoundToInt(((to - from) * value)+from);
    }

    public static ZenmevelPoint LerpZenmevelPoint(ZenmevelPoint from, ZenmevelPoint to, float value)
    {
        return ZenmevelPoint.Create(LerpI(from.X, to.X, value), LerpI(from.Y, to.Y, value));
    }
    #endregion

    //This is useful for cases where maybe two X can't be the same, but if non-pixel level fractionality is involved, that's permissible!
    public static bool GetAreVector2sAtLeastOneApart(Vector2 Left, Vector2 Right)
    {
        float xDif = Math.Abs( Left.x - Right.x );
        if ( xDif >= 1 ) return true;

        float yDif = Math.Abs( Left.y - Right.y );
        if ( yDif >= 1 ) return true;
            
        return false;
    }
    /// <summary>
    /// Applies one wrap only, so the input must lie within one ceiling of the range.
    /// </summary>
    public static double SetAngleAndEnsureWithinRange( double newAngle, double angleCeiling )
    {
        double tempAngle = newAngle;
        if ( tempAngle < 0 )
            tempAngle += angleCeiling;
        if ( tempAngle >= angleCeiling )
            tempAngle -= angleCeiling;

        return tempAngle;
    }

    /// <summary>
    /// This replaces %= 360 for angles that need to be within that range.  %= fails for negative numbers, it does not translate them like we need
    /// </summary>
    public static float SafeAngleAddDegrees(float Angle, int AmountToAdd)
    {
        Angle += AmountToAdd;

        while (Angle < 0) Angle += 360f;
        while (Angle >= 360f) Angle -= 360f;

        return Angle;
    }

    /// <summary>
    /// This replaces %= 360 for angles that need to be within that range.  %= fails for negative numbers, it does not translate them like we need
    /// </summary>
    public static double SafeAngleAddDegrees(double Angle, double AmountToAdd)
    {
        Angle += AmountToAdd;

        while (Angle < 0) Angle += 360;
        while (Angle >= 360) Angle -= 360;

        return Angle;
    }
    /// <summary>
    /// This replaces %= (PI*2) for angles that need to be within that range.  %= fails for negative numbers, it does not translate them like we need
    /// </summary>
    public static double SafeAngleAddRadians(double Angle, float AmountToAdd)
    {
        Angle += AmountToAdd;

        while (Angle < 0) Angle += MathG.TwoPID;
        while (Angle >= MathG.TwoPID) Angle -= MathG.TwoPID;

        return Angle;
    }

    /// <summary>
    /// This functions based on a number of degrees, though same version with radians available on the MathG
    /// maximum angle needs to be greater than minimum angle, though if it's lower, then it will simply invert the logic
    /// </summary>
    public static bool GetIsAngleBetweenOtherAnglesDegrees(float angle, float minAngle, float maxAngle)
    {
        // When minAngle is greater, the range wraps past 360. Example: 350 to 10 accepts 355 and
        // 5.
        if (minAngle <= maxAngle)
        {
            return angle >= minAngle && angle <= maxAngle;
        }
        else
        {
            return angle >= minAngle || angle <= maxAngle;
        }
    }
}

/// <summary>
/// Seeded generator: the same seed always gives the same sequence, so results can be reproduced.
/// </summary>
public class MersenneTwister {
    // Mersenne Twister Constants
    private const int N = 624;
    private const int M = 397;
    private readonly long[] mt = new long[N];
    private short mti;
    private static long[] mag01 = new long[] { 0x0, 0x9908b0df };
    
    public int LastSeed = 0;

    public int GenerationCount = 0;

    public static bool CanLog = false;

    const long MATRIX_A    = 0x9908b0df;
    const long UPPER_MASK  = 0x80000000L;
    const long LOWER_MASK  = 0x7fffffffL;
    const long TEMPERING_MASK_B = 0x9d2c5680;
    const long TEMPERING_MASK_C = 0xefc60000;

    private static long TEMPERING_SHIFT_U(long y) {
        return (y >> 11);
    }
    private static long TEMPERING_SHIFT_S(long y) {
        return (y << 7);
    }
    private static long TEMPERING_SHIFT_T(long y) {
        return (y << 15);
    }
    private static long TEMPERING_SHIFT_L(long y) {
        return (y >> 18);
    }

    public MersenneTwister(int seed) {
        ReinitializeWithSeed( seed );
    }
    public void ReinitializeWithSeed(int seed) {
        // Seed 0 maps to 1 and negatives to their absolute value, so seeds 5 and -5 give the same
        // sequence.
        if (seed == 0)
            seed = 1; //avoid 0 for a seed, since that throws off all sorts of things
        else if (seed < 0)
            seed = -seed;

        LastSeed = seed;
        // Each table word is masked to 32 bits; long storage keeps values unsigned.
        mt[0] = seed & 0xffffffffL;
        // Leaving mti at N makes the first GenerateUInt call rebuild the whole table.
        for (mti = 1; mti < N; mti++) {
            mt[mti] = (69069 * mt[mti-1]) & 0xffffffffL;
        }
    }

    protected long GenerateUInt() {
        long y;

        // Refills all 624 words at once when they are used up, then reads them out one by one.
        if (mti >= N) { /* generate N words at one time */
            short kk;

            for (kk=0;kk<N-M;kk++) {
                y = (mt[kk]&UPPER_MASK)|(mt[kk+1]&LOWER_MASK);
                mt[kk] = mt[kk+M] ^ (y >> 1) ^ mag01[(short)(y & 0x1)];
            }
            for (;kk<N-1;kk++) {
                y = (mt[kk]&UPPER_MASK)|(mt[kk+1]&LOWER_MASK);
                mt[kk] = mt[kk+(M-N)] ^ (y >> 1) ^ mag01[(short)(y & 0x1)];
            }
            y = (mt[N-1]&UPPER_MASK)|(mt[0]&LOWER_MASK);
            mt[N-1] = mt[M-1] ^ (y >> 1) ^ mag01[(short)(y & 0x1)];

            mti = 0;
        }

        // Tempering scrambles the stored word before it is returned; GenerationCount counts the
        // values taken.
        y = mt[mti++];
        y ^= TEMPERING_SHIFT_U(y);
        y ^= TEMPERING_SHIFT_S(y) & TEMPERING_MASK_B;
        y ^= TEMPERING_SHIFT_T(y) & TEMPERING_MASK_C;
        y ^= TEMPERING_SHIFT_L(y);

        GenerationCount++;

        return y;
    }

    /// <summary>
    /// Returns the next random integer at least zero and less than int.MaxValue.
    /// </summary>
    public int Next() {
        return this.Next(int.MaxValue);
    }
    private const float BaseFloatDivisor = 10000f;
    /// <summary>
    /// Returns the next random integer between 0 and MaxValue, exclusive of the upper bound (up to and including MaxValue-1).
    /// </summary>
    public int Next(int maxValue) {
        // Max of 0 or 1 returns 0 without drawing a value, so the sequence does not advance.
        if (maxValue == 1 || maxValue==0)
            return 0;
        bool isNegative = false;
        if ( maxValue < 0 )
        {
            isNegative = true;
        }
        // A negative max gives a result in the range (max, 0].
        int toReturn = (int)( GenerateUInt() % maxValue );
        if ( isNegative )
            toReturn = -toReturn;
        return toReturn;
    }

    /// <summary>
    /// Returns the next random integer between MinValue and MaxValue, exclusive of the upper bound (up to and including MaxValue-1).
    /// </summary>
    public int Next(int minValue, int maxValue) {

        if (maxValue <= minValue) {
            return minValue;
        } else {
            // The difference is built as long, but it is cast back to int.
            long range = maxValue - minValue;
            return Next((int)range) + minValue;
        }
    }

    /// <summary>
    /// Returns the next random integer between minValue and maxValue, INCLUDING the maximum value!
    /// </summary>
    /// <param name="minValue">The value to start at.  Inclusive.</param>
    /// <param name="maxValue">The value to end at. Also inclusive!</param>
    public int NextInclus(int minValue, int maxValue)
    {
        return Next(minValue, maxValue + 1);
    }

    /// <summary>
    /// Returns the next random integer between minValue and maxValue, INCLUDING the maximum value!
    /// </summary>
    /// <param name="minValue">The value to start at.  Inclusive.</param>
    /// <param name="maxValue">The value to end at. Also inclusive!</param>
    public int NextWithInclusiveUpperBound(int minValue, int maxValue)
    {
        return Next(minValue, maxValue + 1);
    }

    /// <summary>
    /// Returns a true or false.  Separating out the code needed to handle this has helped pointed out a number of flaws with .NET, so I would recommend using only this function to get your random booleans.
    /// </summary>
    public bool NextBool()
    {
        // Draws 0 or 1 and maps 1 to true.
        return Next(0, 2) == 1;
    }

    /// <summary>
    /// This returns a float between 0.0f and MaxValue, always including the lower bound as a potential value.  It is based on the NextFloat(float, float) function which takes a range instead of just up to one number.
    /// </summary>
    public float NextFloat(float MaxValue) {
        if (MaxValue < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        // Divides the raw value by 10000 and wraps it into [0, MaxValue).
        return (float)((long)this.GenerateUInt()/BaseFloatDivisor % MaxValue);
    }

    /// <summary>
    /// This function takes a range and returns a point inside that range, always INCLUDING the minimum, and never including the maximum.
    /// Effectively, this is functionally the same as Next and the random numbers, but for floats.
    /// </summary>
    public float NextFloat(float MinValue, float MaxValue) {
        if (MaxValue <= MinValue) {
            return MinValue;
        } else {
            float range = MaxValue - MinValue;
            return this.NextFloat(range) + MinValue;
        }
    }

    /// <summary>
    /// This returns a double between 0.0f and MaxValue, always including the lower bound as a potential value.  It is based on the NextDouble(double, double) function which takes a range instead of just up to one number.
    /// </summary>
    public double NextDouble(double MaxValue) {
        if (MaxValue < 0) {
            throw new ArgumentOutOfRangeException();
        }

        return (double)(GenerateUInt()/BaseFloatDivisor % MaxValue);
    }

    /// <summary>
    /// This function takes a range and returns a point inside that range, always INCLUDING the minimum, and never including the maximum.
    /// Effectively, this is functionally the same as Next and the random numbers, but for doubles.
    /// </summary>
    public double NextDouble(double MinValue, double MaxValue) {
        if (MaxValue <= MinValue) {
            return MinValue;
        } else {
            double range = MaxValue - MinValue;
            return this.NextDouble(range) + MinValue;
        }
    }
}

public static class ZenmevelMath {
    public const double TWOPI = Math.PI * 2;

    /// <summary>
    /// Scales a 0..1 fraction to a whole number from 0 to Cap, rounding to nearest; values outside
    /// 0..1 are clamped first, so 0.5 with cap 12 gives 6 and 3.0 gives 12.
    /// </summary>
    public static int ConvertZeroToOneToIntWithCap( float ZeroToOne, int Cap ) {
        if ( ZeroToOne < 0f )
            ZeroToOne = 0f;
        else if ( ZeroToOne > 1f )
            ZeroToOne = 1f;
        return Mathf.RoundToInt( ZeroToOne * Cap );
    }
}
