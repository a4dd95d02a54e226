using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Schema
{
    /// <summary>
    /// This class represents Key element in Postcard Signed Info
    /// </summary>
    public class PostcardKey
    {
        /// <summary>
        /// Gets or sets domain
        /// </summary>
        [JsonProperty(PropertyName = "domain", Order=1)]
        public string Domain
        {
            // The Order values differ from declaration order, so output runs domain,
            // postcard_secret_key_id, key_agreement, entity_signature. None is required, and null
            // values are written as JSON null.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets EntitySignatureValue
        /// </summary>
        [JsonProperty(PropertyName = "entity_signature", Order = 4)]
        public EntitySignature EntitySignatureValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets KeyAgreement
        /// </summary>
        [JsonProperty(PropertyName = "key_agreement", Order = 3)]
        public KeyAgreement KeyAgreementValue
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets KeyId
        /// </summary>
        [JsonProperty(PropertyName = "postcard_secret_key_id", Order = 2)]
        public string KeyId
        {
            get;
            set;
        }
    }
}
