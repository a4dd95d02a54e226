namespace IXVEVO.Ralvidor.Connector.Ext.Discovery
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.DirectoryServices.ActiveDirectory;
    using System.Linq;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Ext.Credentials;
    using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
    using IXVEVO.IndependentDiscovery;

    /// <inheritdoc/>
    public class DiscoveryManager : IDiscoveryManager, IDisposable
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryManager));
        private readonly IDiscoveryFacade discovery;
        private readonly IEapBindingManager eapBindingManager;
        private readonly string defaultLdapTree;
        private readonly ICloudProxyData cloudProxyData;
        private readonly ICredentialStore credentialStore;
        private readonly ConcurrentDictionary<Guid, ConnectorDiscoveryResponse> jobs = new ConcurrentDictionary<Guid, ConnectorDiscoveryResponse>();
        private readonly IWorkResultResponder responder;
        private readonly IDeviceListDeviceManager deviceListDevices;
        private System.Threading.CancellationTokenSource cancellationTokenSource = new System.Threading.CancellationTokenSource();
        public DiscoveryManager(
            IDiscoveryFacade discovery,
            IEapBindingManager eapBindingManager,
            ICloudProxyData cloudProxyData,
            ICredentialStore credentialStore,
            IWorkResultResponder responder,
            IDeviceListDeviceManager deviceListDevices)
        {
            IXVEVO.Ralvidor.Common.Utility.Guard.ArgumentNotNull(discovery, nameof(discovery));
            IXVEVO.Ralvidor.Common.Utility.Guard.ArgumentNotNull(eapBindingManager, nameof(eapBindingManager));
            IXVEVO.Ralvidor.Common.Utility.Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            IXVEVO.Ralvidor.Common.Utility.Guard.ArgumentNotNull(credentialStore, nameof(credentialStore));
            IXVEVO.Ralvidor.Common.Utility.Guard.ArgumentNotNull(responder, nameof(responder));

            this.discovery = discovery;
            this.eapBindingManager = eapBindingManager;
            this.cloudProxyData = cloudProxyData;
            this.credentialStore = credentialStore;
            this.responder = responder;
            this.deviceListDevices = deviceListDevices;
            Tracer.DebugMsg("OSPlatform is {0}", null, IXVEVO.Ralvidor.Common.Utility.OSPlatform.IsUnix() ? "Unix Based" : "Windows Based");

            // Directory lookup runs only on Windows. On Unix defaultLdapTree stays null, and
            // StartAutoDiscovery skips AD there anyway.
            if (!IXVEVO.Ralvidor.Common.Utility.OSPlatform.IsUnix())
            {
                try
                {
                    string activeDirectoryName;
                    using (Domain current = Domain.GetCurrentDomain())
                    {
                        // On Windows machine, currentDomain can fail with "Exception calling "FindDomainController" with "0" argument(s): "An error occurred when performing the operation.""
                        // if machine is not joined to an active directory domain.
                        activeDirectoryName = current.Name;
                    }

                    if (!string.IsNullOrWhiteSpace(activeDirectoryName))
                    {
                        // The name from the current domain is resolved again through a
                        // DirectoryContext, and only a non-blank result is used.
                        DirectoryContext c = new DirectoryContext(DirectoryContextType.Domain, activeDirectoryName);
                        using (Domain d = Domain.GetDomain(c))
                        {
                            activeDirectoryName = d.Name;
                            if (!string.IsNullOrWhiteSpace(activeDirectoryName))
                            {
                                this.defaultLdapTree = "LDAP://" + d.Name;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Tracer.DebugMsg("Caught exception getting active directory default ldap path", e);
                    // Any lookup failure leaves an empty default tree instead of stopping
                    // construction.
                    this.defaultLdapTree = string.Empty;
                }
            }
        }

        /// <inheritdoc/>
        public Guid? Start(DiscoveryRequest request)
        {
            // No correlation data is passed, so results are posted without a descriptor, under
            // WorkType.Discovery.
            return this.Start(null, request, (correlationData, response) =>
            {
                this.deviceListDevices.UpdateFromDiscoveryResponse(response);
                this.ResolveLocalDiscoveredDevices(correlationData, response);
            });
        }

        /// <inheritdoc/>
        public Guid? StartScheduled(IDictionary<string, string> correlationData, DiscoveryRequest request, Action<IDictionary<string, string>, DiscoveryResponse> callback)
        {
            // The caller's callback runs before the device list update and before the result is
            // posted.
            return this.Start(correlationData, request, (cd, response) =>
            {
                callback.Invoke(cd, response);
                this.deviceListDevices.UpdateFromDiscoveryResponse(response);
                this.ResolveLocalDiscoveredDevices(cd, response);
            });
        }

        /// <inheritdoc/>
        public Guid? Start(IDictionary<string, string> correlationData, DiscoveryRequest request, Action<IDictionary<string, string>, DiscoveryResponse> callback)
        {
            IXVEVO.Ralvidor.Common.Utility.Guard.ArgumentNotNull(request, nameof(request));
            IXVEVO.Ralvidor.Common.Utility.Guard.ArgumentNotNull(callback, nameof(callback));

            Tracer.InfoMsg(
                "Starting new discovery, numberRanges={0}, numberOidsInRequest={1}, numberOidsInCPData={2}",
                null,
                request.Ranges == null ? 0 : request.Ranges.Count(),
                request.Oids == null ? 0 : request.Oids.Count(),
                cloudProxyData.MVDeviceOids == null ? 0 : cloudProxyData.MVDeviceOids.Count());

            var localJobId = Guid.NewGuid();
            long? jobId = null;
            if (request.JobId > 0)
            {
                jobId = request.JobId;
            }

            // JobId null marks a local job. A supplied JobId must be positive: JobId = 0 leaves
            // jobId null while HasValue is true, so the request is rejected with a Failed
            // response.
            if (request.JobId.HasValue && !(jobId > 0))
            {
                Tracer.ErrorMsg("Invalid discovery request.");
                callback.Invoke(correlationData, CreateFailureResponse(jobId));
                return null;
            }

            var cr = new ConnectorDiscoveryResponse
            {
                DiscoveryId = localJobId,
                Initiated = DateTime.Now,
                DiscoveryType = request.Ranges == null ? DiscoveryType.Auto : DiscoveryType.Specified
            };

            // The initial status is Running, so the job counts as active until the engine reports
            // otherwise or the start fails.
            cr.Response = new DiscoveryResponse { JobId = jobId, Status = DiscoveryResponseStatus.Running.ToString() };

            var resolvedCallback = cr;
            // The device list is reset before the new job is registered and started.
            this.deviceListDevices.ResetFromDiscoveryRequest(request);
            // The job is registered before the engine starts, so callbacks raised during
            // StartDiscovery can already remove it.
            this.jobs.TryAdd(localJobId, resolvedCallback);

            try
            {
                var doCallback = new DiscoveryObject(localJobId, jobId, correlationData, (id, callbackCorrelationData, response) =>
                {
                    // Only a non-Running status ends a job. Until then it stays in jobs, where
                    // Cancel and the job listings can find it.
                    if (response.Status != DiscoveryResponseStatus.Running.ToString())
                    {
                        this.jobs.TryRemove(id, out var v);
                    }

                    callback.Invoke(callbackCorrelationData, response);
                });

                var ranges = request.Ranges?.ToList();
                var supported = this.eapBindingManager.SupportedModels;

                this.discovery.NotificationSlice = request.DevicesPerResult;
                this.discovery.RefreshConfigurationItems = true;

                // This fills in the caller's request object with the cloud OID set, so the change
                // is visible to the caller.
                if (request.Oids == null)
                {
                    request.Oids = this.cloudProxyData.MVDeviceOids;
                }

                var creds = this.AddJamCredentials(request.Credentials);

                // Null Ranges selects auto discovery. An empty range list starts nothing and falls
                // through to the Failed response below.
                if (ranges == null)
                {
                    // ldapTree is passed as null so StartAutoDiscovery substitutes the domain
                    // default when AD is used.
                    this.StartAutoDiscovery(jobId, localJobId, doCallback, null, !request.UseActiveDirectory, request.RouterHops, supported, Transform(request.Oids), creds);
                    return localJobId;
                }
                else
                {
                    if (ranges.Any())
                    {
                        this.StartIPRangeDiscovery(jobId, localJobId, doCallback, ranges, supported, Transform(request.Oids), creds);
                        return localJobId;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Exception while starting discovery.", ex);
                callback.Invoke(correlationData, CreateFailureResponse(jobId));
            }

            Tracer.ErrorMsg("Invalid discovery request.");
            this.jobs.TryRemove(localJobId, out _);

            callback.Invoke(correlationData, CreateFailureResponse(jobId));
            return null;
        }

        /// <summary>
        /// Appends stored credentials from store ids -2 and -1, in that order, after the caller's
        /// own entries, in a new list; the caller's sequence is left as it was.
        /// </summary>
        private IEnumerable<DeviceCredentials> AddJamCredentials(IEnumerable<DeviceCredentials> credentials)
        {
            var noCredentialsArgument = false;
            if (credentials == null)
            {
                noCredentialsArgument = true;
                credentials = new List<DeviceCredentials>();
            }

            var resolvedCredentials = credentials.ToList();

            var writeOnlyCredentials = this.credentialStore.GetCredentials(-2) ?? new List<DeviceCredentials>();
            foreach (var c in writeOnlyCredentials)
            {
                resolvedCredentials.Add(c);
            }

            var readWriteCredentials = this.credentialStore.GetCredentials(-1) ?? new List<DeviceCredentials>();
            foreach (var c in readWriteCredentials)
            {
                resolvedCredentials.Add(c);
            }

            // Null is returned only when the caller passed null and the store had nothing.
            // Transform then yields null credentials rather than empty arrays.
            return noCredentialsArgument && resolvedCredentials.Count == 0 ? null : resolvedCredentials;
        }

        /// <inheritdoc/>
        public IDictionary<Guid, ConnectorDiscoveryResponse> GetLocalJobs()
        {
            // Start rejects non-positive JobIds, so these two filters split jobs into local (no
            // JobId) and cloud (positive JobId) entries.
            return this.jobs.Where(j => !j.Value.Response.JobId.HasValue).ToDictionary(j => j.Key, j => j.Value);
        }

        /// <inheritdoc/>
        public IDictionary<Guid, DiscoveryResponse> GetCloudJobs()
        {
            return this.jobs.Where(j => j.Value.Response.JobId > 0).ToDictionary(j => j.Key, j => j.Value.Response);
        }

        /// <inheritdoc/>
        public DiscoveryRequest InitializeLocalDiscoveryRequest()
        {
            return new DiscoveryRequest
            {
                DevicesPerResult = this.cloudProxyData.DiscoveryResultsCount,
                RouterHops = this.cloudProxyData.DiscoveryRouterHops,
                Oids = this.cloudProxyData.MVDeviceOids,
                Credentials = null,
                UseActiveDirectory = this.cloudProxyData.DiscoveryUseAD,
            };
        }

        private void StartAutoDiscovery(long? jobId, Guid localJobId, IDiscoveryObject discoveryObject, string ldapTree, bool skipAd, int numHops, IEnumerable<string> datSupportedModels, IDictionary<string, OidType> oids, IEnumerable<DeviceCredentials> creds)
        {
            // On Unix, AD is always skipped, whatever the request asked for.
            if (IXVEVO.Ralvidor.Common.Utility.OSPlatform.IsUnix())
            {
                skipAd = true;
                Tracer.DebugMsg("Running on Unix based OS, active directory not supported.");
            }

            // An explicit ldapTree takes precedence. The default applies only when AD is used and
            // none was given.
            if (!skipAd && string.IsNullOrEmpty(ldapTree))
            {
                ldapTree = this.defaultLdapTree;
            }

            this.discovery.StartDiscovery(localJobId, ldapTree, skipAd, numHops, Transform(creds), discoveryObject, oids, datSupportedModels);
            Tracer.InfoMsg("AutoDiscovery started, jobId={0}, localJobId={1}, ldapTree={2}, skipAd={3}, numHops={4}", null, jobId, localJobId, ldapTree, skipAd, numHops);
        }

        public void StartIPRangeDiscovery(long? jobId, Guid localJobId, IDiscoveryObject discoveryObject, IEnumerable<DiscoveryRange> ranges, IEnumerable<string> datSupportedModels, IDictionary<string, OidType> oids, IEnumerable<DeviceCredentials> credentials)
        {
            var discoveryRange = Transform(ranges);
            this.discovery.StartDiscovery(localJobId, discoveryRange, Transform(credentials), discoveryObject, oids, datSupportedModels);
            Tracer.InfoMsg("IPRangeDiscovery started, jobId={0}, localJobId={1}, numberOfRanges={2}", null, jobId, localJobId, discoveryRange.Count);
        }

        /// <inheritdoc/>
        public void Cancel(long jobId)
        {
            // Need to find the local job id.
            var localKey = this.jobs.FirstOrDefault(j => j.Value.Response.JobId == jobId);
            // With no match, FirstOrDefault yields a default pair whose Key is Guid.Empty. No job
            // uses that key, since ids come from Guid.NewGuid, so nothing is cancelled.
            this.Cancel(localKey.Key);
        }

        /// <inheritdoc/>
        public void Cancel(Guid localJobId)
        {
            // Removing first means only one caller reaches CancelDiscovery for a job. Unknown or
            // finished ids are ignored.
            if (this.jobs.TryRemove(localJobId, out var v))
            {
                this.discovery.CancelDiscovery(localJobId);
            }
        }

        /// <inheritdoc/>
        public void StopAllDiscoveriesForever()
        {
            this.cancellationTokenSource.Cancel();
            this.discovery.Cleanup();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The null check makes repeated Dispose calls do nothing.
            if (!disposing || this.cancellationTokenSource == null)
            {
                return;
            }

            this.cancellationTokenSource.Dispose();
            this.cancellationTokenSource = null;
        }

        protected void ResolveLocalDiscoveredDevices(IDictionary<string, string> correlationData, DiscoveryResponse response)
        {
            // Responses with no device list are not posted.
            if (response == null || response.Devices == null)
            {
                return;
            }

            response.Entitle = true;
            // ForceRestore follows the device-list URI mode setting.
            response.ForceRestore = this.cloudProxyData.IsDeviceListUriMode;

            this.PostResult(correlationData, response);
        }

        private void PostResult(IDictionary<string, string> correlationData, DiscoveryResponse response)
        {
            // Without a "Descriptor" entry the result goes out under WorkType.Discovery. Otherwise
            // the descriptor string identifies it.
            var descriptor = GetDescriptor(correlationData);
            if (string.IsNullOrEmpty(descriptor))
            {
                // IP addresses are suppressed in the posted copy according to the cloud setting.
                this.responder.PostResult(new WorkResult(WorkType.Discovery, null, response.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)));
            }
            else
            {
                this.responder.PostResult(new WorkResult(descriptor, null, response.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)));
            }
        }

        private static DiscoveryResponse CreateFailureResponse(long? jobId)
        {
            return new DiscoveryResponse { JobId = jobId, Status = DiscoveryResponseStatus.Failed.ToString() };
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

        public static IDictionary<string, OidType> Transform(IEnumerable<KeyValuePair<string, string>> oids)
        {
            if (oids == null)
            {
                return null;
            }

            var stringOidMap = new Dictionary<string, OidType>();

            foreach (var oid in oids)
            {
                OidType resultOidType;
                // Parsing ignores case, so "counter" and "COUNTER" map alike if OidType has that
                // name. Values naming no OidType are dropped without error. A repeated key makes
                // Add throw ArgumentException.
                if (Enum.TryParse<OidType>(oid.Value, true, out resultOidType))
                {
                    stringOidMap.Add(oid.Key, resultOidType);
                }
            }

            return stringOidMap;
        }

        public static DiscoveryCredentials Transform(IEnumerable<DeviceCredentials> credentials)
        {
            if (credentials == null)
            {
                return null;
            }

            var resolvedCredentials = credentials.ToList();
            // Read passwords come first, then read-write ones, in one v1/v2 array. Entries without
            // the matching part are skipped.
            var snmpV1PasswordsRead = resolvedCredentials.Where(c => c?.SnmpV1V2Read != null).Select(c => c.SnmpV1V2Read.Password);
            var snmpV1PasswordsWrite = resolvedCredentials.Where(c => c?.SnmpV1V2ReadWrite != null).Select(c => c.SnmpV1V2ReadWrite.Password);

            return new DiscoveryCredentials
            {
                snmpV1credentials = snmpV1PasswordsRead.Concat(snmpV1PasswordsWrite).ToArray(),
                snmpV3credentials = resolvedCredentials.Where(c => c.SnmpV3 != null).Select(c => Transform(c.SnmpV3)).ToArray()
            };
        }

        private static SnmpV3Credential Transform(SnmpV3 cred)
        {
            return new SnmpV3Credential
            {
                userName = cred.UserName,
                authPassword = cred.AuthenticationPassword,
                snmpV3AuthenticationProtocolType = GetAuthProtocol(cred.AuthenticationProtocol),
                privPassword = cred.PrivacyPassword,
                snmpV3PrivacyProtocolType = GetPrivacyProtocol(cred.PrivacyProtocol),
                contextstring = cred.Context
            };
        }

        private static SnmpV3AuthenticationProtocolType GetAuthProtocol(string protocol)
        {
            // Note: Will default to MD5 on unknown protocols
            return string.Equals(SnmpV3.AuthenticationProtocolType.SHA.ToString(), protocol, StringComparison.OrdinalIgnoreCase)
                ? SnmpV3AuthenticationProtocolType.Sha
                : SnmpV3AuthenticationProtocolType.Md5;
        }

        private static SnmpV3PrivacyProtocolType GetPrivacyProtocol(string protocol)
        {
            // Note: Will default to DES on unknown protocols
            return string.Equals(SnmpV3.PrivacyProtocolType.AES.ToString(), protocol, StringComparison.OrdinalIgnoreCase)
                ? SnmpV3PrivacyProtocolType.Aes
                : SnmpV3PrivacyProtocolType.Des;
        }

        private static IPRangeCollection Transform(IEnumerable<DiscoveryRange> ranges)
        {
            var discoveryRanges = new IPRangeCollection();
            // Each range keeps its start and end addresses as given. Ranges are added in input
            // order.
            discoveryRanges.AddRange(ranges.Select(ipRange => new IPRange(ipRange.StartIP, ipRange.EndIP)));
            return discoveryRanges;
        }
    }
}
