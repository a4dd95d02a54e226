/*
 * Reads or changes the default home screen application through the /uiconfiguration XML REST
 * resource, depending on Operand. With "Get", Pipeline.LastResult is an access point identifier
 * and the step returns the title selected for that access point. With "Set", LastResult is a
 * title; the matching identifier is looked up, written to DefaultHomeScreenApplication and
 * returned. Missing input and exceptions make the step return false with details added to the
 * result.
 */
using System;
using EapNetworkLib;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// To get and set the default home screen application.
    /// Gets the title of the access point with the given identifier if Operand is "Get" and
    /// sets the DefaultHomeScreenApplication if Operand is "Set".
    /// </summary>
    internal class PipelineStepSetDefaultHomeScreenApplicationEnterprise : PipelineStep
    {
        protected override bool Execute(out Object stepResult)
        {
            // Both guards return before any network call, since LastResult carries the identifier
            // or title this step works on.
            if (Pipeline.LastResult == null)
            {
                stepResult = "";
                string errorString = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.", 0);
                Log.Error(errorString);
                AddResultDetails(errorString);
                return false;
            }

            if (Operand == null)
            {
                stepResult = "";
                string errorString = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.", 0);
                Log.Error(errorString);
                AddResultDetails(errorString);
                return false;
            }

            try
            {
                Object setTicketValue;
                string id = string.Empty;
                string getXpath = string.Empty;
                string setTitle = string.Empty;
                string accessPointName = string.Empty;
                string identifier = string.Empty;
                string declineOperationsPolicyIdValue = string.Empty;

                // setTicket may be absent, leaving null; it is only passed to the Set branch's
                // write.
                Pipeline.Parameters.TryGetValue("setTicket", out setTicketValue);
                string setTicket = (string)setTicketValue;

                // Operand is compared case-sensitively; any value other than "Get" or "Set" skips
                // both branches and the step succeeds with an empty result.
                if (string.Equals(Operand, "Get"))
                {
                    accessPointName = Pipeline.LastResult.ToString();
                    // The identifier is placed between single quotes in the XPath, so identifier X
                    // gives
                    // //uiconfig:AccessPoints/uiconfig:AccessPoint[uiconfig:Identifier='X']/uiconfig:Title/dd:String.
                    getXpath = "//uiconfig:AccessPoints/uiconfig:AccessPoint[uiconfig:Identifier='" + accessPointName + "']/uiconfig:Title/dd:String";
                    id = NetworkManager.GetXmlRestValue(Pipeline, "/uiconfiguration", new XmlSelectionParams { Xpath = getXpath }, null, "GetRequestJedi.UIConfigurationService");
                }
                else
                    if (string.Equals(Operand, "Set"))
                    {
                        setTitle = Pipeline.LastResult.ToString();
                        getXpath = "//uiconfig:AccessPoints/uiconfig:AccessPoint[uiconfig:Title/dd:String='" + setTitle + "']/uiconfig:Identifier";
                        // For the title "HP" no lookup runs, so identifier keeps its starting
                        // empty string, passes the null check below, and the empty string is what
                        // gets written and returned.
                        if (!setTitle.Equals("HP"))
                        {
                            identifier = NetworkManager.GetXmlRestValue(Pipeline, "/uiconfiguration", new XmlSelectionParams { Xpath = getXpath }, null, "GetRequestJedi.UIConfigurationService");
                        }

                        // A null lookup result fails the step as invalid input before anything is
                        // written.
                        if (identifier == null)
                        {
                            stepResult = string.Empty;
                            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                            AddResultDetails(string.Format("Invalid input in PipelineStepSetDefaultHomeScreenApplicationEnterprise.", 0));
                            return false;
                        }

                        declineOperationsPolicyIdValue = "//uiconfig:DefaultHomeScreenApplication";
                        // The write targets DefaultHomeScreenApplication with the looked-up
                        // identifier and the setTicket value, using the AlwaysSet and
                        // IgnoreExceptions flags.
                        NetworkManager.SetXmlRestValue(Pipeline, "/uiconfiguration", new XmlSelectionParams { Xpath = declineOperationsPolicyIdValue }, new HttpRequestOptions { Flags = HttpRequestOptions.OptionFlags.AlwaysSet | HttpRequestOptions.OptionFlags.IgnoreExceptions },
                     "GetRequestJedi.UIConfigurationService", setTicket, identifier);
                        id = identifier;
                    }

                stepResult = id;
                return true;
            }
            catch (EapNetworkLib.XmlRestSettingException xEx)
            {
                // The XML REST exception is caught before the general handler; both handlers
                // prefer the inner exception's message in the result details, labelled with
                // Pipeline.ExecuteNextOrderNumber.
                string errorString = string.Format("GetDefaultHomeScreenApplication failed: {0}", xEx);
                stepResult = errorString;
                Log.Error(errorString);
                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, xEx.InnerException != null ? xEx.InnerException.Message : xEx.Message));
                return false;
            }
            catch (Exception ex)
            {
                string errorString = string.Format("GetDefaultHomeScreenApplication failed: {0}", ex);
                stepResult = errorString;
                Log.Error(errorString);
                // stepResult ends as an empty string here, while the full exception text goes only
                // to the log.
                stepResult = "";
                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }
        }
    }
}
