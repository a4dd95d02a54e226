namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The connector settings the cloud hands out (GET /ProxyAPI/Settings/ConnectorConfig).
    /// </summary>
    public class ConnectorConfigurationSettings
    {
        public string ConnectorId { get; set; }
        public string AskForWorkInterval { get; set; }
        public string PostWorkResultInterval { get; set; }
        public string InitialPollingSpreadInterval { get; set; }
        public string SnmpTimeout { get; set; }
        public string SnmpRetry { get; set; }
        public string DiscoveryRouterHops { get; set; }
        public string DiscoveryResultsCount { get; set; }
        public bool DiscoveryUseAD { get; set; }
        public ConnectorConfigurationSettingsItem[] MVDeviceOids { get; set; }
        public bool EnableDeviceAnnouncement { get; set; }
        public string AnnouncementKey { get; set; }
        public bool DnsPreferred { get; set; }
        public bool SdaFlag { get; set; }
        public bool EnableTestCert { get; set; }
        public string JamServicesUri { get; set; }
        public string PollingRetryReasons { get; set; }
        public bool ExtendedFmxFlag { get; set; }
        public bool RemoteEWSCSRFProtectionFlag { get; set; }
    }
}
