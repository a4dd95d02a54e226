/*
 * Converts an integer from the previous step by a factor of 60, according to Operand. "Get"
 * multiplies by 60. "Set" divides by 60 and rounds up. A "$name" operand divides by 60 and caps
 * the result at an integer pipeline parameter. Null input or a null operand fails with an error
 * code as the result, and an exception fails with the previous result passed on. Only the "Get"
 * path and the fallback path write the string into ConfigItemRequest.Value.
 */
using System;
using System.Globalization;
namespace MelteRo.Steps
{
    class PipelineStepConvertToMinutes : PipelineStep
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
                // This string is the fallback output when Operand matches no case, so an unknown
                // operand passes the previous result on as an invariant-culture string.
                string valueString = System.Convert.ToString(Pipeline.LastResult, CultureInfo.InvariantCulture);

                int valueCast = 0;

                // The parse result is ignored, so non-numeric input leaves valueCast at 0 and
                // every branch then works on 0.
                int.TryParse(Pipeline.LastResult.ToString(), out valueCast);

                // "Get" does not return here. It falls through to the fallback at the end, which
                // also copies the product into ConfigItemRequest.Value; for example "5" becomes
                // "300".
                if (String.Equals(Operand, "Get"))
                {

                    valueCast = valueCast * 60;
                    valueString = valueCast.ToString();
                }

                if (String.Equals(Operand, "Set"))
                {

                    // Rounds up to the next multiple of 60 before dividing: 150 has remainder 30,
                    // becomes 180 and gives "3", while 120 gives "2" directly.
                    int remainder = valueCast % 60;
                    if (remainder != 0)
                    {
                        valueCast = valueCast + (60 - remainder);
                    }
                    valueCast = valueCast / 60;
                    valueString = valueCast.ToString();
                    stepResult = valueString;
                    return true;
                }

                if (Operand.StartsWith("$"))
                {
                    // Every "$" is stripped to get the parameter name, and the division below
                    // truncates. With "900" and a parameter of "10", 900/60 is 15, which is at
                    // least 10, so "10" is returned; "540" gives 9, so "9" is returned.
                    string DownTimeOutMin = Operand.Replace("$", string.Empty);
                    object Resultvalue;
                    Pipeline.Parameters.TryGetValue(DownTimeOutMin, out Resultvalue);
                    int intDownTimeOutMin;
                    // If the parameter holds no integer, intDownTimeOutMin stays 0 and any
                    // non-negative value yields "0". A missing parameter leaves Resultvalue null,
                    // and ToString then throws into the catch below.
                    bool intRes = Int32.TryParse(Resultvalue.ToString(), out intDownTimeOutMin);
                    valueCast = valueCast / 60;

                    if (valueCast >= intDownTimeOutMin)
                    {
                        valueString = intDownTimeOutMin.ToString();
                    }
                    else
                    {
                        valueString = valueCast.ToString();
                    }

                    stepResult = valueString;
                    return true;
                }

                stepResult = valueString;
                Pipeline.ConfigItemRequest.Value = valueString;

                return true;

            }

            catch(Exception exception)
            {
                var msg = string.Format("Exception occurred during convewrsion {0}", exception.InnerException == null ? exception.Message : exception.InnerException.Message);
                // On any exception the previous result is handed on unchanged. The message,
                // preferring the inner exception's, goes to the debug log and the result details.
                stepResult = Pipeline.LastResult;
                PipelineStep.Log.Debug(msg);
                AddResultDetails(msg);
                return false;
            }
        }
    }
}
