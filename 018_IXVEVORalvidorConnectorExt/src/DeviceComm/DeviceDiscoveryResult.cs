/*
 * Whether discovery found a device, found an unsupported one, or found none.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public enum DeviceDiscoveryResult
    {
        Found,
        FoundNotSupported,
        NotFound
    }
}
