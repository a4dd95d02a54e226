/*
 * Serializes objects to JSON text and deserializes JSON into a requested type.
 */
namespace MelteRo.Binding.Resolution.SmartDevice
{
    internal interface IJsonConvert
    {
        string SerializeObject(object value);

        T DeserializeObject<T>(string value);
    }
}
