using Newtonsoft.Json;
namespace IXVEVO.Ralvidor.Common.PostcardClient.Schema
{
    /// <summary>
    /// Represents a message element in the Postcard json package
    /// </summary>
    public class PostcardMessage
    {
        /// <summary>
        /// Gets or sets ContentType
        /// </summary>
        [JsonProperty(PropertyName = "content_type", Order = 1)]
        public string ContentType
        {
            // Only iv is omitted when null. content_type, compression, encryption and content are
            // written as JSON null when unset.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Compression
        /// </summary>
        [JsonProperty(PropertyName = "compression", Order = 2)]
        public string Compression
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Encryption
        /// </summary>
        [JsonProperty(PropertyName = "encryption", Order = 3)]
        public string Encryption
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IV.
        /// </summary>
        /// <value>
        /// The IV. Can Be Null
        /// </value>
        [JsonProperty(PropertyName = "iv", Order = 4,NullValueHandling = NullValueHandling.Ignore)]
        public string IV
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Content.
        /// </summary>
        /// <value>
        /// The Content.
        /// </value>
        [JsonProperty(PropertyName = "content", Order = 5)]
        public string Content
        {
            get;
            set;
        }
    }
}
