namespace IXVEVO.Ralvidor.Connector.Base.ConnectorUpgrade
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Diagnostic;
    using Common.Utility;
    using Newtonsoft.Json;

    /// <summary>
    /// Downloads the connector installer from the cloud, checks its signature, and has the
    /// monitor service run it as a scheduled task (POST internalAPI/ScheduledTask).
    /// </summary>
    public class ConnectorUpgradeV2Utility : IConnectorUpgradeV2Utility
    {
        /// <summary>
        /// Seconds the monitor waits before it runs the installer.
        /// </summary>
        private const int InstallerDelaySeconds = 30;

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ConnectorUpgradeV2Utility));

        private readonly ICloudProxyData cloudProxyData;
        private readonly IRalvidorJsonClient ralvidorJsonClient;
        private readonly IFileSignatureValidator fileSignatureValidator;
        private readonly IMonitorHttpClient monitorHttpClient;

        public ConnectorUpgradeV2Utility(ICloudProxyData cloudProxyData, IRalvidorJsonClient ralvidorJsonClient, IFileSignatureValidator fileSignatureValidator, IMonitorHttpClient monitorHttpClient)
        {
            this.cloudProxyData = cloudProxyData;
            this.ralvidorJsonClient = ralvidorJsonClient;
            this.fileSignatureValidator = fileSignatureValidator;
            this.monitorHttpClient = monitorHttpClient;
        }

        public async Task<bool> StartConnectorUpgradeAsync(Common.Api.Proxy.ConnectorUpgradeV2Request request)
        {
            Guard.ArgumentNotNull(request, nameof(request));
            string installer = await DownloadInstallerToDiskAsync(request.InstallerUrl);

            var signature = this.fileSignatureValidator.ValidateFileDigitalSignature(installer);
            if (signature != CertificateValidationStatus.ValidCertificate)
            {
                Tracer.ErrorMsg("ConnectorUpgradeV2: the installer " + installer + " failed its signature check: " + signature);
                return false;
            }

            var response = await PostToMonitorAsync("internalAPI/ScheduledTask", new
            {
                CorrelationId = this.cloudProxyData.UpgradeCorrelationId,
                Delay = InstallerDelaySeconds,
                InstallerLocation = installer,
                InstallerArguments = request.InstallerArguments ?? string.Empty
            });
            Tracer.InfoMsg("ConnectorUpgradeV2: the monitor answered " + (int)response.StatusCode + " to the scheduled upgrade.");
            return response.IsSuccessStatusCode;
        }

        public async Task<string> DownloadInstallerToDiskAsync(string source)
        {
            Guard.ArgumentNotNullOrWhiteSpace(source, nameof(source));
            byte[] installer = await this.ralvidorJsonClient.GetBytesFromJamApiAsync(source);

            string fileName = Path.GetFileName(new Uri(new Uri("http://localhost/"), source).AbsolutePath);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "ConnectorInstaller.exe";
            }

            string path = DirectoryFinder.GetDynamicCacheDirectory(fileName);
            File.WriteAllBytes(path, installer);
            Tracer.InfoMsg("ConnectorUpgradeV2: downloaded " + installer.Length + " bytes to " + path);
            return path;
        }

        public async Task CleanTaskSchedulerAsync(Common.Api.Proxy.ConnectorUpgradeV2Request request)
        {
            var response = await PostToMonitorAsync("internalAPI/ScheduledTask/Clean", new { CorrelationId = this.cloudProxyData.UpgradeCorrelationId });
            Tracer.InfoMsg("ConnectorUpgradeV2: the monitor answered " + (int)response.StatusCode + " to the task scheduler clean-up.");
        }

        private Task<HttpResponseMessage> PostToMonitorAsync(string route, object body)
        {
            var uri = new Uri("http://127.0.0.1:" + this.cloudProxyData.MonitorPort + "/" + route);
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return this.monitorHttpClient.Post(uri, content, CancellationToken.None);
        }
    }
}
