using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using IXVEVO.Ralvidor.Common.PostcardClient.Exceptions;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    /// <summary>
    /// Derives fixed-size keys from a password and salt with PBKDF2, using the configured digest,
    /// size and iteration count.
    /// </summary>
    public class LinearDKGenerator : IDKGenerator
    {
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(LinearDKGenerator));

        /// <summary>
        /// Gets/Sets the Digest function
        /// </summary>
        private IDigest _digest;
        /// <summary>
        /// The getter creates a SHA-256 digest on first use, so PBKDF2 uses SHA-256 unless a caller
        /// sets another digest first.
        /// </summary>
        public IDigest DigestFunction {
            get { return _digest ?? (_digest = new Sha256Digest()); }
            set { _digest = value; }
        }

        /// <summary>
        /// Gets/Sets the Key size
        /// </summary>
        private int _keySize = PostcardConstants.DerivedKeySize;
        public int KeySize
        {
            get
            {
                return _keySize;
            }
            set
            {
                _keySize = value;
            }
        }

        /// <summary>
        /// Gets/Sets the Iteration count
        /// </summary>
        private int _iterationCount = PostcardConstants.DKIterationCount;
        public int IterationCount
        {
            get
            {
                return _iterationCount;
            }
            set
            {
                _iterationCount = value;
            }
        }

        /// <summary>
        /// Generates the derived key, using the defined Digest Function, Key Size and Iteration count.
        /// this function uses PBKDF2.
        /// </summary>
        /// <param name="password">password to be converted to key</param>
        /// <param name="salt">salt to be used for key derivation</param>
        /// <returns>derived key</returns>
        /// <exception cref="PostcardException">throws PostcardException if input parameters' validation fails.</exception>
        public byte[] GenerateDK(byte[] password, byte[] salt)
        {
            // Null or empty password and salt are rejected before PBKDF2 runs, so the generator is
            // never initialised with missing input.
            if (password == null || password.Length == 0 || salt == null || salt.Length == 0)
            {
                var e = new PostcardException("Invalid GenerateDK Parameters");
                tracer.ErrorMsg("Invalid GenerateDK Parameters", e);
                throw e;
            }
            // A new generator is built on every call and shares the DigestFunction instance, so
            // concurrent calls on one LinearDKGenerator share one digest object.
            Pkcs5S2ParametersGenerator generator = new Pkcs5S2ParametersGenerator(DigestFunction);
            generator.Init(password, salt, IterationCount);
            
            // KeySize is in bytes and BouncyCastle expects bits, so the size is multiplied by 8; a
            // KeySize of 32 gives a 256-bit key. The "AES256" name only tags the parameter and
            // does not change the derived bytes.
            var parameters = (KeyParameter)generator.GenerateDerivedParameters("AES256", KeySize * 8);

            return parameters.GetKey();
        }
    }
}
