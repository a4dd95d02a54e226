using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    /// <summary>
    /// Object for dealing with the certificate Store
    /// </summary>
    public class CertificateStoreCore : ICertificateStore
    {
        #region Private Constants

        /// <summary>
        /// The storename from which we'll retrieve trusted certificate authority certificates 
        /// </summary>
        private const StoreName s_StoreName = StoreName.Root;

        /// <summary>
        /// The certificate store location for the current user - tested first
        /// </summary>
        private const StoreLocation s_StoreLocationCurrentUser = StoreLocation.CurrentUser;

        /// <summary>
        /// The certificate store location for the system - tested second
        /// </summary>
        private const StoreLocation s_StoreLocationLocalMachine = StoreLocation.LocalMachine;

        #endregion

        #region Private Members

        /// <summary>
        /// The tracer to be used for logging
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(CertificateStoreCore));

        #endregion
        #region Constructors

        /// <summary>
        /// Class constructor -  no op
        /// </summary>
        public CertificateStoreCore()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method to return if the certificate exists within 
        /// the trusted Certificate Authority root certificate store - the 
        /// store can be either the local-machine store or the current-users store
        /// </summary>
        /// <param name="certificateContents">The certificate contents as a byte-array for probing</param>
        /// <returns><c>true</c> if the certificate exists with the trusted Certificate Authority store, otherwise false</returns>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        public bool CertificateExistsInStore(byte[] certificateContents)
        {
            // Only the bytes are guarded; bytes that do not parse raise CryptographicException,
            // which is caught below and reported as not found.
            Guard.ArgumentNotNull(certificateContents, "certificateContents");
            bool certExistsInStore = false;
            try
            {
                X509Certificate2 certificate2 = new X509Certificate2(certificateContents);
                X509Store store = new X509Store(CertificateStoreCore.s_StoreName, CertificateStoreCore.s_StoreLocationCurrentUser);

                // The current user's Root store is checked first; the machine store is opened only
                // if the certificate is not found there.
                store.Open(OpenFlags.ReadOnly);
                // Contains compares certificates by value, not by reference, so a copy built from
                // the same bytes is found.
                if (store.Certificates.Contains(certificate2))
                {
                    tracer.InfoMsg("The store contained the certificate for the current user in the StoreLocation.CurrentUser");
                    certExistsInStore = true;
                }
                else
                {
                    tracer.InfoMsg("The store did not contain the certificate for the current user in the StoreLocation.CurrentUser - trying for the local machine");
                    // The current-user store object is replaced here without being closed.
                    store = new X509Store(CertificateStoreCore.s_StoreName, CertificateStoreCore.s_StoreLocationLocalMachine);
                    store.Open(OpenFlags.ReadOnly);

                    if (store.Certificates.Contains(certificate2))
                    {
                        // This message says current user, but the match here is in the local
                        // machine store.
                        tracer.InfoMsg("The store contained the certificate for the current user in the StoreLocation.LocalMachine");
                        certExistsInStore = true;
                    }
                    else
                    {
                        tracer.InfoMsg("The store did not contain the certificate for the current user in the StoreLocation.LocalMachine. The answer is no, and that's final");
                    }
                }
            }
            catch (CryptographicException ex)
            {
                tracer.ErrorMsg("Error checking Certificate", ex);
                // Any parse or store error counts as "not in store", so the CA fallback answers
                // false rather than throwing.
                certExistsInStore = false;
            }

            return certExistsInStore;
        }
        
        #endregion
    }
}
