namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The connector settings as applied, sent back to the cloud (PUT /ProxyAPI/Settings/UpdateConnectorConfig).
    /// </summary>
    public class ConnectorConfigSettingsResults
    {
        public string ConnectorId { get; set; }
        public string AskForWorkInterval { get; set; }
        public string PostWorkResultInterval { get; set; }
        public string InitialPollingSpreadInterval { get; set; }
        public string SnmpTimeout { get; set; }
        public string SnmpRetry { get; set; }
        public bool EnableDeviceAnnouncement { get; set; }
        public bool DnsPreferred { get; set; }
        public bool SdaFlag { get; set; }
        public bool EnableTestCert { get; set; }
        public string JamServicesUri { get; set; }
        public string PollingRetryReasons { get; set; }
        public string CustomerSetAskForWorkInterval { get; set; }
        public string CustomerSetPostWorkResultInterval { get; set; }
        public string CustomerSetInitialPollingSpreadInterval { get; set; }
        public string CustomerSetSnmpTimeout { get; set; }
        public string CustomerSetSnmpRetry { get; set; }
    }
}
