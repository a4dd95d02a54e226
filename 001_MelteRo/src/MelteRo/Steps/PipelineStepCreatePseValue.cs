using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MelteRo.Steps
{
    /// <summary>
    /// Produces a PSE value from the serial number in LastResult, the Operand naming the algorithm,
    /// and the EnableDisable pipeline parameter.
    /// </summary>
    internal class PipelineStepCreatePseValue : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // get serial number from the previous pipelineStep
            string serialNumber = (string)Pipeline.LastResult;

            // OnOff or Action from the interface provide
            bool enabled;

            // Checked before anything is hashed so a missing algorithm fails without reading
            // parameters.
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message = string.Format("PipelineStep CreatePseValue operand is null.  An operand specifying the PSE algorithm must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            try
            {
                // A missing EnableDisable key throws KeyNotFoundException, which this catch does
                // not handle; only a non-boolean string is reported as a validation failure.
                enabled =  Convert.ToBoolean(Pipeline.Parameters["EnableDisable"]);
            }
            catch (FormatException)
            {

                string message = "  pipeline.LastResult is not a valid boolean.  Input Validation failed.";                 
                stepResult = "  pipeline.LastResult is not a valid boolean.  Input Validation failed.";
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            string pseValue = null;

            //Pse1 case
            if (Operand == PseAlgorithm.Pse1.ToString())
            {
                pseValue = PseValue.Create(PseAlgorithm.Pse1, serialNumber, enabled);
            }
            //Pse2 case
            else if (Operand == PseAlgorithm.Pse2.ToString())
            {
                pseValue = PseValue.Create(PseAlgorithm.Pse2, serialNumber, enabled);
            }
            //Invalid parameter in pipeline, return with error
            else
            {
                stepResult = "ERROR_BAD_OPERAND";
                string message = string.Format("PipelineStep CreatePseValue operand value is invalid.  An operand specifying the PSE algorithm must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            Log.Debug(string.Format("  PipelineStep #{0} PipelineStepCreatePseValue with serialNumber [{1}] and enabled equal to [{2}] --> value [{3}]", 
                Pipeline.ExecuteNextOrderNumber, 
                serialNumber, 
                enabled,
                pseValue));

            stepResult = pseValue;
           
            return true;
        }
    }

    /// <summary>
    /// Builds a PSE value as the uppercase hex SHA-256 of a repeated serial-plus-suffix byte
    /// stream.
    /// </summary>
    public static class PseValue
    {
        private const string pse1On = "+cL1nT&Ly^^#l1k#+T0n#Rm1S#rP7#S_t1m_T#RN$_0^+0Z";

        private const string pse1Off = "+cL1nT&Ly^^#l1k#+T0n#Rm1S#rP7#S_R@V1_$h#T$_0##+0Z";

        private const string pse2On = "+cL1nT&Ly^^#l1k#+T0n#Rm1S#rP7#S_2t1m_T#RN$_0^+0Z";

        private const string pse2Off = "+cL1nT&Ly^^#l1k#+T0n#Rm1S#rP7#S_2R@V1_$h#T$_0##+0Z";

        /// <summary>
        /// Creates the PSE value given the algorithm, serial number, and desired state.
        /// </summary>
        internal static string Create(PseAlgorithm algorithm, string serialNumber, bool enabled)
        {
            // One hasher accumulates every block, so the loop below is a single hash over the
            // whole repeated stream.
            using (SHA256CryptoServiceProvider hasher = new SHA256CryptoServiceProvider())
            {
                string initString;
                switch (algorithm)
                {
                    case PseAlgorithm.Pse1:
                        if (enabled)
                        {
                            initString = serialNumber + pse1On;
                        }
                        else
                        {
                            initString = serialNumber + pse1Off;    
                        }

                       
                        break;

                    case PseAlgorithm.Pse2:
                    // Any value other than Pse1 falls back to the Pse2 suffixes.
                    default:
                        if (enabled)
                        {
                            initString = serialNumber + pse2On;
                        }
                        else
                        {
                            initString = serialNumber +  pse2Off;
                        }

                        break;
                }


               
                //ASCII encoding for PSE value formula set
                byte[] data = new ASCIIEncoding().GetBytes(initString);

                // "Encorcerate", as described by the PSE value spec, is a very large number loop. 1,000,000 to be exact.
                for (int count = 0; count < 1000000;)
                {
                    // Bytes still owed toward the 1,000,000-byte total; a full copy of data is fed
                    // while it fits.
                    int currentLength = 1000000 - count;
                    if(currentLength >= data.Length)
                    {
                        currentLength = data.Length;
                        // The output buffer is the input buffer itself; TransformBlock copies
                        // input to output, so data is left as it was.
                        hasher.TransformBlock(data, 0, currentLength, data, 0);
                    }
                    else
                    {
                        // Final library does something special with padding. So when we run out of cycles, call this.
                        hasher.TransformFinalBlock(data, 0, currentLength);
                    }
                    // Adding data.Length even on the final pass takes count past 1,000,000 and
                    // ends the loop.
                    count += data.Length;
                }

                // BitConverter gives "AB-CD-..."; removing the dashes leaves 64 uppercase hex
                // characters.
                string final = BitConverter.ToString(hasher.Hash);

                final = final.Replace("-", "");
                return final;
            }
        }
    }
}
