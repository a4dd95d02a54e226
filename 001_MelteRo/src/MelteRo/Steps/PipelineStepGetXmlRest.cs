/*
 * Reads one value from the device's XML REST interface and maps the outcome onto the pipeline.
 * Execute pulls url, port, xpath, getTicket, returnNullAs and selector parameters, requires port
 * to parse as an integer, and calls XmlRest.GetXmlRestValue. A null reply is resolved through
 * returnNullAs, and an XmlRestSettingException is sorted by words in its message into an ignore, a
 * not-supported exception or a failed result on the pipeline.
 */
namespace MelteRo.Steps
{
    using System;
    using MelteRo.Pipes;
    using EapNetworkLib;
    using EapXmlRepository;
    using McoTranslation.Message;

    /// <summary>
    /// The Get XML REST Pipeline Step gets a value from an XML REST interface.
    /// </summary>
    internal class PipelineStepGetXmlRest : PipelineStep
    {
        #region Constant

        /// <summary>
        /// Case sensitive string for return type list
        /// </summary>
        private const string returnTypeList = "list";

        #endregion

        #region property

        private INetworkManagerXmlRest xmlRest;

        internal INetworkManagerXmlRest XmlRest
        {
            // Falls back to the step's NetworkManager property while no other
            // INetworkManagerXmlRest has been set.
            private get { return this.xmlRest ?? this.NetworkManager; }

            set { this.xmlRest = value; }
        }

        #endregion
        /// <summary>
        /// Performs the execute method.
        /// </summary>
        /// <param name="stepResult">The results of the step.</param>
        /// <returns>True if execution was successful.</returns>
        protected override bool Execute(out object stepResult)
        {
            object urlObject;
            Pipeline.Parameters.TryGetValue("url", out urlObject);

            object portObject;
            Pipeline.Parameters.TryGetValue("port", out portObject);

            object xpathObject;
            Pipeline.Parameters.TryGetValue("xpath", out xpathObject);

            object getTicketObject;
            Pipeline.Parameters.TryGetValue("getTicket", out getTicketObject);

            object returnNullAsObject;
            Pipeline.Parameters.TryGetValue("returnNullAs", out returnNullAsObject);

            object selectorNameObject;
            Pipeline.Parameters.TryGetValue("selectorName", out selectorNameObject);

            object selectorValueObject;
            Pipeline.Parameters.TryGetValue("selectorValue", out selectorValueObject);

            var url = (string)urlObject;
            var xpath = (string)xpathObject;
            string returnNullAs = null;

            var selectorName = (string)selectorNameObject;
            var selectorValue = (string)selectorValueObject;
            // returnNullAs stays null when the parameter is absent; it drives the null-reply
            // handling below.
            if (returnNullAsObject != null)
            {
                returnNullAs = (string)returnNullAsObject;
            }

            int portInt;
            // This check runs before the try, so an absent or non-numeric port raises
            // XmlRestSettingException straight to the caller, even with IgnoreExceptions set.
            if (!int.TryParse((string)portObject, out portInt))
            {
                throw new XmlRestSettingException("Invalid integer string (" + (string)portObject + ")");
            }

            try
            {
                string value;
                string ticketString = (string)getTicketObject;
                // Only with a getTicket parameter are the selector name and value sent along with
                // the xpath and the ticket passed through; without it the selectors are dropped
                // and an empty ticket string is passed.
                if (ticketString != null)
                {
                    value = this.XmlRest.GetXmlRestValue(Pipeline, url, new XmlSelectionParams() { Xpath = xpath, SelectorName = selectorName, SelectorValue = selectorValue }, null, ticketString);
                }
                else
                {
                    value = this.XmlRest.GetXmlRestValue(Pipeline, url, new XmlSelectionParams() { Xpath = xpath }, null, string.Empty);
                }

                stepResult = value;

                // A null reply is resolved by returnNullAs: ItemNotSupported throws,
                // FailedValueNotPresent fails the pipeline with ValueNotPresent and returns false,
                // any other text becomes the result (returnNullAs 0 gives result 0), and no
                // parameter gives an empty string.
                if (stepResult == null)
                {
                    if (returnNullAs == "ItemNotSupported")
                    {
                        // Logs Pipeline.Result and ResultReason as they stand before the
                        // exception, without changing them.
                        PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetXmlRest raw: {1} ({2}) = {3}-{4}", Pipeline.ExecuteNextOrderNumber, url, xpath, Pipeline.Result, Pipeline.ResultReason);
                        throw new EapItemNotSupportedException();
                    }
                    else if (returnNullAs == "FailedValueNotPresent")
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.ValueNotPresent;

                        string confListEntryName = string.Format("PipelineStep #{0} GetXmlRest raw: {1} ({2}) = {3}-{4}", Pipeline.ExecuteNextOrderNumber, url, xpath, Pipeline.Result, Pipeline.ResultReason);
                        PipelineStep.Log.Debug(confListEntryName);
                        this.AddResultDetails(confListEntryName);

                        return false;
                    }
                    else
                    {
                        if (returnNullAs != null)
                        {
                            stepResult = returnNullAs;
                        }
                        else
                        {
                            stepResult = string.Empty;
                        }
                    }
                }

                // Logs the raw reply, which may still be null, not the substituted stepResult.
                PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetXmlRest raw: {1} ({2}) = {3}", Pipeline.ExecuteNextOrderNumber, url, xpath, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value));
                return true;
            }
            catch (XmlRestSettingException e)
            {
                // IgnoreExceptions swallows every XmlRestSettingException from the call, before
                // any of the message checks.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetXmlRest ignored exception due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                string errorMessage = string.Format("GetXmlRestValue failed: {0}", e);
                // The full exception text is the result on the failure paths; the
                // DestinationUnreachable ignore path replaces it with an empty string.
                stepResult = errorMessage;
                Pipeline.ConditionCode = false;
                PipelineStep.Log.Error(errorMessage);

                // Message checks are ordinal substring matches in this order, so text holding both
                // InternalError and DestinationUnreachable is reported as
                // ErrorRetrievingDataFromDevice.
                if (e.Message.Contains("InternalError"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.ErrorRetrievingDataFromDevice;
                    this.AddResultDetails(string.Format("GetXmlRestValue failed: {0}", e.InnerException != null ? e.InnerException.Message : e.Message));
                    return false;
                }

                // Handles the case where the destination server is down
                if (e.Message.Contains("DestinationUnreachable"))
                {
                    // Operand NotSupported turns an unreachable destination into
                    // EapItemNotSupportedException; any other Operand treats it as a successful
                    // empty read with ConditionCode true.
                    if (this.Operand == "NotSupported")
                    {
                        throw new EapItemNotSupportedException();
                    }

                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetXmlRest ignored exception due to DestinationUnreachable", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }

                // Any other message fails the pipeline with DeviceError, recording the inner
                // exception's message when there is one.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                this.AddResultDetails(string.Format("GetXmlRestValue failed: {0}", e.InnerException != null ? e.InnerException.Message : e.Message));
                return false;
            }
        }
    }
}
