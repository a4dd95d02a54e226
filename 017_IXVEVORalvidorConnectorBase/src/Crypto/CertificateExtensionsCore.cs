using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;


namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    /// <summary>
    /// Object wraps the class X509Certificate2 with helper methods for dealing with certificates and their extensions
    /// </summary>
    public class CertificateExtensionsCore : ICertificateExtensions
    {
        #region Private Members

        /// <summary>
        /// helper class that give us knowledge about the certificates that are already in the store
        /// </summary>
        private readonly ICertificateStore m_CertificateStore;

        /// <summary>
        /// The tracer object to be used for logging
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(CertificateExtensionsCore));

        #endregion


        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="certificateStore">helper class that give us knowledge about the certificates that are already in the store</param>
        /// <exception cref="ArgumentNullException">If one or more of the parameters are null</exception>
        public CertificateExtensionsCore(ICertificateStore certificateStore)            
        {
            // The store is required because CA checks fall back to it when a certificate has no
            // basic constraints extension.
            Guard.ArgumentNotNull(certificateStore, "certificateStore");
            m_CertificateStore = certificateStore;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method that provides read/access to the location(s) of Credential/Certificate Revocation Lists (CRLs) 
        /// specified by the certificate's CRL extension - Expects to return zero or more values here. If there are no CRL Uri's
        /// defined for the certificate, an empty list will be returned, otherwise one of more CRL Uri's will be returned
        /// </summary>
        /// <param name="certificate">The certificate to act upon</param>
        /// <returns>The URI of the Certificate Revocation List for the given certificate or null if the extension isn't present - all URIs are returned if more than one is found</returns>
        /// <exception cref="ArgumentNullException">If certificate is null</exception>
        public IEnumerable<Uri> GetCertificateRevocationListUris(X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");
            // The list may be null or empty; it is returned as it is, so callers must handle both.
            IEnumerable<Uri> uriList = certificate.GetCertificateRevocationListUris();

            string certificateNameAndSerial = this.GetCertificateNameAndSerialNumber(certificate);
            if (uriList == null)
            {
                tracer.InfoMsg("Did not find any Certificate Revocation Uris for Certificate  - the returned list was null");
            }
            else
            {
                if (uriList.Any() == false)
                {
                    tracer.InfoMsg("Did not find any Certificate Revocation Uris for Certificate " + certificateNameAndSerial + " - the returned list was empty");
                }
                else
                {
                    foreach (var uri in uriList)
                    {
                        tracer.InfoMsg("Found a Certificate Revocation Uri at " + uri + " for Certificate " + certificateNameAndSerial);
                    }
                }
            }

            return uriList;
        }

        /// <summary>
        /// Method that provides read access to the http location(s) from which the issuer certificate can be acquired,
        /// as specified by the certificate's Authority Information Access (AIA) extension
        /// </summary>
        /// <param name="certificate">The certificate to act upon</param>
        /// <returns>The URIs of the issuer certificate for the given certificate</returns>
        /// <exception cref="ArgumentNullException">If certificate is null</exception>
        public IEnumerable<Uri> GetIssuerCertificateHttpAcquisitionUris(X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");
            // Null and empty results are only logged and passed through; the chain walk treats
            // either as "no issuer to download".
            IEnumerable<Uri> uriList = certificate.GetIssuerCertificateHttpAcquisitionUris();

            string certificateNameAndSerial = this.GetCertificateNameAndSerialNumber(certificate);
            if (uriList == null)
            {
                tracer.InfoMsg("No Certificate Issuer Http locations for certificate " + certificateNameAndSerial + " - the returned list was null");
            }
            else
            {
                if (uriList.Any() == false)
                {
                    tracer.InfoMsg("No Certificate Issuer Http locations for certificate " + certificateNameAndSerial + " - the returned list was empty");
                }
                else
                {
                    tracer.InfoMsg("Certificate Issuer Http Locations for certificate " + certificateNameAndSerial + ":");
                    foreach (var uri in uriList)
                    {
                        tracer.InfoMsg(uri.ToString());
                    }
                }
            }

            return uriList;
        }

        /// <summary>
        /// Method that determines if a certificate is allowed to act as a Certificate Authority (e..g root-CA/intermediate CA);
        /// Because not all certificates support Authority Information Access (AIA) extensions, we do a less precise check here to see if the certificate is, in fact, a CA certificate
        /// by applying the two rules:
        ///     1) if the certificate is trusted for certificate authority activity based on its basic constraints extension, then go with that
        ///     2) otherwise, check to see if the certificate is present in the installed certificates well-known "Root" store.
        /// </summary>
        /// <param name="certificate">the certificate that we-re testing for Certificate Authority</param>
        /// <returns><c>true</c> if the certificate is a Certificate Authority certificate (root or intermediate) - false otherwise</returns>
        public bool IsRootCertificateAuthorityCertificate(X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            // first see if the certificate was extended to be its own CA - in this case, we accept the value
            bool isRootCertificateAuthorityCertificate = certificate.BasicConstraintsExtensionAllowsForCertificateAuthority();
            if (!isRootCertificateAuthorityCertificate)
            {
                // if the certificate did not specifically say that it was a CA certificate, then we check to see if it has the basic constraints
                // extension - in this case, the extension says NO and we accept this value
                if (certificate.HasBasicConstraintsExtension())
                {
                    tracer.InfoMsg("The Certificate is not allowed to be a root CA certificate due to the value of the Basic Constraints Extension");
                }
                else
                {
                    // the certificate has supplied neither of these extensions - provide
                    // a message indicating that we're falling back on the certificate store
                    tracer.InfoMsg("The certificate did not report itself as being a root certificate and has no basic constraints extension disallowing it from being a root CA. Falling back to checking to see if it is installed in the local store");

                    // We ask the certificate store for all certificates
                    // that exist and see if this certificate's data is in the collection. 
                    isRootCertificateAuthorityCertificate = m_CertificateStore.CertificateExistsInStore(certificate.GetRawCertData());
                }
            }

            string certificateSerial = this.GetCertificateNameAndSerialNumber(certificate);
            if (isRootCertificateAuthorityCertificate)
            {
                tracer.InfoMsg("Certificate " + certificateSerial + " is a Root CA Certificate");
            }
            else
            {
                tracer.InfoMsg("Certificate " + certificateSerial + " is NOT a Root CA Certificate");
            }

            return isRootCertificateAuthorityCertificate;
        }


        /// <summary>
        /// Method that returns the Subject Name of the certificate
        /// <seealso cref="X509Certificate2.IssuerName"/>.
        /// 
        /// If the subject name (CN) is null, the issuer name is returned
        /// </summary>
        /// <param name="certificate">The certificate to act upon</param>
        /// <returns>The string value of the Subject Name for the certificate</returns>
        /// <exception cref="ArgumentNullException">If certificate is null</exception>
        public string GetCertificateName(X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            string certificateName = certificate.GetCertificateName();
            tracer.InfoMsg("Certificate Name is " + certificateName);
            return certificateName;
        }

        /// <summary>
        /// Method that retrieves the serial number of the certificate, or a placeholder text if it doesn't have one
        /// </summary>
        /// <param name="certificate">The certificate to act upon</param>
        /// <returns>The serial number of the certificate or a placeholder text if it doesn't properly have one</returns>
        /// <exception cref="ArgumentNullException">If certificate is null</exception>
        public string GetCertificateSerialNumber(X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            string certificateSerialNumber = certificate.SerialNumber;
            // A null or empty serial is replaced by placeholder text, so the returned string is
            // never empty.
            if (string.IsNullOrEmpty(certificateSerialNumber))
            {
                certificateSerialNumber = "Certificate serial number was null or empty";
            }
            tracer.InfoMsg("Certificate serial number was " + certificateSerialNumber);
            return certificateSerialNumber;
        }

        /// <summary>
        /// extension method that retrieves the certificate name and the certificate serial number of the certificates
        /// </summary>
        /// <param name="certificate">The certificate to act upon</param>
        /// <returns>A string containing the name (subject) and the serial number of the certificate</returns>
        public string GetCertificateNameAndSerialNumber(X509Certificate2 certificate)
        {
            // Each call also triggers the info logs in the name and serial getters, so every use
            // of this helper writes two extra log lines.
            string nameAndSerialNumber = string.Format(CultureInfo.InvariantCulture, "Name: {0} - SerialNumber: {1}", this.GetCertificateName(certificate), this.GetCertificateSerialNumber(certificate));
            return nameAndSerialNumber;
        }

        /// <summary>
        /// Method that provides us the ability to determine waht the chain length (to the RootCA certificate) is for a particular 
        /// certificate
        /// </summary>
        /// <remarks>
        /// The chain built here is only used for determining the chain length; it is built with all verification flags allowed and without
        /// revocation checking, so its build result says nothing about the trustworthiness of the certificate
        /// </remarks>
        /// <param name="certificate">The certificate to act upon</param>
        /// <param name="extraStoreCertificates">Certificates that the .NET code will consider part of the chain, in particular this is the AIA certificate chain</param>
        /// <returns>The number of certificates in the chain, including the self-signed certificate, the CA certificate, the intermediate certificate, and potentially the intermediate CA certificate</returns>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        public int GetCertificateChainLength(X509Certificate2 certificate, IEnumerable<X509Certificate2> extraStoreCertificates)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            // A new chain per call keeps each length count independent of earlier builds.
            X509Chain chain = new X509Chain();

            // extra store must be added first here because this setting gets inspected as part of the build process at the end of this function
            if (extraStoreCertificates != null)
            {
                // The extra store is copied into an array so the given sequence is enumerated only
                // once.
                chain.ChainPolicy.ExtraStore.AddRange(extraStoreCertificates.ToArray());
            }
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck; // revocation checking can happen elsewhere and more specific than X509 Certificate chains - this is just for determining chain length
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags; // in this case, since we're only determining chain length, all flags are allowed

            // the build method will tolerate an invalid cert chain - only the number of chain elements is used here.
            // In the situation where a cert chain is just one cert long, then the chain contains only the certificate itself
            chain.Build(certificate);
            
            int chainLength = chain.ChainElements.Count;
            
            string certificateNameAndSerialNumber = this.GetCertificateNameAndSerialNumber(certificate);
            tracer.InfoMsg("Chain Length for Certificate " + certificateNameAndSerialNumber + " was " + chainLength);

           
            return chainLength;
        }
 
        #endregion
    }
}
