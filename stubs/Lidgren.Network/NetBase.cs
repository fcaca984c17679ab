// Replacement of the Lidgren.Network (gen2) NetBase, the common part of NetServer and NetClient,
// handing on to LiteNetLib (reliable ordered UDP). LiteNetLib sends, resends and acknowledges on its
// own threads; what arrives waits until the owner calls ReadMessage, which polls LiteNetLib on the
// caller's thread and hands out one message at a time, in arrival order.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;

namespace Lidgren.Network
{
	public abstract class NetBase : IDisposable
	{
		private struct IncomingMessage
		{
			public NetMessageType Type;

			public byte[] Data;

			public NetConnection Sender;
		}

		/// <summary>
		/// First byte of the unconnected messages of DiscoverLocalServers and of a server's answer.
		/// </summary>
		internal const byte DiscoveryRequest = 1;

		internal const byte DiscoveryResponse = 2;

		internal readonly NetConfiguration m_config;

		internal readonly LiteNetManager m_manager;

		/// <summary>
		/// Connections that are not (yet) Disconnected.
		/// </summary>
		internal readonly List<NetConnection> m_connections = new List<NetConnection>();

		private readonly Queue<IncomingMessage> m_incoming = new Queue<IncomingMessage>();

		private NetMessageType m_enabledMessageTypes = NetMessageType.StatusChanged | NetMessageType.Data | NetMessageType.ConnectionRejected | NetMessageType.ServerDiscovered;

		private readonly NetStatistics m_statistics;

		private float m_simulatedMinimumLatency;

		private float m_simulatedLatencyVariance;

		private float m_simulatedLoss;

		private float m_simulatedDuplicates;

		internal NetBase( NetConfiguration config )
		{
			m_config = config;
			EventBasedLiteNetListener listener = new EventBasedLiteNetListener();
			listener.ConnectionRequestEvent += OnConnectionRequest;
			listener.PeerConnectedEvent += OnPeerConnected;
			listener.PeerDisconnectedEvent += OnPeerDisconnected;
			listener.NetworkReceiveEvent += OnNetworkReceive;
			listener.NetworkReceiveUnconnectedEvent += OnNetworkReceiveUnconnected;
			m_manager = new LiteNetManager( listener, null );
			m_manager.EnableStatistics = true;
			m_manager.UnconnectedMessagesEnabled = true;
			m_manager.IPv6Enabled = false;
			m_statistics = new NetStatistics( m_manager );
		}

		public NetStatistics Statistics
		{
			get { return m_statistics; }
		}

		/// <summary>
		/// Seconds every outgoing datagram is held back (testing aid).
		/// </summary>
		public float SimulatedMinimumLatency
		{
			get { return m_simulatedMinimumLatency; }
			set { m_simulatedMinimumLatency = value; ApplySimulation(); }
		}

		/// <summary>
		/// Up to this many seconds more are added at random to SimulatedMinimumLatency.
		/// </summary>
		public float SimulatedLatencyVariance
		{
			get { return m_simulatedLatencyVariance; }
			set { m_simulatedLatencyVariance = value; ApplySimulation(); }
		}

		/// <summary>
		/// Share (0 to 1) of outgoing datagrams dropped; the reliable channel resends them.
		/// </summary>
		public float SimulatedLoss
		{
			get { return m_simulatedLoss; }
			set { m_simulatedLoss = value; ApplySimulation(); }
		}

		/// <summary>
		/// Share (0 to 1) of datagrams to send twice. LiteNetLib has no such simulation, and the reliable
		/// channel drops a duplicate on arrival anyway, so the value is only kept.
		/// </summary>
		public float SimulatedDuplicates
		{
			get { return m_simulatedDuplicates; }
			set { m_simulatedDuplicates = value; }
		}

		private void ApplySimulation()
		{
			m_manager.SimulateLatency = m_simulatedMinimumLatency > 0f || m_simulatedLatencyVariance > 0f;
			m_manager.SimulationMinLatency = (int)( m_simulatedMinimumLatency * 1000f );
			m_manager.SimulationMaxLatency = (int)( ( m_simulatedMinimumLatency + m_simulatedLatencyVariance ) * 1000f );
			m_manager.SimulatePacketLoss = m_simulatedLoss > 0f;
			m_manager.SimulationPacketLossChance = (int)( m_simulatedLoss * 100f );
		}

		public void SetMessageTypeEnabled( NetMessageType type, bool enabled )
		{
			if ( enabled )
				m_enabledMessageTypes |= type;
			else
				m_enabledMessageTypes &= ~type;
		}

		internal bool IsMessageTypeEnabled( NetMessageType type )
		{
			return ( m_enabledMessageTypes & type ) == type;
		}

		public NetBuffer CreateBuffer()
		{
			return new NetBuffer();
		}

		/// <summary>
		/// Binds config.Port (on every local IPv4 address) with config.MaximumTransmissionUnit; does
		/// nothing when already started. A port that cannot be bound throws a NetException carrying the
		/// socket's own message.
		/// </summary>
		public void Start()
		{
			if ( m_manager.IsRunning )
				return;
			m_manager.MtuOverride = m_config.MaximumTransmissionUnit;
			if ( m_manager.Start( m_config.Port ) )
				return;
			// LiteNetLib only answers false; binding the port once more recovers the socket's reason.
			try
			{
				using ( Socket probe = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp ) )
					probe.Bind( new IPEndPoint( IPAddress.Any, m_config.Port ) );
			}
			catch ( SocketException ex )
			{
				throw new NetException( ex.Message, ex );
			}
			throw new NetException( "Could not bind port " + m_config.Port );
		}

		/// <summary>
		/// Disconnects every connection with the given reason and closes the socket.
		/// </summary>
		public void Shutdown( string reason )
		{
			foreach ( NetConnection connection in m_connections.ToArray() )
				connection.Disconnect( reason, 0f );
			m_manager.Stop( true );
		}

		public void Dispose()
		{
			Shutdown( "Disposed" );
		}

		public string GetStatisticsString( NetConnection connection )
		{
			if ( connection.m_peer == null )
				return connection.m_remoteEndPoint + ": " + connection.Status;
			LiteNetLib.NetStatistics statistics = connection.m_peer.Statistics;
			return connection.m_remoteEndPoint + ": " + connection.Status +
				", sent " + statistics.BytesSent + " bytes in " + statistics.PacketsSent + " packets" +
				", received " + statistics.BytesReceived + " bytes in " + statistics.PacketsReceived + " packets" +
				", lost " + statistics.PacketLoss + " packets (" + statistics.PacketLossPercent + "%)" +
				", round trip " + connection.m_peer.RoundTripTime + " ms";
		}

		/// <summary>
		/// Hands out the oldest waiting message, polling LiteNetLib first when none waits. The buffer is
		/// refilled with the message's contents and rewound; false when nothing has arrived.
		/// </summary>
		internal bool ReadNextMessage( NetBuffer intoBuffer, out NetMessageType type, out NetConnection sender )
		{
			if ( m_incoming.Count == 0 )
			{
				Heartbeat();
				if ( m_manager.IsRunning )
					m_manager.PollEvents();
			}
			if ( m_incoming.Count == 0 )
			{
				type = 0;
				sender = null;
				return false;
			}
			IncomingMessage message = m_incoming.Dequeue();
			intoBuffer.SetContents( message.Data );
			type = message.Type;
			sender = message.Sender;
			return true;
		}

		/// <summary>
		/// Queues a message for ReadMessage, unless its type is disabled.
		/// </summary>
		internal void Enqueue( NetMessageType type, byte[] data, NetConnection sender )
		{
			if ( !IsMessageTypeEnabled( type ) )
				return;
			IncomingMessage message;
			message.Type = type;
			message.Data = data;
			message.Sender = sender;
			m_incoming.Enqueue( message );
		}

		/// <summary>
		/// Records a new status and reports it as a StatusChanged message carrying the reason text; a
		/// status that does not change is not reported again.
		/// </summary>
		internal void SetStatus( NetConnection connection, NetConnectionStatus status, byte[] reasonData )
		{
			if ( connection.m_status == status )
				return;
			connection.m_status = status;
			if ( status == NetConnectionStatus.Disconnected )
				m_connections.Remove( connection );
			Enqueue( NetMessageType.StatusChanged, reasonData, connection );
		}

		/// <summary>
		/// Called at each poll, before LiteNetLib's events are taken.
		/// </summary>
		internal virtual void Heartbeat()
		{
		}

		/// <summary>
		/// A peer asks to connect. Only a server lets anyone in.
		/// </summary>
		internal virtual void OnConnectionRequest( LiteConnectionRequest request )
		{
			request.Reject();
		}

		/// <summary>
		/// A message from outside any connection (discovery).
		/// </summary>
		internal abstract void OnUnconnectedMessage( IPEndPoint remoteEndPoint, byte[] data, UnconnectedMessageType type );

		/// <summary>
		/// Whether data is a discovery message of the given kind for this application identifier.
		/// </summary>
		internal bool IsDiscoveryMessage( byte[] data, byte kind )
		{
			NetBuffer buffer = new NetBuffer();
			buffer.SetContents( data );
			try
			{
				return buffer.ReadByte() == kind && buffer.ReadString() == m_config.ApplicationIdentifier;
			}
			catch ( NetException )
			{
				return false;
			}
		}

		internal byte[] CreateDiscoveryMessage( byte kind )
		{
			NetBuffer buffer = new NetBuffer();
			buffer.Write( kind );
			buffer.Write( m_config.ApplicationIdentifier );
			return buffer.ToArray();
		}

		private void OnPeerConnected( LiteNetPeer peer )
		{
			NetConnection connection = peer.Tag as NetConnection;
			if ( connection != null )
				SetStatus( connection, NetConnectionStatus.Connected, NetBuffer.FromString( "Connected" ) );
		}

		private void OnPeerDisconnected( LiteNetPeer peer, DisconnectInfo info )
		{
			NetConnection connection = peer.Tag as NetConnection;
			if ( connection == null )
				return;
			// The other end's reason text when it sent one, otherwise LiteNetLib's reason.
			byte[] reasonData = info.AdditionalData != null && info.AdditionalData.AvailableBytes > 0 ?
				info.AdditionalData.GetRemainingBytes() :
				NetBuffer.FromString( info.Reason.ToString() );
			if ( info.Reason == DisconnectReason.ConnectionRejected )
				Enqueue( NetMessageType.ConnectionRejected, reasonData, connection );
			SetStatus( connection, NetConnectionStatus.Disconnected, reasonData );
		}

		private void OnNetworkReceive( LiteNetPeer peer, NetPacketReader reader, DeliveryMethod deliveryMethod )
		{
			NetConnection connection = peer.Tag as NetConnection;
			if ( connection != null )
				Enqueue( NetMessageType.Data, reader.GetRemainingBytes(), connection );
			reader.Recycle();
		}

		private void OnNetworkReceiveUnconnected( IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType type )
		{
			byte[] data = reader.GetRemainingBytes();
			reader.Recycle();
			OnUnconnectedMessage( remoteEndPoint, data, type );
		}
	}
}
