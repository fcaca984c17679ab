// Replacement of the Lidgren.Network (gen2) NetClient, handing on to LiteNetLib: one connection to a
// NetServer, plus discovery of servers on the local network by broadcast.
using System;
using System.Net;
using LiteNetLib;

namespace Lidgren.Network
{
	public sealed class NetClient : NetBase
	{
		private NetConnection m_serverConnection;

		private int m_discoveryPort;

		private TimeSpan m_discoveryInterval;

		private DateTime m_discoveryEnd = DateTime.MinValue;

		private DateTime m_nextDiscovery = DateTime.MinValue;

		public NetClient( NetConfiguration config )
			: base( config )
		{
		}

		/// <summary>
		/// The connection made by the last Connect; null before any.
		/// </summary>
		public NetConnection ServerConnection
		{
			get { return m_serverConnection; }
		}

		/// <summary>
		/// The status of ServerConnection; Disconnected before any Connect.
		/// </summary>
		public NetConnectionStatus Status
		{
			get { return m_serverConnection == null ? NetConnectionStatus.Disconnected : m_serverConnection.Status; }
		}

		/// <summary>
		/// Starts connecting (starting the client first if needed); Status goes to Connecting, then to
		/// Connected or, if the server cannot be reached or refuses, back to Disconnected.
		/// </summary>
		public void Connect( IPEndPoint remoteEndPoint )
		{
			Start();
			NetConnection connection = new NetConnection( this, remoteEndPoint );
			m_connections.Add( connection );
			m_serverConnection = connection;
			SetStatus( connection, NetConnectionStatus.Connecting, NetBuffer.FromString( "Connecting" ) );
			connection.m_peer = m_manager.Connect( remoteEndPoint, m_config.ApplicationIdentifier );
			connection.m_peer.Tag = connection;
		}

		public void Disconnect( string reason )
		{
			if ( m_serverConnection != null )
				m_serverConnection.Disconnect( reason, 0f );
		}

		/// <summary>
		/// The connection to remoteEndPoint, or null when there is none.
		/// </summary>
		public NetConnection GetConnection( IPEndPoint remoteEndPoint )
		{
			if ( m_serverConnection != null && m_serverConnection.m_remoteEndPoint.Equals( remoteEndPoint ) )
				return m_serverConnection;
			return null;
		}

		/// <summary>
		/// Broadcasts a discovery request to serverPort now and every interval seconds until timeout
		/// seconds have passed (starting the client first if needed); each server that answers arrives
		/// as a ServerDiscovered message.
		/// </summary>
		public void DiscoverLocalServers( int serverPort, float interval, float timeout )
		{
			Start();
			m_discoveryPort = serverPort;
			m_discoveryInterval = TimeSpan.FromSeconds( interval );
			m_discoveryEnd = DateTime.UtcNow.AddSeconds( timeout );
			SendDiscoveryRequest();
		}

		private void SendDiscoveryRequest()
		{
			m_nextDiscovery = DateTime.UtcNow + m_discoveryInterval;
			m_manager.SendBroadcast( CreateDiscoveryMessage( DiscoveryRequest ), m_discoveryPort );
		}

		internal override void Heartbeat()
		{
			DateTime now = DateTime.UtcNow;
			if ( m_manager.IsRunning && now < m_discoveryEnd && now >= m_nextDiscovery )
				SendDiscoveryRequest();
		}

		public bool ReadMessage( NetBuffer intoBuffer, out NetMessageType type )
		{
			NetConnection sender;
			return ReadNextMessage( intoBuffer, out type, out sender );
		}

		/// <summary>
		/// Sends what was written into data to the server; every channel the callers use is reliable and
		/// in order.
		/// </summary>
		public void SendMessage( NetBuffer data, NetChannel channel )
		{
			m_serverConnection.m_peer.Send( data.ToArray(), DeliveryMethod.ReliableOrdered );
		}

		internal override void OnUnconnectedMessage( IPEndPoint remoteEndPoint, byte[] data, UnconnectedMessageType type )
		{
			if ( type != UnconnectedMessageType.BasicMessage || !IsDiscoveryMessage( data, DiscoveryResponse ) )
				return;
			NetBuffer serverAddress = new NetBuffer();
			serverAddress.Write( remoteEndPoint );
			Enqueue( NetMessageType.ServerDiscovered, serverAddress.ToArray(), null );
		}
	}
}
