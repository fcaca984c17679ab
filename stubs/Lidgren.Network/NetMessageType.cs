// Replacement of the Lidgren.Network (gen2) NetMessageType, handing on to LiteNetLib: the kind of a
// message that NetServer.ReadMessage / NetClient.ReadMessage hands out. Each kind is one bit, so a
// NetBase keeps its enabled kinds in one value (see SetMessageTypeEnabled).
using System;

namespace Lidgren.Network
{
	[Flags]
	public enum NetMessageType
	{
		/// <summary>Library diagnostics; disabled unless enabled.</summary>
		DebugMessage = 1 << 0,

		/// <summary>Detailed library diagnostics; disabled unless enabled.</summary>
		VerboseDebugMessage = 1 << 1,

		/// <summary>A connection's status changed; the buffer holds the reason text (ReadString).</summary>
		StatusChanged = 1 << 2,

		/// <summary>User data sent with SendMessage, in the order it was written.</summary>
		Data = 1 << 3,

		/// <summary>A client asks to connect; answer with sender.Approve() or sender.Disconnect(). Disabled unless enabled: without it, clients with the right application identifier are let in at once.</summary>
		ConnectionApproval = 1 << 4,

		/// <summary>The server refused the connection; the buffer holds its reason text (ReadString).</summary>
		ConnectionRejected = 1 << 5,

		/// <summary>A server answered DiscoverLocalServers; the buffer holds its address (ReadIPEndPoint).</summary>
		ServerDiscovered = 1 << 6,
	}
}
