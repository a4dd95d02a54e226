using McoCommonLib.MCObjectModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace McoTranslation.Message
{
    /// <summary>
    /// Contains information about supported devices response received in response to a 
    /// <see cref="MCSupportedDeviceRequest"/>.
    /// </summary>
    public class MCSupportedDeviceResponse : IResponse
    {
        /// <summary>
        /// List of supported <see cref="MCDevice"/> objects.
        /// </summary>
        public ICollection<MCDevice> SupportedDevices { get; private set; }

        /// <summary>
        /// Gets the <see cref="ResponseResultCode"/>.
        /// </summary>
        public ResponseResultCode ResponseResultCode { get; internal set; }

        /// <summary>
        /// Gets the <see cref="ResponseResultReason"/>.
        /// </summary>
        public ResponseResultReason ResponseResultReason { get; internal set; }

        /// <summary>
        /// Starts empty, so a request with no matches returns an empty list rather than null.
        /// </summary>
        public MCSupportedDeviceResponse()
        {
            SupportedDevices = new Collection<MCDevice>();
        }

        /// <summary>
        /// Duplicates are not checked; the same device can be added twice.
        /// </summary>
        internal void AddSupportedDevice(MCDevice mcDevice)
        {
            SupportedDevices.Add(mcDevice);
        }
    }
}
