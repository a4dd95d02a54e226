using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// The answer to assessment work on one device.
    /// </summary>
    public class ARResponse
    {
        public ARDeviceResponse DevResponse { get; set; }

        /// <summary>
        /// Whether the work succeeded.
        /// </summary>
        public bool IsSuccessResponse()
        {
            return this.DevResponse?.State?.ResultAsEnum() == DeviceResultStatus.Success;
        }

        /// <summary>
        /// When the device's IP addresses must not leave the connector, a copy of this response without them;
        /// otherwise this response.
        /// </summary>
        public ARResponse CreateIPAddressSuppressedResponse(bool ipAddressIsNotExposed)
        {
            if (!ipAddressIsNotExposed || this.DevResponse == null)
            {
                return this;
            }

            var device = new ARDeviceResponse
            {
                DeviceIdentifier = IPAddressSuppression.Suppress(this.DevResponse.DeviceIdentifier),
                State = this.DevResponse.State,
                ConfigItems = this.DevResponse.ConfigItems,
                PerformanceMetrics = this.DevResponse.PerformanceMetrics
            };
            return new ARResponse { DevResponse = device };
        }
    }
}
