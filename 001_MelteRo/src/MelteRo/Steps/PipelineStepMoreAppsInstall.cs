/*
 * Registers a web application as a top-level button on a device's control panel by sending it a
 * SOAP RegisterTopLevelButton request. Execute reads the request values from Pipeline.Parameters,
 * fails with InvalidInput when required ones are absent, and has FormTicket build the SOAP
 * envelope as an XML string. It posts that string through XmlRest and hands the reply to
 * VerifyFaultyResponse, which reads any SOAP fault reason. Failures are reported by setting a
 * failed result and a reason and adding result details. Some network exceptions are turned into
 * results, while others are rethrown or replaced with EapItemNotSupportedException.
 */
using System;
using System.Net;
using System.Collections.Generic;
using EapNetworkLib;
using MelteRo.Pipes;
using System.Xml.Linq;
using System.Collections.Concurrent;
using System.Xml;
using McoTranslation.Message;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepMoreAppsInstall : PipelineStep
    {
        /// <summary>
        /// Namespace URIs used when the envelope is built; registerTopLevelButton and addressing
        /// are composed from them and become the wsa:Action text and the wsa:ReplyTo address.
        /// </summary>
        internal const string uiconfigurationSchemas = "http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14";
        internal const string sSchemas = "http://www.w3.org/2003/05/soap-envelope";
        internal const string xsiSchemas = "http://www.w3.org/2001/XMLSchema-instance";
        internal const string wsaSchemas = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        internal const string commonSchemas = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14";
        internal const string registerTopLevelButton = uiconfigurationSchemas + "/IUIConfigurationService/RegisterTopLevelButton";
        internal const string addressing = wsaSchemas + "/role/anonymous";

        /// <summary>
        /// Optional injected transport; when it is left null, the getter falls back to the
        /// inherited NetworkManager.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;
        internal MelteRo.Pipes.INetworkManagerXmlRest XmlRest
        {
            // The fallback is resolved on every read, so setting XmlRest to null restores the
            // default NetworkManager.
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }

        private IEapWebClientFactory webClientFactory;
        internal IEapWebClientFactory WebClientFactory
        {
            // Without an injected factory, each read of this property returns a new
            // EapWebClientFactory instance.
            private get { return webClientFactory ?? new EapWebClientFactory(); }
            set { webClientFactory = value; }
        }

        /// <summary>
        /// Returns true only when the device answers with a non-empty reply that carries no SOAP
        /// fault reason; that reply becomes stepResult. Every other handled path returns false with
        /// the failure recorded on the pipeline.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            var successful = false;
            stepResult = string.Empty;
            try
            {
                Log.Debug("Begin Installing Solution via OXPD");
                var deviceAddress = Pipeline.Access.Address;
                // TryGetValue leaves the out variable null when a key is absent, and the null
                // checks further on rely on that.
                Pipeline.Parameters.TryGetValue("url", out var url);
                Pipeline.Parameters.TryGetValue("appId", out var appId);
                Pipeline.Parameters.TryGetValue("localizedApplicationDescriptions", out var decriptions);
                Pipeline.Parameters.TryGetValue("localizedApplicationTitles", out var titles);
                Pipeline.Parameters.TryGetValue("requestedPosition", out var requestedPosition);
                Pipeline.Parameters.TryGetValue("initialPostQueryFormatString", out var queryFormatString);
                Pipeline.Parameters.TryGetValue("webUri", out var uri);
                Pipeline.Parameters.TryGetValue("webBinding", out var binding);
                Pipeline.Parameters.TryGetValue("iconStream", out var iconStream);
                Pipeline.Parameters.TryGetValue("networkDomain", out var domain);
                Pipeline.Parameters.TryGetValue("networkUserName", out var username);
                Pipeline.Parameters.TryGetValue("networkPassword", out var password);
                
                // Only these seven values are required. The values initialPostQueryFormatString,
                // webBinding, networkDomain, networkUserName and networkPassword are optional and
                // are not checked here.
                var paramDictionary = new Dictionary<string, object>
                {
                    { "url", url },
                    { "appId", appId },
                    { "localizedApplicationDescriptions", decriptions },
                    { "localizedApplicationTitles", titles },
                    { "requestedPosition", requestedPosition },
                    { "iconStream", iconStream },
                    { "webUri", uri }
                };
                // A non-empty return lists the keys that were not supplied; that string is copied
                // into the log and into the result details.
                var missingParams = VerifyMissingParamaters(paramDictionary);
                if (!string.IsNullOrEmpty(missingParams))
                {
                    // On this path the failure is written to ConfigItemResponse rather than to
                    // Pipeline.Result, and stepResult carries forward the previous step's result.
                    stepResult = Pipeline.LastResult;
                    var msg = "Parameter(s) " + missingParams + " not supplied";
                    Log.Info(msg);
                    AddResultDetails(msg);
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    return false;
                }
                // A missing or empty binding becomes "Plain", so the common:binding element in the
                // ticket is never empty.
                binding = binding is null || binding.ToString() == string.Empty ? "Plain" : binding;
                Log.Debug("Successfully extracted all parameters for Moreapps");

                // The password is logged only as "****", or as nothing when it is null. Every
                // other value, including the icon data, is logged as supplied.
                Log.Debug(string.Format("url: {0};appId: {1};descriptions: {2};titles: {3};requestedPosition: {4};initialPostQueryFormatString: {5};webUri: {6};webBinding: {7};iconStream: {8};networkDomain: {9};networkUserName: {10};networkPassword: {11}",
                    url, appId, decriptions, titles, requestedPosition, queryFormatString, uri, binding, iconStream, domain, username, password == null ? null : "****"));
                string formUrl = Pipeline.Access.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "https://[" + deviceAddress + "]:7627" + url : "https://" + deviceAddress + ":7627" + url;

                // The "as string" casts turn any non-string parameter into null rather than
                // throwing.
                string ticket = FormTicket(formUrl, titles as string, decriptions as string ,appId as string, requestedPosition as string, queryFormatString as string, uri as string, binding as string, iconStream as string, domain as string, password as string, username as string);

                // FormTicket returns an empty string when building the XML throws, for example
                // when the titles or descriptions are not valid JSON arrays, so this case is
                // reported as invalid input.
                if (string.IsNullOrEmpty(ticket))
                {
                    Log.Warn(String.Format("PipelineStepMoreAppsInstall Failed with ticket {0}", ticket));
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    return successful;
                }

                // The ticket is sent using the raw url parameter, not formUrl; it is the
                // transport's job to turn that path into a device address.
                string deviceResponse = XmlRest.SetRawData(Pipeline, url.ToString(), ticket).Content;
                if (string.IsNullOrEmpty(deviceResponse))
                {
                    var msg = "PipelineStepMoreAppsInstall Failed with null or empty response";
                    Log.Error(msg);
                    AddResultDetails(msg);
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    return successful;
                }

                // A non-null value is the text of the SOAP fault reason; a null value means the
                // reply is treated as a success.
                var validateStringResponse = VerifyFaultyResponse(deviceResponse);

                if (validateStringResponse != null)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    Log.Error(String.Format("PipelineStepMoreAppsInstall Failed with response {0}", validateStringResponse));
                    AddResultDetails(validateStringResponse);
                    return successful;
                }
                Log.Debug("Installed Solution Completed in OXPD way.Response:" +deviceResponse);
                stepResult = deviceResponse;
                successful = true;
            }
            catch (EapUnauthorizedAccessException exception)
            {
                var msg = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                msg = exception.InnerException != null ? msg + " InnerException= " + exception.InnerException.Message : msg;
                Log.Info("The details of the error occured for PipelineStepMoreAppsInstall : exception type=" + exception.GetType().Name + ", exception message=" + exception.Message);
                AddResultDetails(msg);
                var webProtocolException = exception.InnerException is EapWebProtocolException
                    ? (EapWebProtocolException)exception.InnerException
                    : null;
                if(webProtocolException != null)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                    // The HTTP status and the response body from the device are added so the cause
                    // of the rejection is kept with the result.
                    AddResultDetails("exception type : " + exception.GetType().Name + ", HttpStatusCode : " + webProtocolException.Status.ToString() + ", content : " + webProtocolException.Content);
                }
                else
                {
                    throw;
                }
            }
            catch (EapResourceNotFoundException exception)
            {
                var msg = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                msg = exception.InnerException != null ? msg + " InnerException= " + exception.InnerException.Message : msg;
                Log.Info("The details of the error occured for PipelineStepMoreAppsInstall : exception type=" + exception.GetType().Name + ", exception message=" + exception.Message);
                AddResultDetails(msg);
                throw new EapItemNotSupportedException();
            }
            catch (EapNetworkException exception)
            {
                var msg = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                msg = exception.InnerException != null ? msg + " InnerException= " + exception.InnerException.Message : msg;
                Log.Info("The details of the error occured for PipelineStepMoreAppsInstall: " + msg);
                var webProtocolException = exception.InnerException is EapWebProtocolException
                    ? (EapWebProtocolException)exception.InnerException
                    : null;
                if (webProtocolException != null)
                {
                    AddResultDetails("exception type : " + exception.GetType().Name + ", HttpStatusCode : " + webProtocolException.Status.ToString() + ", content : " + webProtocolException.Content);
                    if (webProtocolException.Status == HttpStatusCode.BadRequest)
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    }
                    else
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                    }
                    if (!string.IsNullOrEmpty(webProtocolException.Content))
                        Log.Info(webProtocolException.Content);
                }
                else
                {
                    // Prefers the UserMessage of a wrapped EapWebException and otherwise uses the
                    // outer exception's message. The inner null check always holds once the type
                    // test has passed, so "An error occured" is never chosen.
                    var message = exception.InnerException is EapWebException ? (exception.InnerException as EapWebException) != null ? ((EapWebException)exception.InnerException).UserMessage : "An error occured" : exception.Message;
                    AddResultDetails(message);
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                }
            }
            catch (Exception exception)
            {
                var msg = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                AddResultDetails(msg);
                Log.Info("The details of the error occured for PipelineStepMoreAppsInstall : " + msg);
                throw;
            }
            return successful;
        }

        /// <summary>
        /// Builds the SOAP 1.2 envelope: a WS-Addressing header with Action, ReplyTo, To and
        /// MessageID, and a body holding one topLevelButtonRecord. It returns the XML text, or an
        /// empty string if anything throws.
        /// </summary>
        private string FormTicket(string url,string titles, string decriptions,string appId,string requestedPosition,string queryFormatString, string uri, string binding,string iconStream, string domain, string password, string username)
        {
            try
            {
                // The descriptions and titles must be JSON arrays of objects with Locale and Text.
                // A missing property gives a null locale or text, and text that is not an array
                // throws, which leads to the empty-string return.
                var localizedApplicationDescriptions = JArray.Parse(decriptions)
                        .Select(item => (locale: (string)item["Locale"], text: (string)item["Text"])).ToList();
                var localizedApplicationTitles = JArray.Parse(titles)
                        .Select(item => (locale: (string)item["Locale"], text: (string)item["Text"])).ToList();
                XmlDocument document = new XmlDocument();
                // The prefixes are also declared as xmlns attributes on the root, so the
                // serialized envelope declares every namespace it uses in one place.
                XmlElement envelope = document.CreateElement("s", "Envelope", sSchemas);
                envelope.SetAttribute("xmlns:xsi", xsiSchemas);
                envelope.SetAttribute("xmlns:s", sSchemas);
                envelope.SetAttribute("xmlns:uiconfiguration", uiconfigurationSchemas);
                envelope.SetAttribute("xmlns:wsa", wsaSchemas);
                envelope.SetAttribute("xmlns:common", commonSchemas);
                document.AppendChild(envelope);
                XmlElement header = document.CreateElement("s", "Header", sSchemas);
                envelope.AppendChild(header);
                XmlElement action = document.CreateElement("wsa", "Action", wsaSchemas);
                action.SetAttribute("s:mustUnderstand", "1");
                action.InnerText = registerTopLevelButton;
                header.AppendChild(action);
                XmlElement replyto = document.CreateElement("wsa", "ReplyTo", wsaSchemas);
                header.AppendChild(replyto);
                XmlElement address = document.CreateElement("wsa", "Address", wsaSchemas);
                address.InnerText = addressing;
                replyto.AppendChild(address);
                XmlElement to = document.CreateElement("wsa", "To", wsaSchemas);
                to.SetAttribute("s:mustUnderstand", "1");
                to.InnerText = url;
                header.AppendChild(to);
                XmlElement messageId = document.CreateElement("wsa", "MessageID", wsaSchemas);
                // The MessageID is a fixed literal, so every request sent by this step carries the
                // same ID.
                messageId.InnerText = "urn:uuid:917bed3d-26f1-4208-879e-24858da41eb7";
                header.AppendChild(messageId);
                XmlElement body = document.CreateElement("s", "Body", sSchemas);
                // The body is placed directly after the header. Because the header is the
                // envelope's only child at this point, this gives the order Header then Body.
                envelope.InsertAfter(body, header);
                XmlElement registerTopButton = document.CreateElement("uiconfiguration", "RegisterTopLevelButton", uiconfigurationSchemas);
                body.AppendChild(registerTopButton);
                XmlElement toplevelButtonRecords = document.CreateElement("uiconfiguration", "topLevelButtonRecord", uiconfigurationSchemas);
                registerTopButton.AppendChild(toplevelButtonRecords);
                XmlElement id = document.CreateElement("uiconfiguration", "id", uiconfigurationSchemas);
                id.InnerText = appId;
                toplevelButtonRecords.AppendChild(id);
                XmlElement titlearray = document.CreateElement("uiconfiguration", "title", uiconfigurationSchemas);
                toplevelButtonRecords.AppendChild(titlearray);
                // Each locale becomes one LocalizedString. For example,
                // [{"Locale":"en-US","Text":"Scan"}] yields a code element holding en-US and a
                // value element holding Scan, both under title. An empty array leaves title with
                // no children.
                foreach (var item in localizedApplicationTitles)
                {
                    XmlElement localizedString = document.CreateElement("common", "LocalizedString", commonSchemas);
                    titlearray.AppendChild(localizedString);
                    XmlElement desccode = document.CreateElement("common", "code", commonSchemas);
                    desccode.InnerText = item.locale;
                    localizedString.AppendChild(desccode);
                    XmlElement descvalue = document.CreateElement("common", "value", commonSchemas);
                    descvalue.InnerText = item.text;
                    localizedString.AppendChild(descvalue);
                }
                XmlElement descriptionarry = document.CreateElement("uiconfiguration", "description", uiconfigurationSchemas);
                toplevelButtonRecords.AppendChild(descriptionarry);
                foreach (var item in localizedApplicationDescriptions)
                {
                    XmlElement localizedString = document.CreateElement("common", "LocalizedString", commonSchemas);
                    descriptionarry.AppendChild(localizedString);
                    XmlElement desccode = document.CreateElement("common", "code", commonSchemas);
                    desccode.InnerText = item.locale;
                    localizedString.AppendChild(desccode);
                    XmlElement descvalue = document.CreateElement("common", "value", commonSchemas);
                    descvalue.InnerText = item.text;
                    localizedString.AppendChild(descvalue);
                }

                // The requestedPosition element is added after title and description inside the
                // record, so the child order is id, title, description, requestedPosition,
                // browserTarget, icon.
                XmlElement requestedpos = document.CreateElement("uiconfiguration", "requestedPosition", uiconfigurationSchemas);
                requestedpos.InnerText = requestedPosition;
                toplevelButtonRecords.AppendChild(requestedpos);
                XmlElement target = document.CreateElement("uiconfiguration", "browserTarget", uiconfigurationSchemas);
                toplevelButtonRecords.AppendChild(target);
                // The query format string is optional. When it is present, it goes inside
                // browserTarget ahead of webApplication.
                if (queryFormatString != null)
                {
                    XmlElement query = document.CreateElement("uiconfiguration", "initialPostQueryFormatString", uiconfigurationSchemas);
                    query.InnerText = queryFormatString;
                    target.AppendChild(query);
                }
                
                XmlElement appplication = document.CreateElement("uiconfiguration", "webApplication", uiconfigurationSchemas);
                target.AppendChild(appplication);
                XmlElement uriv = document.CreateElement("common", "uri", commonSchemas);
                uriv.InnerText = uri;
                appplication.AppendChild(uriv);
                XmlElement bindingv = document.CreateElement("common", "binding", commonSchemas);
                bindingv.InnerText = binding;
                appplication.AppendChild(bindingv);
                // Network credentials are added only when the user name, password and domain are
                // all non-empty; if any one is missing, the whole networkCredentials element is
                // left out.
                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(domain))
                {
                    XmlElement credentials = document.CreateElement("common", "networkCredentials", commonSchemas);
                    appplication.AppendChild(credentials);
                    XmlElement domainname = document.CreateElement("common", "domainName", commonSchemas);
                    domainname.InnerText = domain;
                    credentials.AppendChild(domainname);
                    XmlElement Username = document.CreateElement("common", "userName", commonSchemas);
                    Username.InnerText = username;
                    credentials.AppendChild(Username);
                    XmlElement pass = document.CreateElement("common", "password", commonSchemas);
                    pass.InnerText = password;
                    credentials.AppendChild(pass);
                }
                XmlElement iconst = document.CreateElement("uiconfiguration", "icon", uiconfigurationSchemas);
                // The icon element is the last child of the record and holds the iconStream
                // parameter text exactly as supplied.
                iconst.InnerText = iconStream;
                toplevelButtonRecords.AppendChild(iconst);
                // No XML declaration node is added, so the returned text begins directly with the
                // s:Envelope element.
                var filePath = document.InnerXml.ToString();
                Log.Debug("Xml Ticket for MoreAppsInstall created Successfully");
                return filePath;
            }
            catch (Exception Msg)
            {
                string msg = Msg.Message;
                Log.Error(msg);
                Log.Error("Xml creation for MoreAppsInstalaltion Failed");
                // The detail is tagged with the pipeline's order number and prefers the inner
                // exception's message when there is one.
                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, (Msg.InnerException != null ? Msg.InnerException.Message : Msg.Message)));
                return string.Empty;
            }
        }
        /// <summary>
        /// Parses the reply as XML and reads the text of the SOAP fault reason. XDocument.Parse
        /// throws on a reply that is not XML, and Execute's general handler catches that and
        /// rethrows it.
        /// </summary>
        private static string VerifyFaultyResponse(string deviceResponse)
        {
            var xmlRestManager = new XmlRestManager(null);
            var xml = XDocument.Parse(deviceResponse);
            var encodingStyle = xmlRestManager.GetXmlNodeValue(xml, @"//s:Fault/s:Reason/s:Text");
            return encodingStyle;
        }
    }
}
