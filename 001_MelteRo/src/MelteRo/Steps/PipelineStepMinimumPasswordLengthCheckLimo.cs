using System;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// LIMO variant: reads the minimum length from SecurityDyn.xml and enforces a fixed
    /// 16-character maximum.
    /// </summary>
    internal class PipelineStepMinimumPasswordLengthCheckLimo : PipelineStep
    {
        private string xpath;

        /// <summary>
        /// Checks the device's minimum password against the current input's length.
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
                string message = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            int maxPwLength = 16; // LIMO 3.5 max password length
            string minPwLength;
            string restUri = @"/DevMgmt/SecurityDyn.xml";


            int length = Pipeline.LastResult.ToString().Length;
            if (Operand.Contains("admin"))
            {
                // Non-admin operands leave xpath null or set by an earlier run.
                xpath = "/secdyn:SecurityDyn/secdyn:AdminPasswordPolicy/secdyn:MinimumLength";
            }

            minPwLength = NetworkManager.GetXmlRestValue(Pipeline, restUri, new XmlSelectionParams
            {
                Xpath = xpath
            }, null, string.Empty);

            int minLength;
            int.TryParse(minPwLength, out minLength);

            // With no minimum available, every length is accepted, including lengths over 16.
            if (minPwLength == null)
            {
                stepResult = Pipeline.LastResult;
                return true;
            }

            if (minLength <= length && length <= maxPwLength)
            {
                stepResult = Pipeline.LastResult;
                return true;
            }
            else
            {
                stepResult = Operand;
                return true;
            }
        }
    }
}
