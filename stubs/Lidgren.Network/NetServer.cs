// Replacement of the Lidgren.Network (gen2) NetServer, handing on to LiteNetLib: listens on
// config.Port, lets in clients built with the same application identifier (through a
// ConnectionApproval message when that type is enabled), answers DiscoverLocalServers, and exchanges
// reliable ordered messages with each connection.
using System.Net;
using LiteNetLib;

namespace Lidgren.Network
{
	public sealed class NetServer : NetBase
	{
		public NetServer( NetConfiguration config )
			: base( config )
		{
			m_manager.BroadcastReceiveEnabled = true;
		}

		/// <summary>
		/// Reads the next message into intoBuffer; sender is the connection it concerns (null for none).
		/// </summary>
		public bool ReadMessage( NetBuffer intoBuffer, out NetMessageType type, out NetConnection sender )
		{
			return ReadNextMessage( intoBuffer, out type, out sender );
		}

		/// <summary>
		/// Sends what was written into data; every channel the callers use is reliable and in order.
		/// </summary>
		public void SendMessage( NetBuffer data, NetConnection recipient, NetChannel channel )
		{
			recipient.m_peer.Send( data.ToArray(), DeliveryMethod.ReliableOrdered );
		}

		internal override void OnConnectionRequest( LiteConnectionRequest request )
		{
			string applicationIdentifier;
			if ( !request.Data.TryGetString( out applicationIdentifier ) || applicationIdentifier != m_config.ApplicationIdentifier )
			{
				request.Reject( NetBuffer.FromString( "Wrong application identifier!" ) );
				return;
			}
			if ( m_connections.Count >= m_config.MaxConnections )
			{
				request.Reject( NetBuffer.FromString( "Server full" ) );
				return;
			}
			NetConnection connection = new NetConnection( this, request.RemoteEndPoint );
			m_connections.Add( connection );
			SetStatus( connection, NetConnectionStatus.Connecting, NetBuffer.FromString( "Connecting" ) );
			if ( IsMessageTypeEnabled( NetMessageType.ConnectionApproval ) )
			{
				connection.m_pendingApproval = request;
				Enqueue( NetMessageType.ConnectionApproval, new byte[0], connection );
			}
			else
				connection.Accept( request );
		}

		internal override void OnUnconnectedMessage( IPEndPoint remoteEndPoint, byte[] data, UnconnectedMessageType type )
		{
			if ( type == UnconnectedMessageType.Broadcast && IsDiscoveryMessage( data, DiscoveryRequest ) )
				m_manager.SendUnconnectedMessage( CreateDiscoveryMessage( DiscoveryResponse ), remoteEndPoint );
		}
	}
}
