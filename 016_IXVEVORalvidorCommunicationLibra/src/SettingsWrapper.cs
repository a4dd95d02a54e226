namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Defines the SettingsWrapper object.
    /// </summary>
    public class SettingsWrapper : ISettings
    {
        /// <summary>
        /// The settings wrapper.
        /// </summary>
        private readonly Settings settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsWrapper"/> class.
        /// </summary>
        /// <param name="settings">The settings that are being wrapped.</param>
        internal SettingsWrapper(Settings settings)
        {
            // No null check is made here, so a null settings object only fails on the first
            // property access.
            this.settings = settings;
        }
        #region ISettings Members

        /// <summary>
        /// Gets or sets the timeout in milliseconds.
        /// </summary>
        public int DefaultTimeoutMilliseconds
        {
            get
            {
                return settings.DefaultTimeoutMilliseconds;
            }
            set
            {
                // Validation and clamping, if any, belong to the wrapped Settings object; this
                // wrapper passes values through unchanged.
                settings.DefaultTimeoutMilliseconds = value;
            }
        }

        /// <summary>
        /// Gets or sets the default number of retries.
        /// </summary>
        public int DefaultNumberRetries
        {
            get
            {
                return settings.DefaultNumberRetries;
            }
            set
            {
                // Passed straight through, so the wrapped object decides what a negative count
                // means.
                settings.DefaultNumberRetries = value;
            }
        }

        /// <summary>
        /// Gets or sets the default ping timeout in milliseconds.
        /// </summary>
        public int DefaultPingTimeoutMilliseconds
        {
            get
            {
                return settings.DefaultPingTimeoutMilliseconds;
            }
            set
            {
                // Passed straight through with no range check of its own.
                settings.DefaultPingTimeoutMilliseconds = value;
            }
        }
        #endregion
    }
}
