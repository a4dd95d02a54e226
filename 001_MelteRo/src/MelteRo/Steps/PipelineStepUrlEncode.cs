using System.Web;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline step that URL-encodes the previous step's string result; the cast means a
    /// non-string result throws instead of being converted.
    /// </summary>
    internal class PipelineStepUrlEncode : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string last = (string)Pipeline.LastResult;
            // HttpUtility.UrlEncode returns null for null input and encodes spaces as '+', not
            // "%20".
            string encoded = HttpUtility.UrlEncode(last);
            Log.Debug(string.Format("  PipelineStep #{0} UrlEncode: {1} --> {2}", Pipeline.ExecuteNextOrderNumber, last, encoded));
            stepResult = encoded;
            return true;
        }
    }
}
