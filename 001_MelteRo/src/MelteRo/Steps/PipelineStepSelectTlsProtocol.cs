/*
 * Computes a new TLS version bitmask from the current device mask in Pipeline.LastResult and the
 * version named in valueToSet. With Operand Minimum, the current highest version is kept and every
 * version from the requested one up to it is enabled. With Maximum, the current lowest version is
 * kept and versions up to the requested one are enabled. A request that would put the minimum
 * above the maximum yields ERROR and marks the config item failed with invalid input.
 */
using System;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    class PipelineStepSelectTlsProtocol : PipelineStep
    {
        internal const string Tls10 = "Tls10";
        internal const string Tls11 = "Tls11";
        internal const string Tls12 = "Tls12";
        internal const string Tls13 = "Tls13";
        protected override bool Execute(out object stepResult)
        {
            /* Desired value */
            object valueToSet;
            Pipeline.Parameters.TryGetValue("valueToSet", out valueToSet);
            int currentValueFromDevice;
            // A missing or non-numeric previous result parses to 0, which no case matches.
            int.TryParse(Pipeline.LastResult?.ToString(), out currentValueFromDevice);
            string validationError = null;

            string strValueToSet = string.Empty;

            if (Operand.Equals("Minimum"))
            {
                // Cases are grouped by the current highest bit. For example, a current mask of 12
                // (TLS 1.1 and 1.2) with Tls10 requested gives 14 = 2 + 4 + 8.
                switch (currentValueFromDevice)
                {
                    case 2:
                        {
                            // valueToSet is compared with object.Equals, so only a string with
                            // exactly this text matches. With only TLS 1.0 enabled, any other
                            // requested minimum is rejected.
                            strValueToSet = valueToSet.Equals(Tls10) ? "2" : "ERROR";
                            break;
                        }
                    case 4:
                    case 6:
                        {
                            strValueToSet = valueToSet.Equals(Tls10) ? "6" : valueToSet.Equals(Tls11) ? "4" : "ERROR";
                            break;
                        }
                    case 8:
                    case 10:
                    case 12:
                    case 14:
                        {
                            strValueToSet = valueToSet.Equals(Tls10) ? "14" : valueToSet.Equals(Tls11) ? "12" : valueToSet.Equals(Tls12) ? "8" : "ERROR";
                            break;
                        }
                    case 16:
                    case 18:
                    case 20:
                    case 22:
                    case 24:
                    case 26:
                    case 28:
                    case 30:
                        {
                            // This group has no ERROR result: Tls13 and any unrecognised value
                            // both give 16.
                            strValueToSet = valueToSet.Equals(Tls10) ? "30" : valueToSet.Equals(Tls11) ? "28" : valueToSet.Equals(Tls12) ? "24" : "16";
                            break;
                        }
                }
                validationError = "Minimum Tls version cannot be greater than Maximum Tls Version";
            }

            if (Operand.Equals("Maximum"))
            {
                // Cases are grouped by the current lowest bit. For example, 4 (TLS 1.1 only) with
                // Tls13 requested gives 28 = 4 + 8 + 16, while Tls10 requested gives ERROR.
                switch (currentValueFromDevice)
                {
                    case 2:
                    case 6:
                    case 10:
                    case 14:
                    case 18:
                    case 22:
                    case 26:
                    case 30:
                        {
                            strValueToSet = valueToSet.Equals(Tls10) ? "2" : valueToSet.Equals(Tls11) ? "6" : valueToSet.Equals(Tls12) ? "14" : "30";
                            break;
                        }

                    case 4:
                    case 12:
                    case 20:
                    case 28:
                        {
                            strValueToSet = valueToSet.Equals(Tls10) ? "ERROR" : valueToSet.Equals(Tls11) ? "4" : valueToSet.Equals(Tls12) ? "12" : "28";
                            break;
                        }
                    case 8:
                    case 24:
                        {
                            strValueToSet = valueToSet.Equals(Tls10) ? "ERROR" : valueToSet.Equals(Tls11) ? "ERROR" : valueToSet.Equals(Tls12) ? "8" : "24";
                            break;
                        }
                    case 16:
                        {
                            // With only TLS 1.3 enabled, any requested maximum other than Tls13 is
                            // rejected.
                            strValueToSet = valueToSet.Equals(Tls13) ? "16" : "ERROR";
                            break;
                        }
                }
                validationError = "Maximum Tls version cannot be lesser than Minimum Tls Version";
            }

            // An empty string, from an unlisted mask or from an Operand that is neither Minimum
            // nor Maximum, passes this check and is returned with true.
            if (strValueToSet.Equals("ERROR"))
            {
                stepResult = strValueToSet;
                // The failure is recorded on ConfigItemResponse rather than on Pipeline.Result,
                // and ERROR itself is returned as the step result.
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                Log.Error(validationError);
                AddResultDetails(validationError);
                return false;
            }

            stepResult = strValueToSet;
            return true;
        }
    }
}
