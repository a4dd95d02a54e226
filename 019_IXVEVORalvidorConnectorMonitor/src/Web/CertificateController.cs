/*
 * Web API endpoint that installs a signed connector certificate and binds it to the TLS port. Post
 * validates the correlation id. A status of failure is acknowledged with 202 before any
 * certificate check. Otherwise the certificate is validated against the CSR for that id and then
 * installed. Installation first removes the current certificate and its port binding, then
 * installs the new certificate and binds it. If the binding fails, the new certificate is
 * uninstalled. Results map to 400 for bad input, 500 for a failed install and 200 with the result
 * name as status.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509;
using IXVEVO.Ralvidor.Connector.Monitor.HttpConfiguration;
using IXVEVO.Ralvidor.Connector.Monitor.Settings;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    /// <summary>
    /// Controller for handling certificate requests.
    /// </summary>
    [RoutePrefix("api/certificate")]
    public class CertificateController : CertificateControllerBase
    {
        /// <summary>
        /// Used as the request label in messages about installation.
        /// </summary>
        const string CertificateInstallation = "InstallCertificate";
        const string CertificateDeletion = "DeleteCertificate";

        readonly ICertificateInstaller itsCertificateInstaller;
        readonly IX509CertificateFactory itsCertificateFactory;

        /// <summary>
        /// One tracer is shared by every instance of this controller.
        /// </summary>
        static readonly ITracer CertificateControllerTracer = InstrumentationFactory.CreateTracer(typeof (CertificateCheckController));

        #region Constructors
        public CertificateController(IX509CertificateFactory certificateFactory, ICertificateInstaller certificateInstaller, ICertificateValidator certificateValidator, ISettings settings, ITlsPortAssociator tlsPortAssociator)
            : base(certificateValidator, settings, tlsPortAssociator)
        {
            itsCertificateFactory = certificateFactory;
            itsCertificateInstaller = certificateInstaller;
        }
        #endregion
 
        /// <summary>
        /// Installs the certificate signed for the CSR of this correlation id. A request with
        /// status "failure" (signing failed upstream) is acknowledged with 202; a bad request or
        /// certificate gives 400, a failed installation 500.
        /// </summary>
        [Route("")]
        public HttpResponseMessage Post(CertificateRequest requestData)
        {
            var validation = ValidateRequestData(requestData);
            // The failure status is checked only after the correlation id is valid, and before the
            // certificate is looked at, so a failure notice needs no certificate.
            if (validation.IsValid && string.Equals(requestData.Status, "failure", StringComparison.OrdinalIgnoreCase))
                return Request.CreateResponse(HttpStatusCode.Accepted, new CorrelatedStatusData { CorrelationId = requestData.CorrelationId, Status = "FailureAcknowledged" });

            // Certificate validation runs only when the correlation id passed; otherwise the
            // earlier failure is kept, so Guid.Parse never sees an invalid id.
            validation = validation.IsValid ? ValidateCertificate(requestData.Certificate, Guid.Parse(requestData.CorrelationId)) : validation;
            if (!validation.IsValid)
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, validation.Message);

            var result = InstallSignedCertificate(requestData.Certificate, Guid.Parse(requestData.CorrelationId));
            // The enum name, such as PortAssociationFailed, is placed into the 500 message so the
            // caller can tell which stage failed.
            if (result != CertificateInstallationResult.InstallationSucceeded)
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, BuildMessage(requestData.CorrelationId, CertificateInstallation, result.ToString()));

            // On success the status is the enum name InstallationSucceeded.
            return Request.CreateResponse(HttpStatusCode.OK, new CorrelatedStatusData { CorrelationId = requestData.CorrelationId, Status = result.ToString() });
        }

        protected override string Name
        {
            get { return "CertificateController"; }
        }

        protected override ITracer Tracer {
            get { return CertificateControllerTracer; }
        }

        ValidationResult ValidateCertificate(string certificate, Guid correlationId)
        {
            // A null or empty certificate is rejected before the validator is called.
            if (string.IsNullOrEmpty(certificate))
            {
                var error = BuildMessage(correlationId.ToString(), CertificateInstallation, "Request missing required certificate value.");
                Tracer.ErrorMsg(error);
                return new ValidationResult(false, error);
            }

            // Validate that the certificate matches the csr and contains the expected information.
            if (CertificateValidator.ValidateCertificate(correlationId, certificate) != CertificateState.Valid)
            {
                var error = BuildMessage(correlationId.ToString(), CertificateInstallation, "Request contained an invalid certificate");
                Tracer.ErrorMsg(error);
                return new ValidationResult(false, error);
            }

            // Both failures are logged at error level and returned with the same text, which Post
            // sends back with a 400.
            return new ValidationResult(true, "The passed certificate is valid");
        }

        CertificateInstallationResult InstallSignedCertificate(string certificate, Guid correlationId)
        {
            // Starts as InstallationFailed, so a TryInstall that returns false ends with that
            // result without further work.
            var result = CertificateInstallationResult.InstallationFailed;
            // The PEM is parsed before the try block, so a parse exception is not turned into
            // InstallationFailed here.
            var x509Certificate = itsCertificateFactory.CreateFromPem(certificate);
            try
            {
                // Remove old certificate so it is overwritten by new one.
                RemoveCurrentCertificate(correlationId);

                // A failed removal above is only logged; installation is still attempted.
                var success = itsCertificateInstaller.TryInstall(x509Certificate, correlationId);
                if (success)
                {
                    // Associate jetadvantage certificate with port.  
                    var associated = AssociatePort(correlationId, JamcPort, x509Certificate.Thumbprint);
                    // Unable to associate the jetadvantage connector certificate with the port, so uninstall the certificate.
                    if (!associated)
                    {
                        // Rolling back keeps the store from holding a new certificate that is not
                        // bound to the port.
                        result = CertificateInstallationResult.PortAssociationFailed;
                        Tracer.ErrorMsg(BuildMessage(correlationId.ToString(), "InstallSignedCertificate", "Failed to associate the newly installed certificate with the connector port. Rolling back installation"));
                        itsCertificateInstaller.Uninstall(correlationId);
                    }
                    else
                    {
                        result = CertificateInstallationResult.InstallationSucceeded;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the rollback, reports InstallationFailed.
                result = CertificateInstallationResult.InstallationFailed;
                var eventText = BuildMessage(correlationId.ToString(), "InstallSignedCertificate", "Connector certificate installation failed with exception=" + e.Message);
                if (Tracer.IsVerboseEnabled)
                {
                    Tracer.VerboseMsg(eventText + ", stack=" + e.StackTrace);
                }
                else
                {
                    Tracer.ErrorMsg(eventText);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true at once when no certificate is installed. Otherwise it removes the port
        /// binding if one exists and uninstalls the certificate, returning the uninstall result.
        /// Failures, including exceptions, are logged as warnings rather than errors.
        /// </summary>
        bool RemoveCurrentCertificate(Guid correlationId)
        {
            bool result;
            try
            {
                var certificateState = CertificateValidator.ValidateInstalledCertificate(correlationId);
                if (certificateState == CertificateState.DoesNotExist)
                {
                    return true;
                }

                // The binding is removed before the uninstall; a failed removal only logs a
                // warning, and the uninstall still runs.
                if (TlsPortAssociator.IsAssociated(correlationId, JamcPort) && !TlsPortAssociator.RemoveAssociation(correlationId, JamcPort))
                {
                    Tracer.WarningMsg(BuildMessage(correlationId.ToString(), "RemoveCurrentCertificate", "Failed to remove association between the existing connector server certificate and port"));   
                }
                result = itsCertificateInstaller.Uninstall(correlationId);
                if (result)
                {
                    Tracer.InfoMsg(BuildMessage(correlationId.ToString(), "RemoveCurrentCertificate", "Successfully removed the existing connector server certificate."));
                }
                else
                {
                    Tracer.WarningMsg(BuildMessage(correlationId.ToString(), "RemoveCurrentCertificate", "Failed to remove the existing connector server certificate."));
                }
            }
            catch (Exception e)
            {
                result = false;
                var eventText = BuildMessage(correlationId.ToString(), "RemoveCurrentCertificate", "Certificate removal failed with an exception with message=" + e.Message);
                if (Tracer.IsVerboseEnabled)
                {
                    Tracer.VerboseMsg(eventText + ", stack=" + e.StackTrace);
                }
                else
                {
                    Tracer.WarningMsg(eventText);
                }
            }

            return result;
        }

        /// <summary>
        /// Binds the port to the given thumbprint, replacing any existing binding. For example, if
        /// no certificate was installed but the port is still bound elsewhere, the old binding is
        /// removed and the new one added. If removing the old binding fails, it returns false and
        /// the caller rolls back.
        /// </summary>
        bool AssociatePort(Guid correlationId, int port, string thumbprint)
        {
            if (!TlsPortAssociator.IsAssociated(correlationId, port))
            {
                return TlsPortAssociator.Associate(correlationId, port, thumbprint);
            }

            if (TlsPortAssociator.RemoveAssociation(correlationId, port))
            {
                return TlsPortAssociator.Associate(correlationId, port, thumbprint);
            }

            Tracer.ErrorMsg(BuildMessage(correlationId.ToString(), "AssociatePort", "Failed to remove existing port association for certificate with thumbprint=" + thumbprint));   
            return false;
        }

        enum CertificateInstallationResult
        {
            /// <summary>
            /// InstallationFailed is zero, so it is also the default value.
            /// </summary>
            InstallationFailed = 0,
            InstallationSucceeded,
            PortAssociationFailed
        }
   }
}
