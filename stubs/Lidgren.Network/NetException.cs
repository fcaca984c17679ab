// Replacement of the Lidgren.Network (gen2) NetException, handing on to LiteNetLib: what the library
// throws, e.g. when a server cannot bind its port (the message is then the socket's own text).
using System;

namespace Lidgren.Network
{
	public class NetException : Exception
	{
		public NetException( string message )
			: base( message )
		{
		}

		public NetException( string message, Exception inner )
			: base( message, inner )
		{
		}
	}
}
