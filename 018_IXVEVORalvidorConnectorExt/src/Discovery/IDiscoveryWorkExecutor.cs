/*
 * Discovery work entry points: host name discovery returns a Task, IP address discovery returns
 * nothing, and discovery responses are handled with their callback correlation data. Most
 * operations come in pairs keyed either by a WorkType or by a string descriptor.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    public interface IDiscoveryWorkExecutor
    {
        void HandleDiscoveryResponse(WorkType workType, IDictionary<string, string> callbackCorrelationData, DiscoveryResponse response);

        void HandleDiscoveryResponse(string descriptor, IDictionary<string, string> callbackCorrelationData, DiscoveryResponse response);

        Task PerformHostNameDiscoveryWorkAsync(WorkType workType, IDictionary<string, string> correlationData, DiscoveryRequest request);

        Task PerformHostNameDiscoveryWorkAsync(string descriptor, IDictionary<string, string> correlationData, DiscoveryRequest request);

        void PerformIPAddressDiscoveryWork(WorkType workType, IDictionary<string, string> correlationData, DiscoveryRequest request);
    }
}
