/*
 * Encodes the previous step's result as UTF-8 bytes and returns them as a Base64 string, logging
 * and rethrowing any error.
 */
using IXVEVO.JamServices.Libraries.Wpp;
using System;
using System.Text;

namespace MelteRo.Steps
{
    class PipelineStepStringToBase64 : PipelineStep
    {
        protected override bool Execute(out Object stepResult)
        {
            try
            {
                String conversionResult = String.Empty;
                // A null previous result passes null to GetBytes, which throws
                // ArgumentNullException; the catch logs it and rethrows.
                conversionResult = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(Pipeline.LastResult?.ToString()));

                stepResult = conversionResult;
                return true;
            }
            catch (Exception e)
            {
                Log.Info(e.Message);
                throw e;
            }
        }
    }
}
