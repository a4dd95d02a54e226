/*
 * Builds work results for device polling outcomes and hands each one to the injected
 * IWorkResultResponder. PostResult wraps a device response. The error methods wrap
 * ServerLogMessageResponse objects under the "wr.server_log_msg.default" descriptor, and
 * PostMissingDeviceErrorMessage also posts a DeviceCacheMissingDeviceResponse. The four methods
 * that take correlation data from a work item or request use that dictionary itself when it is
 * non-null, not a copy, and add a fresh CorrelationId GUID to it. The missing-device,
 * missing-credentials and generic server-log paths also strip any Descriptor key in place, so
 * callers see these changes on their own dictionary.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using ServerLogMessageResponse = IXVEVO.Ralvidor.Common.Api.Proxy.ServerLogMessageResponse;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public class DevicePollingWorkResultPoster
    {
        private readonly ICloudProxyData cloudProxyData;
        private readonly IWorkResultResponder resultResponder;
        /// <summary>
        /// Key under which a new GUID is stored in the outgoing correlation data. Dictionary.Add is
        /// used for it, so the methods expect data that does not already hold this key, or Add
        /// throws ArgumentException.
        /// </summary>
        private const string CorrelationIdKey = "CorrelationId";
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DevicePollingWorkResultPoster", typeof(DevicePollingWorkResultPoster));

        /// <summary>
        /// Leaves both dependencies null, so any method here that reaches cloudProxyData or
        /// resultResponder would throw NullReferenceException.
        /// </summary>
        public DevicePollingWorkResultPoster()
        {
        }

        public DevicePollingWorkResultPoster(ICloudProxyData cloudProxyData, IWorkResultResponder resultResponder)
        {
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(resultResponder, "resultResponder");

            this.cloudProxyData = cloudProxyData;
            this.resultResponder = resultResponder;
        }

        /// <summary>
        /// The work type comes from a Descriptor entry in the correlation data when one is present.
        /// For example, data {"Descriptor":"d1"} yields WorkResult("d1", ...), otherwise
        /// WorkType.DeviceResponse is used, and the Descriptor entry stays in the posted data.
        /// </summary>
        public virtual void PostResult(DeviceResponse response, OverdueDevicePollingWork overdueWork)
        {
            // A null response or work item returns silently, with nothing traced or posted.
            if (response == null || overdueWork == null)
            {
                return;
            }

            // A missing device id is only traced as an error; the method still builds and posts
            // the result.
            if (response.DeviceIdentifier == null || response.DeviceIdentifier.DeviceIdentity == null ||
                response.DeviceIdentifier.DeviceIdentity.DeviceId == null)
            {
                Tracer.ErrorMsg("Post result - device identifier is null in the response");
            }

            var correlationData = new Dictionary<string, string>();

            // The work item's own dictionary is used rather than a copy, so the CorrelationId
            // added below stays in overdueWork.CorrelationData after the call.
            if (overdueWork.CorrelationData != null)
            {
                correlationData = overdueWork.CorrelationData;
            }

            // This GUID is both logged and posted, so the trace line can be matched to the posted
            // result.
            var correlationId = Guid.NewGuid();
            correlationData.Add(CorrelationIdKey, correlationId.ToString());

            //Log the result, send it to cloud connector for processing.
            Tracer.InfoMsg("Posting result device={0} devicePollingWorkId={1} correlationId={2} result={3} reason={4}", null, response.GetDeviceId(), overdueWork.DevicePollingWorkId, correlationId, response.State.Result, response.State.Reason);

            WorkResult responseResult = null;
            if (correlationData.ContainsKey("Descriptor"))
            {
                // In both branches the posted response is built by
                // CreateIPAddressSuppressedResponse from the proxy's IPAddressIsNotExposed flag.
                responseResult = new WorkResult(correlationData["Descriptor"],
                    correlationData, response.CreateIPAddressSuppressedResponse(cloudProxyData.IPAddressIsNotExposed));
            }
            else
            {
                responseResult = new WorkResult(WorkType.DeviceResponse,
                    correlationData, response.CreateIPAddressSuppressedResponse(cloudProxyData.IPAddressIsNotExposed));
            }
            resultResponder.PostResult(responseResult);
        }

        /// <summary>
        /// Reports a timed-out device request as a server log message. A null request is accepted:
        /// model and serial then stay the literal text "null" and DeviceId stays null. Any
        /// Descriptor key in the correlation data is passed through unchanged here.
        /// </summary>
        public void PostTimeoutErrorMessage(DeviceRequest request, Dictionary<string, string> requestCorrelationData, TimeSpan timeout)
        {
            var model = "null";
            var serial = "null";
            if (request != null && request.DeviceIdentifier != null && request.DeviceIdentifier.DeviceIdentity != null)
            {
                model = request.DeviceIdentifier.DeviceIdentity.ModelName;
                serial = request.DeviceIdentifier.DeviceIdentity.SerialNumber;
            }

            long? deviceID = null;
            if (request != null)
            {
                if (request.GetDeviceId() != null)
                    deviceID = request.GetDeviceId();
            }

            var correlationData = new Dictionary<string, string>();

            if (requestCorrelationData != null)
            {
                correlationData = requestCorrelationData;
            }

            correlationData.Add(CorrelationIdKey, Guid.NewGuid().ToString());

            var response = new ServerLogMessageResponse()
            {
                ET = "DVPOLL1",
                Status = "DeviceManagerTimeout",
                Result = "Failed",
                DeviceId = deviceID,
                Model = model,
                SerialNumber = serial,
            };
            // TimeSpan.ToString uses the constant format, so a 90-second timeout is stored as
            // "00:01:30".
            response.CustomData.Add("task_timeout", timeout.ToString());
            var result = new WorkResult("wr.server_log_msg.default", correlationData, response);
            resultResponder.PostResult(result);
        }

        /// <summary>
        /// Posts two results that share one correlation dictionary and one CorrelationId: a server
        /// log message first, then a DeviceCacheMissingDeviceResponse. The log step removes any
        /// Descriptor key from that shared dictionary, so the second result is posted without it
        /// too. Swapping the two calls would change what the second result carries.
        /// </summary>
        public virtual void PostMissingDeviceErrorMessage(OverdueDevicePollingWork overdueWork)
        {
            if (overdueWork == null)
            {
                return;
            }

            var correlationData = new Dictionary<string, string>();

            if (overdueWork.CorrelationData != null)
            {
                correlationData = overdueWork.CorrelationData;
            }

            correlationData.Add(CorrelationIdKey, Guid.NewGuid().ToString());

            PostServerLogMessageResponse(overdueWork, correlationData);
            PostDeviceCacheMissingDeviceResponse(overdueWork, correlationData);
        }

        /// <summary>
        /// Device Cache Service listens for this work result and removes the device out of the polling list.
        /// </summary>
        /// <param name="overdueWork">
        /// An OverdueDevicePollingWork task that had missing device in cached list.
        /// </param>
        /// <param name="correlationData">
        /// A correlation of data for this overdueWork task.
        /// </param>
        private void PostDeviceCacheMissingDeviceResponse(OverdueDevicePollingWork overdueWork, Dictionary<string, string> correlationData)
        {
            // WorkType is set from the enum name via ToString rather than from a descriptor, and
            // the device id comes straight from the work item.
            var workResult = new WorkResult()
            {
                CorrelationData = correlationData,
                Response = new DeviceCacheMissingDeviceResponse { DeviceId = overdueWork.DeviceId },
                WorkType = WorkType.DeviceCacheMissingDeviceResponse.ToString(),
            };

            this.resultResponder.PostResult(workResult);
        }

        /// <summary>
        /// Builds the DeviceCacheMissingDevice log entry with CacheIsNotUpdated set to "true". The
        /// cast back to Dictionary below succeeds because RemovePossiblePollingDescriptor returns
        /// the same instance it was given.
        /// </summary>
        private void PostServerLogMessageResponse(OverdueDevicePollingWork overdueWork,
            Dictionary<string, string> correlationData)
        {
            var response = new ServerLogMessageResponse()
            {
                ET = "DVPOLL2",
                Status = "DeviceCacheMissingDevice",
                Result = "Failed",
                DeviceId = overdueWork.DeviceId,
            };

            response.CustomData.Add("CacheIsNotUpdated", "true");

            //Post the message descriptor to DC.
            var workResult = new WorkResult()
            {
                CorrelationData = (Dictionary<string, string>)RemovePossiblePollingDescriptor(correlationData),
                Response = response,
                Descriptor = "wr.server_log_msg.default",
                DescriptorSpecified = true,
            };
            this.resultResponder.PostResult(workResult);
        }

        /// <summary>
        /// Removes the Descriptor key in place and returns the same dictionary, so the caller's
        /// dictionary loses the key too. A null argument throws NullReferenceException at
        /// ContainsKey. Example: {"Descriptor":"d","CorrelationId":"g"} comes back as
        /// {"CorrelationId":"g"}.
        /// </summary>
        private static IDictionary<string, string> RemovePossiblePollingDescriptor(IDictionary<string, string> correlationData)
        {
            if (correlationData.ContainsKey("Descriptor"))
            {
                correlationData.Remove("Descriptor");
            }
            return correlationData;
        }

        /// <summary>
        /// Reports a failure to obtain device credentials and carries the exception in the log
        /// message. A null work item returns without posting.
        /// </summary>
        public virtual void PostMissingCredentialsErrorMessage(OverdueDevicePollingWork overdueWork, Exception exception)
        {
            if (overdueWork == null)
            {
                return;
            }

            var correlationData = new Dictionary<string, string>();
            if (overdueWork.CorrelationData != null)
            {
                correlationData = overdueWork.CorrelationData;
            }

            correlationData.Add(CorrelationIdKey, Guid.NewGuid().ToString());

            var response = new ServerLogMessageResponse()
            {
                ET = "DVPOLL2",
                Status = "GetDeviceCredentialsException",
                Result = "Failed",
                DeviceId = overdueWork.DeviceId,
                Exception = exception,
            };

            // Descriptor is stripped from the shared dictionary before posting, so the result
            // carries only the server-log descriptor and not one taken from the work item.
            var result = new WorkResult("wr.server_log_msg.default", RemovePossiblePollingDescriptor(correlationData), response);
            this.resultResponder.PostResult(result);
        }

        /// <summary>
        /// Generic method to POST a server log message that will be received by the Device Cache.
        /// </summary>
        public virtual void PostServerLog(IDictionary<string, string> correlationData, ServerLogMessageResponse message)
        {
            // Correlation data is posted as given with no CorrelationId added; only a Descriptor
            // entry is removed from it, and a null dictionary throws.
            this.resultResponder.PostResult(new WorkResult("wr.server_log_msg.default", RemovePossiblePollingDescriptor(correlationData), message));
        }

        public virtual void PostServerLogByDescriptor(IDictionary<string, string> correlationData, ServerLogMessageResponse message)
        {
            // Builds the same result as PostServerLog: the fixed server-log descriptor plus the
            // in-place Descriptor removal.
            this.resultResponder.PostResult(new WorkResult("wr.server_log_msg.default", RemovePossiblePollingDescriptor(correlationData), message));
        }
    }
}
