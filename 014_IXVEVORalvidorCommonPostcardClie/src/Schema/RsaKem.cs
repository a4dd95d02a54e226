/*
 * JSON holder for an RSA-KEM block: a server public key id, key data and a validation string.
 */
using Newtonsoft.Json;
namespace IXVEVO.Ralvidor.Common.PostcardClient.Schema
{
    public class RsaKem
    {
        /// <summary>
        /// The Order values, not declaration order, set the output: server_public_key_id, key_data,
        /// then this.
        /// </summary>
        [JsonProperty(PropertyName = "entity_signature_validation", Order = 3)]
        public string EntitySignatureValidation
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "key_data", Order = 2)]
        public string KeyData
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "server_public_key_id", Order = 1)]
        public string ServerPublicKeyId
        {
            get;
            set;
        }
    }
}
