/*
 * Connection states for a device, written to JSON as names rather than numbers through
 * StringEnumConverter.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WppDeviceConnectionState
    {
        Unknown,
        Offline,
        Online,
        OAuthTokenFailure
    }
}
