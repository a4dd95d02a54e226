/*
 * Checks a requested value, taken from the "PipelineInputValue" parameter, against the previous
 * step's result, which is read as a '|'-separated capability list. A value missing from a
 * non-empty list fails the step with ValueNotSupported. A null or empty list lets any value
 * through. On success the requested value itself becomes the step result.
 */
using Newtonsoft.Json.Linq;
using McoTranslation.Message;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepValidateUsingCapabilityList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            bool isEmpty = false;
            object liveUpdateResults = Pipeline.LastResult;
            object valueToCompare = Pipeline.Parameters["PipelineInputValue"];

            //Check UpdateResults is not empty
            if (liveUpdateResults != null)
            {
                isEmpty = liveUpdateResults.Equals(string.Empty);                

                //check the value is not in the capability list
                if (!(liveUpdateResults.ToString().Split('|').Contains(valueToCompare)) && !isEmpty)
                {
                    stepResult = Pipeline.LastResult;
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.ValueNotSupported;
                    Log.Info(string.Format("Value {0} is not supported by the device", valueToCompare));
                    AddResultDetails(string.Format("Value {0} is not supported by the device", valueToCompare));
                    // This branch runs only when isEmpty is false, so the step returns false; for
                    // example, the list "A|B|C" rejects "D" but accepts "B".
                    return isEmpty;
                }
            }

            // if validation passes, returns the value passed to the pipeline
            stepResult = valueToCompare;
            return true;
        }
    }
}
