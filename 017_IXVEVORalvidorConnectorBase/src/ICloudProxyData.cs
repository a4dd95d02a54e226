namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using IXVEVO.Ralvidor.Common.Api.Proxy;

    /// <summary>
    /// CloudProxyData holds the persisted configuration information for the connector
    /// proxy that can simply be read from or written to.
    /// </summary>
    public interface ICloudProxyData
    {
        /// <summary>
        /// Gets or sets the RALVIDOR Server Location that this Connector Proxy will behave against.
        /// </summary>
        string RalvidorLocation { get; set; }

        /// <summary>
        /// Gets Network Information of the Connector Machine
        /// </summary>
        NetworkInformation NetworkInformation { get; }

        /// <summary>
        /// Gets or sets WebProxy Information
        /// </summary>
        WebProxyInformation WebProxyInformation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connector should check the device signature before performing
        /// firmware upgrade
        /// </summary>
        bool ValidateCertificates { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connector should force the use of 4.1 comm strategy
        /// even when 5.0 token is available
        /// </summary>
        bool LegacyCommStrategy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connector should force the use of ProxyVersion when needed
        /// </summary>
        bool CrossPoolCommStrategy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connector should check certificate revocations
        /// </summary>
        bool CheckCertificateRevocations { get; set; }

        /// <summary>
        /// Gets or sets the CRL download threshold in hours
        /// </summary>
        int CrlDownloadThresholdInHours { get; set; }

        /// <summary>
        /// Gets or sets a value indicating what API Key The ISV Is using
        /// </summary>
        string IsvApiKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the install description for this connector
        /// </summary>
        string InstallInfo { get; set; }

        /// <summary>
        /// Gets a value indicating whether the “LogOutgoingCommunications” flag is enabled.
        /// </summary>
        bool TraceOutgoingCommunications { get; }

        /// <summary>
        /// Gets the number of SNMP retries
        /// </summary>
        int SnmpRetries { get; }

        /// <summary>
        /// Gets the SNMP timeout
        /// </summary>
        int SnmpTimeout { get; }

        /// <summary>
        /// Gets the interval for asking for work
        /// </summary>
        int AskForWorkInterval { get; }

        /// <summary>
        /// Gets the interval in seconds for asking for work in vjamc mode
        /// </summary>
        int VjamcAskForWorkIntervalInSec { get; }

        /// <summary>
        /// Gets the interval for posting work results
        /// </summary>
        int PostWorkResultInterval { get; }

        /// <summary>
        /// Gets the grace period for a signaled ask for work
        /// </summary>
        int SignalAskForWorkGracePeriod { get; }

        /// <summary>
        /// Gets the number of retries for posting work results
        /// </summary>
        int PostWorkResultRetries { get; }

        /// <summary>
        /// Gets or sets the connector id
        /// </summary>
        int? ConnectorId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the DiscoveryProxy will use AD for EAP discovery
        /// </summary>
        bool DiscoveryUseAD { get; }

        /// <summary>
        /// Gets number of discovery results to return.
        /// </summary>
        int DiscoveryResultsCount { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the DiscoveryProxy will do Auto Discovery at start up
        /// </summary>
        bool EnableDefaultAutoDiscovery { get; set; }

        /// <summary>
        /// Gets a value indicating whether the connector is in device list uri mode or not
        /// </summary>
        bool IsDeviceListUriMode { get; }

        /// <summary>
        /// Gets the URI of the Connector Device List
        /// </summary>
        string DeviceListUri { get; }

        /// <summary>
        /// Gets or sets the device result uri interval. Time interval until device result timeout for Common Comm Channel
        /// </summary>
        string DeviceResultsUriInterval { get; set; }

        /// <summary>
        /// Gets a value indicating whether device discovery exposes IP address for real-time events/ status/ other queries
        /// </summary>
        bool IPAddressIsNotExposed { get; }

        /// <summary>
        /// Gets the WebApi Port on which REST endpoints are exposed.
        /// </summary>
        string WebApiPort { get; }

        /// <summary>
        /// Gets Firmware Upgrade Time out (in seconds). The absence of this setting
        /// indicates that the firmware upgrade should not have a circuit breaker.1.0 i.e. upgrade will time out based on the estimated value.
        /// </summary>
        int FirmwareUpgradeTimeout { get; }

        /// <summary>
        /// Gets the Port the connector will use for discovery
        /// </summary>
        string UdpPort { get;  }

        /// <summary>
        /// Gets the port the connector will use for Long/Short hold monitoring
        /// </summary>
        string MonitorPort { get; }

        /// <summary>
        /// Gets the number of seconds the connector waits if not announced, to try to monitor a device
        /// </summary>
        string MonitorShortDelay { get; }

        /// <summary>
        /// Gets the number of seconds the connector waits to monitor if the device has not announced its presence
        /// </summary>
        string MonitorLongDelay { get; }

        /// <summary>
        /// Gets the number of seconds the connector waits before trying platform discovery
        /// </summary>
        int RegistrationRetryDelay { get; }

        /// <summary>
        /// Gets the jam services URI
        /// </summary>
        string JamServicesUri { get; }

        /// <summary>
        /// Gets the direct services URI
        /// </summary>
        string DirectServicesUri { get; }

        /// <summary>
        /// Gets or sets a value indicating whether CSRF protection should be used for remote EWS requests
        /// </summary>
        bool RequireRemoteEWSCSRFProtection { get; set; }

        /// <summary>
        /// Gets a value indicating whether device requests should be throttled if any devices are not responding - default true
        /// </summary>
        bool ThrottleDeviceRequests { get; }

        /// <summary>
        /// Gets a value indicating the number of requests to devices that may fail and timeout before any further requests are no longer handled - default 5
        /// </summary>
        int ThrottleDeviceRequestThreshold { get; }

        /// <summary>
        /// Gets a value indicating whether device requests should disable fast credential search - default false
        /// </summary>
        bool DisableFastCredentialSearch { get; }

        /// <summary>
        /// Gets a value indicating the device request threshold where no further requests are handled - default 5
        /// </summary>
        int MaximumConcurrentDeviceRequests { get; }

        /// <summary>
        /// Gets Restart Context
        /// </summary>
        string RestartOperationId { get; set; }

        /// <summary>
        /// Gets Restart Context
        /// </summary>
        string RestartCorrelationId { get; set; }

        /// <summary>
        /// Gets Restart Context
        /// </summary>
        string RestartDescriptor { get; set; }

        /// <summary>
        /// Gets Upgrade Context
        /// </summary>
        string UpgradeConnectorOperationId { get; set; }

        /// <summary>
        /// Gets Upgrade Context
        /// </summary>
        string UpgradeCorrelationId { get; set; }

        /// <summary>
        /// Gets Upgrade Context
        /// </summary>
        string UpgradeOriginalVersion { get; set; }

        /// <summary>
        /// Gets Upgrade Context
        /// </summary>
        string UpgradeTargetVersion { get; set; }

        /// <summary>
        /// Gets Upgrade Context
        /// </summary>
        string UpgradeDescriptor { get; set; }

        /// <summary>
        /// Gets or sets cache size of cached firmware images in GB byte.
        /// </summary>
        string FirmwareImageCacheSizeInGB { get; set; }

        /// <summary>
        /// Number of days till log file needs to be deleted
        /// </summary>
        int LogFileDeletionDayInterval255Max { get; set; }

        /// <summary>
        /// Gets CloudSignaling - these are the communication methods that the cloud can ask the connector to perform.
        /// </summary>
        string CloudSignaling { get; }

        /// <summary>
        /// Gets a value indicting whether devices should announce themselves or not
        /// </summary>
        bool EnableDeviceAnnouncement { get; }

        /// <summary>
        /// Gets device results uri
        /// </summary>
        string DeviceResultsUri { get; }

        /// <summary>
        /// Gets a value indicating whether MOPS trace is turned on or not
        /// </summary>
        bool MOPSTrace { get; }

        /// <summary>
        /// Gets the maximum number of concurrent Firmware Upgrade requests that will be handled
        /// </summary>
        string FirmwareUpgradeMaxConcurrent { get; }

        /// <summary>
        /// Gets the maximum number of real time events requests that will be handled concurrently
        /// </summary>
        string RealTimeEventsMaxConcurrent { get; }

        /// <summary>
        /// Gets or sets a value indicating whether extended fmx functionality is active or not
        /// </summary>
        bool IsExtendedFmx { get; set; }

        /// <summary>
        /// Gets list of WebUI Urls
        /// </summary>
        System.Collections.Generic.IEnumerable<string> WebUIUrls
        {
            get;
        }

        /// <summary>
        /// Gets or sets Retry Reasons
        /// </summary>
        System.Collections.Generic.IEnumerable<string> PollingRetryReasons { get; set; }

        /// <summary>
        /// Gets Router Hops for discovery
        /// </summary>
        int DiscoveryRouterHops { get; }

        /// <summary>
        /// Gets the Initial Polling Spread Time
        /// </summary>
        System.TimeSpan InitialPollingSpreadInterval { get;  }

        /// <summary>
        /// Gets a list of device object ids for monitoring device state history
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> MVDeviceOids { get; }

        /// <summary>
        /// Gets The Initial Registration Info
        /// </summary>
        Guid ConnectorGuid { get; set; }

        /// <summary>
        /// Gets The Authorization Key if we store it.
        /// </summary>
        byte[] AuthorizationKey { get; set; }

        /// <summary>
        /// Gets the version of RALVIDOR the connector is running against.
        /// </summary>
        string RalvidorVersion { get; }

        /// <summary>
        /// Gets the version of the Connector.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets or sets the ids that are being used to access cloud creator RALVIDOR
        /// </summary>
        string ProxyApiKey { get; set; }

        /// <summary>
        /// Gets or sets the CredentialCallback URI
        /// </summary>
        Uri CredentialCallbackUri { get; set; }

        /// <summary>
        /// Gets or sets the DeviceChangeCallback URI
        /// </summary>
        Uri DeviceChangeCallbackUri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the proxy should try to register with the cloud.
        /// </summary>
        bool OkToRegister { get; set; }

        /// <summary>
        /// Gets or sets the type of CloudProxy this is
        /// </summary>
        CloudProxyInformationCloudProxyType? CloudProxyType { get; set; }

        /// <summary>
        /// Gets The IWebProxy settings to use on that whole machine. (Pulled from machine).
        /// </summary>
        IWebProxy WebProxy { get; }

        /// <summary>
        /// Gets a value indicating whether or not the proxy should use mock discovery.
        /// </summary>
        bool UseMockDiscovery { get; }

        /// <summary>
        /// Gets or sets the signaling Id
        /// </summary>
        string SignalingId { get; set; }

        /// <summary>
        /// Gets a value indicating whether The Proxy Is Registered
        /// </summary>
        bool IsRegistered { get; }

        /// <summary>
        /// Gets The Connector Identification Information
        /// </summary>
        CloudProxyIdentification CloudProxyIdentificationData { get; }

        /// <summary>
        /// Gets or sets The Registration Key
        /// </summary>
        string RegistrationKey { get; set; }

        /// <summary>
        /// Gets or sets The Registration Configuration Data
        /// </summary>
        CloudProxyConfiguration CloudProxyConfigurationData { get; set; }

        /// <summary>
        /// Gets Proxy Registration Service Location.
        /// </summary>
        string WppLocation { get; }

        /// <summary>
        /// Gets or sets The Cloud Credential Token
        /// </summary>
        string WppToken { get; set; }

        /// <summary>
        /// Gets WebPortal Retry Policy
        /// </summary>
        string WppRetryPolicy { get; }

        /// <summary>
        /// Gets WebPortal Retry Delay
        /// </summary>
        TimeSpan WppRetryDelay { get; }

        /// <summary>
        /// Gets WebPortal Max Retries
        /// </summary>
        int WppRetries { get; }

        /// <summary>
        /// Gets WebPortal Invalid cloudId Cache timeout
        /// </summary>
        TimeSpan WppInvalidCloudIdCacheTimeout { get; }

        /// <summary>
        /// Gets a value indicating CloudProxyId/Token Expiration Time (assume utc)
        /// </summary>
        string WppTokenExpiration { get; set; }

        /// <summary>
        /// Gets Max Work requests
        /// </summary>
        string MaxWorkStreams { get; }

        /// <summary>
        /// Gets WorkResult Responder Max Depth
        /// </summary>
        int WorkResultResponderMaxQueueDepth { get; }

        /// <summary>
        /// Gets or sets the registration key used to invoke Ralvidor Filter API call.
        /// </summary>
        string AnnouncementKey { get; set; }

        /// <summary>
        /// Clears certain customer prefrences.
        /// </summary>
        void ClearCustomerPreferences();

        /// <summary>
        /// Clear the connector guid
        /// </summary>
        void ClearConnectorGuid();

        /// <summary>
        /// Deletes and resets all application/user non-private member data.
        /// </summary>
        void UnregisterProxy();
    }
}
