/*
 * Handles Csr work results by turning a CsrResponse into a CertificateData record marked success
 * or failure, posting it as JSON to a local monitor service on the configured port, and reacting
 * to the monitor's reply. A BadRequest or InternalServerError reply has its body forwarded to the
 * responder as a server log message, while other status codes are only traced. Exceptions raised
 * inside the try, including those from the log post, are caught and traced, so HandleAsync does
 * not rethrow them.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Certificates
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class CsrResultWorkHandler : WorkHandler<CsrResponse, object>
    {
        public CsrResultWorkHandler(IWorkResultResponder responder, ICloudProxyData cloudProxyData, IMonitorHttpClient monitorHttpClient)
            : base(responder)
        {
            this.cloudProxyData = cloudProxyData;
            this.monitorHttpClient = monitorHttpClient;
            // The responder goes to the base class and is also kept here, so HandleAsync can post
            // the server log message itself.
            this.responder = responder;
        }

        public override WorkType WorkType => WorkType.Csr;

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, CsrResponse request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));

            // Any result other than InstallSuccess yields "failure", but the certificate data is
            // still sent so the monitor learns the outcome.
            var status = "success";
            if (request.Result != CertificateResult.InstallSuccess)
            {
                Tracer.ErrorMsg("CsrResultWorkHandler.HandleAsync: Invalid CSR Result from JAM");
                status = "failure";
            }
            CertificateData myData = new CertificateData
            {
                Certificate = request.CertificateData,
                CorrelationId = request.CorrelationId,
                Status = status
            };

            Tracer.DebugMsg("CsrResultWorkHandler.HandleAsync: Posting Certificate Result to Monitor");
            try
            {
                HttpResponseMessage resultResponse = await monitorHttpClient.Post
                                             (new Uri("http://127.0.0.1:" + cloudProxyData.MonitorPort + "/api/certificate"), CreateStringContent(myData), cancelToken);

                switch (resultResponse.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                    case HttpStatusCode.InternalServerError:
                        // The response body is passed unchanged as the event text of log message
                        // CSRJ02.
                        var resultText = await resultResponse.Content.ReadAsStringAsync();
                        var eventMsg = resultText;

                        ServerLogMessageResponse eventMsgResponse = ServerLogMessageResponseBuilder.CreateServerLogMessageResponse(
                            "CSRJ02",
                           "Certificate Installation",
                            "InstallationFailed",
                           eventMsg);

                        Tracer.ErrorMsg("CsrResultWorkHandler.HandleAsync: " + eventMsg);
                        await responder.PostResult(new WorkResult("wr.server_log_msg.default", correlationData, eventMsgResponse));

                        break;
                    // Accepted is traced as the monitor acknowledging a failure, and the default
                    // branch logs every other status, including unexpected ones, as an installed
                    // certificate.
                    case HttpStatusCode.Accepted:
                        Tracer.InfoMsg("CsrResultWorkHandler.HandleAsync: Monitor acknowledged JAM CSR failure.");
                        break;
                    default:
                        Tracer.InfoMsg("CsrResultWorkHandler.HandleAsync: Monitor Installed Certificate");
                        break;
                }
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg("CsrResultWorkHandler.HandleAsync: Exception Posting Certificate Result to Monitor", e);
            }

        }
        /// <summary>
        /// Serializes with Newtonsoft's default settings, so the JSON keys match CertificateData's
        /// property names.
        /// </summary>
        private static StringContent CreateStringContent(CertificateData data)
        {
            var myData = JsonConvert.SerializeObject(data);
            return new StringContent(myData, Encoding.UTF8, "application/json");
        }

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(CsrResultWorkHandler), typeof(CsrResultWorkHandler));
        private readonly ICloudProxyData cloudProxyData;
        private readonly IMonitorHttpClient monitorHttpClient;
        private readonly IWorkResultResponder responder;


    }

}
