using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

/// <summary>
/// LAN multiplayer through the game's NetworkServerWrapper and NetworkClientWrapper on loopback. One
/// process is both host and client: each wrapper has its own Instance, and the frames the host runs
/// poll both (CheckClient, CheckServer).
/// </summary>
public class NetworkTests
{
    [Fact]
    public void ClientGetsTheHostsRequestForItsIDAndReportsTheHostGoingAway()
    {
        int port = StartServerOnFreePort();
        try
        {
            NetworkClientWrapper.Instance.ConnectClient( "127.0.0.1", port );
            // The host asks the new client who it is; answering makes this process a multiplayer client.
            Assert.True( GameSession.RunUntil( () => Game.Instance.ProcessMode == ProcessMode.MultiplayerClient, 5 ) );
            Assert.NotEqual( -1.0, NetworkServerWrapper.Instance.GetRoundTripTimeByConnectionIndex( NetworkServerWrapper.ConnectionIndex, -1 ) );

            NetworkServerWrapper.Instance.ShutDown( false );
            // A drop is given ten seconds to recover before the client gives up and says so.
            DateTime dropped = DateTime.Now;
            GameSession.RunUntil( () => false, 1 );
            Assert.Equal( ProcessMode.MultiplayerClient, Game.Instance.ProcessMode );
            Assert.True( GameSession.RunUntil( () => Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost, 15 ) );
            Assert.True( ( DateTime.Now - dropped ).TotalSeconds >= 10 );
            Assert.True( Game.Instance.DisconnectedFromServer );
            Assert.False( NetworkClientWrapper.Instance.IsClientRunning );
            Assert.True( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( Language.Current.GetValue( "ConnectionFailedT" ), Popup.Instance.ToolbarText );
            AssertNoNetworkErrorsLogged();
        }
        finally
        {
            EndNetworking();
        }
    }

    [Fact]
    public void HostDropsAClientThatLeaves()
    {
        int port = StartServerOnFreePort();
        try
        {
            NetworkClientWrapper.Instance.ConnectClient( "127.0.0.1", port );
            Assert.True( GameSession.RunUntil( () => Game.Instance.ProcessMode == ProcessMode.MultiplayerClient, 5 ) );
            int connectionIndex = NetworkServerWrapper.ConnectionIndex;

            NetworkClientWrapper.Instance.ShutDown( false );
            Assert.True( GameSession.RunUntil( () => NetworkServerWrapper.Instance.GetRoundTripTimeByConnectionIndex( connectionIndex, -1 ) == -1, 5 ) );
            Assert.True( NetworkServerWrapper.Instance.IsServerRunning );
            AssertNoNetworkErrorsLogged();
        }
        finally
        {
            EndNetworking();
        }
    }

    /// <summary>
    /// Messages from the host reach the client in the order sent: the request for its ID, then a
    /// refusal sent right behind it, both read in one poll. Taken the other way round, the client
    /// would end as a multiplayer client instead of refused. The refusal carries a long tail (the
    /// handler reads only the two versions), so it goes GZip-compressed and in several datagrams.
    /// </summary>
    [Fact]
    public void RefusalSentRightAfterTheRequestReachesTheClientAfterIt()
    {
        int port = StartServerOnFreePort();
        try
        {
            int before = NetworkServerWrapper.ConnectionIndex;
            NetworkClientWrapper.Instance.ConnectClient( "127.0.0.1", port );
            // Only the host polls until it has let the client in, so both messages are on their way
            // before the client reads any.
            DateTime until = DateTime.Now.AddSeconds( 5 );
            while ( NetworkServerWrapper.ConnectionIndex == before && DateTime.Now < until )
            {
                NetworkServerWrapper.Instance.CheckServer();
                Thread.Sleep( 5 );
            }
            Random random = new Random( 1 );
            string tail = new string( Enumerable.Range( 0, 4000 ).Select( i => "abcdefghijklmnopqrstuvwxyzü"[random.Next( 27 )] ).ToArray() );
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch,
                "0.100,0.200," + tail, NetworkServerWrapper.ConnectionIndex );

            Assert.True( GameSession.RunUntil( () => !NetworkClientWrapper.Instance.IsClientRunning, 5 ) );
            Assert.Equal( ProcessMode.SinglePlayerOrMultiplayerHost, Game.Instance.ProcessMode );
            Assert.True( Game.Instance.DisconnectedFromServer );
            AssertNoNetworkErrorsLogged();
        }
        finally
        {
            EndNetworking();
        }
    }

    /// <summary>
    /// A port another program holds is tried five times, one frame apart, and then reported to the player.
    /// </summary>
    [Fact]
    public void PortInUseIsRetriedThenReported()
    {
        GameSession.StartToMainMenu();
        using ( Socket holder = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp ) )
        {
            holder.Bind( new IPEndPoint( IPAddress.Any, 0 ) );
            Game.Instance.GameSettings.NetworkPort = ( (IPEndPoint)holder.LocalEndPoint ).Port;
            try
            {
                NetworkServerWrapper.Instance.StartServer();
                GameSession.RunFrames( 4 );
                Assert.False( Popup.Instance.ShouldBeDrawnNextGUIFrame );
                GameSession.RunFrames( 1 );
                Assert.True( Popup.Instance.ShouldBeDrawnNextGUIFrame );
                Assert.Equal( Language.Current.GetValue( "err_HostInitT" ), Popup.Instance.ToolbarText );
                Assert.False( NetworkServerWrapper.Instance.IsServerRunning );
                AssertNoNetworkErrorsLogged();
            }
            finally
            {
                EndNetworking();
            }
        }
    }

    /// <summary>
    /// A guest in a hosted game sends its heartbeat and a chat line; the host shows the line and logs
    /// neither as an unknown message. The host's world is this process's own, so the guest is only
    /// let in as far as the host's request for its ID (the host then refuses its profile name, the
    /// same as its own), and the host reads what the guest sent once the guest has sent it.
    /// </summary>
    [Fact]
    public void GuestsHeartbeatAndChatLineReachTheHost()
    {
        int port = StartHostedGame();
        try
        {
            int before = NetworkServerWrapper.ConnectionIndex;
            NetworkClientWrapper.Instance.ConnectClient( "127.0.0.1", port );
            Assert.True( GameSession.RunUntil( () => NetworkServerWrapper.ConnectionIndex != before, 5, NetworkServerWrapper.Instance.CheckServer ) );
            Assert.True( GameSession.RunUntil( () => Game.Instance.ProcessMode == ProcessMode.MultiplayerClient, 5, NetworkClientWrapper.Instance.CheckClient ) );
            Game.Instance.SecondsSinceThisHasSentHeartbeatMessage = 3f;
            GameSession.RunFrames( 1 );
            Assert.Equal( 0f, Game.Instance.SecondsSinceThisHasSentHeartbeatMessage );
            Game.Instance.ComposeAndSendIngameChat( "Hello from the guest" );

            Game.Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );
            Assert.True( GameSession.RunUntil( () => ZenmevelGUIManager.Instance.LocalMessages.Exists( l => l.DrawnText.EndsWith( "Hello from the guest" ) ), 5, NetworkServerWrapper.Instance.CheckServer ) );
            AssertNoNetworkErrorsLogged();
        }
        finally
        {
            NewGame.QuitToMainMenu();
            EndNetworking();
        }
    }

    /// <summary>
    /// The host's kick_player chat command drops a connected guest of a hosted game and says so.
    /// </summary>
    [Fact]
    public void HostsKickCommandDropsAConnectedGuest()
    {
        StartHostedGame();
        try
        {
            PlayerAccount guest = PlayerAccount.CreateBrandNew( "Guest" );
            guest.SetIsConnected( true );
            Game.Instance.ComposeAndSendIngameChat( "cmd:kick_player " + guest.PlayerPrimaryKeyID );
            Assert.False( guest.DoNotReferenceOnClient_IsConnected );
            Assert.Contains( ZenmevelGUIManager.Instance.LocalMessages, l => l.DrawnText.EndsWith( Language.Current.GetValue( "CmdResponse_kick_player_Success" ) ) );
        }
        finally
        {
            NewGame.QuitToMainMenu();
            EndNetworking();
        }
    }

    [Fact]
    public void TheMainMenusMultiplayerButtonOpensTheMultiplayerWindow()
    {
        GameSession.StartToMainMenu();
        MainMenuTests.ClickMainMenuZone( 68, -198 );
        Assert.True( GameSession.IsDrawn( MultiplayerWindow.Instance ) );
        GameSession.ClickButton( MultiplayerWindow.Instance, "Cancel" );
    }

    /// <summary>
    /// The escape menu of a hosted game (made multiplayer behind the trial check that the new game
    /// window keeps): trial mode refuses its Players button and its switch when it would start
    /// listening, but lets the switch stop it.
    /// </summary>
    [Fact]
    public void EscapeMenuOfAHostedGameRefusesPlayersAndListeningInTrialMode()
    {
        StartHostedGame();
        try
        {
            EscapeMenu.Instance.Show();
            GameSession.RunFrames( 2 );
            GameSession.ClickButton( EscapeMenu.Instance, "ManagePlayers" );
            Assert.Equal( Language.Current.GetValue( "NoMultiplayerInTrialMode_Header" ), Popup.Instance.ToolbarText );
            Assert.False( GameSession.IsDrawn( ManagePlayersMenu.Instance ) );
            Popup.Instance.HandleOKClick( false );
            GameSession.RunFrames( 1 );
            ZenmevelButton toggle = GameSession.Field<ZenmevelButton>( EscapeMenu.Instance, "btnToggleMultiplayer" );
            GameSession.Click( toggle );
            GameSession.RunFrames( 1 );
            Assert.False( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.False( World.Instance.IsMultiplayer );
            Assert.False( NetworkServerWrapper.Instance.IsServerRunning );
            GameSession.Click( toggle );
            GameSession.RunFrames( 1 );
            Assert.Equal( Language.Current.GetValue( "NoMultiplayerInTrialMode_Header" ), Popup.Instance.ToolbarText );
            Assert.False( World.Instance.IsMultiplayer );
            Popup.Instance.HandleOKClick( false );
        }
        finally
        {
            NewGame.QuitToMainMenu();
        }
    }

    private static int StartServerOnFreePort()
    {
        GameSession.StartToMainMenu();
        return ListenOnFreePort( NetworkServerWrapper.Instance.StartServer );
    }

    /// <summary>
    /// An observer game that its host has made multiplayer, as the escape menu's switch does behind
    /// the trial check that refuses it, listening on a free port.
    /// </summary>
    private static int StartHostedGame()
    {
        NewGame.StartObserverGame();
        World.Instance.IsMultiplayer = true;
        return ListenOnFreePort( World.Instance.CheckForStartOrStopServerListening );
    }

    /// <summary>Sets a free port in the settings, has Listen start the server and waits until it runs.</summary>
    private static int ListenOnFreePort( Action Listen )
    {
        int port;
        using ( Socket probe = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp ) )
        {
            probe.Bind( new IPEndPoint( IPAddress.Any, 0 ) );
            port = ( (IPEndPoint)probe.LocalEndPoint ).Port;
        }
        Game.Instance.GameSettings.NetworkPort = port;
        Listen();
        Assert.True( GameSession.RunUntil( () => NetworkServerWrapper.Instance.IsServerRunning, 2 ) );
        return port;
    }

    private static void AssertNoNetworkErrorsLogged()
    {
        foreach ( string name in new[] { "NetworkServerErrors.txt", "NetworkClientErrors.txt", "ServerReceivingData.txt", "ClientReceivingData.txt" } )
            Assert.False( File.Exists( Path.Combine( Configuration.CurrentDirectory, name ) ), name );
    }

    /// <summary>Back to the main menu as host, both wrappers stopped, no popup.</summary>
    private static void EndNetworking()
    {
        NetworkClientWrapper.Instance.ShutDown( false );
        NetworkServerWrapper.Instance.ShutDown( false );
        Game.Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );
        Game.Instance.DisconnectedFromServer = false;
        Popup.Instance.Close( false );
        ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        GameSession.RunFrames( 1 );
    }
}
