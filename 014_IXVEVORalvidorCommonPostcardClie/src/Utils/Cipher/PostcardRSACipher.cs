using System;
using System.Security.Cryptography;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher;
using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using IXVEVO.Ralvidor.Common.PostcardClient.Exceptions;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher
{
    /// <summary>
    /// Encompasses all the cipher algortihms and methods that
    /// the Postcard client should implement
    /// </summary>
    public class PostcardRSACipher : IPostcardCipher
    {
        /// <summary>
        /// rsa algorithm name
        /// </summary>
        private const string RSA_ALGORITHM_NAME = "RSA";

        /// <summary>
        /// bouncy castle AES CBC PadddinngMode AES algorithm
        /// </summary>
        private const string AES_CBC_PK7PADDING_TRANSFORMATION_NAME = "AES/CBC/PKCS7Padding";

        /// <summary>
        /// bouncy castle provider name
        /// </summary>
        private const string BOUNCY_CASTLE_PROVIDER_NAME = "BC";

        /// <summary>
        /// AES algorithm name
        /// </summary>
        private const string AES_ALGORITHM_NAME = "AES";

        /// <summary>
        /// tracer
        /// </summary>
        static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(PostcardRSACipher));

        /// <summary>
        /// Decrypt a ciphertext using the specified cipherKeyType and the pair-entity private key
        /// </summary>
        /// <param name="cipherData">Ciphertext to decrpyt</param>
        /// <param name="cipherKey">The rsa cipher key that can be used to access the private key</param>
        /// <returns>
        /// The clear text corresponding to the decrypted ciphertext
        /// </returns>
        public byte[] Decrypt(CipherData cipherData, ICipherKey cipherKey)
        {
            // Checks run in a fixed order: data, then its bytes, then key, then key type. With
            // several bad inputs, the first failing check decides the message.
            if (cipherData == null)
            {
                tracer.ErrorMsg("cipherData null");
                throw new PostcardException("cipher Data null");
            }

            byte[] cipherText = cipherData.GetCipherData();
            if (cipherText == null || cipherText.Length == 0)
            {
                tracer.ErrorMsg("dataToDecrypt null or empty");
                throw new PostcardException("data To Decrypt null or empty");
            }

            if (cipherKey == null)
            {
                tracer.ErrorMsg("cipherKey null");
                throw new PostcardException("cipher Key null");
            }

            // Any ICipherKey that is not an RSACipherKey gets the same exception as a null key.
            RSACipherKey rsaCipherKey = cipherKey as RSACipherKey;

            if (rsaCipherKey == null)
            {
                tracer.ErrorMsg("rsaCipherKey null");
                throw new PostcardException("rsa Cipher Key null");
            }

            // Only the private half is read, so the public half may be unset.
            RsaKeyParameters privateKey = rsaCipherKey.GetPrivateKey();

            byte[] decryptedCipherText = null;

            // A new cipher is created on each call, so concurrent calls share no cipher state.
            try
            {
                //Create RSA buffered cipher
                IBufferedCipher bufferedCipher = CipherUtilities.GetCipher("RSA/NONE/NoPadding");
                //Initialize the RSA buffered cipher with private key and set the encryption mode to false for decryption
                bufferedCipher.Init(false, privateKey as ICipherParameters);
                //Decrypt and return the clear text
                decryptedCipherText = bufferedCipher.DoFinal(cipherText);
            }
            catch (Org.BouncyCastle.Crypto.CryptoException cryptoException)
            {
                // Only CryptoException and its subclasses are wrapped in PostcardException. Any
                // other exception from the cipher passes through unchanged.
                tracer.ErrorMsg("CryptographicException while decrypting",cryptoException);
                throw new PostcardException("Cryptographic Exception while decrypting", cryptoException);
            }

            return decryptedCipherText;
        }

        /// <summary>
        /// Encrypt using a pair-entity public key.
        /// </summary>
        /// <param name="cipherData">clear text that need to be encrypted</param>
        /// <param name="cipherKey">public key is encapsulated in this cipher key</param>
        /// <returns>
        /// Returns the cipher text corresponding to the clear text
        /// </returns>
        public byte[] Encrypt(byte[] cipherData, ICipherKey cipherKey)
        {
            // Same checks in the same order as the RSA Decrypt; an empty array is rejected as well
            // as null.
            if (cipherData == null)
            {
                tracer.ErrorMsg("cipherData null");
                throw new PostcardException("cipher Data null");
            }

            byte[] plainText = cipherData;
            if (plainText == null || plainText.Length == 0)
            {
                tracer.ErrorMsg("dataToEncrypt null or empty");
                throw new PostcardException("data To Encrypt null or empty");
            }

            if (cipherKey == null)
            {
                tracer.ErrorMsg("cipherKey null");
                throw new PostcardException("cipher Key null");
            }

            RSACipherKey rsaCipherKey = cipherKey as RSACipherKey;

            if (rsaCipherKey == null)
            {
                tracer.ErrorMsg("rsaCipherKey null");
                throw new PostcardException("rsa Cipher Key null");
            }

            // Only the public half is read, so a key holding just the public key is enough here.
            RsaKeyParameters publicKey = rsaCipherKey.GetPublicKey();

            byte[] encryptedCipherData = null;

            try
            {
                //Create RSA buffered cipher
                IBufferedCipher bufferedCipher = CipherUtilities.GetCipher("RSA/NONE/NoPadding");
                //Initialize the RSA buffered cipher with public key and set the encryption mode to true
                bufferedCipher.Init(true, publicKey as ICipherParameters);
                //Encrypt and return the cipher text
                encryptedCipherData = bufferedCipher.DoFinal(plainText);
            }
            catch (Org.BouncyCastle.Crypto.CryptoException cryptoException)
            {
                // As in Decrypt, only CryptoException is wrapped and other exceptions pass
                // through.
                tracer.ErrorMsg("CryptographicException while encrypting",cryptoException);
                throw new PostcardException("Cryptographic Exception while encrypting", cryptoException);
            }

            return encryptedCipherData;
        }

        /// <summary>
        /// Decryption using the supplied AES key and AES IV
        /// </summary>
        /// <param name="content">encryptedContent</param>
        /// <param name="key">the supplied AES key</param>
        /// <param name="iv">the supplied AES IV</param>
        /// <returns>returns the decrypted content</returns>
        public byte[] Decrypt(byte[] content, byte[] key, byte[] iv)
        {
            // Only null is rejected, so an empty content array still reaches the cipher. The key
            // must be 16, 24 or 32 bytes and the IV 16 bytes. Other lengths fail inside the try
            // and surface as PostcardException.
            if (content == null)
            {
                tracer.ErrorMsg("content null");
                throw new PostcardException("content null");
            }
            if (key == null)
            {
                tracer.ErrorMsg("key null");
                throw new PostcardException("key null");
            }
            if (iv == null)
            {
                tracer.ErrorMsg("iv null");
                throw new PostcardException("iv null");
            }

            byte[] decryptedContent = null;

            // A wrong key or altered ciphertext normally fails the PKCS7 padding check at DoFinal,
            // and that failure is wrapped too.
            try
            {
                //Create AES buffered cipher
                IBufferedCipher bufferedCipher = CipherUtilities.GetCipher(AES_CBC_PK7PADDING_TRANSFORMATION_NAME);
                //set the AES key and IV in the parametersWithIV
                ParametersWithIV parametersWithIV = new ParametersWithIV(new KeyParameter(key), iv);
                //Initialize the AES buffered cipher with key and IV and set the encryption mode to false
                bufferedCipher.Init(false, parametersWithIV as ICipherParameters);
                //Decrypt and return the decrypted content
                decryptedContent = bufferedCipher.DoFinal(content);
            }
            catch (Exception exception)
            {
                // Catches every exception type, unlike the RSA methods, so callers only ever see
                // PostcardException here.
                tracer.ErrorMsg("Exception while decrypting", exception);
                throw new PostcardException("Error occurred in Decrypt",exception);
            }

            return decryptedContent;
        }

        /// <summary>
        /// Encryption using the supplied AES key and AES IV, using the specified algorithm args
        /// </summary>
        /// <param name="content">the confidential data content to be encrypted</param>
        /// <param name="key">the supplied AES key</param>
        /// <param name="iv">the supplied AES IV</param>
        /// <returns>returns the encrypted content</returns>
        public byte[] Encrypt(byte[] content, byte[] key, byte[] iv)
        {
            // PKCS7 always adds 1 to 16 bytes of padding, so output is the next multiple of 16
            // above the input length. For example, 20 bytes give 32, 32 give 48, and empty content
            // gives 16.
            if (content == null)
            {
                tracer.ErrorMsg("content null");
                throw new PostcardException("content null");
            }
            if (key == null)
            {
                tracer.ErrorMsg("key null");
                throw new PostcardException("key null");
            }
            if (iv == null)
            {
                tracer.ErrorMsg("iv null");
                throw new PostcardException("iv null");
            }


            byte[] encryptedContent = null;

            // The IV is not generated here. The caller supplies it and must pass the same one to
            // Decrypt.
            try
            {
                //Create AES buffered cipher
                IBufferedCipher bufferedCipher = CipherUtilities.GetCipher(AES_CBC_PK7PADDING_TRANSFORMATION_NAME);
                //set the AES key and IV in the parametersWithIV
                ParametersWithIV parametersWithIV = new ParametersWithIV(new KeyParameter(key), iv);
                //Initialize the AES buffered cipher with key and IV and set the encryption mode to true
                bufferedCipher.Init(true, parametersWithIV as ICipherParameters);
                //Encrypt and return the encrypted content
                encryptedContent = bufferedCipher.DoFinal(content);
            }
            catch (Exception exception)
            {
                // Any failure, including a bad key or IV length, reaches the caller as
                // PostcardException.
                tracer.ErrorMsg("Exception while encrypting", exception);
                throw new PostcardException("Cryptographic Exception while encrypting", exception);
            }
            return encryptedContent;
        }
    }
}
