namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;

    /// <summary>
    /// IWorkRequestorConfig is the configuration for the object that
    /// asks the cloud for work.
    /// </summary>
    public interface IWorkRequestorConfig
    {
        /// <summary>
        /// Gets a value indicating whether the connector has been
        /// registered or not.
        /// </summary>
        bool IsRegistered { get; }

        /// <summary>
        /// Gets the desired startup delay between the work request
        /// module start and the connector module start.
        /// </summary>
        TimeSpan StartupDelay { get; }

        /// <summary>
        /// Gets the backoff timespan.
        /// </summary>
        TimeSpan RequestBackOffValue { get; }

        /// <summary>
        /// Gets the time period between work requests.
        /// </summary>
        TimeSpan Interval { get; }

        /// <summary>
        /// Gets the maximum number of work requests to ask for.
        /// </summary>
        int WorkLimit { get; }

        /// <summary>
        /// Performs an unregistration of the connector in the event the
        /// cloud responds with an unrecognized id. This should be called by
        /// the connector.
        /// </summary>
        void Unregister();
    }
}
