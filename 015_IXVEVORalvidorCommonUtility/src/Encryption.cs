namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// This class is used for Protecting and UnProtecting sensitive data
    /// that is persisted in the database and Shell
    /// </summary>
    public sealed class Encryption {
        /// <summary>
        /// Passed in entropy
        /// </summary>
        private readonly byte[] entropy;
        private const int EntropySize = 32;
        private const DataProtectionScope DpScope = DataProtectionScope.CurrentUser;

        /// <summary>
        /// Compute the SHA512 hash of the data.
        /// </summary>
        /// <param name="data">Data to hash</param>
        /// <returns>Hashed data</returns>
        private static byte[] GetHash(byte[] data) {
            using (SHA512CryptoServiceProvider sha512 = new SHA512CryptoServiceProvider()) {
                return sha512.ComputeHash(data);
            }
        }

        /// <summary>
        /// On Mono the entropy is bound to this machine's name and CPU serial, so data protected
        /// here will not unprotect on another machine or after either value changes. Elsewhere the
        /// entropy is used as given. A missing Serial line appends an empty string.
        /// </summary>
        private static string AddExtraEntropy(string passedEntropy) {
            var result = passedEntropy;
            if (OSPlatform.IsMono()) {
                string cpuSerialInfo = OSPlatform.GetCpuInfo("/proc/cpuinfo", "Serial", OSPlatform.IsMono);
                string machineName = Environment.MachineName;
                result = passedEntropy + machineName + cpuSerialInfo;
            }
            return result;
        }
        /// <summary>
        /// Initializes a new instance of the Encryption class.
        /// </summary>
        public Encryption(string passedEntropy) {
            // Null or whitespace-only entropy is rejected before any entropy is derived.
            Guard.ArgumentNotNullOrWhiteSpace(passedEntropy, "passedEntropy");
            passedEntropy = AddExtraEntropy(passedEntropy);
            // The bytes are hashed below with SHA-512, so the entropy is always 64 bytes: a
            // 3-character and a 300-character entropy string both give 64.
            byte[] utfBytes = Encoding.UTF8.GetBytes(passedEntropy);
            entropy = new byte[utfBytes.Length];
            utfBytes.CopyTo(entropy, 0);

            // Pad the Entropy to a standard length
            entropy = GetHash(entropy);
        }

        /// <summary>
        /// Generates a random sequence to be used as JAMC specific entropy.
        /// </summary>
        /// <returns>returns array of random bytes</returns>
        public static byte[] GenerateRandomEntropy() {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
                // EntropySize is 32, so this returns 32 bytes from the cryptographic RNG.
                byte[] randomBytes = new byte[EntropySize];
                rng.GetBytes(randomBytes);
                return randomBytes;
            }
        }

        /// <summary>
        /// Protect the passed in string and return the encrypted output.
        /// If the data is empty, return empty.
        /// </summary>
        /// <param name="data">Data to protect. Cannot be null.</param>
        /// <returns>returns the protected data in base64 encoding</returns>
        public string Protect(string data) {
            Guard.ArgumentNotNull(data, "data");

            // Null throws above; an empty string is returned unchanged rather than encrypted, so
            // empty round-trips as empty.
            if (string.IsNullOrEmpty(data)) {
                return data;
            }
            byte[] stringBytes = Encoding.UTF8.GetBytes(data);
            // CurrentUser scope: only the same user account, with the same entropy, can unprotect
            // the result.
            var encryptedValue = ProtectedData.Protect(stringBytes, entropy, DpScope);
            return Convert.ToBase64String(encryptedValue);
        }

        /// <summary>
        /// Unprotect the passed in string and return the unprotected output.
        /// If the data is empty, return empty; if it cannot be unprotected, return null.
        /// </summary>
        /// <param name="protectedData">Data to unprotect. Cannot be null.</param>
        /// <returns>returns the decrypted data</returns>
        public string Unprotect(string protectedData) {
            Guard.ArgumentNotNull(protectedData, "protectedData");

            if (string.IsNullOrEmpty(protectedData)) {
                return protectedData;
            }

            string result = null;
            try {
                // Only CryptographicException becomes null, for example from a wrong user, wrong
                // entropy or damaged data; a FormatException from invalid base64 reaches the
                // caller.
                var decodedValue = Convert.FromBase64String(protectedData);
                byte[] stringBytes = ProtectedData.Unprotect(decodedValue, entropy, DpScope);
                result = Encoding.UTF8.GetString(stringBytes);
            } catch (CryptographicException) { }
            return result;
        }
    }
}
