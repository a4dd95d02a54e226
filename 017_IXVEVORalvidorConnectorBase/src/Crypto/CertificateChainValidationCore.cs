using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    /// <summary>
    /// Class responsible for providing methods meant to be used in the validation of a SSL certificate chain
    /// </summary>
    /// <remarks>
    /// The Certificate Validation in the application will choose between three different certificate validation
    /// routines:
    /// 
    /// (1) The Default Behavior provided by .NET And the OS. When this method is used for validating a server certificate, we will be using the built-in validation behavior for server certificates provided by the framework.
    /// (2) The Fallback Behavior, where we essentially test a failing server certificate from the built-in behavior to determine if the issue is the fact that we don't have the Certificate Root Authority Certificate in our store. Currently if this is the case, we will trust the
    ///     certificate, otherwise we will not.
    /// (3) The full certificate chain / CRL checking behavior. In this case instead of relying on the built-in validation facilities, the application will perform a manual inspection of the
    ///     the certificate's SSL chain and also check for CRLs
    /// </remarks>
    public class CertificateChainValidationCore : ICertificateChainValidation
    {
        #region Private Members

        /// <summary>
        /// The maximum size we will download for any given CRL or CAcert. This prevents downloading of large 
        /// non-certificate data that may occur if the web request is an HTML's page or something else that's out of scope 
        /// </summary>
        private const long s_MaxCrlContentBytes = 64L * 1024L * 1024L; // 64MB


        /// <summary>
        /// The minimum chain length we will consider a chain that we have generated to be valid.
        /// </summary>
        /// <remarks>
        /// A signed certificate can be signed by root-CA cert or intermediate CA certificates. A succssfully built chain by this code always includes the signed certificate itself,
        /// so a valid chain always has a minimum size of 2, or 3 in the case that it built out to the root-CA certificate
        /// </remarks>
        private const int s_MinCertificateChainLength = 2;

       

        /// <summary>
        /// helper class that provides the ability to request URI content
        /// </summary>
        private readonly ICertificateChainWebRequest m_CertificateChainWebRequest;

        /// <summary>
        /// helper class that provides extension methods to Certificate
        /// </summary>
        private readonly ICertificateExtensions m_CertificateExtensions;

        /// <summary>
        /// helper class that provides access to X509Chain
        /// </summary>
        private readonly IX509ChainOperations m_ChainOperations;

        /// <summary>
        /// class that encapsulates the basic certificate chain validation logic
        /// </summary>
        private readonly ICertificateValidator m_certificateValidator;

        /// <summary>
        /// The tracer to be used for logging
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(CertificateChainValidationCore));

        #endregion


        #region Constructors

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="certificateWebRequest">The WebRequest interface use to acquire additional certificates</param>
        /// <param name="certificateExtensions">the certificate extensions that will provide workflow logic for a given certificate</param>
        /// <param name="chainOperations">the interface to the work related to chain operations and evaluation</param>
        /// <param name="certificateValidator">the revolcation checking logic to apply to the certificate.</param>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        public CertificateChainValidationCore(ICertificateChainWebRequest certificateWebRequest, ICertificateExtensions certificateExtensions, IX509ChainOperations chainOperations, ICertificateValidator certificateValidator)
        {
            // All four collaborators are required; failing fast here means no method below needs
            // its own null check on them.
            Guard.ArgumentNotNull(certificateWebRequest, "certificateWebRequest");
            Guard.ArgumentNotNull(certificateExtensions, "certificateExtensions");
            Guard.ArgumentNotNull(chainOperations, "chainOperations");
            Guard.ArgumentNotNull(certificateValidator, "certificateValidator");

            m_CertificateChainWebRequest = certificateWebRequest;
            m_CertificateExtensions = certificateExtensions;
            m_ChainOperations = chainOperations;
            m_certificateValidator = certificateValidator;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Method that ensures the length of the certificate chain is OK. Ideally we hope that the chain is valid to the root CA, which means we'll see 3 in the chain. We will accept 2 in the chain
        /// however as a compromise since this means that we at least have the self signed certificate and one cert in the chain. 1 in the chain means no good and considered an error condition
        /// </summary>
        /// <param name="certificate">The Certificate</param>
        /// <param name="extraStoreCertificates">The intermediate CA certificates that were acquired with the certificate chain</param>
        /// <returns><c>true</c> if Chain length is OK, <c>false</c> otherwise.</returns>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        public bool ValidateCertificateChainLength(X509Certificate2 certificate, IEnumerable<X509Certificate2> extraStoreCertificates)
        {
            // Only the certificate is guarded; a null extraStoreCertificates is accepted and means
            // the chain is built from local stores alone.
            Guard.ArgumentNotNull(certificate, "certificate");

            // The length comes from a chain built with all verification flags allowed and no
            // revocation check, so it counts elements found, not whether the chain is trusted.
            int chainLength = m_CertificateExtensions.GetCertificateChainLength(certificate, extraStoreCertificates);

            string certificateNameAndSerialNumber = m_CertificateExtensions.GetCertificateNameAndSerialNumber(certificate);
            tracer.InfoMsg("Chain Length for Certificate " + certificateNameAndSerialNumber + " was " + chainLength);

            // A certificate accepted as a CA, by its basic constraints or by being in a local Root
            // store, passes whatever its chain length, since a root may be alone in its own chain.
            if (m_CertificateExtensions.IsRootCertificateAuthorityCertificate(certificate))
            {
                // The "{0}" placeholder is not filled, so the certificate name does not appear in
                // this message.
                tracer.InfoMsg("Certificate [{0}] was a Root Certificate Authority Certificate. By definition, the chain length is OK");

                return true;
            }

            // With a minimum of 2, a chain holding only the certificate itself (length 1) fails,
            // while certificate plus one issuer (length 2) passes.
            if (chainLength >= s_MinCertificateChainLength)
            {
                tracer.InfoMsg("Certificate Chain Length is allowable");
                return true;
            }

            tracer.ErrorMsg("Certificate Chain Length is not valid");
            return false;
        }

        /// <summary>
        /// this is a public method that allows us to manually acquire, parse and return a chain of X509 certificate chains
        /// </summary>
        /// <param name="certificate">The starting certificate</param>
        /// <param name="proxy">The proxy to which we will connect for obtaining the target contents</param>
        /// <returns>A list of all certificates acquired during the chain-discovery process except the certificate that was passed in</returns>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        public IEnumerable<X509Certificate2> AcquireCertificateChain(X509Certificate2 certificate, IWebProxy proxy)
        {
            // The certificate is checked here so that a null is rejected before the recursive walk
            // begins; the proxy may be null, in which case the request uses its default proxy.
            Guard.ArgumentNotNull(certificate, "certificate");

            return InternalAcquireCertificateChain(certificate, proxy);
        }

        /// <summary>
        /// Method provides us the ability to validate a certificate chain - the 'm_CertificateValidator' member class is used to 
        /// check for the certificate revocation status using whatever means are available - CRLs, OCSPs, whatever. In this case
        /// the behavior of the validator logic handles all of that complexity away form us here
        /// </summary>
        /// <param name="chain">The certificate chain to be validated</param>
        /// <param name="proxy">The proxy through which we will connect for attempting to check revocation</param>
        /// <returns>true if the chain is validated, false otherwise</returns>
        public bool ValidateCertificateChain(X509Chain chain, IWebProxy proxy)
        {
            // Only the chain is guarded; proxy is passed to the validator unchanged, even when
            // null.
            Guard.ArgumentNotNull(chain, "chain");
            // Starts true and is only ever set to false, so a chain with no elements counts as
            // valid.
            bool allCertificatesAreValid = true;
            // verify that each certificate in the chain has not been revoked.
            X509ChainElementEnumerator enumerator = chain.ChainElements.GetEnumerator();
            // The loop does not stop at the first failure, so every revoked or null element gets
            // logged before the combined result is returned.
            while (enumerator.MoveNext())
            {
                X509ChainElement element = enumerator.Current;

                // we require to have a valid certificate, otherwise the chain is trivially not valid
                if (element.Certificate != null)
                {
                    // check to see if the certificate has been revoked
                    ValidationResult result = m_certificateValidator.HasCertificateBeenRevoked(element.Certificate, proxy, null);

                    // A false Result marks the whole chain invalid; the error messages are only
                    // logged and do not change the outcome.
                    if (!result.Result)
                    {
                        allCertificatesAreValid = false;

                        string nameAndSerialNumber = m_CertificateExtensions.GetCertificateNameAndSerialNumber(element.Certificate);
                        // This fallback keeps the log line readable if the name lookup returns
                        // null.
                        if (nameAndSerialNumber == null)
                        {
                            nameAndSerialNumber = "null certificate name";
                        }

                        // log the error messages in the return
                        foreach (string errorMessage in result.ErrorMessages)
                        {
                            // Null entries in the error list are skipped rather than logged as
                            // empty text.
                            if (errorMessage != null)
                            {
                                tracer.ErrorMsg("Chain Validation Error in " + nameAndSerialNumber + " certificate. Validation result error was " + errorMessage);
                            }
                        }
                    }
                }
                else
                {
                    // A chain element with no certificate cannot be checked for revocation, so it
                    // makes the chain invalid.
                    allCertificatesAreValid = false;
                    tracer.ErrorMsg("Null Chain Element certificate detected");
                }
            }

            // noting to do here, since if the validation fails, then the chain cannot be valid / trusted
            return allCertificatesAreValid;
        }


        /// <summary>
        /// Method that provides the encapsulation of the work required to ::
        ///     1) create a new certificate verification chain that is a copy of the provided chain
        ///     2) clear any extraneous flags from the copied chain, notably the 'untrusted root' flag
        ///     3) add the PossiblyMissingCertificates into the chains extra store
        ///     4) ask the chain/policy to rebuild using the new information
        /// </summary>
        /// <param name="certificateToValidate">The certificate whose chain we're validating, at the base level of the chain</param>
        /// <param name="originalCertificateChain">The chain that was built in the original certificate validation exercise</param>
        /// <param name="extraStoreCertificates">The certificates acquired using AIA that all or in part contain the certificates
        /// that fix the original chain</param>
        /// <returns>Whether the chain build attempt succeeded or not</returns>
        public ExtraStoreChainValidationResult ValidateCertificateUsingExtraStore(X509Certificate2 certificateToValidate, X509Chain originalCertificateChain, IEnumerable<X509Certificate2> extraStoreCertificates)
        {
            // extraStoreCertificates is not guarded; null or empty simply rebuilds the chain with
            // no added certificates.
            Guard.ArgumentNotNull(certificateToValidate, "certificateToValidate");
            Guard.ArgumentNotNull(originalCertificateChain, "originalCertificateChain");

            // A new chain is used so that the caller's original chain, with its status and
            // elements, stays as it was.
            X509Chain copiedChain = new X509Chain();
            copiedChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck; // we can turn off revocation checking because if we're in this condition, then the revocation checker has already returned SUCCESS on the previous round and this workflow is only to fix missing ROOT-CA or INTERMEDIATE-CA issues
            // need to establish equal verification flags for the new chain as was in the old chain
            copiedChain.ChainPolicy.VerificationFlags = m_ChainOperations.GetVerificationFlags(originalCertificateChain);

            // The sequence is copied to a list once, so a lazy sequence is enumerated a single
            // time for both the count and the adds.
            if (extraStoreCertificates != null && extraStoreCertificates.Any())
            {
                List<X509Certificate2> cachedExtraStoreCertificates = new List<X509Certificate2>(extraStoreCertificates);
                // These progress messages are logged at error level, so they appear even when info
                // logging is off.
                tracer.ErrorMsg("Adding the following " + cachedExtraStoreCertificates.Count + " certificates to the certificate Chain's extra store for validation purposes");
                foreach (X509Certificate2 certificate in cachedExtraStoreCertificates)
                {
                    // add the certificate to the chain's extra store
                    tracer.DebugMsg("***************************************");
                    TraceOutCertificateData(certificate);
                    tracer.ErrorMsg("adding this certificate the the extra store of the original certificate chain");
                    copiedChain.ChainPolicy.ExtraStore.Add(certificate);
                    tracer.DebugMsg("***************************************");
                }

            }
           
            tracer.ErrorMsg("attempting to re-validate the certificate using the newly acquired chain");

            // The chain is built against a new X509Certificate2 made from the input, not the
            // caller's own instance.
            bool chainBuiltSuccessfully = m_ChainOperations.Build(copiedChain, new X509Certificate2(certificateToValidate));

            // The rebuilt chain is returned on both success and failure, so the caller can inspect
            // its elements and status.
            ExtraStoreChainValidationResult result = new ExtraStoreChainValidationResult()
            {
                IsCertificateValid = chainBuiltSuccessfully,
                ValidationChain = copiedChain
            };

            // Status is traced only on failure; a successful build logs nothing more.
            if (!chainBuiltSuccessfully)
            {
                tracer.ErrorMsg("The validation of the certificate using the extra store certificates failed");
                TraceOutChainStatus(copiedChain);
            }

            return result;    
        }


        /// <summary>
        /// Method that provides the encapsulation of the work required - determining if the situation that the chain-status is within a workflow that could be resolved through the
        /// downloading of new extra-store certificates; in particular this method tests to see whether or not the partial-chain flag is set - this is a precursor
        /// to validating the certificate with extra store certificates
        /// </summary>
        /// <param name="chain">The chain that is to be tested</param>
        /// <returns>True if the chain is suitable for attempting to acquire an extra store to correct the validation error</returns>
        public bool IsPossiblyCorrectableChainError(X509Chain chain)
        {
            // Only the chain-wide status array is examined; per-element status is not.
            bool eligibleForExtraStoreValidation = false;

            X509ChainStatus[] chainStatus = m_ChainOperations.GetChainStatus(chain);
            // A null status array is treated as not correctable.
            if (chainStatus != null)
            {
                tracer.ErrorMsg("chain status in IsPossiblyCorrectableChainError");
                for (int i = 0; i < chainStatus.Length; i++)
                {
                    X509ChainStatus status = chainStatus[i];
                    tracer.ErrorMsg("Chain Element " + i + " Status was " + status.Status);
                    // Only an exact PartialChain value matches; a status combining PartialChain
                    // with other flags in one entry will not match this comparison.
                    if (status.Status == X509ChainStatusFlags.PartialChain)
                    {
                        tracer.ErrorMsg("detected that the chain status contained a status flag of PartialChain. This is a possibly correctable condition");
                        // The loop continues after a match so every status entry is still logged.
                        eligibleForExtraStoreValidation = true;
                    }
                }
            }

            return eligibleForExtraStoreValidation;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// method that provides the ability to recurse through the AIA certificate hierarchy for a given certificate
        /// and obtain a list of all discoverable certificates starting with the passed in cert. If no certificates of
        /// any type are discoverable, the method returns an empty list, otherwise the list has one or more elements in it.
        /// The issuing/Self signed cert is NOT returned
        /// </summary>
        /// <param name="certificate">The starting certificate</param>
        /// <param name="proxy">The proxy to which we will connect for obtaining the target contents</param>
        /// <returns>A list of zero or more values containing all of the issuing chain certificates for the passed in certificate</returns>
        private IEnumerable<X509Certificate2> InternalAcquireCertificateChain(X509Certificate2 certificate, IWebProxy proxy)
        {
            return InternalAcquireCertificateChain(certificate, proxy, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// recursive worker for the AIA walk; a certificate whose thumbprint was already seen in this walk is not followed again
        /// </summary>
        private IEnumerable<X509Certificate2> InternalAcquireCertificateChain(X509Certificate2 certificate, IWebProxy proxy, HashSet<string> visitedThumbprints)
        {
            // The guard repeats on each recursive call, because the certificate parsed from
            // downloaded data is passed back in here.
            Guard.ArgumentNotNull(certificate, "certificate");
            visitedThumbprints.Add(certificate.Thumbprint);

            List<X509Certificate2> certificateChainList = new List<X509Certificate2>();

            // get the AIA (Authority Information Access) property
            string certificateNameAndSerial = m_CertificateExtensions.GetCertificateNameAndSerialNumber(certificate);
            // Null and empty URI lists are handled separately below, but both end with no
            // certificates added for this level.
            IEnumerable<Uri> uriList = m_CertificateExtensions.GetIssuerCertificateHttpAcquisitionUris(certificate);

            if (uriList == null)
            {
                tracer.InfoMsg("Could not obtain certificate issuer URL for certificate " + certificateNameAndSerial + ". The URL list was null");
            }
            else
            {
                // With no issuer URIs the recursion stops here, which is the normal end of the
                // walk at a certificate that names no issuer location.
                if (!uriList.Any())
                {
                    tracer.InfoMsg("Could not obtain certificate issuer URL for certificate " + certificateNameAndSerial + ". The URL list was empty");
                }
                else
                {
                    // check to see if the AIA contains the issuer certificate and so attempt to obtain it from that location
                    // if the issuing certificate hasn't revoked the certificate
                    foreach (var uri in uriList)
                    {
                        tracer.InfoMsg("Attempting to obtain issuer certificate from " + uri);
                        // supports downloading of certificates from the certificate Issuers HTTP source - get the content from the uri and
                        // convert it to an X509 certificate
                        byte[] certContent = null;
                        try
                        {
                            // Only WebException is caught; any other exception from the download
                            // propagates out of the whole chain walk.
                            certContent = m_CertificateChainWebRequest.GetUriTargetContent(uri, proxy);
                        }
                        catch (WebException exWeb)
                        {
                            tracer.ErrorMsg("Unable to acquire certificate due to web exception being thrown.", exWeb);
                            certContent = null;
                        }
                        if (certContent != null)
                        {
                            tracer.InfoMsg("Data was retrieved from " + uri + ". Attempting to convert byte stream into a certificate.");
                            X509Certificate2 foundCertificate = null;
                            try
                            {
                                // Bytes that do not parse as a certificate (for example an HTML
                                // page) raise CryptographicException and this URI is skipped.
                                foundCertificate = new X509Certificate2(certContent);
                                if (visitedThumbprints.Contains(foundCertificate.Thumbprint))
                                {
                                    tracer.InfoMsg("Certificate retrieved from " + uri + " was already seen in this chain walk and is not followed again");
                                    continue;
                                }
                                certificateChainList.Add(foundCertificate);

                                // since the found certificate might itself have further certificates in the chain that
                                // may need to be downloaded, check for further issuers after we've successfully parsed the
                                // current certificate
                                List<X509Certificate2> subCertificateList = new List<X509Certificate2>(InternalAcquireCertificateChain(foundCertificate, proxy, visitedThumbprints));
                                certificateChainList.AddRange(subCertificateList);
                                
                                // no further processing needed here, move to next iteration of the foreach loop
                                continue;
                            }
                            catch (CryptographicException exInvalidCert)
                            {
                                // A failed parse is logged at info level and does not stop the
                                // other URIs from being tried.
                                tracer.InfoMsg("Data Retrieved from " + uri + " did not result in a valid X509Certificate2 object", exInvalidCert);
                                continue;
                            }
                        }
                        else
                        {
                            // Null content comes from a non-HTTP request, a missing response
                            // stream or a response over the size limit.
                            tracer.ErrorMsg("Return content from " + uri + " resulted in a null byte array");
                            continue;
                        }
                    }
                }
            }

            // The starting certificate is never in this list; only certificates downloaded at this
            // or deeper levels are.
            return certificateChainList;
        }

        /// <summary>
        /// method that traces out the details of a given certificate, usually for diagnostic purposes
        /// </summary>
        /// <param name="certificate">The certificate about which we're going to trace data</param>
        private void TraceOutCertificateData(X509Certificate2 certificate)
        {
            // A null certificate is logged rather than thrown, so tracing cannot break the
            // validation flow that calls it.
            if (certificate == null)
            {
                tracer.ErrorMsg("The certificate passed in to TraceOutCertificateData was null");
            }
            else
            {
                string name = m_CertificateExtensions.GetCertificateNameAndSerialNumber(certificate);
                tracer.InfoMsg("Certificate Serial Number that was validated: " + name);
            }
        }

        /// <summary>
        /// method that traces out all certificate chain status flags and the string value for the status-information object related to the chain as a whole
        /// </summary>
        /// <param name="chain">The certificate chain about which we're going to trace chain status data</param>
        private void TraceOutChainStatus(X509Chain chain)
        {
            // Returns early on null so the status lookup below, which guards against null, is
            // never reached with one.
            if (chain == null)
            {
                tracer.ErrorMsg("chain object passed into TraceOutChainStatus was null");
                return;
            }

            X509ChainStatus[] chainStatus = m_ChainOperations.GetChainStatus(chain);
            if (chainStatus != null)
            {
                tracer.ErrorMsg("Begin Chain Status and StatusInformation Logging");
                foreach (var item in chainStatus)
                {
                    tracer.ErrorMsg("Begin logging item in chain status");

                    // log the X509ChainStatus Flag off the chain
                    string statusValue = "null or empty";
                    // An enum's ToString is never null or empty, so in practice this always takes
                    // the flag names.
                    if (!string.IsNullOrEmpty(item.Status.ToString()))
                    {
                        statusValue = item.Status.ToString();
                    }
                    tracer.ErrorMsg("Status: " + statusValue);

                    // log the string related to the chain status, for example "This certificate was revoked by its certificate authority"
                    string statusInformation = "null or empty";
                    if (!string.IsNullOrEmpty(item.StatusInformation))
                    {
                        statusInformation = item.StatusInformation;
                    }
                    tracer.ErrorMsg("Status Information: " + statusInformation);

                    tracer.ErrorMsg("End logging item in chain status");
                }
                tracer.ErrorMsg("End Chain Status and StatusInformation Logging");
            }
            else
            {
                tracer.ErrorMsg("Could not get the chain Status");
            }
        }
    
        #endregion
    }
}
