using System;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client
{
    /// <summary>
    /// Represents PC Connected Network Connected ID
    /// </summary>
    [Serializable()]
    public class NetworkConnectedDeviceID : DeviceID
    {
        /// <summary>
        /// Adds no state of its own; the type only marks the identifier as belonging to a
        /// network-connected device.
        /// </summary>
        public NetworkConnectedDeviceID()
            : base()
        {
        }
    }
}
