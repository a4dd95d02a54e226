using System;
using System.Xml;

namespace MelteRo.Steps
{
    /// <summary>
    /// Converts an ISO 8601 duration in LastResult into a total count of the unit named by the
    /// Operand.
    /// </summary>
    internal class PipelineStepIsoToTimeSpan : PipelineStep
    {
        private enum SpanType
        {
            Hours,
            Minutes,
            Seconds,
            Milliseconds
        }

        protected override bool Execute(out object stepResult)
        {
            Log.Debug("Started executing PipelineStepIsoToTimeSpan");

            string strResult;
            if (!ValidateInput(typeof (string), out strResult))
            {
                stepResult = strResult;
                return false;
            }

            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message = string.Format(
                    "PipelineStep IsoToTimeSpan operand is null.  An operand to indicate the time span time units (Seconds, Minutes) must be provided.");
                Log.Info(message);
                AddResultDetails(message);
                return false;
            }

            string timeSpanUnitsString;
            string variableName = Operand.Replace("$", string.Empty);
            if (Operand.StartsWith("$"))
            {
                object variableValue;
                Pipeline.Parameters.TryGetValue(variableName, out variableValue);
                // A "$" parameter that is absent leaves variableValue null, which is then
                // reported as an invalid operand.
                timeSpanUnitsString = variableValue != null ? variableValue.ToString() : string.Empty;
            }
            else
            {
                timeSpanUnitsString = Operand;
            }

            string input = Pipeline.LastResult.ToString();

            // A malformed duration makes XmlConvert throw FormatException, which is not caught
            // here.
            TimeSpan ts = XmlConvert.ToTimeSpan(input);
            
            string result = null;
            SpanType spanType;
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings such as "2",
                // which map to Seconds.
                spanType = (SpanType)Enum.Parse(typeof (SpanType), timeSpanUnitsString);
            }
            catch (ArgumentException)
            {
                stepResult = "ERROR_INVALID_OPERAND";
                string message = string.Format(
                    "PipelineStep IsoToTimeSpan operand is not valid.  Operand must indicate valid time span units (Hours, Minutes, Seconds, Milliseconds).");
                Log.Info(message);
                AddResultDetails(message);
                return false;
            }
            switch (spanType)
            {
                case SpanType.Hours:
                    // Totals are fractional and formatted with the current culture, e.g. "PT90M"
                    // as Hours gives "1.5" or "1,5" depending on locale.
                    result = ts.TotalHours.ToString();
                    break;

                case SpanType.Minutes:
                    result = ts.TotalMinutes.ToString();
                    break;

                case SpanType.Seconds:
                    result = ts.TotalSeconds.ToString();
                    break;

                case SpanType.Milliseconds:
                    result = ts.TotalMilliseconds.ToString();
                    break;

                // Reached only for numeric operands outside 0 to 3, which Enum.Parse accepts
                // without error.
                default:
                    stepResult = "ERROR_INVALID_OPERAND";
                    string message = string.Format(
                        "PipelineStep IsoToTimeSpan operand is not valid.  Operand must indicate valid time span units (Hours, Minutes, Seconds, Milliseconds).");
                    Log.Info(message);
                    AddResultDetails(message);
                    return false;
            }

            Log.DebugFormat("  PipelineStep #{0} IsoToTimeSpan: {1} => {2} {3}", Pipeline.ExecuteNextOrderNumber, input,
                result, timeSpanUnitsString);

            stepResult = result;

            return true;
        }
    }
}
