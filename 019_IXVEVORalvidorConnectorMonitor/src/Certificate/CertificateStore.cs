using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Wraps the local machine's Personal and Root stores.
    /// </summary>
    internal class CertificateStore : ICertificateStore
    {
        private const string TraceFormat = @"source=CertificateStore, request={0}, message={1}";
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CertificateStore));
        private readonly IX509CertificateFactory itsCertificateFactory;

        public CertificateStore(IX509CertificateFactory certificateFactory)
        {
            itsCertificateFactory = certificateFactory;
        }

        public delegate bool CertificateSelector(X509Certificate2 certificate);

        /// <summary>
        /// Installs the signed certificate into the Local Machine Personal store.
        /// </summary>
        /// <param name="certificate">The signed certificate to install.</param>
        /// <param name="keyParameters">The key pair corresponding to the CSR for this certificate.</param>
        /// <returns>The result of installing the certificate.</returns>
        public bool InstallCertificateInLocalMachinePersonalStore(IX509Certificate certificate, string keyParameters)
        {
            X509Store store = null;
            try
            {
                // A new GUID container name gives each installed key its own CSP container, so
                // earlier keys are not overwritten.
                var cspParams = new CspParameters
                {
                    KeyContainerName = Guid.NewGuid().ToString(),
                    KeyNumber = (int)KeyNumber.Exchange,
                    Flags = CspProviderFlags.UseMachineKeyStore
                };

                X509Certificate2 newCert;
                using (var rsaProvider = new RSACryptoServiceProvider(cspParams))
                {
                    // Expects the XML produced by RSA.ToXmlString(true), which holds both private
                    // and public parameters.
                    rsaProvider.FromXmlString(keyParameters);

                    // CopyWithPrivateKey rather than setting PrivateKey, which Mono does not support.
                    newCert = new X509Certificate2(certificate.ToRawData()).CopyWithPrivateKey(rsaProvider);
                }

                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                store.Add(newCert);

                return true;
            }
            catch (FormatException)
            {
                TraceErrorMsg("InstallCertificateInLocalMachinePersonalStore", "certificate was not base64 encoded.");
                return false;
            }
            catch (Exception e)
            {
                TraceErrorMsg("InstallCertificateInLocalMachinePersonalStore", e.Message);
                return false;
            }
            finally
            {
                // The store may still be null if an earlier step threw before it was created.
                store?.Close();
            }
        }

        /// <summary>
        /// Deletes the specified certificate from the local machine's Personal store.
        /// </summary>
        /// <param name="certificateSelector">A method that selects the certificate of interest or the first certificate found.</param>
        /// <returns>True if the certificate is deleted, otherwise false.</returns>
        public bool DeleteCertificateFromLocalMachinePersonalStore(CertificateSelector certificateSelector)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                // FindInStore opens its own read-only handle, and the certificate it returns is
                // removed through this read-write handle.
                var certificate = FindInStore(certificateSelector, StoreName.My);
                if (certificate != null)
                {
                    store.Remove(certificate);
                }

                // Returns true even when nothing matched, because a missing certificate already
                // meets the goal.
                return true;
            }
            catch (Exception e)
            {
                TraceErrorMsg("DeleteCertificateFromLocalMachinePersonalStore", e.Message);
                return false;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Finds the certificate in local machine's Personal store.
        /// </summary>
        /// <param name="certificateSelector">A CertificateSelector object containing a method that determines the certificate to return.</param>
        /// <returns>The certificate in the store that is matched by the selector.</returns>
        public IX509Certificate FindCertificateInLocalMachinePersonalStore(CertificateSelector certificateSelector)
        {
            var x509 = FindInStore(certificateSelector, StoreName.My);

            if (x509 == null)
            {
                return null;
            }

            return itsCertificateFactory.Create(x509);
        }

        /// <summary>
        /// Finds the certificate in local machine's Root store.
        /// </summary>
        /// <param name="certificateSelector">A CertificateSelector object containing a method that determines the certificate to return.</param>
        /// <returns>The certificate in the store that is matched by the selector.</returns>
        public IX509Certificate FindCertificateInLocalMachineRootStore(CertificateSelector certificateSelector)
        {
            var x509 = FindInStore(certificateSelector, StoreName.Root);

            if (x509 == null)
            {
                return null;
            }

            return itsCertificateFactory.Create(x509);
        }

        /// <summary>
        /// Finds the first certificate matched by the selector in the specified store.
        /// </summary>
        /// <param name="certificateSelector">A CertificateSelector object containing a method that determines the certificate to return.</param>
        /// <param name="storeName">The store to search.</param>
        /// <returns>The certificate matched by the selector.</returns>
        private static X509Certificate2 FindInStore(CertificateSelector certificateSelector, StoreName storeName)
        {
            // Throws rather than returning null, because the catch below would otherwise hide a
            // missing selector as "not found".
            if (certificateSelector == null)
            {
                throw new ArgumentNullException(nameof(certificateSelector));
            }

            X509Certificate2 result = null;
            var store = new X509Store(storeName, StoreLocation.LocalMachine);
            try
            {
                // OpenExistingOnly stops a missing store from being created during a lookup.
                store.Open(OpenFlags.OpenExistingOnly);
                // Only the first match is returned, so the order of the store decides between
                // duplicates.
                foreach (var x509 in store.Certificates.Cast<X509Certificate2>().Where(x509 => certificateSelector(x509)))
                {
                    result = x509;
                    break;
                }
            }
            catch (Exception e)
            {
                TraceErrorMsg("FindInStore", e.Message);
                // Any store error is reported as "not found".
                result = null;
            }
            finally
            {
                store.Close();
            }

            return result;
        }

        private static void TraceErrorMsg(string request, string message)
        {
            Tracer.ErrorMsg(string.Format(CultureInfo.InvariantCulture, TraceFormat, request, message));
        }
    }
}
