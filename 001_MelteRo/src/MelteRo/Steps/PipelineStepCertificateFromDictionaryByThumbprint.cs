using System.Collections.Generic;

namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;

    using MelteRo.Metadata;

    /// <summary>
    /// An EAP SDK pipeline step to get the certificate stored under a given thumbprint key of a dictionary
    /// </summary>
    internal class PipelineStepCertificateFromDictionaryByThumbprint : PipelineStep
    {
        /// <summary>
        /// Pipeline step execution.  This method will look up the thumbprint operand of this pipeline step
        /// in the Dictionary held by LastResult and yield the matching certificate, or an empty string. 
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>
        ///   Always <c>true</c>.
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            string resultCert = string.Empty;

            try
            {
                // Any failure in this block, such as a wrong LastResult type, a null operand or a
                // missing parameter, is logged and gives an empty string.
                Dictionary<string, string> result = (Dictionary<string, string>)this.Pipeline.LastResult;
                string operand = this.Operand.Replace("$", string.Empty);
                string thumbprint;

                if (this.Operand.StartsWith("$"))
                {
                    object operandValue;
                    this.Pipeline.Parameters.TryGetValue(operand, out operandValue);

                    thumbprint = operandValue.ToString();
                }
                else
                {
                    thumbprint = this.Operand;
                }

                // Keys are compared with ordinal, case-sensitive equality. No match leaves the
                // result as the empty string.
                foreach (KeyValuePair<string, string> entry in result)
                {
                    if (entry.Key == thumbprint)
                    {
                        resultCert = entry.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Pipeline step CertificateFromDictionaryByThumbprint threw an exception: "
                         + "exceptionType= " + ex.GetType().Name + ", "
                         + "exceptionMessage= " + ex.Message);
            }
            stepResult = resultCert;

            // An empty string, not false, signals that no certificate was found.
            return true;
        }
    }
}
