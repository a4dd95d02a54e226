namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Which address of a device is used.
    /// </summary>
    public enum AddressType
    {
        Unspecified,
        IPv4,
        IPv6,
        HostName
    }
}
