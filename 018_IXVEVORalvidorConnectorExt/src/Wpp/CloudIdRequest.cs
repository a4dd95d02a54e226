namespace IXVEVO.Ralvidor.Connector.Ext.Wpp
{
    using System;

    using IXVEVO.Ralvidor.Common.Utility;

    /// <summary>
    /// The Cloud identifier assigned to a device.
    /// </summary>
    public class CloudIdRequest
    {
        /// <summary>
        /// Gets or sets the cloud identifier.
        /// </summary>
        public String CloudId { get; set; }

        /// <summary>
        /// Gets or sets the customer id.
        /// </summary>
        public long CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        public long DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the model name.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Gets or sets the model number.
        /// </summary>
        public string ModelNumber { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
