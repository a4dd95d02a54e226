using System;
using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client
{
    /// <summary>
    /// Derived from DiscoveryNodeResolved, this class is constructed when a device is resolved.
    /// The difference between this class and the DiscoveryNodeEventResolved class is it contains
    /// extra member fields that are specific to a device.  An example of this is what SNMPv3 credentials
    /// we used to resolve the device et. al.
    /// </summary>
    [Serializable]
    public class EventDiscoveryDeviceResolved : Discovery.Client.EventDiscoveryNodeResolved
    {
        /// <summary>
        /// Holds the same node that was handed to the base, typed as DeviceNode.
        /// </summary>
        private DeviceNode resolvedDeviceNode;
        public DeviceNode ResolvedDeviceNode { get { return resolvedDeviceNode; } }
        /// <summary>
        /// Constructor requires both a populated resolvedDevice and a populated credential list.  Even though this is initiated by a passive event process
        /// these are the credentials that were used to resolve the device because this information is needed by future consumers of the event.
        /// </summary>
        /// <param name="resolvedDevice">A populated device node.</param>
        /// <param name="credentials">The credential list used to begin the resolution on this device.</param>
        public EventDiscoveryDeviceResolved(DeviceNode resolvedDevice, CredentialList credentials)
            : base(resolvedDevice, credentials)
        {
            // The null check runs after the base constructor has already received the node, so the
            // base sees a null node first.
            if (resolvedDevice == null)
                throw new Discovery.Client.DiscoveryException("Resolved Device cannot be null");
            resolvedDeviceNode = resolvedDevice;
        }
    }

    /// <summary>
    /// Derived from EventDiscoveryDeviceResolved, this class is constructed when a PC connected
    /// device is resolved. The only difference between this class and the EventDeviceResolved is
    /// it contains extra member fields that are specific to a PC connected device.  An example
    /// of these fields are the device USB ports et. al.
    /// </summary>
    [Serializable]
    public class EventDiscoveryPcConnectedDeviceResolved : EventDiscoveryDeviceResolved
    {
        private PcConnectedDeviceNode resolvedPcConnectedDeviceNode;
        public PcConnectedDeviceNode ResolvedPcConnectedDeviceNode
        {
            get { return resolvedPcConnectedDeviceNode; }
        }
        /// <summary>
        /// Constructor requires both a populated resolvedPcConnectedDeviceNode and a populated credential list.
        /// Even though this is initiated by a passive event process these are the credentials that were
        /// used to resolve the device because this information is needed by future consumers of the event.
        /// </summary>
        /// <param name="resolvedPcConnectedDeviceNode">A populated pcConnectedDevice node.</param>
        /// <param name="credentials">The credential list used to begin the resolution on this device.</param>
        public EventDiscoveryPcConnectedDeviceResolved(PcConnectedDeviceNode resolvedPcConnectedDeviceNode, CredentialList credentials)
            : base(resolvedPcConnectedDeviceNode, credentials)
        {
            // As in the parent, the base constructor runs before this null check.
            if (resolvedPcConnectedDeviceNode == null)
                throw new Discovery.Client.DiscoveryException("Resolved PC Connected Device cannot be null");
            this.resolvedPcConnectedDeviceNode = resolvedPcConnectedDeviceNode;
        }
    }
}
