/*
 * Keeps two on/off discovery settings, SNMPv3 and large-subnet discovery, in string configuration
 * items reached through ConfigurationHelper.Instance. The constructor reads each item and, where
 * reading throws a ConfigurationException because the item is absent or not a boolean, writes its
 * default so later reads succeed. GetProtocol re-reads the configuration on every call, and
 * SetProtocol updates the field and writes the item, so a value changed in the configuration is
 * seen on the next get. IsValidIPv6Address is a separate check on address text.
 */
using IXVEVO.Imaging.Wjp.Discovery.Client;
using System;
using System.Net;
using System.Net.Sockets;

namespace IXVEVO.Imaging.Wjp.Discovery.Manager
{
    public class ProtocolHelper
    {
        /// <summary>
        /// These mirror the last value read or written for each setting; GetProtocol refreshes them
        /// from the configuration before returning.
        /// </summary>
        private bool snmpv3Enabled = false;
        private bool largeSubnetDiscovery = false;
        /// <summary>
        /// Defaults written when the configuration has no usable value: SNMPv3 on, large-subnet
        /// discovery off.
        /// </summary>
        private const bool DEFAULT_SNMPV3_ENABLED = true;
        private const bool DEFAULT_LARGE_SUBNET_DISCOVERY = false;

        public ProtocolHelper()
        {
            try
            {
                snmpv3Enabled = this.GetConfig(Protocol.SnmpV3);
            }
            catch(IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationException)
            {
                // Create the default entry in DiscoverySettings.config.xml.
                // When the user chooses to change the setting from this.SetProtocol(), the updated setting will be persisted to the ini file.
                snmpv3Enabled = DEFAULT_SNMPV3_ENABLED;
                this.SetProtocol(Protocol.SnmpV3, snmpv3Enabled);
            }

            try
            {
                largeSubnetDiscovery = this.GetConfig(Protocol.LargeSubnetDiscovery);
            }
            catch (IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationException)
            {
                // Create the default entry in DiscoverySettings.config.xml.
                // When the user chooses to change the setting from this.SetProtocol(), the updated setting will be persisted to the ini file.
                largeSubnetDiscovery = DEFAULT_LARGE_SUBNET_DISCOVERY;
                this.SetProtocol(Protocol.LargeSubnetDiscovery, largeSubnetDiscovery);
            }
        }


        /// <summary>
        /// Unlike the constructor, this doesn't catch ConfigurationException, so a missing or
        /// unparseable item throws to the caller; a Protocol value other than the two handled
        /// returns false.
        /// </summary>
        public bool GetProtocol(Protocol protocol)
        {
            bool returnValue = false;

            switch (protocol) 
            {
                case Protocol.SnmpV3:
                    snmpv3Enabled = this.GetConfig(Protocol.SnmpV3);
                    returnValue = snmpv3Enabled;
                    break;
                case Protocol.LargeSubnetDiscovery:
                    largeSubnetDiscovery = this.GetConfig(Protocol.LargeSubnetDiscovery);
                    returnValue = largeSubnetDiscovery;
                    break;
            }

            return returnValue;
        }


        /// <summary>
        /// Protocol values other than SnmpV3 and LargeSubnetDiscovery are ignored and nothing is
        /// written.
        /// </summary>
        public void SetProtocol(Protocol protocol, bool enabled)
        {

            switch (protocol)
            {
                case Protocol.SnmpV3:
                    snmpv3Enabled = enabled;
                    this.SetConfig(Protocol.SnmpV3, snmpv3Enabled);
                    break;
                case Protocol.LargeSubnetDiscovery:
                    largeSubnetDiscovery = enabled;
                    this.SetConfig(Protocol.LargeSubnetDiscovery, largeSubnetDiscovery);
                    break;
            }

        }

        private void SetConfig(Protocol protocol, bool enabled) 
        {
            IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper hlprConfig = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper.Instance;

            IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationItemString configItem = null;

            // Write out an updated configuration item according to the type of variable (snmpv3 or large_subnet)
            switch (protocol)
            {
                case Protocol.SnmpV3:
                    configItem = new IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationItemString("DiscoveryManagerComponent.Snmpv3Enabled", null);
                    // bool.ToString yields "True" or "False", which Convert.ToBoolean in GetConfig
                    // reads back, so a value written here round-trips.
                    configItem.StringValue = enabled.ToString();
                    hlprConfig.SetConfigurationItem(configItem);
                    break;
                case Protocol.LargeSubnetDiscovery: 
                    configItem = new IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationItemString("DiscoveryManagerComponent.LargeSubnetDiscovery", null);
                    configItem.StringValue = enabled.ToString();
                    hlprConfig.SetConfigurationItem(configItem);
                    break;
            }



        }

        /// <summary>
        /// Each handled setting either returns a parsed value or throws ConfigurationException; a
        /// null item or null string counts as not set, and the false start value is returned only
        /// for a Protocol value outside the two cases.
        /// </summary>
        private bool GetConfig (Protocol protocol) 
        {
            IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper hlprConfig = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationHelper.Instance;
            bool returnValue = false;
            IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationItemString configItem = null;

            switch (protocol)
            {
                case Protocol.SnmpV3:

                    configItem = (IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationItemString) hlprConfig.GetConfigurationItem("DiscoveryManagerComponent.Snmpv3Enabled");  
                    if (configItem != null && configItem.StringValue != null)
                    {
                        try
                        {
                            // Convert.ToBoolean accepts "true" or "false" in any letter case,
                            // ignoring surrounding white space; "yes", "1" or an empty string
                            // throw FormatException, which is rethrown here as
                            // ConfigurationException.
                            returnValue = Convert.ToBoolean(configItem.StringValue);
                        }
                        catch (Exception)
                        {
                            throw new IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationException("DiscoveryManagerComponent.Snmpv3Enabled value expected from DiscoverySettings.config.xml are either true or false");
                        }
                    }
                    else
                    {
                        throw new IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationException("Snmpv3Enabled Not Set");
                    }
                    break;
                case Protocol.LargeSubnetDiscovery:
                    configItem = (IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationItemString)hlprConfig.GetConfigurationItem("DiscoveryManagerComponent.LargeSubnetDiscovery");
                    if (configItem != null && configItem.StringValue != null)
                    {
                        try
                        {
                            returnValue = Convert.ToBoolean(configItem.StringValue);
                        }
                        catch (Exception)
                        {
                            throw new IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationException("DiscoveryManagerComponent.LargeSubnetDiscovery value expected from DiscoverySettings.config.xml are either true or false");
                        }
                    }
                    else
                    {
                        throw new IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationException("LargeSubnetDiscovery Not Set");
                    }
                  break;
            }

            return returnValue;
        }

        public bool IsValidIPv6Address(string ipAddress)
        {
            IPAddress address;

            return
                IPAddress.TryParse(ipAddress, out address) &&
                address.AddressFamily == AddressFamily.InterNetworkV6;

        }        
    }
}
