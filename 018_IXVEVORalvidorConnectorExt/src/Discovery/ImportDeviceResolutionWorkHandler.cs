namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Base;
    using Common.Api.Proxy;
    using Common.Diagnostic;
    using Common.Utility;
    using DeviceComm;
    using IXVEVO.Ralvidor.Connector.Ext.Credentials;

    /// <summary>
    ///     Handles Import device resolution requests.
    /// </summary>
    public class ImportDeviceResolutionWorkHandler : WorkHandler<ImportDeviceResolutionRequest, ImportDeviceResolutionResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(
            nameof(ImportDeviceResolutionWorkHandler),
            typeof(ImportDeviceResolutionWorkHandler));

        private readonly IDiscoveryManager discoveryManager;
        private readonly IDomainNameResolution domainNameResolution;
        private readonly IDiscoveryAddressHelper discoveryAddressHelper;
        private readonly IEapBindingManager eapBindingManager;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IDeviceCache deviceCache;
        private readonly ICredentialStore credentialStore;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ImportDeviceResolutionWorkHandler" /> class
        /// </summary>
        /// <param name="responder">Handles the responses from Work</param>
        /// <param name="discoveryManager">The discovery manager</param>
        /// <param name="domainNameResolution">Interface to perform DNS queries</param>
        /// <param name="discoveryAddressHelper">Interface to perform DNS queries with cache</param>
        /// <param name="eapBindingManager">Keeps track of eap bindings, amounts the sup[ported models, as well as eap connectivity checks</param>
        /// <param name="cloudProxyData">The cloud proxy data</param>
        /// <param name="deviceCache">The device cache</param>
        /// <param name="credentialStore">Interface with the Credential store</param>
        public ImportDeviceResolutionWorkHandler(
            IWorkResultResponder responder,            
            IDiscoveryManager discoveryManager,
            IDomainNameResolution domainNameResolution,
            IDiscoveryAddressHelper discoveryAddressHelper,
            IEapBindingManager eapBindingManager,
            ICloudProxyData cloudProxyData,
            IDeviceCache deviceCache,
            ICredentialStore credentialStore)
            : base(responder)
        {
            Guard.ArgumentNotNull(discoveryManager, nameof(discoveryManager));
            Guard.ArgumentNotNull(domainNameResolution, nameof(domainNameResolution));
            Guard.ArgumentNotNull(discoveryAddressHelper, nameof(discoveryAddressHelper));
            Guard.ArgumentNotNull(eapBindingManager, nameof(eapBindingManager));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            Guard.ArgumentNotNull(deviceCache, nameof(deviceCache));
            Guard.ArgumentNotNull(credentialStore, nameof(credentialStore));

            this.discoveryManager = discoveryManager;
            this.domainNameResolution = domainNameResolution;
            this.discoveryAddressHelper = discoveryAddressHelper;
            this.eapBindingManager = eapBindingManager;
            this.cloudProxyData = cloudProxyData;
            this.deviceCache = deviceCache;
            this.credentialStore = credentialStore;
        }

        /// <inheritdoc />
        public override WorkType WorkType => WorkType.ImportDeviceResolution;

        /// <inheritdoc />        
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, ImportDeviceResolutionRequest request, System.Threading.CancellationToken cancelToken)
        {            
            // If we don't have a descriptor, we must have missed it--reject the request
            if (!correlationData.ContainsKey("Descriptor"))
            {                
                Tracer.ErrorMsg("No Descriptor was sent with the ImportDeviceResolutionRequest");
                return;
            }

            // Built once per request and reused for both the host-name pass and the IP pass; only
            // Ranges is replaced between them. Local credentials come before global ones, and a
            // missing store entry counts as empty so Concat never sees null.
            DiscoveryRequest discoveryRequest = new DiscoveryRequest()
            {
                RouterHops = 4,
                DevicesPerResult = 1,
                UseActiveDirectory = true,
                Oids = cloudProxyData.MVDeviceOids,
                Credentials = (credentialStore.GetCredentials(Persist.DSDevice.DeviceDocIdLocal) ?? new List<DeviceCredentials>()).Concat((credentialStore.GetCredentials(Persist.DSDevice.DeviceDocIdGlobal)) ?? new List<DeviceCredentials>()).ToList()
            };

            // Addressing Info
            string resolvedHostname = request?.DeviceIdentifier?.Addressing?.HostName;
            string ipAddress = request?.DeviceIdentifier?.Addressing?.IPAddress;
            string ipv6Address = request?.DeviceIdentifier?.Addressing?.IPv6Address;

            List<DiscoveryRange> ipRanges = new List<DiscoveryRange>();
            List<string> resolvedIPs = new List<string>(); //To check for duplicate IPs later

            // The host-name pass and the IP pass are independent: a request carrying both a host
            // name and an address can post two results against the same descriptor.
            if (!string.IsNullOrEmpty(resolvedHostname))
            {
                // Devices with IsWppDevice set skip DNS and network discovery entirely and post
                // from the WPP path instead.
                if (!request.IsWppDevice)
                {
                    resolvedIPs = await this.discoveryAddressHelper.GetIPsForHostNameDiscoveryAsync(resolvedHostname);
                    if (resolvedIPs != null && resolvedIPs.Any())
                    {
                        foreach (var curIp in resolvedIPs)
                        {
                            // Each resolved address becomes a one-address range, so a host name
                            // resolving to three IPs yields three ranges in one discovery run.
                            ipRanges.Add(new DiscoveryRange { StartIP = curIp, EndIP = curIp });
                        }

                        discoveryRequest.Ranges = ipRanges;
                        await DiscoverAndPostResult(correlationData, discoveryRequest, ImportDeviceResolutionResponse.ResolutionType.Hostname, cancelToken);
                    }
                    else
                    {
                        // An empty or null resolution still posts a response, flagged
                        // HostnameResolutionFailed, so the caller is not left waiting.
                        PostResult(correlationData["Descriptor"], correlationData, new ImportDeviceResolutionResponse { HostnameResolutionFailed = true });
                    }
                }
                else
                {
                    await this.DiscoverAndPostResultWpp(correlationData, request);
                }                
            }

            // IP Discoveries
            ipRanges = new List<DiscoveryRange>();
            // An address already covered by the host-name pass is skipped to avoid discovering the
            // same device twice. For WPP devices resolvedIPs stays empty, so nothing is skipped.
            if (!string.IsNullOrEmpty(ipAddress) && !(resolvedIPs?.Contains(ipAddress) ?? false))
            {
                ipRanges.Add(new DiscoveryRange { StartIP = ipAddress, EndIP = ipAddress });
            }
            if (!string.IsNullOrEmpty(ipv6Address) && !(resolvedIPs?.Contains(ipv6Address) ?? false))
            {
                ipRanges.Add(new DiscoveryRange { StartIP = ipv6Address, EndIP = ipv6Address });
            }

            // With no remaining addresses no IP discovery runs and no second result is posted.
            if (ipRanges.Count > 0)
            {
                discoveryRequest.Ranges = ipRanges;
                await DiscoverAndPostResult(correlationData, discoveryRequest, ImportDeviceResolutionResponse.ResolutionType.IP, cancelToken);
            }
        }

        /// <summary>
        /// Starts a discovery against discoveryRequest.Ranges, waits until a response arrives, and
        /// posts it. The callback passed to the discovery object does nothing; the result is read
        /// by polling instead.
        /// </summary>
        private async Task DiscoverAndPostResult(
            IDictionary<string, string> correlationData,            
            DiscoveryRequest discoveryRequest,
            ImportDeviceResolutionResponse.ResolutionType type,
            System.Threading.CancellationToken cancelToken)
        {
            var localJobId = Guid.NewGuid();
            // Job id 0 together with a fresh local GUID identifies this one-off discovery to the
            // discovery manager.
            const int jobId = 0;
            var discovery =
                new ImportDeviceResolutionDiscoveryObject(
                    localJobId,
                    jobId,
                    correlationData,
                    (id, callbackCorrelationData, resp) => { }) { CancelToken = cancelToken };

            this.discoveryManager.StartIPRangeDiscovery(
                jobId,
                localJobId,
                discovery,
                discoveryRequest.Ranges,
                this.eapBindingManager.SupportedModels,
                DiscoveryManager.Transform(discoveryRequest.Oids),
                discoveryRequest.Credentials);
            // Does not return until the discovery object has a response or the work item is
            // cancelled; there is no timeout here.
            var discoveryResponse = await discovery.GetDiscoveryResponse();
            var autoResolveResponse = new ImportDeviceResolutionResponse { DiscoveryResponse = discoveryResponse };
            // Reverse DNS uses only the first range, which for the IP pass is the IPv4 address
            // when one was given.
            if (type == ImportDeviceResolutionResponse.ResolutionType.IP
                && autoResolveResponse.DiscoveryResponse.Devices != null)
            {
                // Look up the host name for IP discoveries that found devices
                autoResolveResponse.ReverseDNShostname = await this.domainNameResolution.RetrieveHostNameAsync(discoveryRequest.Ranges.First().StartIP);
            }

            autoResolveResponse.DiscoveryType = type;
            // Wrap up and return
            this.PostResult(correlationData["Descriptor"], correlationData, autoResolveResponse);
        }

        private async Task DiscoverAndPostResultWpp(
            IDictionary<string, string> correlationData,
            ImportDeviceResolutionRequest request)
        {
            // The cached lookup result is not used in the response that follows.
            var cachedDevice = await this.deviceCache.ResolveDeviceAsync(request.DeviceIdentifier, System.Threading.CancellationToken.None);
            DiscoveryResponse discoveryResponse = null;
            var autoResolveResponse = new ImportDeviceResolutionResponse();
                
            // DiscoveryType is overwritten two lines below, so only the Wpp value is posted.
            autoResolveResponse.DiscoveryType = ImportDeviceResolutionResponse.ResolutionType.Hostname; //This is sent so that the creationQueue will call the cloud
            autoResolveResponse.DiscoveryResponse = discoveryResponse;
            autoResolveResponse.DiscoveryType = ImportDeviceResolutionResponse.ResolutionType.Wpp;
            
            // Wrap up and return
            this.PostResult(correlationData["Descriptor"], correlationData, autoResolveResponse);
        }

        private class ImportDeviceResolutionDiscoveryObject : DiscoveryObject
        {
            /// <summary>
            /// Task.Delay takes milliseconds, so this polls every 10 seconds despite the field
            /// name.
            /// </summary>
            private int delaySeconds = 10000;

            private DiscoveryResponse discoveryResponse;

            public System.Threading.CancellationToken CancelToken { get; set; }

            public ImportDeviceResolutionDiscoveryObject(Guid localJobId, long? jobId, IDictionary<string, string> correlationData, Action<Guid, IDictionary<string, string>, DiscoveryResponse> callback)
                : base(localJobId, jobId, correlationData, callback)
            {
            }

            public async Task<DiscoveryResponse> GetDiscoveryResponse()
            {
                // Polls until DiscoveryComplete or NodesDiscovered sets the response; if neither
                // ever runs, this loop ends only when CancelToken is cancelled.
                while (discoveryResponse == null)
                {
                    await Task.Delay(this.delaySeconds, this.CancelToken);
                }

                return discoveryResponse;
            }

            public override void DiscoveryComplete(Guid discoveryId, IXVEVO.IndependentDiscovery.DiscoveryResult result, int totalCount)
            {
                var response = CreateResponse(result);
                // The first response wins, so a completion result never replaces nodes already
                // reported through NodesDiscovered.
                if (discoveryResponse == null)
                {
                    this.discoveryResponse = response;
                }
            }

            public override void NodesDiscovered(IXVEVO.IndependentDiscovery.PrinterIdentificationTicketCollection tickets)
            {
                // Always overwrites, so the last batch of tickets received is the one returned.
                discoveryResponse = CreateResponse(DiscoveryObject.CreateDevices(tickets));
            }            
        }
    }
}
