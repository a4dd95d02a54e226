/*
 * Fails the step and marks the response as failed when the pipeline's result reason records a TLS
 * certificate validation failure. Otherwise it passes the previous result through and succeeds.
 */
using McoTranslation.Message;

namespace MelteRo.Steps
{
    class PipelineStepTlsCertificateValidationCheck : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Pipeline.ResultReason.Equals(McoResultReason.TlsCertificateValidationFailed))
            {
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.TlsCertificateValidationFailed;
                stepResult = Pipeline.LastResult;
                return false;
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
