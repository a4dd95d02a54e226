/*
 * Two-valued outcome of a device list discovery lookup: Found or NotFound.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    public enum DeviceListDiscoveryResult
    {
        Found,
        NotFound
    }
}
