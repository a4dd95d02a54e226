/*
 * Holds configuration values spread over several files, keyed by the file each setting belongs to,
 * and tracks which files have unsaved changes. The constructor picks the known files out of the
 * given paths by their name endings, then builds a fixed table from setting name to file and a
 * parallel table from setting name to validator. Callers check a value with CanAssign, store it
 * with AddOrUpdateSetting or drop it with Remove, and those writes mark the owning file dirty.
 * NeedsFlush tells whether a file must be written and MarkFlushed clears the flag. FilterToFile
 * copies one file's values into a new helper built over just that file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Every value lookup goes through settingToFileMap: a name not listed there is unknown, so
    /// ContainsSetting returns false, GetValue returns null and AddOrUpdateSetting stores nothing.
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// Stored values, keyed by (file path, setting name). The file comes from settingToFileMap,
        /// so within one instance the same name always lands under the same file.
        /// </summary>
        readonly Dictionary<Tuple<string, string>, string> settings;

        /// <summary>
        /// Fixed table from setting name to the path of the file holding it. A path is null when
        /// that file was not among the constructor's paths.
        /// </summary>
        Dictionary<string, string> settingToFileMap;

        /// <summary>
        /// Validator per setting name, used only by CanAssign. MapsAreValid reports whether its
        /// keys match those of settingToFileMap.
        /// </summary>
        Dictionary<string,Func<string,bool>> settingValidatorMap;

        /// <summary>
        /// Dirty flag per file path, set by each stored change and by Remove, and cleared by
        /// MarkFlushed. The primary config file is not seeded here; its entry appears on the first
        /// write to one of its settings.
        /// </summary>
        readonly Dictionary<string, bool> needsFlush;

        /// <summary>
        /// The file paths are static, so every construction, including the one inside FilterToFile,
        /// overwrites them. They are read only while a constructor runs, so each instance's tables
        /// keep the paths seen at its own construction.
        /// </summary>
        static string primaryConfigFile;
        static string melteRoFile;
        static string eapNetworkLibFile;
        static string eapLogConfigFile;
        static string connectorServiceFile;
        static string monitorServiceFile;
        static string communicationLibraryFile;

        /// <summary>
        /// Starts with no stored values; callers fill it with AddOrUpdateSetting.
        /// </summary>
        public ConfigHelper(Collection<string> configFiles):this (configFiles, new Dictionary<Tuple<string, string>, string>()){}

        /// <summary>
        /// FilterToFile also calls this to wrap an already filtered dictionary, which the new
        /// instance then owns and changes in place.
        /// </summary>
        private ConfigHelper(Collection<string> configFiles, Dictionary<Tuple<string, string>, string> settings)
        {
            Guard.ArgumentListNotNullOrEmpty(configFiles, "configFiles");
            Guard.ArgumentNotNull(settings, "settings");

            this.settings = settings;

            // Each file is recognised by the exact, case-sensitive ending of its path, so either a
            // full path or a bare file name matches. SingleOrDefault gives null when no path
            // matches and throws InvalidOperationException when two paths share the same ending.
            primaryConfigFile = configFiles.SingleOrDefault(file => file.EndsWith("IXVEVO.JAMC.Config.xml", StringComparison.Ordinal));
            melteRoFile = configFiles.SingleOrDefault(file => file.EndsWith("MelteRo.dll.config", StringComparison.Ordinal));
            eapNetworkLibFile = configFiles.SingleOrDefault(file => file.EndsWith("EapNetworkLib.dll.config", StringComparison.Ordinal));
            eapLogConfigFile = configFiles.SingleOrDefault(file => file.EndsWith("EapLogConfig.xml", StringComparison.Ordinal));
          
            connectorServiceFile = configFiles.SingleOrDefault(file => file.EndsWith("IXVEVO.Ralvidor.Connector.Service.exe.config", StringComparison.Ordinal));
            monitorServiceFile = configFiles.SingleOrDefault(file => file.EndsWith("IXVEVO.Ralvidor.Connector.Monitor.Service.exe.config", StringComparison.Ordinal));
            communicationLibraryFile = configFiles.SingleOrDefault(file => file.EndsWith("IXVEVO.Ralvidor.CommunicationLibrary.dll.config", StringComparison.Ordinal));
            
            // Missing files fall back to distinct placeholder keys because the collection
            // initializer calls Add, which throws on a null key and on a duplicate. If two missing
            // files shared one placeholder, construction would fail. No found path can equal a
            // placeholder, since each found path ends with one of the suffixes above.
            needsFlush = new Dictionary<string, bool> {{melteRoFile ?? "unused.1",false},
                                                       {eapNetworkLibFile ?? "unused.2",false},
                                                       {eapLogConfigFile ?? "unused.3",false},
                                                       {connectorServiceFile ?? "unused.4",false},
                                                       {monitorServiceFile ?? "unused.6",false},
                                                       {communicationLibraryFile ?? "unused.7",false}
            };

            // The map must be built after the statics above are set, because it copies their
            // current values; InitializeValidators depends on none of them.
            InitializeSettingToFileMap();
            InitializeValidators();
        }

        /// <summary>
        /// True only when the name is known and a value has been stored for it.
        /// ConfigSettingExists, by contrast, checks the name table alone.
        /// </summary>
        public bool ContainsSetting(string setting)
        {
            var key = GetKeyForSetting(setting);

            return key != null && settings.ContainsKey(key);
        }

        /// <summary>
        /// Stores the value without running its validator, because CanAssign is a separate check.
        /// Returns true only when something changed: an unknown name returns false and stores
        /// nothing, and writing the value already stored returns false and leaves the file's dirty
        /// flag as it was.
        /// </summary>
        public bool AddOrUpdateSetting(string setting, string value)
        {
            var key = GetKeyForSetting(setting);

            if (key == null)
            {
                return false;
            }

            // A first write for a name adds it and flags its file, even when the value is null.
            if (!settings.ContainsKey(key))
            {
                settings.Add(key, value);
                // The indexer setter adds the entry when it is missing, which is how the primary
                // config file gets its flag.
                needsFlush[key.Item1] = true;
                return true;
            }

            // Strings compare by value, so sending "30" over a stored "30" is not a change; null
            // against a stored value counts as a change.
            if (settings[key] != value)
            {
                settings[key] = value;
                needsFlush[key.Item1] = true;
                return true;
            }

            return false;
        }

        public void Remove(string setting)
        {
            // The name must be listed in settingToFileMap. For an unknown name the key is null,
            // and Dictionary.Remove throws ArgumentNullException.
            var keyToRemove = GetKeyForSetting(setting);
            settings.Remove(keyToRemove);
            // The owning file is marked dirty even when no value was stored for the name.
            needsFlush[keyToRemove.Item1] = true;
        }

        /// <summary>
        /// Builds the dashed form used by names in the mapping tables: ("EapBindingAppender",
        /// "maximumFileSize") gives "EapBindingAppender-maximumFileSize". GetXmlFriendlyValue takes
        /// back the part after the last dash.
        /// </summary>
        public static string BuildUniqueSetting(string name, string property)
        {
            return name + "-" + property;
        }
        
        /// <summary>
        /// Returns false for a file path that was never written to, including the primary config
        /// file before its first write and any path this instance does not know.
        /// </summary>
        public bool NeedsFlush(string fileName)
        {
            return needsFlush.ContainsKey(fileName) && needsFlush[fileName];
        }

        /// <summary>
        /// The argument is matched against file paths in needsFlush, the same keys NeedsFlush
        /// takes. An unknown path is ignored rather than added.
        /// </summary>
        public void MarkFlushed(string setting)
        {

            if (needsFlush.ContainsKey(setting))
            {
                needsFlush[setting] = false;
            }
        }

        /// <summary>
        /// Checks the fixed name table only, so it is true for a known name even when no value is
        /// stored.
        /// </summary>
        public bool ConfigSettingExists(string setting)
        {
            return settingToFileMap.ContainsKey(setting);
        }

        /// <summary>
        /// True when no value is stored for any file.
        /// </summary>
        public bool IsEmpty
        {
            get { return !settings.Any(); }
        }

        /// <summary>
        /// Exposes the live key collection of the stored values, so it reflects later adds and
        /// removes, and adding a setting while enumerating it throws. In each key, Item1 is the
        /// file path and Item2 the setting name.
        /// </summary>
        public Dictionary<Tuple<string, string>, string>.KeyCollection Keys
        {
            get { return settings.Keys; }
        }

        /// <summary>
        /// Compares the two name tables with SequenceEqual, which follows each dictionary's
        /// enumeration order, so the same names in a different order can also report false.
        /// </summary>
        public bool MapsAreValid
        {
            get { return settingToFileMap.Keys.SequenceEqual(settingValidatorMap.Keys); }
        }


        /// <summary>
        /// Returns a new list copied from the name table, so changing the list does not affect the
        /// helper.
        /// </summary>
        public List<string> AllSettings
        {
            get { return settingToFileMap?.Keys.ToList() ?? new List<string>(); }
        }
        public string GetValue(string setting)
        {
            var key = GetKeyForSetting(setting);
            if (key == null) return null;
            // A known name with no stored value makes the indexer throw KeyNotFoundException, so
            // check ContainsSetting first. An unknown name returns null, as does a stored null.
            return settings[key];
        }

        /// <summary>
        /// Copies the values whose file path equals fileName exactly, by ordinal string equality.
        /// </summary>
        public ConfigHelper FilterToFile(string fileName)
        {
            var filtered = new Dictionary<Tuple<string, string>, string>();

            foreach (var key in settings.Keys)
            {
                if(key.Item1 == fileName)
                {
                    filtered.Add(key, settings[key]);
                }
            }

            // The new helper is built over fileName alone, so in its name table every other file's
            // settings map to a null path, and all its dirty flags start false. Building it also
            // overwrites the static file paths shared by all instances.
            return new ConfigHelper(new Collection<string>{fileName}, filtered);
        }

        /// <summary>
        /// Return the token after last "-" token. We use dash to encode some of config item names, example EAP endpoint
        /// config like "endpoint-device-address".
        /// </summary>
        public static string GetXmlFriendlyValue(string setting)
        {
            // Names without a dash, such as "SnmpRetries", and null come back unchanged;
            // "Appender-" with a trailing dash gives an empty string.
            if(setting == null || !setting.Contains("-"))
            {
                return setting;
            }
            // Only the last token is kept: "MelteRoAppender-maximumFileSize" gives
            // "maximumFileSize".
            return setting.Split('-').Last();
        }

        /// <summary>
        /// Returns false for a name with no validator and for every name mapped to unmodifiable;
        /// otherwise the validator decides. For example, a positiveInt setting accepts "5" and
        /// rejects "0". Nothing is stored.
        /// </summary>
        public bool CanAssign(string setting, string value)
        {
            Func<string,bool> func;

            return settingValidatorMap.TryGetValue(setting, out func) && func(value);
        }

        /// <summary>
        /// Resolves a name to its storage key, with the file path as Item1, which is what
        /// needsFlush and FilterToFile group by. When the owning file was not among the
        /// constructor's paths, Item1 is null. A null name makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        private Tuple<string,string> GetKeyForSetting(string setting)
        {
            string file;

            if (settingToFileMap.TryGetValue(setting, out file))
            {
                return Tuple.Create(file, setting);
            }

            return null;
        }

        private void InitializeSettingToFileMap()
        {
            // Each name may appear once, because the initializer's Add throws ArgumentException on
            // a duplicate during construction. Values are the static paths as they stand now, and
            // a null means that file was not supplied. A name added here without a matching entry
            // in InitializeValidators makes MapsAreValid report false and can never pass
            // CanAssign.
            settingToFileMap = new Dictionary<string, string>
                           {
                               {"AskForWorkInterval", primaryConfigFile},
                               {"VjamcAskForWorkIntervalInSec", primaryConfigFile},
                               {"AuthorizationKey", primaryConfigFile},
                               {"CheckCertificateRevocations", primaryConfigFile},
                               {"CleanupTimerIntervalInDays", primaryConfigFile},
                               {"CloudProxyType", primaryConfigFile},
                               {"CloudSignaling", primaryConfigFile},
                               {"ConfigSettingDescriptor", primaryConfigFile},
                               {"ConnectorGuid", primaryConfigFile},
                               {"ConnectorId", primaryConfigFile},
                               {"ContactInfo", primaryConfigFile},
                               {"CredentialCallbackUri", primaryConfigFile},
                               {"CrlDownloadThresholdInHours", primaryConfigFile},
                               {"CustomerSetAskForWorkInterval", primaryConfigFile},
                               {"CustomerSetInitialPollingSpreadInterval", primaryConfigFile},
                               {"CustomerSetPostWorkResultInterval", primaryConfigFile},
                               {"CustomerSetSnmpRetries", primaryConfigFile},
                               {"CustomerSetSnmpTimeout", primaryConfigFile},
                               {"DeviceChangeCallbackUri", primaryConfigFile},
                               {"DeviceListUri", primaryConfigFile},
                               {"DeviceResultsUri", primaryConfigFile},
                               {"DeviceResultsUriInterval", primaryConfigFile},
                               {"DiscoveryResultsCount", primaryConfigFile},
                               {"DiscoveryRouterHops", primaryConfigFile},
                               {"DiscoveryUseAD", primaryConfigFile},
                               {"EnableDefaultAutoDiscovery", primaryConfigFile},
                               {"EnableDeviceAnnouncement", primaryConfigFile},
                               {"EnableSDA", primaryConfigFile},
                               {"EnableTestCert",primaryConfigFile},
                               {"FirmwareImageCacheSizeInGB", primaryConfigFile},
                               {"FirmwareUpgradeMaxConcurrent", primaryConfigFile},
                               {"FirmwareUpgradeTimeout", primaryConfigFile},
                               {"RalvidorLocation", primaryConfigFile},
                               {"RalvidorVersion", primaryConfigFile},
                               {"InitialPollingSpreadInterval", primaryConfigFile},
                               {"InstallerVersion", primaryConfigFile},
                               {"InstallInfo", primaryConfigFile},
                               {"InternalGeneratedEntropy", primaryConfigFile},
                               { "IPAddressIsNotExposed", primaryConfigFile },
                               {"IsvApiKey", primaryConfigFile},
                               {"JamServicesUri", primaryConfigFile},
                               {"LogFileDeletionDayInterval255Max", primaryConfigFile},
                               {"MaximumConcurrentDeviceRequests", primaryConfigFile},
                               { "MaxWorkStreams", primaryConfigFile },
                               {"MonitorLongDelay", primaryConfigFile},
                               {"MonitorPort", primaryConfigFile},
                               {"MonitorShortDelay", primaryConfigFile},
                               {"MOPSTrace", primaryConfigFile},
                               {"MVDeviceOids", primaryConfigFile},
                               {"PollingRetryReasons", primaryConfigFile},
                               {"PostWorkResultInterval", primaryConfigFile},
                               {"SignalAskForWorkGracePeriod", primaryConfigFile},
                               {"PostWorkResultRetries", primaryConfigFile},
                               {"PreferredDns", primaryConfigFile},
                               {"PrivacyStatement", primaryConfigFile},
                               {"ProxyApiKey", primaryConfigFile},
                               {"RealTimeEventsMaxConcurrent", primaryConfigFile},
                               {"RegistrationKey", primaryConfigFile},
                               {"RegistrationRetryDelay", primaryConfigFile},
                               {"RestartCorrelationId", primaryConfigFile},
                               {"RestartOperationId", primaryConfigFile},
                               {"RestartDescriptor", primaryConfigFile},
                               {"SignalingId", primaryConfigFile},
                               {"SnmpRetries", primaryConfigFile},
                               {"SnmpTimeout", primaryConfigFile},
                               {"ThrottleDeviceRequests", primaryConfigFile},
                               {"ThrottleDeviceRequestThreshold", primaryConfigFile},
                               {"TraceOutgoingCommunications", primaryConfigFile},
                               {"TraceXmpp", primaryConfigFile},
                               {"UdpPort", primaryConfigFile},
                               {"UpgradeConnectorOperationId", primaryConfigFile},
                               {"UpgradeCorrelationId", primaryConfigFile},
                               {"UpgradeDescriptor", primaryConfigFile},
                               {"UpgradeOriginalVersion", primaryConfigFile},
                               {"UpgradeTargetVersion", primaryConfigFile},
                               {"UseMockDiscovery", primaryConfigFile},
                               {"UsePingToCheckRouteToDevice", primaryConfigFile},
                               {"ValidateCertificates", primaryConfigFile},
                               {"LegacyCommStrategy", primaryConfigFile},
                               {"CrossPoolCommStrategy", primaryConfigFile},
                               {"WebApiPort", primaryConfigFile},
                               {"WebProxyInformation", primaryConfigFile},
                               {"WebProxyPassword", primaryConfigFile},
                               {"WebProxyUserName", primaryConfigFile},
                               {"WebUIUrls", primaryConfigFile},
                               {"WppLocation", primaryConfigFile},
                               {"WppToken", primaryConfigFile},
                               {"WppRetryPolicy", primaryConfigFile},
                               {"WppRetryDelay", primaryConfigFile},
                               {"WppRetries", primaryConfigFile},
                               {"WppInvalidCloudIdCacheTimeout", primaryConfigFile},
                               {"XmppIbbBlockSizeBytes",primaryConfigFile},
                               {"DisableFastCredentialSearch",primaryConfigFile},
                               {"WorkResultResponderMaxQueueDepth",primaryConfigFile},
                               {"AnnouncementKey", primaryConfigFile},
                               
                               {"deviceIdCacheEnabled", melteRoFile},
                               {"deviceIdCacheExpirationMinutes", melteRoFile},
                               {"useOptimizedRequestStrategy", melteRoFile},

                               {"eapCRLURLTimeout", eapNetworkLibFile},

                               {"MelteRoAppender-maximumFileSize",eapLogConfigFile},
                               {"MelteRoAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"EapBindingAppender-maximumFileSize",eapLogConfigFile},
                               {"EapBindingAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"EapResultsAppender-maximumFileSize",eapLogConfigFile},
                               {"EapResultsAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"EapNetworkLibAppender-maximumFileSize",eapLogConfigFile},
                               {"EapNetworkLibAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"EapMpsBillingAppender-maximumFileSize",eapLogConfigFile},
                               {"EapMpsBillingAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"EapWsEventingAppender-maximumFileSize",eapLogConfigFile},
                               {"EapWsEventingAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"McoTranslationAppender-maximumFileSize",eapLogConfigFile},
                               {"McoTranslationAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"EapDatPerformanceAppender-maximumFileSize",eapLogConfigFile},
                               {"EapDatPerformanceAppender-maxSizeRollBackups",eapLogConfigFile},
                               {"MelteRorary-level",eapLogConfigFile},
                               {"Binding-level",eapLogConfigFile},
                               {"Pipeline-level",eapLogConfigFile},
                               {"EapNetworkLib-level",eapLogConfigFile},
                               {"EapMPSBilling-level",eapLogConfigFile},
                               {"McoTranslation-level",eapLogConfigFile},
                               {"EapDatPerformance-level",eapLogConfigFile},

                               {"ServicePerformanceAppender-maximumFileSize", connectorServiceFile},
                               {"ServicePerformanceAppender-maxSizeRollBackups", connectorServiceFile},
                               {"ServiceRollingFile-maximumFileSize", connectorServiceFile},
                               {"ServiceRollingFile-maxSizeRollBackups",connectorServiceFile},
                               {"ServiceRollingFile-level",connectorServiceFile},

                               {"MonitorRollingFile-maximumFileSize",monitorServiceFile},
                               {"MonitorRollingFile-maxSizeRollBackups",monitorServiceFile},
                               {"MonitorRollingFile-level",monitorServiceFile},

                               {"DefaultTimeoutMilliseconds",communicationLibraryFile},
                               {"DefaultNumberRetries",communicationLibraryFile},
                               {"DefaultPingTimeoutMilliseconds",communicationLibraryFile},
                               {"CommunicationRollingFile-maximumFileSize",communicationLibraryFile},
                               {"CommunicationRollingFile-maxSizeRollBackups",communicationLibraryFile},
                               {"CommunicationRollingFile-level",communicationLibraryFile},
             };
        }

        /// <summary>
        /// Always rejects, so CanAssign refuses every setting mapped to it; AddOrUpdateSetting
        /// itself does not consult validators.
        /// </summary>
        private bool unmodifiable(string _)
        {
            return false;
        }

        /// <summary>
        /// Accepts integers from 1 to Int32.MaxValue. "0", "-4", "abc", null and "3000000000" (too
        /// big to parse) all fail.
        /// </summary>
        private bool positiveInt(string cv)
        {
            int i;

            var ok = Int32.TryParse(cv, out i);

            return ok && i > 0;
        }

        /// <summary>
        /// Same as positiveInt, except that null or an empty string passes, so such a setting can
        /// be left blank.
        /// </summary>
        private bool positiveNullableInt(string cv)
        {
            if(String.IsNullOrEmpty(cv))
            {
                return true;
            }

            int i;
            var ok = Int32.TryParse(cv, out i);

            return ok && i > 0;
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any letter case, with surrounding spaces;
        /// "1", "yes" and null fail. The parsed value is discarded.
        /// </summary>
        private bool booleanVal(string cv)
        {
            bool ok, value;
            ok = Boolean.TryParse(cv, out value);
            return ok;
        }

        /// <summary>
        /// Accepts any value, null included.
        /// </summary>
        private bool stringVal(string _)
        {
            return true;
        }

        /// <summary>
        /// Uses TimeSpan.TryParse with the current culture. "00:05:00" passes, and a bare "5" also
        /// passes, read as five days.
        /// </summary>
        private bool timespanVal(string cv)
        {
            bool ok;
            TimeSpan value;
            ok = TimeSpan.TryParse(cv, out value);
            return ok;
        }

        /// <summary>
        /// Case-sensitive exact match against the listed level names, so "DEBUG" passes while
        /// "debug", " DEBUG" and null fail.
        /// </summary>
        private bool logLevel(string cv)
        {
            string[] valid = { "VERBOSE", "DEBUG", "INFO", "WARN", "ERROR", "FATAL", "OFF" };
            return valid.Contains(cv);
        }

        private void InitializeValidators()
        {
            // For MapsAreValid to report true, the names here must be the same as in
            // settingToFileMap and in the same order. A name missing here can never pass
            // CanAssign, and a duplicate name throws ArgumentException during construction.
            settingValidatorMap = new Dictionary<string, Func<string, bool>>
            {
                {"AskForWorkInterval", positiveInt},
                {"VjamcAskForWorkIntervalInSec", positiveInt},
                {"AuthorizationKey", unmodifiable},
                {"CheckCertificateRevocations", booleanVal},
                {"CleanupTimerIntervalInDays", positiveNullableInt},
                {"CloudProxyType", unmodifiable},
                {"CloudSignaling", booleanVal},
                {"ConfigSettingDescriptor", stringVal},
                {"ConnectorGuid", unmodifiable},
                {"ConnectorId", unmodifiable},
                {"ContactInfo", stringVal},
                {"CredentialCallbackUri", stringVal},
                {"CrlDownloadThresholdInHours", positiveInt},
                {"CustomerSetAskForWorkInterval", positiveInt},
                {"CustomerSetInitialPollingSpreadInterval", timespanVal},
                {"CustomerSetPostWorkResultInterval", positiveInt},
                {"CustomerSetSnmpRetries", positiveInt},
                {"CustomerSetSnmpTimeout", positiveInt},
                {"DeviceChangeCallbackUri", stringVal},
                {"DeviceListUri", stringVal},
                {"DeviceResultsUri", stringVal},
                {"DeviceResultsUriInterval", positiveInt},
                {"DiscoveryResultsCount", unmodifiable},
                {"DiscoveryRouterHops", unmodifiable},
                {"DiscoveryUseAD", booleanVal},
                {"EnableDefaultAutoDiscovery", booleanVal},
                {"EnableDeviceAnnouncement", booleanVal},
                {"EnableSDA", booleanVal},
                {"EnableTestCert", booleanVal},
                {"FirmwareImageCacheSizeInGB", positiveInt},
                {"FirmwareUpgradeMaxConcurrent", positiveInt},
                {"FirmwareUpgradeTimeout", positiveInt},
                {"RalvidorLocation", unmodifiable},
                {"RalvidorVersion", unmodifiable},
                {"InitialPollingSpreadInterval", timespanVal},
                {"InstallerVersion", unmodifiable},
                {"InstallInfo", stringVal},
                {"InternalGeneratedEntropy", unmodifiable},
                {"IPAddressIsNotExposed" ,booleanVal},
                {"IsvApiKey", unmodifiable},
                {"JamServicesUri", stringVal},
                {"LogFileDeletionDayInterval255Max", positiveInt},
                {"MaximumConcurrentDeviceRequests", positiveInt},
                {"MaxWorkStreams", positiveInt},
                {"MonitorLongDelay", timespanVal},
                {"MonitorPort", positiveInt},
                {"MonitorShortDelay", timespanVal},
                {"MOPSTrace", booleanVal},
                {"MVDeviceOids", stringVal},
                {"PollingRetryReasons", stringVal},
                {"PostWorkResultInterval", positiveInt},
                {"SignalAskForWorkGracePeriod", positiveInt},
                {"PostWorkResultRetries", positiveInt},
                {"PreferredDns", stringVal},
                {"PrivacyStatement", unmodifiable},
                {"ProxyApiKey", unmodifiable},
                {"RealTimeEventsMaxConcurrent", positiveInt},
                {"RegistrationKey", unmodifiable},
                {"RegistrationRetryDelay", positiveInt},
                {"RestartCorrelationId", unmodifiable},
                {"RestartOperationId", unmodifiable},
                {"RestartDescriptor", unmodifiable},
                {"SignalingId", stringVal},
                {"SnmpRetries", positiveInt},
                {"SnmpTimeout", positiveInt},
                {"ThrottleDeviceRequests", booleanVal},
                {"ThrottleDeviceRequestThreshold", positiveInt},
                {"TraceOutgoingCommunications", booleanVal},
                {"TraceXmpp", booleanVal},
                {"UdpPort", stringVal},
                {"UpgradeConnectorOperationId", unmodifiable},
                {"UpgradeCorrelationId", unmodifiable},
                {"UpgradeDescriptor", unmodifiable},
                {"UpgradeOriginalVersion", unmodifiable},
                {"UpgradeTargetVersion", unmodifiable},
                {"UseMockDiscovery", booleanVal},
                {"UsePingToCheckRouteToDevice", booleanVal},
                {"ValidateCertificates", booleanVal},
                {"LegacyCommStrategy", booleanVal},
                {"CrossPoolCommStrategy", booleanVal},
                {"WebApiPort", positiveInt},
                {"WebProxyInformation", stringVal},
                {"WebProxyPassword", stringVal},
                {"WebProxyUserName", stringVal},
                {"WebUIUrls", stringVal},
                {"WppLocation", stringVal},
                {"WppToken", stringVal},
                {"WppRetryPolicy", stringVal},
                {"WppRetryDelay", stringVal},
                {"WppRetries", stringVal},
                {"WppInvalidCloudIdCacheTimeout", stringVal},
                {"XmppIbbBlockSizeBytes",positiveInt},
                {"DisableFastCredentialSearch",booleanVal},
                {"WorkResultResponderMaxQueueDepth",positiveInt},
                {"AnnouncementKey", unmodifiable},

               {"deviceIdCacheEnabled", booleanVal},
               {"deviceIdCacheExpirationMinutes", positiveInt},
               {"useOptimizedRequestStrategy", booleanVal},

               {"eapCRLURLTimeout", positiveInt},

               {"MelteRoAppender-maximumFileSize",stringVal},
               {"MelteRoAppender-maxSizeRollBackups",positiveInt},
               {"EapBindingAppender-maximumFileSize",stringVal},
               {"EapBindingAppender-maxSizeRollBackups",positiveInt},
               {"EapResultsAppender-maximumFileSize",stringVal},
               {"EapResultsAppender-maxSizeRollBackups",positiveInt},
               {"EapNetworkLibAppender-maximumFileSize",stringVal},
               {"EapNetworkLibAppender-maxSizeRollBackups",positiveInt},
               {"EapMpsBillingAppender-maximumFileSize",stringVal},
               {"EapMpsBillingAppender-maxSizeRollBackups",positiveInt},
               {"EapWsEventingAppender-maximumFileSize",stringVal},
               {"EapWsEventingAppender-maxSizeRollBackups",positiveInt},
               {"McoTranslationAppender-maximumFileSize",stringVal},
               {"McoTranslationAppender-maxSizeRollBackups",positiveInt},
               {"EapDatPerformanceAppender-maximumFileSize",stringVal},
               {"EapDatPerformanceAppender-maxSizeRollBackups",positiveInt},
               {"MelteRorary-level",logLevel},
               {"Binding-level",logLevel},
               {"Pipeline-level",logLevel},
               {"EapNetworkLib-level",logLevel},
               {"EapMPSBilling-level",logLevel},
               {"McoTranslation-level",logLevel},
               {"EapDatPerformance-level",logLevel},

               {"ServicePerformanceAppender-maximumFileSize", stringVal},
               {"ServicePerformanceAppender-maxSizeRollBackups", positiveInt},
               {"ServiceRollingFile-maximumFileSize", stringVal},
               {"ServiceRollingFile-maxSizeRollBackups", positiveInt},
               {"ServiceRollingFile-level",logLevel},

               {"MonitorRollingFile-maximumFileSize", stringVal},
               {"MonitorRollingFile-maxSizeRollBackups", positiveInt},
               {"MonitorRollingFile-level", logLevel},

               {"DefaultTimeoutMilliseconds",positiveInt},
               {"DefaultNumberRetries",positiveInt},
               {"DefaultPingTimeoutMilliseconds",positiveInt},
               {"CommunicationRollingFile-maximumFileSize", stringVal},
               {"CommunicationRollingFile-maxSizeRollBackups", positiveInt},
               {"CommunicationRollingFile-level", logLevel},
            };
        }
    }
}
