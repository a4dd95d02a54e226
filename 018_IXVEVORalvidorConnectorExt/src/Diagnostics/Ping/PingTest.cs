using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Ext.Diagnostics;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Ping
{
    /// <summary>
    /// Sends an ICMP echo to each known address of the device and records one result per address.
    /// </summary>
    public sealed class PingTest : DeviceDiagnosticTest
    {
        public const string Name = "Ping";

        public const string CaseResultName = "Icmp";
        public const string TimeToLiveParameter = "TimeToLive";

        public const string SuccessDetailsFormat = "Successfully pinged address {0} within {1}ms and within {2} retries.";
        public const string FailureDetailsFormat = "Failed to ping address {0} within {1}ms and within {2} retries.";
        public const string ExceptionFailureDetailsFormat = "Ping to address {0} failed with message '{1}'";

        public const string Description = "Determines if there is an ICMP route to the specified address";

        public const string RoundtripTimeFormat = "Roundtrip time {0}ms";

        /// <summary>
        /// Used when the TimeToLive parameter is absent, not an integer, or not positive.
        /// </summary>
        public const int DefaultTimeToLive = 128;

        private readonly IPing icmp;

        private PingTest(IPing ping)
        {
            this.icmp = ping;
        }

        public override string TestName
        {
            get { return Name; }
        }

        public override string TestDescription
        {
            get { return Description; }
        }

        /// <summary>
        /// Pings each available address of the device: the HostName, the IPv4Address and the IPv6Address, in that order.
        /// One result is returned for each address that is available; if none are available, no results are returned.
        /// </summary>
        public async override Task<IEnumerable<DeviceDiagnosticTestResult>> ExecuteAsync(DeviceDiagnosticTestRequest request)
        {
            int ttl = GetTimeToLive(request);
            var allResults = new List<DeviceDiagnosticTestResult>();
            // Each address gets its own result so a failing host name lookup can be told apart
            // from an unreachable IP address.
            if (!string.IsNullOrEmpty(Access.HostName))
            {
                DeviceDiagnosticTestResult hostResult = new DeviceDiagnosticTestResult()
                {
                    Name = TestName + string.Format(NameExtensionFormat, "HostName"),
                    Description = TestDescription,
                    Retries = request.Retries,
                    Timeout = request.Timeout,
                    InputParameters = request.Parameters
                };

                await RunPingTest(hostResult, request, ttl, Access.HostName);
                allResults.Add(hostResult);
            }
            if (!string.IsNullOrEmpty(Access.IPv4Address))
            {
                DeviceDiagnosticTestResult hostResult = new DeviceDiagnosticTestResult()
                {
                    Name = TestName + string.Format(NameExtensionFormat, "IPv4Address"),
                    Description = TestDescription,
                    Retries = request.Retries,
                    Timeout = request.Timeout,
                    InputParameters = request.Parameters
                };
                await RunPingTest(hostResult, request, ttl, Access.IPv4Address);
                allResults.Add(hostResult);
            }
            if (!string.IsNullOrEmpty(Access.IPv6Address))
            {
                DeviceDiagnosticTestResult hostResult = new DeviceDiagnosticTestResult()
                {
                    Name = TestName + string.Format(NameExtensionFormat, "IPv6Address"),
                    Description = TestDescription,
                    Retries = request.Retries,
                    Timeout = request.Timeout,
                    InputParameters = request.Parameters
                };
                await RunPingTest(hostResult, request, ttl, Access.IPv6Address);
                allResults.Add(hostResult);
            }

            return allResults;
        }

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(PingTest));

        /// <summary>
        /// Adds exactly one "Icmp" case to the result whatever happens, with the elapsed time
        /// measured across the send and any exception handling.
        /// </summary>
        private async Task RunPingTest(DeviceDiagnosticTestResult result, DeviceDiagnosticTestRequest request, int ttl, string address)
        {
            var timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            var caseResult = new CaseResult() { Name = CaseResultName };
            try
            {
                // Only one send is made; request.Retries is echoed into the details text and is
                // not used to repeat the ping.
                IPingReply reply = await icmp.SendPingAsync(address, request.Timeout, ttl);
                caseResult.Details = GetDetailsFromReply(reply, request, address);
                caseResult.Error = GetErrorFromReply(reply);
                caseResult.Result = GetResultFromReply(reply);
                caseResult.Value = GetValueFromReply(reply);
            }
            catch (PingException pingException)
            {
                // PingException usually wraps the real cause; unwrapping it gives a specific
                // socket error name in place of the generic wrapper type.
                if (pingException.InnerException != null)
                {
                    var socketException = pingException.InnerException as SocketException;
                    if (socketException != null)
                    {
                        Tracer.ErrorMsg($"SocketException during ping test, {socketException.Message}, {Access.MainAccessType.ToString()}={Access.MainAccess}");
                        caseResult.Details = string.Format(ExceptionFailureDetailsFormat, address, socketException.Message);
                        // The error is the SocketError enum name, e.g. "HostNotFound", when the
                        // host name cannot be resolved.
                        caseResult.Error = Enum.GetName(typeof(SocketError), socketException.SocketErrorCode);
                        caseResult.Result = FailedResult;
                    }
                    else
                    {
                        Tracer.ErrorMsg($"Exception during ping test, {pingException.InnerException.Message}, {Access.MainAccessType.ToString()}={Access.MainAccess}");
                        SetGeneralException(caseResult, pingException.InnerException, address);
                    }
                }
                else
                {
                    Tracer.ErrorMsg($"PingException during ping test, {pingException.Message}, {Access.MainAccessType.ToString()}={Access.MainAccess}");
                    SetGeneralException(caseResult, pingException, address);
                }
            }
            catch (Exception exception)
            {
                Tracer.ErrorMsg($"Exception during ping test, {exception.Message}, {Access.MainAccessType.ToString()}={Access.MainAccess}");
                SetGeneralException(caseResult, exception, address);
            }
            finally
            {
                timer.Stop();
            }
            // Set after the finally so the elapsed time covers failures as well as replies.
            caseResult.Elapsed = timer.ElapsedMilliseconds;
            result.Results.Add(caseResult.Name, caseResult);
        }

        private int GetTimeToLive(DeviceDiagnosticTestRequest request)
        {
            string timeToLiveString;
            if (!request.Parameters.TryGetValue(TimeToLiveParameter, out timeToLiveString))
            {
                return DefaultTimeToLive;
            }
            int returnValue;
            if (!Int32.TryParse(timeToLiveString, out returnValue))
            {
                Tracer.WarningMsg($"In Ping test for {Access.MainAccessType.ToString()}={Access.MainAccess}, the TimeToLive parameter={timeToLiveString} is not an integer value.  Using default TTL[{DefaultTimeToLive}]");
                return DefaultTimeToLive;
            }
            // Zero and negative values are rejected because they are not valid TTLs for the ping
            // options.
            if (returnValue > 0) { return returnValue; }
            Tracer.WarningMsg($"In Ping test for {Access.MainAccessType.ToString()}={Access.MainAccess}, the TimeToLive parameter={timeToLiveString} is not a positive integer value.  Using default TTL[{DefaultTimeToLive}]");
            return DefaultTimeToLive;
        }

        public static PingTest Create(IPing ping)
        {
            return new PingTest(ping);
        }
        #region PingTest Helper functions.
        private static string GetDetailsFromReply(IPingReply reply, DeviceDiagnosticTestRequest request, string address)
        {
            return (reply.Status == IPStatus.Success) ?
                string.Format(SuccessDetailsFormat, address, request.Timeout, request.Retries) :
                string.Format(FailureDetailsFormat, address, request.Timeout, request.Retries);
        }

        private static string GetErrorFromReply(IPingReply reply)
        {
            // Any non-success status, e.g. TimedOut, becomes the error text via its enum name.
            return (reply.Status != IPStatus.Success) ? reply.Status.ToString() : None;
        }

        private static string GetResultFromReply(IPingReply reply)
        {
            return (reply.Status != IPStatus.Success) ? FailedResult : PassedResult;
        }

        private static string GetValueFromReply(IPingReply reply)
        {
            // Roundtrip time is only meaningful on success, so failures carry no value.
            return (reply.Status != IPStatus.Success) ? null :  string.Format(RoundtripTimeFormat, reply.RoundtripTime);
        }

        private static void SetGeneralException(CaseResult caseResult, Exception e, string address)
        {
            caseResult.Details = string.Format(ExceptionFailureDetailsFormat, address, e.Message);
            caseResult.Error = e.GetType().Name;
            caseResult.Result = FailedResult;
        }


        #endregion
    }
}
