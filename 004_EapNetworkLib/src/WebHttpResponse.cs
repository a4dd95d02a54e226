/*
 * Wraps one HTTP response body together with its content type, an initially empty cookie container
 * and a parsed HTML document. The body is parsed through the injected builder unless the content
 * type marks it as CSV, and the type and body are logged at debug level when non-empty.
 */
using System.Net;
using System;
using EapNetworkLib.Html;

namespace EapNetworkLib
{
    public class WebHttpResponse
    {
        public WebHttpResponse(string stringResult, string contentType, IHtmlDocumentBuilder htmlDocumentBuilder)
        {
            Cookies = new CookieContainer();
            StringResult = stringResult;
            ContentType = contentType;
            // A null content type falls through to HTML parsing, so a CSV body is only recognised
            // when the type string contains "text/csv".
            if (ContentType != null && ContentType.Contains("text/csv"))
            {
                HtmlDocument = null;
            }
            else
            {
               // The builder receives the raw body even when it is null or empty.
               HtmlDocument = htmlDocumentBuilder.GetHtmlDocument(stringResult);
            }
            EapLog.EapNetworkLibLog.Verbose("Entering WebHttpResponse constructor ");

            if (!string.IsNullOrEmpty(contentType))
            {
                EapLog.EapNetworkLibLog.Debug(" Content-Type=" + contentType);
            }
            if (!string.IsNullOrEmpty(stringResult))
            {
                EapLog.EapNetworkLibLog.Debug(" and a string response value=" + stringResult);
            }

            EapLog.EapNetworkLibLog.Verbose("Exiting WebHttpResponse constructor ");
        }

        public string StringResult { get; }

        public string ContentType { get; }

        public CookieContainer Cookies { get; }

        public IHtmlDocument HtmlDocument { get; }
    }
}
