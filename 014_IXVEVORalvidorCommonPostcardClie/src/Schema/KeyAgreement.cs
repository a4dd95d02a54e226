/*
 * JSON wrapper that nests an RsaKem object under the key rsa_kem.
 */
using Newtonsoft.Json;
namespace IXVEVO.Ralvidor.Common.PostcardClient.Schema
{
    public class KeyAgreement
    {
        [JsonProperty(PropertyName = "rsa_kem")]
        public RsaKem RsaKemValue
        {
            get;
            set;
        }
    }
}
