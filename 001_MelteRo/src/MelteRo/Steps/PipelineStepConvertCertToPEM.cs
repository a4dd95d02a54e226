using System;
using System.Text;

namespace MelteRo.Steps
{
    /// <summary>
    /// Wraps Base64 certificate text in PEM BEGIN and END lines.
    /// </summary>
    internal class PipelineStepConvertCertToPEM : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string input = (string)Pipeline.LastResult;

            try
            {
                //step 1: add "-----BEGIN CERTIFICATE-----" to the string start
                //step 2: add new lines every 76 characters
                //step 3: add "-----END CERTIFICATE-----" to the string end

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("-----BEGIN CERTIFICATE-----");
                // A round trip through the decoder re-wraps the text at 76 characters; invalid
                // Base64 throws FormatException and null throws ArgumentNullException, and both
                // yield a null result.
                sb.AppendLine(Convert.ToBase64String(Convert.FromBase64String(input), Base64FormattingOptions.InsertLineBreaks));
                sb.AppendLine("-----END CERTIFICATE-----");

                stepResult = sb.ToString();
            }
            catch (ArgumentOutOfRangeException)
            {
                stepResult = null;
            }
            catch (FormatException)
            {
                stepResult = null;
            }
            catch (ArgumentNullException)
            {
                stepResult = null;
            }

            return true;
        }
    }
}
