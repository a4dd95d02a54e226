/*
 * Describes a parsed HTML page: its root, forms, title and URL, and lookups by id and tag name.
 */
using System.Collections.Generic;

namespace EapNetworkLib.Html
{
    public interface IHtmlDocument
    {
        IHtmlElement DocumentElement { get; }
        IEnumerable<IHtmlFormElement> Forms { get; }
        IHtmlElement GetElementById(string id);
        IHtmlElementCollection GetElementsByTagName(string tag);
        string Title { get; }
        string Url { get; set; }
    }
}
