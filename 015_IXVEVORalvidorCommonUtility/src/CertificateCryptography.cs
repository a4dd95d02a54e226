namespace IXVEVO.Ralvidor.Common.Utility
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    /// <summary>
    /// The certificate based encryption services.
    /// </summary>
    public class CertificateCryptography : ICertificateCryptography
    {
        /// <summary>
        /// The certificate provider.
        /// </summary>
        private readonly Func<X509Certificate2Collection> certificateProvider;

        /// <summary>
        /// Serialises use of the shared accessor in CertEncryption.
        /// </summary>
        private static readonly object AccessorLock = new object();

        /*
         * The CertificateCryptography implements ICertificateCryptography, the properties methods
         * Encrypt and Decrypt.
         *
         * The constructor applies the default certificate provider in the abscence of one being
         * provided.
         */
        public CertificateCryptography()
        {
            // Resets the shared static accessor in CertEncryption, replacing any custom provider
            // set earlier by any instance.
            CertEncryption.SetDefaultCertAccessors();
        }

        public CertificateCryptography(Func<X509Certificate2Collection> certificateProvider)
        {
            Guard.ArgumentNotNull(certificateProvider, "certificateProvider");
            this.certificateProvider = certificateProvider;
            // Installs the provider for the whole process, not just this instance.
            CertEncryption.SetCertAccessor(this.certificateProvider);
        }

        public string Encrypt(string plaintext)
        {
            Guard.ArgumentNotNull(plaintext, "plaintext");

            string result;
            lock (AccessorLock)
            {
                this.ApplyCertAccessor();
                result = CertEncryption.Encrypt(plaintext);
            }
            // The XML holds only base64 and element names, so ASCII encoding loses nothing here.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(result));
        }

        public string Decrypt(string encryptedText)
        {
            Guard.ArgumentNotNull(encryptedText, "encryptedText");

            var decoded = Convert.FromBase64String(encryptedText);
            // Input must be the base64 form Encrypt returns; invalid base64 throws
            // FormatException, which is not wrapped.
            lock (AccessorLock)
            {
                this.ApplyCertAccessor();
                return CertEncryption.Decrypt(Encoding.ASCII.GetString(decoded));
            }
        }

        private void ApplyCertAccessor()
        {
            if (this.certificateProvider == null)
            {
                CertEncryption.SetDefaultCertAccessors();
            }
            else
            {
                CertEncryption.SetCertAccessor(this.certificateProvider);
            }
        }
    }
}
