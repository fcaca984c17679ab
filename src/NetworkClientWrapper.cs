/*
 * Keeps a single Lidgren NetClient for the game client, which finds LAN servers, connects to one
 * server, reads incoming messages and sends typed string messages. CheckClient must be called
 * repeatedly. Each call reads every queued message, passes discovery replies to the LAN window and
 * passes data packets to OnDataReceived. OnDataReceived either hands each message to Game or,
 * while workingExpectedMessageLength is positive, joins the pieces until that many characters have
 * arrived. ConnectClient throws away the current NetClient and builds a new one, so the shared
 * buffer is rebuilt with it. In host mode, SendMessageToServer skips the network and calls Game
 * directly.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Lidgren.Network;


public sealed class NetworkClientWrapper
{
	/// <summary>
	/// Created when the type is first used, so the constructor reads Game.Instance.GameSettings at
	/// that moment; if the settings are not loaded yet, it falls back to defaults.
	/// </summary>
	public static NetworkClientWrapper Instance = new NetworkClientWrapper();

	public NetConfiguration config;

	public NetClient client;

	/// <summary>
	/// Reused by every ReadMessage call in CheckClient and read by the handlers. It is created from
	/// the current client and is replaced whenever ConnectClient replaces the client.
	/// </summary>
	public NetBuffer buffer;

	public DateTime discoveryStartTime;

	/// <summary>
	/// Type of the multi-part message being assembled. Each arriving piece overwrites it, so the
	/// last piece's type is the one delivered.
	/// </summary>
	public NetworkMessageType workingMessageType = NetworkMessageType.None;

	public string workingMessageData = "";

	/// <summary>
	/// Character count a multi-part message must reach before it is delivered; zero means each
	/// message is delivered on its own. This class only ever resets it to zero, so a positive value
	/// has to be set from outside before a transfer starts.
	/// </summary>
	public int workingExpectedMessageLength = 0;

	/// <summary>
	/// Heading for the progress text in the status window; while it is empty, no progress is shown
	/// or reported.
	/// </summary>
	public string workingExpectedMessageLabelText = "";

	private bool isClientRunning = false;

	private string lastServer = "";

	public int LastPort = -1;

	/// <summary>
	/// Elapsed discovery time, in milliseconds, at which the LAN window's message colour was last
	/// changed.
	/// </summary>
	private int lastColorTotalMilliseconds = 0;

	public bool IsDiscovering = false;

	/// <summary>
	/// Set on the first CheckClient call that finds the client disconnected and not discovering;
	/// the time of that call goes into the field below to start a 10-second grace period.
	/// </summary>
	public bool IsDisconnectedAndNotDiscovering = false;

	public DateTime disconnectedAndNotDiscoveringStartTime = DateTime.Now;

	public NetworkClientWrapper()
	{
		config = new NetConfiguration("tlf");
		config.SendBufferSize = 128000;
		// Falls back to an MTU of 1400 when the game settings are not loaded yet.
		config.MaximumTransmissionUnit = ((Game.Instance.GameSettings == null) ? 1400 : Game.Instance.GameSettings.MaximumTransmissionUnit);
		client = new NetClient(config);
		buffer = client.CreateBuffer();
	}

	/// <summary>
	/// Returns the client's byte totals plus Lidgren's statistics for the connection at
	/// LastServer:LastPort. IPAddress.Parse throws on a host name or an empty string, and the inner
	/// catch then appends "ERROR" while the totals are kept.
	/// </summary>
	public string GetPerformanceString()
	{
		try
		{
			if (client == null)
			{
				return "";
			}
			string text = client.Statistics.BytesReceived + "Bytes Rec, " + client.Statistics.BytesSent + "Bytes Sent, ";
			try
			{
				text += client.GetStatisticsString(client.GetConnection(new IPEndPoint(IPAddress.Parse(LastServer), LastPort)));
			}
			catch
			{
				text += "ERROR";
			}
			return text;
		}
		catch
		{
			return "ERROR";
		}
	}

	public bool IsClientRunning => isClientRunning;

	public string LastServer
	{
		get
		{
			return lastServer;
		}
		set
		{
			lastServer = value;
		}
	}

	/// <summary>
	/// Calls made while discovery is already running are ignored, so the server list is not cleared
	/// in the middle of a search.
	/// </summary>
	public void StartServerDiscovery()
	{
		if (IsDiscovering)
		{
			return;
		}
		IsDiscovering = true;
		FindLANGameWindow.Instance.ClearServers();
		discoveryStartTime = DateTime.Now;
		client.DiscoverLocalServers(Game.Instance.GameSettings.NetworkPort, 1f, 5f);
	}

	/// <summary>
	/// Called repeatedly while discovery runs. After 5 seconds it asks the LAN window to stop;
	/// before that, it changes the message colour once every 200 ms or more.
	/// </summary>
	public void DiscoveryStatusCheck()
	{
		if (!IsDiscovering)
		{
			return;
		}
		TimeSpan timeSpan = DateTime.Now - discoveryStartTime;
		if (timeSpan.TotalSeconds > 5.0)
		{
			FindLANGameWindow.Instance.StopDiscovery();
			return;
		}
		// If a new discovery starts while the stored time is left over from an earlier run, the
		// difference would be negative and no colour change would come until elapsed time passed
		// the old value plus 200. For example, with 4900 left over and 100 ms elapsed, this resets
		// it to 100.
		if (lastColorTotalMilliseconds > timeSpan.TotalMilliseconds)
		{
			lastColorTotalMilliseconds = (int)timeSpan.TotalMilliseconds;
		}
		// For example, with the last change at 200 ms and 450 ms elapsed, 250 > 200, so the colour
		// changes and 450 is stored.
		if (timeSpan.TotalMilliseconds - lastColorTotalMilliseconds > 200.0)
		{
			FindLANGameWindow.Instance.UpdateMessageColor();
			lastColorTotalMilliseconds = (int)timeSpan.TotalMilliseconds;
		}
	}

	private void OnDiscoveryDataReceived()
	{
		if (!IsDiscovering)
		{
			return;
		}
		try
		{
			// Only the address is passed on and the endpoint's port is dropped; a malformed reply
			// throws and is ignored by the empty catch.
			string address = buffer.ReadIPEndPoint().Address.ToString();
			FindLANGameWindow.Instance.ShowFoundServer(address, "");
		}
		catch
		{
		}
	}

	/// <summary>
	/// Disconnects and shuts down the NetClient without disposing it. It also clears the running
	/// and discovery flags and any partly assembled message.
	/// </summary>
	public void ShutDown(bool IsClosingApplication)
	{
		client.Disconnect("");
		client.Shutdown(IsClosingApplication ? "Application exiting" : "Exiting Game");
		isClientRunning = false;
		IsDiscovering = false;
		workingMessageType = NetworkMessageType.None;
		workingMessageData = "";
	}

	/// <summary>
	/// Does nothing unless the client is connected or discovering.
	/// </summary>
	public void CheckClient()
	{
		if (client == null || (!IsClientRunning && !IsDiscovering))
		{
			return;
		}
		// Keeps reading until the queue is empty, so one call handles every message that has
		// arrived.
		while (client.ReadMessage(buffer, out var type))
		{
			switch (type)
			{
			case NetMessageType.ServerDiscovered:
				OnDiscoveryDataReceived();
				break;
			case NetMessageType.ConnectionRejected:
				ZenmevelDebugging.ZenmevelDebugLog("Rejected: " + buffer.ReadString(), Verbosity.Displayed);
				break;
			case NetMessageType.DebugMessage:
			case NetMessageType.VerboseDebugMessage:
				break;
			case NetMessageType.StatusChanged:
				ZenmevelDebugging.TellTheDeveloper("New status: " + client.Status + " (" + buffer.ReadString() + ")");
				break;
			case NetMessageType.Data:
			{
				// A data packet is one type byte followed by a string; SendMessageToServer writes
				// the same layout.
				NetworkMessageType messageType = (NetworkMessageType)buffer.ReadByte();
				string message = buffer.ReadString();
				OnDataReceived(messageType, message);
				break;
			}
			}
		}
		// The first call that finds the client disconnected starts the timer. A later call more
		// than 10 seconds after that ends the connection through KillConnection. Any other status,
		// or an active discovery, clears the timer.
		if (client.Status == NetConnectionStatus.Disconnected && !IsDiscovering)
		{
			if (IsDisconnectedAndNotDiscovering)
			{
				if ((DateTime.Now - disconnectedAndNotDiscoveringStartTime).TotalSeconds > 10.0)
				{
					IsDisconnectedAndNotDiscovering = false;
					KillConnection("Disconnected And Not Discovering");
				}
			}
			else
			{
				IsDisconnectedAndNotDiscovering = true;
				disconnectedAndNotDiscoveringStartTime = DateTime.Now;
			}
		}
		else
		{
			IsDisconnectedAndNotDiscovering = false;
		}
		if (workingExpectedMessageLength > 0 && ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame && workingExpectedMessageLabelText != "")
		{
			// For example, 3,000 of 12,000 characters gives 0.25, which becomes 25.0 and is shown
			// as "25.0%  (3,000/12,000)". The "#00.0" format pads to two whole digits, so 5% shows
			// as "05.0".
			double percent = (double)workingMessageData.Length / (double)workingExpectedMessageLength;
			if (percent < 0.0)
			{
				percent = 0.0;
			}
			if (percent > 1.0)
			{
				percent = 1.0;
			}
			percent *= 100.0;
			ConnectionStatusWindow.Instance.SetStatus(workingExpectedMessageLabelText + "\n" + percent.ToString("#00.0") + "%  (" + workingMessageData.Length.ToString("#,##0") + "/" + workingExpectedMessageLength.ToString("#,##0") + ")");
			// Reports the same percentage to the server as "playerNumber,percent", once for each
			// CheckClient call while the status window is showing.
			SendMessageToServer(NetworkMessageType.S_LoadProgress, Game.Instance.LocalPlayerNumber + "," + percent.ToString("#00.0"));
		}
	}

	/// <summary>
	/// Does nothing while a connection is already running. It shuts down and disposes the old
	/// client, builds a new one from the same config and creates a buffer from it, because the old
	/// buffer came from the disposed client.
	/// </summary>
	public void ConnectClient(string Server, int Port)
	{
		if (IsClientRunning)
		{
			return;
		}
		try
		{
			IsDiscovering = false;
			// The flag only chooses the shutdown reason text.
			ShutDown(IsClosingApplication: true);
			client.Dispose();
			client = new NetClient(config);
			buffer = client.CreateBuffer();
			client.Start();
			if (Game.Instance.GameSettings.SimulateLatency)
			{
				client.SimulatedMinimumLatency = 0.1f;
				client.SimulatedLatencyVariance = 0.05f;
				client.SimulatedLoss = 0.1f;
				client.SimulatedDuplicates = 0.05f;
			}
			// The server and port are stored before the address is resolved so that TryReconnect
			// can use them again. If resolution fails, Connect is never called.
			LastServer = Server;
			LastPort = Port;
			isClientRunning = true;
			ServerAddressResolutionResult result = ResolveServerAddress(Server);
			if (result.SuccessfulResolution)
			{
				client.Connect(new IPEndPoint(result.IPAddress, Port));
			}
		}
		catch (Exception ex)
		{
			ShutDown(IsClosingApplication: false);
			if (ex is SocketException)
			{
				SocketException ex2 = (SocketException)ex;
				ZenmevelDebugging.TellTheDeveloper("ConnectClient: Socket Exception: \n Message:" + ex2.Message + "\n ErrorCode:" + ex2.ErrorCode + "\n SocketErrorCode:" + ex2.SocketErrorCode);
				if (ex2.Message.Contains("No connection could be made"))
				{
					ConnectionStatusWindow.Instance.Close(true);
					Game.Instance.ShowModelessPopup(Language.Current.GetValue("ConnectionFailedT"), Language.Current.GetValue("ConnectionFailed1"));
					return;
				}
			}
			else
			{
				ZenmevelDebugging.TellTheDeveloper("ConnectClient: Non-Socket Exception: \n Message:" + ex.Message + "\n StackTrace:\n" + ex.StackTrace);
			}
			Configuration.WriteToErrorFile("NetworkClientErrors.txt", "Client Connect Error", ex.ToString());
		}
	}

	/// <summary>
	/// Removes spaces, tabs and line breaks from the name. It accepts a literal IP address first;
	/// otherwise it does a DNS lookup and takes the first address returned. An empty lookup result
	/// throws on index 0 and is reported as malformed. A host-not-found socket error gets its own
	/// result type; every other failure counts as malformed.
	/// </summary>
	public ServerAddressResolutionResult ResolveServerAddress(string serverName)
	{
		serverName = serverName.Replace(" ", "").Replace("\n", "").Replace("\t", "").Replace("\r", "");
		if (IPAddress.TryParse(serverName, out var address))
		{
			return new ServerAddressResolutionResult(address, ServerAddressResolutionResultType.VALID_LITERAL_IP_ADDRESS);
		}
		try
		{
			IPAddress[] hostAddresses = Dns.GetHostAddresses(serverName);
			string text = hostAddresses[0].ToString();
			address = IPAddress.Parse(text);
			return new ServerAddressResolutionResult(address, ServerAddressResolutionResultType.FOUND_IP_ADDRESS_FROM_DNS_LOOKUP);
		}
		catch (SocketException ex)
		{
			if (ex.SocketErrorCode == SocketError.HostNotFound)
			{
				return new ServerAddressResolutionResult(null, ServerAddressResolutionResultType.HOST_NOT_FOUND);
			}
			return new ServerAddressResolutionResult(null, ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS);
		}
		catch (Exception)
		{
			return new ServerAddressResolutionResult(null, ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS);
		}
	}

	/// <summary>
	/// Returns the average round-trip time of the server connection, or the given default when
	/// there is no client or connection.
	/// </summary>
	public double GetRoundTripTimeToServer(float DefaultRoundTripTimeIfNotFound)
	{
		if (client != null && client.ServerConnection != null)
		{
			return client.ServerConnection.AverageRoundtripTime;
		}
		return DefaultRoundTripTimeIfNotFound;
	}

	/// <summary>
	/// While a multi-part transfer is expected, each piece is appended and delivery waits. For
	/// example, with 10,000 expected and pieces of 4,000, the third piece brings the total to
	/// 12,000, which is at least 10,000, so the whole string is delivered and the transfer state is
	/// cleared. If Game throws ObjectDisposedException, Game is told the client disconnected, but
	/// the client is not shut down here. A forcibly closed socket or a NullReferenceException ends
	/// the connection. Other errors are only written to the log.
	/// </summary>
	private void OnDataReceived(NetworkMessageType Type, string Message)
	{
		try
		{
			if (workingExpectedMessageLength > 0)
			{
				workingMessageType = Type;
				workingMessageData += Message;
				if (workingMessageData.Length >= workingExpectedMessageLength)
				{
					Game.Instance.ClientReceivingData(workingMessageType, workingMessageData);
					workingExpectedMessageLength = 0;
					workingMessageData = "";
					workingExpectedMessageLabelText = "";
					workingMessageType = NetworkMessageType.None;
				}
			}
			else
			{
				Game.Instance.ClientReceivingData(Type, Message);
			}
		}
		catch (ObjectDisposedException ex)
		{
			Game.Instance.ClientDisconnectedFromServer(ex.ToString());
		}
		catch (Exception ex2)
		{
			if (ex2 is SocketException)
			{
				SocketException ex3 = (SocketException)ex2;
				if (ex3.Message.Contains("was forcibly closed by the remote host"))
				{
					KillConnection(ex3.ToString());
					return;
				}
			}
			else if (ex2 is NullReferenceException)
			{
				KillConnection(ex2.ToString());
				return;
			}
			Configuration.WriteToErrorFile("NetworkClientErrors.txt", "OnDataReceived Error", ex2.ToString());
		}
	}

	/// <summary>
	/// Game is told about the disconnect before the client is shut down.
	/// </summary>
	private void KillConnection(string Message)
	{
		Game.Instance.ClientDisconnectedFromServer(Message);
		ShutDown(IsClosingApplication: false);
	}

	/// <summary>
	/// Only a non-host game that is running or paused, with a known server, tries again.
	/// ConnectClient returns at once while a client is running, so this only reconnects after a
	/// shutdown.
	/// </summary>
	public void TryReconnect(bool WasRightClick)
	{
		if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
		{
			return;
		}
		switch (Game.Instance.RunStatus)
		{
		case RunStatus.Running:
		case RunStatus.Paused:
			if (LastServer != "")
			{
				ConnectClient(LastServer, LastPort);
			}
			break;
		}
	}

	/// <summary>
	/// In host mode, the message goes straight to the local server logic with connection index -3.
	/// Otherwise it is sent only while connected; when the client is running but not connected, the
	/// message is dropped and only a line is written to the info file.
	/// </summary>
	public void SendMessageToServer(NetworkMessageType Type, string Message)
	{
		if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
		{
			Game.Instance.ServerReceivingData(-3, Type, Message);
		}
		else if (IsClientRunning)
		{
			if (client.Status != NetConnectionStatus.Connected)
			{
				Configuration.WriteToInfoFile("LogFileICanActuallyFind.txt", "failed to send", true, 2097152);
				return;
			}
			NetBuffer netBuffer = new NetBuffer();
			netBuffer.Write((byte)Type);
			netBuffer.Write(Message);
			// Every message goes on the same reliable, in-order channel, so the server receives
			// them in the order they were sent.
			client.SendMessage(netBuffer, NetChannel.ReliableInOrder1);
		}
	}

	public void SendMessageToServer(NetworkMessageType Type, ZenmevelSerializationBuffer Buffer)
	{
		// Converts the buffer to a string with ToString and sends it through the string overload.
		SendMessageToServer(Type, Buffer.ToString());
	}
}
