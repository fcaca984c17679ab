/*
 * Keeps a single Lidgren NetServer for the hosting player. StartServer only marks a start as
 * pending. The next CheckServer call makes the attempt and retries on later calls until it
 * succeeds or gives up. Once running, CheckServer approves each connection request, records it
 * with a new connection index and routes data to Game.ServerReceivingData by that index. Outgoing
 * messages go through StartSendingData, which queues them per connection until it is connected;
 * each CheckServer call then sends one queued message per connection. CheckServer removes
 * disconnected connections after its read loop, and KillConnection reports each removal to Game.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Lidgren.Network;
using UnityEngine;


public sealed class NetworkServerWrapper
{
	/// <summary>
	/// One outgoing message held in a connection's send queue.
	/// </summary>
	private struct PlayerMessage
	{
		public NetworkMessageType Type;

		public string Message;

		public static PlayerMessage Create(NetworkMessageType Type, string Message)
		{
			PlayerMessage result = default(PlayerMessage);
			result.Type = Type;
			result.Message = Message;
			return result;
		}
	}

	/// <summary>
	/// Bookkeeping for one client. PlayerNumber stays -1 until an outgoing lobby-assignment or
	/// reconnect message sets it, and SendGlobalMessage skips connections still at -1.
	/// </summary>
	private class NetConnectionData
	{
		public NetConnection Connection;

		public int ConnectionIndex = -1;

		public Queue<PlayerMessage> CachedMessages = new Queue<PlayerMessage>();

		public int PlayerNumber = -1;

		public string PlayerName = "";
	}

	public static NetworkServerWrapper Instance = new NetworkServerWrapper();

	/// <summary>
	/// Incremented before use, so the first connection gets index 1. ShutDown does not reset it, so
	/// indices stay unique across server restarts in one process.
	/// </summary>
	public static int ConnectionIndex = 0;

	public NetConfiguration config;

	public NetServer server;

	public NetBuffer buffer;

	public EndPoint lastDiscoveryEndpoint;

	private bool isServerRunning = false;

	private List<NetConnectionData> connections = new List<NetConnectionData>();

	public byte[] discoveryBuffer = new byte[6000];

	/// <summary>
	/// -1 means no start is pending; 0 or more means a start is pending, and the value counts the
	/// failed attempts so far.
	/// </summary>
	private int TryingToStartAttemptNumber = -1;

	/// <summary>
	/// Reused list that collects disconnected connections so they can be removed after the loop
	/// over connections has finished.
	/// </summary>
	private List<NetConnectionData> ConnectionsToRemove = new List<NetConnectionData>();

	/// <summary>
	/// When set, global messages are written to GlobalMessageLog as "type|message" lines and are
	/// not sent.
	/// </summary>
	public bool LogGlobalMessagesInsteadOfSending = false;

	public System.Text.StringBuilder GlobalMessageLog = new System.Text.StringBuilder();

	public NetworkServerWrapper()
	{
		config = new NetConfiguration("tlf");
		config.MaxConnections = 128;
		config.SendBufferSize = 128000;
		config.MaximumTransmissionUnit = ((Game.Instance.GameSettings == null) ? 1400 : Game.Instance.GameSettings.MaximumTransmissionUnit);
		// Falls back to port 32327 and an MTU of 1400 when the game settings are not loaded yet.
		config.Port = ((Game.Instance.GameSettings == null) ? 32327 : Game.Instance.GameSettings.NetworkPort);
	}

	/// <summary>
	/// Searches linearly for the first entry with the given index. If that entry has no connection
	/// left, the search stops and the default is returned.
	/// </summary>
	public double GetRoundTripTimeByConnectionIndex(int ConnectionIndex, float DefaultRoundTripTimeIfNotFound)
	{
		if (connections != null)
		{
			for (int i = 0; i < connections.Count; i++)
			{
				NetConnectionData netConnectionData = connections[i];
				if (netConnectionData != null && netConnectionData.ConnectionIndex == ConnectionIndex)
				{
					if (netConnectionData.Connection != null)
					{
						return netConnectionData.Connection.AverageRoundtripTime;
					}
					break;
				}
			}
		}
		return DefaultRoundTripTimeIfNotFound;
	}

	/// <summary>
	/// Byte totals followed by Lidgren statistics for each connection; a connection whose
	/// statistics throw adds "ERROR" in its place.
	/// </summary>
	public string GetPerformanceString()
	{
		try
		{
			if (server == null)
			{
				return "";
			}
			string text = server.Statistics.BytesReceived + "Bytes Rec, " + server.Statistics.BytesSent + "Bytes Sent";
			foreach (NetConnectionData connection in connections)
			{
				text += ", ";
				try
				{
					string statisticsString = server.GetStatisticsString(connection.Connection);
					text += statisticsString;
				}
				catch
				{
					text += "ERROR";
				}
			}
			return text;
		}
		catch
		{
			return "ERROR";
		}
	}

	public bool IsServerRunning => isServerRunning;

	/// <summary>
	/// Disconnects each client, removing from the front until the list is empty; disconnect
	/// failures are ignored. Unlike KillConnection, it does not tell Game about the clients it
	/// drops. The server is shut down, disposed and set to null, so the next start builds a new
	/// NetServer.
	/// </summary>
	public void ShutDown(bool IsClosingApplication)
	{
		while (connections.Count > 0)
		{
			try
			{
				connections[0].Connection.Disconnect("", 0f);
			}
			catch
			{
			}
			if (connections.Count > 0)
			{
				connections.RemoveAt(0);
			}
		}
		connections.Clear();
		isServerRunning = false;
		if (server != null)
		{
			try
			{
				server.Shutdown("");
			}
			catch
			{
			}
			try
			{
				server.Dispose();
			}
			catch
			{
			}
			server = null;
		}
	}

	/// <summary>
	/// Only marks a start as pending; the attempt happens on the next CheckServer call. Calls made
	/// while a start is pending are ignored.
	/// </summary>
	public void StartServer()
	{
		if (TryingToStartAttemptNumber >= 0)
		{
			return;
		}
		TryingToStartAttemptNumber = 0;
	}

	/// <summary>
	/// ShutDown always clears the server first, so every attempt builds a new NetServer with
	/// connection approval turned on and a buffer from that server.
	/// </summary>
	private void StartServerInternal()
	{
		if (IsServerRunning)
		{
			return;
		}
		try
		{
			ShutDown(IsClosingApplication: false);
			if (server == null)
			{
				server = new NetServer(config);
				server.SetMessageTypeEnabled(NetMessageType.ConnectionApproval, true);
				if (Game.Instance.GameSettings.SimulateLatency)
				{
					server.SimulatedMinimumLatency = 0.1f;
					server.SimulatedLatencyVariance = 0.05f;
					server.SimulatedLoss = 0.1f;
					server.SimulatedDuplicates = 0.05f;
				}
				buffer = server.CreateBuffer();
			}
			config.Port = Game.Instance.GameSettings.NetworkPort;
			config.MaximumTransmissionUnit = Game.Instance.GameSettings.MaximumTransmissionUnit;
			server.Start();
			isServerRunning = true;
			TryingToStartAttemptNumber = -1;
			ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("ServerStarted"), Game.Instance.GameSettings.NetworkPort), ColorMath.White);
		}
		catch (Exception ex)
		{
			ShutDown(IsClosingApplication: false);
			// Counting attempts 0 to 3 as failures that raise the counter, the fifth failure finds
			// 4 > 3, so it stops retrying and reports the error. A port-in-use message shows a
			// popup; any other error goes to the error file.
			if (TryingToStartAttemptNumber > 3)
			{
				TryingToStartAttemptNumber = -1;
				if (ex is NetException)
				{
					NetException ex2 = (NetException)ex;
					if (ex2.Message.Contains("Only one usage of each socket address") || ex2.Message.Contains("already in use"))
					{
						ShutDown(IsClosingApplication: false);
						Popup.Instance.Show(Language.Current.GetValue("err_HostInitT"), string.Format(Language.Current.GetValue("err_HostInit1"), Game.Instance.GameSettings.NetworkPort), false, OptOutType.None, delegate
						{
						});
						return;
					}
				}
				Configuration.WriteToErrorFile("NetworkServerErrors.txt", "Sever Start Error", ex.ToString());
			}
			else
			{
				TryingToStartAttemptNumber++;
			}
		}
	}

	/// <summary>
	/// While a start is pending, a call only makes one start attempt and does not read messages.
	/// </summary>
	public void CheckServer()
	{
		if (TryingToStartAttemptNumber >= 0)
		{
			StartServerInternal();
			return;
		}
		if (server == null || !IsServerRunning)
		{
			return;
		}
		while (server.ReadMessage(this.buffer, out var type, out var sender))
		{
			switch (type)
			{
			case NetMessageType.DebugMessage:
				break;
			// Every connection request is approved. If Approve throws, the sender is disconnected
			// and the method returns, so the remaining messages wait for the next call and the
			// cleanup pass below is skipped.
			case NetMessageType.ConnectionApproval:
				try
				{
					sender.Approve();
				}
				catch
				{
					sender.Disconnect("", 0f);
					return;
				}
				OnClientConnect(sender);
				break;
			case NetMessageType.StatusChanged:
				break;
			case NetMessageType.Data:
			{
				NetworkMessageType type2 = (NetworkMessageType)this.buffer.ReadByte();
				string message = this.buffer.ReadString();
				OnDataReceived(type2, message, sender);
				break;
			}
			}
		}
		// Disconnected entries are gathered first and removed after the loop, because
		// KillConnection changes connections. Each live connection sends at most one queued
		// message per call, and the message is dequeued only when the send reports success.
		ConnectionsToRemove.Clear();
		foreach (NetConnectionData connection in connections)
		{
			if (connection.Connection.Status == NetConnectionStatus.Disconnected)
			{
				ConnectionsToRemove.Add(connection);
			}
			else if (connection.CachedMessages.Count > 0 && StartSendingData(connection, connection.CachedMessages.Peek(), AllowCaching: false))
			{
				connection.CachedMessages.Dequeue();
			}
		}
		foreach (NetConnectionData item in ConnectionsToRemove)
		{
			KillConnection(item);
		}
	}

	/// <summary>
	/// The entry is added before anything is sent to it. The first request is sent with caching
	/// allowed, so it waits in the queue until the connection is connected.
	/// </summary>
	private void OnClientConnect(NetConnection sender)
	{
		try
		{
			NetConnectionData netConnectionData = new NetConnectionData();
			connections.Add(netConnectionData);
			netConnectionData.Connection = sender;
			netConnectionData.ConnectionIndex = ++ConnectionIndex;
			StartSendingData(netConnectionData, PlayerMessage.Create(NetworkMessageType.C_ReceiveRequestForCustomerID, ""), AllowCaching: true);
		}
		catch (ObjectDisposedException)
		{
			if (IsServerRunning)
			{
				Configuration.WriteToErrorFile("NetworkServerErrors.txt", "OnClientConnect ObjectDisposedException", "OnClientConnection: Socket has been closed");
			}
		}
		catch (Exception ex)
		{
			if (IsServerRunning)
			{
				Configuration.WriteToErrorFile("NetworkServerErrors.txt", "OnClientConnect Error", ex.ToString());
			}
		}
	}

	/// <summary>
	/// Finds the sender's entry by reference; data from an unknown connection is dropped.
	/// </summary>
	private void OnDataReceived(NetworkMessageType Type, string Message, NetConnection Sender)
	{
		NetConnectionData netConnectionData = null;
		foreach (NetConnectionData connection in connections)
		{
			if (connection.Connection == Sender)
			{
				netConnectionData = connection;
				break;
			}
		}
		if (netConnectionData == null)
		{
			return;
		}
		try
		{
			DeliverMessageToServer(netConnectionData.ConnectionIndex, Type, Message);
		}
		catch (ObjectDisposedException)
		{
			KillConnection(netConnectionData);
		}
		catch (Exception ex)
		{
			if (ex is SocketException)
			{
				SocketException ex2 = (SocketException)ex;
				if (ex2.Message.Contains("was forcibly closed by the remote host"))
				{
					KillConnection(netConnectionData);
					return;
				}
			}
			else if (ex is NullReferenceException)
			{
				KillConnection(netConnectionData);
				return;
			}
			Configuration.WriteToErrorFile("NetworkServerErrors.txt", "OnDataReceived Error", ex.ToString());
		}
	}

	/// <summary>
	/// Clearing Connection makes later StartSendingData calls on this stale entry return true
	/// without sending. Game receives the stored player number, which can still be -1.
	/// </summary>
	private void KillConnection(NetConnectionData Connection)
	{
		if (Connection.Connection != null)
		{
			try
			{
				Connection.Connection.Disconnect("", 0f);
			}
			catch
			{
			}
			Connection.Connection = null;
		}
		connections.Remove(Connection);
		Game.Instance.ServerHasDisconnectedClient(Connection.PlayerNumber, Connection.ConnectionIndex);
	}

	/// <summary>
	/// Returns true when the message was sent, queued, or needs nothing (no connection, or type
	/// None). It returns false when the connection is not connected or the send failed. On the
	/// flush path caching is off, so an unconnected connection returns false and the message stays
	/// at the front of the queue.
	/// </summary>
	private bool StartSendingData(NetConnectionData Connection, PlayerMessage pMessage, bool AllowCaching)
	{
		try
		{
			if (Connection.Connection == null || pMessage.Type == NetworkMessageType.None)
			{
				return true;
			}
			if (Connection.Connection.Status != NetConnectionStatus.Connected)
			{
				if (AllowCaching)
				{
					Connection.CachedMessages.Enqueue(pMessage);
				}
				return false;
			}
			if (pMessage.Type == NetworkMessageType.C_LobbyPlayerNumberAssigned)
			{
				// The player number is the text before the first '|' of the payload as passed in;
				// a payload with no '|' is parsed whole. A value that is not a number throws here
				// and ends in the error-file branch, which returns false.
				string[] fields = pMessage.Message.Split('|');
				int playerNumber = Convert.ToInt32(fields[0]);
				Connection.PlayerNumber = playerNumber;
			}
			else if (pMessage.Type == NetworkMessageType.C_ReconnectPlayer)
			{
				string[] fields = pMessage.Message.Split('|');
				int playerNumber = Convert.ToInt32(fields[0]);
				bool numberAlreadyTaken = false;
				// Every entry is checked, including this one, so a connection that already holds
				// the number also gets the game-full reply.
				foreach (NetConnectionData connection in connections)
				{
					if (connection.PlayerNumber == playerNumber)
					{
						numberAlreadyTaken = true;
						break;
					}
				}
				if (numberAlreadyTaken)
				{
					pMessage = PlayerMessage.Create(NetworkMessageType.C_LobbyGameIsFull, Compressor.CompressStringGZip(Language.Current.GetValue("InProgress"), true));
				}
				else
				{
					Connection.PlayerNumber = playerNumber;
				}
			}
			// While older messages are still queued, new ones join the back of the queue, so
			// messages go out in the order they were created.
			if (AllowCaching && Connection.CachedMessages.Count > 0)
			{
				Connection.CachedMessages.Enqueue(pMessage);
			}
			else
			{
				NetBuffer netBuffer = server.CreateBuffer();
				netBuffer.Write((byte)pMessage.Type);
				netBuffer.Write(pMessage.Message);
				server.SendMessage(netBuffer, Connection.Connection, NetChannel.ReliableInOrder1);
			}
			return true;
		}
		catch (Exception ex)
		{
			if (ex is SocketException)
			{
				SocketException ex2 = (SocketException)ex;
				if (ex2.Message.Contains("was forcibly closed by the remote host"))
				{
					KillConnection(Connection);
					return false;
				}
			}
			else if (ex is NullReferenceException)
			{
				KillConnection(Connection);
				return false;
			}
			Configuration.WriteToErrorFile("NetworkServerErrors.txt", "StartSendingData Error", ex.ToString());
		}
		return false;
	}

	/// <summary>
	/// Hands data to the game's server logic. ObjectDisposedException from that call is swallowed
	/// here.
	/// </summary>
	public void DeliverMessageToServer(int ConnectionIndex, NetworkMessageType Type, string Message)
	{
		try
		{
			Game.Instance.ServerReceivingData(ConnectionIndex, Type, Message);
		}
		catch (ObjectDisposedException)
		{
		}
	}

	/// <summary>
	/// In log mode nothing is sent, and SendDirectlyToSelf is ignored. Otherwise the message is
	/// compressed once, and every connection with a player number gets the same compressed text.
	/// SendDirectlyToSelf passes the uncompressed message to the local client even when the server
	/// is not running.
	/// </summary>
	public void SendGlobalMessage(bool SendDirectlyToSelf, NetworkMessageType Type, string Message)
	{
		if (LogGlobalMessagesInsteadOfSending)
		{
			if (GlobalMessageLog.Length > 0)
			{
				GlobalMessageLog.Append('\n');
			}
			GlobalMessageLog.Append((int)Type).Append('|').Append(Message);
			return;
		}
		if (IsServerRunning)
		{
			// Copies the list, because StartSendingData can call KillConnection, which removes
			// entries from connections.
			List<NetConnectionData> list = new List<NetConnectionData>();
			foreach (NetConnectionData connection in connections)
			{
				list.Add(connection);
			}
			string text = Compressor.CompressStringGZip(Message, true);
			foreach (NetConnectionData item in list)
			{
				if (item.PlayerNumber >= 0)
				{
					StartSendingData(item, PlayerMessage.Create(Type, text), AllowCaching: true);
				}
			}
		}
		if (SendDirectlyToSelf)
		{
			Game.Instance.ClientReceivingData(Type, Message);
		}
	}

	/// <summary>
	/// Sends only to the first connection with a matching index. The loop stops right after the
	/// send, so a removal during the send does not break the loop.
	/// </summary>
	public void SendPerConnectionIndexMessage(bool SendDirectlyToSelf, NetworkMessageType Type, string Message, int ConnectionIndex)
	{
		if (!IsServerRunning)
		{
			return;
		}
		string text = Compressor.CompressStringGZip(Message, true);
		foreach (NetConnectionData connection in connections)
		{
			if (connection.ConnectionIndex == ConnectionIndex)
			{
				StartSendingData(connection, PlayerMessage.Create(Type, text), AllowCaching: true);
				break;
			}
		}
	}
}
