/*
 * Runs assess-and-remediate polling work against one device. It builds a device request from the
 * work's polling data and submits it through the work handler. It then either schedules a retry,
 * or resets the poll state and posts the response as a work result. Most failures along the way
 * are logged and turned into a null response or a no-retry decision rather than thrown; anything
 * that still escapes becomes a server log message. The polling work manager holds the retry state
 * that ShouldRetryWork reads and that the retry and success branches update.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate;
using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common;
using IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    /// <summary>
    /// The base class for processing async poller work against an existing device. 
    /// </summary>
    public class ARPollingWorkProcessor : IPollingWorkProcessor 
    {
        /// <summary>
        /// Entry in the correlation data that PostResults sets to a fresh id for every posted
        /// result, replacing any value already there.
        /// </summary>
        private const string CorrelationIdKey = "CorrelationId";
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("ARPollingWorkProcessor", typeof(ARPollingWorkProcessor));
        private readonly DevicePollingWorkResultPoster workResultPoster;
        private readonly IWorkResultResponder resultResponder;
        private readonly IDevicePollingWorkManager pollingWorkManager;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IRetryWorkMap retryWorkMap;
        private readonly AssessAndRemediateWorkHandler workHandler;

        protected ARPollingWorkProcessor()
        {
        }

        public ARPollingWorkProcessor(
            DevicePollingWorkResultPoster workResultPoster,
            IWorkResultResponder resultResponder,
           IDevicePollingWorkManager pollingWorkManager,
            ICloudProxyData cloudProxyData,
            IRetryWorkMap retryWorkMap,
            AssessAndRemediateWorkHandler workHandler)
        {
            Guard.ArgumentNotNull(workResultPoster, "workResultPoster");
            Guard.ArgumentNotNull(resultResponder, "resultResponder");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(retryWorkMap, "retryWorkMap");
            Guard.ArgumentNotNull(pollingWorkManager, "pollingWorkManager");

            this.workResultPoster = workResultPoster;
            this.resultResponder = resultResponder;
            this.pollingWorkManager = pollingWorkManager;
            this.cloudProxyData = cloudProxyData;
            this.retryWorkMap = retryWorkMap;
            this.workHandler = workHandler;
        }




        /// <summary>
        /// Process a single polling work.
        /// </summary>
        /// <param name="overdueWork"> The polling work. </param>
        /// <param name="cancelToken"> The cancellation token. </param>
        /// <returns> Task. </returns>
        public virtual async Task ProcessPollingWorkAsync(OverdueDevicePollingWork overdueWork, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(overdueWork, "overdueWork");

            try
            {
                // Assess-only work takes the same submit path; this flag is the only thing that
                // tells the handler whether to remediate.
                bool performRemediation = overdueWork.ARPollingData.OperationType == AROperationType.AssessAndRemediate;
                ARDeviceRequest remoteRequest = CreateDeviceRequest(overdueWork.ARPollingData, overdueWork.DeviceId);
                // SubmitAsync returns null instead of throwing, including when the handler's call
                // is cancelled through the token, so cancellation also ends at the null check
                // below.
                var response = await SubmitAsync(remoteRequest, cancelToken, performRemediation, overdueWork.CorrelationData);

                // A null response ends the work without scheduling a retry, resetting state or
                // posting anything, so the manager's retry state is left as it was.
                if (response == null)
                {
                    Tracer.InfoMsg("SubmitAsync returned null, device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    return;
                }

                // ShouldRetryWork answers false once the manager reports the retry threshold
                // reached, so a response the retry map would retry is then treated as final and
                // posted.
                bool retry = await this.ShouldRetryWork(response, overdueWork);
                if (retry)
                {
                    Tracer.InfoMsg("This polling work must be retried for device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                    // Returning here skips the reset and the post, so a response that leads to a
                    // retry is never sent as a result.
                    await this.pollingWorkManager.SetupRetryPollingWorkAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId);
                    return;
                }

                Tracer.DebugMsg("Reset state for success device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                await this.pollingWorkManager.ResetStateOnSuccessfulPollAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId);
                // One id per successful poll; the log line and PostResults both use it, so the
                // logged post can be matched to the CorrelationId written into the correlation
                // data.
                var correlationIdOverall = Guid.NewGuid();

                // Null-conditional access lets a response with missing identifier or state parts
                // still be logged instead of throwing before the post.
                Tracer.InfoMsg("Posting results device={0}  devicePollingWorkId={1} correlationId={2} result={3} reason={4}", null, response.DevResponse?.DeviceIdentifier?.DeviceIdentity?.DeviceId, overdueWork.DevicePollingWorkId, correlationIdOverall, response.DevResponse?.State?.Result, response.DevResponse?.State?.Reason);
                // Wrapped in a one-item list because PostResults takes a sequence.
                PostResults(new List<ARResponse>() { response }, overdueWork.CorrelationData, correlationIdOverall);
            }
            catch (Exception ex)
            {
                // Catches failures from request building, manager calls and posting; they are
                // logged and reported as a server log message but not rethrown, so the caller's
                // task completes normally.
                Tracer.WarningMsg("Failed instant on config, device={0}, devicePollingWorkId={1}", ex, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                var msg = new ServerLogMessageResponse()
                {
                    ET = "ARPOLL",
                    Status = "ARPollingWorkProcessorException",
                    Result = "Failed",
                    DeviceId = overdueWork.DeviceId,
                    Exception = ex
                };
                // Invariant culture keeps the id text the same whatever the process locale is.
                msg.CustomData.Add("devicePollingWorkId", overdueWork.DevicePollingWorkId.ToString(CultureInfo.InvariantCulture));
                this.workResultPoster.PostServerLogByDescriptor(overdueWork.CorrelationData, msg);
            }
        }

        private async Task<ARResponse> SubmitAsync(ARDeviceRequest request, CancellationToken cancelToken, bool performRemediation, Dictionary<string, string> correlationData)
        {
            var deviceId = request.DeviceIdentifier.DeviceIdentity.DeviceId;
            Tracer.DebugMsg("SubmitAsync device={0}", null, deviceId);

            try
            {
                var response = await this.workHandler.SubmitAsync(request, cancelToken, correlationData, performRemediation);
                return response;
            }
            catch (Exception ex)
            {
                // Swallowing here means the caller sees null, not the exception, and the work
                // neither retries nor posts.
                Tracer.WarningMsg("SubmitAsync returned exception", ex);
                return null;
            }
        }

        /// <summary>
        ///     Returns a value indicating whether the work should be retried.
        /// </summary>
        /// <param name="response">
        ///     The response.
        /// </param>
        /// <param name="work">
        ///     The polling work
        /// </param>
        /// <returns><c>true</c>, if polling work is to be retried.</returns>
        private async Task<bool> ShouldRetryWork(ARResponse response, OverdueDevicePollingWork work)
        {
            try
            {
                // The threshold is checked first, so once it is reached the response content no
                // longer matters and the work is treated as done.
                if (await this.pollingWorkManager.PollingRetryThresholdReachedAsync(work.DevicePollingWorkId, work.DeviceId))
                {
                    return false;
                }

                return retryWorkMap.ShouldRetryWork(response);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the manager, counts as no retry, so the caller
                // moves on to reset and post the response.
                Tracer.WarningMsg("ShouldRetryWork exception", ex);
                return false;
            }
        }

        /// <summary>
        /// Creates the device request.
        /// </summary>
        /// <param name="pollingData">The polling data.</param>
        /// <param name="deviceId">Device identifier</param>
        /// <returns>The device request.</returns>
        private static ARDeviceRequest CreateDeviceRequest(ARPollingData pollingData, long? deviceId)
        {
            // Only the device id is filled into the identity; the four config item fields are
            // taken straight from the polling data.
            return new ARDeviceRequest()
            {
                DeviceIdentifier = new DeviceIdentifier()
                {
                    DeviceIdentity = new DeviceIdentity()
                    {
                        DeviceId = deviceId
                    }
                },
                AssessAndRemediateConfigItemMap = pollingData.AssessAndRemediateConfigItemMap,
                ConfigItems = pollingData.ConfigItems,
                GetOnlyConfigItems = pollingData.GetOnlyConfigItems,
                SetOnlyConfigItems = pollingData.SetOnlyConfigItems
            };
        }

        /// <summary>
        /// Posts the results.
        /// </summary>
        /// <param name="results"> The results need to post.</param>
        /// <param name="correlationData"> CorrelationData in work from CCS.</param>
        /// <param name="correlationId"> Overall CorrelationId.</param>
        private void PostResults(IEnumerable<ARResponse> results, Dictionary<string, string> correlationData, Guid correlationId)
        {
            foreach (var result in results)
            {
                // Null correlation data is replaced with an empty dictionary so the id can be
                // added; the Descriptor lookup below still needs that key.
                if (correlationData == null)
                {
                    correlationData = new Dictionary<string, string>();
                }

                // A non-null dictionary here is the work's own CorrelationData, so this write also
                // changes the dictionary held by the polling work.
                if (correlationData.ContainsKey(CorrelationIdKey))
                {
                    correlationData[CorrelationIdKey] = correlationId.ToString();
                }
                else
                {
                    correlationData.Add(CorrelationIdKey, correlationId.ToString());
                }

                // The indexer throws KeyNotFoundException when there is no "Descriptor" entry, and
                // that exception reaches the catch block in ProcessPollingWorkAsync. The response
                // is first passed through CreateIPAddressSuppressedResponse with the proxy's IP
                // exposure flag.
                this.resultResponder.PostResult(new WorkResult(correlationData["Descriptor"], correlationData, result.CreateIPAddressSuppressedResponse(this.cloudProxyData.IPAddressIsNotExposed)));
            }
        }
        /// <summary>
        /// Work Type
        /// </summary>
        /// <param name="workType">long type of work request</param>
        /// <returns>True for ar</returns>
        public bool CanHandle(long workType)
        {
            // Only work type 23 is accepted; every other value returns false.
            return workType == 23L;
        }
    }
}
