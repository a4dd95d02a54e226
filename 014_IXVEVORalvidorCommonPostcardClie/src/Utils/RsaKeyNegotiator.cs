using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using IXVEVO.Ralvidor.Common.PostcardClient.Exceptions;
using IXVEVO.Ralvidor.Common.PostcardClient.Schema;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Helpers;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Negotiators;
using IXVEVO.Ralvidor.Common.Utility;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    /// <summary>
    /// KeyNegotiator to use RSA as means of key exchange
    /// </summary>
    public class RsaKeyNegotiator : IKeyNegotiator
    {
        /// <summary>
        /// SupportedDomain.
        /// </summary>
        private static PostcardDomain SupportedDomain = PostcardDomain.CertificateModel;

        /// <summary>
        /// tracer.
        /// </summary>
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(RsaKeyNegotiator));

        /// <summary>
        /// Member Variables.
        /// </summary>
        private IIntegrityValidator integrityValidator;

        private IPostcardCipher postcardCipher;

        private IPostcardEntityRepository postcardEntityRepo;

        /*
         * OID for RSA encryption as defined in RFC-3279 and as mentioned at the link http://msdn.microsoft.com/en-us/library/ms684081
         */
        private const string rsaOidSignature = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8A";

        /// <summary>
        /// These static paths are shared by every instance in the process. Any path left null makes
        /// its key or certificate come from the LocalMachine My store instead of a file.
        /// </summary>
        internal static string certPath = null;
        internal static string privateKeyPath = null;
        internal static string serverPublicKey = null;
        internal static string serverCert = null;

        /// <summary>
        /// constructor requiring all dependencies
        /// </summary>
        /// <param name="postcardCipher"></param>
        /// <param name="integrityValidator"></param>
        /// <param name="postcardEntityRepo"></param>
        public RsaKeyNegotiator(IPostcardCipher postcardCipher, IIntegrityValidator integrityValidator, IPostcardEntityRepository postcardEntityRepo)
        {
            // All three dependencies are required, so a null one fails here rather than at first
            // use.
            Guard.ArgumentNotNull(postcardCipher, "postcardCipher");
            Guard.ArgumentNotNull(integrityValidator, "integrityValidator");
            Guard.ArgumentNotNull(postcardEntityRepo, "postcardEntityRepo");
            this.postcardCipher = postcardCipher;
            this.integrityValidator = integrityValidator;
            this.postcardEntityRepo = postcardEntityRepo;
        }

        /// <summary>
        /// loads private key from the pem file on the disk
        /// </summary>
        /// <returns></returns>
        public RsaKeyParameters LoadPrivateKey()
        {
            try
            {
                // if path is null then get the private key from windows cert store
                if (privateKeyPath == null)
                {
                    AsymmetricCipherKeyPair key;
                    // Uses the private key of the first store certificate matching the Jam CN. A
                    // missing certificate throws here, and the catch below wraps it in
                    // PostcardException.
                    key = DotNetUtilities.GetKeyPair(PostcardHelper.GetPostcardCert(postcardEntityRepo.PostcardJamCertificateCN).PrivateKey);
                    return key.Private as RsaKeyParameters;
                }

                using (TextReader textReader = File.OpenText(privateKeyPath))
                {
                    // The PEM must parse to a key pair, or the cast fails. A non-RSA pair yields
                    // null from the as-cast.
                    var key = (AsymmetricCipherKeyPair)new PemReader(textReader).ReadObject();
                    return key.Private as RsaKeyParameters;
                }
            }
            catch (IOException e)
            {
                tracer.ErrorMsg("IOException occurred while loading private key.", e);
                throw new PostcardException(e.Message, e);
            }
            catch (Exception e)
            {
                // This catch-all means callers of this method only ever see PostcardException.
                tracer.ErrorMsg("Exception occurred while loading private key.", e);
                throw new PostcardException(e.Message, e);
            }
        }

        /// <summary>
        /// loads public key from the pem file or from the server certificate in the cert store.
        /// </summary>
        /// <returns></returns>
        public RsaKeyParameters LoadPublicKey()
        {
            try
            {
                // A null serverPublicKey means the server certificate is read from the store.
                // Otherwise the value is the path to a PEM public key file.
                if (serverPublicKey == null)
                {
                    string restructuredPublicKey = Convert.ToBase64String(PostcardHelper.GetPostcardCert(postcardEntityRepo.PostcardServerCertificateCN).PublicKey.EncodedKeyValue.RawData);
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("-----BEGIN PUBLIC KEY-----");
                    // The prefix is 32 characters, a multiple of 4, so the two base64 strings join
                    // without a gap. The joined text decodes as the prefix bytes followed directly
                    // by the key bytes.
                    builder.AppendLine(rsaOidSignature + restructuredPublicKey);
                    builder.AppendLine("-----END PUBLIC KEY-----");
                    using (StringReader textReader = new StringReader(builder.ToString()))
                    {
                        var publicKeyParameter = (RsaKeyParameters)new PemReader(textReader).ReadObject();
                        return publicKeyParameter;
                    }
                }
                else
                {
                    using (TextReader textReader = File.OpenText(serverPublicKey))
                    {
                        var publicKeyParameter = (RsaKeyParameters)new PemReader(textReader).ReadObject();
                        return publicKeyParameter;
                    }
                }
            }
            catch (IOException e)
            {
                tracer.ErrorMsg("Exception occurred while loading public key: " + e);
                throw new PostcardException(e.Message, e);
            }
        }

        /// <summary>
        /// Builds a public key from the given bytes
        /// </summary>
        /// <param name="key">byte[]</param>
        /// <returns>RsaKeyParameters</returns>
        public static RsaKeyParameters LoadPublicKey(byte[] key)
        {
            try
            {
                // PublicKeyFactory expects a DER-encoded SubjectPublicKeyInfo. A non-RSA key fails
                // the cast with an unwrapped InvalidCastException.
                var publicKeyParameter = (RsaKeyParameters)PublicKeyFactory.CreateKey(key);
                return publicKeyParameter;
            }
            catch (IOException e)
            {
                tracer.ErrorMsg("Exception occurred while loading public key: " + e);
                throw new PostcardException(e.Message, e);
            }
        }

        /// <summary>
        /// generates keys and signatures and returns relevant as PostcardContent
        /// </summary>
        /// <param name="salt"></param>
        /// <returns></returns>
        public PostcardContent GenerateKeysAndSignatures(byte[] salt)
        {
            // The salt is both the secret sent to the receiver and the HMAC key, so null or empty
            // is rejected.
            if (salt == null || 0 == salt.Length)
            {
                tracer.ErrorMsg("AV0, GenerateKeysAndSignatures has no salt");
                throw new PostcardException("Invalid Salt: Null or Empty");
            }

            PostcardContent postcardContent = new PostcardContent();

            try
            {
                string cert = null;
                if (certPath == null)
                {
                    // relative path is null then get the x509Certificate2 from the cert store
                    var x509Certificate2 = PostcardHelper.GetPostcardCert(postcardEntityRepo.PostcardJamCertificateCN);
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine("-----BEGIN CERTIFICATE-----");
                    stringBuilder.AppendLine(Convert.ToBase64String(x509Certificate2.Export(X509ContentType.Cert), Base64FormattingOptions.None));
                    stringBuilder.AppendLine("-----END CERTIFICATE-----");

                    cert = stringBuilder.ToString();
                    // Removing line breaks keeps PemCertificate on one line. JSON serialization
                    // would otherwise escape them into characters that Canonize does not strip.
                    cert = cert.Replace("\r\n", String.Empty);
                }
                else
                {
                    string[] certificate = File.ReadAllLines(certPath);
                    // Joining the lines with no separator gives the same single-line form as the
                    // store branch.
                    cert = String.Join(null, certificate);
                }

                EntitySignature entitySignature = new EntitySignature
                {
                    PemCertificate = cert
                };
                // Produces 32 lowercase hex characters. The same id names both the PostcardKey and
                // the signed info.
                string keyId = Guid.NewGuid().ToString().Replace("-", String.Empty);
                RSACipherKey rsaCipherKey = new RSACipherKey();
                // KeyData below is the salt passed through postcardCipher.Encrypt with this server
                // public key.
                rsaCipherKey.SetPublicKey(LoadPublicKey());

                //canonize entitySignature
                string canonizedhEntitySignature = PostcardHelper.Canonize(JsonConvert.SerializeObject(entitySignature));

                X509Certificate2 serverCertificate = null;
                if (serverCert == null)
                {
                    // The receiver compares ServerPublicKeyId with its own certificate serial, so
                    // this has to be the receiver's certificate.
                    serverCertificate = PostcardHelper.GetPostcardCert(postcardEntityRepo.PostcardServerCertificateCN);
                }
                else
                {
                    // serverCert is treated as a certificate file path.
                    serverCertificate = new X509Certificate2(serverCert);
                }

                // ServerPublicKeyId is the serial with its first two characters removed, so
                // "00A1B2C3" gives "A1B2C3". A serial shorter than two characters throws.
                // EntitySignatureValidation is the HMAC-SHA256 of the canonized EntitySignature,
                // keyed by the salt.
                KeyAgreement keyAgreement = new KeyAgreement
                {
                    RsaKemValue = new RsaKem
                    {
                        KeyData = Convert.ToBase64String(postcardCipher.Encrypt(salt, rsaCipherKey)),
                        ServerPublicKeyId = serverCertificate.GetSerialNumberString().Remove(0, 2),
                        EntitySignatureValidation = Convert.ToBase64String(GenerateSignature(Encoding.UTF8.GetBytes(canonizedhEntitySignature), salt))
                    }
                };

                // The domain must equal SupportedDomain, or the receiving side never picks this
                // key up.
                PostcardKey postcardKey = new PostcardKey
                {
                    KeyId = keyId,
                    Domain = PostcardDomain.CertificateModel.Value,
                    KeyAgreementValue = keyAgreement,
                    EntitySignatureValue = entitySignature
                };

                PostcardSignedInfo postcardSignedInfo = new PostcardSignedInfo();
                postcardSignedInfo.ApplicationId = "1"; //Constant Value as mentioned in the Schema Document.
                postcardSignedInfo.KeyId = keyId;
                postcardSignedInfo.Keys.Add(postcardKey);
                postcardContent.PostcardSignedInfoValue = postcardSignedInfo;
            }
            catch (IOException e)
            {
                // Only IOException is wrapped; other failures propagate unchanged.
                tracer.ErrorMsg("AV0, GenerateKeysAndSignatures caught exception=e.Message", null, e.Message);
                throw new PostcardException(e.Message, e);
            }
            return postcardContent;
        }

        /// <summary>
        /// Generates and validates sign
        /// </summary>
        /// <param name="postcardContent"></param>
        /// <returns></returns>
        /*
         1. Confirm we are able to support the Crypto Domain(s), else throw an error
         2. Fetch the header, signed-info, rsa-kem, signatures
         3. Fetch the server's certificate from the devices cert-store
         4. Check if ServerPubKeyID = Server's cert-ID || throw unauthorized_device
         5. If not, retrieve the server's pub key, who's ID=ServerPubKeyID
         6. Decrypt with the private key, the rsa-kem inserted by the client
         7. Generate a hash of the signed-info, and check if the signed-info signature can be verified with the cert-pub-key*/

        public byte[] ValidateKeysAndGenerateSalt(PostcardContent postcardContent)
        {
            // Each step depends on the one before. The domain check ensures a supported key
            // exists, the key id check gates loading the private key, and the decrypted salt
            // becomes the HMAC key below.
            VerifySupportedCryptoDomain(postcardContent);
            CipherData cipherData = GetRSAKEMCipherData(postcardContent);
            ICipherKey key = VerifyServerPublicKeyAndLoadServerPrivateKey(cipherData);
            byte[] salt = postcardCipher.Decrypt(cipherData, key);
            tracer.DebugMsg("salt derived from request: " + salt.ToString() + "of size: " + salt.Length + "bytes");

            /*
             * The Following sequence MUST be maintained. The Device's signature is required for properly populating the cipher key,
             * the key is required for generating the knownMessageHash, the known source hash itself is janky, and so the same hash signature
             * cannot be used for key derivation and validation
             */
            SignatureData deviceSignatureData = PopulateDeviceSignatureData(postcardContent);
            if (null == deviceSignatureData)
            {
                string msg = "device Signature Data returned from Populate Device Signature Data was null unexpectedly.";
                tracer.ErrorMsg(msg);
                throw new PostcardException(msg);
            }
            // If the decrypted salt differs from the sender's, the HMAC differs and the next call
            // throws.
            deviceSignatureData.SetKey(salt);
            VerifyDeviceSignature(deviceSignatureData);

            KeySignatureData keySignatureData = PopulateKeySignatureData(postcardContent);
            // Checks the Hash field against the canonized signed info before any RSA verification
            // happens.
            KeySignatureData postcardSignatureData = PopulatePostcardSignatureData(postcardContent);
            // The RSA check uses the certificate carried in the matching PostcardKey.
            // PopulateKeySignatureData returns null when no signature KeyId matches a key.
            postcardSignatureData.SetKey(keySignatureData.GetKey());
            VerifyKeySignature(postcardSignatureData);

            // The salt is returned only after all three checks pass; any failure throws.
            return salt;
        }

        /// <summary>
        /// Checks if we have support for the cryptoDomain specified in the request
        /// </summary>
        /// <param name="postcardContent"></param>
        private static void VerifySupportedCryptoDomain(PostcardContent postcardContent)
        {
            bool noSupport = false;
            foreach (PostcardKey key in postcardContent.PostcardSignedInfoValue.Keys.ToList())
            {
                // Passes when at least one key carries the supported domain. Keys with other
                // domains may appear alongside it.
                if (SupportedDomain.Value == key.Domain)
                {
                    noSupport = true;
                }
            }
            if (!noSupport)
            {
                tracer.ErrorMsg("Supported crypto domain;" + SupportedDomain + " doest not exists in request");
                throw new UnsupportedCryptoDomainException();
            }
        }

        /// <summary>
        /// fetches the RSA info from the RSA-KEM in the request, and DeviceHash
        /// </summary>
        /// <param name="postcardContent"></param>
        /// <returns></returns>
        private static CipherData GetRSAKEMCipherData(PostcardContent postcardContent)
        {
            PostcardRSAKEMCipherData rsakemcd = null;
            foreach (PostcardKey key in postcardContent.PostcardSignedInfoValue.Keys.ToList())
            {
                // The first supported key wins. The method returns null when none matches.
                if (SupportedDomain.Value == key.Domain) //VERY IMPORTANT AS THIS CHECK IS ALREAADY DONE
                {
                    rsakemcd = new PostcardRSAKEMCipherData();
                    rsakemcd.SetKeyData((Convert.FromBase64String((key.KeyAgreementValue.RsaKemValue.KeyData))));
                    rsakemcd.SetServerPublicKeyId(key.KeyAgreementValue.RsaKemValue.ServerPublicKeyId);
                    rsakemcd.SetDeviceGeneratedSignature(key.KeyAgreementValue.RsaKemValue.EntitySignatureValidation);
                    break;
                }
            }
            return rsakemcd;
        }

        /// <summary>
        /// fetches the ServerMetadata and returns the necessary signature data to verify server integrity
        /// </summary>
        /// <param name="postcardContent"></param>
        /// <returns></returns>
        private static SignatureData PopulateDeviceSignatureData(PostcardContent postcardContent)
        {
            SignatureData sigData = null;
            foreach (PostcardKey key in postcardContent.PostcardSignedInfoValue.Keys.ToList())
            {
                // There is no break, so with several supported keys the last one supplies the
                // data.
                if (SupportedDomain.Value == key.Domain)
                {
                    string entitySignatureValueInJSON = JsonConvert.SerializeObject(key.EntitySignatureValue);
                    tracer.DebugMsg("Device Signature in the request: " + entitySignatureValueInJSON);
                    string deviceSignatureContent = PostcardHelper.Canonize(entitySignatureValueInJSON);
                    tracer.DebugMsg("canonized deviceSignature: " + deviceSignatureContent);
                    sigData = new SignatureData();
                    sigData.SetData(Encoding.UTF8.GetBytes(deviceSignatureContent));
                    // The key is not set here; the caller sets it to the decrypted salt.
                    sigData.SetSignatureToBeVerified(Convert.FromBase64String(key.KeyAgreementValue.RsaKemValue.EntitySignatureValidation));
                }
            }
            return sigData;
        }

        /// <summary>
        /// fetches the sigantures list and returns the appropriate signature data to verify the postcard integrity
        /// </summary>
        /// <param name="postcardContent"></param>
        /// <returns></returns>
        private static KeySignatureData PopulateKeySignatureData(PostcardContent postcardContent)
        {
            KeySignatureData keySigData = null;
            /*
             * This list iteration is required because the application must look for the key signature which has the support for 
             * Crypto Domain specified in the Request Header
             */
            foreach (Signatures signature in postcardContent.SignaturesValue.ToList())
            {
                foreach (PostcardKey key in postcardContent.PostcardSignedInfoValue.Keys.ToList())
                {
                    // A null key.KeyId throws here. A matching key with an unsupported domain
                    // aborts the whole validation rather than being skipped.
                    if (key.KeyId.Equals(signature.KeyId, StringComparison.OrdinalIgnoreCase))
                    {
                        if (SupportedDomain.Value == key.Domain)
                        {
                            keySigData = new KeySignatureData();
                            // The caller uses only the key from this object. Its signed data comes
                            // from PopulatePostcardSignatureData instead.
                            keySigData.SetData(Encoding.UTF8.GetBytes(PostcardHelper.Canonize(JsonConvert.SerializeObject(postcardContent.PostcardSignedInfoValue))));
                            // The key bytes are the UTF-8 PEM text of the certificate, later
                            // parsed by DerivePublicKeyFromCertificate.
                            keySigData.SetKey(Encoding.UTF8.GetBytes(key.EntitySignatureValue.PemCertificate));
                            keySigData.SetSignatureToBeVerified(Convert.FromBase64String(signature.Signature));
                            keySigData.KeyId = key.KeyId;
                        }
                        else
                        {
                            tracer.ErrorMsg("key signatures generated with unsupported crypto domain.");
                            throw new UnsupportedCryptoDomainException();
                        }
                    }
                }
            }
            return keySigData;
        }

        /// <summary>
        /// fetches the hash of the postcard with proper validation so that the PostcardSignedInfo itself can be validated using the signature
        /// </summary>
        /// <param name="postcardContent"></param>
        /// <returns></returns>
        private static KeySignatureData PopulatePostcardSignatureData(PostcardContent postcardContent)
        {
            string postcardSignedInfo = PostcardHelper.Canonize(JsonConvert.SerializeObject(postcardContent.PostcardSignedInfoValue));
            tracer.InfoMsg("canonized signed info: " + postcardSignedInfo);
            // SHA-256, so Hash must decode to the same 32 bytes.
            byte[] computedHash = GenerateHash(postcardSignedInfo);
            tracer.DebugMsg("Postcard Hash generated: " + Convert.ToBase64String(computedHash) + ", of size: " + computedHash.Length + " bytes");

            // Hash is base64; a value that is not valid base64 throws FormatException rather than
            // InvalidSignatureException.
            if (!computedHash.SequenceEqual(Convert.FromBase64String(postcardContent.Hash)))
            {
                tracer.ErrorMsg("hash validation failed.");
                throw new InvalidSignatureException();
            }

            KeySignatureData keySigData = new KeySignatureData();
            keySigData.SetData(computedHash);
            // Takes the first signature regardless of its KeyId. An empty list throws.
            keySigData.SetSignatureToBeVerified(Convert.FromBase64String(postcardContent.SignaturesValue.First().Signature));

            return keySigData;
        }

        /// <summary>
        /// Generates a hash of the input as a byte array
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static byte[] GenerateHash(string input)
        {
            byte[] computedHash = null;
            using (SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider())
            {
                try
                {
                    // Encoding.GetBytes throws ArgumentNullException on a null string, which is
                    // wrapped here.
                    computedHash = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
                }
                catch (ArgumentNullException argEx)
                {
                    tracer.ErrorMsg("Exception while generating hash: " + argEx);
                    throw new PostcardException(argEx.Message, argEx);
                }
            }
            return computedHash;
        }

        /// <summary>
        /// Generates the HMAC of the content passed using the given key.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static byte[] GenerateSignature(byte[] content, byte[] key)
        {
            byte[] encoded = null;
            try
            {
                var keyParam = new KeyParameter(key);
                // HMAC-SHA256 gives 32 bytes for any key length.
                var hmacObj = MacUtilities.GetMac("HmacSHA256");
                hmacObj.Init(keyParam);
                hmacObj.BlockUpdate(content, 0, content.Length);
                encoded = MacUtilities.DoFinal(hmacObj);
            }
            catch (Exception ex)
            {
                tracer.ErrorMsg("Exception while generating signature: " + ex);
                throw new PostcardException(ex.Message, ex);
            }
            return encoded;
        }

        /// <summary>
        /// Returns a RSA instance of the public key using the RSAParameters list of the certificate passed.
        /// </summary>
        /// <param name="keySignatureBytes"></param>
        /// <returns></returns>
        private static RsaKeyParameters DerivePublicKeyFromCertificate(byte[] keySignatureBytes)
        {
            var certificate = new X509Certificate2(keySignatureBytes);
            // The public key must be exposed as RSACryptoServiceProvider, or this cast throws.
            RSAParameters rsaCertPubKey = ((RSACryptoServiceProvider)certificate.PublicKey.Key).ExportParameters(false);
            // The modulus is read as unsigned. The exponent uses the two's-complement constructor,
            // which is positive for the common bytes 01 00 01, that is 65537.
            return new RsaKeyParameters(false, new Org.BouncyCastle.Math.BigInteger(1, rsaCertPubKey.Modulus), new Org.BouncyCastle.Math.BigInteger(rsaCertPubKey.Exponent));
        }

        /// <summary>
        /// Returns the ServerCert / Public key based on the ServerPublicKeyId available in the request, which would be decrypted using the prviate key obatined from
        /// loadPrivateKey(). If the ID does not match throws a PostcardException
        /// </summary>
        /// <param name="cipherData"></param>
        /// <returns></returns>
        private ICipherKey VerifyServerPublicKeyAndLoadServerPrivateKey(CipherData cipherData)
        {
            // A null argument casts to null, so a null key is returned. Any other CipherData
            // subtype throws InvalidCastException here.
            PostcardRSAKEMCipherData postcardCipherData = (PostcardRSAKEMCipherData)cipherData;
            if (null == postcardCipherData)
            {
                return null;
            }

            RSACipherKey cipherKey = new RSACipherKey();
            try
            {
                X509Certificate2 serverCertificate = null;
                // The receiver checks the id against its own certificate: the certPath file when
                // set, otherwise the Jam CN from the store.
                if (certPath == null)
                {
                    serverCertificate = PostcardHelper.GetPostcardCert(postcardEntityRepo.PostcardJamCertificateCN);

                }
                else
                {
                    serverCertificate = new X509Certificate2(certPath);
                }
                // Same transformation as the sender: drop the first two serial characters, then
                // compare ignoring case.
                string postcardKeyId = serverCertificate.GetSerialNumberString().Remove(0, 2);
                string serverPublicKeyId = postcardCipherData.GetServerPublicKeyId();
                if (!postcardKeyId.Equals(serverPublicKeyId, StringComparison.OrdinalIgnoreCase))
                {
                    // A mismatch throws a PostcardException with no message, and nothing is logged
                    // first.
                    throw new PostcardException();
                }
                // The private key is loaded only after the key id matches.
                cipherKey.SetPrivateKey(this.LoadPrivateKey());
            }
            catch (IOException e)
            {
                tracer.ErrorMsg("Exception occurred while loading private key: {}", e);
                throw new PostcardException(e.Message, e);
            }
            return cipherKey;
        }

        /// <summary>
        /// VerifyDeviceSignature * one of the sanity checks recommended by AV0
        /// </summary>
        /// <param name="deviceSignatureData"></param>
        private static void VerifyDeviceSignature(SignatureData deviceSignatureData)
        {
            byte[] computedDeviceSignature = GenerateSignature(deviceSignatureData.GetData(), deviceSignatureData.GetKey());
            // The comparison runs in constant time, so response timing does not reveal how many
            // leading bytes matched.
            if (!Org.BouncyCastle.Utilities.Arrays.ConstantTimeAreEqual(computedDeviceSignature, deviceSignatureData.GetSignatureToBeVerified()))
            {
                tracer.ErrorMsg("Device signature validation failed. Device signature generated: " + Convert.ToBase64String(computedDeviceSignature) +
                ", Device signature received: " + Convert.ToBase64String(deviceSignatureData.GetSignatureToBeVerified()));
                throw new InvalidSignatureException();
            }
        }

        /// <summary>
        /// Verifies if the device app can indeed put up a server with the said public key and crypto domain
        /// </summary>
        /// <param name="keySignatureData"></param>
        private void VerifyKeySignature(KeySignatureData keySignatureData)
        {
            ByteArrayCipherData cipherData = new ByteArrayCipherData();
            // The data is the SHA-256 hash of the canonized signed info, not the text itself.
            cipherData.SetCipherData(keySignatureData.GetData());

            RSACipherKey cipherKey = new RSACipherKey();
            cipherKey.SetPublicKey(DerivePublicKeyFromCertificate(keySignatureData.GetKey()));

            // The signature check itself is delegated to the injected integrityValidator.
            integrityValidator.ValidateKeySignature(cipherData, cipherKey, keySignatureData.GetSignatureToBeVerified());
        }
    }
}
