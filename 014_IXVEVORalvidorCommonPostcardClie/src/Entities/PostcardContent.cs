/*
 * Models the top-level postcard JSON: signed info, its hash and a list of signatures, serialized
 * in that order.
 */
using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    public class PostcardContent
    {
        private Collection<Signatures> signaturesValue;
        /// <summary>
        ///  Gets or Sets the PostcardSignedInfo element of the Postcard
        /// </summary>
        [JsonProperty("postcard_signed_info", Required = Required.Always, Order = 1)]
        public PostcardSignedInfo PostcardSignedInfoValue
        {
            get;
            set;
        }

        [JsonProperty("hash", Required = Required.Always, Order = 2)]
        public string Hash
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the signatures element
        /// </summary>
        [JsonProperty("signatures",NullValueHandling=NullValueHandling.Ignore, Order = 3)]
        public Collection<Signatures> SignaturesValue
        {
            get
            {
                // Created on first read, so the getter never returns null; because of that,
                // NullValueHandling.Ignore never applies and an empty signatures array is still
                // written.
                return signaturesValue ?? (signaturesValue = new Collection<Signatures>());
            }
            // Assigning null only resets the field; the next read makes a new empty collection.
            set { signaturesValue = value; }
        }
    }
}
