using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.GetSettings
{
    /// <summary>
    /// Communicates and receives data from cloud.
    /// </summary>
    /// <seealso cref="IXVEVO.Ralvidor.Connector.Base.WorkHandler&lt;IXVEVO.Ralvidor.Common.Api.Proxy.ConnectorSettingsRequest, IXVEVO.Ralvidor.Common.Api.Proxy.ConnectorSettingsResponse&gt;" />
    public class GetSettingsWorkHandler : WorkHandler<ConnectorSettingsRequest, ConnectorSettingsResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(GetSettingsWorkHandler));
        private readonly ISettingsSynchronizer settingsSynchronizer;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetSettingsWorkHandler"/> class.
        /// </summary>
        /// <param name="responder">The responder.</param>
        /// <param name="settingsSynchronizer">The settings synchronizer.</param>
        public GetSettingsWorkHandler(IWorkResultResponder responder, ISettingsSynchronizer settingsSynchronizer) : base(responder)
        {
            Guard.ArgumentNotNull(settingsSynchronizer, nameof(settingsSynchronizer));
            this.settingsSynchronizer = settingsSynchronizer;
        }

        /// <summary>
        /// Gets the type that this handler takes care of.
        /// </summary>
        /// <value>
        /// The type of the work.
        /// </value>
        public override WorkType WorkType
        {
            get { return WorkType.ConnectorSettings; }
        }

        /// <summary>
        /// Handle received record of WorkType ConnectorSettingsRequest.
        /// </summary>
        /// <param name="correlationData">The data that is used to determine who requested the work.</param>
        /// <param name="request">The original request.</param>
        /// <param name="cancelToken">The cancellation token.</param>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, ConnectorSettingsRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));

            if (IsRequestValid(request))
            {
                var response = await RetrieveConnectorConfigurationSettingsAsync(request.RequestUrl);
                PostResult(correlationData, response);
            }
            else
            {
                // A request without a URL is only traced and gets no reply.
                Tracer.DebugMsg("Received invalid work request");
            }
        }

        /// <summary>
        /// Never throws: any exception from the sync is converted into a Failure state.
        /// </summary>
        private async Task<ConnectorSettingsResponse> RetrieveConnectorConfigurationSettingsAsync(string address)
        {
            ConnectorSettingsResponse getSettingsResponse = new ConnectorSettingsResponse();

            try
            {
                Tracer.DebugMsg("Synchronizing configuration settings...");

                var synchSuccessful = await settingsSynchronizer.SyncSettingsAsync(address);
                if (synchSuccessful)
                {
                    Tracer.InfoMsg("Configuration settings successfully synchronized");
                    getSettingsResponse.State = new State { Result = "Success", Reason = "None" };
                }
                else
                {
                    Tracer.ErrorMsg("Failed to synchronize configuration settings");
                    getSettingsResponse.State = new State { Result = "Failure", Reason = "Unable To Retrieve Settings" };
                }
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg("Unexpected exception found when trying to synchronize configuration settings", e);
                getSettingsResponse.State = new State { Result = "Failure", Reason = "Exception Occurred" };
            }

            return getSettingsResponse;
        }

        private static bool IsRequestValid(ConnectorSettingsRequest request)
        {
            // Only a null URL is rejected; an empty string passes through.
            return request.RequestUrl != null;
        }
    }
}
