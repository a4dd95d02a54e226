using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepValidateList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string validationResult;
            if (!ValidateInput(typeof(string), out validationResult))
            {
                stepResult = validationResult;
                return false;
            }
            object valueListObj;
            Pipeline.Parameters.TryGetValue("valueList", out valueListObj);
            HashSet<string> valueList = (HashSet<string>)valueListObj;  // downcast the generic Object to our specific type.
            string value = (string)Pipeline.LastResult;

            // Membership uses the set's own comparer; with the default string comparer the match
            // is case-sensitive, so "On" does not match "on".
            bool isMember = valueList.Contains(value);
            Log.DebugFormat("  PipelineStep #{0} ValidateList: Value={1} Valid={2}", Pipeline.ExecuteNextOrderNumber, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value), isMember);

            if (!isMember)
            {
                string reason = string.Format("  Pipeline.LastResult = {0} is not a member of parameter 'valueList'.  Input validation failed.",
                    Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(Pipeline.LastResult));
                Log.WarnFormat(reason);
                AddResultDetails(reason);
                stepResult = McoTranslation.Message.McoResultReason.ValueNotSupported.ToString();
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.ValueNotSupported;
                return false;
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
