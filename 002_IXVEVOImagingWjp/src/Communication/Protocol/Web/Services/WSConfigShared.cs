/*
 * Holds shared WS-Discovery settings: a fixed TTL plus four integer values kept as text in the
 * ConfigurationHelper singleton. The four values are the socket buffer size, the number of probe
 * transmissions, the probe retransmission delay and the probe receive timeout. Each setter writes
 * an item under a private key, and the matching getter reads that key back and parses it to int. A
 * getter throws ConfigurationException when the key has no entry or its text is null. Every
 * accessor is static, so callers use the class without creating an instance.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    public sealed class WSConfigShared
    {
        public WSConfigShared()
        {
        }

        #region Properties
        private static string configXmlFileName = typeof(WSConfigShared).FullName;

        private const int DEFAULT_TTL = 4; /* 1 equals link local, 32 equals site local, 255 equals global */

        /// <summary>
        /// Returns the compile-time constant 4 and never consults the configuration store.
        /// </summary>
        public static int GetTtl()
        {
            return WSConfigShared.DEFAULT_TTL;
        }

        public static void SetTtl(int ttl)
        {
        }
        #endregion

        #region Discovery Config Member Variables

        private const string WS_DISCOVERY_SOCKET_BUFFER_SIZE = "WSConfigShared.WsDiscoverySocketBufferSize";

        /// <summary>
        /// Casts the fetched entry to ConfigurationItemString, so a different item type throws
        /// InvalidCastException. The null checks stop Convert.ToInt32 from silently turning a
        /// missing value into 0. Non-numeric text throws FormatException.
        /// </summary>
        public static int GetWSDiscoverySocketBufferSize()
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(WS_DISCOVERY_SOCKET_BUFFER_SIZE);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Creates a new item with a null value, then sets its text to the decimal buffer size
        /// (8192 becomes "8192") before handing it to the helper.
        /// </summary>
        public static void SetWSDiscoverySocketBufferSize(int bufferSize)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(WS_DISCOVERY_SOCKET_BUFFER_SIZE, null);
            item.StringValue = bufferSize.ToString();
            configHelper.SetConfigurationItem(item);
        }
        
        private const String NUMBER_PROBE_TRANSMISSIONS = "WSConfigShared.NumProbeTransmissions";

        /// <summary>
        /// Reads the probe transmission count under the same rules as the buffer size: a missing
        /// value throws ConfigurationException and bad text throws a parse exception.
        /// </summary>
        public static int GetNumberProbeTransmissions()
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(NUMBER_PROBE_TRANSMISSIONS);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Stores the count as text without checking it, so 0 or a negative count is written as
        /// given.
        /// </summary>
        public static void SetNumberProbeTransmissions(int numberProbeTransmissions)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(NUMBER_PROBE_TRANSMISSIONS, null);
            item.StringValue = numberProbeTransmissions.ToString();
            configHelper.SetConfigurationItem(item);
        }

        private const String PROBE_RETRANSMISSION_DELAY = "WSConfigShared.RetransmissionDelay";

        /// <summary>
        /// Reads the retransmission delay under the same lookup and failure rules as the other
        /// discovery getters.
        /// </summary>
        public static int GetProbeRetransmissionDelay()
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(PROBE_RETRANSMISSION_DELAY);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Writes the delay as decimal text under the key that GetProbeRetransmissionDelay reads.
        /// </summary>
        public static void SetProbeRetransmissionDelay(int retransmissionDelay)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(PROBE_RETRANSMISSION_DELAY, null);
            item.StringValue = retransmissionDelay.ToString();
            configHelper.SetConfigurationItem(item);
        }

        private const String PROBE_RECEIVE_TIMEOUT = "WSConfigShared.ReceiveTimeout";

        /// <summary>
        /// Reads the probe receive timeout under the same lookup and failure rules as the other
        /// discovery getters.
        /// </summary>
        public static int GetProbeReceiveTimeout()
        {
            ConfigurationItemString item = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(PROBE_RECEIVE_TIMEOUT);
            if (item != null && item.StringValue != null)
                return Convert.ToInt32(item.StringValue);
            else
                throw new ConfigurationException();
        }

        /// <summary>
        /// Writes the timeout as decimal text under the key that GetProbeReceiveTimeout reads.
        /// </summary>
        public static void SetProbeReceiveTimeout(int receiveTimeout)
        {
            ConfigurationHelper configHelper = ConfigurationHelper.Instance;
            ConfigurationItemString item = new ConfigurationItemString(PROBE_RECEIVE_TIMEOUT, null);
            item.StringValue = receiveTimeout.ToString();
            configHelper.SetConfigurationItem(item);
        }
        #endregion
    }
}
