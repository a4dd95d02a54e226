using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Diagnostic;
using System.Text.RegularExpressions;
using System.Net.Http.Formatting;
using System.Dynamic;
using IXVEVO.Ralvidor.Connector.Base;
using State = IXVEVO.Ralvidor.Common.Api.Proxy.State;


namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// -- DeviceConfigData (this ensures both Discovery and
    /// Concierge get metvreg[metric registry]/eqas[enhanced quality agent states])
    /// </summary>
    /// <example>
    /// URL
    /// Discovery
    /// http://localhost:5225/api/deviceConfigData
    /// </example>
    [RoutePrefix("api/deviceConfigData")]
    public class DeviceConfigDataController : BaseInternalController
    {
        private readonly IDeviceManager deviceManager;
        private readonly IDeviceCache deviceCache;
        private readonly IWebAppShutdown shutdown;
        /// <summary>
        /// Names are matched case-insensitively by IsInWhitelist. A name not on this list is not
        /// rejected; it is tagged with NonWhitelistPrefix and passed on.
        /// </summary>
        internal static IEnumerable<string> Whitelist = new[] {
            "VerifyAdmin",
            "VerifySnmpV1V2Read",
            "VerifySnmpV1V2ReadWrite",
            "VerifySnmpV3",
            // concierge use cases
            "CountTotals",       // EQAS
            "CountDetails",      // EQAS
            "Supplies",          // EQAS
            "Coverage",          // EQAS
            "PrtMarkerSupplies", // EQAS
            };
        /// <summary>
        /// Marker put in front of non-whitelisted config item names before submission.
        /// HideMetricsAndCredentials strips it from response names again, so callers get back the
        /// name they sent.
        /// </summary>
        internal const string NonWhitelistPrefix = "UnknownConfigItemName:";
        /// <summary>
        /// Accepts the empty string, exactly two alphanumerics, a single label, or dot-separated
        /// labels. Each label starts and ends alphanumeric and may hold '_' or '-' inside.
        /// "printer-01.corp.example" matches; "-printer" and "printer." do not.
        /// </summary>
        readonly Regex regex = new Regex(@"^$|^[a-zA-Z0-9]{2}$|^([a-zA-Z0-9]([_a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?\.)+[a-zA-Z0-9]([_a-zA-Z0-9\-]{0,62}[a-zA-Z0-9])?$|^[a-zA-Z0-9]([_a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?$");

        public DeviceConfigDataController(IDeviceManager deviceManager, IDeviceCache deviceCache, IWebAppShutdown shutdown)
        {
            Guard.ArgumentNotNull(deviceManager, "deviceManager");
            this.deviceManager = deviceManager;
            this.deviceCache = deviceCache;
            this.shutdown = shutdown;
        }

        /// <summary>
        /// Gets the state and configuration of a device
        /// </summary>
        /// <param name="deviceRequests">list of devicerequests to submit into core. The request formats are used by both internal and external calling layers</param>
        /// <returns>the device response that is normally sent via JSON as an output to whatever called the device manager.</returns>
        /// <remarks>
        /// Called by Discovery, Concierge, Printers API, NaaS, NOPsys, and self-care 
        /// This is the entry point into the Device Cache and Device Manager functions
        /// For security, limit config items to whitelist names, non-whitelist would fail with Qhmp comm status.
        /// </remarks>
        [Route("")]
        [ResponseType(typeof(Task<EnumerableResults<DeviceResponse>>))]
        [RequireApiKey]
        public async Task<EnumerableResults<DeviceResponse>> PostAsync(IList<DeviceRequest> deviceRequests)
        {
            // Every request in the batch runs concurrently. Results keep input order, and an empty
            // list gives empty Results. If any one request throws, for example on validation,
            // awaiting WhenAll rethrows and the whole batch fails with no partial results.
            Guard.ArgumentNotNull(deviceRequests, nameof(deviceRequests));
            var results = new EnumerableResults<DeviceResponse>
            {
                Results = await Task.WhenAll(
                    from d in deviceRequests
                    select SubmitAsync(d, shutdown.Token)
                )
            };
            return results;
       }

            
        /// <summary>
        /// Validates the request, then resolves it against the device cache. A cached Updating or
        /// Retry response is returned as it is; otherwise the request goes to the device manager.
        /// Config item names in the request are changed in place.
        /// </summary>
        private async Task<DeviceResponse> SubmitAsync(DeviceRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            Guard.ArgumentNotNull(request.DeviceIdentifier, "deviceIdentifier");
            DeviceIdentifier deviceIdentifier = request.DeviceIdentifier;
            // Needs at least an address or a device id. The expression is null when DeviceIdentity
            // or its DeviceId is null.
            if (string.IsNullOrEmpty(deviceIdentifier.Addressing?.Address) && (deviceIdentifier.DeviceIdentity?.DeviceId ?? default(long?)) == null)
            {
                throw new ArgumentException("Missing Device Identification or Addressing",nameof(deviceIdentifier) );
            }

            // Only a non-empty hostname is checked, so the regex's empty-string alternative never
            // decides here.
            if (deviceIdentifier.Addressing != null && !string.IsNullOrEmpty(deviceIdentifier.Addressing.HostName) && !regex.IsMatch(deviceIdentifier.Addressing.HostName))
            {
                throw new ArgumentException("Invalid hostname: " + deviceIdentifier.Addressing.HostName + ", character count: " + deviceIdentifier.Addressing.HostName.Count(), "hostname");
            }
            // This field rejects only a value that parses as IPv6. A value that does not parse at
            // all passes on unchanged.
            if (deviceIdentifier.Addressing != null && !string.IsNullOrEmpty(deviceIdentifier.Addressing.IPAddress) && IPAddress.TryParse(deviceIdentifier.Addressing.IPAddress, out IPAddress address))
            {
                if (address.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    throw new ArgumentException("Invalid IPAddress: " + deviceIdentifier.Addressing.IPAddress + ", address is a v6 address", "IPAddress");
                }
            }
            if (deviceIdentifier.Addressing != null && !string.IsNullOrEmpty(deviceIdentifier.Addressing.IPv6Address))
            {
                // The IPv6 field must both parse and be of the IPv6 family.
                if (!IPAddress.TryParse(deviceIdentifier.Addressing.IPv6Address, out IPAddress addressv6))
                {
                    throw new ArgumentException("Invalid IPv6Address: " + deviceIdentifier.Addressing.IPv6Address + ", address is not valid", "IPv6Address");
                }
                if (addressv6.AddressFamily != AddressFamily.InterNetworkV6)
                {
                    // just incase the cloud sent an IPv4 into the IPv6 field
                    throw new ArgumentException("Invalid IPv6Address: " + deviceIdentifier.Addressing.IPv6Address + ", address is not an IPv6 address, included address is of type " + addressv6.AddressFamily.ToString(), "IPv6Address");
                }
            }
            // For security check that config items are restricted to the whitelist
            if (request.ConfigItems != null)
            {
                // A null item or an empty name rejects the whole request. A whitespace-only name
                // counts as whitelisted in IsInWhitelist, so it keeps its name unprefixed.
                foreach (var configItem in request.ConfigItems)
                {
                    if (configItem == null)
                    {
                        throw new ArgumentException("Missing ConfigItem", "ConfigItem");
                    }
                    if (string.IsNullOrEmpty(configItem.Name))
                    {
                        throw new ArgumentException("Missing ConfigItem name", "ConfigItemName");
                    }
                    if (!IsInWhitelist(configItem.Name))
                    {
                        configItem.Name = NonWhitelistPrefix + configItem.Name;
                    }
                }
            }
            else
            {
                // A null ConfigItems is rejected, but an empty list is accepted.
                throw new ArgumentException("Missing ConfigItems", "ConfigItems");
            }
            // Get the device from persistence if it is there and attach it to the request so we can do it all in one database
            // access. If we throw a cache miss processing the request then we still have the device Device Manager will
            // use to lookup the device.
            DSDeviceResponseResult dsDeviceResponseResult = await deviceCache.ResolveDeviceAsync(request.DeviceIdentifier, true, cancelToken);
            // Stays NotInventoryDevice when the device is not in the cache.
            var ocvStatus = OcvStatus.NotInventoryDevice;
            var cacheDevice = dsDeviceResponseResult?.DSDevice;
            if (cacheDevice != null)
            {
                // A cached device overrides the caller's identity and addressing with the cached
                // identity and its resolution addressing.
                request.DeviceIdentifier = cacheDevice.ToDeviceIdentifier();
                request.DeviceIdentifier.Addressing = cacheDevice.ResolutionAddressing;
                ocvStatus = cacheDevice.GetOcvStatus();
            }

            // send response in case of  amv
            if (dsDeviceResponseResult?.DeviceResponse?.State?.Result == DeviceResultStatus.Updating.ToString() || dsDeviceResponseResult?.DeviceResponse?.State?.Result == DeviceResultStatus.Retry.ToString())
            {
                // A cached Updating or Retry state skips the device manager. Each requested item
                // is echoed back carrying the overall device state.
                var response = new DeviceResponse()
                {
                    DeviceIdentifier = dsDeviceResponseResult.DeviceResponse.DeviceIdentifier,
                    State = dsDeviceResponseResult.DeviceResponse.State,
                    OcvStatus = dsDeviceResponseResult.DeviceResponse.OcvStatus,
                    PerformanceMetrics = dsDeviceResponseResult.DeviceResponse.PerformanceMetrics,
                    ConfigItems = GetDeviceRequestconfigItems(request, dsDeviceResponseResult.DeviceResponse)
                };
                // Scrubbing happens before the credential-state wrapper is built, so the wrapper
                // starts from the already-scrubbed response.
                HideMetricsAndCredentials(response);

                return PreserveCredentialState(response, dsDeviceResponseResult.DeviceResponse);
            }

            var internalDeviceResponse = await deviceManager.SubmitAsync(request, ocvStatus, cacheDevice, cancelToken);

            // dsDeviceResponseResult may be null. The type test in PreserveCredentialState then
            // fails and the device manager response is returned as it is.
            var result = PreserveCredentialState(internalDeviceResponse.Response, dsDeviceResponseResult?.DeviceResponse);

            if (result != null)
            {
                HideMetricsAndCredentials(result);
            }

            return result;           
        }


        /// <summary>
        /// Builds one entry per requested item, in request order. Names still carry
        /// NonWhitelistPrefix at this point and are stripped later.
        /// </summary>
        private static IEnumerable<ConfigItemResponse> GetDeviceRequestconfigItems(DeviceRequest request, DeviceResponse response)
        {
            List<ConfigItemResponse> items = new List<ConfigItemResponse>();
            foreach (var item in request.ConfigItems)
            {
                items.Add(GetConfigItemResponse(item, response));
            }
            return items;
        }

        private static ConfigItemResponse GetConfigItemResponse(ConfigItem item, DeviceResponse response)
        {
            // response.State is non-null here, because the only caller reaches this after reading
            // State.Result.
            ConfigItemResponse cir = new ConfigItemResponse
            {
                Name = item.Name,
                State = new State
                {
                    Result = response.State.Result,
                    Reason = response.State.Reason
                }
            };
            return cir;
        }
        /// <summary>
        /// Mutates the response in place, and ConfigItems must be non-null for the loop. Replace
        /// removes every occurrence of the prefix, not only a leading one.
        /// </summary>
        private static void HideMetricsAndCredentials(DeviceResponse response)
        {
            if (response.DeviceIdentifier != null)
            {
                response.DeviceIdentifier.DeviceCredentials = null;
            }
            response.PerformanceMetrics = null;
            foreach (var item in response.ConfigItems)
            {
                if (item != null && item.Name != null)
                {
                    item.Name = item.Name.Replace(NonWhitelistPrefix, string.Empty);
                }
            }
        }

        /// <summary>
        /// Carries the cached credential state forward when the new response has none. A response
        /// that is already a CredentialStateDeviceResponse is returned unchanged.
        /// </summary>
        private static DeviceResponse PreserveCredentialState(DeviceResponse recentResponse, DeviceResponse oldResponse)
        {
            var result = recentResponse;
            if (oldResponse is CredentialStateDeviceResponse deviceResponse && !(recentResponse is CredentialStateDeviceResponse))
            {
                result = new CredentialStateDeviceResponse(recentResponse, deviceResponse.CredentialState);
            }
            return result;
        }

        private static bool IsInWhitelist(string configItemName)
        {
            // Null or whitespace counts as whitelisted. Callers reject null and empty names first,
            // so in practice only whitespace-only names take this path.
            return string.IsNullOrWhiteSpace(configItemName) || Whitelist.Any(whitelistName =>
              string.Equals(whitelistName, configItemName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
