using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// Converts an integer count in the unit named by the Operand into an ISO 8601 duration string.
    /// </summary>
    internal class PipelineStepTimeSpanToIso : PipelineStep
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
            Log.Debug("Started executing PipelineStepTimeSpanToIso");

            string strResult;
            if (!ValidateInput(typeof (string), out strResult))
            {
                stepResult = strResult;
                return false;
            }

            string input = Pipeline.LastResult.ToString();

            int inputAsInt = 0;
            // Only whole numbers are accepted; "1.5" fails here rather than being rounded.
            if (!int.TryParse(input, out inputAsInt))
            {
                stepResult = "ERROR_INVALID_INPUT";
                string message = string.Format(
                    "PipelineStep TimeSpanToIso input is not valid.  Input must be an integer string (Hours, Minutes, Seconds, Milliseconds).");
                Log.Error(message);
                AddResultDetails(message);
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
                // An absent "$" parameter makes variableValue null, which is then reported as an
                // invalid operand.
                timeSpanUnitsString = variableValue != null ? variableValue.ToString() : string.Empty;
            }
            else
            {
                timeSpanUnitsString = Operand;
            }

            string result = null;
            SpanType spanType;
            try
            {
                // Numeric strings parse without error; values outside 0 to 3 fall to the default
                // case below.
                spanType = (SpanType)Enum.Parse(typeof(SpanType), timeSpanUnitsString);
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

            TimeSpan ts;
            switch (spanType)
            {
                case SpanType.Hours:
                    // The int argument is normalized into days and hours, e.g. 30 hours becomes 1
                    // day 6 hours.
                    ts = new TimeSpan(0, inputAsInt, 0, 0, 0);
                    break;

                case SpanType.Minutes:
                    ts = new TimeSpan(0, 0, inputAsInt, 0, 0);
                    break;

                case SpanType.Seconds:
                    ts = new TimeSpan(0, 0, 0, inputAsInt, 0);
                    break;

                case SpanType.Milliseconds:
                    ts = new TimeSpan(0, 0, 0, 0, inputAsInt);
                    break;

                default:
                    stepResult = "ERROR_INVALID_OPERAND";
                    string message = string.Format(
                        "PipelineStep IsoToTimeSpan operand is not valid.  Operand must indicate valid time span units (Hours, Minutes, Seconds, Milliseconds).");
                    Log.Error(message);
                    AddResultDetails(message);
                    return false;
            }

            // Milliseconds below a second are dropped: 1500 ms gives "P0DT0H0M1S". Zero components
            // are always written, e.g. 90 minutes gives "P0DT1H30M0S".
            result = string.Format("P{0}DT{1}H{2}M{3}S", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
                

            Log.DebugFormat("  PipelineStep #{0} IsoToTimeSpan: {1} {2} => {3}", Pipeline.ExecuteNextOrderNumber, input,
                timeSpanUnitsString, result);

            stepResult = result;

            return true;
        }
    }
}
