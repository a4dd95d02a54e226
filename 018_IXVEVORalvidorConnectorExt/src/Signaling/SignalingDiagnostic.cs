namespace IXVEVO.Ralvidor.Connector.Ext.Signaling
{
    using System;
    using Common.Api.Proxy;
    using Common.AvatarClient.Clients;
    using Common.AvatarClient.RestEntities.Connectivity;
    using Common.AvatarClient.RestEntities.Signaling;
    using Common.Diagnostic;
    using Common.Utility;
    using Connector.Base;

    /// <summary>
    /// Checks that the cloud's signal endpoint answers the connector. While signaling is off there
    /// is nothing to check (passed); while no connectivity configuration is kept yet, a warning.
    /// Otherwise one signal request goes to the kept configuration's signal link, without
    /// acknowledging anything: an answer of OK or No_Update passes, any other answer or a failure
    /// to reach the cloud fails.
    /// </summary>
    public class SignalingDiagnostic : IConnectionDiagnostic
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SignalingDiagnostic));

        private static readonly TimeSpan RequestTimeout = TimeSpan.FromMinutes(1);

        private readonly ICloudProxyData proxyData;

        public SignalingDiagnostic(ICloudProxyData proxyData)
        {
            Guard.ArgumentNotNull(proxyData, "proxyData");
            this.proxyData = proxyData;
        }

        public ConnectionDiagnosisResult RunTest()
        {
            var result = new ConnectionDiagnosisResult
            {
                Item = ConnectionDiagnosisItem.WebProxyConnecton,
                Error = ConnectionDiagnosisResultError.None,
                State = ConnectionDiagnosisResultState.Passed
            };

            if (!SignalingConnector.IsSignalingOn(this.proxyData))
            {
                Tracer.InfoMsg("ConnectorDiagnostics: SignalingTest - signaling is off.");
                return result;
            }

            ConnectivityConfig config = SignalingConnector.LoadConfig();
            Uri signalUri = config?.GetLink(SignalChecker.SignalLink);
            if (signalUri == null)
            {
                Tracer.InfoMsg("ConnectorDiagnostics: SignalingTest - no connectivity configuration is kept yet.");
                result.Error = ConnectionDiagnosisResultError.NotFound;
                result.State = ConnectionDiagnosisResultState.Warning;
                return result;
            }

            try
            {
                string cloudId = SignalingConnector.GetSignalingId(this.proxyData);
                string entityKey = SignalingConnector.GetEntityKey(this.proxyData, cloudId);
                using (var client = new SignalClient(this.proxyData.WebProxy) { Timeout = RequestTimeout })
                {
                    var request = new SignalRequest(config.CollectionId, cloudId, null, config.Descriptor, 0, entityKey);
                    SignalReturnCode code = client.PostSignalAsync(signalUri, request).GetAwaiter().GetResult().ReturnCode;
                    if (code != SignalReturnCode.Ok && code != SignalReturnCode.NoUpdate)
                    {
                        Tracer.InfoMsg("ConnectorDiagnostics: SignalingTest - the signal endpoint answered {0}", null, code?.Name);
                        result.Error = ConnectionDiagnosisResultError.CommunicationFailure;
                        result.State = ConnectionDiagnosisResultState.Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.InfoMsg("ConnectorDiagnostics: SignalingTest - the signal endpoint can not be reached.", ex);
                result.Error = ConnectionDiagnosisResultError.CommunicationFailure;
                result.State = ConnectionDiagnosisResultState.Failed;
            }

            return result;
        }
    }
}
