// Stand-in for NetToolWorks.Snmp: the User-based Security Model's crypto (RFC 3414 key localisation,
// HMAC authentication, DES-CBC and 3DES-EDE privacy; RFC 3826 AES-CFB128 privacy; RFC 7860 SHA-2 HMAC).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// USM key derivation, message authentication and scoped-PDU encryption.
    /// </summary>
    internal static class Usm
    {
        private static readonly Random SaltSource = new Random();
        private static long saltCounter = SaltSource.Next();

        internal static HashAlgorithm CreateHash(SnmpAuthenticationAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case SnmpAuthenticationAlgorithm.MD5:
                    return MD5.Create();
                case SnmpAuthenticationAlgorithm.SHA1:
                    return SHA1.Create();
                case SnmpAuthenticationAlgorithm.SHA256:
                    return SHA256.Create();
                case SnmpAuthenticationAlgorithm.SHA384:
                    return SHA384.Create();
                case SnmpAuthenticationAlgorithm.SHA512:
                    return SHA512.Create();
                default:
                    return null;
            }
        }

        /// <summary>Length of the msgAuthenticationParameters field for the algorithm.</summary>
        internal static int DigestLength(SnmpAuthenticationAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case SnmpAuthenticationAlgorithm.MD5:
                case SnmpAuthenticationAlgorithm.SHA1:
                    return 12;
                case SnmpAuthenticationAlgorithm.SHA256:
                    return 24;
                case SnmpAuthenticationAlgorithm.SHA384:
                    return 32;
                case SnmpAuthenticationAlgorithm.SHA512:
                    return 48;
                default:
                    return 0;
            }
        }

        /// <summary>Password to key (1 MB of repeated password hashed), then localised to the engine: H(Ku | engineID | Ku).</summary>
        internal static byte[] LocalizeKey(string password, byte[] engineId, SnmpAuthenticationAlgorithm algorithm, Encoding encoding)
        {
            return Localize(PasswordToKey((encoding ?? Encoding.UTF8).GetBytes(password ?? string.Empty), algorithm), engineId, algorithm);
        }

        private static byte[] PasswordToKey(byte[] password, SnmpAuthenticationAlgorithm algorithm)
        {
            if (password.Length == 0)
            {
                throw new SnmpException("An empty SNMPv3 password cannot be made into a key.");
            }

            using (HashAlgorithm hash = CreateHash(algorithm))
            {
                const int Count = 1048576;
                var block = new byte[64];
                int index = 0;
                for (int done = 0; done < Count; done += block.Length)
                {
                    for (int i = 0; i < block.Length; i++)
                    {
                        block[i] = password[index++ % password.Length];
                    }

                    hash.TransformBlock(block, 0, block.Length, null, 0);
                }

                hash.TransformFinalBlock(new byte[0], 0, 0);
                return hash.Hash;
            }
        }

        private static byte[] Localize(byte[] key, byte[] engineId, SnmpAuthenticationAlgorithm algorithm)
        {
            using (HashAlgorithm hash = CreateHash(algorithm))
            {
                return hash.ComputeHash(key.Concat(engineId ?? new byte[0]).Concat(key).ToArray());
            }
        }

        /// <summary>The localised privacy key, extended to the length the privacy protocol needs.</summary>
        internal static byte[] PrivacyKey(string password, byte[] engineId, SnmpAuthenticationAlgorithm authentication, SnmpPrivacyAlgorithm privacy, Encoding encoding)
        {
            byte[] key = LocalizeKey(password, engineId, authentication, encoding);
            int needed = PrivacyKeyLength(privacy);
            if (privacy == SnmpPrivacyAlgorithm.TripleDES)
            {
                // 3DES-EDE key extension: the localised key is itself taken as a password and localised again.
                while (key.Length < needed)
                {
                    key = key.Concat(Localize(PasswordToKey(key, authentication), engineId, authentication)).ToArray();
                }
            }
            else
            {
                // AES-192/256 key extension: Kul | H(Kul) | ...
                using (HashAlgorithm hash = CreateHash(authentication))
                {
                    while (key.Length < needed)
                    {
                        key = key.Concat(hash.ComputeHash(key)).ToArray();
                    }
                }
            }

            return key.Take(needed).ToArray();
        }

        private static int PrivacyKeyLength(SnmpPrivacyAlgorithm privacy)
        {
            switch (privacy)
            {
                case SnmpPrivacyAlgorithm.DES:
                case SnmpPrivacyAlgorithm.AES128:
                    return 16;
                case SnmpPrivacyAlgorithm.AES192:
                    return 24;
                case SnmpPrivacyAlgorithm.TripleDES:
                case SnmpPrivacyAlgorithm.AES256:
                    return 32;
                default:
                    return 0;
            }
        }

        internal static byte[] Sign(byte[] message, byte[] authenticationKey, SnmpAuthenticationAlgorithm algorithm)
        {
            HMAC hmac;
            switch (algorithm)
            {
                case SnmpAuthenticationAlgorithm.MD5:
                    hmac = new HMACMD5(authenticationKey);
                    break;
                case SnmpAuthenticationAlgorithm.SHA1:
                    hmac = new HMACSHA1(authenticationKey);
                    break;
                case SnmpAuthenticationAlgorithm.SHA256:
                    hmac = new HMACSHA256(authenticationKey);
                    break;
                case SnmpAuthenticationAlgorithm.SHA384:
                    hmac = new HMACSHA384(authenticationKey);
                    break;
                case SnmpAuthenticationAlgorithm.SHA512:
                    hmac = new HMACSHA512(authenticationKey);
                    break;
                default:
                    throw new SnmpException("No authentication algorithm to sign with.");
            }

            using (hmac)
            {
                return hmac.ComputeHash(message).Take(DigestLength(algorithm)).ToArray();
            }
        }

        /// <summary>Encrypts a scoped PDU; returns the cipher text and sets the msgPrivacyParameters (salt).</summary>
        internal static byte[] Encrypt(byte[] plain, byte[] privacyKey, SnmpPrivacyAlgorithm privacy, int boots, int time, out byte[] privacyParameters)
        {
            long counter = System.Threading.Interlocked.Increment(ref saltCounter);
            if (IsAes(privacy))
            {
                privacyParameters = BigEndian(counter, 8);
                return AesCfb(plain, privacyKey, AesIv(boots, time, privacyParameters), true);
            }

            privacyParameters = BigEndian(boots, 4).Concat(BigEndian(counter, 4)).ToArray();
            using (SymmetricAlgorithm cipher = CreateCbc(privacy, privacyKey, privacyParameters))
            {
                byte[] padded = plain.Concat(new byte[(8 - plain.Length % 8) % 8]).ToArray();
                return cipher.CreateEncryptor().TransformFinalBlock(padded, 0, padded.Length);
            }
        }

        internal static byte[] Decrypt(byte[] cipherText, byte[] privacyKey, SnmpPrivacyAlgorithm privacy, int boots, int time, byte[] privacyParameters)
        {
            if (privacyParameters == null || privacyParameters.Length != 8)
            {
                throw new SnmpException("Invalid msgPrivacyParameters.");
            }

            if (IsAes(privacy))
            {
                return AesCfb(cipherText, privacyKey, AesIv(boots, time, privacyParameters), false);
            }

            if (cipherText.Length % 8 != 0)
            {
                throw new SnmpException("Encrypted scoped PDU is not a multiple of the block size.");
            }

            using (SymmetricAlgorithm cipher = CreateCbc(privacy, privacyKey, privacyParameters))
            {
                return cipher.CreateDecryptor().TransformFinalBlock(cipherText, 0, cipherText.Length);
            }
        }

        private static bool IsAes(SnmpPrivacyAlgorithm privacy)
        {
            return privacy == SnmpPrivacyAlgorithm.AES128 || privacy == SnmpPrivacyAlgorithm.AES192 || privacy == SnmpPrivacyAlgorithm.AES256;
        }

        /// <summary>DES-CBC (key 8 bytes) or 3DES-EDE-CBC (key 24 bytes); the IV is the pre-IV (rest of the key) xor the salt.</summary>
        private static SymmetricAlgorithm CreateCbc(SnmpPrivacyAlgorithm privacy, byte[] privacyKey, byte[] salt)
        {
            int keyLength = privacy == SnmpPrivacyAlgorithm.TripleDES ? 24 : 8;
            SymmetricAlgorithm cipher;
            if (privacy == SnmpPrivacyAlgorithm.TripleDES)
            {
                cipher = TripleDES.Create();
            }
            else if (privacy == SnmpPrivacyAlgorithm.DES)
            {
                cipher = DES.Create();
            }
            else
            {
                throw new SnmpException("No privacy algorithm to encrypt with.");
            }

            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.None;
            byte[] preIv = privacyKey.Skip(keyLength).Take(8).ToArray();
            cipher.IV = preIv.Select((b, i) => (byte)(b ^ salt[i])).ToArray();
            cipher.Key = privacyKey.Take(keyLength).ToArray();
            return cipher;
        }

        private static byte[] AesIv(int boots, int time, byte[] salt)
        {
            return BigEndian(boots, 4).Concat(BigEndian(time, 4)).Concat(salt).ToArray();
        }

        /// <summary>AES in 128-bit cipher feedback mode, built on the block cipher in ECB mode.</summary>
        private static byte[] AesCfb(byte[] input, byte[] key, byte[] iv, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                using (ICryptoTransform block = aes.CreateEncryptor())
                {
                    var output = new byte[input.Length];
                    byte[] feedback = iv.ToArray();
                    var stream = new byte[16];
                    for (int offset = 0; offset < input.Length; offset += 16)
                    {
                        block.TransformBlock(feedback, 0, 16, stream, 0);
                        int count = Math.Min(16, input.Length - offset);
                        for (int i = 0; i < count; i++)
                        {
                            output[offset + i] = (byte)(input[offset + i] ^ stream[i]);
                        }

                        Array.Copy(encrypt ? output : input, offset, feedback, 0, count);
                    }

                    return output;
                }
            }
        }

        private static byte[] BigEndian(long value, int length)
        {
            var bytes = new byte[length];
            for (int i = length - 1; i >= 0; i--)
            {
                bytes[i] = (byte)value;
                value >>= 8;
            }

            return bytes;
        }
    }
}
