/*
 * Protects and unprotects strings with Windows DPAPI through ProtectedData, using machine scope
 * and optional per-instance entropy. The constructor turns the entropy string into a 64-byte
 * SHA-512 digest, and Protect and Unprotect both pass that digest. As a result, data reads back
 * only on the same machine and only through an instance built from the same entropy string.
 * Protect returns Base64 text, and both methods return an empty string for empty input or after a
 * logged failure.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.Security
{

    public sealed class Encryption
    {



        public Encryption(string entropy)
        {
            // Null or empty entropy leaves the field null, and DPAPI then uses no additional
            // entropy.
            if (!string.IsNullOrEmpty(entropy))
            {
                var bytes = Encoding.UTF8.GetBytes(entropy);
                this.entropy = new byte[bytes.Length];
                bytes.CopyTo(this.entropy, 0);

                this.entropy = GetHash(this.entropy);
            }
        }

        private readonly byte[] entropy;
        /// <summary>
        /// Shared by all instances; LocalMachine scope lets any user on the same machine unprotect
        /// the data, given the same entropy.
        /// </summary>
        static DataProtectionScope scope = DataProtectionScope.LocalMachine;


        public string Protect(string data)
        {
            string text = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    text = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(data), this.entropy, scope));
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::NordaVo.MC.Security::Common:Protect() exception occurred :" + ex.Message);
            }

            return text;
        }



        public string Unprotect(string protectedData)
        {
            string originalData = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(protectedData))
                {
                    // Only CryptographicException is caught, so invalid Base64 still reaches the
                    // caller as FormatException.
                    originalData = Encoding.UTF8.GetString(
                                       ProtectedData.Unprotect(Convert.FromBase64String(protectedData),
                                                                this.entropy,
                                                                scope));
                }
            }
            catch (CryptographicException ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Emergency, "Exception::NordaVo.MC.Security::Common:Unprotect() exception occurred :" + ex.Message);
            }
            return originalData;
        }


        private static byte[] GetHash(byte[] data)
        {
            try
            {
                using (SHA512CryptoServiceProvider hashService = new SHA512CryptoServiceProvider())
                {
                    return hashService.ComputeHash(data);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
