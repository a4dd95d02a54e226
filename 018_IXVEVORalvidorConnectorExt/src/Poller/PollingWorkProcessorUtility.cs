/*
 * Helps the device poller with one overdue polling work item for one device. It resolves the
 * device from the cache, builds the device request, sends it to the device manager under a
 * timeout, and decides from the response whether to schedule a retry or reset state and post the
 * result. Missing devices, timeouts and retries are reported through the result poster, and retry
 * bookkeeping goes through the polling work manager.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
    using IXVEVO.Ralvidor.Connector.Ext.Persist;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class PollingWorkProcessorUtility : IPollingWorkProcessorUtility
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(PollingWorkProcessorUtility), typeof(PollingWorkProcessorUtility));

        private readonly IDeviceManager deviceManager;
        private readonly IDevicePollingWorkManager pollingWorkManager;
        private readonly IDevicePollerConfig pollerConfig;
        private readonly DevicePollingWorkResultPoster workResultPoster;
        private readonly IDeviceCache deviceCache;
        private readonly IRetryWorkMap retryWorkMap;

        public PollingWorkProcessorUtility(
            IDevicePollingWorkManager pollingWorkManager,
            IDeviceManager deviceManager,
            IDevicePollerConfig pollerConfig,
            DevicePollingWorkResultPoster workResultPoster,
            IDeviceCache deviceCache,
            IRetryWorkMap retryWorkMap)
        {
            Guard.ArgumentNotNull(pollingWorkManager, nameof(pollingWorkManager));
            Guard.ArgumentNotNull(deviceManager, nameof(deviceManager));
            Guard.ArgumentNotNull(pollerConfig, nameof(pollerConfig));
            Guard.ArgumentNotNull(workResultPoster, nameof(workResultPoster));
            Guard.ArgumentNotNull(deviceCache, nameof(deviceCache));
            Guard.ArgumentNotNull(retryWorkMap, nameof(retryWorkMap));

            this.deviceManager = deviceManager;
            this.pollingWorkManager = pollingWorkManager;
            this.pollerConfig = pollerConfig;
            this.workResultPoster = workResultPoster;
            this.deviceCache = deviceCache;
            this.retryWorkMap = retryWorkMap;
        }

        public async Task<DeviceResponse> SubmitAsync(PollingDeviceRequest request, DSDevice dsDevice, Dictionary<string, string> correlationData, CancellationToken cancelToken)
        {
            DeviceResponse response = null;

            OcvStatus parsedValue = OcvStatus.Unknown;
            // A parse failure is not treated as an error. The device manager still receives
            // whatever value TryParse left in parsedValue.
            Enum.TryParse<OcvStatus>(dsDevice.OcvStatus, out parsedValue);

            var deviceId = request.GetDeviceId();

            // With no device id there is nothing to log against or reset after a timeout, so null
            // is returned before anything is submitted.
            if (!deviceId.HasValue)
            {
                Tracer.WarningMsg("The request did not contain a deviceId, returning null from SubmitAsync.");
                return null;
            }

            Tracer.DebugMsg("SubmitAsync device={0}", null, deviceId);

            // This token source controls only the timeout delay. The device manager call runs
            // under the caller's cancelToken, so cancelling here never stops the submission.
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {
                try
                {
                    CancellationToken token = cts.Token;

                    var monitorTask = Task.Delay(this.pollerConfig.DeviceManagerTaskWaitTime, token);

                    var submitTask = this.deviceManager.SubmitAsync(request, parsedValue, dsDevice, cancelToken);

                    Task[] tasksList = new List<Task> { submitTask, monitorTask }.ToArray();

                    // WhenAny finishes as soon as either the device call or the timeout delay
                    // does. The checks that follow decide which one won, and the device call wins
                    // if both are complete.
                    await Task.WhenAny(tasksList);

                    if (submitTask.IsCompleted)
                    {
                        // If the device call faulted, Result throws an AggregateException. The
                        // catch below logs it, and response stays null.
                        response = submitTask.Result.Response;
                        // A response without State is treated the same as no response, so callers
                        // only ever see null or a response that carries a State.
                        if (response?.State == null)
                        {
                            Tracer.WarningMsg("Received an invalid response for device={0} devicePollingWorkId={1}", null, deviceId, request.DevicePollingWorkId);
                            return null;
                        }

                        Tracer.InfoMsg("Response for device={0} devicePollingWorkId={1} result={2} reason={3}", null, deviceId, request.DevicePollingWorkId, response.State.Result, response.State.Reason);

                        if (!monitorTask.IsCompleted)
                        {
                            // The device call won, so the pending delay is cancelled instead of
                            // being left to run until it expires.
                            cts.Cancel();
                        }
                    }
                    else if (monitorTask.IsCompleted)
                    {
                        // Device manager did not complete the request
                        await this.pollingWorkManager.ResetStateAfterDeviceManagerTimeoutAsync(request.DevicePollingWorkId, deviceId.Value);
                        Tracer.WarningMsg("Device manager did not complete the request within the timeout {0}, device={1}, devicePollingWorkId={2} taskStatus={3}",
                                        null,
                                        this.pollerConfig.DeviceManagerTaskWaitTime.ToString(),
                                        deviceId.Value,
                                        request.DevicePollingWorkId,
                                        submitTask.Status.ToString());
                        // On timeout, the stored state is reset, a timeout error is posted, and
                        // null is returned. The device call is not cancelled and may still finish
                        // later.
                        this.workResultPoster.PostTimeoutErrorMessage(request, correlationData, pollerConfig.DeviceManagerTaskWaitTime);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WarningMsg("SubmitAsync returned exception for device={0}", ex, deviceId);
                }

                // Null here means a timeout, an exception, or an invalid response. Only a
                // completed call that carries a State returns a value.
                return response;
            }
        }

        public async Task<bool> ShouldRetryWork(DeviceResponse response, OverdueDevicePollingWork work)
        {
            try
            {
                bool thresholdReached = await this.pollingWorkManager.PollingRetryThresholdReachedAsync(work.DevicePollingWorkId, work.DeviceId);
                // A retry needs both conditions: the retry threshold is not reached, and the retry
                // map accepts this response. Any exception counts as "do not retry".
                return !thresholdReached && this.retryWorkMap.ShouldRetryWork(response);
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("ShouldRetryWork exception", ex);
                return false;
            }
        }

        public async Task<DSDeviceResponseResult> GetDeviceAsync(OverdueDevicePollingWork overdueWork, CancellationToken cancelToken)
        {
            DSDeviceResponseResult dsDeviceResult = await this.deviceCache.ResolveDeviceAsync(overdueWork.DeviceId, cancelToken);
            // A missing device still returns the (possibly null) result, so the caller must check
            // DSDevice. The retry has already been scheduled and the error posted by then.
            if (dsDeviceResult?.DSDevice == null)
            {
                Tracer.WarningMsg("Device cache does not contain device={0}", null, overdueWork.DeviceId);
                await this.pollingWorkManager.SetupRetryPollingWorkAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId);
                this.workResultPoster.PostMissingDeviceErrorMessage(overdueWork);
            }

            return dsDeviceResult;
        }

        public PollingDeviceRequest CreateDeviceRequest(OverdueDevicePollingWork item, DSDevice dsDevice)
        {
            Guard.ArgumentNotNull(dsDevice, nameof(dsDevice));
            Guard.ArgumentNotNull(item, nameof(item));

            Tracer.DebugMsg("Creating device request for device={0}", null, item.DeviceId);

            var deviceIdentifier = dsDevice.ToDeviceIdentifier();
            if (deviceIdentifier.DeviceIdentity?.DeviceId == null)
            {
                Tracer.WarningMsg("Create device request has a null device id");
            }

            // A mismatch between the work's device and the cached device is only logged. The
            // request is still built with this work's id and the cached device's identifier.
            if (item.DeviceId != deviceIdentifier.DeviceIdentity?.DeviceId)
            {
                Tracer.ErrorMsg("The devices don't match in the device data store work device={0} ds device={1}", null, item.DeviceId, deviceIdentifier.DeviceIdentity?.DeviceId.ToString() ?? "null");
            }

            deviceIdentifier.Addressing = dsDevice.ResolutionAddressing;

            var deviceRequest = new PollingDeviceRequest(item.DevicePollingWorkId)
            {
                ConfigItems = new List<ConfigItem>(item.ConfigItems),
                DeviceIdentifier = deviceIdentifier,
                Operation = WorkType.Polling.ToString(),
            };

            return deviceRequest;
        }

        public async Task ProcessDeviceResponse(OverdueDevicePollingWork overdueWork, DeviceResponse response)
        {
            bool shouldRetry = await this.ShouldRetryWork(response, overdueWork);
            if (shouldRetry)
            {
                // The retry count is read before SetupRetryPollingWorkAsync is called. When it is
                // 0, the result is posted here, so the first failed attempt is reported even
                // though the work will be retried.
                if (await pollingWorkManager.PollingRetryCountAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId) == 0)
                {
                    this.PostResult(response, overdueWork);
                }

                Tracer.InfoMsg("This polling work must be retried for device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                await this.pollingWorkManager.SetupRetryPollingWorkAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId);
            }
            else
            {
                Tracer.DebugMsg("Reset state for success device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                // When no retry is needed, including when ShouldRetryWork hit an exception, the
                // polling state is reset as successful and the response is posted.
                await pollingWorkManager.ResetStateOnSuccessfulPollAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId);
                this.PostResult(response, overdueWork);
            }
        }

        private void PostResult(DeviceResponse response, OverdueDevicePollingWork overdueWork)
        {
            this.workResultPoster.PostResult(response, overdueWork);
        }
    }
}
