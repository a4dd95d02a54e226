/*
 * Reads and writes named settings through ConfigurationHelper, storing every value as a string
 * item and converting it to int, bool or TimeSpan on read. Each getter looks the item up by name;
 * when nothing is stored it writes the caller's default back and returns it, so later reads find a
 * stored value. A stored value that fails to parse falls back to the default, and only the
 * TimeSpan getter also rewrites that entry.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication
{
    public class CommunicationSettings
    {
        private string compName;
        private ConfigurationHelper helper;

        private CommunicationSettings()
        {
        }

        public CommunicationSettings(string componentName):this()
        {
            compName = componentName;
            helper = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper.Instance;
        }

        public string GetStringSetting(string itemName, string defaultValue)
        {
            // The cast assumes any item stored under this name is a ConfigurationItemString; a
            // null result means the name has not been stored yet.
            ConfigurationItemString item = (ConfigurationItemString)helper.GetConfigurationItem(itemName);
            if (item == null)
            {
                SetSetting(itemName, defaultValue);
                return defaultValue;
            }
            return item.StringValue;
        }

        public int GetIntSetting(string itemName, int defaultValue)
        {
            ConfigurationItemString item = (ConfigurationItemString)helper.GetConfigurationItem(itemName);
            if (item == null)
            {
                SetSetting(itemName, defaultValue);
                return defaultValue;
            }

            int returnValue;
            // A stored value that is not an integer, e.g. "15s", makes TryParse fail, so the
            // default is returned and the stored entry is left as it is.
            if (int.TryParse(item.StringValue, out returnValue))
            {
                return returnValue;
            }
            return defaultValue;
        }

        public bool GetBooleanSetting(string itemName, bool defaultValue)
        {
            ConfigurationItemString item = (ConfigurationItemString)helper.GetConfigurationItem(itemName);
            if (item == null)
            {
                SetSetting(itemName, defaultValue);
                return defaultValue;
            }

            bool returnValue;
            // bool.TryParse ignores case, so both "True" as written by SetSetting(bool) and
            // "false" parse; any other text yields the default.
            if (bool.TryParse(item.StringValue, out returnValue))
            {
                return returnValue;
            }
            return defaultValue;
        }

        public TimeSpan GetTimeSpanSetting(string itemName, TimeSpan defaultValue)
        {
            ConfigurationItemString item = (ConfigurationItemString)helper.GetConfigurationItem(itemName);

            if (item == null)
            {
                SetSetting(itemName, defaultValue);
                return defaultValue;
            }
            try
            {
                // SetSetting(TimeSpan) writes TimeSpan.ToString output, e.g. 15 seconds as
                // "00:00:15", which TimeSpan.Parse reads back.
                return TimeSpan.Parse(item.StringValue);
            }
            catch (SystemException)
            {
                //we have a non properly formatted timespan in there
                //we want to overwrite it, so the next time we will already
                //have it in a right format. No reason to keep hitting
                //the bad entry every time we read this setting
                SetSetting(itemName, defaultValue);
            }
            // Reached only after a parse failure, once the default has been written back.
            return defaultValue;
        }

        public void SetSetting(string itemName, TimeSpan itemValue)
        {
            SetSetting(itemName, itemValue.ToString());
        }

        public void SetSetting(string itemName, string itemValue)
        {
            // Every typed SetSetting overload ends here: the value is turned into text first and
            // handed to the helper as a new string item.
            ConfigurationItemString item = new ConfigurationItemString(itemName, null);
            item.StringValue = itemValue;
            helper.SetConfigurationItem(item);
        }

        public void SetSetting(string itemName, int itemValue)
        {
            SetSetting(itemName, itemValue.ToString());
        }

        public void SetSetting(string itemName, bool itemValue)
        {
            SetSetting(itemName, itemValue.ToString());
        }
    }
}
