using System;
using System.Linq;
using System.Net;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Web.Http;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Static checks for discovery requests. Every failure throws, so a method that returns has
    /// passed.
    /// </summary>
    public static class DiscoverySettingsValidator
    {
        private const int MaxCredentials = 10;
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoverySettingsValidator));

        /// <summary>
        /// Only Auto and Specified pass. Any other value, including an undefined cast number, is
        /// rejected with 400 Bad Request.
        /// </summary>
        public static void ValidateDiscoveryType(DiscoveryType discoveryType)
        {
            if (discoveryType != DiscoveryType.Auto &&
                discoveryType != DiscoveryType.Specified)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// A scheduled request must repeat, so Once and None are rejected. A one-off request
        /// accepts only Once or None.
        /// </summary>
        public static void ValidateDiscoveryRecurrence(DiscoveryRecurrence recurrence, bool isScheduleRequest)
        {
            if (isScheduleRequest)
            {
                if (recurrence == DiscoveryRecurrence.Once ||
                    recurrence == DiscoveryRecurrence.None)
                {
                    throw new ArgumentException("invalid recurrenceInterval");
                }
            }
            else
            {
                if (recurrence != DiscoveryRecurrence.Once && recurrence != DiscoveryRecurrence.None)
                {
                    throw new ArgumentException("invalid recurrenceInterval");
                }
            }
        }

        public static void ValidateDiscoveryCredentials(DeviceDiscoverySettings settings)
        {
            // A null settings object passes. The limit applies to all aggregated credentials
            // together, so 11 spread across several types still fails.
            if (null != settings && settings.AggregateCredentials().Count() > MaxCredentials)
            {
                throw new ArgumentException(
                    $"Maximum number of credentials allowed is {MaxCredentials}");
            }
        }

        /// <summary>
        /// Returns one DiscoveryRange per input, in input order. An empty sequence, or any null,
        /// empty or unparseable entry, rejects the whole list.
        /// </summary>
        public static IEnumerable<DiscoveryRange> ValidateIPRanges(IEnumerable<IPAddressRange> addressRanges)
        {
            Guard.ArgumentNotNull(addressRanges, nameof(addressRanges));

            var ranges = new List<DiscoveryRange>();

            // The sequence is enumerated twice, once by Any() and once by the loop.
            if (addressRanges.Any())
            {
                foreach (var addressRange in addressRanges)
                {
                    if (addressRange == null)
                    {
                        Tracer.ErrorMsg("Null range specified - Must have a valid range");
                        throw new ArgumentException("Null range specified - Must have a valid range");
                    }
                    if (String.IsNullOrEmpty(addressRange.StartAddress) || String.IsNullOrEmpty(addressRange.EndAddress))
                    {
                        Tracer.ErrorMsg("Start and/or end address is empty, StartAddress=" + (addressRange.StartAddress ?? "null") + ", EndAddress=" + (addressRange.EndAddress ?? "null"));
                        throw new ArgumentException("Invalid address range found");
                    }
                    IPAddress startAddress, endAddress;
                    
                    if (IPAddress.TryParse(addressRange.StartAddress, out startAddress) && IPAddress.TryParse(addressRange.EndAddress, out endAddress))
                    {
                        // If either end is IPv6, both must be the same address, e.g. "fe80::1" to
                        // "fe80::1". A mix of IPv4 and IPv6 is never equal, so it throws.
                        if (startAddress.AddressFamily == AddressFamily.InterNetworkV6 || endAddress.AddressFamily == AddressFamily.InterNetworkV6) {
                            if (!startAddress.Equals(endAddress)) {
                                Tracer.ErrorMsg("IPv6 discoveries are not allowed to be a range, StartAddress=" + (addressRange.StartAddress ?? "null") + ", EndAddress=" + (addressRange.EndAddress ?? "null"));
                                throw new ArgumentException("IPv6 discoveries are not allowed to be a range");
                            }
                        }
                        // The address strings are kept exactly as given, not in their parsed form.
                        var range = new DiscoveryRange { StartIP = addressRange.StartAddress, EndIP = addressRange.EndAddress };
                        ranges.Add(range);
                    }
                    else
                    {
                        Tracer.ErrorMsg("Specified start and/or end address is not parseable, StartAddress=" + addressRange.StartAddress + ", EndAddress=" + addressRange.EndAddress);
                        throw new ArgumentException("Invalid address range found");
                    }
                }

                return ranges;
            }

            Tracer.ErrorMsg("No address ranges defined for IP Range Discovery");            
            throw new ArgumentException("No address ranges defined for IP Range Discovery");
        }

    }
}
