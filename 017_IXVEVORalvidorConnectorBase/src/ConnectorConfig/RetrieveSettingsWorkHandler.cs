namespace IXVEVO.Ralvidor.Connector.Base.ConnectorConfig
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Api.Proxy;
    using Common.Utility;

    /// <summary>
    /// RetrieveSettingsWorkHandler is used to handle retrieving configuration
    /// file for V.Next RALVIDOR.
    /// </summary>
    public class RetrieveSettingsWorkHandler : WorkHandler<RetrieveConnectorSettingsRequest, RetrieveConnectorSettingsResponse>
    {
        private readonly IConfigFile configFile;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetrieveSettingsWorkHandler" /> class.
        /// </summary>
        /// <param name="responder">A responder used to post a result</param>
        /// <param name="configFile">A configFile class for operations</param>
        public RetrieveSettingsWorkHandler(IWorkResultResponder responder, IConfigFile configFile)
            : base(responder)
        {
            Guard.ArgumentNotNull(configFile, "configFile");
            this.configFile = configFile;
        }

        /// <summary>
        /// Gets the work type to handle
        /// </summary>
        public override WorkType WorkType
        {
            get
            {
                return WorkType.GetConnectorSettings;
            }
        }

        /// <summary>
        /// Handle a retrieveSettings request.
        /// </summary>
        /// <param name="correlationData">the data used to tie responses</param>
        /// <param name="request">The request to handle</param>
        /// <param name="cancelToken">the cancellation token</param>
        /// <returns>a task to await</returns>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, RetrieveConnectorSettingsRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            RetrieveConnectorSettingsResponse response = null;

            // An empty list means "return everything"; a null list would throw here, since only
            // the request itself is guarded.
            if (!request.RequestedSettings.Any())
            {
                response = await RetrieveAllConfigSettingsAsync();
            }
            else
            {
                response = await RetrieveConfigSettingsAsync(request.RequestedSettings);
            }

            // When the cloud tagged the work with a descriptor, the result goes to the
            // descriptor's event handler; otherwise it is the ordinary work result.
            string descriptor;
            if (correlationData.TryGetValue(CorrelationDataKeys.DescriptorKey, out descriptor))
            {
                this.PostResult(descriptor, correlationData, response);
            }
            else
            {
                this.PostResult(correlationData, response);
            }
        }

        /// <summary>
        /// Ends with Success if every name resolved, PartialSuccess if some were missing, and
        /// Failed if none were found. For example, asking for three names where one is unknown
        /// gives PartialSuccess with two entries.
        /// </summary>
        private async Task<RetrieveConnectorSettingsResponse> RetrieveConfigSettingsAsync(List<string> requestedSettings)
        {
            var response = new RetrieveConnectorSettingsResponse();
            var state = new State { Result = "Success", Reason = "Success" };
            foreach (var setting in requestedSettings)
            {
                // Passing false keeps a lookup of an unknown name from writing a default into the
                // config file.
                var value = this.configFile.GetConfigItem(setting, null, false);
                if (value == null)
                {
                    state = new State { Result = "PartialSuccess", Reason = "OneOrMoreItemsNotFound" };
                }
                else
                {
                    // A name listed twice in the request makes Add throw on the second occurrence.
                    response.Settings.Add(setting, value);
                }
            }

            // This check runs after the loop so that it overrides PartialSuccess when nothing at
            // all was found.
            if (!response.Settings.Any())
            {
                state = new State { Result = "Failed", Reason = "Failed" };
            }

            response.State = state;

            return await Task.FromResult(response);
        }

        /// <summary>
        /// Settings may be null in the response when the config file returns none; the state is
        /// then Failed.
        /// </summary>
        private async Task<RetrieveConnectorSettingsResponse> RetrieveAllConfigSettingsAsync()
        {
            // by default we retrieve all config items; if there are none, 'fail'
            var state = new State { Result = "Failed", Reason = "Failed" };

            Dictionary<string, string> configSettings = this.configFile.GetAllConfigItems();
            if (configSettings != null && configSettings.Count > 0)
            {
                state = new State { Result = "Success", Reason = "Success" };
            }

            var response = new RetrieveConnectorSettingsResponse
            {
                State = state,
                Settings = configSettings
            };

            return await Task.FromResult(response);
        }
    }
}
