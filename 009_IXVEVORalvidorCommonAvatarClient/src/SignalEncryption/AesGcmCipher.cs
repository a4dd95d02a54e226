namespace IXVEVO.Ralvidor.Common.AvatarClient.SignalEncryption
{
    #region Using Directives

    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Engines;
    using Org.BouncyCastle.Crypto.Modes;
    using Org.BouncyCastle.Crypto.Parameters;

    using System;

    #endregion

    /// <summary>
    /// The AES GCM cipher.
    /// </summary>
    /// <remarks>The TLV parser uses this for content decryption.</remarks>
    public static class AesGcmCipher
    {
        /// <summary>
        /// The length of the authentication tag in bytes.
        /// </summary>
        private const int tagLength = 12;

        /// <summary>
        /// The decrypt using AES GCM.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="iv">
        /// The iv.
        /// </param>
        /// <param name="aad">
        /// The aad.
        /// </param>
        /// <param name="cipherText">
        /// The cipher text.
        /// </param>
        /// <param name="tag">
        /// The tag.
        /// </param>
        /// <returns>Decrypted byte array.</returns>
        public static byte[] Decrypt(byte[] key, byte[] iv, byte[] aad, byte[] cipherText, byte[] tag)
        {
            SignalingUtilities.CheckForNull(tag, "tag");
            SignalingUtilities.CheckForNull(cipherText, "cipherText");

            // The aad may be null
            // len(aad) == 0 is the same as aad == null -> AEADParameters
            // Tag must be appended to the encrypted data.
            var combined = new byte[cipherText.Length + tag.Length];
            // BouncyCastle's GCM decryption expects the tag appended to the ciphertext as one
            // input. For example, 32 bytes of ciphertext plus a 12-byte tag give 44 bytes.
            Array.Copy(cipherText, 0, combined, 0, cipherText.Length);
            Array.Copy(tag, 0, combined, cipherText.Length, tag.Length);

            IBlockCipher engine = new AesEngine();
            var cipher = new GcmBlockCipher(engine);

            // The MAC size is given in bits: 8 * 12 = 96. The tag passed in must be exactly 12
            // bytes to match.
            var cipherParameters = new AeadParameters(new KeyParameter(key), 8 * tagLength, iv, aad);

            // Input false to decrypt
            cipher.Init(false, cipherParameters);
            // When decrypting, GetOutputSize leaves out the tag, so 44 bytes of input give a
            // 32-byte buffer.
            var output = new byte[cipher.GetOutputSize(combined.Length)];

            int length = cipher.ProcessBytes(combined, 0, combined.Length, output, 0);
            // DoFinal checks the tag and throws InvalidCipherTextException on a mismatch, so no
            // plaintext is returned for tampered input.
            cipher.DoFinal(output, length);

            return output;
        }

        /// <summary>
        /// Encrypts using AesGcm.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="iv">
        /// The iv.
        /// </param>
        /// <param name="aad">
        /// The aad.
        /// </param>
        /// <param name="plaintext">
        /// The plaintext.
        /// </param>
        /// <param name="cipherText">
        /// The cipher text.
        /// </param>
        /// <param name="tag">
        /// The tag.
        /// </param>
        public static void Encrypt(byte[] key, byte[] iv, byte[] aad, byte[] plaintext, out byte[] cipherText, out byte[] tag)
        {
            SignalingUtilities.CheckForNull(plaintext, "plaintext");

            // GCM requires a distinct IV for every message encrypted with the same key.
            var cipherParameters = new AeadParameters(new KeyParameter(key), 8 * tagLength, iv, aad);

            IBlockCipher engine = new AesEngine();
            var cipher = new GcmBlockCipher(engine);
            
            // Input to true to encrypt
            cipher.Init(true, cipherParameters);
            int outputSize = cipher.GetOutputSize(plaintext.Length);
            var output = new byte[outputSize];

            int length = cipher.ProcessBytes(plaintext, 0, plaintext.Length, output, 0);
            cipher.DoFinal(output, length);

            // GCM ciphertext has the same length as the plaintext, followed by the tag. For
            // example, 20 bytes of plaintext give 32 bytes of output, split into 20 bytes of
            // ciphertext and a 12-byte tag.
            int cipherTextLength = outputSize - tagLength;

            cipherText = new byte[cipherTextLength];
            Array.Copy(output, 0, cipherText, 0, cipherTextLength);

            tag = new byte[tagLength];
            Array.Copy(output, cipherTextLength, tag, 0, tagLength);
        }
    }
}
