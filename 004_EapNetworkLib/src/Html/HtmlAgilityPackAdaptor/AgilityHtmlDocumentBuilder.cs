/*
 * Turns raw bytes or a string of HTML into an AgilityHtmlDocument, returning null for null, empty
 * or all-zero input.
 */
using System.Linq;
using System.Text;

namespace EapNetworkLib.Html.HtmlAgilityPackAdaptor
{
    public class AgilityHtmlDocumentBuilder : IHtmlDocumentBuilder
    {
        public IHtmlDocument GetHtmlDocument(byte[] data)
        {
            // All is true for an empty array, so an empty array returns null just as a null array
            // or {0,0,0} does. Any other bytes are decoded as UTF-8.
            if (data != null
                && !data.All(b => b == 0))
            {
                var html = Encoding.UTF8.GetString(data);

                var htmlDocument = new AgilityHtmlDocument(html);
                return htmlDocument;
            }

            return null;
        }

        public IHtmlDocument GetHtmlDocument(string data)
        {
            // Whitespace-only text still builds a document; only null or empty returns null.
            if (!string.IsNullOrEmpty(data))
            {
                return new AgilityHtmlDocument(data);
            }

            return null;
        }
    }
}
