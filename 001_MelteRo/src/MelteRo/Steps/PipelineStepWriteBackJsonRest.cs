/*
 * Writes cached JSON REST values for the pipeline's device address back to the device through
 * NetworkManager.JsonRestWriteBackCache. The response's Result string becomes the step result, and
 * a null response counts as success with an empty result. Setting exceptions, and verify
 * exceptions without per-setting errors, set Failed/SetVerifyFailed on ConfigItemResponse and are
 * rethrown. OAuth failures record details, may clear the stored token, and are rethrown. Verify
 * exceptions that carry per-setting errors end as a false return with Failed plus InvalidInput or
 * DeviceError on the pipeline.
 */
using log4net;

using McoTranslation.Message;

using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// Provides the WriteBack packet emit service.
    /// </summary>
    internal class PipelineStepWriteBackJsonRest : PipelineStep
    {
        /// <summary>
        /// Unlike the get and set steps, this step has no IgnoreExceptions handling, so every
        /// exception type listed below is either turned into a false return or rethrown.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            // Stays empty unless a non-null response is returned.
            string result = string.Empty;

            try
            {
                Log.DebugFormat("  PipelineStep #{0} WriteBackJsonRest address: {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.Access.Address);

                // Prepare device address.
                var deviceAddress = new DeviceAddress
                {
                    HostAddress = Pipeline.Access.Address
                };

                // Attempt write back of cached path values to printer.
                var jsonRestResponse = NetworkManager.JsonRestWriteBackCache(deviceAddress);
                // A null response means no Result string is read, so the step succeeds with an
                // empty result.
                if (jsonRestResponse == null)
                {
                    stepResult = string.Empty;
                    return true;
                }
                result = jsonRestResponse.Result;
            }
            catch (EapNetworkLib.JsonRestSettingException ex)
            {
                // The model name comes from Access.Identity and is left empty when Identity is
                // null.
                string details = "src=WriteBackJsonRest, model name=" + Pipeline.Access.Identity?.DeviceModel + (ex.InnerException != null ? $" with inner exception message={ex.InnerException.Message}" : string.Empty);
                Log.Error(details);

                // retry this pipeline
                Log.DebugFormat("  PipelineStep #{0} marking pipeline for retry due to SetVerify exception during WriteBack.", Pipeline.ExecuteNextOrderNumber);
                Log.Error($"Retrying WriteBackJsonRest due to SetVerify exception for Item: {Pipeline.ConfigItemResponse.ConfigItemId}");
                // The log text speaks of a retry, but this step itself only sets these response
                // codes and rethrows.
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.SetVerifyFailed;
                throw;
            }
            catch (EapOAuthAccessException ex)
            {
                var msg = $"WriteBackJsonRest failed: {ex}";
                stepResult = msg;
                Log.Error(msg);
                AddResultDetails($"WriteBackJsonRest failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                // Since && binds tighter than ||, the token is cleared either on a 401
                // Unauthorized inner response or whenever Access.ManageOAuth is true.
                if (ex?.InnerException is EapWebProtocolException && ((EapWebProtocolException)ex.InnerException).Status == System.Net.HttpStatusCode.Unauthorized || Pipeline.Access.ManageOAuth)
                {
                    Log.Info("OAuth token has expired");
                    Pipeline.Access.Credentials.OAuthToken = null;
                }
                throw;
            }
            catch (EapSettingVerifyException ex)
            {
                // The result is set to empty here because the false returns below do not assign it
                // again.
                stepResult = "";
                string details = "src=WriteBackJsonRest, model name=" + Pipeline.Access.Identity?.DeviceModel + (ex.InnerException != null ? $" with inner exception message={ex.InnerException.Message}" : string.Empty);
                Log.Error(details);
                // Only the first entry of SettingsErrorList is examined. Any later entries do not
                // affect the outcome.
                if (ex.SettingsErrorList.Count > 0)
                {
                    string responseErrorMsg = string.Empty;
                    // An entry with a null Status skips the message and goes straight to
                    // DeviceError.
                    if (ex.SettingsErrorList[0].Status != null)
                    {
                        responseErrorMsg = ex.SettingsErrorList[0].Status?.Message;
                        Log.Error(responseErrorMsg);
                        AddResultDetails(responseErrorMsg);
                        var webProtocolException = ex.SettingsErrorList[0].Status?.InnerException != null && ex.SettingsErrorList[0].Status?.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.SettingsErrorList[0].Status?.InnerException : null;

                        // Only an HTTP 400 inner response maps to InvalidInput. Any other status,
                        // or a non-HTTP inner exception, gives DeviceError.
                        if(webProtocolException != null && webProtocolException.Status==System.Net.HttpStatusCode.BadRequest)
                        {
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.InvalidInput;
                            return false;
                        }
                    }

                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.DeviceError;
                    return false;
                }

                // An empty error list is treated like a setting exception: the same response codes
                // are set and the exception is rethrown.
                Log.DebugFormat("  PipelineStep #{0} marking pipeline for retry due to SetVerify exception during WriteBack.", Pipeline.ExecuteNextOrderNumber);
                Log.Error($"Retrying WriteBackJsonRest due to SetVerify exception for Item: {Pipeline.ConfigItemResponse.ConfigItemId}");
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.SetVerifyFailed;
                throw;
            }
            
            // Reached only when a non-null response was returned and no exception occurred.
            stepResult = result;
            return true;
        }
    }
}
