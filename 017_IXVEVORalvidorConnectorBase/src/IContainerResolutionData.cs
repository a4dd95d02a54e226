namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// default interface for container resolution data
    /// </summary>
    public interface IContainerResolutionData
    {
        /// <summary>
        /// Gets or sets The CP data
        /// </summary>
        ICloudProxyData CPData { get; set; }

        /// <summary>
        /// Gets or sets The Modules to run
        /// </summary>
        IEnumerable<IConnectorModule> Modules { get; set; }

        /// <summary>
        /// Gets or sets the running tasks
        /// </summary>
        Task<List<Task>> RunningTask { get; set; }
    }
}
