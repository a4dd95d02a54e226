/*
 * Holds the state of one step-based pipeline run against a device. That state covers the config
 * item request and responses, parameters and global variables, and named dictionaries, lists and
 * XML documents. It also keeps iterator counters and next-step order numbers for list and
 * dictionary steps. Execute runs the pipeline and returns an object; an overload overrides its
 * attempt limit. Outcome is held in Result, ResultReason and ConditionCode.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Linq;
using McoTranslation.Message;
using EapNetworkLib;
using McoTranslation.RequestHandler;
using MelteRo.Steps;

namespace MelteRo.Pipes
{
    internal interface IPipeline
    {
        DeviceAccess Access { get; }
        void AddParameters(Dictionary<string, object> parameters);
        bool ConditionCode { get; set; }
        ConfigItemRequest ConfigItemRequest { get; }
        ConfigItemResponse ConfigItemResponse { get; }
        DeviceResponse DeviceResponse { get; }
        Dictionary<string, Dictionary<string, object>> DictDictionary { get; }
        int DictionaryNextStepOrderNumber { get; set; }
        int DictIterator { get; set; }
        OrderedDictionary EventParameters { get; }
        object Execute();
        object Execute(int attemptLimitOverride);
        NameValueCollection ExecutionDetails { get; set; }
        int ExecuteNextOrderNumber { get; set; }
        string FingerprintString { get; }
        /// <summary>
        /// A step is found either by its order number or by its label; the label form also returns
        /// the step's number through the out parameter.
        /// </summary>
        PipelineStep GetStep(int nextStepOrderNumber);
        PipelineStep GetStep(string stepLabelName, out int stepNumber);
        Dictionary<string, object> GlobalVariables { get; set; }
        object LastResult { get; set; }
        Dictionary<string, List<object>> ListDictionary { get; }
        int ListIterator { get; set; }
        int ListNextStepOrderNumber { get; set; }
        RequestOptions Options { get; }
        Dictionary<string, object> Parameters { get; }
        ConfigItemResponse ParentItemResponse { get; set; }
        void ResetPipeline();
        McoResultCode Result { get; set; }
        McoResultReason ResultReason { get; set; }
        void UpdateErrorCount();
        Dictionary<string, XDocument> XmlDocDictionary { get; }
        string ParsePCConnectedDeviceResponse(string response);
    }
}
