/*
 * Ways a device can be addressed: none, host name, IP address or IPv6 address.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public enum AddressingMethod
    {
        None,
        HostName,
        IPAddress,
        IPv6Address
    }
}
