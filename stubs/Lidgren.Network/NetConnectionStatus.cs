// Replacement of the Lidgren.Network (gen2) NetConnectionStatus, handing on to LiteNetLib: the state of
// a connection as the library reports it, changes arriving as StatusChanged messages.
namespace Lidgren.Network
{
	public enum NetConnectionStatus
	{
		Disconnected,
		Connecting,
		Connected,
	}
}
