/*
 * Strips the PEM begin and end markers from the text in LastResult and trims what is left, leaving
 * the base64 body with its inner line breaks.
 */
namespace MelteRo.Steps
{
    internal class PipelineStepRemoveCertBeginAndEndToken : PipelineStep
    {
        internal const string CerBeginToken = "-----BEGIN CERTIFICATE-----";
        internal const string CerEndToken = "-----END CERTIFICATE-----";
        /// <summary>
        /// Overwritten on every Execute call, so nothing carries over between runs.
        /// </summary>
        private string certificateStr = string.Empty;

        protected override bool Execute(out object stepResult)
        {
            this.certificateStr = this.Pipeline.LastResult.ToString();
            this.certificateStr = this.certificateStr.Contains(CerBeginToken) ? this.certificateStr.Replace(CerBeginToken, "") : this.certificateStr;
            this.certificateStr = this.certificateStr.Contains(CerEndToken) ? this.certificateStr.Replace(CerEndToken, "") : this.certificateStr;
            stepResult = this.certificateStr.Trim();
            return true;
        }
    }
}
