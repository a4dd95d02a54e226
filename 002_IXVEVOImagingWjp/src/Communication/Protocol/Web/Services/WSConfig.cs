/*
 * Reads and writes the ITransfer web service binding settings as strings in the process-wide
 * ConfigurationHelper store: the open, close, send and receive timeouts and the maximum received
 * message size. Each getter and setter pair shares one private key constant, so the matching
 * getter looks up a value under the same key its setter wrote it to. Values are written as decimal
 * text and parsed back to int when read. A missing entry or missing text makes the getter throw
 * ConfigurationException instead of returning a default.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    /// <summary>
    /// WS Common configuration class. Contains low level configuration attributes applicable to web service communication.
    /// </summary>
    public static class WSConfig
    {
        #region ITransfer Binding Configuration Parameters
        /// <summary>
        /// Overrideable default ITransfer WCF Binding OpenTimeout value
        /// </summary>
        private const string BINDING_OPEN_TIMEOUT_NAME = "ITransfer.BindingOpenTimeout";

        /// <summary>
        /// Overrideable default ITransfer WCF Binding CloseTimeout value
        /// </summary>
        private const string BINDING_CLOSE_TIMEOUT_NAME = "ITransfer.BindingCloseTimeout";

        /// <summary>
        /// Overrideable default ITransfer WCF Binding SendTimeout value
        /// </summary>
        private const string BINDING_SEND_TIMEOUT_NAME = "ITransfer.BindingSendTimeout";

        /// <summary>
        /// Overrideable default ITransfer WCF Binding ReceiveTimeout value
        /// </summary>
        private const string BINDING_RECEIVE_TIMEOUT_NAME = "ITransfer.BindingReceiveTimeout";

        /// <summary>
        /// Overrideable default ITransfer WCF Binding MaxReceivedMessageSize value
        /// </summary>
        private const string BINDING_MAX_RECEIVED_MSG_SIZE_NAME = "ITransfer.BindingMaxReceivedMessageSize";

        /// <summary>
        /// Fetches the entry by key from the singleton helper and casts it to
        /// ConfigurationItemString, so an entry of another type throws InvalidCastException. A
        /// stored "30" returns 30. Text that is not an integer throws FormatException, and text
        /// outside the int range throws OverflowException.
        /// </summary>
        public static int GetBindingOpenTimeout(String configXmlFileName)
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(BINDING_OPEN_TIMEOUT_NAME);
            // Both checks are needed because Convert.ToInt32 turns a null string into 0, which
            // would hide a missing setting behind a zero timeout.
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Builds a fresh item for the key with a null value, then sets its text to the decimal
        /// form of timeout (60 becomes "60") and passes it to the helper. No range check is made,
        /// so 0 or negative values are stored as given.
        /// </summary>
        public static void SetBindingOpenTimeout(int timeout, String configXmlFileName)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(BINDING_OPEN_TIMEOUT_NAME, null);
            item.StringValue = timeout.ToString();
            configHelper.SetConfigurationItem(item);
        }

        /// <summary>
        /// Uses the same lookup, null checks and parse failures as GetBindingOpenTimeout, under the
        /// close-timeout key.
        /// </summary>
        public static int GetBindingCloseTimeout(String configXmlFileName)
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(BINDING_CLOSE_TIMEOUT_NAME);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Writes the close timeout as decimal text under the key that GetBindingCloseTimeout
        /// reads.
        /// </summary>
        public static void SetBindingCloseTimeout(int timeout, String configXmlFileName)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(BINDING_CLOSE_TIMEOUT_NAME, null);
            item.StringValue = timeout.ToString();
            configHelper.SetConfigurationItem(item);
        }

        /// <summary>
        /// Uses the same lookup and failure rules as the other getters, under the send-timeout key.
        /// </summary>
        public static int GetBindingSendTimeout(String configXmlFileName)
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(BINDING_SEND_TIMEOUT_NAME);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Writes the send timeout as decimal text under the key that GetBindingSendTimeout reads.
        /// </summary>
        public static void SetBindingSendTimeout(int timeout, String configXmlFileName)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(BINDING_SEND_TIMEOUT_NAME, null);
            item.StringValue = timeout.ToString();
            configHelper.SetConfigurationItem(item);
        }

        /// <summary>
        /// Uses the same lookup and failure rules as the other getters, under the receive-timeout
        /// key.
        /// </summary>
        public static int GetBindingReceiveTimeout(String configXmlFileName)
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(BINDING_RECEIVE_TIMEOUT_NAME);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Writes the receive timeout as decimal text under the key that GetBindingReceiveTimeout
        /// reads.
        /// </summary>
        public static void SetBindingReceiveTimeout(int timeout, String configXmlFileName)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(BINDING_RECEIVE_TIMEOUT_NAME, null);
            item.StringValue = timeout.ToString();
            configHelper.SetConfigurationItem(item);
        }

        /// <summary>
        /// Because the size is parsed as an int, a stored value above 2147483647 throws
        /// OverflowException rather than being accepted as a larger limit.
        /// </summary>
        public static int GetBindingMaxReceivedMessageSize(String configXmlFileName)
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(BINDING_MAX_RECEIVED_MSG_SIZE_NAME);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Writes msgSize as decimal text (65536 becomes "65536") with no check for zero or
        /// negative sizes.
        /// </summary>
        public static void SetBindingMaxReceivedMessageSize(int msgSize, String configXmlFileName)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(BINDING_MAX_RECEIVED_MSG_SIZE_NAME, null);
            item.StringValue = msgSize.ToString();
            configHelper.SetConfigurationItem(item);
        }
        #endregion
    }
}
