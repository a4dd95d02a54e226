/*
 * Reads the previous step's result as JSON describing a remote WS-Discovery operation and turns it
 * into a step result of "Success", "Failure", "Processing" or an empty string. An empty input or
 * malformed JSON marks the pipeline failed and returns false. Every other outcome returns true
 * with the mapped text, so later steps must inspect the string rather than the boolean.
 */
using System;
using McoTranslation.Message;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step is used to Parse the device response and return the result state of dicovery operation
    /// </summary>
    class PipelineStepRemoteWSDiscovery : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // Stays empty when the JSON deserializes to null, or when the state is "ready" but
            // lastResult is neither "success" nor "failed".
            string state = string.Empty;
            try
            {
                // Fetches the result of the Get request
                string lastResult = Pipeline.LastResult.ToString();
                // Empty input is reported as invalid input on the config item response, while JSON
                // errors in the catch below are reported as a device error on the pipeline itself.
                if(string.IsNullOrEmpty(lastResult))
                {
                    string logMsg = "Last stepResult is Null or empty for PipelineStepRemoteWSDiscovery";
                    Log.Warn(logMsg);
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(logMsg);
                    stepResult = string.Empty;
                    return false;
                }
                Log.Debug(" Response from device : " + lastResult);

                // Deserialize it
                RemoteWSDiscovery remoteWSDiscovery = JsonConvert.DeserializeObject<RemoteWSDiscovery>(lastResult);

                if(remoteWSDiscovery!= null)
                {
                    // The string comparisons are ordinal and case-sensitive, so for example
                    // "Ready" falls to the final else and yields "Failure".
                    if (remoteWSDiscovery.state.Equals("ready"))
                    {
                        if (remoteWSDiscovery.lastResult.Equals("success"))
                        {
                            state = "Success";
                        }
                        else if (remoteWSDiscovery.lastResult.Equals("failed"))
                        {
                            state = "Failure";
                            // Only this failure path copies the device's failureReason into the
                            // result details; an unrecognised state yields "Failure" with no
                            // details.
                            AddResultDetails(remoteWSDiscovery.failureReason);
                        }
                    }
                    else if (remoteWSDiscovery.state.Equals("processing"))
                    {
                        state = "Processing";
                    }
                    else
                    {
                        state = "Failure";
                    }
                }
                
                // A true return only means the response could be read; the discovery outcome lives
                // in the returned text.
                stepResult = state;
                return true;
            }
            catch (JsonException exc)
            {
                // Serialization errors and malformed JSON (JsonReaderException) are both
                // caught here.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                // Prefers the inner exception's message when present, for example the error that
                // caused a serialization failure.
                var logMsg = string.Format("Error in Json Serialization for PipelineStepRemoteWSDiscovery: {0}", exc.InnerException != null ? exc.InnerException.Message : exc.Message);
                Log.Error(logMsg);
                AddResultDetails(logMsg);
                stepResult = string.Empty;
                return false;
            }
        }
    }

    /// <summary>
    /// Json Serialized Deserialized for remoteWSDiscovery
    /// </summary>
    class RemoteWSDiscovery
    {
        public string state { get; set; }
        public string lastResult { get; set; }
        public string failureReason { get; set; }
    }
}
