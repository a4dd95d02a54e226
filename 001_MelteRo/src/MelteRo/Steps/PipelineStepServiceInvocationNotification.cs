/*
 * Writes the service-invocation notification setting to a device and checks the outcome of the
 * request. Execute serializes a version "1.0.0" payload whose serviceCalledMessagingEnabled comes
 * from the parameter of that name with its first letter upper-cased. It sends the payload with a
 * raw REST set to the url parameter and returns the JSON it sent. An empty payload fails the step
 * as InvalidInput before any request is sent. A null response is resolved through returnNullAs,
 * and a Forbidden authorization error becomes a MissingLicense failure that names the device
 * address.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace MelteRo.Steps
{
    /// <summary>
    /// Shared payload shape for service-invocation notifications. ServiceMessages is typed Object
    /// so it can hold any serializable value, such as a JArray, and with default settings it is
    /// written as null when unset.
    /// </summary>
    internal class ServiceInvocationNotificationProperty
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "serviceCalledMessagingEnabled")]
        public string ServiceCalledMessagingEnabled { get; set; }
        [JsonProperty(PropertyName = "serviceMessages")]
        public Object ServiceMessages { get; set; }
    }
    internal class PipelineStepServiceInvocationNotification : PipelineStep
    {
        /// <summary>
        /// Backing field for XmlRest; when it is null the step's NetworkManager handles the
        /// request.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// The XmlRestApi to use. This is configured through the pipeline parameters.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }
        /// <summary>
        ///   Performs the Json structure for ServiceInvocationNotification.
        /// </summary>
        public string ServiceInvocationNotificationStructure(Object serviceCalledMessagingEnabled)
        {
           
            string jsonFormat = string.Empty;
            try
            {
                string flag = (string)serviceCalledMessagingEnabled;
                // Example: "true" becomes "True". ToUpper uses the current culture, while the
                // lost-messaging step upper-cases with the invariant culture. serviceMessages is
                // left unset here.
                jsonFormat = JsonConvert.SerializeObject(new ServiceInvocationNotificationProperty
                {
                    Version = "1.0.0",
                    ServiceCalledMessagingEnabled = ((flag.First().ToString().ToUpper()) + string.Join(string.Empty, flag.Skip(1))),
                });
            }
            catch (JsonSerializationException jsonSerializationException)
            {
                Log.Debug(String.Format("Error in Json Serialization for ServiceInvocationNotification: exception {0}", jsonSerializationException));
            }
            catch (Exception ex)
            {
                Log.Debug(String.Format("Error while creating Json structure for ServiceInvocationNotification: exception {0}", ex));
            }
            return jsonFormat;
        }

      

        protected override bool Execute(out Object stepResult)
        {
            string result = null;
            string returnNullAs = null;
            string jsonFormat = null;
            try
            {
                object url;
                Pipeline.Parameters.TryGetValue("url", out url);
                object returnAs;
                Pipeline.Parameters.TryGetValue("returnNullAs", out returnAs);
                Object serviceCalledMessagingEnabled;
                Pipeline.Parameters.TryGetValue("serviceCalledMessagingEnabled", out serviceCalledMessagingEnabled);
                jsonFormat = ServiceInvocationNotificationStructure(serviceCalledMessagingEnabled);
                if (string.IsNullOrEmpty(jsonFormat))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(string.Format("The parameter serviceCalledMessagingEnabled is invalid or empty.Invalid input in PipelineStepServiceInvocationNotification"));
                    return false;
                }
                // A missing url parameter throws here. Only EapUnauthorizedAccessException is
                // caught, so that exception leaves the step.
                string relativeUrl = url.ToString();
                if (returnAs != null)
                {
                    returnNullAs = (string)returnAs;
                }
                result = XmlRest.SetRawData(Pipeline, relativeUrl, jsonFormat).Content;
                // For a null response, returnNullAs "ItemNotSupported" throws,
                // "FailedValueNotPresent" fails with ValueNotPresent, and any other value fails
                // with only a detail message.
                if (result == null)
                {
                    if (returnNullAs == "ItemNotSupported")
                    {
                        Log.DebugFormat("  PipelineStep #{0} GetJson raw: {1} = {2}-{3}",
                            Pipeline.ExecuteNextOrderNumber, relativeUrl, Pipeline.Result, Pipeline.ResultReason);
                        throw new EapItemNotSupportedException();
                    }

                    if (returnNullAs == "FailedValueNotPresent")
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                        var message = string.Format("  PipelineStep #{0} GetJson raw: {1}  = {2}-{3}",
                            Pipeline.ExecuteNextOrderNumber, relativeUrl, Pipeline.Result, Pipeline.ResultReason);
                        Log.Debug(message);
                        AddResultDetails(message);
                        stepResult = string.Empty;
                        return false;

                    }
                    stepResult = string.Empty;
                    AddResultDetails(string.Format("Response is null in PipelineStep #{0}", Pipeline.ExecuteNextOrderNumber));
                    return false;
                }
            }
            catch (EapUnauthorizedAccessException ex)
            {
                string message = ex.Message;
                // Only a Forbidden message counts as a missing license. Result is still null when
                // the set threw, so the step result is null. Other authorization failures are
                // rethrown with the message only.
                if (message.Contains("Forbidden"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.MissingLicense;
                    stepResult = result;
                    Log.Error(result);
                    AddResultDetails(string.Format("PipelineStep {0} Managed messaging license is missing on the device {1}",Pipeline.ExecuteNextOrderNumber, Pipeline.Access.Address));
                    return false;
                }
                throw new EapUnauthorizedAccessException(message);
            }
            /* 
             * Returning Json structure instead of result.Content to avoid validation check in XRA implementation to  perform set and verify.
             */
            stepResult = jsonFormat;
            return true;
        }
    }
}
