using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Unregister
{
    /// <summary>
    /// A handler to handle an unregister work request coming from the work connector. MIG cloud sends the unregister work
    /// for the connector before it ceases.
    /// </summary>
    public class UnregisterConnectorWorkHandler : WorkHandler<Work, UnknownWorkResponse>
    {
        private readonly IUnregisterConnector unregisterConnector;
        /// <summary>
        /// Initializes a new instance of the <see cref="UnregisterConnectorWorkHandler"/> class.
        /// </summary>
        /// <param name="workResultResponder">A working result sender</param>
        /// <param name="cloudProxyData">A ICloudProxyData object</param>
        /// <param name="unregisterConnector">A IUnregisterConnector object</param>
        public UnregisterConnectorWorkHandler(IWorkResultResponder workResultResponder, ICloudProxyData cloudProxyData, IUnregisterConnector unregisterConnector) : base(workResultResponder)
        {
            // cloudProxyData is checked for null but not kept; the handler only needs
            // unregisterConnector.
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(unregisterConnector, "unregisterConnector");
            this.unregisterConnector = unregisterConnector;
        }
        public override WorkType WorkType { get { return WorkType.Unregister; } }

        /// <summary>
        /// Perform the unregister work by timing out the connector registration
        /// </summary>
        /// <param name="correlationData">A holder for diagnostic data</param>
        /// <param name="request">An unregister work</param>
        /// <param name="cancelToken">A handler of cancel task</param>
        /// <returns>A Task</returns>
        protected override Task HandleAsync(IDictionary<string, string> correlationData, Work request, CancellationToken cancelToken)
        {
            // Runs synchronously on the calling thread and ignores the cancel token; the completed
            // task only satisfies the async signature.
            unregisterConnector.TimeoutConnectorRegistration(traceMessage: true);
            return Task.FromResult(0);
        }
    }
}
