using System;
using System.Security.Cryptography;
using IXVEVO.Ralvidor.Connector.Monitor.Settings;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Stores RSA key pairs in protected settings, keyed by their public key.
    /// </summary>
    internal class KeyRepository : IKeyRepository
    {
        private readonly ISettings itsSettings;
        public KeyRepository(ISettings settings)
        {
            itsSettings = settings;
        }

        /// <summary>
        /// Saves the key pair.
        /// </summary>
        /// <param name="keyPair">The Key Pair.</param>
        /// <param name="correlationId">The correlation id.</param>
        public void SaveKeyPair(RSAParameters keyPair, string correlationId)
        {
            using (var rsa = RSA.Create())
            {
                // Importing and exporting the public half gives the same key name on save and on
                // read, whichever RSAParameters form is passed in.
                rsa.ImportParameters(keyPair);
                var publicKeyParameters = rsa.ExportParameters(false);
                // The saved XML includes the private parameters.
                itsSettings.ProtectedSave(CreateSettingsName(publicKeyParameters), rsa.ToXmlString(true), correlationId);
            }
        }

        /// <summary>
        /// Gets the key pair.
        /// </summary>
        /// <param name="publicKey">The public key.</param>
        /// <param name="correlationId">The correlation id.</param>
        /// <returns>A string containing public and private key parameters.</returns>
        public string ReadKeyPair(RSAParameters publicKey, string correlationId)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportParameters(publicKey);
                var keyName = CreateSettingsName(rsa.ExportParameters(false));
                return itsSettings.ProtectedRead(keyName, correlationId);
            }
        }

        private static string CreateSettingsName(RSAParameters publicKeyParameters)
        {
            // For example, a modulus encoded as "u3...=" with exponent "AQAB" gives the name
            // "u3...=:AQAB".
            return Convert.ToBase64String(publicKeyParameters.Modulus) + @":" + Convert.ToBase64String(publicKeyParameters.Exponent);
        }
    }
}
