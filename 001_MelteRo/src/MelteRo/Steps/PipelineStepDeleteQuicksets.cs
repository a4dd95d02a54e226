namespace MelteRo.Steps
{
    /// <summary>
    /// This class refers to DeleteQuicksets Method Details
    /// </summary>
    internal class PipelineStepDeleteQuicksets : PipelineStep
    {
        /// <summary>
        /// Executes step to delete quickset.
        /// </summary>
        /// <param name="stepResult">stepResult parameter holds the final result for delete qucikset step execution.</param>
        /// <returns>True if successful; otherwise false.</returns>
        protected override bool Execute(out object stepResult)
        {
            this.Pipeline.Parameters.TryGetValue("url", out object url);
            // The name of the quickset to delete comes from the previous step's result.
            var qsName = this.Pipeline.LastResult?.ToString();
            var qsUrl = url != null
                ? url.ToString()
                : null;
            // For Cdm, everything from the first "{" in the URL template onward is replaced by the
            // name, e.g. "/qs/{id}" with "A" gives "/qs/A"; otherwise the name is appended after a
            // slash.
            if (this.Operand != null && this.Operand.Equals("Cdm"))
            {
                // A missing "url" parameter leaves qsUrl null, so this Split throws.
                var qsNameurl = qsUrl.Split('{')[0] + qsName;
                stepResult = qsNameurl;
            }
            else
            {
                var qsNameurl = qsUrl + "/" + qsName;
                stepResult = qsNameurl;
            }

            return true;
        }
    }
}
