/*
 * Holds a list of HtmlAgilityPack nodes and exposes only the first one, wrapped as an
 * AgilityHtmlElement.
 */
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace EapNetworkLib.Html.HtmlAgilityPackAdaptor
{
    public class AgilityHtmlElementCollection : IHtmlElementCollection
    {
        private List<HtmlNode> list;

        public AgilityHtmlElementCollection(List<HtmlNode> list)
        {
            this.list = list;
        }

        public IHtmlElement First
        {
            get
            {
                // A null list or an empty list gives null rather than an exception.
                if (list == null ||
                    !list.Any())
                {
                    return null;
                }

                return new AgilityHtmlElement(list[0]);
            }
        }
    }
}
