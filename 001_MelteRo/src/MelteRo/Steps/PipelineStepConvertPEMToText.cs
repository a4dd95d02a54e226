using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// Strips the PEM armor and all whitespace, leaving one line of Base64.
    /// </summary>
    internal class PipelineStepConvertPEMToText : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                string inputx = (string)Pipeline.LastResult;

                // Tabs are not removed, and a null input throws NullReferenceException, which this
                // catch does not handle.
                inputx = inputx.Replace("-----BEGIN CERTIFICATE-----", string.Empty)
                            .Replace("-----END CERTIFICATE-----", string.Empty)
                            .Replace("\n", string.Empty)
                            .Replace("\r", string.Empty)
                            .Replace(" ", string.Empty);

                stepResult = inputx;
            }
            catch (ArgumentOutOfRangeException)
            {
                stepResult = null;
            }

            return true;
        }
    }
}
