/*
 * Carries out one overdue polling work item made of composite SNMP items. It looks the device up
 * in the cache, fills in an intrinsic id, fetches credentials and submits the request through
 * MVDeviceWorkHandler. It then either schedules a retry, or resets the work state and posts the
 * response. A cache miss or a failed submit ends processing with only a trace entry, so no retry
 * is set up and nothing is posted. Results go to IWorkResultResponder as MVDeviceResponse work
 * results, reusing the work item's correlation dictionary with a CorrelationId that matches the
 * logged one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    using System.Collections.Generic;
    using System.Linq;

    public class MVDevicePollingWorkProcessor : IPollingWorkProcessor
    {
        private const string CorrelationIdKey = "CorrelationId";
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("MVDevicePollingWorkProcessor", typeof(MVDevicePollingWorkProcessor));

        private readonly IDeviceCache deviceCache;
        private readonly IIsvCredManager credentialManager;
        private readonly IWorkResultResponder resultResponder;
        private readonly IDevicePollingWorkManager pollingWorkManager;
        private readonly ICloudProxyData cloudProxyData;
        private readonly IRetryWorkMap retryWorkMap;

        private readonly MVDeviceWorkHandler mvWorkHandler;

        /// <summary>
        /// Leaves every dependency null, so ProcessPollingWorkAsync would throw
        /// NullReferenceException when it reaches deviceCache.
        /// </summary>
        protected MVDevicePollingWorkProcessor()
        {
        }

        public MVDevicePollingWorkProcessor(
            IDeviceCache deviceCache,
            IIsvCredManager credentialManager,
            IWorkResultResponder resultResponder,
            IDevicePollingWorkManager pollingWorkManager,
            ICompositeSnmp compositeSnmp,
            MVDeviceWorkHandler mvWorkHandler,
            ICloudProxyData cloudProxyData,
            IRetryWorkMap retryWorkMap)
        {
            Guard.ArgumentNotNull(deviceCache, "deviceCache");
            Guard.ArgumentNotNull(credentialManager, "credentialManager");
            Guard.ArgumentNotNull(resultResponder, "resultResponder");
            Guard.ArgumentNotNull(pollingWorkManager, "pollingWorkManager");
            Guard.ArgumentNotNull(compositeSnmp, "compositeSnmp");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(retryWorkMap, "retryWorkMap");


            this.deviceCache = deviceCache;
            this.credentialManager = credentialManager;
            this.resultResponder = resultResponder;
            this.pollingWorkManager = pollingWorkManager;

            this.mvWorkHandler = mvWorkHandler;

            this.cloudProxyData = cloudProxyData;
            this.retryWorkMap = retryWorkMap;
        }

        /// <summary>
        /// The credential lookup is not inside a try block, so an exception from
        /// GetDeviceCredentialsAsync reaches the caller. Submit and retry-decision errors, by
        /// contrast, are caught and turned into values.
        /// </summary>
        public virtual async Task ProcessPollingWorkAsync(OverdueDevicePollingWork overdueWork, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(overdueWork, "overdueWork");
            Tracer.DebugMsg("Process polling workitem device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);

            var cacheDevice = this.deviceCache.GetDevice(overdueWork.DeviceId);
            // A device missing from the cache ends processing with only a warning: no retry is set
            // up, no state is reset and no result is posted.
            if (cacheDevice == null)
            {
                Tracer.WarningMsg("Device cache does not contain device={0}", null, overdueWork.DeviceId);
                return;
            }

            // IntrinsicId is written onto the identity of the object the cache returned before
            // ToDeviceIdentifier is called, so both the credential lookup and the request
            // identifier are built after it is set.
            cacheDevice.DeviceIdentity.IntrinsicId = GetIntrinsicId(cacheDevice);
            
            Tracer.DebugMsg("ProcessPollingWorkAsync, calling into GetDeviceCredentialsAsync");
            var credentials = await credentialManager.GetDeviceCredentialsAsync(cacheDevice.ToDeviceIdentifier());
            var response = await SubmitAsync(CreateDeviceRequest(overdueWork.CompositeSnmpItems, cacheDevice, credentials), cancelToken);

            // Null comes either from SubmitAsync catching an exception or from the handler
            // returning null. Either way the work item is left with no retry setup and no state
            // reset.
            if (response == null)
            {
                return;
            }
            // ShouldRetryWork returns false when it fails internally, so an error there takes the
            // success path below: the state is reset and the response is posted.
            var shouldRetry = await ShouldRetryWork(response, overdueWork);

            if (shouldRetry)
            {
                Tracer.InfoMsg("This polling work must be retried for device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                await pollingWorkManager.SetupRetryPollingWorkAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId);
            }
            else
            {
                Tracer.DebugMsg("Reset state for success device={0} devicePollingWorkId={1}", null, overdueWork.DeviceId, overdueWork.DevicePollingWorkId);
                await pollingWorkManager.ResetStateOnSuccessfulPollAsync(overdueWork.DevicePollingWorkId, overdueWork.DeviceId);

                // Passed into PostResults, so the CorrelationId logged here is the one that gets
                // posted.
                var correlationId = Guid.NewGuid();

                //Log the result, send it to cloud connector for processing.
                Tracer.InfoMsg("Posting results device={0}  devicePollingWorkId={1} correlationId={2} result={3} reason={4}", null, response.GetDeviceId(), overdueWork.DevicePollingWorkId, correlationId, response.State.Result, response.State.Reason);
                PostResults(new List<MVDeviceResponse> { response }, overdueWork.CorrelationData, correlationId);
            }
        }

        /// <summary>
        /// Keeps a non-empty existing IntrinsicId. Otherwise it uses the serial number when
        /// Manufacturer equals either listed name, ignoring case, and the MAC address for any other
        /// manufacturer, including null. Example: an empty IntrinsicId with Manufacturer "ixvevo"
        /// returns SerialNumber.
        /// </summary>
        private static string GetIntrinsicId(CacheDevice cacheDevice)
        {
            if (!string.IsNullOrEmpty(cacheDevice.DeviceIdentity.IntrinsicId))
            {
                return cacheDevice.DeviceIdentity.IntrinsicId;
            }
            if (string.Equals("IXVEVO", cacheDevice.Manufacturer, StringComparison.OrdinalIgnoreCase) ||
                string.Equals("HEWLETT-PACKARD", cacheDevice.Manufacturer, StringComparison.OrdinalIgnoreCase))
            {
                return cacheDevice.DeviceIdentity.SerialNumber;
            }
            return cacheDevice.MacAddress;
        }

        /// <summary>
        /// Any exception from the handler, including cancellation through cancelToken, becomes a
        /// warning and a null result, which the caller treats as stop without retry.
        /// </summary>
        private async Task<MVDeviceResponse> SubmitAsync(MVDeviceRequest request, CancellationToken cancelToken)
        {
            var deviceId = request.GetDeviceId();
            Tracer.DebugMsg("SubmitAsync device={0}", null, deviceId);
            try
            {
                var response = await this.mvWorkHandler.SubmitAsync(request, cancelToken);
                return response;
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("SubmitAsync returned exception", ex);
                return null;
            }
        }

        /// <summary>
        /// Asks for a retry only while the stored retry threshold is not reached and the retry map
        /// wants one for this response. If the threshold is reached, it returns false without
        /// consulting the map; any exception also returns false.
        /// </summary>
        private async Task<bool> ShouldRetryWork(MVDeviceResponse response, OverdueDevicePollingWork work)
        {
            try
            {
                var retryCountReached = await this.pollingWorkManager.PollingRetryThresholdReachedAsync(work.DevicePollingWorkId, work.DeviceId);
                return !retryCountReached && this.retryWorkMap.ShouldRetryWork(response);
            }
            catch (Exception ex)
            {
                Tracer.WarningMsg("ShouldRetryWork exception", ex);
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh identifier from the cached device, attaches the credentials to it, and
        /// pairs it with the work item's composite SNMP items.
        /// </summary>
        private static MVDeviceRequest CreateDeviceRequest(IEnumerable<CompositeSnmpItem> mvSnmpItems, CacheDevice cacheDevice, DeviceCredentials credentials)
        {
            var deviceIdentifier = cacheDevice.ToDeviceIdentifier();
            deviceIdentifier.DeviceCredentials = credentials;
            return new MVDeviceRequest
            {
                DeviceIdentifier = deviceIdentifier,
                MVSnmpItems = mvSnmpItems,
            };
        }

        /// <summary>
        /// Posts one MVDeviceResponse work result per response, and all of them share a single
        /// correlation dictionary. A null dictionary is replaced by a new one; a non-null one is
        /// the work item's own and is changed in place.
        /// </summary>
        private void PostResults(IEnumerable<MVDeviceResponse> results, Dictionary<string, string> correlationData, Guid correlationId)
        {
            if (results == null)
            {
                Tracer.InfoMsg("Received null results from Submit");
                return;
            }

            //Send one result after each task processing.
            foreach (var response in results)
            {
                if (correlationData == null)
                {
                    correlationData = new Dictionary<string, string>();
                }

                // The indexer replaces an existing CorrelationId instead of calling Add, so data
                // that already carries one does not throw. Example: {"CorrelationId":"old"}
                // becomes {"CorrelationId":"<correlationId>"}.
                if (correlationData.ContainsKey(CorrelationIdKey))
                {
                    //Replace initial correlation data.
                    correlationData[CorrelationIdKey] = correlationId.ToString();
                }
                else
                {
                    correlationData.Add(CorrelationIdKey, correlationId.ToString());
                }

                // Each response is wrapped after CreateIPAddressSuppressedResponse applies the
                // proxy's IPAddressIsNotExposed flag.
                this.resultResponder.PostResult(new WorkResult(WorkType.MVDeviceResponse, correlationData, response.CreateIPAddressSuppressedResponse(cloudProxyData.IPAddressIsNotExposed)));
            }
        }

        /// <summary>
        /// Accepts only the MVGetDeviceDataRequest and MVInvokeOpRequest work types, compared as
        /// long values; every other type returns false.
        /// </summary>
        public bool CanHandle(long workType)
        {
            return workType == (long)WorkType.MVGetDeviceDataRequest ||
                   workType == (long)WorkType.MVInvokeOpRequest;
        }
    }
}
