namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;

    /// <summary>
    /// IWorkResultResponderConfig is the configuration for the object that
    /// can post work results.
    /// </summary>
    public interface IWorkResultResponderConfig
    {
        /// <summary>
        /// Gets the maximum number of results to send back in a package
        /// or as a batch.
        /// </summary>
        int WorkResultLimit { get; }

        /// <summary>
        /// Gets the desired startup delay between the work request
        /// module start and the connector module start.
        /// </summary>
        TimeSpan Delay { get; }

        /// <summary>
        /// Gets the number of retries that should be attempted before giving up on a request.
        /// </summary>
        int Retries { get; }

        /// <summary>
        /// Gets the delay between retries of a request.
        /// </summary>
        TimeSpan RetryDelay { get; }

        /// <summary>
        /// Gets the maximum depth of the queue which we are willing to queue up in-memory
        /// because of failures from communication. (let's anticipate that there will be throttling
        /// and try and not let that hurt us).
        /// </summary>
        int MaxQueueDepth { get; }
    }
}
