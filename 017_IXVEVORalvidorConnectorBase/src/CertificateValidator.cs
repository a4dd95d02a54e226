/*
 * Checks whether a certificate appears in the certificate revocation lists it points to,
 * downloading each list over HTTP through the caller's proxy and caching it by absolute URI. The
 * X509Certificate overload converts its input and hands it to the X509Certificate2 overload. That
 * overload walks the distribution points, consults a delta list when the base list does not
 * contain the certificate, and reports through an optional status delegate and a ValidationResult.
 * GetCrlFromUri serves cached lists first and otherwise downloads under a lock shared by every
 * instance. Exceptions raised during conversion or the revocation walk are turned into an invalid
 * result instead of reaching the caller.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Http;
using IXVEVO.Ralvidor.Connector.Base.Crypto;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Instances keep only the injected logger, request factory and cache, so one validator can
    /// serve many checks; the only shared mutable guard is the static lock below.
    /// </summary>
    public class CertificateValidator : ICertificateValidator
    {
        private const string ComponentName = "IXVEVO.Ralvidor.Proxy.Common.CertificateValidator";

        private static ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(CertificateValidator));
        /// <summary>
        /// Static, so it is shared by all instances. Two validators with different caches still
        /// serialize their downloads. The second cache lookup in GetCrlFromUri depends on this lock
        /// to keep two threads from downloading the same list.
        /// </summary>
        private static readonly object CrlCacheLock = new object();

        private ICrlCache _crlCache;
        private ICloudProxyAuditLogger _logger;
        private IHttpWebRequestFactory _requestFactory;

        public CertificateValidator(ICloudProxyAuditLogger logger, IHttpWebRequestFactory requestFactory, ICrlCache crlCache)
        {
            _logger = logger;
            _requestFactory = requestFactory;
            _crlCache = crlCache;
        }

        /// <summary>
        /// Determines of a certificate has been revoked based on its CRL
        /// </summary>
        /// <param name="certificateToCheck">X509 certificate to check</param>
        /// <param name="webProxy">Web proxy, if any</param>
        /// <param name="setConnectorStatusDelegate">Delegate to set the connector status, can be null</param>
        /// <returns>Validation result</returns>
        public ValidationResult HasCertificateBeenRevoked(X509Certificate certificateToCheck,
                                                          IWebProxy webProxy,
                                                          SetConnectorStatus setConnectorStatusDelegate)
        {
            X509Certificate2 cert;
            try
            {
                // Conversion throws CryptographicException when the certificate data cannot be
                // read. That case is reported as CertificateDownloadError, with a result whose
                // only error is the exception message.
                cert = new X509Certificate2(certificateToCheck);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                if (setConnectorStatusDelegate != null)
                {
                    setConnectorStatusDelegate(ConnectorStatus.CertificateDownloadError);
                }
                List<string> errorList = new List<string>();
                errorList.Add(ex.Message);
                _logger.LogError(ComponentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - HasCertificateBeenRevoked - {0}", ex.Message));
                _tracer.ErrorMsg("Invalid certificate", ex);
                return new ValidationResult(false, errorList);
            }

            return HasCertificateBeenRevoked(cert, webProxy, setConnectorStatusDelegate);
        }

        /// <summary>
        /// Determines of a certificate has been revoked based on its CRL
        /// </summary>
        /// <param name="certificateToCheck">X509 certificate to check</param>
        /// <param name="webProxy">Web proxy, if any</param>
        /// <param name="setConnectorStatusDelegate">Delegate to set the connector status, can be null</param>
        /// <returns>Validation result</returns>
        public ValidationResult HasCertificateBeenRevoked(X509Certificate2 certificateToCheck,
                                                          IWebProxy webProxy,
                                                          SetConnectorStatus setConnectorStatusDelegate)
        {
            _tracer.DebugMsg("HasCertificateBeenRevoked() -- start");
            List<string> errorList = new List<string>();
            bool isValid = true;
            try
            {
                // Distribution points are checked in order, and the loop stops at the first list
                // that contains the certificate. If the certificate names no URIs, the loop does
                // not run and the result is valid with Ready status.
                foreach (Uri currentUri in certificateToCheck.GetCertificateRevocationListUris())
                {
                    _logger.LogInfo(ComponentName, string.Format(CultureInfo.InvariantCulture, "HasCertificateBeenRevoked - Checking for CRL at {0}", currentUri.ToString()));
                    // A download or parse failure here leaves the loop at once for the catch
                    // below, so any remaining URIs are not tried.
                    X509CertificateRevocationList crl = this.GetCrlFromUri(currentUri, webProxy, setConnectorStatusDelegate);
                    bool crlContainsCertificate = crl.ContainsCertificate(certificateToCheck);
                    string errorMsg = "Certificate validation failed, certificate contained in CRL";
                    // The delta list is fetched only when the base list does not already contain
                    // the certificate. The message is switched so the error names which list
                    // matched.
                    if (!crlContainsCertificate && crl.HasDeltaCertificateRevocationList)
                    {
                        _logger.LogInfo(ComponentName, string.Format(CultureInfo.InvariantCulture, "HasCertificateBeenRevoked - CRL has a Delta CRL at {0}", crl.DeltaCertificateRevocationListUri.ToString()));
                        _tracer.InfoMsg("CertificateValidator.HasCertificateBeenRevoked - CRL has a Delta CRL at {0}", null, crl.DeltaCertificateRevocationListUri.ToString());
                        X509CertificateRevocationList deltaCrl = this.GetCrlFromUri(crl.DeltaCertificateRevocationListUri, webProxy, setConnectorStatusDelegate);
                        crlContainsCertificate = deltaCrl.ContainsCertificate(certificateToCheck);
                        errorMsg = "Certificate validation failed, certificate contained in Delta CRL";
                    }

                    if (crlContainsCertificate)
                    {
                        if (setConnectorStatusDelegate != null)
                        {
                            setConnectorStatusDelegate(ConnectorStatus.CertificateRevoked);
                        }
                        _logger.LogInfo(ComponentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - HasCertificateBeenRevoked - {0}", errorMsg));
                        errorList.Add(errorMsg);
                        isValid = false;
                        break;
                    }
                }

                // The non-short-circuit & evaluates both operands, but both are bool, so the
                // outcome matches &&. Ready is reported only when no list matched and nothing
                // threw.
                if (setConnectorStatusDelegate != null & isValid)
                {
                    setConnectorStatusDelegate(ConnectorStatus.Ready);
                }
            }
            catch (Exception ex)
            {
                // This also catches the InvalidOperationException that GetCrlFromUri throws on a
                // non-OK status. Because GetCrlFromUri has already reported the status, the
                // delegate then receives CertificateDownloadError twice.
                if (setConnectorStatusDelegate != null)
                {
                    setConnectorStatusDelegate(ConnectorStatus.CertificateDownloadError);
                }
                isValid = false;
                errorList.Add(ex.Message);
                _logger.LogError(ComponentName, string.Format(CultureInfo.InvariantCulture, "TROUBLESHOOTING FAIL - HasCertificateBeenRevoked - {0}", ex.Message));
                _tracer.ErrorMsg("Exception validating server certificate", ex);
            }

            _tracer.DebugMsg("HasCertificateBeenRevoked() complete.");
            return new ValidationResult(isValid, errorList);
        }

        /// <summary>
        /// Virtual, so a subclass can supply lists without HTTP. A null URI gives back a newly
        /// constructed list instead of throwing, and the caller then checks the certificate against
        /// it.
        /// </summary>
        protected virtual X509CertificateRevocationList GetCrlFromUri(Uri currentUri, IWebProxy webProxy, SetConnectorStatus setConnectorStatusDelegate)
        {
            if (currentUri == null)
            {
                _tracer.DebugMsg("CertificateValidator.HasCertificateBeenRevoked - Parameter 'currentUri' cannot be null.  Returning empty CRL list", null);
                return new X509CertificateRevocationList();
            }

            // Entries are keyed by the full URI. This first lookup runs
            // without the lock so that cached lists are returned without waiting.
            X509CertificateRevocationList crl = this._crlCache.GetCrl(currentUri.AbsoluteUri);
            if (crl != null)
            {
                _tracer.DebugMsg("CertificateValidator.HasCertificateBeenRevoked - Returning cached CRL for URI {0}", null, currentUri.ToString());
                return crl;
            }

            // The lookup is repeated inside the lock because another thread may have downloaded
            // and stored this list while this one waited. The lock is held for the whole HTTP
            // request, so downloads for different URIs also wait on each other.
            lock (CrlCacheLock)
            {
                crl = this._crlCache.GetCrl(currentUri.AbsoluteUri);

                if (crl != null)
                {
                    _tracer.DebugMsg("CertificateValidator.HasCertificateBeenRevoked - Returning cached CRL for URI {0}", null, currentUri.ToString());
                    return crl;
                }

                _tracer.InfoMsg("CertificateValidator.HasCertificateBeenRevoked - Checking for CRL at {0}", null, currentUri.ToString());

                IHttpWebRequestWrapper webRequest = this._requestFactory.CreateRequest(currentUri);
                // The caller's proxy is applied to this request as given.
                webRequest.Proxy = webProxy;

                using (IHttpWebResponseWrapper webResponse = webRequest.GetResponse())
                {
                    // Only 200 OK is accepted. Any other status, for example 404, reports a
                    // download error and throws, and HasCertificateBeenRevoked turns that into an
                    // invalid result.
                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        string errorMsg = string.Format(
                            CultureInfo.InvariantCulture,
                            "Did not get status code OK from Web download, got {0}",
                            webResponse.StatusCode);

                        if (setConnectorStatusDelegate != null)
                        {
                            setConnectorStatusDelegate(ConnectorStatus.CertificateDownloadError);
                        }

                        throw new InvalidOperationException(errorMsg);
                    }

                    // The list is built from the full response body before caching, so a body that
                    // cannot be parsed throws here and nothing is added to the cache.
                    crl = new X509CertificateRevocationList(webResponse.ContentBytes());

                    // A failed add is only traced. The downloaded list is still returned and used
                    // for this check.
                    if (!this._crlCache.AddCrl(currentUri.AbsoluteUri, crl))
                    {
                        _tracer.WarningMsg("CertificateValidator.HasCertificateBeenRevoked - Failed to add CRL to cache.");
                    }

                    _tracer.DebugMsg("CertificateValidator.HasCertificateBeenRevoked - Returning downloaded CRL for URI {0}", null, currentUri.ToString());
                    return crl;
                }
            }
        }
    }
}
