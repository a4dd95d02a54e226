namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Who a device is: its cloud id, model and serial number.
    /// </summary>
    public class DeviceIdentity
    {
        public long? DeviceId { get; set; }
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>The id the device is known by locally: its serial number or its UUID.</summary>
        public string IntrinsicId { get; set; }
    }
}
