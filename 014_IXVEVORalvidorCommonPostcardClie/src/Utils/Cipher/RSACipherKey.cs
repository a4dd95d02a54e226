using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher
{
    /// <summary>
    /// This class adds private key and public key for entity and service rsa key pair
    /// </summary>
    public class RSACipherKey : ICipherKey
    {
        /// <summary>
        /// The privateKey
        /// </summary>
        private RsaKeyParameters privateKey;

        /// <summary>
        /// The publicKey
        /// </summary>
        private RsaKeyParameters publicKey;

        /// <summary>
        /// Gets the privatekey
        /// </summary>
        public RsaKeyParameters GetPrivateKey()
        {
            // Null until SetPrivateKey is called; PostcardRSACipher.Decrypt uses only this half.
            return privateKey;
        }

        /// <summary>
        /// Gets the public key
        /// </summary>
        public RsaKeyParameters GetPublicKey()
        {
            // Null until SetPublicKey is called; PostcardRSACipher.Encrypt uses only this half.
            return publicKey;
        }

        /// <summary>
        /// Sets the privatekey
        /// </summary>
        public void SetPrivateKey(RsaKeyParameters privateKey)
        {
            // Stores the reference as given, without copying it.
            this.privateKey = privateKey;
        }

        /// <summary>
        /// Sets the public key
        /// </summary>
        public void SetPublicKey(RsaKeyParameters publicKey)
        {
            this.publicKey = publicKey;
        }
    }
}
