namespace IXVEVO.Ralvidor.Connector.Base.ConnectorConfig
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Api.Proxy;
    using Common.Utility;

    /// <summary>
    /// UpdateSettingsWorkHandler is used to update the configuration
    /// file for V.Next RALVIDOR.
    /// </summary>
    public class UpdateSettingsWorkHandler : WorkHandler<UpdateConnectorSettingsRequest, RetrieveConnectorSettingsResponse>
    {
        private readonly IConfigFile configFile;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateSettingsWorkHandler" /> class.
        /// </summary>
        /// <param name="responder">A responder used to post a result</param>
        /// <param name="configFile">A configFile class for operations</param>
        public UpdateSettingsWorkHandler(IWorkResultResponder responder, IConfigFile configFile)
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
                return WorkType.UpdateConnectorSettings;
            }
        }

        /// <summary>
        /// Handle an updateSettings request.
        /// </summary>
        /// <param name="correlationData">the data used to tie responses</param>
        /// <param name="request">The request to handle</param>
        /// <param name="cancelToken">the cancellation token</param>
        /// <returns>a task to await</returns>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, UpdateConnectorSettingsRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            // An empty or null settings map is rejected before anything is written.
            Guard.ArgumentListNotNullOrEmpty(request.Settings, "request.ConfigSettings");

            // default state
            var state = new State { Result = "Success", Reason = "Success" };

            // update config settings
            var areSettingsValid = await this.UpdateConfigSettingsAsync(request.Settings);

            // retrieve the settings that were updated
            var response = new RetrieveConnectorSettingsResponse();
            // Each value is read back rather than trusted from the request, so the response
            // reflects what the file actually holds.
            foreach (var setting in request.Settings.Keys)
            {
                var value = this.configFile.GetConfigItem(setting, null, false);
                // The comparison is ordinal string equality, so a value the file normalises, for
                // example "True" stored as "true", counts as not set.
                if (value != request.Settings[setting])
                {
                    state = new State { Result = "PartialSuccess", Reason = "OneOrMoreItemsNotSet" };
                }

                if (value != null)
                {
                    response.Settings.Add(setting, value);
                }
            }

            // if there are no valid settings that were updated, 'fail'
            if (!response.Settings.Any())
            {
                state = new State { Result = "Failed", Reason = "Failed" };
            }

            // one of the items did not have a valid value
            if (!areSettingsValid)
            {
                state = new State { Result = "Failed", Reason = "OneOrMoreInvalidValues" };
            }

            response.State = state;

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
        /// Items that fail CanAssign are skipped, and the remaining items are still applied. The
        /// write is not all-or-nothing.
        /// </summary>
        private async Task<bool> UpdateConfigSettingsAsync(Dictionary<string, string> requestedSettings)
        {
            var settingsValid = true;
            foreach (var configItem in requestedSettings)
            {
                if (this.configFile.CanAssign(configItem.Key, configItem.Value))
                {
                    this.configFile.SetConfigItem(configItem.Key, configItem.Value);
                }
                else
                {
                    settingsValid = false;
                }
            }

            return await Task.FromResult(settingsValid);
        }
    }
}
