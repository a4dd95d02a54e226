/*
 * Kinds of discovery: automatic, specified, or by host name, plus unknown.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public enum DiscoveryType
    {
        Unknown,
        Auto,
        Specified,
        HostName
    }
}
