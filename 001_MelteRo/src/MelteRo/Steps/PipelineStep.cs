using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    /// <summary>
    /// Base class for PipelineSteps
    /// </summary>
    internal abstract class PipelineStep
    {
        #region Public    

        /// <summary>
        /// Indent prefix for steps aren't work flow related, one level
        /// </summary>
        public const string Indent1 = "  ";

        /// <summary>
        /// Indent prefix for steps aren't work flow related, two levels
        /// </summary>
        public const string Indent2 = "    ";

        /// <summary>
        /// Execute a step.
        /// </summary>
        /// <param name="stepResult">Output of the execution.</param>
        /// <returns>boolean indicating whether the steps succeeded.</returns>
        protected abstract bool Execute(out object stepResult);

        /// <summary>
        /// PipelineStep Execution function to execute the PipelineStep.
        /// </summary>
        /// <returns>object of specific type expected by each PipelineStep.</returns>
        public bool ExecuteStep(out object stepResult)
        {
            bool executeStatus = true;
            try
            {
                // Exceptions are not caught per type here; they are rethrown after the step's
                // collected details are copied to the response.
                executeStatus = Execute(out stepResult);
            }
            catch (Exception ex)
            {
                foreach (string detail in StepResultDetails)
                {
                    // Use ConfigItemResponse since parent message sent it out
                    Pipeline.ConfigItemResponse.ResultDetails.Add("FailureDetails", detail);
                }
                throw ex;            
            }
            
            return executeStatus;
        }

        /// <summary>
        /// Adding exceptions content to a generic result detail.
        /// </summary>
        /// <param name="ex">Exception from the step</param>
        /// <returns></returns>
        public void AddingExceptionToResultDetails(Exception ex)
        {
            // When there is an inner exception only its message is kept and the outer message is
            // dropped.
            string content = ex.InnerException != null ? " InnerException= " + ex.InnerException.Message : " Message= " + ex.Message;
            AddResultDetails(content);
        }

        /// <summary>
        /// Adds a src info result detail to a list of result details
        /// </summary>
        /// <param name="stepResultComment">Text to display</param>
        public void AddResultDetails(string stepResultComment)
        {
            StepResultDetails.Add(stepResultComment);
        }
 
        /// <summary>
        /// To determine if an Eap snmp over http device
        /// </summary>
        /// <returns>true if device Authenticating using oauth token</returns>
        public bool IsSnmpOverHttpDevice()
        {
            return !string.IsNullOrEmpty(Pipeline.Access.Credentials.OAuthToken);
        }

        /// <summary>
        /// Verify that none of the parameter values are Null. Returns string with builder of Parameter Name that failed.
        /// </summary>
        /// <param name="parameterNames"></param>
        /// <returns></returns>
        public string VerifyMissingParamaters(Dictionary<string, object> parameterNames)
        {
            string failedParameterList = string.Empty;
            if (parameterNames != null && parameterNames.Count > 0)
            {
                // Get all the paramater names where the Key/Value pair doesn't exist in the Dictionary
                var errorParameters = parameterNames.Where(item => item.Value == null).Select(item => item.Key).ToList();

                if (errorParameters != null && errorParameters.Count > 0)
                {
                    failedParameterList = string.Join(",", errorParameters.ToArray());
                }
            }
            return failedParameterList;
        }

        /// <summary>
        /// Get the next step in this pipeline.
        /// </summary>
        /// <returns></returns>
        public virtual PipelineStep GetNextStep()
        {
            return Pipeline.GetStep(Pipeline.ExecuteNextOrderNumber);
        }

        /// <summary>
        /// If true, will not throw exceptions exerienced during the execution of the pipeline
        /// </summary>
        public bool IgnoreExceptions
        {
            protected get;
            set;
        }

        /// <summary>
        /// local label name for jump operations
        /// </summary>
        public String LabelName
        {
            get;
            set;
        }

        /// <summary>
        /// operand string for an operation
        /// </summary>
        public String Operand
        {
            get;
            set;
        }

        /// <summary>
        /// Data structure containing all of the pipeline steps and the results
        /// </summary>
        public IPipeline Pipeline
        {
            get;
            set;
        }

        /// <summary>
        /// NetworkLibrary Execution details container
        /// </summary>
        public NameValueCollection ExecutionDetails
        {
            get;
            protected set;
        }

        /// <summary>
        /// A list used to collect details about command execution results
        /// </summary>
        public List<string> StepResultDetails { get; } = new List<string>();

        /// <summary>
        /// Singleton Network manager to provide access to the Eap NetworkLibrary's network related functions
        /// </summary>
        protected NetworkManager NetworkManager { get; } = NetworkManager.Instance;

        /// <summary>
        /// Initialize the Parent Pipeline with data passed down from the Pipeline object
        /// </summary>
        /// <param name="parentPipe"></param>
        internal void Initialize(IPipeline parentPipe)
        {
            this.Pipeline = parentPipe;
            // Assigns the parent response to itself through the same object, so the value is left
            // as it was.
            this.Pipeline.ParentItemResponse = parentPipe.ParentItemResponse;
        }

        #endregion Public

        #region Protected

        protected static readonly IEapLogger Log = EapLog.PipelineLog;

        /// <summary>
        /// Validate the input of the PipelineStep
        /// </summary>
        /// <returns>bool indicating whether the input is valid.</returns>
        protected bool ValidateInput(Type inputType, out string errorMessage)
        {
            errorMessage = string.Empty;
            // The current PipelineStep's LastResult comes from the LastResult of the previous step.
            if (Pipeline.LastResult == null)
            {
                errorMessage = "ERROR_NULL_INPUT";
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                AddResultDetails("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                return false;
            }
            else
            {
                var lastResultType = Pipeline.LastResult.GetType();
                // Types must match exactly; a derived type of inputType fails. A null inputType
                // checks only for null.
                if (inputType != null && lastResultType != inputType)
                {
                    errorMessage = "ERROR_TYPE_MISMATCH";
                    string errmsg = string.Format("pipeline.LastResult type={0} but pipeline step requires type={1}.  Input Validation failed.", lastResultType, inputType);
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(errmsg);
                    return false;
                }
            }

            return true;
        }

        protected List<string> SetArrayValues(object valueToSet)
        {
            List<string> keys = new List<string>();

            // Splits on '|', keeping empty entries, e.g. "a||b" gives "a", "", "b".
            string[] contents = valueToSet.ToString().Split(

                new char[] { '|' }

                );
            
            foreach (string contentItem in contents)
            {
                keys.Add( contentItem);
            }

            return keys;
        }

        #endregion Protected

        #region Invalid Inputs

        public bool ReturnInvalidInput(string parameter)
        {
            var errorMessage = "Input parameter " + parameter + " is missing.";
            Log.Error(errorMessage);
            try
            {

                // The detail is stored as JSON, e.g. {"DATErrorMessage":"Input parameter X is
                // missing."}, falling back to plain text if serialization throws.
                this.AddResultDetails(JsonConvert.SerializeObject(new ResultDetails
                {
                    DATErrorMessage = errorMessage
                }));
            }
            catch (Exception)
            {
                this.AddResultDetails(errorMessage);
            }
            Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
            return false;
        }

        public class ResultDetails
        {
            public string DATErrorMessage { get; set; }
        }

        #endregion Invalid Inputs
    }
}
