/*
 * Ways to reach a device under test, written to JSON as names rather than numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DeviceAccessType
    {
        DeviceId,
        HostName,
        IPv4Address,
        IPv6Address
    }
}
