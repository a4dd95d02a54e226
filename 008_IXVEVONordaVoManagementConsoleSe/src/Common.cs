/*
 * Provides AES string encryption and decryption with a process-wide key and IV, plus SHA-256,
 * SHA-512 and PBKDF2 hashing, random byte generation and file checksums. The IV is parsed from the
 * comma-separated hex list in the iv app setting while the static fields initialize, and the
 * static constructor then gets the key from the KeyGen singleton. Encrypt and Decrypt wrap the
 * private EncryptData and DecryptData and add or remove a Base64 layer, so text encrypted by one
 * decrypts only with the same key and IV. The hashing and random helpers do not use that shared
 * state. Apart from the static constructor, every catch block rethrows, so failures reach the
 * caller.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.Security
{
    /// <summary>
    /// This class is used to encrypt/decrypt data using common key along with GenerateKey
    /// </summary>
    public static class Common
    {
        #region VARIABLE_DECLARATION

        /// <summary>
        /// Length in bytes of the values from GenerateRandomKey and GenerateRandomEntropy; 32 bytes
        /// is the size of an AES-256 key.
        /// </summary>
        private const int KeyArrayLength = 32;
        /// <summary>
        /// Stays null if the static constructor fails, and EncryptData and DecryptData then throw
        /// ArgumentNullException instead of encrypting.
        /// </summary>
        private static byte[] key = null;
        /// <summary>
        /// Static fields initialize in textual order before the static constructor body runs, so iv
        /// is ready before key is set; a missing iv setting makes ToString throw, and the whole
        /// type then fails to initialize.
        /// </summary>
        private static string byteArrayValue = ConfigurationManager.AppSettings["iv"].ToString();
        /// <summary>
        /// Empty entries are dropped, so a trailing comma as in "0x01,0x02," still yields two
        /// parts.
        /// </summary>
        private static string[] parts = byteArrayValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        /// <summary>
        /// AES uses a 16-byte IV, so the setting must list exactly 16 values or assigning aes.IV
        /// later throws.
        /// </summary>
        private static byte[] iv = returnByteArray(parts);

        #endregion

        #region STATIC_CONSTRUCTOR

        /// <summary>
        /// Gets the key
        /// </summary>
        static Common()
        {

            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::NordaVo.MC.Security::Common:Common()");

                // KeyGen returns a 32-byte SHA-256 digest, which makes this an AES-256 key; if it
                // returns null or throws, key stays null.
                key = KeyGen.KeyGenInstance.GetKey();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::NordaVo.MC.Security::Common:Common()");

            }
            catch (Exception ex)
            {
                // The exception is only logged, so type initialization still succeeds and the
                // failure shows up later in EncryptData or DecryptData.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "NordaVo.MC.Security::Common:Common() exception occurred :" + ex.Message);
            }
        }


        #endregion


        #region PUBLIC_METHODS

        // Convert the string array containing hex numbers into byte array.  


        /// <summary>
        /// Convert the string array containing hex numbers into byte array 
        /// </summary>
        /// <param name="strArray"> takes Input String array</param>
        /// <returns> returns ByteArrayValue</returns>
        public static byte[] returnByteArray(String[] strArray)
        {
            // One output byte per entry; an empty input array gives an empty result.
            byte[] ByteArrayValue = new byte[strArray.Length];
            for (int i = 0; i < strArray.Length; i++)
            {
                // Writes back into the caller's array and removes every "0x" occurrence, not only
                // a leading one, so "0x1A" becomes "1A".
                strArray[i] = strArray[i].Replace("0x", "");
            }

            for (int i = 0; i < strArray.Length; i++)
            {
                // HexNumber accepts surrounding whitespace but no prefix, so " 1A" parses to 26
                // and "2B" to 43; non-hex text throws FormatException and values above FF throw
                // OverflowException.
                ByteArrayValue[i] = byte.Parse(strArray[i], System.Globalization.NumberStyles.HexNumber);
            }

            return ByteArrayValue;
        }

        /// <summary>
        /// Encrypt the plain text and return the encrypted string
        /// </summary>
        /// <param name="input">The plain text to be encrypted</param>
        /// <returns>THe encrypted text</returns>
        public static string Encrypt(string input)

        {
            string encryptedString = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::NordaVo.MC.Security::Common:Encrypt()");
                // EncryptData returns raw cipher bytes, and Base64 turns them into storable text;
                // Decrypt expects exactly this form.
                encryptedString = Convert.ToBase64String(EncryptData(input));
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::NordaVo.MC.Security::Common:Encrypt()");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return encryptedString;
        }


        /// <summary>
        /// Decrypt the encrypted text and return the plain text
        /// </summary>
        /// <param name="input">The encrypted text</param>
        /// <returns>THe plain text</returns>
        public static string Decrypt(string input)

        {
            string decrptedString = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::NordaVo.MC.Security::Common:Decrypt()");
                // Invalid Base64 surfaces as FormatException, and a wrong key or IV usually
                // surfaces as CryptographicException from the padding check.
                decrptedString = DecryptData(input);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::NordaVo.MC.Security::Common:Decrypt()");

            }
            catch (Exception ex)
            {
                throw ex;

            }
            return decrptedString;
        }


        public static string GetHash(string text)
        {
            string encryptedString = string.Empty;
            try
            {
                // SHA-256 gives 32 bytes, so a successful result is a 44-character Base64 string;
                // a null text makes GetBytes throw ArgumentNullException.
                encryptedString = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::Common:GetHash():Exception occurred while doing checksum of the file");
                throw ex;
            }

            return encryptedString;
        }


        public static string Hash(string data)
        {
            string hash = string.Empty;
            try
            {
                using (SHA512CryptoServiceProvider sHA512CryptoService = new SHA512CryptoServiceProvider())
                {
                    // SHA-512 gives 64 bytes, an 88-character Base64 string; no salt is used, so
                    // equal inputs give equal outputs.
                    hash = Convert.ToBase64String(sHA512CryptoService.ComputeHash(Encoding.UTF8.GetBytes(data)));

                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::Common:GetHash():Exception occurred while doing checksum of the file");
                throw ex;
            }

            return hash;
        }


        public static byte[] GenerateRandomKey()
        {
            try
            {
                using (RNGCryptoServiceProvider rNGCryptoService = new RNGCryptoServiceProvider())
                {
                    var bytearray = new byte[KeyArrayLength];
                    // Fills all 32 bytes from the cryptographic random generator; the raw array is
                    // returned without encoding.
                    rNGCryptoService.GetBytes(bytearray);

                    return bytearray;
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::Common:GenerateRandomKey():Exception occurred while generating random key : " + ex.Message);
                throw;
            }
        }


        public static string GenerateRandomEntropy()
        {
            try
            {
                RNGCryptoServiceProvider rNGCryptoService = new RNGCryptoServiceProvider();
                byte[] bytearray = new byte[KeyArrayLength];
                rNGCryptoService.GetBytes(bytearray);

                // The same kind of 32 random bytes as GenerateRandomKey, but returned as a
                // 44-character Base64 string.
                return Convert.ToBase64String(bytearray);
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::Common:GenerateRandomEntropy():Exception occurred while generating random entropy : " + ex.Message);
                throw ex;
            }
        }

        private const int ENTROPYSIZE = 32;
        private const int HASHBYTESIZE = 24;
        private const int PBKDF2ITERATIONS = 1000;


        public static byte[] GetHash(string data, byte[] salt)
        {
            try
            {
                // PBKDF2 with the default HMAC-SHA1 and 1000 iterations produces 24 bytes. The
                // salt must be non-null and at least 8 bytes long, or the constructor throws. The
                // same data and salt always reproduce the same bytes, so a stored hash can only be
                // checked again if its salt is kept.
                Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(data, salt) { IterationCount = PBKDF2ITERATIONS };

                return rfc2898.GetBytes(HASHBYTESIZE);
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::Common:GenerateRandomEntropy():Exception occurred while generating random entropy : " + ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// Get the checkSum of the file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetChecksum(string file)
        {
            try
            {
                // The pattern is unanchored, so it matches when the directory part contains any
                // character other than backslash, colon, *, ?, | or a line break. "C:\data"
                // matches on 'C', while a bare name such as "a.txt" has an empty directory and is
                // rejected. A null or root path gives null here, and IsMatch throws
                // ArgumentNullException.
                if (Regex.IsMatch(Path.GetDirectoryName(file), @"(?:[^\\:*?|\r\n]+\\*)"))
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "GetChecksum");

                    using (FileStream fileStream = File.OpenRead(file))
                    {
                        SHA512CryptoServiceProvider shaCryptoService = new SHA512CryptoServiceProvider();
                        // BitConverter formats the bytes as "AB-CD-..."; removing the dashes
                        // leaves 128 uppercase hex characters for the 64-byte digest.
                        return BitConverter.ToString(shaCryptoService.ComputeHash(fileStream)).Replace("-", string.Empty);
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::Common:GetChecksum(): Error : Filepath is not valid");
                    // The catch below also catches this exception, so it is logged a second time
                    // before it reaches the caller.
                    throw new Exception("Exception::Common:GetChecksum(): Error : Filepath is not valid");
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::Common:GetChecksum():Exception occurred while doing checksum of the file." + ex.Message);
                throw ex;
            }
        }

        #endregion

        #region PRIVATE_METHODS


        /// <summary>
        /// The method encrypts the plain text using AES 
        /// </summary>
        /// <param name="plainText">The text that needs to encrypt</param>
        /// <returns></returns>
        private static byte[] EncryptData(string plainText)
        {
            byte[] encrypted = null;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::NordaVo.MC.Security::Common:EncryptData()");

                // Empty text is rejected as well as null, so Encrypt gives no result for an empty
                // string.
                if (plainText == null || plainText.Length <= 0)
                {
                    throw new ArgumentNullException("PlainText is null");
                }
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("Key is null");
                }
                if (iv == null || iv.Length == 0)
                {
                    throw new ArgumentNullException("IV is null");
                }

                // Create the streams used for encryption.
                using (AesManaged aes = new AesManaged())
                {
                    // Key and IV are fixed for the process, so equal plain texts yield equal
                    // cipher texts.
                    aes.Key = key;
                    aes.IV = iv;


                    ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    // Create the streams used for encryption.
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            // StreamWriter encodes as UTF-8 by default, which the StreamReader in
                            // DecryptData reads back.
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                //Write all data to the stream.
                                swEncrypt.Write(plainText);
                            }
                            // This must come after the writer is disposed. Disposing it flushes
                            // and closes the CryptoStream, which writes the final padded block, so
                            // reading earlier would lose that block. MemoryStream.ToArray still
                            // works after the stream is closed.
                            encrypted = msEncrypt.ToArray();
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "End::NordaVo.MC.Security::Common:EncryptData()");

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::NordaVo.MC.Security::Common:EncryptData() : " + ex.Message);
                throw ex;
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }


        /// <summary>
        /// The method dprypt the encrypted text into plain text using AES 
        /// </summary>
        /// <param name="input">The encrypted text</param>
        /// <returns>The plain text</returns>
        private static string DecryptData(string input)
        {
            string plaintext = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::NordaVo.MC.Security::Common:DecryptData()");

                if (input == null || input.Length <= 0)
                {
                    throw new ArgumentNullException("input");
                }
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key");
                }
                if (iv == null || iv.Length == 0)
                {

                    throw new ArgumentNullException("IV");
                }

                // Whitespace-only input passes the length check but decodes to zero bytes, and the
                // next check rejects it.
                byte[] cipherText = Convert.FromBase64String(input);

                if (cipherText == null || cipherText.Length == 0)
                {
                    throw new ArgumentNullException("cipherText");
                }

                // AesCryptoServiceProvider here and AesManaged in EncryptData both default to CBC
                // with PKCS7 padding, so with the same key and IV they read each other's output.
                using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
                {
                    aes.Key = key;
                    aes.IV = iv;

                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    // Create the streams used for decryption.
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            // Padding is checked when the last block is read, so a wrong key or
                            // corrupted data typically fails here with CryptographicException.
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Verbose, "Begin::NordaVo.MC.Security::Common:DecryptData()");

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::NordaVo.MC.Security::Common:DecryptData() : " + ex.Message);
                throw ex;
            }
            return plaintext;
        }

        #endregion
    }
}
