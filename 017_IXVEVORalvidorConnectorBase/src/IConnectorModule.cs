namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// IConnectorModule represents a pluggin that is used by the connector.
    /// </summary>
    public interface IConnectorModule : IDisposable
    {
        /// <summary>
        /// Gets the current status of the module.  Status is a value from the ConnectorModuleStatus
        /// enum.
        /// </summary>
        ConnectorModuleStatus Status { get; }

        /// <summary>
        /// Asynchronously starts up the ConnectorModule.  This will cause the module to go into
        /// a Running state.
        /// </summary>
        /// <returns>a task you can await on</returns>
        Task StartAsync();

        /// <summary>
        /// Stops the module.
        /// </summary>
        void Stop();
    }
}
