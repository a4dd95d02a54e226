/*
 * Wraps an HtmlAgilityPack select node and exposes its option descendants as generic elements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EapNetworkLib.Html.HtmlAgilityPackAdaptor
{
    public class AgilityHtmlSelectElement : IHtmlSelectElement
    {
        private readonly HtmlAgilityPack.HtmlNode htmlSelectElement;

        public AgilityHtmlSelectElement(HtmlAgilityPack.HtmlNode htmlSelectElement)
        {
            this.htmlSelectElement = htmlSelectElement;
        }

        /// <summary>
        /// Returns the node's HtmlAgilityPack tag name rather than any name attribute.
        /// </summary>
        public string Name
        {
            get
            {
                return htmlSelectElement?.Name;
            }
        }

        public IEnumerable<IHtmlElement> Options
        {
            get
            {
                return GetOptionsAsElements();
            }
        }

        /// <summary>
        /// Descendants searches all depths, so options inside optgroups are included. ToList fills
        /// the list at once, and each read of Options walks the node again and returns a new list.
        /// </summary>
        private IEnumerable<IHtmlElement> GetOptionsAsElements()
        {
            var options = htmlSelectElement.Descendants("option").Cast<HtmlAgilityPack.HtmlNode>().Select((element) =>
                {
                    return new AgilityHtmlElement(element);
                });

            return options.ToList();
        }
    }
}
