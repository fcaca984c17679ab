// Replacement of the Lidgren.Network (gen2) NetChannel, handing on to LiteNetLib: how a message is
// delivered. ReliableInOrder1 maps to LiteNetLib's DeliveryMethod.ReliableOrdered.
namespace Lidgren.Network
{
	public enum NetChannel
	{
		ReliableInOrder1,
	}
}
