using System;
using System.IO;
using System.Net;
using System.Text;
using IXVEVO.Imaging.Wjp.Communication.Protocol;
using System.Xml;

namespace CommunicationWS
{
    public class XmlRest : AbstractProtocolComponent, IXmlRest
    {        
        /// <summary>
        /// Get request response
        /// </summary>
        /// <param name="requestBody">Body in request in xml format</param>        
        /// <param name="endPoint">Rest interface address</param>
        /// <returns>Response from request in string format</returns>
        public string PostXmlRest(string requestBody, string endPoint)
        {
            string responseContent = string.Empty;
            try
            {
                // Any failure from here to the response read is logged and swallowed, so callers
                // get an empty string rather than an exception.
                var request = (HttpWebRequest)WebRequest.Create(endPoint);
                // The SOAP XML content type is sent with a trailing semicolon and no charset
                // parameter.
                request.ContentType = "application/soap+xml;";
                request.Method = "POST";
                //  Set username to be Guest and pw to be empty
                string encoded = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes("guest:"));
                // Guest access uses Basic auth with the user name "guest" and an empty password,
                // which encodes to "Z3Vlc3Q6".
                request.Headers["Authorization"] = "Basic " + encoded;
                using (Stream requestStream = request.GetRequestStream())
                {
                    // The writer must be disposed before the response is requested so the body is
                    // flushed and the request stream closed.
                    using (StreamWriter requestWriter = new StreamWriter(requestStream))
                    {
                        requestWriter.Write(requestBody);
                    }
                }

                using (Stream stream = request.GetResponse().GetResponseStream())
                {
                    // The response is always decoded as UTF-8, whatever charset the server
                    // declares.
                    responseContent = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                tracer.Error("PostXmlRest() - Exception caught, type:" + ex.GetType().Name + ", msg:" + ex.Message + GetInnerExceptionInfo(ex.InnerException));
            }

            return responseContent;
        }

        /// <summary>
        /// Create xml document
        /// </summary>
        /// <param name="response">Response</param>
        /// <returns>Parsed document, or null if the response is empty or not valid xml</returns>
        public static XmlDocument CreateXmlDocument(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }

            // No resolver and prohibited DTDs mean external entities and DTD declarations are
            // never processed; a document with a DTD fails to load.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };

            // Remove null characters before parsing
            byte[] data = Encoding.UTF8.GetBytes(response.Replace("\0", ""));
            using (var memStream = new MemoryStream(data))
            {
                XmlReader reader = XmlReader.Create(memStream, settings);
                try
                {
                    doc.Load(reader);
                }
                catch (XmlException eXml)
                {
                    // The whole payload is logged as Base64 so its exact bytes can be inspected
                    // later.
                    tracer.Error(String.Format("XmlException, eLine={0}, ePosition={1}, eMsg={2}{3}", eXml.LineNumber, eXml.LinePosition, eXml.Message, Convert.ToBase64String(data)));
                    // A parse failure yields null, the same result as an empty input, so callers
                    // check only for null.
                    doc = null;
                }
            }

            return doc;
        }

        /// <summary>
        /// Get inner excepton information
        /// </summary>
        /// <param name="inner">inner exception</param>
        /// <returns>Exception information in string</returns>
        private static string GetInnerExceptionInfo(Exception inner)
        {
            if (inner == null)
            {
                return string.Empty;
            }
            return ", innerType:" + inner.GetType().Name + ", innerMsg:" + inner.Message;
        }       
    }
}
