using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Dns
{
    /// <summary>
    /// DNS diagnostic: forward lookup of the host name and its variants, plus reverse lookup of
    /// each known IP. Every lookup becomes its own case in a single result.
    /// </summary>
    public sealed class DnsTest : DeviceDiagnosticTest
    {
        private static readonly IXVEVO.Ralvidor.Common.Diagnostic.ITracer Tracer = IXVEVO.Ralvidor.Common.Diagnostic.InstrumentationFactory.CreateTracer(typeof(DnsTest));
        private readonly IDnsResolver dnsResolver;

        public const string Name = "Dns";
        public const string HostNameLookupCaseName = "HostNameLookup";
        public const string HostNameExtensionFormat = " ({0})";
        public const string IPReverseLookupCaseName = "IPReverseLookup";

        public const string HostNameLookupNotTestedDetails = "HostName lookup was not performed because the request did not provide a HostName, and the IP reverse lookup could not find one to try";

        public const string IPReverseLookupNotTestedDetails = "IP reverse lookup was not performed because the request did not provide an IP, and the HostName lookup could not find one to try";

        public const string IPReverseLookupDetailsFormat = "Successfully resolved address {0} to hostname {1}";

        public const string HostNameLookupDetailsFormat = "Successfully resolved hostname {0} to the following IPs [ {1} ]";

        public const string Description = "Determines if the connector can resolve a device address.";

        public const string RoundtripTimeFormat = "Roundtrip time {0}ms";

        public const string IPParseExceptionDetailsFormat = "'{0}' did not parse to a valid IPAddress";

        public const string ExceptionFailureDetailsFormat = "Resolving {0} threw an exception with message '{1}'";

        private DnsTest(IDnsResolver dnsResolver)
        {
            this.dnsResolver = dnsResolver;
        }

        public static DnsTest Create(IDnsResolver dnsResolver)
        {
            return new DnsTest(dnsResolver);
        }

        public override string TestName
        {
            get { return Name; }
        }

        public override string TestDescription
        {
            get { return Description; }
        }

        public override async System.Threading.Tasks.Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {
            var dnsTestResult = new DeviceDiagnosticTestResult
            {
                Name = TestName,
                Description = TestDescription,
                Retries = request.Retries,
                Timeout = request.Timeout,
                InputParameters = request.Parameters
            };

            // Access is supplied by the base class and holds the device's host name and addresses
            // from the request.
            string host = Access.HostName;
            var deviceIPs = new HashSet<IPAddress>();
            // Addresses that fail to parse are recorded as failed cases and left out of the set.
            // The HashSet removes any duplicate IPs.
            var deviceIPv6 = TryParsePassedIPAddress(Access.IPv6Address, dnsTestResult);
            if (deviceIPv6 != null)
            {
                deviceIPs.Add(deviceIPv6);
            }

            var deviceIPv4 = TryParsePassedIPAddress(Access.IPv4Address, dnsTestResult);
            if (deviceIPv4 != null)
            {
                deviceIPs.Add(deviceIPv4);
            }

            var extensions = new List<string>();
            string ext;
            // Extensions may be separated by spaces, commas, semicolons or pipes. Empty entries
            // are dropped, so "a, b" gives two entries.
            if (request.Parameters.TryGetValue("Extensions", out ext))
            {
                char[] delim = { ' ', ',', ';', '|' };
                var parsedExtensions = ext.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                extensions.AddRange(parsedExtensions);
            }

            // With a host name, its lookups run first so that the IPs they find are also
            // reverse-checked. Without one, the reverse lookups run first and the first host name
            // they find is then forward-resolved.
            if (!string.IsNullOrEmpty(host))
            {
                var resolvedFromHost = await ResolveHostNames(host, dnsTestResult, extensions);
                deviceIPs.UnionWith(resolvedFromHost);

                await ResolveIPs(deviceIPs, dnsTestResult);
            }
            else
            {
                var resolvedHost = await ResolveIPs(deviceIPs, dnsTestResult);
                // host is null or empty here, so the first resolved name (or null) replaces it.
                host = string.IsNullOrEmpty(host) ? resolvedHost : host;

                await ResolveHostNames(host, dnsTestResult, extensions);
            }

            return new List<DeviceDiagnosticTestResult> { dnsTestResult };
        }

        private async System.Threading.Tasks.Task<string> ResolveIPs(HashSet<IPAddress> deviceIPs, DeviceDiagnosticTestResult result)
        {
            string finalResolvedHost = null;
            // The NotTested case is only added when there are no IPs. The loop below then does
            // nothing.
            if (deviceIPs.Count == 0)
            {
                Tracer.InfoMsg(string.Format("No IPAddress to try, {0}={1}", Access.MainAccessType, Access.MainAccess));
                result.Results.Add(IPReverseLookupCaseName, new CaseResult
                {
                    Name = IPReverseLookupCaseName,
                    Result = NotTestedResult,
                    Details = IPReverseLookupNotTestedDetails
                });
            }

            foreach (var deviceIP in deviceIPs)
            {
                // The key is built as "IPReverseLookup (addr)". RunResolveIP stores it under a
                // form with dots replaced by dashes, except on the null path.
                var caseResultKey = IPReverseLookupCaseName + string.Format(HostNameExtensionFormat, deviceIP.ToString());
                var host = await RunResolveIP(deviceIP, result, caseResultKey );
                // Keeps the first host name that resolved. Later results never overwrite it.
                finalResolvedHost = finalResolvedHost ?? host;
            }

            return finalResolvedHost;
        }



        private async System.Threading.Tasks.Task<string> RunResolveIP(IPAddress deviceIP,DeviceDiagnosticTestResult result, string caseResultKey)
        {
            var reverseLookupCaseResult = new CaseResult
                {
                    Name = IPReverseLookupCaseName,
                    Result = NotTestedResult,
                    Details = IPReverseLookupNotTestedDetails,
                };
            string host = null;

            // Dots become dashes in stored keys, for example "IPReverseLookup (10-0-0-1)".
            // Results.Add throws if a key repeats.
            var sanitizedKey = Regex.Replace(caseResultKey, @"\.", @"-");
            if (deviceIP == null)
            {
                result.Results.Add(caseResultKey, reverseLookupCaseResult);
                return host;
            }

            var stopWatch = new Stopwatch();
            stopWatch.Start();

            try
            {
                // A reverse lookup counts as passed whenever it returns, with whatever HostName it
                // gives.
                var hostEntry = await this.dnsResolver.GetHostEntryAsync(deviceIP);
                reverseLookupCaseResult.Result = PassedResult;
                reverseLookupCaseResult.Details = string.Format(IPReverseLookupDetailsFormat, deviceIP.ToString(), hostEntry.HostName);
                host = hostEntry.HostName;
            }
            catch (SocketException se)
            {
                reverseLookupCaseResult.Details = string.Format(ExceptionFailureDetailsFormat, deviceIP.ToString(), se.Message);
                // The SocketError name goes into Error, for example "HostNotFound".
                reverseLookupCaseResult.Error = Enum.GetName(typeof(SocketError), se.SocketErrorCode);
                reverseLookupCaseResult.Result = FailedResult;
                Tracer.ErrorMsg(string.Format("SocketException durring IPAddress resolution, {0}, {1}={2}", se.Message, Access.MainAccessType, Access.MainAccess));
            }
            catch (Exception e)
            {
                SetGeneralException(reverseLookupCaseResult, deviceIP.ToString(), e);
                Tracer.ErrorMsg(string.Format("Exception durring IPAddress resolution, {0}, {1}={2}", e.Message, Access.MainAccessType, Access.MainAccess));
            }
            finally
            {
                stopWatch.Stop();
                reverseLookupCaseResult.Elapsed = stopWatch.ElapsedMilliseconds;
                // The case is recorded in finally, so every attempt is stored with its elapsed
                // time, even when it fails.
                result.Results.Add(sanitizedKey, reverseLookupCaseResult);
            }
            return host;
        }

        private async System.Threading.Tasks.Task<HashSet<IPAddress>> ResolveHostNames(string deviceHostName, DeviceDiagnosticTestResult result, List<string> extensions)
        {
            var resolvedIPs = new HashSet<IPAddress>();
            // Matches dotted names made of word characters, such as "printer.corp.local". Group 1
            // is the first label, "printer", which is tried as the base name.
            var hostRegex = new Regex(@"^(\w+)(\.\w+)+$");

            // Only null skips the lookup. An empty name is still passed to the resolver.
            if (deviceHostName == null)
            {
                result.Results.Add(HostNameLookupCaseName, new CaseResult
                {
                    Name = HostNameLookupCaseName,
                    Result = NotTestedResult,
                    Details = HostNameLookupNotTestedDetails
                });
                return resolvedIPs;
            }

            var resolvedFromOriginalHost = await RunResolveHostName(deviceHostName, HostNameLookupCaseName, result);
            resolvedIPs.UnionWith(resolvedFromOriginalHost);
            
            var strippedHostMatch = hostRegex.Match(deviceHostName);
            if (strippedHostMatch.Success)
            {
                // From here on, extensions are appended to the stripped base label, not to the
                // full name.
                deviceHostName = strippedHostMatch.Groups[1].Value;
                
                var baseTestName = HostNameLookupCaseName + string.Format(HostNameExtensionFormat, "base");
                var resolvedFromBaseHost = await RunResolveHostName(deviceHostName, baseTestName, result);
                resolvedIPs.UnionWith(resolvedFromBaseHost);
            }

            foreach(var extension in extensions)
            {
                // Extensions are concatenated directly, so they must include any leading dot, for
                // example "prn" plus ".corp" gives "prn.corp".
                var caseResultKey = deviceHostName + extension;

                var testName = HostNameLookupCaseName + string.Format(HostNameExtensionFormat, extension);
                var resolvedFromExtension = await RunResolveHostName(caseResultKey, testName,result);
                resolvedIPs.UnionWith(resolvedFromExtension);
            }

            return resolvedIPs;
        }

        private async System.Threading.Tasks.Task<HashSet<IPAddress>> RunResolveHostName(string deviceHostName, string testName, DeviceDiagnosticTestResult result)
        {
            var resolvedIPs = new HashSet<IPAddress>();
            var stopWatch = new Stopwatch();
            stopWatch.Restart();
            var caseResult = new CaseResult
            {
                Name = testName,
                Result = NotTestedResult,
                Details = HostNameLookupNotTestedDetails
            };
            
            var sanitizedKey = Regex.Replace(caseResult.Name, @"\.", @"-");
            // If a case with the same name was already recorded, the lookup is skipped and returns
            // no IPs. This guards Results.Add against a duplicate key.
            if (result.Results.ContainsKey(sanitizedKey))
            {
                return resolvedIPs;
            }

            try
            {
                var deviceIps = await dnsResolver.GetHostAddressesAsync(deviceHostName);
                if (deviceIps != null)
                {
                    // A null answer from the resolver still passes, with an empty IP list.
                    resolvedIPs = new HashSet<IPAddress>(deviceIps);
                }
                caseResult.Result = PassedResult;
                var ipString = String.Join(", ", resolvedIPs);
                caseResult.Details = string.Format(HostNameLookupDetailsFormat, deviceHostName, ipString);
            }
            catch (SocketException se)
            {
                caseResult.Details = string.Format(ExceptionFailureDetailsFormat, deviceHostName, se.Message);
                caseResult.Error = Enum.GetName(typeof(SocketError), se.SocketErrorCode);
                caseResult.Result = FailedResult;
                Tracer.ErrorMsg(string.Format("SocketException durring HostName resolution, {0}, {1}={2}", se.Message, Access.MainAccessType, Access.MainAccess));
            }
            catch (Exception e)
            {
                SetGeneralException(caseResult, deviceHostName, e);
                Tracer.ErrorMsg(string.Format("Exception durring HostName resolution, {0}, {1}={2}", e.Message, Access.MainAccessType, Access.MainAccess));
            }
            finally
            {
                stopWatch.Stop();
                caseResult.Elapsed = stopWatch.ElapsedMilliseconds;
            }
            result.Results.Add(sanitizedKey, caseResult);

            return resolvedIPs;
        }

        /// <summary>
        /// Records a non-socket failure, using the exception type name as the Error.
        /// </summary>
        private static void SetGeneralException(CaseResult caseResult, string input, Exception e)
        {
            caseResult.Details = string.Format(ExceptionFailureDetailsFormat, input, e.Message);
            caseResult.Error = e.GetType().Name;
            caseResult.Result = FailedResult;
        }

        /// <summary>
        /// Returns null for a null, empty or unparsable address. Only an address that is present
        /// but unparsable records a failed case, and only once per key.
        /// </summary>
        private IPAddress TryParsePassedIPAddress(string address, DeviceDiagnosticTestResult result)
        {
            IPAddress deviceIP;
            if (!string.IsNullOrEmpty(address) && IPAddress.TryParse(address, out deviceIP))
            {
                return deviceIP;
            }
            if (!string.IsNullOrEmpty(address))
            {
                Tracer.ErrorMsg(string.Format("Failed to parse {0} to an IPAddress, {1}={2}", address, Access.MainAccessType, Access.MainAccess));
                // This key is not dot-sanitized, unlike the keys written by RunResolveIP.
                var ipReverseLookupCaseResultKey = IPReverseLookupCaseName + string.Format(HostNameExtensionFormat, address);
                if (result.Results.ContainsKey(ipReverseLookupCaseResultKey))
                {
                    return null;
                }
                var caseResult = new CaseResult
                {
                    Name = ipReverseLookupCaseResultKey,
                    Elapsed = 0,
                    Value = null,
                    Details = "",
                    Error = string.Format(IPParseExceptionDetailsFormat, address),
                    Result = FailedResult
                };

                result.Results.Add(ipReverseLookupCaseResultKey, caseResult);
            }
            return null;
        }
    }
}
