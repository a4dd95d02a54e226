/*
 * Parses an HTML string with HtmlAgilityPack and exposes it through the library's IHtmlDocument
 * interface. Nodes are wrapped on demand in AgilityHtmlElement, AgilityHtmlFormElement and
 * AgilityHtmlElementCollection. Every lookup walks the parsed tree at call time, so each call
 * returns new wrapper objects. Only the parsed document and the Url value are kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using HtmlAgilityPack;

namespace EapNetworkLib.Html.HtmlAgilityPackAdaptor
{
    public class AgilityHtmlDocument : IHtmlDocument
    {
        private readonly HtmlDocument htmlDocument;
        private string url;

        public AgilityHtmlDocument(string html)
        {
            EapLog.EapNetworkLibLog.Debug("Constructing a new Html document using HtmlAgilityPack.");
            // HtmlNode.ElementsFlags is a static table, so removing the form entry changes parsing
            // for every HtmlAgilityPack document in the process. It has to happen before LoadHtml
            // to affect this parse.
            HtmlNode.ElementsFlags.Remove("form");
            htmlDocument = new HtmlDocument();
            EapLog.EapNetworkLibLog.Debug("Loading an Html document using HtmlAgilityPack.");
            htmlDocument.LoadHtml(html);
        }

        public IHtmlElement DocumentElement
        {
            get { return new AgilityHtmlElement(htmlDocument?.DocumentNode); }
        }

        public IEnumerable<IHtmlFormElement> Forms
        {
            get
            {
                if (htmlDocument.DocumentNode.Descendants("form") == null)
                {
                    return null;
                }

                // Wrapping is deferred, so each enumeration of the result creates fresh form
                // wrappers over the same nodes.
                return ConvertToListOfFormElements(htmlDocument.DocumentNode.Descendants("form"));
            }
        }

        public string Title => htmlDocument?.DocumentNode?.Descendants("title")?.FirstOrDefault()?.InnerText;

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns it.
        /// </summary>
        public string Url { get => url; set => url = value; }

        /// <summary>
        /// Matches an id or a name attribute, with attribute names compared ignoring case and
        /// values compared exactly. The first match in document order wins, so
        /// GetElementById("user") finds an input with name="user" unless an earlier node has id or
        /// name "user". Returns null when nothing matches.
        /// </summary>
        public IHtmlElement GetElementById(string id)
        {
            foreach (var node in htmlDocument.DocumentNode.Descendants())
            {
                foreach (var attribute in node.Attributes)
                {
                    if (attribute.Name.Equals("id", StringComparison.OrdinalIgnoreCase) ||
                        attribute.Name.Equals("name", StringComparison.OrdinalIgnoreCase))
                    {
                        if (attribute.Value.Equals(id))
                        {
                            return new AgilityHtmlElement(node);
                        }
                    }
                }
            }

            return null;
        }

        public IHtmlElementCollection GetElementsByTagName(string tag)
        {
            // The descendants are copied into a list here, so the collection does not change if
            // the document is edited later.
            return new AgilityHtmlElementCollection(htmlDocument?.DocumentNode.Descendants(tag)?.ToList());
        }

        private static IEnumerable<IHtmlFormElement> ConvertToListOfFormElements(
            IEnumerable<HtmlNode> forms)
        {
            return forms.Cast<HtmlNode>().Select(form => new AgilityHtmlFormElement(form));
        }
    }
}
