using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;


namespace IXVEVO.Ralvidor.Connector.Base
{


    /// <summary>
    /// The design pattern used here is the singleton pattern for auditing and code reuse purposes. The reason for not getting
    /// really complicated design patterns here is that we want to avoid threading issues where multiple threads enter the 
    /// configfile class. The properties class is already locked by its own concurrency. The rest of the functions are not locked
    /// per se since there'll be only one thread hitting this agent for the lifetime of the connector.
    /// </summary>
    public sealed class ConfigFile : IConfigFile, IDisposable
    {
        #region Member Variables
        private readonly ConfigHelper properties;
        private readonly ITracer Tracer = InstrumentationFactory.CreateTracer("ConfigFile", typeof(ConfigFile));

        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Temporary properties this is a temporary instance of the config properties to allow us to potentially avoid hitting
        /// the disk to process a config item - can also be used as a transaction like merge to check between config changes we
        /// may have mistakenly made
        /// </summary>
        private ConfigHelper tempProperties;

        /// <summary>
        /// Stubbed shared encryption instance for the Config File
        /// </summary>
        private readonly Encryption encryption;

        #endregion

        #region Constants
        /// <summary>
        /// Only the root element written by FlushPrimaryConfigFile is put in this namespace. Its
        /// property, type and value children are created without a namespace, and parsing matches
        /// them by tag name.
        /// </summary>
        const string NS_URI = "www.vendor.example/schemas/ralvidor/proxy/config/2012/03/13";
        const string NS_PRE = "ralvidor";
        const string NAMESPACE = "IXVEVO.JAMC";


        /// <summary>
        ///     Config file used to store installation-time configuration parameters for primary config file.
        /// </summary>
        const string CONFIGFILENAME = "Config";

        /// <summary>
        /// Config file extension
        /// </summary>
        const string FILE_EXTENSION = "xml";

        /// <summary>
        ///     String for output magic.
        /// </summary>
        const string CUSTOMERSET = "CustomerSet";

        /// <summary>
        /// Local file for MelteRo configuration settings.
        /// </summary>
        const string MelteRoFile = "MelteRo.dll.config";

        /// <summary>
        /// Local file for EAP network lib configuration settings.
        /// </summary>
        const string EapNetworkLibFile = "EapNetworkLib.dll.config";

        /// <summary>
        /// Local file for Comm Lib configuration settings.
        /// </summary>
        const string CommunicationLibraryConfigFile = "IXVEVO.Ralvidor.CommunicationLibrary.dll.config";

        /// <summary>
        /// Local file for Connector Monitor Service configuration settings.
        /// </summary>
        const string ConnectorMonitorConfigFile = "IXVEVO.Ralvidor.Connector.Monitor.Service.exe.config";

        /// <summary>
        /// Local file for Connector Service configuration settings.
        /// </summary>
        const string ConnectorServiceConfigFile = "IXVEVO.Ralvidor.Connector.Service.exe.config";

        /// <summary>
        /// Local file for Eap Log configuration settings.
        /// </summary>
        const string EapLogConfigFile = "EapLogConfig.xml";

        #endregion

        #region Properties

        public static string PrimaryFileName
        {
            // Gives "IXVEVO.JAMC.Config.xml".
            get { return NAMESPACE + "." + CONFIGFILENAME + "." + FILE_EXTENSION; }
        }

        private static List<string> SecondaryConfigFileNames
        {
            get
            {
                // A new list is built on each call, so callers cannot change the fixed set.
                return new List<string>
                {
                    MelteRoFile,
                    EapNetworkLibFile,
                    CommunicationLibraryConfigFile,
                    ConnectorMonitorConfigFile,
                    ConnectorServiceConfigFile,
                    EapLogConfigFile
                };
            }
        }

        private string PrimaryFilePath { get; }


        private string SecondaryFilePath { get; }


        public string FullPrimaryFileName { get; }


        private List<string> FullSecondaryFileNames { get; }


        private Collection<string> AllConfigFiles { get; }

        #endregion

        #region Singleton class variables

        /// <summary>
        /// One lock guards both singleton creation and every read and write. Monitor locks are
        /// reentrant, so nested calls on the same thread do not deadlock.
        /// </summary>
        private static object syncRoot = new Object();
        private static volatile ConfigFile instance;

        public static ConfigFile Instance
        {
            get
            {
                // Double-checked locking. The volatile field makes the fully constructed instance
                // visible to other threads once it is assigned.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ConfigFile(PrimaryFileName, SecondaryConfigFileNames);
                    }
                }

                return instance;
            }
        }

        #endregion

        #region Constructor - no public constructor - class is singleton

        internal ConfigFile(string primaryConfigFile, IEnumerable<string> secondaryConfigFiles)
        {
            string entropy = null;

            // The primary file lives in the dynamic config directory. The library and logging
            // files sit beside the running executable.
            PrimaryFilePath = DirectoryFinder.GetDynamicConfigDirectory();
            SecondaryFilePath = AppDomain.CurrentDomain.BaseDirectory;

            FullPrimaryFileName = Path.Combine(PrimaryFilePath, primaryConfigFile);

            FullSecondaryFileNames = secondaryConfigFiles.Select(filename => Path.Combine(SecondaryFilePath, filename)).ToList();

            AllConfigFiles = new Collection<string>(FullSecondaryFileNames);

            // The primary is added last, so Load parses it after all secondary files.
            AllConfigFiles.Add(FullPrimaryFileName);


            properties = new ConfigHelper(AllConfigFiles);

            //initialize everything to something we can use
            Tracer.DebugMsg("Creating new ConfigFile object primary file = " + FullPrimaryFileName + ", secondary files = " + FullSecondaryFileNames);

            // Load must run before the entropy check. Otherwise an entropy value already stored on
            // disk would be missed, a new one would be generated, and existing protected values
            // could no longer be unprotected.
            if (!Load())
            {
                throw new InvalidOperationException("Unable to load config files.");
            }

            // If not found, a random entropy is generated from the DPAPI and persisted in
            // the config database, otherwise the cached version is just returned.
            if (!properties.ContainsSetting("InternalGeneratedEntropy"))
            {
                // This goes through SetEntropyConfigItem because SetConfigItem refuses this name.
                // The new value is flushed to disk at once, so later runs reuse it.
                SetEntropyConfigItem("InternalGeneratedEntropy", Convert.ToBase64String(Encryption.GenerateRandomEntropy()));
            }

            entropy = GetEntropyConfigItem("InternalGeneratedEntropy");
            // Encryption is created only after the entropy is known. Every Protect and Unprotect
            // call on this instance depends on that value.
            encryption = new Encryption(entropy);  
            
            // Every construction replaces the singleton, including one made directly through the
            // internal constructor.
            instance = this;
        }

        #endregion

        #region Config items - Getting and putting


        /// <summary>
        /// Returns a dictionary copy of all config items in the underlying properties dictionary in this ConfigFile object.
        /// </summary>
        /// <returns>Copy of Config items as a Dictionary</returns>
        public Dictionary<string, string> GetAllConfigItems()
        {
            var result = new Dictionary<string, string>();
            lock (syncRoot)
            {
                foreach (var key in properties.AllSettings)
                {
                    // The default is null and addDefaultToSettings is false, so listing never
                    // writes to disk. Values reflect overrides the same way GetConfigItem does,
                    // and the entropy setting appears with a null value.
                    result.Add(key, GetConfigItem(key, null, false));
                }
            }
            return result;
        }


        /// <summary>
        /// This function gets the config item and returns it if it exists.
        /// </summary>
        /// <param name="itemName">The key or setting we are requesting</param>
        /// <param name="itemDefault">The item to use in case the item requested is not set</param>
        /// <returns>string - The item requested or a the default value setting</returns>
        public string GetConfigItem(string itemName, string itemDefault)
        {
            return GetConfigItem(itemName, itemDefault, true);
        }

        /// <summary>
        /// This function gets the config item and returns it if it exists.
        /// </summary>
        /// <param name="itemName">The key or setting we are requesting</param>
        /// <param name="itemDefault">The item to use in case the item requested is not set</param>
        /// <param name="addDefaultToSettings">Add the default item to the settigns list (a put basically)</param>
        /// <returns>string - The item requested or a the default value setting</returns>
        public string GetConfigItem(string itemName, string itemDefault, bool addDefaultToSettings)
        {
            Tracer.VerboseMsg("GetConfigItem-1, itemName={0}, itemDefault={1}, addDefaultToSettings={2}", null, itemName, itemDefault ?? "null", addDefaultToSettings.ToString());

            // When ConfigSettingExists is false, null is returned even if a default was supplied,
            // and nothing is written. Defaults are only persisted for names that pass this check.
            if (itemName == null || !properties.ConfigSettingExists(itemName))
            {
                return null;
            }

            var itemValue = itemDefault;

            lock (syncRoot)
            {
                if (properties.ContainsSetting(itemName))
                {
                    // The entropy setting is never handed out through this public getter. The
                    // caller gets back its own default, and from GetAllConfigItems that default is
                    // null. Only GetEntropyConfigItem reads the stored value.
                    if (itemName == "InternalGeneratedEntropy")
                    {
                        return itemDefault;
                    }
                    // A name that already carries the prefix is returned raw, so an override is
                    // never looked up for an override. This prefix test ignores case.
                    // GetDecryptedConfigItem's test does not.
                    if (itemName.StartsWith(CUSTOMERSET, StringComparison.OrdinalIgnoreCase))
                    {
                        var result = properties.GetValue(itemName);
                        Tracer.VerboseMsg("GetConfigItem-4, returning, itemName={0}, value={1}", null, itemName, result);
                        return result;
                    }

                    // Check for override
                    // Check CustomerSetRetryPrintErrors
                    // if not exists then use RetryPrintErrors.
                    var custItemName = CUSTOMERSET + itemName;
                    // An override key is the base name with CUSTOMERSET in front. For
                    // RetryPrintErrors the code looks for CustomerSetRetryPrintErrors. If that key
                    // is absent, the base value is returned unchanged.
                    if (!properties.ContainsSetting(custItemName))
                    {
                        var result = properties.GetValue(itemName);
                        Tracer.VerboseMsg("GetConfigItem-5, returning, itemName={0}, value={1}", null, itemName, result);
                        return result;
                    }

                    var custItemValue = properties.GetValue(custItemName);

                    // An override that is stored but empty counts as unset. With
                    // RetryPrintErrors="true": an override of "" returns "true", and an override
                    // of "false" returns "false".
                    if (string.IsNullOrEmpty(custItemValue))
                    {
                        var result = properties.GetValue(itemName);
                        return result;
                    }

                    Tracer.DebugMsg("GetConfigItem-7, custItemValue={0}", null, custItemValue);
                    itemValue = custItemValue;
                }
                else
                {
                    // Persisting a default goes through SetConfigItem, which writes to disk while
                    // syncRoot is still held. The lock is reentrant, so the nested lock in
                    // SetConfigItemNoFlush and Flush does not block.
                    if (addDefaultToSettings && itemDefault != null)
                        SetConfigItem(itemName, itemDefault);
                }
            }
            return itemValue;
        }

        /// <summary>
        /// This function gets the config item, calls Unprotect on it, and returns it.
        /// </summary>
        /// <param name="item">The key or setting we are requesting</param>
        /// <param name="itemDefault">The item to use in case the item requested is not set</param>
        /// <param name="addDefaultToSettings">Add the default item to the settigns list (a put basically)</param>
        /// <returns>string - The item requested or a the default value setting</returns>
        public string GetDecryptedConfigItem(string item, string itemDefault, bool addDefaultToSettings)
        {
            if (item == null)
            {
                return null;
            }

            var itemValue = GetConfigItem(item, itemDefault, addDefaultToSettings);

            // Return null or the original value if it is a customer setting (not encrypted) set value as is and return.
            if (itemValue == null || item.StartsWith(CUSTOMERSET, StringComparison.Ordinal))
            {
                return itemValue;
            }

            // Return the unprotected value
            return encryption.Unprotect(itemValue);
        }



        /// <summary>
        /// This function puts the config item in the settings property and saves it to the disk
        /// </summary>
        /// <param name="itemName">The key we are putting in the xml</param>
        /// <param name="itemValue">The value of the key we are putting in the xml</param>
        public void SetConfigItem(string itemName, string itemValue)
        {
            // A null name is ignored, and the entropy setting cannot be overwritten from outside.
            // A null value removes the setting. Every call writes to disk.
            if (itemName == null || itemName == "InternalGeneratedEntropy")
            {
                return;
            }

            Tracer.DebugMsg("SetConfigItem name={0}, value={1}", null, itemName, itemValue);
            SetConfigItemNoFlush(itemName, itemValue);
            Flush();
        }

        /// <summary>
        /// This function is called repeatedly to check to see if the AOPatch changes file is available. When it is this will return true.
        /// </summary>
        /// <param name="fileName">The file of the path of the file we are looking for.</param>
        /// <returns></returns>
        public static bool IsFileReady(string fileName)
        {
            try
            {
                // The file is opened exclusively for read and write. This returns true only when
                // no other handle is open and the file is non-empty. A missing, locked or
                // inaccessible file returns false.
                using (FileStream inputStream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    if (inputStream.Length > 0)
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks to see if setting itemName can be assigned itemValue.
        /// </summary>
        ///<param name="itemName">Item we wish to assign some value to.</param>
        ///<param name="itemValue">Value we wish to assign itemName.</param>
        public bool CanAssign(string itemName, string itemValue)
        {
            return properties.CanAssign(itemName, itemValue);
        }


        /// <summary>
        /// Checks for two way validity for property -> setting -> property settings.
        /// To be true, the number of attributes that can be intreprited as values by properties must equal the
        /// number of values than can be interpretered as attributes by the settings in the associated file.
        /// </summary>
        public bool MapsAreValid
        {
            get
            {
                return properties.MapsAreValid;
            }
        }

        private void SetConfigItemNoFlush(string setting, string itemValue)
        {
            lock (syncRoot)
            {
                // A null value means removal. A removal always publishes an event, even when the
                // setting was not present.
                if (itemValue != null)
                {
                    if (properties.AddOrUpdateSetting(setting, itemValue))
                    {
                        // An event is published only when AddOrUpdateSetting returns true. It is
                        // published while syncRoot is held.
                        PublishItemChangedEvent(setting, itemValue);
                    }
                }
                else
                {
                    properties.Remove(setting);
                    PublishItemChangedEvent(setting, null);
                }
            }
        }

        private static void PublishItemChangedEvent(string setting, string value)
        {
            // Load in the constructor publishes through this, so ConnectorContext.EventRouter is
            // already reached during the first Instance access.
            ConnectorContext.EventRouter.PublishEvent(new ConfigItemChangedEvent(setting, value));
        }

        /// <summary>
        /// This function puts the config item in the settings property and saves it to the disk, this function encrypts the 
        /// itemValue before putting it into the list.
        /// </summary>
        /// <param name="itemName">The key we are putting in the xml</param>
        /// <param name="itemValue">The value of the key we are putting in the xml</param>
        public void SetEncryptedConfigItem(string itemName, string itemValue)
        {

            // Convert the item to string and encrypt
            string encryptedValue = null;
            // A null value is passed on as null, which removes the setting rather than storing an
            // encrypted null.
            if (itemValue != null)
                encryptedValue = encryption.Protect(itemValue);

            // If it's null then we REMOVE from the config file
            SetConfigItem(itemName, encryptedValue);
        }


        public ConnectorConfigSettingsResults SetConnectorConfigurationSettings(ConnectorConfigurationSettings configSettings)
        {
            // Every guard runs before the first write, so input that fails a guard leaves the
            // settings unchanged.
            Guard.ArgumentNotNull(configSettings, "ConfigKeys");
            Guard.ArgumentNotNullOrEmpty(configSettings.AskForWorkInterval, nameof(configSettings.AskForWorkInterval));
            Guard.ArgumentNotNullOrEmpty(configSettings.PostWorkResultInterval, nameof(configSettings.PostWorkResultInterval));
            Guard.ArgumentNotNullOrEmpty(configSettings.SnmpTimeout, nameof(configSettings.SnmpTimeout));
            Guard.ArgumentNotNullOrEmpty(configSettings.SnmpRetry, "SnmpRetries");
            Guard.ArgumentNotNull(configSettings.DiscoveryRouterHops, nameof(configSettings.DiscoveryRouterHops));
            Guard.ArgumentNotNull(configSettings.MVDeviceOids, nameof(configSettings.MVDeviceOids));
            Guard.ArgumentNotNull(configSettings.DiscoveryUseAD, nameof(configSettings.DiscoveryUseAD));
            Guard.ArgumentNotNull(configSettings.DiscoveryResultsCount, nameof(configSettings.DiscoveryResultsCount));
            Guard.ArgumentNotNull(configSettings.EnableDeviceAnnouncement, "EnableDeviceAnnouncement");
            Guard.ArgumentNotNull(configSettings.DnsPreferred, "PreferredDns");
            Guard.ArgumentNotNull(configSettings.SdaFlag, "EnableSDA");

            // Pass 2 
            Guard.ArgumentNotNull(configSettings.EnableTestCert, "EnableTestCert");
            Guard.ArgumentNotNullOrEmpty(configSettings.JamServicesUri, nameof(configSettings.JamServicesUri));

            // Pass 5
            Guard.ArgumentNotNullOrEmpty(configSettings.PollingRetryReasons, nameof(configSettings.PollingRetryReasons));

            // Pass 9
            Guard.ArgumentNotNullOrEmpty(configSettings.InitialPollingSpreadInterval, nameof(configSettings.InitialPollingSpreadInterval));


            // Nothing is written to disk until the single Flush below, so all of these changes
            // reach the files in one pass. A change event is published for each item as it is set.
            SetConfigItemNoFlush(nameof(configSettings.AskForWorkInterval), configSettings.AskForWorkInterval);
            SetConfigItemNoFlush(nameof(configSettings.PostWorkResultInterval), configSettings.PostWorkResultInterval);
            // Some stored names differ from the property names. SnmpRetry is stored as
            // "SnmpRetries", DnsPreferred as "PreferredDns", and SdaFlag as "EnableSDA". Readers
            // must use the stored names.
            SetConfigItemNoFlush("SnmpTimeout", configSettings.SnmpTimeout);
            SetConfigItemNoFlush("SnmpRetries", configSettings.SnmpRetry);
            // ConnectorId is not guarded, so a null ConnectorId removes the stored value rather
            // than setting it.
            SetConfigItemNoFlush(nameof(configSettings.ConnectorId), configSettings.ConnectorId);
            SetConfigItemNoFlush(nameof(configSettings.DiscoveryRouterHops), configSettings.DiscoveryRouterHops);

            var mv = configSettings.MVDeviceOids.ToList();
            // The OID list is stored as one XML-serialized string under the MVDeviceOids key.
            SetConfigItemNoFlush(nameof(configSettings.MVDeviceOids), mv.XmlSerialize());
            SetConfigItemNoFlush(nameof(configSettings.DiscoveryUseAD), configSettings.DiscoveryUseAD.ToString());
            SetConfigItemNoFlush(nameof(configSettings.DiscoveryResultsCount), configSettings.DiscoveryResultsCount);
            SetConfigItemNoFlush("EnableDeviceAnnouncement", configSettings.EnableDeviceAnnouncement.ToString());
            SetConfigItemNoFlush("PreferredDns", configSettings.DnsPreferred.ToString());
            SetConfigItemNoFlush("EnableSDA", configSettings.SdaFlag.ToString());

            // Pass 2 
            SetConfigItemNoFlush(nameof(configSettings.EnableTestCert), configSettings.EnableTestCert.ToString());
            Tracer.DebugMsg("Setting environment variable JAM_SERVICES_URI=" + configSettings.JamServicesUri);
            // The variable is set for this process only. It is set before the value is persisted,
            // and it has to be set again after a restart.
            Environment.SetEnvironmentVariable("JAM_SERVICES_URI", configSettings.JamServicesUri, EnvironmentVariableTarget.Process);
            Tracer.DebugMsg("Set environment variable JAM_SERVICES_URI=" + Environment.GetEnvironmentVariable("JAM_SERVICES_URI", EnvironmentVariableTarget.Process));
            SetConfigItemNoFlush(nameof(configSettings.JamServicesUri), configSettings.JamServicesUri);

            // Pass 5
            SetConfigItemNoFlush(nameof(configSettings.PollingRetryReasons), configSettings.PollingRetryReasons);

            // Pass 9
            SetConfigItemNoFlush(nameof(configSettings.InitialPollingSpreadInterval), configSettings.InitialPollingSpreadInterval);

            // This is the one disk write for every setting above. The override values in the
            // result are read back after it.
            Flush();

            // The result echoes the input values. Override values come from storage with a null
            // default, so reading them never adds a setting.
            var results = new ConnectorConfigSettingsResults
            {
                AskForWorkInterval = configSettings.AskForWorkInterval,
                PostWorkResultInterval = configSettings.PostWorkResultInterval,

                SnmpRetry = configSettings.SnmpRetry,
                SnmpTimeout = configSettings.SnmpTimeout,
                ConnectorId = configSettings.ConnectorId,
                EnableDeviceAnnouncement = configSettings.EnableDeviceAnnouncement,
                DnsPreferred = configSettings.DnsPreferred,
                SdaFlag = configSettings.SdaFlag,
                // the following items were not part of the original SDK so you have to initialize them manually
                CustomerSetAskForWorkInterval = GetConfigItem(CUSTOMERSET + nameof(configSettings.AskForWorkInterval), null),
                CustomerSetPostWorkResultInterval = GetConfigItem(CUSTOMERSET + nameof(configSettings.PostWorkResultInterval), null),
                CustomerSetSnmpRetry = GetConfigItem(CUSTOMERSET + "SnmpRetries", null),
                CustomerSetSnmpTimeout = GetConfigItem(CUSTOMERSET + "SnmpTimeout", null),
                // Pass 9
                CustomerSetInitialPollingSpreadInterval = GetConfigItem(CUSTOMERSET + nameof(configSettings.InitialPollingSpreadInterval), null),
                // Pass 2
                EnableTestCert = configSettings.EnableTestCert,
                JamServicesUri = configSettings.JamServicesUri,
                // Pass 5
                PollingRetryReasons = configSettings.PollingRetryReasons,
                InitialPollingSpreadInterval = configSettings.InitialPollingSpreadInterval
            };

            return results;
        }

        private void SetEntropyConfigItem(string entropyItem, string itemValue)
        {
            SetConfigItemNoFlush(entropyItem, itemValue);
            Flush();
        }

        /// <summary>
        /// Reads the stored value directly, bypassing the override lookup and the entropy refusal
        /// in GetConfigItem.
        /// </summary>
        private string GetEntropyConfigItem(string entropyItem, string itemDefault = null)
        {
            var itemValue = itemDefault;
            lock (syncRoot)
            {
                if (properties.ContainsSetting(entropyItem))
                    itemValue = properties.GetValue(entropyItem);
            }
            return itemValue;
        }

        #endregion

        #region Config load / unload logic

        /// <summary>
        /// This function loads the passed file into an xmlDoc and loads the config items and stores them in the configKeysToValuesMap,
        /// valuesToAttributesMap and finally the fileToSettingsMap.
        /// </summary>
        /// <returns></returns>
        private bool Load()
        {
            string file = "";

            // Create a temporary copy of the ConfigHelper to allow us to "back us out" in case something does not go well
            tempProperties = new ConfigHelper(AllConfigFiles);

            lock (syncRoot)
            {
                try
                {
                    foreach (var currentFile in AllConfigFiles)
                    {
                        file = currentFile;
                        LoadAndParseFile(file);
                    }

                    // The merge runs only after every file has parsed without an exception, so a
                    // failure in any file leaves the live properties untouched. Files are parsed
                    // in AllConfigFiles order, with the primary last. When a key appears in more
                    // than one file, the last AddOrUpdateSetting call for it comes from the later
                    // file.
                    MergeProperties(tempProperties);
                }
                catch (Exception e)
                {
                    Tracer.InfoMsg("Error loading a config file: " + file, e);
                    return false;
                }
            }

            return true;
        }

        private void LoadAndParseFile(string currentFile)
        {
            var doc = new XmlDocument {XmlResolver = null};
            // A file that cannot be loaded is retried up to 20 times, 500 ms apart, which is about
            // 10 seconds at most. After the last failure, parsing still runs on whatever doc
            // holds. The parsers return early when there is no root element.
            for (var i = 0; i < 20; i++)
            {
                try
                {
                    // A missing file is not an error. It contributes no settings, and the retry
                    // loop ends at once.
                    if (!File.Exists(currentFile))
                    {
                        Tracer.DebugMsg("Config file does not exist: " + currentFile);
                        return;
                    }
                    doc.Load(currentFile);
                    Tracer.InfoMsg("Loaded Config file: " + currentFile);
                }
                catch (Exception e)
                {
                    Tracer.DebugMsg("Config file [{0}] load exception", e, currentFile);
                    Thread.Sleep(500);
                    continue;
                }
                break;
            }

            // The file type is picked by its name suffix, using an ordinal comparison. A file that
            // matches no suffix is loaded but contributes nothing.
            if (currentFile.EndsWith(PrimaryFileName, StringComparison.Ordinal))
            {
                ParsePrimaryConfigKeys(doc);
            }
            else if (currentFile.EndsWith(MelteRoFile, StringComparison.Ordinal) || currentFile.EndsWith(EapNetworkLibFile, StringComparison.Ordinal))
            {
                ParseEapConfigKeys(doc);
            }
            else if (currentFile.EndsWith(EapLogConfigFile, StringComparison.Ordinal))
            {
                ParseEapLogConfigKeys(doc, currentFile);
            }
            else if (currentFile.EndsWith(ConnectorServiceConfigFile, StringComparison.Ordinal) || currentFile.EndsWith(ConnectorMonitorConfigFile, StringComparison.Ordinal))
            {
                ParseLoggingConfigKeys(doc, currentFile);
            }
            else if (currentFile.EndsWith(CommunicationLibraryConfigFile, StringComparison.Ordinal))
            {
                // The communication library file carries both user settings and log4net settings,
                // so both parsers run on the same document.
                ParseCommConfigKeys(doc);
                ParseLoggingConfigKeys(doc, currentFile);
            }
        }

        private void ParsePrimaryConfigKeys(XmlDocument doc)
        {
            var eConfig = doc.DocumentElement;
            if (eConfig == null)
            {
                Tracer.InfoMsg("eConfig is null, not able to parse");
                return;
            }

            var pList = eConfig.GetElementsByTagName("property");
            foreach (XmlElement p in pList)
            {
                var n = p.GetAttribute("name");
                var vList = p.GetElementsByTagName("value");
                // Only the first value element of each property is used. A property with no value
                // element throws here, and the exception aborts the whole Load.
                tempProperties.AddOrUpdateSetting(n, vList[0].InnerText);
            }
        }

        private void ParseEapConfigKeys(XmlDocument doc)
        {
            var eConfig = doc.DocumentElement;
            if (eConfig == null)
            {
                Tracer.InfoMsg("eConfig is null, not able to parse in ParseEapConfigKeys");
                return;
            }

            var eapConfigKeys = eConfig.GetElementsByTagName("add");
            foreach (XmlElement eapConfigKey in eapConfigKeys)
            {
                var key = eapConfigKey.GetAttribute("key");
                // GetAttribute returns an empty string for a missing attribute, so an add element
                // without a value is stored as an empty value.
                var value = eapConfigKey.GetAttribute("value");
                tempProperties.AddOrUpdateSetting(key, value);
            }
        }

        /// <summary>
        /// Process EAP logging lib config file to grab maximumFileSize, maxiumSizeRollBackups, and level values.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fileName"></param>
        private void ParseEapLogConfigKeys(XmlDocument doc, string fileName)
        {
            var eConfig = doc.DocumentElement;
            if (eConfig == null)
            {
                Tracer.InfoMsg("eConfig is null, not able to parse in ParseEapLogConfigKeys");
                return;
            }

            var appenders = eConfig.GetElementsByTagName("appender");

            foreach (XmlElement appender in appenders)
            {
                try
                {
                    var appenderName = appender.GetAttribute("name");
                    var appenderType = appender.GetAttribute("type");
                    // Only appenders of exactly this type name are read, with a case-sensitive
                    // comparison. A missing maximumFileSize or maxSizeRollBackups element raises
                    // the NullReferenceException logged below, and that appender is skipped.
                    if (appenderType.Equals("log4net.Appender.RollingFileAppender"))
                    {
                        var maxFileSizeElement = (XmlElement) appender.GetElementsByTagName("maximumFileSize")[0];
                        var maxSizeRollBackupsElement =
                            (XmlElement) appender.GetElementsByTagName("maxSizeRollBackups")[0];

                        var maximumFileSizeSetting = ConfigHelper.BuildUniqueSetting(appenderName, "maximumFileSize");
                        var maximumFileSizeValue = maxFileSizeElement.GetAttribute("value");
                        var maxSizeRollBackupsSetting = ConfigHelper.BuildUniqueSetting(appenderName,
                            "maxSizeRollBackups");
                        var maxSizeRollBackupsValue = maxSizeRollBackupsElement.GetAttribute("value");
                        try
                        {
                            // For EapLogConfigFile, CreateUniqueSettingKey adds no prefix, so
                            // these keys stay as BuildUniqueSetting builds them.
                            tempProperties.AddOrUpdateSetting(CreateUniqueSettingKey(fileName, maximumFileSizeSetting),
                                maximumFileSizeValue);
                            tempProperties.AddOrUpdateSetting(CreateUniqueSettingKey(fileName, maxSizeRollBackupsSetting),
                                maxSizeRollBackupsValue);
                        }
                        catch (ArgumentNullException)
                        {
                        }
                    }
                }
                catch (NullReferenceException nre)
                {
                    Tracer.InfoMsg("Error reading config section for appender " + appender.GetAttribute("name"), nre);
                }
            }

            var loggers = eConfig.GetElementsByTagName("logger");

            foreach (XmlElement logger in loggers)
            {
                try
                {
                    var loggerName = logger.GetAttribute("name");
                    var loggerElement = (XmlElement) logger.GetElementsByTagName("level")[0];
                    var loggerSetting = ConfigHelper.BuildUniqueSetting(loggerName, "level");
                    var loggerValue = loggerElement.GetAttribute("value");

                    try
                    {
                        tempProperties.AddOrUpdateSetting(loggerSetting, loggerValue);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                }
                catch (NullReferenceException nre)
                {
                    Tracer.InfoMsg("Error reading config section for logger " + logger.GetAttribute("name"), nre);
                }
            }
        }

        /// <summary>
        /// Process logging config file to grab maximumFileSize, maxiumSizeRollBackups, and level values.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fileName"></param>
        private void ParseLoggingConfigKeys(XmlDocument doc, string fileName)
        {
            var eConfig = doc.DocumentElement;
            if (eConfig == null)
            {
                Tracer.InfoMsg("eConfig is null, not able to parse in ParseLoggingConfigKeys");
                return;
            }

            var appenders = eConfig.GetElementsByTagName("appender");

            foreach (XmlElement appender in appenders)
            {
                try
                {
                    var appenderName = appender.GetAttribute("name");
                    var maxFileSizeElement = (XmlElement) appender.GetElementsByTagName("maximumFileSize")[0];
                    var maxSizeRollBackupsElement = (XmlElement) appender.GetElementsByTagName("maxSizeRollBackups")[0];

                    // Appenders without both size elements, such as non-rolling appenders, are
                    // skipped quietly instead of being logged.
                    if (maxFileSizeElement == null || maxSizeRollBackupsElement == null)
                    {
                        continue;
                    }

                    var maximumFileSizeSetting = ConfigHelper.BuildUniqueSetting(appenderName, "maximumFileSize");
                    var maximumFileSizeValue = maxFileSizeElement.GetAttribute("value");
                    var maxSizeRollBackupsSetting = ConfigHelper.BuildUniqueSetting(appenderName, "maxSizeRollBackups");
                    var maxSizeRollBackupsValue = maxSizeRollBackupsElement.GetAttribute("value");
                    try
                    {
                        tempProperties.AddOrUpdateSetting(CreateUniqueSettingKey(fileName, maximumFileSizeSetting),
                            maximumFileSizeValue);
                        tempProperties.AddOrUpdateSetting(CreateUniqueSettingKey(fileName, maxSizeRollBackupsSetting),
                            maxSizeRollBackupsValue);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                }
                catch (NullReferenceException nre)
                {
                    Tracer.InfoMsg("Error reading config section for appender " + appender.GetAttribute("name"), nre);
                }
            }

            // Can only be one root level node.
            // Grab the single level value from it since it will control the rolling file level.
            try
            {
                var rootNode = (XmlElement) eConfig.GetElementsByTagName("root")[0];
                var levelNode = rootNode["level"];

                // For the service config this key is "ServiceRollingFile-level". If the root has
                // no level element, nothing is stored. If there is no root at all, the exception
                // is logged below.
                var levelSetting = CreateUniqueSettingKey(fileName, "RollingFile-level");
                if (levelNode != null)
                {
                    tempProperties.AddOrUpdateSetting(levelSetting, levelNode.GetAttribute("value"));
                }
            }
            catch (NullReferenceException nre)
            {
                Tracer.InfoMsg("Error reading config section for root logger.", nre);
            }
        }

        private void ParseCommConfigKeys(XmlDocument doc)
        {
            var eConfig = doc.DocumentElement;
            if (eConfig == null)
            {
                Tracer.InfoMsg("eConfig is null, not able to parse in ParseCommConfigKeys");
                return;
            }

            var settings = eConfig.GetElementsByTagName("setting");

            foreach (XmlElement setting in settings)
            {
                try
                {
                    var settingName = setting.GetAttribute("name");
                    var valueElement = (XmlElement) setting.GetElementsByTagName("value")[0];
                    tempProperties.AddOrUpdateSetting(settingName, valueElement.InnerText);
                }
                catch (NullReferenceException nre)
                {
                    Tracer.InfoMsg("Error reading config section for comm setting " + setting.GetAttribute("name"), nre);
                }
            }
        }

        #endregion

        #region ConfigItem interaction logic

        private void MergeProperties(ConfigHelper newList)
        {
            lock (syncRoot)
            {
                // Runs through the old list of setttings
                // looking to make sure all are present in newList
                foreach (var tuple in properties.Keys)
                {
                    var key = tuple.Item2;
                    if (!newList.ContainsSetting(key))
                        newList.AddOrUpdateSetting(key, null);
                }

                // Runs through the new list of settings
                // And syncs itself according to newList
                foreach (var tuple in newList.Keys)
                {
                    var key = tuple.Item2;
                    // Every loaded key goes through SetConfigItemNoFlush, so a change event is
                    // published for each key AddOrUpdateSetting reports, and for each removal.
                    // Nothing is written to disk here.
                    SetConfigItemNoFlush(key, newList.GetValue(key));
                }
            }
        }

        /// <summary>
        /// Writes properties member to xml file (that was supplied by client in the constructor)
        /// </summary>
        private void Flush()
        {
            lock (syncRoot)
            {
                foreach (var currentfile in AllConfigFiles)
                {
                    if (!properties.NeedsFlush(currentfile) && currentfile != PrimaryFileName)
                        continue;

                    // Each writer gets only the settings FilterToFile assigns to this file.
                    // FlushPrimaryConfigFile still reads the values themselves from the full
                    // properties.
                    var cph = properties.FilterToFile(currentfile);

                    try
                    {
                        // Lets try XML
                        var doc = new XmlDocument {XmlResolver = null};

                        if (currentfile.EndsWith(PrimaryFileName, StringComparison.Ordinal))
                        {
                            // this is the Config.xml file
                            FlushPrimaryConfigFile(doc, cph);
                        }
                        else if (currentfile.EndsWith(MelteRoFile, StringComparison.Ordinal) || currentfile.EndsWith(EapNetworkLibFile, StringComparison.Ordinal))
                        {
                            //this is the config file for the Eap Library and maps to AppSettings/add/key,value
                            FlushEapConfigFile(doc, cph, currentfile);
                        }
                        else if (currentfile.EndsWith(EapLogConfigFile, StringComparison.Ordinal))
                        {
                            //this is the config file for the Eap Log4Net Library and such
                            FlushEapLogConfigFile(doc, cph, currentfile);
                        }
                        else if (currentfile.EndsWith(ConnectorServiceConfigFile, StringComparison.Ordinal) ||
                                 currentfile.EndsWith(ConnectorMonitorConfigFile, StringComparison.Ordinal))
                        {
                            //this is the config file for the Log4Net Library and such
                            FlushLoggingConfigFile(doc, cph, currentfile);
                        }
                        else if (currentfile.EndsWith(CommunicationLibraryConfigFile, StringComparison.Ordinal))
                        {
                            //this is the config file for the Comm Core Library and such
                            FlushCommConfigFile(doc, cph, currentfile);
                        }
                        // This is reached only when the writer returned normally. A file whose
                        // writer threw is logged below and is not marked as flushed.
                        properties.MarkFlushed(currentfile);
                    }
                    catch (Exception e)
                    {
                        Tracer.InfoMsg("Exception caught while flushing config file", e);
                    }
                }
            }
        }

        #endregion

        #region Config file Load and Flush Helper methods

        private void FlushPrimaryConfigFile(XmlDocument doc, ConfigHelper settings)
        {
            // this is the Config.xml file
            var root = doc.CreateElement(NS_PRE, "configuration", NS_URI);
            // The primary file is rebuilt from scratch rather than loaded and edited. Entries for
            // keys not in this file's subset are not kept.
            foreach (var tuple in settings.Keys)
            {
                var key = tuple.Item2;
                var propEl = doc.CreateElement("property");
                propEl.SetAttribute("name", ConfigHelper.GetXmlFriendlyValue(key));
                var typeEl = doc.CreateElement("type");
                typeEl.InnerText = "String";
                var valueEl = doc.CreateElement("value");
                valueEl.InnerText = properties.GetValue(key);
                propEl.AppendChild(typeEl);
                propEl.AppendChild(valueEl);
                root.AppendChild(propEl);
            }
            doc.AppendChild(root);

            // The encoding writes a UTF-8 byte order mark and throws on invalid characters rather
            // than substituting them.
            using (var xtw = new XmlTextWriter(FullPrimaryFileName, new UTF8Encoding(true, true)))
            {
                xtw.Formatting = Formatting.Indented;
                xtw.Indentation = 4;
                doc.WriteTo(xtw);
                xtw.Flush();
            }
        }

        private void FlushEapConfigFile(XmlDocument doc, ConfigHelper settings, string file)
        {
            //this is the config file for the Eap Library and maps to AppSettings/add/key,value
            doc.Load(file);

            var appSettingsAddNodes = doc.SelectNodes("/configuration/appSettings/add");

            // A file without appSettings/add entries is refused. Flush catches and logs the
            // exception, and the file is not marked as flushed.
            if (appSettingsAddNodes == null || appSettingsAddNodes.Count == 0)
            {
                throw new ArgumentException("Unable to update config file due to incorrect format: ", file);
            }

            foreach (XmlNode appSettingsAddNode in appSettingsAddNodes)
            {
                if (appSettingsAddNode?.Attributes == null)
                {
                    throw new ArgumentException("Unable to update config file due to incorrect format: : ", file);
                }
                var keyAttr = appSettingsAddNode.Attributes["key"];
                if (keyAttr != null)
                {
                    var configItemName = keyAttr.Value;
                    // Only add entries already present in the file are updated. A setting with no
                    // matching key attribute in the file is never added to it.
                    if (settings.ContainsSetting(configItemName))
                    {
                        var valueAttr = appSettingsAddNode.Attributes["value"];
                        valueAttr.Value = settings.GetValue(configItemName);
                    }
                }
            }

            SaveDocToFile(doc, file);
        }

        private void FlushEapLogConfigFile(XmlDocument doc, ConfigHelper settings, string file)
        {
            doc.Load(file);

            var appenderNodes = doc.SelectNodes("/log4net/appender");
            var loggerNodes = doc.SelectNodes("/log4net/logger");

            // At least one appender and one logger must exist, or the file is refused as a whole.
            if (appenderNodes == null || appenderNodes.Count == 0 || loggerNodes == null || loggerNodes.Count == 0)
            {
                throw new ArgumentException("Unable to update config file due to incorrect format: ", file);
            }

            foreach (var tuple in settings.Keys)
            {
                var key = tuple.Item2;

                var settingIdPieces = key.Split('-');
                var loggerName = RemoveLevelSettingPrefix(file, settingIdPieces.First());
                var aspectName = settingIdPieces.Last();

                XmlNodeList nodes;
                switch (aspectName)
                {
                    case "maximumFileSize":
                    case "maxSizeRollBackups":
                        nodes = appenderNodes;
                        break;

                    case "level":
                        nodes = loggerNodes;
                        break;

                    // An aspect outside the known set throws, and the file is left unsaved.
                    // SaveDocToFile runs only after every key has been applied, so an earlier
                    // update for this file is also not written.
                    default:
                        throw new ArgumentException("Unable to set config item " + key + " in file. ", file);
                }

                // The first node whose name attribute matches and which has the aspect child gets
                // the value. A matching node without that child is skipped, and the search goes
                // on.
                foreach (XmlNode addAppenderNodes in nodes)
                {
                    if (addAppenderNodes?.Attributes == null)
                    {
                        throw new ArgumentException("Unable to update config file due to incorrect format: : ", file);
                    }
                    var nameAttr = addAppenderNodes.Attributes["name"];
                    if (nameAttr?.Value == loggerName)
                    {
                        var valueElement = addAppenderNodes[aspectName];
                        if (valueElement?.Attributes == null)
                        {
                            continue;
                        }
                        var valueAttr = valueElement.Attributes["value"];
                        valueAttr.Value = settings.GetValue(key);
                        break;
                    }
                }
            }

            SaveDocToFile(doc, file);
        }

        private void FlushLoggingConfigFile(XmlDocument doc, ConfigHelper settings, string file)
        {
            doc.Load(file);

            var appenderNodes = doc.SelectNodes("/configuration/log4net/appender");
            var rootNode = doc.SelectSingleNode("/configuration/log4net/root");

            if (appenderNodes == null || appenderNodes.Count == 0 || rootNode == null)
            {
                throw new ArgumentException("Unable to update config file due to incorrect format: ", file);
            }

            foreach (var tuple in settings.Keys)
            {
                var key = tuple.Item2;

                var settingIdPieces = key.Split('-');
                var loggerName = RemoveLevelSettingPrefix(file, settingIdPieces.First());
                var aspectName = settingIdPieces.Last();

                switch (aspectName)
                {
                    case "maximumFileSize":
                    case "maxSizeRollBackups":
                        foreach (XmlNode addAppenderNodes in appenderNodes)
                        {
                            if (addAppenderNodes?.Attributes == null)
                            {
                                throw new ArgumentException("Unable to update config file due to incorrect format: : ",
                                    file);
                            }
                            var nameAttr = addAppenderNodes.Attributes["name"];
                            if (nameAttr?.Value == loggerName)
                            {
                                var valueElement = addAppenderNodes[aspectName];
                                if (valueElement?.Attributes == null)
                                {
                                    continue;
                                }
                                var valueAttr = valueElement.Attributes["value"];
                                valueAttr.Value = settings.GetValue(key);
                                break;
                            }
                        }
                        break;

                    case "level":
                        // For this file, a "level" key always sets the root logger's level,
                        // whatever name its first piece carries.
                        var levelElement = rootNode["level"];
                        if (levelElement != null)
                        {
                            var valueAttr = levelElement.Attributes["value"];
                            valueAttr.Value = settings.GetValue(key);
                        }
                        break;

                    default:
                        throw new ArgumentException("Unable to set config item " + key + " in file. ", file);
                }
            }

            SaveDocToFile(doc, file);
        }

        /// <summary>
        /// Removes level setting prefix - Monitor or Service for level settings unique to them.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="loggerName"></param>
        /// <returns></returns>
        private static string RemoveLevelSettingPrefix(string file, string loggerName)
        {
            // This reverses CreateUniqueSettingKey. "ServiceRollingFile-level" splits into
            // "ServiceRollingFile" and "level", and the first piece comes back as "RollingFile" so
            // it can be matched against name attributes in the file.
            if (file.EndsWith(ConnectorServiceConfigFile, StringComparison.Ordinal))
            {
                loggerName = loggerName.Replace("Service", "");
            }
            if (file.EndsWith(ConnectorMonitorConfigFile, StringComparison.Ordinal))
            {
                loggerName = loggerName.Replace("Monitor", "");
            }
            if (file.EndsWith(CommunicationLibraryConfigFile, StringComparison.Ordinal))
            {
                loggerName = loggerName.Replace("Communication", "");
            }
            return loggerName;
        }

        /// <summary>
        /// Creates proper setting prefix - Monitor or Service for level and max file size settings.
        ///  The logging framework in common/logging parses the config settings to create db entries.  They have
        /// to be unique to get messages in the db corresponding to service/monitor.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        private static string CreateUniqueSettingKey(string file, string setting)
        {
            // This is the inverse of RemoveLevelSettingPrefix. For the service config,
            // "RollingFile-level" becomes "ServiceRollingFile-level". For the monitor config it
            // becomes "MonitorRollingFile-level". For any other file name, such as
            // EapLogConfigFile, the key is left as it was.
            var retKey = setting;

            if (file.EndsWith(ConnectorServiceConfigFile, StringComparison.Ordinal))
            {
                retKey = "Service" + retKey;
            }
            if (file.EndsWith(ConnectorMonitorConfigFile, StringComparison.Ordinal))
            {
                retKey = "Monitor" + retKey;
            }
            if (file.EndsWith(CommunicationLibraryConfigFile, StringComparison.Ordinal))
            {
                retKey = "Communication" + retKey;
            }
            return retKey;
        }

        private void FlushCommConfigFile(XmlDocument doc, ConfigHelper settings, string file)
        {
            doc.Load(file);

            var commSettingsNode = doc.SelectNodes("/configuration/userSettings/IXVEVO.Ralvidor.CommunicationLibrary.Settings/setting");
            var appenderNodes = doc.SelectNodes("/configuration/log4net/appender");
            var levelNode = doc.SelectSingleNode("/configuration/log4net/root/level");

            // The whole file is refused unless it has appenders, comm settings and a root level
            // with attributes. The ArgumentException is caught and logged by Flush.
            if (appenderNodes == null || appenderNodes.Count == 0 || commSettingsNode == null ||
                commSettingsNode.Count == 0 || levelNode?.Attributes == null)
            {
                throw new ArgumentException("Unable to update config file due to incorrect format: ", file);
            }

            foreach (var tuple in settings.Keys)
            {
                var key = tuple.Item2;

                // The flush side expects keys shaped as name-aspect. Only the first and last
                // '-'-separated pieces are used. A comm key with no '-', such as
                // "DefaultTimeoutMilliseconds", makes both pieces the whole key, so it lands in
                // the matching case.
                var settingIdPieces = key.Split('-');
                var loggerName = RemoveLevelSettingPrefix(file, settingIdPieces.First());
                var aspectName = settingIdPieces.Last();

                switch (aspectName)
                {
                    case "DefaultTimeoutMilliseconds":
                    case "DefaultNumberRetries":
                    case "DefaultPingTimeoutMilliseconds":
                        foreach (XmlNode commNode in commSettingsNode)
                        {
                            if (commNode.Attributes != null)
                            {
                                var nameAttr = commNode.Attributes["name"];
                                if (nameAttr.Value == aspectName)
                                {
                                    var valueElement = commNode["value"];
                                    if (valueElement == null)
                                    {
                                        break;
                                    }
                                    valueElement.InnerText = settings.GetValue(key);
                                    break;
                                }
                            }
                        }
                        break;

                    case "maximumFileSize":
                    case "maxSizeRollBackups":
                        foreach (XmlNode addAppenderNodes in appenderNodes)
                        {
                            if (addAppenderNodes?.Attributes == null)
                            {
                                throw new ArgumentException("Unable to update config file due to incorrect format: : ",
                                    file);
                            }
                            var nameAttr = addAppenderNodes.Attributes["name"];
                            if (nameAttr?.Value == loggerName)
                            {
                                var valueElement = addAppenderNodes[aspectName];
                                if (valueElement?.Attributes == null)
                                {
                                    continue;
                                }
                                var valueAttr = valueElement.Attributes["value"];
                                valueAttr.Value = settings.GetValue(key);
                                break;
                            }
                        }
                        break;

                    case "level":
                        // The comm file's level key always targets
                        // /configuration/log4net/root/level. The format check above guarantees
                        // that this node has attributes.
                        var valueAttr1 = levelNode.Attributes["value"];
                        valueAttr1.Value = settings.GetValue(key);
                        break;

                    default:
                        throw new ArgumentException("Unable to set config item " + key + " in file. ", file);
                }
            }

            SaveDocToFile(doc, file);
        }

        private void SaveDocToFile(XmlDocument doc, string file)
        {
            // Only UnauthorizedAccessException is swallowed here. Flush then still marks the file
            // as flushed. Any other exception goes up to Flush's handler, and the file stays
            // unmarked.
            try
            {
                // The file attributes are reset to Normal first, so a read-only file can be
                // overwritten by Save.
                File.SetAttributes(file, FileAttributes.Normal);
                doc.Save(file);
                Tracer.InfoMsg("Updated file: " + file + " with new settings.");
            }
            catch (UnauthorizedAccessException)
            {
                //this is not an exception this is expected behavior no one has a handle on the auxiliary config files on first pass so just keep trucking.
                Tracer.DebugMsg("Failed to get a handle on auxiliary config file; this is expected on first startup.");
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs object cleanup
        /// </summary>
        /// <param name="disposing">indicates whether object is being disposed or finalized</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (cancellationTokenSource != null)
                {
                    // The token source is cancelled before it is disposed. Setting the field to
                    // null makes a second Dispose skip it.
                    cancellationTokenSource.Cancel();
                    cancellationTokenSource.Dispose();
                    cancellationTokenSource = null;
                }
                // Clearing the singleton means the next Instance access builds a new object and
                // reloads every file from disk.
                instance = null;
            }
        }

        #endregion
    }
}
