using McoTranslation.Message;
using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// Handles only the CheckAgentId operand; any other operand, or none, makes the step return
    /// false.
    /// </summary>
    class PipelineStepStatisticsAgent : PipelineStep
    {
        internal const string CheckAgentId = "CheckAgentId";

        protected override bool Execute(out object stepResult)
        {
            bool returnValue = false;
            string workerOp = Operand;

            if (workerOp != null)
            {
                switch (workerOp)
                {
                    case CheckAgentId: returnValue = UnregisterStatisticsAgent(out stepResult);
                        break;
                }
            }

            // Overwrites whatever the helper set, so the step result is always the previous
            // result.
            stepResult = Pipeline.LastResult;

            return returnValue;
        }

        /// <summary>
        ///     This function verifies that agent identity was passed in the parameters, next it validates that the agent
        ///     identity is a well-formed guid.
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        public bool UnregisterStatisticsAgent(out object stepResult)
        {
            try
            {
                object AgentIdObject;
                Pipeline.Parameters.TryGetValue("AgentId", out AgentIdObject);
                if(AgentIdObject == null)
                {
                    stepResult = Pipeline.LastResult;
                    string reason = "Parameter AgentId not supplied";
                    Log.Error(reason);
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(reason);
                    return false;

                }
                // Parsing is only a format check; the Guid value itself is not kept.
                Guid AgentIdGuid = Guid.Parse(AgentIdObject.ToString());

                Log.Debug(string.Format("Parameters passed for method UnregisterStatisticsAgent, AgentId:{0};", AgentIdObject));

                //  as this step is an update option, the last result is returned back to the calling function.
                stepResult = Pipeline.LastResult;
                return true;

            }
            catch (Exception e)
            {
                // Only the format error is matched, by its exception type, and reported as invalid
                // input. Every other exception is logged and rethrown.
                if (e is FormatException)
                {
                    stepResult = "Parameter AgentId for UnregisterStatisticsAgent not in proper format of guid.";
                    Log.Error("Parameter AgentId for UnregisterStatisticsAgent not in proper format of guid. Exiting operation.");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString());
                    return false;
                }
                Log.Info(e.Message);
                AddResultDetails(e.Message);
                throw e;
            }
        }
    }
}
