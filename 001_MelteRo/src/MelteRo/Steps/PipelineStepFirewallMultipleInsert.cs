/*
 * Posts firewall items taken from an XML document in the last result, sending one request per
 * item. Operand picks the endpoint path and also the local name of the elements collected from the
 * firewall namespace, so "Custom" elements go to /Firewall/Rules, "AddressTemplate" elements to
 * /Firewall/AddressTemplates, and so on. Each element is wrapped in its own fwdyn Rules document
 * before it is sent. A BadRequest or Unauthorized network error fails the step with a reason, and
 * a NotFound from any other exception becomes EapItemNotSupportedException. Requests sent before a
 * failure are not undone.
 */
using System;
using System.Linq;
using EapNetworkLib;
using System.Xml.Linq;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    internal class PipelineStepFirewallMultipleInsert : PipelineStep
    {
        #region Constants

        /// <summary>
        /// Each Operand value doubles as an XML element name, so it must match the element's local
        /// name exactly, including case.
        /// </summary>
        private const string custom = "Custom";
        private const string addressTemplate = "AddressTemplate";
        private const string serviceTemplate = "ServiceTemplate";
        private const string service = "Service";
        private const string customUrl = "/Firewall/Rules";
        private const string addressTemplateUrl = "/Firewall/AddressTemplates";
        private const string serviceTemplateUrl = "/Firewall/ServiceTemplates";
        private const string servicesUrl = "/Firewall/Services";
        #endregion


        #region Methods

        protected override bool Execute(out Object stepResult)
        {
            bool IsSuccessful = false;
            // Assigned first so that the default case, for an unrecognized Operand, still returns
            // the last result together with false.
            stepResult = Pipeline.LastResult;
            switch (Operand)
            {
                case custom:
                    IsSuccessful=ExecuteFirewallConfiguration(out stepResult, customUrl);
                    break;
                case addressTemplate:
                    IsSuccessful = ExecuteFirewallConfiguration(out stepResult, addressTemplateUrl);
                    break;
                case serviceTemplate:
                    IsSuccessful = ExecuteFirewallConfiguration(out stepResult, serviceTemplateUrl);
                    break;
                case service:
                    IsSuccessful = ExecuteFirewallConfiguration(out stepResult, servicesUrl);
                    break;
                default:
                    break;
            }
            return IsSuccessful;
        }

        private bool ExecuteFirewallConfiguration(out Object stepResult, string urlPath)
        {
            try
            {
                // The parse is inside the try, so a malformed last result lands in the generic
                // catch and fails the step.
                var firewallDocument = XDocument.Parse(Pipeline.LastResult?.ToString());
                var ns = (XNamespace)"http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";
                // Only elements in this namespace whose local name equals Operand are sent; when
                // none match, no request is made and the step succeeds.
                var firewallRules = firewallDocument.Descendants(ns + Operand).ToList();

                foreach (var rule in firewallRules)
                {
                    string payload = CreateRulePayload(rule);

                    if (!string.IsNullOrEmpty(payload))
                    {
                        // Set before every call, overwriting any earlier setOperation in the
                        // shared parameters, so each request is marked HttpPost for SetRawData.
                        Pipeline.Parameters["setOperation"] = "HttpPost";
                        var response = NetworkManager.SetRawData(Pipeline, urlPath, payload);
                    }
                }
            }
            catch (EapNetworkException exception)
            {
                var exceptionMessage = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                exceptionMessage = exception.InnerException != null
                    ? exceptionMessage + " InnerException= " + exception.InnerException.Message
                    : exceptionMessage;
                PipelineStep.Log.Error("The details of the error occured for PipelineStepFirewallMultipleInsert : exception type=" +
                            exception.GetType().Name + ", exception message=" + exception.Message);
                AddResultDetails(exceptionMessage);
                // BadRequest is matched in the combined text, so it is also found in the inner
                // exception's message; Unauthorized below is matched only in the outer message.
                if (exceptionMessage.Contains("BadRequest"))
                {
                    AddResultDetails($"Bad Request for {Pipeline.ConfigItemRequest.Value}, max length exceeded or the value trying to set is already present on device");
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    stepResult = Pipeline.LastResult;
                    return false;
                }
                else if (exception.Message.Contains("Unauthorized"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                }
                // Other network errors, and Unauthorized after its reason is set, fail the step
                // with the last result.
                stepResult = Pipeline.LastResult;
                return false;
            }       
            catch (Exception exception)
            {
                // A NotFound here is rethrown as EapItemNotSupportedException instead of returning
                // false, so it leaves this step as an exception.
                if (exception.Message.Contains("NotFound"))
                {
                    PipelineStep.Log.DebugFormat("Resource Not Found");
                    throw new EapItemNotSupportedException();
                }

                string message = "PipelineStepFirewallMultipleInsert throws Exception : " + (exception.InnerException?.Message ?? exception.Message);
                PipelineStep.Log.Error(message);
                AddResultDetails(message);
                stepResult = Pipeline.LastResult;
                return false;
            }
            stepResult = Pipeline.LastResult;
            return true;
        }

        
        /// <summary>
        /// Builds a standalone Rules document in the fwdyn namespace, with the xsi, fwdyn and fw
        /// prefixes declared and the given rule element as its only child, and returns its text.
        /// </summary>
        private string CreateRulePayload(XElement rule)
        {
            XNamespace fwdynNamespace = "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05";
            XNamespace fwNamespace = "http://www.hp.com/schemas/imaging/con/firewall/2011/01/05";

            return new XDocument(
                    new XElement(fwdynNamespace + "Rules",
                        new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                        new XAttribute(XNamespace.Xmlns + "fwdyn", fwdynNamespace),
                        new XAttribute(XNamespace.Xmlns + "fw", fwNamespace),
                        new XAttribute(XNamespace.Xmlns + "schemaLocation", "http://www.hp.com/schemas/imaging/con/ledm/fwdyn/2011/01/05 ../../schemas/FirewallConfigDyn.xsd"),
                        new XElement(rule)
                    ))
                .ToString();
        }

        #endregion
    }
}
