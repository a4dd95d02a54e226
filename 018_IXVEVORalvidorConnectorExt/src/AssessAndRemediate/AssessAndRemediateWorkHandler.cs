using Contract = IXVEVO.Ralvidor.Common.Api.Proxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate;

namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    public class AssessAndRemediateWorkHandler : WorkHandler<ARDeviceRequest, ARResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(AssessAndRemediateWorkHandler));

        private readonly IDeviceWorkExecutor deviceWorkExecutor;
        private readonly IDeviceDS deviceDS;

        public AssessAndRemediateWorkHandler(IWorkResultResponder responder, IDeviceWorkExecutor deviceWorkExecutor, IDeviceDS deviceDS)
            : base(responder)
        {
            Guard.ArgumentNotNull(deviceWorkExecutor, "deviceWorkExecutor");
            this.deviceWorkExecutor = deviceWorkExecutor;

            Guard.ArgumentNotNull(deviceDS, "deviceDS");
            this.deviceDS = deviceDS;
        }

        public override WorkType WorkType
        {
            get { return WorkType.AssessAndRemediate; }
        }

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, ARDeviceRequest request, CancellationToken cancelToken)
        {
            Tracer.InfoMsg("AssessAndRemediateWorkHandler - Enter");

            Guard.ArgumentNotNull(correlationData, "correlationData");
            // Both keys must be present. The indexer throws KeyNotFoundException for a missing key
            // before the guard runs, and since this is outside the try block, nothing is posted.
            Guard.ArgumentNotNullOrEmpty(correlationData["OperationType"], "correlationData");
            Guard.ArgumentNotNullOrEmpty(correlationData["Descriptor"], "correlationData");
            Guard.ArgumentNotNull(request, "request");
            Guard.ArgumentNotNull(cancelToken, "cancelToken");
            Guard.ArgumentNotNull(request.DeviceIdentifier.DeviceIdentity.DeviceId, "deviceId");
            // Remediation runs only when OperationType exactly matches the enum name
            // "AssessAndRemediate" (case-sensitive string compare); any other value means assess
            // only.
            bool performRemediation = (correlationData["OperationType"] == WorkType.AssessAndRemediate.ToString());
            try
            {

                // Exceptions from SubmitAsync are reported through PostErrorResult below, so
                // HandleAsync does not rethrow them.
                ARResponse response = await this.SubmitAsync(request, cancelToken, correlationData, performRemediation);

            }
            catch (Exception e)
            {
                // The exception's ToString, stack trace included, is appended to the posted
                // reason.
                this.PostErrorResult("Unhandled exception occurred while performing AssessAndRemediate work." + e, correlationData);
            }

            Tracer.InfoMsg("AssessAndRemediateWorkHandler - Exit");
        }

        public async Task<ARResponse> SubmitAsync(ARDeviceRequest request, CancellationToken cancelToken, IDictionary<string, string> correlationData, bool performRemediation)
        {
            ARResponse response = null;
            Tracer.DebugMsg("Getting device");

            // Checked again because SubmitAsync is public and can be called without HandleAsync's
            // guards. Every failure path posts a Failed result and returns null.
            if (request?.DeviceIdentifier?.DeviceIdentity?.DeviceId == null)
            {
                this.PostErrorResult("AR device request does not contain the required device id argument", correlationData);
                return null;
            }

            DSDevice localDevice = this.deviceDS.GetDeviceByCloudId(request.DeviceIdentifier.DeviceIdentity.DeviceId.Value);
            if (localDevice == null)
            {
                this.PostErrorResult("deviceDS.GetDeviceByCloudId returned null, device needed", correlationData);
                return null;
            }

            // The request's identity and addressing are replaced by the locally stored device's,
            // with addressing taken from ResolutionAddressing, so device work targets the locally
            // resolved address.
            DeviceIdentifier deviceIdentifier = localDevice.ToDeviceIdentifier();
            deviceIdentifier.Addressing = localDevice.ResolutionAddressing;

            request.DeviceIdentifier.Addressing = deviceIdentifier.Addressing;
            request.DeviceIdentifier.DeviceIdentity = deviceIdentifier.DeviceIdentity;
            // Normalizes the deserialized request in place; this must happen before the entity
            // derives the assessment and remediation requests from it.
            request.ConvertJArraysToListOfObjects();
            request.ConvertObjectsToDictionaries();

            var assessAndRemediateEntity = new AssessAndRemediateEntity
            {
                AssessemtRequest = request
            };

            DeviceRequest assessmentRequest = assessAndRemediateEntity.GetAssessmentDeviceRequest();
            // With no assessment items, assessment is skipped and no missing-result check applies,
            // but the remediation request is still built below.
            if (assessmentRequest != null && assessmentRequest.ConfigItems.Any())
            {
                Tracer.InfoMsg("Performing assessment");
                assessAndRemediateEntity.AssessmentResult = await this.deviceWorkExecutor.PerformDeviceWorkAsync(assessmentRequest, cancelToken);
                DeviceResponseExtentions.FixDateTimeConfigs(assessAndRemediateEntity.AssessmentResult);
                if (assessAndRemediateEntity.MissingAssessmentResult)
                {
                    this.PostErrorResult("deviceManager.SubmitAsync returned null, assessment result needed", correlationData);
                    return null;
                }
            }

            if (performRemediation)
            {
                Tracer.InfoMsg("Building remediation");
                // Always built when remediating; whether it is sent depends only on
                // HasRemediationRequestConfigItems.
                DeviceRequest remediationRequest = assessAndRemediateEntity.BuildRemediationRequest();
                if (assessAndRemediateEntity.HasRemediationRequestConfigItems)
                {
                    Tracer.InfoMsg("Performing remediation");
                    assessAndRemediateEntity.RemediationResult = await this.deviceWorkExecutor.PerformDeviceWorkAsync(remediationRequest, cancelToken);
                    DeviceResponseExtentions.FixDateTimeConfigs(assessAndRemediateEntity.RemediationResult);
                    if (assessAndRemediateEntity.MissingRemediationResult)
                    {
                        this.PostErrorResult("deviceManager.SubmitAsync returned null, remediation result needed", correlationData);
                        return null;
                    }
                }
                else
                {
                    Tracer.InfoMsg("No config items to remediate");
                }
            }

            response = assessAndRemediateEntity.BuildAssessAndRemediationResponse(performRemediation);

            Tracer.InfoMsg("Creating and posting response");
            this.PostResult(correlationData["Descriptor"], correlationData, response);

            return response;
        }



        /// <summary>
        /// Posts a Failed result with the message as its reason. With null correlationData the
        /// error is only traced.
        /// </summary>
        private void PostErrorResult(string message, IDictionary<string, string> correlationData)
        {
            ARResponse response = new ARResponse();
            response.DevResponse.State.Result = TaskState.Failed.ToString();
            response.DevResponse.State.Reason = "Internal Error: " + message;

            Tracer.ErrorMsg(message);

            if (correlationData != null)
            {
                this.PostResult(correlationData["Descriptor"], correlationData, response);
            }
        }
    }
}
