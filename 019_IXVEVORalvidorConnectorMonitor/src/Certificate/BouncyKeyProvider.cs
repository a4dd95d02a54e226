using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Security;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Generates the RSA key pair used for each certificate signing request.
    /// </summary>
    internal class BouncyKeyProvider : IKeyProvider
    {
        public RSAParameters GenerateRsaKeyPair()
        {
            // Uses a 2048-bit modulus, seeded from the Windows crypto API random generator.
            var keyGenerationParameters = new KeyGenerationParameters(new SecureRandom(new CryptoApiRandomGenerator()), 2048);
            var generator = new RsaKeyPairGenerator();
            generator.Init(keyGenerationParameters);
            return ToRsaParameters(generator.GenerateKeyPair());
        }

        private static RSAParameters ToRsaParameters(AsymmetricCipherKeyPair keyPair)
        {
            // Converts only the private CRT key, which also carries the modulus and public
            // exponent, so the result holds both halves of the pair.
            return DotNetUtilities.ToRSAParameters(keyPair.Private as RsaPrivateCrtKeyParameters);
        }
        
    }
}
