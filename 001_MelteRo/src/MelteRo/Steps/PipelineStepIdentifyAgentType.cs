/*
 * Translates between an authentication agent's id and its type using the device's
 * authenticationAgents list. For a Get request the last result is taken as an agent id and its
 * agentType is returned. For any other request type it is taken as an agent type and the matching
 * agentId is returned. A null lookup result fails with ValueNotSupported.
 */
using Newtonsoft.Json.Linq;
using System;
using McoTranslation.Message;
using MelteRo.Pipes;
using System.Web.UI.WebControls;

namespace MelteRo.Steps
{
    internal class PipelineStepIdentifyAgentType : PipelineStep
    {

        #region Fields

        private INetworkManagerJsonRest jsonRest;
        #endregion
        #region Properties

        /// <summary>
        /// Returns the injected client, or the step's NetworkManager when none has been set.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return this.jsonRest ?? NetworkManager; }
            set { this.jsonRest = value; }
        }
        #endregion
        #region Methods
        protected override bool Execute(out Object stepResult)
        {
            try
            {
                RequestOperationType requestOperation = Pipeline.ConfigItemRequest.XFormType;
                string result = string.Empty;
                string jsonPath = string.Empty;
                string agentInfo = string.Empty;
                // A null last result throws here and is reported through the catch.
                result = Pipeline.LastResult.ToString();
                // Compares the enum member's name, so only the Get member takes this branch.
                if(requestOperation.ToString().Equals("Get"))
                    {
                        // Example: a last result of A in a Get request builds
                        // authenticationAgents[?(@.agentId=='A')].agentType.
                        jsonPath = "authenticationAgents[?(@.agentId=='" + result + "')].agentType";
                    }
                else
                {
                    jsonPath = "authenticationAgents[?(@.agentType=='" + result + "')].agentId";
                }
                // A null return is the signal that no agent matched the filter.
                agentInfo = JsonRest.GetJsonRestValue(Pipeline, "/cdm/security/v1/authenticationAgents", 
                    new JsonSelectionParams { JsonPath = jsonPath}, null, string.Empty);

                if (agentInfo == null)
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason= McoTranslation.Message.McoResultReason.ValueNotSupported;
                    stepResult = string.Empty;
                    AddResultDetails($"The provided authentication agent is not supported on device.");
                    Log.Error($"The provided authentication agent is not supported on device.");
                    return false;
                }
                else
                {
                    stepResult = agentInfo;
                }
            }
            catch (Exception exception)
            {
                // Any exception fails the step without setting Result or ResultReason, so those
                // keep whatever values they held before.
                var exceptionMessage = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                exceptionMessage = exception.InnerException != null
                    ? exceptionMessage + " InnerException= " + exception.InnerException.Message
                    : exceptionMessage;
                Log.Error("The details of the error occured for PipelineStepIdentifyAgentType : exception type=" +
                            exception.GetType().Name + ", exception message=" + exception.Message);
                AddResultDetails(exceptionMessage);                
                stepResult = string.Empty;
                return false;
            }
            return true;
        }
        #endregion  
    }
}
