// Stand-in for the game's own servers, which are not rebuilt: its web services and its update
// server, on one local HTTP port. A POST with the service BionicGetRecentHostAdvertisements
// answers a page of the host advertisements read from a file at the start (one a line, the
// fields as the game's FindInternetGames parses them: address, version ordinal, connected
// players, maximum players, accounts, turn, message, port, and the rest, passed on as given),
// filtered and sorted as the request asks. A GET of any .xml file answers the update list,
// one <update> for each file in the updates folder named after a version (NNNN, or BNNNN for a
// beta), and a GET of updates/<file> answers that file.
// Usage: dotnet run --project stubs/ServerStandIn -- port advertisementsFile updatesFolder
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

public static class ServerStandIn
{
    private const int HostsPerPage = 100;
    /// <summary>The advertisement field each sort option of the window orders by.</summary>
    private static readonly Dictionary<string, int> SortFields = new Dictionary<string, int> {
        { "ServerName", 6 }, { "NumberOfConnectedPlayers", 2 }, { "NumberOfPlayerAccounts", 4 }, { "TurnNumber", 5 }, { "GameVersion", 1 } };

    public static int Main( string[] args )
    {
        Start( int.Parse( args[0] ), args[1], args[2] );
        Console.WriteLine( "Server stand-in listening on http://127.0.0.1:" + args[0] + "/ (Ctrl+C stops it)" );
        Thread.Sleep( Timeout.Infinite );
        return 0;
    }

    /// <summary>Listens on the loopback port and answers each request on a background thread, until the listener is stopped.</summary>
    public static HttpListener Start( int Port, string AdvertisementsFile, string UpdatesFolder )
    {
        List<string[]> ads = File.ReadAllLines( AdvertisementsFile ).Select( line => line.Split( '|' ) ).Where( fields => fields.Length > 10 ).ToList();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add( "http://127.0.0.1:" + Port + "/" );
        listener.Start();
        new Thread( () => {
            while ( listener.IsListening )
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch ( Exception ) { return; }
                Answer( context, ads, UpdatesFolder );
            }
        } ) { IsBackground = true }.Start();
        return listener;
    }

    private static void Answer( HttpListenerContext Context, List<string[]> Ads, string UpdatesFolder )
    {
        HttpListenerRequest request = Context.Request;
        string path = Uri.UnescapeDataString( request.Url.AbsolutePath );
        byte[] body = null;
        try
        {
            if ( request.HttpMethod == "POST" )
            {
                NameValueCollection form = HttpUtility.ParseQueryString( new StreamReader( request.InputStream ).ReadToEnd() );
                if ( form["ServiceName"] == "BionicGetRecentHostAdvertisements" )
                    body = Encoding.UTF8.GetBytes( HostAdvertisements( Ads, form ) );
            }
            else if ( path.EndsWith( ".xml" ) )
                body = Encoding.UTF8.GetBytes( UpdateList( UpdatesFolder, "http://" + request.Url.Authority + "/updates/" ) );
            else if ( path.StartsWith( "/updates/" ) && File.Exists( Path.Combine( UpdatesFolder, Path.GetFileName( path ) ) ) )
                body = File.ReadAllBytes( Path.Combine( UpdatesFolder, Path.GetFileName( path ) ) );
            if ( body == null )
                Context.Response.StatusCode = 404;
        }
        catch ( Exception e )
        {
            Context.Response.StatusCode = 500;
            body = Encoding.UTF8.GetBytes( e.Message );
        }
        Console.WriteLine( request.HttpMethod + " " + path + ": " + Context.Response.StatusCode );
        if ( body != null )
        {
            // The game's update download sizes its buffer from the length.
            Context.Response.ContentLength64 = body.Length;
            Context.Response.OutputStream.Write( body, 0, body.Length );
        }
        Context.Response.Close();
    }

    /// <summary>The requested page of the advertisements that pass the request's filters, in the order it asks for, one a line.</summary>
    private static string HostAdvertisements( List<string[]> Ads, NameValueCollection Form )
    {
        int version = (int)Enum.Parse<GameVersion>( Form["GameVersion"] );
        string nameMustContain = Form["ExcludeServerNamesNotContaining"] ?? "";
        IEnumerable<string[]> found = Ads.Where( ad =>
            !( Form["ExcludeRecordsWithNoRoom"] == "1" && int.Parse( ad[2] ) >= int.Parse( ad[3] ) ) &&
            !( Form["ExcludeRecordsWithDifferentVersion"] == "1" && int.Parse( ad[1] ) != version ) &&
            ad[6].Contains( nameMustContain, StringComparison.OrdinalIgnoreCase ) );
        int field;
        if ( SortFields.TryGetValue( Form["SortOption"] ?? "", out field ) )
        {
            Func<string[], IComparable> key = ad => field == 6 ? (IComparable)ad[field].ToLowerInvariant() : long.Parse( ad[field] );
            found = Form["SortUsingDescending"] == "1" ? found.OrderByDescending( key ) : found.OrderBy( key );
        }
        return string.Join( "\n", found.Skip( int.Parse( Form["StartingPage"] ) * HostsPerPage ).Take( HostsPerPage ).Select( ad => string.Join( "|", ad ) ) );
    }

    /// <summary>An <update> of version|URL for each file in the folder named NNNN or BNNNN (any extension).</summary>
    private static string UpdateList( string UpdatesFolder, string FilesURL )
    {
        return new XElement( "updates", Directory.GetFiles( UpdatesFolder ).OrderBy( f => f )
            .Where( f => Regex.IsMatch( Path.GetFileNameWithoutExtension( f ), "^B?[0-9]+$" ) )
            .Select( f => new XElement( "update", Path.GetFileNameWithoutExtension( f ) + "|" + FilesURL + Uri.EscapeDataString( Path.GetFileName( f ) ) ) ) ).ToString();
    }
}
