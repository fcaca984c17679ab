/// <summary>
/// Four outcomes of resolving a server address, numbered 0 to 3; VALID_LITERAL_IP_ADDRESS is the
/// default.
/// </summary>
public enum ServerAddressResolutionResultType
{
    VALID_LITERAL_IP_ADDRESS,
    FOUND_IP_ADDRESS_FROM_DNS_LOOKUP,
    HOST_NOT_FOUND,
    MALFORMED_SERVER_ADDRESS
}
