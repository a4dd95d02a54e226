/*
 * Reads tuning values, mostly thread counts, from the shared ConfigurationHelper under
 * "component.item" keys, and writes the caller's default back whenever a key is absent so that
 * later reads find it in the configuration. One lazily created instance is shared, and its
 * constructor may seed a full set of defaults chosen by processor count when the configuration is
 * empty and a file exists at a fixed path. Integer reads are clamped to the range 1 to MAX_VALUE,
 * and boolean reads fall back to the default on any text that does not parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Core.Framework
{
    public class PerformanceTuningSettings
    {
        private ITracer tracer = null;
        private ConfigurationHelper configHelper = null;

        /// <summary>
        /// Upper bound that GetIntConfigItem applies to every integer it returns.
        /// </summary>
        private const int MAX_VALUE = 1024;  // Can be extended higher if necessary

        #region Singleton
        /// <summary>
        /// Takes the lock on every access, not only the first, so the instance is created exactly
        /// once even when threads race.
        /// </summary>
        public static PerformanceTuningSettings Instance
        {
            get
            {
                lock (_creationObject)
                {
                    if (_instance == null)
                    {
                        _instance = new PerformanceTuningSettings();
                    }
                    return _instance;
                }
            }
        }
        #endregion

        #region Constructor
        private PerformanceTuningSettings()
        {
            tracer = InstrumentationFactory.CreateTracer(typeof(PerformanceTuningSettings));
            configHelper = ConfigurationHelper.Instance;

            // Seeding happens only when both conditions hold; if the configuration already has
            // entries, the stored values are left alone.
            if (configHelper.HasEntries == false && 
                File.Exists(@"C:\creatperf.file"))
            {
                //No test anywhere writes to the config file and then also 
                //uses the values that is writes to for its tests to run.
                //The reason for this is that it is difficult to verify the sanity
                //of the default value and thus through these we would be exposing
                //untested code to production use.  So the following line is actually
                //softcoding a vaue that has not been tested on that machine which is supposed to
                //be the best configuration.  This is by design as we are optimizing already
                //existing and tested tunable values are highly sensitive to machine configuration.
                //SO write config file and check result on problematic system before sending to production.
                Dictionary<string, string> defaultSettings = new TwoCoreDefaultSettings();
                // Picks the set by core count: 8 or more uses EightCore, 4 to 7 uses FourCore, and
                // 1 to 3 keeps TwoCore; for example, 6 cores passes only the second test and gets
                // FourCore.
                int procCnt = Environment.ProcessorCount;
                if (procCnt > 7)
                    defaultSettings = new EightCoreDefaultSettings();
                if (procCnt < 8 && procCnt > 3)
                    defaultSettings = new FourCoreDefaultSettings();

                foreach (string key in defaultSettings.Keys)
                {
                    SetConfigItem(key, defaultSettings[key]);
                }
            }            
        }
        #endregion

        #region Configuration Extraction Methods
        /// <summary>
        /// Returns the stored string for componentName + "." + itemName, or itemDefault; an item
        /// that is missing, is not a ConfigurationItemString, or whose lookup throws counts as
        /// absent, and in every absent case the default is written back under the full name.
        /// </summary>
        public string GetConfigItem(
            string componentName,
            string itemName,
            string itemDefault)
        {
            string retVal = itemDefault;
            bool itemExists = false;
            string fullQualifiedName = componentName + "." + itemName;
            try
            {
                
                // The as cast yields null for an item that is not a string item, which is then
                // treated the same as a missing one.
                ConfigurationItemString configItemStr =
                configHelper.GetConfigurationItem(fullQualifiedName, null) as
                    ConfigurationItemString;

                if (configItemStr != null)
                {
                    itemExists = true;
                    retVal = configItemStr.StringValue;
                }            
            }
            catch(Exception)
            {
                retVal = itemDefault;
            }

            if (!itemExists)
            {
                SetConfigItem(fullQualifiedName, retVal);
            }

            tracer.Debug("GetConfigItem() - Returning value \"{0}\" for {1} (default value was \"{2}\")",
                retVal, fullQualifiedName, itemDefault);
            return retVal;
        }

        /// <summary>
        /// Failures are logged as warnings and swallowed, so neither the constructor nor
        /// GetConfigItem ever sees a write error.
        /// </summary>
        private void SetConfigItem(string itemName, string itemValue)
        {
            try
            {
                ConfigurationItemString configItemStr = new ConfigurationItemString(itemName, null);
                configItemStr.StringValue = itemValue;
                configHelper.SetConfigurationItem(configItemStr);
            }
            catch (Exception ex)
            {
                tracer.Warning("SetConfigItem - Exception trying to set {0} in config file", itemName, ex);
            }
        }

        /// <summary>
        /// Falls back to defaultVal on unparsable text and then clamps, so the default is clamped
        /// too: "0" gives 1, "5000" gives 1024, and "abc" with a default of 50 gives 50.
        /// </summary>
        public int GetIntConfigItem(
            string componentName, string itemName, int defaultVal)
        {
            int retVal = defaultVal;
            if (!Int32.TryParse(GetConfigItem(componentName, itemName, defaultVal.ToString()), out retVal))
                retVal = defaultVal;

            if (retVal < 1)
                retVal = 1;
            else if (retVal > MAX_VALUE)
                retVal = MAX_VALUE;

            return retVal;
        }

        /// <summary>
        /// Boolean.TryParse accepts only "true" or "false" in any letter case, so "1" or "yes"
        /// returns defaultVal; an absent key is written back as "True" or "False".
        /// </summary>
        public bool GetBoolConfigItem(
            string componentName, string itemName, bool defaultVal)
        {
            bool retVal = defaultVal;
            if (!Boolean.TryParse(GetConfigItem(componentName, itemName, defaultVal.ToString()), out retVal))
                retVal = defaultVal;
            return retVal;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Lock object that guards creation of _instance in Instance.
        /// </summary>
        private static object _creationObject = new object();
        private static PerformanceTuningSettings _instance = null;
        #endregion

        #region Default configuration values
        /// <summary>
        /// Keys must match the "component.item" names that GetConfigItem builds for the values to
        /// take effect; every value here is lower than in the four-core and eight-core sets.
        /// </summary>
        private class TwoCoreDefaultSettings : Dictionary<string,string>
        {
            internal TwoCoreDefaultSettings()
            {
                Add("DevicePollingReceiver.NumManualPollerThreads", "25");
                Add("NotificationManager.NumNotificationThreads", "50");
                Add("DavEmailNotifierComponent.Threads", "50");
                Add("DavSnmpTrapGenerator.Threads", "50");
                Add("DavAlertL2FComponent.Threads", "25");
                Add("DiscoveryMethodIpRange.PingThreadCount", "100");
                Add("DiscoveryManager.NumResolverThreads", "25");
                Add("MoabDevice.MoabThreadPoolSize", "50");
                Add("MoabDevice.MaxConcurrentThreadsInResolution", "25");
                Add("AlertSubscriptionTask.ConcurrentSubscriptions", "15");
            }
        }
        /// <summary>
        /// Same keys as the two-core set, each with a higher value.
        /// </summary>
        private class FourCoreDefaultSettings: Dictionary<string,string>
        {
            internal FourCoreDefaultSettings()
            {
                Add("DevicePollingReceiver.NumManualPollerThreads", "100");
                Add("NotificationManager.NumNotificationThreads", "200");
                Add("DavEmailNotifierComponent.Threads", "100");
                Add("DavSnmpTrapGenerator.Threads", "100");
                Add("DavAlertL2FComponent.Threads", "50");
                Add("DiscoveryMethodIpRange.PingThreadCount", "200");
                Add("DiscoveryManager.NumResolverThreads", "75");
                Add("MoabDevice.MoabThreadPoolSize", "150");
                Add("MoabDevice.MaxConcurrentThreadsInResolution", "50");
                Add("AlertSubscriptionTask.ConcurrentSubscriptions", "25");
            }
        }
        /// <summary>
        /// Identical to FourCoreDefaultSettings except for
        /// AlertSubscriptionTask.ConcurrentSubscriptions, which is 50 rather than 25.
        /// </summary>
        private class EightCoreDefaultSettings: Dictionary<string,string>
        {
            internal EightCoreDefaultSettings()
            {
                Add("DevicePollingReceiver.NumManualPollerThreads", "100");
                Add("NotificationManager.NumNotificationThreads", "200");
                Add("DavEmailNotifierComponent.Threads", "100");
                Add("DavSnmpTrapGenerator.Threads", "100");
                Add("DavAlertL2FComponent.Threads", "50");
                Add("DiscoveryMethodIpRange.PingThreadCount", "200");
                Add("DiscoveryManager.NumResolverThreads", "75");
                Add("MoabDevice.MoabThreadPoolSize", "150");
                Add("MoabDevice.MaxConcurrentThreadsInResolution", "50");
                Add("AlertSubscriptionTask.ConcurrentSubscriptions", "50");
            }
        }
        #endregion
    }
}
