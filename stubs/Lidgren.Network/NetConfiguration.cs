// Replacement of the Lidgren.Network (gen2) NetConfiguration, handing on to LiteNetLib: the settings a
// NetServer or NetClient is built with. The library keeps the object and reads Port and
// MaximumTransmissionUnit when Start is called, MaxConnections when a client asks to connect.
namespace Lidgren.Network
{
	public sealed class NetConfiguration
	{
		/// <summary>
		/// Only peers built with the same identifier connect to, or discover, each other.
		/// </summary>
		internal readonly string ApplicationIdentifier;

		/// <summary>
		/// Most connections a server holds at once; further clients are rejected.
		/// </summary>
		public int MaxConnections = 16;

		/// <summary>
		/// Kept for the callers; LiteNetLib sizes its own socket buffers.
		/// </summary>
		public int SendBufferSize = 131071;

		/// <summary>
		/// Largest datagram in bytes; bigger messages are split and joined again by the library.
		/// </summary>
		public int MaximumTransmissionUnit = 1400;

		/// <summary>
		/// Local UDP port to bind at Start; 0 lets the system choose (what a client wants).
		/// </summary>
		public int Port = 0;

		public NetConfiguration( string applicationIdentifier )
		{
			ApplicationIdentifier = applicationIdentifier;
		}
	}
}
