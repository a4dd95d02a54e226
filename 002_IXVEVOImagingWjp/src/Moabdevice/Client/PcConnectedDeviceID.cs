using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client
{
    /// <summary>
    /// Represents PC  Connected PC Connected ID
    /// </summary>
    [Serializable()]
    public class PCConnectedDeviceID : DeviceID
    {
        /// <summary>
        /// Adds no state; the type only marks the identifier as belonging to a PC-connected device.
        /// </summary>
        public PCConnectedDeviceID()
            : base()
        {
        }
    }
}
