/*
 * Turns a hex-formatted RSA public key into a usable key object and encrypts text with it,
 * returning hex. The constructor strips formatting characters, decodes the hex, and wraps the
 * bytes in a PublicKey under the rsaEncryption OID. It stores both that PublicKey and its
 * RSACryptoServiceProvider. RsaEncryption takes that provider explicitly, so callers pass
 * RsaPublicKey to encrypt.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace MelteRo.Steps
{
    internal class RsaEncrypt
    {
        public PublicKey PubKey;
        public RSACryptoServiceProvider RsaPublicKey;

        /// <summary>
        /// Newlines become spaces before spaces are removed, so the order of these steps lets hex
        /// dumps such as "30:82-01 0A" reduce to "3082010A".
        /// </summary>
        public RsaEncrypt(string publickey)
        {
            if (publickey.Contains((char) 10))
            {
                publickey = publickey.Replace((char) 10, ' ');
            }
            if (publickey.Contains((char) 13))
            {
                publickey = publickey.Replace((char) 13, ' ');
            }
            if (publickey.Contains("-"))
            {
                publickey = publickey.Replace("-", string.Empty);
            }
            if (publickey.Contains(":"))
            {
                publickey = publickey.Replace(":", string.Empty);
            }
            if (publickey.Contains(" "))
            {
                publickey = publickey.Replace(" ", string.Empty);
            }
            if (publickey.Contains("."))
            {
                publickey = publickey.Replace(".", string.Empty);
            }
            var pkheader = ConvertHexStringToByteArray(publickey);
            var oid = new Oid("1.2.840.113549.1.1.1");
            var asnEncodedData = new AsnEncodedData(pkheader);
            // These two bytes are the DER encoding of NULL, the algorithm parameters that
            // rsaEncryption keys carry.
            var parameters = new AsnEncodedData(new byte[]
            {
                0x5, 0
            });
            PubKey = new PublicKey(oid, parameters, asnEncodedData);
            RsaPublicKey = (RSACryptoServiceProvider) PubKey.Key;
        }

        public byte[] ConvertHexStringToByteArray(string hexString)
        {
            // Each byte needs two hex digits, so an odd length such as "ABC" cannot be decoded.
            if (hexString.Length%2 != 0)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture,
                    "The Hex Key can not have an odd number: {0}", hexString));
            }

            var array = new byte[hexString.Length/2];
            for (var index = 0; index < array.Length; index++)
            {
                // Each pair is parsed on its own, for example "3F" at index 0 gives array[0] = 63.
                var s = hexString.Substring(index*2, 2);
                try
                {
                    array[index] = byte.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                catch (Exception exception)
                {
                    // The new exception drops the original type but keeps its message and appends
                    // the whole input string.
                    throw new Exception(exception.Message + "Should be a HEX string." + Environment.NewLine +
                                        Environment.NewLine + "String:" + hexString);
                }
            }

            return array;
        }

        public string RsaEncryption(RSACryptoServiceProvider rsaKey, string value)
        {
            byte[] array = Encoding.UTF8.GetBytes(value);

            // Passing false selects PKCS#1 v1.5 padding rather than OAEP. The ciphertext bytes
            // become uppercase hex with no separators, for example {0x0A, 0xFF} gives "0AFF".
            return BitConverter.ToString(rsaKey.Encrypt(array, false)).Replace("-", string.Empty);
        }
    }
}
