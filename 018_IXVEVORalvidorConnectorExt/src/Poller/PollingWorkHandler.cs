/*
 * Handles incoming polling work requests of the Polling work type. Only a GetPollingInstructions
 * request does anything: it reads an optional resetState flag from the request settings and passes
 * the flag to the settings synchronizer. Cancelled, null or other requests finish at once with a
 * completed task.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;
    using IXVEVO.Ralvidor.Common.Code;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class PollingWorkHandler : WorkHandler<PollingRequest, PollingResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(PollingWorkHandler), typeof(PollingWorkHandler));

        private readonly IPollingSettingsSynchronizer settingsSynchronizer;

        public PollingWorkHandler(IPollingSettingsSynchronizer settingsSynchronizer, IWorkResultResponder workResultResponder)
            : base(workResultResponder)
        {
            Guard.ArgumentNotNull(settingsSynchronizer, nameof(settingsSynchronizer));

            this.settingsSynchronizer = settingsSynchronizer;
        }

        /// <summary>
        /// This value ties the handler to the Polling work type.
        /// </summary>
        public override WorkType WorkType => WorkType.Polling;

        protected override Task HandleAsync(IDictionary<string, string> correlationData, PollingRequest request, CancellationToken cancelToken)
        {
            // Cancellation is checked only once, on entry. After the synchronizer has been
            // started, the token is not passed to it.
            if (cancelToken.IsCancellationRequested)
            {
                Tracer.InfoMsg("Cancellation was requested - returning");
                return CompletedTask.Create();
            }

            if (request != null && request.WorkType == PollingWorkType.GetPollingInstructions)
            {
                Tracer.DebugMsg("GetPollingInstructions");
                // This stays false when the settings are missing or do not deserialize, so a
                // request without settings synchronizes without resetting state.
                bool resetState = false;

                var pollingInstructionSettings = GenericDeserializationUtility.DeserializeAs<PollingInstructionSettings>(request.Settings);
                if (pollingInstructionSettings != null)
                {
                    resetState = pollingInstructionSettings.ResetState;
                    Tracer.DebugMsg("GetPollingInstructions resetState={0}", null, resetState);
                }

                // The synchronizer's task is returned without being awaited, so its failure or
                // completion is seen directly by the caller. The label "serverRequest" is passed
                // as the reason for this synchronization.
                return this.settingsSynchronizer.SynchronizePollingSettingsAsync(resetState, "serverRequest");
            }

            return CompletedTask.Create();
        }
    }
}
