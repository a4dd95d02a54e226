using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Base.ConnectorUpgrade
{
    /// <summary>
    /// Upgrades the connector when the cloud asks: the installer is downloaded, checked and
    /// scheduled with the monitor service. The upgrade data is kept in the configuration, so the
    /// upgraded connector posts the result (Connector.CheckForConnectorUpgrade). An upgrade that
    /// does not happen within MonitorLongDelay is closed by a ConnectorRestartOrUpgradeTimeoutEvent,
    /// which reports the version mismatch.
    /// </summary>
    public class ConnectorUpgradeV2WorkHandler : WorkHandler<ConnectorUpgradeV2Request, ConnectorUpgradeV2Response>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ConnectorUpgradeV2WorkHandler));

        private readonly ICloudProxyData cloudProxyData;
        private readonly IConnectorStateQuery connectorStateQuery;
        private readonly IConnectorUpgradeV2Utility upgradeUtility;

        public ConnectorUpgradeV2WorkHandler(IWorkResultResponder responder, ICloudProxyData cloudProxyData, IConnectorStateQuery connectorStateQuery, IConnectorUpgradeV2Utility upgradeUtility)
            : base(responder)
        {
            this.cloudProxyData = cloudProxyData;
            this.connectorStateQuery = connectorStateQuery;
            this.upgradeUtility = upgradeUtility;
        }

        public override WorkType WorkType
        {
            get { return WorkType.ConnectorUpgradeV2; }
        }

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, ConnectorUpgradeV2Request request, CancellationToken cancelToken)
        {
            string operationId;
            string correlationId;
            correlationData.TryGetValue("ConnectorOperationId", out operationId);
            correlationData.TryGetValue("CorrelationId", out correlationId);

            if (request == null || !this.connectorStateQuery.TrySetIsUpgradingConnector())
            {
                Tracer.InfoMsg("ConnectorUpgradeV2 refused: no request, or the connector is restarting, upgrading or updating firmware.");
                PostResult(correlationData, new ConnectorUpgradeV2Response { OperationResult = request == null ? "Failed" : "Busy" });
                return;
            }

            this.cloudProxyData.UpgradeConnectorOperationId = operationId;
            this.cloudProxyData.UpgradeCorrelationId = correlationId;
            this.cloudProxyData.UpgradeOriginalVersion = this.cloudProxyData.Version;
            this.cloudProxyData.UpgradeTargetVersion = request.Version;

            bool started = false;
            try
            {
                started = await this.upgradeUtility.StartConnectorUpgradeAsync(request);
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("ConnectorUpgradeV2 could not start the upgrade.", ex);
            }

            if (!started)
            {
                this.cloudProxyData.UpgradeConnectorOperationId = null;
                this.cloudProxyData.UpgradeCorrelationId = null;
                this.cloudProxyData.UpgradeOriginalVersion = null;
                this.cloudProxyData.UpgradeTargetVersion = null;
                this.connectorStateQuery.IsUpgradingConnector = false;
                PostResult(correlationData, new ConnectorUpgradeV2Response { OperationResult = "Failed" });
                return;
            }

            ConnectorRestart.ConnectorRestartWorkHandler.PublishTimeoutEventAfter(this.cloudProxyData.MonitorLongDelay);
        }
    }
}
