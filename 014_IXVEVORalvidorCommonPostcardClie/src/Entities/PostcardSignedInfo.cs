using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using IXVEVO.Ralvidor.Common.PostcardClient.Schema;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Properties are written in Order 1 to 12. version, mime_type, application_id, entity_id,
    /// creator, postcard_id and key_id are Required.Always, so a null or missing value fails both
    /// reading and writing.
    /// </summary>
    public class PostcardSignedInfo
    {
        private Collection<PostcardKey> keys;
        private Collection<PostcardMessage> messages;

        /// <summary>
        ///  Gets or Sets the version element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "version", Required = Required.Always, Order = 1)]
        public string Version
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "mime_type", Required = Required.Always, Order = 2)]
        public string MimeType
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or Sets the application_id element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "application_id", Required = Required.Always, Order = 3)]
        public string ApplicationId
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or Sets the entity_id element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "entity_id", Required = Required.Always, Order = 4)]
        public string EntityId
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or Sets the Creator element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "creator", Required = Required.Always, Order = 5)]
        public string Creator
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or Sets the PostcardId element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "postcard_id", Required = Required.Always, Order = 6)]
        public string PostcardId
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or Sets the Timestamp element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp", NullValueHandling=NullValueHandling.Ignore, Order = 7)]
        public string Timestamp
        {
            // Left out of the JSON when null.
            get;
            set;
        }

        /// <summary>
        ///  Gets or Sets the SeqNum element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "seq_num", NullValueHandling = NullValueHandling.Ignore, Order = 8)]
        public long SeqNum
        {
            // A long cannot be null, so NullValueHandling.Ignore has no effect here. seq_num is
            // always written, as 0 when unset.
            get;
            set;
        }

        /// <summary>
        ///  Gets or Sets the KeyId element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "key_id", Required = Required.Always, Order = 9)]
        public string KeyId
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets the Keys element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "keys", NullValueHandling = NullValueHandling.Ignore, Order = 10)]
        public Collection<PostcardKey> Keys
        {
            // There is no setter. When reading, Json.NET fills the collection this getter returns,
            // and the getter creates it on first access.
            get
            {
                return keys ?? (keys = new Collection<PostcardKey>());
            }
        }

        /// <summary>
        /// Conditionally omits the keys property from the JSON output
        /// </summary>
        /// <returns>returns true or false</returns>
        public bool ShouldSerializeKeys()
        {
            // Reads the field rather than Keys, so the check does not create an empty collection.
            // keys is omitted when null or empty. Json.NET finds this method by name, so renaming
            // Keys means renaming it too.
            if (keys == null || keys.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///  Gets the Messages element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "messages", Order = 11)]
        public Collection<PostcardMessage> Messages
        {
            get
            {
                // Unlike keys, messages has no ShouldSerialize method, so an empty array is
                // written when there are none.
                return messages ?? (messages = new Collection<PostcardMessage>());
            }
        }

        /// <summary>
        ///  Gets or Sets the Control element of the postcard_signed_info.
        /// </summary>
        [JsonProperty(PropertyName = "control", NullValueHandling = NullValueHandling.Ignore, Order = 12)]
        public PostcardMessage Control
        {
            // Left out of the JSON when null.
            get;
            set;
        }

    }
}
