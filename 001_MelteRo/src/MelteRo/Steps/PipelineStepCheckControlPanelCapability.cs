/*
 * Validates a requested control-panel value before it is applied. When the pipeline supplies a
 * '|'-separated list of allowed values, the value must be one of them. When that list is an empty
 * string, the value is instead range-checked against the inactivityTimeout min and max read from
 * the device's power constraints. On rejection the step marks the pipeline Failed with
 * ValueNotSupported and returns false; otherwise it passes the value on as its result.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using log4net;
    using Pipes;

    /// <summary>
    /// Checks the Control Panel values against the device capability.
    /// </summary>
    internal class PipelineStepCheckControlPanelCapability : PipelineStep
    {
        #region Fields

        /// <summary>
        /// Optional injected client; when it is null the getter falls back to the step's
        /// NetworkManager, so tests can substitute a fake through JsonRest.
        /// </summary>
        private INetworkManagerJsonRest jsonRest;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets JsonRest.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get
            {
                return this.jsonRest ?? NetworkManager;
            }

            set
            {
                this.jsonRest = value;
            }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Invoked by the Execute method to execute the data to MPS device.
        /// </summary>
        /// <param name="stepResult">
        /// A <c>string</c> containing the value to be logged after the operation is complete.
        /// </param>
        /// <returns>
        /// A <c>bool</c> containing the result of the operation.
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            this.Pipeline.Parameters.TryGetValue("ValueToSet", out var param1);
            var valueToSet = param1;

            //making values of possiblecapabilityValue into string for comparision with device capability
            this.Pipeline.Parameters.TryGetValue("PossibleCapabilityValues", out var param2);
            var possibleCapabilityValuesString = param2;
            // For example "Low|Medium|High" becomes three entries, and the requested value must
            // match one of them.
            var possibleCapabilityValues = possibleCapabilityValuesString?.ToString().Split('|').ToList();

            if (possibleCapabilityValuesString.Equals(string.Empty))
            {   
                // The JSONPath filters select the validator whose propertyPointer is
                // /inactivityTimeout and take its min.value or max.value; the two bounds are read
                // from the same endpoint in separate calls.
                string inactivityTimeoutValueObjectMin = $"$.validators[?(@.propertyPointer == '/inactivityTimeout')].min.value";
                string inactivityTimeoutValueObjectMax = $"$.validators[?(@.propertyPointer == '/inactivityTimeout')].max.value";
                
                string min_range = this.JsonRest.GetJsonRestValue(this.Pipeline, "/cdm/power/v1/constraints", new Pipes.JsonSelectionParams { JsonPath = inactivityTimeoutValueObjectMin.ToString() }, null, null);
                string max_range = this.JsonRest.GetJsonRestValue(this.Pipeline, "/cdm/power/v1/constraints", new Pipes.JsonSelectionParams { JsonPath = inactivityTimeoutValueObjectMax.ToString() }, null, null);

                // The range check runs only when the minimum, the maximum and the requested value
                // all parse as Int32; if any of them does not, this branch lets the value through.
                // Example: with min 0 and max 240, a value of 300 fails, while 240 passes because
                // both bounds are inclusive.
                if(Int32.TryParse(min_range, out var minNumber) && Int32.TryParse(max_range, out var maxNumber) && Int32.TryParse(valueToSet.ToString(), out var actualNumber))
                {
                    if(actualNumber < minNumber || actualNumber > maxNumber)
                    {
                        this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotSupported;
                        this.AddResultDetails($"The provided value {actualNumber} is out of the allowed range ({min_range}-{max_range}).");
                        Log.Error($"The provided value {actualNumber} is out of the allowed range ({min_range}-{max_range}).");
                        stepResult = string.Empty;
                        return false;
                    }
                }

            }
            else if(!possibleCapabilityValues.Contains(valueToSet))
            {
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotSupported;
                string message = string.Format("The Values provided is not supported. Thus returning Value Not Supported");
                Log.Error(message);
                this.AddResultDetails(message);
                stepResult = string.Empty;
                return false;
            }

            stepResult = valueToSet;
            return true;
        }



        #endregion Overrides
    }

}
