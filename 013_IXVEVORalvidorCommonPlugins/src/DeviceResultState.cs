namespace IXVEVO.Ralvidor.Common.Plugins
{
    /// <summary>
    ///Represents the result of performing a set of operations on a device.
    /// </summary>
    public class DeviceResultState
    {
        /// <summary>
        /// Gets or sets the status of the result.
        /// </summary>
        public DeviceResultStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the details of the result.
        /// </summary>
        public DeviceResultReason Reason { get; set; }

        /// <summary>
        /// Gets the additional detailed information about the reason for failure.
        /// </summary>
        public StateDetailsDictionary Details { get; } = new StateDetailsDictionary();

    }
}
