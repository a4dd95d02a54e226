using Newtonsoft.Json;

namespace MelteRo.Steps
{
    /// <summary>
    /// The root of a protected-mode JSON command for a label printer: the payload goes under "protect",
    /// as in <see cref="RootObject"/> and <see cref="SnmpV3RootObject"/>.
    /// </summary>
    public class ProtectedModeRequest<T>
    {
        public ProtectedModeRequest(T protect)
        {
            Protect = protect;
        }

        [JsonProperty("protect")]
        public T Protect { get; set; }
    }
}
