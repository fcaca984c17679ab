// Stand-in for the Unity engine's WWW, WWWForm and Resources (UnityEngine namespace): not the
// engine. WWW reads local files (plain paths and file:// URLs) at once; any other URL is fetched
// (or its form posted) over HTTP in the background, done when the answer or an error is in.
// Resources reads sound files under Application.dataPath + "/Resources/".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private byte[] data;
        private readonly Task request;

        public WWW( string url ) : this( url, null ) { }

        /// <summary>A GET of the URL, or a POST of the form when one is given; a local file is read at once.</summary>
        public WWW( string url, WWWForm form )
        {
            this.url = url;
            string path = LocalPathOf( url );
            if ( path == null )
                request = Fetch( form );
            else if ( !File.Exists( path ) )
                error = "Couldn't open file " + path;
            else
            {
                try { data = File.ReadAllBytes( path ); }
                catch ( Exception e ) { error = e.Message; }
            }
        }

        private async Task Fetch( WWWForm form )
        {
            try
            {
                ByteArrayContent body = null;
                if ( form != null )
                {
                    body = new ByteArrayContent( form.data );
                    body.Headers.ContentType = new MediaTypeHeaderValue( "application/x-www-form-urlencoded" );
                }
                using ( HttpResponseMessage response = form == null ? await client.GetAsync( url ) : await client.PostAsync( url, body ) )
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if ( !response.IsSuccessStatusCode )
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch ( Exception e ) { error = e.Message; }
        }

        /// <summary>True once the HTTP answer or its error is in; a local file was read (or failed) in the constructor.</summary>
        public bool isDone { get { return request == null || request.IsCompleted; } }

        /// <summary>Null on success.</summary>
        public string error { get; private set; }

        public byte[] bytes { get { return data ?? new byte[0]; } }

        public string text { get { return data == null ? "" : Encoding.UTF8.GetString( data ); } }

        public AudioClip GetAudioClip( bool threeD )
        {
            return AudioClip.FromBytes( Path.GetFileNameWithoutExtension( url ), bytes );
        }

        public void Dispose() { }

        /// <summary>The file path of a plain path or file:// URL; null for any other scheme.</summary>
        private static string LocalPathOf( string url )
        {
            if ( url.StartsWith( "file://", StringComparison.OrdinalIgnoreCase ) )
            {
                string path = url.Substring( 7 );
                // file:///C:/x -> C:/x
                if ( path.Length > 2 && path[0] == '/' && path[2] == ':' )
                    path = path.Substring( 1 );
                return path;
            }
            if ( url.Contains( "://" ) )
                return null;
            return url;
        }
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        /// <summary>Adds a field; a repeated name is added again, not replaced.</summary>
        public void AddField( string fieldName, string value ) { fields.Add( new KeyValuePair<string, string>( fieldName, value ) ); }

        /// <summary>The fields, URL-encoded as a form body.</summary>
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach ( KeyValuePair<string, string> f in fields )
                {
                    if ( sb.Length > 0 )
                        sb.Append( '&' );
                    sb.Append( Uri.EscapeDataString( f.Key ) ).Append( '=' ).Append( Uri.EscapeDataString( f.Value ?? "" ) );
                }
                return Encoding.UTF8.GetBytes( sb.ToString() );
            }
        }
    }

    public static class Resources
    {
        private static readonly string[] soundExtensions = { ".ogg", ".wav" };

        private static string Folder { get { return Path.Combine( Application.dataPath ?? "", "Resources" ); } }

        /// <summary>The sound file at Path (without extension) under the resources folder, or null.</summary>
        public static Object Load( string path )
        {
            foreach ( string ext in soundExtensions )
            {
                string file = Path.Combine( Folder, path + ext );
                if ( File.Exists( file ) )
                    return AudioClip.FromBytes( Path.GetFileNameWithoutExtension( file ), File.ReadAllBytes( file ) );
            }
            return null;
        }

        /// <summary>Every sound file directly in Path, when systemTypeInstance is AudioClip; none otherwise.</summary>
        public static Object[] LoadAll( string path, Type systemTypeInstance )
        {
            List<Object> found = new List<Object>();
            string dir = Path.Combine( Folder, path );
            if ( systemTypeInstance == typeof( AudioClip ) && Directory.Exists( dir ) )
                foreach ( string file in Directory.GetFiles( dir ) )
                    if ( Array.IndexOf( soundExtensions, Path.GetExtension( file ).ToLowerInvariant() ) >= 0 )
                        found.Add( AudioClip.FromBytes( Path.GetFileNameWithoutExtension( file ), File.ReadAllBytes( file ) ) );
            return found.ToArray();
        }

        /// <summary>Nothing is cached here, so there is nothing to unload.</summary>
        public static void UnloadUnusedAssets() { }
    }
}
