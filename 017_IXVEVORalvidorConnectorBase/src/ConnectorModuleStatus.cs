namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// ConnectorModuleStatus represents the current status of the ConnectorModule.
    /// </summary>
    public enum ConnectorModuleStatus
    {
        /// <summary>
        /// Connector is stopped.  No activity is going on.
        /// </summary>
        Stopped,

        /// <summary>
        /// Connector has started still in the process of starting up.
        /// </summary>
        Starting,

        /// <summary>
        /// Connector is running.  No activity is taking place though.
        /// </summary>
        Running,

        /// <summary>
        /// Connector is working on something.
        /// </summary>
        Working,

        /// <summary>
        /// Connector is still in the process of stopping.
        /// </summary>
        Stopping,

        /// <summary>
        /// Connector module is initializing, before it starts.
        /// </summary>
        Initializing,

        /// <summary>
        /// Connector module is not running.
        /// </summary>
        NotRunning,

        /// <summary>
        /// Connector module is turned off by configuration.
        /// </summary>
        Off,

        /// <summary>
        /// Connector module has shut down.
        /// </summary>
        Shutdown,

        /// <summary>
        /// Connector module has started.
        /// </summary>
        Started
    }
}
