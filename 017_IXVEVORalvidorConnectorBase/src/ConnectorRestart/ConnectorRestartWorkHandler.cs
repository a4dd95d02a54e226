using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Base.ConnectorRestart
{
    /// <summary>
    /// Restarts the connector when the cloud asks: the monitor service restarts it after a short
    /// delay. The restart data is kept in the configuration, so the restarted connector posts the
    /// result (Connector.CheckForCloudInitiatedRestart). A restart that does not happen within
    /// MonitorShortDelay is closed by a ConnectorRestartOrUpgradeTimeoutEvent.
    /// </summary>
    public class ConnectorRestartWorkHandler : WorkHandler<object, ConnectorRestartResponse>
    {
        /// <summary>
        /// The descriptor of the result the restarted connector posts.
        /// </summary>
        public const string RestartDescriptor = "wr.connector_restart.default";

        /// <summary>
        /// Seconds the monitor waits before it restarts the connector, so this result is posted.
        /// </summary>
        private const int RestartDelaySeconds = 5;

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ConnectorRestartWorkHandler));

        private readonly ICloudProxyData cloudProxyData;
        private readonly IConnectorStateQuery connectorStateQuery;
        private readonly IMonitorHttpClient monitorHttpClient;

        public ConnectorRestartWorkHandler(IWorkResultResponder responder, ICloudProxyData cloudProxyData, IConnectorStateQuery connectorStateQuery, IMonitorHttpClient monitorHttpClient)
            : base(responder)
        {
            this.cloudProxyData = cloudProxyData;
            this.connectorStateQuery = connectorStateQuery;
            this.monitorHttpClient = monitorHttpClient;
        }

        public override WorkType WorkType
        {
            get { return WorkType.ConnectorRestart; }
        }

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, object request, CancellationToken cancelToken)
        {
            string operationId;
            string correlationId;
            correlationData.TryGetValue("ConnectorOperationId", out operationId);
            correlationData.TryGetValue("CorrelationId", out correlationId);

            if (!this.connectorStateQuery.TrySetIsRestartingConnector())
            {
                Tracer.InfoMsg("ConnectorRestart refused: the connector is restarting, upgrading or updating firmware.");
                PostResult(correlationData, new ConnectorRestartResponse { OperationResult = "Busy" });
                return;
            }

            this.cloudProxyData.RestartOperationId = operationId;
            this.cloudProxyData.RestartCorrelationId = correlationId;
            this.cloudProxyData.RestartDescriptor = RestartDescriptor;

            bool scheduled = false;
            try
            {
                var body = JsonConvert.SerializeObject(new { CorrelationId = correlationId, Delay = RestartDelaySeconds });
                var uri = new Uri("http://127.0.0.1:" + this.cloudProxyData.MonitorPort + "/internalAPI/ConnectorRestart");
                var response = await this.monitorHttpClient.Post(uri, new StringContent(body, Encoding.UTF8, "application/json"), cancelToken);
                scheduled = response.IsSuccessStatusCode;
                Tracer.InfoMsg("ConnectorRestart: the monitor answered " + (int)response.StatusCode);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("ConnectorRestart: the monitor could not be reached.", ex);
            }

            if (!scheduled)
            {
                this.cloudProxyData.RestartOperationId = null;
                this.cloudProxyData.RestartCorrelationId = null;
                this.cloudProxyData.RestartDescriptor = null;
                this.connectorStateQuery.IsRestartingConnector = false;
                PostResult(correlationData, new ConnectorRestartResponse { OperationResult = "Failed" });
                return;
            }

            PublishTimeoutEventAfter(this.cloudProxyData.MonitorShortDelay);
        }

        /// <summary>
        /// Publishes the timeout event once the delay (hh:mm:ss) passes in this process.
        /// </summary>
        internal static void PublishTimeoutEventAfter(string delay)
        {
            TimeSpan wait;
            if (!TimeSpan.TryParse(delay, CultureInfo.InvariantCulture, out wait))
            {
                wait = TimeSpan.FromMinutes(10);
            }

            Task.Delay(wait).ContinueWith(t => ConnectorContext.EventRouter.PublishEvent(new ConnectorRestartOrUpgradeTimeoutEvent()));
        }
    }
}
