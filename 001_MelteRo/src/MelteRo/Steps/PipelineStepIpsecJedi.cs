/*
 * Reads or writes IPsec settings on a device by exchanging SOAP XML with the URL held in the
 * pipeline's "url" parameter, as one pipeline step. Execute opens a session with a StartSession
 * request that carries the admin credentials and takes the bsi:SessionID from the reply. When
 * Operand is "SETOperation" it then sends a SetData request wrapped around the previous step's
 * result; for any other Operand it sends a GetData request for the whole data tree. On the success
 * path it then ends the session. Every device call goes through XmlRest, and failures are turned
 * into Pipeline.Result and Pipeline.ResultReason values, while EapOAuthAccessException propagates
 * out of Execute.
 */
namespace MelteRo.Steps
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;
    using MelteRo.Pipes;
    using EapXmlRepository;
    using EapNetworkLib;
    using log4net;
    /// <summary>
    /// This pipeline step is used to GET or SET IPsec values
    /// </summary>
    internal class PipelineStepIpsecJedi : PipelineStep
    {
        /// <summary>
        /// Backing field for XmlRest. While it is null, the getter falls back to NetworkManager.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Lets another INetworkManagerXmlRest be put in place of NetworkManager. Only this class
        /// can read it, because the getter is private.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            // The fallback is resolved on every read, so assigning null switches back to
            // NetworkManager.
            private get { return this.xmlRest ?? this.NetworkManager; }
            set { this.xmlRest = value; }
        }
        /// <summary>
        /// This method executes the logic to Get/Set the IPsec values
        /// </summary>
        /// <param name="stepResult">Result of proxy call</param>
        /// <returns>True if success ; false otherwise</returns>
        protected override bool Execute(out object stepResult)
        {
            EapNetworkLib.EapLog.MelteRoraryLog.Debug("Started request in PipelineStepIpsecJedi");
            // Pipeline.Parameters must hold a "url" entry. The ToString call below sits outside
            // the try, so a missing entry leaves Execute with an exception instead of a mapped
            // result.
            object url;
            // Stays empty if the SessionStart reply has no bsi:SessionID element. Later requests
            // would then carry an empty session id.
            string sessionId = string.Empty;
            Pipeline.Parameters.TryGetValue("url", out url);
            var responseUrl = url.ToString();
            // Declared outside the try so the catch can pass the latest device reply to
            // HandlingIpsecException.
            var response = string.Empty;
            try
            {
                // ConvertingXmldocToString returns a StringWriter, so ToString() on it yields the
                // serialized request text.
                var xmlForSessionId = ConvertingXmldocToString(FormPayloadToGetSessionId());
                response = this.SessionStart(responseUrl, xmlForSessionId.ToString());
                // SessionStart returns null when it swallowed a failed call. IsNullOrEmpty covers
                // both null and empty, so the step fails without calling EndSession, because no
                // session exists.
                if (string.IsNullOrEmpty(response))
                {
                    EapNetworkLib.EapLog.MelteRoraryLog.Debug("Error occurred in SessionStart");
                    stepResult = response;
                    return false;
                }
                else
                {
                    EapNetworkLib.EapLog.MelteRoraryLog.Debug("SessionStart response : " + response);
                    var session = CreateXmlDoc(response);
                    // Matches the qualified name, so the reply must use the bsi prefix. If several
                    // elements match, the loop keeps the last one.
                    foreach (XmlNode item in session.GetElementsByTagName("bsi:SessionID"))
                    {
                        sessionId = item.InnerXml;
                    }

                    Log.Debug("sessionId: " + sessionId);
                    // Any Operand other than "SETOperation", null included, takes the GET branch.
                    if (Operand == "SETOperation")
                    {
                        // The previous step's result becomes the inner markup of the xdm:Device
                        // element in FormingTicketForSet. It must therefore be a well-formed XML
                        // fragment; otherwise the parse error reaches the generic catch below.
                        var inputForSet = this.Pipeline.LastResult.ToString();
                        EapNetworkLib.EapLog.MelteRoraryLog.Debug("SETOperation started,inputForSet  : " + inputForSet);

                        var setPayloadForSet = ConvertingXmldocToString(FormingTicketForSet(inputForSet, sessionId));
                        EapNetworkLib.EapLog.MelteRoraryLog.Debug("set ticket " + setPayloadForSet);
                        response = this.SetIpsecDetailsToDevice(sessionId, this.Pipeline, responseUrl, setPayloadForSet.ToString());
                        // An empty SET reply skips the Results check entirely and counts as
                        // success.
                        if (!string.IsNullOrEmpty(response))
                        {
                            EapNetworkLib.EapLog.MelteRoraryLog.Debug("SETResponse " + response);
                            var resultofSet = this.HandlingIpsecExceptionForSet(response);
                            EapNetworkLib.EapLog.MelteRoraryLog.Debug("resultofSet in PipelineStepIpsecJedi : " + resultofSet);
                            // HandlingIpsecExceptionForSet returns the Results text of the first
                            // group. AssigningErrorCode ends the session itself and returns false,
                            // so EndSession below is not reached on this path.
                            if (resultofSet.Contains("Failed"))
                            {
                                return AssigningErrorCode(out stepResult, sessionId, responseUrl, resultofSet);
                            }
                        }
                        EapNetworkLib.EapLog.MelteRoraryLog.Debug("SET Completed ");
                    }
                    else
                    {
                        EapNetworkLib.EapLog.MelteRoraryLog.Debug("GETOperation started");
                        var getPayload = ConvertingXmldocToString(FormTicketToGetIpsecValue(sessionId));
                        // After HTML decoding, the reply is cut to the text between the
                        // GetDataResult tags. For example,
                        // "...<ixa:GetDataResult>X</ixa:GetDataResult>..." yields "X". If the
                        // opening tag is absent, indexing [1] throws IndexOutOfRangeException, and
                        // the catch then receives response still holding the SessionStart reply.
                        response = this.GetIpsecDetailsFromDevice(sessionId, this.Pipeline, responseUrl, getPayload.ToString()).Split(new[] { "<ixa:GetDataResult>" }, StringSplitOptions.None)[1].Split(new[] { "</ixa:GetDataResult>" }, StringSplitOptions.None)[0];
                        EapNetworkLib.EapLog.MelteRoraryLog.Debug("GETOperation Completed; response: " + response);
                    }                    
                    // Runs only after a GET or a SET without "Failed" results. On exception paths
                    // the session is ended only by the close-connection handling in the handlers.
                    EndSession(sessionId, responseUrl);                    
                }
            }
            catch (EapItemNotSupportedException)
            {
                // Thrown by SessionStart when the device answers "NotFound". A new instance is
                // raised, so the original stack trace is not carried along.
                Log.DebugFormat("Pipeline.Execute() returned Item Not Supported.");
                throw new EapItemNotSupportedException();
            }
            catch (Exception e)
            {
                // OAuth failures leave the step unchanged, with no result codes set and no
                // EndSession call.
                if (e is EapNetworkLib.EapOAuthAccessException)
                {
                    EapNetworkLib.EapLog.MelteRoraryLog.Debug("EapOAuthAccessException in PipelineStepIpsecJedi:");
                    throw;
                }
                else
                {
                    Log.DebugFormat("Exception occurred in Ipsec pipeline" + e.Message);
                    // The handler may still throw EapUnauthorizedAccessException for a security
                    // fault. Otherwise it returns true only for a closed connection.
                    return this.HandlingIpsecException(out stepResult, response, sessionId, responseUrl, e);
                }
            }
            // On success this is the GetDataResult fragment for GET, or the HTML-decoded SET reply
            // (empty if none came back).
            stepResult = response;
            EapNetworkLib.EapLog.MelteRoraryLog.Debug("Completed request in PipelineStepIpsecJedi : Final stepResult in pipelinestep" + response);
            return true;
        }
        /// <summary>
        /// This method assigns error code in the pipeline and
        /// returns an error response when error occurs on SET
        /// </summary>
        /// <param name="stepResult">Error response</param>
        /// <param name="sessionId">sessionId returned from SessionStart</param>
        /// <param name="url">Plugin url</param>
        /// <param name="resultofSet">Details of the error occured</param>
        /// <returns>false</returns>
        private bool AssigningErrorCode(out object stepResult, string sessionId, string url, string resultofSet)
        {
            // Called only from Execute when the Results text contains "Failed"; it returns false
            // in every case.
            Log.DebugFormat("AssigningErrorCode is started");

            var errorMessageForFaultString = string.Empty;
            //set End session
            this.EndSession(sessionId, url);
            // Only the text between the first and second "Failed" becomes the step result. For
            // example, "Failed InvalidValue on field" gives " InvalidValue on field", which
            // selects InvalidInput. If resultofSet is empty, the result codes stay untouched and
            // the step result is empty.
            if (!string.IsNullOrEmpty(resultofSet))
            {

                //get faultstring from the response
                errorMessageForFaultString = resultofSet.Split(new[] { "Failed" }, StringSplitOptions.None)[1];

                // Validation-style messages map to InvalidInput; anything else after "Failed" maps
                // to DeviceError.
                if (errorMessageForFaultString.Contains("InvalidValue") || errorMessageForFaultString.Contains("DataValidationError"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                }
                else
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;

                }
                // The full Results text goes into the result details, not just the trimmed part.
                AddResultDetails(resultofSet);
                Log.DebugFormat("Error in AssigningErrorCode : " + resultofSet);
            }
            Log.DebugFormat("AssigningErrorCode is Completed");
            stepResult = errorMessageForFaultString;
            return false;
        }
        /// <summary>
        /// This method handles exception in IPsec pipeline
        /// </summary>
        /// <param name="stepResult">response from pipeline</param>
        /// <param name="response">Error response from the device</param>
        /// <param name="sessionId">sessionId returned from sessionStart call</param>
        /// <param name="url">Plugin url</param>
        /// <param name="ex">Exception caught in IPsec pipeline</param>
        /// <returns>false if failure occurs</returns>
        private bool HandlingIpsecException(out object stepResult, string response, string sessionId, string url, Exception ex)
        {
            // The namespace manager only resolves the SOAP-ENV prefix for the XPath below. The
            // document itself is never filled.
            var document = new XmlDocument();
            var nsmgrForResponse = new XmlNamespaceManager(document.NameTable);
            nsmgrForResponse.AddNamespace("SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/");

            try
            {
                Log.DebugFormat("HandlingIpsecException is started");
                // A connection-close message counts as success: the session is ended and true is
                // returned with the current reply. The check looks at the inner message and also
                // at the EapWebException UserMessage, or the outer message when the inner
                // exception is of another type.
                if (ex.InnerException != null && ex.InnerException.Message != null)
                {
                    string innerExceptionMessage = ex.InnerException is EapWebException ? (ex.InnerException as EapWebException).UserMessage : ex.Message;
                    Log.DebugFormat("Exception in HandlingIpsecException: " + ex.InnerException.Message + " Reason: " + innerExceptionMessage);
                    if (ex.InnerException.Message.ToString().Contains("close") || innerExceptionMessage.Contains("close"))
                    {
                        this.EndSession(sessionId, url);
                        stepResult = response;
                        return true;
                    }
                }

                // With a device reply, only the text up to the first closing Envelope tag is kept
                // and that tag is appended again. Anything the reply carries after the envelope is
                // therefore dropped before parsing.
                if (!string.IsNullOrEmpty(response))
                {
                    Log.DebugFormat("response from HandlingIpsecException : " + response);
                    var SoapXmlresponseDocument = response.Split(new[] { "</SOAP-ENV:Envelope>" }, StringSplitOptions.None)[0] + "</SOAP-ENV:Envelope>";
                    var documentNode = EapXDocument.CreateXmlDocument(SoapXmlresponseDocument);
                    // If the document is null or the Fault/faultstring node is missing, the later
                    // dereference throws NullReferenceException. The outer catch below maps that
                    // to Unknown.
                    var faultstring = documentNode?.SelectSingleNode("//SOAP-ENV:Envelope/SOAP-ENV:Body/SOAP-ENV:Fault/faultstring", nsmgrForResponse).InnerText;
                    Log.DebugFormat(" faultstring in HandlingIpsecException : " + faultstring);
                    // The exception thrown here is caught by the general catch below, which throws
                    // a fresh EapUnauthorizedAccessException when its message contains "Security".
                    if (faultstring.Equals("Security Exception"))
                    {
                        throw new EapUnauthorizedAccessException(faultstring);
                    }
                    else if (faultstring.Equals("ServiceBusy Exception"))
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ServerBusy;
                    }
                }
                else
                {
                    // With no reply to parse, the inner exception's message is preferred for the
                    // details, and the reason is DeviceError.
                    AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    Log.ErrorFormat("HandlingIpsecException : " + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                }

                stepResult = response;
                Log.DebugFormat("HandlingIpsecException is Completed");
                return false;
            }
            catch (EapOAuthAccessException)
            {
                // Lets OAuth failures, for example from EndSession in the close path, pass
                // unchanged.
                throw;
            }
            catch (Exception ae)
            {
                Log.Debug("Final exception in HandlingIpsecException");
                // A secondary failure whose message mentions "Security" becomes an
                // unauthorized-access exception; every other one is recorded with reason Unknown.
                if (ae.Message.Contains("Security"))
                {
                    throw new EapUnauthorizedAccessException(ae.Message);
                }
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.Unknown;
                stepResult = response;
                AddResultDetails(ae.InnerException != null ? ae.InnerException.Message : ae.Message);
                return false;
            }
        }
        /// <summary>
        /// This method ends the session
        /// </summary>
        /// <param name="sessionId">sessionId returned from previous response</param>
        /// <param name="url">Plugin url</param>
        private void EndSession(string sessionId, string url)
        {
            Log.Debug("EndSession started");
            // Builds the EndSession ticket and sends its serialized text. Errors are not caught
            // here, so they propagate to the caller, which is Execute's try or one of its
            // handlers.
            var payloadToEndSession = ConvertingXmldocToString(FormTicketToEndSession(sessionId));
            Log.Debug("payloadToEndSession in EndSession" + payloadToEndSession);
            this.SessionEnd(sessionId, url, payloadToEndSession.ToString());
            Log.Debug("EndSession Completed");
        }
        /// <summary>
        /// This method handles SET exception from the response
        /// </summary>
        /// <param name="xmlResponse">Response returned from Device</param>
        /// <returns>Error details</returns>
        private string HandlingIpsecExceptionForSet(object xmlResponse)
        {
            // The prefixes registered here must match those used in the XPath below, since the
            // parsed fragment's own prefixes are not consulted.
            var xmlDoc = new XmlDocument();
            string errorDetails = string.Empty;
            var nsmgrForResponse = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgrForResponse.AddNamespace("SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/");
            nsmgrForResponse.AddNamespace("xdm", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
            nsmgrForResponse.AddNamespace("ixasc", "http://www.hp.com/schemas/imaging/con/ixa-setCap/2.0/");
            nsmgrForResponse.AddNamespace("ixasi", "http://www.hp.com/schemas/imaging/con/ixa-setIntent/2.0/");
            nsmgrForResponse.AddNamespace("dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");

            try
            {
                Log.DebugFormat("Started HandlingIpsecExceptionForSet");
                // An empty reply yields empty errorDetails, which Execute treats as success.
                if (!string.IsNullOrEmpty(xmlResponse.ToString()))
                {
                    // Only the fragment inside ixa:SetDataResult is parsed; if the marker is
                    // missing, the IndexOutOfRangeException is logged below and passed on to the
                    // caller, which treats it as a failure.
                    var response = EapXDocument.CreateXmlDocument(xmlResponse.ToString().Split(new[] { "<ixa:SetDataResult>" }, StringSplitOptions.None)[1].Split(new[] { "</ixa:SetDataResult" }, StringSplitOptions.None)[0]);
                    // Any XML declaration node is removed from the parsed fragment before it is
                    // queried.
                    foreach (XmlNode node in response)
                    {
                        if (node.NodeType == XmlNodeType.XmlDeclaration)
                        {
                            response.RemoveChild(node);
                        }
                    }

                    // The Results text of the first group is what the caller scans for "Failed";
                    // if the node is absent, the null dereference is logged and passed on to the
                    // caller.
                    errorDetails = response.SelectSingleNode("//xdm:SetIntent/ixasc:GroupCapabilities/ixasc:Group/ixasi:Results", nsmgrForResponse).InnerText;
                }
                Log.DebugFormat("Completed HandlingIpsecExceptionForSet");
            }
            catch (EapOAuthAccessException)
            {
                // OAuth failures pass through unchanged. Every other exception is logged and
                // rethrown below, so the caller decides how to map it.
                throw;
            }
            catch (Exception ex)
            {
                Log.Debug("Exception:" + ex.Message);
                throw;
            }
            return errorDetails;
        }
        /// <summary>
        /// This method forms payload to GET IPsec values
        /// </summary>
        /// <param name="sessionId">sessionId to provide to the device</param>
        /// <returns>payload to get IPsec values from the device</returns>
        private XmlDocument FormTicketToGetIpsecValue(string sessionId)
        {
            Log.Debug(" FormTicketToGetIpsecValue Started");
            // Header carries the session id in the bsi namespace; Body carries GetData with a
            // single Path element.
            var xmlDocForDCAuthentication = new XmlDocument();

            var soapEnvelope = xmlDocForDCAuthentication.CreateElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlDocForDCAuthentication.AppendChild(soapEnvelope);

            var soapHeader = xmlDocForDCAuthentication.CreateElement("soap", "Header", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelope.AppendChild(soapHeader);

            var soapBody = xmlDocForDCAuthentication.CreateElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelope.InsertAfter(soapBody, soapHeader);

            var bsiSessionId = xmlDocForDCAuthentication.CreateElement("SessionID");
            // The namespace is declared through an xmlns attribute, so the serialized text that is
            // sent carries it even though the element was created without a namespace.
            bsiSessionId.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/bsi/2003/08/21");
            // Assigning InnerXml parses the id as markup, so it must be valid XML content.
            bsiSessionId.InnerXml = sessionId;
            soapHeader.AppendChild(bsiSessionId);

            var bsiGetData = xmlDocForDCAuthentication.CreateElement("GetData");
            bsiGetData.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/ixa/2.1/");
            soapBody.AppendChild(bsiGetData);

            var path = xmlDocForDCAuthentication.CreateElement("Path");
            path.SetAttribute("xmlns", string.Empty);
            // This XPath matches every element from the root down, so the GET request asks for the
            // whole data tree.
            path.InnerXml = "/descendant-or-self::*";
            bsiGetData.AppendChild(path);
            Log.Debug(" FormTicketToGetIpsecValue Completed" + xmlDocForDCAuthentication);
            return xmlDocForDCAuthentication;
        }
        /// <summary>
        /// This method forms payload to set Ipsec details to the device 
        /// </summary>
        /// <param name="inputForSet">input required to set</param>
        /// <param name="sessionId">>sessionId to provide to the device</param>
        /// <returns>payload to set Ipsec details to the device</returns>
        private XmlDocument FormingTicketForSet(string inputForSet, string sessionId)
        {
            Log.Debug(" FormingTicketForSet Started");
            // The resulting structure is: Envelope, Header/SessionID, Body/SetData, then
            // XDM_Document/SetIntent/GroupCapabilities/Group, followed by ResultsDetails.
            var xmlDoc = new XmlDocument();

            var soapEnvelope = xmlDoc.CreateElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlDoc.AppendChild(soapEnvelope);

            var soapHeader = xmlDoc.CreateElement("soap", "Header", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelope.AppendChild(soapHeader);

            var soapBody = xmlDoc.CreateElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelope.InsertAfter(soapBody, soapHeader);

            var bsiSessionId = xmlDoc.CreateElement("SessionID");
            bsiSessionId.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/bsi/2003/08/21");
            bsiSessionId.InnerXml = sessionId;
            soapHeader.AppendChild(bsiSessionId);

            var ixaSetData = xmlDoc.CreateElement("SetData");
            ixaSetData.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/ixa/2.1/");
            soapBody.AppendChild(ixaSetData);

            var xdmDocument = xmlDoc.CreateElement("XDM_Document");
            xdmDocument.SetAttribute("xmlns", string.Empty);
            ixaSetData.AppendChild(xdmDocument);

            var resultsDetails = xmlDoc.CreateElement("ResultsDetails");
            resultsDetails.SetAttribute("xmlns", string.Empty);
            // Placed after XDM_Document within SetData and set to "true". The reply is then
            // expected to carry the Results element that HandlingIpsecExceptionForSet reads.
            resultsDetails.InnerText = "true";
            ixaSetData.InsertAfter(resultsDetails, xdmDocument);

            var ixasi_SetIntent = xmlDoc.CreateElement("ixasi", "SetIntent", "http://www.hp.com/schemas/imaging/con/ixa-setIntent/2.0/");
            ixasi_SetIntent.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/ixa-setIntent/2.0/");
            ixasi_SetIntent.SetAttribute("xmlns:ixasc", "http://www.hp.com/schemas/imaging/con/ixa-setCap/2.0/");
            ixasi_SetIntent.SetAttribute("xmlns:xdm", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
            ixasi_SetIntent.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            ixasi_SetIntent.SetAttribute("xmlns:xs", "http://www.w3.org/2001/XMLSchema");
            // Some prefixes, such as dd, are declared again with other URIs on inner elements. For
            // descendants, the innermost declaration wins.
            ixasi_SetIntent.SetAttribute("xmlns:dd", "http://www.hp.com/schemas/imaging/con/ipsec/1.0/");
            ixasi_SetIntent.SetAttribute("xmlns:ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            ixasi_SetIntent.SetAttribute("xmlns:tt", "http://www.hp.com/schemas/imaging/con/capabilities/1.1/");
            xdmDocument.AppendChild(ixasi_SetIntent);

            var ixasc_GroupCapabilities = xmlDoc.CreateElement("ixasc", "GroupCapabilities", "http://www.hp.com/schemas/imaging/con/ixa-setCap/2.0/");
            ixasc_GroupCapabilities.SetAttribute("xmlns:ixasi", "http://www.hp.com/schemas/imaging/con/ixa-setIntent/2.0/");
            ixasc_GroupCapabilities.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/ixa-setIntent/2.0/");
            ixasc_GroupCapabilities.SetAttribute("xmlns:xs", "http://www.w3.org/2001/XMLSchema");
            ixasc_GroupCapabilities.SetAttribute("xmlns:tt", "http://www.hp.com/schemas/imaging/con/capabilities/1.1/");
            ixasc_GroupCapabilities.SetAttribute("xmlns:dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            ixasc_GroupCapabilities.SetAttribute("xmlns:ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/1.0/");
            ixasc_GroupCapabilities.SetAttribute("xmlns:xdm", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
            ixasi_SetIntent.AppendChild(ixasc_GroupCapabilities);

            var group = xmlDoc.CreateElement("ixasc", "Group", "http://www.hp.com/schemas/imaging/con/ixa-setCap/2.0/");
            // The group targets AccessControlPolicy with ChangeType "Modify", and the Device
            // element carrying the caller's data follows ChangeType.
            group.SetAttribute("name", "AccessControlPolicy");
            ixasc_GroupCapabilities.AppendChild(group);

            var changeType = xmlDoc.CreateElement("ixasc", "ChangeType", "http://www.hp.com/schemas/imaging/con/ixa-setCap/2.0/");
            changeType.InnerText = "Modify";
            group.AppendChild(changeType);

            var deviceInput = xmlDoc.CreateElement("xdm", "Device", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
            deviceInput.SetAttribute("xmlns:dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
            deviceInput.SetAttribute("xmlns:xdm", "http://www.hp.com/schemas/imaging/con/xdm/1.1/");
            deviceInput.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance/");
            deviceInput.SetAttribute("xmlns:bsi", "http://www.hp.com/schemas/imaging/con/bsi/2003/08/21/");
            deviceInput.SetAttribute("xmlns:wsdl", "http://schemas.xmlsoap.org/wsdl/");
            deviceInput.SetAttribute("xmlns:ipsec", "http://www.hp.com/schemas/imaging/con/ipsec/2006/08/14/");
            deviceInput.SetAttribute("xmlns:tt", "http://www.hp.com/schemas/imaging/con/capabilities/1.1/");
            deviceInput.SetAttribute("xmlns:ixasi", "http://www.hp.com/schemas/imaging/con/ixa-setIntent/2.0/");
            deviceInput.SetAttribute("xmlns:ixasc", "http://www.hp.com/schemas/imaging/con/ixa-setCap/2.0/");
            deviceInput.SetAttribute("xmlns:xs", "http://www.w3.org/2001/XMLSchema/");
            deviceInput.SetAttribute("xmlns:pwg", "http://www.hp.com/schemas/imaging/con/pwg/sm/1.0/");
            // The InnerText assignment is replaced at once by InnerXml, so inputForSet is parsed
            // as markup. A malformed fragment throws XmlException, which reaches Execute's generic
            // handler.
            deviceInput.InnerText = inputForSet;
            deviceInput.InnerXml = inputForSet;
            group.InsertAfter(deviceInput, changeType);
            Log.Debug(" FormingTicketForSet Completed" + xmlDoc);

            return xmlDoc;
        }
        /// <summary>
        /// This method sets session end
        /// </summary>
        /// <param name="sessionId">sessionId returned from SessionStart </param>
        /// <param name="url">Plugin url</param>
        /// <param name="payload">payload to end the session</param>
        /// <returns>Response returned from the Device</returns>
        private string SessionEnd(string sessionId, string url, string payload)
        {
            // Sends the end-session payload through the session's XmlRest channel.
            Log.Debug(" SessionEnd Started");
            var docToForm = CreateXmlDoc(payload);
            foreach (XmlNode item in docToForm.GetElementsByTagName("SessionID"))
            {
                item.InnerXml = sessionId;
            }

            ConvertingXmldocToString(docToForm);
            // Returns the Content of the SetRawData reply; EndSession does not use it.
            return this.XmlRest.SetRawData(Pipeline, url, payload).Content;
        }
        /// <summary>
        /// This method forms payload to End the session
        /// </summary>
        /// <param name="sessionId">sessionId provided from previous response</param>
        /// <returns>payload to end the session</returns>
        private XmlDocument FormTicketToEndSession(string sessionId)
        {
            // Unlike the other tickets, the Body holds only an EndSession element and no data
            // request.
            Log.Debug(" FormTicketToEndSession Started");
            var ticketToEndSession = new XmlDocument();

            var envelope = ticketToEndSession.CreateElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            ticketToEndSession.AppendChild(envelope);

            var headerToEndSession = ticketToEndSession.CreateElement("soap", "Header", "http://schemas.xmlsoap.org/soap/envelope/");
            envelope.AppendChild(headerToEndSession);

            var body = ticketToEndSession.CreateElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            envelope.InsertAfter(body, headerToEndSession);

            var ticketSessionId = ticketToEndSession.CreateElement("SessionID");
            ticketSessionId.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/bsi/2003/08/21");
            // InnerText escapes the id, whereas the GET and SET tickets insert it with InnerXml.
            ticketSessionId.InnerText = sessionId;
            headerToEndSession.AppendChild(ticketSessionId);

            var ticketEndSession = ticketToEndSession.CreateElement("EndSession");
            ticketEndSession.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/bsi/2003/08/21");
            body.AppendChild(ticketEndSession);
            Log.Debug(" FormTicketToEndSession Completed");
            return ticketToEndSession;
        }
        /// <summary>
        /// This method sets Ipsec deatils to the device
        /// </summary>
        /// <param name="sessionId">sessionId returned from SessionStart</param>
        /// <param name="pipeline">Pipeline context</param>
        /// <param name="url">Plugin url</param>
        /// <param name="payLoad">payload with ipsdec details</param>
        /// <returns>Response from Device</returns>
        private string SetIpsecDetailsToDevice(string sessionId, IPipeline pipeline, string url, string payLoad)
        {
            // Sends the SET ticket and returns the reply after HTML decoding.
            Log.Debug(" SetIpsecDetailsToDevice Started");
            string deviceResponse = string.Empty;
            try
            {
                var docToForm = CreateXmlDoc(payLoad);
                foreach (XmlNode item in docToForm.GetElementsByTagName("SessionID"))
                {
                    item.InnerXml = sessionId;
                }
                ConvertingXmldocToString(docToForm);
                deviceResponse = this.XmlRest.SetRawData(Pipeline, url, payLoad).Content;
                Log.Debug(" SetIpsecDetailsToDevice Completed" + deviceResponse);
                // Decoding turns an entity-escaped reply into markup. For example,
                // "&lt;ixa:SetDataResult&gt;" becomes "<ixa:SetDataResult>", which
                // HandlingIpsecExceptionForSet then splits on.
                return System.Web.HttpUtility.HtmlDecode(deviceResponse);
            }
            catch (Exception e)
            {
                // OAuth failures propagate unchanged to Execute, which rethrows them.
                if (e is EapOAuthAccessException)
                {
                    throw;
                }
                else
                {
                    Log.Error("Exception in Set");
                    if (e.InnerException != null)
                    {
                        Log.Debug("Exception in Set : " + e.InnerException.ToString());
                        if (e.InnerException.Message != null)
                        {
                            string innerExceptionMessage = e.InnerException is EapWebException ? (e.InnerException as EapWebException).UserMessage : e.Message;
                            Log.Debug("Exception in Set : Message is : " + e.InnerException.Message + " Reason: " + innerExceptionMessage);
                            // For a closed connection the session is ended and deviceResponse is
                            // returned while still empty, because SetRawData threw before
                            // assigning it. Execute then treats the SET as successful.
                            if (e.InnerException.Message.Contains("close") || innerExceptionMessage.Contains("close"))
                            {
                                Log.Error("Exception related to close connection");
                                this.EndSession(sessionId, url);
                                return deviceResponse;
                            }
                        }
                    }
                    // Any other failure is rethrown and handled by Execute's generic catch.
                    throw;
                }
            }
            return deviceResponse;
        }

        private string GetIpsecDetailsFromDevice(string sessionId, IPipeline pipeline, string url, string payLoad)
        {
            // Same request pattern as the SET call, but with no exception handling of its own.
            // Failures go straight to Execute's catch.
            var docToForm = CreateXmlDoc(payLoad);
            foreach (XmlNode item in docToForm.GetElementsByTagName("SessionID"))
            {
                item.InnerXml = sessionId;
            }

            ConvertingXmldocToString(docToForm);
            // The reply is HTML-decoded so Execute can locate the GetDataResult tags as plain
            // markup.
            return System.Web.HttpUtility.HtmlDecode(this.XmlRest.SetRawData(Pipeline, url, payLoad).Content);
        }

        /// <summary>
        /// This method forms ticket to start session
        /// </summary>
        /// <returns>payload to start session</returns>
        private XmlDocument FormPayloadToGetSessionId()
        {
            Log.Debug("FormPayloadToGetSessionId Started");
            // The request has only a Body, since no session id exists yet. It contains
            // StartSession/RequestTicket with the credentials, language and role.
            var xmlDocToGetAuthentication = new XmlDocument();
            string schemaNSUri = "http://www.w3.org/2001/XMLSchema-instance";
            var jediDocEnvelope = xmlDocToGetAuthentication.CreateElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlDocToGetAuthentication.AppendChild(jediDocEnvelope);

            var jediDocBody = xmlDocToGetAuthentication.CreateElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            jediDocEnvelope.AppendChild(jediDocBody);

            var jediDocStartSession = xmlDocToGetAuthentication.CreateElement("StartSession");
            jediDocStartSession.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/bsi/2003/08/21");
            jediDocBody.AppendChild(jediDocStartSession);

            var jediDocRequestTicket = xmlDocToGetAuthentication.CreateElement("RequestTicket");
            jediDocStartSession.AppendChild(jediDocRequestTicket);

            var jediDocRequestedLanguage = xmlDocToGetAuthentication.CreateElement("RequestedLanguage");
            jediDocRequestedLanguage.InnerXml = "en-US";
            jediDocRequestTicket.AppendChild(jediDocRequestedLanguage);

            var jediDocRequestedRole = xmlDocToGetAuthentication.CreateElement("RequestedRole");
            jediDocRequestedRole.InnerXml = "Admin";
            // The resulting child order is Credentials, RequestedLanguage, RequestedRole. Language
            // is appended first, Role is inserted after it, and Credentials is inserted before
            // Language.
            jediDocRequestTicket.InsertAfter(jediDocRequestedRole, jediDocRequestedLanguage);

            var jediDocCredentials = xmlDocToGetAuthentication.CreateElement("Credentials");
            XmlAttribute userNamePasswordAttribute = xmlDocToGetAuthentication.CreateAttribute("xsi",
                                                                                        "type",
                                                                                        schemaNSUri);
            // Creating the attribute with the xsi prefix and namespace makes the serializer
            // declare xsi, so the device sees xsi:type="UserNamePassword_t".
            userNamePasswordAttribute.Value = "UserNamePassword_t";
            jediDocCredentials.Attributes.Append(userNamePasswordAttribute);
            jediDocRequestTicket.InsertBefore(jediDocCredentials, jediDocRequestedLanguage);

            var jediDocUserNameToken = xmlDocToGetAuthentication.CreateElement("UserNameToken");
            // The admin user name and password come from Pipeline.Access.Credentials and are set
            // through InnerText, so any markup characters are escaped.
            jediDocUserNameToken.InnerText = this.Pipeline.Access.Credentials.AdminUserName;
            jediDocCredentials.AppendChild(jediDocUserNameToken);

            var fetchedPassword = this.Pipeline.Access.Credentials.AdminPassword;
            var jediDocPassword = xmlDocToGetAuthentication.CreateElement("Password");
            jediDocPassword.InnerText = fetchedPassword;
            jediDocCredentials.InsertAfter(jediDocPassword, jediDocUserNameToken);

            // Compliances is nested inside UserNameToken, after its text, in its own namespace. It
            // holds one Compliance with target, action, find and an empty replace, in that order.
            var compliances = xmlDocToGetAuthentication.CreateElement("Compliances", "http://www.hp.com/schemas/imaging/con/devicemgmt/moefile/2007/04/30");
            jediDocUserNameToken.AppendChild(compliances);

            var compliance = xmlDocToGetAuthentication.CreateElement("Compliance", string.Empty);
            compliances.AppendChild(compliance);

            var target = xmlDocToGetAuthentication.CreateElement("target");
            target.InnerXml = "RequestTicket_t";
            compliance.AppendChild(target);

            var action = xmlDocToGetAuthentication.CreateElement("action");
            action.InnerXml = "remove";
            compliance.InsertAfter(action, target);

            var find = xmlDocToGetAuthentication.CreateElement("find");
            // The value holds no angle brackets, so InnerXml stores it as plain text, and its
            // quotes appear as written.
            find.InnerXml = "xsi:type=\"UserNamePassword_t\"";
            compliance.InsertAfter(find, action);

            var replace = xmlDocToGetAuthentication.CreateElement("replace");
            compliance.InsertAfter(replace, find);
            Log.Debug("FormPayloadToGetSessionId Completed");
            return xmlDocToGetAuthentication;
        }
        /// <summary>
        /// This method converts XmlDocument to string
        /// </summary>
        /// <param name="xmldocInputUrl">XmlDocument to convert</param> 
        /// <returns>url in string format</returns>
        private static StringWriter ConvertingXmldocToString(XmlDocument xmldocInputUrl)
        {
            // Callers call ToString() on the returned writer to get the XML. The XmlTextWriter
            // uses default formatting, so the output has no indentation.
            var stringWriter = new StringWriter();
            var xmlTextWriter = new XmlTextWriter(stringWriter);
            xmldocInputUrl.WriteTo(xmlTextWriter);
            return stringWriter;
        }
        /// <summary>
        /// This method retrieves sessionId via SessionStart end point 
        /// </summary>
        /// <param name="url">Plugin url</param>
        /// <param name="sessionIdPayload">Payload to retrieve sessionId</param>
        /// <returns>sessionId in response</returns>
        private string SessionStart(string url, string sessionIdPayload)
        {
            // Stays null when SetRawData throws and the exception is not rethrown, so the method
            // returns null in that case.
            EapHttpResponseMessage<string> response = null;

            try
            {
                response = this.XmlRest.SetRawData(this.Pipeline, url, sessionIdPayload);
            }
            catch (Exception e)
            {
                if (e is EapOAuthAccessException)
                {
                    Log.Debug("EapOAuthAccessException in SessionStart");
                    throw;
                }
                Log.Debug("Exception while retriving session Id from device: exception =" + e.Message);
                // "NotFound" turns into EapItemNotSupportedException, which Execute rethrows.
                // "ServiceUnavailable" sets DeviceError and returns null. Any other error returns
                // null and leaves Result untouched.
                if (e.Message.Contains("NotFound"))
                {
                    throw new EapItemNotSupportedException();
                }
                else if (e.Message.Contains("ServiceUnavailable"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                }
            }
            // Null-conditional access yields null instead of throwing when no response was
            // obtained.
            return response?.Content;
        }
        /// <summary>
        /// This method creates XmlDoc from the input string provided
        /// </summary>
        /// <param name="response">String to create XmlDoc</param> 
        /// <returns>XmlDocument</returns>
        private static XmlDocument CreateXmlDoc(string response)
        {
            // All reply and payload parsing in this class goes through this wrapper around
            // EapXDocument.CreateXmlDocument.
            return EapXmlRepository.EapXDocument.CreateXmlDocument(response);
        }
    }
}
