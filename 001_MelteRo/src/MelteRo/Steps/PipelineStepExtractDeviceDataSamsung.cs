/*
 * Splits the previous step's string on ';' and returns one field chosen by Operand: the first for
 * "ModelName" and the second for "FirmwareVersion". Null input or a null operand fails validation,
 * while an unknown operand succeeds with a null result.
 */
using System;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepExtractDeviceDataSamsung : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                var msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                PipelineStep.Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                PipelineStep.Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }

            try
            {
                string valueToBeReturned = null;
                // Example: "ABC;1.2" gives ["ABC","1.2"]. A string without ';' gives a single
                // element, so "FirmwareVersion" then throws from ElementAt and lands in the catch.
                var valueToBeSplited = Pipeline.LastResult.ToString().Split(';').ToList();
                if (String.Equals(Operand, "ModelName"))
                {

                    valueToBeReturned = valueToBeSplited.ElementAt(0);
                }
                if (String.Equals(Operand, "FirmwareVersion"))
                {
                    valueToBeReturned = valueToBeSplited.ElementAt(1);
                }
               
                // This stays null when Operand is neither field name, and the step still returns
                // true.
                stepResult = valueToBeReturned;


            }

            catch (Exception exception)
            {
                var msg = string.Format("Exception During extracting values from Pipeline.LastResult or from ValueToBeSet {0}", exception.InnerException == null ? exception.Message : exception.InnerException.Message);
                // On failure the unsplit previous result is passed on and the step returns false.
                stepResult = Pipeline.LastResult;
                PipelineStep.Log.Debug(msg);
                AddResultDetails(msg);
                return false;
            }
            return true;

        }
    }
}
