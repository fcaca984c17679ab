// Replacement of the Lidgren.Network (gen2) NetConnection, handing on to LiteNetLib: one link between
// a NetServer and a NetClient, as seen from either end.
using System.Net;
using LiteNetLib;

namespace Lidgren.Network
{
	public sealed class NetConnection
	{
		private readonly NetBase m_owner;

		internal readonly IPEndPoint m_remoteEndPoint;

		internal LiteNetPeer m_peer;

		/// <summary>
		/// Set on a server while the game has still to answer a ConnectionApproval message.
		/// </summary>
		internal LiteConnectionRequest m_pendingApproval;

		internal NetConnectionStatus m_status = NetConnectionStatus.Disconnected;

		internal NetConnection( NetBase owner, IPEndPoint remoteEndPoint )
		{
			m_owner = owner;
			m_remoteEndPoint = remoteEndPoint;
		}

		public NetConnectionStatus Status
		{
			get { return m_status; }
		}

		/// <summary>
		/// Seconds a message takes to the other end and back, as last measured; 0 before the first.
		/// </summary>
		public float AverageRoundtripTime
		{
			get { return m_peer == null ? 0f : m_peer.RoundTripTime / 1000f; }
		}

		/// <summary>
		/// Lets in the client whose ConnectionApproval message named this connection; it becomes
		/// Connected once the handshake completes.
		/// </summary>
		public void Approve()
		{
			if ( m_pendingApproval == null )
				throw new NetException( "No connection approval is pending" );
			LiteConnectionRequest request = m_pendingApproval;
			m_pendingApproval = null;
			Accept( request );
		}

		internal void Accept( LiteConnectionRequest request )
		{
			m_peer = request.Accept();
			if ( m_peer == null )
				throw new NetException( "The connection request is no longer valid" );
			m_peer.Tag = this;
		}

		/// <summary>
		/// Ends the connection (a client still waiting for approval is rejected) and tells the other end
		/// the reason. The callers pass a lingerSeconds of 0: the disconnect goes out at once.
		/// </summary>
		public void Disconnect( string reason, float lingerSeconds )
		{
			byte[] reasonData = NetBuffer.FromString( reason );
			if ( m_pendingApproval != null )
			{
				m_pendingApproval.Reject( reasonData );
				m_pendingApproval = null;
			}
			else if ( m_peer != null )
				m_peer.Disconnect( reasonData );
			m_owner.SetStatus( this, NetConnectionStatus.Disconnected, reasonData );
		}
	}
}
