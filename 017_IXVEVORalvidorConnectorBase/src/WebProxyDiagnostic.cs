using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
	/// <summary>
	/// Checks whether communication with RALVIDOR exists and is accessible.
	/// </summary>
	public class WebProxyDiagnostic : IConnectionDiagnostic
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(WebProxyDiagnostic));
        private readonly ICloudProxyData proxyData;
        private readonly ICloudProxyAuditLogger cloudProxyAuditLogger;

        public WebProxyDiagnostic(ICloudProxyData proxyData, ICloudProxyAuditLogger auditLogger)
        {
            Guard.ArgumentNotNull(proxyData, "proxyData");
            Guard.ArgumentNotNull(auditLogger, "auditLogger");
            this.proxyData = proxyData;
            cloudProxyAuditLogger = auditLogger;
        }

        public ConnectionDiagnosisResult RunTest()
        {
            //Create default result
            var result = new ConnectionDiagnosisResult()
            {
                Item = ConnectionDiagnosisItem.WebProxyConnecton,
                Error = ConnectionDiagnosisResultError.Unknown,
                State = ConnectionDiagnosisResultState.Passed
            };

            // A fresh factory and validator are built on each run so the check always uses the
            // current proxy data.
            var wrapper = new HttpWebRequestFactory();
            var validator = new ConnectorValidator(cloudProxyAuditLogger, proxyData, wrapper);
            ValidationResult validationResult = validator.ValidateRalvidorServer(proxyData.RalvidorLocation);

            // The result stays Passed when validation succeeds.
            if (!validationResult.Result)
            {
                // More than one error message is taken to mean the proxy itself could not be
                // passed, reported as a proxy authentication failure; exactly one message (or
                // none) is reported as a server communication failure.
                if (validationResult.ErrorMessages.Count > 1)
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConnectionTest - Could not connect to configured Web Proxy");
                    result.Error = ConnectionDiagnosisResultError.WebproxyAuthenticationFailure;
                    result.State = ConnectionDiagnosisResultState.Failed;
                }
                
                else
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConnectionTest - Failed to communicate with JAM");
                    result.Error = ConnectionDiagnosisResultError.CommunicationFailure;
                    result.State = ConnectionDiagnosisResultState.Failed;
                }
            }
            return result;
        }

    }
}
