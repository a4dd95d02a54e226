using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client
{
    /// <summary>
    /// Event for discovery to be fired when PC Connected Device gets resolved.
    /// </summary>
    [Serializable()]
    public class EventDiscoverySnmpPcConnectedDeviceResolved : EventDiscoveryPcConnectedDeviceResolved
    {
        /// <summary>
        /// Stays null only until the constructor runs; the constructor throws rather than storing
        /// null, so a constructed event always holds a node here.
        /// </summary>
        private PcConnectedDeviceNode resolvedSnmpPcConnectedDeviceNode = null;

        /// <summary>
        /// Returns Resolved SNMP PC  Connected Device Node.
        /// </summary>
        public PcConnectedDeviceNode ResolvedSnmpPcConnectedDeviceNode
        {
            get
            {
                return this.resolvedSnmpPcConnectedDeviceNode;
            }
        }

        /// <summary>
        /// Intializes EventDiscoveryPcConnectedDeviceResolved.
        /// </summary>
        /// <param name="resolvedSnmpPcConnectedDeviceNode">Resolved SNMP P Connected Device Node.</param>
        /// <param name="credentials">PC Connected Devices credentials.</param>
        /// <exception cref="DiscoveryException">Throws exception if resolved PC Connected Device node is null.</exception>
        public EventDiscoverySnmpPcConnectedDeviceResolved(PcConnectedDeviceNode resolvedSnmpPcConnectedDeviceNode, CredentialList credentials) : base(resolvedSnmpPcConnectedDeviceNode, credentials)
        {
            // The base constructor has already run with the same node before this check, so a null
            // node reaches the base class before DiscoveryException is thrown.
            if (resolvedSnmpPcConnectedDeviceNode == null)
            {
                throw new DiscoveryException("Resolved PC Connected Device cannot be null");
            }
            else
            {
                // Kept in a field of this subclass as well as being passed to the base, so the
                // SNMP-specific getter can return it without a cast.
                this.resolvedSnmpPcConnectedDeviceNode = resolvedSnmpPcConnectedDeviceNode;
            }
        }
    }

    /// <summary>
    /// Event for discovery to be fired when Wmi PC Connected Device gets resolved.
    /// </summary>
   [Serializable()]
    public class EventDiscoveryWmiPcConnectedDeviceResolved : EventDiscoveryPcConnectedDeviceResolved
    {
        /// <summary>
        /// Never null once construction succeeds, because the constructor throws on a null node.
        /// </summary>
        private PcConnectedDeviceNode resolvedWmiPcConnectedDeviceNode = null;

        /// <summary>
        /// Returns Resolved Wmi PC  Connected Device Node.
        /// </summary>
        public PcConnectedDeviceNode ResolvedWmiPcConnectedDeviceNode
        {
            get
            {
                return this.resolvedWmiPcConnectedDeviceNode;
            }
        }

        /// <summary>
        /// Intializes EventDiscoveryWmiPcConnectedDeviceResolved.
        /// </summary>
        /// <param name="resolvedWmiPcConnectedDeviceNode">Resolved Wmi PC Connected Device Node.</param>
        /// <param name="credentials">PC Connected Devices credentials.</param>
        /// <exception cref="DiscoveryException">Throws exception if resolved PC Connected Device node is null.</exception>
        public EventDiscoveryWmiPcConnectedDeviceResolved(PcConnectedDeviceNode resolvedWmiPcConnectedDeviceNode, CredentialList credentials) : base(resolvedWmiPcConnectedDeviceNode, credentials)
        {
            // Runs after the base constructor has already received the node, so the base class
            // sees a null node before this throw.
            if (resolvedWmiPcConnectedDeviceNode == null)
            {
                throw new DiscoveryException("Resolved PC Connected Device cannot be null");
            }
            else
            {
                this.resolvedWmiPcConnectedDeviceNode = resolvedWmiPcConnectedDeviceNode;
            }
        }
    }

    /// <summary>
    /// Event for discovery to be fired when WebService PC Connected Device is resolved.
    /// </summary>
   [Serializable()]
    public class EventDiscoveryWsPcConnectedDeviceResolved : EventDiscoveryPcConnectedDeviceResolved
    {
        /// <summary>
        /// Never null after construction; the constructor rejects a null node.
        /// </summary>
        private PcConnectedDeviceNode resolvedWSPcConnectedDeviceNode = null;

        /// <summary>
        /// Returns Resolved Web Service PC  Connected Device Node.
        /// </summary>
        public PcConnectedDeviceNode ResolvedWSPcConnectedDeviceNode
        {
            get
            {
                return this.resolvedWSPcConnectedDeviceNode;
            }
        }

          /// <summary>
        /// Initializes EvenDiscoveryWSPcConnectedDeviceResolved
        /// </summary>
        /// <param name="resolvedWSPcConnectedDeviceNode">Resolved Web Service PC Connected Device Node</param>
        /// <param name="credentials">PC Connected Device Credentials.</param>
        /// <exception cref="DiscoveryException">Throws exception if resolved PC Connected Device node is null.</exception>
        public EventDiscoveryWsPcConnectedDeviceResolved(PcConnectedDeviceNode resolvedWSPcConnectedDeviceNode, CredentialList credentials) : base(resolvedWSPcConnectedDeviceNode, credentials)
        {
            // Same order as the other resolved events: the base runs first and this null check
            // follows it.
            if (resolvedWSPcConnectedDeviceNode == null)
            {
                throw new DiscoveryException("Resolved PC Connected Device cannot be null");
            }
            else
            {
                this.resolvedWSPcConnectedDeviceNode = resolvedWSPcConnectedDeviceNode;
            }
        }
    }
}
