/*
 * Checks a requested admin password minimum length against the device's password complexity
 * setting. When the operand contains 'admin', the 'enablePasswordComplexity' value is read from
 * the resource in the 'url' parameter and stored in the 'Complexity' parameter. For operand
 * 'adminMinLength', the previous step's result is taken as the length and checked against the
 * allowed range. An out-of-range length makes the step return the operand instead of the previous
 * result; in both cases the step succeeds once its inputs are present.
 */
using McoTranslation.Message;
using EapNetworkLib;
using System;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// Represents the PasswordComplexityCheck  pipeline step.
    /// </summary>
    /// 

    internal class PipelineStepPasswordComplexityCheckCdm : PipelineStep
    {
        /// <summary>
        /// Stays null unless the operand contains 'admin', so other operands query with a null
        /// JsonPath.
        /// </summary>
        private string jsonPath;

        private INetworkManagerJsonRest jsonRest;

        internal INetworkManagerJsonRest JsonRest
        {
            private get { return this.jsonRest ?? NetworkManager; }
            set { this.jsonRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            string passwordComplexityNode = null;

            Object cdmUrlObj;

            Pipeline.Parameters.TryGetValue("url", out cdmUrlObj);

            String cdmUrl = (String)cdmUrlObj;

            if (null == this.Operand)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            if (null == this.Pipeline.LastResult)
            {
                stepResult = "ERROR_NULL_INPUT";
                string message = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            string lastResult = this.Pipeline.LastResult.ToString();

            if (this.Operand.Contains("admin"))
            {
                this.jsonPath = "enablePasswordComplexity";
            }
            try
            {
                passwordComplexityNode = JsonRest.GetJsonRestValue(this.Pipeline, cdmUrl, new JsonSelectionParams() { JsonPath = jsonPath }, null, null);

                if (passwordComplexityNode == null)
                {
                    Log.Verbose("CCC Features are not present on the device");
                }
            }
            catch (Exception ex)
            {
                // A read failure is only logged. The step then continues as if complexity data
                // were absent and passes LastResult through.
                Log.Warn("Could not find the PasswordComplexity Node value. Exception=" + ex.Message);
            }

            if (passwordComplexityNode != null)
            {
                this.Pipeline.Parameters["Complexity"] = passwordComplexityNode;
                if (this.Operand.Equals("adminMinLength"))
                {
                    int intVal;           
                    // A non-numeric LastResult leaves intVal at 0. That passes when complexity is
                    // off (range 0 to 16) and fails when it is on.
                    int.TryParse(this.Pipeline.LastResult.ToString(), out intVal);

                    if (!MethodForCheckingPasswordMinLengthCdm(passwordComplexityNode, intVal))
                    {
                        stepResult = this.Operand;
                        return true;
                    }                    
                }
            }

            Log.Debug("Done Check for Expression");

            stepResult = this.Pipeline.LastResult;
            return true;
        }
        /// <summary>
        /// Returns whether the length lies in the allowed range: 0 to 16 by default, or 3 to 16
        /// when the node is exactly 'true' ('True' does not match). Example: 2 passes with 'false'
        /// but fails with 'true'; 17 fails either way.
        /// </summary>
        private static bool MethodForCheckingPasswordMinLengthCdm(string gettingPasswordComplexityNode, int lastResult)

        {
            bool status = false;

            int minPasswordLength = 0, maxPasswordLength = 16;

            if (string.Compare(gettingPasswordComplexityNode, "true") == 0)
            {
                minPasswordLength = 3;
                Log.Debug("Password Complexity enabled on device.");



            }

            if (lastResult >= minPasswordLength && lastResult <= maxPasswordLength) 
            {
                status = true;
            }


            return status;

        }

    }

}
