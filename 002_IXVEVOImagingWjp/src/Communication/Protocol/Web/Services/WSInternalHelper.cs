/*
 * Builds two SOAP 1.2 envelopes as XML documents and returns them either as documents or as
 * strings, with no network I/O. GetProbeDocument creates a discovery Probe request for a fixed
 * device type. GetXmlRestDocument creates a Get request with an empty body that is addressed to
 * one device endpoint. The two string methods call these builders and return the document's
 * InnerXml. Each builder returns null when a required argument is null, and the string methods
 * pass that null on to their callers.
 */
#region Namespaces
using System;
using System.Xml;
using System.Xml.XPath;

using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
#endregion

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services
{
    /// <summary>
    /// Summary description for WSInternalHelper.
    /// </summary>
    public static class WSInternalHelper
    {
        #region private memeber

		/// <summary>
		/// Created once, when the static class is first initialized, and tied to this type.
		/// </summary>
		private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(WSInternalHelper));

        #endregion

        #region public API

        /// <summary>
        /// Build up probe info according to the message id
        /// </summary>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public static IXPathNavigable GetProbeDocument(string messageId)
        {
            // Only null is rejected here. An empty message id is still written into the MessageID
            // header as empty text.
            if (messageId == null)
            {
                return null;
            }

            // Device Address Header
            string sDeviceAddress;
            string sTypes;
            // Fixed values. The To header holds the discovery URN rather than a device endpoint,
            // and Types holds a prefixed type name whose prefix has to be declared on an ancestor
            // element.
            sDeviceAddress = "urn:schemas-xmlsoap-org:ws:2005:04:discovery";
            sTypes = "hpd:hpDevice";

            // building up xml dom
            XmlDocument doc = new XmlDocument();

            // Adds an XML declaration in front of the root element, so InnerXml in
            // GetProbeDocumentString starts with it.
            XmlNode decl = doc.CreateNode(System.Xml.XmlNodeType.XmlDeclaration, "", "");
            doc.AppendChild(decl);

            // The xmlns attributes on the Envelope declare the prefixes that its child elements
            // reuse. The Types text is a qualified name, so its hpd prefix only resolves because
            // of the declaration on this element.
            XmlElement prolog = doc.CreateElement("s", "Envelope", "http://www.w3.org/2003/05/soap-envelope");
            prolog.SetAttribute("xmlns:a", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            prolog.SetAttribute("xmlns:d", "http://schemas.xmlsoap.org/ws/2005/04/discovery");
            prolog.SetAttribute("xmlns:hpd", WSConstants.UriHPDiscovery);
            prolog.SetAttribute("xmlns:wsdp", "http://schemas.xmlsoap.org/ws/2006/02/devprof");
            prolog.SetAttribute("xmlns:ledm", WSConstants.UriLedm);


            // Header
            XmlElement soapHeader = doc.CreateElement("s", "Header", "http://www.w3.org/2003/05/soap-envelope");

            XmlElement soapHeaderAction = doc.CreateElement("a", "Action", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            soapHeaderAction.AppendChild(doc.CreateTextNode("http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe"));

            XmlElement soapHeaderMessageID = doc.CreateElement("a", "MessageID", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            soapHeaderMessageID.AppendChild(doc.CreateTextNode(messageId));

            XmlElement soapHeaderTo = doc.CreateElement("a", "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            soapHeaderTo.AppendChild(doc.CreateTextNode(sDeviceAddress));

            // Header children are appended in the order Action, MessageID, To, and that is their
            // order in the output.
            soapHeader.AppendChild(soapHeaderAction);
            soapHeader.AppendChild(soapHeaderMessageID);
            soapHeader.AppendChild(soapHeaderTo);

            prolog.AppendChild(soapHeader);

            // Body
            XmlElement soapBody = doc.CreateElement("s", "Body", "http://www.w3.org/2003/05/soap-envelope");

            XmlElement probeBody = doc.CreateElement("d", "Probe", "http://schemas.xmlsoap.org/ws/2005/04/discovery");

            XmlElement probeBodyTypes = doc.CreateElement("d", "Types", "http://schemas.xmlsoap.org/ws/2005/04/discovery");
            probeBodyTypes.AppendChild(doc.CreateTextNode(sTypes));

            probeBody.AppendChild(probeBodyTypes);

            soapBody.AppendChild(probeBody);

            prolog.AppendChild(soapBody);

            // The Envelope is attached only after its whole subtree has been built, and it becomes
            // the single root after the declaration.
            doc.AppendChild(prolog);

            return doc;
        }

        
        /// <summary>
        /// Wraps GetProbeDocument. Returns null for a null message id, and otherwise returns the
        /// serialized envelope, declaration included.
        /// </summary>
        public static string GetProbeDocumentString(string messageId)
        {
            string sProbeDoc = null;

            if (messageId == null)
            {
                return null;
            }

            // GetProbeDocument returns either an XmlDocument or null, so this cast never turns a
            // non-null result into null.
            XmlDocument oProbeDoc = WSInternalHelper.GetProbeDocument(messageId) as XmlDocument;

            if (oProbeDoc != null)
            {
                sProbeDoc = oProbeDoc.InnerXml;
            }

            return sProbeDoc;
        }

        /// <summary>
        /// Does no argument checks of its own. GetXmlRestDocument returns null when either argument
        /// is null, and that yields a null string here. No XML declaration is added, so the string
        /// starts at the Envelope.
        /// </summary>
        public static string GetXmlString(string messageId, string deviceEndpoint)
        {
            string sXmlString = null;

            XmlDocument oXmlDoc = WSInternalHelper.GetXmlRestDocument(messageId, deviceEndpoint) as XmlDocument;

            if (oXmlDoc != null)
            {
                sXmlString = oXmlDoc.InnerXml;
            }

            return sXmlString;
        }

        /// <summary>
        /// Build up probe info according to the message id and deviceEndpoint
        /// </summary>
        /// <param name="messageId"></param>
        /// <param name="deviceEndPoint"></param>
        /// <returns>an inner xml which as a part of websevice soap envelope </returns>
        public static IXPathNavigable GetXmlRestDocument(string messageId, string deviceEndPoint)
        {
            // Both arguments are required. A null in either one returns null and builds no
            // document.
            if (messageId == null || deviceEndPoint == null)
            {
                return null;
            }

            // Device Address Header
            string sDeviceAddress;
            sDeviceAddress = deviceEndPoint;

            XmlDocument doc = new XmlDocument();

            XmlElement prolog = doc.CreateElement("s", "Envelope", "http://www.w3.org/2003/05/soap-envelope");
            prolog.SetAttribute("xmlns:wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            prolog.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            prolog.SetAttribute("xmlns:tns", "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd");



            // Header
            XmlElement soapHeader = doc.CreateElement("s", "Header", "http://www.w3.org/2003/05/soap-envelope");

            // Action and To carry mustUnderstand set to "1" in the SOAP envelope namespace. The
            // other header elements do not.
            XmlElement soapHeaderAction = doc.CreateElement("wsa", "Action", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            // Adds mandatory Understood attribute
            soapHeaderAction.SetAttribute("mustUnderstand", "http://www.w3.org/2003/05/soap-envelope", "1");
            soapHeaderAction.AppendChild(doc.CreateTextNode("http://schemas.xmlsoap.org/ws/2004/09/transfer/Get"));

            XmlElement soapHeaderTo = doc.CreateElement("wsa", "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            soapHeaderTo.SetAttribute("mustUnderstand", "http://www.w3.org/2003/05/soap-envelope", "1");
            soapHeaderTo.AppendChild(doc.CreateTextNode(sDeviceAddress));

            // ReplyTo holds an Address element with the anonymous role URI. Address is attached to
            // ReplyTo after ReplyTo has been added to the header, and the resulting tree is the
            // same either way.
            XmlElement soapHeaderReplyTo = doc.CreateElement("wsa", "ReplyTo", "http://schemas.xmlsoap.org/ws/2004/08/addressing");

            XmlElement soapHeaderAddress = doc.CreateElement("wsa", "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            soapHeaderAddress.AppendChild(doc.CreateTextNode("http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous"));

            XmlElement soapHeaderMessageID = doc.CreateElement("wsa", "MessageID", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            soapHeaderMessageID.AppendChild(doc.CreateTextNode(messageId));

            // ResourceURI, in the WS-Management namespace, names the resource that this Get
            // request targets.
            XmlElement soapHeaderResourceURI = doc.CreateElement("tns", "ResourceURI", "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd");
            soapHeaderResourceURI.AppendChild(doc.CreateTextNode("urn:hp:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceIdentification"));


            soapHeader.AppendChild(soapHeaderAction);
            soapHeader.AppendChild(soapHeaderTo);
            // Header order is Action, To, ReplyTo, MessageID, ResourceURI.
            soapHeader.AppendChild(soapHeaderReplyTo);
            soapHeaderReplyTo.AppendChild(soapHeaderAddress);
            soapHeader.AppendChild(soapHeaderMessageID);
            soapHeader.AppendChild(soapHeaderResourceURI);

            prolog.AppendChild(soapHeader);

            // Body
            XmlElement soapBody = doc.CreateElement("s", "Body", "http://www.w3.org/2003/05/soap-envelope");

            // The Body is added with no content, so the Get request is carried entirely by its
            // headers.
            prolog.AppendChild(soapBody);

            doc.AppendChild(prolog);

            return doc;
        }

        #endregion
    }
}
