using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// A <see cref="DiscoveryWorkHandler" />
    /// </summary>
    public class HostNameDiscoveryWorkHandler : DiscoveryWorkHandler
    {
        /// <summary>
        /// Kept separately from the base field, which is private, so this class can call the
        /// hostname methods.
        /// </summary>
        private readonly IDiscoveryWorkExecutor discoveryWorkExecutor;

        public HostNameDiscoveryWorkHandler(
            IWorkResultResponder workResultResponder,
            IDiscoveryManager discovery,
            ICloudProxyData cloudProxyData,
            IDiscoveryWorkExecutor discoveryWorkExecutor)
            : base(workResultResponder, discovery, cloudProxyData, discoveryWorkExecutor)
        {
            // Checked after the base constructor has already stored the executor.
            Guard.ArgumentNotNull(discoveryWorkExecutor, "discoveryWorkExecutor");

            this.discoveryWorkExecutor = discoveryWorkExecutor;
        }

        public override WorkType WorkType => WorkType.DiscoveryByHostName;

        #region Instrumenation

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(HostNameDiscoveryWorkHandler));
        #endregion

        /// <summary>
        /// Replaces the base flow fully; the device-list check is repeated here because
        /// base.HandleAsync is never called.
        /// </summary>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, DiscoveryRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");

            if (CloudProxyData.IsDeviceListUriMode)
            {
                DiscoveryResponse response = CreateFailedResponse(request);

                Tracer.InfoMsg("DeviceListUri mode enabled.  Host name discovery request denied.");

                // Posted through the base handler's PostResult, so IP address suppression is not
                // applied to this response.
                this.PostResult(correlationData, response);

                return;
            }

            // Rejects a missing or empty list here; null or empty entries within the list are
            // checked by the executor.
            var invalidList = request.HostNames == null || request.HostNames.Any() == false;
            if (invalidList)
            {
                var response = CreateFailedResponse(request);

                Tracer.InfoMsg("Invalid discovery request; null or empty Host Names list.");

                this.PostResult(correlationData, response);

                return;
            }

            // With a descriptor the executor posts under it; without one it posts under
            // DiscoveryByHostName.
            string descriptor = GetDescriptor(correlationData);
            if (string.IsNullOrEmpty(descriptor))
            {
                await this.discoveryWorkExecutor.PerformHostNameDiscoveryWorkAsync(this.WorkType, correlationData, request);
            }
            else
            {
                await this.discoveryWorkExecutor.PerformHostNameDiscoveryWorkAsync(descriptor, correlationData, request);
            }
        }

        private static string GetDescriptor(IDictionary<string, string> correlationData)
        {
            string descriptor = null;
            if (correlationData == null)
            {
                return null;
            }

            if (correlationData.ContainsKey("Descriptor"))
            {
                descriptor = correlationData["Descriptor"];
            }

            return descriptor;
        }

        private static DiscoveryResponse CreateFailedResponse(DiscoveryRequest request)
        {
            DiscoveryResponse response = new DiscoveryResponse()
            {
                JobId = request.JobId,
                PercentComplete = 100,
                Status = "Failed",
                Devices = new List<DiscoveredDevice>()
            };

            return response;
        }
    }
}
