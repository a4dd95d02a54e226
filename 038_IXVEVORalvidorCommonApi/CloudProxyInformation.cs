namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// What the connector tells the cloud about itself and the host it runs on.
    /// </summary>
    public class CloudProxyInformation
    {
        public CloudProxyInformationCloudProxyType CloudProxyType { get; set; }
        public bool CloudProxyTypeSpecified { get; set; }
        public string CloudProxyVersion { get; set; }
        public string IntrinsicId { get; set; }
        public string InstallInfo { get; set; }
        public string LanguageTag { get; set; }
        public int UtcOffsetMinutes { get; set; }
        public bool DeviceListMode { get; set; }
        public bool DeviceListModeSpecified { get; set; }
        public string PrivacyStatement { get; set; }
        public string PersonalDataRightsNotice { get; set; }
        public NetworkInformation NetworkInformation { get; set; }
        public CapabilityInfo CapabilityInfo { get; set; }
        /// <summary>Why the information is sent again (for example "ip_change", "settings_post").</summary>
        public string UpdateReason { get; set; }
    }
}
