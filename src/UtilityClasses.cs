/*
 * Holds shared circle images and animation timers, a colour fader, and gzip/Base64 string helpers.
 * Circle.Initialize sets IsUILess before it builds the static circles, because each Circle
 * constructor reads that flag to decide whether to load an image. UpdateCircleRotationNonSim
 * advances angles and offsets kept in shared statics, so every circle that reads them turns in
 * step. ColorCycle fades CurrentColor towards each ColorList entry in turn. Compressor writes gzip
 * text to files and packs strings into a prefixed, length-headed Base64 form that
 * DecompressStringGZip reads back.
 */
using System;
using System.Text;
using UnityEngine;
using Ionic.Zlib;
using System.IO;

public class Circle {
    /// <summary>
    /// Cone radii. Each ConesNNN[i] is built with ValidRadii[i], so the index from GetRadiusIndex
    /// selects the matching cone in every Cones array.
    /// </summary>
    public static int[] ValidRadii = new int[] { 90, 110, 150, 170 };
    public static Circle Circle150, Circle300, Circle400, Circle500, Circle800;
    /// <summary>
    /// Each array is sized to ValidRadii.Length, and its entries stay null until Initialize fills
    /// them.
    /// </summary>
    public static Circle[] Cones300 = new Circle[ ValidRadii.Length ];
    public static Circle[] Cones400 = new Circle[ ValidRadii.Length ];
    public static Circle[] Cones500 = new Circle[ ValidRadii.Length ];
    public static Circle[] Cones800 = new Circle[ ValidRadii.Length ];
    public static bool IsUILess = false;

    /// <summary>
    /// Linear search that returns the position of Radius in ValidRadii, or -1 when it is absent;
    /// for example, 150 gives 2 and 100 gives -1. Callers must check for -1 before they index a
    /// Cones array.
    /// </summary>
    public static int GetRadiusIndex( int Radius ) {
        for ( int i = 0; i < ValidRadii.Length; i++ )
            if ( ValidRadii[ i ] == Radius )
                return i;
        return -1;
    }

    public static void Initialize( bool UILess ) {
        // This must be assigned before any Circle is constructed. When UILess is true, no image
        // loads, so Image stays null and ImageSize stays 0.
        IsUILess = UILess;
        // Every circle here passes -1 as its InscriptionOffset. For Circle300 the derived fields
        // become InscriptionOffsetFromCenter = 300 - (-1) = 301 and InscriptionDoubleOffset = -2.
        Circle150 = new Circle( 150, 512, 0, -1 );
        Circle300 = new Circle( 300, 1024, 0, -1 );
        Circle400 = new Circle( 400, 1024, 0, -1 );
        Circle500 = new Circle( 500, 1200, 0, -1 );
        Circle800 = new Circle( 800, 2048, 0, -1 );
        for ( int i = 0; i < ValidRadii.Length; i++ ) {
            // A cone circle loads the image named by its radius and its cone radius; for example,
            // Radius 300 with ConeRadius 90 loads "Circles/300_90".
            Cones300[ i ] = new Circle( 300, 1024, ValidRadii[ i ], -1 );
            Cones400[ i ] = new Circle( 400, 1024, ValidRadii[ i ], -1 );
            Cones500[ i ] = new Circle( 500, 1200, ValidRadii[ i ], -1 );
            Cones800[ i ] = new Circle( 800, 2048, ValidRadii[ i ], -1 );
        }
    }

    public GameImage Image = null;
    public int Radius;
    public int ConeRadius = 0;
    public int ImageSize;
    public int InscriptionOffset = 0;
    public int InscriptionOffsetFromCenter = 0; //this is radius - inscriptionoffset
    public int InscriptionDoubleOffset = 0; //this is inscripionoffset * 2

    /// <summary>
    /// If the InscriptionOffset is -1, it will not be used.
    /// </summary>
    public Circle( int Radius, int ImageSize, int ConeRadius, int InscriptionOffset ) {
        this.ConeRadius = ConeRadius;
        this.Radius = Radius;
        this.InscriptionOffset = InscriptionOffset;
        // Both derived fields are computed even when InscriptionOffset is -1, so code that reads
        // them has to check for -1 first.
        this.InscriptionOffsetFromCenter = Radius - InscriptionOffset;
        this.InscriptionDoubleOffset = this.InscriptionOffset + this.InscriptionOffset;
        // When ImageSize is zero or less, or the game runs without UI, Image stays null and
        // ImageSize stays 0. The "_" suffix is added only when ConeRadius > 0, so a plain 400
        // circle loads "Circles/400".
        if ( ImageSize > 0 && !IsUILess ) {
            this.ImageSize = ImageSize;
            Image = Game.Instance.LoadImage( "Circles/" + Radius + ( ConeRadius > 0 ? "_" + ConeRadius : "" ), ImageSize, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
        }
    }

    /// <summary>
    /// Bounces between 0 and 40 at 100 units per unit of game delta time, and IsOffset50NonSimUp
    /// records which way it is moving.
    /// </summary>
    public static FInt Offset50NonSim = Mat.Zero;
    public static bool IsOffset50NonSimUp = true;
    /// <summary>
    /// The private FInt accumulators hold the angles, and the public float copies below are
    /// refreshed from them on each update.
    /// </summary>
    private static FInt rotationDegreesNonSim = Mat.Zero;
    private static FInt oneEighthRotationDegreesNonSim = Mat.Zero;
    private static FInt inverseRotationDegreesNonSim = Mat.Zero;
    private static FInt inverseRotationDegreesNonSim2 = Mat.Zero;
    public static float RotationDegreesFloatNonSim = 0f;
    public static float OneEighthRotationDegreesFloatNonSim = 0f;
    public static float InverseRotationDegreesFloatNonSim = 0f;
    public static float InverseRotationDegreesFloatNonSim2 = 0f;
                
    public static Counter Offset64FastNonSim = new Counter( 256f, 1, 64, false );
    public static Counter Offset32MediumNonSim = new Counter( 128f, 1, 32, false );
    public static Counter Offset32SlowNonSim = new Counter( 90f, 1, 32, false );
    public static Counter Offset8SlowNonSim = new Counter( 16f, 1, 8, false );
    /// <summary>
    /// Call this once per frame. It turns the main angle at 5.7 per unit of delta time and the
    /// one-eighth angle at 5.7 / 8 = 0.7125. The first inverse angle mirrors the main one, and the
    /// second inverse angle runs backwards at 1.1.
    /// </summary>
    public static void UpdateCircleRotationNonSim() { //can be used for all circles
        FInt rotationChange = FInt.CreateFromDoubleNonSim( 5.7f * World.Instance.GetGameDeltaTime( false ) );
        FInt oneEighthRotationChange = rotationChange / 8;
        FInt inverseRotationChange = FInt.CreateFromDoubleNonSim( 1.1f * World.Instance.GetGameDeltaTime( false ) );
        FInt offset50NonSimChange = FInt.CreateFromDoubleNonSim( 100f * World.Instance.GetGameDeltaTime( false ) );

        rotationDegreesNonSim += rotationChange;
        // Past 360 the angle resets to zero rather than subtracting 360, so the overshoot is
        // dropped; for example, 362 becomes 0, not 2.
        if ( rotationDegreesNonSim > 360 )
            rotationDegreesNonSim = Mat.Zero;
        oneEighthRotationDegreesNonSim += oneEighthRotationChange;
        if ( oneEighthRotationDegreesNonSim > 360 )
            oneEighthRotationDegreesNonSim = Mat.Zero;
        // This subtracts the same change as the main angle, so the two turn at equal speed in
        // opposite directions. It resets to 360 once it drops below zero.
        inverseRotationDegreesNonSim -= rotationChange; //rotating in the other direction
        if ( inverseRotationDegreesNonSim < Mat.Zero )
            inverseRotationDegreesNonSim = (FInt)360;
        inverseRotationDegreesNonSim2 -= inverseRotationChange;
        if ( inverseRotationDegreesNonSim2 < Mat.Zero )
            inverseRotationDegreesNonSim2 = (FInt)360;

        //NOTE: this is supposed to be a float conversion, no FInts here.
        RotationDegreesFloatNonSim = rotationDegreesNonSim.ToFloatNonSim();
        OneEighthRotationDegreesFloatNonSim = oneEighthRotationDegreesNonSim.ToFloatNonSim();
        InverseRotationDegreesFloatNonSim = inverseRotationDegreesNonSim.ToFloatNonSim();
        InverseRotationDegreesFloatNonSim2 = inverseRotationDegreesNonSim2.ToFloatNonSim();
        // Example: with a change of 10 per step, 35 rises to 45, is clamped to 40 and flips
        // downward. Falling below zero clamps it to 0 and flips it back up.
        if (IsOffset50NonSimUp) {
            Offset50NonSim += offset50NonSimChange;
            if (Offset50NonSim > (FInt)40) {
                Offset50NonSim = (FInt)40;
                IsOffset50NonSimUp = false;
            }
        } else {
            Offset50NonSim -= offset50NonSimChange;
            if (Offset50NonSim < 0) {
                Offset50NonSim = Mat.Zero;
                IsOffset50NonSimUp = true;
            }
        }

        // The counters advance by Game.Instance.GameDeltaTime, while the angles above use
        // World.Instance.GetGameDeltaTime(false).
        Offset64FastNonSim.UpdateNormal( Game.Instance.GameDeltaTime );
        Offset32MediumNonSim.UpdateNormal( Game.Instance.GameDeltaTime );
        Offset32SlowNonSim.UpdateNormal( Game.Instance.GameDeltaTime );
        Offset8SlowNonSim.UpdateNormal( Game.Instance.GameDeltaTime );
    }
}

/// <summary>
/// Fades CurrentColor towards each entry of ColorList in turn and wraps back to the first entry
/// after the last.
/// </summary>
public class ColorCycle {
    public Color[] ColorList;
    public Color CurrentColor;
    public int CurrentColorIndex = 0;
    /// <summary>
    /// How many times Update must be called before the next change starts
    /// </summary>
    public float NumberOfStepsPerChange = 1f;

    /// <summary>
    /// Each field holds the absolute step size per unit of delta time for one channel. Update picks
    /// the direction by comparing the channel with its target.
    /// </summary>
    private float ChangeAmountForR = 0f;
    private float ChangeAmountForG = 0f;
    private float ChangeAmountForB = 0f;
    private float ChangeAmountForA = 0f;
    public ColorCycle( float NumberOfStepsPerChange, params Color[] ColorList ) {
        this.NumberOfStepsPerChange = NumberOfStepsPerChange;
        this.ColorList = ColorList;
        // ColorList must have at least one entry. CurrentColor starts equal to entry 0, so the
        // first Update moves the target to entry 1 at once and computes the rates.
        this.CurrentColor = ColorList[ 0 ];
    }

    public void Update() {
        Color colorTarget = ColorList[ CurrentColorIndex ];
        Color currentColor = CurrentColor;

        // Exact float equality still works here because every channel is clamped to exactly its
        // target value when a step overshoots it.
        if ( currentColor.r == colorTarget.r && currentColor.g == colorTarget.g && currentColor.b == colorTarget.b && currentColor.a == colorTarget.a ) {
            CurrentColorIndex++;
            if ( CurrentColorIndex >= ColorList.Length )
                CurrentColorIndex = 0;
            colorTarget = ColorList[ CurrentColorIndex ];
            // Example: r going from 1.0 to 0.0 with NumberOfStepsPerChange 2 gives a rate of 0.5,
            // so r moves 0.5 times the delta time per Update. With only one colour, the index
            // wraps back to 0 and every rate is 0.
            ChangeAmountForR = Math.Abs( currentColor.r - colorTarget.r ) / NumberOfStepsPerChange;
            ChangeAmountForG = Math.Abs( currentColor.g - colorTarget.g ) / NumberOfStepsPerChange;
            ChangeAmountForB = Math.Abs( currentColor.b - colorTarget.b ) / NumberOfStepsPerChange;
            ChangeAmountForA = Math.Abs( currentColor.a - colorTarget.a ) / NumberOfStepsPerChange;
        }

        float r = currentColor.r;
        float g = currentColor.g;
        float b = currentColor.b;
        float a = currentColor.a;
        float change = 0f;
        // The channel moves towards its target and is clamped so it never passes it. The same
        // pattern repeats for g, b and a.
        if ( r != colorTarget.r ) {
            change = ChangeAmountForR * World.Instance.GetGameDeltaTime( false );
            if ( r > colorTarget.r ) {
                r -= change;
                if ( r < colorTarget.r )
                    r = colorTarget.r;
            } else {
                r += change;
                if ( r > colorTarget.r )
                    r = colorTarget.r;
            }
        }
        if ( g != colorTarget.g ) {
            change = ChangeAmountForG * World.Instance.GetGameDeltaTime( false );
            if ( g > colorTarget.g ) {
                g -= change;
                if ( g < colorTarget.g )
                    g = colorTarget.g;
            } else {
                g += change;
                if ( g > colorTarget.g )
                    g = colorTarget.g;
            }
        }
        if ( b != colorTarget.b ) {
            change = ChangeAmountForB * World.Instance.GetGameDeltaTime( false );
            if ( b > colorTarget.b ) {
                b -= change;
                if ( b < colorTarget.b )
                    b = colorTarget.b;
            } else {
                b += change;
                if ( b > colorTarget.b )
                    b = colorTarget.b;
            }
        }
        if ( a != colorTarget.a ) {
            change = ChangeAmountForA * World.Instance.GetGameDeltaTime( false );
            if ( a > colorTarget.a ) {
                a -= change;
                if ( a < colorTarget.a )
                    a = colorTarget.a;
            } else {
                a += change;
                if ( a > colorTarget.a )
                    a = colorTarget.a;
            }
        }
        CurrentColor = new Color( r, g, b, a );
    }
}

/// <summary>
/// This class isn't instantiated, and provides a convenient set of helper methods to GZip strings.
/// </summary>
public class Compressor {

    /// <summary>
    /// FileMode.Create overwrites any existing file. The nested disposals close the writer first,
    /// then the gzip stream, so the gzip trailer is written before the file closes.
    /// </summary>
    public static void CompressStringGZipToFile( string Filename, string Text ) {
        using ( FileStream originalFileStream = new FileStream(Filename, FileMode.Create ) ) {
            using ( GZipStream compressionStream = new GZipStream( originalFileStream, CompressionMode.Compress ) ) {
                using ( StreamWriter writer = new StreamWriter( compressionStream ) ) {
                    writer.Write( Text );
                    writer.Close();
                }
                compressionStream.Close();
            }
            originalFileStream.Close();
        }
    }

    /// <summary>
    /// A missing file returns "" without throwing, so callers cannot tell a missing file from an
    /// empty one.
    /// </summary>
    public static string ReadStringGZipFromFile( string Filename ) {
        if ( !System.IO.File.Exists( Filename ) )
            return "";
        
        string toReturn;

        using ( FileStream originalFileStream = new FileStream(Filename, FileMode.Open ) ) {
            using ( GZipStream compressionStream = new GZipStream( originalFileStream, CompressionMode.Decompress ) ) {
                using ( var streamReader = new StreamReader(compressionStream) ) {
                    toReturn = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                compressionStream.Close();
            }
            originalFileStream.Close();
        }
        
        return toReturn;
    }

    /// <summary>
    /// This should pretty much always be optional = true, and then it will do a .gz/Base64 -
    /// however, it will expand small objects into text without going through the compression process.
    /// </summary>
    public static string CompressStringGZip( string text, bool IsOptional = true ) {
        // A null input is treated as "", so it comes back as "0" in optional mode.
        if ( text == null )
            text = "";

        // In optional mode the first character marks the format: '0' means raw text follows, used
        // for strings under 2000 chars, and '1' means the compressed Base64 payload follows; for
        // example, "abc" becomes "0abc".
        if ( IsOptional ) {
            if ( text.Length < 2000 )
                return "0" + text;
        }

        // The length header records the UTF-8 byte count, not the character count.
        var buffer = Encoding.UTF8.GetBytes( text );

        var ms = new MemoryStream();
        // The true argument leaves ms open after the gzip stream closes. Closing the gzip stream
        // flushes its last block into ms before it is read.
        using ( var zip = new GZipStream( ms, CompressionMode.Compress, true ) ) {
            zip.Write( buffer, 0, buffer.Length );
            zip.Close();
        }

        ms.Position = 0;

        var compressed = new byte[ms.Length];
        ms.Read( compressed, 0, compressed.Length );
        // Layout is a 4-byte BitConverter length, followed by the gzip bytes, then Base64 over the
        // whole array.
        byte[] gzBuffer = new byte[compressed.Length + 4];
        Buffer.BlockCopy( compressed, 0, gzBuffer, 4, compressed.Length );
        Buffer.BlockCopy( BitConverter.GetBytes( buffer.Length ), 0, gzBuffer, 0, 4 );
        string toReturn = Convert.ToBase64String( gzBuffer );

        if ( IsOptional )
            toReturn = "1" + toReturn;

        return toReturn;
    }

    /// <summary>
    /// IsOptional must match the value used when compressing. In optional mode compressedText must
    /// be non-empty, because its first character is read as the format marker.
    /// </summary>
    public static string DecompressStringGZip( string compressedText, bool IsOptional = true ) {
        byte[] gzBuffer;
        if ( IsOptional ) {
            char type = compressedText[0];
            compressedText = compressedText.Substring(1);
            if ( type == '0' )
                return compressedText;
        }

        gzBuffer = Convert.FromBase64String( compressedText );
        using ( MemoryStream ms = new MemoryStream() ) {
            // The stored uncompressed length sizes the output buffer up front.
            int msgLength = BitConverter.ToInt32( gzBuffer, 0 );
            ms.Write( gzBuffer, 4, gzBuffer.Length - 4 );

            byte[] buffer = new byte[msgLength];

            ms.Position = 0;
            using ( GZipStream zip = new GZipStream( ms, CompressionMode.Decompress ) ) {
                // Reads repeat until the buffer is full or the stream ends.
                int offset = 0;
                int read;
                while ( offset < buffer.Length && ( read = zip.Read( buffer, offset, buffer.Length - offset ) ) > 0 )
                    offset += read;
                zip.Close();
            }

            // If the stream ends before the buffer fills, the unfilled bytes stay zero and decode
            // as NUL characters.
            return Encoding.UTF8.GetString( buffer );
        }
    }

    /// <summary>
    /// Empty input returns "" directly; any other string is UTF-8 encoded and then converted to
    /// Base64.
    /// </summary>
    public static string EncodeTo64( string text ) {
        if ( text == "" )
            return "";
        byte[] toEncodeAsBytes = Encoding.UTF8.GetBytes( text );
        return System.Convert.ToBase64String( toEncodeAsBytes );
    }
    public static string DecodeFrom64( string encodedText ) {
        if ( encodedText == "" )
            return "";
        byte[] encodedDataAsBytes = System.Convert.FromBase64String( encodedText );
        return Encoding.UTF8.GetString( encodedDataAsBytes );
    }

    public Compressor() { }
}
