namespace MelteRo.Steps
{
    /// <summary>
    ///     The pipeline step update Url is to update the url as per the server usage
    /// </summary>
    internal class PipelineStepUpdateUrl : PipelineStep
    {
        /// <summary>
        ///     Executes this method
        /// </summary>
        /// <param name="stepResult">If the method is successful, the step result is captured in stepresult</param>
        protected override bool Execute(out object stepResult)
        {
            try
            {
                var url = Pipeline.Parameters["url"];
                string serverUsage;

                // A missing operand fails the item as invalid input; there is no default server
                // usage to fall back on.
                if (Operand == null)
                {
                    stepResult = "ERROR_NULL_OPERAND";
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason =
                        McoTranslation.Message.McoResultReason.InvalidInput;
                    var infoString = string.Format(
                        "PipelineStep UpdateUrl operand is null." +
                        "  An operand to compare against must be provided." +
                        "  Input Validation failed.");
                    PipelineStep.Log.Error(infoString);
                    AddResultDetails(infoString);

                    return false;
                }

                serverUsage = Operand;

                if (url != null)
                {
                    var stringBuilder = new System.Text.StringBuilder();
                    // Parsing an empty string yields a collection whose ToString URL-encodes its
                    // pairs, so serverUsage values with reserved characters are escaped.
                    var nameValueCollection = System.Web.HttpUtility.ParseQueryString(string.Empty);
                    nameValueCollection.Add("serverUsage", serverUsage);
                    // Only the part before the first '?' is kept, so any existing query is dropped
                    // and replaced by the single serverUsage pair.
                    var urlWithoutQuery = url.ToString().Split('?')[0];

                    // An address that starts with '?' or is empty leaves the url parameter
                    // unchanged rather than producing a query with no path.
                    if (!string.IsNullOrEmpty(urlWithoutQuery))
                    {
                        stringBuilder.Append(urlWithoutQuery);
                        stringBuilder.Append("?" + nameValueCollection);
                        Pipeline.Parameters["url"] = stringBuilder.ToString();
                    }
                }

                stepResult = Pipeline.LastResult;
                return true;
            }
            catch (System.Exception)
            {
                // if error, then just return the url from the device as its current url to do GET & SET
                PipelineStep.Log.Debug(
                    "Returning the url from device as the url to do GET and SET");
                stepResult = Pipeline.LastResult;
                return true;
            }
        }
    }
}
