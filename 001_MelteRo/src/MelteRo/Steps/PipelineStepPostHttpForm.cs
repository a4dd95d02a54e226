/*
 * Sends a form body to a path on the device's web server over HTTP or HTTPS and returns the
 * server's reply as the step result. Execute resolves the scheme and port, rejects the two
 * mismatched standard combinations and requires "action" and "formBody" parameters, which
 * PipelineStepNtsXml stores. It then optionally prefixes or replaces the body with numbered
 * credential fields and calls PostHttpForm on WebManager. Each validation failure marks the item
 * Failed with InvalidInput, adds an ItemDefinitionError detail and returns false.
 */
namespace MelteRo.Steps
{
    using MelteRo.Pipes;
    using System;

    /// <summary>
    /// Post an http form to the web UI using the HTTP or HTTPS scheme.
    /// </summary>
    class PipelineStepPostHttpForm : PipelineStep
    {
        #region Web Manager

        /// <summary>
        /// Injected implementation; while it is null, the WebManager getter falls back to
        /// Pipes.NetworkManager.Instance.
        /// </summary>
        private INetworkManagerWeb webManager;

        /// @cond Internal

        /// <summary>
        /// Gets or sets this pipline step's <see cref="INetworkManagerWeb"/>
        /// </summary>
        internal INetworkManagerWeb WebManager
        {
            private get
            {
                return this.webManager ?? Pipes.NetworkManager.Instance;
            }

            set
            {
                this.webManager = value;
            }
        }

        /// @endcond
        #endregion

        /// <see cref="PipelineStep.Execute"/>
        protected override bool Execute(out object stepResult)
        {
            stepResult = string.Empty;

            // Validate required parameters
            var scheme = "https"; // default value
            object value;
            // The scheme is compared case-insensitively; any value other than http or https is
            // ignored and the https default stays.
            if (Pipeline.Parameters.TryGetValue("scheme", out value))
            {
                var tmp = ((string)value).ToLowerInvariant();
                if (tmp.Equals("http") || tmp.Equals("https"))
                {
                    scheme = tmp;
                }
            }

            // The default port follows the resolved scheme; a "port" value that int.TryParse
            // rejects keeps that default, so "abc" with https still gives 443.
            var port = scheme.Equals("http") ? 80 : 443;
            if (Pipeline.Parameters.TryGetValue("port", out value))
            {
                if (int.TryParse((string)value, out var tmpPort))
                {
                    port = tmpPort;
                }
            }

            // A standard port is checked only against the opposite scheme; any other port, such as
            // https on 8080, is accepted.
            if (scheme.Equals("https") && port.Equals(80))
            {
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Invalid scheme and port definition. Scheme 'https' cannot have port '80'.");
                Log.Warn($"src=StepPostHttpForm method=Execute address={Pipeline.Access.Address} item={Pipeline.ConfigItemRequest.ConfigItemId} message=Item definition has invalid scheme and port defintion. Scheme 'https' cannot have port '80'.");
                return false;
            }

            if (scheme.Equals("http") && port.Equals(443))
            {
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Invalid scheme and port definition. Scheme 'http' cannot have port '443'.");
                Log.Warn($"src=StepPostHttpForm method=Execute address={Pipeline.Access.Address} item={Pipeline.ConfigItemRequest.ConfigItemId} message=Item definition has invalid scheme and port defintion. Scheme 'http' cannot have port '443'.");
                return false;
            }

            Pipeline.Parameters.TryGetValue("action", out var tmpAction);
            if (tmpAction == null)
            {
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'action'");
                Log.Warn($"src=StepPostHttpForm method=Execute address={Pipeline.Access.Address} item={Pipeline.ConfigItemRequest.ConfigItemId} message=Item definition is missing required parameter 'action'.");
                return false;
            }

            var action = (string)tmpAction;

            Pipeline.Parameters.TryGetValue("formBody", out var tmpFormBody);
            if (tmpFormBody == null)
            {
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'formBody'");
                Log.Warn($"src=StepPostHttpForm method=Execute address={Pipeline.Access.Address} item={Pipeline.ConfigItemRequest.ConfigItemId} message=Item definition is missing required parameter 'formBody'.");
                return false;
            }

            var formBody = (string)tmpFormBody;

            // The setOperation parameter identifies the method: HttpPost/HttpPut
            Pipeline.Parameters.TryGetValue("setOperation", out var stepOperand);
            // Only a setOperation value equal to "HttpPut" selects PUT; any other or missing value
            // posts.
            var httpVerb = (stepOperand != null && stepOperand.Equals("HttpPut")) ? "HttpPut" : "HttpPost";

            var address = $"{scheme}://{Pipeline.Access.Address}:{port}{action}";

            Pipeline.Parameters.TryGetValue("userNameZebra", out var userNameZebra);
            Pipeline.Parameters.TryGetValue("adminNameZebra", out var adminNameZebra);
            Pipeline.Parameters.TryGetValue("adminPassword", out var adminPassword);

            // The user name is escaped with Uri.EscapeDataString and placed ahead of the existing
            // body, so "a b" with body "x=1" gives "0=a%20b&x=1".
            if (userNameZebra != null)
            {
                // Form parameter zero is the user name for PRP Zebra printers
                formBody = $"0={Uri.EscapeDataString(Convert.ToString(userNameZebra))}&{formBody}";
            }

            // When an admin name is present, the body is replaced entirely, which discards
            // formBody and any user-name prefix; a missing password becomes an empty field 1,
            // because Convert.ToString of null yields an empty string.
            if (adminNameZebra != null)
            {
                // Form parameter zero and one is the IPP admin name & password
                formBody = $"0={Uri.EscapeDataString(Convert.ToString(adminNameZebra))}&1={Uri.EscapeDataString(Convert.ToString(adminPassword))}";
            }

            try
            {
                var result = this.WebManager.PostHttpForm(Pipeline.Access, address, formBody, httpVerb);
                stepResult = result;
                return true;
            }
            catch (Exception e)
            {
                // With IgnoreExceptions set, the failure is swallowed: the step succeeds with an
                // empty result and sets ConditionCode to true.
                if (IgnoreExceptions)
                {
                    Log.Debug($"  PipelineStep #{Pipeline.ExecuteNextOrderNumber}  {"PostHttpForm"} ignored exception due to IgnoreExceptions=true.");
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    return true;
                }

                throw e;
            }
        }
    }
}
