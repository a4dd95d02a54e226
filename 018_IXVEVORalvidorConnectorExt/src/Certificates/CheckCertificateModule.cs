namespace IXVEVO.Ralvidor.Connector.Ext.Certificates
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using Newtonsoft.Json;

    /// <summary>
    /// At start and then once a day, asks the monitor service whether the connector's TLS
    /// certificate is still good (POST api/certificateCheck). When the monitor answers 201 with a
    /// certificate signing request, the CSR goes to the cloud as a Csr work result; the signed
    /// certificate comes back as Csr work, which CsrResultWorkHandler hands to the monitor.
    /// </summary>
    public class CheckCertificateModule : IConnectorModule
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(CheckCertificateModule), typeof(CheckCertificateModule));
        private static readonly TimeSpan CheckInterval = TimeSpan.FromDays(1);

        private readonly IWorkResultResponder responder;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IMonitorHttpClient monitorHttpClient;
        private readonly IConnectorStateQuery connectorState;

        private CancellationTokenSource cancellationTokenSource;

        public CheckCertificateModule(IWorkResultResponder responder, ICloudProxyData cloudProxyData, IMonitorHttpClient monitorHttpClient, IConnectorStateQuery connectorState)
        {
            Guard.ArgumentNotNull(responder, nameof(responder));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(monitorHttpClient, nameof(monitorHttpClient));
            Guard.ArgumentNotNull(connectorState, nameof(connectorState));

            this.responder = responder;
            this.cloudProxyData = cloudProxyData;
            this.monitorHttpClient = monitorHttpClient;
            this.connectorState = connectorState;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            Tracer.InfoMsg("ConnectorModuleStatus=starting");
            this.Status = ConnectorModuleStatus.Starting;
            this.cancellationTokenSource = new CancellationTokenSource();
            var token = this.cancellationTokenSource.Token;
            Task.Run(() => this.CheckPeriodicallyAsync(token)).FireThenForgetSafely();
            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=started");
            return Task.FromResult<object>(null);
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping CheckCertificateModule.");
            this.Status = ConnectorModuleStatus.Stopping;
            this.cancellationTokenSource?.Cancel();
            this.Status = ConnectorModuleStatus.Stopped;
        }

        private async Task CheckPeriodicallyAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (this.connectorState.IsRegistered)
                    {
                        await this.CheckCertificateAsync(token);
                    }

                    await Task.Delay(CheckInterval, token);
                }
            }
            catch (OperationCanceledException)
            {
                Tracer.InfoMsg("CheckCertificateModule stopped.");
            }
        }

        private async Task CheckCertificateAsync(CancellationToken token)
        {
            var request = new MonitorData { CorrelationId = Guid.NewGuid().ToString() };
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var response = await this.monitorHttpClient.Post(new Uri("http://127.0.0.1:" + this.cloudProxyData.MonitorPort + "/api/certificateCheck"), content, token);

                if (response.StatusCode != HttpStatusCode.Created)
                {
                    Tracer.InfoMsg("Certificate check answered {0}; no new certificate needed, correlationId={1}", null, response.StatusCode, request.CorrelationId);
                    return;
                }

                var csrData = JsonConvert.DeserializeObject<CsrData>(await response.Content.ReadAsStringAsync());
                if (string.IsNullOrEmpty(csrData?.Csr))
                {
                    Tracer.WarningMsg("Certificate check asked for a certificate without a CSR, correlationId={0}", null, request.CorrelationId);
                    return;
                }

                Tracer.InfoMsg("Sending the certificate signing request to the cloud, correlationId={0}", null, csrData.CorrelationId);
                var correlationData = new Dictionary<string, string> { { "CorrelationId", csrData.CorrelationId } };
                await this.responder.PostResult(new WorkResult(WorkType.Csr, correlationData, csrData));
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                throw;
            }
            catch (Exception e)
            {
                Tracer.WarningMsg("Certificate check with the monitor failed, correlationId={0}", e, request.CorrelationId);
            }
        }

        public void Dispose()
        {
            this.Stop();
            this.cancellationTokenSource?.Dispose();
        }
    }
}
