using IXVEVO.Ralvidor.Common.PostcardClient.Entities;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    /// <summary>
    /// Represents a Postcard Entity - service / device
    /// </summary>
    public class PostcardEntity
    {
        /// <summary>
        /// Gets or sets the EntityId
        /// </summary>
        public string EntityId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the EntitySequenceNumber
        /// </summary>
        public long EntitySequenceNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ServiceSequenceNumber
        /// </summary>
        public long ServiceSequenceNumber
        {
            get;
            set;
        }

        private byte[] secretBytes;

        /// <summary>
        /// Gets a copy of the secret
        /// </summary>
        /// <returns>Returns the secret</returns>
        public byte[] GetSecret()
        {
            // Returns a fresh copy on each call, so changing the returned array never changes the
            // stored secret.
            if (secretBytes == null)
            {
                return null;
            }
            return (byte[])secretBytes.Clone();
        }

        /// <summary>
        /// Sets a copy of the secret
        /// </summary>
        public void SetSecret(byte[] secret)
        {
            // Null clears the secret, and a later GetSecret then returns null.
            if (secret == null)
            {
                secretBytes = null;
                return;
            }
            
            // The secret is stored as a copy. The caller may then overwrite or zero its own array
            // without affecting this entity.
            secretBytes = (byte[])secret.Clone();
        }

        /// <summary>
        /// Gets or sets the KeyId
        /// </summary>
        public string KeyId
        {
            get;
            set;
        }
    }
}
