namespace IXVEVO.Ralvidor.Connector.Ext.Signaling
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.AvatarClient;
    using Common.AvatarClient.RestEntities.Connectivity;
    using Common.Diagnostic;
    using Common.PostcardClient.Entities;
    using Common.Utility;
    using Connector.Base;
    using Connector.Ext.DeviceComm;
    using Connector.Ext.Poller;
    using Newtonsoft.Json;

    /// <summary>
    /// Runs the cloud signal loop while CloudSignaling is on and the connector is registered. The
    /// cloud can signal two services: "pollingInstructions" (the polling settings are fetched
    /// again) and "deviceCache" (the device cache is loaded again). The loop's connectivity
    /// configuration is kept in SignalingConfig.json in the config directory. The signaling id is
    /// SignalingId (the connector's GUID, made once), and the entity key is the HMAC-SHA256 of
    /// that id and the connectivity application id under the connector's authorization key.
    /// </summary>
    public class SignalingConnector : IConnectorModule
    {
        /// <summary>
        /// The cloud route where the connector posts its connectivity profile.
        /// </summary>
        public const string ConnectivityAddress = "/ProxyAPI/Connectivity";

        /// <summary>
        /// The file, in the config directory, that keeps the connectivity configuration.
        /// </summary>
        public const string ConfigFileName = "SignalingConfig.json";

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("SignalingConnector", typeof(SignalingConnector));

        private readonly ICloudProxyData cloudProxyData;
        private readonly ISignalChecker signalChecker;
        private readonly IPollingSettingsSynchronizer pollingSettingsSynchronizer;
        private CancellationTokenSource cancellationTokenSource;

        public SignalingConnector(ICloudProxyData cloudProxyData, ISignalChecker signalChecker, IPollingSettingsSynchronizer pollingSettingsSynchronizer)
        {
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(signalChecker, nameof(signalChecker));
            Guard.ArgumentNotNull(pollingSettingsSynchronizer, nameof(pollingSettingsSynchronizer));
            this.cloudProxyData = cloudProxyData;
            this.signalChecker = signalChecker;
            this.pollingSettingsSynchronizer = pollingSettingsSynchronizer;
        }

        public ConnectorModuleStatus Status { get; private set; }

        public Task StartAsync()
        {
            if (!IsSignalingOn(this.cloudProxyData))
            {
                Tracer.InfoMsg("Cloud signaling is off or the connector is not registered; the signal loop does not run.");
                this.Status = ConnectorModuleStatus.Off;
                return Task.FromResult<object>(null);
            }

            this.Status = ConnectorModuleStatus.Starting;
            this.cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = this.cancellationTokenSource.Token;

            this.signalChecker.AddServiceFunc("pollingInstructions", () => this.pollingSettingsSynchronizer.SynchronizePollingSettingsAsync(false, "signal"));
            this.signalChecker.AddServiceFunc("deviceCache", () =>
            {
                ConnectorContext.EventRouter.PublishEvent(new UpdateDeviceCacheEvent());
                return Task.FromResult<object>(null);
            });

            string cloudId = GetSignalingId(this.cloudProxyData);
            var factory = new SignalCheckerClientFactory(this.cloudProxyData.WebProxy);
            this.Status = ConnectorModuleStatus.Started;
            Tracer.InfoMsg("ConnectorModuleStatus=Started");

            return Task.Run(() => this.signalChecker.CheckSignalLoopAsync(
                    cloudId,
                    GetConfigurationLocation(this.cloudProxyData),
                    SaveConfig,
                    GetEntityKey(this.cloudProxyData, cloudId),
                    factory,
                    LoadConfig(),
                    token))
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Tracer.ErrorMsg("The signal loop ended with an error.", t.Exception);
                    }

                    this.Status = ConnectorModuleStatus.Stopped;
                    Tracer.InfoMsg("SignalingConnector Stopped.");
                });
        }

        public void Stop()
        {
            Tracer.InfoMsg("Stopping SignalingConnector");
            try
            {
                if (this.cancellationTokenSource != null)
                {
                    this.Status = ConnectorModuleStatus.Stopping;
                    this.cancellationTokenSource.Cancel();
                }
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("SignalingConnector encountered an error during shutdown.", ex);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Whether the signal loop is to run: CloudSignaling is on and the connector is registered.
        /// </summary>
        internal static bool IsSignalingOn(ICloudProxyData cloudProxyData)
        {
            return string.Equals(cloudProxyData.CloudSignaling, bool.TrueString, StringComparison.OrdinalIgnoreCase)
                && cloudProxyData.IsRegistered;
        }

        /// <summary>
        /// The signaling id: SignalingId, set to the connector's GUID (32 digits, as the signal's cloud id field holds) when empty.
        /// </summary>
        internal static string GetSignalingId(ICloudProxyData cloudProxyData)
        {
            if (string.IsNullOrEmpty(cloudProxyData.SignalingId))
            {
                cloudProxyData.SignalingId = cloudProxyData.ConnectorGuid.ToString("N");
            }

            return cloudProxyData.SignalingId;
        }

        /// <summary>
        /// Where the connector posts its connectivity profile: the connectivity route of the cloud at RalvidorLocation.
        /// </summary>
        internal static Uri GetConfigurationLocation(ICloudProxyData cloudProxyData)
        {
            return new Uri(new Uri(cloudProxyData.RalvidorLocation), ConnectivityAddress);
        }

        /// <summary>
        /// The entity key (base64 of 32 bytes): HMAC-SHA256 of the signaling id followed by the
        /// connectivity application id, keyed with the connector's authorization key.
        /// </summary>
        internal static string GetEntityKey(ICloudProxyData cloudProxyData, string cloudId)
        {
            using (var hmac = new HMACSHA256(cloudProxyData.AuthorizationKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(cloudId + PostcardConstants.SvcConnectivityApplicationId)));
            }
        }

        /// <summary>
        /// The persisted connectivity configuration, or null when none was kept.
        /// </summary>
        internal static ConnectivityConfig LoadConfig()
        {
            string path = DirectoryFinder.GetDynamicConfigDirectory(ConfigFileName);
            try
            {
                return File.Exists(path) ? JsonConvert.DeserializeObject<ConnectivityConfig>(File.ReadAllText(path)) : null;
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("The kept connectivity configuration can not be read; a new one is asked for.", ex);
                return null;
            }
        }

        /// <summary>
        /// Keeps the connectivity configuration the cloud gave.
        /// </summary>
        internal static void SaveConfig(ConnectivityConfig config)
        {
            File.WriteAllText(DirectoryFinder.GetDynamicConfigDirectory(ConfigFileName), JsonConvert.SerializeObject(config, Formatting.Indented));
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.cancellationTokenSource != null)
            {
                this.Stop();
                this.cancellationTokenSource.Dispose();
                this.cancellationTokenSource = null;
                this.signalChecker.Dispose();
            }
        }
    }
}
