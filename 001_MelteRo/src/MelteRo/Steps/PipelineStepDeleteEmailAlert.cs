namespace MelteRo.Steps
{
    /// <summary>
    /// Step to support DeleteEmailAlert Device API with DeviceLibrary 10.
    /// </summary>
    internal class PipelineStepDeleteEmailAlert : PipelineStep
    {
        /// <summary>
        /// Executes the step functionality.
        /// </summary>
        /// <param name="stepResult">The url of the email alert to delete.</param>
        /// <returns>True if succeed, else False.</returns>
        protected override bool Execute(out object stepResult)
        {
            // Builds "{Basicurl}/{id}" from the Basicurl parameter and the alert id held in
            // LastResult.
            object baseurl = null;
            string id = null;
            this.Pipeline.Parameters.TryGetValue("Basicurl", out baseurl);
            id = this.Pipeline.LastResult.ToString();
            // Basicurl must be supplied and LastResult must be non-null; otherwise a
            // NullReferenceException is thrown.
            string urlValue = baseurl.ToString();
            stepResult = urlValue + "/" + id;
            return true;
        }
    }
}
