/*
 * Declares reading and writing of JSON REST settings on a device, with a per-device cache that can
 * be cleared or written back.
 */
using Newtonsoft.Json.Linq;

namespace EapNetworkLib
{
    public interface IJsonRestManager
    {
        void ClearCache(DeviceAddress address);

        JsonRestResponse WriteBackCache(DeviceAddress device);

        string GetSettingValue(DeviceAddress device, JsonRestSetting setting);

        void SetSettingValue(DeviceAddress device, JsonRestSetting setting);

        object FramePayloadForPut(JToken ticket, object value, string jpath, int pathIndex);
    }
}
