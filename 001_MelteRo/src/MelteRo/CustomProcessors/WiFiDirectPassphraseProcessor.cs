/*
 * Encrypts the Wi-Fi Direct passphrase before a set. It reads the device's public key through a
 * bound get pipeline and splits the key bytes into modulus and exponent according to the key's
 * total length. It then encrypts the ASCII passphrase with RSA PKCS#1 v1.5 and stores the
 * ciphertext back into the config item value as a single-byte-encoded string. Requests other than
 * set pass through unchanged and return true.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using McoTranslation.Message;

namespace MelteRo.CustomProcessors
{
    public class WiFiDirectPassphraseProcessor : EapProcessor
    {
        public WiFiDirectPassphraseProcessor(
            DeviceInstance deviceInstance,
            DeviceAccess deviceAccess,
            ConfigItemRequest configItemRequest,
            RequestOptions options)
            : base(deviceInstance, deviceAccess, configItemRequest, options)
        {
            this.ConfigItemRequest = configItemRequest;
        }

        public override bool Process(string mcoName)
        {
            if (this.ConfigItemRequest.XFormType == RequestOperationType.Set)
            {
                DatBindResult readBindResult = BindingFactory.Instance.GetConfigItemBinding(this.DeviceInstance, RequestOperationType.Get, "WiFiDirectEncryptionPublicKeyAttribute");

                if (readBindResult == null || readBindResult.BindStatus != ItemBindStatusType.ItemBindSucceeded)
                {
                    return false;
                }

                var opts = new RequestOptions(this.Options);
                var xpath = PipelineFactory.Instance.BuildInternalPipeline(readBindResult.XFormId, this.DeviceAccess, opts);
                xpath.ConfigItemResponse.Binding = readBindResult;
                string wifiDirectPublicKey = (string)xpath.Execute();

                // A failed key read copies the pipeline's result and reason onto the response, so
                // the caller sees why the set could not proceed.
                if (xpath.Result != McoResultCode.Success)
                {
                    this.ConfigItemRequest.Response.Result = xpath.Result;
                    this.ConfigItemRequest.Response.ResultReason = xpath.ResultReason;
                    return false;
                }

                if (string.IsNullOrEmpty(wifiDirectPublicKey))
                {
                    return false;
                }

                // The key is handled as raw bytes through a single-byte encoding. The ciphertext is
                // turned back into a string with the same encoding.
                byte[] wifiDirectPublicKeyBytes = RawByteEncoding().GetBytes(wifiDirectPublicKey);

                byte[] publicKeyModulus = new byte[128];
                byte[] publicKeyModulus40 = new byte[256];
                byte[] publicKeyExponent = new byte[3];
                // Only two layouts are recognized. A 140-byte key yields a 128-byte modulus from
                // offset 7 (bytes 7 to 134) and a 3-byte exponent at bytes 137 to 139, its last
                // three bytes. A 270-byte key yields a 256-byte modulus from offset 9 and the
                // exponent at bytes 267 to 269. Any other length copies nothing.
                if (wifiDirectPublicKeyBytes.Length == 140)
                {
                    Array.ConstrainedCopy(wifiDirectPublicKeyBytes, 7, publicKeyModulus, 0, publicKeyModulus.Length);
                    Array.ConstrainedCopy(wifiDirectPublicKeyBytes, 137, publicKeyExponent, 0, publicKeyExponent.Length);
                }
                else if (wifiDirectPublicKeyBytes.Length == 270)
                {
                    Array.ConstrainedCopy(wifiDirectPublicKeyBytes, 9, publicKeyModulus40, 0, publicKeyModulus40.Length);
                    Array.ConstrainedCopy(wifiDirectPublicKeyBytes, 267, publicKeyExponent, 0, publicKeyExponent.Length);
                }

                byte[] encryptedPassphrase = null;

#pragma warning disable 612
                string passphrase = this.ConfigItemRequest.ConfigItem.Value.ToString();
#pragma warning restore 612

                // Encoding.ASCII replaces each non-ASCII character with '?', so the passphrase
                // must be ASCII to arrive intact.
                byte[] plainTextBytes = Encoding.ASCII.GetBytes(passphrase);

                // The same length checks choose the modulus. For any other key length,
                // encryptedPassphrase stays null and Process returns false below.
                if (wifiDirectPublicKeyBytes.Length == 140)
                {
                    encryptedPassphrase = RsaPublicEncryptPkcs1(plainTextBytes, publicKeyModulus, publicKeyExponent);
                }

                if (wifiDirectPublicKeyBytes.Length == 270)
                {
                    encryptedPassphrase = RsaPublicEncryptPkcs1(plainTextBytes, publicKeyModulus40, publicKeyExponent);
                }

                if (encryptedPassphrase == null)
                {
                    return false;
                }

                // Each ciphertext byte becomes one character, and RSA output is as long as the
                // modulus, so the stored string has 128 or 256 characters.
                string encryptedPassphraseString = RawByteEncoding().GetString(encryptedPassphrase);

                this.ConfigItemRequest.ConfigItem.Value = encryptedPassphraseString;

                return true;
            }

            return true;
        }

        /// <summary>
        /// A single-byte encoding for raw bytes carried in strings: the default encoding
        /// where it is single-byte, otherwise ISO-8859-1, which maps each byte to one character.
        /// </summary>
        private static Encoding RawByteEncoding()
        {
            return Encoding.Default.IsSingleByte ? Encoding.Default : Encoding.GetEncoding(28591);
        }

        /// <summary>
        /// Builds an RSA key from the raw big-endian modulus and exponent and encrypts with PKCS#1
        /// v1.5 padding, which the false argument selects over OAEP. The plaintext may be at most
        /// the modulus length minus 11 bytes, which is 117 for a 128-byte modulus. Longer input
        /// makes Encrypt throw, and Process does not catch that exception.
        /// </summary>
        private static byte[] RsaPublicEncryptPkcs1(byte[] plainText, byte[] publicKeyModulus, byte[] publicKeyExponent)
        {
            var rsacsp = new RSACryptoServiceProvider();

            var rsaKeyInfo = new RSAParameters
            {
                Modulus = publicKeyModulus,
                Exponent = publicKeyExponent
            };

            rsacsp.ImportParameters(rsaKeyInfo);

            return rsacsp.Encrypt(plainText, false);
        }
    }
}
