/*
 * Holds a resolved address and how it was found; resolution counts as successful exactly when the
 * address is not null.
 */
using System;
using System.Net;
using System.Net.Sockets;


public class ServerAddressResolutionResult
{
	public readonly IPAddress IPAddress;

	public readonly ServerAddressResolutionResultType Type;

	public bool SuccessfulResolution => IPAddress != null;

	public ServerAddressResolutionResult(IPAddress ipAddress, ServerAddressResolutionResultType type)
	{
		IPAddress = ipAddress;
		Type = type;
	}
}
