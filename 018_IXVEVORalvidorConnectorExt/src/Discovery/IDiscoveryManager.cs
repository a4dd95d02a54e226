using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.IndependentDiscovery;
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Must be disposed. Local jobs are keyed by Guid, while cloud jobs use long ids.
    /// </summary>
    public interface IDiscoveryManager : IDisposable
    {
        /// <summary>
        /// Start a task to perform a discovery job
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        Guid? Start(DiscoveryRequest request);

        /// <summary>
        /// Start a task to perform scheduled discovery - no need to retrieve/save jobs for restart since those are covered by schedules
        /// </summary>
        /// <param name="correlationData"></param>
        /// <param name="request"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        Guid? StartScheduled(IDictionary<string, string> correlationData, DiscoveryRequest request, Action<IDictionary<string, string>, DiscoveryResponse> callback);

        /// <summary>
        /// Start a performance IP range or lucky egg discovery
        /// </summary>
        /// <param name="jobId"></param>
        /// <param name="localJobId"></param>
        /// <param name="discoveryObject"></param>
        /// <param name="ranges"></param>
        /// <param name="datSupportedModels"></param>
        /// <param name="oids"></param>
        /// <param name="credentials"></param>
        void StartIPRangeDiscovery(long? jobId, Guid localJobId, IDiscoveryObject discoveryObject, IEnumerable<DiscoveryRange> ranges, IEnumerable<string> datSupportedModels, IDictionary<string, OidType> oids, IEnumerable<DeviceCredentials> credentials);

        /// <summary>
        /// Kicks off the local device discovery
        /// </summary>
        /// <param name="correlationData"></param>
        /// <param name="request"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        Guid? Start(IDictionary<string, string> correlationData, DiscoveryRequest request, Action<IDictionary<string, string>, DiscoveryResponse> callback);

        /// <summary>
        /// Gets the currently running jobs
        /// </summary>
        /// <returns></returns>
        IDictionary<Guid, ConnectorDiscoveryResponse> GetLocalJobs();
        /// <summary>
        /// Cloud jobs are reported as DiscoveryResponse, while local jobs use
        /// ConnectorDiscoveryResponse.
        /// </summary>
        IDictionary<Guid, DiscoveryResponse> GetCloudJobs();

        /// <summary>
        /// Cancel a running discovery job by its id. This does not kill off the underlying device pool scans that are currently running.
        /// </summary>
        /// <param name="jobId"></param>
        void Cancel(long jobId);

        /// <summary>
        /// Cancels by local Guid rather than by the long job id used by the overload above.
        /// </summary>
        void Cancel(Guid localJobId);

        /// <summary>
        /// Kills off all currently running discoveries including underlying device pool scans. This stops all discoveries from ever restarting up again.
        /// </summary>
        /// <returns></returns>
        void StopAllDiscoveriesForever();

        /// <summary>
        /// Method to kickoff a local discovery manually, not used for scheduled
        /// </summary>
        /// <returns></returns>
        DiscoveryRequest InitializeLocalDiscoveryRequest();
    }
}
