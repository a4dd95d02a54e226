/*
 * Checks that the previous step's result, converted to an int, lies within the inclusive range
 * given by the "minimumValue" and "maximumValue" pipeline parameters. ValidateInput first checks
 * the input against the string type. A bound that cannot be parsed, a value outside the range and
 * a value that is not an integer each fail the step. In each of these cases the response reason is
 * InvalidInput and the step result holds the reason text.
 */
using System;
using System.Globalization;

namespace MelteRo.Steps
{
    class PipelineStepValidateRange : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string validationResult;
            if (!ValidateInput(typeof(string), out validationResult))
            {
                stepResult = validationResult;
                return false;
            }
            int minimumValue;
            int maximumValue;
            int value;
            try
            {
                object minimumValueObject;
                Pipeline.Parameters.TryGetValue("minimumValue", out minimumValueObject);
                // A missing parameter leaves the object null, and Convert.ToInt32 turns null into
                // 0 rather than throwing, so an absent bound acts as 0.
                minimumValue = Convert.ToInt32(minimumValueObject, CultureInfo.InvariantCulture);

                object maximumValueObject;
                Pipeline.Parameters.TryGetValue("maximumValue", out maximumValueObject);
                maximumValue = Convert.ToInt32(maximumValueObject, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                string reason = "  ValueRange min/max is not a valid integer.  Input Validation failed.";
                stepResult = reason;

                Log.Error(reason);
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                AddResultDetails(reason);
                return false;
            }

            try
            {
                value = Convert.ToInt32(Pipeline.LastResult, CultureInfo.InvariantCulture);
                // Both bounds are inclusive: with a minimum of 1 and a maximum of 10, the values 1
                // and 10 pass while 0 and 11 fail.
                if (value < minimumValue || value > maximumValue)
                {
                    string reason = "  Pipeline.LastResult = " + Pipeline.LastResult + " is not within specified ValueRange (" + minimumValue.ToString(CultureInfo.InvariantCulture) + " - " + maximumValue.ToString(CultureInfo.InvariantCulture) + ").  Input Validation failed.";
                    stepResult = reason;

                    Log.Warn(reason);
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    AddResultDetails(reason);
                    return false;
                }
            }
            catch (FormatException)
            {
                string reason = string.Format("  Pipeline.LastResult ({0}) is not a valid integer.  Input validation failed.",
                    Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(Pipeline.LastResult));
                stepResult = reason;

                Log.Error(reason);
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                AddResultDetails(reason);
                return false;
            }

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " ValidateRange: " + minimumValue.ToString(CultureInfo.InvariantCulture) + " <= " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value) + " <= " + maximumValue.ToString(CultureInfo.InvariantCulture));
            // The result is the parsed value written back as invariant-culture text, so an input
            // of "+7" comes out as "7" for later steps.
            stepResult = value.ToString(CultureInfo.InvariantCulture);
            return true;
        }
    }
}
