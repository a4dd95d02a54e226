using System;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The API key the cloud hands the connector at registration, which callers of the connector's own API send in
    /// the X-API-KEY header. The connector keeps only a hash of it, keyed with the connector's GUID (HMAC-SHA256, Base64), so
    /// a stored hash matches only for the connector it was made for.
    /// </summary>
    public class ProxyApiKey
    {
        private readonly string key;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyApiKey"/> class.
        /// </summary>
        /// <exception cref="ArgumentException">The key is null, empty or white space.</exception>
        public ProxyApiKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("The API key must not be empty.", nameof(key));
            }

            this.key = key;
        }

        /// <summary>
        /// The hash of this key for the given connector, as it is stored.
        /// </summary>
        public string ToHashedString(Guid connectorGuid)
        {
            return Convert.ToBase64String(this.Hash(connectorGuid));
        }

        /// <summary>
        /// Whether this key is the one whose stored hash is given. No stored hash matches nothing.
        /// </summary>
        /// <exception cref="FormatException">The stored hash is not Base64.</exception>
        public bool MatchesHashedKey(string hashedKey, Guid connectorGuid)
        {
            if (string.IsNullOrEmpty(hashedKey))
            {
                return false;
            }

            byte[] expected = Convert.FromBase64String(hashedKey);
            byte[] actual = this.Hash(connectorGuid);
            if (expected.Length != actual.Length)
            {
                return false;
            }

            // Every byte is compared, so the time taken does not tell how much of the key matched.
            int difference = 0;
            for (int i = 0; i < actual.Length; i++)
            {
                difference |= expected[i] ^ actual[i];
            }

            return difference == 0;
        }

        private byte[] Hash(Guid connectorGuid)
        {
            using (var hmac = new HMACSHA256(connectorGuid.ToByteArray()))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(this.key));
            }
        }
    }
}
