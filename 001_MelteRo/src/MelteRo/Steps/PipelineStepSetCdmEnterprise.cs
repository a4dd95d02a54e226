/*
 * Sends one of two device settings, chosen by Operand. "Bluetooth" builds a beaconing body and
 * "Postscript" builds a PostScript operators body, each from the lower-cased request value.
 * Execute checks the operand, the body and the "url" parameter, passes the body to SetRawData, and
 * returns the raw response as the step result. Unsupported-item, OAuth and unauthorized exceptions
 * are passed on to the caller. Other errors are classified by their message text.
 */
using System;
using Newtonsoft.Json;
using McoTranslation.Message;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// The Class to SET for "PostScriptPrivilegedOperators" and "BluetoothLowEnergy" detailsfor scenario.
    /// </summary>
    internal class PipelineStepSetCdmEnterprise : PipelineStep
    {
        #region << Nested MCO Pipeline Methods >>
        private Pipes.INetworkManagerXmlRest xmlRest;
        /// <summary>
        /// If a value is assigned, it replaces the transport; if it is left null, the getter falls
        /// back to the inherited NetworkManager.
        /// </summary>
        internal Pipes.INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return this.xmlRest ?? NetworkManager;
            }
            set
            {
                this.xmlRest = value;
            }
        }

        // ReSharper restore InconsistentNaming
        protected override bool Execute(out Object stepResult)
        {
            string result = null;
            string jsonString = string.Empty;
            // A null Operand fails before any request is made, and Pipeline.Result and
            // ResultReason are left unchanged.
            if (Operand == null)
            {                
                stepResult = string.Empty;
                const string message = "PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.";
                Log.Error(message);
                AddResultDetails(message);
                return false;                
            }
            try
            {             
                object localObject;
                Pipeline.Parameters.TryGetValue("url", out localObject);
                // The cast throws InvalidCastException when the request value is not a string, and
                // a null value throws on ToLowerInvariant. Both cases end in the general catch
                // with reason Unknown. Example: "True" becomes "true".
                var json = ((string)Pipeline.ConfigItemRequest.Value).ToLowerInvariant();
                // The operand must match exactly, including letter case. Any other operand leaves
                // jsonString empty, which is reported below as invalid input.
                if (Operand.Equals("Bluetooth"))
                {
                    // The value is sent as a JSON string, for example
                    // "requestedBeaconingEnabled":"true", not as a boolean.
                    jsonString = BluetoothLowEnergyStructure(json);
                }
                else if (Operand.Equals("Postscript"))
                {
                    jsonString = PostScriptPrivilegedOperatorsStructure(json);
                }
                var url = localObject != null ? localObject.ToString() : null;
                // An empty body covers both an unknown operand and a failed serialization.
                if (String.IsNullOrEmpty(jsonString) || String.IsNullOrEmpty(url))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(String.Format("Invalid input in PipelineStepSetCdmEnterprise"));
                    return false;
                }

                result = XmlRest.SetRawData(Pipeline, url, jsonString).Content;
                // A null response is always a failure here, with reason Unknown.
                if (result == null)
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    AddResultDetails(String.Format("Response is null in PipelineStepSetCdmEnterprise"));
                    return false;
                }
            }
            catch (EapItemNotSupportedException)
            {
                throw;
            }
            catch (EapOAuthAccessException)
            {
                throw;
            }
            catch (EapUnauthorizedAccessException)
            {
                // Unauthorized errors are not classified in this step; they pass to the caller
                // unchanged.
                throw;
            }
            catch (Exception exception)
            {
                string exceptionMessage = exception.Message;
                Pipeline.Result = McoResultCode.Failed;
                // result is assigned only after SetRawData returns, so it is null in these
                // branches whenever that call threw.
                if (exceptionMessage.Contains("BadRequest"))
                {
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    Log.DebugFormat(result, "");
                    Log.Error(result);
                    stepResult = result;
                    AddResultDetails(String.Format("Invalid input for PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                    return false;
                }
                else if (exceptionMessage.Contains("NotFound"))
                {
                    Log.DebugFormat(result, "");
                    // This turns a missing endpoint into the unsupported-item exception for the
                    // caller.
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    Pipeline.ResultReason = McoResultReason.Unknown;
                    Log.DebugFormat(result, "");
                    Log.Error(result);
                    stepResult = result;
                    AddResultDetails(String.Format("Failed in PipelineStepSetCdmEnterprise : {0}", exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                    return false;
                }
            }
            // Only the step result carries the response; the request value is left as it was.
            stepResult = result;
            return  true ;
        }

        /// <summary>
        /// Method which returns a Json structure used in making a POST call to set the parameters in bluetoothLowEnergy for scenario.
        /// </summary>
        /// <param name="requestedBeaconingEnabled"></param>
        public string BluetoothLowEnergyStructure(string requestedBeaconingEnabled)
        {
            // Stays empty on failure, and Execute reports an empty body as invalid input.
            string jsonString = string.Empty;
            try
            {
                jsonString = JsonConvert.SerializeObject(new BluetoothLowEnergyDetails
                {
                    Version = "1.0.0",
                    RequestedBeaconingEnabled = requestedBeaconingEnabled
                });
            }
            catch (JsonSerializationException jse)
            {
                Log.Debug(string.Format("Error in Json Serialization for BluetoothLowEnergy: exception= {0}", jse));
            }
            catch (Exception e)
            {
                Log.DebugFormat("Unable to parse jsonObject.", e);
            }
            return jsonString;
        }

        /// <summary>
        /// Method which returns a Json structure used in making a POST call to set the parameters in postScriptPrivilegedOperators for scenario.
        /// </summary>
        /// <param name="postscriptSetParamOperatorsEnabled"></param>
        public string PostScriptPrivilegedOperatorsStructure(string postscriptSetParamOperatorsEnabled )
        {
            // Stays empty on failure; errors here are logged at error level, not debug level.
            string jsonString = string.Empty;
            try
            {
                jsonString = JsonConvert.SerializeObject(new PostScriptPrivilegedOperatorsDetails
                {
                    Version = "1.0.0",
                    PostscriptSetParamOperatorsEnabled = postscriptSetParamOperatorsEnabled
                });
            }
            catch (JsonSerializationException jse)
            {
                Log.Error("Error in Json Serialization for PostScriptPrivilegedOperators exceptionType = " + jse.GetType().Name + " message = " + jse.Message);
            }
            catch (Exception e)
            {
                Log.Error("Unable to parse jsonObject for PostScriptPrivilegedOperators exceptionType = " + e.GetType().Name + " message = " + e.Message);
            }
            return jsonString;
        }
        #endregion
    }
}
