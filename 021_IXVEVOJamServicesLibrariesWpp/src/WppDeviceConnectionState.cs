using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// A device's connection state as the device status endpoint names it.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum WppDeviceConnectionState
    {
        Unknown,
        Offline,
        Online,
        OAuthTokenFailure
    }
}
