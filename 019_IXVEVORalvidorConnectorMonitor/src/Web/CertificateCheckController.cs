/*
 * Web API endpoint that tells the caller whether the installed connector certificate can be used
 * for the TLS port. Post validates the correlation id and checks the installed certificate. Only
 * when that certificate is valid does it check the port binding, binding the port if needed. If
 * either step fails it asks the certificate requestor for a CSR. The answer is 200 with
 * CertificateValid when no CSR was produced, 201 with CertificateNeeded and the CSR when one was,
 * 400 for a bad correlation id and 500 when CSR creation throws.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate;
using IXVEVO.Ralvidor.Connector.Monitor.HttpConfiguration;
using IXVEVO.Ralvidor.Connector.Monitor.Settings;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    [RoutePrefix("api/certificateCheck")]
    public sealed class CertificateCheckController : CertificateControllerBase
    {
        /// <summary>
        /// Request label used in every message this controller builds.
        /// </summary>
        const string CertificateCheck = "certificate check";

        readonly ICertificateRequestor itsCertificateRequestor;
        /// <summary>
        /// Kept here as well as being passed to the base, so CheckCertificate can purge expired
        /// settings.
        /// </summary>
        readonly ISettings itsSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateCheckController"/> class.
        /// </summary>
        /// <param name="certificateRequestor">The certificate request.</param>
        /// <param name="certificateValidator">The certificate validator.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="tlsPortAssociator">The tls port associator.</param>
        public CertificateCheckController(ICertificateRequestor certificateRequestor, ICertificateValidator certificateValidator, ISettings settings, ITlsPortAssociator tlsPortAssociator)
            : base(certificateValidator, settings, tlsPortAssociator)
        {
            itsCertificateRequestor = certificateRequestor;
            itsSettings = settings;
        }

        /// <summary>
        /// Checks to see if a certificate should be used for the TLS session between the connector and JAMCPlugin.
        /// </summary>
        /// <param name="requestData">The request data.</param>
        /// <returns>
        /// The HTTP response.
        /// </returns>
        [Route("")]
        public HttpResponseMessage Post(CorrelatedData requestData)
        {
            var validation = ValidateRequestData(requestData);
            if (!validation.IsValid)
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, validation.Message);

            // Parsing is safe here because ValidateRequestData has already confirmed the id is a
            // GUID.
            var correlationId = Guid.Parse(requestData.CorrelationId);
            try
            {
                string csr = null;
                // The || short-circuits: the port is checked, and possibly bound, only when the
                // certificate is Valid. Any other state goes straight to CSR creation.
                if (CheckCertificate(correlationId) != CertificateState.Valid || !PortIsAssociated(correlationId))
                {
                    csr = CreateCertificateSigningRequest(correlationId);
                }

		        // A failed request raises CsrCreationException; an empty csr reads as no
		        // certificate needed.
		        return BuildResponseMessage(correlationId, csr);
            }
            catch (CsrCreationException)
            {
                string errorText = BuildMessage(correlationId.ToString(), CertificateCheck, "failed to create a csr for the connector.");
                Tracer.ErrorMsg(errorText);
                // The response text is the same formatted message that was logged, so the caller
                // can match it against the trace.
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, errorText);
            }
        }

        protected override string Name
        {
            get { return "CertificateCheckController"; }
        }

        protected override ITracer Tracer
        {
            get { return CertificateCheckTracer; }
        }

        /// <summary>
        /// Chooses the status code from the CSR alone: null or empty gives 200 with no CSR,
        /// anything else gives 201 with the CSR in the body.
        /// </summary>
        HttpResponseMessage BuildResponseMessage(Guid correlationId, string csr)
        {
            if (string.IsNullOrEmpty(csr))
            {
                Tracer.InfoMsg(BuildMessage(correlationId.ToString(), CertificateCheck, "current controller certificate is valid."));
                return Request.CreateResponse(HttpStatusCode.OK, new CorrelatedStatusData {CorrelationId = correlationId.ToString(), Status = "CertificateValid"});
            }                

            Tracer.InfoMsg(BuildMessage(correlationId.ToString(), CertificateCheck, "a new controller certificate is needed."));
            return Request.CreateResponse(HttpStatusCode.Created, new CertificateCheckResponse {CorrelationId = correlationId.ToString(), Csr = csr, Status = "CertificateNeeded"});           
        }

        CertificateState CheckCertificate(Guid correlationId)
        {
            // Expired settings are purged before validation, so the validator sees only current
            // values.
            itsSettings.PurgeExpiredSettings();
            CertificateState state;
            try
            {
                // Any exception during validation is treated as Invalid, so the caller answers
                // with a new CSR instead of an error.
                state = CertificateValidator.ValidateInstalledCertificate(correlationId);
            }
            catch (Exception e)
            {
                state = CertificateState.Invalid;
                var eventText = "source=CertificateCheckController, request=CheckCertificate, correlationId=" + correlationId + "message=Certificate check failed with exception=" + e.Message;
                // At verbose level the full stack trace is logged; otherwise a single error line
                // is written.
                if (Tracer.IsVerboseEnabled)
                {
                    Tracer.VerboseMsg(eventText + ", stack=" + e.StackTrace);
                }
                else
                {
                    Tracer.ErrorMsg(eventText);
                }
            }
            return state;
        }

        /// <summary>
        /// Returns the requestor's CSR unchanged. Every exception becomes a CsrCreationException
        /// carrying the logged text, which Post turns into a 500.
        /// </summary>
        string CreateCertificateSigningRequest(Guid correlationId)
        {
            string csr;

            try
            {
                // Exceptions are logged and raised as CsrCreationException; the stack is logged only at verbose level,
                // otherwise a single error line.
                csr = itsCertificateRequestor.RequestCertificate(correlationId);
            }
            catch (Exception e)
            {
                csr = null;
                var eventText = "source=CertificateCheckController, request=CreateCertificateSigningRequest, correlationId=" + correlationId + "message=CSR creation failed with exception=" + e.Message;
                if (Tracer.IsVerboseEnabled)
                {
                    Tracer.VerboseMsg(eventText + ", stack=" + e.StackTrace);
                }
                else
                {
                    Tracer.ErrorMsg(eventText);
                }
                throw new CsrCreationException(eventText);
            }

            return csr;
        }

        /// <summary>
        /// Not only a check: when the port has no binding for the installed thumbprint, it tries to
        /// bind it and reports whether that bind succeeded.
        /// </summary>
        bool PortIsAssociated(Guid correlationId)
        {
            var thumbprint = CertificateValidator.RetrieveInstalledCertificateThumbprint();
            // JamcPort comes from the base class, read from the JamcPort setting with 12351 as the
            // default.
            var isAssociated = TlsPortAssociator.IsAssociatedWithThumbprint(correlationId, JamcPort, thumbprint);
            if (!isAssociated)
            {
                isAssociated = TlsPortAssociator.Associate(correlationId, JamcPort, thumbprint);
            }

            return isAssociated;
        }

        /// <summary>
        /// One tracer is shared by every instance of this controller.
        /// </summary>
        static readonly ITracer CertificateCheckTracer = InstrumentationFactory.CreateTracer(typeof (CertificateCheckController));
    }
}
