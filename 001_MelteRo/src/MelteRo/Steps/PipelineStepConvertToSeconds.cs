using System;
using System.Globalization;
using System.Linq;

namespace MelteRo.Steps
{
    /// <summary>
    /// LIMO35 specific conversion step
    /// </summary>
    internal class PipelineStepConvertToSeconds : PipelineStep
    {
        //Some LIMO 3.5 devices number ranges are in minutes and others are in seconds.
        //this class handles converting values to and from seconds and minutes

        /// <summary>
        /// Takes a string of seconds as the pipelines result and returns ISO8601 formatted seconds
        /// Can also trim values for the devices if they exceed the device's max currently only setting
        /// and getting session idle timeout and session extn duration
        /// operand : $&lt;DeviceVar&gt;
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string message = string.Format("PipelineStep {0} pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.", Pipeline.ExecuteNextOrderNumber);
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            // Invariant culture keeps the text free of locale-specific formatting.
            string outputValue = System.Convert.ToString(Pipeline.LastResult, CultureInfo.InvariantCulture);


            // "Get" turns a device duration such as "PT2M5S" into plain seconds and returns it
            // without the "PT" prefix.
            if (string.Equals(Operand, "Get"))
            {
                outputValue = GettingResponseFromDevice(outputValue);

                stepResult = outputValue;
                return true;
            }

            int resultForSet = 0;
            // Non-numeric input leaves resultForSet at 0.
            int.TryParse(Pipeline.LastResult.ToString(), out resultForSet);

            if (Operand.StartsWith("$"))
            {
                // "$Set" converts the value as given; any other "$" operand names a parameter that
                // caps it.
                if (string.Equals(Operand, "$Set"))
                {
                    outputValue = SettingValuesToDevice(resultForSet);
                }
                else
                {

                    string variableName = Operand.Replace("$", string.Empty);
                    object deviceVariableValue;
                    Pipeline.Parameters.TryGetValue(variableName, out deviceVariableValue);

                    int deviceVarToInt;
                    // A missing parameter makes deviceVariableValue null, so ToString throws; a
                    // non-numeric one gives a cap of 0.
                    int.TryParse(deviceVariableValue.ToString(), out deviceVarToInt);

                    // The value is capped at the parameter, e.g. 900 with a cap of 600 is sent as
                    // "10M".
                    if (resultForSet >= deviceVarToInt)
                    {
                        outputValue = SettingValuesToDevice(deviceVarToInt);
                    }
                    else
                    {
                        outputValue = SettingValuesToDevice(resultForSet);
                    }
                }
            }

            // Without a "$" operand outputValue is still the raw input, so "120" becomes "PT120".
            stepResult = "PT" + outputValue;

            return true;
        }

        /// <summary>
        /// Turns seconds into a duration body: 45 gives "45S", 120 gives "2M", 125 gives "2M5S".
        /// The variable names are swapped; "minutes" holds the seconds remainder.
        /// </summary>
        private static string SettingValuesToDevice(int resultForSet)
        {
            // Negative values fall through to the division branch, e.g. -90 gives "-1M-30S".
            if (resultForSet >= 0 && resultForSet <= 59)
            {                
                return string.Concat(resultForSet.ToString(), 'S');
            }
            else
            {
                int minutes = resultForSet % 60;
                int seconds = resultForSet / 60;
                
                if (minutes != 0)
                {                   
                    return string.Concat(string.Concat(seconds, 'M'), string.Concat(minutes, 'S'));
                }
                else
                {                    
                    return string.Concat(seconds.ToString(), 'M');
                }
            }
        }

        /// <summary>
        /// Parses the duration body back into a seconds string: "2M5S" gives "125" and "3M" gives
        /// "180".
        /// </summary>
        private static string GettingResponseFromDevice(string outputValue)
        {
            outputValue = outputValue.Replace("PT", string.Empty);
            int num;
            if (outputValue.Contains('M') && outputValue.Contains('S'))
            {
                string[] seperateResult = outputValue.Split('M');
                // [0] min, [1] sec                               
                int.TryParse(seperateResult[0], out num);
                int secondRes;
                // 'S' becomes a space, which int.TryParse allows as trailing whitespace.
                int.TryParse(seperateResult[1].Replace('S', ' '), out secondRes);
                // Previously MTLIM set the value it got back and converted into seconds, 
                // now it's recognized in MTLIM that we should display the minutes in seconds unit.
                outputValue = (num * 60 + secondRes).ToString();
            }
            else
            {
                if (outputValue.Contains('M'))
                {
                    int.TryParse(outputValue.Replace('M', ' '), out num);
                    outputValue = ((num * 60)).ToString();
                }
                else if (outputValue.Contains('S'))
                {
                    // The "S" case leaves a trailing space, e.g. "45S" returns "45 ".
                    outputValue = outputValue.Replace('S', ' ');
                }
            }
            return outputValue;
        }
    }
}
