using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Defines a configuration object.
    /// </summary>
    public class SnmpConfiguration : ISnmpConfiguration
    {
        /// <summary>
        /// Defines the default settings;
        /// </summary>
        private readonly ISettings settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpConfiguration"/> class.
        /// </summary>
        /// <param name="settings">The global settings to use for initializing the configuration.</param>
        internal SnmpConfiguration(ISettings settings)
        {
            // The settings are read on every access and never copied, so later changes to them
            // show up here.
            Guard.ArgumentNotNull(settings, "settings");
            this.settings = settings;
        }

        /// <summary>
        /// Gets the default timeout in milliseconds.
        /// </summary>
        /// <value>
        /// The default timeout.
        /// </value>
        public int DefaultTimeoutMilliseconds
        {
            get
            {
                // The value comes live from the shared settings, not a snapshot taken at
                // construction.
                return settings.DefaultTimeoutMilliseconds;
            }
        }

        /// <summary>
        /// Gets the default number retries.
        /// </summary>
        public int DefaultNumberRetries
        {
            get
            {
                // The value comes live from the shared settings, not a snapshot taken at
                // construction.
                return settings.DefaultNumberRetries;
            }
        }

        /// <summary>
        /// Gets the default ping timeout in milliseconds.
        /// </summary>
        public int DefaultPingTimeoutMilliseconds
        {
            get
            {
                // The value comes live from the shared settings, not a snapshot taken at
                // construction.
                return settings.DefaultPingTimeoutMilliseconds;
            }
        }
    }
}
