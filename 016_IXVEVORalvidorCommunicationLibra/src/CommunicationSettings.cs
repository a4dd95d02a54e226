using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Defines the CommunicationSettings object.
    /// </summary>
    public class CommunicationSettings : ISettings
    {
        /// <summary>
        /// The default timeout milliseconds for use with SNMP and sockets. 
        /// </summary>
        private const int DefaultTimeout = 3000;

        /// <summary>
        /// The default ping timeout milliseconds.
        /// </summary>
        private const int DefaultPingTimeout = 5000;

        /// <summary>
        /// The default retries for SNMP.
        /// </summary>
        private const int DefaultRetries = 0;

        /// <summary>
        /// The current timeout being used.
        /// </summary>
        private int timeoutField = DefaultTimeout;

        /// <summary>
        /// The ping timeout used by default.
        /// </summary>
        private int pingTimeoutField = DefaultPingTimeout;

        /// <summary>
        /// The default number of retries.
        /// </summary>
        private int retriesField = DefaultRetries;
        #region ISettings Members

        /// <summary>
        /// Gets or sets the default ping timeout in milliseconds.
        /// </summary>
        public int DefaultPingTimeoutMilliseconds
        {
            get
            {
                return pingTimeoutField;
            }
            set
            {
                // Negative values fall back to 5000; zero is kept as given.
                pingTimeoutField = GetPositiveInt(value, DefaultPingTimeout);
            }
        }

        /// <summary>
        /// Gets or sets the default number retries. Min is 0, max is int.Max. Use 0 to have no default retries.
        /// </summary>
        public int DefaultNumberRetries
        {
            get
            {
                return retriesField;
            }
            set
            {
                // Negative values fall back to 0 retries, so the stored count is never below zero.
                retriesField = GetPositiveInt(value, DefaultRetries);
            }
        }

        /// <summary>
        /// Gets or sets the default timeout in Milliseconds to wait per try.
        /// </summary>
        /// <value>
        /// The default timeout in millisecons to wait per try.
        /// </value>
        public int DefaultTimeoutMilliseconds
        {
            get
            {
                return timeoutField;
            }
            set
            {
                // Negative values fall back to 3000; zero is accepted and stored as is.
                timeoutField = GetPositiveInt(value, DefaultTimeout);
            }
        }
        #endregion

        /// <summary>
        /// Helper function to return if an integer is positive.
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <param name="defaultValue">The default value if value is not positive.</param>
        /// <returns>An integer that is greater than or equal to zero.</returns>
        private static int GetPositiveInt(int value, int defaultValue)
        {
            // If the value is negative, use the default instead.
            return value >= 0 ? value : defaultValue;
        }
    }
}
