using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The result of work on a device of another vendor.
    /// </summary>
    public class MVDeviceResponse
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public State State { get; set; }

        /// <summary>
        /// Whether the work succeeded.
        /// </summary>
        public bool IsSuccessResponse()
        {
            return this.State != null && this.State.ResultAsEnum() == DeviceResultStatus.Success;
        }

        /// <summary>
        /// Gets the cloud id of the device, or null when it is not known.
        /// </summary>
        public long? GetDeviceId()
        {
            return this.DeviceIdentifier?.DeviceIdentity?.DeviceId;
        }

        /// <summary>
        /// When the device's IP addresses must not leave the connector, a copy of this response without them;
        /// otherwise this response.
        /// </summary>
        public MVDeviceResponse CreateIPAddressSuppressedResponse(bool ipAddressIsNotExposed)
        {
            if (!ipAddressIsNotExposed)
            {
                return this;
            }

            var copy = (MVDeviceResponse)this.MemberwiseClone();
            copy.DeviceIdentifier = IPAddressSuppression.Suppress(this.DeviceIdentifier);
            return copy;
        }
    }
}
