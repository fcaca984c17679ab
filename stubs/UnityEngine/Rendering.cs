// Stand-in for the Unity engine's rendering (UnityEngine namespace): not the engine; it draws
// nothing. Textures keep their size, format and pixels (LoadImage decodes PNG files and
// EncodeToPNG writes real ones); meshes, materials, shaders and property blocks keep what is set
// on them; Graphics draw calls have nothing to draw on.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum MeshTopology
    {
        Triangles = 0
    }

    public class Texture : Object
    {
        protected int texWidth;
        protected int texHeight;

        public int width { get { return texWidth; } }
        public int height { get { return texHeight; } }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;

        public TextureFormat format { get; private set; }

        /// <summary>
        /// mipmap is ignored here and no mip levels are kept, unlike Unity, where true gives the
        /// texture a mip chain.
        /// </summary>
        public Texture2D( int width, int height, TextureFormat format, bool mipmap )
        {
            texWidth = width;
            texHeight = height;
            this.format = format;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// linear is ignored here; in Unity it marks the texture's data as linear rather than sRGB.
        /// </summary>
        public Texture2D( int width, int height, TextureFormat format, bool mipmap, bool linear ) : this( width, height, format, mipmap ) { }

        /// <summary>Rows from the bottom up, as in Unity.</summary>
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels( Color[] colors )
        {
            if ( colors == null || colors.Length != pixels.Length )
                throw new ArgumentException( "Array size must be at least width*height" );
            Array.Copy( colors, pixels, pixels.Length );
        }

        /// <summary>x, y from the bottom left; outside the texture the call is ignored.</summary>
        public void SetPixel( int x, int y, Color color )
        {
            if ( x >= 0 && y >= 0 && x < texWidth && y < texHeight )
                pixels[y * texWidth + x] = color;
        }

        /// <summary>Turns the texture into a DXT format for the graphics card in Unity; the pixels here stay as they are.</summary>
        public void Compress( bool highQuality ) { }

        /// <summary>Uploads to the graphics card in Unity; here the pixels are already where they are read.</summary>
        public void Apply() { }

        /// <summary>
        /// Nothing is ever drawn, so the screen holds only the black the camera clears it to: the
        /// source rectangle (clipped to the texture) becomes opaque black.
        /// </summary>
        public void ReadPixels( Rect source, int destX, int destY )
        {
            int w = (int)source.width, h = (int)source.height;
            for ( int y = 0; y < h; y++ )
                for ( int x = 0; x < w; x++ )
                    SetPixel( destX + x, destY + y, Color.black );
        }

        /// <summary>
        /// Decodes a PNG (any colour type and bit depth, interlaced or not) into the pixels and
        /// takes its size. Returns false, leaving the texture as it was, when the bytes are not a
        /// readable PNG.
        /// </summary>
        public bool LoadImage( byte[] data )
        {
            // Only PNG is read here, so JPG bytes give false, unlike Unity, which loads JPG as
            // well. The format also stays as constructed here, where Unity may change it to suit
            // the loaded image.
            try
            {
                return DecodePng( data );
            }
            catch ( Exception e ) when ( e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException )
            {
                return false;
            }
        }

        private bool DecodePng( byte[] data )
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if ( data == null || data.Length < 33 )
                return false;
            for ( int i = 0; i < 8; i++ )
                if ( data[i] != signature[i] )
                    return false;
            int w = 0, h = 0, depth = 0, colorType = 0, interlace = 0;
            byte[] palette = new byte[0], trns = null;
            MemoryStream idat = new MemoryStream();
            int at = 8;
            while ( at + 8 <= data.Length )
            {
                int len = (int)ReadBigEndian( data, at );
                string type = System.Text.Encoding.ASCII.GetString( data, at + 4, 4 );
                int body = at + 8;
                if ( len < 0 || body + len > data.Length )
                    return false;
                if ( type == "IHDR" )
                {
                    w = (int)ReadBigEndian( data, body );
                    h = (int)ReadBigEndian( data, body + 4 );
                    depth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if ( type == "PLTE" )
                    palette = Slice( data, body, len );
                else if ( type == "tRNS" )
                    trns = Slice( data, body, len );
                else if ( type == "IDAT" )
                    idat.Write( data, body, len );
                else if ( type == "IEND" )
                    break;
                at = body + len + 4;
            }
            int channels = colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 1;
            if ( w <= 0 || h <= 0 || depth == 0 )
                return false;

            MemoryStream rawStream = new MemoryStream();
            idat.Position = 0;
            using ( ZLibStream z = new ZLibStream( idat, CompressionMode.Decompress ) )
                z.CopyTo( rawStream );
            byte[] raw = rawStream.ToArray();

            int bitsPerPixel = channels * depth;
            int bpp = Math.Max( 1, bitsPerPixel / 8 );
            int max = ( 1 << depth ) - 1;
            Color[] decoded = new Color[w * h];
            int[][] passes = interlace == 0
                ? new[] { new[] { 0, 0, 1, 1 } }
                : new[] { new[] { 0, 0, 8, 8 }, new[] { 4, 0, 8, 8 }, new[] { 0, 4, 4, 8 }, new[] { 2, 0, 4, 4 }, new[] { 0, 2, 2, 4 }, new[] { 1, 0, 2, 2 }, new[] { 0, 1, 1, 2 } };
            int offset = 0;
            foreach ( int[] pass in passes )
            {
                int pw = ( w - pass[0] + pass[2] - 1 ) / pass[2];
                int ph = ( h - pass[1] + pass[3] - 1 ) / pass[3];
                if ( pw <= 0 || ph <= 0 )
                    continue;
                int stride = ( pw * bitsPerPixel + 7 ) / 8;
                byte[] prev = new byte[stride];
                for ( int r = 0; r < ph; r++ )
                {
                    if ( offset + 1 + stride > raw.Length )
                        return false;
                    byte[] cur = Slice( raw, offset + 1, stride );
                    Unfilter( raw[offset], cur, prev, bpp );
                    offset += 1 + stride;
                    int y = pass[1] + r * pass[3];
                    for ( int i = 0; i < pw; i++ )
                    {
                        int x = pass[0] + i * pass[2];
                        decoded[( h - 1 - y ) * w + x] = PngPixel( cur, i, channels, depth, max, colorType, palette, trns );
                    }
                    prev = cur;
                }
            }
            texWidth = w;
            texHeight = h;
            pixels = decoded;
            return true;
        }

        private static Color PngPixel( byte[] row, int i, int channels, int depth, int max, int colorType, byte[] palette, byte[] trns )
        {
            int[] v = new int[channels];
            for ( int c = 0; c < channels; c++ )
            {
                int sample = i * channels + c;
                if ( depth == 8 )
                    v[c] = row[sample];
                else if ( depth == 16 )
                    v[c] = ( row[sample * 2] << 8 ) | row[sample * 2 + 1];
                else
                {
                    int bit = sample * depth;
                    v[c] = ( row[bit >> 3] >> ( 8 - depth - ( bit & 7 ) ) ) & max;
                }
            }
            float m = max;
            switch ( colorType )
            {
                case 3:
                    int p = v[0] * 3;
                    if ( p + 2 >= palette.Length )
                        return new Color( 0f, 0f, 0f, 0f );
                    float pa = trns != null && v[0] < trns.Length ? trns[v[0]] / 255f : 1f;
                    return new Color( palette[p] / 255f, palette[p + 1] / 255f, palette[p + 2] / 255f, pa );
                case 0:
                    bool grayClear = trns != null && trns.Length >= 2 && ( ( trns[0] << 8 ) | trns[1] ) == v[0];
                    return new Color( v[0] / m, v[0] / m, v[0] / m, grayClear ? 0f : 1f );
                case 4:
                    return new Color( v[0] / m, v[0] / m, v[0] / m, v[1] / m );
                case 2:
                    bool rgbClear = trns != null && trns.Length >= 6
                        && ( ( trns[0] << 8 ) | trns[1] ) == v[0] && ( ( trns[2] << 8 ) | trns[3] ) == v[1] && ( ( trns[4] << 8 ) | trns[5] ) == v[2];
                    return new Color( v[0] / m, v[1] / m, v[2] / m, rgbClear ? 0f : 1f );
                default:
                    return new Color( v[0] / m, v[1] / m, v[2] / m, v[3] / m );
            }
        }

        private static void Unfilter( byte filter, byte[] cur, byte[] prev, int bpp )
        {
            for ( int i = 0; i < cur.Length; i++ )
            {
                int a = i >= bpp ? cur[i - bpp] : 0;
                int b = prev[i];
                int c = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch ( filter )
                {
                    case 0: add = 0; break;
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = ( a + b ) / 2; break;
                    case 4:
                        int pa = Math.Abs( b - c ), pb = Math.Abs( a - c ), pc = Math.Abs( a + b - 2 * c );
                        add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                    default: throw new InvalidDataException( "Unknown PNG filter " + filter );
                }
                cur[i] = (byte)( cur[i] + add );
            }
        }

        private static byte[] Slice( byte[] b, int from, int count )
        {
            byte[] r = new byte[count];
            Array.Copy( b, from, r, 0, count );
            return r;
        }

        private static uint ReadBigEndian( byte[] b, int at )
        {
            return ( (uint)b[at] << 24 ) | ( (uint)b[at + 1] << 16 ) | ( (uint)b[at + 2] << 8 ) | b[at + 3];
        }

        /// <summary>An 8-bit PNG: RGB for RGB24, RGBA otherwise.</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            byte[] raw = new byte[texHeight * ( 1 + texWidth * channels )];
            int p = 0;
            for ( int row = texHeight - 1; row >= 0; row-- )
            {
                raw[p++] = 0; // filter: none
                for ( int x = 0; x < texWidth; x++ )
                {
                    Color c = pixels[row * texWidth + x];
                    raw[p++] = ToByte( c.r );
                    raw[p++] = ToByte( c.g );
                    raw[p++] = ToByte( c.b );
                    if ( alpha )
                        raw[p++] = ToByte( c.a );
                }
            }
            MemoryStream compressed = new MemoryStream();
            using ( ZLibStream z = new ZLibStream( compressed, CompressionLevel.Optimal, true ) )
                z.Write( raw, 0, raw.Length );

            MemoryStream png = new MemoryStream();
            png.Write( new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8 );
            byte[] ihdr = new byte[13];
            WriteBigEndian( ihdr, 0, (uint)texWidth );
            WriteBigEndian( ihdr, 4, (uint)texHeight );
            ihdr[8] = 8;
            ihdr[9] = (byte)( alpha ? 6 : 2 );
            WriteChunk( png, "IHDR", ihdr );
            WriteChunk( png, "IDAT", compressed.ToArray() );
            WriteChunk( png, "IEND", new byte[0] );
            return png.ToArray();
        }

        private static byte ToByte( float f )
        {
            return (byte)Math.Round( Mathf.Clamp( f, 0f, 1f ) * 255f );
        }

        private static void WriteBigEndian( byte[] b, int at, uint v )
        {
            b[at] = (byte)( v >> 24 );
            b[at + 1] = (byte)( v >> 16 );
            b[at + 2] = (byte)( v >> 8 );
            b[at + 3] = (byte)v;
        }

        private static uint[] crcTable;

        private static void WriteChunk( Stream s, string type, byte[] data )
        {
            if ( crcTable == null )
            {
                uint[] t = new uint[256];
                for ( uint n = 0; n < 256; n++ )
                {
                    uint c = n;
                    for ( int k = 0; k < 8; k++ )
                        c = ( c & 1 ) != 0 ? 0xEDB88320u ^ ( c >> 1 ) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            byte[] head = new byte[8];
            WriteBigEndian( head, 0, (uint)data.Length );
            for ( int i = 0; i < 4; i++ )
                head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFFu;
            for ( int i = 4; i < 8; i++ )
                crc = crcTable[( crc ^ head[i] ) & 0xFF] ^ ( crc >> 8 );
            foreach ( byte b in data )
                crc = crcTable[( crc ^ b ) & 0xFF] ^ ( crc >> 8 );
            byte[] tail = new byte[4];
            WriteBigEndian( tail, 0, crc ^ 0xFFFFFFFFu );
            s.Write( head, 0, 8 );
            s.Write( data, 0, data.Length );
            s.Write( tail, 0, 4 );
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find( string name )
        {
            Shader s;
            // A name no shader has still gives a new shader here, unlike Unity, where Shader.Find
            // returns null.
            if ( !found.TryGetValue( name, out s ) )
            {
                s = new Shader();
                s.name = name;
                found[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2( 1f, 1f );
        public Color color = Color.white;

        /// <summary>Every shader here has one pass.</summary>
        public int passCount { get { return 1; } }

        public Material( Shader shader ) { this.shader = shader; }

        public void SetFloat( string propertyName, float value ) { floats[propertyName] = value; }

        /// <summary>Activates a pass for the next immediate draw; true when the pass exists (every shader here has pass 0).</summary>
        public bool SetPass( int pass ) { return pass == 0; }
    }

    /// <summary>Per-draw values added on top of a material.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Clear() { values.Clear(); }
        public void AddFloat( string name, float value ) { values[name] = value; }
        public void AddColor( string name, Color value ) { values[name] = value; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class Mesh : Object
    {
        private Vector3[] meshVertices = new Vector3[0];
        private Vector2[] meshUv = new Vector2[0];
        private Color[] meshColors = new Color[0];
        private int[] meshIndices = new int[0];

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshUv = new Vector2[0];
            meshColors = new Color[0];
            meshIndices = new int[0];
        }

        public Vector3[] vertices { get { return (Vector3[])meshVertices.Clone(); } set { meshVertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])meshUv.Clone(); } set { meshUv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])meshColors.Clone(); } set { meshColors = (Color[])value.Clone(); } }
        /// <summary>
        /// Indices are stored unchecked here; Unity refuses triangles that point past the vertex
        /// array and reports an error.
        /// </summary>
        public int[] triangles { get { return (int[])meshIndices.Clone(); } set { meshIndices = (int[])value.Clone(); } }

        /// <summary>
        /// topology and submesh are ignored here; in Unity the submesh picks which of the mesh's
        /// index lists is replaced.
        /// </summary>
        public void SetIndices( int[] indices, MeshTopology topology, int submesh ) { meshIndices = (int[])indices.Clone(); }

        /// <summary>Reorders data for the graphics card in Unity; nothing to do here.</summary>
        public void Optimize() { }
        /// <summary>A hint to the graphics card in Unity; nothing to do here.</summary>
        public void MarkDynamic() { }
        /// <summary>Bounds are not kept here, as nothing reads them.</summary>
        public void RecalculateBounds() { }
    }

    /// <summary>Draw calls: there is no screen, so nothing is drawn.</summary>
    public static class Graphics
    {
        public static void DrawMesh( Mesh mesh, Matrix4x4 matrix, Material material, int layer ) { }
        public static void DrawMesh( Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties ) { }
        public static void DrawMeshNow( Mesh mesh, Vector3 position, Quaternion rotation ) { }
        public static void DrawMeshNow( Mesh mesh, Matrix4x4 matrix ) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }
}
