namespace MelteRo.Steps
{
    using System;
    using System.Linq;

    /// <summary>
    /// Accepts the syslog protocol only if it appears in the '|'-joined "PossibleSyslogProtocols"
    /// list.
    /// </summary>
    internal class PipelineStepCheckSyslogProtocolCdm : PipelineStep
    {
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
            this.Pipeline.Parameters.TryGetValue("PossibleSyslogProtocols", out var param2);
            var possibleCapabilityValuesString = param2;
            var possibleCapabilityValues = possibleCapabilityValuesString?.ToString().Split('|').ToList();

            // A missing list makes possibleCapabilityValues null, and this call throws; a value
            // that is not a string never matches.
            if (!possibleCapabilityValues.Contains(valueToSet))
            {
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotSupported;
                string message = string.Format("The syslog protocol provided is not present in capability");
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
