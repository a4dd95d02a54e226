/*
 * Asks a device to back up its settings by sending two XML envelopes over HTTPS to port 7627.
 * Execute reads the encryption code, domain, user name, password and UNC path from the pipeline
 * parameters and builds a BackupSettings envelope with FormingTicketForBackup, then POSTs it.
 * VerifyResponse checks each reply for a SOAP fault and sets Pipeline.Result and ResultReason as a
 * side effect, so it must run before the outcome is trusted. GetOperationStatusTicket copies the
 * OperationID and MessageID from the first reply into a GetOperationStatus envelope, which is
 * posted once after a configurable wait. GetStatus reads OperationStatus from that second reply as
 * the step result, and the catch blocks map web protocol errors to failure codes or to rethrown
 * access and not-supported exceptions.
 */
namespace MelteRo.Steps
{
    using EapNetworkLib;
    using EapXmlRepository;
    using McoTranslation.Message;
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Xml;
    using System.Xml.Linq;
    using MelteRo.Pipes;

    /// <summary>
    /// This class refers to Create Backup Method Details
    /// </summary>
    internal class PipelineStepCreateBackup : PipelineStep
    {
        /// <summary>
        /// Gets or sets connectionFactory
        /// </summary>
        private IEapWebClientFactory webClientFactory;

        /// <summary>
        /// Gets or sets IEapWebClientFactory.
        /// </summary>
        internal IEapWebClientFactory WebClientFactory
        {
            // When no factory was assigned, each read builds a new EapWebClientFactory and does
            // not store it, so an assigned factory always takes precedence.
            private get => webClientFactory ?? new EapWebClientFactory();
            set => webClientFactory = value;
        }

        /// <summary>
        /// Executes step to create backup.
        /// </summary>
        /// <param name="stepResult">stepResult parameter holds the final result for create back up step execution.</param>
        /// <returns>True if successful; otherwise false.</returns>
        protected override bool Execute(out object stepResult)
        {
            /// Declaring timeout with default value
            int timeout = 10000;
            // Declared outside the try so the EapInternalServerErrorException handler can log it;
            // if the first POST is what throws, it is still null there.
            EapHttpResponseMessage<string> response = null;

            string deviceAddress = this.Pipeline.Access.Address;

            // TryGetValue leaves the out value null for a missing key, and the later "as string"
            // casts also give null for values that are not strings, so missing or non-string
            // parameters reach the ticket builder as null.
            this.Pipeline.Parameters.TryGetValue("encryptioncode", out object encryptionCode);
            this.Pipeline.Parameters.TryGetValue("domain", out object domain);
            this.Pipeline.Parameters.TryGetValue("password", out object pwd);
            this.Pipeline.Parameters.TryGetValue("username", out object username);
            this.Pipeline.Parameters.TryGetValue("uncpath", out object filepath);
            // Convert.ToInt32 accepts a boxed number or a numeric string, so "5000" sets a 5000 ms
            // wait. A non-numeric string throws here, before the try block, so none of the
            // handlers below see it.
            this.Pipeline.Parameters.TryGetValue("setdelay", out object setdelay);
            if (setdelay != null)
            {
                timeout = Convert.ToInt32(setdelay);
            }

            // An IPv6 literal must sit in square brackets so its colons are not read as the port
            // separator; IPv4 addresses and host names are used as given.
            string url = this.Pipeline.Access.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "https://[" + deviceAddress + "]:7627/systemconfiguration" : "https://" + deviceAddress + ":7627/systemconfiguration";

            // The client is created for this device's address and used for both the backup POST
            // and the status POST.
            IEapWebClient webClient = this.WebClientFactory.Create(deviceAddress);

            // Forming ticket for sending request for generating output
            var xmlTicketForBackup = this.FormingTicketForBackup(encryptionCode as string, domain as string, username as string, pwd as string, filepath as string, url);

            try
            {
                // The body is the envelope text, and the same url was written into the envelope's
                // To header, so the envelope names the endpoint it is posted to.
                var requestMessage = EapHttpRequestMessage.Create(HttpMethod.Post, url, new NetLibDeviceCredentials(this.Pipeline.Access.Credentials.NetworkLibraryCredentials));
                requestMessage.Content = new StringContent(xmlTicketForBackup);
                response = webClient.UploadString(requestMessage);
                // The raw reply is logged before it is checked, so the device's own fault text is
                // kept even when verification fails.
                MelteRo.Steps.PipelineStep.Log.Info("Response from device after first POST request for Backup: " + response.Content);

                // Verifying response received from device for exceptions and success response
                if (!this.VerifyResponse(response.Content))
                {
                    stepResult = string.Empty;
                    return false;
                }

                // Retrieving operation status for add data ticket
                var responseTicketForStatus = this.GetOperationStatusTicket(deviceAddress, response.Content, url);
                if (!string.IsNullOrEmpty(responseTicketForStatus))
                {
                    MelteRo.Steps.PipelineStep.Log.Debug(string.Format("Delaying {0} millis", timeout));
                    // The wait gives the device time to work on the backup before it is asked for
                    // status. It is 10000 ms unless "setdelay" was supplied, and only one status
                    // query follows, with no retries.
                    ThreadManager.Sleep(timeout, "phase=item execution, step=waiting between operations in CreateBackup");

                    // A new request message is built for the second POST to the same endpoint,
                    // carrying the GetOperationStatus envelope.
                    var statusRequestMessage = EapHttpRequestMessage.Create(HttpMethod.Post, url, new NetLibDeviceCredentials(this.Pipeline.Access.Credentials.NetworkLibraryCredentials));
                    statusRequestMessage.Content = new StringContent(responseTicketForStatus);
                    EapHttpResponseMessage<string> statusResponse = webClient.UploadString(statusRequestMessage);
                    MelteRo.Steps.PipelineStep.Log.Info("statusResponse from device " + statusResponse.Content);

                    // Verifying response received from device for exceptions and success response
                    if (!this.VerifyResponse(statusResponse.Content))
                    {
                        stepResult = string.Empty;
                        return false;
                    }

                    // Retrieving operation status from device response
                    var backupResult = this.GetStatus(statusResponse.Content);
                    stepResult = backupResult;
                }
                else
                {
                    string debugMessage = "PipelineStepCreateBackup failed with Null or Empty status from GetOperationStatusTicket";
                    MelteRo.Steps.PipelineStep.Log.Info(debugMessage);
                    this.AddResultDetails(debugMessage);
                    // Result and reason are set here directly because no VerifyResponse call ran
                    // for this failure.
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.DeviceError;
                    stepResult = string.Empty;
                    return false;
                }
            }
            catch (EapInternalServerErrorException)
            {
                // This handler sets Failed/DeviceError but adds no result details. stepResult is
                // the first response object, or null if the first POST itself failed.
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.DeviceError;
                stepResult = response;
                MelteRo.Steps.PipelineStep.Log.Error(string.Format("Pipeline step CreateBackup threw an EapInternalServerErrorException. {0}", response));
                return false;
            }
            catch (EapWebProtocolException ex)
            {
                // The status and message are formatted once and reused for logging and for the
                // OAuth exception thrown on a bearer 403 with an empty body.
                string errorMessage = string.Format("httpstatus={0} message={1}", ex.Status, ex.Message);
                MelteRo.Steps.PipelineStep.Log.Error(errorMessage);
                // For bearer-token requests, 401 always becomes an OAuth access error. A 403 with
                // no body is also treated as an access error, while a 403 that carries a body
                // means the device refuses the operation, which is reported as not supported.
                if (ex.AuthenticationType == AuthenticationType.Bearer)
                {
                    if (ex.Status == HttpStatusCode.Unauthorized)
                    {
                        throw new EapOAuthAccessException(ex.Message, ex);
                    }
                    else if (ex.Status == HttpStatusCode.Forbidden)
                    {
                        if (string.IsNullOrEmpty(ex.Content))
                        {
                            throw new EapOAuthAccessException(errorMessage, ex);
                        }

                        throw new EapItemNotSupportedException("CreateBackup not supported");
                    }
                }

                // For other authentication types, 403 is taken as bad administrator credentials
                // and 404 as the device lacking the operation; both are rethrown rather than
                // returned as false.
                if (ex.Status == HttpStatusCode.Forbidden)
                {
                    throw new EapUnauthorizedAccessException("Invalid Admin Credentials Supplied.");
                }
                else if (ex.Status == HttpStatusCode.BadRequest)
                {
                    // Only 400 marks the result as InvalidInput. Other statuses that reach the
                    // final else are just logged, and Pipeline.Result keeps whatever value it had
                    // before the exception.
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.InvalidInput;
                    MelteRo.Steps.PipelineStep.Log.Error(errorMessage);
                    this.AddResultDetails(string.Format("PipelineStep {0} : {1}", this.Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                }
                else if (ex.Status == HttpStatusCode.NotFound)
                {
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    MelteRo.Steps.PipelineStep.Log.Error("The details of the error occurred for method CreateBackup: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
                }

                // The inner exception's message is preferred when there is one, because it usually
                // holds the underlying transport error.
                this.AddResultDetails(string.Format("PipelineStep {0} : {1}", this.Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));

                stepResult = string.Empty;
                return false;
            }
            catch (Exception e)
            {
                // Every other exception, such as an XmlException from VerifyResponse parsing a
                // non-XML reply, is logged and added to the details, then rethrown to the
                // pipeline.
                MelteRo.Steps.PipelineStep.Log.Error("The details of the error occurred for method CreateBackup: : exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                this.AddResultDetails(string.Format("PipelineStep {0} : {1}", this.Pipeline.ExecuteNextOrderNumber, e.InnerException != null ? e.InnerException.Message : e.Message));
                throw e;
            }

            // This is reached only when both POSTs succeeded and neither reply held a fault.
            return true;
        }

        /// <summary> Method to form create backup ticket</summary>
        /// <param name="encryptioncode">Contains encryptioncode.</param>
        /// <param name="domain">Contains user domain.</param>
        /// <param name="username">Contains user name.</param>
        /// <param name="password">Contains password of the user.</param>
        /// <param name="uncpath">Contains file path.</param>
        /// <param name="url">URL to send FormingTicketForBackup.</param>
        /// <returns>The backup ticket xml, or null if it could not be formed.</returns>
        private string FormingTicketForBackup(string encryptioncode, string domain, string username, string password, string uncpath, string url)
        {
            // The envelope has a Header with Action, Callback address, a fixed MessageID, an
            // anonymous ReplyTo, diagnostics data and To, then a Body holding BackupSettings. Any
            // exception is caught, the pipeline is marked Failed/None, and null is returned.
            string addressDetails = url;
            string responseInner = null;
            XmlDocument soapXMLDoc = new XmlDocument();
            try
            {
                XmlElement envelopeElementbackup = soapXMLDoc.CreateElement("s", "Envelope", "'http://www.w3.org/2003/05/soap-envelope'");
                // The prefix declarations are written as attributes so that the s and a prefixes
                // used by the child elements serialize against these namespaces.
                envelopeElementbackup.SetAttribute("xmlns:s", "http://www.w3.org/2003/05/soap-envelope");
                envelopeElementbackup.SetAttribute("xmlns:a", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                soapXMLDoc.AppendChild(envelopeElementbackup);

                XmlElement envelopeHeader_Element = soapXMLDoc.CreateElement("s", "Header", "http://www.w3.org/2003/05/soap-envelope");
                envelopeElementbackup.AppendChild(envelopeHeader_Element);

                XmlElement envelopeHeader_Action = soapXMLDoc.CreateElement("a", "Action", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeader_Action.SetAttribute("s:mustUnderstand", "1");
                // The Action text names the operation the device should run, and
                // mustUnderstand="1" requires the device to process this header.
                envelopeHeader_Action.InnerText = "http://www.hp.com/schemas/imaging/con/service/systemconfiguration/2009/02/20/BackupSettings";
                envelopeHeader_Element.AppendChild(envelopeHeader_Action);

                // The Callback header carries the address to which the device sends its
                // asynchronous reply for the backup.
                XmlElement envelopeHeader_AsyncFunctionSink = soapXMLDoc.CreateElement("h", "Callback", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeader_AsyncFunctionSink.SetAttribute("xmlns:h", "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21");
                envelopeHeader_AsyncFunctionSink.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21");
                envelopeHeader_AsyncFunctionSink.SetAttribute("xmlns:xsi", "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21");
                envelopeHeader_AsyncFunctionSink.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
                envelopeHeader_Element.AppendChild(envelopeHeader_AsyncFunctionSink);

                XmlElement envelopeHeader_Callback_Address = soapXMLDoc.CreateElement("Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                // The callback address does not depend on the target device.
                envelopeHeader_Callback_Address.InnerText = this.CallbackAddress();
                envelopeHeader_AsyncFunctionSink.AppendChild(envelopeHeader_Callback_Address);

                // setting header element
                XmlElement envelopeHeader_MessageID = soapXMLDoc.CreateElement("a", "MessageID", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                // The MessageID is a fixed value, and GetOperationStatusTicket falls back to this
                // same value when the device's reply carries none.
                envelopeHeader_MessageID.InnerText = "urn:uuid:50e15ef6-d303-478f-ab3c-c7134ac746a4";
                envelopeHeader_Element.AppendChild(envelopeHeader_MessageID);

                // setting header element
                XmlElement envelopeHeader_ReplyTo = soapXMLDoc.CreateElement("a", "ReplyTo", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeader_Element.AppendChild(envelopeHeader_ReplyTo);

                // setting header element
                XmlElement envelopeHeader_Callback_Address1 = soapXMLDoc.CreateElement("a", "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                // The anonymous ReplyTo address asks for the reply on the same HTTP connection as
                // the request.
                envelopeHeader_Callback_Address1.InnerText = "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous";
                envelopeHeader_ReplyTo.AppendChild(envelopeHeader_Callback_Address1);

                // setting header element
                XmlElement envelopeHeader_VsDebuggerCausalityData = soapXMLDoc.CreateElement("VsDebuggerCausalityData", "http://schemas.microsoft.com/vstudio/diagnostics/servicemodelsink");
                envelopeHeader_VsDebuggerCausalityData.InnerText = "uIDPozumtJ2nB25Bs3hrathn66IAAAAAbzAV+m1slUiaLBX41gqGgiJ+ELmB3B9CoXXldH3hjb0ACQAA";
                envelopeHeader_Element.AppendChild(envelopeHeader_VsDebuggerCausalityData);

                XmlElement envelopeHeader_To = soapXMLDoc.CreateElement("a", "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeader_To.SetAttribute("s:mustUnderstand", "1");
                envelopeHeader_To.InnerText = addressDetails;
                envelopeHeader_Element.AppendChild(envelopeHeader_To);

                XmlElement envelopeBodyElement = soapXMLDoc.CreateElement("s", "Body", "http://www.w3.org/2003/05/soap-envelope");
                envelopeBodyElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                envelopeBodyElement.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
                // InsertAfter puts Body directly after Header; because Header is the envelope's
                // only child at this point, the result is the same as appending.
                envelopeElementbackup.InsertAfter(envelopeBodyElement, envelopeHeader_Element);

                XmlElement backupJobElement = soapXMLDoc.CreateElement("BackupSettings", "http://www.hp.com/schemas/imaging/con/service/systemconfiguration/2009/02/20");
                envelopeBodyElement.AppendChild(backupJobElement);

                // The children are written in the order EncryptionCode, UserName, UserDomain,
                // Password, UNCPath, which is not the order of this method's parameters, so domain
                // and username must not be swapped when calling it.
                XmlElement ec_Element = soapXMLDoc.CreateElement("EncryptionCode", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                ec_Element.InnerText = encryptioncode;
                backupJobElement.AppendChild(ec_Element);

                XmlElement userName_Element = soapXMLDoc.CreateElement("UserName", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                userName_Element.InnerText = username;
                backupJobElement.AppendChild(userName_Element);

                XmlElement userdomain_Element = soapXMLDoc.CreateElement("UserDomain", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                userdomain_Element.InnerText = domain;
                backupJobElement.AppendChild(userdomain_Element);

                XmlElement pwd_Element = soapXMLDoc.CreateElement("Password", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                pwd_Element.InnerText = password;
                backupJobElement.AppendChild(pwd_Element);

                XmlElement uncpath_Element = soapXMLDoc.CreateElement("UNCPath", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                uncpath_Element.InnerText = uncpath;
                backupJobElement.AppendChild(uncpath_Element);

                MelteRo.Steps.PipelineStep.Log.Debug("Ticket Formed for Generating Zip file");
                // No XML declaration was added, so the string starts at the Envelope element.
                responseInner = soapXMLDoc.InnerXml.ToString();
            }
            catch (Exception e)
            {
                MelteRo.Steps.PipelineStep.Log.Error("Not able to create xml ticket " + e.Message);
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.None;
            }

            return responseInner;
        }

        /// <summary>
        /// The address the device sends the backup's callback to: the "BackupCallbackAddress" setting in
        /// MelteRo.dll.config, else http://203.0.113.8:7627/AsyncFunctionSink.
        /// </summary>
        private string CallbackAddress()
        {
            // OpenExeConfiguration with a path opens the .config file that sits next to this
            // assembly. A missing key makes the indexer return null, so the built-in default
            // address is used, and the file is read again on every call.
            var setting = ConfigurationManager.OpenExeConfiguration(this.GetType().Assembly.Location).AppSettings.Settings["BackupCallbackAddress"];
            return setting?.Value ?? "http://203.0.113.8:7627/AsyncFunctionSink";
        }

        /// <summary> Method to exctract operation status ticket</summary>
        /// <param name="deviceAddress">Devices address.</param>
        /// <param name="response">Input back up response from device.</param>
        /// <param name="url">URL sent to device.</param>
        /// <returns>operationstatus ticket.</returns>
        private string GetOperationStatusTicket(string deviceAddress, string response, string url)
        {
            // The status envelope copies the first reply's identifiers and otherwise repeats the
            // header layout of the backup envelope, with no Callback and no body content.
            XmlDocument soapXMLDoc = new XmlDocument();
            string responseInner = null;
            string addressDetails = url;
            string messageIdDefault = "urn:uuid:50e15ef6-d303-478f-ab3c-c7134ac746a4";

            /// parsing input send request response string to XML
            XmlDocument responseXmlDoc = EapXDocument.CreateXmlDocument(response);

            /// Get OperationID value from the response string
            XmlNodeList operationIDNodes = responseXmlDoc?.GetElementsByTagName("OperationID");
            string operationID = operationIDNodes != null && operationIDNodes.Count > 0 ? operationIDNodes[0].InnerXml : null;

            // Get MessageID value from the response string
            XmlNodeList messageIDNodes = responseXmlDoc?.GetElementsByTagName("a:MessageID");
            // Falling back to the fixed default means messageID is never null here, so only a
            // missing OperationID stops the build.
            string messageID = messageIDNodes != null && messageIDNodes.Count > 0 ? messageIDNodes[0].InnerXml : messageIdDefault;

            if (operationID == null || messageID == null)
            {
                return responseInner;
            }

            try
            {
                XmlElement envelopeElementbackupstatus = soapXMLDoc.CreateElement("s", "Envelope", "'http://www.w3.org/2003/05/soap-envelope'");
                envelopeElementbackupstatus.SetAttribute("xmlns:s", "http://www.w3.org/2003/05/soap-envelope");
                envelopeElementbackupstatus.SetAttribute("xmlns:a", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                soapXMLDoc.AppendChild(envelopeElementbackupstatus);

                XmlElement envelopeHeaderBackupStatus_Element = soapXMLDoc.CreateElement("s", "Header", "http://www.w3.org/2003/05/soap-envelope");
                envelopeElementbackupstatus.AppendChild(envelopeHeaderBackupStatus_Element);

                XmlElement envelopeHeaderBackupStatus_Action = soapXMLDoc.CreateElement("a", "Action", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeaderBackupStatus_Action.SetAttribute("s:mustUnderstand", "1");
                envelopeHeaderBackupStatus_Action.InnerText = "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21/GetOperationStatus";
                envelopeHeaderBackupStatus_Element.AppendChild(envelopeHeaderBackupStatus_Action);

                // setting header element
                XmlElement envelopeHeaderBackupStatus_OperationID = soapXMLDoc.CreateElement("OperationID", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeaderBackupStatus_OperationID.SetAttribute("xmlns:h", "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21");
                envelopeHeaderBackupStatus_OperationID.SetAttribute("xmlns", "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21");
                // The OperationID taken from the first reply is what links this status query to
                // the backup the device started.
                envelopeHeaderBackupStatus_OperationID.InnerText = operationID;
                envelopeHeaderBackupStatus_Element.AppendChild(envelopeHeaderBackupStatus_OperationID);

                XmlElement envelopeHeaderBackupStatus_MessageID = soapXMLDoc.CreateElement("a", "MessageID", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeaderBackupStatus_MessageID.InnerText = messageID;
                envelopeHeaderBackupStatus_Element.AppendChild(envelopeHeaderBackupStatus_MessageID);

                XmlElement envelopeHeaderBackupStatus_ReplyTo = soapXMLDoc.CreateElement("a", "ReplyTo", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeaderBackupStatus_Element.AppendChild(envelopeHeaderBackupStatus_ReplyTo);

                // setting header element
                XmlElement envelopeHeaderBackupStatus_Callback_Address1 = soapXMLDoc.CreateElement("a", "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeaderBackupStatus_Callback_Address1.InnerText = "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous";
                envelopeHeaderBackupStatus_ReplyTo.AppendChild(envelopeHeaderBackupStatus_Callback_Address1);

                // setting header element
                XmlElement envelopeHeaderBackupStatus_VsDebuggerCausalityData = soapXMLDoc.CreateElement("VsDebuggerCausalityData", "http://schemas.microsoft.com/vstudio/diagnostics/servicemodelsink");
                envelopeHeaderBackupStatus_VsDebuggerCausalityData.InnerText = "uIDPozumtJ2nB25Bs3hrathn66IAAAAAbzAV+m1slUiaLBX41gqGgiJ+ELmB3B9CoXXldH3hjb0ACQAA";
                envelopeHeaderBackupStatus_Element.AppendChild(envelopeHeaderBackupStatus_VsDebuggerCausalityData);

                XmlElement envelopeHeaderBackupStatus_To = soapXMLDoc.CreateElement("a", "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                envelopeHeaderBackupStatus_To.SetAttribute("s:mustUnderstand", "1");
                envelopeHeaderBackupStatus_To.InnerText = addressDetails;
                envelopeHeaderBackupStatus_Element.AppendChild(envelopeHeaderBackupStatus_To);

                XmlElement envelopeBodyBackupStatus = soapXMLDoc.CreateElement("s", "Body", "http://www.w3.org/2003/05/soap-envelope");
                envelopeBodyBackupStatus.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                envelopeBodyBackupStatus.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
                envelopeElementbackupstatus.InsertAfter(envelopeBodyBackupStatus, envelopeHeaderBackupStatus_Element);

                // setting body element
                XmlElement envelopeGetBackupStatusBody_Element = soapXMLDoc.CreateElement("GetOperationStatus", "http://www.hp.com/schemas/imaging/con/bsi/2008/01/21");
                envelopeBodyBackupStatus.AppendChild(envelopeGetBackupStatusBody_Element);

                MelteRo.Steps.PipelineStep.Log.Debug("Ticket Formed for retreiving status");
                responseInner = soapXMLDoc.InnerXml.ToString();
            }
            catch (Exception e)
            {
                MelteRo.Steps.PipelineStep.Log.Error("Not able to create xml ticket " + e.Message);
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.None;
            }

            return responseInner;
        }

        /// <summary> Method to exctract status from device response</summary>
        /// <param name="statusResponse">Internal status response string got from device response ticket.</param>
        /// <returns>status.</returns>
        private string GetStatus(string statusResponse)
        {
            // InnerXml is returned, not InnerText, so any child markup inside the first
            // OperationStatus element comes back as markup; for an element whose only content is
            // the text X, the result is "X".
            XmlDocument xmlDoc = EapXDocument.CreateXmlDocument(statusResponse);
            XmlNodeList operationStatus = xmlDoc?.GetElementsByTagName("OperationStatus");
            if (operationStatus == null || operationStatus.Count <= 0)
            {
                return string.Empty;
            }

            return operationStatus[0].InnerXml;
        }

        /// <summary> Method to verify device response for success or exceptions</summary>
        /// <param name="deviceResponse">Device Response captured from device.</param>
        /// <returns>True if the response holds no fault; otherwise false.</returns>
        public bool VerifyResponse(string deviceResponse)
        {
            // The result starts at Failed/DeviceError so that every early return, including the
            // empty-response case, leaves the pipeline marked as failed.
            bool validateResponse = false;

            /// Initially assume operation as failed and assign success after successful operation
            this.Pipeline.Result = McoResultCode.Failed;
            this.Pipeline.ResultReason = McoResultReason.DeviceError;

            if (string.IsNullOrEmpty(deviceResponse))
            {
                string debugMessage = "PipelineStepCreateBackup Failed with Null or Empty response from device";
                MelteRo.Steps.PipelineStep.Log.Error(debugMessage);
                this.AddResultDetails(debugMessage);
                return validateResponse;
            }

            XmlRestManager xmlRestManager = new XmlRestManager(null);

            // parsing input send request response string to XML
            var xmlResponse = XDocument.Parse(deviceResponse);

            // Getting fault reason from response string
            var reason = xmlRestManager.GetXmlNodeValue(xmlResponse, "//s:Fault/s:Reason/s:Text");
            // A fault reason text marks failure and is added to the result details. If there is
            // none, the reply counts as success whatever else it contains, and Result is set to
            // Success with reason None.
            if (reason != null)
            {
                MelteRo.Steps.PipelineStep.Log.Error("PipelineStepCreateBackup Failed with statusResponse " + reason);
                this.AddResultDetails(reason);
            }
            else
            {
                this.Pipeline.Result = McoResultCode.Success;
                this.Pipeline.ResultReason = McoResultReason.None;
                validateResponse = true;
            }

            return validateResponse;
        }
    }
}
