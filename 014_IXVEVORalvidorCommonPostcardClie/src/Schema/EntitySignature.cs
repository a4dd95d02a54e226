/*
 * JSON wrapper that carries a PEM certificate string under the key pem_certificate.
 */
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Schema
{
    public class EntitySignature
    {
        [JsonProperty(PropertyName = "pem_certificate")]
        public string PemCertificate
        {
            get;
            set;
        }
    }
}
