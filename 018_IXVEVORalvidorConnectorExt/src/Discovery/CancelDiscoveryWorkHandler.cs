using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Cancels the running cloud discovery job the request names by its JobId, and answers with the job's
    /// final (Done) response. Device pool scans already under way are not stopped.
    /// </summary>
    public class CancelDiscoveryWorkHandler : WorkHandler<DiscoveryRequest, DiscoveryResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CancelDiscoveryWorkHandler));

        private readonly IDiscoveryManager discoveryManager;

        public CancelDiscoveryWorkHandler(IWorkResultResponder workResultResponder, IDiscoveryManager discovery)
            : base(workResultResponder)
        {
            Guard.ArgumentNotNull(discovery, "discovery");
            this.discoveryManager = discovery;
        }

        public override WorkType WorkType
        {
            get { return WorkType.CancelDiscovery; }
        }

        protected override Task HandleAsync(IDictionary<string, string> correlationData, DiscoveryRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");

            if (request.JobId.HasValue)
            {
                Tracer.InfoMsg("Canceling discovery JobId={0}", null, request.JobId);
                this.discoveryManager.Cancel(request.JobId.Value);
            }

            this.PostResult(correlationData, new DiscoveryResponse
            {
                JobId = request.JobId,
                PercentComplete = 100,
                Status = DiscoveryResponseStatus.Done.ToString(),
                Devices = new List<DiscoveredDevice>()
            });

            return Task.FromResult(0);
        }
    }
}
