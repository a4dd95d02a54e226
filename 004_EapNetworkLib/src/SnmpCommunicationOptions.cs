namespace EapNetworkLib
{
    /// <summary>
    /// This class groups together device address and communication attempt characteristics into a single object.
    /// </summary>
    public class SnmpCommunicationOptions
    {
        public const int DefaultAttemptDelay = 200;
        public const int DefaultAttempts = 3;

        /// <summary>
        /// Takes timeout, attempts and delays from the setting; the timeout there is already
        /// clamped by SnmpTimeout.
        /// </summary>
        public SnmpCommunicationOptions(DeviceAddress address, SnmpSetting snmpSetting)
            : this(address, snmpSetting.Timeout.TimeoutMillis, snmpSetting.TotalAttempts, snmpSetting.SetDelay, snmpSetting.GetDelay)
        {
        }

        /// <summary>
        /// The timeout is not clamped here, so a value outside SnmpTimeout's range is passed on as
        /// it is.
        /// </summary>
        public SnmpCommunicationOptions(
            DeviceAddress address,
            int timeout = 6000,
            int totalAttempts = DefaultAttempts,
            int setAttemptDelay = DefaultAttemptDelay,
            int getAttemptDelay = DefaultAttemptDelay)
        {
            DeviceAddress = address;
            GetAttemptDelay = getAttemptDelay;
            SetAttemptDelay = setAttemptDelay;
            Timeout = timeout;
            TotalAttempts = totalAttempts;
        }

        /// <summary>
        /// Base ip address which defines the nature of the communication.
        /// </summary>
        public DeviceAddress DeviceAddress { get; }

        /// <summary>
        /// Delay between Get attempts in milliseconds.
        /// </summary>
        public int GetAttemptDelay { get; }

        /// <summary>
        /// Delay between Set attempts in milliseconds.
        /// </summary>
        public int SetAttemptDelay { get; }

        /// <summary>
        /// Timeout of each SNMP attempt in milliseconds.
        /// </summary>
        public int Timeout { get; }

        /// <summary>
        /// Number of attempts we should execute as we try to talk with a device.
        /// </summary>
        public int TotalAttempts { get; }
    }
}
