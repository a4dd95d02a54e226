using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    /// <summary>
    /// Runs hostname and IP-range discovery jobs and posts each result, or a failed response,
    /// through the responder with addresses hidden as configured.
    /// </summary>
    public class DiscoveryWorkExecutor : IDiscoveryWorkExecutor
    {
        private readonly IDiscoveryAddressHelper discoveryAddressHelper;

        private readonly IWorkResultResponder responder;

        private readonly IDiscoveryManager discovery;

        private readonly ICloudProxyData cloudProxyData;

        public DiscoveryWorkExecutor(IDiscoveryAddressHelper discoveryAddressHelper, IWorkResultResponder responder, IDiscoveryManager discovery, ICloudProxyData cloudProxyData)
        {
            this.discoveryAddressHelper = discoveryAddressHelper;
            this.responder = responder;
            this.discovery = discovery;
            this.cloudProxyData = cloudProxyData;
        }

        public async Task PerformHostNameDiscoveryWorkAsync(WorkType workType, IDictionary<string, string> correlationData, DiscoveryRequest request)
        {
            // no descriptor, use the worktype
            await this.PerformHostNameDiscoveryWorkAsync(workType, null, correlationData, request);
        }

        /// <summary>
        /// A descriptor passed here takes the place of the work type when the result is posted; the
        /// work type used is always Discovery.
        /// </summary>
        public async Task PerformHostNameDiscoveryWorkAsync(string descriptor, IDictionary<string, string> correlationData, DiscoveryRequest request)
        {
            await this.PerformHostNameDiscoveryWorkAsync(WorkType.Discovery, descriptor, correlationData, request);
        }

        private async Task PerformHostNameDiscoveryWorkAsync(WorkType workType, string descriptor, IDictionary<string, string> correlationData, DiscoveryRequest request)
        {
            tracer.DebugMsg("Performing a hostname discovery");

            // Lazy query: HostNames must be non-null here or Any() throws; the hostname handler
            // checks that before calling.
            var invalidRequest = request.HostNames.Where(string.IsNullOrEmpty);

            if (invalidRequest.Any())
            {
                var response = CreateFailedResponse(request);

                tracer.InfoMsg("Invalid discovery request; null or empty Host Name value in list.");

                if (string.IsNullOrEmpty(descriptor))
                {
                    await this.responder.PostResult(new WorkResult(workType, correlationData, response));
                }
                else
                {
                    await this.responder.PostResult(new WorkResult(descriptor, correlationData, response));
                }

                return;
            }

            // Maps each resolved address to the first host name that produced it, so a later name
            // resolving to the same address neither adds a second range nor relabels the device.
            Dictionary<string, string> dsIpToHostNameMap = new Dictionary<string, string>();
            List<DiscoveryRange> dsIpDeviceList = new List<DiscoveryRange>();
            foreach (var hostName in request.HostNames)
            {
                try
                {
                    // A failure resolving one name is logged and skipped, so the job continues
                    // with the names that did resolve.
                    var hostNameIpMapping = await discoveryAddressHelper.GetIPsForHostNameDiscoveryAsync(hostName);

                    if (hostNameIpMapping != null && hostNameIpMapping.Any())
                    {
                        foreach (var currentHostIP in hostNameIpMapping)
                        {
                            if (!dsIpToHostNameMap.ContainsKey(currentHostIP))
                            {
                                dsIpToHostNameMap.Add(currentHostIP, hostName);
                                dsIpDeviceList.Add(new DiscoveryRange { StartIP = currentHostIP, EndIP = currentHostIP });
                            }
                            else
                            {
                                tracer.InfoMsg("Hostname: {0} already resolved to IPAddress: {1} using previous hostname: {2} from request", null, hostName, currentHostIP, dsIpToHostNameMap[currentHostIP]);
                            }
                        }
                    }
                    else
                    {
                        tracer.InfoMsg("Failed to resolve hostname to IP address during a hostname discovery. Hostname={0}", null, hostName);
                    }
                }
                catch (Exception e)
                {
                    tracer.ErrorMsg("PerformHostNameDiscoveryWorkAsync", e);
                }
            }
            if (dsIpDeviceList.Count > 0)
            {
                // Replaces any ranges the caller sent, so only the resolved addresses are scanned.
                request.Ranges = dsIpDeviceList;
                this.discovery.Start(correlationData, request, (callbackCorrelationData, response) =>
                {
                    if (response?.Devices != null)
                    {
                        foreach (var devcie in response.Devices)
                        {
                            // The IPv4 address is tried first and the IPv6 address only if that
                            // finds no name; both lookups write the same variable.
                            if ((devcie?.IPAddress != null && dsIpToHostNameMap.TryGetValue(devcie.IPAddress, out var ipv4Value)) ||
                                (devcie?.IPv6Address != null && dsIpToHostNameMap.TryGetValue(devcie.IPv6Address, out ipv4Value)))
                            {
                                if (ipv4Value != null)
                                {
                                    devcie.HostName = ipv4Value;
                                }
                            }
                        }
                    }

                    // Chooses the descriptor when one was given, otherwise the work type, matching
                    // how the invalid-request result is posted.
                    if (string.IsNullOrEmpty(descriptor))
                    {
                        this.HandleDiscoveryResponse(workType, callbackCorrelationData, response);
                    }
                    else
                    {
                        this.HandleDiscoveryResponse(descriptor, callbackCorrelationData, response);
                    }
                });
            }
            else
            {
                // Reached when no name resolved or every lookup threw; a single Failed response is
                // posted without starting discovery.
                tracer.InfoMsg("DNS failure to resolve any hostnames to IP addresses. Hostname discovery failed.");
                if (string.IsNullOrEmpty(descriptor))
                {
                    this.HandleDiscoveryResponse(workType, correlationData, new DiscoveryResponse { JobId = request.JobId, Status = DiscoveryResponseStatus.Failed.ToString() });
                }
                else
                {
                    this.HandleDiscoveryResponse(descriptor, correlationData, new DiscoveryResponse { JobId = request.JobId, Status = DiscoveryResponseStatus.Failed.ToString() });
                }
            }
        }

        public void PerformIPAddressDiscoveryWork(WorkType workType, IDictionary<string, string> correlationData, DiscoveryRequest request)
        {
            tracer.DebugMsg("Performing a IP address discovery");

            // A null request counts as empty here, but CreateFailedResponse then dereferences
            // request.JobId.
            if (request?.Ranges == null || request.Ranges.Count() == 0)
            {
                var response = CreateFailedResponse(request);

                tracer.InfoMsg("Invalid discovery request; no IP ranges in list.");
                
                // Not awaited, so this method returns before the post completes and any failure in
                // it goes unobserved.
                this.responder.PostResult(new WorkResult(workType, correlationData, response));

                return;
            }

            // Only checks that both ends are present; address format and order are left to the
            // discovery manager.
            var invalidRequest = request.Ranges.Where(range => string.IsNullOrEmpty(range.StartIP) || string.IsNullOrEmpty(range.EndIP));

            if (invalidRequest.Any())
            {
                var response = CreateFailedResponse(request);

                tracer.InfoMsg("Invalid discovery request; null or empty started or ending IP Address value in list.");

                this.responder.PostResult(new WorkResult(workType, correlationData, response));

                return;
            }

            this.discovery.Start(correlationData, request, (callbackCorrelationData, response) =>
            {
                this.HandleDiscoveryResponse(workType, callbackCorrelationData, response);
            });
        }

        public void HandleDiscoveryResponse(WorkType workType, IDictionary<string, string> callbackCorrelationData, DiscoveryResponse response)
        {
            // A null response is posted as a null payload rather than replaced with a failed one.
            this.responder.PostResult(new WorkResult(workType, callbackCorrelationData, response?.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)));
        }

        public void HandleDiscoveryResponse(string descriptor, IDictionary<string, string> callbackCorrelationData, DiscoveryResponse response)
        {
            this.responder.PostResult(new WorkResult(descriptor, callbackCorrelationData, response?.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)));
        }

        /// <summary>
        /// Reports the job as finished (100%) with an empty device list so the service sees a
        /// complete, failed result.
        /// </summary>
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
        #region Instrumenation

        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryWorkExecutor));
        #endregion
    }
}
