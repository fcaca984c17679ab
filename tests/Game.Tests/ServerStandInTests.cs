using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

/// <summary>
/// The game's internet game list and update check against the server stand-in
/// (stubs/ServerStandIn), started here on a free loopback port with the README's example
/// advertisements and updates; the host's settings point the game at it for each test.
/// </summary>
public class ServerStandInTests : IDisposable
{
    private readonly HttpListener server;
    private readonly string examples = Path.Combine( GameSession.RepoRoot(), "stubs", "ServerStandIn" );
    private readonly string updateCheckURLBase = Program.UpdateCheckURLBase;
    private readonly string webServiceTarget = Program.WebServiceTarget;

    public ServerStandInTests()
    {
        int port = FreePort();
        server = ServerStandIn.Start( port, Path.Combine( examples, "HostAdvertisements.txt" ), Path.Combine( examples, "Updates" ) );
        Program.UpdateCheckURLBase = "http://127.0.0.1:" + port + "/";
        Program.WebServiceTarget = "http://127.0.0.1:" + port + "/MainTarget.aspx";
    }

    public void Dispose()
    {
        server.Close();
        Program.UpdateCheckURLBase = updateCheckURLBase;
        Program.WebServiceTarget = webServiceTarget;
        ZenmevelAsyncFile.OfficialUpdates.Clear();
        ZenmevelAsyncFile.BetaUpdates.Clear();
    }

    [Fact]
    public void FindInternetGamesListsTheAdvertisedGamesAndTheNameFilterNarrowsThem()
    {
        GameSession.StartToMainMenu();
        // The multiplayer window's button for it refuses in trial mode: the test begins behind that
        // check and shows the window as the button does.
        FindInternetGames.Instance.ShouldBeDrawnNextGUIFrame = true;
        Assert.True( GameSession.RunUntil( () => ListedGames().Count > 0, 5 ) );
        Assert.Equal( new[] { "Loopback frontier", "Full house", "Older version outpost" }, ListedGames() );

        GameSession.Field<ZenmevelTextbox>( FindInternetGames.Instance, "serverNameFilterTextbox" ).SetText( "HOUSE" );
        GameSession.ClickButton( FindInternetGames.Instance, "TryAgain" );
        Assert.True( GameSession.RunUntil( () => !GameSession.Field<bool>( FindInternetGames.Instance, "GetInternetServersWaitingOnResult" ), 5 ) );
        Assert.Equal( new[] { "Full house" }, ListedGames() );
    }

    /// <summary>
    /// The directory sends an address as a signed 32-bit number whose lowest byte is the first one,
    /// so a host at 127.0.0.200 comes as a negative number. Once the reply is in, the window says the
    /// search is done.
    /// </summary>
    [Fact]
    public void FindInternetGamesListsAHostWhoseLastAddressByteIsHighAndSaysTheSearchIsDone()
    {
        string ads = Path.GetTempFileName();
        File.WriteAllText( ads, "-939523969|144|1|4|12|30|High byte host|8888|0|0|0\n" );
        int port = FreePort();
        using ( HttpListener other = ServerStandIn.Start( port, ads, Path.Combine( examples, "Updates" ) ) )
        {
            Program.WebServiceTarget = "http://127.0.0.1:" + port + "/MainTarget.aspx";
            GameSession.StartToMainMenu();
            FindInternetGames.Instance.ShouldBeDrawnNextGUIFrame = true;
            GameSession.RunFrames( 1 );
            Assert.True( GameSession.RunUntil( () => !GameSession.Field<bool>( FindInternetGames.Instance, "GetInternetServersWaitingOnResult" ), 5 ) );
            // The name filter is kept from an earlier search.
            GameSession.Field<ZenmevelTextbox>( FindInternetGames.Instance, "serverNameFilterTextbox" ).SetText( "" );
            GameSession.ClickButton( FindInternetGames.Instance, "TryAgain" );
            Assert.True( GameSession.RunUntil( () => !GameSession.Field<bool>( FindInternetGames.Instance, "GetInternetServersWaitingOnResult" ), 5 ) );
            List<ServerEntryForFindInternetGames> listed = GameSession.Field<List<ServerEntryForFindInternetGames>>( FindInternetGames.Instance, "ServerEntryList" );
            Assert.Equal( new[] { "127.0.0.200" }, listed.ConvertAll( e => e.ServerName ) );
            Assert.Equal( Language.Current.GetValue( "SearchComplete" ), GameSession.Field<ZenmevelLabel>( FindInternetGames.Instance, "lblMessage" ).GetText() );
        }
        File.Delete( ads );
    }

    [Fact]
    public void UpdateCheckListsAnOfficialAndABetaUpdateAndDownloadWritesTheOfficialOne()
    {
        GameSession.StartToMainMenu();
        // The game checks once a run; this run checks again, now that the stand-in answers.
        typeof( ZenmevelAsyncFile ).GetField( "hasUpdateCheckCompleted", BindingFlags.Static | BindingFlags.NonPublic ).SetValue( null, false );
        Assert.True( GameSession.RunUntil( () => ZenmevelAsyncFile.BetaUpdates.Count > 0, 5 ) );
        Assert.Equal( new[] { 3006 }, ZenmevelAsyncFile.OfficialUpdates.ConvertAll( v => v.VersionNumber ) );
        Assert.Equal( new[] { 3007 }, ZenmevelAsyncFile.BetaUpdates.ConvertAll( v => v.VersionNumber ) );

        // The updater the game starts after the download closes the game, so it counts as run already.
        typeof( ZenmevelAsyncFile ).GetField( "hasExternalBeenRun", BindingFlags.Static | BindingFlags.NonPublic ).SetValue( null, true );
        // What the main menu's update button does.
        UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        GameSession.RunFrames( 2 );
        GameSession.ClickButton( UpdaterLaunchWindow.Instance, "UpdateLaunchDownload" );
        Assert.True( GameSession.RunUntil( () => File.Exists( ZenmevelAsyncFile.UpdateCacheFolder + "updatelist.txt" ), 5 ) );
        Assert.Equal( "3006", File.ReadAllText( ZenmevelAsyncFile.UpdateCacheFolder + "updatelist.txt" ) );
        Assert.Equal( File.ReadAllBytes( Path.Combine( examples, "Updates", "3006.txt" ) ), File.ReadAllBytes( ZenmevelAsyncFile.UpdateCacheFolder + "3006.zip" ) );

        GameSession.ClickButton( UpdaterLaunchWindow.Instance, "Cancel" );
        Assert.False( GameSession.IsDrawn( UpdaterLaunchWindow.Instance ) );
        Assert.True( GameSession.IsDrawn( MainMenu.Instance ) );
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
        probe.Start();
        int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
        probe.Stop();
        return port;
    }

    private static List<string> ListedGames()
    {
        return GameSession.Field<List<ServerEntryForFindInternetGames>>( FindInternetGames.Instance, "ServerEntryList" ).ConvertAll( e => e.ServerMessage );
    }
}
