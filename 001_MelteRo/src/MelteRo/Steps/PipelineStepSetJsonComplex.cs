namespace MelteRo.Steps
{
    using MelteRo.Pipes;
    using EapNetworkLib;
    using EapXmlRepository;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Converts XML held in the last result to compact JSON and sends it to the device endpoint
    /// given by the "url" parameter.
    /// </summary>
    internal class PipelineStepSetJsonComplex : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;
        
        internal INetworkManagerXmlRest XmlRest
        {
            // Defaults to the shared NetworkManager unless a replacement is injected.
            private get { return xmlRest ?? NetworkManager.Instance; }
            set { xmlRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            string responseContent = null;
            object url;
            Pipeline.Parameters.TryGetValue("url", out url);
            string baseUrl = url != null ? url.ToString() : null;

            // A null LastResult throws here instead of failing validation.
            if (string.IsNullOrEmpty(Pipeline.LastResult.ToString()) || string.IsNullOrEmpty(baseUrl))
            {
                stepResult = string.Empty;
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                AddResultDetails(string.Format("Invalid input in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                return false;
            }

            // default result and just continue on, no real result here

            stepResult = Pipeline.LastResult;
            try
            {
                // Yep, here we are getting json from the setter, and going to immediate convert to xml for use in rest call.
                // We get json from the string setter so thats how this works, pretty cheesy but yep..
                string data = JsonConvert.SerializeXmlNode(EapXDocument.CreateXmlDocument(stepResult.ToString()), Formatting.None, true);
                responseContent = XmlRest.SetRawData(Pipeline, baseUrl, data).Content;
                stepResult = responseContent;
            }
            // Ignore EapXmlException and let it be thrown to base class
            catch (EapXmlException)
            {
                throw;
            }
            catch (EapItemNotSupportedException)
            {
                // Ignore "item not supported exception" and let it be thrown to base class
                throw;
            }
            catch (EapOAuthAccessException)
            {
                // allow EapOAuthExceptions to bubble up for MLP to consume.
                throw;
            }
            catch (EapUnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception exception)
            {
                AddingExceptionToResultDetails(exception);
                Log.Debug("The details of exception occured: exception type=" + exception.GetType().Name + ", exception message=" + exception.Message);
                string errorMessage = exception.Message;
                Pipeline.Result = McoResultCode.Failed;

                // case: BadRequest to device
                if (errorMessage.Contains("BadRequest"))
                {
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    // responseContent is still null when SetRawData threw, so these log calls and
                    // the step result carry nothing from the device.
                    Log.DebugFormat(responseContent);
                    Log.Error(responseContent);
                    stepResult = responseContent;
                    AddResultDetails(string.Format("Invalid input for PipelineStepSetJsonComplex : {0}"
                        , exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                    return false;
                }

                // case: NotFound from device
                if (errorMessage.Contains("NotFound"))
                {
                    Log.DebugFormat(responseContent);
                    // A NotFound reply is reported as the item not being supported by the device,
                    // not as a failed step.
                    throw new EapItemNotSupportedException();
                }

                // case: unknown device returned error
                Pipeline.ResultReason = McoResultReason.Unknown;
                Log.DebugFormat(responseContent);
                Log.Error(responseContent);
                stepResult = responseContent;
                AddResultDetails(string.Format("Failed in PipelineStepSetJsonComplex : {0}"
                    , exception.InnerException != null ? exception.InnerException.Message : exception.Message));                
                return false;
            }

            return true;
        }

    }
}
