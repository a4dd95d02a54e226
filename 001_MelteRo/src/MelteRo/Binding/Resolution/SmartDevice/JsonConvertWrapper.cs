/*
 * Forwards both calls to Newtonsoft.Json's static JsonConvert without explicit settings;
 * SmartDeviceResolver uses it to read resolution information JSON.
 */
using Newtonsoft.Json;

namespace MelteRo.Binding.Resolution.SmartDevice
{
    internal class JsonConvertWrapper : IJsonConvert
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
