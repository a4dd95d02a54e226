using System.Collections.Generic;

namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;

    using MelteRo.Metadata;

    /// <summary>
    /// An EAP SDK pipeline step to check if a dictionary contains a certain value as it's key
    /// </summary>
    internal class PipelineStepThumbprints : PipelineStep
    {
        /// <summary>
        /// Pipeline step execution.  This method will check if the thumprint of LastResult
        /// is contained in the Dictionary operand of this pipeline step. 
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>
        ///   <c>true</c> if the dictionary contains the thumbprint, <c>false</c> otherwise.
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            string exceptionDetails = string.Empty;
            bool containsOperand = false;            

            // LastResult must be a Dictionary<string,string>, presumably keyed by thumbprint as
            // the multiple-thumbprint step produces.
            if (!this.ValidateInput(typeof(Dictionary<string, string>), out exceptionDetails))
            {
                stepResult = exceptionDetails;
                return false;
            }

            if (this.Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                Log.Error("PipelineStep Thumbprints operand is null.");

                this.AddResultDetails("Null Operand failure in PipelineStepCertificates");

                return false;                
            }
            else
            {
                // Every '$' is removed, but the parameter lookup below is used only when the
                // operand starts with '$'.
                string operand = this.Operand.Replace("$", string.Empty);
                string crossValidationValue;

                if (this.Operand.StartsWith("$"))
                {
                    object operandValue;
                    this.Pipeline.Parameters.TryGetValue(operand, out operandValue);

                    // If the named parameter is missing, operandValue is null and no key matches.
                    crossValidationValue = operandValue != null ? operandValue.ToString() : string.Empty;
                }
                else
                {
                    crossValidationValue = this.Operand;
                }

                try
                {
                    // ContainsKey is case-sensitive, so the thumbprint case must match the keys
                    // exactly.
                    containsOperand = ((Dictionary<string, string>)this.Pipeline.LastResult).ContainsKey(crossValidationValue);
                }
                catch (InvalidCastException invalidCastEx)
                {
                    containsOperand = false;
                    Log.Error("Pipeline step Thumbprints threw an InvalidCastException. "
                              + "Details: "
                              + "exceptionType= " + invalidCastEx.GetType().Name + ", "
                              + "exceptionMessage= " + invalidCastEx.Message);
                }             

                Log.Debug("  PipelineStep #" + this.Pipeline.ExecuteNextOrderNumber + " Contains: " + this.Pipeline.LastResult + " contains " + crossValidationValue + " = " + containsOperand);
                // The answer is returned through ConditionCode rather than the step result, so
                // later conditional steps can branch on it.
                this.Pipeline.ConditionCode = containsOperand;
                Log.Debug("    Compare set pipeline.ConditionCode to: " + this.Pipeline.ConditionCode);
              
                // Return LastResult because we dont want this step to have any effects on the future steps of the pipeline
                stepResult = this.Pipeline.LastResult;  

                return true;
            }
        }
    }
}
