/*
 * Checks a requested TLS version against a pipe-separated list of allowed values. It passes the
 * version through as the step result, or fails the pipeline with an invalid-input reason.
 */
using IXVEVO.JamServices.Libraries.Wpp;
using System;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepTlsVersionSupport : PipelineStep
    {
        protected override bool Execute(out Object stepResult)
        {
            Object valueToSet;
            Pipeline.Parameters.TryGetValue("ValueToSet", out valueToSet);

            Object possibleTlsVersion;
            Pipeline.Parameters.TryGetValue("PossibleTlsVersion", out possibleTlsVersion);

            // valueToSet must equal one entry exactly and case-sensitively: "1.2|1.3" allows "1.3"
            // but not "1.3 " or "TLS1.3". A missing PossibleTlsVersion leaves the list null, and
            // the Contains call below then throws.
            var possibleTlsVersionList = possibleTlsVersion?.ToString().Split('|').ToList();

            if (!possibleTlsVersionList.Contains(valueToSet))
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;

                var nomatchtlsversionein = string.Format($"The tls protocol provided is not supported. Thus returning invalid input");
                Log.Error(nomatchtlsversionein);
                AddResultDetails(nomatchtlsversionein);

                stepResult = String.Empty;
                return false;
            }

            stepResult = valueToSet;
            return true;

        }
    }
}
