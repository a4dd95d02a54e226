using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System.Net;
using System;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class InternetConnectionDiagnostic : IConnectionDiagnostic
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(InternetConnectionDiagnostic));
        private ICloudProxyData proxyData;

        public InternetConnectionDiagnostic(ICloudProxyData proxyData)
        {
            Guard.ArgumentNotNull(proxyData, "proxyData");
            this.proxyData = proxyData;
        }

        public ConnectionDiagnosisResult RunTest()
        {
            //Create default result
            var result = new ConnectionDiagnosisResult
            {
                Item = ConnectionDiagnosisItem.WebProxyConnecton,
                Error = ConnectionDiagnosisResultError.Unknown,
                State = ConnectionDiagnosisResultState.Passed
            };

            try
            {
                Tracer.InfoMsg("ConnectorDiagnostics: ConnectionTest - Getting HttpWebRequest");
                // RalvidorLocation must be a valid absolute URI; a null or malformed value throws here
                // and is reported as a web proxy failure by the catch below.
                WebRequest request = WebRequest.Create(new Uri(proxyData.RalvidorLocation));
                // Timeout is in milliseconds, so 1000 * 60 gives one minute, covering proxy
                // negotiation and certificate validation as well as the request.
                request.Timeout = 1000 * 60;
                request.Proxy = proxyData.WebProxy;

                // A null proxy is only logged; the request still goes out directly without a
                // proxy.
                if (request.Proxy == null)
                {
                    Tracer.WarningMsg("ConnectorDiagnostics: ConnectionTest - WebProxy Null");
                }

                else
                {
                    // GetProxy is called only to log which proxy URI would be used for the server
                    // address; it does not change the request.
                    var webProxy = request.Proxy.GetProxy(new Uri(proxyData.RalvidorLocation));
                    if (webProxy != null)
                        Tracer.DebugMsg($"ConnectorDiagnostics: ConnectionTest - WebProxy uri={webProxy.OriginalString}");
                    else
                        Tracer.WarningMsg("ConnectorDiagnostics: ConnectionTest - NO WebProxy URI Found");
                }

                request.Headers.Add("Accept-Language", "en-US");
                // Any response counts as a pass; the response is disposed at once so its
                // connection is released.
                using (request.GetResponse())
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConnectionTest - Proxy successfully created.");
                }
            }
            catch (Exception ex)
            {
                Tracer.InfoMsg("ConnectorDiagnostics: ConnectionTest - Web proxy connection failure.");
                Tracer.InfoMsg("ConnectorDiagnostics: This timeout includes web proxy and certificate validatation times which may take too long.");
                Tracer.InfoMsg("ConnectorDiagnostics: ConnectionTest - Exception", ex);
                result.Error = ConnectionDiagnosisResultError.WebProxyConnectionFailure;
                result.State = ConnectionDiagnosisResultState.Failed;
            }

            return result;
        }
    }
}
