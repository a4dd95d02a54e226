using Newtonsoft.Json;

namespace MelteRo.Steps
{
    /// <summary>
    /// ServiceInvocationNotificationClassEnterprise
    /// </summary>
    internal class ServiceInvocationNotificationClassEnterprise
    {
        /// <summary>
        /// Description
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        
        /// <summary>
        /// Message
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Language
        /// </summary>
        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }
    }
}
