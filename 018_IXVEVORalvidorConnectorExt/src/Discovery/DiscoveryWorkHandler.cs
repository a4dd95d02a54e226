using System.Collections.Generic;
using System.Threading;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// A <see cref="WorkHandler{TWorkPayload}" />
    /// </summary>
    public class DiscoveryWorkHandler : WorkHandler<DiscoveryRequest, DiscoveryResponse>
    {
        private readonly IDiscoveryWorkExecutor discoveryWorkExecutor;

        /// <summary>
        /// Exposed to the hostname subclass, which reads CloudProxyData for its own mode check.
        /// </summary>
        protected IDiscoveryManager DiscoveryManager { get; }

        protected ICloudProxyData CloudProxyData { get; }

        public DiscoveryWorkHandler(
            IWorkResultResponder workResultResponder,
            IDiscoveryManager discovery,
            ICloudProxyData cloudProxyData,
            IDiscoveryWorkExecutor discoveryWorkExecutor)
            : base(workResultResponder)
        {
            // Only the discovery manager is checked here; a null cloudProxyData or executor fails
            // later, on first use.
            Guard.ArgumentNotNull(discovery, "discovery");

            this.DiscoveryManager = discovery;
            this.CloudProxyData = cloudProxyData;
            this.discoveryWorkExecutor = discoveryWorkExecutor;
        }

        public override WorkType WorkType
        {
            get { return WorkType.Discovery; }
        }

        #region Instrumenation

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryWorkHandler));
        #endregion

        protected override Task HandleAsync(IDictionary<string, string> correlationData, DiscoveryRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");

            // In device-list mode discovery is refused; a completed Failed response is still
            // posted so the job does not stay open.
            if (CloudProxyData.IsDeviceListUriMode)
            {
                DiscoveryResponse response = new DiscoveryResponse()
                {
                    JobId = request.JobId,
                    PercentComplete = 100,
                    Status = DiscoveryResponseStatus.Failed.ToString(),
                    Devices = new List<DiscoveredDevice>()
                };

                Tracer.InfoMsg("DeviceListUri mode enabled.  Discovery request denied; JobId={0}", null, request.JobId);

                string descriptor = GetDescriptor(correlationData);

                if (string.IsNullOrEmpty(descriptor))
                {
                    // Suppression is applied here and again inside HandleDiscoveryResponse on the
                    // already-suppressed response.
                    this.discoveryWorkExecutor.HandleDiscoveryResponse(this.WorkType, correlationData, response.CreateIPAddressSuppressedResponse(this.CloudProxyData.IPAddressIsNotExposed));
                }
                else
                {
                    this.discoveryWorkExecutor.HandleDiscoveryResponse(descriptor, correlationData, response.CreateIPAddressSuppressedResponse(this.CloudProxyData.IPAddressIsNotExposed));
                }
                
                return Task.FromResult(0);
            }

            // A request without OIDs gets the configured device OIDs; an empty list sent by the
            // caller is kept as is.
            if (request.Oids == null)
            {
                request.Oids = this.CloudProxyData.MVDeviceOids;
            }
           
            // Returns as soon as discovery is started; results arrive later through the callback
            // and are not tied to cancelToken.
            this.DiscoveryManager.Start(correlationData, request, (callbackCorrelationData, response) =>
            {
                // Reads the descriptor from the correlation data captured at start, not from the
                // callback's copy, which is still what gets posted.
                string descriptor = GetDescriptor(correlationData);

                if (string.IsNullOrEmpty(descriptor))
                {
                    this.discoveryWorkExecutor.HandleDiscoveryResponse(this.WorkType, callbackCorrelationData, response);
                }
                else
                {
                    this.discoveryWorkExecutor.HandleDiscoveryResponse(descriptor, callbackCorrelationData, response);
                }
            });

            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns null when the correlation data is null or has no "Descriptor" key; callers treat
        /// null and empty alike and fall back to the work type.
        /// </summary>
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
    }
}
