/*
 * Persists and exposes the connector's settings through an injected configuration store. Most
 * properties read a named item with a default, parse it, and write it back as text, while keys,
 * credentials and callback addresses go through the encrypted get and set calls. Registration
 * hangs on the stored authorization key: the configuration-data setter checks the connector id and
 * stores the keys, IsRegistered follows from that key, and UnregisterProxy clears it. Web proxy
 * settings are kept as serialized XML plus separately encrypted credentials and become an
 * IWebProxy on demand, with Docker falling back to proxy environment variables. Some values are
 * mirrored into process environment variables, and three flags are static and shared by every
 * instance.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Xml.Serialization;

    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// Holds data for the cloud proxy
    /// </summary>
    public class CloudProxyData : ICloudProxyData
    {
        /// <summary>
        /// One tracer shared by all instances; the static proxy-string parser below also needs it.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("CloudProxyData", typeof(CloudProxyData));
        /// <summary>
        /// Guards only isExtendedFmx; the other static flags are read and written without a lock.
        /// </summary>
        private static readonly object ExtendedFmxLock = new object();
        /// <summary>
        /// Static, so the value is shared by every CloudProxyData in the process. It lives only in
        /// memory, never in the config file, and starts as true on each process start.
        /// </summary>
        private static bool okToRegister = true;
        /// <summary>
        /// Static and in memory only, like okToRegister; starts as false and is changed only
        /// through RequireRemoteEWSCSRFProtection.
        /// </summary>
        private static bool requireRemoteEWSCSRFProtection = false;
        /// <summary>
        /// Static backing value for IsExtendedFmx, touched only while ExtendedFmxLock is held.
        /// </summary>
        private static bool isExtendedFmx;

        /// <summary>
        /// Backing store for nearly every property. Apart from traceComm nothing is cached, so each
        /// read reflects whatever the store holds at that moment.
        /// </summary>
        private readonly IConfigFile configFile;
        /// <summary>
        /// Supplies the host name, local addresses and the system default proxy used when no proxy
        /// is configured.
        /// </summary>
        private readonly ILocalNetworkInfo localNetworkInfo;
        /// <summary>
        /// Audit logger built around this instance; it records rejected configuration data in the
        /// CloudProxyConfigurationData setter.
        /// </summary>
        private readonly ICloudProxyAuditLogger log;
        /// <summary>
        /// Filled once in the constructor and sent as an array in CloudProxyIdentificationData.
        /// </summary>
        private readonly List<IXVEVO.Ralvidor.Common.Api.Proxy.Capability> capabilities = new List<IXVEVO.Ralvidor.Common.Api.Proxy.Capability>();

        /// <summary>
        /// Cache for TraceOutgoingCommunications. It is null until the first read and then fixed
        /// for the life of this instance, so later edits to the stored item are not seen.
        /// </summary>
        private bool? traceComm = null;

        /// <summary>
        /// Component name passed to the audit logger with each error it records.
        /// </summary>
        private const string compName = "IXVEVO.Ralvidor.Proxy.CloudProxyData";

        // Crl threshold constraints
        private const int MinimumCrlThreshold = 1;
        /// <summary>
        /// String twin of the minimum, used when the setter clamps. It must stay equal to the int
        /// above.
        /// </summary>
        private const string MinimumCrlThresholdItem = "1";
        private const int MaximumCrlThreshold = 24;
        /// <summary>
        /// String twin of the maximum, used both as the getter's default and as the setter's clamp
        /// value.
        /// </summary>
        private const string MaximumCrlThresholdItem = "24";

        /// <summary>
        /// Keeps the two dependencies, then adds six capabilities that every instance advertises.
        /// </summary>
        public CloudProxyData(IConfigFile configFile, ILocalNetworkInfo localNetworkInfo)
        {
            this.configFile = configFile;
            this.localNetworkInfo = localNetworkInfo;
            this.log = new CloudProxyAuditLogger(this);

            capabilities.Add(Common.Api.Proxy.Capability.DeviceCredentials);
            capabilities.Add(Common.Api.Proxy.Capability.Discovery);
            capabilities.Add(Common.Api.Proxy.Capability.FirmwareUpgrade);
            capabilities.Add(Common.Api.Proxy.Capability.DeviceResults);
            capabilities.Add(Common.Api.Proxy.Capability.DeviceMonitoring);
            capabilities.Add(Common.Api.Proxy.Capability.ModelandVendor);

            // DeviceAnnouncements is advertised only outside Docker, so a container build reports
            // one capability fewer.
            if (!OSPlatform.IsDocker())
            {
                capabilities.Add(Common.Api.Proxy.Capability.DeviceAnnouncements);
            }
        }

        /// <summary>
        /// The value is static, so setting it on any instance changes it for all. The lock around
        /// both accessors keeps reads and writes consistent across threads.
        /// </summary>
        public bool IsExtendedFmx
        {
            get
            {
                var result = false;
                lock (ExtendedFmxLock)
                {
                    result = isExtendedFmx;
                }

                return result;
            }

            set
            {
                lock (ExtendedFmxLock)
                {
                    isExtendedFmx = value;
                }
            }
        }

        public bool IsDeviceListUriMode
        {
            get
            {
                // Device list uri is the indicator that we're in device list mode.
                // Treat null or white space device list uri's as not in device list uri mode.
                return !string.IsNullOrWhiteSpace(this.configFile.GetConfigItem("DeviceListUri", null));
            }
        }

        /// <summary>
        /// Static, unsynchronized and not persisted: it resets to true on every process start.
        /// </summary>
        public bool OkToRegister
        {
            get
            {
                return okToRegister;
            }

            set
            {
                okToRegister = value;
            }
        }

        public string DeviceListUri
        {
            // Returned exactly as stored; null when the item is missing.
            get { return this.configFile.GetConfigItem("DeviceListUri", null); }
        }

        public string DeviceResultsUriInterval
        {
            // The stored string is passed through unchanged, with no format check.
            get
            {
                return this.configFile.GetConfigItem("DeviceResultsUriInterval", null);
            }

            set
            {
                this.configFile.SetConfigItem("DeviceResultsUriInterval", value);
            }
        }

        public NetworkInformation NetworkInformation
        {
            // A new snapshot is built on every call, so it reflects the current addresses and
            // proxy settings.
            get
            {
                var result = new NetworkInformation()
                {
                    Hostname = this.localNetworkInfo.HostName,
                    IPAddress = new string[this.localNetworkInfo.LocalIPAddresses.Count],
                    Version = this.Version
                };
                
                int index = 0;
                foreach (IPAddress ipAddr in this.localNetworkInfo.LocalIPAddresses)
                {
                    result.IPAddress[index] = ipAddr.ToString();
                    index++;
                }

                // Goes through WebProxyInformation, so in Docker this can pick up the http_proxy
                // environment variable.
                result.WebProxy = this.WebProxyInformation.NetworkInformationWebProxy;

                return result;
            }
        }

        public WebProxyInformation WebProxyInformation
        {
            // Follows one of two paths. With nothing stored it returns a fresh object. Otherwise
            // it deserializes the stored XML and marks whether encrypted credentials exist.
            get
            {
                Tracer.VerboseMsg("Start Get for WebProxyInformation...");

                // The XML item never holds the user name or password, because the setter strips
                // them before saving.
                var wpInfo = this.configFile.GetConfigItem("WebProxyInformation", null, false);

                // With nothing stored, a fresh object is returned. In Docker it is seeded from the
                // proxy environment variables; elsewhere it keeps the type's own defaults, and
                // IsUserStored is not set.
                if (string.IsNullOrEmpty(wpInfo))
                {
                    // Haven't stored any wpi, create a new one
                    var wpi = new WebProxyInformation();

                    // special case when running in docker we will use the 
                    // proxy environment variables to see if we need to use a proxy
                    if (IXVEVO.Ralvidor.Common.Utility.OSPlatform.IsDocker())
                    {
                        var proxy = Environment.GetEnvironmentVariable("http_proxy");
                        // no_proxy is passed on and becomes the bypass list when it is not empty.
                        var noProxy = Environment.GetEnvironmentVariable("no_proxy");        // we can ignore since we only are talking to a few things

                        SetProxyFromString(wpi, proxy, noProxy);
                    }
                    else
                    {
                        Tracer.DebugMsg("WebProxyInformation() - Returning new WebProxyInformation object");
                    }

                    return wpi;
                }

                // A deserialization result of null is replaced by a fresh object, so this path
                // never returns null.
                WebProxyInformation value = wpInfo.XmlDeserialize<WebProxyInformation>();
                if (value == null)
                {
                    value = new WebProxyInformation();
                }

                // The decrypted credentials are read only to set IsUserStored. They are not copied
                // into the returned object, so UserName and Password stay as deserialized.
                string username = this.configFile.GetDecryptedConfigItem("WebProxyUserName", null, false);
                string password = this.configFile.GetDecryptedConfigItem("WebProxyPassword", null, false);
                // Either credential being present is enough. Example: a stored user name with no
                // password still gives IsUserStored true.
                if (username != null || password != null)
                {
                    value.IsUserStored = true;
                }
                else
                {
                    value.IsUserStored = false;
                }
                // special case when running in docker and the 
                // proxy settings were empty, will override with the 
                // environment variables if they are set.
                if (IXVEVO.Ralvidor.Common.Utility.OSPlatform.IsDocker() && value.WebProxySelection == WebProxySelection.UseDefault)
                {
                    var proxy = Environment.GetEnvironmentVariable("http_proxy");
                    var noProxy = Environment.GetEnvironmentVariable("no_proxy");        // we can ignore since we only are talking to a few things

                    SetProxyFromString(value, proxy, noProxy);
                }
                Tracer.VerboseMsg("Returning value for WebProxyInformation() - UserStored: " + value.IsUserStored);
                return value;
            }

            set
            {
                // Setting null is rejected with an ArgumentException.
                if (value != null)
                {
                    try
                    {
                        // If the username is not used, and there is not a password, make sure to save it as a blank value.
                        if (!value.UseCredentials && value.UserName == string.Empty && value.Password == string.Empty)
                        {
                            this.configFile.SetEncryptedConfigItem("WebProxyUserName", null);
                            this.configFile.SetEncryptedConfigItem("WebProxyPassword", null);
                        }
                        else
                        {
                            // Save the un-saved, but transient, password/username information that was in the UI
                            if (value.UserName != null)
                            {
                                this.configFile.SetEncryptedConfigItem("WebProxyUserName", value.UserName);
                            }

                            if (value.Password != null)
                            {
                                this.configFile.SetEncryptedConfigItem("WebProxyPassword", value.Password);
                            }
                        }

                        // Credentials are blanked on the caller's own object before serializing,
                        // so they never enter the plain XML item. The caller sees them as null
                        // afterwards.
                        value.UserName = null;
                        value.Password = null;
                        this.configFile.SetConfigItem("WebProxyInformation", value.XmlSerialize<WebProxyInformation>());
                    }
                    catch (Exception exception)
                    {
                        // Any failure while storing or serializing surfaces as an
                        // ArgumentException.
                        throw new ArgumentException("Saving to file failed", exception.InnerException);
                    }
                }
                else
                {
                    throw new ArgumentException("Null value passed.");
                }
            }
        }

        public void UnregisterProxy()
        {
            // Clearing AuthorizationKey makes IsRegistered false and removes the AUTHORIZATION_KEY
            // process variable. ConnectorGuid and RegistrationKey are kept, so re-registration
            // reuses the same identity.
            this.ProxyApiKey = null;
            this.CredentialCallbackUri = null;
            this.DeviceChangeCallbackUri = null;

            this.IsvApiKey = null;
            this.AuthorizationKey = null;
        }

        public bool TraceOutgoingCommunications
        {
            get
            {
                // Read once and cached; a missing item defaults to "False".
                if (!traceComm.HasValue)
                {
                    string sValue = this.configFile.GetConfigItem("TraceOutgoingCommunications", false.ToString());
                    // Compared case-insensitively with "True": "true" or "TRUE" enable tracing,
                    // and any other text disables it.
                    traceComm = sValue.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
                }

                return traceComm.Value;
            }
        }

        public CloudProxyConfiguration CloudProxyConfigurationData
        {
            get
            {
                // Reading ConnectorGuid here may generate and persist a new guid when none is
                // stored.
                return new CloudProxyConfiguration()
                {
                    CloudProxyID = this.ConnectorGuid.ToString(),
                    AuthenticationKey = this.AuthorizationKey,
                    ProxyApiKey = this.ProxyApiKey
                };
            }

            set
            {
                // A null response is logged and ignored, leaving the stored keys unchanged.
                if (value == null)
                {
                    log.LogError(compName, "CloudProxyConfigurationData response was null");
                    return;
                }

                // Responses addressed to another connector id are logged and dropped without
                // storing anything.
                if (this.ConnectorGuid != new Guid(value.CloudProxyID))
                {
                    log.LogError(compName, "CloudProxyConfigurationData response was not for us: " + value.CloudProxyID);
                    return;
                }

                // Stored before the API key. A null key in the response clears it and with it the
                // registered state.
                this.AuthorizationKey = value.AuthenticationKey;

                // The API key is stored hashed with this connector's guid, not in the received
                // form. A null key in the response clears the stored one.
                var key = (string)null;
                if (value.ProxyApiKey != null)
                {
                    var proxyKey = new ProxyApiKey(value.ProxyApiKey);
                    key = proxyKey.ToHashedString(this.ConnectorGuid);
                }

                this.ProxyApiKey = key;
            }
        }

        public string IsvApiKey
        {
            get
            {
                // Stored encrypted; null when the item is missing.
                var result = this.configFile.GetDecryptedConfigItem("IsvApiKey", null, false);
                return result;
            }

            set
            {
                this.configFile.SetEncryptedConfigItem("IsvApiKey", value);
            }
        }

        public string RalvidorLocation
        {
            get
            {
                // Plain text item with no validation.
                string value = this.configFile.GetConfigItem("RalvidorLocation", null);
                return value;
            }

            set
            {
                this.configFile.SetConfigItem("RalvidorLocation", value);
            }
        }

        public bool ValidateCertificates
        {
            // Boolean items here share one pattern. The default is "True", the comparison with
            // "True" ignores case, any other text reads as false, and the setter writes "True" or
            // "False".
            get
            {
                string value = this.configFile.GetConfigItem("ValidateCertificates", true.ToString());
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            set
            {
                this.configFile.SetConfigItem("ValidateCertificates", value ? true.ToString() : false.ToString());
            }
        }

        public bool LegacyCommStrategy
        {
            get
            {
                // Defaults to enabled, like ValidateCertificates.
                string value = this.configFile.GetConfigItem("LegacyCommStrategy", true.ToString());
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            set
            {
                this.configFile.SetConfigItem("LegacyCommStrategy", value ? true.ToString() : false.ToString());
            }
        }

        public bool CrossPoolCommStrategy
        {
            get
            {
                // Unlike the two strategies above, this one defaults to disabled.
                string value = this.configFile.GetConfigItem("CrossPoolCommStrategy", false.ToString());
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            set
            {
                this.configFile.SetConfigItem("CrossPoolCommStrategy", value ? true.ToString() : false.ToString());
            }
        }

        public bool CheckCertificateRevocations
        {
            get
            {
                // Defaults to enabled when the item is missing.
                string value = this.configFile.GetConfigItem("CheckCertificateRevocations", true.ToString());
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            set
            {
                this.configFile.SetConfigItem("CheckCertificateRevocations", value ? true.ToString() : false.ToString());
            }
        }

        public int CrlDownloadThresholdInHours
        {
            get
            {
                // Values above 24 are capped on read: a stored "48" returns 24. A missing item
                // yields the default of 24.
                int crlThreshold = int.Parse(this.configFile.GetConfigItem("CrlDownloadThresholdInHours", MaximumCrlThresholdItem), CultureInfo.InvariantCulture);

                if (crlThreshold <= MaximumCrlThreshold)
                {
                    return crlThreshold;
                }

                return MaximumCrlThreshold;
            }

            set
            {
                string threshold;
                // Clamps to the range 1 to 24 before storing. Example: 0 stores "1", 30 stores
                // "24", and 6 stores "6".
                if (value < MinimumCrlThreshold)
                {
                    threshold = MinimumCrlThresholdItem;
                }
                else if (value > MaximumCrlThreshold)
                {
                    threshold = MaximumCrlThresholdItem;
                }
                else
                {
                    threshold = value.ToString(CultureInfo.InvariantCulture);
                }

                this.configFile.SetConfigItem("CrlDownloadThresholdInHours", threshold);
            }
        }

        /// <summary>
        /// String representing the type and environment the installer is for
        /// e.g Direct-Dev, Direct-Linux, Cspprivate-Beta, Cspprivate-GC
        /// </summary>
        public string InstallInfo
        {
            get
            {
                // Plain text; null when missing.
                var val = this.configFile.GetConfigItem("InstallInfo", null, false);
                return val;
            }

            set
            {
                this.configFile.SetConfigItem("InstallInfo", value);
            }
        }

        public int? CleanupTimerIntervalInDays
        {
            get
            {
                // Missing or non-integer values read back as null.
                return this.GetNullableInt("CleanupTimerIntervalInDays");
            }

            set
            {
                // Setting null leaves the stored value unchanged rather than clearing it.
                if (value.HasValue)
                {
                    this.configFile.SetConfigItem("CleanupTimerIntervalInDays", value.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public bool IPAddressIsNotExposed
        {
            get
            {
                // Defaults to false, so addresses count as exposed unless the item says "True".
                string value = this.configFile.GetConfigItem("IPAddressIsNotExposed", false.ToString(), false);
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        public string WebApiPort
        {
            get
            {
                // Port values are returned as stored text; parsing is left to the callers.
                return this.configFile.GetConfigItem("WebApiPort", "12351", false);
            }
        }

        public string UdpPort
        {
            get
            {
                // Comma-separated list of ports, returned unsplit.
                return this.configFile.GetConfigItem("UdpPort", "49001,49002,49003,49004,49005,49006,49007,49008", false);
            }
        }

        public string MonitorPort
        {
            get
            {
                return this.configFile.GetConfigItem("MonitorPort", "12361", false);
            }
        }

        public string MonitorShortDelay
        {
            get
            {
                // Both delays are TimeSpan-style text returned unparsed; the caller converts them.
                return this.configFile.GetConfigItem("MonitorShortDelay", "00:10:00", false);
            }
        }

        public string MonitorLongDelay
        {
            get
            {
                return this.configFile.GetConfigItem("MonitorLongDelay", "02:00:00", false);
            }
        }

        public int RegistrationRetryDelay
        {
            get
            {
                // Non-integer text falls back to 30. No range is applied, so a negative number
                // passes through.
                var retryDelay = this.configFile.GetConfigItem("RegistrationRetryDelay", "30", true);
                int retryDelayInt;
                if (!int.TryParse(retryDelay, out retryDelayInt))
                {
                    retryDelayInt = 30;
                }

                return retryDelayInt;
            }
        }

        public int FirmwareUpgradeTimeout
        {
            get
            {
                // Hours must lie in the range 1 to 168; anything else, or non-numeric text,
                // becomes 12.
                var timeout = this.configFile.GetConfigItem("FirmwareUpgradeTimeout", "12", false);
                int timeoutInHours;
                if (int.TryParse(timeout, out timeoutInHours))
                {
                    if (timeoutInHours < 1 || timeoutInHours > 168)
                    {
                        timeoutInHours = 12;
                    }
                }
                else
                {
                    timeoutInHours = 12;
                }

                // The normalized value is written back on every read, so a bad stored value is
                // repaired. Example: "200" returns 12 and stores "12".
                this.configFile.SetConfigItem("FirmwareUpgradeTimeout", timeoutInHours.ToString(CultureInfo.InvariantCulture));
                return timeoutInHours;
            }
        }

        public bool EnableDefaultAutoDiscovery
        {
            get
            {
                var config = this.configFile.GetConfigItem("EnableDefaultAutoDiscovery", false.ToString(), false);
                bool value;
                // bool.TryParse ignores case and surrounding spaces; unparsable text reads as
                // false.
                return bool.TryParse(config, out value) && value;
            }

            set
            {
                this.configFile.SetConfigItem("EnableDefaultAutoDiscovery", value ? true.ToString() : false.ToString());
            }
        }

        public int SnmpRetries
        {
            get
            {
                // Parsed with int.Parse in the invariant culture, so the stored text must be an
                // integer. Unlike the TryParse-based readers here, there is no fallback.
                var retries = this.configFile.GetConfigItem("SnmpRetries", "2", false);
                return int.Parse(retries, CultureInfo.InvariantCulture);
            }
        }

        public int SnmpTimeout
        {
            get
            {
                // Same int.Parse rule as SnmpRetries, with a default of "2000".
                var retries = this.configFile.GetConfigItem("SnmpTimeout", "2000", false);
                return int.Parse(retries, CultureInfo.InvariantCulture);
            }
        }

        public int AskForWorkInterval
        {
            get
            {
                // Same int.Parse rule; the default is "1".
                string interval = this.configFile.GetConfigItem("AskForWorkInterval", "1", false);
                return int.Parse(interval, CultureInfo.InvariantCulture);
            }
        }

        public int VjamcAskForWorkIntervalInSec
        {
            get
            {
                // Same int.Parse rule; the default is "3600".
                string interval = this.configFile.GetConfigItem("VjamcAskForWorkIntervalInSec", "3600", false);
                return int.Parse(interval, CultureInfo.InvariantCulture);
            }
        }

        public int PostWorkResultInterval
        {
            get
            {
                // Same int.Parse rule; the default is "1".
                string interval = this.configFile.GetConfigItem("PostWorkResultInterval", "1", false);
                return int.Parse(interval, CultureInfo.InvariantCulture);
            }
        }

        public int SignalAskForWorkGracePeriod
        {
            get
            {
                // Same int.Parse rule; the default is "60".
                string interval = this.configFile.GetConfigItem("SignalAskForWorkGracePeriod", "60", false);
                return int.Parse(interval, CultureInfo.InvariantCulture);
            }
        }

        public int PostWorkResultRetries
        {
            get
            {
                // Same int.Parse rule; the default is "4".
                string retries = this.configFile.GetConfigItem("PostWorkResultRetries", "4", false);
                return int.Parse(retries, CultureInfo.InvariantCulture);
            }
        }

        public int? ConnectorId
        {
            get
            {
                // Missing or non-integer values read back as null.
                return this.GetNullableInt("ConnectorId");
            }

            set
            {
                // Setting null writes the empty string produced by a null int? ToString, which the
                // getter then reads back as null.
                this.configFile.SetConfigItem("ConnectorId", value.ToString());
            }
        }

        public IEnumerable<string> WebUIUrls
        {
            get
            {
                // for multiple NICs we return our machines IP address, as that is the only way RALVIDOR
                // can communicate with the UI
                var defaultUrls = string.Join(",", new string[] { "http://127.0.0.1:12350", "http://localhost:12350" });
                // Split on commas with no trimming, so an entry written after ", " keeps its
                // leading space.
                string urls = this.configFile.GetConfigItem("WebUIUrls", defaultUrls, false);
                return urls.Split(',');
            }
        }

        public IEnumerable<string> PollingRetryReasons
        {
            get
            {
                string defaultReason = DeviceResultReason.DeviceConnectFailed.ToString();

                // The default is a single reason: the DeviceConnectFailed name.
                string reasons = this.configFile.GetConfigItem("PollingRetryReasons", defaultReason, true);
                return reasons.Split(',');
            }

            set
            {
                // Round-trips with the getter through a comma join. An empty sequence stores "",
                // which reads back as one empty entry.
                string reasons = string.Join(",", value);
                this.configFile.SetConfigItem("PollingRetryReasons", reasons);
            }
        }

        /// <summary>
        /// Gets the Time that the initial device polls are spread over
        /// </summary>
        public TimeSpan InitialPollingSpreadInterval
        {
            get
            {
                // Missing items default to zero. Parsing uses the current culture. Example:
                // "00:05:00" gives five minutes.
                string strTimeSpan = this.configFile.GetConfigItem("InitialPollingSpreadInterval", "00:00:00", false);

                // Cannot be null or empty string, by default.
                TimeSpan defaultVal = TimeSpan.Zero;

                if (strTimeSpan != null)
                {
                    try
                    {
                        return TimeSpan.Parse(strTimeSpan);
                    }
                    catch (Exception exception) when (exception is FormatException || exception is OverflowException)
                    {
                        Tracer.WarningMsg("Could not parse TimeSpan string '{0} for InitialPollingSpreadInterval", exception, strTimeSpan);
                    }
                }

                return defaultVal;    // default
            }
        }

        /// <summary>
        /// Gets the number of router hops used when using UDP SNMP
        /// </summary>
        public int DiscoveryRouterHops
        {
            get
            {
                // Non-integer text falls back to 4. No range check applies.
                int defaultVal = 4;
                string value = this.configFile.GetConfigItem("DiscoveryRouterHops", defaultVal.ToString(CultureInfo.InvariantCulture)); // Cannot be null or empty string, by default.
                int hops;

                if (!int.TryParse(value, out hops))
                {
                    return defaultVal;
                }

                return hops;
            }
        }

        public Dictionary<string, string> MVDeviceOids
        {
            get
            {
                // Expected to hold an XML list of key/value items.
                string item = configFile.GetConfigItem("MVDeviceOids", "");

                List<ConnectorConfigurationSettingsItem> items;
                try
                {
                    items = (List<ConnectorConfigurationSettingsItem>)item.XmlDeserialize<List<ConnectorConfigurationSettingsItem>>();
                }
                catch (Exception)
                {
                    items = null;
                }

                Dictionary<string, string> strings = new Dictionary<string, string>();
                if (items != null)
                {
                    foreach (ConnectorConfigurationSettingsItem item1 in items)
                    {
                        // Dictionary.Add throws ArgumentException if the list repeats a key.
                        strings.Add(item1.key, item1.value);
                    }
                }

                return strings;
            }
        }

        public bool DiscoveryUseAD
        {
            get
            {
                // Defaults to false and is compared case-insensitively with "True".
                var useAd = configFile.GetConfigItem("DiscoveryUseAD", "false", false);
                return useAd.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Gets the number of discovery results returned to the caller
        /// </summary>
        public int DiscoveryResultsCount
        {
            get
            {
                // Non-integer text falls back to 10. No range check applies.
                int defaultVal = 10;
                string value = this.configFile.GetConfigItem("DiscoveryResultsCount", defaultVal.ToString(CultureInfo.InvariantCulture)); // Cannot be null or empty string, by default.
                int count;

                if (!int.TryParse(value, out count))
                {
                    return defaultVal;
                }

                return count;
            }
        }

        public string JamServicesUri
        {
            get
            {
                // Null when missing; DirectServicesUri depends on this value.
                return this.configFile.GetConfigItem("JamServicesUri", null);
            }
        }

        public string DirectServicesUri
        {
            get
            {
                // Derived on each call by three substitutions, in order. The https scheme becomes
                // http, a cloudservices host suffix becomes its internal form, and a
                // dev-cloudservices suffix becomes the dev internal form. The second replace does
                // not match the dev suffix, because a hyphen precedes the word there.
                return this.JamServicesUri
                        .Replace("https:", "http:")
                        .Replace(".cloudservices.example", ".internal-cloudservices.example")
                        .Replace(".dev-cloudservices.example", ".dev-internal-cloudservices.example");
            }
        }

        public bool ThrottleDeviceRequests
        {
            get
            {
                // Defaults to false; compared case-insensitively with "True".
                string value = this.configFile.GetConfigItem("ThrottleDeviceRequests", "false", false);
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        public int ThrottleDeviceRequestThreshold
        {
            get
            {
                // Non-integer text falls back to 40. No range check applies.
                string value = this.configFile.GetConfigItem("ThrottleDeviceRequestThreshold", "40", false);
                int threshold;
                if (!int.TryParse(value, out threshold))
                {
                    threshold = 40;
                }

                return threshold;
            }
        }
        public bool DisableFastCredentialSearch
        {
            get
            {
                // Defaults to false; compared case-insensitively with "True".
                string value = this.configFile.GetConfigItem("DisableFastCredentialSearch", "false", true);
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        public int MaximumConcurrentDeviceRequests
        {
            get
            {
                var value = this.configFile.GetConfigItem("MaximumConcurrentDeviceRequests", "100", true);
                int maxDeviceRequests;
                
                // allow 1 to 100 as the limit
                if (!int.TryParse(value, out maxDeviceRequests) || maxDeviceRequests < 1 || maxDeviceRequests > 100)
                {
                    maxDeviceRequests = 100;
                }

                return maxDeviceRequests;
            }
        }

        public string RestartOperationId
        {
            // The restart and upgrade bookkeeping items are plain strings. Setting null passes
            // null through to the store.
            get
            {
                return this.configFile.GetConfigItem("RestartOperationId", null);
            }

            set
            {
                this.configFile.SetConfigItem("RestartOperationId", (value != null) ? value.ToString() : null);
            }
        }

        public string RestartCorrelationId
        {
            get
            {
                return this.configFile.GetConfigItem("RestartCorrelationId", null);
            }

            set
            {
                this.configFile.SetConfigItem("RestartCorrelationId", (value != null) ? value.ToString() : null);
            }
        }
        
        public string RestartDescriptor
        {
            get
            {
                return this.configFile.GetConfigItem("RestartDescriptor", null);
            }

            set
            {
                this.configFile.SetConfigItem("RestartDescriptor", (value != null) ? value.ToString() : null);
            }
        }

        public string UpgradeConnectorOperationId
        {
            // Same plain-string pattern as the restart items; null is passed through.
            get
            {
                return this.configFile.GetConfigItem("UpgradeConnectorOperationId", null);
            }

            set
            {
                this.configFile.SetConfigItem("UpgradeConnectorOperationId", (value != null) ? value.ToString() : null);
            }
        }

        public string UpgradeCorrelationId
        {
            get
            {
                return this.configFile.GetConfigItem("UpgradeCorrelationId", null);
            }

            set
            {
                this.configFile.SetConfigItem("UpgradeCorrelationId", (value != null) ? value.ToString() : null);
            }
        }
        
        public string UpgradeOriginalVersion
        {
            get
            {
                return this.configFile.GetConfigItem("UpgradeOriginalVersion", null);
            }

            set
            {
                this.configFile.SetConfigItem("UpgradeOriginalVersion", (value != null) ? value.ToString() : null);
            }
        }

        public string UpgradeTargetVersion
        {
            get
            {
                return this.configFile.GetConfigItem("UpgradeTargetVersion", null);
            }

            set
            {
                this.configFile.SetConfigItem("UpgradeTargetVersion", (value != null) ? value.ToString() : null);
            }
        }

        public string UpgradeDescriptor
        {
            get
            {
                return this.configFile.GetConfigItem("UpgradeDescriptor", null);
            }

            set
            {
                this.configFile.SetConfigItem("UpgradeDescriptor", (value != null) ? value.ToString() : null);
            }
        }

        public string FirmwareImageCacheSizeInGB
        {
            get
            {
                // Returned as stored text with no numeric validation.
                return this.configFile.GetConfigItem("FirmwareImageCacheSizeInGB", null);
            }

            set
            {
                this.configFile.SetConfigItem("FirmwareImageCacheSizeInGB", (value != null) ? value.ToString() : null);
            }
        }

        /// <summary>
        /// Gets or sets the log file deletion interval (Max value=255)
        /// </summary>
        public int LogFileDeletionDayInterval255Max
        {
            get
            {
                // Accepts 1 to 255; missing, non-numeric or out-of-range values read as 30.
                var max = this.configFile.GetConfigItem("LogFileDeletionDayInterval255Max", "30", true);

                if (int.TryParse(max, out int num) &&
                    num > 0 &&
                    num <= 255)
                {
                    return num;
                }

                return 30;      // default
            }

            set
            {
                // Out-of-range values are stored as "30", not clamped. Example: 300 stores "30",
                // while 200 stores "200".
                if (value > 0 &&
                    value <= 255)
                {
                    this.configFile.SetConfigItem("LogFileDeletionDayInterval255Max", value.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    this.configFile.SetConfigItem("LogFileDeletionDayInterval255Max", "30");
                }
            }
        }

        public string CloudSignaling
        {
            get
            {
                // Plain text; null when missing.
                return this.configFile.GetConfigItem("CloudSignaling", null);
            }
        }

        public bool EnableDeviceAnnouncement
        {
            get
            {
                // The default "False" reads as false. Only a case-insensitive "True" enables
                // announcements.
                string enabled = this.configFile.GetConfigItem("EnableDeviceAnnouncement", "False");
                return enabled.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        public string DeviceResultsUri
        {
            get
            {
                return this.configFile.GetConfigItem("DeviceResultsUri", null);
            }            
        }

        public bool MOPSTrace
        {
            get
            {
                // Defaults to false; compared case-insensitively with "True".
                string value = this.configFile.GetConfigItem("MOPSTrace", "false", false);
                return value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        public string FirmwareUpgradeMaxConcurrent
        {
            get
            {
                // Both concurrency limits are returned as stored text, null when missing, and
                // parsing is left to callers.
                return this.configFile.GetConfigItem("FirmwareUpgradeMaxConcurrent", null);
            }
        }

        public string RealTimeEventsMaxConcurrent
        {
            get
            {
                return this.configFile.GetConfigItem("RealTimeEventsMaxConcurrent", null);
            }            
        }

        public bool RequireRemoteEWSCSRFProtection
        {
            // Static and in memory only, so the flag is shared by all instances and resets on
            // restart.
            get { return requireRemoteEWSCSRFProtection; }
            set { requireRemoteEWSCSRFProtection = value; }
        }

        private int? GetNullableInt(string key)
        {
            // A null or empty key, a missing item, and non-integer text all give null. Parsing
            // uses the current culture.
            if (!string.IsNullOrEmpty(key))
            {
                string stringVal = this.configFile.GetConfigItem(key, null, false);
                int intVal;
                if (int.TryParse(stringVal, out intVal))
                {
                    return intVal;
                }
            }

            return null;
        }
        
        public Guid ConnectorGuid
        {
            get
            {
                // A missing or unparsable guid is replaced by a new one, which is persisted so
                // later reads return the same value. The CONNECTOR_GUID process variable is set
                // only in that case.
                var guidString = this.configFile.GetConfigItem("ConnectorGuid", null);
                Guid realGuid;
                if (!Guid.TryParse(guidString, out realGuid))
                {
                    realGuid = Guid.NewGuid();
                    Environment.SetEnvironmentVariable("CONNECTOR_GUID", realGuid.ToString(), EnvironmentVariableTarget.Process);
                    this.configFile.SetConfigItem("ConnectorGuid", realGuid.ToString());
                }

                return realGuid;
            }

            set
            {
                // Setting the guid updates both the process variable and the store, keeping the
                // two in step.
                Environment.SetEnvironmentVariable("CONNECTOR_GUID", value.ToString(), EnvironmentVariableTarget.Process);
                this.configFile.SetConfigItem("ConnectorGuid", value.ToString());
            }
        }

        public byte[] AuthorizationKey
        {
            get
            {
                // Stored encrypted as Base64. Missing or empty values give null, which is what
                // IsRegistered tests.
                var authKeyString = this.configFile.GetDecryptedConfigItem("AuthorizationKey", null, false);
                if (!string.IsNullOrEmpty(authKeyString))
                {
                    // Convert.FromBase64String throws FormatException if the stored text is not
                    // valid Base64.
                    return Convert.FromBase64String(authKeyString);
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // Null stores null. Passing null to SetEnvironmentVariable also removes
                // AUTHORIZATION_KEY from the process.
                var authKeyValue = (string)null;
                if (value != null)
                {
                    authKeyValue = Convert.ToBase64String(value);
                }

                Environment.SetEnvironmentVariable("AUTHORIZATION_KEY", authKeyValue, EnvironmentVariableTarget.Process);
                this.configFile.SetEncryptedConfigItem("AuthorizationKey", authKeyValue);
            }
        }
        
        public string AnnouncementKey
        {
            get
            {
                // Stored encrypted; null when missing.
                return this.configFile.GetDecryptedConfigItem("AnnouncementKey", null, false);
            }

            set
            {
                this.configFile.SetEncryptedConfigItem("AnnouncementKey", value);
            }
        }

        /// <summary>
        /// Gets or sets the proxy API key
        /// </summary>
        public string ProxyApiKey
        {
            get
            {
                // Holds the hashed form written by the CloudProxyConfigurationData setter, not the
                // key as received.
                return this.configFile.GetDecryptedConfigItem("ProxyApiKey", null, false);
            }

            set
            {
                this.configFile.SetEncryptedConfigItem("ProxyApiKey", value);
            }
        }

        /// <summary>
        /// Gets or sets the credential callback URI
        /// </summary>
        public Uri CredentialCallbackUri
        {
            get
            {
                // A missing item gives null without an error.
                string storedValue = this.configFile.GetDecryptedConfigItem("CredentialCallbackUri", null, false);
                if (storedValue == null)
                {
                    return null;
                }

                try
                {
                    // The stored text must be an absolute URI. Anything else throws
                    // UriFormatException, which is logged and turned into null.
                    return new Uri(storedValue);
                }
                catch (UriFormatException ex)
                {
                    Tracer.ErrorMsg("UriFormatException occurred when getting decrypted uri", ex);
                    return null;
                }
            }

            set
            {
                // Stored encrypted as the URI's string form; null clears it.
                this.configFile.SetEncryptedConfigItem("CredentialCallbackUri", value != null ? value.ToString() : null);
            }
        }

        public Uri DeviceChangeCallbackUri
        {
            get
            {
                // Same decrypt-and-parse path as CredentialCallbackUri: missing or malformed
                // values give null.
                string storedValue = this.configFile.GetDecryptedConfigItem("DeviceChangeCallbackUri", null, false);
                if (storedValue == null)
                {
                    return null;
                }

                try
                {
                    return new Uri(storedValue);
                }
                catch (UriFormatException ex)
                {
                    Tracer.ErrorMsg("UriFormatException occurred when getting decrypted uri", ex);
                    return null;
                }
            }

            set
            {
                // Stored encrypted as the URI's string form; null clears it.
                this.configFile.SetEncryptedConfigItem("DeviceChangeCallbackUri", value != null ? value.ToString() : null);
            }
        }

        public string RalvidorVersion
        {
            get
            {
                // Plain text; null when missing.
                string value = this.configFile.GetConfigItem("RalvidorVersion", null);
                return value;
            }
        }

        public string Version
        {
            get
            {
                // Read from the InstallerVersion item; it is also reported in NetworkInformation
                // and the identification data.
                string value = this.configFile.GetConfigItem("InstallerVersion", null);
                return value;
            }
        }

        public CloudProxyInformationCloudProxyType? CloudProxyType
        {
            get
            {
                string value = this.configFile.GetConfigItem("CloudProxyType", null, false);
                // Only an exact, case-sensitive enum name is accepted. Other text, including a
                // different casing, gives null.
                if (!string.IsNullOrEmpty(value) && Enum.GetNames(typeof(CloudProxyInformationCloudProxyType)).Contains(value, StringComparer.Ordinal))
                {
                    return (CloudProxyInformationCloudProxyType)Enum.Parse(typeof(CloudProxyInformationCloudProxyType), value);
                }

                return null;
            }

            set
            {
                // Setting null writes the empty string from a null nullable ToString, which the
                // getter reads back as null.
                this.configFile.SetConfigItem("CloudProxyType", value.ToString());
            }
        }

        public IWebProxy WebProxy
        {
            get
            {
                WebProxy proxy = null;
                // Credentials come from the encrypted items and are used only when UseCredentials
                // is set.
                var username = this.configFile.GetDecryptedConfigItem("WebProxyUserName", null, false);
                var password = this.configFile.GetDecryptedConfigItem("WebProxyPassword", null, false);

                // In Docker this may reflect the http_proxy environment variable, as handled by
                // WebProxyInformation.
                WebProxyInformation webProxyInformation = this.WebProxyInformation;
                if (webProxyInformation != null)
                {
                    switch (webProxyInformation.WebProxySelection)
                    {
                        case WebProxySelection.UseUserDefined:
                            // A user-defined proxy needs both a non-empty server and a port above
                            // zero; otherwise no proxy is built here.
                            if (!string.IsNullOrEmpty(webProxyInformation.UserDefinedServer) && webProxyInformation.UserDefinedPort > 0)
                            {
                                proxy = new WebProxy(webProxyInformation.UserDefinedServer, webProxyInformation.UserDefinedPort);
                            }

                            break;
                        case WebProxySelection.UseAutoConfigScript:
                            // The auto-config server address is used directly as the proxy
                            // address.
                            if (webProxyInformation.AutoConfigServer != null)
                            {
                                proxy = new WebProxy(new Uri(webProxyInformation.AutoConfigServer));
                            }

                            break;
                    }

                    if (proxy != null)
                    {
                        Tracer.DebugMsg(string.Format("Setting proxy for client: {0}", proxy.Address));
                        // A bypass list is applied only when it has at least one entry.
                        if (webProxyInformation.BypassList?.Length > 0)
                        {
                            proxy.BypassList = webProxyInformation.BypassList;
                        }

                        if (webProxyInformation.UseCredentials)
                        {
                            proxy.Credentials = new NetworkCredential(username, password);
                        }
                    }
                }

                // UseDefault, an unrecognized selection, or incomplete settings all fall through
                // to the system proxy, so the result is never the null local.
                if (proxy == null)
                {
                    // there was not a user defined proxy, return the system default proxy
                    return this.localNetworkInfo.SystemWebProxy;
                }
                else
                {
                    return proxy;
                }
            }
        }

        /// <summary>
        /// Parses a proxy string and noProxy string into a WebProxyInformation object
        /// </summary>
        /// <param name="wpi">Existing WebProxyInformation object to update</param>
        /// <param name="proxy">proxy string that contains proxy information like username and password</param>
        /// <param name="noProxy">list of ip addresses we don't want to proxy to</param>
        public static void SetProxyFromString(WebProxyInformation wpi, string proxy, string noProxy)
        {
            // User info is masked before logging so the password does not reach the trace.
            Tracer.DebugMsg("Setting WebProxyInformation from proxy=" + HideProxyUserInfo(proxy) + ", noProxy=" + noProxy);

            // proxy = "http[s]://[proxyuser:proxypwd@]proxyhost:proxyport[/]"                  
            if (
                    !string.IsNullOrEmpty(proxy)
                     &&
                    wpi != null
                )
            {
                try
                {
                    if (!proxy.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                         !proxy.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        // we must have the http:// for the parsing to work
                        proxy = "http://" + proxy;
                    }

                    Uri proxyUri = new Uri(proxy);

                    wpi.WebProxySelection = WebProxySelection.UseUserDefined;
                    wpi.UserDefinedServer = proxyUri.Host;
                    wpi.UserDefinedPort = proxyUri.Port;

                    // Credentials are reset first so that any earlier ones on wpi do not survive a
                    // proxy string without user info.
                    wpi.UseCredentials = false;
                    wpi.UserName = null;
                    wpi.Password = null;


                    if (!string.IsNullOrEmpty(proxyUri.UserInfo))
                    {
                        if (proxyUri.UserInfo.Contains(":"))
                        {
                            // Exactly two parts are needed. Example: "a:b:c" splits into three and
                            // falls back to UseDefault, though host and port have already been
                            // set.
                            var temp = proxyUri.UserInfo.Split(':');

                            if (temp.Length == 2)
                            {
                                wpi.UseCredentials = true;
                                wpi.UserName = temp[0];
                                wpi.Password = temp[1];
                            }
                            else
                            {
                                Tracer.WarningMsg("Cannot parse proxy user info.  Too many colon's");
                                wpi.WebProxySelection = WebProxySelection.UseDefault;
                            }
                        }
                        else
                        {
                            Tracer.WarningMsg("Cannot parse proxy user info.  Missing colon");
                            wpi.WebProxySelection = WebProxySelection.UseDefault;
                        }
                    }

                    if (!string.IsNullOrEmpty(noProxy))
                    {
                        // Split on commas with no trimming.
                        wpi.BypassList = noProxy.Split(',');
                    }
                }
                catch (UriFormatException ex)
                {
                    Tracer.WarningMsg("Cannot parse proxy string: " + HideProxyUserInfo(proxy), ex);
                    // new Uri throws before any field is assigned, so on a malformed string only
                    // the selection changes.
                    wpi.WebProxySelection = WebProxySelection.UseDefault;
                }
            }
        }

        private static string HideProxyUserInfo(string proxy)
        {
            int at = proxy == null ? -1 : proxy.LastIndexOf('@');
            return at < 0 ? proxy : "***@" + proxy.Substring(at + 1);
        }

        public bool UseMockDiscovery
        {
            get
            {
                // This is an ordinal equality with "True", not case-insensitive: a stored "true"
                // reads as false.
                return (this.configFile.GetConfigItem("UseMockDiscovery", false.ToString()) == true.ToString());
            }
        }

        public string SignalingId
        {
            get
            {
                return this.configFile.GetConfigItem("SignalingId", null);
            }

            set
            {
                this.configFile.SetConfigItem("SignalingId", value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this proxy is registered.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                // Decrypts and decodes the stored key on every call.
                return this.AuthorizationKey != null;
            }
        }

        /// <summary>
        /// Attempts to create a cloud proxy identification object with the given data
        /// </summary>
        public Common.Api.Proxy.CloudProxyIdentification CloudProxyIdentificationData
        {
            get
            {
                // Creates its own tracer on each call rather than using the static Tracer.
                ITracer tracer = InstrumentationFactory.CreateTracer("CloudProxyData", typeof(CloudProxyData));
                tracer.DebugMsg("Entering CloudProxyIdentificationData get accessor.");
                var proxyId = new Common.Api.Proxy.CloudProxyIdentification()
                {
                    CloudProxyID = this.configFile.GetConfigItem("ConnectorGuid", null, false),
                    RegistrationKey = this.RegistrationKey,
                    AssociatedCloudProxyID = CloudProxyIdentificationAssociatedCloudProxyID.None,
                    Version = this.Version
                };

                var info = new CloudProxyInformation()
                {
                    NetworkInformation = this.NetworkInformation,
                    InstallInfo = this.InstallInfo,
                    CloudProxyVersion = this.Version,
                    LanguageTag = CultureInfo.CurrentCulture.Name,
                    UtcOffsetMinutes = Convert.ToInt32(TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes),
                    DeviceListMode = !string.IsNullOrEmpty(this.configFile.GetConfigItem("DeviceListUri", null)),
                    DeviceListModeSpecified = true
                };

                tracer.DebugMsg("Created the identification and information.");

                // The type is reported only when the stored value is a valid enum name.
                if (CloudProxyType != null)
                {
                    info.CloudProxyType = (CloudProxyInformationCloudProxyType)CloudProxyType;
                    info.CloudProxyTypeSpecified = true;
                }

                tracer.DebugMsg("Before setting the privacy statement.");

                info.PrivacyStatement = this.configFile.GetConfigItem("PrivacyStatement", null, false);
                info.PersonalDataRightsNotice = this.configFile.GetConfigItem("PersonalDataRightsNotice", null, false);
                info.CapabilityInfo = new CapabilityInfo()
                {
                    Capability = this.capabilities.ToArray()
                };            

                proxyId.CloudProxyInformation = info;
                tracer.DebugMsg("Returning the created CloudProxyIdentification.");

                return proxyId;
            }
        }

        public string RegistrationKey
        {
            get
            {
                return this.configFile.GetConfigItem("RegistrationKey", null, false);
            }

            set
            {
                // If not registered, save.
                // If registered, but don't have registration key, save.
                // Do not overwrite the registration key.
                if (!this.IsRegistered || (this.IsRegistered & string.IsNullOrEmpty(this.RegistrationKey)))
                {
                    this.configFile.SetConfigItem("RegistrationKey", value);
                }
            }
        }

        public string WppLocation
        {
            get
            {
                string value = this.configFile.GetConfigItem("WppLocation", null);
                return value;
            }
        }

        public string WppToken
        {
            get
            {
                string value = this.configFile.GetConfigItem("WppToken", null);
                return value;
            }

            set
            {
                this.configFile.SetConfigItem("WppToken", value);
            }
        }

        public string WppRetryPolicy
        {
            get
            {
                // Each read also copies the stored text into the WPP_RETRY_POLICY process
                // variable.
                string value = this.configFile.GetConfigItem("WppRetryPolicy", "", false);
                Environment.SetEnvironmentVariable("WPP_RETRY_POLICY", value, EnvironmentVariableTarget.Process);
                return value;
            }
        }

        public TimeSpan WppRetryDelay
        {
            get
            {
                string strRetryDelay = this.configFile.GetConfigItem("WppRetryDelay", "3.0", false);
                double delay;
                // Parsed as seconds in the invariant culture. Example: "1.5" gives 1.5 seconds,
                // and non-numeric text gives 3.
                if (!double.TryParse(strRetryDelay, NumberStyles.Float, CultureInfo.InvariantCulture, out delay))
                {
                    delay = 3;
                }

                // The raw stored text is published even when it failed to parse.
                Environment.SetEnvironmentVariable("WPP_RETRY_DELAY", strRetryDelay, EnvironmentVariableTarget.Process);
                return TimeSpan.FromSeconds(delay); 
            }
        }

        public int WppRetries
        {
            get
            {
                string strRetryDelay = this.configFile.GetConfigItem("WppRetries", "12", false);
                int retries;
                if (!int.TryParse(strRetryDelay, out retries))
                {
                    retries = 3;
                }

                // Like the retry delay, the raw stored text goes into the process variable whether
                // or not it parsed.
                Environment.SetEnvironmentVariable("WPP_RETRIES", strRetryDelay, EnvironmentVariableTarget.Process);

                return retries;
            }
        }

        public TimeSpan WppInvalidCloudIdCacheTimeout
        {
            get
            {
                string strTimeout = this.configFile.GetConfigItem("WppInvalidCloudIdCacheTimeout", "10", false);
                int timeout;
                if (!int.TryParse(strTimeout, out timeout))
                {
                    timeout = 9;
                }

                // The integer is taken as minutes; the default "10" gives ten minutes.
                return TimeSpan.FromMinutes(timeout);
            }
        }

        public string WppTokenExpiration
        {
            get
            {
                return this.configFile.GetConfigItem("WppTokenExpiration", null);
            }

            set
            {
                this.configFile.SetConfigItem("WppTokenExpiration", value);
            }
        }

        /// <summary>
        /// Get the configured maximum number of work streams
        /// </summary>
        public string MaxWorkStreams
        {
            get
            {
                // Returned as text; parsing is left to the caller.
                return this.configFile.GetConfigItem("MaxWorkStreams", "100", false);
            }
        }

        public int WorkResultResponderMaxQueueDepth
        {
            get
            {
                string value = this.configFile.GetConfigItem("WorkResultResponderMaxQueueDepth", "5000", false);
                int depth;
                // Non-integer text falls back to 5000. No range check applies.
                if (!int.TryParse(value, out depth))
                {
                    depth = 5000;
                }

                return depth;
            }
        }

        /// <summary>
        /// Clear the customers configuration preferences.
        /// </summary>
        public void ClearCustomerPreferences()
        {
            // Writes null for each customer-set tuning item.
            this.configFile.SetConfigItem("CustomerSetAskForWorkInterval", null);
            this.configFile.SetConfigItem("CustomerSetPostWorkResultInterval", null);
            this.configFile.SetConfigItem("CustomerSetSnmpRetries", null);
            this.configFile.SetConfigItem("CustomerSetSnmpTimeout", null);
            this.configFile.SetConfigItem("CustomerSetInitialPollingSpreadInterval", null);
        }

        public void ClearConnectorGuid()
        {
            // The next ConnectorGuid read generates and persists a new guid. The CONNECTOR_GUID
            // process variable is not cleared here.
            this.configFile.SetConfigItem("ConnectorGuid", null);
        }
    }
}
