/*
 * Defines the JSON shape of a real-time eventing subscription and maps each property to its
 * lower-camel-case wire name. Every field, including the timeouts and retry settings, is a string,
 * so numbers are written as JSON strings. With default serializer settings, unset fields are
 * written as null.
 */
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    internal class RealTimeEventingSubscriptionDetails
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "callbackUri")]
        public string CallbackUri { get; set; }

        [JsonProperty(PropertyName = "eventCategory")]
        public string EventCategory { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "authenticationMethod")]
        public string AuthenticationMethod { get; set; }
        [JsonProperty(PropertyName = "connectionTimeout")]
        public string ConnectionTimeout { get; set; }
        [JsonProperty(PropertyName = "requestTimeout")]
        public string RequestTimeout { get; set; }
        [JsonProperty(PropertyName = "maximumConsecutiveRetries")]
        public string MaximumConsecutiveRetries { get; set; }
        [JsonProperty(PropertyName = "retryInterval")]
        public string RetryInterval { get; set; }
    }
}
