using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The result of work on one device: its overall state and the result of each item. Result and reason are
    /// the names of the members of <see cref="DeviceResultStatus"/> and <see cref="DeviceResultReason"/>.
    /// </summary>
    public class DeviceResponse
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public State State { get; set; }
        public IEnumerable<ConfigItemResponse> ConfigItems { get; set; }
        public string OcvStatus { get; set; }
        public List<string> PerformanceMetrics { get; set; }

        /// <summary>
        /// A response saying that the work failed inside the connector.
        /// </summary>
        public static DeviceResponse CreateFailedResponse(DeviceIdentifier deviceIdentifier)
        {
            return Create(deviceIdentifier, DeviceResultStatus.Failed, DeviceResultReason.InternalError);
        }

        /// <summary>
        /// A response saying that the work was canceled.
        /// </summary>
        public static DeviceResponse CreateCanceledResponse(DeviceIdentifier deviceIdentifier)
        {
            return Create(deviceIdentifier, DeviceResultStatus.Canceled, DeviceResultReason.Cancel);
        }

        /// <summary>
        /// Whether the work succeeded.
        /// </summary>
        public bool IsSuccessResponse()
        {
            return this.State != null && this.State.ResultAsEnum() == DeviceResultStatus.Success;
        }

        /// <summary>
        /// Whether the work was canceled.
        /// </summary>
        public bool IsCanceled()
        {
            return this.State != null && this.State.ResultAsEnum() == DeviceResultStatus.Canceled;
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
        public DeviceResponse CreateIPAddressSuppressedResponse(bool ipAddressIsNotExposed)
        {
            if (!ipAddressIsNotExposed)
            {
                return this;
            }

            var copy = (DeviceResponse)this.MemberwiseClone();
            copy.DeviceIdentifier = IPAddressSuppression.Suppress(this.DeviceIdentifier);
            return copy;
        }

        private static DeviceResponse Create(DeviceIdentifier deviceIdentifier, DeviceResultStatus status, DeviceResultReason reason)
        {
            return new DeviceResponse
            {
                DeviceIdentifier = deviceIdentifier,
                State = new State { Result = status.ToString(), Reason = reason.ToString() },
                ConfigItems = new List<ConfigItemResponse>()
            };
        }
    }
}
