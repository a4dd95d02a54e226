using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    public class Signatures
    {
        /// <summary>
        /// Gets or sets Signature
        /// </summary>
        [JsonProperty(PropertyName = "signature", Required = Required.Always, Order = 1)]
        public string Signature
        {
            // signature and key_id are both Required.Always, so an entry that lacks either or
            // holds null fails deserialization.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets KeyId
        /// </summary>
        [JsonProperty(PropertyName = "key_id", Required = Required.Always, Order = 2)]
        public string KeyId
        {
            get;
            set;
        }
    }
}
