namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// NotAttempted is zero, so an unset status reads as not attempted rather than failed.
    /// Connection errors are reported apart from Failed.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Request was interrupted and did not proceed to (full) attempt
        /// </summary>
        NotAttempted,

        /// <summary>
        /// Work was successful.
        /// </summary>
        Success,

        /// <summary>
        /// The work for this device was not successful.
        /// </summary>
        Failed,

        /// <summary>
        /// The EAP could not talk to the device because TCP/IP connection could not be established.
        /// </summary>
        DeviceCommunicationError,

        /// <summary>
        /// Work timed out.
        /// </summary>
        TimedOut
    }
}
