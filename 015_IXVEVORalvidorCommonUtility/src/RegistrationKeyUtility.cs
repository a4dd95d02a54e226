namespace IXVEVO.Ralvidor.Common.Utility {
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This class is a utility for building and working with JAMC registration keys.
    /// </summary>
    public static class RegistrationKeyUtility {
        /// <summary>
        /// This method makes human readable 3rd party provided registration keys unspoofable by salting and hashing them.
        /// </summary>
        /// <param name="key">the key to salt and hash</param>
        /// <returns>the salted and hashed key</returns>
        public static string SaltAndHashRegistrationKey(string key) {
            Guard.ArgumentNotNullOrEmpty(key, "Key cannot be null or empty");
            // All hyphens are stripped first, so "AB-CD" and "ABCD" hash identically.
            key = Regex.Replace(key, "-", "");
            // A fixed salt is appended before hashing; changing it stops every stored hash from
            // matching.
            string saltedKey = key + "<REGISTRATION_KEY_SALT>";
            byte[] hashedBytes;

            using(SHA512 shaHasher = new SHA512CryptoServiceProvider()) {
                hashedBytes = shaHasher.ComputeHash(Encoding.UTF8.GetBytes(saltedKey));
            }
            // The output is the Base64 of a 64-byte SHA-512 digest, always 88 characters including
            // "==" padding.
            return Convert.ToBase64String(hashedBytes);
        }

        /// <summary>
        /// This method can be used to combine the pin and seed value into a standard way to create a level of security
        /// It concatenates the pin on the front of the seed and then concatenates the pin again at the end of the seed.
        /// </summary>
        /// <param name="pin">the pin of the seed values</param>
        /// <param name="seedValue">the value to seed the pin with. in JAMC this happens to be the UUID</param>
        /// <returns>the resulting string after seeding the pin</returns>
        public static string GenerateRegistrationKey(string pin, string seedValue) {
            Guard.ArgumentNotNull(pin, "Pin cannot be null");
            Guard.ArgumentNotNull(seedValue, "Seed cannot be null");

            // An empty pin is allowed and yields the seed alone; pin "12" with seed "ab" gives
            // "12ab12".
            return (pin + seedValue + pin);
        }
    }
}
