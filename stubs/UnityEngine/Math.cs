// Stand-in for the Unity engine's value types (UnityEngine namespace): not the engine.
// Vectors, quaternions, matrices, colours, rectangles, Mathf and Random do the real math the
// game relies on; nothing here draws anything.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2( float x, float y ) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2( 0f, 0f ); } }

        public float sqrMagnitude { get { return x * x + y * y; } }

        public static float Dot( Vector2 lhs, Vector2 rhs ) { return lhs.x * rhs.x + lhs.y * rhs.y; }

        public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
        public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
        public static Vector2 operator -( Vector2 a ) { return new Vector2( -a.x, -a.y ); }
        public static Vector2 operator *( Vector2 a, float d ) { return new Vector2( a.x * d, a.y * d ); }
        public static Vector2 operator *( float d, Vector2 a ) { return new Vector2( a.x * d, a.y * d ); }
        public static Vector2 operator /( Vector2 a, float d ) { return new Vector2( a.x / d, a.y / d ); }
        /// <summary>
        /// Exact comparison here; Unity's Vector2 == also counts vectors a tiny distance apart as
        /// equal.
        /// </summary>
        public static bool operator ==( Vector2 a, Vector2 b ) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=( Vector2 a, Vector2 b ) { return !( a == b ); }
        public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }
        public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0f ); }

        public override bool Equals( object other ) { return other is Vector2 && this == (Vector2)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ ( y.GetHashCode() << 2 ); }
        public override string ToString() { return "(" + x.ToString( "F1" ) + ", " + y.ToString( "F1" ) + ")"; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3( 0f, 0f, 0f ); } }
        public static Vector3 one { get { return new Vector3( 1f, 1f, 1f ); } }

        public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
        public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
        public static Vector3 operator -( Vector3 a ) { return new Vector3( -a.x, -a.y, -a.z ); }
        public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
        public static Vector3 operator *( float d, Vector3 a ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
        public static Vector3 operator /( Vector3 a, float d ) { return new Vector3( a.x / d, a.y / d, a.z / d ); }
        /// <summary>
        /// Exact here, unlike Unity, where vectors a tiny distance apart are equal.
        /// </summary>
        public static bool operator ==( Vector3 a, Vector3 b ) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=( Vector3 a, Vector3 b ) { return !( a == b ); }

        public override bool Equals( object other ) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ ( y.GetHashCode() << 2 ) ^ ( z.GetHashCode() >> 2 ); }
        public override string ToString() { return "(" + x.ToString( "F1" ) + ", " + y.ToString( "F1" ) + ", " + z.ToString( "F1" ) + ")"; }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

        /// <summary>Rotation of Angle degrees around Axis.</summary>
        public static Quaternion AngleAxis( float angle, Vector3 axis )
        {
            float len = (float)Math.Sqrt( axis.x * axis.x + axis.y * axis.y + axis.z * axis.z );
            if ( len < 1e-6f )
                return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin( half ) / len;
            return new Quaternion( axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos( half ) );
        }

        public static Quaternion operator *( Quaternion a, Quaternion b )
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
        }

        /// <summary>Equal when they describe (almost) the same rotation, as in Unity.</summary>
        public static bool operator ==( Quaternion a, Quaternion b ) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f; }
        public static bool operator !=( Quaternion a, Quaternion b ) { return !( a == b ); }

        public override bool Equals( object other ) { return other is Quaternion && this == (Quaternion)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ ( y.GetHashCode() << 2 ) ^ ( z.GetHashCode() >> 2 ) ^ ( w.GetHashCode() >> 1 ); }

        public static Vector3 operator *( Quaternion q, Vector3 v )
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                ( 1f - ( yy + zz ) ) * v.x + ( xy - wz ) * v.y + ( xz + wy ) * v.z,
                ( xy + wz ) * v.x + ( 1f - ( xx + zz ) ) * v.y + ( yz - wx ) * v.z,
                ( xz - wy ) * v.x + ( yz + wx ) * v.y + ( 1f - ( xx + yy ) ) * v.z );
        }
    }

    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
                return m;
            }
        }

        /// <summary>Translation, then rotation, then scale, as one matrix (applied scale first).</summary>
        public static Matrix4x4 TRS( Vector3 pos, Quaternion q, Vector3 s )
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = ( 1f - ( yy + zz ) ) * s.x; m.m01 = ( xy - wz ) * s.y; m.m02 = ( xz + wy ) * s.z; m.m03 = pos.x;
            m.m10 = ( xy + wz ) * s.x; m.m11 = ( 1f - ( xx + zz ) ) * s.y; m.m12 = ( yz - wx ) * s.z; m.m13 = pos.y;
            m.m20 = ( xz - wy ) * s.x; m.m21 = ( yz + wx ) * s.y; m.m22 = ( 1f - ( xx + yy ) ) * s.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        /// <summary>The point transformed by the rotation, scale and translation (no projection).</summary>
        public Vector3 MultiplyPoint3x4( Vector3 p )
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23 );
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color( float r, float g, float b ) { this.r = r; this.g = g; this.b = b; this.a = 1f; }

        public static Color white { get { return new Color( 1f, 1f, 1f, 1f ); } }
        public static Color black { get { return new Color( 0f, 0f, 0f, 1f ); } }
        public static Color yellow { get { return new Color( 1f, 0.92156863f, 0.015686275f, 1f ); } }
        public static Color blue { get { return new Color( 0f, 0f, 1f, 1f ); } }

        public static Color operator +( Color a, Color b ) { return new Color( a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a ); }
        public static Color operator -( Color a, Color b ) { return new Color( a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a ); }
        public static Color operator *( Color a, Color b ) { return new Color( a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a ); }
        public static Color operator *( Color a, float b ) { return new Color( a.r * b, a.g * b, a.b * b, a.a * b ); }
        public static Color operator *( float b, Color a ) { return new Color( a.r * b, a.g * b, a.b * b, a.a * b ); }
        public static Color operator /( Color a, float b ) { return new Color( a.r / b, a.g / b, a.b / b, a.a / b ); }
        /// <summary>
        /// Exact per channel here; Unity compares colours as Vector4s, with the same small
        /// tolerance as vectors.
        /// </summary>
        public static bool operator ==( Color a, Color b ) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
        public static bool operator !=( Color a, Color b ) { return !( a == b ); }

        public override bool Equals( object other ) { return other is Color && this == (Color)other; }
        public override int GetHashCode() { return r.GetHashCode() ^ ( g.GetHashCode() << 2 ) ^ ( b.GetHashCode() >> 2 ) ^ ( a.GetHashCode() >> 1 ); }
        public override string ToString() { return "RGBA(" + r.ToString( "F3" ) + ", " + g.ToString( "F3" ) + ", " + b.ToString( "F3" ) + ", " + a.ToString( "F3" ) + ")"; }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public float xMin { get { return x; } set { float oldMax = xMax; x = value; width = oldMax - x; } }
        public float yMin { get { return y; } set { float oldMax = yMax; y = value; height = oldMax - y; } }
        public float xMax { get { return x + width; } set { width = value - x; } }
        public float yMax { get { return y + height; } set { height = value - y; } }

        public bool Contains( Vector2 point ) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
        public bool Contains( Vector3 point ) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }

        public static bool operator ==( Rect a, Rect b ) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=( Rect a, Rect b ) { return !( a == b ); }

        public override bool Equals( object other ) { return other is Rect && this == (Rect)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ ( width.GetHashCode() << 2 ) ^ ( y.GetHashCode() >> 2 ) ^ ( height.GetHashCode() >> 1 ); }
        public override string ToString() { return "(x:" + x.ToString( "F2" ) + ", y:" + y.ToString( "F2" ) + ", width:" + width.ToString( "F2" ) + ", height:" + height.ToString( "F2" ) + ")"; }
    }

    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Sin( float f ) { return (float)Math.Sin( f ); }
        public static float Cos( float f ) { return (float)Math.Cos( f ); }
        public static float Asin( float f ) { return (float)Math.Asin( f ); }
        public static float Atan2( float y, float x ) { return (float)Math.Atan2( y, x ); }
        public static float Sqrt( float f ) { return (float)Math.Sqrt( f ); }
        public static float Abs( float f ) { return Math.Abs( f ); }
        public static int Abs( int value ) { return Math.Abs( value ); }
        public static float Min( float a, float b ) { return a < b ? a : b; }
        public static int Min( int a, int b ) { return a < b ? a : b; }
        public static float Max( float a, float b ) { return a > b ? a : b; }
        public static int Max( int a, int b ) { return a > b ? a : b; }
        public static float Round( float f ) { return (float)Math.Round( f ); }
        public static int RoundToInt( float f ) { return (int)Math.Round( f ); }
        public static int CeilToInt( float f ) { return (int)Math.Ceiling( f ); }
        public static int FloorToInt( float f ) { return (int)Math.Floor( f ); }

        public static float Clamp( float value, float min, float max )
        {
            if ( value < min ) value = min;
            else if ( value > max ) value = max;
            return value;
        }
        public static int Clamp( int value, int min, int max )
        {
            if ( value < min ) value = min;
            else if ( value > max ) value = max;
            return value;
        }
    }

    /// <summary>Unity's global random source, drawn from one System.Random.</summary>
    public sealed class Random
    {
        /// <summary>
        /// Range(float) below uses NextDouble, which is below 1, so max is reached only through
        /// rounding; Unity's float Range includes max.
        /// </summary>
        private static System.Random source = new System.Random();

        /// <summary>min inclusive, max exclusive (returns min when max &lt;= min).</summary>
        public static int Range( int min, int max ) { return max <= min ? min : source.Next( min, max ); }

        /// <summary>min and max both inclusive.</summary>
        public static float Range( float min, float max ) { return min + (float)( source.NextDouble() * ( max - min ) ); }
    }
}
