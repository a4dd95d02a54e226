/*
 * Encrypts and decrypts strings and nullable values with an X509 certificate found through a
 * replaceable, process-wide certificate accessor. Encrypt turns text into UTF-8 and, when it fits
 * in MAX_RSA_SIZE bytes, encrypts it directly with the certificate's RSA public key. Longer text
 * is encrypted with a fresh AES key and IV, and those are RSA-encrypted in turn. The result is
 * wrapped in a small XML item that carries the certificate serial number, the optional wrapped key
 * and the Base64 cipher text. Decrypt parses that XML, finds the certificate by serial number and
 * reverses whichever path was taken, while typed overloads convert values to and from strings
 * around these calls.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Open source implementation of the HPJAC key encryption/decryption using the local machine's X509 certificate.
    /// </summary>
    public static class CertEncryption
    {
        /// <summary>
        /// X509 Certificate is supplied by HPJAC Backup Service, use this name to locate the cert.
        /// </summary>
        private const string CERT_NAME = "CN=HPJACData";
        /// <summary>
        /// Element names of the XML envelope; XmlEncode writes them and LoadEncryptionInfoFromXml
        /// requires exactly these names in the order item, version, optional ext, value.
        /// </summary>
        private const string XML_ITEM = "item";
        private const string XML_VERSION = "version";
        private const string XML_VALUE = "value";
        private const string XML_EXT = "ext";

        private const int AES_KEY_SIZE_BITS = 0x80;  // 128-bit encryption

        // NOTE:  These MUST all be in bytes!
        private const Int32 AES_KEY_SIZE_BYTES = AES_KEY_SIZE_BITS / 8;  // 16 bytes
        /// <summary>
        /// Both sizes must stay 16, because EncodeAESKey lays out the IV and then the key, and
        /// DoSymmetricDecrypt splits the decrypted blob at byte 16 using these constants.
        /// </summary>
        private const Int32 AES_IV_SIZE_BYTES = AES_KEY_SIZE_BITS / 8;  // 16 bytes

        // These are all specific to our usage
        private const PaddingMode AES_PADDING = PaddingMode.PKCS7;
        /// <summary>
        /// Encryption and decryption both read these constants, so changing the mode or padding
        /// makes previously stored cipher text unreadable.
        /// </summary>
        private const CipherMode AES_CIPHER_MODE = CipherMode.CFB;

        /// <summary>
        /// Maximum plain text size allowed for RSA encryption
        /// </summary>
        public const Int32 MAX_RSA_SIZE = 86;

        /// <summary>
        /// Shared by every caller in the process; SetCertAccessor replaces it for all later Encrypt
        /// and Decrypt calls, not just for the caller that set it.
        /// </summary>
        static private Func<X509Certificate2Collection> _certAccessor = DefaultCertAccessor;

        /// <summary>
        /// Reads the local machine's personal certificate store read-only and returns its
        /// certificate collection; candidates are filtered by subject afterwards.
        /// </summary>
        static private X509Certificate2Collection DefaultCertAccessor()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);

            try
            {
                store.Open(OpenFlags.ReadOnly);

                return store.Certificates;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Returns the matching-subject certificate with the latest NotBefore, or null if none
        /// match. On a NotBefore tie the certificate seen first is kept, because the comparison
        /// skips candidates that are not strictly newer.
        /// </summary>
        static private X509Certificate2 EncryptionCertAccessor()
        {
            X509Certificate2 cert = null;

            foreach (X509Certificate2 candidate in _certAccessor())
            {
                if (candidate != null
                     && candidate.SubjectName != null
                     && candidate.SubjectName.Name != null
                     && CERT_NAME.Equals(candidate.SubjectName.Name))
                {
                    if (cert != null
                         && DateTime.Compare(cert.NotBefore.ToUniversalTime(), candidate.NotBefore.ToUniversalTime()) >= 0)
                    {
                        continue;
                    }

                    cert = candidate;
                }                
            }

            return cert;
        }

        /// <summary>
        /// Finds the certificate whose subject matches and whose SerialNumber string equals the
        /// serial recorded in the envelope, so data stays decryptable after a newer certificate is
        /// installed for encryption.
        /// </summary>
        static private X509Certificate2 DecryptionCertAccessor(string serialNumber)
        {
            foreach (X509Certificate2 candidate in _certAccessor())
            {
                if (candidate != null
                     && candidate.SubjectName != null
                     && candidate.SubjectName.Name != null
                     && CERT_NAME.Equals(candidate.SubjectName.Name)
                     && serialNumber == candidate.SerialNumber)
                {
                    return candidate;
                }
            }

            return null;
        }

        static public void SetCertAccessor(Func<X509Certificate2Collection> accessor)
        {
            _certAccessor = accessor;
        }

        static public void SetDefaultCertAccessors()
        {
            CertEncryption.SetCertAccessor(DefaultCertAccessor);
        }

        /// <summary>
        /// Encrypt plain text using the local machine's HPJAC cert.  The encrypted text is returned in XML.
        /// </summary>
        /// <param name="plainText">text to encrypt</param>
        static public string Encrypt(string plainText)
        {
            // Null and empty input come back unchanged and are never wrapped in XML, so Decrypt
            // also passes them straight through.
            if (String.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            EncryptedInfo info = DoEncrypt(plainText);

            if (info == null)
            {
                return null;
            }

            return XmlEncode(info.CipherText, info.Version, info.KeyCipherText);
        }

        /// <summary>
        /// SHA-256 of the value's bytes in the system default encoding, written as hex. The 32-byte
        /// hash becomes 95 characters with dashes, 64 after the dashes are removed, and is then cut
        /// to the first 25 characters.
        /// </summary>
        static public string GetHashString(string value)
        {
            string result = string.Empty;

            using (SHA256 sha = new SHA256CryptoServiceProvider())
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(value);
                result = BitConverter.ToString(sha.ComputeHash(bytes));
            }
            result = result.Replace("-", string.Empty);
            if (result.Length > 25)
            {
                result = result.Substring(0, 25);
            }
            return result;
        }

        /// <summary>
        /// Picks RSA or AES by UTF-8 byte length. For example, "hello" is 5 bytes and is
        /// RSA-encrypted directly, leaving KeyCipherText null, while a 200-byte string takes the
        /// AES branch. Any failure, including a missing certificate, is rethrown as
        /// CertEncryptionFailureException with the message prefixed.
        /// </summary>
        static public EncryptedInfo DoEncrypt(string plainText)
        {
            if (String.IsNullOrEmpty(plainText))
            {
                return null;
            }

            try
            {
                X509Certificate2 cert = EncryptionCertAccessor();

                if (cert == null)
                {
                    throw new CertEncryptionFailureException("Encryption certificate not found");
                }

                // The cast requires the certificate's public key to be an
                // RSACryptoServiceProvider; any other key type throws, and that exception is
                // rewrapped by the catch below.
                RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)cert.PublicKey.Key;

                if (rsa == null)
                {
                    throw new CertEncryptionFailureException("Public key not found in encryption certificate");
                }

                byte[] bytes = new UTF8Encoding().GetBytes(plainText);
                EncryptedInfo encrypted = null;

                if (bytes.Length <= MAX_RSA_SIZE)
                {
                    // The true argument selects OAEP padding, and decryption must use the same
                    // setting.
                    String cipherText = Convert.ToBase64String(rsa.Encrypt(bytes, true));

                    encrypted = new EncryptedInfo
                    {
                        CipherText = cipherText,
                        Version = cert.SerialNumber
                    };
                }
                else
                {
                    using (RijndaelManaged aes = new RijndaelManaged())
                    {
                        aes.KeySize = AES_KEY_SIZE_BITS;
                        aes.Padding = AES_PADDING;
                        aes.Mode = AES_CIPHER_MODE;

                        // generates Key and IV for us
                        aes.GenerateKey();  // 1st 16 bytes is Key
                        aes.GenerateIV();   // 2nd 16 bytes is IV

                        // Encrypt AES key and send it
                        byte[] encodedKey = EncodeAESKey(aes);
                        // Only the 32-byte IV-plus-key blob goes through RSA; the message body
                        // itself is AES-encrypted.
                        String encodedKeyCipherText = Convert.ToBase64String(rsa.Encrypt(encodedKey, true));

                        // Encrypt message and send it
                        String cipherText = AESEncrypt(aes, bytes);

                        encrypted = new EncryptedInfo
                        {
                            CipherText = cipherText,
                            Version = cert.SerialNumber,
                            KeyCipherText = encodedKeyCipherText
                        };
                    }
                }

                return encrypted;
            }
            catch (Exception e)
            {
                throw new CertEncryptionFailureException("Encryption failure: " + e.Message);
            }
        }

        /// <summary>
        /// Builds the blob as IV bytes followed by key bytes. With a 16-byte IV and a 16-byte key
        /// this gives 32 bytes, with the IV at offset 0 and the key at offset 16.
        /// </summary>
        static private byte[] EncodeAESKey(RijndaelManaged aes)
        {
            // aes.BlockSize == 128, but this is bits not bytes which is 16, 
            // so we need to encode IV first with 16 bytes size followed by Key's 16 bytes,
            // then encode all together
            byte[] encoded = new byte[aes.IV.Length + aes.Key.Length];
            aes.IV.CopyTo(encoded, 0);
            aes.Key.CopyTo(encoded, aes.IV.Length);
            return encoded;
        }

        static private string AESEncrypt(RijndaelManaged aes, byte[] bytes)
        {
            ICryptoTransform encryptor = aes.CreateEncryptor();

            string cipherText = null;
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                CryptoStream encryptStream = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
                encryptStream.Write(bytes, 0, bytes.Length); // encrypt it
                // FlushFinalBlock writes the PKCS7 padding block; without it the stream would lack
                // the final block, and the ToArray below would return incomplete cipher text.
                encryptStream.FlushFinalBlock();  // finalize the encryption

                cipherText = Convert.ToBase64String(msEncrypt.ToArray());
            }

            return cipherText;
        }

        static public string Decrypt(string cipherTextXml)
        {
            if (String.IsNullOrEmpty(cipherTextXml))
            {
                return cipherTextXml;
            }

            // Parse errors come out of LoadEncryptionInfoFromXml as
            // CertEncryptionFailureException, so info is never null here.
            EncryptedInfo info = LoadEncryptionInfoFromXml(cipherTextXml);

            return DoDecrypt(info.Version, info.CipherText, info.KeyCipherText);
        }

        /// <summary>
        /// Treats the input as bare RSA cipher text with no envelope, and decrypts it with the
        /// current encryption certificate because no serial number is given.
        /// </summary>
        static public string DoRSADecrypt(string cipherText)
        {
            return DoDecrypt(null, cipherText, null);
        }

        /// <summary>
        /// A null or empty serial falls back to the newest encryption certificate, and a null
        /// keyCipherText selects direct RSA decryption instead of the AES path. All exceptions,
        /// including this method's own, are rewrapped with an "Encryption failure: " prefix.
        /// </summary>
        static public string DoDecrypt(string serialNumber, string cipherText, string keyCipherText)
        {
            try
            {
                X509Certificate2 cert = null;

                if (String.IsNullOrEmpty(serialNumber))
                {
                    cert = EncryptionCertAccessor();
                }
                else
                {
                    cert = DecryptionCertAccessor(serialNumber);
                }

                if (cert == null)
                {
                    throw new CertEncryptionFailureException("Encryption certificate not found");
                }

                // Decryption needs the certificate's private key, which the process must be able
                // to read.
                RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)cert.PrivateKey;

                if (rsa == null)
                {
                    throw new CertEncryptionFailureException("Private key not found in encryption certificate");
                }

                String plainText = null;

                if (keyCipherText == null)
                {
                    plainText = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipherText), true));
                }
                else
                {
                    plainText = DoSymmetricDecrypt(cipherText, keyCipherText, rsa);
                }

                return plainText;
            }
            catch (Exception e)
            {
                throw new CertEncryptionFailureException("Encryption failure: " + e.Message);
            }
        }

        /// <summary>
        /// Reverses DoEncrypt's AES branch. The RSA-decrypted key blob must hold at least 32 bytes,
        /// or Array.Copy throws, and the error surfaces through DoDecrypt as
        /// CertEncryptionFailureException.
        /// </summary>
        static private string DoSymmetricDecrypt(string cipherText, string keyCipherText, RSACryptoServiceProvider rsaProvider)
        {
            string plainText = null;

            // decrypt the aes key first
            byte[] key = rsaProvider.Decrypt(Convert.FromBase64String(keyCipherText), true);

            using (RijndaelManaged aes = new RijndaelManaged())
            {
                aes.KeySize = AES_KEY_SIZE_BITS;
                aes.Padding = AES_PADDING;
                aes.Mode = AES_CIPHER_MODE;

                byte[] skey = new byte[AES_KEY_SIZE_BYTES];
                byte[] iv = new byte[AES_IV_SIZE_BYTES];

                // first AES_KEY_SIZE_BYTES contains the IV
                Array.Copy(key, 0, iv, 0, AES_KEY_SIZE_BYTES);

                // second AES_KEY_SIZE_BYTES contains the shared key
                Array.Copy(key, AES_KEY_SIZE_BYTES, skey, 0, AES_KEY_SIZE_BYTES);

                aes.Key = skey;
                aes.IV = iv;

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    MemoryStream msDecrypt = null;
                    CryptoStream csDecrypt = null;
                    StreamReader srDecrypt = null;

                    try
                    {
                        msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText));
                        csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
                        srDecrypt = new StreamReader(csDecrypt, Encoding.UTF8);

                        plainText = srDecrypt.ReadToEnd();
                    }
                    finally
                    {
                        // Closes only the outermost object that was created, because closing a
                        // StreamReader or CryptoStream also closes the stream it wraps.
                        if (srDecrypt != null)
                        {
                            srDecrypt.Close();
                        }
                        else if (csDecrypt != null)
                        {
                            csDecrypt.Close();
                        }
                        else if (msDecrypt != null)
                        {
                            msDecrypt.Close();
                        }
                    }
                }
            }

            return plainText;
        }

        /// <summary>
        /// Accepts exactly one root element, so an XML declaration or comment before the root fails
        /// the count check; XmlEncode omits the declaration for this reason. Each failed check
        /// throws, and the catch rewraps it with a parse-failure prefix.
        /// </summary>
        static public EncryptedInfo LoadEncryptionInfoFromXml(string cipherTextXml)
        {
            Action<bool> Ensure = (cond) =>
            {
                if (!cond)
                {
                    throw new CertEncryptionFailureException("Format error in encoded item");
                }
            };

            EncryptedInfo info = new EncryptedInfo();

            try
            {
                // Clearing XmlResolver stops LoadXml from resolving external entities or DTDs
                // named in the input.
                XmlDocument doc = new XmlDocument() { XmlResolver = null };
                doc.LoadXml(cipherTextXml);
                Ensure(doc != null);
                Ensure(doc.ChildNodes != null);
                Ensure(doc.ChildNodes.Count == 1);

                XmlNode item = doc.ChildNodes[0];

                Ensure(item.Name.Equals(XML_ITEM));
                Ensure(item.ChildNodes.Count == 2 || item.ChildNodes.Count == 3);

                XmlNode version = item.ChildNodes[0];

                Ensure(version.Name.Equals(XML_VERSION));
                info.Version = version.InnerText;
                Ensure(!String.IsNullOrEmpty(info.Version));

                XmlNode second = item.ChildNodes[1];
                XmlNode value = null;

                // An ext element means the AES path was used, so three children are then required;
                // without it exactly two are required.
                if (second.Name.Equals(XML_EXT))
                {
                    Ensure(item.ChildNodes.Count == 3);
                    value = item.ChildNodes[2];

                    info.KeyCipherText = second.InnerText;
                    Ensure(!String.IsNullOrEmpty(info.KeyCipherText));
                }
                else
                {
                    Ensure(item.ChildNodes.Count == 2);
                    value = second;
                }

                Ensure(value.Name.Equals(XML_VALUE));
                info.CipherText = value.InnerText;
                Ensure(!String.IsNullOrEmpty(info.CipherText));

                return info;
            }
            catch (Exception e)
            {
                throw new CertEncryptionFailureException("Encoded item parse failure:" + e.Message);
            }
        }

        #region Other datatypes

        /// <summary>
        /// The lambda runs only for non-null input, because Encrypt&lt;T&gt; returns null before
        /// calling it.
        /// </summary>
        static public string Encrypt(Int32? plainValue)
        {
            // ToString uses the current culture; decimals are written with the invariant culture
            // to match the invariant parse on read.
            return Encrypt<Int32?>(plainValue, v => v.ToString());
        }

        static public string Encrypt(decimal? plainValue)
        {
            return Encrypt<decimal?>(plainValue, v => v.Value.ToString(CultureInfo.InvariantCulture));
        }

        static public string Encrypt(bool? plainValue)
        {
            return Encrypt<bool?>(plainValue, v => v.ToString());
        }

        static public string Encrypt(Guid? plainValue)
        {
            return Encrypt<Guid?>(plainValue, v => v.ToString());
        }

        static public string Encrypt(DateTime? plainValue)
        {
            // DateTime is stored as invariant-culture ticks, and the Kind is not stored;
            // DecryptToUtcDateTime always rebuilds the value as UTC.
            return Encrypt<DateTime?>(plainValue, v => v.Value.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns null for null input, without calling the encoder or producing XML.
        /// </summary>
        static private string Encrypt<T>(T plainValue, Func<T, string> encoder)
        {
            if (plainValue == null)
            {
                return null;
            }

            return Encrypt(encoder(plainValue));
        }

        /// <summary>
        /// Values are parsed with the invariant culture, matching how decimals and DateTime ticks
        /// are written.
        /// </summary>
        static public Int32? DecryptToInt(Object cipherValue)
        {
            return Decrypt<Int32?>(cipherValue, v => HandleParseErrors(() => Int32.Parse(v, CultureInfo.InvariantCulture)));
        }

        static public Int64? DecryptToLong(Object cipherValue)
        {
            return Decrypt<Int64?>(cipherValue, v => HandleParseErrors(() => Int64.Parse(v, CultureInfo.InvariantCulture)));
        }

        static public decimal? DecryptToDecimal(Object cipherValue)
        {
            return Decrypt<decimal?>(cipherValue, v => HandleParseErrors(() => decimal.Parse(v, CultureInfo.InvariantCulture)));
        }

        static public bool? DecryptToBool(Object cipherValue)
        {
            return Decrypt<bool?>(cipherValue, v => HandleParseErrors(() => bool.Parse(v)));
        }

        static public Guid? DecryptToGuid(Object cipherValue)
        {
            // Any Guid string form that the Guid constructor accepts works here, including the
            // default "D" form that Guid.ToString writes.
            return Decrypt<Guid?>(cipherValue, v => HandleParseErrors(() => new Guid(v)));
        }

        static public DateTime? DecryptToUtcDateTime(Object cipherValue)
        {
            return Decrypt<DateTime?>(cipherValue, v => HandleParseErrors(() => new DateTime(long.Parse(v, CultureInfo.InvariantCulture), DateTimeKind.Utc)));
        }

        /// <summary>
        /// Null or DBNull returns default(T), which is null for the nullable types used here. Any
        /// other object is converted with ToString and decrypted. An empty string decrypts to an
        /// empty string, which then fails parsing and throws CertEncryptionFailureException.
        /// </summary>
        static private T Decrypt<T>(Object cipherValue, Func<string, T> parseMethod)
        {
            if (cipherValue == null || cipherValue.Equals(DBNull.Value))
            {
                return default(T);
            }

            string plainValue = Decrypt(cipherValue.ToString());

            return parseMethod(plainValue);
        }

        /// <summary>
        /// Wraps parse exceptions, such as a FormatException or OverflowException, as
        /// CertEncryptionFailureException, so callers of the typed Decrypt methods see a single
        /// exception type.
        /// </summary>
        static private T HandleParseErrors<T>(Func<T> parseMethod)
        {
            try
            {
                return parseMethod();
            }
            catch (Exception e)
            {
                throw new CertEncryptionFailureException("Decryption failure: " + e.Message);
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Writes &lt;item&gt;&lt;version&gt;serial&lt;/version&gt;[&lt;ext&gt;wrapped
        /// key&lt;/ext&gt;]&lt;value&gt;cipher&lt;/value&gt;&lt;/item&gt; without a declaration.
        /// The ext element is written only when keyCipherText is non-empty, which matches the
        /// two-or-three-child rule in LoadEncryptionInfoFromXml.
        /// </summary>
        static private string XmlEncode(string cipherText, string serialNumber, string keyCipherText)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            StringBuilder builder = new StringBuilder();
            settings.OmitXmlDeclaration = true;

            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                if (writer == null)
                {
                    return null;
                }

                writer.WriteStartElement(XML_ITEM);
                writer.WriteStartElement(XML_VERSION);
                writer.WriteString(serialNumber);
                writer.WriteEndElement();

                if (!String.IsNullOrEmpty(keyCipherText))
                {
                    writer.WriteStartElement(XML_EXT);
                    writer.WriteString(keyCipherText);
                    writer.WriteEndElement();
                }

                writer.WriteStartElement(XML_VALUE);
                writer.WriteString(cipherText);
                writer.WriteEndElement();

                writer.Flush();
            }

            return builder.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Holds information needed to securely encrypt a symmetric key and the non-symmetric encrypted cipher text.
    /// </summary>
    public class EncryptedInfo
    {
        /// <summary>
        /// Holds the certificate serial number that selects the decryption certificate.
        /// </summary>
        public String Version {get; set;}
        public String CipherText { get; set; }
        /// <summary>
        /// Holds the Base64 RSA-encrypted IV-plus-key blob when the AES path was used, and stays
        /// null for direct RSA encryption; DoDecrypt uses that null to choose the decryption path.
        /// </summary>
        public String KeyCipherText { get; set; }
    }
}
