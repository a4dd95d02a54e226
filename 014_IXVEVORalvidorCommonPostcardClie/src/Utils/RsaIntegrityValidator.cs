/*
 * Builds and checks hash-and-signature pairs for postcard content using two schemes. For
 * shared-key messages, the text is UTF-8 encoded and hashed with SHA-256. The base64 hash is
 * compared to the supplied one, and then an HMAC-SHA256 of the raw hash bytes under the shared key
 * is base64 encoded and compared in constant time. For key negotiation, the hash is signed with
 * RSA-PSS (SHA-256, 16-byte salt) using a device private key. That key is read from a PEM file
 * when PrivateKeyPath is set, otherwise from a certificate located through the repository.
 * Verification of negotiation signatures uses the public key of an RSACipherKey.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using IXVEVO.Ralvidor.Common.PostcardClient.Exceptions;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Helpers;
using IXVEVO.Ralvidor.Common.Utility;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    public class RsaIntegrityValidator : IIntegrityValidator
    {
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(RsaIntegrityValidator));

        /// <summary>
        /// Selects the private key source in GenerateKeySignature: null means the certificate found
        /// by the repository's certificate CN, any other value is read as a PEM file path.
        /// </summary>
        string privateKeyPath;

        /// <summary>
        /// Used only in GenerateKeySignature, to supply the certificate CN when no PEM path is set.
        /// </summary>
        IPostcardEntityRepository postcardEntityRepo;

        internal string PrivateKeyPath
        {
            get
            {
                return privateKeyPath;
            }
            set
            {
                privateKeyPath = value;
            }
        }

        /// <param name="postcardEntityRepo">instance of IPostcardEntityRepository</param>
        public RsaIntegrityValidator(IPostcardEntityRepository postcardEntityRepo)
        {
            Guard.ArgumentNotNull(postcardEntityRepo, "postcardEntityRepo");
            this.postcardEntityRepo = postcardEntityRepo;
        }

        /// <summary>
        /// This compares the hash and signatures.
        /// </summary>
        /// <param name="inputContent">the input content</param>
        /// <param name="key">the key with which signature will be compared</param>
        /// <param name="postcardSignatureToBeValidated">Signature and hash to be validated against the input content.</param>
        /// <exception cref="InvalidSignatureException">Throws InvalidSignatureException if signature or hash fails.</exception>
        /// <exception cref="PostcardException">Throws PostcardException if parameters are invalid.</exception>
        public void ValidateHashAndSignature(string inputContent, byte[] key, PostcardSignature postcardSignatureToBeValidated)
        {
            if (String.IsNullOrEmpty(inputContent))
            {
                throw new PostcardException("input Content invalid.");
            }

            if (key == null || key.Length == 0)
            {
                throw new PostcardException("key invalid.");
            }

            if (postcardSignatureToBeValidated == null)
            {
                throw new PostcardException("postcard Signature To be Validated is invalid.");
            }

            // The hash check runs before any HMAC work, so changed content fails here with the
            // hash message and no key is touched.
            byte[] hash = GenerateHash(inputContent);
            string encodedHash = Convert.ToBase64String(hash);
            tracer.DebugMsg("hash generated: {0}", null, new object[] { encodedHash });

            // Plain string equality on the base64 text, so the supplied Hash must match exactly,
            // including case and padding.
            if (!encodedHash.Equals(postcardSignatureToBeValidated.Hash))
            {
                tracer.ErrorMsg("hash validation failed.");
                throw new InvalidSignatureException("hash validation failed.");
            }

            // The HMAC covers the 32 hash bytes, not the text itself. For example, any input gives
            // a 32-byte hash, and HMAC-SHA256 of that gives 32 bytes, which is 44 base64
            // characters. The supplied Signature must have that same length to match.
            string encodedSignature = Convert.ToBase64String(GenerateSignature(hash, key) );
            tracer.DebugMsg("Signature generated: {0}", null, new object[] { encodedSignature });

            // The two base64 strings are compared as UTF-8 bytes through the constant-time helper
            // below.
            if (!ConstantTimeEquals(encodedSignature, postcardSignatureToBeValidated.Signature))
            {
                tracer.ErrorMsg("signature validation failed.");
                throw new InvalidSignatureException("signature validation failed.");
            }
        }

        /// <summary>
        /// This generates the signatures.
        /// </summary>
        /// <param name="inputContent">input content to sign</param>
        /// <param name="key">key with which content will be signed.</param>
        /// <returns>PostcardSignature with hash and signature.</returns>
        /// <exception cref="PostcardException">Throws PostcardException if parameters are invalid.</exception>
        public PostcardSignature GenerateHashAndSignatures(string inputContent, byte[] key)
        {
            if (String.IsNullOrEmpty(inputContent))
            {
                throw new PostcardException("input Content invalid.");
            }

            if (key == null || key.Length == 0)
            {
                throw new PostcardException("key invalid.");
            }

            // Uses the same steps as ValidateHashAndSignature, so a result from this method passes
            // validation when the same content and key are given.
            byte[] hash = GenerateHash(inputContent);
            string encodedHash = Convert.ToBase64String(hash);
            tracer.DebugMsg("hash generated: {0}", null, new object[] { encodedHash });


            string encodedSignature = Convert.ToBase64String(GenerateSignature(hash, key));
            tracer.DebugMsg("Signature generated: {0}", null, new object[] { encodedSignature });

            return new PostcardSignature() {Hash = encodedHash,Signature = encodedSignature };
        }

        /// <summary>
        /// This method generates hash and signatures using device's private key for key negotiation
        /// </summary>
        /// <param name="inputContent">template</param>
        /// <returns>PostcardSignature with hash and signature</returns>
        /// <exception cref="PostcardException"></exception>
        public PostcardSignature GenerateHashAndSignaturesForKeyNegotiation(string inputContent)
        {
            if (String.IsNullOrEmpty(inputContent))
            {
                throw new PostcardException("input Content invalid.");
            }

            byte[] hash = GenerateHash(inputContent);
            string encodedHash = Convert.ToBase64String(hash);
            tracer.DebugMsg("hash generated: {0}", null, new object[] { encodedHash });


            // The RSA-PSS signature covers the 32 hash bytes, and PSS digests them again
            // internally with SHA-256.
            var keySignature = GenerateKeySignature(hash);
            string encodedSignature = Convert.ToBase64String(keySignature);
            tracer.DebugMsg("Signature generated: {0}", null, new object[] { encodedSignature });

            return new PostcardSignature() { Hash = encodedHash, Signature = encodedSignature };
        }

        /// <summary>
        /// This method validates key signature using device's public key
        /// </summary>
        /// <param name="cipherData">CipherData</param>
        /// <param name="cipherKey">ICipherKey</param>
        /// <param name="signatureToBeValidated">Signature in bytes</param>
        /// <exception cref="PostcardException"></exception>
        public void ValidateKeySignature(CipherData cipherData, ICipherKey cipherKey, byte[] signatureToBeValidated) 
        { 
            if (cipherData == null)
            {
                tracer.ErrorMsg("cipherData was null.");
                throw new PostcardException("cipher Data was null.");
            }

            if (cipherKey == null)
            {
                tracer.ErrorMsg("cipherKey was null.");
                throw new PostcardException("cipher Key was null.");
            }

            if (signatureToBeValidated == null)
            {
                tracer.ErrorMsg("signatureToBeValidated was null.");
                throw new PostcardException("signature to be Validated was null.");
            }

            byte[] dataInBytes = cipherData.GetCipherData();

            // The signed bytes come from the cipher data, so an empty payload is rejected before
            // any key handling.
            if (dataInBytes == null || dataInBytes.Length == 0)
            {
                throw new PostcardException("cipher data was invalid.");
            }

            // Only an RSACipherKey that has a public key is accepted; any other ICipherKey
            // implementation fails here.
            if (!(cipherKey is RSACipherKey) || ((RSACipherKey)cipherKey).GetPublicKey() == null)
            {
                throw new PostcardException("RSA Cipher Key is invalid.");
            }

            var signer = ((RSACipherKey)cipherKey).GetPublicKey();

            try 
            {
                // Digest, engine and the 16-byte salt length must match the settings in
                // GenerateKeySignature, or signatures made there will not verify here.
                var pss = new PssSigner(new RsaEngine(), new Sha256Digest(), 16);
                pss.Init(false, signer);
                pss.BlockUpdate(dataInBytes, 0, dataInBytes.Length);

                bool isValid = pss.VerifySignature(signatureToBeValidated);

                // The exception thrown for a false result is caught by the handler below and
                // wrapped again. Callers therefore see a PostcardException whose inner exception
                // carries the validation message.
                if (!isValid)
                {
                    tracer.ErrorMsg("Key signature validation failed.");
                    throw new PostcardException("Key signature validation failed.");
                }
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("An error occurred in ValidateKeySignature.", e);
                throw new PostcardException("An error occurred in Validate Key Signature.", e);
            }
        }

        /// <summary>
        /// This method generates signature using device's private key
        /// </summary>
        /// <param name="array">Array of bytes whose signature is to be generated</param>
        /// <returns>Signature in bytes array</returns>
        public byte[] GenerateKeySignature(byte[] array)
        {
            if (array == null || array.Length == 0)
            {
                throw new PostcardException("array was invalid.");
            }

            byte[] sign = null;

            try
            {
                RsaKeyParameters signer = null;

                // With no PEM path, the key comes from the certificate looked up by the
                // repository's CN.
                if (privateKeyPath == null)
                {
                    // DotNetUtilities converts the certificate's .NET private key into a
                    // BouncyCastle key pair. The 'as' cast gives null when the private half is not
                    // RSA, and the later Init call then fails inside the try block.
                    signer = DotNetUtilities.GetKeyPair(PostcardHelper.GetPostcardCert(postcardEntityRepo.PostcardJamCertificateCN).PrivateKey).Private as RsaKeyParameters;
                }
                else
                {
                    signer = ReadPrivateKey(privateKeyPath);
                }

                // Signing (Init with true) uses the same PSS settings that ValidateKeySignature
                // uses for verification.
                var pss = new PssSigner(new RsaEngine(), new Sha256Digest(), 16);
                pss.Init(true, signer);
                pss.BlockUpdate(array, 0, array.Length);
                // The PSS signature is as long as the RSA modulus, for example 256 bytes for a
                // 2048-bit key.
                sign = pss.GenerateSignature();
            }
            catch (Exception e)
            {
                // Any failure, including a missing file, a missing certificate or a null key,
                // reaches this handler and is rethrown as PostcardException with the original as
                // inner exception.
                tracer.ErrorMsg("An error occurred in ValidateKeySignature.", e);
                throw new PostcardException("An error occurred in Generate Key Signature", e);
            }

            return sign;
        }

        /// <summary>
        /// Generates the hash for the given content.
        /// </summary>
        /// <param name="input">content</param>
        /// <returns>generated hash in SHA256.</returns>
        /// <exception cref="PostcardException">throws PostcardException if input validation fails.</exception>
        private static byte[] GenerateHash(string input)
        {
            byte[] hash = null;
            // The SHA256 instance is disposed after one use; each call creates its own.
            using (HashAlgorithm sha256 = SHA256.Create())
            {
                try
                {
                    // UTF-8 is the encoding on both the generating and validating paths; a
                    // different encoding on either side would change the hash and fail validation.
                    hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
                }
                catch (Exception e)
                {
                    tracer.ErrorMsg("Exception occurred generating hash",e);
                    throw new PostcardException(e.Message, e);
                }
            }
            return hash;
        }

        /// <summary>
        /// Generates the signature for the given content and key.
        /// </summary>
        /// <param name="content">the content to sign.</param>
        /// <param name="key">the signing key</param>
        /// <returns>the generate signature.</returns>
        /// <exception cref="PostcardException">throws PostcardException if input validation fails.</exception>
        private static byte[] GenerateSignature(byte[] content, byte[] key)
        {
            byte[] hash = null;
            try
            {
                // The shared key bytes are used directly as the HMAC key; HMAC accepts any key
                // length.
                var parameters= new KeyParameter(key);
                IMac mac = MacUtilities.GetMac("HmacSHA256");
                mac.Init(parameters);
                mac.BlockUpdate(content, 0, content.Length);
                hash = MacUtilities.DoFinal(mac);
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("Exception while generating signature", e);
                throw new PostcardException("Exception while generating signature", e);
            }
            return hash;
        }

        /// <summary>
        /// Returns false for null rather than throwing, so a missing Signature fails validation
        /// with InvalidSignatureException.
        /// </summary>
        private static bool ConstantTimeEquals(string expected, string actual)
        {
            if (expected == null || actual == null)
            {
                return false;
            }

            // Both strings are compared as their UTF-8 bytes with BouncyCastle's constant-time
            // array comparison.
            return Arrays.ConstantTimeAreEqual(Encoding.UTF8.GetBytes(expected), Encoding.UTF8.GetBytes(actual));
        }

        private static RsaKeyParameters ReadPrivateKey(string filePath)
        {
            RsaKeyParameters parameters;
            // The reader is disposed once the single PEM object has been read; only the first
            // object in the file is used.
            using (var fileReader = File.OpenText(filePath))
            {
                var reader = new PemReader(fileReader);
                var o = reader.ReadObject();

                // A PEM block that decodes to a key pair supplies its private half. Otherwise the
                // object is cast directly to RsaKeyParameters. Content of any other type makes
                // this method return null, which fails later in PSS Init.
                var KeyPair = o as AsymmetricCipherKeyPair;
                if (KeyPair != null)
                {
                    parameters = KeyPair.Private as RsaKeyParameters;
                }
                else
                {
                    parameters = o as RsaKeyParameters;
                }
            }
            return parameters;
        }

    }

}
